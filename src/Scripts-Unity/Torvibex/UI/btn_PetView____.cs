/*
 * Shows a read-only card for a pet passed in by the caller, rather than one looked up by slot. The
 * card has name, elements, gender, icon, level, HP, stamina and a condition icon.
 */
using QFramework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
namespace Torvibex
{
	public class btn_PetView_3 : ViewController, IController, ICanGetSystem
	{
        public Text text_Level;
        public Text text_Name;
        public Image img_Element_1;
        public Image img_Element_2;
        public Image img_Element_bg;
        public Image img_Icon;
        public Image img_Condition;
        public Image img_Mask;
        public Image img_Gender;
        public Image img_Abnormal;
        public RectTransform HPBar;
        public Slider slider_HPBar;
        public Text text_Hp;
        public RectTransform StaminaBar;
        public Slider slider_StaminaBar;
        public Image img_Tag;

        public PetData PetData
        {
            get; set;
        }

        /// <summary>
        /// Stores the pet and fills every visual from it. The pet must have at least one element.
        /// </summary>
        public void Init(PetData data)
        {
            this.PetData = data;
            var resLoad = ResLoader.Allocate();
            cfg.pet.Pet config = data.GetInfoData();
            this.text_Name.text = config.Name.Localized();
            data.GetElement(out List<cfg.pet.Element> elements);
            this.img_Element_1.enabled = true;
            this.img_Element_1.sprite = resLoad.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXing_" + elements[0]);
            if (elements.Count > 1)
            {
                // The second element is shown or hidden by toggling its whole GameObject, not just
                // the Image component.
                this.img_Element_2.gameObject.SetActive(true);
                this.img_Element_2.sprite =resLoad.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXing_" + elements[1]);
            }
            else
            {
                this.img_Element_2.gameObject.SetActive(false);
            }
            this.img_Gender.enabled = true;
            this.img_Gender.sprite = resLoad.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite($"UI_ChongWu_Gender_{(data.Gender == 0?1:2) }");
            this.img_Icon.sprite = resLoad.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(config.Icon+"_1");

            this.text_Level.text = $"<size=14>Lv.</size>{data.Level}";
            this.text_Hp.text = $"<size=15><b>{Mathf.RoundToInt(data.CurrentHP)}</b></size>/{Mathf.RoundToInt(data.GetAttr_HP())}";
            // The float cast makes the bar a fraction. For example, 30 of 120 gives 0.25.
            this.slider_HPBar.value = (float)this.PetData.CurrentHP / this.PetData.GetAttr_HP();
            this.slider_StaminaBar.value = (float)this.PetData.CurrentSTM / this.PetData.GetAttr_STM();
            // Condition 0 hides the icon. Any other value is cast to ConditionsType, and that enum
            // name completes the sprite name.
            if (PetData.Condition != 0)
            {
                this.img_Condition.enabled = true;
                this.img_Condition.sprite= resLoad.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite($"icon_ChongWu_ZhuangTai_"+(cfg.pet.ConditionsType)PetData.Condition);
            }
            else
            {
                this.img_Condition.enabled =false;
            }

        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Architecture<Game>.Interface;
        }
    }
}
