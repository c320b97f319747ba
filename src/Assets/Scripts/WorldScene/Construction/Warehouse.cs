/*
 * Runs a warehouse building through a state machine with Preview, Buiding and Finish states.
 * PreviewInit makes a placement ghost that turns green or red according to CheckBuild. BuildInit
 * loads the saved ConstructionData and starts in the state stored in its State field. In Buiding,
 * progress comes from the player holding Work and from pets assigned through ManageSystem, and the
 * state moves to Finish once progress reaches the configured workload. Finish gets or creates the
 * inventory container keyed by the construction ID, which Interact then opens. DestroySelf,
 * reached by Cancel during building, drops stored items and build materials into the scene and
 * removes the data.
 */
using cfg.construction;
using DG.Tweening;
using QFramework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
    public class Warehouse : ViewController , ICanInteract, ICanBuiding
    {
        /// <summary>
        /// Replaced by PreviewInit or BuildInit; OnDestroy clears it so Update and LateUpdate stop
        /// driving states.
        /// </summary>
        FSM<BuildState> mFsm = new FSM<BuildState>();
        /// <summary>
        /// Bit flags for the options currently offered; each state's handlers set them and
        /// GetInteractType reads them.
        /// </summary>
        private InteractionOptions mInteractionOptions;
        /// <summary>
        /// Open only while the building is targeted during Buiding.
        /// </summary>
        private UIWorkProgressPanel mWorkProgressPanel;
        private string mIconName;
        private string mTitleText;
        /// <summary>
        /// Work entry registered with ManageSystem; setting IsFinish releases it.
        /// </summary>
        private Work mWork;
        /// <summary>
        /// DestroySelf uses this to look up the materials to return.
        /// </summary>
        public int ConfigInfoID;
        public AudioSource SoundEffect;

        /// <summary>
        /// 建造场地
        /// </summary>
        public Vector2 ConstructionSize;


        /// <summary>
        /// 建筑数据
        /// </summary>
        private ConstructionData mConstructionData;

        /// <summary>
        /// 建造进度
        /// </summary>
        private float mWorkload;
        /// <summary>
        /// Progress seen on the previous frame, compared to decide whether the build effect shows.
        /// </summary>
        private float mLastBuildingProgress;


        /// <summary>
        /// 仓库实体数据
        /// </summary>
        private ContainerData mContainerData;




        public Transform InteractTrigger;
        public SpriteRenderer OccupiedArea;
        public Transform img_Facade;
        public SpriteRenderer Square;
        public RectTransform ProgressBar;
        public Slider WeightBarSlider;
        public Text text_Percent;
        public Transform BuildEffect;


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
        public void Cancel(GameObject gameObject)
        {
            // Only an unfinished building can be cancelled; preview and finished warehouses ignore
            // Cancel.
            if(mFsm.CurrentStateId == BuildState.Buiding)
            {
                DestroySelf();
            }
        }
       
        public List<InteractTips> GetInteractType()
        {
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            List<InteractTips> mCurInteractTips = new List<InteractTips>();

            // Tips are added in the order Interact, Cancel, Work for whichever flags are set;
            // Cancel needs a 0.5 second hold.
            if ((mInteractionOptions & InteractionOptions.Interact) != 0)
            {
                mCurInteractTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Interact, ConfigModel.InteractTipsIcon_Interact, "OpenUI".Localized(), 0f));
            }
            if ((mInteractionOptions & InteractionOptions.Cancel) != 0)
            {
                mCurInteractTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Cancel, ConfigModel.InteractTipsIcon_Cancel, "Cancel".Localized(), 0.5f));
            }
            if ((mInteractionOptions & InteractionOptions.Work) != 0)
            {
                mCurInteractTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Work, ConfigModel.InteractTipsIcon_Interact, "[" + "Hold".Localized() + "] " + "Build".Localized(), 0f));
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
            return mCurInteractTips;
        }

        public string GetInteractAnimationName(InteractionOptions interactionOption)
        {
            string performAnim = "";
            // Only Cancel and Work play the "Work" animation; every other option gets an empty
            // string.
            switch (interactionOption)
            {
                case InteractionOptions.Cancel:
                    performAnim = "Work";
                    break;
                case InteractionOptions.Work:
                    performAnim = "Work";
                    break;
                case InteractionOptions.Interact:
                    break;
                case InteractionOptions.Interact | InteractionOptions.Cancel:
                    break;
                case InteractionOptions.Collect:
                    break;
                case InteractionOptions.Details:
                    break;
                default:
                    break;
            }
            return performAnim;


        }




        public void SwitchInteractEffect(bool on, InteractTrigger trigger)
        {
            // While building, targeting opens the progress panel with the current pets instead of
            // highlighting; in other states the HighlightEffect is toggled.
            if (mFsm.CurrentStateId == BuildState.Buiding)
            {
                if (on)
                {
                    mWorkProgressPanel = UIKit.OpenPanel<UIWorkProgressPanel>(new UIWorkProgressPanelData() { AtlasName =ConfigModel.SpriteAtlas_Icon , IconName = mIconName, TitleKey = "Building" });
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
            // Storage opens only once built, because the container is created on entering Finish.
            if (mFsm.CurrentStateId != BuildState.Finish)
            {
                return;
            }

            UIKit.ClosePanel<UIEscMenuPanel>();
            UIKit.OpenPanel<UIWarehousePanel>(new UIWarehousePanelData { ContainerID = mConstructionData.ID });
        }
        public void Work(GameObject gameObject)
        {
            // Called each frame while the player holds Work, so stamina cost and progress are
            // scaled by Time.deltaTime; for example, work speed 2 over a 0.5 second hold adds 1
            // progress.
            if (mFsm.CurrentStateId == BuildState.Buiding && gameObject.tag == "Player" )
            {
                Player player = gameObject.GetComponent<Player>();
               
                if (player.PlayerState.HandheldItem != null)
                {
                    // Unloads any held item and puts the player in the Work state before progress
                    // is added.
                    this.SendCommand(new Command_UnLoadItem());
                }
                if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work)
                {
                    player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);
                }
                this.SendCommand(new Command_SetPlayerCurSTM() { Value = -player.PlayerState.GetExpendStaminaPerSecond(true) * Time.deltaTime });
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
            // Saves the tile cell under the current world position into ConstructionSystem.
            var cell = TilemapMgr.Instance.WorldToCell(transform.position);
            this.GetSystem<ConstructionSystem>().UpdateConstructionPosition(mConstructionData.ID, cell.x, cell.y);
            
        }
        public void DestroySelf()
        {
            // Stored items are dropped at the building's position and the container is destroyed
            // before the data is removed.
            List<InventoryItemData> inventoryItems;
            this.GetSystem<InventorySystem>().GetContainerInventory(mConstructionData.ID, out inventoryItems);
            if (inventoryItems != null) {
                for (int i = 0; i < inventoryItems.Count; i++)
                {
                    this.SendCommand(new Command_TransferInventoryIntoScene()
                    {
                        ItemData = inventoryItems[i],
                        PositionX = transform.position.x,
                        PositionY = transform.position.y
                    });
                }
                this.GetSystem<InventorySystem>().DestroyContainer(mConstructionData.ID);
            }
           
                //返回材料
            var config = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataList.Find(d => d.Id == ConfigInfoID);
            // Returns each item in the construction's ExpendItem list as a scene item with its
            // count and key values.
            foreach (cfg.item.ItemExchange item in config.ExpendItem)
            {
                this.SendCommand(new Command_AddInventoryIntoScene()
                {
                    ItemID = item.Id,
                    Count = item.Num,
                    PositionX = transform.position.x,
                    PositionY = transform.position.y,
                    KeyValues =InventorySystem.ParseItemExchangeKeyValues(item)
                });
            }
            // Removes the data before the object is destroyed; mWork is marked finished so pets
            // stop working on it.
            this.GetSystem<ConstructionSystem>().RemoveConstructionData(mConstructionData.ID);
             mConstructionData = null;
            
            if (mWork != null)
            {
                mWork.IsFinish = true;
                mWork = null;
            }

            gameObject.DestroySelfGracefully();
            
        }
        public void UpBuildingProgress()
        {
            // For example, progress 3 with workload 10 sets the slider to 0.3.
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
        /// Centres the box on the footprint by adding half the size to the lower-left position, and
        /// shrinks it to 90 percent so neighbours touching the edge do not count. For example, a 2
        /// by 2 size tests a 1.8 by 1.8 box centred one unit up and right. Placement is allowed
        /// only when nothing in the mask overlaps.
        /// </summary>
        public bool CheckBuild()
        {
            // 检测这个位置上有没有存在盒子
            Collider2D hitCollider = Physics2D.OverlapBox(transform.position.ToVector2() + ConstructionSize * 0.5f, ConstructionSize * 0.9f, 0, 257);
            return hitCollider == null;
        }

        public GameObject PreviewInit()
        {
            mFsm = new FSM<BuildState>();
            // Preview state for a ghost with no ConstructionData: it uses layer 2, Unity's Ignore
            // Raycast layer, makes the façade sprites half transparent, offers no options, and
            // recolours the occupied area every update.
            mFsm.State(BuildState.Preview).OnCondition(() => { return true; }).OnEnter(() =>
            {
                gameObject.layer = 2;
                InteractTrigger.Layer(2);
                OccupiedArea.enabled = true;
                foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
                {
                    var itemcolor = item.color;
                    itemcolor.a = 0.5f;
                    item.color = itemcolor;
                }

                mInteractionOptions =  InteractionOptions.None;
            }).OnExit(() =>
            {
                OccupiedArea.enabled = false;
            }).OnUpdate(() =>
            {
                OccupiedArea.color = CheckBuild() ? Color.green : Color.red;
            });
            mFsm.StartState(BuildState.Preview);
            return gameObject;
        }

        public void BuildInit(string constructionID)
        {
            // Must run before the state machine starts, since every state reads mConstructionData.
            this.GetSystem<ConstructionSystem>().GetConstructionData(constructionID, out mConstructionData);

            mInteractionOptions = InteractionOptions.None;

            mFsm = new FSM<BuildState>();

            // Every transition broadcasts an UpdateInteractTypeEvent without a target; the
            // handlers below also send one naming this building.
            mFsm.OnStateChanged((p, n) =>
            {
                TypeEventSystem.Global.Send<UpdateInteractTypeEvent>();
            });


            mFsm.State(BuildState.Preview).OnCondition(() => { return true; }).OnEnter(() =>
            {

                gameObject.Layer(2);
                InteractTrigger.Layer(2);
                OccupiedArea.enabled = true;

                mInteractionOptions = InteractionOptions.None;
            }).OnExit(() =>
            {
                // Leaving preview moves the object back to layer 0 and the trigger to layer 8.
                gameObject.Layer(0);
                InteractTrigger.Layer(8);
                OccupiedArea.enabled = false;
            }).OnUpdate(() =>
            {
                OccupiedArea.color = CheckBuild() ? Color.green : Color.red;
            });

            mFsm.State(BuildState.Buiding).OnCondition(() => { return true; }).OnEnter(() =>
            {
                // The values written here and in Finish are what BuildInit later casts back to
                // BuildState.
                mConstructionData.State = 1;

                mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Work;
                TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent() { canInteract = this });


                // Workload is read from the construction table by ConfigID.
                mWorkload = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[mConstructionData.ConfigID].Workload;
                ProgressBar.Show();
                foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
                {
                    var itemcolor = item.color;
                    itemcolor.a = 0.5f;
                    item.color = itemcolor;
                }

                mWork = new Work();
                // The callback adds the pets' work f to progress and returns false while building;
                // once the state has left Buiding, it returns true without adding anything.
                this.GetSystem<ManageSystem>().AddWork(mConstructionData.ID, cfg.pet.ManageSkillType.IndividualBuilding, 1, (f) =>
                {
                    if (mFsm.CurrentStateId == BuildState.Buiding)
                    {
                        mConstructionData.BuildingProgress += f;
                        return false;
                    }
                    return true;
                }, new List<Vector3> { gameObject.transform.position }, mConstructionData.GetInfoData().MaxWorkerCount, ref mWork);

                mIconName = mConstructionData.GetInfoData().Icon;
                // Keeps an open progress panel's pet list in step with the work team.
                mWork.PetTeamChange += (pets) =>
                {
                    if (mWorkProgressPanel != null)
                    {
                        mWorkProgressPanel.UpdateWorker(pets);
                    }
                };


            }).OnExit(() =>
            {
                // Undoes Buiding: no options, the bar and effect hidden, the panel closed, the
                // façade made opaque and the work released.
                mInteractionOptions = InteractionOptions.None;

                TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent() { canInteract = this });


                ProgressBar.Hide();
                BuildEffect.Hide();

                if (mWorkProgressPanel != null)
                {
                    mWorkProgressPanel.ClosePanel();
                    mWorkProgressPanel = null;
                }

                foreach (var item in img_Facade.GetComponentsInChildren<SpriteRenderer>())
                {
                    var itemcolor = item.color;
                    itemcolor.a = 1f;
                    item.color = itemcolor;
                }

                if (mWork != null)
                {
                    mWork.IsFinish = true;
                    mWork = null;
                }


            }).OnUpdate(() =>
            {
                // The build effect shows only on frames where progress changed since the previous
                // frame, so it stops when nobody works.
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

                // For example, workload 10 and progress 10.2 give 1.02, which moves the state to
                // Finish.
                if (mConstructionData.BuildingProgress / mWorkload >= 1)
                {

                    mFsm.ChangeState(BuildState.Finish);
                }
            }).OnLateUpdate(() =>
            {
                // Runs in LateUpdate, after every Update of the frame, so the bar includes
                // progress added in this frame.
                UpBuildingProgress();
            });

            mFsm.State(BuildState.Finish).OnCondition(() => { return true; }).OnEnter(() =>
            {
                mConstructionData.State = 2;

                // Reuses an existing container, so a reloaded warehouse keeps its contents; a new
                // one is created only when none exists.
                this.GetSystem<InventorySystem>().GetContainer(mConstructionData.ID, out mContainerData);
                if (mContainerData == null)
                {
                    this.GetSystem<InventorySystem>().CreateContainer(mConstructionData.ID, ContainerType.Warehouse, 24, out mContainerData);
                }

                mInteractionOptions = InteractionOptions.Interact;
                TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent() { canInteract = this });

            }).OnExit(() =>
            {

            });


            // Starts in the state stored in ConstructionData.State, so a saved building resumes
            // where it stopped.
            mFsm.StartState((BuildState)mConstructionData.State);
        }

        public int GetConfigInfoID() {
            return ConfigInfoID;
        }

        public FSM<BuildState> GetBuildFsm()
        {
             return mFsm; 
        }

        public IArchitecture GetArchitecture()
        {
            return Game.Interface;
        }

        
    }
}
