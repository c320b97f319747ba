/*
 * A building that is placed, built up, then used as a food store, driven by a three-state machine.
 * In Preview it is a half-transparent ghost whose footprint turns green or red by an overlap test.
 * In Building it registers a Work with ManageSystem, and progress comes from the player holding
 * Work or from the pets' callback until progress divided by workload reaches 1. In Finish it
 * fetches or creates a 24-slot container and redraws its facade whenever that container changes.
 * mInteractionOptions, set on each state entry, decides which tips GetInteractType offers.
 */
using UnityEngine;
using QFramework;
using UnityEngine.UI;
using cfg.item;
using System.Collections.Generic;
using cfg.pet;
using UnityEngine.SceneManagement;

namespace Torvibex
{
	public class AutomaticFeeder : ViewController, ICanInteract,ICanBuiding
	{
		/// <summary>
		/// Set only on entering Finish, so the ContainerChangeEvent filter registered in Init
		/// depends on that entry having run first.
		/// </summary>
		private ContainerData mContainerData=null;

		/// <summary>
		/// Bit flags tested one by one in GetInteractType; state entries set None in Preview,
		/// Cancel|Work in Building and Interact in Finish.
		/// </summary>
		private InteractionOptions mInteractionOptions=InteractionOptions.None;

		/// <summary>
		/// Open only while the player is in range during Building; null otherwise, and checked
		/// before progress or worker updates are forwarded to it.
		/// </summary>
		private UIWorkProgressPanel mWorkProgressPanel=null;

		private string mIconName = "";

        private string mTitleText = "";

		/// <summary>
		/// Registered with ManageSystem on entering Building; leaving Building or DestroySelf sets
		/// IsFinish and drops the reference.
		/// </summary>
		private Work mWork=null;

		/// <summary>
		/// PreviewInit and BuildInit each replace this with a newly configured machine.
		/// </summary>
		private FSM<BuildState> mFsm = new FSM<BuildState>();

		public int ConfigInfoID;

		public Vector2 ConstructionSize;
		
		private ConstructionData mConstructionData=null;

		/// <summary>
		/// Total progress needed, read from the construction table on entering Building; the bar
		/// shows BuildingProgress / mWorkload.
		/// </summary>
		private float mWorkload;

		/// <summary>
		/// Progress seen on the previous Building update, compared each frame to tell whether
		/// anyone worked and BuildEffect should show.
		/// </summary>
		private float mLastBuildingProgress;

		#region Transform
		public Transform InteractTrigger;
		public SpriteRenderer OccupiedArea;

		public Transform img_Facade;
		public SpriteRenderer img_PinMu;
		public SpriteRenderer img_DiBuShiWu;
		public SpriteRenderer img_DingBuShiWu;

		public Transform img_IdleEffect;
		public Transform img_WorkingEffect;
		public Transform img_FinishEffect;

		public RectTransform ProgressBar;

		public Slider WeightBarSlider;
		public Text text_Percent;

        public Transform BuildEffect;
		#endregion
        
		
		/// <summary>
		/// Runs on every entry into Finish, drawing the facade at once and again on each change to
		/// this feeder's container, for as long as the GameObject lives.
		/// </summary>
		private void Init()
		{
			TypeEventSystem.Global.Register<ContainerChangeEvent>(e =>
			{
                if (e.ContainerID == mContainerData.ContainerID)
                {
					UpdateAutomaticFeederFacade();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
			
			UpdateAutomaticFeederFacade();
		}
		
		/// <summary>
		/// Thresholds on the queried count: 24 or more gives red with both food sprites hidden, 12
		/// to 23 gives yellow with only the bottom one shown, below 12 gives green with both shown;
		/// a count of 15, for example, lands on yellow.
		/// </summary>
		private void UpdateAutomaticFeederFacade()
		{
			int count = this.SendQuery(new Query_ContainerRemainingCount() { ContainerID = mConstructionData.ID });
			
			if (count >= 24)
			{
				img_PinMu.color = Color.red;
				img_DiBuShiWu.Hide();
				img_DingBuShiWu.Hide();
			}
			else if (count >= 12)
			{
				img_PinMu.color = Color.yellow;
				img_DiBuShiWu.Show();
				img_DingBuShiWu.Hide();
			}
			else
			{
				img_PinMu.color = Color.green;
				img_DiBuShiWu.Show();
				img_DingBuShiWu.Show();
			}
		}

		private void Update()
		{
			if (mFsm != null)
			{
				mFsm.Update();
			}
		}

		/// <summary>
		/// Dropping the machine makes Update and LateUpdate skip it for any frame left.
		/// </summary>
		private void OnDestroy()
		{
			if (mFsm != null)
			{
				mFsm = null;
			}
		}
		
		private void LateUpdate()
		{
			if (mFsm != null)
			{
				mFsm.LateUpdate();
			}
		}

        #region ICanInteract
        /// <summary>
        /// Only a building still under construction can be cancelled; DestroySelf then refunds its
        /// materials.
        /// </summary>
        public void Cancel(GameObject gameObject)
		{
			if (mFsm.CurrentStateId == BuildState.Buiding)
			{
				DestroySelf();
			}
		}
		
		/// <summary>
		/// Clears the old tips, then adds one per set flag in the order Interact, Cancel, Work, and
		/// forces a layout rebuild so the tip list is laid out in the same frame.
		/// </summary>
		public List<InteractTips> GetInteractType()
		{
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            List<InteractTips> tipsList = new List<InteractTips>();
			
			
			if ((mInteractionOptions & InteractionOptions.Interact) != 0)
			{
				tipsList.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Interact, ConfigModel.InteractTipsIcon_Interact, "OpenUI".Localized(), 0f));
			}
            
			if ((mInteractionOptions & InteractionOptions.Cancel)!= 0)
			{
				tipsList.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Cancel, ConfigModel.InteractTipsIcon_Cancel, "Cancel".Localized(), 0.5f));
			}

