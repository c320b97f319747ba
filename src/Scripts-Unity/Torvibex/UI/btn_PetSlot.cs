/*
 * Shows one pet slot, identified by LocationStatus, Tag, FarmConstructionID and SlotIndex, and
 * lets the player move pets between the slot and the pointer. PetSystem is queried each time for
 * the pet held by the pointer and the pet in this slot. Clicking places or swaps the held pet, and
 * dragging picks up the slot's pet. Refresh re-reads the slot after every change.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class btn_PetSlot : ViewController, IController, ICanGetSystem, ICanGetModel
	{
        /// <summary>
        /// Caches the pet in this slot. Only Refresh overwrites it, so it can be stale until
        /// Refresh runs.
        /// </summary>
        public PetData mData;

        public LocationStatus LocationStatus;
        public string Tag;
        public int SlotIndex;
        public string FarmConstructionID;

        public System.Action OnClick;

        public Image img_Selected;
        public Image img_Icon;
        public Image img_Gender;
        public Text text_Level;
        public Image img_Unable;

        /// <summary>
        /// When false, Select and Drag return at once, before OnClick.
        /// </summary>
        bool mInteractable = true;

		/// <summary>
		/// Needs an EventTrigger and a Button on the same object. The entries show pet info on
		/// hover, hide popups on exit, pick up the pet on drag and forward scroll events.
		/// </summary>
		void Start()
		{
            var trigger = this.GetComponent<EventTrigger>();
            EventTrigger.Entry drag=new EventTrigger.Entry();
            drag.eventID = EventTriggerType.Drag;
            drag.callback.AddListener(data =>
            {
                Drag();
            });
            trigger.triggers.Add(drag);
            EventTrigger.Entry hover = new EventTrigger.Entry();
            hover.eventID = EventTriggerType.PointerEnter;
            hover.callback.AddListener(data =>
            {
                Pointer.Instance.FloatingPop.UpdatePetInfoUI(mData, this.gameObject.GetComponent<RectTransform>());
            });
            trigger.triggers.Add(hover);
            EventTrigger.Entry hoverExit = new EventTrigger.Entry();
            hoverExit.eventID = EventTriggerType.PointerExit;
            hoverExit.callback.AddListener(data =>
            {
                Pointer.Instance.HideAllPop();
            });
            trigger.triggers.Add(hoverExit);
            EventTrigger.Entry scroll = new EventTrigger.Entry();
            scroll.eventID = EventTriggerType.Scroll;
            scroll.callback.AddListener(data =>
            {
                // EventTrigger handles scroll events itself, so they are passed on here to keep
                // the parent list scrollable.
                this.GetComponentInParent<ScrollRect>().OnScroll(data as PointerEventData);
            });
            trigger.triggers.Add(scroll);
            GetComponent<Button>().onClick.AddListener(() => {
                Select();
                });
        }

        /// <summary>
        /// Looks up the pet on the pointer. If the slot is empty, the held pet is placed and the
        /// pointer released. If the slot is occupied, the two are swapped. OnClick fires whether or
        /// not anything moved.
        /// </summary>
        public void Select()
        {
            if (!mInteractable) return;
            this.GetSystem<PetSystem>().GetPetData(LocationStatus.Pointer, "", "", 0, out PetData petData);
            //手上有宠物
            if (petData != null)
            {
                //当前位置没有宠物
                if (mData == null)
                {
                    //把手上的宠物设置到当前位置
                    petData.SetLocationStatus(this.LocationStatus, Tag,FarmConstructionID,SlotIndex);
                    Pointer.Instance.ReleasePet();
                    Refresh();
                }
                //当前位置有宠物
                else
                {
                    //把手上的信息替换
                    petData.SetLocationStatus(this.LocationStatus, Tag, FarmConstructionID, SlotIndex);
                    // mData still holds the slot's previous pet here, because Refresh has not run
                    // yet. The pointer takes that pet before Refresh replaces mData.
                    Pointer.Instance.HoldPet(mData.ID);
                    Refresh();
                }
            }
            OnClick?.Invoke();
        }

        /// <summary>
        /// Picks up the slot's pet only when the pointer holds nothing and the slot is occupied.
        /// </summary>
        public void Drag()
        {
            if (!mInteractable) return;
            this.GetSystem<PetSystem>().GetPetData(LocationStatus.Pointer, "", "", 0, out PetData petData);
            //手上有宠物
            if (petData != null) return;
            //当前位置没有宠物
            if (mData == null) return;
            //把手上的信息替换
            Pointer.Instance.HoldPet(mData.ID);
            Refresh();
        }

        /// <summary>
        /// Clears the icon, gender and level first so an empty slot shows blank. It then loads
        /// mData and fills the visuals only if a pet is present.
        /// </summary>
        public void Refresh()
        {
            this.img_Icon.enabled = false;
            this.img_Gender.enabled = false;
            this.text_Level.text = "";
            this.GetSystem<PetSystem>().GetPetData(this.LocationStatus,Tag,FarmConstructionID,SlotIndex, out mData);
            if (mData == null)
            {
                return;
            }
            var config=mData.GetInfoData();
            this.img_Icon.enabled = true;
            this.img_Icon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(config.Icon);
            this.img_Gender.enabled = true;
            // Gender 0 selects sprite suffix 1, and any other value selects suffix 2.
            this.img_Gender.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite($"UI_ChongWu_Gender_{(this.mData.Gender == 0?1:2) }");
            this.text_Level.text = $"LV.{this.mData.Level}";
        }

        public void SwitchSelect(bool on)
        {
            this.img_Selected.enabled = on;
        }

        /// <summary>
        /// Also shows the img_Unable overlay while interaction is off.
        /// </summary>
        public void Interactable(bool On)
        {
            this.mInteractable = On;
            this.img_Unable.enabled = !On;
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Architecture<Game>.Interface;
        }
    }
}
