/*
 * Drives the quest lifecycle from global events. OnInit subscribes handlers that reduce each
 * gameplay event to an (objective type, target key, amount) call to UpdateObjective.
 * UpdateObjective changes the matching objectives of quests in PlayerModel.QuestDatas and
 * re-evaluates each quest through CheckCompletion. AcceptQuest checks CanAcceptQuest's config
 * prerequisites, seeds the counts it can read from current state, grants pre-rewards and announces
 * the quest. TurnInQuest consumes collected items, grants rewards and records quest locks. Each
 * new day rebuilds DailyQuestPool from NPCs with enough feel and drops every daily quest instance,
 * and accepting a daily removes it from the pool.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using UnityEngine;

using QFramework;

using cfg.quest;



using cfg.npc;



namespace Torvibex

{

    /// <summary>
    /// Keeps no state of its own; quest progress lives in PlayerModel and quest definitions in
    /// ConfigModel's tables.
    /// </summary>
    public class QuestSystem : AbstractSystem

    {

        #region 核心逻辑



        /// <summary>
        /// Each gameplay subscription feeds UpdateObjective; the QuestUpdateEvent subscription
        /// listens to this system's own announcements to prune the daily pool.
        /// </summary>
        protected override void OnInit()

        {


            TypeEventSystem.Global.Register<ContainerChangeEvent>(ContainerChangeEventHandle);


            TypeEventSystem.Global.Register<ConstructionBuildEvent>(ConstructionBuildEventHandle);


            TypeEventSystem.Global.Register<ProductionCompletedEvent>(ProductionCompletedEventHandle);


            TypeEventSystem.Global.Register<GetPetEvent>(GetPetEventHandle);


            TypeEventSystem.Global.Register<AddFarmPetEvent>(AddFarmPetEventHandle);


            TypeEventSystem.Global.Register<InteractTriggerEvent>(InteractTriggerEventHandle);


            TypeEventSystem.Global.Register<BattleEndEvent>(BattleEndEventHandle);


            TypeEventSystem.Global.Register<PetJoinWorkEvent>(PetJoinWorkEventHandle);


            TypeEventSystem.Global.Register<GiveGiftEvent>(GiveGiftEventHandle);


            TypeEventSystem.Global.Register<CollectionBrokenEvent>(CollectionBrokenEventHandle);


            TypeEventSystem.Global.Register<UseItemEvent>(UseItemEventHandle);


            TypeEventSystem.Global.Register<SpecifiedBehaviorEvent>(SpecifiedBehaviorEventHandle);


            TypeEventSystem.Global.Register<UIDialoguePanelEvent_EndDialogue>(UIDialoguePanelEvent_EndDialogueHandle);

            TypeEventSystem.Global.Register<GameStateChangedEvent>(GameStateStateChangedEventHandle);


            TypeEventSystem.Global.Register<NewDayChangeEvent>(NewDayChangeEventHandle);


            TypeEventSystem.Global.Register<QuestUpdateEvent>(QuestUpdateEventHandle);


        }



        private void ContainerChangeEventHandle(ContainerChangeEvent eventData)
        {

            // Only bag and shortcut-bar changes count, matching the two containers the Collect
            // objective recounts.
            if (eventData.ContainerID != ConfigModel.ContainerDataID_ShortcutBar && eventData.ContainerID != ConfigModel.ContainerDataID_Bag)

                return;



            // The count passed here does not drive Collect progress, because UpdateObjective
            // recounts the item across both containers, so removals lower progress too.
            UpdateObjective((int)ObjectiveType.Collect, eventData.ItemData.ItemID.ToString(), eventData.Count);


        }

        private void ConstructionBuildEventHandle(ConstructionBuildEvent eventData)
        {

            UpdateObjective((int)ObjectiveType.Build, eventData.ConstructionConfigID.ToString(), 1);


        }

        private void ProductionCompletedEventHandle(ProductionCompletedEvent eventData)
        {

            UpdateObjective((int)ObjectiveType.Craft, eventData.ItemID.ToString(), eventData.Count);


        }


        private void GetPetEventHandle(GetPetEvent eventData)
        {

            UpdateObjective((int)ObjectiveType.Capture, eventData.PetID.ToString(), 1);


        }

        private void AddFarmPetEventHandle(AddFarmPetEvent eventData)
        {

            UpdateObjective((int)ObjectiveType.Plant, eventData.PetConfigID.ToString(), 1);


        }


        private void InteractTriggerEventHandle(InteractTriggerEvent eventData)
        {
            // The interaction key is used verbatim as the target, so it must equal the objective's
            // TargetID string exactly.
            UpdateObjective((int)ObjectiveType.Interact, eventData.Key, 1);


        }


        // ========= 战斗结束 =========


        private void BattleEndEventHandle(BattleEndEvent eventData)
        {

            // The battle state travels as the amount; BattleWin turns it into 1 for a win and 0
            // otherwise, so a later loss against the same encounter clears earlier progress.
            UpdateObjective((int)ObjectiveType.BattleWin, eventData.EnemyEncounterID.ToString(), (int)eventData.BattleState);


            // Battle objectives count participation: any outcome sets them to 1.
            UpdateObjective((int)ObjectiveType.Battle, eventData.EnemyEncounterID.ToString(), (int)eventData.BattleState);


        }

        private void PetJoinWorkEventHandle(PetJoinWorkEvent eventData)
        {


            // The target is the string form of eventData.Type, so quest configs must store that
            // same text.
            UpdateObjective((int)ObjectiveType.PetJoinWork, eventData.Type.ToString(), 1);


        }


        private void GiveGiftEventHandle(GiveGiftEvent eventData)
        {


            UpdateObjective((int)ObjectiveType.GiveGift, eventData.ItemID.ToString(), eventData.Count);


        }


        private void CollectionBrokenEventHandle(CollectionBrokenEvent eventData)
        {


            UpdateObjective((int)ObjectiveType.Clear, eventData.ConfigID.ToString(), 1);


        }



        private void UseItemEventHandle(UseItemEvent eventData)
        {

            UpdateObjective((int)ObjectiveType.UseItem, eventData.ItemID.ToString(), 1);


        }


        private void SpecifiedBehaviorEventHandle(SpecifiedBehaviorEvent eventData)
        {

            UpdateObjective((int)ObjectiveType.SpecifiedBehavior, eventData.Key.ToString(), 1);


        }

        private void UIDialoguePanelEvent_EndDialogueHandle(UIDialoguePanelEvent_EndDialogue eventData)
        {

            // Dialogue endings share the SpecifiedBehavior type but are keyed as Dialogue_ plus
            // the ID, e.g. dialogue 12 gives target Dialogue_12.
            UpdateObjective((int)ObjectiveType.SpecifiedBehavior, $"Dialogue_{eventData.DialogueID}", 1);


        }

        private void GameStateStateChangedEventHandle(GameStateChangedEvent eventData)
        {

            // Only the plot-sequence flag is acted on; other flag changes are ignored.
            switch (eventData.Flag)
            {

                case ConfigModel.Flag_PlayerModel_PlotSequenceRecord:
                    // Strips the flag name and underscore so the target is the bare record key,
                    // e.g. the flag name followed by _7 yields 7.
                    var key = eventData.Key.Replace($"{ConfigModel.Flag_PlayerModel_PlotSequenceRecord}_", "");
                    UpdateObjective((int)ObjectiveType.PlotSequenceRecord, key, 1);
                    break;
            }


        }


        // ========= 玩家激活任务 =========


        public void AcceptQuest(int configID, int npcID, bool forceActivation = false)
        {

            // With forceActivation the lock record and prerequisites are skipped; npcID is stored
            // so a daily turn-in can raise that NPC's feel.
            var playerModel = this.GetModel<PlayerModel>();


            if (forceActivation || CanAcceptQuest(configID)) // 检查是否可以接受任务

            {

                var questData = new QuestData();

                questData.ConfigID = configID;

                questData.NpcID = npcID;

                // Builds the objective list from config; the loop below then overwrites starting
                // counts for objectives whose progress can be read from the current world.
                questData.InitQuestObjective();

                foreach (var objective in questData.Objectives)

                {

                    // Types without a case here keep the value InitQuestObjective gave them and
                    // advance only through later events.
                    switch ((ObjectiveType)(objective.Type))

                    {

                        case ObjectiveType.Collect:

                            {

                                List<string> containerIDs = new List<string>();

                                containerIDs.Add(ConfigModel.ContainerDataID_Bag);

                                containerIDs.Add(ConfigModel.ContainerDataID_ShortcutBar);

                                // Counts the item in bag and shortcut bar, the same containers
                                // TurnInQuest later draws from.
                                var value = this.SendQuery(new Query_InventoryCount() { ItemID = int.Parse(objective.TargetID), ContainerIDs = containerIDs });

                                // Capped at RequiredAmount, e.g. 7 held with 5 required gives 5.
                                value = Mathf.Min(value, objective.RequiredAmount);

                                objective.CurrentAmount = value;


                                break;
                            }

                        case ObjectiveType.Build:
                            {

                                var value = this.SendQuery(new Query_ConstructionCount() { ConstructionConfigID = int.Parse(objective.TargetID) });

                                value = Mathf.Min(value, objective.RequiredAmount);

                                objective.CurrentAmount = value;


                                break;
                            }

                        case ObjectiveType.Craft:
                            {

                                // Unlike Collect, this query passes no container list.
                                var value = this.SendQuery(new Query_InventoryCount() { ItemID = int.Parse(objective.TargetID) });

                                value = Mathf.Min(value, objective.RequiredAmount);

                                objective.CurrentAmount = value;


                                break;
                            }

                        case ObjectiveType.Plant:
                            {

                                var value = this.SendQuery(new Query_FarmPetCount() { PetID = int.Parse(objective.TargetID) });

                                value = Mathf.Min(value, objective.RequiredAmount);

                                objective.CurrentAmount = value;


                                break;
                            }

                        case ObjectiveType.Capture:
                            {

                                var value = this.SendQuery(new Query_PetCount() { PetID = int.Parse(objective.TargetID) });

                                value = Mathf.Min(value, objective.RequiredAmount);

                                objective.CurrentAmount = value;


                                break;
                            }

                        case ObjectiveType.BattleWin:
                            break;

                        case ObjectiveType.PetJoinWork:
                            break;

                        case ObjectiveType.GiveGift:
                            break;

                        case ObjectiveType.Clear:
                            break;

                        case ObjectiveType.UseItem:
                            break;

                        case ObjectiveType.SpecifiedBehavior:
                            break;

                    }

                }

                // Added before the event is sent so listeners reading QuestDatas already see it.
                playerModel.QuestDatas.Add(questData);


                var questInfo = questData.GetInfoData();

                // PrevRewards are granted at acceptance, separately from the Rewards given at
                // turn-in.
                foreach (var rewardID in questInfo.PrevRewards)

                {

                    this.SendCommand(new Command_GetReward() { RewardID = rewardID });


                }

                // IsNew lets QuestUpdateEventHandle remove an accepted daily from DailyQuestPool.
                // CheckCompletion then sets the status and sends a second, non-new update, so a
                // quest whose seeded counts already meet every requirement becomes ReadyToTurnIn
                // at once.
                TypeEventSystem.Global.Send(new QuestUpdateEvent() { Data = questData, IsNew = true });

                //更新状态检查

                CheckCompletion(questData);

            }


        }



        // ========= 放弃任务 =========


        public void AbandonQuest(int configID)

        {

            var playerModel = this.GetModel<PlayerModel>();



            // Removes every entry with this config ID, not a single instance; no QuestUpdateEvent
            // is sent and PrevRewards stay granted.
            int index = playerModel.QuestDatas.FindIndex(d => d.ConfigID == configID);

            if (index != -1)

                playerModel.QuestDatas.RemoveAll(d => d.ConfigID == configID);

        }



        // ========= 检查是否满足前置条件 =========


        public bool CanAcceptQuest(int configID)

        {

            var playerModel = this.GetModel<PlayerModel>();



            var configModel = this.GetModel<ConfigModel>();


            // Configs recorded here when another quest is turned in never pass; only
            // forceActivation in AcceptQuest bypasses this.
            if (playerModel.QuestAcceptLockRecord.Contains(configID))

                return false;



            // The map is indexed directly, so configID must exist in TbQuest.
            Quest quest = configModel.GetTable().TbQuest.DataMap[configID];


            // Prerequisites are combined with AND: each entry overwrites flag and the loop stops
            // at the first false, so an empty list accepts, and an entry of a type without a case
            // keeps the previous entry's result.
            bool flag = true;

            foreach (var prev in quest.Prerequisites)

            {
                // RequiredStr is a '='-separated list whose meaning depends on the type, e.g.
                // 1001=2 for TargetQuestStatus means quest 1001 with status 2.
                string[] split = prev.RequiredStr.Split('=');
                switch (prev.PrerequisiteType)

                {


                    case PrerequisiteType.TargetQuestStatus:


                        // Holds when any QuestDatas entry has that config ID and status number;
                        // turned-in quests stay in the list, so they can satisfy this.
                        flag = playerModel.QuestDatas.FindIndex(d => d.ConfigID == int.Parse(split[0]) && d.Status == int.Parse(split[1])) != -1;



                        break;

                    case PrerequisiteType.CraftUnLockStatus:

                        {


                            // Reads a bool flag keyed by the craft lock name and ID; the check
                            // holds when that bool equals the second field read as 1 for true and
                            // anything else for false.
                            var isLocked = this.SendQuery(new Query_GetGameStateFlag<bool>() { Key = $"{ConfigModel.Flag_PlayerModel_CraftLock}_{int.Parse(split[0])}" });


                            flag = isLocked == (int.Parse(split[1]) == 1);

                            break;
                        }

                    case PrerequisiteType.CraftUnLockCount:
                        {


                            var count = this.SendQuery(new Query_GetGameStateFlag<int>() { Key = $"{ConfigModel.Flag_PlayerModel_CraftLock_Count}" });


                            // Holds when the stored count is at least the first field.
                            flag = count >= int.Parse(split[0]);

                            break;
                        }



                    case PrerequisiteType.ItemUnlockStatus:


                        // Same scheme as the craft case, using the item lock flag.
                        var isLocked2 = this.SendQuery(new Query_GetGameStateFlag<bool>() { Key = $"{ConfigModel.Flag_PlayerModel_ItemLock}_{int.Parse(split[0])}" });


                        flag = isLocked2 == (int.Parse(split[1]) == 1);


                        break;



                    case PrerequisiteType.NpcFeelValueGreaterThan:


                        // Format is npcID=value, and the comparison is inclusive: a feel of 30
                        // against 30 passes.
                        flag = this.SendQuery(new Query_GetGameStateFlag<int>() { Key = $"{ConfigModel.Flag_PlayerModel_NpcFeel}_{int.Parse(split[0])}" }) >= int.Parse(split[1]);


                        break;


                    case PrerequisiteType.CarryTorvibex_AnySpecifiedType:
                        {
                            var petSystem = this.GetSystem<PetSystem>();

                            // Only pets currently with the player are considered; with none, the
                            // check fails.
                            petSystem.GetAllPetData(LocationStatus.WithPlayer, "", "", out List<PetData> dataList);

                            if (dataList != null && dataList.Count > 0)
                            {

                                List<cfg.pet.Element> allTypes = new List<cfg.pet.Element>();

                                foreach (var petData in dataList)
                                {

                                    petData.GetElement(out List<cfg.pet.Element> temp);

                                    allTypes.AddRange(temp);

                                }


                                List<cfg.pet.Element> matchTypes = new List<cfg.pet.Element>();

                                foreach (var str in split)
                                {

                                    // Every field of RequiredStr is an element name; a name not in
                                    // the enum makes Enum.Parse throw.
                                    matchTypes.Add(Enum.Parse<cfg.pet.Element>(str));

                                }

                                // Holds if any carried pet has at least one listed element.
                                flag = allTypes.Intersect(matchTypes).Any();

                            }

                            else
                            {

                                flag = false;

                            }





                            break;
                        }



                    case PrerequisiteType.CarryItem_AnySpecifiedID:
                        {

                            int value = 0;

                            foreach (var itemID in split)
                            {

                                // Counts are summed over all listed IDs, so holding any one listed
                                // item is enough, e.g. 0 of the first and 3 of the second gives 3.
                                value += this.GetSystem<InventorySystem>().GetInventoryCount(int.Parse(itemID));




                            }



                            if (value > 0)
                            {

                                flag = true;


                            }

                            else

                            {

                                flag = false;


                            }



                            break;

                        }



                    case PrerequisiteType.EnoughScoreValue:
                        {

                            var value = this.GetSystem<ScoreSystem>().CurrentScore;



                            // The whole RequiredStr is the threshold here, not a split field; a
                            // score equal to it passes.
                            flag = int.Parse(prev.RequiredStr) <= value;


                            break;
                        }



                    case PrerequisiteType.EnoughGameTime:
                        {

                            var value = this.GetSystem<DateSystem>().GameTime;



                            // Same inclusive check against DateSystem.GameTime.
                            flag = int.Parse(prev.RequiredStr) <= value;



                            break;
                        }



                    case PrerequisiteType.EnemyEncounterStatus:
                        {

                            // The encounter ID goes into the key as written, unparsed, and the
                            // stored int must equal the second field exactly.
                            flag = this.SendQuery(new Query_GetGameStateFlag<int>() { Key = $"{ConfigModel.Flag_PlayerModel_EnemyEncounterRecord}_{split[0]}" }) == int.Parse(split[1]);



                            break;
                        }

                }



                if (!flag)
                    break;


            }



            return flag;


        }



        // ========= 事件触发进度更新 =========


        public void UpdateObjective(int type, string targetID, int amount)

        {

            // Applies one progress report to every matching objective of every Active or
            // ReadyToTurnIn quest; type and TargetID string must both match exactly.
            var playerModel = this.GetModel<PlayerModel>();



            foreach (var questData in playerModel.QuestDatas)

            {

                // ReadyToTurnIn quests are still updated, so a drop below a requirement can return
                // them to Active through CheckCompletion.
                if (questData.Status != (int)QuestStatus.Active && questData.Status != (int)QuestStatus.ReadyToTurnIn)

                    continue; // 只更新 Active/Completed 状态任务



                foreach (var obj in questData.Objectives)

                {

                    if (obj.Type == type && obj.TargetID == targetID)

                    {

                        // 增加当前数量，但不超过 RequiredAmount

                        switch ((ObjectiveType)(obj.Type))

                        {

                            case ObjectiveType.Collect:
                                {

                                    List<string> containerIDs = new List<string>();

                                    containerIDs.Add(ConfigModel.ContainerDataID_Bag);

                                    containerIDs.Add(ConfigModel.ContainerDataID_ShortcutBar);

                                    // Collect ignores amount and mirrors current stock, capped at
                                    // RequiredAmount, so using or selling the item lowers
                                    // progress.
                                    var value = this.SendQuery(new Query_InventoryCount() { ItemID = int.Parse(obj.TargetID), ContainerIDs = containerIDs });

                                    value = Mathf.Min(value, obj.RequiredAmount);

                                    obj.CurrentAmount = value;


                                    break;
                                }

                            case ObjectiveType.Build:

                            case ObjectiveType.Craft:

                            case ObjectiveType.Plant:

                            case ObjectiveType.Interact:

                            case ObjectiveType.Capture:

                            case ObjectiveType.PetJoinWork:

                            case ObjectiveType.GiveGift:

                            case ObjectiveType.Clear:

                            case ObjectiveType.UseItem:

                            case ObjectiveType.SpecifiedBehavior:

                            case ObjectiveType.PlotSequenceRecord:

                                // Accumulating types add amount and clamp to 0..RequiredAmount,
                                // e.g. 4 + 3 with 5 required gives 5; a negative amount lowers it
                                // but never below 0.
                                obj.CurrentAmount = Mathf.Clamp(obj.CurrentAmount + amount, 0, obj.RequiredAmount);

                                break;



                            //以下为无需累加

                            case ObjectiveType.BattleWin:

                                // Here amount carries the BattleState, so each battle replaces the
                                // result instead of adding to it.
                                obj.CurrentAmount = amount == (int)BattleState.Win ? 1 : 0;

                                break;

                            case ObjectiveType.Battle:

                                obj.CurrentAmount = 1;

                                break;

                        }







                        // Runs once per matching objective, so a quest with two matching
                        // objectives sends two updates; objectives of a type with no case above
                        // still trigger it.
                        CheckCompletion(questData);


                    }


                }


            }

        }



        // ========= 检查任务完成 =========


        private void CheckCompletion(QuestData quest)

        {

            // Status follows the objectives both ways: ReadyToTurnIn when every objective meets
            // its requirement, Active otherwise. A quest with no objectives counts as ready, and
            // the update event is sent whether or not the status changed.
            bool flag = true;


            foreach (var obj in quest.Objectives)

            {

                if (obj.CurrentAmount < obj.RequiredAmount)

                {

                    flag = false;


                    break;


                }


            }


            if (flag)
            {

                quest.Status = (int)QuestStatus.ReadyToTurnIn;


            }

            else
            {

                quest.Status = (int)QuestStatus.Active;


            }

            TypeEventSystem.Global.Send(new QuestUpdateEvent() { Data = quest });


        }

        // ========= 发放奖励 =========


        public void TurnInQuest(string questID)

        {

            var playerModel = this.GetModel<PlayerModel>();



            // Looks up by instance ID, not config ID, and does nothing unless that instance is
            // ReadyToTurnIn.
            int index = playerModel.QuestDatas.FindIndex(d => d.ID == questID);



            if (index != -1 && playerModel.QuestDatas[index].Status == (int)QuestStatus.ReadyToTurnIn)

            {


                var questData = playerModel.QuestDatas[index];

                var questInfo = questData.GetInfoData();

                // From now on CanAcceptQuest refuses these config IDs.
                foreach (var lockQuest in questInfo.LockQuest)

                    playerModel.QuestAcceptLockRecord.Add(lockQuest);

                foreach (var objective in questData.Objectives)

                {

                    switch ((ObjectiveType)(objective.Type))

                    {

                        case ObjectiveType.Collect:
                            {


                                List<string> containerIDs = new List<string>();

                                containerIDs.Add(ConfigModel.ContainerDataID_Bag);

                                containerIDs.Add(ConfigModel.ContainerDataID_ShortcutBar);

                                // Consumes the required count, not the held count, from bag and
                                // shortcut bar.
                                this.SendCommand(new Command_ExpendItem() { ItemID = int.Parse(objective.TargetID), Count = objective.RequiredAmount, ContainerIDs = containerIDs });


                                break;

                            }

                        case ObjectiveType.Build:
                            // 建造类任务无需担心，建筑会一直存在


                            break;

                        case ObjectiveType.Craft:
                            break;

                        case ObjectiveType.Plant:
                            break;

                        case ObjectiveType.Interact:
                            break;

                        case ObjectiveType.Capture:
                            break;

                        case ObjectiveType.BattleWin:
                            break;

                        case ObjectiveType.PetJoinWork:
                            break;

                        case ObjectiveType.GiveGift:
                            break;

                        case ObjectiveType.Clear:
                            break;

                        case ObjectiveType.UseItem:
                            break;

                        case ObjectiveType.SpecifiedBehavior:
                            break;

                    }

                }

                foreach (var rewardID in questInfo.Rewards)

                {

                    this.SendCommand(new Command_GetReward() { RewardID = rewardID });


                }

                // Daily quests also raise the giver NPC's feel by 5, using the NpcID saved at
                // acceptance.
                if (questInfo.Type == QuestType.Daily)
                {

                    var npcID = questData.NpcID;

                    this.SendCommand(new Command_ModifyNpcFeelValue() { NpcID = npcID, Value = 5 });


                }

                // Turned quests stay in QuestDatas for TargetQuestStatus checks but are skipped by
                // UpdateObjective.
                questData.Status = (int)QuestStatus.Turned;
                TypeEventSystem.Global.Send(new QuestUpdateEvent() { Data = questData });

            }


        }


        private void NewDayChangeEventHandle(NewDayChangeEvent e)

        {

            var playerModel = this.GetModel<PlayerModel>();

            // Candidates are NPC IDs from the gift table whose Query_NpcFeel Item2 is at least 1,
            // shuffled by a random sort key and cut to DailyQuest_Count.
            var configModel = this.GetModel<ConfigModel>();



            // 1. 清空旧的日常任务池

            playerModel.DailyQuestPool.Clear();



            // 2. 获取候选 NPC

            var candidates = configModel.GetTable().TBNpcGift.DataList

                .Select(g => g.Id)

                .ToList()

                .Where(id => this.SendQuery(new Query_NpcFeel() { NpcID = id }).Item2 >= 1)

                .ToList()

                .OrderBy(_ => UnityEngine.Random.value) // 随机排序

                .Take(ConfigModel.DailyQuest_Count)              // 取前若干个

                .ToList();



            // 3. 生成日常任务

            if (candidates.Count > 0)

            {

                // Each candidate NPC gets an independently chosen random daily config, so
                // different NPCs can get the same one.
                var dailies = configModel.GetTable().TbQuest.DataList.Where(q => q.Type == QuestType.Daily).ToList();

                for (int i = 0; i < candidates.Count; i++)

                {

                    var questInfo = dailies[UnityEngine.Random.Range(0, dailies.Count)];

                    var dq = new DailyQuestData();

                    dq.QuestConfigID = questInfo.Id;

                    dq.NpcID = candidates[i];

                    playerModel.DailyQuestPool.Add(dq);



                }

            }



            // 清理已过期的日常任务实例

            for (int i = playerModel.QuestDatas.Count - 1; i >= 0; i--)

            {

                // Walks backwards so RemoveAt does not shift unvisited entries; every daily
                // instance goes whatever its status, while entries whose config is missing stay.
                var data = playerModel.QuestDatas[i];

                var cfgData = configModel.GetTable().TbQuest.GetOrDefault(data.ConfigID);

                if (cfgData != null && cfgData.Type == QuestType.Daily)

                {

                    playerModel.QuestDatas.RemoveAt(i);

                }

            }

        }


        // 任务更新事件回调

        private void QuestUpdateEventHandle(QuestUpdateEvent e)
        {
            // 如果是新接取的任务，则将其从 DailyQuestPool 中移除
            if (e.IsNew)
            {
                // Only updates flagged IsNew matter, and only for daily configs.
                var questInfo = this.GetModel<ConfigModel>().GetTable().TbQuest.GetOrDefault(e.Data.ConfigID);
                if (questInfo != null && questInfo.Type == QuestType.Daily)
                {
                    // Removes every pool entry with the accepted config ID, including ones offered
                    // by other NPCs.
                    this.GetModel<PlayerModel>().DailyQuestPool.RemoveAll(d => d.QuestConfigID == e.Data.ConfigID);
                }
            }
        }


        #endregion
    }

}
