/*
 * Runs a placeable pet-work building through preview, construction and finished states using a
 * QFramework FSM, then keeps one scene object for each pet assigned to work in the base. The
 * states exist only after PreviewInit (a placement ghost with just a preview state) or BuildInit
 * (the full three-state machine, resumed from the saved construction state). While building, two
 * sources add to the construction data's progress: the player's Work calls and the ManageSystem
 * work callback for pets. Update compares that progress with the configured workload and switches
 * to Finish when it is reached. Global new-day, edit-mode and stuck-pet events clear or rebuild
 * the pet objects, and those listeners are removed when the GameObject is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using QFramework;
using System.Collections.Generic;
using System.Linq;

namespace Torvibex
{
    public class PetControl : ViewController, ICanBuiding, ICanInteract, IController
    {
        /// <summary>
        /// Work handle filled in by ManageSystem.AddWork on entering the building state. Its Pets
        /// list feeds the progress panel, and IsFinish is set before it is dropped, both on leaving
        /// the building state and in DestroySelf.
        /// </summary>
        public Work mWork;
        /// <summary>
        /// Replaced by PreviewInit and BuildInit, and nulled in OnDestroy. The null case is why
        /// Update and LateUpdate use the null-conditional call.
        /// </summary>
        private FSM<BuildState> mFsm = new FSM<BuildState>();

        //互动内容
        private InteractionOptions mInteractionOptions;

        //建造内容
        public int ConfigInfoID;
        public Vector2 ConstructionSize;
        /// <summary>
        /// Fetched by ID in BuildInit. BuildingProgress accumulates here, and State stores the
        /// BuildState as an int so a reload resumes in the same state.
        /// </summary>
        private ConstructionData mConstructionData;//建造数据
        private UIWorkProgressPanel mWorkProgressPanel;
        private string mIconName;
        private string mTitleText;
        /// <summary>
        /// Configured workload that progress is measured against. For example, with a workload of
        /// 100 and progress of 25 the bar shows 0.25, and progress of 100 or more finishes the
        /// building.
        /// </summary>
        private float mWorkload;
        /// <summary>
        /// Progress seen in the previous Update, compared each frame to tell whether anyone worked
        /// since then.
        /// </summary>
        private float mLastBuildingProgress;

       //预制体内容
        public Transform InteractTrigger;
        public SpriteRenderer OccupiedArea;
        public Transform img_Facade;
        public SpriteRenderer Square;
        public RectTransform ProgressBar;
        public Slider WeightBarSlider;
        public Text text_Percent;
        public Transform Pet;
        public Transform BuildEffect;

        /// <summary>
        /// Works only when finished. It reconciles the children under Pet with PetSystem's list of
        /// pets whose status is WorkInBase: listed pets are kept, unlisted ones are destroyed, and
        /// missing ones are spawned. For example, if pets A and B are shown and the list holds B
        /// and C, then A is destroyed, B stays and C is created.
        /// </summary>
        public void UpdataWorkPetPreview()
        {
           

            if (mFsm.CurrentStateId!=BuildState.Finish)
            {
                return;
            }
            ResLoader loader = ResLoader.Allocate();
            // Loaded once, then instantiated under each newly spawned pet's Pin_PetWork anchor.
            GameObject petWork = loader.LoadSync<GameObject>("PetWork");
            List<PetData> arrangeWorkPets;
            this.GetSystem<PetSystem>().GetAllPetData(LocationStatus.WorkInBase, "", "", out arrangeWorkPets);
            List<string> currentPets = new List<string>();
            foreach (var pet in Pet.GetComponentsInChildren<Pet>())
            {
                if (arrangeWorkPets.FindIndex((d) => { return d.ID == pet.mPetData.ID; }) != -1)
                {
                    currentPets.Add(pet.mPetData.ID);
                }
                else
                {
                    pet.DestroySelf();
                }
            }
            // IDs that are in the work list but not yet shown. Except also drops duplicate IDs.
            var addPets = arrangeWorkPets.Select(d => d.ID).Except(currentPets).ToList();

            // Iterates the full data list rather than addPets so that the matching PetData object
            // is at hand for the new instance.
            foreach (var petData in arrangeWorkPets)
            {
                if (addPets.FindIndex((d) => { return d == petData.ID; }) != -1)
                {
                    //生成宠物数据
                    loader.LoadSync<GameObject>(petData.GetInfoData().SceneSpine)
                        .InstantiateWithParent(Pet).Self((s) =>
                        {
                            // The spawned prefab receives its data, then gets a PetWork child
                            // initialised with it. The pet's InteractTrigger is given that PetWork
                            // object as its Owner.
                            Pet p = s.GetComponentInChildren<Pet>();
                            p.mPetData = petData;
                            petWork.InstantiateWithParent(p.Pin_PetWork).Self((f) =>
                            {
                                f.GetComponent<PetWork>().Init(p);
                                p.InteractTrigger.GetComponent<InteractTrigger>().Owner = f;
                            });

                        });

                }
            }
          
            Debug.Log("宠物进入工作区");
        }

        /// <summary>
        /// Asks ManageSystem to clear invalid pet data first, then destroys every pet object under
        /// Pet. This is used on entering edit mode and on a new day.
        /// </summary>
        public void CleanWorkPet()
        {
            this.GetSystem<ManageSystem>().CleanUpInvalidPetData();
            Pet.DestroyChildren();
        }

        /// <summary>
        /// Respawns a stuck pet. Every object under Pet whose data ID matches the event is
        /// destroyed, then a fresh instance is built exactly as in UpdataWorkPetPreview. Unlike
        /// that method, this handler does not check the build state.
        /// </summary>
        public void PetMoveStuckEventHandler(PetMoveStuckEvent e)
        {
            PetData petData;
            ResLoader loader = ResLoader.Allocate();
            GameObject petWork = loader.LoadSync<GameObject>("PetWork");

            this.GetSystem<PetSystem>().GetPetData(e.PetID,out petData);
            foreach (var pet in Pet.GetComponentsInChildren<Pet>())
            {
                if (pet.mPetData.ID== e.PetID)
                {
                    pet.DestroySelf();
                }
            }
            //生成宠物数据
            loader.LoadSync<GameObject>(petData.GetInfoData().SceneSpine)
                .InstantiateWithParent(Pet).Self((s) =>
                {
                    Pet p = s.GetComponentInChildren<Pet>();
                    p.mPetData = petData;
                    petWork.InstantiateWithParent(p.Pin_PetWork).Self((f) =>
                    {
                        f.GetComponent<PetWork>().Init(p);
                        p.InteractTrigger.GetComponent<InteractTrigger>().Owner = f;
                    });

                });
            Debug.Log("卡死的宠物重新加入工作区:"+petData.ID);
        }

        public void EditModeEnterEventHandler(EditModeEnterEvent e)
        {
            CleanWorkPet();
        }
        public void EditModeExitEventHandler(EditModeExitEvent e)
        {
            UpdataWorkPetPreview();
        }

        public void NewDayChangeEventHandler(NewDayChangeEvent e)
        {
            // The rebuild waits one frame because Unity's Destroy takes effect at the end of the
            // frame. Rebuilding in the same frame would still find the old pets, keep them, and
            // then lose them when they vanish.
            CleanWorkPet();
            ActionKit.DelayFrame(1, () =>
            {
                UpdataWorkPetPreview();
            }).StartGlobal();
          

        }
        /// <summary>
        /// Shows the initial pets, then ties the four global event listeners to this GameObject's
        /// lifetime.
        /// </summary>
        void Start()
        {
            UpdataWorkPetPreview();
            TypeEventSystem.Global.Register<PetMoveStuckEvent>(PetMoveStuckEventHandler).UnRegisterWhenGameObjectDestroyed(this);
            TypeEventSystem.Global.Register<NewDayChangeEvent>(NewDayChangeEventHandler).UnRegisterWhenGameObjectDestroyed(this);
            TypeEventSystem.Global.Register<EditModeEnterEvent>(EditModeEnterEventHandler).UnRegisterWhenGameObjectDestroyed(this);
            TypeEventSystem.Global.Register<EditModeExitEvent>(EditModeExitEventHandler).UnRegisterWhenGameObjectDestroyed(this);
        }

        void Update()
        {
            mFsm?.Update();
        }

        private void OnDestroy()
        {
            mFsm = null;
        }

        private void LateUpdate()
        {
            mFsm?.LateUpdate();
        }

        /// <summary>
        /// Only a building that is still under construction can be cancelled. DestroySelf then
        /// refunds its materials.
        /// </summary>
        public void Cancel(GameObject gameObject)
        {
            if (mFsm.CurrentStateId==BuildState.Buiding)
            {
                DestroySelf();
                return;
            }
        }

        /// <summary>
        /// Clears the tip panel's current tips and adds one tip per flag set in
        /// mInteractionOptions. Finished buildings give only Interact, and buildings under
        /// construction give Cancel and Work.
        /// </summary>
        public List<InteractTips> GetInteractType()
        {
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            List<InteractTips> interactTips = new List<InteractTips>();
            if ((mInteractionOptions & InteractionOptions.Interact) == InteractionOptions.Interact)
            {
                interactTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(
                    InteractionOptions.Interact, ConfigModel.InteractTipsIcon_Interact, "OpenUI".Localized(), 0f));
            }
            if ((mInteractionOptions & InteractionOptions.Cancel) == InteractionOptions.Cancel)
            {
                interactTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(
                    InteractionOptions.Cancel, ConfigModel.InteractTipsIcon_Cancel, "Cancel".Localized(),0.5f));
            }
            if ((mInteractionOptions & InteractionOptions.Work) == InteractionOptions.Work)
            {
                interactTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(
                    InteractionOptions.Work, ConfigModel.InteractTipsIcon_Interact, "[" + "Hold".Localized() + "] " + "Build".Localized(), 0f));
            }
            // Rebuilds the tip list's layout at once so the entries just added are positioned this
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
            return interactTips;
        }

        /// <summary>
        /// Cancel and Work both map to the "Work" animation. Every other option, and any value not
        /// listed, gives an empty name.
        /// </summary>
        public string GetInteractAnimationName(InteractionOptions interactionOption)
        {
            string pStrAnimationName = "";
            switch (interactionOption)
            {
                case InteractionOptions.Cancel:
                    pStrAnimationName = "Work";
                    break;
                case InteractionOptions.Work:
                    pStrAnimationName = "Work";
                    break;
                case InteractionOptions.Interact:

                    break;
                // Matches only the exact combination of both bits, not either flag alone.
                case InteractionOptions.Interact | InteractionOptions.Cancel:

                    break;
                case InteractionOptions.Collect:

                    break;
                case InteractionOptions.Details:

                    break;
            }

            return pStrAnimationName;
        }

        /// <summary>
        /// While under construction, turning the effect on opens a progress panel listing mWork's
        /// pets, and turning it off closes and forgets that panel. In every other state it only
        /// toggles the HighlightEffect.
        /// </summary>
        public void SwitchInteractEffect(bool on, InteractTrigger trigger)
        {
            if (mFsm.CurrentStateId == BuildState.Buiding)
            {
                if (on)
                {
                    mWorkProgressPanel = UIKit.OpenPanel<UIWorkProgressPanel>(new UIWorkProgressPanelData() { AtlasName=ConfigModel.SpriteAtlas_Icon, IconName=mIconName, TitleKey= "Building" });
                    mWorkProgressPanel.UpdateWorker(mWork.Pets);
                }
                else
                {
                    if (mWorkProgressPanel != null)
                    {
                        mWorkProgressPanel.ClosePanel();
                        mWorkProgressPanel=null;
                    }
                }
                return;
            }
            else
            {
                
                 transform.GetComponent<HighlightEffect>().ShowEffect(on);

            }
        }

        /// <summary>
        /// Only a finished building opens the pet manager, closing the escape menu first.
        /// </summary>
        public void Interact(GameObject gameObject)
        {
            if (mFsm.CurrentStateId!=BuildState.Finish)
            {
                return;
            }
            UIKit.ClosePanel<UIEscMenuPanel>();
            UIKit.OpenPanel<UIPetManagerPanel>();
        }

        /// <summary>
        /// Called repeatedly while the player holds the work input, and only objects tagged Player
        /// have any effect. The player's held item is unloaded, they are switched into the Work
        /// state, stamina is reduced by the per-second cost times deltaTime, and progress grows by
        /// work speed times deltaTime. For example, a speed of 2 at a deltaTime of 0.02 adds 0.04.
        /// </summary>
        public void Work(GameObject gameObject)
        {
            if (mFsm.CurrentStateId==BuildState.Buiding)
            {
                if (gameObject.tag == "Player")
                {
                    Player player = gameObject.GetComponent<Player>();
                    if (player.PlayerState.HandheldItem!=null)
                    {
                        this.SendCommand<Command_UnLoadItem>(new Command_UnLoadItem());
                    }
                    if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work)
                    {
                        player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);
                    }


                    this.SendCommand(new Command_SetPlayerCurSTM()
                    {
                        Value = -player.PlayerState.GetExpendStaminaPerSecond(true) * Time.deltaTime
                    });
                    mConstructionData.BuildingProgress += player.PlayerState.GetWorkSpeed(true) * Time.deltaTime;
                }
                return;
            }
        }

        public void Collect(GameObject gameObject)
        {
          
        }
        public void Details(GameObject gameObject)
        {
            
        }

        /// <summary>
        /// Converts the world position to a tilemap cell and saves its x and y on the construction
        /// record.
        /// </summary>
        public void UpdatePosition()
        {
            Vector3Int position = TilemapMgr.Instance.WorldToCell(transform.position);
            this.GetSystem<ConstructionSystem>().UpdateConstructionPosition(mConstructionData.ID, position.x,position.y);
        }

        /// <summary>
        /// Refunds every ExpendItem of the config row matching ConfigInfoID as items dropped at the
        /// building's position. It then removes the construction record, ends any pet work, and
        /// destroys the GameObject.
        /// </summary>
        public void DestroySelf()
        {
            var d = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataList.Find(d => { return d.Id == ConfigInfoID; });
            foreach (var e in d.ExpendItem)
            {
                this.SendCommand<Command_AddInventoryIntoScene>(new Command_AddInventoryIntoScene()
                {
                    ItemID = e.Id,
                    Count = e.Num,
                    PositionX = transform.position.x,
                    PositionY = transform.position.y,
                    KeyValues = InventorySystem.ParseItemExchangeKeyValues(e)
                });
            }
            
            //清除数据
            this.GetSystem<ConstructionSystem>().RemoveConstructionData(mConstructionData.ID);
            mConstructionData = null;
            if (mWork != null)
            {
                mWork.IsFinish = true;
                mWork = null;
            }
          
            gameObject.DestroySelfGracefully();

        }

        /// <summary>
        /// The slider takes the 0–1 ratio, while the panel receives the raw progress and workload
        /// values.
        /// </summary>
        public void UpBuildingProgress()
        {
            WeightBarSlider.value = mConstructionData.BuildingProgress / mWorkload;
            if (mWorkProgressPanel!=null)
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
        /// The transform is treated as the footprint's bottom-left corner, so the box is centred
        /// half a size away. The box is shrunk to 90% so that merely touching neighbours does not
        /// block placement. For example, a size of (2,2) at (5,5) tests a 1.8×1.8 box centred at
        /// (6,6) on layers 0 and 8, and returns true when nothing overlaps.
        /// </summary>
        public bool CheckBuild()
        {
            return !Physics2D.OverlapBox(transform.position.ToVector2() + ConstructionSize * 0.5f,
                  ConstructionSize * 0.9f, 0, (1 << 0) | (1 << 8));

        }


        /// <summary>
        /// Builds a throwaway FSM with only the preview state, for a placement ghost with a
        /// half-transparent facade. It returns the GameObject to the caller.
        /// </summary>
        public GameObject PreviewInit()
        {
            mFsm = new FSM<BuildState>();
            mFsm.State(BuildState.Preview)
                .OnCondition(() =>
                {
                    return true;
                })
                .OnEnter(() =>
                {
                    // Layer 2 is outside CheckBuild's mask, so the ghost's own colliders never
                    // make it fail its own check.
                    this.gameObject.layer = 2;
                    InteractTrigger.Layer(2);
                    OccupiedArea.enabled = true;
                    foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
                    {
                        var color = item.color;
                        color.a = 0.5f;
                        item.color= color;
                    }

                    mInteractionOptions = InteractionOptions.None;
                })
                .OnExit(() =>
                {
                    OccupiedArea.enabled = false;
                }).OnUpdate(()=> 
                {
                    OccupiedArea.color = CheckBuild() ? Color.green : Color.red;
                });
            mFsm.StartState(BuildState.Preview);
            return this.gameObject;
        }

        /// <summary>
        /// Loads the record by ID, defines the preview, building and finished states, and starts in
        /// whichever state the record holds. As a result, a saved finished building skips
        /// construction.
        /// </summary>
        public void BuildInit(string constructionID)
        {
         

            this.GetSystem<ConstructionSystem>().GetConstructionData(constructionID, out mConstructionData);
            mInteractionOptions = InteractionOptions.None;
            mFsm = new FSM<BuildState>();
          
            // Every transition broadcasts UpdateInteractTypeEvent without a target, so listeners
            // refresh their tips.
            mFsm.OnStateChanged((p, n) => 
            {

                TypeEventSystem.Global.Send<UpdateInteractTypeEvent>();
            });
          
            //待建造状态
            mFsm.State(BuildState.Preview)
                .OnCondition(() =>
                {
                    return true;
                })
                .OnEnter(() =>
                {
                    this.gameObject.Layer(2);
                    InteractTrigger.Layer(2);
                    OccupiedArea.enabled = true;
                    mInteractionOptions = InteractionOptions.None;
                
                 
                })
                .OnExit(() =>
                {
                    // Once placed, the body moves to layer 0 and the trigger to layer 8. Both
                    // layers are in CheckBuild's mask, so later previews collide with this
                    // building.
                    this.gameObject.Layer(0);
                    InteractTrigger.Layer(8);
                    OccupiedArea.enabled = false;
                }).OnUpdate(() => 
                {
                    OccupiedArea.color = CheckBuild() ? Color.green : Color.red;
                });

            //建造中
            mFsm.State(BuildState.Buiding)
                .OnCondition(() =>
                {
                    return true;
                })
                .OnEnter(() =>
                {
                    // The state is written back so that BuildInit resumes here after a reload.
                    mConstructionData.State = (int)BuildState.Buiding;
                    TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent() { canInteract = this });
                    mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Work;
                    mIconName = mConstructionData.GetInfoData().Icon;
                    mWorkload = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[mConstructionData.ConfigID].Workload;
                   
                    ProgressBar.Show();
                    foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
                    {
                        var color = item.color;
                        color.a = 0.5f;
                        item.color = color;
                    }
                    // A new Work is passed by ref to AddWork with a callback. While the state is
                    // still Buiding, the callback adds f times deltaTime to progress and returns
                    // false. After the state has left Buiding it returns true instead.
                    mWork=new Work();
                    //宠物给与建造加速效果
                    this.GetSystem<ManageSystem>().AddWork(mConstructionData.ID,
                        cfg.pet.ManageSkillType.Power, 1,
                        (f) =>
                        {
                            if (mFsm.CurrentStateId==BuildState.Buiding)
                            {
                                mConstructionData.BuildingProgress += f * Time.deltaTime;
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        },
                        new List<Vector3>() { this.gameObject.transform.position },
                        mConstructionData.GetInfoData().MaxWorkerCount,ref mWork);

                  
                })
                .OnExit(() =>
                {
                    mInteractionOptions = InteractionOptions.None;
                    TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent() { canInteract = this });
                    ProgressBar.Hide();
                    BuildEffect.Hide();
                    if (mWorkProgressPanel!=null)
                    {
                        mWorkProgressPanel.ClosePanel();
                        mWorkProgressPanel = null;
                    }
                    foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
                    {
                        var color = item.color;
                        color.a = 1;
                        item.color = color;
                    }
                   
                    if (mWork!=null)
                    {
                        mWork.IsFinish = true;
                        mWork = null;
                    }
                  
                })
                .OnUpdate(()=> 
                {
                    // The build effect is shown only in frames where progress changed since the
                    // last Update, meaning someone worked, and is hidden otherwise.
                    if (mLastBuildingProgress!= mConstructionData.BuildingProgress)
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
                    // For example, with a workload of 100, progress of 99.5 stays in this state,
                    // while progress of 100.2 moves to Finish.
                    if (mConstructionData.BuildingProgress / mWorkload >= 1)
                    {
                        mFsm.ChangeState(BuildState.Finish);
                    }
                })
                .OnLateUpdate(()=> 
                {
                    // Runs in LateUpdate, after the frame's Work calls, so the bar and panel show
                    // that frame's progress.
                    UpBuildingProgress();
                });

             //建造完成
            mFsm.State(BuildState.Finish)
                .OnCondition(() =>
                {
                    return true;
                })
                .OnEnter(() =>
                {
                    mConstructionData.State = (int)BuildState.Finish;

                    mInteractionOptions = InteractionOptions.Interact;
                    TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent() { canInteract = this });
                    // Each entry into Finish registers a listener for pet status changes, removed
                    // only when the GameObject is destroyed. When a pet leaves WorkInBase, the
                    // items it carries are dropped at the building's position and both lists are
                    // cleared. The two lists are read in step by index.
                    TypeEventSystem.Global.Register<PetLocationStatusChangeEvent>((eventData) =>
                    {
                        PetData data;
                        this.GetSystem<PetSystem>().GetPetData(eventData.PetID,out data);
                        if (data!=null && data.Status!= (int)LocationStatus.WorkInBase)
                        {
                            if (data.MovingItemIDs.Count> 0)
                            {
                                //移动物品到地板
                                for (int i = 0; i < data.MovingItemIDs.Count; i++)
                                {
                                    this.SendCommand<Command_AddInventoryIntoScene>(new Command_AddInventoryIntoScene()
                                    {
                                        ItemID = data.MovingItemIDs[i],
                                        Count = data.MovingItemCounts[i],
                                        PositionX = transform.position.x,
                                        PositionY = transform.position.y
                                    });
                                }
                                data.MovingItemCounts.Clear();
                                data.MovingItemIDs.Clear();
                            }
                        }
                    }).UnRegisterWhenGameObjectDestroyed(gameObject);
                    // Pets are spawned here only on the transition from construction to finished.
                    if (mFsm.PreviousStateId==BuildState.Buiding)
                    {
                        UpdataWorkPetPreview();
                    }
                })
                .OnExit(() =>
                {
                });

            // Casts the saved int back to BuildState to choose the starting state.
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

        /// <summary>
        /// Supplies the architecture that GetSystem, GetModel and SendCommand resolve against.
        /// </summary>
        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }



    }
}
