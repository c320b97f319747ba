/*
 * Runs text debug commands. OnInit registers each command name with help text and a handler.
 * ExecuteCommand splits an input line on spaces, looks up the first word without regard to case
 * and passes the remaining words to the handler. Handlers parse their arguments with int.Parse or
 * float.Parse, then send a game command through Game.Interface, call another system, raise an
 * event or edit PlayerModel directly. Too few arguments raise ArgumentException and malformed
 * numbers raise the parse exception; neither is caught here, so both reach the caller of
 * ExecuteCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QFramework;
using cfg.quest;

namespace Torvibex
{
    /// <summary>
    /// 帮助系统
    /// </summary>
    public class HelpSystem : AbstractSystem
    {
        // 指令系统
        private Dictionary<string, CommandHandler> mCommands = new Dictionary<string, CommandHandler>(StringComparer.OrdinalIgnoreCase);
        // 初始化
        protected override void OnInit()
        {
            // 注册所有指令
            RegisterCommand("add_item", "添加道具 [ID] [数量] [关键字,值]", AddItem);
            // Each name below becomes a key in the case-insensitive table, so "add_Coin" and
            // "ADD_COIN" are the same command.
            RegisterCommand("add_pet", "添加宠物 [ID] [数量] [等级]", AddPet);
            RegisterCommand("add_Coin", "添加金币 [数量]", AddCoin);
            RegisterCommand("UnLock_Craft", "解锁工艺 [ID]", UnLockCraft);
            RegisterCommand("Modify_NpcFeelValue", "修改NPC好感度 [NpcID] [数值]", ModifyNpcFeelValue);
            RegisterCommand("RL", "重新加载", Reload);
            RegisterCommand("set_main_adversary_pet_id", "设置主宠物ID [宠物ID]", SetMainAdversaryPetID);
            RegisterCommand("add_bag_slot_count", "[数量]", AddBagSlotCount);
            RegisterCommand("add_player_bag_max_weight", "[数量]", AddPlayerBagMaxWeight);
            RegisterCommand("UnLock_Construction", "解锁建筑 [ID]", UnLockConstruction);
            RegisterCommand("sleep", "休息 [小时]", Sleep);
            RegisterCommand("accept_quest", "接受任务 [ID]", AcceptQuest);
            RegisterCommand("abandon_quest", "放弃任务 [ID]", AbandonQuest);
            RegisterCommand("upgrade_score", "提升学分 [目标分值]", UpgradeScore);
            RegisterCommand("complete_quest", "完成任务 [ID]", CompleteQuest);
            RegisterCommand("upgrade_point_race_score", "设置积分赛积分 [目标分值]", UpgradePointRaceScore);
        }

        /// <summary>
        /// 注册指令
        /// </summary>
        public void RegisterCommand(string cmd, string desc, Action<string[]> handler)
        {
            // The indexer overwrites an existing entry, so registering a name again, in any letter
            // case, replaces the earlier handler and description.
            mCommands[cmd] = new CommandHandler
            {
                description = desc,
                handler = handler
            };
        }

        /// <summary>
        /// 执行指令入口
        /// </summary>
        public void ExecuteCommand(string input)
        {
            // Null or empty input returns silently, with nothing logged.
            if (string.IsNullOrEmpty(input)) return;

            // Splits only on the space character and drops empty pieces. Example: "add_item  1001
            // 5" gives ["add_item", "1001", "5"]. Tabs are not separators, and no argument can
            // contain a space.
            string[] parts = input.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Needed for input made only of spaces, which Split turns into an empty array.
            if (parts.Length == 0) return;

            string cmd = parts[0].ToLower();
            // Example: "sleep 8" gives cmd "sleep" and args ["8"]. A command with no arguments
            // gets an empty array, never null.
            string[] args = parts.Skip(1).ToArray();

            if (mCommands.TryGetValue(cmd, out var command))
            {
                // If a handler throws, the exception leaves this method before the success log
                // below. A registered entry with a null handler still logs success.
                command.handler?.Invoke(args);
                Debug.Log("执行成功: " + input);
            }
            else
            {
                // Unknown names only log a warning and change nothing.
                Debug.LogWarning("指令错误: " + cmd);
            }
        }

        /// <summary>
        /// 添加道具
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void AddItem(string[] args)
        {
            if (args.Length < 2)
            {
                throw new ArgumentException("参数不足！");
            }

            // Both values must be integers; text such as "abc" makes int.Parse throw.
            int id = int.Parse(args[0]);
            int count = int.Parse(args[1]);
            // With no third argument, an empty array is sent rather than null.
            string[] keyValues = new string[0];

            // 关键字支持
            if (args.Length > 2)
            {
                // The optional third argument is split on ';'. Example: "a,1;b,2" gives ["a,1",
                // "b,2"]; each piece is passed on unparsed.
                keyValues = args[2].Split(';');
            }

            Game.Interface.SendCommand(new Command_AddInventoryIntoBag()
            {
                ItemID = id,
                Count = count,
                KeyValues = keyValues
            });
        }

        /// <summary>
        /// 添加宠物
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void AddPet(string[] args)
        {
            if (args.Length < 3)
            {
                throw new ArgumentException("参数不足！");
            }

            int id = int.Parse(args[0]);
            int count = int.Parse(args[1]);
            int level = int.Parse(args[2]);
            // One AddPetFromHelp call per requested pet. A count of 0 or less adds none.
            for (int i = 0; i < count; i++)
            {
                this.GetSystem<PetSystem>().AddPetFromHelp(id, level);
            }

        }

        /// <summary>
        /// 添加金币
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void AddCoin(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }

            int num = int.Parse(args[0]);

            // Amounts of 0 or less do nothing, so this command cannot remove coins.
            if (num > 0)
            {
                Game.Interface.SendCommand<int>(new Command_IncrementStateFlag<int>()
                {
                    Flag = ConfigModel.Flag_PlayerModel_Coin,
                    Key = ConfigModel.Flag_PlayerModel_Coin,
                    DefaultValue = num,
                });
                // Also raises a TakeItemEvent for the same amount, so listeners see the coins as
                // an obtained item in addition to the state change.
                var eventArgs = new TakeItemEvent();
                // 金币
                eventArgs.ItemID = 10055;
                eventArgs.Count = num;
                TypeEventSystem.Global.Send(eventArgs);
            }

        }

        /// <summary>
        /// 解锁工艺
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void UnLockCraft(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }
            int num = int.Parse(args[0]);
            Game.Interface.SendCommand(new Command_UnLockCraft()
            {
                CraftID = num,
            });
        }

        /// <summary>
        /// 修改NPC好感度
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void ModifyNpcFeelValue(string[] args)
        {
            if (args.Length < 2)
            {
                throw new ArgumentException("参数不足！");
            }
            int npcID = int.Parse(args[0]);
            int value = int.Parse(args[1]);
            Game.Interface.SendCommand(new Command_ModifyNpcFeelValue()
            {
                NpcID = npcID,
                Value = value,
            });
        }

        /// <summary>
        /// 重新加载
        /// </summary>
        /// <param name="args"></param>
        public void Reload(string[] args)
        {
            // Ignores its arguments and only broadcasts an empty QuestUpdateEvent.
            TypeEventSystem.Global.Send<QuestUpdateEvent>();
        }

        /// <summary>
        /// 设置主宠物ID
        /// </summary>
        /// <exception cref="ArgumentException"></exception>
        public void SetMainAdversaryPetID(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }

            int num = int.Parse(args[0]);
            // The parsed number is sent as DefaultValue of a set-flag command, with Flag and Key
            // both set to the main-pet constant.
            Game.Interface.SendCommand<int>(new Command_SetGameStateFlag<int>()
            {
                Flag = ConfigModel.Flag_PlayerModel_MainAdversaryPetID,
                Key = ConfigModel.Flag_PlayerModel_MainAdversaryPetID,
                DefaultValue = num,
            });
        }

        /// <summary>
        /// 添加背包格子数
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void AddBagSlotCount(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }

            int num = int.Parse(args[0]);
            Game.Interface.SendCommand(new Command_AddContainerSlotCount()
            {
                ContainerID = ConfigModel.ContainerDataID_Bag,
                Count = num,
            });
        }

        /// <summary>
        /// 添加玩家背包最大重量
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void AddPlayerBagMaxWeight(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }
            int num = int.Parse(args[0]);
            Game.Interface.SendCommand(new Command_AddPlayerBagMaxWeight()
            {
                Value = num,
            });
        }

        /// <summary>
        /// 解锁建筑
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void UnLockConstruction(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }
            int num = int.Parse(args[0]);
            Game.Interface.SendCommand(new Command_UnLockConstruction()
            {
                ConstructionId = num,
            });
        }

        /// <summary>
        /// 休息
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void Sleep(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }
            // Parsed as a float, so fractional hours work.
            float num = float.Parse(args[0]);
            // Hours are multiplied by 3600. Example: "sleep 1.5" gives Duration 5400.
            Game.Interface.SendCommand(new Command_Sleep()
            {
                Duration = num * 3600,
                Text = "休息了一段时间...".Localized()
            });
        }

        /// <summary>
        /// 接受任务
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void AcceptQuest(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }

            int num = int.Parse(args[0]);
            // Uses -1 as the NPC ID and sets ForceActivation, since this command has no NPC giving
            // the quest.
            Game.Interface.SendCommand(new Command_AcceptQuest()
            {
                QuestID = num,
                NpcID = -1,
                ForceActivation = true,
            });
        }

        /// <summary>
        /// 放弃任务
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void AbandonQuest(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }

            int num = int.Parse(args[0]);
            Game.Interface.SendCommand(new Command_AbandonQuest()
            {
                Config = num,
            });
        }

        /// <summary>
        /// 提升学分
        /// </summary>
        public void UpgradeScore(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }

            int num = int.Parse(args[0]);

            Game.Interface.SendCommand(new Command_UpgradeScore()
            {
                TargetScore = num,
            });
        }

        // 任务完成
        public void CompleteQuest(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }
            int questID = int.Parse(args[0]);
            // Marks the player's quest record as ready to turn in before the turn-in command is
            // sent. If no record has that ConfigID, Find returns null and this line throws
            // NullReferenceException.
            this.GetModel<PlayerModel>().QuestDatas.Find(d=>d.ConfigID == questID).Status = (int)QuestStatus.CanTurnIn;

            // The turn-in command takes the quest ID as a string, so the parsed integer is
            // converted back.
            Game.Interface.SendCommand(new Command_TurnInQuest()
            {
                QuestID = questID.ToString(),
            });
        }

        /// <summary>
        /// 设置积分赛积分
        /// </summary>
        /// <param name="args"></param>
        /// <exception cref="ArgumentException"></exception>
        public void UpgradePointRaceScore(string[] args)
        {
            if (args.Length < 1)
            {
                throw new ArgumentException("参数不足！");
            }
            int num = int.Parse(args[0]);

            // Sets the point-race score flag to the parsed value through the same set-flag command
            // used for the main pet ID.
            Game.Interface.SendCommand<int>(new Command_SetGameStateFlag<int>()
            {
                Flag = ConfigModel.Flag_PlayerModel_PlayerPointRaceScore,
                Key = ConfigModel.Flag_PlayerModel_PlayerPointRaceScore,
                DefaultValue = num,
            });
        }
    }
}
