/*
 * Builds an item picker that lists shortcut-bar slots and then bag slots, keeping only items that
 * pass the caller's optional filter. Clicking a slot makes it the single selected one and fills
 * the detail area with its name, total weight, count, icon and description. The use button then
 * passes that item to UseItemAction and closes the panel. The close button and the Exit input both
 * run ExitAction before closing. While the panel is open the player is locked and interaction tips
 * and pointer pops are cleared; OnClose undoes the lock and releases the controls and resource
 * loader created in OnInit.
 */
using System;
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using cfg;
using DG.Tweening;
using UnityEngine.U2D;
using cfg.item;

namespace Torvibex
{
	public class UIItemMenuPanel : UIPanel
	{
		public const string Name = "UIItemMenuPanel";

		[SerializeField]
		public Button btn_Close;

		[SerializeField]
		public Text text;

		[SerializeField]
		public RectTransform BagSlot;

		[SerializeField]
		public RectTransform Tag;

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

		public UIItemMenuPanelData Data => mData;

		UIItemMenuPanelData mPrivateData = null;
		ResLoader mResLoader;
		/// <summary>
		/// Every slot created in OnInit, shortcut bar first and then bag; SelectItemSlot walks this
		/// list to keep a single selection.
		/// </summary>
		List<btn_ItemSlot> mSlots;
		GameObject mSlotPrefab;

		MainControls mControls;

		protected override void OnInit(IUIData uiData=null)
		{
			mData = uiData as UIItemMenuPanelData ?? new UIItemMenuPanelData();

			if (Player.Instance != null)
			{
				Player.Instance.LockPlayer(true);
			}
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();

            mSlots = new List<btn_ItemSlot>();
            // The loader stays alive until OnClose because UpdateItemInfoUI also loads the icon
            // atlas through it, so that method must not run after the panel closes.
            mResLoader = ResLoader.Allocate();
			mSlotPrefab = mResLoader.LoadSync<GameObject>("btn_ItemSlot");
            this.GetSystem<InventorySystem>().GetContainerInventory(ConfigModel.ContainerDataID_ShortcutBar, out var ShortcutBarItemDataList);
            for (int i = 0; i < ShortcutBarItemDataList.Count; i++)
			{
				// A null filter keeps every item; otherwise only items for which the filter
				// returns true get a slot.
				if (mData.FilterItemAction == null || mData.FilterItemAction(ShortcutBarItemDataList[i]))
				{
                    var itemBagSlot = mSlotPrefab.InstantiateWithParent(BagSlot).GetComponent<btn_ItemSlot>();
                    // The slot stores its container and slot number rather than the item itself,
                    // and Refresh reads the item from those two values.
                    itemBagSlot.ContainerID = ConfigModel.ContainerDataID_ShortcutBar;
                    itemBagSlot.SlotNumber = ShortcutBarItemDataList[i].SlotNumber;
                    itemBagSlot.mIsShowWeight = true;
                    itemBagSlot.mUnDrag = true;
                    itemBagSlot.Refresh();
                    // itemBagSlot is declared inside the loop body, so each handler captures its
                    // own slot rather than the last one created.
                    itemBagSlot.OnClick = (itemData) =>
                    {
                        SelectItemSlot(itemBagSlot);
                        UpdateItemInfoUI(itemBagSlot.ContainerID, itemBagSlot.SlotNumber);
                    };
                    mSlots.Add(itemBagSlot);
                }
            }
			this.GetSystem<InventorySystem>().GetContainerInventory(ConfigModel.ContainerDataID_Bag, out var ItemDataList);
            for (int i = 0; i < ItemDataList.Count; i++)
			{
				if (mData.FilterItemAction == null || mData.FilterItemAction(ItemDataList[i]))
				{
					var itemBagSlot = mSlotPrefab.InstantiateWithParent(BagSlot).GetComponent<btn_ItemSlot>();
                    itemBagSlot.ContainerID = ConfigModel.ContainerDataID_Bag;
                    itemBagSlot.SlotNumber = ItemDataList[i].SlotNumber;
                    itemBagSlot.mIsShowWeight = true;
                    itemBagSlot.mUnDrag = true;
                    itemBagSlot.Refresh();
                    itemBagSlot.OnClick = (itemData) => 
					{
						SelectItemSlot(itemBagSlot); 
						UpdateItemInfoUI(itemBagSlot.ContainerID, itemBagSlot.SlotNumber);			
                    };
					mSlots.Add(itemBagSlot);
				}
			}

			// Resets the detail area to blank: every field is cleared before the lookup, and only
			// a found item fills them in again.
			UpdateItemInfoUI("", 0);

			btn_Close.onClick.AddListener(() =>
			{
				mData.ExitAction?.Invoke();
				CloseSelf();
			});

			// The Exit input action closes the panel the same way btn_Close does, including the
			// call to ExitAction.
			mControls = new MainControls();
			mControls.Enable();
			mControls.UI.Exit.performed += OnExitPerformed;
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
			mControls.Disable();
			mControls.Dispose();
			mControls = null;
            mResLoader.Recycle2Cache();
			mResLoader = null;

			if (Player.Instance != null)
			{
				Player.Instance.LockPlayer(false);
			}
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            Pointer.Instance.HideAllPop();
		}

