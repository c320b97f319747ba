/*
 * Builds the battle item menu from the shortcut bar and bag containers, keeping only items whose
 * effect entry allows use in battle. Each slot's click highlights it and refills the detail panel
 * from the inventory system. The Use button closes the menu and queues a battle action. A capture
 * item goes straight at the current enemy pet. Any other item first opens the pet team picker and
 * targets the chosen team member. After queuing, a continue event resumes the player turn. The
 * menu closes from the close button or the UI Exit input action, and CloseSelf releases the
 * controls and the loader.
 */
using System;
using System.Collections.Generic;
using cfg.item;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Torvibex
{
	public class ItemMenu : ViewController, IController
	{
		ResLoader mResLoader = null;
		/// <summary>
		/// Every slot created by Init, so SelectItemSlot can clear the highlight on all of them.
		/// </summary>
		List<btn_ItemSlot> mSlots;
		GameObject mSlotPrefab;
		/// <summary>
		/// Input actions created in Init; CloseSelf disables and disposes them.
		/// </summary>
		MainControls mControls;

		public UnityEngine.UI.Button btn_Close;
		public UnityEngine.UI.Text text;
		public RectTransform BagSlot;
		public RectTransform Tag;
		public UnityEngine.UI.Text text_ItemName;
		public UnityEngine.UI.Text text_ItemWeight;
		public UnityEngine.UI.Text text_ItemCount;
		public UnityEngine.UI.Image img_ItemIcon;
		public UnityEngine.UI.Text text_itemDesc;
		public UnityEngine.UI.Button btn_UseItem;

		public void Init()
		{
			this.mSlots = new List<btn_ItemSlot>();
			// load
			this.mResLoader = ResLoader.Allocate();
			this.mSlotPrefab = this.mResLoader.LoadSync<GameObject>("btn_ItemSlot");
			var itemEffects = this.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap;
			// load Item
			this.GetSystem<InventorySystem>().GetContainerInventory(ConfigModel.ContainerDataID_ShortcutBar, out var shortcutBarBags);
			// Shortcut bar entries come first and bag entries after, so the display order follows
			// that container order.
			for (int i = 0; i < shortcutBarBags.Count; i++)
			{
				// Skips items with no effect entry and items whose entry has UseInBattle off.
				if (!itemEffects.ContainsKey(shortcutBarBags[i].ItemID) || !itemEffects[shortcutBarBags[i].ItemID].UseInBattle)
				{
					continue;
				}

				var itemBagSlot = this.mSlotPrefab.InstantiateWithParent(this.BagSlot).GetComponent<btn_ItemSlot>();
				itemBagSlot.ContainerID = ConfigModel.ContainerDataID_ShortcutBar;
				itemBagSlot.SlotNumber = shortcutBarBags[i].SlotNumber;
				// Slots in this menu show weight and cannot be dragged.
				itemBagSlot.mIsShowWeight = true;
				itemBagSlot.mUnDrag = true;
				itemBagSlot.Refresh();
				// The closure captures this iteration's slot, so each click selects and shows its
				// own container and slot number.
				itemBagSlot.OnClick = (itemData) =>
				{
					this.SelectItemSlot(itemBagSlot);
					this.UpdateItemInfoUI(itemBagSlot.ContainerID, itemBagSlot.SlotNumber);
				};

				this.mSlots.Add(itemBagSlot);
			}

			this.GetSystem<InventorySystem>().GetContainerInventory(ConfigModel.ContainerDataID_Bag, out var bags);
			for (int i = 0; i < bags.Count; i++)
			{
				if (!itemEffects.ContainsKey(bags[i].ItemID) || !itemEffects[bags[i].ItemID].UseInBattle)
				{
					continue;
				}

				var itemBagSlot = this.mSlotPrefab.InstantiateWithParent(this.BagSlot).GetComponent<btn_ItemSlot>();
				itemBagSlot.ContainerID = ConfigModel.ContainerDataID_Bag;
				itemBagSlot.SlotNumber = bags[i].SlotNumber;
				itemBagSlot.mIsShowWeight = true;
				itemBagSlot.mUnDrag = true;
				itemBagSlot.Refresh();
				itemBagSlot.OnClick = (itemData) =>
				{
					this.SelectItemSlot(itemBagSlot);
					this.UpdateItemInfoUI(itemBagSlot.ContainerID, itemBagSlot.SlotNumber);
				};

				this.mSlots.Add(itemBagSlot);
			}

			// init itemInfo
			this.UpdateItemInfoUI("", 0);
			this.btn_Close.onClick.AddListener(() =>
			{
				this.CloseSelf();
			});
			
			this.mControls = new MainControls();
			this.mControls.Enable();
			// The Exit handler removes itself before closing, so it runs at most once per menu.
			this.mControls.UI.Exit.performed += OnExitPerformed;
		}

		public void CloseSelf()
		{
			// Input is disabled and disposed first, so no further Exit events reach a menu that is
			// being destroyed.
			this.mControls.Disable();
			this.mControls.Dispose();
			// recycle Res
			this.mResLoader.Recycle2Cache();
			this.mResLoader = null;
			// close panel
			this.gameObject.DestroySelfGracefully();
		}

		/// <summary>
		/// 选择物品菜单的物品格
		/// </summary>
		/// <param name="itemSlot"></param>
		public void SelectItemSlot(btn_ItemSlot itemSlot)
		{
			foreach (var slot in this.mSlots)
			{
				slot.SwitchSelect(false);
			}

			itemSlot.SwitchSelect(true);
		}

		public void UpdateItemInfoUI(string containerID, int slotNumber)
		{
			this.text_ItemName.text = "";
			this.text_ItemWeight.text = "";
			this.text_ItemCount.text = "";
			this.img_ItemIcon.enabled = false;
			this.text_itemDesc.text = "";
			// All fields are reset and old Use listeners removed first. Without this, selecting
			// another slot would stack handlers for earlier items, and a slot with no data would
			// keep stale text.
			this.btn_UseItem.onClick.RemoveAllListeners();
			// 获取物品数据
			this.GetSystem<InventorySystem>().GetInventory(containerID, slotNumber, out var itemData);
			if (itemData == null)
			{
				// When the slot has no data, the panel stays blank and the Use button keeps
				// whatever visibility it had.
				return;
			}
			// 更新物品信息UI
			this.img_ItemIcon.enabled = true;
			cfg.item.Item itemInfoData = itemData.GetInfoData();
			this.text_ItemName.text = itemInfoData.Name.Localized();
			// Shows the stack's total weight with one decimal place: a unit weight of 0.5 with a
			// count of 3 gives "1.5".
			this.text_ItemWeight.text = (itemInfoData.Weight * itemData.Count).ToString("n1");
			this.text_ItemCount.text = $"x{itemData.Count}";
			// Loads the icon atlas through this menu's loader, so that loader must still be
			// allocated when a slot is selected.
			this.img_ItemIcon.sprite = this.mResLoader.LoadSync<UnityEngine.U2D.SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(itemInfoData.Icon);
			this.text_itemDesc.text = itemInfoData.Desc.Localized();
			// 判断是否能使用
			this.btn_UseItem.Hide();
			if (this.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap.ContainsKey(itemInfoData.Id))
			{
				this.btn_UseItem.Show();
				// 绑定使用按钮
				this.btn_UseItem.onClick.AddListener(() =>
				{
					// The itemData captured when the slot was selected is what gets used, even
					// though the menu closes first.
					CloseSelf();
					UseItem(itemData);
				});
			}
		}

		public void UseItem(InventoryItemData Data)
		{
			var itemEffect = this.GetModel<ConfigModel>().GetTable().TbItemEffect.DataMap;
			// The Use button is only wired when this effect entry exists, so the lookup finds an
			// entry on that path.
			if (itemEffect[Data.ItemID].FunctionType == FunctionType.PetCapture)
			{
				Sequence mySequence = DOTween.Sequence();
				mySequence.AppendCallback(() => { UIKit.GetPanel<UIBattlePanel>().CloseBattleMenu(); });
				// The battle menu closes first. After a 0.5 second pause, the action is queued and
				// the player turn continues.
				mySequence.AppendInterval(0.5f);
				mySequence.AppendCallback(() =>
				{
					BattleSceneMgr.Instance.FlowController.AddAction(new UseItemBattleAction()
					{
						Item = Data,
						Target = BattleSceneMgr.Instance.DataContext.CurBattleEnemyPet,
						Team = TeamType.PLAYER
					});
					TypeEventSystem.Global.Send(new ContinueEvent()
					{
						Keyword = "PlayerTurnEvent"
					});
				});
			}
			else
			{
				UIKit.GetPanel<UIBattlePanel>().OpenPetTeam((b) =>
				{
					if (!b.BattlePetData.CanBattle())
					{
						b.img_Tag.Show();
						b.img_Mask.enabled = true;
						b.img_Tag.GetComponentInChildren<UnityEngine.UI.Text>().text = "Dead".Localized();
					}

					if (b.BattlePetData == BattleSceneMgr.Instance.DataContext.CurBattlePlayerPet)
					{
						b.img_Tag.Show();
						b.img_Tag.GetComponentInChildren<UnityEngine.UI.Text>().text = "In Battle".Localized();
					}
				}, (index) =>
				{
					Sequence mySequence = DOTween.Sequence();
					mySequence.AppendCallback(() => { UIKit.GetPanel<UIBattlePanel>().CloseBattleMenu(); });
					mySequence.AppendInterval(0.5f);
					mySequence.AppendCallback(() =>
					{
						BattleSceneMgr.Instance.FlowController.AddAction(new UseItemBattleAction()
						{
							Item = Data,
							Target = BattleSceneMgr.Instance.DataContext.PlayerTeam[index],
							Team = TeamType.PLAYER
						});
						TypeEventSystem.Global.Send(new ContinueEvent()
						{
							Keyword = "PlayerTurnEvent"
						});
					});
				});
			}
		}

		private void OnExitPerformed(InputAction.CallbackContext context)
		{
			this.mControls.UI.Exit.performed -= OnExitPerformed;
			CloseSelf();
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
