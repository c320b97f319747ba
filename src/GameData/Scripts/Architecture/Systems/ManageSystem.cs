/*
 * Runs a base-management simulation that moves each pet in the base between an idle queue, shared
 * work entries, item-carrying trips and sleep in a recovery building. Work entries are built from
 * production, farm and mining data. Each one wraps a per-frame predicate that advances progress
 * and returns true once nothing is left to do. ManageUpdate drops finished entries and runs the
 * rest, while SimulateAssignmentProcessUpdate hands idle pets to open work, carrying, sleep or
 * item use. SimulateMovingItemUpdate and SimulateSleepingUpdate rotate their queues once per call
 * and send pets back to idle when done. InitSimulateWork builds this state and registers event
 * handlers, ClearSimulateWork empties it and unregisters them, and decorations run on a separate
 * game-time timer.
 */
using cfg;
using cfg.pet;
using QFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Torvibex
{
    public class ManageSystem : AbstractSystem
    {
        /// <summary>
        /// Active work entries; any entry whose IsFinish is set is removed at the start of the next
        /// ManageUpdate.
        /// </summary>
        public List<Work> Works = new List<Work>();

        /// <summary>
        /// Pet keys waiting for an assignment; every pass dequeues only the count present at its
        /// start, so pets re-enqueued during the pass wait for the next call.
        /// </summary>
        private Queue<string> mIdleWorkers = new Queue<string>();
        /// <summary>
        /// Pets on a carrying trip, with the destination warehouse key and the remaining trip
        /// timer, which starts at the distance and counts down at two units per second.
        /// </summary>
        private Queue<(string petKey, string containerKey, float timer)> mMovingWorks = new Queue<(string petKey, string containerKey, float timer)>();
        /// <summary>
        /// Counterfoils of items lying in the farm scene container that still need a pet to carry
        /// them to a warehouse.
        /// </summary>
        private Queue<string> mWaitMovingOnGroundItems = new Queue<string>();
        private Queue<string> mWaitMovingOnPlaceItems = new Queue<string>();
        /// <summary>
        /// Pets sleeping at a recovery building, paired with that building's key so its HasOccupied
        /// flag can be cleared when the pet wakes.
        /// </summary>
        private Queue<(string petKey, string containerKey)> mSleepings = new Queue<(string petKey, string containerKey)>();
        private string FarmContainerID = ConfigModel.ContainerDataID_Scene + "_10000";

        /// <summary>
        /// The next six values are read from the common config table in OnInit; the mood thresholds
        /// are fractions of a pet's maximum mood and the revert rates are fractions of the maximum
        /// per second.
        /// </summary>
        private float PetExpendMoodWorking;
        private float MoodThresholdOfPetBeLazy;
        private float MoodThresholdOfPetGoSleep;
        private float Pet_Revert_HP_PerSecond;
        private float Pet_Revert_STM_PerSecond;
        private float Pet_Revert_Mood_PerSecond;

        /// <summary>
        /// Game-time seconds accumulated since the last decoration production roll.
        /// </summary>
        private float mDecorationTimer;
        private float mProductionItemCheckInterval;
        private float mDate_TimeScale;
        /// <summary>
        /// One entry per decoration production config, holding the per-check chance rather than the
        /// configured rate.
        /// </summary>
        private List<(int ItemID, float CreateRate, Vector2 ItemCreatePosition)> mDecorationProductionItems;

        /// <summary>
        /// Each key must exist in TBCommon and hold text that float.Parse accepts, otherwise
        /// initialization throws.
        /// </summary>
        protected override void OnInit()
        {
            PetExpendMoodWorking = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Pet_Expend_Mood_Working"].Value);
            MoodThresholdOfPetBeLazy = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Mood_Threshold_Of_Pet_Be_Lazy"].Value);
            MoodThresholdOfPetGoSleep = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Mood_Threshold_Of_Pet_Go_Sleep"].Value);
            this.Pet_Revert_HP_PerSecond = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Pet_Revert_HP_PerSecond"].Value);
            this.Pet_Revert_STM_PerSecond = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Pet_Revert_STM_PerSecond"].Value);
            this.Pet_Revert_Mood_PerSecond = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Pet_Revert_Mood_PerSecond"].Value);
        }

        public void Init()
        {
            this.Works.Clear();
        }

        /// <summary>
        /// Runs once per frame: finished work is pruned first, so an entry marked finished by a
        /// failing DoWork here is removed on the following call.
        /// </summary>
        public void ManageUpdate()
        {
            for (int i = this.Works.Count - 1; i >= 0; i--)
            {
                if (this.Works[i].IsFinish)
                {
                    this.Works.Remove(this.Works[i]);
                }
            }

            // Iterates backwards by index; an exception from one entry is logged and that entry is
            // flagged finished instead of aborting the whole loop.
            for (int i = this.Works.Count - 1; i >= 0; i--)
            {
                try
                {
                    this.Works[i].DoWork();
                }
                catch (Exception)
                {
                    Debug.Log("有一项工作因为异常无法完成...");
                    this.Works[i].IsFinish = true;
                }
            }

            // Farm countdowns tick every call in real seconds, independent of whether any pet
            // works on the farm.
            foreach (var item in this.GetModel<PlayerModel>().FarmDatas)
            {
                item.Value.DoCountdownTime(Time.deltaTime);
            }
        }

        #region Simulate

        /// <summary>
        /// Resets the work list and the idle, moving and ground-item queues before rebuilding them
        /// from current state; the handlers registered at the end stay active until
        /// ClearSimulateWork unregisters them.
        /// </summary>
        public void InitSimulateWork()
        {
            this.Works.Clear();
            this.mIdleWorkers = new Queue<string>();
            this.mMovingWorks = new Queue<(string, string, float)>();
            this.mWaitMovingOnGroundItems = new Queue<string>();
            this.mWaitMovingOnPlaceItems = new Queue<string>();
            RegisterSimulateWork();
            RegisterSimulateWorker();
            RegisterSimulateEventHandle();
        }

        /// <summary>
        /// 根据实时状态，向 Working 注册与工作相关的工作内容
        /// </summary>
        public void RegisterSimulateWork()
        {
            // One work entry is added per production record; the predicate advances progress until
            // FinishCount reaches PendingCount, then returns true.
            var craftSystem = this.GetSystem<CraftSystem>();

            foreach (var productionDataKV in craftSystem.mProductionDatas)
            {
                Work newWork = new Work();
                AddWork(productionDataKV.Key, productionDataKV.Value.GetInfoData().ManageSkillType, productionDataKV.Value.GetInfoData().NeedSkillLevel,
                    (deltaTimer) =>
                    {
                        if (productionDataKV.Value.FinishCount < productionDataKV.Value.PendingCount)
                        {
                            productionDataKV.Value.UpProgress(deltaTimer);
                            return false;
                        }
                        return true;
                    }, null, productionDataKV.Value.GetInfoData().MaxWorkerCount, ref newWork);
            }

            foreach (var farm in this.GetModel<PlayerModel>().FarmDatas)
            {
                // Farms still counting down get no work here; FarmPetStatusChangeEventHandle adds
                // one when its event arrives for a farm whose countdown has ended.
                if (farm.Value.CountdownTime > 0) continue;

                ManageSkill skillInfo = farm.Value.GetNeedManageSkillInfo();
                Work newWork = new Work();
                AddWork(farm.Key, skillInfo.ManageSkillType, 1, (deltaTimer) =>
                {
                    // The farm predicate returns true once the workload target is met; a caring
                    // farm without forage must first pull forage from storage.
                    if (farm.Value.CurrentWorkLoad >= farm.Value.TargetWorkLoad)
                        return true;

                    if (farm.Value.GetNeedManageSkillInfo().ManageSkillType == ManageSkillType.Caring && !farm.Value.HasForage)
                    {
                        var containers = this.GetSystem<ConstructionSystem>().GetForageContainers(Vector3.zero);
                        if (containers == null || containers.Count <= 0)
                        {
                            return true;
                        }

                        // Each forage container in turn must be non-empty and hold a forage item,
                        // one of which is consumed; the first container lacking either ends the
                        // work, since the predicate returns true.
                        foreach (var container in containers)
                        {
                            this.GetSystem<InventorySystem>().GetContainerInventory(container.ID, out var inventory);
                            if (inventory.Count <= 0)
                            {
                                return true;
                            }

                            var targetItem = this.GetSystem<InventorySystem>().FindForageItem(inventory);
                            if (targetItem == null)
                            {
                                return true;
                            }

                            this.GetSystem<InventorySystem>().ChangeItemCount(targetItem, -1);
                            farm.Value.HasForage = true;
                        }
                    }

                    farm.Value.UpProgress(deltaTimer);
                    return false;
                }, null, farm.Value.GetInfoData().MaxWorkerCount, ref newWork);
            }

            var miningSystem = this.GetSystem<MiningSystem>();
            foreach (var miningData in miningSystem.mMiningDataDic)
            {
                AddNewMiningWork(miningData.Value);
            }

            // Items already lying in the farm container are queued for carrying; a null inventory
            // means there is nothing to queue.
            this.GetSystem<InventorySystem>().GetContainerInventory(FarmContainerID, out var farmContainerInventory);
            if (farmContainerInventory != null)
            {
                foreach (var item in farmContainerInventory)
                {
                    this.mWaitMovingOnGroundItems.Enqueue(item.Counterfoil);
                }
            }
        }

        /// <summary>
        /// 根据实时状态，向模拟工人队列注册与工人相关的处理
        /// </summary>
        public void RegisterSimulateWorker()
        {
            var petSystem = this.GetSystem<PetSystem>();
            var constructionSystem = this.GetSystem<ConstructionSystem>();

            // Only pets with WorkInBase status are sorted into the carrying, sleeping or idle
            // queue.
            petSystem.GetAllTag(out var tagList);
            petSystem.GetAllPetData(LocationStatus.WorkInBase, "", "", out var pets);

            List<(int, int)> movingItems = new List<(int, int)>();
            foreach (var pet in pets)
            {
                movingItems.Clear();
                // MovingItemIDs and MovingItemCounts are parallel lists; index i of one pairs with
                // index i of the other.
                for (int i = 0; i < pet.MovingItemIDs.Count; i++)
                {
                    movingItems.Add((pet.MovingItemIDs[i], pet.MovingItemCounts[i]));
                }

                Vector2 movingItemOriginPosition = new Vector2(pet.MovingItemOriginPositionX, pet.MovingItemOriginPositionY);
                // A pet still carrying items resumes its trip if some warehouse accepts them, with
                // the timer set to the straight-line distance from where the items were picked up.
                if (movingItems.Count > 0 && this.GetSystem<ConstructionSystem>().GetWarehouseConstruction(
                    movingItemOriginPosition, movingItems) != null)
                {
                    var container = this.GetSystem<ConstructionSystem>().GetWarehouseConstruction(movingItemOriginPosition, movingItems);
                    mMovingWorks.Enqueue((pet.ID, container.ID, Vector3.Distance(movingItemOriginPosition, new Vector3(container.PositionX, container.PositionY))));
                }
                else if(pet.CurrentMood < MoodThresholdOfPetGoSleep * pet.GetMoodMax() && constructionSystem.GetPetRevertConstruction() != null)
                {
                    // Example: with a go-sleep threshold of 0.2 and a maximum mood of 100, a pet
                    // below 20 mood is sent to the recovery building, which is then flagged
                    // occupied.
                    var container = constructionSystem.GetPetRevertConstruction();
                    container.HasOccupied = true;
                    mSleepings.Enqueue((pet.ID, container.ID));
                }
                else
                {
                    mIdleWorkers.Enqueue(pet.ID);
                }
            }
        }

        /// <summary>
        /// 监听农场的阶段完成事件，执行阶段完成后的物品生成
        /// </summary>
        public void RegisterSimulateEventHandle()
        {
            // The three handlers add farm work on status change, drop items on phase completion
            // and queue new farm-container items for carrying.
            TypeEventSystem.Global.Register<FarmPhaseCompleteEvent>(FarmPhaseCompleteEventHandle);
            TypeEventSystem.Global.Register<FarmPetStatusChangeEvent>(FarmPetStatusChangeEventHandle);
            TypeEventSystem.Global.Register<ContainerChangeEvent>(ContainerChangeEventHandle);
        }

        /// <summary>
        /// 模拟工人分配工作的更新
        /// 把等待工作的工人，分配工作给正在进行的工作，或者产生新的工作
        /// </summary>
        public void SimulateAssignmentProcessUpdate()
        {
            var constructionSystem = this.GetSystem<ConstructionSystem>();
            var petSystem = this.GetSystem<PetSystem>();
            var inventorySystem = this.GetSystem<InventorySystem>();

            // Pets on finished work are released; ToList copies the list because PetLeave changes
            // work.Pets during the loop. Each released pet then goes to sleep or to the idle
            // queue.
            foreach (var work in this.Works)
            {
                if (work.IsFinish)
                {
                    var workingPets = work.Pets.ToList();
                    foreach (var pet in workingPets)
                    {
                        work.PetLeave(pet);

                        petSystem.GetPetData(pet, out var petData);
                        var revertContainer = constructionSystem.GetPetRevertConstruction();
                        if (revertContainer != null && petData.CurrentMood < MoodThresholdOfPetGoSleep * petData.GetMoodMax())
                        {
                            revertContainer.HasOccupied = true;
                            mSleepings.Enqueue((pet, revertContainer.ID));
                        }
                        else
                        {
                            mIdleWorkers.Enqueue(pet);
                        }
                    }
                }
            }

            // During the pet-sleep time range no work is assigned; idle pets regenerate HP,
            // stamina and mood in place, each capped at its maximum, and are re-enqueued.
            if ((this.GetSystem<DateSystem>().TimeRange & TimeRange.PetSleep) != 0)
            {
                var size = mIdleWorkers.Count;
                for (int i = 0; i < size; i++)
                {
                    var pet = mIdleWorkers.Dequeue();
                    petSystem.GetPetData(pet, out var petData);
                    var attr_HP = petData.GetAttr_HP();
                    var attr_STM = petData.GetAttr_STM();
                    var maxMood = petData.GetMoodMax();
                    // HP and stamina gains are rounded to whole numbers each frame, while mood
                    // gains keep their fraction.
                    petData.CurrentHP += Mathf.RoundToInt(attr_HP * Pet_Revert_HP_PerSecond * Time.deltaTime);
                    if (petData.CurrentHP > attr_HP)
                    {
                        petData.CurrentHP = attr_HP;
                    }
                    petData.CurrentSTM += Mathf.RoundToInt(attr_STM * Pet_Revert_STM_PerSecond * Time.deltaTime);
                    if (petData.CurrentSTM > attr_STM)
                    {
                        petData.CurrentSTM = attr_STM;
                    }
                    petData.CurrentMood += maxMood * Pet_Revert_Mood_PerSecond * Time.deltaTime;
                    if (petData.CurrentMood > maxMood)
                    {
                        petData.CurrentMood = maxMood;
                    }
                    mIdleWorkers.Enqueue(petData.ID);
                }
            }
            else
            {
                List<(int, int)> movingItems = new List<(int, int)>();
                // Snapshot of the queue length so each pet idle at the start is handled once; pets
                // re-enqueued below are not revisited in this call.
                int piv = mIdleWorkers.Count;
                for (int i = 0; i < piv; i++)
                {
                    var pet = mIdleWorkers.Dequeue();
                    petSystem.GetPetData(pet, out var petData);

                    bool isFindWork = false;
                    movingItems.Clear();
                    for (int iMovingItemIndex = 0; iMovingItemIndex < petData.MovingItemIDs.Count; iMovingItemIndex++)
                    {
                        movingItems.Add((petData.MovingItemIDs[iMovingItemIndex], petData.MovingItemCounts[iMovingItemIndex]));
                    }

                    // Priority order: deliver carried items, sleep when mood is low, maybe use
                    // forage when lazy, otherwise pick up ground items or join matching work.
                    Vector2 movingItemOriginPosition = new Vector2(petData.MovingItemOriginPositionX, petData.MovingItemOriginPositionY);
                    if (movingItems.Count > 0 && this.GetSystem<ConstructionSystem>().GetWarehouseConstruction(
                        movingItemOriginPosition, movingItems) != null)
                    {
                        // Vector2.Distance takes the container position as a Vector3 converted to
                        // Vector2, so only X and Y count toward the trip timer.
                        var container = this.GetSystem<ConstructionSystem>().GetWarehouseConstruction(movingItemOriginPosition, movingItems);
                        mMovingWorks.Enqueue((pet, container.ID, Vector2.Distance(movingItemOriginPosition, new Vector3(container.PositionX, container.PositionY))));
                        isFindWork = true;
                    }
                    else if (constructionSystem.GetPetRevertConstruction() != null && petData.CurrentMood < MoodThresholdOfPetGoSleep * petData.GetMoodMax())
                    {
                        // The first recovery building returned is marked occupied and the pet is
                        // queued to sleep there.
                        var container = constructionSystem.GetPetRevertConstruction();
                        container.HasOccupied = true;
                        mSleepings.Enqueue((pet, container.ID));
                        isFindWork = true;
                    }
                    else if (this.GetSystem<ConstructionSystem>().GetForageContainers(Vector3.zero) != null && petData.CurrentMood < MoodThresholdOfPetBeLazy * petData.GetMoodMax() 
                        && UnityEngine.Random.value > petData.CurrentMood / petData.GetMoodMax())
                    {
                        // Reached when mood is below the lazy threshold and a random roll beats
                        // mood divided by its maximum. Example: mood 30 of 100 passes three times
                        // in ten. A forage item from each non-empty container that holds one is
                        // used on the pet.
                        var containers = this.GetSystem<ConstructionSystem>().GetForageContainers(Vector3.zero);
                        if (containers != null && containers.Count > 0)
                        {
                            foreach (var container in containers)
                            {
                                this.GetSystem<InventorySystem>().GetContainerInventory(container.ID, out var inventory);
                                if (inventory.Count <= 0) continue;
                                var targetItem = this.GetSystem<InventorySystem>().FindForageItem(inventory);
                                if (targetItem != null)
                                {
                                    Game.Interface.SendCommand<bool>(new Command_UseItem { Item = targetItem, Pet = petData });
                                }
                            }
                        }

                        // Using forage is not work, so the pet goes back to the idle queue.
                        isFindWork = false;
                    }
                    else
                    {
                        foreach (var skill in petData.ManageSkills)
                        {
                            // Pickup needs the Moving skill, empty hands and at least one queued
                            // ground item; otherwise this skill falls through to joining existing
                            // work.
                            if (skill.skillId == (int)ManageSkillType.Moving && petData.MovingItemCounts.Count <= 0 && this.mWaitMovingOnGroundItems.Count > 0)
                            {
                                var level = petData.ManageSkills.Find(d => d.skillId == (int)ManageSkillType.Moving).level;
                                // The skill level is one-based and indexes the per-level carrying
                                // capacity, so level 1 reads element 0.
                                var maxItemCount = this.GetModel<ConfigModel>().GetTable().TBManageSkill.DataMap[ManageSkillType.Moving].MovingLevelAndItemCount[level - 1];
                                var counterfoil = this.mWaitMovingOnGroundItems.Dequeue();
                                inventorySystem.GetInventory(FarmContainerID, counterfoil, out var inventoryItem);
                                petData.MovingItemIDs.Add(inventoryItem.ItemID);
                                // Example: a stack of 12 with a capacity of 5 gives the pet 5 and
                                // leaves 7, so the counterfoil is queued again for another pet.
                                petData.MovingItemCounts.Add(Mathf.Min(inventoryItem.Count, maxItemCount));
                                petData.MovingItemOriginPositionX = inventoryItem.PositionX;
                                petData.MovingItemOriginPositionY = inventoryItem.PositionY;
                                inventorySystem.ChangeItemCount(inventoryItem, -Mathf.Min(inventoryItem.Count, maxItemCount));
                                if (inventoryItem != null && inventoryItem.Count > 0)
                                    this.mWaitMovingOnGroundItems.Enqueue(counterfoil);
                                // Carrying does not count as found work; the pet rejoins the idle
                                // queue, and the next pass sees its items and queues the trip if a
                                // warehouse accepts them.
                                isFindWork = false;
                                break;
                            }

                            // Only the first skill with any eligible work is used; among eligible
                            // entries one is picked at random.
                            this.GetRelatedWorks((ManageSkillType)skill.skillId, skill.level, out var works);
                            if (works != null && works.Count > 0)
                            {
                                works[UnityEngine.Random.Range(0, works.Count)].PetJoin(petData.ID);
                                isFindWork = true;
                                break;
                            }
                        }
                    }

                    // Pets with no assignment are re-enqueued at the back so the others get a turn
                    // first.
                    if (!isFindWork)
                    {
                        mIdleWorkers.Enqueue(pet);
                    }
                }
            }

        }

        /// <summary>
        /// Rotates the moving queue exactly once, because the loop runs Count times and every
        /// dequeued entry is either finished or enqueued again.
        /// </summary>
        public void SimulateMovingItemUpdate()
        {
            var petSystem = this.GetSystem<PetSystem>();
            var inventorySystem = this.GetSystem<InventorySystem>();
            var constructionSystem = this.GetSystem<ConstructionSystem>();
            for (int i = mMovingWorks.Count - 1; i >= 0; i--)
            {
                var item = mMovingWorks.Dequeue();
                petSystem.GetPetData(item.petKey, out var petData);

                // Mood is drained only while above zero, at the working rate per second.
                if(petData.CurrentMood > 0)
                {
                    petData.CurrentMood -= this.PetExpendMoodWorking * Time.deltaTime;
                }

                // The timer falls at two units per second, so a trip of distance 6 takes 3
                // seconds.
                item.timer -= 2 * Time.deltaTime;
                if (item.timer < 0)
                {
                    // On arrival every carried item is sent to the warehouse at its position, then
                    // both parallel lists are emptied and the pet becomes idle.
                    constructionSystem.GetConstructionData(item.containerKey, out var constructionData);
                    for (int iMovingItemIndex = 0; iMovingItemIndex < petData.MovingItemIDs.Count; iMovingItemIndex++)
                    {
                        Game.Interface.SendCommand(new Command_AddInventoryIntoWarehouse
                        {
                            ItemID = petData.MovingItemIDs[iMovingItemIndex],
                            Count = petData.MovingItemCounts[iMovingItemIndex],
                            ContainerID = constructionData.ID,
                            PositionX = constructionData.PositionX,
                            PositionY = constructionData.PositionY
                        });
                    }
                    petData.MovingItemIDs.Clear();
                    petData.MovingItemCounts.Clear();
                    mIdleWorkers.Enqueue(item.petKey);
                }
                else
                {
                    mMovingWorks.Enqueue(item);
                }
            }
        }

        public void SimulateSleepingUpdate()
        {
            var petSystem = this.GetSystem<PetSystem>();
            var inventorySystem = this.GetSystem<InventorySystem>();
            var constructionSystem = this.GetSystem<ConstructionSystem>();
            // Rotates the sleeping queue once per call, adding regeneration per second to each pet
            // and capping every value at its maximum.
            for (int i = mSleepings.Count - 1; i >= 0; i--)
            {
                var item = mSleepings.Dequeue();
                petSystem.GetPetData(item.petKey, out var petData);

                var attr_HP = petData.GetAttr_HP();
                var attr_STM = petData.GetAttr_STM();
                petData.CurrentHP += Mathf.RoundToInt(attr_HP * Pet_Revert_HP_PerSecond * Time.deltaTime);
                if (petData.CurrentHP > attr_HP)
                {
                    petData.CurrentHP = attr_HP;
                }
                petData.CurrentSTM += Mathf.RoundToInt(attr_STM * Pet_Revert_STM_PerSecond * Time.deltaTime);
                if (petData.CurrentSTM > attr_STM)
                {
                    petData.CurrentSTM = attr_STM;
                }
                petData.CurrentMood += petData.GetMoodMax() * Pet_Revert_Mood_PerSecond * Time.deltaTime;
                if (petData.CurrentMood > petData.GetMoodMax())
                {
                    petData.CurrentMood = petData.GetMoodMax();
                }

                // A pet wakes only at full mood, freeing its building's HasOccupied flag; until
                // then it is re-enqueued.
                if(petData.CurrentMood >= petData.GetMoodMax())
                {
                    this.GetSystem<ConstructionSystem>().GetConstructionData(item.containerKey, out var constructionData);
                    constructionData.HasOccupied = false;
                    mIdleWorkers.Enqueue(petData.ID);
                }
                else
                {
                    mSleepings.Enqueue(item);
                }
            }
        }

        /// <summary>
        /// Walks each work's pet list backwards so RemoveAt keeps the remaining indices valid; keys
        /// with no pet data or a status other than WorkInBase are dropped.
        /// </summary>
        public void CleanUpInvalidPetData()
        {
            foreach (var work in this.Works)
            {
                for (int i = work.Pets.Count - 1; i >= 0; i--)
                {
                    this.GetSystem<PetSystem>().GetPetData(work.Pets[i], out var petData);
                    if(petData == null || petData.Status != (int)LocationStatus.WorkInBase)
                    {
                        work.Pets.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Empties every queue and the work list, and unregisters the same three handlers that
        /// RegisterSimulateEventHandle added.
        /// </summary>
        public void ClearSimulateWork()
        {
            this.Works.Clear();
            this.mIdleWorkers.Clear();
            this.mMovingWorks.Clear();
            this.mWaitMovingOnGroundItems.Clear();
            this.mWaitMovingOnPlaceItems.Clear();
            this.mSleepings.Clear();
            TypeEventSystem.Global.UnRegister<FarmPhaseCompleteEvent>(FarmPhaseCompleteEventHandle);
            TypeEventSystem.Global.UnRegister<FarmPetStatusChangeEvent>(FarmPetStatusChangeEventHandle);
            TypeEventSystem.Global.UnRegister<ContainerChangeEvent>(ContainerChangeEventHandle);
        }

        /// <summary>
        /// Clears only the work list; the queues and event registrations are left as they are.
        /// </summary>
        public void CleanAllWork()
        {
            this.Works.Clear();
        }
        #endregion

        /// <summary>
        /// A work is eligible when its skill matches, its required level is at most the pet's level
        /// and it still has room below MaxWorkerCount.
        /// </summary>
        public void GetRelatedWorks(ManageSkillType manageSkill, int skillLevel, out List<Work> works)
        {
            works = this.Works.FindAll(d => d.ManageSkill == manageSkill && d.NeedSkillLevel <= skillLevel && d.Pets.Count < d.MaxWorkerCount);
        }

        /// <summary>
        /// Fills the given work, starts it with an empty pet list, reads the three mood values from
        /// config on every call and appends it to Works.
        /// </summary>
        public void AddWork(string keyName, ManageSkillType manageSkill, int needSkillLevel,
            Func<float, bool> workAction, List<Vector3> workInPositions, int maxWorkerCount, ref Work work)
        {
            work.KeyName = keyName;
            work.ManageSkill = manageSkill;
            work.NeedSkillLevel = needSkillLevel;
            work.WorkAction = workAction;
            work.WorkInPositions = workInPositions;
            work.Pets = new List<string>();
            work.MaxWorkerCount = maxWorkerCount;
            work.PetExpendMoodWorking = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Pet_Expend_Mood_Working"].Value);
            work.MoodThresholdOfPetBeLazy = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Mood_Threshold_Of_Pet_Be_Lazy"].Value);
            work.MoodThresholdOfPetGoSleep = float.Parse(this.GetModel<ConfigModel>().GetTable().TBCommon.DataMap["Mood_Threshold_Of_Pet_Go_Sleep"].Value);

            this.Works.Add(work);
        }

        /// <summary>
        /// Phase-completion items spawn in the farm scene container at the event's position, with
        /// stackable items split into random piles.
        /// </summary>
        public void FarmPhaseCompleteEventHandle(FarmPhaseCompleteEvent eventData)
        {
            foreach (var item in eventData.Items)
            {
                var (itemID, count) = item;
                var itemPosition = eventData.ItemPosition;
                var itemData = this.GetModel<ConfigModel>().GetTable().TbItem.DataList.Find(d => d.Id == itemID);
                if (itemData.StackAllowed)
                {
                    do
                    {
                        // The integer overload of Random.Range excludes its upper bound; example:
                        // 10 items with a stack limit of 5 become piles of 1 to 4 each until none
                        // are left.
                        var everyItemCount = UnityEngine.Random.Range(1, Mathf.Min(count, itemData.MaxStackCount));
                        count -= everyItemCount;
                        Game.Interface.SendCommand(new Command_AddInventoryIntoScene
                        {
                            ItemID = itemID,
                            Count = everyItemCount,
                            PositionX = itemPosition.x,
                            PositionY = itemPosition.y,
                            SceneContainerID = this.FarmContainerID,
                        });
                    } while (count > 0);
                    continue;
                }

                // Non-stackable items spawn one per command.
                for (int i = 0; i < count; i++)
                {
                    Game.Interface.SendCommand(new Command_AddInventoryIntoScene
                    {
                        ItemID = itemID,
                        Count = 1,
                        PositionX = itemPosition.x,
                        PositionY = itemPosition.y,
                        SceneContainerID = this.FarmContainerID,
                    });
                }
            }
        }

        /// <summary>
        /// Adds a work entry for the farm named in the event unless its countdown is still running;
        /// unlike the entry built in RegisterSimulateWork, its predicate has no forage step.
        /// </summary>
        public void FarmPetStatusChangeEventHandle(FarmPetStatusChangeEvent eventData)
        {
            var farmData = this.GetModel<PlayerModel>().FarmDatas[eventData.FarmPetId];
            if (farmData.CountdownTime > 0) return;

            cfg.pet.ManageSkill skillInfo = farmData.GetNeedManageSkillInfo();
            Work newWork = new Work();
            AddWork(eventData.FarmPetId, skillInfo.ManageSkillType, 1, (deltaTimer) =>
            {
                if (farmData.CurrentWorkLoad >= farmData.TargetWorkLoad)
                    return true;

                farmData.UpProgress(deltaTimer);
                return false;
            }, null, farmData.GetInfoData().MaxWorkerCount, ref newWork);
        }

        public void ContainerChangeEventHandle(ContainerChangeEvent eventData)
        {
            // Only positive additions of a present item to the farm container are queued for
            // carrying.
            if (eventData.ContainerID == FarmContainerID && eventData.Count > 0 && eventData.ItemData != null)
            {
                mWaitMovingOnGroundItems.Enqueue(eventData.ItemData.Counterfoil);
            }
        }
        #region Mining

        /// <summary>
        /// Mining work advances until stored items reach MaxItemStorageCount; then the items are
        /// dumped into the scene and the predicate returns true.
        /// </summary>
        public void AddNewMiningWork(MiningData miningData)
        {
            Work newWork = new Work();
            AddWork(miningData.Key, miningData.GetInfoData().ManageSkillType, 1, (deltaTimer) =>
            {
                if (miningData.GetAllItemCount() >= miningData.GetInfoData().MaxItemStorageCount)
                {
                    MiningPlaceItemOverflow(miningData);
                    return true;
                }

                miningData.UpProgress(deltaTimer);
                return false;
            }, null, miningData.GetInfoData().MaxWorkerCount, ref newWork);
        }

        public void MiningPlaceItemOverflow(MiningData miningData)
        {
            this.GetSystem<ConstructionSystem>().GetConstructionData(miningData.Key, out var constructionData);
            Vector3 itemPosition = new Vector3(constructionData.PositionX, constructionData.PositionY);
            // Empties the mining storage; the third tuple value is not used here.
            var randomItems = miningData.TakeAllItem();

            foreach (var item in randomItems)
            {
                var (itemID, count, random) = item;
                var itemCreatePosition = itemPosition;
                var itemData = this.GetModel<ConfigModel>().GetTable().TbItem.DataList.Find(d => d.Id == itemID);
                if (itemData.StackAllowed)
                {
                    do
                    {
                        var everyItemCount = UnityEngine.Random.Range(1, Mathf.Min(count, itemData.MaxStackCount));
                        count -= everyItemCount;
                        Game.Interface.SendCommand(new Command_AddInventoryIntoScene
                        {
                            PositionX = itemCreatePosition.x,
                            PositionY = itemCreatePosition.y,
                            ItemID = itemID,
                            Count = everyItemCount,
                            SceneContainerID = this.FarmContainerID,
                        });
                    } while (count > 0);
                    continue;
                }

                for (int i = 0; i < count; i++)
                {
                    Game.Interface.SendCommand(new Command_AddInventoryIntoScene
                    {
                        PositionX = itemCreatePosition.x,
                        PositionY = itemCreatePosition.y,
                        ItemID = itemID,
                        Count = 1,
                        SceneContainerID = this.FarmContainerID,
                    });
                }
            }

            // The work that triggered the overflow returns true right after this call, so a fresh
            // work entry takes over mining for the same key.
            AddNewMiningWork(miningData);
        }

        #endregion

        #region Decoration 

        /// <summary>
        /// Decoration rolls happen every 36 game-time seconds, and each configured rate is spread
        /// over the 100 checks that fit in 3600 seconds.
        /// </summary>
        public void InitSimulateDecoration()
        {
            var playerModel = this.GetModel<PlayerModel>();
            mDecorationTimer = 0;
            mProductionItemCheckInterval = 36;
            mDate_TimeScale = this.GetSystem<DateSystem>().TimeScale;
            mDecorationProductionItems = new List<(int ItemID, float CreateRate, Vector2 ItemCreatePosition)>();

            foreach (var decoration in playerModel.mDecorationDatas)
            {
                if (decoration.GetDecorationInfoData().ProductionConfigs.Count > 0)
                {
                    foreach (var config in decoration.GetDecorationInfoData().ProductionConfigs)
                    {
                        // Example: a rate of 0.5 gives 0.5 divided by 100, so 0.005 chance per
                        // check.
                        mDecorationProductionItems.Add((config.ItemId, config.Rate / (3600 / mProductionItemCheckInterval),
                            new Vector2(decoration.PositionX, decoration.PositionY)));
                    }
                }
            }
        }

        public void SimulateDecorationUpdate()
        {
            // Game time is real delta times the DateSystem time scale cached at init, so later
            // scale changes are not seen here.
            mDecorationTimer += UnityEngine.Time.deltaTime * mDate_TimeScale;
            if(mDecorationTimer >= mProductionItemCheckInterval)
            {
                // The timer resets to zero instead of subtracting the interval, so overshoot past
                // 36 is discarded.
                mDecorationTimer = 0;
                var inventorySystem = this.GetSystem<InventorySystem>();
                var sceneSystem = this.GetSystem<SceneSystem>();
                foreach (var item in mDecorationProductionItems)
                {
                    var config = item;
                    // Each entry rolls independently and, on success, spawns one item at its
                    // decoration's position in the farm scene container.
                    if(UnityEngine.Random.Range(0f, 1f) < config.CreateRate)
                    {
                        Game.Interface.SendCommand(new Command_AddInventoryIntoScene
                        {
                            PositionX = config.ItemCreatePosition.x,
                            PositionY = config.ItemCreatePosition.y,
                            ItemID = config.ItemID,
                            Count = 1,
                            SceneContainerID = this.FarmContainerID,
                        });
                    }
                }
            }
        }

        public void ClearSimulateDecoration()
        {
            mDecorationProductionItems.Clear();
        }

        #endregion
    }
}
