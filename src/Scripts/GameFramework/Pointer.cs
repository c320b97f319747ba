/*
 * Drives an on-screen cursor that follows the mouse and can carry an inventory item or a pet
 * between slots. A held item sits in slot 0 of the pointer's own inventory container. A held pet
 * is marked with the Pointer location, and its former location is kept in mTempData until
 * ReleasePet puts it back. Init must run once to hide the system cursor and hook the container
 * listener, and the pop-up properties open their panel on first read.
 */
using cfg.item;
using cfg.pet;
using UnityEngine;
using QFramework;
using UnityEngine.U2D;
using UnityEngine.UI;


namespace Torvibex
{
    public class Pointer : ViewController, IController
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before this object wakes and after
        /// it is destroyed.
        /// </summary>
        public static Pointer Instance { get; private set; }
        /// <summary>
        /// Original status, tag, farm key and slot of the held pet, captured by HoldPet and
        /// consumed by ReleasePet; PointerIconSwich also clears it.
        /// </summary>
        private PetData mTempData;
        public Image img_HoldItem;
        public Text text_Count;
        public Image img_HoldIPet;
        public Animator img_Pointer;

        /// <summary>
        /// Each read calls the matching getter again, which opens the panel at PopUI level if UIKit
        /// has none open yet.
        /// </summary>
        public UIFloatingPop FloatingPop => GetFloatingPop();
        public UIManageSkillInfoPop ManageSkillInfoPop => GetManageSkillInfoPop();
        public UIConditionInfoPop ConditionInfoPop =>  GetConditionInfoPop();
        public UIBattleSkillInfoPop BattleSkillInfoPop => GetBattleSkillInfoPop();
        public UIBuffInfoPop BuffInfoPop => GetUIBuffInfoPop();
        public UIHandBookFloatingPop HandBookFloatingPop => GetUIHandBookFloatingPop();

