/*
 * Tracks credit targets defined in the TbScore config table and turns game events into progress on
 * them. OnInit subscribes one handler per event type. Each handler filters its event by config
 * data and calls UpdateScoreData with a score key and an amount. UpdateScoreData raises the
 * per-target record flag until the target count is reached, marks the target unlocked, and
 * announces targets completed by that call. It then refreshes the flag saying whether the next
 * school-year title level is reachable. GetCurrentScore and the title-level getters read those
 * same flags back.
 */
using System;
using QFramework;
using cfg;
using cfg.score;
using Newtonsoft.Json;
using cfg.item;
using cfg.pet;
using UnityEngine;
using cfg.tool;
using cfg.quest;
using cfg.enemy;
using System.Linq;
using cfg.collection;
using cfg.craft;

namespace Torvibex
{
    /// <summary>
    /// Holds no fields of its own: all progress lives in game-state flags keyed by score target Id,
    /// so every getter recomputes from the flags and the config on each call.
    /// </summary>
    public class ScoreSystem : AbstractSystem
    {
        /// <summary>
        /// Recomputed on each read by walking every TbScore row and querying its flag.
        /// </summary>
        public int CurrentScore
        { get { return GetCurrentScore(); } }
        public ScoreTitleLevel CurrentScoreTitleLevel
        { get { return GetCurrentScoreTitleLevel(); } }
        public ScoreTitleLevel NextScoreTitleLevel
        { get { return GetNextScoreTitleLevel(); } }
        /// <summary>
        /// Registers one handler per event type on the global event bus. GameStateChangedEvent goes
        /// to PlayerCoinChangeEventHandle, which ignores every flag but the coin flag.
        /// </summary>
        protected override void OnInit()
        {
            TypeEventSystem.Global.Register<ProductionCompletedEvent>(ProductionCompletedEventHandle);
            TypeEventSystem.Global.Register<AddFarmPetEvent>(AddFarmPetEventHandle);
            TypeEventSystem.Global.Register<CollectionBrokenEvent>(CollectionBrokenEventHandle);
            TypeEventSystem.Global.Register<UseItemEvent>(UseItemEventHandle);
            TypeEventSystem.Global.Register<GameStateChangedEvent>(PlayerCoinChangeEventHandle);
            TypeEventSystem.Global.Register<FarmPhaseCompleteEvent>(FarmPhaseCompleteEventHandle);
            TypeEventSystem.Global.Register<UnLockCraftEvent>(UnLockCraftEventHandle);
            TypeEventSystem.Global.Register<BattleEndEvent>(BattleEndEventHandle);
            TypeEventSystem.Global.Register<GiveGiftEvent>(GiveGiftEventHandle);
            TypeEventSystem.Global.Register<DecorationBuildEvent>(DecorationBuildEventHandle);
            TypeEventSystem.Global.Register<SellOrBuyItmeEvent>(SellOrBuyItmeEventHandle);
            TypeEventSystem.Global.Register<UnLockPetEvent>(UnLockPetEventHandle);
            TypeEventSystem.Global.Register<UnlockItemEvent>(UnlockItemEventHandle);
            TypeEventSystem.Global.Register<TileMapDataUpdateEvent>(TileMapDataUpdateEventHandle);
            TypeEventSystem.Global.Register<CreateMiningItemEvent>(CreateMiningItemEventHandle);
            TypeEventSystem.Global.Register<UnRegisterInventoryEvent>(UnRegisterInventoryEventHandle);
            TypeEventSystem.Global.Register<UnLockSkillEvent>(UnLockSkillEventHandle);
            TypeEventSystem.Global.Register<UseSkillEvent>(UseSkillEventHandle);
            TypeEventSystem.Global.Register<QuestUpdateEvent>(QuestUpdateEventHandle);
            TypeEventSystem.Global.Register<RegisterInventoryEvent>(RegisterInventoryEventHandle);
            TypeEventSystem.Global.Register<PetLevelUpEvent>(PetLevelUpEventHandle);
        }
        /// <summary>
        /// Sums ScoreValue over every TbScore row whose recorded count has reached its TargetCount.
        /// Example: row A (target 5, value 2) with a record of 6 and row B (target 3, value 4) with
        /// a record of 1 give a score of 2.
        /// </summary>
        public int GetCurrentScore()
        {
            int currentScore = 0;
            var score = this.GetModel<ConfigModel>().GetTable().TbScore;
            foreach (var item in score.DataList)
            {
                // Each row's progress is stored under the ScoreRecord flag name plus the row Id,
                // which is the same key UpdateScoreData writes.
                int countRecord = Game.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>
                {
                    Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_{item.Id}"
                });
                if (countRecord >= score.DataMap[item.Id].TargetCount)
                    currentScore += score.DataMap[item.Id].ScoreValue;
            }
            return currentScore;
        }

