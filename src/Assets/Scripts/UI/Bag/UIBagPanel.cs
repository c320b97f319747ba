/*
 * Runs the inventory screen: it builds one slot button per shortcut-bar slot and per bag slot,
 * fills a detail area for the clicked slot, and keeps a carried-weight bar and coin counter up to
 * date. OnInit locks the player, subscribes to input, loads prefabs and registers event listeners
 * that refresh weight and coins until the GameObject is destroyed. Each slot click highlights that
 * slot and calls UpdateItemInfoUI, which rewires the use and drop buttons for that item. OnClose
 * undoes the player lock and the input setup and releases the loader, so mResLoader and mControls
 * are only usable between OnInit and OnClose.
 */
using System;
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using cfg.item;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.U2D;

namespace Torvibex
{
	public class UIBagPanel : UIPanel
	{
		ResLoader mResLoader;
		GameObject mItemSlotPrefab;
		GameObject mItemSlot_s_Prefab;
		/// <summary>
		/// Holds both the shortcut-bar and bag slots, so selecting any slot can clear the highlight
		/// on every other one.
		/// </summary>
		List<btn_ItemSlot> mItemSlots;

		MainControls mControls;

		public const string Name = "UIBagPanel";

		[SerializeField]
		public Image img_Coin;
		[SerializeField]
		public RectTransform ItemShortcutBar;
		[SerializeField]
		public Text text_BagTile;
		[SerializeField]
		public Text text_ItemName;
		[SerializeField]
		public Text text_ItemWeight;
		[SerializeField]
		public Text text_ItemCount;
		[SerializeField]
		public Image img_ItemIcon;
		[SerializeField]
		public Text text_itemDesc;
		[SerializeField]
		public Button btn_UseItem;
		[SerializeField]
		public Button btn_DropItem;
		[SerializeField]
		public RectTransform BagSlot;
		[SerializeField]
		public Slider WeightBarSlider;
		[SerializeField]
		public Text text_WeightTitle;
		[SerializeField]
		public Text text_WeightTips;

		/// <summary>
		/// Backing store for the mData property below; it is lazily created there if still null.
		/// </summary>
		private UIBagPanelData mPrivateData;

