/*
 * Builds an inventory screen showing the shortcut bar, the player's bag and one other container
 * together. OnInit locks the player, clears interaction prompts and hides pops, then makes one
 * btn_ItemSlot per container slot; all slots go into mItemSlots so SelectItemSlot keeps a single
 * selection across the three grids. The weight bar and coin label are refreshed by global events
 * held for the panel's lifetime. The Exit input action swaps to the escape menu, and OnClose
 * undoes the lock and disposes the input controls.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.U2D;

namespace Torvibex
{
	/// <summary>
	/// ContainerID picks the container drawn in the WarehouseSlot grid.
	/// </summary>
	public class UIWarehousePanelData : UIPanelData
	{
		public string SlotKey;
		public string ContainerID;
	}
	public class UIWarehousePanel : UIPanel
	{
        // 定义全局变量
        
        ResLoader mResLoader;
        string mContainerID;
        /// <summary>
        /// Stored as a float so UpdateWeightUI divides in floating point.
        /// </summary>
        float mPlayerBagMaxWeight;
        GameObject mItemSlotPrefab;
        GameObject mItemSlot_s_Prefab;
        /// <summary>
        /// Slots from all three grids in creation order: shortcut bar first, so index 0 is the slot
        /// keyed "1", then the bag, then the other container.
        /// </summary>
        List<btn_ItemSlot> mItemSlots;
        MainControls mControls;
        public const string Name = nameof(UIWarehousePanel);
        [SerializeField]
        public Image img_Coin;
        [SerializeField]
        public RectTransform ItemShortcutBar;
        [SerializeField]
        public RectTransform WarehouseSlot;
        [SerializeField]
        public RectTransform BagSlot;
        [SerializeField]
        public Slider WeightBarSlider;
        [SerializeField]
        public Text text_WeightTitle;
        [SerializeField]
        public Text text_WeightTips;
        private UIWarehousePanelData mPrivateData = null;
        
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIWarehousePanelData ?? new UIWarehousePanelData();
            // The player stays locked until OnClose releases it.
            Player.Instance.LockPlayer(true);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            // 隐藏所有气泡
            Pointer.Instance.HideAllPop();
            // 初始化变量
            mResLoader = ResLoader.Allocate();
            mContainerID = mData.ContainerID;
            
            
            // 输入处理
            mControls = new MainControls();
            mControls.Enable();
            // Unsubscribed in OnExitPerformed; the controls themselves are disabled and disposed
            // in OnClose.
            mControls.UI.Exit.performed += OnExitPerformed;
            // 绘制btn_ItemSlot
            mItemSlots = new List<btn_ItemSlot>();
            mItemSlotPrefab = mResLoader.LoadSync<GameObject>("btn_ItemSlot");
            mItemSlot_s_Prefab = mResLoader.LoadSync<GameObject>("btn_ItemSlot_s");
            
            // ItemShortcutBar
            {
                // boxIndex:1-9
                for (int boxIndex = 1;boxIndex < 10; boxIndex++)
                {
                    // Keys 1 to 9 map to SlotNumber 0 to 8; the slot keyed "0" is built after the
                    // loop as SlotNumber 9, giving ten slots in keyboard-row order.
                    var ItemSlot = mItemSlot_s_Prefab.InstantiateWithParent(ItemShortcutBar).GetComponent<btn_ItemSlot>();
                    ItemSlot.SetShortcutKetText(boxIndex.ToString());
                    ItemSlot.ContainerID = ConfigModel.ContainerDataID_ShortcutBar;
                    ItemSlot.SlotNumber=boxIndex-1;
                    ItemSlot.mIsShowNumber = true;
                    ItemSlot.Refresh();
                    // ItemSlot is declared inside the loop body, so each closure captures its own
                    // slot and a click selects that slot.
                    ItemSlot.OnClick = (itemData) =>
                    {
                        SelectItemSlot(ItemSlot);
                    };
                    mItemSlots.Add(ItemSlot);
                }
                {
                    var btn_ItemShortcut_0 = mItemSlot_s_Prefab.InstantiateWithParent(ItemShortcutBar).GetComponent<btn_ItemSlot>();
                    btn_ItemShortcut_0.SetShortcutKetText("0");
                    btn_ItemShortcut_0.ContainerID = ConfigModel.ContainerDataID_ShortcutBar;
                    btn_ItemShortcut_0.SlotNumber = 9;
                    btn_ItemShortcut_0.mIsShowNumber = true;
                    btn_ItemShortcut_0.Refresh();
                    btn_ItemShortcut_0.OnClick = (itemData) =>
                    {
                        SelectItemSlot(btn_ItemShortcut_0);
                    };
                    mItemSlots.Add(btn_ItemShortcut_0);
                    
                }
            }
            // Bag
            if (Game.Interface.GetSystem<InventorySystem>().GetContainer(ConfigModel.ContainerDataID_Bag, out ContainerData bagContainerData))
            {
                for (int i = 0; i < bagContainerData.SlotCount; i++)
                {
                    var itemSlot = mItemSlotPrefab.InstantiateWithParent(BagSlot).GetComponent<btn_ItemSlot>();
                    itemSlot.ContainerID = ConfigModel.ContainerDataID_Bag;
                    itemSlot.SlotNumber=i;
                    itemSlot.mIsShowWeight = true;
                    itemSlot.Refresh();
                    itemSlot.OnClick = (itemData) =>
                    {
                        SelectItemSlot(itemSlot);
                    };
                    mItemSlots.Add(itemSlot);
                }
                // Highlights the shortcut slot keyed "1"; this runs only when the bag container is
                // found.
                mItemSlots[0].SwitchSelect(true);
            }
            // Residence
            if (Game.Interface.GetSystem<InventorySystem>().GetContainer(mContainerID, out ContainerData residenceContainerData))
            {
                for (int i = 0; i < residenceContainerData.SlotCount; i++)
                {
                    var itemSlot = mItemSlotPrefab.InstantiateWithParent(WarehouseSlot).GetComponent<btn_ItemSlot>();
                    itemSlot.ContainerID = mContainerID;
                    itemSlot.SlotNumber=i;
                    itemSlot.mIsShowWeight = true;
                    itemSlot.Refresh();
                    itemSlot.OnClick = (itemData) =>
                    {
                        SelectItemSlot(itemSlot);
                    };
                    mItemSlots.Add(itemSlot);
                }
            }
            // 负重条
            mPlayerBagMaxWeight = Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight });
            // Only the bag, shortcut bar and pointer containers count toward carried weight, so a
            // change in the other container alone does not refresh the bar.
            TypeEventSystem.Global.Register<ContainerChangeEvent>(e =>
            {
                if (e.ContainerID == ConfigModel.ContainerDataID_Bag || e.ContainerID == ConfigModel.ContainerDataID_ShortcutBar || e.ContainerID == ConfigModel.ContainerDataID_Pointer)
                {
                    UpdateWeightUI();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            UpdateWeightUI();
            
            // Sets the starting coin value; later changes arrive through GameStateChangedEvent
            // with the new value in IntValue.
            img_Coin.GetComponentInChildren<Text>().text = Game.Interface.GetModel<PlayerModel>().Coin.ToString();
            TypeEventSystem.Global.Register<GameStateChangedEvent>(e =>
            {
                if (e.Flag == ConfigModel.Flag_PlayerModel_Coin)
                {
                    img_Coin.GetComponentInChildren<Text>().text = e.IntValue.ToString();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            
		}

		protected override void OnOpen(IUIData uiData = null)
		{
		}

		protected override void OnShow()
		{
		}

		protected override void OnHide()
		{
		}

		/// <summary>
		/// Reverses OnInit: releases loaded assets, unlocks the player, clears prompts and pops
		/// again, and disposes the input controls.
		/// </summary>
		protected override void OnClose()
		{
            mResLoader.Recycle2Cache();
            mResLoader = null;
            Player.Instance.LockPlayer(false);
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            // 隐藏所有气泡
            Pointer.Instance.HideAllPop();
            mControls.Disable();
            mControls.Dispose();
        }

        public void SelectItemSlot(btn_ItemSlot itemSlot)
        {
            // Every slot is deselected first, so exactly one stays selected even when it was
            // already selected.
            foreach (var slot in mItemSlots)
            {
                slot.SwitchSelect(false);
            }
            itemSlot.SwitchSelect(true);
        }
        
        
        /// <summary>
        /// Sums the three carried containers against the max; with bag 40, shortcut 10, pointer 5
        /// and max 60 the text is "55/60" and the slider value is about 0.917.
        /// </summary>
        public void UpdateWeightUI()
        {
            float bagCurWeight = Game.Interface.GetSystem<InventorySystem>()
                .GetContainerWeight(ConfigModel.ContainerDataID_Bag);
            float shortcutCurWeight = Game.Interface.GetSystem<InventorySystem>()
                .GetContainerWeight(ConfigModel.ContainerDataID_ShortcutBar);
            float pointerCurWeight = Game.Interface.GetSystem<InventorySystem>()
                .GetContainerWeight(ConfigModel.ContainerDataID_Pointer);
            var playerModel = Game.Interface.GetModel<PlayerModel>();
            text_WeightTips.text = $"{pointerCurWeight+bagCurWeight+shortcutCurWeight}/{mPlayerBagMaxWeight}";
            WeightBarSlider.value = (pointerCurWeight+bagCurWeight+shortcutCurWeight) / mPlayerBagMaxWeight;
            ColorUtility.TryParseHtmlString("#5ed9c9", out Color blueColor);
            ColorUtility.TryParseHtmlString("#cc638b", out Color redColor);

            // At 0.9 or above, as in the 0.917 example, the fill uses redColor; below that it uses
            // blueColor.
            WeightBarSlider.fillRect.GetComponent<Image>().color = WeightBarSlider.value >= 0.9 ? redColor : blueColor;
        }
        

        void OnExitPerformed(InputAction.CallbackContext context)
        {
            // Unsubscribing first stops a second press during closing from opening the escape menu
            // again.
            mControls.UI.Exit.performed -= OnExitPerformed;
            UIKit.OpenPanel<UIEscMenuPanel>();
            CloseSelf();
        }

        protected override void ClearUIComponents()
        {
            img_Coin = null;
            ItemShortcutBar = null;
            WarehouseSlot = null;
            BagSlot = null;
            WeightBarSlider = null;
            text_WeightTitle = null;
            text_WeightTips = null;
            
            mData = null;
        }

        public UIWarehousePanelData Data => mData;
        
        UIWarehousePanelData mData
        {
            // Lazily creates empty data, so Data is never null.
            get => mPrivateData ?? (mPrivateData = new UIWarehousePanelData());
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }
    }
}
