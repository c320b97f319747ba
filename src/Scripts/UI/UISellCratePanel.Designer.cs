using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class UISellCratePanelData : UIPanelData
	{
		public string SlotKey;
		public string ContainerID;
	}
	public class UISellCratePanel : UIPanel
	{
		[SerializeField] public Image img_Coin;
		[SerializeField] public RectTransform ItemShortcutBar;
		[SerializeField] public RectTransform SellCrateSlot;
		[SerializeField] public Text text_Total;
		[SerializeField] public RectTransform BagSlot;
		[SerializeField] public Slider WeightBarSlider;
		[SerializeField] public Text text_WeightTitle;
		[SerializeField] public Text text_WeightTips;
		public const string Name = "UISellCratePanel";

		private ResLoader mResLoader;
		private string mContainerID;
		private GameObject mItemSlotPrefab;
		private GameObject mItemSlot_s_Prefab;
		private List<btn_ItemSlot> mItemSlots;
		
		private MainControls mControls;
		private UISellCratePanelData mPrivateData = null;
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UISellCratePanelData ?? new UISellCratePanelData();
			Player.Instance.LockPlayer(true);
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			mResLoader = ResLoader.Allocate();
			mContainerID = mData.ContainerID;
			mControls = new MainControls();
			mControls.Enable();
			mControls.UI.Exit.performed += OnExitPerformed;
			mItemSlots = new List<btn_ItemSlot>();
			mItemSlotPrefab = mResLoader.LoadSync<GameObject>("btn_ItemSlot");
			mItemSlot_s_Prefab = mResLoader.LoadSync<GameObject>("btn_ItemSlot_s");
			//初始化快捷栏

			for (int i = 1; i < 10; i++)
			{
				btn_ItemSlot ItemSlot = this.mItemSlot_s_Prefab.InstantiateWithParent(ItemShortcutBar).GetComponent<btn_ItemSlot>();
				ItemSlot.SetShortcutKetText(i.ToString());
				ItemSlot.ContainerID = ConfigModel.ContainerDataID_ShortcutBar;
				ItemSlot.SlotNumber = i - 1;
				ItemSlot.mIsShowNumber = true;
				ItemSlot.Refresh();
				ItemSlot.OnClick = itemData =>
				{
					SelectItemSlot(ItemSlot);
				};
				mItemSlots.Add(ItemSlot);
			}
			btn_ItemSlot btn_ItemShortcut_0 = this.mItemSlot_s_Prefab.InstantiateWithParent(ItemShortcutBar).GetComponent<btn_ItemSlot>();
			btn_ItemShortcut_0.SetShortcutKetText("0");
			btn_ItemShortcut_0.ContainerID = ConfigModel.ContainerDataID_ShortcutBar;
			btn_ItemShortcut_0.SlotNumber = 9;
			btn_ItemShortcut_0.mIsShowNumber = true;
			btn_ItemShortcut_0.Refresh();
			btn_ItemShortcut_0.OnClick = itemData =>
			{
				SelectItemSlot(btn_ItemShortcut_0);
			};
			mItemSlots.Add(btn_ItemShortcut_0);

			//初始化玩家物品栏

			if (Game.Interface.GetSystem<InventorySystem>().GetContainer(ConfigModel.ContainerDataID_Bag, out ContainerData playerBag))
			{
				for (int i = 0; i < playerBag.SlotCount; i++)
				{
					btn_ItemSlot itemSlot = this.mItemSlotPrefab.InstantiateWithParent(BagSlot).GetComponent<btn_ItemSlot>();
					itemSlot.ContainerID = ConfigModel.ContainerDataID_Bag;
					itemSlot.SlotNumber = i;
					itemSlot.mIsShowWeight = true;
					itemSlot.Refresh();
					itemSlot.OnClick = itemData =>
					{
						SelectItemSlot(itemSlot);
					};
					mItemSlots.Add(itemSlot);
				}
				mItemSlots[0].SwitchSelect(true);
			}


			//初始化售卖箱

			if (Game.Interface.GetSystem<InventorySystem>().GetContainer(mContainerID, out ContainerData bag))
			{
				for (int i = 0; i < bag.SlotCount; i++)
				{
					btn_ItemSlot itemSlot = this.mItemSlotPrefab.InstantiateWithParent(SellCrateSlot).GetComponent<btn_ItemSlot>();
					itemSlot.ContainerID = mContainerID;
					itemSlot.SlotNumber = i;
					itemSlot.mIsShowWeight = true;
					itemSlot.Refresh();
					itemSlot.OnClick = itemData =>
					{
						SelectItemSlot(itemSlot);
					};
					mItemSlots.Add(itemSlot);
				}
			}
			TypeEventSystem.Global.Register<ContainerChangeEvent>(e =>
			{
				if (e.ContainerID == ConfigModel.ContainerDataID_Bag ||
					e.ContainerID == ConfigModel.ContainerDataID_ShortcutBar ||
					e.ContainerID == ConfigModel.ContainerDataID_Pointer ||
					e.ContainerID == mData.ContainerID)
				{
					UpdateWeightUI();
					UpdateTotalUI();
				}
			}).UnRegisterWhenGameObjectDestroyed(gameObject);
			UpdateWeightUI();
			UpdateTotalUI();
			//img_Coin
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

		protected override void OnClose()
		{
			mResLoader.Recycle2Cache();
			mResLoader = null;
			Player.Instance.LockPlayer(false);
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			mControls.Disable();
			mControls.Dispose();
		}
		public void SelectItemSlot(btn_ItemSlot itemSlot)
		{
			foreach (btn_ItemSlot item in mItemSlots)
			{
				item.SwitchSelect(false);
			}
			itemSlot.SwitchSelect(true);
		}

		public void UpdateWeightUI()
		{
			float playerCarryWeight = Game.Interface.GetSystem<InventorySystem>().GetContainerWeight(ConfigModel.ContainerDataID_Bag);
			float shortCutBarWeight = Game.Interface.GetSystem<InventorySystem>().GetContainerWeight(ConfigModel.ContainerDataID_ShortcutBar);
			float mouseCarryritemWeight = Game.Interface.GetSystem<InventorySystem>().GetContainerWeight(ConfigModel.ContainerDataID_Pointer);
			int playerMaxWeight = Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight });
			text_WeightTips.text = $"{mouseCarryritemWeight + playerCarryWeight + shortCutBarWeight}/{playerMaxWeight}";
			WeightBarSlider.value = (mouseCarryritemWeight + playerCarryWeight + shortCutBarWeight) / playerMaxWeight;

			ColorUtility.TryParseHtmlString("#5ed9c9", out Color normalColor);
			ColorUtility.TryParseHtmlString("#cc638b", out Color dangerColor);
			WeightBarSlider.fillRect.GetComponent<Image>().color = WeightBarSlider.value >= 0.9 ? dangerColor : normalColor;
		}
		public void UpdateTotalUI()
		{
			Game.Interface.GetSystem<InventorySystem>().GetContainerInventory(mData.ContainerID, out List<InventoryItemData> containerItemList);
			if (containerItemList == null)
			{
				return;
			}
			int total = 0;
			foreach (InventoryItemData item in containerItemList)
			{
				total += item.GetInfoData().Price * item.Count;
			}
			text_Total.text = total.ToString();
		}
		private void OnExitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			mControls.UI.Exit.performed -= OnExitPerformed;
			UIKit.OpenPanel<UIEscMenuPanel>();
			CloseSelf();
		}
		protected override void ClearUIComponents()
		{
			img_Coin = null;
			ItemShortcutBar = null;
			SellCrateSlot = null;
			text_Total = null;
			BagSlot = null;
			WeightBarSlider = null;
			text_WeightTitle = null;
			text_WeightTips = null;
			mData = null;
		}
		
		public UISellCratePanelData Data
		{
			get
			{
				return mData;
			}
		}
		
		private UISellCratePanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UISellCratePanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
