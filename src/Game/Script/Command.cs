/*
 * Commands for the battle cycle, rewards, inventory spending, NPC gifts, point races and NPC feel.
 * Each is a QFramework command run through SendCommand; most of the work is done by sending
 * further commands and queries and by reading and writing GameStateSystem flags, many keyed as
 * "<flag>_<id>". Command_EnterBattle stores the encounter ID in a temporary flag and switches to
 * the Battle scene. Command_ExitBattle grants or punishes by outcome, heals the team, records the
 * result, reloads the saved scene and clears that flag to 0. Battle rewards are queued to run only
 * after the next scene load ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QFramework;
using cfg;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine;
using cfg.item;
using cfg.pet;
using cfg.enemy;
using cfg.reward;
using Random = UnityEngine.Random;

namespace Torvibex
{
    /// <summary>
    /// Saves the player's return point, stores the encounter ID, then locks the player, starts the
    /// music and changes to the Battle scene one second later. BattleID must be a key of
    /// TBEnemyEncounter.DataMap, which is indexed directly.
    /// </summary>
    public class Command_EnterBattle : AbstractCommand
    {
        public int BattleID;

        protected override void OnExecute()
        {
            // Scene, room and construction flags plus the player's current X/Y are read before the
            // scene changes, so the saved return point is where the battle was triggered.
            this.SendCommand<Command_SetPlayerLastPosition>(new Command_SetPlayerLastPosition()
            {
                LastSceneName = this.SendQuery<string>(new Query_GetGameStateFlag<string>()
                {
                    Key = ConfigModel.Flag_PlayerModel_LastSceneName
                }),

                LastRoomName = this.SendQuery<string>(new Query_GetGameStateFlag<string>()
                {
                    Key = ConfigModel.Flag_PlayerModel_LastRoomName
                }),

                CurrutScenePositionX = Player.Instance.PositionX(),
                CurrutScenePositionY = Player.Instance.PositionY(),
                IntoConstructionID = this.SendQuery<string>(new Query_GetGameStateFlag<string>()
                {
                    Key = ConfigModel.Flag_PlayerModel_IntoConstructionID
                }),
            });

            // BattleID is stored under the temporary encounter flag; Command_ExitBattle sets this
            // same flag back to 0 when it returns to the world.
            this.SendCommand(new Command_SetGameStateFlag<int>()
            {
                Flag = ConfigModel.Flag_Temp_EnemyEncounterConfigID,
                Key = ConfigModel.Flag_Temp_EnemyEncounterConfigID,
                DefaultValue = BattleID,
            });

            EnemyEncounter enemyEncounterInfo = this.GetModel<ConfigModel>().GetTable().TBEnemyEncounter.DataMap[BattleID];
            var loadStartPrefab = "Anim_UI_ZhanDouZhuanChang";
            var LoadingAnimationPrefabName = enemyEncounterInfo.LoadingAnimationName;

            // The sequence runs on its own: OnExecute returns once it is built, and the
            // Command_ChangeScene callback fires one second after the first callback.
            DOTween.Sequence()
            .AppendCallback(() =>
            {
                // The player stays locked here; nothing in this command unlocks them.
                Player.Instance.LockPlayer(true);
                UIKit.GetPanel<UITipsPop>().Flash();
                //先播放战斗前奏
                int audioTriggerId = enemyEncounterInfo.TriggerAudioId;
                int audioBattleLoopId = enemyEncounterInfo.BattleLoopAudioId;
                var audioTrigger = this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[audioTriggerId];
                var audioBattleLoop = this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[audioBattleLoopId];
                var audioTriggerName = audioTrigger.AudioName;
                var battleLoopAudioName = audioBattleLoop.AudioName;
                // The trigger track plays once, and its end callback starts the battle track with
                // looping on, so the loop begins only after the intro finishes.
                AudioKit.PlayMusic(
                    audioTriggerName,
                    false,
                    null,
                    () =>
                    {
                        Debug.Log($">>>>>> Start Play Battle Loop Music");
                        AudioKit.PlayMusic(
                            battleLoopAudioName,
                            true,
                            null,
                            null,
                            1);
                    },
                    1);

            })
            .AppendInterval(1)
            .AppendCallback(() =>
            {
                // The fixed transition prefab is passed with the encounter's own
                // LoadingAnimationName, so each encounter can choose its animation.
                this.SendCommand(new Command_ChangeScene()
                {
                    NextSceneName = "Battle",
                    LoadingAnimationPrefabName = loadStartPrefab,
                    LoadingAnimationName = LoadingAnimationPrefabName,
                });
            });
        }
    }

    /// <summary>
    /// Settles a finished battle from battleSceneMgr.DataContext. battleSceneMgr must be set before
    /// sending. The steps run in order: outcome handling, HP recovery, result record, point race
    /// count, then either the game over panel or the return to the world.
    /// </summary>
    public class Command_ExitBattle : AbstractCommand
    {
        public BattleSceneMgr battleSceneMgr;
        protected override void OnExecute()
        {
            AudioKit.StopMusic();
            //保存战斗结果
            int enemyEncounterConfigID = this.SendQuery(new Query_EnemyEncounterConfigID());
            EnemyEncounter enemyEncounterInfo = this.GetModel<ConfigModel>().GetTable().TBEnemyEncounter.DataMap[enemyEncounterConfigID];

            bool lost = false;

            // WON grants a reward, LOST may punish, FLEE does nothing; any other state skips all
            // three.
            switch (battleSceneMgr.DataContext.BattleState)
            {
                case BattleState.WON:
                    // Wild battles take the reward from the first enemy pet's TBPet row
                    // (EnemyTeam[0]); other battle types use the encounter's own RewardId.
                    if (enemyEncounterInfo.BattleType == cfg.enemy.BattleType.Wild)
                    {
                        this.SendCommand(new Command_GetBattleReward()
                        {
                            RewardID = this.GetModel<ConfigModel>().GetTable().TBPet.DataMap[battleSceneMgr.DataContext.EnemyTeam[0].ConfigID].RewardId
                        });
                    }
                    else
                    {
                        this.SendCommand(new Command_GetBattleReward()
                        {
                            RewardID = enemyEncounterInfo.RewardId
                        });
                    }
                    break;
                case BattleState.LOST:
                    lost = true;
                    if (enemyEncounterInfo.LossPunishment)
                    {
                        this.SendCommand(new Command_LossPunishment());
                    }
                    break;
                case BattleState.FLEE:
                    break;
            }
            // 战斗后单个精灵回血
            float recoveryHp = enemyEncounterInfo.RecoveryHp;
            // RecoveryHp is a fraction of max HP applied to each pet with the player; 0 or less
            // skips healing.
            if (recoveryHp > 0)
            {
                var petSys = this.GetSystem<PetSystem>();
                petSys.GetAllPetData(LocationStatus.WithPlayer, "", "", out var petDataList);
                foreach (var petData in petDataList)
                {
                    int maxHp = petData.GetAttr_HP();
                    // Example: maxHp 120 with RecoveryHp 0.25 heals 30, and CurrentHP 100 becomes
                    // min(120, 130) = 120. Mathf.Max makes a tiny fraction still heal 1, e.g.
                    // maxHp 10 with 0.01 rounds to 0 and heals 1.
                    int hp = Mathf.Max(1, Mathf.RoundToInt(maxHp * recoveryHp));
                    petData.CurrentHP = Mathf.Min(maxHp, petData.CurrentHP + hp);
                }
            }

            Debug.Log($"记录战斗结果: {enemyEncounterConfigID} {battleSceneMgr.DataContext.BattleState}");
            // The outcome is stored per encounter under "<EnemyEncounterRecord>_<id>" as the int
            // value of BattleState, so each encounter keeps its last result.
            this.SendCommand(new Command_SetGameStateFlag<int>()
            {
                Flag = ConfigModel.Flag_PlayerModel_EnemyEncounterRecord,
                Key = $"{ConfigModel.Flag_PlayerModel_EnemyEncounterRecord}_{enemyEncounterConfigID}",
                DefaultValue = (int)battleSceneMgr.DataContext.BattleState
            });

            // 积分赛
            if (enemyEncounterInfo.BattleType == cfg.enemy.BattleType.PointRace)
            {
                // Each point race battle adds 1 to the daily count, whatever the outcome.
                this.SendCommand(new Command_IncrementStateFlag<int>()
                {
                    Flag = ConfigModel.Flag_PlayerModel_PlayerDailyPointRaceCount,
                    Key = ConfigModel.Flag_PlayerModel_PlayerDailyPointRaceCount,
                    DefaultValue = 1,
                });
            }

            //一定要最后执行，防止野生战败一定逃跑后数据出错
            if (enemyEncounterInfo.GameOver && lost)
            {
                // On game over, only the panel opens: no BattleEndEvent is sent, the saved scene
                // is not reloaded and the temporary encounter flag keeps its value.
                var text = "You've been defeated! Come back and take on the challenge when you become stronger!".Localized();
                UIKit.OpenPanel<UIGameOverPanel>(new UIGameOverPanelData()
                {
                    TitleText = text.Localized(),
                });
            }
            else
            {
                // LevelDifference is enemy max level minus player max level, e.g. 12 - 10 = 2; it
                // is negative when the player's team is higher.
                TypeEventSystem.Global.Send(new BattleEndEvent
                {
                    EnemyEncounterID = enemyEncounterConfigID,
                    BattleState = battleSceneMgr.DataContext.BattleState,
                    LevelDifference = battleSceneMgr.DataContext.EnemyTeamLevelMax - battleSceneMgr.DataContext.PlayerTeamLevelMax,
                });
                // Rewards queued by Command_GetBattleReward through AddLoadSceneEndAction run when
                // this load finishes.
                this.GetSystem<SceneSystem>().LoadLastSceneFromSave();
                this.SendCommand(new Command_SetGameStateFlag<int>()
                {
                    Flag = ConfigModel.Flag_Temp_EnemyEncounterConfigID,
                    Key = ConfigModel.Flag_Temp_EnemyEncounterConfigID,
                    DefaultValue = 0
                });
            }
        }
    }

    /// <summary>
    /// Removes a number of one item from containers in a fixed order, stack by stack, until the
    /// count is met.
    /// </summary>
    public class Command_ExpendItem : AbstractCommand
    {
        public int ItemID;
        public int Count;
        public List<string> ContainerIDs;//空代表统一扣除 >> 优先级 快捷栏-背包-仓库

        /// <summary>
        /// Set only in OnExecute; ExpendItem relies on it, so calling ExpendItem on its own needs
        /// OnExecute first.
        /// </summary>
        InventorySystem mInventorySystem;
        protected override void OnExecute()
        {
            mInventorySystem = this.GetSystem<InventorySystem>();
            ExpendItem(ItemID, Count, ContainerIDs);
        }

        /// <summary>
        /// If the containers hold fewer than count in total, every matching stack found is emptied
        /// and the method ends without reporting the shortfall.
        /// </summary>
        public void ExpendItem(int itemID, int count, List<string> containerIDs = null)
        {
            int remainCount = count;
            if (containerIDs == null || containerIDs.Count == 0)
            {
                // Default order is shortcut bar, then bag, then each warehouse container in the
                // order GetContainer returns them.
                containerIDs = new List<string> { ConfigModel.ContainerDataID_ShortcutBar, ConfigModel.ContainerDataID_Bag };

                mInventorySystem.GetContainer(ContainerType.Warehouse, out List<ContainerData> listContainerData);
                foreach (var containerData in listContainerData)
                {
                    containerIDs.Add(containerData.ContainerID);
                }
            }
            // A container ID with no ContainerData is skipped; found ones must also be keys of
            // InventoryItemDataDic.
            foreach (var containerID in containerIDs)
            {
                mInventorySystem.GetContainer(containerID, out ContainerData containerData);
                if (containerData != null)
                {
                    // FindAll returns a new list, so the loop runs over that copy while
                    // ChangeItemCount changes the stacks.
                    var findItemData = this.GetModel<PlayerModel>().InventoryItemDataDic[containerID].FindAll(d => d.ItemID == itemID);
                    foreach (var d in findItemData)
                    {
                        // Example: count 7 with stacks of 3 and 5 empties the 3 (remaining 4),
                        // then takes 4 from the 5 and returns, leaving 1.
                        if (d.Count < remainCount)
                        {
                            remainCount -= d.Count;
                            mInventorySystem.ChangeItemCount(d, -d.Count);
                        }
                        else
                        {
                            // An exact match empties the stack; a larger stack loses only the
                            // remainder. Both end the whole method.
                            if (d.Count == remainCount)
                            {
                                mInventorySystem.ChangeItemCount(d, -d.Count);
                                return;
                            }
                            else if (d.Count > remainCount)
                            {
                                mInventorySystem.ChangeItemCount(d, -remainCount);
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// AddSlotCount is added to the bag's SlotCount as given; no bound is checked here.
    /// </summary>
    public class Command_ExtendBag : AbstractCommand
    {
        public int AddSlotCount;
        protected override void OnExecute()
        {
            this.GetSystem<InventorySystem>().GetContainer(ConfigModel.ContainerDataID_Bag, out ContainerData newContainerData);
            newContainerData.SlotCount += AddSlotCount;
        }
    }

    /// <summary>
    /// Queues a Command_GetReward for RewardID as an action run when the next scene load ends, not
    /// at once.
    /// </summary>
    public class Command_GetBattleReward : AbstractCommand
    {
        public int RewardID;

        protected override void OnExecute()
        {
            //获得物品是在战斗场景卸载后，否则会出现问题
            this.GetSystem<SceneSystem>().AddLoadSceneEndAction(() =>
            {
                this.SendCommand(new Command_GetReward()
                {
                    RewardID = RewardID
                });
            });
        }
    }

    /// <summary>
    /// Gives back one item of the decoration's ConfigID into the bag, then removes the placed
    /// decoration by its ID.
    /// </summary>
    public class Command_GetDecorationBack : AbstractCommand
    {
        public DecorationData DecorationData;

        protected override void OnExecute()
        {
            SendCommand(new Command_AddInventoryIntoBag()
            {
                ItemID = DecorationData.ConfigID,
                Count = 1,
            });

            this.GetSystem<DecorationSystem>().RemoveDecorationData(DecorationData.ID);
        }
    }

    /// <summary>
    /// Grants a reward at most once while its ID is in DailyGiftRecord.
    /// </summary>
    public class Command_GetGift : AbstractCommand
    {
        public int RewardID;

        protected override void OnExecute()
        {
            List<int> giftRecord = this.GetModel<PlayerModel>().DailyGiftRecord;
            if (!giftRecord.Contains(RewardID))
            {
                SendCommand(new Command_GetReward()
                {
                    RewardID = RewardID
                });
                // The ID is recorded even when Command_GetReward returns early for an unknown or
                // already claimed reward.
                giftRecord.Add(RewardID);
            }
        }
    }

    /// <summary>
    /// Grants every part of a reward row in order: fixed items, pets, one weighted random item,
    /// coins, NPC feel, constructions, crafts, score targets and point race score.
    /// </summary>
    public class Command_GetReward : AbstractCommand
    {
        public int RewardID;

        protected override void OnExecute()
        {
            // An unknown RewardID grants nothing and sets no claim flag.
            if (!this.GetModel<ConfigModel>().GetTable().TbReward.DataMap.ContainsKey(RewardID))
            {
                return;
            }

            Reward reward = this.GetModel<ConfigModel>().GetTable().TbReward.DataMap[RewardID];

            // A reward already claimed under "<RewardRecord>_<id>" is granted again only when its
            // Repeat is true.
            if (this.SendQuery(new Query_GetGameStateFlag<bool>()
            {
                Key = $"{ConfigModel.Flag_PlayerModel_RewardRecord}_{RewardID}"
            }))
            {
                //不允许重复领取
                if (!reward.Repeat)
                {
                    return;
                }
            }

            // The claim flag is set before any part is granted.
            this.SendCommand(new Command_SetGameStateFlag<bool>()
            {
                Key = $"{ConfigModel.Flag_PlayerModel_RewardRecord}_{RewardID}",
                DefaultValue = true
            });

            // Each fixed item goes to the bag and also sends a TakeItemEvent with the same ID and
            // count.
            foreach (ItemExchange temp in reward.RewardList)
            {
                SendCommand(new Command_AddInventoryIntoBag()
                {
                    ItemID = temp.Id,
                    Count = temp.Num,
                    KeyValues = InventorySystem.ParseItemExchangeKeyValues(temp)
                });
                TypeEventSystem.Global.Send(new TakeItemEvent() { ItemID = temp.Id, Count = temp.Num });
            }

            // Each pet entry creates a new pet, sets its stats, then places it in a free team slot
            // if one exists.
            foreach (TeamData temp in reward.RewardPetList)
            {
                this.GetSystem<PetSystem>().AddPetData(temp.PetConfigId, out PetData petData);
                petData.Gender = temp.Gender;
                petData.ATKQuality = temp.ATKQ;
                petData.DEFQuality = temp.ATKQ;
                petData.SATKQuality = temp.ATKQ;
                petData.SDEFQuality = temp.ATKQ;
                petData.HPQuality = temp.ATKQ;
                petData.SPEQuality = temp.ATKQ;
                // Random.Range with ints excludes the max, e.g. LevelMin 5 and LevelMax 8 roll 5
                // to 7; the result is then clamped to 1..Pet_MaxLevel.
                petData.Level = Mathf.Clamp(UnityEngine.Random.Range(temp.LevelMin, temp.LevelMax), 1, ConfigModel.Pet_MaxLevel);
                // Exp starts at the threshold of the rolled level, then HP, stamina and mood are
                // filled to their maxima.
                petData.Exp = petData.GetCurLevelThresholdExp();
                petData.CurrentHP = petData.GetAttr_HP();
                petData.CurrentSTM = petData.GetAttr_STM();
                petData.CurrentMood = petData.GetMoodMax();
                // Slots 0 to 5 with the player are checked in order and the first empty one is
                // used; if all six are taken, SetLocationStatus is not called for this pet.
                for (var j = 0; j < 6; j++) {
                    this.GetSystem<PetSystem>().GetPetData(LocationStatus.WithPlayer, "", "", j, out var pet);
                    if (pet == null) {
                        petData.SetLocationStatus(LocationStatus.WithPlayer, "", "", j);
                        break;
                    }
                }
            }

            // Weighted pick of at most one item. Example: weights 2 and 3 give a total of 5 and a
            // roll of 0..4; rolls 0 and 1 pick the first item and 2 to 4 pick the second.
            int randomWeight = 0;
            foreach (var p in reward.RandomRewardList)
            {
                randomWeight += p.Weight;
            }
            // The int upper bound is excluded, so the roll is always below the total; with an
            // empty list nothing is granted.
            int targetRandomWeight = Random.Range(0, randomWeight);
            int curRandomWeight = 0;
            foreach (var p in reward.RandomRewardList)
            {
                curRandomWeight += p.Weight;
                if (targetRandomWeight < curRandomWeight)
                {
                    this.SendCommand(new Command_AddInventoryIntoBag()
                    {
                        ItemID = p.Id,
                        Count = p.Num,
                        KeyValues = InventorySystem.ParseItemExchangeKeyValues(p)
                    });
                    TypeEventSystem.Global.Send(new TakeItemEvent { ItemID = p.Id, Count = p.Num });
                    break;
                }
            }

            // Coins are added to the coin flag, and a TakeItemEvent is sent with item ID 10055 and
            // the coin amount.
            if (reward.RewardCoin > 0)
            {
                this.SendCommand(new Command_IncrementStateFlag<int>()
                {
                    Flag = ConfigModel.Flag_PlayerModel_Coin,
                    Key = ConfigModel.Flag_PlayerModel_Coin,
                    DefaultValue = reward.RewardCoin
                });
                TypeEventSystem.Global.Send(new TakeItemEvent { ItemID = 10055, Count = reward.RewardCoin });
            }

            // Each entry is "npcId,value", split on a comma and parsed as ints, and the value is
            // added to that NPC's feel.
            if (reward.NpcFeel.Count > 0)
            {
                foreach (var npcfeel in reward.NpcFeel)
                {
                    var subfeel = npcfeel.Split(',');
                    Debug.Log("修改npc" + subfeel[0] + "的Feel为" + subfeel[1]);
                    SendCommand(new Command_ModifyNpcFeelValue
                    {
                        NpcID = int.Parse(subfeel[0]),
                        Value = int.Parse(subfeel[1])
                    });
                }
            }

            // Each listed construction ID is unlocked through its own command.
            if (reward.UnLockConstruction.Count > 0)
            {
                foreach (var buildId in reward.UnLockConstruction)
                {
                    SendCommand(new Command_UnLockConstruction
                    {
                        ConstructionId = buildId
                    });
                }
            }

            // Each listed craft ID is unlocked through its own command.
            if (reward.UnLockCraft.Count > 0)
            {
                foreach (var craftId in reward.UnLockCraft)
                {
                    SendCommand(new Command_UnLockCraft
                    {
                        CraftID = craftId
                    });
                }
            }

            // 如果包含分数目标 则调用设置
            if (reward.ScoreTargetComplete.Count > 0)
            {
                // Each entry is "key,value"; the key is passed as text and the value is parsed as
                // an int.
                foreach (var scorekv in reward.ScoreTargetComplete )
                {
                    var subfeel = scorekv.Split(',');
                    SendCommand(new Command_UpdateScoreData
                    {
                        ScoreKey = subfeel[0],
                        ScoreValue = int.Parse(subfeel[1])
                    });
                }
            }

            // 领取排名积分
            if (reward.PointRaceScore > 0)
            {
                // Point race score is added to the running total that Command_JoinPointRace reads
                // to weight its pick.
                this.SendCommand(new Command_IncrementStateFlag<int>()
                {
                    Flag = ConfigModel.Flag_PlayerModel_PlayerPointRaceScore,
                    Key = ConfigModel.Flag_PlayerModel_PlayerPointRaceScore,
                    DefaultValue = reward.PointRaceScore
                });
            }
        }
    }

    /// <summary>
    /// Broadcast when a gift is handed to an NPC. Count is the reward amount for exchanges and the
    /// given amount for plain gifts.
    /// </summary>
    public class GiveGiftEvent
    {
        public int ItemID;
        public int Count;
        public int NpcID;
    }

    /// <summary>
    /// Hands an item to an NPC and applies the effects written in EffectStr, consuming the item as
    /// each effect decides.
    /// </summary>
    public class Command_GiveGift : AbstractCommand
    {
        public InventoryItemData InventoryItemData;
        public int Count;
        public string EffectStr;
        public int NpcID;

        protected override void OnExecute()
        {
            // With no effect, the given count is simply removed from the stack.
            if (EffectStr == "")
            {
                this.GetSystem<InventorySystem>().ChangeItemCount(InventoryItemData, -Count);
                return;
            }

            // EffectStr holds entries split by ';', each "type|a,b,...", e.g. "gift_item|3". Each
            // entry runs in turn, so several entries can each consume items.
            string[] splitTemp = EffectStr.Split(';');
            for (int i = 0; i < splitTemp.Length; i++)
            {
                string[] splitTemp2 = splitTemp[i].Split('|');
                string type = splitTemp2[0];

                string[] args = splitTemp2[1].Split(',');

                // Types other than exchange_item and gift_item are ignored.
                switch (type)
                {
                    case "exchange_item":
                        ExchangeItem(args);
                        break;
                    case "gift_item":
                        GiftItem(args);
                        break;
                }
            }
        }

        /// <summary>
        /// args[1] is the amount consumed per exchange, args[2] the reward item ID and args[3] the
        /// reward per exchange. Example: Count 7 with "x,3,id,2" gives 2 exchanges, consumes 6,
        /// rewards 4 and leaves 1 in the stack.
        /// </summary>
        void ExchangeItem(string[] args)
        {
            int curTimes = Count / int.Parse(args[1]);
            int consumption = curTimes * int.Parse(args[1]);
            int reward = curTimes * int.Parse(args[3]);
            // Reward ID 10055 is added to the coin flag instead of the bag.
            if (int.Parse(args[2]) == 10055)
            {
                this.SendCommand(new Command_IncrementStateFlag<int>()
                {
                    Flag = ConfigModel.Flag_PlayerModel_Coin,
                    Key = ConfigModel.Flag_PlayerModel_Coin,
                    DefaultValue = reward
                });
                TypeEventSystem.Global.Send(new TakeItemEvent { ItemID = 10055, Count = reward });
            }
            else
            {
                Item itemCfg = this.GetModel<ConfigModel>().GetTable().TbItem.DataMap[int.Parse(args[2])];
                // Rewards are split into stacks no larger than MaxStackCount, or 1 when stacking
                // is not allowed, e.g. 25 with a max of 10 adds 10, 10 and 5.
                int rewardStackCount = itemCfg.StackAllowed ? itemCfg.MaxStackCount : 1;

                int subReward = reward;
                // The do-while runs at least once, so a reward of 0 still sends one add with count
                // 0.
                do
                {
                    int stackCount = Mathf.Min(rewardStackCount, subReward);
                    subReward -= stackCount;

                    this.SendCommand(new Command_AddInventoryIntoBag()
                    {
                        ItemID = int.Parse(args[2]),
                        Count = stackCount
                    });
                } while (subReward > 0);
            }

            // Each exchange entry adds 1 feel to the NPC; items are removed only when at least one
            // full exchange happened.
            TypeEventSystem.Global.Send(new GiveGiftEvent() { ItemID = InventoryItemData.ItemID, Count = reward, NpcID = NpcID });
            SendCommand(new Command_ModifyNpcFeelValue { NpcID = NpcID, Value = 1 });
            if (consumption > 0)
            {
                this.GetSystem<InventorySystem>().ChangeItemCount(InventoryItemData, -consumption);
            }
        }

        /// <summary>
        /// args[0] is the feel change; the whole given Count is removed.
        /// </summary>
        void GiftItem(string[] args)
        {
            TypeEventSystem.Global.Send(new GiveGiftEvent() { ItemID = InventoryItemData.ItemID, Count = Count, NpcID = NpcID });
            SendCommand(new Command_ModifyNpcFeelValue { NpcID = NpcID, Value = int.Parse(args[0]) });
            this.GetSystem<InventorySystem>().ChangeItemCount(InventoryItemData, -Count);
        }
    }

    /// <summary>
    /// Only broadcasts a HandHoldItemEvent with the item; listeners do the work.
    /// </summary>
    public class Command_HandHoldItem : AbstractCommand
    {
        public InventoryItemData ItemData;

        protected override void OnExecute()
        {
            TypeEventSystem.Global.Send(new HandHoldItemEvent() { Data = ItemData });
        }
    }
    
    /// <summary>
    /// Adds DefaultValue to the flag under Key and returns DefaultValue, which is the amount added
    /// and not the new total.
    /// </summary>
    public class Command_IncrementStateFlag<T> : AbstractCommand<T>
    {
        public string Flag;
        public string Key;
        public T DefaultValue;

        protected override T OnExecute()
        {
            // An empty or null Key changes nothing.
            if (string.IsNullOrEmpty(Key))
            {
                return DefaultValue;
            }
            GameStateSystem gameStateSystem = this.GetSystem<GameStateSystem>();
            try
            {
                // The switch checks the runtime type of DefaultValue; only int and float are
                // added, and any other type throws and is caught below.
                switch (DefaultValue)
                {
                    case int _:
                        gameStateSystem.IncrementInt(Flag, Key, (int)(object)DefaultValue);
                        return DefaultValue;
                    case float _:
                        gameStateSystem.IncrementmFloat(Flag, Key, (float)(object)DefaultValue);
                        return DefaultValue;
                    default:
                        throw new NotSupportedException($"不支持的类型：{typeof(T).Name}");
                }
            }
            catch (Exception e)
            {
                // Errors are logged with the key and DefaultValue is returned, so callers cannot
                // tell a failed add from a successful one.
                Debug.LogError($" {Key}: {e.Message}");
                return DefaultValue;
            }
        }
    }
    
    /// <summary>
    /// Only broadcasts a SpecifiedBehaviorEvent with the key "JoinEliminationRace".
    /// </summary>
    public class Command_JoinEliminationRace : AbstractCommand
    {
        protected override void OnExecute()
        {
            var Sender = new SpecifiedBehaviorEvent
            {
                Key = "JoinEliminationRace",
            };
            TypeEventSystem.Global.Send(Sender);
        }
    }

    /// <summary>
    /// Picks a point race encounter now, records its NPC, broadcasts "JoinPointRace" and enters the
    /// battle after a 5 second delay.
    /// </summary>
    public class Command_JoinPointRace : AbstractCommand
    {
        /// <summary>
        /// Encounter IDs per tier; one ID is picked uniformly within the chosen tier.
        /// </summary>
        int[] PointRaceId_Newbie = new int[1]{ 10061 };
        int[] PointRaceId_Intermediate = new int[1]{ 10062 };
        int[] PointRaceId_Advanced = new int[3]{ 10063, 10064, 10065 };

        protected override void OnExecute()
        {
            // The delayed Command_EnterBattle is started globally, not tied to an object; the flag
            // write and event below run at once, before the battle starts.
            int battleID = GetPointRaceId();
            // 先播动画
            ActionKit.Delay(5f, () =>
                            {
                                SendCommand(new Command_EnterBattle
                                {
                                    BattleID = battleID
                                }
                                );
                            }).StartGlobal();
            // The encounter's NpcId is saved as the last point race NPC; battleID must be in
            // TBEnemyEncounter.
            var enemyEncounterInfo = this.GetModel<ConfigModel>().GetTable().TBEnemyEncounter.DataList.Find(d => d.Id == battleID);
            SendCommand(new Command_SetGameStateFlag<int>
            {
                Key = ConfigModel.Flag_PlayerModel_PlayerLastPointRaceNPCID,
                DefaultValue = enemyEncounterInfo.NpcId
            });
            var Sender = new SpecifiedBehaviorEvent
            {
                Key = "JoinPointRace",
            };
            TypeEventSystem.Global.Send(Sender);
        }

        /// <summary>
        /// Returns an encounter ID from a tier chosen by weights built from base pet level and
        /// point race score.
        /// </summary>
        private int GetPointRaceId()
        {
            float NewbieProb = 1;
            float IntermediateProb = 1;
            float AdvancedProb = 1;
            // 根据玩家平均等级修正
            int BaseLevel = this.SendQuery(new Query_BasePlayerPetLevel());
            var CorrectionListLevel = this.GetModel<ConfigModel>().GetTable().TBPointRaceCorrectionBaseLevel.DataList;
            // The first row whose inclusive range holds the value is used; with no match the
            // weights stay at 1 each.
            var CorrectionOfLevel = CorrectionListLevel.FirstOrDefault(d => d.LevelRangeMin <= BaseLevel && d.LevelRangeMax >= BaseLevel);
            if (CorrectionOfLevel != null)
            {
                NewbieProb = CorrectionOfLevel.NewbieProbBase;
                IntermediateProb = CorrectionOfLevel.IntermediateProbBase;
                AdvancedProb = CorrectionOfLevel.AdvancedProbBase;
            }
            // 根据玩家积分修正
            int Score = this.SendQuery(new Query_GetGameStateFlag<int>{Key = ConfigModel.Flag_PlayerModel_PlayerPointRaceScore});
            var CorrectionListScore = this.GetModel<ConfigModel>().GetTable().TBPointRaceCorrectionScore.DataList;
            var CorrectionOfScore = CorrectionListScore.FirstOrDefault(d => d.ScoreRangeMin <= Score && d.ScoreRangeMax >= Score);
            if (CorrectionOfScore != null)
            {
                NewbieProb += CorrectionOfScore.NewbieProb;
                IntermediateProb += CorrectionOfScore.IntermediateProb;
                AdvancedProb += CorrectionOfScore.AdvancedProb;
            }

            // Example: weights 1, 1 and 1 roll a float in 0..3; a roll up to 1 picks Newbie, up to
            // 2 picks Intermediate, and above 2 picks Advanced.
            float Rnd = Random.Range(0f, NewbieProb + IntermediateProb + AdvancedProb);
            Debug.Log($"当前积分赛积分：{Score}");
            Debug.Log($"NewbieProb: 0~{NewbieProb}, IntermediateProb: {NewbieProb}~{NewbieProb + IntermediateProb}, AdvancedProb: {NewbieProb + IntermediateProb}~{NewbieProb + IntermediateProb + AdvancedProb}");
            Debug.Log($"Roll: {Rnd},本次对战对象为:{(Rnd <= NewbieProb ? "萌新学员" : Rnd <= NewbieProb + IntermediateProb ? "中级学员" : "高级学员")}");

            Debug.Log($"对战开始！！");
            // Boundaries are inclusive, so a roll exactly equal to NewbieProb picks Newbie.
            if (Rnd <= NewbieProb)
            {
                return PointRaceId_Newbie[Random.Range(0, PointRaceId_Newbie.Length)];
            }
            else if (Rnd <= (NewbieProb + IntermediateProb))
            {
                return PointRaceId_Intermediate[Random.Range(0, PointRaceId_Intermediate.Length)];
            }
            else
            {
                return PointRaceId_Advanced[Random.Range(0, PointRaceId_Advanced.Length)];
            }
        }

    }

    /// <summary>
    /// Sets coins to half the current amount, cut down to a whole number, e.g. 15 becomes 7.
    /// </summary>
    public class Command_LossPunishment : AbstractCommand
    {
        protected override void OnExecute()
        {
            this.SendCommand(new Command_SetGameStateFlag<int>()
            {
                Flag = ConfigModel.Flag_PlayerModel_Coin,
                Key = ConfigModel.Flag_PlayerModel_Coin,
                DefaultValue = (int)(this.GetModel<PlayerModel>().Coin * 0.5f)
            });
        }
    }

    /// <summary>
    /// Adds Value to the NPC's feel under "&lt;NpcFeel&gt;_&lt;id&gt;" and broadcasts
    /// FeelChangeEvent with the change, not the new total.
    /// </summary>
    public class Command_ModifyNpcFeelValue : AbstractCommand
    {
        public int NpcID;
        public int Value;

        protected override void OnExecute()
        {
            SendCommand(new Command_IncrementStateFlag<int>()
            {
                Flag = ConfigModel.Flag_PlayerModel_NpcFeel,
                Key = $"{ConfigModel.Flag_PlayerModel_NpcFeel}_{NpcID}",
                DefaultValue = Value
            });
            TypeEventSystem.Global.Send(new FeelChangeEvent() { NpcID = this.NpcID, Value = this.Value });
        }
    }
}