			if ((mInteractionOptions & InteractionOptions.Work) != 0)
			{
				tipsList.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Work, ConfigModel.InteractTipsIcon_Interact, "[" + "Hold".Localized() + "] " + "Build".Localized(), 0f));
			}
			
			LayoutRebuilder.ForceRebuildLayoutImmediate( UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
			return tipsList;
		}
		
		/// <summary>
		/// Cancel and Work both play the Work animation; every other option returns an empty name.
		/// </summary>
		public string GetInteractAnimationName(InteractionOptions interactionOption)
		{
			string animationName = "";

			switch (interactionOption)
			{
				case InteractionOptions.Cancel:
					animationName = "Work";
					break;
				case InteractionOptions.Work:
					animationName = "Work";
					break;
				case InteractionOptions.Interact:
					break;
				case InteractionOptions.Interact|InteractionOptions.Cancel:
					animationName = "";
					break;
				case InteractionOptions.Collect:
					animationName = "";
					break;
				case InteractionOptions.Details:
					animationName = "";
					break;
			}

			return animationName;
		}

		/// <summary>
		/// During Building, coming into range opens the progress panel showing the current workers
		/// and leaving closes it, and the early return skips the highlight; in other states only
		/// the highlight toggles.
		/// </summary>
		public void SwitchInteractEffect(bool on,InteractTrigger trigger)
		{
			if (mFsm.CurrentStateId == BuildState.Buiding)
			{
				if (on)
				{
					mWorkProgressPanel = UIKit.OpenPanel<UIWorkProgressPanel>(new UIWorkProgressPanelData()
					{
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
				return;
			}

			transform.GetComponent<HighlightEffect>().ShowEffect(on);
		}
		
		/// <summary>
		/// Only a finished feeder opens its panel, for the container keyed by the construction ID;
		/// the Esc menu is closed first.
		/// </summary>
		public void Interact(GameObject gameObject)
		{
			if (mFsm.CurrentStateId == BuildState.Finish)
			{
				UIKit.ClosePanel<UIEscMenuPanel>();
				UIKit.OpenPanel<UIAutomaticFeederPanel>(new UIAutomaticFeederPanelData()
				{
					ContainerID = mConstructionData.ID
				});
			}
			
		}
		
		/// <summary>
		/// Scaled by Time.deltaTime, so it is meant to run every frame the action is held, and only
		/// a Player-tagged object adds progress. Any held item is unloaded first, the player is
		/// switched to Work, and stamina drains by the per-second cost times the frame time. With a
		/// work speed of 2 and deltaTime 0.02, each frame adds 0.04 progress.
		/// </summary>
		public void Work(GameObject gameObject)
		{
			if (mFsm.CurrentStateId == BuildState.Buiding)
			{
				if (gameObject.tag == "Player")
				{
					Player player = gameObject.GetComponent<Player>();

					if (player.PlayerState.HandheldItem!=null)
					{
						this.SendCommand(new Command_UnLoadItem());
					}

					if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work)player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);

					this.SendCommand(new Command_SetPlayerCurSTM(){Value = (-player.PlayerState.GetExpendStaminaPerSecond(true))*Time.deltaTime});

					mConstructionData.BuildingProgress +=player.PlayerState.GetWorkSpeed(true)* Time.deltaTime;
				}
			}
		}
		
		public void Collect(GameObject gameObject)
		{
			
		}

		public void Details(GameObject gameObject)
		{
			
		}
        #endregion
		
		/// <summary>
		/// Stores the tile cell under the building, not its raw world position, in the construction
		/// data.
		/// </summary>
		public void UpdatePosition()
		{
			Vector3Int cellPosition = TilemapMgr.Instance.WorldToCell(transform.position);
			this.GetSystem<ConstructionSystem>().UpdateConstructionPosition(mConstructionData.ID, cellPosition.x, cellPosition.y);
		}
		
		/// <summary>
		/// Drops the container's items into the scene, then the construction's material cost as a
		/// refund, then removes the construction data, ends any pending Work and destroys the
		/// object; the data ID is read before mConstructionData is cleared.
		/// </summary>
		public void DestroySelf()
		{
			this.GetSystem<InventorySystem>().GetContainerInventory(mConstructionData.ID, out List<InventoryItemData> items);
			
			if (items != null)
			{
				
				// Walks backwards, so that if a transfer removes its entry from the list, the
				// entries not yet visited keep their indices.
				for (int i = items.Count - 1; i >= 0; i--)
				{
					this.SendCommand(new Command_TransferInventoryIntoScene()
					{
						ItemData = items[i],
						PositionX = transform.position.x,
						PositionY = transform.position.y
					});
				}
				
				this.GetSystem<InventorySystem>().DestroyContainer(mConstructionData.ID);
			}
			
			
			// Refunds the full ExpendItem list of this building's configuration at its position,
			// whatever state the build had reached.
			var expendItems = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataList.Find(d=>d.Id == ConfigInfoID ).ExpendItem;
			
			foreach (ItemExchange item in expendItems)
			{
				this.SendCommand(new Command_AddInventoryIntoScene()
				{
					ItemID = item.Id,
					Count = item.Num,
					PositionX = transform.position.x,
					PositionY = transform.position.y,
					KeyValues = InventorySystem.ParseItemExchangeKeyValues(item)
				});
			}
			
			this.GetSystem<ConstructionSystem>().RemoveConstructionData(mConstructionData.ID);

			mConstructionData = null;

			if (mWork!=null)
			{
				mWork.IsFinish = true;
				mWork = null;
			}

			gameObject.DestroySelfGracefully();
		}

		/// <summary>
		/// The slider gets the progress ratio; 30 progress on a workload of 120 sets it to 0.25.
		/// </summary>
		public void UpBuildingProgress()
		{
            //更新进度条
			WeightBarSlider.value = mConstructionData.BuildingProgress/mWorkload;

			if (mWorkProgressPanel!=null)
			{
				mWorkProgressPanel.ProgressUpdate(mConstructionData.BuildingProgress,mWorkload);
			}
		}

		public void ShowOccupiedArea(bool on,Color color)
		{
			OccupiedArea.enabled = on;
			OccupiedArea.color = color;
		}

		/// <summary>
		/// Treats the position as the footprint's bottom-left corner: the box is centred half a
		/// size away and shrunk to 90% so neighbours that only touch the edges do not count. It
		/// returns true when nothing on the mask overlaps.
		/// </summary>
		public bool CheckBuild()
		{
			return Physics2D.OverlapBox(gameObject.transform.position.ToVector2()+ (ConstructionSize*0.5f) ,ConstructionSize*0.9f , 0, 257) == null;
		}

		/// <summary>
		/// Builds a machine with only a Preview state, moves the object and trigger to layer 2,
		/// halves the alpha of the facade sprites and re-tints the footprint by CheckBuild each
		/// frame.
		/// </summary>
		public GameObject PreviewInit()
		{
			mFsm = new FSM<BuildState>();
			mFsm.State(BuildState.Preview)
				.OnCondition(()=>true)
				.OnEnter(()=>
				{
					gameObject.layer = 2;
					this.InteractTrigger.Layer(2);
					OccupiedArea.enabled = true;

					foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
					{
						Color C = item.color;
						C.a = 0.5f;
						item.color = C;
					}
                    
					mInteractionOptions = InteractionOptions.None;
				})
				.OnExit(()=>
				{
					OccupiedArea.enabled = false;
				})
				.OnUpdate(()=>
				{
					OccupiedArea.color = CheckBuild() ?Color.green:Color.red;
				});
	
			mFsm.StartState(BuildState.Preview);

			return gameObject;
		}
		
		/// <summary>
		/// Loads the construction data for the ID, builds all three states, then starts at the
		/// state stored in the data, so a saved building resumes in Building or Finish. Every state
		/// change also broadcasts UpdateInteractTypeEvent.
		/// </summary>
		public void BuildInit(string constructionID)
		{
			this.GetSystem<ConstructionSystem>().GetConstructionData(constructionID, out mConstructionData);
			
			mInteractionOptions = InteractionOptions.None;

			mFsm = new FSM<BuildState>();

			mFsm.OnStateChanged((p,n) => TypeEventSystem.Global.Send<UpdateInteractTypeEvent>());
			
			mFsm.State(BuildState.Preview).OnCondition(()=>true)
				.OnEnter(()=>
				{
					gameObject.Layer(2);
					this.InteractTrigger.Layer(2);
					OccupiedArea.enabled = true;

					mInteractionOptions = InteractionOptions.None;
				})
				.OnExit(()=>
				{
					// Leaving Preview moves the object back to layer 0 and the trigger to layer 8.
					gameObject.Layer(0);
					this.InteractTrigger.Layer(8);
					OccupiedArea.enabled = false;
				})
				.OnUpdate(()=>
				{
					OccupiedArea.color = CheckBuild() ?Color.green:Color.red;
				});

			mFsm.State(BuildState.Buiding).OnCondition(()=>true)
				.OnEnter(()=>
				{
					// Stored in the data so a later BuildInit, such as from Refresh, resumes here.
					mConstructionData.State = (int)BuildState.Buiding;

					mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Work;
					TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent()
					{
						canInteract = this
					});

					mWorkload = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[mConstructionData.ConfigID].Workload;
					ProgressBar.Show();

					foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
					{
						Color C = item.color;
						C.a = 0.5f;
						item.color = C;
					}

					mWork = new Work();
					// Pets' work arrives through this callback: it adds f to the progress and
					// returns false while still in Building, and true once the machine has moved
					// on.
					this.GetSystem<ManageSystem>().AddWork(mConstructionData.ID,ManageSkillType.Build,1,(f) =>
					{
						if (mFsm.CurrentStateId == BuildState.Buiding)
						{
							mConstructionData.BuildingProgress+=f;
							return false;
						}
						else
						{
							return true;
						}
					}, new List<Vector3>(){gameObject.transform.position},mConstructionData.GetInfoData().MaxWorkerCount,ref mWork);
					mIconName = mConstructionData.GetInfoData().Icon;
					// Keeps the open progress panel's worker list in step with the pets assigned
					// to this Work.
					mWork.PetTeamChange += (pets) =>
					{
						if (mWorkProgressPanel != null)
						{
							mWorkProgressPanel.UpdateWorker(pets);
						}
					};
				})
				.OnExit(()=>
				{
					mInteractionOptions = InteractionOptions.None;
					TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent()
					{
						canInteract = this
					});

					ProgressBar.Hide();
					BuildEffect.Hide();

					if (mWorkProgressPanel != null)
					{
						mWorkProgressPanel.ClosePanel();
						mWorkProgressPanel = null;
					}

					// Restores full alpha on the facade sprites that entering Building had halved.
					foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
					{
						Color C = item.color;
						C.a = 1;
						item.color = C;
					}

					if (mWork!=null)
					{
						mWork.IsFinish = true;
						mWork = null;
					}
				})
				.OnUpdate(()=>
				{
					// BuildEffect shows only on frames where progress changed since the last
					// update.
					if (mLastBuildingProgress != mConstructionData.BuildingProgress)
					{
						if (!BuildEffect.gameObject.activeSelf)
						{
							BuildEffect.Show();
						}
					}
					else
					{
						BuildEffect.Hide();
					}
                    
					mLastBuildingProgress = mConstructionData.BuildingProgress;
					// A ratio of 1 or more, such as 120 out of 120, completes the building.
					if (mConstructionData.BuildingProgress/mWorkload >=1)
					{
						mFsm.ChangeState(BuildState.Finish);
					}
				})
				.OnLateUpdate(()=>
				{
					// Runs after every Update of the frame.
					UpBuildingProgress();
				});
			
			mFsm.State(BuildState.Finish).OnCondition(()=>true)
				.OnEnter(()=>
				{
					mConstructionData.State = (int)BuildState.Finish;
                    
					// A saved feeder already has its container; a new one gets a 24-slot container
					// keyed by the construction ID, the same ID used by the facade query and the
					// panel.
					this.GetSystem<InventorySystem>().GetContainer(mConstructionData.ID, out mContainerData);
					
					if (mContainerData == null)
					{
						this.GetSystem<InventorySystem>().CreateContainer(mConstructionData.ID, ContainerType.AutomaticFeeder, 24, out mContainerData);
					}
					Init();
					mInteractionOptions =  InteractionOptions.Interact;
					TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent()
					{
						canInteract = this
					});
				})
				.OnExit(()=>
				{
				});
			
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
    }
}
