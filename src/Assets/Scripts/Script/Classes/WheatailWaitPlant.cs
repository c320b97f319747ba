/*
 * Two-step pet care task driven by a FarmPhaseType state machine. In Work, repeated Work calls
 * fill a progress bar; in Wait, the bar fills by itself. Phase 0 consumes one forage item from the
 * player's hand and leads to Wait once full. A full Wait bar sends FeedTheTorvibexEvent, raises
 * the phase and re-enters Work. Later phases need a held watering can, and a full Work bar sends
 * WaterTheTorvibexEvent. While a TimeSwitchChangeEvent has switched time off, both bars stop.
 */
using System;
using System.Collections.Generic;
using cfg.farm;
using cfg.item;
using cfg.tool;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class WheatailWaitPlant : ViewController, ICanInteract, IController
	{
		/// <summary>
		/// Holds Work only while in the Work state, so that is the only time GetInteractType offers
		/// a tip.
		/// </summary>
		private             InteractionOptions     mInteractionOptions;
		private             FSM<FarmPhaseType>     mFarmFsm;

		public              BoxCollider2D          InteractFocus;
		
		public              RectTransform          WorldTips;
		public              Image                  img_Progress;
		public              Image                  img_Icon;
		private             string                 mTipsStr_Work;

		private             ResLoader              mResLoader;

		/// <summary>
		/// 0 means feeding and any higher value means watering. It rises only when Wait completes.
		/// </summary>
		private             int    mCurPhase; 
		/// <summary>
		/// Work progress in seconds against a target of 2. The bar shows their ratio, so 1 s of
		/// work gives 0.5.
		/// </summary>
		private             float  mCurrentWorkLoad;
		private             float  mTargetWorkLoad ;
		
		public              SpecifiedBehaviorEventTrigger FeedTheTorvibexEvent;
		public              SpecifiedBehaviorEventTrigger WaterTheTorvibexEvent;
		
		/// <summary>
		/// When false, Update skips the state machine entirely.
		/// </summary>
		private             bool mTimeSwitch = true;
		public              Pet  Pet;
		public void Init()
		{
			mResLoader         = ResLoader.Allocate();
			mCurrentWorkLoad   = 0;
			mTargetWorkLoad    = 2;
			mHasForage         = false;
			// The machine is built once; a later Init only resets the counters and restarts Work.
			if (mFarmFsm == null )
			{
				mFarmFsm = new FSM<FarmPhaseType>();
				mFarmFsm.State(FarmPhaseType.Work)
					.OnCondition(() => { return true; })
					.OnEnter(() =>
					{
						mInteractionOptions        = InteractionOptions.Work;
						// Icon, tip text and the later emoji and talk line read mCurPhase on
						// entry. The second visit therefore shows watering.
						img_Icon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite(mCurPhase==0?"UI_ChongWu_GongZuoJiNeng_Caring":"UI_ChongWu_GongZuoJiNeng_Watering");
						img_Progress.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite("UI_Common_ChangJingJingDu_WeiWanCheng");
						img_Progress.fillAmount = 0;
						mCurrentWorkLoad   = 0;
						mTipsStr_Work = String.Format("[{0}] {1}","Hold".Localized(),mCurPhase==0? "喂养".Localized() : "浇水".Localized());

						DOTween.Sequence().AppendInterval(1).AppendCallback(() =>
						{
							Pet.PlayEmojiAnimation(mCurPhase==0?"Emoji_XiangChi" : "Emoji_Can");
						}).AppendInterval(2).AppendCallback(() =>
						{
							Player.Instance.PlayerAnimation.Talk(mCurPhase==0?"这是饿了？".Localized() :"这是...需要浇水？".Localized(), true);
						});
						TypeEventSystem.Global.Send(new UpdateInteractTypeEvent(){canInteract = this});
					}).OnExit(() =>
					{
						mInteractionOptions = InteractionOptions.None;
					})
					.OnUpdate(() =>
					{
						// For example, 1.5 of 2 gives 0.75. Work stops adding once the load
						// reaches 2.
						img_Progress.fillAmount = mCurrentWorkLoad / mTargetWorkLoad;
						if (img_Progress.fillAmount >= 1)
						{
							// Only feeding leads to Wait. In later phases the state stays Work and
							// sends the water event.
							if (mCurPhase == 0)
							{
								mFarmFsm.ChangeState(FarmPhaseType.Wait);
							}
							else
							{
								WaterTheTorvibexEvent.Send();
							}
						}
					});
				
				
				mFarmFsm.State(FarmPhaseType.Wait)
					.OnCondition(() => { return true; })
					.OnEnter(() =>
					{
						mInteractionOptions        = InteractionOptions.None;
						img_Icon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite("UI_Common_Waiting");
						img_Progress.fillAmount = 0;
					}).OnExit(() =>
					{
						mInteractionOptions = InteractionOptions.None;
					})
					.OnUpdate(() =>
					{
						// Fills at 0.2 per second, so Wait lasts about 5 s of unpaused time.
						img_Progress.fillAmount += Time.deltaTime * 0.2f;
						if (img_Progress.fillAmount >= 1)
						{
							// The phase rises before Work is re-entered so that OnEnter picks the
							// watering visuals.
							FeedTheTorvibexEvent.Send();
							mCurPhase++;
							mFarmFsm.ChangeState(FarmPhaseType.Work);
						}
					});
			}

			mFarmFsm.StartState(FarmPhaseType.Work);
			
			TypeEventSystem.Global.Register<TimeSwitchChangeEvent>(e =>
			{
				mTimeSwitch = e.On;
			}).UnRegisterWhenGameObjectDestroyed(gameObject);
		}
		
		void Start()
		{
			Init();
		}
		
		void Update()
		{
			if (!mTimeSwitch)
			{
				return;
			}
			mFarmFsm?.Update();
		}
		
		private void OnDestroy()
		{
			mResLoader.Recycle2Cache();
			mResLoader = null;
			mFarmFsm = null;
		}

		public void Cancel(GameObject gameObject)
		{
			
		}
		
		public List<InteractTips> GetInteractType()
		{
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			List<InteractTips> list = new List<InteractTips>();
			
			if ((mInteractionOptions & InteractionOptions.Work) == InteractionOptions.Work)
			{
				list.Add(UIKit.GetPanel<UITipsPop>()
					.CreateInteractTips(InteractionOptions.Work, ConfigModel.InteractTipsIcon_Interact, mTipsStr_Work));
			}

			LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
			return list;

		}

		public string GetInteractAnimationName(InteractionOptions interactionOption)
		{
			string animationName = "";
			switch (interactionOption)
			{
				case InteractionOptions.Work:
					animationName = mCurPhase==0?"Work":"Work_Water";
					break;
				case InteractionOptions.Interact:
					break;
				case InteractionOptions.Cancel:
					break;
				case InteractionOptions.Interact | InteractionOptions.Cancel:
					break;
				case InteractionOptions.Collect:
					break;
				case InteractionOptions.Details:
					break;
			}

			return animationName;
		}
		
		public void SwitchInteractEffect(bool on,  InteractTrigger trigger)
		{
			
		}
		public void Interact(GameObject gameObject)
		{
		}

		/// <summary>
		/// Once set, phase 0 takes only one item however many Work calls follow. Init resets it.
		/// </summary>
		private bool  mHasForage;

		/// <summary>
		/// Each call first checks the required held item. On failure the player says what is
		/// needed, returns to Idle and makes no progress. On success the player is put in Work
		/// status and progress is added.
		/// </summary>
		public void Work(GameObject gameObject)
		{
			
			var player = gameObject.GetComponent<Player>();
			
			TbTool toolsInfoData = Game.Interface.GetModel<ConfigModel>().GetTable().TbTool;
			InventorySystem           inventorySystemSystem          = Game.Interface.GetSystem<InventorySystem>();
			
			if (mCurPhase == 0)
			{
				// 喂食
				if (!mHasForage)
				{
					if (player.PlayerState.HandheldItem == null || player.PlayerState.HandheldItem.GetInfoData().ItemSubType != ItemSubType.FORAGE)
					{
						player.PlayerAnimation.Talk(String.Format("I need {0} ...".Localized(), ItemSubType.FORAGE.ToString().Localized()), true);

						if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Idle)
						{
							player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Idle);
						}
						return;
					}
					
					inventorySystemSystem.ChangeItemCount(player.PlayerState.HandheldItem, -1);
					mHasForage = true;
					
				}

			}
			else
			{
				// 浇水

				if (player.PlayerState.HandheldItem == null ||
				    player.PlayerState.HandheldItem.GetInfoData().ItemType != ItemType.TOOL ||
				    toolsInfoData.DataMap[player.PlayerState.HandheldItem.ItemID].Type != ToolType.WateringCan)
				{

					// A missing item, a non-tool item or a tool other than a watering can all fail
					// here. The can is not consumed.
					player.PlayerAnimation.Talk(String.Format("I need {0} ...".Localized(), ToolType.WateringCan.ToString().Localized()), true);
					
					if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Idle)
					{
						player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Idle);
					}
					return;
					
				}
			}
			
			if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work)
			{
				player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);
			}
			// 体力判定
			if (mFarmFsm.CurrentStateId == FarmPhaseType.Work && mCurrentWorkLoad < mTargetWorkLoad)
			{
				// Costs the per-second stamina times the frame time and adds 1 per second of
				// progress, so 2 s fills the bar. Nothing is charged in Wait or once the bar is
				// full.
				Game.Interface.SendCommand(new Command_SetPlayerCurSTM() { Value = -player.PlayerState.GetExpendStaminaPerSecond(true) * Time.deltaTime});
					
					mCurrentWorkLoad  += (1 ) * Time.deltaTime;
			}
		}

		public void Collect(GameObject gameObject)
		{
		}

		public void Details(GameObject gameObject)
		{
		}
		
		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
