/*
 * A placeable sell crate whose life runs through a state machine over BuildState. In Preview it
 * shows a half-transparent ghost and colours its footprint green or red by an overlap test. In
 * Building it gathers progress from a player holding Work and from pet work registered with
 * ManageSystem. In Finish it reuses or creates a 24-slot container and opens the sell panel on
 * Interact. PreviewInit builds a preview-only machine, while BuildInit loads saved
 * ConstructionData and starts in the stored state, so a reloaded crate resumes where it was; the
 * interaction methods read that state and the option flags each state sets.
 */
using cfg;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using QFramework;
using UnityEngine.UI;

namespace Torvibex
{
	public class SellCrate : ViewController, ICanBuiding, ICanInteract, IController
	{
		/// <summary>
		/// Has no states until PreviewInit or BuildInit replaces it; Update and LateUpdate only
		/// forward to whichever machine is current.
		/// </summary>
		private FSM<BuildState> mFsm = new FSM<BuildState>();

		private ContainerData mContainerData;
		private InteractionOptions mInteractionOptions;

		private UIWorkProgressPanel mWorkProgressPanel;
		private string mIconName;
		private string mTitleText;

		private Work mWork;

		public int ConfigInfoID;
		public Vector2 ConstructionSize;

		private ConstructionData mConstructionData;
		/// <summary>
		/// Total progress needed, read from the construction table when Building is entered.
		/// </summary>
		private float mWorkload;

		public Transform InteractTrigger;
		public SpriteRenderer OccupiedArea;
		public Transform img_Facade;
		public SpriteRenderer Square;
		public Animator Effect_OpenSellCrate;
		public Transform img_IdleEffect;
		public Transform img_WorkingEffect;
		public Transform img_FinishEffect;
		public RectTransform ProgressBar;
		public Slider WeightBarSlider;
		public Text text_Percent;
		public Transform BuildEffect;
		/// <summary>
		/// Progress seen on the previous Building update, used to tell whether anyone worked this
		/// frame.
		/// </summary>
		private float mLastBuildingProgress;

		private void Update()
		{
			if (null != mFsm)
				mFsm.Update();
		}

		private void OnDestroy()
		{
			// Nulling the machine makes the Update and LateUpdate guards skip any further ticks.
			mFsm = null;
		}

		private void LateUpdate()
		{
			if (null != mFsm)
				mFsm.LateUpdate();
		}

		/// <summary>
		/// Only an unfinished build can be cancelled, which refunds its cost through DestroySelf;
		/// in other states the call does nothing.
		/// </summary>
		public void Cancel(GameObject gameObject)
		{
			if (BuildState.Buiding == mFsm.CurrentStateId)
			{
				DestroySelf();
				return;
			}

		}

		/// <summary>
		/// Clears the previous tips, then adds one tip per set flag, always in the order Interact,
		/// Cancel, Work.
		/// </summary>
		public List<InteractTips> GetInteractType()
		{
			UITipsPop panel = UIKit.GetPanel<UITipsPop>();
			panel?.ClearAllInteractTips();

			List<InteractTips> InteractTips = new List<InteractTips>();

			if ((mInteractionOptions & InteractionOptions.Interact) != 0)
				InteractTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Interact, ConfigModel.InteractTipsIcon_Interact, ("OpenUI").Localized(), 0));