        /// <summary>
        /// 获取当前的评分等级
        /// </summary>
        /// <returns></returns>
        public ScoreTitleLevel GetCurrentScoreTitleLevel()
        {
            int currentSchoolYearValue = Game.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>
            {
                Key = ConfigModel.Flag_PlayerModel_SchoolYear
            });
            // Picks the title row whose SchoolYear equals the stored school-year flag, or null
            // when no row matches.
            return this.GetModel<ConfigModel>().GetTable().TbScoreTitleLevel.DataList.Find(d => d.SchoolYear == currentSchoolYearValue);
        }

        /// <summary>
        /// 获取下一级的评分等级
        /// </summary>
        /// <returns></returns>
        public ScoreTitleLevel GetNextScoreTitleLevel()
        {
            int currentSchoolYearValue = Game.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>
            {
                Key = ConfigModel.Flag_PlayerModel_SchoolYear
            });
            // Looks one school year ahead. It returns null when no row holds the following year,
            // and UpdateScoreData treats that as no upgrade available.
            return this.GetModel<ConfigModel>().GetTable().TbScoreTitleLevel.DataList.Find(d => d.SchoolYear == currentSchoolYearValue + 1);
        }

        /// <summary>
        /// 根据评分Mark，比如give_gift，更新对应分数的数据
        /// </summary>
        /// <param name="scoreKey"></param>
        /// <param name="scoreValue"></param>
        public void UpdateScoreData(string scoreKey, int scoreValue)
        {
            var playerModel = this.GetModel<PlayerModel>();
            var scoreTable = this.GetModel<ConfigModel>().GetTable().TbScore;
            // Every TbScore row with this ScoreKey is advanced by the same scoreValue. A key with
            // no rows skips the loop, and only the upgrade flag below is refreshed.
            var scoreConfigs = scoreTable.DataList.FindAll(d => d.ScoreKey == scoreKey);
            foreach (var config in scoreConfigs)
            {
                int countRecord = Game.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>
                {
                    Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_{config.Id}"
                });
                //如果触发获得学分，则发送通知
                bool isComplete = countRecord < scoreTable[config.Id].TargetCount && countRecord + scoreValue >= scoreTable[config.Id].TargetCount;
                // isComplete is computed from the count read before the increment, so it is true
                // only on the call that crosses the target. Example: TargetCount 10, record 8 and
                // scoreValue 3 give 8 < 10 and 11 >= 10, so the notices fire once. A later call
                // sees 11 and neither increments nor notifies.
                if (countRecord < scoreTable[config.Id].TargetCount)
                {
                    // The amount is passed as DefaultValue of the increment command under the
                    // ScoreRecord flag group. A target already at its count is skipped, so records
                    // stop growing once met.
                    Game.Interface.SendCommand<int>(new Command_IncrementStateFlag<int>
                    {
                        Flag = ConfigModel.Flag_PlayerModel_ScoreRecord,
                        Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_{config.Id}",
                        DefaultValue = scoreValue
                    });
                }

                bool isUnlock = Game.Interface.SendQuery<bool>(new Query_GetGameStateFlag<bool>
                {
                    Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord_Unlock}_{config.Id}"
                });
                // Any call that matches a target marks it unlocked, even when scoreValue is 0 or
                // the target is already met. The flag is written only while it is still false.
                if (!isUnlock)
                {
                    Game.Interface.SendCommand<bool>(new Command_SetGameStateFlag<bool>
                    {
                        Flag = ConfigModel.Flag_PlayerModel_ScoreRecord_Unlock,
                        Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord_Unlock}_{config.Id}",
                        DefaultValue = true
                    });
                }
                if (isComplete)
                {
                    // Completion is broadcast as a ScoreTargetCompleteEvent carrying the row, and
                    // as a tip built from the localized prefix and the row's localized Title.
                    TypeEventSystem.Global.Send(new ScoreTargetCompleteEvent
                    {
                        ScoreInfo = scoreTable[config.Id]
                    });
                    TypeEventSystem.Global.Send(new CommonTipsEvent
                    {
                        TipsText = "学分目标完成：".Localized() + scoreTable[config.Id].Title.ToString().Localized()
                    });
                }
            }
            //更新当前级别
            var currentShooldYear = Game.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>
            {
                Key = ConfigModel.Flag_PlayerModel_SchoolYear
            });
            var nextSchoolYear = GetNextScoreTitleLevel();
            // Recomputed after every update. The flag is true only when a next title level exists
            // and the total score reaches its ScoreValue: a score of 40 against a next level
            // needing 35 sets it true. With no next level it is false.
            Game.Interface.SendCommand<bool>(new Command_SetGameStateFlag<bool>
            {
                Flag = ConfigModel.Flag_PlayerModel_SchoolYearCanUpgrade,
                Key = ConfigModel.Flag_PlayerModel_SchoolYearCanUpgrade,
                DefaultValue = nextSchoolYear != null && GetCurrentScore() >= nextSchoolYear.ScoreValue
            });
        }


        /// <summary>
        /// 获取指定类型学分目标的完成数量和总数量
        /// </summary>
        /// <param name="scoreType"></param>
        /// <returns></returns>
        public (int, int) GetScoreTargetCompleteCountByType(ScoreType scoreType)
        {
            var scoreTable = this.GetModel<ConfigModel>().GetTable().TbScore;
            var (current, max) = (0, 0);
            // Returns (completed, total) for the rows of one type, and a type with no rows gives
            // (0, 0). Example: four rows of a type, two of them reached, give (2, 4).
            max = scoreTable.DataList.FindAll(d => d.Type == scoreType).Count;
            current = 0;
            foreach (var item in scoreTable.DataList.FindAll(d => d.Type == scoreType))
            {
                int countRecord = Game.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>
                {
                    Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_{item.Id}"
                });
                if (countRecord >= scoreTable.DataMap[item.Id].TargetCount)
                    current += 1;
            }
            return (current, max);
        }




        /// <summary>
        /// 生产完成的情况，制作工具
        /// </summary>
        /// <param name="eventData"></param>
        private void ProductionCompletedEventHandle(ProductionCompletedEvent eventData)
        {
            TbItem tbItem = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem;
            // Only tool items count, by their produced Count, and unknown ItemIDs are ignored.
            if (tbItem.DataMap.ContainsKey(eventData.ItemID))
            {
                if (tbItem.DataMap[eventData.ItemID].ItemType == ItemType.TOOL)
                {
                    UpdateScoreData("make_tool", eventData.Count);
                }
            }
        }

        /// <summary>
        /// 添加农场生物
        /// </summary>
        /// <param name="eventData"></param>
        private void AddFarmPetEventHandle(AddFarmPetEvent eventData)
        {
            // Every added farm pet counts as one, with no filtering on the event.
            UpdateScoreData("plant_torvibex", 1);
        }

        /// <summary>
        /// 收集品被破坏
        /// </summary>
        /// <param name="eventData"></param>
        private void CollectionBrokenEventHandle(CollectionBrokenEvent eventData)
        {
            TbCollection tbCollection = Game.Interface.GetModel<ConfigModel>().GetTable().TbCollection;
            if (tbCollection.DataMap.ContainsKey(eventData.ConfigID))
            {
                string scoreKey = "";
                // Only axe and pickaxe collections map to a key. Any other ToolType leaves the key
                // empty, and nothing is recorded.
                switch (tbCollection.DataMap[eventData.ConfigID].ToolType)
                {
                    case ToolType.AXE:
                        scoreKey = "broken_tree";
                        break;
                    case ToolType.PICKAXE:
                        scoreKey = "broken_stone";
                        break;
                }
                if (scoreKey != "")
                {
                    UpdateScoreData(scoreKey, 1);
                }
            }
        }
        /// <summary>
        /// 使用物品信息（食物）
        /// </summary>
        /// <param name="eventData"></param>
        private void UseItemEventHandle(UseItemEvent eventData)
        {
            TbItem tbItem = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem;
            if (tbItem.DataMap.ContainsKey(eventData.ItemID))
            {
                // Only FOOD items count; other item types and unknown IDs record nothing.
                if (tbItem.DataMap[eventData.ItemID].ItemType == ItemType.FOOD)
                {
                    UpdateScoreData("eat_food", 1);
                }
            }
        }
        /// <summary>
        /// 玩家魔法币变化通知
        /// </summary>
        /// <param name="eventData"></param>
        private void PlayerCoinChangeEventHandle(GameStateChangedEvent eventData)
        {
            // This handler receives every game-state change, so it returns first for anything but
            // the coin flag.
            if (eventData.Flag != ConfigModel.Flag_PlayerModel_Coin)
                return;

            //只统计增加的魔法币
            if (eventData.IntValue > eventData.IntValue_Prev)
            {
                // Gains count by their size: going from 100 to 150 adds 50, while going from 150
                // to 100 adds nothing.
                UpdateScoreData("get_coin", eventData.IntValue - eventData.IntValue_Prev);
            }
        }

        /// <summary>
        /// 收获阶段完成通知
        /// </summary>
        /// <param name="eventData"></param>
        private void FarmPhaseCompleteEventHandle(FarmPhaseCompleteEvent eventData)
        {
            int total = 0;
            // Sums the second element of each harvested tuple. An empty list still calls
            // UpdateScoreData with a total of 0.
            foreach (var item in eventData.Items)
            {
                total += item.Item2;
            }
            UpdateScoreData("get_torvibex_harvest", total);
        }

        /// <summary>
        /// 解锁制作台配方通知
        /// </summary>
        /// <param name="eventData"></param>
        private void UnLockCraftEventHandle(UnLockCraftEvent eventData)
        {
            TBCraft tbCraft = Game.Interface.GetModel<ConfigModel>().GetTable().TBCraft;
            if (tbCraft.DataMap.ContainsKey(eventData.CraftID))
            {
                // Only crafts of type Recipe count.
                if (tbCraft.DataMap[eventData.CraftID].CraftType == CraftType.Recipe)
                {
                    UpdateScoreData("unlock_recipe", 1);
                }
            }
        }

        /// <summary>
        /// 战斗结束通知
        /// </summary>
        /// <param name="eventData"></param>
        private void BattleEndEventHandle(BattleEndEvent eventData)
        {
            // Every battle end counts toward torvibex_combat, whatever the outcome.
            UpdateScoreData("torvibex_combat", 1);
            if (eventData.BattleState == BattleState.LOST)
            {
                UpdateScoreData("first_loss", 1);
            }
            //如果精灵等级差大于0则计分
            if (eventData.BattleState == BattleState.WON && eventData.LevelDifference > 0)
            {
                // The level thresholds are independent checks, so one win can meet several. A
                // LevelDifference of 60 records all three keys, while exactly 20 records only the
                // first.
                UpdateScoreData("combat_win_over_level", 1);
            }
            if (eventData.BattleState == BattleState.WON && eventData.LevelDifference > 20)
            {
                UpdateScoreData("combat_win_over_level_20", 1);
            }
            if (eventData.BattleState == BattleState.WON && eventData.LevelDifference > 50)
            {
                UpdateScoreData("combat_win_over_level_50", 1);
            }

            // Battles whose encounter config has BattleType PointRace also count as competition
            // participation.
            if (Game.Interface.GetModel<ConfigModel>().GetTable().TBEnemyEncounter.Get(eventData.EnemyEncounterID).BattleType == BattleType.PointRace)
            {
                UpdateScoreData("participate_campus_competitions", 1);
            }

        }

        /// <summary>
        /// 赠送礼物通知
        /// </summary>
        /// <param name="eventData"></param>
        private void GiveGiftEventHandle(GiveGiftEvent eventData)
        {
            UpdateScoreData("give_gift", 1);
        }

        /// <summary>
        /// 装饰建造通知
        /// </summary>
        /// <param name="eventData"></param>
        private void DecorationBuildEventHandle(DecorationBuildEvent eventData)
        {
            // FRUIT_TREE and ORNAMENTAL decorations count as planting, and STALL counts as leasing
            // land. Other sub types record nothing.
            if (eventData.data.GetItemInfoData().ItemSubType == ItemSubType.FRUIT_TREE || eventData.data.GetItemInfoData().ItemSubType == ItemSubType.ORNAMENTAL)
            {
                UpdateScoreData("plant_botany", 1);
            }
            if (eventData.data.GetItemInfoData().ItemSubType == ItemSubType.STALL)
            {
                UpdateScoreData("lease_land", 1);
            }
        }

        /// <summary>
        /// 买卖物品通知
        /// </summary>
        /// <param name="eventData"></param>
        private void SellOrBuyItmeEventHandle(SellOrBuyItmeEvent eventData)
        {
            // Type 0 records a sale and 1 a purchase; other values are ignored.
            if (eventData.Type == 0) UpdateScoreData("sell_item", 1);
            if (eventData.Type == 1) UpdateScoreData("buy_item", 1);
        }

        /// <summary>
        /// 解锁精灵通知
        /// </summary>
        /// <param name="eventData"></param>
        private void UnLockPetEventHandle(UnLockPetEvent eventData)
        {
            var playerModel = Game.Interface.GetModel<PlayerModel>();
            var tbPet = Game.Interface.GetModel<ConfigModel>().GetTable().TBPet;
            UpdateScoreData("unlock_torvibex", 1);
            // Compares the stored count of unlocked pets with the number of TBPet rows. Once the
            // count is reached, each later unlock calls again, but UpdateScoreData no longer
            // raises a record that is already at its target.
            if (Game.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>
            {
                Key = $"{ConfigModel.Flag_PlayerModel_PetLock_Count}"
            }) >= tbPet.DataList.Count)
            {
                UpdateScoreData("unlock_all_torvibex", 1);
            }
            bool isCompleteElement = true;
            // Every Element value must have its element flag set. The loop stops at the first
            // missing element, leaving isCompleteElement false.
            foreach (var item in Enum.GetValues(typeof(Element)))
            {
                isCompleteElement = Game.Interface.SendQuery<bool>(new Query_GetGameStateFlag<bool>
                {
                    Key = ConfigModel.Flag_PlayerModel_PetLock_ElementType + "_" + item.ToString()
                });
                if (!isCompleteElement)
                {
                    break;
                }
            }
            if (isCompleteElement)
            {
                UpdateScoreData("get_all_torvibex_type", 1);
            }
        }

        /// <summary>
        /// 解锁物品通知
        /// </summary>
        /// <param name="eventData"></param>
        private void UnlockItemEventHandle(UnlockItemEvent eventData)
        {
            var tbItem = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem;
            if (tbItem.DataMap.ContainsKey(eventData.ItemID))
            {
                // One unlocked item can feed both a single-unlock target and an all-unlocked
                // target, and fish and fruit are checked separately.
                if (tbItem.DataMap[eventData.ItemID].ItemType == ItemType.FISH)
                    UpdateScoreData("unlock_fish", 1);
            }

            int unlockCount = 0;
            // Counts the fish whose item-lock flag is set. If TbItem has no FISH rows, 0 >= 0
            // holds and unlock_all_fish is recorded.
            foreach (var item in tbItem.DataList.FindAll(d => d.ItemType == ItemType.FISH))
            {
                bool isUnlock = Game.Interface.SendQuery<bool>(new Query_GetGameStateFlag<bool>
                {
                    Key = $"{ConfigModel.Flag_PlayerModel_ItemLock}_{item.Id}"
                });
                if (isUnlock)
                    unlockCount++;
            }
            if (unlockCount >= tbItem.DataList.FindAll(d => d.ItemType == ItemType.FISH).Count)
            {
                UpdateScoreData("unlock_all_fish", 1);
            }
            if (tbItem.DataMap.ContainsKey(eventData.ItemID))
            {
                if (tbItem.DataMap[eventData.ItemID].ItemSubType == ItemSubType.FRUIT)
                    UpdateScoreData("unlock_fruits", 1);
            }


            int unlockFruitCount = 0;
            // Runs the same count for FRUIT sub type items, on every item unlock, whatever the
            // unlocked item's type.
            foreach (var item in tbItem.DataList.FindAll(d => d.ItemSubType == ItemSubType.FRUIT))
            {
                bool isUnlock = Game.Interface.SendQuery<bool>(new Query_GetGameStateFlag<bool>
                {
                    Key = $"{ConfigModel.Flag_PlayerModel_ItemLock}_{item.Id}"
                });
                if (isUnlock)
                    unlockFruitCount++;
            }
            if (unlockFruitCount >= tbItem.DataList.FindAll(d => d.ItemSubType == ItemSubType.FRUIT).Count)
            {
                UpdateScoreData("unlock_all_fruits", 1);
            }
        }

        /// <summary>
        /// 地块数据更新通知
        /// </summary>
        /// <param name="eventData"></param>
        private void TileMapDataUpdateEventHandle(TileMapDataUpdateEvent eventData)
        {
            // Only Type 0 updates on tile 10006 count toward land_reclamation.
            if (eventData.Type == 0)
            {
                if (eventData.TileID == 10006)
                {
                    UpdateScoreData("land_reclamation", 1);
                }
            }
        }


        /// <summary>
        /// Ore, wood and soil sub types each record their own key with the mined Count; other sub
        /// types record nothing.
        /// </summary>
        private void CreateMiningItemEventHandle(CreateMiningItemEvent eventData)
        {
            var itemConfig = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem.DataMap;
            if (itemConfig.ContainsKey(eventData.ItemID))
            {
                if (itemConfig[eventData.ItemID].ItemSubType == ItemSubType.ORE)
                {
                    UpdateScoreData("take_ore", eventData.Count);
                }
                if (itemConfig[eventData.ItemID].ItemSubType == ItemSubType.WOOD)
                {
                    UpdateScoreData("take_wood", eventData.Count);
                }
                if (itemConfig[eventData.ItemID].ItemSubType == ItemSubType.SOIL)
                {
                    UpdateScoreData("take_soil", eventData.Count);
                }
            }
        }

        /// <summary>
        /// Records a tool whose durability is at or below zero when it leaves the inventory.
        /// </summary>
        private void UnRegisterInventoryEventHandle(UnRegisterInventoryEvent eventData)
        {
            var itemConfig = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem.DataMap;
            if (itemConfig.ContainsKey(eventData.Data.ItemID))
            {
                if (itemConfig[eventData.Data.ItemID].ItemType == ItemType.TOOL)
                {
                    if (eventData.Data.CurDurability <= 0)
                    {
                        UpdateScoreData("tool_durability_exhaust", 1);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as pet unlocks: one count per unlock, plus unlock_all_skill
        /// once the stored skill-unlock count reaches the TBBattleSkill row count.
        /// </summary>
        private void UnLockSkillEventHandle(UnLockSkillEvent eventData)
        {
            var skillConfig = Game.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkill;
            UpdateScoreData("unlock_skill", 1);
            if (Game.Interface.SendQuery<int>(new Query_GetGameStateFlag<int>
            {
                Key = $"{ConfigModel.Flag_PlayerModel_SkillLock_Count}"
            }) >= skillConfig.DataList.Count)
            {
                UpdateScoreData("unlock_all_skill", 1);
            }
        }

        /// <summary>
        /// 使用技能事件
        /// </summary>
        /// <param name="eventData"></param>
        private void UseSkillEventHandle(UseSkillEvent eventData)
        {
            var skillConfig = Game.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap;
            // Unknown SkillIDs return early. Only skills that defeat their target count, each
            // element to its own key, and elements outside the six listed record nothing.
            if (!skillConfig.ContainsKey(eventData.SkillID))
                return;
            if (eventData.IsTargetDefeated)
            {
                if (skillConfig[eventData.SkillID].Element == Element.Fire)
                {
                    UpdateScoreData("combat_win_by_fire_skill", 1);
                }
                if (skillConfig[eventData.SkillID].Element == Element.Water)
                {
                    UpdateScoreData("combat_win_by_water_skill", 1);
                }
                if (skillConfig[eventData.SkillID].Element == Element.Nature)
                {
                    UpdateScoreData("combat_win_by_nature_skill", 1);
                }
                if (skillConfig[eventData.SkillID].Element == Element.Electric)
                {
                    UpdateScoreData("combat_win_by_electric_skill", 1);
                }
                if (skillConfig[eventData.SkillID].Element == Element.Wind)
                {
                    UpdateScoreData("combat_win_by_wind_skill", 1);
                }
                if (skillConfig[eventData.SkillID].Element == Element.Dark)
                {
                    UpdateScoreData("combat_win_by_dark_skill", 1);
                }
            }
        }

        /// <summary>
        /// 任务状态刷新事件
        /// </summary>
        /// <param name="eventData"></param>
        private void QuestUpdateEventHandle(QuestUpdateEvent eventData)
        {
            // The ConfigID check runs before GetInfoData reads the quest config. Only daily quests
            // whose Status is 4 count.
            if (!Game.Interface.GetModel<ConfigModel>().GetTable().TbQuest.DataMap.ContainsKey(eventData.Data.ConfigID))
                return;

            if (eventData.Data.GetInfoData().Type == QuestType.Daily && eventData.Data.Status == 4)
            {
                UpdateScoreData("complete_daily_task", 1);
            }
        }


        private void RegisterInventoryEventHandle(RegisterInventoryEvent eventData)
        {
            var itemData = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem.Get(eventData.Data.ItemID);
            // Unknown items return early when TbItem.Get gives null. Each registration of a
            // FRAGMENT sub type item counts once.
            if (itemData == null)
                return;
            if (itemData.ItemSubType == ItemSubType.FRAGMENT)
            {
                UpdateScoreData("take_treasure", 1);
            }
        }

        private void PetLevelUpEventHandle(PetLevelUpEvent eventData)
        {
            var newLevel = eventData.Pet.Level;
            // The old level is rebuilt as the new level minus LevelUpCount, so a multi-level jump
            // still crosses each threshold once. Going from 8 to 32 (count 24) records level_10
            // and level_30, while going from 10 to 12 records nothing, since the old level is
            // already 10.
            var old = newLevel - eventData.LevelUpCount;
            if (newLevel >= 10 && old < 10)
            {
                UpdateScoreData("torvibex_level_10", 1);
            }
            if (newLevel >= 30 && old < 30)
            {
                UpdateScoreData("torvibex_level_30", 1);
            }
            if (newLevel >= 50 && old < 50)
            {
                UpdateScoreData("torvibex_level_50", 1);
            }
            if (newLevel >= 100 && old < 100)
            {
                UpdateScoreData("torvibex_level_100", 1);
            }
        }
    }

}
