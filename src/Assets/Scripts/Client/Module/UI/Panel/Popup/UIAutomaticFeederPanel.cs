/*
 * Runs the feeder popup. While it is open, the player is locked and the panel shows slot buttons
 * for the shortcut bar, the bag and the feeder container named in the panel data, plus a bar for
 * how full the feeder is. OnInit builds the slots and subscribes to container changes. OnClose
 * undoes the lock, recycles the loader and disposes the controls. The Exit action opens the escape
 * menu and closes this panel.
 */
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Torvibex
{
	public class UIAutomaticFeederPanelData : UIPanelData
	{
		public string ContainerID;
	}
	public partial class UIAutomaticFeederPanel : UIPanel
	{
		ResLoader mResLoader;
		List<btn_ItemSlot> mItemSlots;
		MainControls mControls;

		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIAutomaticFeederPanelData ?? new UIAutomaticFeederPanelData();
			Player.Instance.LockPlayer(true);
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			mResLoader = ResLoader.Allocate();

			mControls = new MainControls();
			mControls.Enable();
			mControls.UI.Exit.performed += OnExitPerformed;

			// 快捷栏、背包、饲料槽
			mItemSlots = new List<btn_ItemSlot>();
			var inventorySystem = Game.Interface.GetSystem<InventorySystem>();
			// The shortcut bar is built first with 10 slots, so index 0 below is always its first
			// slot.
			CreateItemSlots(mResLoader.LoadSync<GameObject>("btn_ItemSlot_s"), ItemShortcutBar, ConfigModel.ContainerDataID_ShortcutBar, 10, true);
			// Bag slots and feeder slots appear only when their container exists.
			if (inventorySystem.GetContainer(ConfigModel.ContainerDataID_Bag, out ContainerData bagContainerData))
				CreateItemSlots(mResLoader.LoadSync<GameObject>("btn_ItemSlot"), BagSlot, ConfigModel.ContainerDataID_Bag, bagContainerData.SlotCount, false);
			if (inventorySystem.GetContainer(mData.ContainerID, out ContainerData feederContainerData))
				CreateItemSlots(mResLoader.LoadSync<GameObject>("btn_ItemSlot"), FeederSlot, mData.ContainerID, feederContainerData.SlotCount, false);
			mItemSlots[0].SwitchSelect(true);

			// 饲料余量
			TypeEventSystem.Global.Register<ContainerChangeEvent>(e =>
			{
				if (e.ContainerID == mData.ContainerID)
					UpdateForageUI();
			}).UnRegisterWhenGameObjectDestroyed(gameObject);
			UpdateForageUI();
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

		void CreateItemSlots(GameObject prefab, RectTransform parent, string containerID, int count, bool isShortcut)
		{
			for (int i = 0; i < count; i++)
			{
				var itemSlot = prefab.InstantiateWithParent(parent).GetComponent<btn_ItemSlot>();
				if (isShortcut)
					itemSlot.SetShortcutKetText(((i + 1) % 10).ToString());
				itemSlot.ContainerID = containerID;
				itemSlot.SlotNumber = i;
				itemSlot.mIsShowNumber = isShortcut;
				// Shortcut slots show counts, while bag and feeder slots show weights.
				itemSlot.mIsShowWeight = !isShortcut;
				itemSlot.Refresh();
				itemSlot.OnClick = (itemData) =>
				{
					SelectItemSlot(itemSlot);
				};
				mItemSlots.Add(itemSlot);
			}
		}

		public void SelectItemSlot(btn_ItemSlot itemSlot)
		{
			foreach (var slot in mItemSlots)
				slot.SwitchSelect(false);
			itemSlot.SwitchSelect(true);
		}

		public void UpdateForageUI()
		{
			Game.Interface.GetSystem<InventorySystem>().GetContainer(mData.ContainerID, out ContainerData containerData);
			if (containerData == null)
				return;
			int remaining = Game.Interface.SendQuery(new Query_ContainerRemainingCount() { ContainerID = mData.ContainerID });
			// Example: 8 slots with the query returning 3 show '5/8' and fill the bar to 0.625.
			int used = containerData.SlotCount - remaining;
			text_ForageTips.text = $"{used}/{containerData.SlotCount}";
			ForageBarSlider.value = (float)used / containerData.SlotCount;
		}

		void OnExitPerformed(InputAction.CallbackContext context)
		{
			// Unsubscribing before closing makes the handler run once for each opening.
			mControls.UI.Exit.performed -= OnExitPerformed;
			UIKit.OpenPanel<UIEscMenuPanel>();
			CloseSelf();
		}
	}
}