			if ((mInteractionOptions & InteractionOptions.Cancel) != 0)
				InteractTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Cancel, ConfigModel.InteractTipsIcon_Cancel, "Cancel".Localized(), 0.5f));

			if ((mInteractionOptions & InteractionOptions.Work) != 0)
				InteractTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Work, ConfigModel.InteractTipsIcon_Interact, "[" + "Hold".Localized()+"] " + "Build".Localized(), 0));

			// Forces the tips list to lay out now so the new entries are sized in this same frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
			return InteractTips;
		}

		/// <summary>
		/// Cancel and Work both use the "Work" animation; every other option returns an empty name.
		/// </summary>
		public string GetInteractAnimationName(InteractionOptions interactionOption)
		{
			string name = "";
			switch (interactionOption)
			{
				case InteractionOptions.Cancel:
					name = "Work";
					break;
				case InteractionOptions.Work:
					name = "Work";
					break;
				case InteractionOptions.Interact:
					break;
				case InteractionOptions.Interact | InteractionOptions.Cancel:
					break;
				case InteractionOptions.Collect:
					break;
				case InteractionOptions.Details:
					break;
			}
			return name;
		}

		public void SwitchInteractEffect(bool on, InteractTrigger trigger)
		{
			// While building, the progress panel is shown only while the trigger is active; once
			// finished, the trigger instead plays the open or close animation and sounds looked up
			// by audio table id.
			switch (mFsm.CurrentStateId)
			{
				case BuildState.Buiding:
					if (on)
					{
						mWorkProgressPanel = UIKit.OpenPanel<UIWorkProgressPanel>(new UIWorkProgressPanelData {
							AtlasName = ConfigModel.SpriteAtlas_Icon,
							IconName = mIconName,
							TitleKey = "Building"
						});
						mWorkProgressPanel.UpdateWorker(mWork.Pets);
					}
					else
					{
						if (mWorkProgressPanel != null)
						{
							mWorkProgressPanel.ClosePanel();
							mWorkProgressPanel = null;
						}
					}
					break;
				default:
					if (on)
					{
						// The animator may start disabled, so it is switched on before its first
						// Play.
						if (!Effect_OpenSellCrate.enabled)
							Effect_OpenSellCrate.enabled = true;
						AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10027].AudioName);
						AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10028].AudioName);
						Effect_OpenSellCrate.Play("Effect_OpenSellCrate");
					}
					else
					{
						AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10029].AudioName);
						Effect_OpenSellCrate.Play("Effect_CloseSellCrate");
					}
					break;
			}
		}


		public void Interact(GameObject gameObject)
		{
			// Only a finished crate opens the sell panel, which is keyed by the construction ID
			// that also names its container.
			if (mFsm.CurrentStateId != BuildState.Finish)
				return;

			UIKit.ClosePanel<UIEscMenuPanel>();
			UIKit.OpenPanel<UISellCratePanel>(new UISellCratePanelData { ContainerID = mConstructionData.ID });
		}

		/// <summary>
		/// Called each frame while the player holds Work, so costs and gains scale by deltaTime:
		/// with work speed 2 and deltaTime 0.02, progress rises by 0.04 that frame.
		/// </summary>
		public void Work(GameObject gameObject)
		{
			if (BuildState.Buiding != mFsm.CurrentStateId)
				return;

			if (gameObject.tag == "Player")
			{
				Player player = gameObject.GetComponent<Player>();
				// A held item is unloaded before working begins.
				if (null != player.PlayerState.HandheldItem)
				{
					this.SendCommand<Command_UnLoadItem>();
				}

				if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work)
					player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);

				// Passes the negated per-second stamina cost for this frame's share.
				this.SendCommand(new Command_SetPlayerCurSTM { Value = -player.PlayerState.GetExpendStaminaPerSecond(true) * Time.deltaTime});
				mConstructionData.BuildingProgress += player.PlayerState.GetWorkSpeed(true) * Time.deltaTime;
			}


		}


		public void Collect(GameObject gameObject)
		{
		}

		public void Details(GameObject gameObject)
		{
		}

		public void UpdatePosition()
		{
			// Stores the tile cell under the crate's position, not the world position.
			Vector3Int gridPostion = TilemapMgr.Instance.WorldToCell(transform.position);
			this.GetSystem<ConstructionSystem>().UpdateConstructionPosition(mConstructionData.ID, gridPostion.x, gridPostion.y);
		}

		public void DestroySelf()
		{
			// Drops the container's contents into the scene at the crate's position before
			// destroying the container.
			this.GetSystem<InventorySystem>().GetContainerInventory(mConstructionData.ID, out var inventoryData);

			if (null != inventoryData)
			{
				foreach (var item in inventoryData)
				{
					this.SendCommand(new Command_TransferInventoryIntoScene { ItemData = item, PositionX = transform.position.x, PositionY = transform.position.y });
				}

				this.GetSystem<InventorySystem>().DestroyContainer(mConstructionData.ID);
			}

			// Spawns the construction's ExpendItem cost back into the scene as a refund.
			var expendItem = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataList.Find(d => d.Id == ConfigInfoID).ExpendItem;

			foreach (var item in expendItem)
			{
				this.SendCommand(new Command_AddInventoryIntoScene { ItemID = item.Id, Count = item.Num, PositionX = transform.position.x, PositionY = transform.position.y, KeyValues = InventorySystem.ParseItemExchangeKeyValues(item) });
			}

			// The ID is still needed up to here, so the data is cleared only after removal.
			this.GetSystem<ConstructionSystem>().RemoveConstructionData(mConstructionData.ID);
			mConstructionData = null;

			if (mWork != null)
			{
				// Marks the pet work finished before dropping the reference.
				mWork.IsFinish = true;
				mWork = null;
			}
			gameObject.DestroySelfGracefully();
		}

		public void UpBuildingProgress()
		{
			// Run from Building's LateUpdate, so the bar shows progress after this frame's Update
			// changes.
			WeightBarSlider.value = mConstructionData.BuildingProgress / mWorkload;
			if (mWorkProgressPanel != null)
			{
				mWorkProgressPanel.ProgressUpdate(mConstructionData.BuildingProgress, mWorkload);
			}
		}

		public void ShowOccupiedArea(bool on, Color color)
		{
			OccupiedArea.enabled = on;
			OccupiedArea.color = color;
		}

		public bool CheckBuild()
		{
			// The position is the footprint's corner, so the box is centred at half the size and
			// shrunk to 90% so that edges merely touching a neighbour do not count; the mask tests
			// layers 0 and 8, and true means nothing overlaps.
			return Physics2D.OverlapBox(transform.position.ToVector2() + ConstructionSize * 0.5f, ConstructionSize * 0.9f, 0, 1 << 8 | 1) == null;
		}

		public GameObject PreviewInit()
		{
			mFsm = new FSM<BuildState>();	
			mFsm.State(BuildState.Preview)
			.OnCondition(() => true)
			.OnEnter(() => {
				// Layer 2 is Unity's Ignore Raycast layer, keeping the ghost out of overlap tests
				// and interaction.
				gameObject.layer = 2;
				this.InteractTrigger.Layer(2);
				OccupiedArea.enabled = true;

				foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
				{
					Color color = item.color;
					color.a = 0.5f;
					item.color = color;
				}

				// A preview offers no interactions.
				mInteractionOptions = InteractionOptions.None;
			})
			.OnExit(() => { OccupiedArea.enabled = false; })
			.OnUpdate(() => {
				OccupiedArea.color = CheckBuild() ? Color.green : Color.red;
			});

			mFsm.StartState(BuildState.Preview);

			return gameObject;
		}
		public void BuildInit(string constructionID)
		{
			// Loads the saved record; its State decides the starting state at the end of this
			// method.
			this.GetSystem<ConstructionSystem>().GetConstructionData(constructionID, out mConstructionData);

			mInteractionOptions = InteractionOptions.None;
			mFsm = new FSM<BuildState>();
			// Every transition sends an UpdateInteractTypeEvent so interaction tips refresh.
			mFsm.OnStateChanged((p, n) => {
				TypeEventSystem.Global.Send<UpdateInteractTypeEvent>();
			});
			mFsm.State(BuildState.Preview)
			.OnCondition(() => true)
			.OnEnter(() => {
				gameObject.Layer(2);
				this.InteractTrigger.Layer(2);
				OccupiedArea.enabled = true;
				mInteractionOptions = InteractionOptions.None;
			})
			.OnExit(() => {
				// Placed crates move to layers 0 and 8, the same layers CheckBuild tests, so later
				// previews detect them.
				gameObject.Layer(0);
				this.InteractTrigger.Layer(8);
				OccupiedArea.enabled = false;
			})
			.OnUpdate(() =>
			{
				OccupiedArea.color = CheckBuild() ? Color.green : Color.red;
			});

			mFsm.State(BuildState.Buiding)
			.OnCondition(() => true)
			.OnEnter(() => {
				// Stores the state in the record so a reload restarts here.
				mConstructionData.State = (int)BuildState.Buiding;
				mInteractionOptions = (InteractionOptions.Cancel | InteractionOptions.Work);
				TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent { canInteract = this });
				mWorkload = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[mConstructionData.ConfigID].Workload;
				ProgressBar.Show();

				foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
				{
					Color color = item.color;
					color.a = 0.5f;
					item.color = color;
				}

				mWork = new Work();
				// The callback adds the pets' progress f and returns false while still Building,
				// and true once the state has moved on; mWork is filled through the ref argument.
				this.GetSystem<ManageSystem>().AddWork(mConstructionData.ID, cfg.pet.ManageSkillType.Build, 1,
					(float f) => {
						if (mFsm.CurrentStateId == BuildState.Buiding)
						{
							mConstructionData.BuildingProgress += f;
							return false;
						}
						return true;
					},
					new List<Vector3> { gameObject.transform.position }, mConstructionData.GetInfoData().MaxWorkerCount, ref mWork);

				mIconName = mConstructionData.GetInfoData().Icon;

				// Keeps an open progress panel's worker list in step with pets joining or leaving.
				mWork.PetTeamChange += (List<string> pets) => {
					if (mWorkProgressPanel != null)
					{
						mWorkProgressPanel.UpdateWorker(pets);
					}
				};

			})
			.OnExit(() => {
				// Leaving Building clears options, hides progress UI, restores full opacity and
				// ends the pet work.
				mInteractionOptions = InteractionOptions.None;
				TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent { canInteract = this });
				ProgressBar.Hide();
				BuildEffect.Hide();

				if (mWorkProgressPanel != null)
				{
					mWorkProgressPanel.ClosePanel();
					mWorkProgressPanel = null;
				}

				foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
				{
					Color color = item.color;
					color.a = 1f;
					item.color = color;
				}

				if (mWork != null)
				{
					mWork.IsFinish = true;
					mWork = null;
				}
			})
			.OnUpdate(() =>
			{
				// The build effect shows only on frames where progress changed since the last
				// update.
				if (mLastBuildingProgress != mConstructionData.BuildingProgress)
				{
					if (!BuildEffect.gameObject.activeSelf)
						BuildEffect.Show();
				}
				else
				{
					BuildEffect.Hide();
				}

				mLastBuildingProgress = mConstructionData.BuildingProgress;

				// With workload 10, progress 10 gives a ratio of 1 and the crate finishes.
				if (mConstructionData.BuildingProgress / mWorkload >= 1)
				{
					mFsm.ChangeState(BuildState.Finish);
				}
			})
			.OnLateUpdate(() =>
			{
				UpBuildingProgress();
			});

			mFsm.State(BuildState.Finish)
			.OnCondition(() => true)
			.OnEnter(() =>
			{
				mConstructionData.State = (int)BuildState.Finish;
				// A container from a saved game is reused; otherwise a 24-slot SellCrate container
				// is created under the construction ID.
				this.GetSystem<InventorySystem>().GetContainer(mConstructionData.ID, out mContainerData);
				if (null == mContainerData)
					this.GetSystem<InventorySystem>().CreateContainer(mConstructionData.ID, ContainerType.SellCrate, 24, out mContainerData);

				mInteractionOptions = InteractionOptions.Interact;

				TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent { canInteract = this });
			})
			.OnExit(() => {
			});


			// The stored int is cast back to BuildState, so a new record starts at whatever state
			// it was saved with.
			mFsm.StartState((BuildState)mConstructionData.State);

		}

		public int GetConfigInfoID()
		{
			return ConfigInfoID;
		}

		public FSM<BuildState> GetBuildFsm()
		{
			return mFsm;
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}

}
