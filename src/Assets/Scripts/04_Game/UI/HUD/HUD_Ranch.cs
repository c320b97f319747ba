/*
 * Runs a placeable ranch building through placement preview, construction and finished states,
 * using a QFramework FSM that Update and LateUpdate tick each frame. PreviewInit builds a single
 * Preview state for a placement ghost. BuildInit loads the stored construction record, builds
 * Preview, Buiding and Finish states, and starts in whichever state that record holds. During
 * Buiding, the player's held Work calls and a ManageSystem work callback both add to
 * BuildingProgress, and the state moves to Finish once progress reaches the configured workload.
 * In Finish, housed pets are spawned with farm markers, and Details opens the farm panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using QFramework;
using DG.Tweening;
using cfg;
using UnityEngine.UI;
using cfg.pet;

namespace Torvibex
{
    public class Ranch : ViewController, ICanBuiding, ICanInteract, ICanFarm, IController
    {
        /// <summary>
        /// Bit flags that each state's OnEnter sets; GetInteractType tests each bit to decide which
        /// tips to show.
        /// </summary>
        InteractionOptions mInteractionOptions;
        /// <summary>
        /// Open only while the player is in range during Buiding; it is closed and cleared on
        /// leaving range or on Buiding exit.
        /// </summary>
        UIWorkProgressPanel mWorkProgressPanel;
        string mIconName;
        string mTitleText;
        /// <summary>
        /// Created when Buiding is entered; it is marked finished and dropped on Buiding exit or in
        /// DestroySelf.
        /// </summary>
        Work mWork;
        public int ConfigInfoID;
        /// <summary>
        /// Footprint in world units, read by CheckBuild to size and offset the overlap box.
        /// </summary>
        public Vector2 ConstructionSize;
        /// <summary>
        /// Filled by BuildInit and set to null by DestroySelf; most methods dereference it, so
        /// BuildInit must run before them.
        /// </summary>
        ConstructionData mConstructionData;

        /// <summary>
        /// Read from config when Buiding is entered; it is the divisor for every progress ratio.
        /// </summary>
        float mWorkload;
        /// <summary>
        /// Progress seen in the previous Buiding update, compared each frame to tell whether work
        /// happened.
        /// </summary>
        float mLastBuildingProgress;

        public Transform InteractTrigger;
        public SpriteRenderer OccupiedArea;
        public Transform img_Facade;
        public RectTransform ProgressBar;
        public Slider WeightBarSlider;
        public Text text_Percent;

        public Transform Door;
        public Transform Pet;
        public Transform BuildEffect;

        /// <summary>
        /// Replaced by both PreviewInit and BuildInit and nulled in OnDestroy, so the tick methods
        /// use null-conditional calls.
        /// </summary>
        FSM<BuildState> mFsm = new FSM<BuildState>();

        private void Update()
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

        public int GetFarmLimitCount()
        {
            // A fixed limit of 10, whatever the construction's config holds.
            return 10;
        }
        public bool CheckFarm(int petConfigID)
        {
            // Looks up this building's config row and searches its farm list for an entry with the
            // given pet config id; -1 means this pet cannot be farmed here.
            var result = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[ConfigInfoID].FarmIdList_Ref.FindIndex(d => d.PetId == petConfigID);
            if (result == -1)
            {
                return false;
            }
            return true;
        }
        public string GetFarmKeyID()
        {
            return mConstructionData.ID;
        }
        public void UpdataPetPreview()
        {
            ResLoader resLoader = ResLoader.Allocate();
            // Stale farm records are removed first, so the lookups below only see current data.
            this.GetSystem<FarmSystem>().CleanUpInvalidFarmData();
            List<cfg.farm.Farm> farmInfos = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[ConfigInfoID].FarmIdList_Ref;
            // Earlier pet objects are destroyed so repeated calls do not stack duplicates.
            this.Pet.DestroyChildren();
            var petFarm = resLoader.LoadSync<GameObject>("PetFarm");
            // Collects the pets whose location is InBreed at this construction's id.
            this.GetSystem<PetSystem>().GetAllPetData(LocationStatus.InBreed, "", mConstructionData.ID, out var result);
            foreach (var item in result)
            {
                //宠物类
                resLoader.LoadSync<GameObject>(item.GetInfoData().SceneSpine).InstantiateWithParent(this.Pet).Self(s =>
                 {
                     var p = s.GetComponentInChildren<Pet>();
                     p.mPetData = item;

                     // A pet with no farm record gets one created from the matching farm config
                     // entry, using its production correction and its spawned position.
                     this.GetSystem<FarmSystem>().GetFarmData(item.ID, out var farmData);
                     if (farmData == null)
                     {
                         //寻找Id
                         var index = farmInfos.FindIndex(d => d.PetId == item.ConfigID);
                         if (index == -1)
                         {
                             // Leaves only this pet's callback, so the spawned pet stays but gets
                             // no farm marker and no record.
                             return;
                         }
                         this.GetSystem<FarmSystem>().AddFarmData(farmInfos[index].Id, item.ID, item.ProductCountCorrection, p.Position(), out var farmData1);
                     }
                     petFarm.InstantiateWithParent(p.Pin_PetFarm).Self(f =>
                     {
                         var petFarmUI = f.GetComponent<PetFarm>();
                         petFarmUI.Init(p, on => { }, null, p.Position());
                         // The pet's InteractTrigger takes the marker object as its Owner.
                         p.InteractTrigger.GetComponent<InteractTrigger>().Owner = f;
                     });
                 });
            }
        }
        public void Cancel(GameObject gameObject)
        {
            // Cancelling only does anything during construction, and DestroySelf can still refuse
            // if pets are housed here.
            if (mFsm.CurrentStateId == BuildState.Buiding)
            {
                DestroySelf();
            }
        }

        public List<InteractTips> GetInteractType()
        {
            // Existing tips are cleared so each call rebuilds the list from the current flags
            // only.
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            List<InteractTips> interactTipsList = new List<InteractTips>();
            // Each flag is tested on its own, so several tips can appear together, in the order
            // Cancel, Work, Details.
            if ((mInteractionOptions & InteractionOptions.Cancel) != 0)
            {
                interactTipsList.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Cancel, ConfigModel.InteractTipsIcon_Cancel, "Cancel".Localized(), 0.5f));
            }
            if ((mInteractionOptions & InteractionOptions.Work) != 0)
            {
                interactTipsList.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Work, ConfigModel.InteractTipsIcon_Interact, "[" + "Hold".Localized() + "] " + "Build".Localized(), 0));
            }
            if ((mInteractionOptions & InteractionOptions.Details) != 0)
            {
                interactTipsList.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Details, ConfigModel.InteractTipsIcon_Details, "OpenUI".Localized(), 0));
            }
            // Forces an immediate layout pass so the tip list has its new size in this same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
            return interactTipsList;
        }

        public string GetInteractAnimationName(InteractionOptions interactionOption)
        {
            // Every case breaks without assigning, so the result is an empty string for any
            // option.
            string str = "";
            switch (interactionOption)
            {
                case InteractionOptions.Interact:
                    break;
                case InteractionOptions.Cancel:
                    break;
                case InteractionOptions.Interact | InteractionOptions.Cancel:
                    break;
                case InteractionOptions.Work:
                    break;
                case InteractionOptions.Collect:
                    break;
                default:
                    break;
            }
            return str;
        }
        public void SwitchInteractEffect(bool on, InteractTrigger trigger)
        {
            // While under construction, coming in range opens the progress panel and leaving
            // closes it; in the other states the highlight effect is toggled instead.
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
                    // Seeds the worker list from the current team; later changes arrive through
                    // PetTeamChange.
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
        public void Work(GameObject gameObject)
        {
            // Called repeatedly while held, and costs and gains scale by deltaTime. For example,
            // work speed 2 at a deltaTime of 0.02 adds 0.04 progress per call.
            if (mFsm.CurrentStateId == BuildState.Buiding)//施工
            {
                if (gameObject.tag == Tag.Player)//工作
                {
                    Player player = gameObject.GetComponent<Player>();
                    if (player.PlayerState.HandheldItem != null)
                    {
                        // Anything held is unloaded before working, and the player is switched
                        // into the Work status if not already in it.
                        this.SendCommand(new Command_UnLoadItem());
                    }
                    if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work) player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);
                    // A negative value, so stamina drops by the per-second cost times the frame
                    // time.
                    this.SendCommand(new Command_SetPlayerCurSTM() { Value = -player.PlayerState.GetExpendStaminaPerSecond() * Time.deltaTime });
                    mConstructionData.BuildingProgress += player.PlayerState.GetWorkSpeed() * Time.deltaTime;
                }
            }
        }
        public void Collect(GameObject gameObject)
        {
        }
        public void Details(GameObject gameObject)
        {
            // Only a finished ranch opens its farm panel, which receives this object as the
            // ICanFarm source.
            if (mFsm.CurrentStateId == BuildState.Finish) //完成
            {
                UIKit.ClosePanel<UIEscMenuPanel>();
                UIKit.OpenPanel<UIPetFarmPanel>(new UIPetFarmPanelData { canFarm = this });
            }
        }

        /// <summary>
        /// 更新建造位置
        /// </summary>
        public void UpdatePosition()
        {
            // Converts the world position to a tilemap cell and stores that cell's x and y on the
            // record.
            var mapCell = TilemapMgr.Instance.WorldToCell(transform.position);
            this.GetSystem<ConstructionSystem>().UpdateConstructionPosition(mConstructionData.ID, mapCell.x, mapCell.y);
        }
        public void DestroySelf()
        {
            this.GetSystem<PetSystem>().GetAllPetData(LocationStatus.InBreed, "", mConstructionData.ID, out var result);
            // Destruction is refused while any pet is still housed here, and nothing is refunded
            // or removed.
            if (result.Count > 0) return;
            // Refunds each construction cost item as a drop in the scene at the building's
            // position.
            foreach (var item in Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBConstruction.DataList.Find(d => d.Id == ConfigInfoID).ExpendItem)
            {
                Architecture<Game>.Interface.SendCommand(new Command_AddInventoryIntoScene() { ItemID = item.Id, Count = item.Num, PositionX = transform.position.x, PositionY = transform.position.y, KeyValues = InventorySystem.ParseItemExchangeKeyValues(item) });
            }
            // Removes the record, clears the reference, ends the work job, then destroys the
            // object, in that order.
            this.GetSystem<ConstructionSystem>().RemoveConstructionData(mConstructionData.ID);
            mConstructionData = null;
            if (mWork != null) { mWork.IsFinish = true; mWork = null; }
            gameObject.DestroySelfGracefully();
        }
        public void UpBuildingProgress()
        {
            // Slider value is progress over workload, for example 30 / 120 = 0.25. This runs in
            // LateUpdate, after Update has applied the finish check.
            WeightBarSlider.value = mConstructionData.BuildingProgress / mWorkload;
            //UI刷新
            if (mWorkProgressPanel != null)
            {
                mWorkProgressPanel.ProgressUpdate(mConstructionData.BuildingProgress, mWorkload);
            }
        }
        /// <summary>
        /// 占地预览
        /// </summary>
        /// <param name="on"></param>
        /// <param name="color"></param>
        public void ShowOccupiedArea(bool on, Color color)
        {
            OccupiedArea.enabled = on;
            OccupiedArea.color = color;
        }

        /// <summary>
        /// 碰撞体检测 是否可以放置
        /// </summary>
        /// <returns></returns>
        public bool CheckBuild()
        {
            // The box is centred half a footprint from the transform, so the position acts as the
            // bottom-left corner. It is shrunk to 90% so touching neighbours do not count; size
            // (4,2) gives centre offset (2,1) and box (3.6,1.8). Placement is allowed only when
            // nothing overlaps.
            var checkOverlap = Physics2D.OverlapBox(transform.position.ToVector2() + (ConstructionSize * 0.5f), (ConstructionSize * 0.9f), 0, 257);
            return checkOverlap == null;
        }
        /// <summary>
        /// 预览状态初始化
        /// </summary>
        /// <returns></returns>
        public GameObject PreviewInit()
        {
            // A fresh machine with only a Preview state, used for the placement ghost before any
            // record exists.
            mFsm = new FSM<BuildState>();
            mFsm.State(BuildState.Preview).OnCondition(() => { return true; }).OnEnter(() =>
            {
                gameObject.Layer(2);
                InteractTrigger.Layer(2);

                Door.Layer(2);
                Door.GetChild(0).Layer(2);
                Door.GetChild(1).Layer(2);

                OccupiedArea.Show();
                var colorPrefab = img_Facade.GetComponentsInChildren<SpriteRenderer>();
                foreach (var item in colorPrefab)
                {
                    // Facade and door sprites are drawn at half alpha to mark the object as a
                    // ghost.
                    Color c = item.color;
                    c.a = 0.5f;
                    item.color = c;
                }
                var colorPrefab2 = Door.GetComponentsInChildren<SpriteRenderer>();
                foreach (var item in colorPrefab2)
                {
                    Color c = item.color;
                    c.a = 0.5f;
                    item.color = c;
                }
                mInteractionOptions = InteractionOptions.None;
            }).OnExit(() =>
            {
                OccupiedArea.Hide();
            }).OnUpdate(() =>
            {
                // Recolours the footprint every frame: green when placeable, red when blocked.
                OccupiedArea.color = CheckBuild() ? Color.green : Color.red;
            });
            mFsm.StartState(BuildState.Preview);
            return gameObject;
        }
        /// <summary>
        /// 制造状态初始化
        /// </summary>
        /// <param name="constructionID"></param>
        public void BuildInit(string constructionID)
        {
            // Fetches the stored record by id into mConstructionData before any state reads it.
            this.GetSystem<ConstructionSystem>().GetConstructionData(constructionID, out mConstructionData);
            mInteractionOptions = InteractionOptions.None;
            mFsm = new FSM<BuildState>();
            // Every state change broadcasts an UpdateInteractTypeEvent with no payload, in
            // addition to the targeted events that Buiding and Finish send.
            mFsm.OnStateChanged((p, n) =>
            {
                TypeEventSystem.Global.Send<UpdateInteractTypeEvent>();
            });
            mFsm.State(BuildState.Preview).OnCondition(() => { return true; }).OnEnter(() =>
            {
                // Pet children are destroyed on entering Preview; the layer and collider loop
                // below then covers whatever children Pet still reports.
                this.Pet.DestroyChildren();
                gameObject.Layer(2);
                InteractTrigger.Layer(2);
                if (Pet.childCount >= 0)
                {
                    for (int i = 0; i < Pet.childCount; i++)
                    {
                        Pet.GetChild(i).gameObject.Layer(2);
                        Pet.GetChild(i).GetComponent<Collider2D>().enabled = false;
                    }
                }

                Door.Layer(2);
                Door.GetChild(0).Layer(2);
                Door.GetChild(1).Layer(2);

                OccupiedArea.Show();
                mInteractionOptions = InteractionOptions.None;
            }).OnExit(() =>
            {
                // Leaving Preview moves the building and trigger to layers 0 and 8 and re-enables
                // pet colliders.
                gameObject.Layer(0);
                InteractTrigger.Layer(8);
                if (Pet.childCount >= 0)
                {
                    for (int i = 0; i < Pet.childCount; i++)
                    {
                        Pet.GetChild(i).gameObject.Layer(0);
                        Pet.GetChild(i).GetComponent<Collider2D>().enabled = true;
                    }
                }

                OccupiedArea.Hide();
            }).OnUpdate(() =>
            {
                OccupiedArea.color = CheckBuild() ? Color.green : Color.red;
            });
            mFsm.State(BuildState.Buiding).OnCondition(() => { return true; }).OnEnter(() =>
            {
                // The state is written back to the record, so a later BuildInit resumes in
                // Buiding.
                mConstructionData.State = (int)BuildState.Buiding;
                mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Work;
                TypeEventSystem.Global.Send(new UpdateInteractTypeEvent { canInteract = this });

                // Workload is looked up by the record's ConfigID, not by the ConfigInfoID field.
                mWorkload = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[mConstructionData.ConfigID].Workload;
                //UI
                ProgressBar.Show();
                var colorPrefab = img_Facade.GetComponentsInChildren<SpriteRenderer>();
                foreach (var item in colorPrefab)
                {
                    Color c = item.color;
                    c.a = 0.5f;
                    item.color = c;
                }
                var colorPrefab2 = Door.GetComponentsInChildren<SpriteRenderer>();
                foreach (var item in colorPrefab2)
                {
                    Color c = item.color;
                    c.a = 0.5f;
                    item.color = c;
                }
                // The door collider is off during construction and re-enabled on Buiding exit.
                Door.GetComponent<BoxCollider2D>().enabled = false;
                //构建专工宠物输出工作量
                mWork = new Work();
                // Registers a building job for pets: while still in Buiding, the callback adds the
                // pet's output to progress and returns false; after the state changes, it returns
                // true without adding. The worker cap comes from the construction info, and mWork
                // is passed by ref.
                this.GetSystem<ManageSystem>().AddWork(mConstructionData.ID, ManageSkillType.Building, 1, f => { if (mFsm.CurrentStateId == BuildState.Buiding) { mConstructionData.BuildingProgress += f; return false; } return true; }, new List<Vector3>() { gameObject.transform.position }, mConstructionData.GetInfoData().MaxWorkerCount, ref mWork);
                mIconName = mConstructionData.GetInfoData().Icon;
                // Team changes refresh the progress panel only when it is open.
                mWork.PetTeamChange += pets =>
                {
                    if (mWorkProgressPanel != null)
                    {
                        mWorkProgressPanel.UpdateWorker(pets);
                    }
                };

            }).OnExit(() =>
            {
                // Exit undoes the Buiding setup: options cleared, bar and effect hidden, panel
                // closed, full alpha and door collider restored, and the job ended.
                mInteractionOptions = InteractionOptions.None;
                TypeEventSystem.Global.Send(new UpdateInteractTypeEvent { canInteract = this });

                ProgressBar.Hide();

                BuildEffect.Hide();

                if (mWorkProgressPanel != null)
                {
                    mWorkProgressPanel.ClosePanel();
                    mWorkProgressPanel = null;
                }
                var colorPrefab = img_Facade.GetComponentsInChildren<SpriteRenderer>();
                foreach (var item in colorPrefab)
                {
                    Color c = item.color;
                    c.a = 1;
                    item.color = c;
                }
                var colorPrefab2 = Door.GetComponentsInChildren<SpriteRenderer>();
                foreach (var item in colorPrefab2)
                {
                    Color c = item.color;
                    c.a = 1;
                    item.color = c;
                }
                Door.GetComponent<BoxCollider2D>().enabled = true;
                if (mWork != null) { mWork.IsFinish = true; mWork = null; }
            }).OnUpdate(() =>
            {
                //建筑动画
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


                // Finishes once progress reaches the workload, for example 120 / 120 = 1.
                if (mConstructionData.BuildingProgress / mWorkload >= 1)
                {
                    mFsm.ChangeState(BuildState.Finish);
                }
            }).OnLateUpdate(() =>
            {
                UpBuildingProgress();
            });
            mFsm.State(BuildState.Finish).OnCondition(() => { return true; }).OnEnter(() =>
            {
                // Housed pets are spawned first, then the state is saved and only Details stays
                // available.
                UpdataPetPreview();
                mConstructionData.State = (int)BuildState.Finish;
                mInteractionOptions = InteractionOptions.Details;
                TypeEventSystem.Global.Send(new UpdateInteractTypeEvent { canInteract = this });
            }).OnExit(() =>
            {
            });
            // Starts from the stored state, cast from its int, so a reloaded building resumes
            // where its record left off.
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
            // Binds GetModel, GetSystem and SendCommand on this object to the Game architecture.
            return Game.Interface;
        }
    }
}
