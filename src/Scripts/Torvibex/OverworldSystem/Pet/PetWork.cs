/*
 * Runs an overworld pet's autonomous behaviour as a state machine built in Init. Idle decides
 * every few seconds whether to sleep, store carried items, eat, rest or work. It stores the
 * destination in mTargetPosition, mTargetConstructionID or mWork before switching, because the
 * travel states read those fields on entry and on arrival. The travel states start a movement
 * coroutine and, once the pet has arrived, act on the target and move to Working, Sleep or Idle.
 * Update only ticks the machine, so Init must run first. The same component answers player
 * interaction; Cancel sends the pet back to the party or a storage box.
 */
using System;
using System.Collections.Generic;
using cfg.pet;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    public class PetWork : ViewController, ICanInteract, IController
    {
        public Pet mPet;
        /// <summary>
        /// Created in Init; Update ticks it only while mTimeSwitch is true.
        /// </summary>
        FSM<PetWorkState> mWorkFsm;

        Work mWork;
        Vector3 mTargetPosition;
        string mTargetConstructionID;
        /// <summary>
        /// Countdown in seconds until Idle's next decision; reset to 2, or to 10 after a failed
        /// search for a sleeping place.
        /// </summary>
        float mIdleTime = 2f;
        /// <summary>
        /// Set by TimeSwitchChangeEvent; false pauses the whole state machine.
        /// </summary>
        bool mTimeSwitch = true;
        UIWorkPetInfoPanel mWorkPetInfoPanel;
        /// <summary>
        /// The six tuning values below are read from the TBCommon config table in Init. Per-second
        /// rates are multiplied by Time.deltaTime, and the two mood thresholds are multiplied by
        /// the mood maximum, so they act as fractions of it.
        /// </summary>
        float PetExpendMoodWorking;
        float MoodThresholdOfPetBeLazy;
        float MoodThresholdOfPetGoSleep;
        float Pet_Revert_HP_PerSecond;
        float Pet_Revert_STM_PerSecond;
        float Pet_Revert_Mood_PerSecond;
        ResLoader mResLoader;
        InteractionOptions mInteractionOptions;
        string mTipsStr_Interact;
        public RectTransform WorldTips;
        public Image bg;
        public Image img_Progress;
        public Image img_Icon;

        void Awake() { }

        void Update()
        {
            if (!mTimeSwitch)
            {
                return;
            }
            mWorkFsm.Update();
        }

        /// <summary>
        /// Teardown mirrors the state exits. A joined work gets PetLeave, and a sleeping pet sends
        /// the bed-leave event that Sleep's OnExit would have sent. The loader is returned to its
        /// cache, and StopAllCoroutines ends the movement coroutines started on this component.
        /// </summary>
        void OnDestroy()
        {
            if (mWork != null)
            {
                mWork.PetLeave(mPet.mPetData.ID);
                mWork = null;
            }
            if (mWorkFsm != null)
            {
                if (mWorkFsm.CurrentStateId == PetWorkState.Sleep)
                {
                    TypeEventSystem.Global.Send(new PetLeaveTorvibexBedEvent() { ConstructionDataID = mTargetConstructionID, PetWork = this });
                }
            }
            mWorkFsm = null;
            if (mResLoader != null)
            {
                mResLoader.Recycle2Cache();
                mResLoader = null;
            }
            StopAllCoroutines();
        }

        /// <summary>
        /// Call once, before the first Update. Each DataMap key must exist and its value must parse
        /// as a float; otherwise the lookup or float.Parse throws and the machine is never built.
        /// </summary>
        public void Init(Pet pet)
        {
            mPet = pet;
            PetExpendMoodWorking = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Pet_Expend_Mood_Working"].Value);
            MoodThresholdOfPetBeLazy = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Mood_Threshold_Of_Pet_Be_Lazy"].Value);
            MoodThresholdOfPetGoSleep = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Mood_Threshold_Of_Pet_Go_Sleep"].Value);
            Pet_Revert_HP_PerSecond = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Pet_Revert_HP_PerSecond"].Value);
            Pet_Revert_STM_PerSecond = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Pet_Revert_STM_PerSecond"].Value);
            Pet_Revert_Mood_PerSecond = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Pet_Revert_Mood_PerSecond"].Value);
            // Only Cancel produces a tip in GetInteractType; Details is stored here but yields
            // none there.
            mInteractionOptions = InteractionOptions.Cancel | InteractionOptions.Details;

            mWorkFsm = new FSM<PetWorkState>();
            mResLoader = ResLoader.Allocate();
            //闲置状态
            mWorkFsm.State(PetWorkState.Idle).OnCondition(() => true).OnEnter(() =>
            {
                // When coming from Working, that state's OnExit has already released the work, so
                // only the reference is cleared here.
                mWork = null;
                mIdleTime = 2f;
                mPet.SetAnimation("Idle", true);
            }).OnExit(() =>
            {
                mIdleTime = 2f;
            }).OnUpdate(() =>
            {
                // The decision block below runs once per countdown; the recovery block after it
                // runs every frame.
                mIdleTime -= Time.deltaTime;
                if (mIdleTime < 0)
                {
                    mIdleTime = 2f;
                    //是否去睡眠
                    if (TimeRange.PetSleep.HasFlag(this.GetSystem<DateSystem>().TimeRange))
                    {

                        ConstructionData constructionData = this.GetSystem<ConstructionSystem>().GetPetRevertConstruction();
                        if (constructionData != null)
                        {
                            //去休息的地方
                            mTargetConstructionID = constructionData.ID;
                            mTargetPosition = new Vector3(constructionData.PositionX, constructionData.PositionY, 0f);
                            mWorkFsm.ChangeState(PetWorkState.GoToSleep);
                        }
                        else
                        {
                            // With no free rest place, the next try waits 10 seconds. There is
                            // also a 50% chance of an emoji after a random delay of up to one
                            // second.
                            mIdleTime = 10f;
                            if (UnityEngine.Random.value < 0.5f)
                            {
                                ActionKit.Delay(UnityEngine.Random.value, () =>
                                {
                                    mPet.PlayEmojiAnimation("Emoji_PiBei");
                                }).Start(this);
                            }
                        }
                        return;
                    }

                    // Carried items come next. MovingItemIDs and MovingItemCounts are parallel
                    // lists read by the same index, so the counts list must be at least as long.
                    if (mPet.mPetData.MovingItemIDs.Count > 0)
                    {
                        var itemPairs = new List<ValueTuple<int, int>>();
                        for (int i = 0; i < mPet.mPetData.MovingItemIDs.Count; i++)
                        {
                            itemPairs.Add(new ValueTuple<int, int>(mPet.mPetData.MovingItemIDs[i], mPet.mPetData.MovingItemCounts[i]));
                        }
                        // If no warehouse fits the position and items, the pet stays Idle holding
                        // them and retries on the next decision.
                        ConstructionData constructionData = this.GetSystem<ConstructionSystem>().GetWarehouseConstruction(mPet.transform.Position(), itemPairs);
                        if (constructionData != null)
                        {
                            mTargetConstructionID = constructionData.ID;
                            mTargetPosition = new Vector3(constructionData.PositionX, constructionData.PositionY, 0f);
                            mWorkFsm.ChangeState(PetWorkState.MovingItem);
                        }
                        return;
                    }

                    //是否去睡眠、去玩耍
                    if (UnityEngine.Random.value > mPet.mPetData.CurrentMood / mPet.mPetData.GetMoodMax())
                    {
                        // At or below the lazy threshold, the first container in the returned
                        // order that holds a forage item becomes the target.
                        if (mPet.mPetData.CurrentMood <= MoodThresholdOfPetBeLazy * mPet.mPetData.GetMoodMax())
                        {
                            var constructionDatas = this.GetSystem<ConstructionSystem>().GetForageContainers(mPet.transform.Position());
                            if (constructionDatas != null && constructionDatas.Count > 0)
                            {
                                foreach (var constructionData in constructionDatas)
                                {
                                    this.GetSystem<InventorySystem>().GetContainerInventory(constructionData.ID, out var inventoryItemDatas);
                                    if (inventoryItemDatas.Count > 0 && this.GetSystem<InventorySystem>().FindForageItem(inventoryItemDatas) != null)
                                    {
                                        mTargetConstructionID = constructionData.ID;
                                        mTargetPosition = new Vector3(constructionData.PositionX, constructionData.PositionY, 0f);
                                        mWorkFsm.ChangeState(PetWorkState.GoEatFood);
                                        return;
                                    }
                                }
                            }
                        }

                        //去休息的地方
                        if (mPet.mPetData.CurrentMood <= MoodThresholdOfPetGoSleep * mPet.mPetData.GetMoodMax())
                        {
                            ConstructionData constructionData = this.GetSystem<ConstructionSystem>().GetPetRevertConstruction();
                            if (constructionData != null)
                            {
                                //去休息的地方
                                mTargetConstructionID = constructionData.ID;
                                mTargetPosition = new Vector3(constructionData.PositionX, constructionData.PositionY, 0f);
                                mWorkFsm.ChangeState(PetWorkState.GoToSleep);
                                return;
                            }
                        }

                        mIdleTime = 2f;
                        if (UnityEngine.Random.value < 0.1f)
                        {
                            ActionKit.Delay(UnityEngine.Random.value, () =>
                            {
                                mPet.PlayEmojiAnimation("Emoji_XiangChi");
                            }).Start(this);
                        }
                        return;
                    }

                    //去工作
                    foreach (var manageSkillPair in mPet.mPetData.ManageSkills)
                    {
                        this.GetSystem<ManageSystem>().GetRelatedWorks((ManageSkillType)manageSkillPair.Item1, manageSkillPair.Item2, out var works);
                        if (works != null && works.Count > 0)
                        {
                            mWork = works[UnityEngine.Random.Range(0, works.Count)];
                            foreach (var position in mWork.WorkInPositions)
                            {
                                mTargetPosition = position;
                                //跳出foreach
                                mWorkFsm.ChangeState(PetWorkState.GoToWorkPosition);
                                return;
                            }
                        }
                    }


                    // With no work found, there is a 10% chance of an emoji. The emoji is picked
                    // by comparing mood with the lazy threshold first, then with the sleep
                    // threshold.
                    if (UnityEngine.Random.value < 0.1f)
                    {
                        ActionKit.Delay(UnityEngine.Random.value, () =>
                        {
                            string emojiAnimationName = mPet.mPetData.CurrentMood > MoodThresholdOfPetBeLazy * mPet.mPetData.GetMoodMax() ? "Emoji_KaiXing" : mPet.mPetData.CurrentMood > MoodThresholdOfPetGoSleep * mPet.mPetData.GetMoodMax() ? "Emoji_Jiong" : "Emoji_NanGuo";
                            mPet.PlayEmojiAnimation(emojiAnimationName);
                        }).Start(this);
                    }

                }

                // During sleep time an idle pet also recovers every frame, at the same rates as in
                // Sleep. HP and stamina gains are rounded to whole numbers per frame: a maximum of
                // 500, a rate of 0.1 and a 0.02 s frame add 1. Mood is a float and is capped at
                // its maximum.
                if (TimeRange.PetSleep.HasFlag(this.GetSystem<DateSystem>().TimeRange))
                {
                    int hp = mPet.mPetData.GetAttr_HP();
                    int stm = mPet.mPetData.GetAttr_STM();
                    mPet.mPetData.CurrentHP += Mathf.RoundToInt(hp * Pet_Revert_HP_PerSecond * Time.deltaTime);
                    if (mPet.mPetData.CurrentHP > hp)
                    {
                        mPet.mPetData.CurrentHP = hp;
                    }
                    mPet.mPetData.CurrentSTM += Mathf.RoundToInt(stm * Pet_Revert_STM_PerSecond * Time.deltaTime);
                    if (mPet.mPetData.CurrentSTM > stm)
                    {
                        mPet.mPetData.CurrentSTM = stm;
                    }
                    mPet.mPetData.CurrentMood += mPet.mPetData.GetMoodMax() * Pet_Revert_Mood_PerSecond * Time.deltaTime;
                    if (mPet.mPetData.CurrentMood > mPet.mPetData.GetMoodMax())
                    {
                        mPet.mPetData.CurrentMood = mPet.mPetData.GetMoodMax();
                    }
                }
            });
            //去工作点
            mWorkFsm.State(PetWorkState.GoToWorkPosition).OnCondition(() => true).OnEnter(() =>
            {
                mPet.PlayEmojiAnimation("Emoji_LingGan");
                mPet.StopAllCoroutines();
                mPet.StopAutoMove();
                // The movement coroutine runs on this component rather than on the pet, so
                // stopping the pet's coroutines above does not affect it; its lifetime follows
                // this object.
                StartCoroutine(mPet.AutoMove(mTargetPosition));
            }).OnExit(() =>
            {

            }).OnUpdate(() =>
            {
                // Arrival needs both conditions: the pet is within 0.5 units and its NavMeshAgent
                // is no longer active.
                if (Vector3.Distance(mPet.transform.position, mTargetPosition) <= 0.5f && !mPet.SelfNavMeshAgent.isActiveAndEnabled)
                {
                    // During the walk, the work may have finished or refused the pet, in which
                    // case PetJoin returns false. Either case ends in Idle with an emoji.
                    if (mWork != null && !mWork.IsFinish && mWork.PetJoin(mPet.mPetData.ID))
                    {
                        mWorkFsm.ChangeState(PetWorkState.Working);
                    }
                    else
                    {
                        mPet.PlayEmojiAnimation("Emoji_YiHuo");
                        mWorkFsm.ChangeState(PetWorkState.Idle);
                    }
                }
            });
            //工作状态
            mWorkFsm.State(PetWorkState.Working).OnCondition(() => true).OnEnter(() =>
            {
                mPet.SetAnimation("Work", true);
                // The config entry keyed by the work's ManageSkill supplies the emoji shown while
                // working.
                ManageSkill manageSkill = this.GetModel<ConfigModel>().GetTable().TBManageSkill.DataMap[mWork.ManageSkill];
                mPet.PlayEmojiAnimation(manageSkill.EmojiPrefab);
            }).OnExit(() =>
            {
                // Releases the pet from the work whichever transition ends this state.
                if (mWork != null)
                {
                    mWork.PetLeave(mPet.mPetData.ID);
                    mWork = null;
                }
            }).OnUpdate(() =>
            {
                // Leaves when the work is gone or finished, or when mood is used up.
                if (mWork == null || mWork.IsFinish || mPet.mPetData.CurrentMood <= 0)
                {
                    mWorkFsm.ChangeState(PetWorkState.Idle);
                }
            });

            //去睡眠
            mWorkFsm.State(PetWorkState.GoToSleep).OnCondition(() => true).OnEnter(() =>
            {
                mPet.StopAllCoroutines();
                mPet.StopAutoMove();
                StartCoroutine(mPet.AutoMove(mTargetPosition));
            }).OnExit(() =>
            {

            }).OnUpdate(() =>
            {
                if (Vector3.Distance(mPet.transform.position, mTargetPosition) <= 0.5f && !mPet.SelfNavMeshAgent.isActiveAndEnabled)
                {
                    this.GetSystem<ConstructionSystem>().GetConstructionData(mTargetConstructionID, out ConstructionData constructionData);
                    // On arrival the bed is checked again, using a tighter 0.3-unit radius around
                    // its own position. It must also still be unoccupied, since it may have been
                    // taken during the walk.
                    if (constructionData != null && Vector3.Distance(mPet.transform.position, new Vector3(constructionData.PositionX, constructionData.PositionY, 0f)) <= 0.3f && !constructionData.HasOccupied)
                    {
                        mWorkFsm.ChangeState(PetWorkState.Sleep);
                    }
                    else
                    {
                        mPet.PlayEmojiAnimation("Emoji_YiHuo");
                        mWorkFsm.ChangeState(PetWorkState.Idle);
                    }
                }
            });
            //睡眠状态
            mWorkFsm.State(PetWorkState.Sleep).OnCondition(() => true).OnEnter(() =>
            {
                // Paired with the leave event in OnExit and in OnDestroy, so bed listeners get a
                // leave for each entry.
                TypeEventSystem.Global.Send(new PetIntoTorvibexBedEvent() { ConstructionDataID = mTargetConstructionID, PetWork = this });
                mPet.SetAnimation("Idle", true);
                mPet.PlayEmojiAnimation("Emoji_PiBei");
            }).OnExit(() =>
            {
                TypeEventSystem.Global.Send(new PetLeaveTorvibexBedEvent() { ConstructionDataID = mTargetConstructionID, PetWork = this });
            }).OnUpdate(() =>
            {
                int hp = mPet.mPetData.GetAttr_HP();
                int stm = mPet.mPetData.GetAttr_STM();
                mPet.mPetData.CurrentHP += Mathf.RoundToInt(hp * Pet_Revert_HP_PerSecond * Time.deltaTime);
                if (mPet.mPetData.CurrentHP > hp)
                {
                    mPet.mPetData.CurrentHP = hp;
                }
                mPet.mPetData.CurrentSTM += Mathf.RoundToInt(stm * Pet_Revert_STM_PerSecond * Time.deltaTime);
                if (mPet.mPetData.CurrentSTM > stm)
                {
                    mPet.mPetData.CurrentSTM = stm;
                }
                mPet.mPetData.CurrentMood += mPet.mPetData.GetMoodMax() * Pet_Revert_Mood_PerSecond * Time.deltaTime;
                if (mPet.mPetData.CurrentMood > mPet.mPetData.GetMoodMax())
                {
                    mPet.mPetData.CurrentMood = mPet.mPetData.GetMoodMax();
                }
                //恢复满了
                if (!TimeRange.PetSleep.HasFlag(this.GetSystem<DateSystem>().TimeRange) && mPet.mPetData.CurrentMood >= mPet.mPetData.GetMoodMax())
                {
                    mWorkFsm.ChangeState(PetWorkState.Idle);
                }
                // The frame test passes once every 600 frames, about every 10 seconds at 60 fps,
                // and then only 25% of the time.
                if (UnityEngine.Random.value < 0.25f && Time.frameCount % 600 == 0)
                {
                    ActionKit.Delay(UnityEngine.Random.value, () =>
                    {
                        mPet.PlayEmojiAnimation("Emoji_PiBei");
                    }).Start(this);
                }
            });

            //移动物品
            mWorkFsm.State(PetWorkState.MovingItem).OnCondition(() => true).OnEnter(() =>
            {
                mPet.PlayEmojiAnimation("Emoji_LingGan");
                mPet.StopAllCoroutines();
                mPet.StopAutoMove();
                StartCoroutine(mPet.AutoMove(mTargetPosition));
                // Shows the carried-item bubble with the icon of the first carried item; OnExit
                // hides it again.
                WorldTips.Show();
                var icon = this.GetModel<ConfigModel>().GetTable().TbItem.DataMap[mPet.mPetData.MovingItemIDs[0]].Icon;
                img_Icon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(icon);
            }).OnExit(() =>
            {
                WorldTips.Hide();
            }).OnUpdate(() =>
            {
                // Carrying costs mood per second while mood is above zero.
                if (mPet.mPetData.CurrentMood > 0)
                {
                    mPet.mPetData.CurrentMood -= PetExpendMoodWorking * Time.deltaTime;
                }

                if (Vector3.Distance(mPet.transform.position, mTargetPosition) <= 0.5f && !mPet.SelfNavMeshAgent.isActiveAndEnabled)
                {
                    this.GetSystem<ConstructionSystem>().GetConstructionData(mTargetConstructionID, out ConstructionData constructionData);
                    if (constructionData != null)
                    {
                        // Each carried stack is sent as its own warehouse command with the pet's
                        // current position. Both lists are then cleared together so they stay
                        // parallel. If the warehouse no longer exists, the items stay with the pet
                        // and Idle searches again.
                        for (int i = 0; i < mPet.mPetData.MovingItemIDs.Count; i++)
                        {
                            this.SendCommand(new Command_AddInventoryIntoWarehouse()
                            {
                                ItemID = mPet.mPetData.MovingItemIDs[i],
                                Count = mPet.mPetData.MovingItemCounts[i],
                                ContainerID = constructionData.ID,
                                PositionX = mPet.Position().x,
                                PositionY = mPet.Position().y
                            });
                        }
                        mPet.mPetData.MovingItemIDs.Clear();
                        mPet.mPetData.MovingItemCounts.Clear();
                        mTargetConstructionID = "";
                    }
                    mWorkFsm.ChangeState(PetWorkState.Idle);
                }
            });

            //去吃东西
            mWorkFsm.State(PetWorkState.GoEatFood).OnCondition(() => true).OnEnter(() =>
            {
                mPet.StopAllCoroutines();
                mPet.StopAutoMove();
                mPet.PlayEmojiAnimation("Emoji_XiangChi");
                StartCoroutine(mPet.AutoMove(mTargetPosition));
            }).OnExit(() =>
            {

            }).OnUpdate(() =>
            {
                if (Vector3.Distance(mPet.transform.position, mTargetPosition) <= 0.5f && !mPet.SelfNavMeshAgent.isActiveAndEnabled)
                {
                    this.GetSystem<ConstructionSystem>().GetConstructionData(mTargetConstructionID, out ConstructionData constructionData);
                    if (constructionData != null)
                    {
                        // The container is searched again on arrival; if its forage is gone, the
                        // pet just returns to Idle.
                        this.GetSystem<InventorySystem>().GetContainerInventory(mTargetConstructionID, out var inventoryItemDatas);
                        var inventoryData = this.GetSystem<InventorySystem>().FindForageItem(inventoryItemDatas);
                        if (inventoryData != null)
                        {
                            // The found item is applied to this pet through a command.
                            this.SendCommand(new Command_UseItem()
                            {
                                Item = inventoryData,
                                Pet = mPet.mPetData
                            });
                            mPet.PlayEmojiAnimation("Emoji_ManZhu");
                        }
                        mTargetConstructionID = "";
                    }
                    mWorkFsm.ChangeState(PetWorkState.Idle);
                }
            });

            // Both handlers are unregistered when this GameObject is destroyed. A NavMesh rebuild
            // sends the pet back to Idle, abandoning any travel or work.
            TypeEventSystem.Global.Register<TimeSwitchChangeEvent>((e) =>
            {
                mTimeSwitch = e.On;
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            TypeEventSystem.Global.Register<BuildNavMeshEvent>(e =>
            {
                mWorkFsm.ChangeState(PetWorkState.Idle);
            }).UnRegisterWhenGameObjectDestroyed(gameObject);


            // The start state is set only after every state has been registered.
            mWorkFsm.StartState(PetWorkState.Idle);
        }

        public List<InteractTips> GetInteractType()
        {
            // Earlier tips are cleared before the list is rebuilt. The forced layout rebuild makes
            // the new tips' sizes take effect in the same frame.
            UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
            var interactTips = new List<InteractTips>();
            if ((mInteractionOptions & InteractionOptions.Cancel) != 0)
            {
                interactTips.Add(UIKit.GetPanel<UITipsPop>().CreateInteractTips(InteractionOptions.Cancel, ConfigModel.InteractTipsIcon_Cancel, "Take Bloomon Back".Localized(), 0.5f));
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponent<RectTransform>());
            return interactTips;
        }

        /// <summary>
        /// Only Cancel maps to an animation name ("Work"); every other option returns an empty
        /// string.
        /// </summary>
        public string GetInteractAnimationName(InteractionOptions interactionOption)
        {
            string animationName = "";
            switch (interactionOption)
            {
                case InteractionOptions.Cancel:
                    animationName = "Work";
                    break;
                case InteractionOptions.Interact:
                    break;
                case InteractionOptions.Interact | InteractionOptions.Cancel:
                    break;
                case InteractionOptions.Work:
                    break;
                case InteractionOptions.Collect:
                    break;
                case InteractionOptions.Details:
                    break;
            }
            return animationName;
        }

        public void SwitchInteractEffect(bool on, InteractTrigger trigger)
        {
            mPet.ShowSelectEffect(on);
            if (on)
            {
                // The panel gets the live PetData, state machine and current work, so it reads
                // current values while open. It is closed and dropped when the effect is switched
                // off.
                mWorkPetInfoPanel = UIKit.OpenPanel<UIWorkPetInfoPanel>(new UIWorkPetInfoPanelData() { PetData = mPet.mPetData, WorkFsm = mWorkFsm, Work = mWork });
            }
            else
            {
                if (mWorkPetInfoPanel != null)
                {
                    mWorkPetInfoPanel.ClosePanel();
                    mWorkPetInfoPanel = null;
                }
            }
        }

        public void Interact(GameObject gameObject)
        {

        }

        public void Cancel(GameObject gameObject)
        {
            // Looks for the first free party slot, 0 to 5, among pets with the player; if all are
            // taken, it tries the storage boxes next. If every slot is taken, nothing changes and
            // the pet stays in the scene.
            var petSystem = this.GetSystem<PetSystem>();
            petSystem.GetAllPetData(LocationStatus.WithPlayer, "", "", out List<PetData> petDatas);
            for (int i = 0; i < 6; i++)
            {
                if (petDatas.FindIndex(t => t.SlotIndex == i) == -1)
                {
                    // After the location change, invalid farm data is cleaned up, any work is
                    // marked finished and dropped, and the removal event is sent.
                    mPet.mPetData.SetLocationStatus(LocationStatus.WithPlayer, "", "", i);
                    this.GetSystem<FarmSystem>().CleanUpInvalidFarmData();

                    if (mWork != null)
                    {
                        mWork.IsFinish = true;
                        mWork = null;
                    }
                    TypeEventSystem.Global.Send(new PetRemovedFromTheSceneEvent() { PetID = mPet.mPetData.ID });
                    return;
                }
            }
            // Boxes are numbered from 1, so the names tried are "box1" through "box5", each with
            // ConfigModel.Pet_MaxBoxCount slots.
            for (int i = 1; i < 6; i++)
            {
                petSystem.GetAllPetData(LocationStatus.Stored, $"box{i}", "", out List<PetData> petDatasInBox);
                for (int j = 0; j < ConfigModel.Pet_MaxBoxCount; j++)
                {
                    if (petDatasInBox.FindIndex(t => t.SlotIndex == j) == -1)
                    {
                        mPet.mPetData.SetLocationStatus(LocationStatus.Stored, $"box{i}", "", j);
                        this.GetSystem<FarmSystem>().CleanUpInvalidFarmData();

                        if (mWork != null)
                        {
                            mWork.IsFinish = true;
                            mWork = null;
                        }
                        TypeEventSystem.Global.Send(new PetRemovedFromTheSceneEvent() { PetID = mPet.mPetData.ID });
                        return;
                    }
                }
            }
        }

        public void Work(GameObject gameObject)
        {
        }
        public void Collect(GameObject gameObject)
        {
        }
        public void Details(GameObject gameObject)
        {
        }

        /// <summary>
        /// Binds this component to the Game architecture, so GetSystem, GetModel and SendCommand
        /// resolve there.
        /// </summary>
        IArchitecture IBelongToArchitecture.GetArchitecture() { return Architecture<Game>.Interface; }
    }
}
