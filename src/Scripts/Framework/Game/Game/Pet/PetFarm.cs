/*
 * Runs a pet's farm plot as a two-state machine keyed by the configured phase type. In Work, a
 * shared job is registered with ManageSystem for pets to advance, and a player holding Work can
 * push progress each call. In Wait, a countdown bar is shown. Init must run first: it builds the
 * states once, loads FarmData for the pet's ID, starts the state the config names for the current
 * phase, and subscribes to status-change, phase-complete and time-switch events. On phase
 * completion the handler drops the reward items into the scene, grants experience and starts the
 * next phase's state. Cancel moves the pet back to the party or to storage.
 */
using System;
using System.Collections.Generic;
using cfg.pet;
using DG.Tweening.Core;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class PetFarm : ViewController, ICanInteract, IController
	{
		/// <summary>
		/// Flags that decide which tips GetInteractType builds; every state exit resets them to
		/// None.
		/// </summary>
		private InteractionOptions mInteractionOptions = InteractionOptions.None;
		private FSM<cfg.farm.FarmPhaseType> mFarmFsm;
		private FarmData mFarmData;
		private Pet mPet;
		private string mTipsStr_Interact;
		private string mTipsStr_Work;
		private UIWorkProgressPanel mWorkProgressPanel;
		public RectTransform FarmWorldTips;
		public Image bg;
		public Image img_FarmProgress;
		public Image img_FarmIcon;
		private string mIconName;
		private string mTitleKey;
		private Work mWork;
		private Action<bool> mSelectAction;
		private List<Vector3> WorkPositions;
		private Vector3 mSpawnPoint;
		private ResLoader mResLoader;

		/// <summary>
		/// Set by TimeSwitchChangeEvent. While it is false, Update skips the state OnUpdate, but
		/// LateUpdate still runs.
		/// </summary>
		private bool mTimeSwitch = true;

		/// <summary>
		/// 初始化农场宠物
		/// </summary>
		/// <param name="pet"></param>
		/// <param name="selectAction">是否选中的行为</param>
		/// <param name="workPositions">工作位置</param>
		public void Init (Pet pet, Action<bool> selectAction, List<Vector3> workPositions, Vector3 SpawnPoint)
		{
			mPet = pet;
			mSelectAction = selectAction;
			mSpawnPoint = SpawnPoint;
			// With no positions given, the pet's own position is the only work spot.
			if (workPositions == null) {
				WorkPositions = new List<Vector3> ();
				WorkPositions.Add (pet.transform.position);
			} else {
				WorkPositions = workPositions;
			}
			mResLoader = ResLoader.Allocate ();
			// States are built only on the first Init. Their lambdas read fields, so later calls
			// reuse them with the current data.
			if (mFarmFsm == null) {
				mFarmFsm = new FSM<cfg.farm.FarmPhaseType> ();
				mFarmFsm.State (cfg.farm.FarmPhaseType.Work)
				 .OnCondition (() => true)
				 .OnEnter (() => {
						 mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Work | InteractionOptions.Details;
						 FarmWorldTips.Show ();
						 var manageSkillInfo = mFarmData.GetNeedManageSkillInfo ();
						 img_FarmIcon.sprite = mResLoader.LoadSync<SpriteAtlas> (ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite (manageSkillInfo.Icon);
						 img_FarmProgress.sprite = mResLoader.LoadSync<SpriteAtlas> (ConfigModel.SpriteAtlas_UI_Common).GetSprite ("UI_Common_ChangJingJingDu_WeiWanCheng");
						 mTitleKey = manageSkillInfo.ManageSkillType.ToString ();
						 mTipsStr_Work = $"[{"Hold".Localized ()}] {manageSkillInfo.ManageSkillType.ToString ().Localized ()}";
						 mIconName = manageSkillInfo.Icon;
						 // mWork is passed by ref below, so whatever instance AddWork leaves in it
						 // is the one subscribed to and finished later.
						 mWork = new Work ();
						 this.GetSystem<ManageSystem> ().AddWork (
								 mPet.mPetData.ID,
								 manageSkillInfo.ManageSkillType,
								 1,
								 (f) => {
									 // Returns true when this plot can take no more work: the
									 // state is no longer Work, the load is past the target
									 // (strictly greater, so a load equal to the target still
									 // accepts), or Caring needs forage and no container exists.
									 // Otherwise it applies positive f and returns false.
									 if (mFarmFsm.CurrentStateId != cfg.farm.FarmPhaseType.Work) {
										 return true;
									 }
									 if (mFarmData.CurrentWorkLoad > mFarmData.TargetWorkLoad) {
										 return true;
									 }
									 if (f > 0) {
										 // Caring with no forage on the plot takes one forage item
										 // from the first container that has one. If containers
										 // exist but none holds forage, progress is still applied.
										 if (mFarmData.GetNeedManageSkillInfo ().ManageSkillType == ManageSkillType.Caring && !mFarmData.HasForage) {
											 //从饲料容器中消耗一个饲料
											 var containerIDs = Architecture<Game>.Interface.GetSystem<ConstructionSystem> ().GetForageContainers (Vector3.zero);
											 if (containerIDs == null || containerIDs.Count <= 0) {
												 return true;
											 }
											 foreach (var item in containerIDs) {
												 this.GetSystem<InventorySystem> ().GetContainerInventory (item.ID, out var container);
												 if (container.Count <= 0) {
													 continue;
												 }
												 var SelItemData = this.GetSystem<InventorySystem> ().FindForageItem (container);
												 if (SelItemData != null) {
													 this.GetSystem<InventorySystem> ().ChangeItemCount (SelItemData,-1);
													 mFarmData.HasForage = true;
													 break;
												 }
											 }
										 }
										 mFarmData.UpProgress (f);
									 }
									 return false;
								 },
								 WorkPositions,
								 mFarmData.GetInfoData ().MaxWorkerCount,
								 ref mWork);
						 // Keeps an open progress panel's worker list in step with the job's team.
						 mWork.PetTeamChange += (pets) => {
							 if (mWorkProgressPanel != null) {
								 mWorkProgressPanel.UpdateWorker (pets);
							 }
						 };
						 //播放动画
						 mPet.SetAnimation ("Plant");
						 // Gathering uses the Normal skin; every other skill uses Plant.
						 mPet.SetSkin (manageSkillInfo.ManageSkillType == ManageSkillType.Gathering ? "Normal" : "Plant");
						 TypeEventSystem.Global.Send (new UpdateInteractTypeEvent {
							 canInteract = this,
						 });
					 }).OnExit (() => {
						 mInteractionOptions = InteractionOptions.None;
						 FarmWorldTips.Hide ();
						 // Marks the job finished and drops it so no more progress is routed to
						 // this plot.
						 if (mWork != null) {
							 mWork.IsFinish = true;
							 mWork = null;
						 }
						 if (mWorkProgressPanel != null) {
							 mWorkProgressPanel.ClosePanel ();
							 mWorkProgressPanel = null;
						 }
					 })
					.OnUpdate (() => {
						// Example: a load of 30 against a target of 120 fills 0.25.
						img_FarmProgress.fillAmount = mFarmData.CurrentWorkLoad / mFarmData.TargetWorkLoad;
					})
					.OnLateUpdate (() => {
						if (mWorkProgressPanel != null) {
							mWorkProgressPanel.ProgressUpdate (mFarmData.CurrentWorkLoad, mFarmData.TargetWorkLoad);
						}
					});
				mFarmFsm.State (cfg.farm.FarmPhaseType.Wait)
					.OnCondition (() => true)
					.OnEnter (() => {
						mInteractionOptions = InteractionOptions.Cancel;
						TypeEventSystem.Global.Send (new UpdateInteractTypeEvent {
							canInteract = this,
						});
						FarmWorldTips.Show ();
						img_FarmIcon.sprite = mResLoader.LoadSync<SpriteAtlas> (ConfigModel.SpriteAtlas_UI_Common).GetSprite ("UI_Common_Waiting");
						mTitleKey = "Waiting";
						mIconName = "UI_Common_Waiting";
						img_FarmProgress.fillAmount = 0;
						mPet.SetAnimation ("Plant");
						mPet.SetSkin ("Plant");
					}).OnExit (() => {
						mInteractionOptions = InteractionOptions.None;
						FarmWorldTips.Hide ();
					}).OnUpdate (() => {
						var phaseData = mFarmData.GetInfoData ().Phase[mFarmData.CurPhaseIndex];
						// The bar rises as the countdown falls: with WaitTime 60 and CountdownTime
						// 45 it fills 0.25.
						img_FarmProgress.fillAmount = 1 - (mFarmData.CountdownTime / phaseData.WaitTime);
					});
			}
			// Without farm data, Init stops here: no state is started and no events are
			// registered.
			this.GetSystem<FarmSystem> ().GetFarmData (mPet.mPetData.ID, out mFarmData);
			if (mFarmData == null) {
				return;
			}
			// The starting state is the FarmPhaseType of phase CurPhaseIndex in the TBFarm entry
			// for FarmID.
			mFarmFsm.StartState (Architecture<Game>.Interface.GetModel<ConfigModel> ().GetTable ().TBFarm.DataMap[mFarmData.FarmID].Phase[mFarmData.CurPhaseIndex].FarmPhaseType);
			TypeEventSystem.Global.Register<FarmPetStatusChangeEvent> (FarmPetStatusChangeEventHandle).UnRegisterWhenGameObjectDestroyed (gameObject);
			TypeEventSystem.Global.Register<FarmPhaseCompleteEvent> (FarmPhaseCompleteEventHandle).UnRegisterWhenGameObjectDestroyed (gameObject);
			TypeEventSystem.Global.Register<TimeSwitchChangeEvent> (e => {
				mTimeSwitch = e.On;
			}).UnRegisterWhenGameObjectDestroyed (gameObject);
		}

		public void FarmPetStatusChangeEventHandle (FarmPetStatusChangeEvent eventData)
		{
			if (eventData.FarmPetId != mPet.mPetData.ID) {
				return;
			}
			mFarmFsm.ChangeState (Architecture<Game>.Interface.GetModel<ConfigModel> ().GetTable ().TBFarm.DataMap[mFarmData.FarmID].Phase[mFarmData.CurPhaseIndex].FarmPhaseType);
		}

		public void FarmPhaseCompleteEventHandle (FarmPhaseCompleteEvent eventData)
		{
			if (eventData.FarmPetId != mPet.mPetData.ID) {
				return;
			}
			// Each tuple is (item ID, count), dropped at the event's ItemPosition.
			foreach (var item in eventData.Items) {
				Architecture<Game>.Interface.SendCommand (new Command_AddInventoryIntoScene {
					ItemID = item.Item1,
					Count = item.Item2,
					PositionX = eventData.ItemPosition.x,
					PositionY = eventData.ItemPosition.y,
				});
			}
			//添加经验
			PetTakeExp (mPet.mPetData);
			if (mWorkProgressPanel != null) {
				mWorkProgressPanel.ClosePanel ();
				mWorkProgressPanel = null;
			}
			//切换阶段
			mFarmFsm.StartState (Architecture<Game>.Interface.GetModel<ConfigModel> ().GetTable ().TBFarm.DataMap[mFarmData.FarmID].Phase[mFarmData.CurPhaseIndex].FarmPhaseType);
		}
		/// <summary>
		/// 宠物获得经验，等级提升
		/// </summary>
		/// <param name="pet"></param>
		private void PetTakeExp (PetData pet)
		{
			var BattleSystem = this.GetSystem<BattleSystem> ();
			// Example: rarity 2 gives stage 150. An extra rate of 0.2 makes the final factor 0.5 ×
			// 1.2 = 0.6, and the result is rounded to an int before LevelUp.
			int CurStage = pet.GetInfoData ().Rarity * 25 + 100;
			float extraExpPer = this.SendQuery (new Query_GetGameStateFlag<float> {
				Key = ConfigModel.Flag_PlayerModel_PetGetExpUpValue
			});
			int ExpNum = Mathf.RoundToInt (BattleSystem.EXPSettlement (CurStage, pet.Level * 0.5f, 1, pet.Level, 0.5f * (1 + extraExpPer)));
			pet.LevelUp (ExpNum);
		}

		private void Update ()
		{
			// Pauses the farm's state updates while the time switch is off.
			if (!mTimeSwitch) { return; }
			mFarmFsm?.Update ();
		}
		void OnDestroy ()
		{
			mResLoader.Recycle2Cache ();
			mResLoader = null;
			mFarmFsm = null;
		}
		private void LateUpdate ()
		{
			if (mFarmFsm != null) {
				mFarmFsm.LateUpdate ();
			}
		}
		public void Cancel (GameObject gameObject)
		{
			var petSystem = this.GetSystem<PetSystem> ();
			petSystem.GetAllPetData (LocationStatus.WithPlayer, "", "", out var petData);
			// Takes the first free one of the six party slots: with 0, 1 and 3 used, the pet goes
			// to slot 2. It returns as soon as one is found.
			for (int i = 0; i < 6; i++) {
				if (petData.FindIndex (t => t.SlotIndex == i) == -1) {
					mPet.mPetData.SetLocationStatus (LocationStatus.WithPlayer, "", "", i);
					this.GetSystem<FarmSystem> ().CleanUpInvalidFarmData ();
					if (mWork != null) { //移除工作
						mWork.IsFinish = true;
						mWork = null;
					}
					return;
				}
			}
			// Otherwise tries box1 to box5 in order, each with Pet_MaxBoxCount slots. If every
			// slot is full, nothing changes.
			for (int box = 1; box < 6; box++) {
				petSystem.GetAllPetData (LocationStatus.Stored, $"box{box}", "", out var petDataInBox);
				for (int i = 0; i < ConfigModel.Pet_MaxBoxCount; i++) {
					if (petDataInBox.FindIndex (t => t.SlotIndex == i) == -1) {
						mPet.mPetData.SetLocationStatus (LocationStatus.Stored, $"box{box}", "", i);
						this.GetSystem<FarmSystem> ().CleanUpInvalidFarmData ();
						if (mWork != null) {   //移除工作
							mWork.IsFinish = true;
							mWork = null;
						}
						return;
					}
				}
			}
		}

		public List<InteractTips> GetInteractType ()
		{
			// Old tips are cleared, then tips are built in the order Interact, Cancel, Work.
			// Details has no tip here.
			UIKit.GetPanel<UITipsPop> ()?.ClearAllInteractTips ();
			List<InteractTips> tips = new List<InteractTips> ();
			if ((mInteractionOptions & InteractionOptions.Interact) != 0) {
				tips.Add (UIKit.GetPanel<UITipsPop> ().CreateInteractTips (InteractionOptions.Interact, ConfigModel.InteractTipsIcon_Interact, mTipsStr_Interact));
			}
			if ((mInteractionOptions & InteractionOptions.Cancel) != 0) {
				tips.Add (UIKit.GetPanel<UITipsPop> ().CreateInteractTips (InteractionOptions.Cancel, ConfigModel.InteractTipsIcon_Cancel, "Take Bloomon Back".Localized (), 0.5f));
			}
			if ((mInteractionOptions & InteractionOptions.Work) != 0) {
				tips.Add (UIKit.GetPanel<UITipsPop> ().CreateInteractTips (InteractionOptions.Work, ConfigModel.InteractTipsIcon_Interact, mTipsStr_Work));
			}
			// Rebuilding now sizes the tip list in the same frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate (UIKit.GetPanel<UITipsPop> ().InteractTipsList.GetComponent<RectTransform> ());
			return tips;
		}

		public string GetInteractAnimationName (InteractionOptions interactionOption)
		{
			string AnimaitonName = "";
			switch (interactionOption) {
			case InteractionOptions.Interact:
				AnimaitonName = "Work";
				break;
			case InteractionOptions.Cancel:
				AnimaitonName = "Work";
				break;
			case InteractionOptions.Work:
				var table_Tool = Architecture<Game>.Interface.GetModel<ConfigModel> ().GetTable ().TbTool;
				var needToolType = mFarmData.GetInfoData ().Phase[mFarmData.CurPhaseIndex].NeedTool;
				// Bare hands use Work. Any other tool uses the animation of the first tool entry
				// of that type.
				AnimaitonName = needToolType == cfg.tool.ToolType.HAND ? "Work" : (table_Tool.DataList.Find (d => d.Type == needToolType).WorkAnimationName);
				break;
			case InteractionOptions.Collect:
				break;
			case InteractionOptions.Details:
				break;
			}
			return AnimaitonName;
		}
		public void SwitchInteractEffect (bool on, InteractTrigger trigger)
		{
			// The selection callback always runs; the progress panel only opens or closes in the
			// Work state.
			mSelectAction?.Invoke (on);
			if (mFarmFsm.CurrentStateId == cfg.farm.FarmPhaseType.Work) {
				if (on) {
					//显示界面
					mWorkProgressPanel = UIKit.OpenPanel<UIWorkProgressPanel> (new UIWorkProgressPanelData {
						AtlasName = ConfigModel.SpriteAtlas_UI_ChongWu,
						IconName = mIconName,
						TitleKey = mTitleKey
					});
					// A freshly opened panel starts with the job's current workers.
					mWorkProgressPanel.UpdateWorker (mWork.Pets);
				} else {
					if (mWorkProgressPanel != null) {
						mWorkProgressPanel.ClosePanel ();
						mWorkProgressPanel = null;
					}
				}
			}
		}
		public void Interact (GameObject gameObject)
		{
		}

		/// <summary>
		/// 开始工作
		/// </summary>
		/// <param name="gameObject"></param>
		public void Work (GameObject gameObject)
		{
			// Stamina, progress and durability below are per-second rates times Time.deltaTime, so
			// each call applies one frame's worth.
			var player = gameObject.GetComponent<Player> ();
			var table_Tool = Architecture<Game>.Interface.GetModel<ConfigModel> ().GetTable ().TbTool;
			var inventorySys = Architecture<Game>.Interface.GetSystem<InventorySystem> ();
			var needToolType = mFarmData.GetNeedToolInfo ();
			//工具检测
			if (needToolType != cfg.tool.ToolType.HAND) {
				// A non-hand phase needs a held TOOL item whose config type matches. Otherwise the
				// player says what is needed and drops to Idle.
				if (player.PlayerState.HandheldItem == null || player.PlayerState.HandheldItem.GetInfoData ().ItemType != cfg.item.ItemType.TOOL ||
						table_Tool.DataMap[player.PlayerState.HandheldItem.ItemID].Type != needToolType) {
					player.PlayerAnimation.Talk (string.Format ("I need {0} ...".Localized (), needToolType.ToString ().Localized ()));
					if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Idle) {
						player.PlayerState.PlayerStatusFsm.ChangeState (PlayerStatus.Idle);
					}
					return;
				}
			}
			//饲料检测
			if (mFarmData.GetNeedManageSkillInfo ().ManageSkillType == ManageSkillType.Caring) {
				// If the plot has no forage, one held FORAGE item is spent and HasForage is set.
				// Without one, the player complains and goes Idle.
				if (!mFarmData.HasForage) {
					if (player.PlayerState.HandheldItem == null || player.PlayerState.HandheldItem.GetInfoData ().ItemSubType != cfg.item.ItemSubType.FORAGE) {
						player.PlayerAnimation.Talk (string.Format ("I need {0} ...".Localized (), cfg.item.ItemSubType.FORAGE.ToString ().Localized ()));
						if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Idle) {
							player.PlayerState.PlayerStatusFsm.ChangeState (PlayerStatus.Idle);
						}
						return;
					} else {
						inventorySys.ChangeItemCount (player.PlayerState.HandheldItem, -1);
						mFarmData.HasForage = true;
					}
				}
			}
			//播放动画
			if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work) { //切换状态
				// Progress below only advances in the Work state while the load is under the
				// target. Example: a work speed of 2/s over a 0.02s frame adds 0.04.
				player.PlayerState.PlayerStatusFsm.ChangeState (PlayerStatus.Work);
			}
			//推进种植
			if (mFarmFsm.CurrentStateId == cfg.farm.FarmPhaseType.Work && mFarmData.CurrentWorkLoad < mFarmData.TargetWorkLoad) {
				//消耗体力
				Architecture<Game>.Interface.SendCommand (new Command_SetPlayerCurSTM { Value = -player.PlayerState.GetExpendStaminaPerSecond (needToolType == cfg.tool.ToolType.HAND) * Time.deltaTime });
				//推进进度
				mFarmData.UpProgress (player.PlayerState.GetWorkSpeed (needToolType == cfg.tool.ToolType.HAND) * Time.deltaTime);
				//消耗耐久
				if (needToolType != cfg.tool.ToolType.HAND) {
					// Durability drains at its own per-second rate. At 0 or below, the player says
					// the tool is unusable and its count drops by one.
					player.PlayerState.HandheldItem.CurDurability -= (player.PlayerState.GetExpenddurabilityPerSecond (needToolType == cfg.tool.ToolType.HAND) * Time.deltaTime);
					if (player.PlayerState.HandheldItem != null && player.PlayerState.HandheldItem.CurDurability <= 0) {
						player.PlayerAnimation.Talk ("The tool is no longer usable".Localized ());
						var temData = player.PlayerState.HandheldItem;
						Architecture<Game>.Interface.GetSystem<InventorySystem> ().ChangeItemCount (temData, -1);
					}
				}
			}
		}
		public void Collect (GameObject gameObject)
		{

		}
		public void Details (GameObject gameObject)
		{

		}

		/// <summary>
		/// Binds this controller to the Game architecture for its GetSystem and SendQuery calls.
		/// </summary>
		IArchitecture IBelongToArchitecture.GetArchitecture ()
		{
			return Architecture<Game>.Interface;
		}
	}
}