		protected override void OnInit(IUIData uiData = null)
		{
			// Missing or wrongly typed panel data falls back to a fresh default instance.
			mData = uiData as UIBagPanelData ?? new UIBagPanelData();
            
			// Paired with LockPlayer(false) in OnClose.
			Player.Instance.LockPlayer(true);
			
			// PointTips
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();

			// A new MainControls is created on every init and disposed in OnClose; both the UI
			// exit action and the bag shortcut close this panel through the same handler.
			mControls = new MainControls();
			mControls.Enable();
			mControls.UI.Exit.performed += OnExitPerformed;
			mControls.GamePlay.Shortcut_Bag.performed += OnExitPerformed;

			mResLoader = ResLoader.Allocate();
			mItemSlots = new List<btn_ItemSlot>();
			mItemSlotPrefab = mResLoader.LoadSync<GameObject>(nameof(btn_ItemSlot));
			// The small slot prefab is used for the shortcut bar, the full prefab for bag slots.
			mItemSlot_s_Prefab = mResLoader.LoadSync<GameObject>("btn_ItemSlot_s");
			// ShortcutBar
			for (int i = 1; i < 10; i++)
			{
				// Keys 1 to 9 map to slots 0 to 8 (key "1" is SlotNumber 0), and key "0" is added
				// after the loop as slot 9, so the bar reads 1…9, 0 like a keyboard row.
				var btn_ItemShortcut = mItemSlot_s_Prefab.InstantiateWithParent(ItemShortcutBar).GetComponent<btn_ItemSlot>();
				btn_ItemShortcut.SetShortcutKetText(i.ToString());
				btn_ItemShortcut.ContainerID = ConfigModel.ContainerDataID_ShortcutBar;
				btn_ItemShortcut.SlotNumber = i - 1;
				btn_ItemShortcut.mIsShowNumber = true;
				btn_ItemShortcut.Refresh();
				// btn_ItemShortcut is declared inside the loop body, so each closure captures its
				// own slot rather than the last one.
				btn_ItemShortcut.OnClick = (itemData) =>
				{
					SelectItemShortcut(btn_ItemShortcut);
					UpdateItemInfoUI(btn_ItemShortcut.ContainerID,btn_ItemShortcut.SlotNumber);
				};
				mItemSlots.Add(btn_ItemShortcut);
			}
			btn_ItemSlot btn_ItemShortcut_0 = mItemSlot_s_Prefab.InstantiateWithParent(ItemShortcutBar).GetComponent<btn_ItemSlot>();
			btn_ItemShortcut_0.SetShortcutKetText("0");
			btn_ItemShortcut_0.ContainerID = ConfigModel.ContainerDataID_ShortcutBar;
			btn_ItemShortcut_0.SlotNumber = 9;
			btn_ItemShortcut_0.mIsShowNumber = true;
			btn_ItemShortcut_0.Refresh();
			btn_ItemShortcut_0.OnClick = (itemData) =>
			{
				SelectItemShortcut(btn_ItemShortcut_0);
				UpdateItemInfoUI(btn_ItemShortcut_0.ContainerID,btn_ItemShortcut_0.SlotNumber);
			};
			mItemSlots.Add(btn_ItemShortcut_0);
			
			// If the bag container cannot be fetched no bag slots are built, but the shortcut bar
			// is still shown.
			if (Architecture<Game>.Interface
				    .GetSystem<InventorySystem>().GetContainer(ConfigModel.ContainerDataID_Bag,out var bagContainerData))
			{
				for (int i = 0; i < bagContainerData.SlotCount; i++)
				{
					// One button per container slot; bag slots show weight while shortcut slots
					// show their key number.
					var btn_ItemBagSlot = mItemSlotPrefab.InstantiateWithParent(BagSlot).GetComponent<btn_ItemSlot>();
					btn_ItemBagSlot.ContainerID = ConfigModel.ContainerDataID_Bag;
					btn_ItemBagSlot.SlotNumber = i;
					btn_ItemBagSlot.mIsShowWeight = true;
					btn_ItemBagSlot.Refresh();
					btn_ItemBagSlot.OnClick = (itemData) =>
					{
						SelectItemSlot(btn_ItemBagSlot);
						UpdateItemInfoUI(btn_ItemBagSlot.ContainerID,btn_ItemBagSlot.SlotNumber);
					};
					mItemSlots.Add(btn_ItemBagSlot);
				}
			}
			
			// ItemInfo
			text_ItemName.text = "";
			text_ItemWeight.text = "";
			text_ItemCount.text = "";
			img_ItemIcon.enabled = false;
			text_itemDesc.text = "";
			btn_UseItem.onClick.RemoveAllListeners();
			btn_UseItem.Hide();
			btn_DropItem.onClick.RemoveAllListeners();
			btn_DropItem.Hide();

			TypeEventSystem.Global.Register<ContainerChangeEvent>((e) =>
			{
				// Items held by the pointer count toward carried weight, so its container also
				// triggers a weight refresh.
				if (e.ContainerID==ConfigModel.ContainerDataID_Bag||
				    e.ContainerID==ConfigModel.ContainerDataID_ShortcutBar||
				    e.ContainerID==ConfigModel.ContainerDataID_Pointer)
				{
					UpdateWeightUI();
				}
			}).UnRegisterWhenGameObjectDestroyed(gameObject);

			UpdateWeightUI();
			
			// Coin text is seeded from the model here, then kept current by the coin flag event
			// below.
			img_Coin.GetComponentInChildren<Text>().text = Architecture<Game>.Interface.GetModel<PlayerModel>().Coin.ToString();
			TypeEventSystem.Global.Register<GameStateChangedEvent>((e) =>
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
			
			// PointTips
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();

			mControls.Disable();
			mControls.Dispose();
		}

		/// <summary>
		/// Clears the highlight on all slots before highlighting the given one, so exactly one slot
		/// stays selected.
		/// </summary>
		public void SelectItemShortcut(btn_ItemSlot itemSlot)
		{
			foreach (var slot in mItemSlots)
			{
				slot.SwitchSelect(false);
			}
			itemSlot.SwitchSelect(true);
		}

		public void SelectItemSlot(btn_ItemSlot itemSlot)
		{
			foreach (var slot in mItemSlots)
			{
				slot.SwitchSelect(false);
			}
			itemSlot.SwitchSelect(true);
		}

		#region WEIGHT

		public void UpdateWeightUI()
		{
			float bagWeight = Architecture<Game>.Interface
				.GetSystem<InventorySystem>().GetContainerWeight(ConfigModel.ContainerDataID_Bag);
			float shortcutWeight = Architecture<Game>.Interface
				.GetSystem<InventorySystem>().GetContainerWeight(ConfigModel.ContainerDataID_ShortcutBar);
			float pointerWeight = Architecture<Game>.Interface
				.GetSystem<InventorySystem>().GetContainerWeight(ConfigModel.ContainerDataID_Pointer);
			
			// Carried weight is the sum of bag, shortcut bar and pointer contents.
			int maxWeight
				= Architecture<Game>.Interface.SendQuery(new Query_GetGameStateFlag<int>()
				{
					Key = ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight
				});

			text_WeightTips.text = $"{pointerWeight+bagWeight+shortcutWeight}/{maxWeight}";
			// Fill ratio, e.g. bag 12.5 + shortcut 2.5 + pointer 0 against max 30 gives "15/30"
			// and a slider value of 0.5.
			WeightBarSlider.value = (pointerWeight+bagWeight+shortcutWeight) / maxWeight;
			
			Color normalColour;
			ColorUtility.TryParseHtmlString("#5ed9c9", out normalColour);
			Color overColour;
			ColorUtility.TryParseHtmlString("#cc638b", out overColour);

			// The bar turns to the over-weight colour once the ratio reaches the configured
			// threshold.
			WeightBarSlider.fillRect.GetComponent<Image>().color
				= WeightBarSlider.value >= ConfigModel.PlayerAttr_OverWeightThreshold ? overColour : normalColour;
		}

		#endregion

		
		public void UpdateItemInfoUI(string containerID,int slotNumber)
		{
			// itemData stays null for an empty slot, which leaves the detail area cleared.
			Architecture<Game>.Interface.GetSystem<InventorySystem>().GetInventory(containerID,slotNumber,out InventoryItemData itemData);
			
			// Reset everything first so no text or button listener from the previously selected
			// item survives.
			text_ItemName.text = "";
			text_ItemWeight.text = "";
			text_ItemCount.text = "";
			img_ItemIcon.enabled = false;
			text_itemDesc.text = "";
			btn_UseItem.onClick.RemoveAllListeners();
			btn_UseItem.Hide();
			btn_DropItem.onClick.RemoveAllListeners();
			btn_DropItem.Hide();

			if (itemData==null)
			{
				return;
			}
			
			img_ItemIcon.enabled = true;
			
			var tbItem = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TbItem;
			// Looks up the item's config row by ID to get its name, weight, icon and description.
			var item = tbItem.DataList.Find((cfg.item.Item d) => d.Id == itemData.ItemID);
			text_ItemName.text = item.Name.Localized();
			// Shows the stack's total weight to one decimal, e.g. unit weight 0.5 with count 3
			// gives "1.5".
			text_ItemWeight.text = (item.Weight*itemData.Count).ToString("n1");
			text_ItemCount.text = $"x{itemData.Count}";
			// Depends on mResLoader, so this method only works while the panel is open.
			img_ItemIcon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(item.Icon);		
			text_itemDesc.text = item.Desc.Localized();

			var tbItemEffect = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap;
			// The use button appears only for items that have an entry in the item-effect table.
			if (tbItemEffect.ContainsKey(itemData.ItemID))
			{
				btn_UseItem.Show();
				btn_UseItem.onClick.RemoveAllListeners();
				btn_UseItem.onClick.AddListener(() =>
				{
					// Items that target a pet close this panel and open the pet picker; whether a
					// pet is chosen or the picker is closed, the bag panel is reopened, running
					// OnInit again.
					if (tbItemEffect[itemData.ItemID].NeedChoosePet)
					{
						UIKit.OpenPanel<UISelectTeamPetPanel>(new UISelectTeamPetPanelData()
						{
							OnSelect = (pet) =>
							{
								
								var result = Architecture<Game>.Interface.SendCommand<bool>(new Command_UseItem() {
									Item = itemData,
									Pet = pet
								});
								TypeEventSystem.Global.Send<CommonTipsEvent>(new CommonTipsEvent()
								{
									TipsText = result ? StringExtensions.Localized("UseItemSuccess"): StringExtensions.Localized("UseItemFailed")
								});
								
								UIKit.OpenPanel<UIBagPanel>();
							},
							OnClose = () =>
							{
								UIKit.OpenPanel<UIBagPanel>();
							}
						});
						UIKit.ClosePanel<UIBagPanel>();
						return;
					}
					// Items without a pet target are used at once and the result is shown as a
					// tip.
					var result1 = Architecture<Game>.Interface.SendCommand<bool>(new Command_UseItem() { Item = itemData });
					TypeEventSystem.Global.Send<CommonTipsEvent>(new CommonTipsEvent()
					{
						TipsText = result1 ? StringExtensions.Localized("UseItemSuccess"): StringExtensions.Localized("UseItemFailed")
					});
				});
			}
			
			btn_DropItem.Show();
			btn_DropItem.onClick.RemoveAllListeners();
			btn_DropItem.onClick.AddListener(() =>
			{
				// Dropping removes the whole stack by changing its count by minus its current
				// count.
				Architecture<Game>.Interface.GetSystem<InventorySystem>().ChangeItemCount(itemData,-(itemData.Count));
			});
		}

		private void OnExitPerformed(InputAction.CallbackContext context)
		{
			// Unsubscribing first keeps a second press from firing while the panel is closing.
			mControls.UI.Exit.performed -= OnExitPerformed;
			mControls.GamePlay.Shortcut_Bag.performed -= OnExitPerformed;
			
			UIKit.OpenPanel<UIEscMenuPanel>();
			this.CloseSelf();
		}

		protected override void ClearUIComponents()
		{
			// Drops references to the serialized UI components when the panel's components are
			// cleared.
			img_Coin = null;
			ItemShortcutBar = null;
			text_BagTile = null;
			text_ItemName = null;
			text_ItemWeight = null;
			text_ItemCount = null;
			img_ItemIcon = null;
			text_itemDesc = null;
			btn_UseItem = null;
			btn_DropItem = null;
			BagSlot = null;
			WeightBarSlider = null;
			text_WeightTitle = null;
			text_WeightTips = null;
			mData = null;
		}

		public UIBagPanelData Data
		{
			get
			{
				return mData;
			}
		}

		/// <summary>
		/// The setter keeps the base mUIData and the typed private copy in step; the getter never
		/// returns null.
		/// </summary>
		private UIBagPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIBagPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