        void Awake()
        {
            Instance = this;
        }
        void Update()
        {
            // Copies the Input System mouse position, in screen pixels, straight into the
            // transform every frame.
            this.transform.position = UnityEngine.InputSystem.Mouse.current.position.ReadValue();
            if(UnityEngine.InputSystem.Mouse.current.leftButton.wasPressedThisFrame)
            {
                PlayPointerAnimation("Click");
            }
        }
        void OnDestroy()
        {
            Instance = null;
        }
        public void Init()
        {
            // Only this object's graphic is seen from here on; nothing in this class turns the
            // system cursor back on.
            Cursor.visible = false;
            //隐藏图标
            PointerIconSwich(false);
            // Only changes to the pointer's own container refresh the item icon; the listener is
            // dropped when this GameObject is destroyed.
            TypeEventSystem.Global.Register<ContainerChangeEvent>((e)=>
            {
                if (e.ContainerID == ConfigModel.ContainerDataID_Pointer)
                {
                    UpdateItemIconUI();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }
        /// <summary>
        /// Toggles all three held-thing widgets together and always discards the pet location saved
        /// by HoldPet.
        /// </summary>
        public void PointerIconSwich(bool On)
        {
            img_HoldItem.enabled = On;
            text_Count.enabled = On;
            img_HoldIPet.enabled = On;
            mTempData = null;
        }
        public void PlayPointerAnimation(string name)
        {
            img_Pointer.Play(name);
        }
        public void HoldItem(InventoryItemData data)
        {
            this.GetSystem<InventorySystem>().TransferInventory(ConfigModel.ContainerDataID_Pointer, 0, 0, 0, data);
            UpdateItemIconUI();
        }
        /// <summary>
        /// 槽位与指针交换物品
        /// </summary>
        /// <param name="ContainerID"></param>
        /// <param name="SlotNumber"></param>
        public void ReleaseItem(string ContainerID, int SlotNumber)
        {
            Game.Interface.GetSystem<InventorySystem>().GetInventory(ConfigModel.ContainerDataID_Pointer, 0, out InventoryItemData pointerItem);
            if (pointerItem != null)
            {
                this.GetSystem<InventorySystem>().TransferInventory(ContainerID, SlotNumber, 0, 0, pointerItem);
            }
            UpdateItemIconUI();
        }
        public void HoldPet(string PetID)
        {
            this.GetSystem<PetSystem>().GetPetData(PetID, out PetData data);
            // The location is captured only while none is stored, so picking up again before
            // ReleasePet keeps the first saved location.
            if (mTempData == null)
            {
                mTempData = new PetData();
                mTempData.Status = data.Status;
                mTempData.Tag = data.Tag;
                mTempData.FarmKeyID = data.FarmKeyID;
                mTempData.SlotIndex = data.SlotIndex;
            }
            // Empty tag, empty farm key and slot 0 mark the Pointer location; ReleasePet and
            // UpdatePetIconUI search with exactly these values to find the held pet.
            data.SetLocationStatus(LocationStatus.Pointer, "", "", 0);
            UpdatePetIconUI();
        }
        /// <summary>
        /// 槽位与指针交换精灵
        /// </summary>
        public void ReleasePet()
        {
            // Finds the pet by the same Pointer location HoldPet assigned, then returns it to the
            // status, tag, farm key and slot saved in mTempData.
            this.GetSystem<PetSystem>().GetPetData(LocationStatus.Pointer, "","",0,out PetData data);
            if (data != null)
            {
                data.SetLocationStatus((LocationStatus)mTempData.Status, mTempData.Tag, mTempData.FarmKeyID, mTempData.SlotIndex);
            }
            // Cleared even when no pet was found, so the next HoldPet captures a fresh location.
            mTempData = null;
            UpdatePetIconUI();
        }
        void UpdateItemIconUI()
        {
           this.GetSystem<InventorySystem>().GetInventory(ConfigModel.ContainerDataID_Pointer, 0, out InventoryItemData itemData);
            if(itemData != null)
            {
                img_HoldItem.Show();
                text_Count.Show();
                // Takes the icon key from the item table row whose Id equals the held ItemID, then
                // loads the icon atlas synchronously with a newly allocated loader and picks the
                // sprite by that key.
                string key = this.GetModel<ConfigModel>().GetTable().TbItem.DataList.Find(d => d.Id == itemData.ItemID).Icon;
                img_HoldItem.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(key);
                text_Count.text = itemData.Count.ToString();
            }
            else
            {
                img_HoldItem.Hide();
                text_Count.Hide();
            }
        }
        void UpdatePetIconUI()
        {
            this.GetSystem<PetSystem>().GetPetData(LocationStatus.Pointer, "", "", 0, out PetData petData);
            if (petData != null) {
                img_HoldIPet.Show();
                // The icon key comes from the pet table row matching the pet's ConfigID, taken
                // from the same atlas as item icons.
                string key = this.GetModel<ConfigModel>().GetTable().TBPet.DataList.Find(d=>d.Id == petData.ConfigID).Icon;
                img_HoldIPet.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(key);
            }
            else
            {
                img_HoldIPet.Hide();
            }
        }
        #region 获取信息窗口
        /// <summary>
        /// Returns the open panel if there is one, otherwise opens it at PopUI level; the five
        /// getters below repeat this for their own panel types.
        /// </summary>
        UIFloatingPop GetFloatingPop()
        {
            if(UIKit.GetPanel<UIFloatingPop>() == null)
            {
                return UIKit.OpenPanel<UIFloatingPop>(UILevel.PopUI);
            }
            else
            {
                return UIKit.GetPanel<UIFloatingPop>(); 
            }
        }
        UIManageSkillInfoPop GetManageSkillInfoPop()
        {
            if (UIKit.GetPanel<UIManageSkillInfoPop>() == null)
            {
                return UIKit.OpenPanel<UIManageSkillInfoPop>(UILevel.PopUI);
            }
            else
            {
                return UIKit.GetPanel<UIManageSkillInfoPop>();
            }
        }
        UIConditionInfoPop GetConditionInfoPop()
        {
            if (UIKit.GetPanel<UIConditionInfoPop>() == null)
            {
                return UIKit.OpenPanel<UIConditionInfoPop>(UILevel.PopUI);
            }
            else
            {
                return UIKit.GetPanel<UIConditionInfoPop>();
            }
        }
        UIBattleSkillInfoPop GetBattleSkillInfoPop()
        {
            if (UIKit.GetPanel<UIBattleSkillInfoPop>() == null)
            {
                return UIKit.OpenPanel<UIBattleSkillInfoPop>(UILevel.PopUI);
            }
            else
            {
                return UIKit.GetPanel<UIBattleSkillInfoPop>();
            }
        }
        UIBuffInfoPop GetUIBuffInfoPop()
        {
            if (UIKit.GetPanel<UIBuffInfoPop>() == null)
            {
                return UIKit.OpenPanel<UIBuffInfoPop>(UILevel.PopUI);
            }
            else
            {
                return UIKit.GetPanel<UIBuffInfoPop>();
            }
        }
        UIHandBookFloatingPop GetUIHandBookFloatingPop()
        {
            if (UIKit.GetPanel<UIHandBookFloatingPop>() == null)
            {
                return UIKit.OpenPanel<UIHandBookFloatingPop>(UILevel.PopUI);
            }
            else
            {
                return UIKit.GetPanel<UIHandBookFloatingPop>();
            }
        }
        /// <summary>
        /// Reading each property opens any panel that is not yet open before hiding it;
        /// ConditionInfoPop is not touched here.
        /// </summary>
        public void HideAllPop()
        {
            FloatingPop.Hide();
            ManageSkillInfoPop.Hide();
            BattleSkillInfoPop.Hide();
            BuffInfoPop.Hide();
            HandBookFloatingPop.Hide();
        }
        #endregion

        /// <summary>
        /// Makes GetSystem and GetModel calls on this controller resolve through the Game
        /// architecture.
        /// </summary>
        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
