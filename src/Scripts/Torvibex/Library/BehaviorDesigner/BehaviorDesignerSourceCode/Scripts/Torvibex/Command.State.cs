/*
 * Defines QFramework commands that change game state: starting a new game, sleeping to end the
 * day, turning in quests, moving items between the bag, the shortcut bar and scene containers,
 * granting buffs, restoring pets, placing decorations and tiles, unlocking content, and advancing
 * score and title progress. Callers fill a command's public fields and then send it, and OnExecute
 * gets systems and models through GetSystem and GetModel. Most persistent values go through
 * GameStateSystem as a flag and key pair, often the same constant twice. Commands also send each
 * other: Command_Sleep stops time and resumes it only inside the settlement panel's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cfg.construction;
using cfg.craft;
using cfg.score;
using Torvibex;
using QFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace Torvibex
{
    /// <summary>
    /// Resets the player's data and calls Init on each system, creates the save, stores a CG name
    /// in a temp flag, and then changes to the "CG" scene.
    /// </summary>
    public class Command_NewGame : AbstractCommand
    {
        /// <summary>
        /// Each entry is written as a string flag, so this must be non-null; a foreach over a null
        /// dictionary throws.
        /// </summary>
        public Dictionary<string,string> CustomParameter;
        public string PlayerName;
        
        protected override void OnExecute()
        {
            PlayerModel playerModel = this.GetModel<PlayerModel>();
            // QuestDatas is replaced with a new empty collection, not cleared in place.
            playerModel.QuestDatas = new ();

            this.GetSystem<DateSystem>().Init();            //日期系统

            this.GetSystem<TilemapSystem>().Init();     //地图系统

            this.GetSystem<ConstructionSystem>().Init();    //建筑物系统
            // The new construction comes back through the out parameter, and its State is
            // overwritten on the next line.
            this.GetSystem<ConstructionSystem>().AddConstructionData(10000001, 14, 3, out var constructionData);     //预置建筑-家
            constructionData.State = E_ConstructionState.BuiltInHome;

            // Old containers and item entries are dropped before the four fixed containers below
            // are created.
            playerModel.ContainerDataList.Clear();      //背包初始化
            playerModel.InventoryItemDataDic.Clear();
            // Capacities are bag 7, shortcut bar 10, pointer 1 and simulate 99999.
            this.GetSystem<InventorySystem>().CreateContainer(ConfigModel.ContainerDataID_Bag, ContainerType.Bag, 7, out var containerData);
            this.GetSystem<InventorySystem>().CreateContainer(ConfigModel.ContainerDataID_ShortcutBar, ContainerType.ShortcutBar, 10, out var containerData_A);
            this.GetSystem<InventorySystem>().CreateContainer(ConfigModel.ContainerDataID_Pointer, ContainerType.Wild, 1, out var containerData_B);
            this.GetSystem<InventorySystem>().CreateContainer(ConfigModel.ContainerDataID_Simulate, ContainerType.Wild, 99999, out var containerData_E);       //入库模拟


            this.GetSystem<CraftSystem>().Init();
            this.GetSystem<CollectionSystem>().Init();
            this.GetSystem<PetSystem>().Init();

            playerModel.FarmDatas.Clear();
            this.GetSystem<ManageSystem>().Init();

            this.GetSystem<BattleSystem>().Init();
            this.GetSystem<MiningSystem>().Init();

            this.GetSystem<BuffSystem>().Init();

            this.GetSystem<DecorationSystem>().Init();


            GameStateSystem gameStateSystem = this.GetSystem<GameStateSystem>();        //初始化游戏状态系统
            // The name and custom-parameter flags are written only after this Init has run.
            gameStateSystem.Init();

            gameStateSystem.SetString(ConfigModel.Flag_PlayerModel_Name, ConfigModel.Flag_PlayerModel_Name, PlayerName);
            foreach (var item in CustomParameter)
            {
                // For example, an entry with key "Hair" is stored under
                // Flag_PlayerModel_CustomParameter + "_Hair".
                gameStateSystem.SetString(ConfigModel.Flag_PlayerModel_CustomParameter, ConfigModel.Flag_PlayerModel_CustomParameter +"_" + item.Key, item.Value);
            }

            this.GetSystem<SaveSystem>().NewSaveData(PlayerName);

            string cgName;
            cgName = "Tmieline_00001";
            // The temp CG flag is written before the scene change command is sent.
            this.SendCommand(new Command_SetGameStateFlag<string>
            {
                Flag = ConfigModel.Flag_Temp_CGName,
                Key = ConfigModel.Flag_Temp_CGName,
                DefaultValue = cgName
            });
            this.SendCommand<Command_ChangeScene>(new Command_ChangeScene
            {
                NextSceneName = "CG",
            });

        }

    }
    /// <summary>
    /// Writes the last scene, room, construction ID and position into GameStateSystem; the string
    /// fields default to "" so unset fields are saved as empty strings, not null.
    /// </summary>
    public class Command_SetPlayerLastPosition : AbstractCommand
    {

        public string LastSceneName = "";
        public string LastRoomName = "";
        public string IntoConstructionID = "";
        /// <summary>
        /// Both coordinates are stored as floats without rounding.
        /// </summary>
        public float CurrutScenePositionX;
        public float CurrutScenePositionY;
        protected override void OnExecute()
        {
            GameStateSystem gameStateSystem = this.GetSystem<GameStateSystem>();

            gameStateSystem.SetString(ConfigModel.Flag_PlayerModel_LastSceneName, ConfigModel.Flag_PlayerModel_LastSceneName, LastSceneName);
            gameStateSystem.SetString(ConfigModel.Flag_PlayerModel_LastRoomName, ConfigModel.Flag_PlayerModel_LastRoomName, LastRoomName);
            gameStateSystem.SetFloat(ConfigModel.Flag_PlayerModel_CurrutScenePositionX, ConfigModel.Flag_PlayerModel_CurrutScenePositionX, CurrutScenePositionX);
            gameStateSystem.SetFloat(ConfigModel.Flag_PlayerModel_CurrutScenePositionY, ConfigModel.Flag_PlayerModel_CurrutScenePositionY, CurrutScenePositionY);
            gameStateSystem.SetString(ConfigModel.Flag_PlayerModel_IntoConstructionID, ConfigModel.Flag_PlayerModel_IntoConstructionID, IntoConstructionID);



        }

    }
    /// <summary>
    /// Stops time, closes the ESC panel and opens the daily settlement panel; the day-reset work
    /// runs only when the panel invokes AfterDailySettlement.
    /// </summary>
    public class Command_Sleep : AbstractCommand
    {

        /// <summary>
        /// Passed to the panel as SleepDuration and MaskText.
        /// </summary>
        public float Duration;
        public string Text;

        protected override void OnExecute()
        {
            // Time stays off while the settlement panel is open and is switched back on inside the
            // callback.
            this.SendCommand(new Command_SetTimeSwitch(){On = false});

            UIKit.ClosePanel<UIEscMenuPanel>();         //关闭ESC面板（关闭时已锁定输入）

            UIKit.OpenPanel<UIDailySettlementPanel>(UILevel.PopUI, new UIDailySettlementPanelData
            {
                SleepDuration = Duration,
                MaskText = Text,
                AfterDailySettlement = () =>
                {
                    var playerModel = this.GetModel<PlayerModel>();

                    // Command_SetPlayerCurSTM adds Value to the current stamina and clamps the
                    // result, so passing the maximum fills it: current 20 and max 100 give 120,
                    // which is clamped to 100.
                    this.SendCommand(new Command_SetPlayerCurSTM
                    {
                        Value = playerModel.PlayerMaxSTM
                    });        //恢复角色体力


                    playerModel.DailyGiftRecord.Clear();     //礼物记录

                    playerModel.QuestAcceptLockRecord.Clear();

                    // The loop writes to the PetData objects held by PetSystem, which covers every
                    // pet in that list, not only the pets with the player.
                    List<PetData> list = this.GetSystem<PetSystem>().PetData;      //宠物恢复
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i].CurrentHP = list[i].GetAttr_HP();
                        list[i].CurrentSTM = list[i].GetAttr_STM();
                        list[i].CurrentMood = list[i].GetMoodMax();
                    }

                    // An empty QuestData with IsNew false is sent instead of a real quest.
                    TypeEventSystem.Global.Send(new QuestUpdateEvent { Data = new QuestData(), IsNew = false });

                    this.GetSystem<BuffSystem>().ClearAllBuff();        //清除所有BUFF
                    
                    this.SendCommand(new Command_SetTimeSwitch(){On = true});       //计时器开

                    this.GetSystem<DecorationSystem>().TempStallDailyUpdate();  //流动商下架处理

                    UIKit.OpenPanel<UIEscMenuPanel>();          //打开ESC面板

                    // Only an AutoSave value of exactly 1 saves; any other value skips it.
                    if(this.GetModel<ConfigModel>().AutoSave == 1)
                    {
                        this.GetSystem<SaveSystem>().Save();                       //存档
                    }

                }
            });
        }
    }
    public class Command_TurnInQuest : AbstractCommand
    {
        public string QuestID;

        /// <summary>
        /// Fetched again on every execution, so the field holds only the most recent instance.
        /// </summary>
        private QuestSystem mQuestSystem;
        protected override void OnExecute()
        {
            // Plays the sound for entry 10044 of the TBAudio table before delegating the turn-in.
            AudioKit.PlaySound(this.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[10044].AudioName);
            this.mQuestSystem = this.GetSystem<QuestSystem>();
            mQuestSystem.TurnInQuest(QuestID);
        }
    }
    /// <summary>
    /// Writes DefaultValue under Flag and Key with the setter that matches its runtime type, and
    /// returns DefaultValue whether or not the write succeeded.
    /// </summary>
    public class Command_SetGameStateFlag<T> : AbstractCommand<T>
    {
        public string Flag;
        public string Key;
        public T DefaultValue;

        protected override T OnExecute()
        {
            // A null or empty Key returns at once and writes nothing.
            if (string.IsNullOrEmpty(Key)) return DefaultValue;
            var gameStateSystem = this.GetSystem<GameStateSystem>();

            try
            {
                // The match uses the runtime value, so a null string matches no case, and types
                // such as double or long fall to default and throw; both cases are caught below.
                switch (DefaultValue)
                {
                    case bool v:
                        gameStateSystem.SetBool(Flag, Key, v);
                        break;
                    case int v:
                        gameStateSystem.SetInt(Flag, Key, v);
                        break;
                    case string v:
                        gameStateSystem.SetString(Flag, Key, v);
                        break;
                    case float v:
                        gameStateSystem.SetFloat(Flag, Key, v);
                        break;
                    default:
                        throw new NotSupportedException($"不支持的类型：{typeof(T).Name}");
                }
                return DefaultValue;
            }
            catch (Exception ex)
            {
                Debug.LogError($" {Key}: {ex.Message}");
                return DefaultValue;
            }
        }
    }
    /// <summary>
    /// Tops up partial stacks of the same item in the shortcut bar and then the bag, next tries a
    /// whole transfer into those containers, and drops any remainder into the current scene's
    /// container at the player's position.
    /// </summary>
    public class Command_TransferInventoryIntoBag : AbstractCommand
    {
        public InventoryItemData ItemData;
        protected override void OnExecute()
        {
            var inventorySystem = this.GetSystem<InventorySystem>();

            int maxStack = this.SendQuery<int>(new Query_InventoryMaxStack() { ItemID = ItemData.ItemID });
            int mapID = this.SendQuery(new Query_CurrentSceneMapID());
            // For example, map ID 3 gives ContainerDataID_Scene + "_3"; the container is created
            // as Wild with capacity 99999 only if it doesn't exist yet.
            string mapContainerDataID = $"{ConfigModel.ContainerDataID_Scene}_{mapID.ToString()}";
            inventorySystem.GetContainer(mapContainerDataID, out ContainerData containerData);
            if(containerData == null)
            {
                ContainerData containerData1;
                inventorySystem.CreateContainer(mapContainerDataID, ContainerType.Wild, 99999 , out containerData1);
            }

            // The order of this list sets the priority: the shortcut bar is filled before the bag.
            List<string> containerDataIDs = new List<string>
            {
                ConfigModel.ContainerDataID_ShortcutBar,
                ConfigModel.ContainerDataID_Bag
            };
            List<InventoryItemData> availableContainers = new List<InventoryItemData>();

            foreach (string containerName in containerDataIDs)
            {
                inventorySystem.GetContainerInventory(containerName, out var data);

                foreach (var itemData in data)
                {
                    // Only stacks of the same ItemID that are still below maxStack are collected.
                    if (itemData.ItemID == ItemData.ItemID && itemData.Count < maxStack)
                    {
                        availableContainers.Add(itemData);
                    }
                }
            }

            foreach (var itemData in availableContainers)
            {
                // Example: maxStack 99, a stack of 90 and 15 incoming give a remaining capacity of
                // 9; since 15 >= 9, the stack gains 9 and 6 are left for the next stack; with 5
                // incoming, all 5 move and the count reaches 0.
                int remainingCapacity = maxStack - itemData.Count;

                if (ItemData.Count >= remainingCapacity)
                {
                    inventorySystem.ChangeItemCount(itemData, remainingCapacity);
                    inventorySystem.ChangeItemCount(ItemData, -remainingCapacity);
                }
                else
                {
                    inventorySystem.ChangeItemCount(itemData, ItemData.Count);
                    inventorySystem.ChangeItemCount(ItemData, -ItemData.Count);
                }
                // Returns as soon as the incoming item is used up, so no empty stack goes on to
                // the later steps.
                if (ItemData == null || ItemData.Count == 0)
                {
                    return;
                }
            }
            if (ItemData != null && ItemData.Count != 0)
            {
                foreach (var containerDataID in containerDataIDs)
                {
                    // The first container that accepts the transfer ends the command.
                    if (inventorySystem.TransferInventory(containerDataID, ItemData)) 
                    {
                        return; 
                    }
                }
            }

            if (ItemData != null && ItemData.Count != 0)
            {
                // The player's position is cast to int, which truncates toward zero (-2.7 becomes
                // -2), while Command_TransferInventoryIntoScene rounds.
                inventorySystem.TransferInventory(mapContainerDataID, 0, (int)Player.Instance.gameObject.transform.position.x, (int)Player.Instance.gameObject.transform.position.y, ItemData);
                Debug.Log($"道具{ItemData.ItemID}溢出了{ItemData.Count}");
            }
        }

    }
    /// <summary>
    /// Drops ItemData into the current map's scene container at the given position, creating that
    /// container first if it is missing.
    /// </summary>
    public class Command_TransferInventoryIntoScene : AbstractCommand
    {
        public InventoryItemData ItemData;
        public float PositionX;
        public float PositionY;
        protected override void OnExecute()
        {


            var inventorySystem = this.GetSystem<InventorySystem>();

            int mapID = this.SendQuery(new Query_CurrentSceneMapID());
            string mapContainerDataID = $"{ConfigModel.ContainerDataID_Scene}_{mapID.ToString()}";
            inventorySystem.GetContainer(mapContainerDataID, out ContainerData containerData);
            if(containerData == null)
            {
                ContainerData containerData1;
                inventorySystem.CreateContainer(mapContainerDataID, ContainerType.Wild, 99999 , out containerData1);
            }

            // Mathf.RoundToInt rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            this.GetSystem<InventorySystem>().TransferInventory(mapContainerDataID, 0, Mathf.RoundToInt(PositionX), Mathf.RoundToInt(PositionY), ItemData);
        }

    }
    /// <summary>
    /// Only broadcasts UnLoadItemEvent; the listeners do the work.
    /// </summary>
    public class Command_UnLoadItem : AbstractCommand
    {
        protected override void OnExecute()
        {
            TypeEventSystem.Global.Send(new UnLoadItemEvent());

        }

    }
    /// <summary>
    /// Grants or refreshes the encounter battle buff, applies an increment of -100 to the coin
    /// flag, and shows a tip.
    /// </summary>
    public class Command_TrainingPet : AbstractCommand
    {
        protected override void OnExecute()
        {

            var model = this.GetModel<PlayerModel>();

            GetEncounterBattleUpBuff(0.3f, 2400);               //“遇敌战力提升”

            this.SendCommand(new Command_IncrementStateFlag<int>  //设置元宝
            {
                Flag = ConfigModel.Flag_PlayerModel_Coin,
                Key = ConfigModel.Flag_PlayerModel_Coin,
                DefaultValue = -100
            });
            TypeEventSystem.Global.Send(new CommonTipsEvent()
            {
                TipsText = "你获得了一项增益！".Localized()
            });
        }
        /// <summary>
        /// If a buff of this type already exists, only its RemainingTime is reset to its own
        /// Duration and the arguments are ignored; otherwise a new buff is added with the given
        /// correction and duration (0.3 and 2400 from OnExecute).
        /// </summary>
        public void GetEncounterBattleUpBuff(float effectValue, float duration)
        {
            var list = this.GetSystem<BuffSystem>().Buffs;
            EncounterBattleUpBuff readingBuff;

            foreach (var item in list)
            {
                if(item is EncounterBattleUpBuff)
                {
                    readingBuff = item as EncounterBattleUpBuff;
                    readingBuff.RemainingTime = readingBuff.Duration;
                    return;
                }
            }

            readingBuff = new EncounterBattleUpBuff();
            readingBuff.Correction = effectValue;
            readingBuff.Duration = duration;
            readingBuff.RemainingTime = duration;

            this.GetSystem<BuffSystem>().AddBuff(readingBuff);
        }

    }
    /// <summary>
    /// Same flow as Command_TrainingPet, but with ReadingBuff at correction 0.1 and duration 2400.
    /// </summary>
    public class Command_Reading : AbstractCommand
    {
        protected override void OnExecute()
        {

            var model = this.GetModel<PlayerModel>();

            GetReadingBuff(0.1f, 2400);       //“阅读专注”

            this.SendCommand(new Command_IncrementStateFlag<int>  //设置元宝
            {
                Flag = ConfigModel.Flag_PlayerModel_Coin,
                Key = ConfigModel.Flag_PlayerModel_Coin,
                DefaultValue = -100
            });
            TypeEventSystem.Global.Send(new CommonTipsEvent()
            {
                TipsText = "获得对战经验值提升BUFF".Localized()
            });
        }

        /// <summary>
        /// An existing ReadingBuff keeps its Correction and Duration and is only refreshed; a new
        /// one is added only when none is found.
        /// </summary>
        public void GetReadingBuff(float effectValue, float duration)
        {
            var list = this.GetSystem<BuffSystem>().Buffs;
            ReadingBuff readingBuff;

            foreach (var item in list)
            {
                if(item is ReadingBuff)
                {
                    readingBuff = item as ReadingBuff;
                    readingBuff.RemainingTime = readingBuff.Duration;
                    return;
                }
            }

            readingBuff = new ReadingBuff();
            readingBuff.Correction = effectValue;
            readingBuff.Duration = duration;
            readingBuff.RemainingTime = duration;

            this.GetSystem<BuffSystem>().AddBuff(readingBuff);
        }

    }

    /// <summary>
    /// Fully restores only the pets whose LocationStatus is WithPlayer, and also clears Condition
    /// to its default and resets its round counter.
    /// </summary>
    public class Command_RecoverAllWithPlayerPet : AbstractCommand
    {
        protected override void OnExecute()
        {
            this.GetSystem<PetSystem>().GetAllPetData(LocationStatus.WithPlayer, "", "", out List<PetData> petDatas);
            foreach (var petData in petDatas)
            {
                petData.CurrentHP = petData.GetAttr_HP();
                petData.CurrentSTM = petData.GetAttr_STM();
                petData.CurrentMood = petData.GetMoodMax();
                petData.Condition = default;
                petData.ConditionRoundCount = 0;
            }
        }
    }

    public class Command_SetDecoration : AbstractCommand
    {
        public InventoryItemData ItemData;
        public Vector2 Position;
        public int VariantIndex;

        protected override void OnExecute()
        {
            // The decoration is added first and then exactly one item is taken from ItemData's
            // stack.
            this.GetSystem<DecorationSystem>().AddDecorationData(ItemData.ItemID, Position.x, Position.y, VariantIndex, out var Data);
            this.GetSystem<InventorySystem>().ChangeItemCount(ItemData, -1);
        }
    }

    public class Command_TilemapSetPavage : AbstractCommand
    {
        public int ConfigID;
        public Vector2 Position;

        protected override void OnExecute()
        {
            // World coordinates are converted to a cell by the TilemapMgr singleton before the
            // pavage is set.
            Vector3Int cellPosition = TilemapMgr.Instance.WorldToCell(Position);
            TilemapMgr.Instance.SetPavage(cellPosition, ConfigID);
        }
    }

    public class Command_UnLockConstruction : AbstractCommand
    {
        public int ConstructionId;

        protected override void OnExecute()
        {
            this.GetSystem<ConstructionSystem>().UnLockConstruction(ConstructionId);
        }

    }

    public class Command_UnLockCraft : AbstractCommand
    {
        public int CraftID;

        protected override void OnExecute()
        {
            this.GetSystem<CraftSystem>().UnLockCraft(CraftID);
        }

    }

    /// <summary>
    /// Value is a delta, not an absolute value: current 50, Value -80 and max 100 give clamp(-30) =
    /// 0.
    /// </summary>
    public class Command_SetPlayerCurSTM : AbstractCommand
    {
        public float Value;

        protected override void OnExecute()
        {
            var _GameStateSystem = this.GetSystem<GameStateSystem>();
            var playerModel = this.GetModel<PlayerModel>();

            _GameStateSystem.SetFloat(ConfigModel.Flag_PlayerModel_PlayerCurSTM,
                ConfigModel.Flag_PlayerModel_PlayerCurSTM,
                Mathf.Clamp(playerModel.PlayerCurSTM + Value, 0, playerModel.PlayerMaxSTM));
        }
    }

    public class Command_SetUpStall : AbstractCommand
    {
        public int ShopID;

        protected override void OnExecute()
        {
            var playerModel = this.GetModel<PlayerModel>();
            // Only the first decoration whose ShopID matches is changed; if none matches, no event
            // is sent.
            var sData = playerModel.mDecorationDatas.Find(d => d.ShopID == ShopID);
            if (sData != null)
            {
                sData.HasSetUpStall = true;
                // The int overload of Random.Range excludes its maximum, so this gives 3 or 4.
                sData.RemainingDate = UnityEngine.Random.Range(3, 5);
                TypeEventSystem.Global.Send(new SetUpStallSucceedEvent { ShopID = ShopID });
            }
        }

    }

    public class Command_SetTimeSwitch : AbstractCommand
    {
        public bool On;

        protected override void OnExecute()
        {
            var dateSystem = this.GetSystem<DateSystem>();
            // Command_Sleep sets this to false and then true around the daily settlement.
            dateSystem.TimeSwitch = On;
        }
    }

    /// <summary>
    /// Picks the title key from the school year read before the increment: 1 gives level_1, 2 gives
    /// level_2, and any other value gives level_end. Then it increments the year and adds 1 to that
    /// title's score.
    /// </summary>
    public class Command_UpgradeScoreTitle : AbstractCommand
    {
        protected override void OnExecute()
        {

            int year = this.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_SchoolYear });

            string titleLevel;
            switch (year)
            {
                case 1:
                titleLevel = "score_title_level_1";
                    break;
                case 2:
                titleLevel = "score_title_level_2";
                    break;
                default:
                titleLevel = "score_title_level_end";
                    break;
            }


            this.SendCommand(new Command_IncrementStateFlag<int>() { Flag = ConfigModel.Flag_PlayerModel_SchoolYear, Key = ConfigModel.Flag_PlayerModel_SchoolYear, DefaultValue = 1 });

            this.GetSystem<ScoreSystem>().UpdateScoreData(titleLevel, 1);
            TypeEventSystem.Global.Send(new SpecifiedBehaviorEvent
            {
                Key = "UpgradeScoreTitle",
            });

        }
    }

    /// <summary>
    /// Forwards ScoreKey and ScoreValue to ScoreSystem.UpdateScoreData unchanged.
    /// </summary>
    public class Command_UpdateScoreData : AbstractCommand
    {
        public string ScoreKey;
        public int ScoreValue;
        protected override void OnExecute()
        {
            this.GetSystem<ScoreSystem>().UpdateScoreData(ScoreKey, ScoreValue);
        }
    }

    /// <summary>
    /// Raises the score toward TargetScore by marking score-table entries complete in DataList
    /// order, subtracting each completed entry's ScoreValue from the remaining need.
    /// </summary>
    public class Command_UpgradeScore : AbstractCommand
    {
        public int TargetScore;

        protected override void OnExecute()
        {
            var playerModel = this.GetModel<PlayerModel>();
            var scoreConfig = this.GetModel<ConfigModel>().GetTable().TbScore;
            var scoreSystem = this.GetSystem<ScoreSystem>();
            int currentScore = scoreSystem.GetCurrentScore();
            Debug.Log($"当前分值：{currentScore}");
            Debug.Log($"目标分值：{TargetScore}");
            // Example: target 50 and current 30 need 20; an entry worth 15 leaves 5, a next entry
            // worth 10 leaves -5, and the loop stops, so the target can be overshot.
            int needScore = TargetScore - currentScore;
            Debug.Log($"需要升级分值：{needScore}");
            if (needScore <= 0)
            {
                return;
            }

            foreach (var item in scoreConfig.DataList)
            {
                // The check runs before each entry, so the loop stops once the need reaches zero
                // or less.
                if (needScore <= 0) { break; }
                string titleFlagKey = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_{item.Id}";
                int titleCount = this.SendQuery(new Query_GetGameStateFlag<int>() { Key = titleFlagKey });
                // Entries already at or above TargetCount are skipped and don't reduce the need.
                if (titleCount < item.TargetCount)
                {
                    needScore -= item.ScoreValue;
                    this.SendCommand(new Command_SetGameStateFlag<int>
                    {
                        Flag = ConfigModel.Flag_PlayerModel_ScoreRecord,
                        Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_{item.Id}",
                        DefaultValue = item.TargetCount
                    });

                    // The unlock flag is written only if it isn't already true.
                    bool IsUnLock = this.SendQuery(new Query_GetGameStateFlag<bool>() { Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord_Unlock}_{item.Id}" });
                    if (!IsUnLock)
                    {
                        this.SendCommand(new Command_SetGameStateFlag<bool>
                        {
                            Flag = ConfigModel.Flag_PlayerModel_ScoreRecord_Unlock,
                            Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord_Unlock}_{item.Id}",
                            DefaultValue = true
                        });
                    }
                    int year = this.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_SchoolYear });

                    //检查是否有待升级的称号
                    ScoreTitleLevel nextLevel = scoreSystem.GetNextScoreTitleLevel();
                    // Recomputed with a fresh GetCurrentScore for each completed entry, so the
                    // flag's final value comes from the last entry processed.
                    this.SendCommand(new Command_SetGameStateFlag<bool>
                    {
                        Flag = ConfigModel.Flag_PlayerModel_SchoolYearCanUpgrade,
                        Key = ConfigModel.Flag_PlayerModel_SchoolYearCanUpgrade,
                        DefaultValue = nextLevel != null && scoreSystem.GetCurrentScore() >= nextLevel.ScoreValue
                    });
                }
            }
        }
    }


    

    /// <summary>
    /// Payload carrying only the ID of the item used.
    /// </summary>
    public class UseItemEvent
    {
        public int ItemID;
    }
}
