/*
 * A watering target that needs 2 units of work. Each Work call checks that the player holds a
 * watering can, switches the player to Work, drains stamina and adds progress scaled by deltaTime.
 * When progress reaches the target, the world tips are hidden, the focus collider is disabled and
 * the trigger event is sent. The options other than Work do nothing here.
 */
using cfg.item;
using cfg.tool;
using QFramework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class Seed : ViewController, ICanInteract
	{
		private float mCurrentWorkLoad;
		private float mTargetWorkLoad;
		private InteractionOptions mInteractionOptions;

		public BoxCollider2D InteractFocus;
		public SpriteRenderer OccupiedArea;
		public RectTransform WorldTips;
		public Image img_Progress;
        public SpecifiedBehaviorEventTrigger SelfSpecifiedBehaviorEventTrigger;

		private void UpProgress(float value) 
		{
			// Once progress reaches the target, later calls return immediately, so Send runs at
			// most once.
			if (mCurrentWorkLoad >= mTargetWorkLoad) 
			{
				return;
			}
			mCurrentWorkLoad += value;
			if(mCurrentWorkLoad < mTargetWorkLoad)
			{
				// Example: with a work speed of 1 and a deltaTime of 0.02, each call adds 0.02, so
				// 100 calls fill the bar.
				img_Progress.fillAmount = mCurrentWorkLoad / mTargetWorkLoad;
			}
			else
			{
				WorldTips.Hide();
				InteractFocus.enabled = false;
                SelfSpecifiedBehaviorEventTrigger.Send();
			}
		}

		private void Start()
		{
			mCurrentWorkLoad = 0;
			mTargetWorkLoad = 2;
			mInteractionOptions = InteractionOptions.Work;
			// A value of zero only initialises the progress bar fill to 0.
			UpProgress(0);
		}

		public new List<InteractTips> GetInteractType() 
		{
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            List<InteractTips> tips = new List<InteractTips>();
			// Work is the only flag Start assigns, so this adds the single "Watering" tip.
			if ((mInteractionOptions & InteractionOptions.Work) != 0)
			{
                tips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Work, ConfigModel.InteractTipsIcon_Interact,"Watering".Localized()));
            }
			LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
            return tips;
        }
		
		public new string GetInteractAnimationName(InteractionOptions interactionOption)
		{
			var animationName = "";
            switch (interactionOption)
			{
				case InteractionOptions.Work:
					animationName = "Work_Water";
					break;
			}
			return animationName;

        }

		public new void Cancel(GameObject gameObject)
		{
			
		}

		public new void Collect(GameObject gameObject)
		{
			
		}

		public new void Details(GameObject gameObject)
		{
			
		}

		public new void Interact(GameObject gameObject)
		{
		
		}

		public new void SwitchInteractEffect(bool on, InteractTrigger trigger) 
		{
			OccupiedArea.enabled = on;
        }

		public new void Work(GameObject gameObject)
		{
			Player player = gameObject.GetComponent<Player>();
			// The checks short-circuit, so a null held item is never dereferenced. The tool table
			// is consulted only for items whose type is TOOL.
			if (
				player.PlayerState.HandheldItem == null 
				|| player.PlayerState.HandheldItem.GetInfoData().ItemType != ItemType.TOOL
				||this.GetModel<ConfigModel>().GetTable().TbTool.DataMap[player.PlayerState.HandheldItem.ItemID].Type != ToolType.WateringCan)
			{
				// Without a watering can the player says what is missing and falls back to Idle,
				// and neither stamina nor progress changes.
				player.PlayerAnimation.Talk(string.Format("I need {0} ...".Localized(), ToolType.WateringCan.ToString().Localized()), true);
				if(player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Idle)
				{
					player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Idle);
				}
				return;
            }
			else
			{
				// Entering Work and showing the can sprite happen only on the first call. Later
				// calls skip straight to the stamina drain.
				if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work)
				{
                    player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);
					var toolData = this.GetModel<ConfigModel>().GetTable().TbTool.DataMap[player.PlayerState.HandheldItem.ItemID];
					var itemData = this.GetModel<ConfigModel>().GetTable().TbItem
                        .DataList.Find(d => d.Id == player.PlayerState.HandheldItem.ItemID);
                    player.PlayerAnimation.ShowTool(true);
                    player.PlayerAnimation.SetToolSprite(itemData.Icon);
                }
            }
            // Stamina drops by the per-second cost times deltaTime on every valid call, including
            // the one that completes the progress.
            this.SendCommand(new Command_SetPlayerCurSTM() { Value = -player.PlayerState.GetExpendStaminaPerSecond(false) * Time.deltaTime });
			UpProgress(player.PlayerState.GetWorkSpeed(false) * Time.deltaTime);
		}
	}
}