		/// <summary>
		/// Deselects every slot first, so at most one slot shows as selected afterwards.
		/// </summary>
		public void SelectItemSlot(btn_ItemSlot itemSlot)
		{
			foreach(var  item in  mSlots)
			{
				item.SwitchSelect(false);
			}

			itemSlot.SwitchSelect(true);
		}

		public void UpdateItemInfoUI(string containerID, int slotNumber)
		{
			text_ItemName.text = "";
			text_ItemWeight.text = "";
			text_ItemCount.text = "";
            img_ItemIcon.enabled = false;
			text_itemDesc.text = "";
			btn_UseItem.Hide();
			// Listeners are removed on every update so the use button only ever acts on the item
			// shown now.
			btn_UseItem.onClick.RemoveAllListeners();

			this.GetSystem<InventorySystem>().GetInventory(containerID, slotNumber, out var itemData);
			if(itemData == null)
			{
				return;
			}

            img_ItemIcon.enabled = true;
            Item item = itemData.GetInfoData();
            text_ItemName.text = item.Name.Localized();
			// Shows the whole stack's weight to one decimal place, for example a weight of 1.5
			// with a count of 3 gives "4.5".
			text_ItemWeight.text = (item.Weight * itemData.Count).ToString("n1");
			text_ItemCount.text = string.Format("x{0}", itemData.Count);
            img_ItemIcon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(item.Icon);
            text_itemDesc.text = item.Desc.Localized();
			btn_UseItem.Show();
            btn_UseItem.onClick.AddListener(() =>
            {
                // itemData is captured here, so the callback receives the item that was displayed
                // when this listener was added.
                mData.UseItemAction?.Invoke(itemData);
                CloseSelf();
            });
        }

        private void OnExitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			// Unsubscribes before closing, so this handler runs at most once for this panel.
			mControls.UI.Exit.performed -= OnExitPerformed;
			mData.ExitAction?.Invoke();
			CloseSelf();
		}

		protected override void ClearUIComponents()
		{
			btn_Close = null;
			text = null;
			BagSlot = null;
			Tag = null;
			text_ItemName = null;
			text_ItemWeight = null;
			text_ItemCount = null;
			img_ItemIcon = null;
			text_itemDesc = null;
            btn_UseItem = null;
            // Setting mData to null leaves mPrivateData null, so a later read of Data gets a fresh
            // empty instance from the getter.
            mData = null;
		}
		
		/// <summary>
		/// Keeps the base class's mUIData and the typed copy in step; reads never return null
		/// because the getter creates a default instance on demand.
		/// </summary>
		UIItemMenuPanelData mData
		{
			get { return mPrivateData ?? (mPrivateData = new UIItemMenuPanelData()); }
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
