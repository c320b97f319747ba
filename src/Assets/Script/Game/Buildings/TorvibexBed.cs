/*
 * A placeable bed construction that goes through a preview, a construction phase and a finished
 * phase, driven by a state machine. PreviewInit sets up a ghost-only machine whose footprint turns
 * green or red from an overlap test. BuildInit loads the saved construction record and resumes at
 * its stored state. While building, progress comes from the player holding Work and from pets
 * added through the manage system, and the bed moves to Finish once progress reaches the
 * configured workload. Once finished, it handles global pet enter and leave events that match its
 * record ID, marking occupancy, parking the pet and toggling the working effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cfg.construction;
using cfg.item;
using cfg.pet;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using QFramework;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.U2D;
using UnityEngine.UI;
using Event = Spine.Event;
using IArchitecture = QFramework.IArchitecture;
using IController = QFramework.IController;
using Random = UnityEngine.Random;

namespace Torvibex
{
    
    /// <summary>
    /// Sent globally when a pet enters a bed; only the bed whose construction record ID equals
    /// ConstructionDataID reacts.
    /// </summary>
    public class PetIntoTorvibexBedEvent
    {
        public string ConstructionDataID;
        public PetWork PetWork;
    }

    /// <summary>
    /// Counterpart sent when a pet leaves, filtered the same way by record ID.
    /// </summary>
    public class PetLeaveTorvibexBedEvent
    {
        public string ConstructionDataID;
        public PetWork PetWork;
    }
    
    public class TorvibexBed : ViewController, ICanBuiding, ICanInteract, IController
    {
        /// <summary>
        /// Replaced wholesale by PreviewInit or BuildInit and set to null in OnDestroy, which is
        /// why Update and LateUpdate call it through null-conditional operators.
        /// </summary>
        private FSM<BuildState> mFsm = new FSM<BuildState>();
        /// <summary>
        /// Bit flags read by GetInteractType; the Building state sets Cancel and Work, and entering
        /// Preview or leaving Building resets it to None.
        /// </summary>
        private InteractionOptions mInteractionOptions;
        private UIWorkProgressPanel mWorkProgressPanel;
        private string mIconName;
        private string mTitleText;
        
        /// <summary>
        /// Local-space offsets, turned into world points with TransformPoint when the job is
        /// registered, so they follow where the bed stood at that moment.
        /// </summary>
        public List<Vector3> WorkPositions;
        private Work mWork;
        
        public int ConfigInfoID;
        public Vector2 ConstructionSize;

        
        /// <summary>
        /// Shared record from ConstructionSystem; progress, state and occupancy written here are
        /// kept through it. It is null after DestroySelf.
        /// </summary>
        private ConstructionData mConstructionData;
        /// <summary>
        /// Total progress needed, read from the construction table on entering Building; progress
        /// divided by this gives completion, e.g. 30 of 120 is 0.25.
        /// </summary>
        private float mWorkload;
        /// <summary>
        /// Progress seen on the previous frame; the Building update compares against it to tell
        /// whether anyone is working and so whether to show BuildEffect.
        /// </summary>
        private float mLastBuildingProgress;
        
        public Transform InteractTrigger;
        public SpriteRenderer OccupiedArea;
        public Transform img_Facade;
        public Transform img_IdleEffect;
        public Transform img_WorkingEffect;
        public Transform img_FinishEffect;
        public RectTransform ProgressBar;
        public Slider WeightBarSlider;
        public Text text_Percent;
        public Transform Pet;
        public Transform BuildEffect;
        /// <summary>
        /// Called when entering Finish. It resets occupancy, then subscribes to the pet enter and
        /// leave events, with both subscriptions tied to this GameObject's lifetime.
        /// </summary>
        private void Init()
        {
            mConstructionData.HasOccupied = false;
            TypeEventSystem.Global.Register<PetIntoTorvibexBedEvent>(eventData =>
            {
                // The events are global, so each bed ignores ones meant for another record.
                if (eventData.ConstructionDataID != mConstructionData.ID)
                {
                    return;
                }

                mConstructionData.HasOccupied = true;
                eventData.PetWork.mPet.StopAutoMove();
                // Kinematic so physics no longer moves the pet away from the Pet anchor it is
                // placed on next.
                eventData.PetWork.mPet.SelfRigidbody2D.bodyType = RigidbodyType2D.Kinematic;
                eventData.PetWork.mPet.transform.Position(Pet.Position());
                for (var i = 0; i < img_WorkingEffect.childCount; i++)
                {
                    img_WorkingEffect.GetChild(i).gameObject.SetActive(true);
                }
                
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            TypeEventSystem.Global.Register<PetLeaveTorvibexBedEvent>(eventData =>
            {
                if (eventData.ConstructionDataID != mConstructionData.ID)
                {
                    return;
                }

                mConstructionData.HasOccupied = false;
                // Restores physics and drops the pet at the bed's root position rather than the
                // anchor.
                eventData.PetWork.mPet.SelfRigidbody2D.bodyType = RigidbodyType2D.Dynamic;
                eventData.PetWork.mPet.transform.Position(transform.Position());
                for (var i = 0; i < img_WorkingEffect.childCount; i++)
                {
                    img_WorkingEffect.GetChild(i).gameObject.SetActive(false);
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }

        #region Event
        
        void Update()
        {
            mFsm?.Update();
        }

        /// <summary>
        /// Clears occupancy on the record if one is still held, and nulls the machine so later
        /// Update and LateUpdate calls do nothing.
        /// </summary>
        private void OnDestroy()
        {
            if (mConstructionData != null)
            {
                mConstructionData.HasOccupied = false;
            }
            mFsm = null;
        }

        private void LateUpdate()
        {
            mFsm?.LateUpdate();
        }

        /// <summary>
        /// Only removes the bed while it is under construction; in Preview or Finish this does
        /// nothing.
        /// </summary>
        public void Cancel(GameObject gameObject)
        {
            if (mFsm.CurrentStateId == BuildState.Buiding)
            {
                DestroySelf();
            }
        }

        /// <summary>
        /// Clears the old tips in the shared tips panel, then adds one tip per set flag, so Preview
        /// and Finish give an empty list. The forced layout rebuild sizes the tips list right away
        /// instead of on the next layout pass.
        /// </summary>
        public List<InteractTips> GetInteractType()
        {
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            List<InteractTips> interactTipsList = new List<InteractTips>();
            if ((mInteractionOptions & InteractionOptions.Cancel) != 0)
            {
                interactTipsList.Add(UIKit.GetPanel<UITipsPop>()
                    .CreateInteractTips(InteractionOptions.Cancel, ConfigModel.InteractTipsIcon_Cancel,
                        "Cancel".Localized(), 0.5f));
            }

            if ((mInteractionOptions & InteractionOptions.Work) != 0 )
            {
                interactTipsList.Add(UIKit.GetPanel<UITipsPop>()
                    .CreateInteractTips(InteractionOptions.Work, ConfigModel.InteractTipsIcon_Interact,
                        "[" + "Hold".Localized() + "] " + "Build".Localized()));
            }
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
            return interactTipsList;
        }

        /// <summary>
        /// Cancel and Work both map to the Work animation; every other option gives an empty name.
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
                case InteractionOptions.Interact | InteractionOptions.Cancel:
                    break;
                case InteractionOptions.Collect:
                    break;
                case InteractionOptions.Details:
                    break;
            }

            return animationName;
        }
        
        /// <summary>
        /// During construction, turning on opens the progress panel with the icon and current
        /// workers, and turning off closes it. In other states it only toggles the highlight
        /// effect.
        /// </summary>
        public void SwitchInteractEffect(bool on, InteractTrigger trigger)
        {
            if (mFsm.CurrentStateId == BuildState.Buiding)
            {
                if (on)
                {
                    mWorkProgressPanel = UIKit.OpenPanel<UIWorkProgressPanel>(new UIWorkProgressPanelData()
                    {
                        AtlasName = ConfigModel.SpriteAtlas_Icon,
                        IconName = mIconName,
                        TitleKey = "Building",
                    });
                    // mWork is created on entering Building, which is the only state that reaches
                    // this branch.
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
            }
            else
            {
                transform.GetComponent<HighlightEffect>().ShowEffect(on);
            }
        }

        public void Interact(GameObject gameObject)
        {
        }

        
        /// <summary>
        /// Called each frame while the player holds Work, so the stamina cost and progress are
        /// scaled by Time.deltaTime; a work speed of 10 at a deltaTime of 0.02 adds 0.2 progress
        /// that frame.
        /// </summary>
        public void Work(GameObject gameObject)
        {
            if (mFsm.CurrentStateId == BuildState.Buiding)
            {
                if (gameObject.tag == "Player")
                {
                    Player player = gameObject.GetComponent<Player>();
                    if (player.PlayerState.HandheldItem != null)
                    {
                        // Drops any held item before the player starts working.
                        this.SendCommand<Command_UnLoadItem>();
                    }

                    if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work)
                    {
                        player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);
                    }
                    this.SendCommand(new Command_SetPlayerCurSTM() {Value = -player.PlayerState.GetExpendStaminaPerSecond() * Time.deltaTime});
                    // Only progress is written here; the Building update notices when it reaches
                    // the workload and changes state.
                    mConstructionData.BuildingProgress += player.PlayerState.GetWorkSpeed()*Time.deltaTime;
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
        /// Stores the tile cell under the bed's pivot in the construction record.
        /// </summary>
        public void UpdatePosition()
        {
            Vector3Int pos = TilemapMgr.Instance.WorldToCell(transform.position);
            this.GetSystem<ConstructionSystem>().UpdateConstructionPosition(mConstructionData.ID,pos.x,pos.y);
        }

        /// <summary>
        /// Refunds the build cost by spawning each expend item from the config matching
        /// ConfigInfoID at the bed's position. It then removes the record, marks any job finished,
        /// tells listeners the working count changed and destroys the object.
        /// </summary>
        public void DestroySelf()
        {
            var expendItem = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataList
                .Find((cfg.construction.Construction d) => d.Id == ConfigInfoID).ExpendItem;
            foreach (var item in expendItem)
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
            // Cleared before destruction, so the null check in OnDestroy then skips the occupancy
            // reset.
            mConstructionData = null;
            if (mWork != null)
            {
                mWork.IsFinish = true;
                mWork = null;
            }

            TypeEventSystem.Global.Send(new MaxWorkingCountChangeEvent());
            gameObject.DestroySelfGracefully();
        }


        public void UpBuildingProgress()
        {
            // Completion fraction for the slider; Unity's Slider clamps it to its own range.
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

        /// <summary>
        /// Placement test: any collider on the masked layers inside the footprint box blocks
        /// building.
        /// </summary>
        public bool CheckBuild()
        {
            // The box is centred on the footprint's middle and shrunk to 90 percent so neighbours
            // touching its edges don't count; size (2,2) at (5,3) tests a 1.8 by 1.8 box centred
            // at (6,4).
            var collider2D = Physics2D.OverlapBox(transform.position.ToVector2() + ConstructionSize * 0.5f, ConstructionSize * 0.9f, 0, 257);
            
            if (collider2D == null)
            {
                return true;
            }

            return false;
        }


        #region BuildFsm
        /// <summary>
        /// Sets up the ghost shown while the player picks a spot. It loads no record and has only a
        /// Preview state, which moves it to Ignore Raycast, shows the footprint and makes the
        /// facade half transparent.
        /// </summary>
        public GameObject PreviewInit()
        {
            mFsm = new FSM<BuildState>();
            mFsm.State(BuildState.Preview)
                .OnCondition(() => { return true; })
                .OnEnter(() =>
                {
                    gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                    InteractTrigger.Layer(LayerMask.NameToLayer("Ignore Raycast"));
                    OccupiedArea.enabled = true;
                    foreach (var spriteRenderer in img_Facade.GetComponentsInChildren<SpriteRenderer>())
                    {
                        var color = spriteRenderer.color;
                        color.a = 0.5f;
                        spriteRenderer.color = color;
                    }

                    mInteractionOptions = InteractionOptions.None;
                    
                })
                .OnExit(() =>
                {
                    OccupiedArea.enabled = false;
                })
                .OnUpdate(() =>
                {
                    OccupiedArea.color = CheckBuild() ? Color.green : Color.red;
                });
            mFsm.StartState(BuildState.Preview);
            return gameObject;
        }
        
        /// <summary>
        /// Fetches the record by ID, then rebuilds the machine with Preview, Building and Finish
        /// and starts at the stored state, so a saved bed resumes directly. The state-changed hook
        /// broadcasts an update so interaction prompts refresh on every transition.
        /// </summary>
        public void BuildInit(string constructionID)
        {
            this.GetSystem<ConstructionSystem>().GetConstructionData(constructionID, out mConstructionData);
            mInteractionOptions = InteractionOptions.None;
            mFsm = new FSM<BuildState>();
            mFsm.OnStateChanged((p, n) =>
            {
                TypeEventSystem.Global.Send(new UpdateInteractTypeEvent());
            });
            mFsm.State(BuildState.Preview)
                .OnCondition(() => { return true; })
                .OnEnter(() =>
                {
                    Pet.DestroyChildren();
                    gameObject.Layer(LayerMask.NameToLayer("Ignore Raycast"));
                    InteractTrigger.Layer(LayerMask.NameToLayer("Ignore Raycast"));
                    if (Pet.childCount >= 0)
                    {
                        for (int i = 0; i < Pet.childCount; i++)
                        {
                            Pet.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                        }
                    }
                    OccupiedArea.enabled = true;
                    mInteractionOptions = InteractionOptions.None;
                })
                .OnExit(() =>
                {
                    // Puts the bed and its trigger back on their normal layers once preview ends,
                    // so they can be hit again.
                    gameObject.Layer(0);
                    InteractTrigger.Layer(8);
                    if (Pet.childCount >= 0)
                    {
                        for (int i = 0; i < Pet.childCount; i++)
                        {
                            Pet.GetChild(i).gameObject.layer = 1;
                        }
                    }
                    OccupiedArea.enabled = false;
                })
                .OnUpdate(() =>
                {
                    OccupiedArea.color = CheckBuild() ? Color.green : Color.red;
                });
            
            mFsm.State(BuildState.Buiding)
                .OnCondition(() => { return true; })
                .OnEnter(() =>
                {
                    // Writes the state to the record so a reload resumes here.
                    mConstructionData.State = (int)BuildState.Buiding;
                    mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Work;
                    TypeEventSystem.Global.Send(new UpdateInteractTypeEvent{canInteract = this});
                    mWorkload = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[mConstructionData.ConfigID].Workload;
                    ProgressBar.Show();

                    foreach (var spriteRenderer in img_Facade.GetComponentsInChildren<SpriteRenderer>())
                    {
                        var color = spriteRenderer.color;
                        color.a = 0.5f;
                        spriteRenderer.color = color;
                    }
                    mWork = new Work();
                    // Registers a crafting job with the manage system. The callback adds the pet
                    // contribution f to progress and returns false while still building, and true
                    // once the state has moved on. It passes the world work positions and the max
                    // worker count from the info data, and hands mWork over by ref.
                    this.GetSystem<ManageSystem>().AddWork(mConstructionData.ID, ManageSkillType.Crafting, 1, f =>
                    {
                        if (mFsm.CurrentStateId == BuildState.Buiding)
                        {
                            mConstructionData.BuildingProgress += f;
                            return false;
                        }

                        return true;
                    },WorkPositions.Select<Vector3, Vector3>(p=>gameObject.transform.TransformPoint(p)).ToList(),mConstructionData.GetInfoData().MaxWorkerCount,ref mWork);
                    mIconName = mConstructionData.GetInfoData().Icon;
                    // Keeps an open progress panel's worker list in step with pet team changes.
                    mWork.PetTeamChange += pets =>
                    {
                        if (mWorkProgressPanel != null)
                        {
                            mWorkProgressPanel.UpdateWorker(pets);
                        }
                    };
                    
                })
                .OnExit(() =>
                {
                    mInteractionOptions = InteractionOptions.None;
                    TypeEventSystem.Global.Send(new UpdateInteractTypeEvent{canInteract = this});
                    ProgressBar.Hide();
                    BuildEffect.Hide();
                    if (mWorkProgressPanel != null)
                    {
                        mWorkProgressPanel.ClosePanel();
                        mWorkProgressPanel = null;
                    }

                    // Marks the job finished and drops the reference once construction ends.
                    if (mWork != null)
                    {
                        mWork.IsFinish = true;
                        mWork = null;
                    }
                    foreach (var spriteRenderer in img_Facade.GetComponentsInChildren<SpriteRenderer>())
                    {
                        var color = spriteRenderer.color;
                        color.a = 1f;
                        spriteRenderer.color = color;
                    }
                })
                .OnUpdate(() =>
                {
                    // Any change since last frame means someone is working; the effect is shown
                    // only if it is not already active.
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
                    // With a workload of 120 and progress of 120 the ratio is 1, which triggers
                    // Finish.
                    if (mConstructionData.BuildingProgress/mWorkload >= 1)
                    {
                        mFsm.ChangeState(BuildState.Finish);
                    }
                    
                })
                .OnLateUpdate(() =>
                {
                    // Runs in LateUpdate so the bar shows progress after every worker has added to
                    // it this frame.
                    UpBuildingProgress();
                });
            
            
            mFsm.State(BuildState.Finish)
                .OnCondition(() => { return true; })
                .OnEnter(() =>
                {
                    mConstructionData.State = (int)BuildState.Finish;
                    TypeEventSystem.Global.Send(new UpdateInteractTypeEvent{canInteract = this});
                    // Occupancy handling starts only once the bed is finished.
                    Init();
                    
                })
                .OnExit(() =>
                {
                });
            // Casts the saved int back to a state, so the record decides the starting state.
            mFsm.StartState((BuildState)mConstructionData.State);
            
        }
        

        public int GetConfigInfoID()
        {
            return ConfigInfoID;
        }

        /// <summary>
        /// Lets callers query or drive the current machine, which PreviewInit or BuildInit may have
        /// replaced.
        /// </summary>
        public FSM<BuildState> GetBuildFsm()
        {
            return mFsm;
        }
        #endregion

        /// <summary>
        /// Links this controller to the game's architecture so GetSystem, GetModel and SendCommand
        /// resolve.
        /// </summary>
        public IArchitecture GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
