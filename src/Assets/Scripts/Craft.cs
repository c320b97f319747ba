/*
 * Runs a placeable crafting station through two state machines. The build machine (Preview,
 * Buiding, Finish) tracks construction. The craft machine (Idle, Working, Finish) runs production
 * orders once the building is done. Player actions (Interact, Work, Cancel) and pet labour,
 * registered as callbacks with ManageSystem, both add progress to the shared ConstructionData and
 * ProductionData records. The build machine's Finish entry calls CraftInit, so the craft machine
 * exists only after construction completes. Most state entries set mInteractionOptions and
 * broadcast UpdateInteractTypeEvent, so prompts are rebuilt from GetInteractType, and Update and
 * LateUpdate tick both machines every frame.
 */
using System.Collections.Generic;
using System.Linq;
using cfg.construction;
using cfg.craft;
using cfg.pet;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    /// <summary>
    /// One component covers the placement ghost, the construction site and the working station.
    /// PreviewInit or BuildInit must run before the interface methods, because Cancel, Interact,
    /// Work and SwitchInteractEffect read mFsm without a null check.
    /// </summary>
    public class Craft : ViewController, ICanBuiding, ICanInteract, IController
    {
        /// <summary>
        /// Bit flags for the prompts currently offered (Interact, Cancel, Work); GetInteractType
        /// and the Working update test them with bitwise AND.
        /// </summary>
        private InteractionOptions mInteractionOptions;
        /// <summary>
        /// Progress panel opened by SwitchInteractEffect during building or crafting; every close
        /// also nulls the field, so a closed panel is never reused.
        /// </summary>
        private UIWorkProgressPanel mWorkProgressPanel;
        /// <summary>
        /// Icon and title key handed to the progress panel; they are set whenever building or
        /// crafting work is registered.
        /// </summary>
        private string mIconName;
        private string mTitleKey;
        /// <summary>
        /// Pet work registration currently held; each time it is replaced or dropped, IsFinish is
        /// set to true first.
        /// </summary>
        private Work mWork;
        /// <summary>
        /// Local offsets, converted with TransformPoint into the world positions used for pet
        /// building and moving work.
        /// </summary>
        public List<Vector3> WorkPositions;

        /// <summary>
        /// Row id into TBConstruction; DestroySelf uses it to find the materials to drop.
        /// </summary>
        public int ConfigInfoID;
        /// <summary>
        /// Footprint in world units, from which CheckBuild derives its overlap box.
        /// </summary>
        public Vector2 ConstructionSize;

        private ConstructionData mConstructionData;
        private FSM<BuildState> mFsm;
        /// <summary>
        /// Total progress needed, read from TBConstruction when building starts; the completion
        /// ratio is BuildingProgress / mWorkload.
        /// </summary>
        private float mWorkload;
        /// <summary>
        /// Progress seen on the previous frame; lets the Buiding update show BuildEffect only while
        /// progress is moving.
        /// </summary>
        private float mLastBuildingProgress;
        private FSM<CraftState> mCraftFsm;
        /// <summary>
        /// Current production order, or null when idle; CraftSystem stores it under this building's
        /// construction ID.
        /// </summary>
        private ProductionData mProductionData;
        /// <summary>
        /// TBAudio key for the looping crafting sound; if the key is not in the table, crafting
        /// plays no sound.
        /// </summary>
        public int WorkAudioId;

        #region Craft

        public void CraftInit()
        {
            mCraftFsm = new FSM<CraftState>();
            // Keeps the looping work sound in step with the global sound volume; the subscription
            // ends when this GameObject is destroyed.
            AudioKit.Settings.SoundVolume.Register(volume => { SoundEffect.volume = volume; }).
                UnRegisterWhenGameObjectDestroyed(gameObject);
            //待机
            mCraftFsm.State(CraftState.Idle)
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    // Idle offers only Interact, which opens the crafting panel.
                    mInteractionOptions = InteractionOptions.Interact;
                    TypeEventSystem.Global.Send(new UpdateInteractTypeEvent()
                    {
                        canInteract = this
                    });
                    // Each state switches its own effect group's children on at entry and off at
                    // exit, so a group is visible only while its state is active.
                    for (int i = 0; i < img_IdleEffect.childCount; i++)
                    {
                        img_IdleEffect.GetChild(i).gameObject.SetActive(true);
                    }
                })
                .OnExit(() =>
                {
                    for (int i = 0; i < img_IdleEffect.childCount; i++)
                    {
                        img_IdleEffect.GetChild(i).gameObject.SetActive(false);
                    }
                })
                .OnUpdate(() => { })
                ;

            //工作
            mCraftFsm.State(CraftState.Working)
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    // With nothing finished yet, the order can be cancelled or worked on; the
                    // Working update swaps Cancel for Interact once items are finished.
                    mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Work;
                    TypeEventSystem.Global.Send(new UpdateInteractTypeEvent()
                    {
                        canInteract = this
                    });
                    CraftWorldTips.Show();
                    // Looks up the recipe, then its target item, to get the product icon for the
                    // world tip and the progress panel.
                    cfg.craft.Craft craft = this.GetModel<ConfigModel>().GetTable().TBCraft.DataList
                        .Find(d => d.Id == mProductionData.CraftID);
                    string icon = this.GetModel<ConfigModel>().GetTable().TbItem.DataList
                        .Find(d => d.Id == craft.CraftTarget.TargetId).Icon;
                    img_WorkingIcon.GetComponent<Image>().sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(icon);
                    img_WorkingProgress.GetComponent<Image>().sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite("UI_Common_ChangJingJingDu_WeiWanCheng");
                    for (int i = 0; i < img_WorkingEffect.childCount; i++)
                    {
                        img_WorkingEffect.GetChild(i).gameObject.SetActive(true);
                    }

                    // The new Work is passed by ref, so AddWork may reassign it before
                    // PetTeamChange is hooked up below.
                    mWork = new Work();
                    // Registers pet labour using the recipe's skill type, skill level and worker
                    // cap. The callback gets a progress amount f. It returns true if the craft
                    // machine has left Working, or if every pending item is finished, which also
                    // moves the machine to Finish. Otherwise it adds f to the order and returns
                    // false.
                    this.GetSystem<ManageSystem>().AddWork(mConstructionData.ID, mProductionData.GetInfoData().ManageSkillType, mProductionData.GetInfoData().NeedSkillLevel,
                        (f =>
                        {
                            if (mCraftFsm.CurrentStateId != CraftState.Working)
                                return true;
                            if (mProductionData.FinishCount == mProductionData.PendingCount)
                            {
                                mCraftFsm.ChangeState(CraftState.Finish);
                                return true;
                            }

                            mProductionData.UpProgress(f);
                            return false;
                        }), new List<Vector3>() { gameObject.transform.position }, mProductionData.GetInfoData().MaxWorkerCount, ref mWork);
                    mTitleKey = "Crafting";
                    mIconName = icon;
                    // Keeps an open progress panel's worker list current as pets join or leave.
                    mWork.PetTeamChange += (pets =>
                    {
                        if (mWorkProgressPanel != null)
                            mWorkProgressPanel.UpdateWorker(pets);
                    });
                    // Sound starts at the current volume setting and later follows the listener
                    // registered in CraftInit.
                    if (Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAudio.DataMap.ContainsKey(WorkAudioId))
                    {
                        SoundEffect.clip =
                            ResLoader.Allocate().LoadSync<AudioClip>(Architecture<Game>.Interface.GetModel<ConfigModel>()
                                .GetTable().TBAudio.DataMap[WorkAudioId].AudioName);
                        SoundEffect.loop = true;
                        SoundEffect.volume = AudioKit.Settings.SoundVolume.Value;
                        SoundEffect.Play();
                    }
                })
                .OnExit(() =>
                {
                    // Leaving Working, whether to Finish or to Idle after Cancel, clears prompts,
                    // hides the tip, closes the panel, retires the pet work and stops the sound.
                    mInteractionOptions = InteractionOptions.None;
                    TypeEventSystem.Global.Send(new UpdateInteractTypeEvent()
                    {
                        canInteract = this
                    });
                    for (int i = 0; i < img_WorkingEffect.childCount; i++)
                    {
                        img_WorkingEffect.GetChild(i).gameObject.SetActive(false);
                    }

                    CraftWorldTips.Hide();
                    if (mWorkProgressPanel != null)
                    {
                        mWorkProgressPanel.ClosePanel();
                        mWorkProgressPanel = null;
                    }

                    if (mWork != null)
                    {
                        // The registration is flagged with IsFinish before the reference is
                        // dropped.
                        mWork.IsFinish = true;
                        mWork = null;
                    }

                    SoundEffect.Stop();
                })
                .OnUpdate(() =>
                {
                    // Once at least one item is finished, Interact (take) replaces Cancel. The bit
                    // test stops the event from being resent every frame.
                    if (mProductionData.FinishCount != 0 && (mInteractionOptions & InteractionOptions.Interact) == 0)
                    {
                        mInteractionOptions = InteractionOptions.Interact | InteractionOptions.Work;
                        TypeEventSystem.Global.Send(new UpdateInteractTypeEvent()
                        {
                            canInteract = this
                        });
                    }

                    // After the finished items are taken and the count is back to zero, Cancel
                    // returns in place of Interact.
                    if (mProductionData.FinishCount == 0 && (mInteractionOptions & InteractionOptions.Interact) != 0)
                    {
                        mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Work;
                        TypeEventSystem.Global.Send(new UpdateInteractTypeEvent()
                        {
                            canInteract = this
                        });
                    }

                    // Fill is the fraction of the current item done, e.g. 30 of a 120 workload
                    // gives 0.25. The text shows finished over pending, e.g. "2/5".
                    img_WorkingProgress.GetComponent<Image>().fillAmount =
                        mProductionData.CurrentWorkLoad / mProductionData.TargetWorkLoad;
                    text_WorkingCount.GetComponent<Text>().text =
                        $"{mProductionData.FinishCount}/{mProductionData.PendingCount}";
                })
                .OnLateUpdate(() =>
                {
                    // Runs in LateUpdate, so the panel shows progress already added during this
                    // frame's Update.
                    if (mWorkProgressPanel != null)
                    {
                        mWorkProgressPanel.ProgressUpdate(mProductionData.CurrentWorkLoad,
                            mProductionData.TargetWorkLoad);
                    }
                })
                ;

            //完成
            mCraftFsm.State(CraftState.Finish)
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    // Finish offers only Interact, which takes every finished item.
                    mInteractionOptions = InteractionOptions.Interact;
                    TypeEventSystem.Global.Send(new UpdateInteractTypeEvent()
                    {
                        canInteract = this
                    });
                    CraftWorldTips.Show();
                    // The bar is forced full and switched to the completed sprite. Icon and count
                    // are set again because Finish can also be the start state after a reload.
                    img_WorkingProgress.GetComponent<Image>().fillAmount = 1;
                    img_WorkingProgress.GetComponent<Image>().sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite("UI_Common_ChangJingJingDu_WanCheng");
                    text_WorkingCount.GetComponent<Text>().text =
                        $"{mProductionData.FinishCount}/{mProductionData.PendingCount}";
                    cfg.craft.Craft craft = this.GetModel<ConfigModel>().GetTable().TBCraft.DataList
                        .Find(d => d.Id == mProductionData.CraftID);
                    string icon = this.GetModel<ConfigModel>().GetTable().TbItem.DataList
                        .Find(d => d.Id == craft.CraftTarget.TargetId).Icon;
                    img_WorkingIcon.GetComponent<Image>().sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(icon);
                    for (int i = 0; i < img_FinishEffect.childCount; i++)
                    {
                        img_FinishEffect.GetChild(i).gameObject.SetActive(true);
                    }

                    // If the order allows it, a pet moving job is registered to carry the finished
                    // items away.
                    if (mProductionData.MovingAllowed)
                    {
                        AddMoveingWork();
                    }
                })
                .OnExit(() =>
                {
                    // Leaving Finish retires any moving job still registered.
                    CraftWorldTips.Hide();
                    if (mWork != null)
                    {
                        mWork.IsFinish = true;
                        mWork = null;
                    }
                    for (int i = 0; i < img_FinishEffect.childCount; i++)
                    {
                        img_FinishEffect.GetChild(i).gameObject.SetActive(false);
                    }
                })
                .OnUpdate(() => { })
                ;

            // Restores this building's saved order. It must run after the states are defined and
            // before StartState, because Working and Finish entries read mProductionData.
            // Examples: no data gives Idle; 3 of 3 finished gives Finish; 1 of 3 gives Working,
            // which registers pet work again.
            this.GetSystem<CraftSystem>().GetProductionData(mConstructionData.ID, out mProductionData);
            if (mProductionData == null)
            {
                mCraftFsm.StartState(CraftState.Idle);
            }
            else if (mProductionData.FinishCount == mProductionData.PendingCount)
            {
                mCraftFsm.StartState(CraftState.Finish);
            }
            else
            {
                mCraftFsm.StartState(CraftState.Working);
            }
        }

        /// <summary>
        /// Starts an order of count items: for each input it spends Num × count, e.g. 2 per item ×
        /// 5 = 10. It then creates the ProductionData and enters Working. The data must exist
        /// before ChangeState, since Working's entry reads CraftID and the worker settings from it.
        /// </summary>
        public void StartProduction(int craftID, int count, bool movingAllowed)
        {
            cfg.craft.Craft craft = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBCraft.DataList
                .Find(d => d.Id == craftID);
            foreach (var itemExchange in craft.ExchangeList)
            {
                Architecture<Game>.Interface.SendCommand(new Command_ExpendItem()
                {
                    ItemID = itemExchange.Id,
                    Count = itemExchange.Num * count
                });
            }

            this.GetSystem<CraftSystem>().AddProductionData(mConstructionData.ID, craftID, count, movingAllowed,
                out mProductionData);
            mCraftFsm.ChangeState(CraftState.Working);
        }


        /// <summary>
        /// Registers a pet job that carries one trip of finished items. Any previous job is retired
        /// first, so calling this again from its own callback replaces the job rather than adding a
        /// second one.
        /// </summary>
        public void AddMoveingWork()
        {
            if (mWork != null)
            {
                mWork.IsFinish = true;
                mWork = null;
            }

            mWork = new Work();
            // Until a pet is assigned, the callback returns false. With a pet, it reads that pet's
            // level in skill 9 and looks up the carrying capacity at index level − 1, so level 3
            // uses entry 2.
            this.GetSystem<ManageSystem>().AddWork(mConstructionData.ID, ManageSkillType.Moving, 1, f =>
            {
                if (mWork.Pets != null && mWork.Pets.Count > 0)
                {
                    string pet = mWork.Pets[0];
                    this.GetSystem<PetSystem>().GetPetData(pet, out PetData petData);
                    int Skill9 = petData.ManageSkills.Find(d => d.Item1 == 9).Item2;
                    int maxCount = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBManageSkill.DataMap[
                        ManageSkillType.Moving].MovingLevelAndItemCount[Skill9 - 1];
                    // If everything fits in one trip, all items go to the pet, the order is
                    // removed and the station returns to Idle. Otherwise only maxCount is taken
                    // and a new job is registered for the rest. For example, with capacity 5 and
                    // 12 finished, if each TakeFinishItem removes 5, the trips carry 5, then 5,
                    // then 2.
                    if (mProductionData.FinishCount <= maxCount)
                    {
                        //材料可以一次性运输
                        var finishItem = mProductionData.TakeAllFinishItem();
                        this.GetSystem<CraftSystem>().RemoveProductionData(mConstructionData.ID);
                        mProductionData = null;
                        for (int i = 0; i < finishItem.Count; i++)
                        {
                            // The pet gets parallel lists: index i of MovingItemIDs and
                            // MovingItemCounts describes one stack.
                            petData.MovingItemIDs.Add(finishItem[i].Item1);
                            petData.MovingItemCounts.Add(finishItem[i].Item2);
                        }

                        mCraftFsm.ChangeState(CraftState.Idle);
                        return true;
                    }
                    else
                    {
                        //材料太多了,需要多次运输
                        var finishItem = mProductionData.TakeFinishItem(maxCount);
                        // Refreshes the counter, since this trip lowered FinishCount.
                        text_WorkingCount.GetComponent<Text>().text =
                            $"{mProductionData.FinishCount}/{mProductionData.PendingCount}";
                        for (int i = 0; i < finishItem.Count; i++)
                        {
                            petData.MovingItemIDs.Add(finishItem[i].Item1);
                            petData.MovingItemCounts.Add(finishItem[i].Item2);
                        }

                        AddMoveingWork();
                        return true;
                    }
                }
                return false;
            }, WorkPositions.Select(p =>
            {
                return gameObject.transform.TransformPoint(p);
            }).ToList(), 1, ref mWork);
        }

        #endregion


        private void Update()
        {
            // mFsm stays null until PreviewInit or BuildInit, and mCraftFsm until construction
            // finishes, so both are null-checked before ticking.
            if (mFsm != null)
                mFsm.Update();
            if (mCraftFsm != null)
                mCraftFsm.Update();
        }


        private void OnDestroy()
        {
            // Clearing mFsm stops Update and LateUpdate from ticking the build machine after
            // destruction.
            mFsm = null;
        }

        private void LateUpdate()
        {
            // LateUpdate runs after every Update, so the progress bars and panel read values
            // already advanced this frame.
            if (mFsm != null)
                mFsm.LateUpdate();
            if (mCraftFsm != null)
                mCraftFsm.LateUpdate();
        }


        /// <summary>
        /// During construction, Cancel demolishes the building through DestroySelf. During crafting
        /// it acts only in Working with nothing finished. It then drops Num × PendingCount of every
        /// input at the station, removes the order and returns to Idle; e.g. 3 ore per item with 4
        /// pending drops 12 ore.
        /// </summary>
        public void Cancel(GameObject gameObject)
        {
            if (mFsm.CurrentStateId == BuildState.Buiding)
            {
                DestroySelf();
                return;
            }

            if (mCraftFsm.CurrentStateId != CraftState.Working)
                return;
            if (mProductionData.FinishCount != 0)
                return;
            cfg.craft.Craft craft = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBCraft.DataList
                .Find(d => d.Id == mProductionData.CraftID);
            foreach (var itemExchange in craft.ExchangeList)
            {
                Architecture<Game>.Interface.SendCommand(new Command_AddInventoryIntoScene()
                {
                    ItemID = itemExchange.Id,
                    Count = itemExchange.Num * mProductionData.PendingCount,
                    PositionX = transform.position.x,
                    PositionY = transform.position.y,
                    KeyValues = InventorySystem.ParseItemExchangeKeyValues(itemExchange)
                });
            }


            // The order is removed and the field nulled before ChangeState; Working's exit does
            // not read mProductionData.
            this.GetSystem<CraftSystem>().RemoveProductionData(mConstructionData.ID);
            mProductionData = null;
            mCraftFsm.ChangeState(CraftState.Idle);
        }

        #region 交互

        /// <summary>
        /// Interact label: open the panel in Idle, take items in Working or Finish, empty before
        /// crafting is set up.
        /// </summary>
        private string GetInteractText()
        {
            if (mCraftFsm != null)
            {
                switch (mCraftFsm.CurrentStateId)
                {
                    case CraftState.Idle:
                        return "OpenUI".Localized();
                    case CraftState.Working:
                    case CraftState.Finish:
                        return "Take".Localized();
                }
            }

            return "";
        }

        /// <summary>
        /// Work label reads Build during construction and Craft otherwise.
        /// </summary>
        private string GetWorkText()
        {
            if (mFsm != null && mFsm.CurrentStateId == BuildState.Buiding)
            {
                return "[" + "Hold".Localized() + "] " + "Build".Localized();
            }

            return "[" + "Hold".Localized() + "] " + "Craft".Localized();
        }


        /// <summary>
        /// Clears the tips UITipsPop already shows, then adds one tip per set bit, in the order
        /// Interact, Cancel, Work. For example, Cancel | Work during building gives a Cancel tip
        /// and a "[Hold] Build" tip.
        /// </summary>
        public List<InteractTips> GetInteractType()
        {
            UITipsPop uiTipsPop = UIKit.GetPanel<UITipsPop>();
            uiTipsPop?.ClearAllInteractTips();
            List<InteractTips> interactTipsList = new List<InteractTips>();
            if ((mInteractionOptions & InteractionOptions.Interact) != 0)
            {
                interactTipsList.Add(uiTipsPop.CreateInteractTips(InteractionOptions.Interact,
                    ConfigModel.InteractTipsIcon_Interact, GetInteractText(), 0));
            }

            if ((mInteractionOptions & InteractionOptions.Cancel) != 0)
            {
                interactTipsList.Add(uiTipsPop.CreateInteractTips(InteractionOptions.Cancel,
                    ConfigModel.InteractTipsIcon_Cancel, "Cancel".Localized(), 0.5f));
            }

            if ((mInteractionOptions & InteractionOptions.Work) != 0)
            {
                interactTipsList.Add(uiTipsPop.CreateInteractTips(InteractionOptions.Work,
                    ConfigModel.InteractTipsIcon_Interact, GetWorkText(), 0f));
            }


            // Forces a layout pass so the tip list is sized in the same frame the tips are added.
            LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList
                .GetComponent<RectTransform>());
            return interactTipsList;
        }

        /// <summary>
        /// Interact, Cancel and Work map to "Work"; the combined Interact | Cancel value, Collect
        /// and Details give an empty string.
        /// </summary>
        public string GetInteractAnimationName(InteractionOptions interactionOption)
        {
            string name = "";
            switch (interactionOption)
            {
                case InteractionOptions.Interact:
                {
                    name = "Work";
                }
                    break;
                case InteractionOptions.Cancel:
                {
                    name = "Work";
                }
                    break;
                case InteractionOptions.Interact | InteractionOptions.Cancel:
                {
                }
                    break;
                case InteractionOptions.Collect:
                {
                }
                    break;
                case InteractionOptions.Details:
                {
                }
                    break;
                case InteractionOptions.Work:
                    name = "Work";
                    break;
            }

            return name;
        }

        /// <summary>
        /// While building, or while crafting in Working, proximity opens or closes the work
        /// progress panel. In other states it toggles HighlightEffect instead.
        /// </summary>
        public void SwitchInteractEffect(bool on, InteractTrigger trigger)
        {
            if (mFsm.CurrentStateId == BuildState.Buiding ||
                (mCraftFsm != null && mCraftFsm.CurrentStateId == CraftState.Working))
            {
                if (on)
                {
                    // The panel opens once per approach, and its worker list is filled at once
                    // from the current pets; PetTeamChange keeps it current after that.
                    if (mWorkProgressPanel == null)
                    {
                        mWorkProgressPanel = UIKit.OpenPanel<UIWorkProgressPanel>(new UIWorkProgressPanelData()
                        {
                            TitleKey = mTitleKey,
                            AtlasName = ConfigModel.SpriteAtlas_Icon,
                            IconName = mIconName
                        });
                        mWorkProgressPanel.UpdateWorker(mWork.Pets);
                    }
                }
                else if (mWorkProgressPanel != null)
                {
                    mWorkProgressPanel.ClosePanel();
                    mWorkProgressPanel = null;
                }

                return;
            }

            transform.GetComponent<HighlightEffect>().ShowEffect(on);
        }

        /// <summary>
        /// Acts only on finished buildings. In Working with finished items, or in Finish, it moves
        /// every finished item into the bag and plays TBAudio entry 10020. Only Finish then removes
        /// the order and resets to Idle, so Working keeps crafting the rest. In Idle it closes the
        /// escape menu and opens the crafting panel for this station.
        /// </summary>
        public void Interact(GameObject gameObject)
        {
            if (mFsm.CurrentStateId != BuildState.Finish)
                return;

            // Working with nothing finished has nothing to take, so the press is ignored.
            if (mCraftFsm.CurrentStateId == CraftState.Working && mProductionData.FinishCount == 0)
                return;
            if (mCraftFsm.CurrentStateId == CraftState.Finish || mCraftFsm.CurrentStateId == CraftState.Working)
            {
                var items = mProductionData.TakeAllFinishItem();
                for (int i = 0; i < items.Count; i++)
                {
                    Architecture<Game>.Interface.SendCommand(new Command_AddInventoryIntoBag()
                    {
                        ItemID = items[i].Item1,
                        Count = items[i].Item2
                    });
                }

                AudioKit.PlaySound(Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAudio
                    .DataMap[10020].AudioName);
                if (mCraftFsm.CurrentStateId == CraftState.Finish)
                {
                    this.GetSystem<CraftSystem>().RemoveProductionData(mConstructionData.ID);
                    mProductionData = null;
                    mCraftFsm.ChangeState(CraftState.Idle);
                }
            }
            else
            {
                UIKit.ClosePanel<UIEscMenuPanel>();
                UIKit.OpenPanel<UICraftPanel>(new UICraftPanelData()
                {
                    Craft = this
                });
            }
        }

        /// <summary>
        /// Amounts scale by Time.deltaTime, so each call adds speed × delta; e.g. speed 2 over 0.02
        /// s adds 0.04. During construction, only a GameObject tagged Player adds to
        /// BuildingProgress, and the Buiding update detects completion.
        /// </summary>
        public void Work(GameObject gameObject)
        {
            // In the crafting branch the caller is expected to carry a Player component.
            Player player = gameObject.GetComponent<Player>();
            if (mFsm.CurrentStateId == BuildState.Buiding)
            {
                if (gameObject.tag == "Player")
                {
                    if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work)
                    {
                        player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);
                    }

                    Architecture<Game>.Interface.SendCommand(new Command_SetPlayerCurSTM()
                    {
                        Value = -(player.PlayerState.GetExpendStaminaPerSecond(true) * Time.deltaTime)
                    });
                    mConstructionData.BuildingProgress += player.PlayerState.GetWorkSpeed(true) * Time.deltaTime;
                }
            }
            else
            {
                // Crafting work applies only in Working; if all items are already finished, it
                // moves to Finish instead of adding progress.
                if (mCraftFsm.CurrentStateId != CraftState.Working)
                    return;
                if (mProductionData.FinishCount == mProductionData.PendingCount)
                {
                    mCraftFsm.ChangeState(CraftState.Finish);
                    return;
                }

                // Entering the work pose first unloads any held item. Stamina then drains at the
                // per-second rate scaled by delta.
                if (player.PlayerState.PlayerStatusFsm.CurrentStateId != PlayerStatus.Work)
                {
                    if (player.PlayerState.HandheldItem != null)
                        Architecture<Game>.Interface.SendCommand(new Command_UnLoadItem());

                    player.PlayerState.PlayerStatusFsm.ChangeState(PlayerStatus.Work);
                }

                Architecture<Game>.Interface.SendCommand(new Command_SetPlayerCurSTM()
                {
                    Value = -(player.PlayerState.GetExpendStaminaPerSecond(true) * Time.deltaTime)
                });
                mProductionData.UpProgress(player.PlayerState.GetWorkSpeed(true) * Time.deltaTime);
            }
        }

        /// <summary>
        /// Collect and Details do nothing for this station.
        /// </summary>
        public void Collect(GameObject gameObject)
        {
        }

        public void Details(GameObject gameObject)
        {
        }

        #endregion

        #region 建筑

        /// <summary>
        /// 更新Craft坐标
        /// </summary>
        public void UpdatePosition()
        {
            // Saves the grid cell of the current world position in the construction record, so the
            // stored position follows moves.
            Vector3Int vector3Int = TilemapMgr.Instance.WorldToCell(transform.position);
            this.GetSystem<ConstructionSystem>().UpdateConstructionPosition(mConstructionData.ID, vector3Int.x,
                vector3Int.y);
        }

        /// <summary>
        /// Demolishes the building and drops its materials at its position. If an order has
        /// finished items, it returns with nothing changed. Otherwise it first drops the pending
        /// order's inputs (Num × PendingCount), then every ExpendItem of the construction at its
        /// full Num. It then removes the records, retires pet work and destroys the GameObject
        /// last.
        /// </summary>
        public void DestroySelf()
        {
            if (mProductionData != null)
            {
                if (mProductionData.FinishCount != 0)
                    return;
                cfg.craft.Craft craft = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBCraft.DataList
                    .Find(d => d.Id == mProductionData.CraftID);
                foreach (var itemExchange in craft.ExchangeList)
                {
                    Architecture<Game>.Interface.SendCommand(new Command_AddInventoryIntoScene()
                    {
                        ItemID = itemExchange.Id,
                        Count = itemExchange.Num * mProductionData.PendingCount,
                        PositionX = transform.position.x,
                        PositionY = transform.position.y,
                        KeyValues = InventorySystem.ParseItemExchangeKeyValues(itemExchange)
                    });
                }

                this.GetSystem<CraftSystem>().RemoveProductionData(mConstructionData.ID);
                mProductionData = null;
            }

            Construction construction = Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBConstruction
                .DataList
                .Find(d => d.Id == ConfigInfoID);
            foreach (var itemExchange in construction.ExpendItem)
            {
                Architecture<Game>.Interface.SendCommand(new Command_AddInventoryIntoScene()
                {
                    ItemID = itemExchange.Id,
                    Count = itemExchange.Num,
                    PositionX = transform.position.x,
                    PositionY = transform.position.y
                });
            }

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
        /// Example: 45 progress of a 150 workload sets the slider to 0.3; the open panel gets the
        /// raw values.
        /// </summary>
        public void UpBuildingProgress()
        {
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
        /// Tests a box centred on the footprint's middle and shrunk to 90%, leaving a margin at the
        /// edges. For example, size (2,3) at (10,5) tests centre (11,6.5) with size (1.8,2.7). Any
        /// collider on the masked layers means the spot is blocked.
        /// </summary>
        public bool CheckBuild()
        {
            Collider2D col = Physics2D.OverlapBox(transform.position.ToVector2() + ConstructionSize * 0.5f,
                ConstructionSize * 0.9f, 0, 257);
            if (col != null)
                return false;
            return true;
        }

        /// <summary>
        /// Builds a placement ghost: a build machine with only Preview and no construction data.
        /// The facade is half transparent, and CheckBuild tints the footprint green or red each
        /// frame.
        /// </summary>
        public GameObject PreviewInit()
        {
            mFsm = new FSM<BuildState>();
            mFsm.State(BuildState.Preview)
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    gameObject.layer = 2;
                    InteractTrigger.Layer(2);
                    OccupiedArea.enabled = true;
                    {
                        var list = img_Facade.GetComponentsInChildren<SpriteRenderer>();
                        foreach (var j in list)
                        {
                            Color color = j.color;
                            color.a = 0.5f;
                            j.color = color;
                        }
                    }
                    mInteractionOptions = InteractionOptions.None;
                })
                .OnExit(() => { OccupiedArea.enabled = false; })
                .OnUpdate(() =>
                {
                    OccupiedArea.color = CheckBuild() ? Color.green : Color.red;
                });

            mFsm.StartState(BuildState.Preview);
            return gameObject;
        }


        /// <summary>
        /// Binds to the saved ConstructionData and builds the full build machine. It starts from
        /// the saved State, so a reloaded building resumes in Preview, Buiding or Finish.
        /// </summary>
        public void BuildInit(string constructionID)
        {
            this.GetSystem<ConstructionSystem>().GetConstructionData(constructionID, out mConstructionData);
            mInteractionOptions = InteractionOptions.None;
            mFsm = new FSM<BuildState>();

            mFsm.State(BuildState.Preview) //预览
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    gameObject.Layer(2);
                    InteractTrigger.Layer(2);
                    OccupiedArea.enabled = true;
                    mInteractionOptions = InteractionOptions.None;
                })
                .OnExit(() =>
                {
                    // Leaving Preview moves the object and its trigger off layer 2 to the layers
                    // they use after placement.
                    gameObject.Layer(0);
                    InteractTrigger.Layer(8);
                    OccupiedArea.enabled = false;
                })
                .OnUpdate(() => { OccupiedArea.color = CheckBuild() ? Color.green : Color.red; });


            mFsm.State(BuildState.Buiding) //建造中
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    // Stores the state so a reload resumes construction.
                    mConstructionData.State = (int)BuildState.Buiding;
                    mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Work;
                    TypeEventSystem.Global.Send(new UpdateInteractTypeEvent()
                    {
                        canInteract = this
                    });
                    // Workload is read on entry, while BuildingProgress comes from saved data, so
                    // a resumed build keeps its ratio.
                    mWorkload = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataMap[mConstructionData.ConfigID]
                        .Workload;
                    ProgressBar.Show();
                    {
                        var list = img_Facade.GetComponentsInChildren<SpriteRenderer>();
                        foreach (var j in list)
                        {
                            Color color = j.color;
                            color.a = 0.5f;
                            j.color = color;
                        }
                    }

                    mWork = new Work();
                    // Pet builders add f to BuildingProgress and return false while the machine is
                    // in Buiding; after it leaves, the callback returns true.
                    this.GetSystem<ManageSystem>().AddWork(mConstructionData.ID, ManageSkillType.Crafting, 1, f =>
                    {
                        if (mFsm.CurrentStateId == BuildState.Buiding)
                        {
                            mConstructionData.BuildingProgress += f;
                            return false;
                        }

                        return true;
                    }, WorkPositions.Select(p => { return gameObject.transform.TransformPoint(p); }).ToList(), mConstructionData.GetInfoData().MaxWorkerCount, ref mWork);
                    mTitleKey = "Building";
                    mIconName = mConstructionData.GetInfoData().Icon;
                    mWork.PetTeamChange += (pets =>
                    {
                        if (mWorkProgressPanel != null)
                            mWorkProgressPanel.UpdateWorker(pets);
                    });
                })
                .OnExit(() =>
                {
                    // Leaving Buiding clears prompts, hides the bar and effect, closes the panel,
                    // restores full opacity and retires pet work.
                    mInteractionOptions = InteractionOptions.None;
                    TypeEventSystem.Global.Send(new UpdateInteractTypeEvent()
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

                    {
                        var list = img_Facade.GetComponentsInChildren<SpriteRenderer>();
                        foreach (var j in list)
                        {
                            Color color = j.color;
                            color.a = 1f;
                            j.color = color;
                        }
                    }
                    if (mWork != null)
                    {
                        mWork.IsFinish = true;
                        mWork = null;
                    }

                })
                .OnUpdate(() =>
                {
                    // BuildEffect shows only on frames where progress changed since the last
                    // frame, whether a player or a pet added it.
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

                    //项目完成
                    if (mConstructionData.BuildingProgress / mWorkload >= 1)
                    {
                        // Completes when progress reaches the workload, e.g. 150 of 150; Finish's
                        // entry then runs CraftInit.
                        mFsm.ChangeState(BuildState.Finish);
                    }
                })
                .OnLateUpdate(() =>
                {
                    UpBuildingProgress();
                });


            mFsm.State(BuildState.Finish) //建造完成
                .OnCondition(() => true)
                .OnEnter(() =>
                {
                    // CraftInit builds the craft machine and restores any order saved for this
                    // building before the Finish state is stored.
                    CraftInit();
                    mConstructionData.State = (int)BuildState.Finish;
                })
                .OnExit(() => { });


            // On every build state change, broadcasts UpdateInteractTypeEvent with no canInteract,
            // on top of the events the state entries send.
            mFsm.OnStateChanged((p, n) => { TypeEventSystem.Global.Send<UpdateInteractTypeEvent>(); });
            // The saved int is cast directly to BuildState, so State must hold one of the enum's
            // values.
            mFsm.StartState((BuildState)mConstructionData.State);
        }

        public int GetConfigInfoID()
        {
            return ConfigInfoID;
        }

        /// <summary>
        /// Exposes the build machine so its current state can be read from outside.
        /// </summary>
        public FSM<BuildState> GetBuildFsm()
        {
            return mFsm;
        }

        #endregion

        #region 组件

        /// <summary>
        /// Trigger whose layer is switched between the preview and placed values.
        /// </summary>
        public Transform InteractTrigger;

        /// <summary>
        /// World tip above the station with the product icon, progress fill and count; shown in
        /// Working and Finish.
        /// </summary>
        public RectTransform CraftWorldTips;
        public Image bg;
        public Image img_WorkingProgress;
        public Image img_WorkingIcon;
        public Text text_WorkingCount;

        #endregion

        #region 建筑组件

        public SpriteRenderer OccupiedArea;
        public RectTransform ProgressBar;
        public Slider WeightBarSlider;
        public Text text_Percent;
        public Transform img_Facade;
        public SpriteRenderer Square;
        /// <summary>
        /// Effect containers whose children are enabled in Idle, Working and Finish respectively.
        /// </summary>
        public Transform img_IdleEffect;
        public Transform img_WorkingEffect;
        public Transform img_FinishEffect;
        /// <summary>
        /// Construction effect shown only while building progress is moving.
        /// </summary>
        public Transform BuildEffect;

        /// <summary>
        /// Looping source for WorkAudioId; its volume follows the global sound setting.
        /// </summary>
        public AudioSource SoundEffect;

        #endregion

        /// <summary>
        /// Returns the Game architecture, which the this.GetModel and this.GetSystem calls in this
        /// class rely on.
        /// </summary>
        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Architecture<Game>.Interface;
        }
    }
}
