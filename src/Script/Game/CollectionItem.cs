/*
 * Each call to Collect counts as one hit from the player. It checks the held tool, charges
 * stamina, then lowers the item's hp and the tool's durability. At zero hp it spawns drops,
 * records the respawn, broadcasts CollectionBrokenEvent and removes itself. Interaction tips come
 * from the shared UITipsPop panel.
 */
using System.Collections.Generic;
using cfg.item;
using cfg.tool;
using QFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Torvibex
{
	/// <summary>
	/// 场景采集物(树、石头、草)：由CollectionMgr按采集物地图创建，敲击(Collect)扣除耐久，破坏后掉落并记录重生时间
	/// </summary>
	public class CollectionItem : ViewController, ICanInteract, IController
	{
		public int ConfigID;
		/// <summary>
		/// -1 means not yet set. The first Collect loads Hp from config, and later hits keep
		/// lowering the value it holds.
		/// </summary>
		private float mHp = -1;

		private cfg.collection.Collection GetInfoData()
		{
			return this.GetModel<ConfigModel>().GetTable().TbCollection.DataMap[ConfigID];
		}

		public List<InteractTips> GetInteractType()
		{
			// Old tips are cleared so only this item's Collect tip shows. The layout rebuild below
			// sizes the list in the same frame.
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			var tips = new List<InteractTips>
			{
				UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Collect, ConfigModel.InteractTipsIcon_Interact, GetInfoData().Name.Localized())
			};
			LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
			return tips;
		}

		public string GetInteractAnimationName(InteractionOptions interactionOption)
		{
			return interactionOption == InteractionOptions.Collect ? "Work" : "";
		}

		public void Collect(GameObject gameObject)
		{
			var player = gameObject.GetComponent<Player>();
			var info = GetInfoData();
			// The hp is loaded here rather than in Awake, so ConfigID can be assigned after the
			// component is created.
			if (mHp < 0) mHp = info.Hp;
			var tool = player.PlayerState.HandheldItem;
			bool byHand = info.ToolType == ToolType.HAND;
			// Unless the item can be gathered by hand, it needs a held TOOL item with a TbTool
			// entry whose Type matches the item's ToolType.
			if (!byHand && (tool == null || tool.GetInfoData().ItemType != ItemType.TOOL ||
			                !this.GetModel<ConfigModel>().GetTable().TbTool.DataMap.TryGetValue(tool.ItemID, out var toolInfo) || toolInfo.Type != info.ToolType))
			{
				// A wrong or missing tool still costs stamina at the tool rate, but deals no
				// damage.
				this.SendCommand(new Command_SetPlayerCurSTM() { Value = -player.PlayerState.GetExpendStaminaPerSecond(true) });
				player.PlayerAnimation.Talk("Maybe I need a tool...".Localized(), true);
				return;
			}

			this.SendCommand(new Command_SetPlayerCurSTM() { Value = -player.PlayerState.GetExpendStaminaPerSecond(byHand) });
			// Example: with Hp 10 and work speed 3, hits leave 7, 4, 1 and then -2. The fourth hit
			// breaks the item.
			mHp -= player.PlayerState.GetWorkSpeed(byHand);
			if (!byHand)
			{
				// Durability wears only when a tool is used, never for hand gathering.
				tool.CurDurability -= player.PlayerState.GetExpenddurabilityPerSecond(false);
				// A worn-out tool loses one from its stack through the InventorySystem.
				if (tool.CurDurability <= 0)
				{
					player.PlayerAnimation.Talk("The tool is no longer usable".Localized(), true);
					this.GetSystem<InventorySystem>().ChangeItemCount(tool, -1);
				}
			}
			// Everything after this runs once, on the hit that brings hp to zero or below.
			if (mHp > 0) return;

			var drops = new List<ItemExchange>(info.Drop);
			// Random.value falls in [0,1], so a probability of 0.3 adds the extra drops on about
			// 30% of breaks.
			if (Random.value < info.ExtraDropProbability) drops.AddRange(info.ExtraDropItem);
			foreach (var item in drops)
				this.SendCommand(new Command_AddInventoryIntoScene()
				{
					ItemID = item.Id,
					Count = item.Num,
					PositionX = transform.position.x,
					PositionY = transform.position.y,
					KeyValues = InventorySystem.ParseItemExchangeKeyValues(item)
				});
			// The respawn record is keyed by the active scene and this position. ResetTime is
			// multiplied by 1000, so 1.5 becomes 1500.
			this.GetSystem<CollectionSystem>().AddCollectionRecord(SceneManager.GetActiveScene().name, transform.position, (long)(info.ResetTime * 1000));
			TypeEventSystem.Global.Send(new CollectionBrokenEvent() { ConfigID = ConfigID });
			this.gameObject.DestroySelfGracefully();
		}

		/// <summary>
		/// Only Collect does anything; these interaction entry points are left empty.
		/// </summary>
		public void SwitchInteractEffect(bool on, InteractTrigger trigger) { }
		public void Interact(GameObject gameObject) { }
		public void Work(GameObject gameObject) { }
		public void Cancel(GameObject gameObject) { }
		public void Details(GameObject gameObject) { }

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
