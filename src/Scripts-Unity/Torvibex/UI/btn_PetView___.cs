/*
 * Shows a pet card for the pet the player carries at SlotIndex: name, elements, gender, icon,
 * level, HP and stamina. A left click goes through Select to the OnClick callback. A right click
 * opens a quick-menu popup anchored to this card. The popup is closed when the card is destroyed.
 */
using QFramework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;
namespace Torvibex
{
	public class btn_PetView_1 : ViewController, IController, ICanGetSystem
	{
        public PetData mData;

        public int SlotIndex;

        public System.Action OnClick;

        public Image img_Select;
        public Text text_Level;
        public Text text_Name;
        public Image img_Element_1;
        public Image img_Element_2;
        public Image img_Element_bg;
        public Image img_Icon;
        public Image img_Gender;
        public Image img_Abnormal;
        public RectTransform HPBar;
        public Slider slider_HPBar;
        public Text text_Hp;
        public RectTransform StaminaBar;
        public Slider slider_StaminaBar;

        /// <summary>
        /// Needs EventTrigger and Button components. The right-click handler reads mData.ID, so
        /// Refresh must have loaded a pet first.
        /// </summary>
        void Start()
		{
            EventTrigger.Entry rightClick = new EventTrigger.Entry();
            rightClick.eventID = EventTriggerType.PointerClick;
            rightClick.callback.AddListener(data =>
            {
                if ((data as PointerEventData).button == PointerEventData.InputButton.Right)
                {
                    // Closes any open quick menu before opening a new one, so only one shows.
                    UIKit.ClosePanel<UIPetFastMenuPop>();
                    UIKit.OpenPanel<UIPetFastMenuPop>(UILevel.PopUI, new UIPetFastMenuPopData()
                    {
                        TargetUI = this.GetComponent <RectTransform>(),
                        PetID=this.mData.ID,
                    });
                }
            });
            GetComponent<EventTrigger>().triggers.Add(rightClick);
            GetComponent<Button>().onClick.AddListener(() => {
                Select();
                });
        }

		/// <summary>
		/// Closes the quick menu so it does not outlive the card it points to.
		/// </summary>
		private void OnDestroy()
		{
            UIKit.ClosePanel<UIPetFastMenuPop>();
		}

		public void Select()
        {
            this.OnClick?.Invoke();
        }

        public void Drag()
        {

        }

        /// <summary>
        /// Refresh does not check mData for null, so SlotIndex must hold a pet with at least one
        /// element.
        /// </summary>
        public void Refresh()
        {
            this.GetSystem<PetSystem>().GetPetData(LocationStatus.WithPlayer,"","",SlotIndex, out this.mData);
            cfg.pet.Pet config = mData.GetInfoData();
            this.text_Name.text=config.Name.Localized();
            mData.GetElement(out List<cfg.pet.Element> elements);
            var resLoader =ResLoader.Allocate();
            this.img_Element_1.enabled = true;
            this.img_Element_1.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXing_" + elements[0]);
            // A second element icon is enabled only when the pet has two or more elements.
            // Otherwise it is hidden, so no sprite from a previous pet stays visible.
            if (elements.Count > 1)
            {
                this.img_Element_2.enabled = true;
                this.img_Element_2.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXing_" + elements[1]);
            }
            else
            {
                this.img_Element_2.enabled = false;
            }
            this.img_Gender.enabled = true;
            img_Gender.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite($"UI_ChongWu_Gender_{(this.mData.Gender == 0?1:2) }");
            this.img_Icon.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(config.Icon+"_1");
            this.text_Level.text = $"<size=14>Lv.</size>{this.mData.Level}"; 
            // HP is rounded for display. For example, CurrentHP 37.6 with a maximum of 80 shows
            // "38/80", and the slider is set to 0.47.
            this.text_Hp.text = $"<size=15><b>{Mathf.RoundToInt(this.mData.CurrentHP)}</b></size>/{Mathf.RoundToInt(mData.GetAttr_HP())}";
            // The float cast keeps the ratio fractional even if both values are integers.
            this.slider_HPBar.value = (float)this.mData.CurrentHP / mData.GetAttr_HP();
            this.slider_StaminaBar.value = (float)this.mData.CurrentSTM / mData.GetAttr_STM();
        }

        public void SwitchSelect(bool on)
        {
            this.img_Select.enabled = on;
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Architecture<Game>.Interface;
        }
    }
}
