/*
 * Drives a placeable building through a preview, construction and finished state machine, and once
 * it is finished runs it as a collection point that stores items. BuildInit, or PreviewInit for a
 * placement ghost, builds the FSM. The Buiding state registers a Crafting work with ManageSystem
 * whose callback adds progress. Entering Finish calls PlaceInit, which loads or creates the
 * MiningData and registers a second work that advances mining progress. Players feed progress
 * through Work and Collect and take stored items with Interact, full storage is dropped into the
 * scene by ItemOverflow, and Update and LateUpdate forward to the FSM each frame.
 */
using System.Collections.Generic;
using System.Linq;
using cfg.construction;
using cfg.item;
using cfg.pet;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
    /// <summary>
    /// Its GetSystem, GetModel and SendCommand calls all resolve through the architecture returned
    /// by GetArchitecture.
    /// </summary>
    public class Place : ViewController, ICanBuiding, ICanInteract, IController
    {
        /// <summary>
        /// Precondition: _constructionData must already be loaded by BuildInit, because the mining
        /// record is keyed by its ID and the mining config comes from its construction config. A
        /// saved mining record is reused, so a reloaded building keeps its stored items and
        /// progress. The method then caches the tool and skill types, rebuilds the tips, and either
        /// empties full storage or starts the mining work.
        /// </summary>
        public void PlaceInit()
        {
            // A finished building offers only taking items (Interact) and hold-to-collect, in
            // place of the Cancel and Work options used while building.
            mInteractionOptions = InteractionOptions.Interact | InteractionOptions.Collect;
            // Announces the new option set, passing this instance as the source.
            TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent() { canInteract = this });
            mPlaceWorldTipsPrefab = QFramework.ResLoader.Allocate().LoadSync<GameObject>("PlaceWorldTips");
            MiningData data;
            this.GetSystem<MiningSystem>().GetMiningData(_constructionData.ID, out data);
            // A null result means no mining record exists for this construction ID yet, so a new
            // one is created from the MiningId in the construction table.
            if (data == null)
            {
                var miningId = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[_constructionData.ConfigID].MiningId;
                MiningData newData;
                this.GetSystem<MiningSystem>().AddMiningData(_constructionData.ID, miningId, out newData);
                _miningData = newData;
            }
            else
            {
                _miningData = data;
            }

            // _toolType is what CheckTool compares a held tool against, and _manageSkillType is
            // the skill the pet work asks for and the panel title shows.
            _toolType = this.GetModel<ConfigModel>().GetTable().TBMining.DataMap[_miningData.Config].ToolType;
            _manageSkillType = this.GetModel<ConfigModel>().GetTable().TBMining.DataMap[_miningData.Config].ManageSkillType;
            // Rebuilds the tips: one entry per stored item kind, then one extra entry whose image
            // shows mining progress. ItemCountChange repeats the same steps.
            PlaceWorldTipsList.DestroyChildren();
            foreach (var i in _miningData.ItemCounts)
            {
                mPlaceWorldTipsPrefab.InstantiateWithParent(PlaceWorldTipsList).GetComponent<PlaceWorldTips>()
                    .Init(i.Key, i.Value);
            }

            _curPlaceWorldTips = mPlaceWorldTipsPrefab.InstantiateWithParent(PlaceWorldTipsList)
                .GetComponent<PlaceWorldTips>();
            _curPlaceWorldTips.img_WorkingProgress.fillAmount = _miningData.Progress / _miningData.Workload;
            // Sums the stored counts across item kinds. For example, 4 of one item and 3 of
            // another give 7, and with a MaxItemStorageCount of 7 the storage counts as full.
            var itemSum = 0;
            foreach (var item in _miningData.ItemCounts)
            {
                itemSum += item.Value;
            }

            // A full store is dropped into the scene first, and ItemOverflow then restarts the
            // mining work itself, so both branches end with a mining work registered.
            if (itemSum >= _miningData.GetInfoData().MaxItemStorageCount)
            {
                ItemOverflow();
            }
            else
            {
                ChangeCurrentWorktoMining();
            }
        }

        /// <summary>
        /// 采集物改变
        /// </summary>
        public void ItemCountChange()
        {
            // All tips are destroyed and recreated rather than updated, so after this call
            // _curPlaceWorldTips is the newly made last entry.
            PlaceWorldTipsList.DestroyChildren();
            foreach (var i in _miningData.ItemCounts)
            {
                mPlaceWorldTipsPrefab.InstantiateWithParent(PlaceWorldTipsList).GetComponent<PlaceWorldTips>()
                    .Init(i.Key, i.Value);
            }

            _curPlaceWorldTips = mPlaceWorldTipsPrefab.InstantiateWithParent(PlaceWorldTipsList)
                .GetComponent<PlaceWorldTips>();
            _curPlaceWorldTips.img_WorkingProgress.fillAmount = _miningData.Progress / _miningData.Workload;
        }

        /// <summary>
        /// Flags any previous work finished and drops the reference before a new mining work is
        /// registered, so the old work is marked done before it is replaced.
        /// </summary>
        public void ChangeCurrentWorktoMining()
        {
            if (mWork != null)
            {
                mWork.IsFinish = true;
                mWork = null;
            }

            mIconName = _constructionData.GetInfoData().Icon;
            // AddWork takes mWork by ref and may replace it. The PetTeamChange handler below is
            // attached to whatever instance it leaves in the field.
            mWork = new Work();
            // The callback receives the pets' progress amount f. If storage is full, it drops the
            // items through ItemOverflow, which registers a fresh work, and returns true.
            // Otherwise it refreshes the fill, adds f through UpProgress, rebuilds the tips when
            // UpProgress returns true, and returns false.
            this.GetSystem<ManageSystem>().AddWork(_constructionData.ID, _manageSkillType, 1, (f) =>
            {
                if (_miningData.GetAllItemCount() >= _miningData.GetInfoData().MaxItemStorageCount)
                {
                    ItemOverflow();
                    return true;
                }

                if (_curPlaceWorldTips != null)
                {
                    _curPlaceWorldTips.img_WorkingProgress.fillAmount = _miningData.Progress / _miningData.Workload;
                }

                if (_miningData.UpProgress(f))
                {
                    ItemCountChange();
                }
                // WorkPositions are local offsets, converted to world points each time a work is
                // registered, so they follow the building's transform at that moment.
                return false;
            }, WorkPositions.Select(p => gameObject.transform.TransformPoint(p)).ToList(),
                _miningData.GetInfoData().MaxWorkerCount, ref mWork);
            // Keeps the open progress panel's worker list in step whenever the pet team on this
            // work changes.
            mWork.PetTeamChange += (pets) =>
            {
                if (mWorkProgressPanel != null)
                {
                    mWorkProgressPanel.UpdateWorker(pets);
                }
            };
        }

        /// <summary>
        /// Each TakeAllItem entry is a tuple of item ID, count and key-value string. Each entry is
        /// spawned as a scene item at the building's position, and then the tips are rebuilt and a
        /// new mining work is started.
        /// </summary>
        public void ItemOverflow()
        {
            foreach (var item in _miningData.TakeAllItem())
            {
                this.SendCommand<Command_AddInventoryIntoScene>(new Command_AddInventoryIntoScene()
                {
                    ItemID = item.Item1,
                    Count = item.Item2,
                    KeyValues = InventorySystem.ParseKeyValuesString(item.Item3),
                    PositionX = transform.position.x,
                    PositionY = transform.position.y
                });
            }

            ItemCountChange();
            ChangeCurrentWorktoMining();
        }

        private void Update()
        {
            // mFsm is null after OnDestroy, so this guard stops a destroyed object from driving
            // it.
            if (mFsm != null)
            {
                mFsm.Update();
            }
        }

        private void OnDestroy()
        {
            // Dropping the FSM stops Update and LateUpdate from calling into it afterwards.
            mFsm = null;
        }

        void LateUpdate()
        {
            if (mFsm != null)
            {
                mFsm.LateUpdate();
            }

            // _miningData is set only by PlaceInit, so during construction this branch is skipped
            // and the Buiding state's late update feeds the panel building progress instead.
            if (mWorkProgressPanel != null && _miningData != null)
            {
                mWorkProgressPanel.ProgressUpdate(_miningData.Progress, _miningData.Workload);
            }
        }

        public void Cancel(GameObject gameObject)
        {
            // Cancel acts only during construction. It flags the construction work finished and
            // destroys the building, which refunds the building cost.
            if (mFsm.CurrentStateId == BuildState.Buiding)
            {
                if (mWork != null)
                {
                    mWork.IsFinish = true;
                    mWork = null;

                }

                DestroySelf();
            }
        }

        string GetTitleKey()
        {
            // Gives the panel title key: "Building" while under construction, otherwise the name
            // of the skill type used for mining.
            if (mFsm != null && mFsm.CurrentStateId == BuildState.Buiding)
            {
                return "Building";
            }

            return _manageSkillType.ToString();
        }

        public List<InteractTips> GetInteractType()
        {
            // Clears the tips panel's old entries, then adds one tip per flag set in
            // mInteractionOptions in a fixed order: Interact, Cancel, Work, Collect. For example,
            // a finished building with Interact and Collect gets a Take tip and a hold-to-collect
            // tip.
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();

            List<InteractTips> interactTips = new List<InteractTips>();
            if ((mInteractionOptions & InteractionOptions.Interact) != 0)
            {
                interactTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Interact,
                    ConfigModel.InteractTipsIcon_Interact,
                    "Take".Localized()));
            }

            if ((mInteractionOptions & InteractionOptions.Cancel) != 0)
            {
                interactTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Cancel,
                    ConfigModel.InteractTipsIcon_Cancel,
                    "Cancel".Localized(), 0.5f));
            }

            if ((mInteractionOptions & InteractionOptions.Work) != 0)
            {
                interactTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Work,
                    ConfigModel.InteractTipsIcon_Interact,
                    "[" + "Hold".Localized() + "] " + "Build".Localized()));
            }

            if ((mInteractionOptions & InteractionOptions.Collect) != 0)
            {
                // The label comes from the per-building CollectTipsText field, so each collection
                // point can name its own action.
                interactTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Collect,
                    ConfigModel.InteractTipsIcon_Interact,
                    "[" + "Hold".Localized() + "] " + CollectTipsText.Localized()));
            }

            // Forces the tips list layout to rebuild immediately so it is sized for the entries
            // just added.
            LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList
                .GetComponent<RectTransform>());
            return interactTips;
        }

        /// <summary>
        /// 返回交互需要播放的动画
        /// </summary>
        /// <param name="interactionOption"></param>
        /// <returns></returns>
        public string GetInteractAnimationName(InteractionOptions interactionOption)
        {
            // Every option except Collect maps to "Work". Collect uses the per-building
            // CollectAnimationName, and any other value, such as None, returns the empty default.
            var animationName = "";
            switch (interactionOption)
            {
                case InteractionOptions.Interact:
                    animationName = "Work";
                    break;
                case InteractionOptions.Cancel:
                    animationName = "Work";
                    break;
                case InteractionOptions.Work:
                    animationName = "Work";
                    break;
                case InteractionOptions.Collect:
                    animationName = CollectAnimationName;
                    break;
            }

            return animationName;
        }

        public void SwitchInteractEffect(bool on, InteractTrigger trigger)
        {
            // Only the mining-trigger child whose InteractTrigger component is the given trigger
            // has its highlight switched, and the search stops at the first match.
            if (InteractTrigger_Mine != null && trigger != null)
            {
                for (int i = 0; i < InteractTrigger_Mine.childCount; i++)
                {
                    var child = InteractTrigger_Mine.GetChild(i);
                    if (child.GetComponent<InteractTrigger>() == trigger)
                    {
                        var highlightEffect = child.GetComponent<HighlightEffect>();
                        if (highlightEffect != null)
                        {
                            highlightEffect.ShowEffect(on);
                        }

                        break;
                    }
                }
            }



            // The progress panel is managed only while under construction or while an unfinished
            // work exists. Otherwise focusing and unfocusing leave it alone.
            if (mFsm.CurrentStateId == BuildState.Buiding || (mWork != null && !mWork.IsFinish))
            {
                if (on)
                {
                    // At most one panel is opened, and repeated calls with on keep the existing
                    // one. The worker list is filled once here, and later changes arrive through
                    // PetTeamChange.
                    if (mWorkProgressPanel == null)
                    {
                        mWorkProgressPanel = UIKit.OpenPanel<UIWorkProgressPanel>(new UIWorkProgressPanelData()
                        {
                            AtlasName = ConfigModel.SpriteAtlas_Icon,
                            IconName = mIconName,
                            TitleKey = GetTitleKey(),
                        });
                        mWorkProgressPanel.UpdateWorker(mWork.Pets);
                    }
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
        }

        public void Interact(GameObject gameObject)
        {
            // Taking items works only in the finished state, and only when at least one item kind
            // is stored.
            if (mFsm.CurrentStateId != BuildState.Finish)
            {
                return;
            }
            if (_miningData.ItemCounts.Count > 0)
            {
                // Moves every stored item into the player's bag instead of the scene. The tips are
                // then rebuilt and a new mining work replaces the current one.
                foreach (var item in _miningData.TakeAllItem())
                {
                    this.SendCommand<Command_AddInventoryIntoBag>(new Command_AddInventoryIntoBag()
                    {
                        ItemID = item.Item1,
                        Count = item.Item2,
                        KeyValues = InventorySystem.ParseKeyValuesString(item.Item3),
                    });
                }
                ItemCountChange();
                ChangeCurrentWorktoMining();
            }
        }

        public void Work(GameObject gameObject)
        {
            var player = gameObject.GetComponent<Player>();
            // Acts only during construction. It puts the player into the Work status if needed,
            // drains stamina and adds work speed to BuildingProgress. Both amounts are scaled by
            // Time.deltaTime, so they are per-second rates. For example, a work speed of 10 at
            // 0.02 s per frame adds 0.2.
            if (mFsm.CurrentStateId == BuildState.Buiding)
            {
                if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work)
                {
                    player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);
                }

                this.SendCommand<Command_SetPlayerCurSTM>(new Command_SetPlayerCurSTM()
                {
                    Value = -player.PlayerState.GetExpendStaminaPerSecond(true) * Time.deltaTime
                });
                // Building progress added here is checked by the Buiding state's update, which
                // switches to Finish once it reaches mWorkload.
                _constructionData.BuildingProgress += player.PlayerState.GetWorkSpeed(true) * Time.deltaTime;
            }
        }

        public void Collect(GameObject gameObject)
        {
            // There are three cases for the held item. No status FSM, no held item, or a non-tool
            // costs stamina (flag true) and adds zero progress. A tool of the wrong type costs
            // stamina (flag false) and adds zero progress. The right tool also costs durability
            // and adds the player's work speed. Unlike Work, none of these amounts is multiplied
            // by Time.deltaTime.
            var player = gameObject.GetComponent<Player>();
            bool up = false;
            if (player.PlayerState.PlayerStatusFsm == null || player.PlayerState.HandheldItem == null ||
                player.PlayerState.HandheldItem.GetInfoData().ItemType != ItemType.TOOL)
            {
                this.SendCommand<Command_SetPlayerCurSTM>(new Command_SetPlayerCurSTM()
                {
                    Value = -player.PlayerState.GetExpendStaminaPerSecond(true)
                });
                // UpProgress still runs with zero, so its result feeds the same tips refresh as a
                // real hit.
                up = _miningData.UpProgress(0);
                player.PlayerAnimation.Talk("Maybe I need a tool...".Localized(), true);
            }
            else if (!CheckTool(player.PlayerState.HandheldItem))
            {
                this.SendCommand<Command_SetPlayerCurSTM>(new Command_SetPlayerCurSTM()
                {
                    Value = -player.PlayerState.GetExpendStaminaPerSecond(false)
                });
                up = _miningData.UpProgress(0);
                player.PlayerAnimation.Talk("Maybe I need to change a tool...".Localized(), true);
            }
            else
            {
                this.SendCommand<Command_SetPlayerCurSTM>(new Command_SetPlayerCurSTM()
                {
                    Value = -player.PlayerState.GetExpendStaminaPerSecond(false)
                });
                player.PlayerState.HandheldItem.CurDurability -= player.PlayerState.GetExpenddurabilityPerSecond(false);
                up = _miningData.UpProgress(player.PlayerState.GetWorkSpeed(false));
            }

            // A tool at zero durability or below is removed by lowering its inventory count by
            // one, and the player says it can no longer be used.
            if (player.PlayerState.HandheldItem != null && player.PlayerState.HandheldItem.GetInfoData().ItemType == ItemType.TOOL && player.PlayerState.HandheldItem.CurDurability <= 0)
            {
                player.PlayerAnimation.Talk("The tool is no longer usable".Localized(), true);
                var item = player.PlayerState.HandheldItem;
                this.GetSystem<InventorySystem>().ChangeItemCount(item, -1);
            }

            // The hit sound plays only when HitAudioID is a key in the audio table.
            if (this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap.ContainsKey(HitAudioID))
            {
                AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[HitAudioID].AudioName);
            }

            if (_curPlaceWorldTips != null)
            {
                _curPlaceWorldTips.img_WorkingProgress.fillAmount = _miningData.Progress / _miningData.Workload;
            }


            // A true result from UpProgress is taken as a change in the stored items, so the tips
            // are rebuilt.
            if (up)
            {
                ItemCountChange();
            }
        }

        public void Details(GameObject gameObject)
        {
        }

        public bool CheckTool(InventoryItemData tool)
        {
            // Searches the tool table linearly for the held item's ID. An item that is not listed
            // is never the right tool. A listed tool must have a Type equal to the _toolType
            // cached by PlaceInit.
            var index = this.GetModel<ConfigModel>().GetTable().TbTool.DataList.FindIndex(d => d.Id == tool.ItemID);
            if (index == -1)
                return false;
            return this.GetModel<ConfigModel>().GetTable().TbTool.DataList[index].Type == _toolType;
        }

        public void UpdatePosition()
        {
            // Stores the map cell containing the building's current world position under its
            // construction ID.
            var positionInt =
                TilemapMgr.Instance.WorldToCell(transform.position); //查询地图范围和瓦片地图，将世界坐标转换为瓦片地图坐标
            this.GetSystem<ConstructionSystem>()
                .UpdateConstructionPosition(_constructionData.ID, positionInt.x,
                    positionInt.y); //更新位置信息
        }

        public void DestroySelf()
        {
            // The refund drops every ExpendItem of the construction row whose Id equals
            // ConfigInfoID as scene items at the building's position.
            var constructionData = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataList.Find(d => d.Id == ConfigInfoID);
            foreach (var item in constructionData.ExpendItem)
            {
                this.SendCommand<Command_AddInventoryIntoScene>(new Command_AddInventoryIntoScene()
                {
                    ItemID = item.Id,
                    Count = item.Num,
                    PositionX = transform.position.x,
                    PositionY = transform.position.y,
                    KeyValues = InventorySystem.ParseItemExchangeKeyValues(item)
                });
            }

            // _miningData exists only after PlaceInit, so a building cancelled during construction
            // refunds just its cost. A finished one also drops its stored items.
            if (_miningData != null)
            {
                if (_miningData.ItemCounts.Count > 0)
                {
                    foreach (var item in _miningData.ItemCounts)
                    {
                        // An item kind with no entry in ItemKeyValues passes a null string to the
                        // parser.
                        string keyvaluestring = null;
                        if(_miningData.ItemKeyValues != null)
                            if(_miningData.ItemKeyValues.ContainsKey(item.Key))
                                keyvaluestring = _miningData.ItemKeyValues[item.Key];
                        this.SendCommand<Command_AddInventoryIntoScene>(new Command_AddInventoryIntoScene()
                        {
                            ItemID = item.Key,
                            Count = item.Value,
                            KeyValues = InventorySystem.ParseKeyValuesString(keyvaluestring),
                            PositionX = transform.position.x,
                            PositionY = transform.position.y
                        });
                    }
                }
            }

            // Removes the mining and construction records under this ID and clears the fields
            // before the GameObject is destroyed.
            this.GetSystem<MiningSystem>().RemoveMiningData(_constructionData.ID);
            _miningData = null;

            this.GetSystem<ConstructionSystem>().RemoveConstructionData(_constructionData.ID);
            _constructionData = null;
            gameObject.DestroySelfGracefully();
        }

        public void UpBuildingProgress()
        {
            // The bar shows BuildingProgress / mWorkload. For example, 45 of a 60 workload sets
            // the slider to 0.75.
            WeightBarSlider.value = _constructionData.BuildingProgress / mWorkload;
            if (mWorkProgressPanel != null)
            {
                mWorkProgressPanel.ProgressUpdate(_constructionData.BuildingProgress, mWorkload);
            }
        }

        public void ShowOccupiedArea(bool on, Color color)
        {
            OccupiedArea.enabled = on;
            OccupiedArea.color = color;
        }

        public bool CheckBuild()
        {
            // Returns true only when no collider on the masked layers overlaps the footprint box.
            // The box is centred at the position plus half of ConstructionSize and shrunk to 90%.
            // For example, a 2 by 2 size at (0, 0) tests a 1.8 by 1.8 box centred at (1, 1).
            return Physics2D.OverlapBox(transform.position.ToVector2() + ConstructionSize * 0.5f, ConstructionSize * 0.9f, 0, 257) == null;
        }

        public GameObject PreviewInit()
        {
            // Builds a preview-only FSM for a placement ghost: it ignores raycasts, shows the
            // footprint tinted green or red by CheckBuild each update, half-transparent sprites
            // and no interactions. Unlike BuildInit, it has no other states and reads no
            // construction data.
            mFsm = new FSM<BuildState>();

            mFsm.State(BuildState.Preview)
                .OnCondition(() => { return true; })
                .OnEnter(() =>
                {
                    gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                    SetLayerRecursively(InteractTrigger_Mine, LayerMask.NameToLayer("Ignore Raycast"));
                    OccupiedArea.enabled = true;
                    var sprite_renderer = img_Facade.GetComponentsInChildren<SpriteRenderer>();
                    foreach (var renderer in sprite_renderer)
                    {
                        Color color = renderer.color;
                        color.a = 0.5f;
                        renderer.color = color;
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

        void SetLayerRecursively(Transform trans, int layer)
        {
            // Sets the layer on the transform and then on every descendant, depth first.
            trans.gameObject.layer = layer;
            for (int i = 0; i < trans.childCount; i++)
            {
                SetLayerRecursively(trans.GetChild(i),layer);
            }
        }

        public void BuildInit(string constructionID)
        {
            // Loads the construction record, then builds the three-state FSM. The Buiding state
            // writes State 1 and Finish writes State 2, and the final StartState casts the stored
            // number back, so a reloaded building resumes in the state it was saved in.
            this.GetSystem<ConstructionSystem>().GetConstructionData(constructionID, out _constructionData);
            mInteractionOptions = InteractionOptions.None;
            mFsm = new FSM<BuildState>();
            // Every state change sends an UpdateInteractTypeEvent with no source instance set.
            mFsm.OnStateChanged((p, n) =>
            {
                TypeEventSystem.Global.Send<UpdateInteractTypeEvent>();
            });

            mFsm.State(BuildState.Preview)
                .OnCondition(() => { return true; })
                .OnEnter(() =>
                {
                    gameObject.Layer("Ignore Raycast");
                    SetLayerRecursively(InteractTrigger_Mine, LayerMask.NameToLayer("Ignore Raycast"));
                    OccupiedArea.enabled = true;

                    mInteractionOptions = InteractionOptions.None;
                })
                .OnExit(() =>
                {
                    // Leaving preview puts the object back on the Default layer and the mining
                    // triggers on layer 8.
                    gameObject.Layer("Default");
                    SetLayerRecursively(InteractTrigger_Mine, 8);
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
                    // Entering construction saves State 1, enables Cancel and hold-to-build, reads
                    // the workload from the construction table and registers a Crafting work.
                    _constructionData.State = 1;
                    mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Work;
                    TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent()
                        { canInteract = this });
                    mWorkload = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[_constructionData.ConfigID].Workload;
                    ProgressBar.Show();
                    InteractTrigger_Build.Show();
                    var sprite_renderer = img_Facade.GetComponentsInChildren<SpriteRenderer>();
                    foreach (var renderer in sprite_renderer)
                    {
                        Color color = renderer.color;
                        color.a = 0.5f;
                        renderer.color = color;
                    }

                    mWork = new Work();
                    // The callback adds the pets' progress f to BuildingProgress and returns false
                    // while still in Buiding. It returns true once the state has moved on.
                    this.GetSystem<ManageSystem>().AddWork(_constructionData.ID, ManageSkillType.Crafting, 1, (f) =>
                    {
                        if (mFsm.CurrentStateId == BuildState.Buiding)
                        {
                            _constructionData.BuildingProgress += f;
                            return false;
                        }

                        return true;
                    }, WorkPositions.Select(p => gameObject.transform.TransformPoint(p)).ToList(), _constructionData.GetInfoData().MaxWorkerCount, ref mWork);
                    mIconName = _constructionData.GetInfoData().Icon;
                    mWork.PetTeamChange += (pets) =>
                    {
                        if (mWorkProgressPanel != null)
                        {
                            mWorkProgressPanel.UpdateWorker(pets);
                        }
                    };
                })
                .OnExit(() =>
                {
                    // Leaving construction clears the options, hides the bar, build trigger and
                    // effect, closes any progress panel, restores full opacity and flags the
                    // construction work finished. Finish then sets its own options in PlaceInit.
                    mInteractionOptions = InteractionOptions.None;
                    TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(new UpdateInteractTypeEvent()
                        { canInteract = this });
                    ProgressBar.Hide();
                    InteractTrigger_Build.Hide();
                    BuildEffect.Hide();
                    if (mWorkProgressPanel != null)
                    {
                        mWorkProgressPanel.ClosePanel();
                        mWorkProgressPanel = null;
                    }

                    var sprite_renderer = img_Facade.GetComponentsInChildren<SpriteRenderer>();
                    foreach (var renderer in sprite_renderer)
                    {
                        Color color = renderer.color;
                        color.a = 1f;
                        renderer.color = color;
                    }

                    if (mWork != null)
                    {
                        mWork.IsFinish = true;
                        mWork = null;
                    }
                })
                .OnUpdate(() =>
                {
                    // The build effect shows only on updates where progress changed since the
                    // previous one, whether that progress came from the player or from pets.
                    if (mLastBuildingProgress != _constructionData.BuildingProgress)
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

                    mLastBuildingProgress = _constructionData.BuildingProgress;
                    // Switches to Finish once the ratio reaches 1. For example, 60 of a 60
                    // workload gives exactly 1.
                    if (_constructionData.BuildingProgress / mWorkload >= 1)
                    {
                        mFsm.ChangeState(BuildState.Finish);
                    }
                })
                .OnLateUpdate(() =>
                {
                    UpBuildingProgress();
                });

            mFsm.State(BuildState.Finish)
                .OnCondition(() => { return true; })
                .OnEnter(() =>
                {
                    // Saves State 2 and turns the building into a working collection point.
                    _constructionData.State = 2;
                    PlaceInit();
                })
                .OnExit(() =>
                {
                });


            mFsm.StartState((BuildState)_constructionData.State);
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
            // Binds this controller's systems, models and commands to Game.Interface.
            return Game.Interface;
        }

        /// <summary>
        /// Created here so there is an instance before any init runs. PreviewInit and BuildInit
        /// each replace it with their own.
        /// </summary>
        FSM<BuildState> mFsm = new FSM<BuildState>();

        #region 变量

        #region 系统数据

        /// <summary>
        /// 放置场景工具Tips预设体
        /// </summary>
        private GameObject mPlaceWorldTipsPrefab;

        /// <summary>
        /// 当前放置场景工具Tips
        /// </summary>
        private PlaceWorldTips _curPlaceWorldTips;

        /// <summary>
        /// 采集点的采集数据
        /// </summary>
        private MiningData _miningData;

        /// <summary>
        /// 采集物理所需要的工具类型
        /// </summary>
        private cfg.tool.ToolType _toolType;

        /// <summary>
        /// 采集所需要的技能类型
        /// </summary>
        private cfg.pet.ManageSkillType _manageSkillType;

        /// <summary>
        /// 敲击伤害音效ID
        /// </summary>
        public int HitAudioID = 0;

        /// <summary>
        /// 播放采集动画名称
        /// </summary>
        public string CollectAnimationName;

        /// <summary>
        /// 采集相关Tips文本
        /// </summary>
        public string CollectTipsText;

        /// <summary>
        /// 工作位置
        /// </summary>
        public List<Vector3> WorkPositions;

        #endregion

        #region 交互接口

        /// <summary>
        /// 交互选项
        /// </summary>
        private InteractionOptions mInteractionOptions;

        /// <summary>
        /// Work进度
        /// </summary>
        private UIWorkProgressPanel mWorkProgressPanel;

        /// <summary>
        /// Icon from the construction info, passed to the progress panel when it opens.
        /// </summary>
        private string mIconName;
        /// <summary>
        /// The work currently registered with ManageSystem: the construction work while building,
        /// then the mining work. It is replaced through AddWork's ref argument.
        /// </summary>
        private Work mWork;

        #endregion

        #region 属性/组件

        /// <summary>
        /// 配置表中建筑物的唯一ID，状态为非建造态时通过该ID获取建筑物配置数据
        /// </summary>
        public int ConfigInfoID;

        /// <summary>
        /// 建筑物大小（灰白区域）
        /// </summary>
        public Vector2 ConstructionSize;

        /// <summary>
        /// Construction record loaded in BuildInit. Its ID keys the construction, mining and work
        /// entries for this building.
        /// </summary>
        private ConstructionData _constructionData;

        /// <summary>
        /// Construction workload read when entering Buiding. It is the denominator of the building
        /// bar and the Finish check.
        /// </summary>
        private float mWorkload = 0;

        /// <summary>
        /// BuildingProgress seen on the previous Buiding update, used to tell whether progress is
        /// moving.
        /// </summary>
        private float mLastBuildingProgress = 0;

        /// <summary>
        /// 建筑建筑物交互位置
        /// </summary>
        public Transform InteractTrigger_Build;

        /// <summary>
        /// 建筑物采集方式交互位置
        /// </summary>
        public Transform InteractTrigger_Mine;

        /// <summary>
        /// 建筑物占地区域
        /// </summary>
        public SpriteRenderer OccupiedArea;

        public Transform img_Facade;
        public RectTransform ProgressBar;
        public Slider WeightBarSlider;
        public Text text_Percent;
        /// <summary>
        /// Parent of the tips entries, cleared and refilled on every item change.
        /// </summary>
        public RectTransform PlaceWorldTipsList;

        /// <summary>
        /// Effect shown only while building progress keeps changing.
        /// </summary>
        public Transform BuildEffect;

        #endregion

        #endregion
    }
}
