/*
 * Checks the day clock, sleep and pass-out, buffs, scene transfers, interactive devices, plots and
 * the debug console by building scene objects in code and driving them with key presses, clicks
 * and direct system calls. Most tests begin with NewGame from GameTest and read state back through
 * game-state flag queries, models and systems. Trigger and Place build walk-in and interact boxes
 * at a position, usually Ahead of the player or at its interact focus; Npc spawns a dialogue NPC
 * and Choose clicks a dialogue option by its text. Saved records the single save file before an
 * action and returns a check that waits for a file of another name, while Logged and Console_
 * capture console output while a line runs.
 */
using System;
using System.IO;
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static Torvibex.PlotActionData;
using Object = UnityEngine.Object;

namespace Torvibex.Tests
{
    /// <summary>Time, sleep, pass-out, buffs, world triggers, plot and the console (jobs 70-77).</summary>
    public class TimeTests : GameTest
    {
        /// <summary>
        /// NPC id used for the inn NPC spawned by Npc and as the key of the feel flag and the feel
        /// query.
        /// </summary>
        const int Bram = 10005;
        static DateSystem Date => System<DateSystem>();
        static PlayerModel PlayerM => Model<PlayerModel>();
        /// <summary>
        /// Generic form of the flag query; Coins reads the coin flag as an int, which starts at 50
        /// after NewGame in these tests.
        /// </summary>
        static T Flag<T>(string key) => Game.Interface.SendQuery(new Query_GetGameStateFlag<T> { Key = key });
        static int Coins => Flag<int>(ConfigModel.Flag_PlayerModel_Coin);
        static int Count(int item) => System<InventorySystem>().GetInventoryCount(item);
        /// <summary>
        /// Sends the value as the command's Value; the tests pass negatives such as -90 or -100 to
        /// drain stamina.
        /// </summary>
        static void Stm(float delta) => Game.Interface.SendCommand(new Command_SetPlayerCurSTM { Value = delta });

        /// <summary>
        /// hold sets how long the key stays down; longer holds are used where a walk into a trigger
        /// or an interaction needs time, such as 0.3 of 'd' or 1 of 'e'.
        /// </summary>
        static void Key(string key, float hold = Dt)
        {
            HostInput.SetKey(key, true);
            Frames(hold);
            HostInput.SetKey(key, false);
            Frames(0.2f);
        }

        /// <summary>What the game logs meanwhile.</summary>
        static string Logged(Action act)
        {
            // Console.Out is process-wide, so the old writer is restored in finally even when act
            // throws; otherwise later output would keep going into this StringWriter.
            var old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { act(); } finally { Console.SetOut(old); }
            return sw.ToString();
        }

        /// <summary>F1 (OpenTest on, as in the host), then the line typed and submitted.</summary>
        static string Console_(string line)
        {
            Object.FindObjectOfType<GameRoot>().OpenTest = true;
            Key("f1");
            var input = UIKit.GetPanel<UIControlConsolePanel>().if_Input;
            // The text is set and onSubmit invoked by hand, as pressing Enter would; the 0.5 of
            // frames inside the capture lets output that follows the submit land in the log too.
            return Logged(() => { input.text = line; input.onSubmit.Invoke(line); Frames(0.5f); });
        }

        /// <summary>A scene object the player interacts with (its InteractTrigger points at it), as the scene places it.</summary>
        static T Place<T>(Vector3 at) where T : Component
        {
            var t = Trigger<T>(at);
            t.gameObject.AddComponent<InteractTrigger>().Owner = t.gameObject;
            return t;
        }

        /// <summary>Whether the game saved since (a save replaces the file by one of a new name).</summary>
        Func<bool> Saved()
        {
            // Single requires exactly one save when Saved is called, and that file is remembered
            // now, before the action under test.
            var file = SaveFiles().Single();
            // The returned check waits up to five seconds for any file whose path differs, so
            // rewriting the same file would not count as a save.
            return () => global::System.Threading.SpinWait.SpinUntil(() => SaveFiles().Any(f => f != file), 5000);
        }

        /// <summary>
        /// Ahead is 1.5 units right of the player, so holding 'd' walks into a trigger placed
        /// there; Focus is the interact focus, where Place puts objects the player reaches with 'e'
        /// without moving.
        /// </summary>
        static Vector3 Ahead => Player.Instance.transform.position + new Vector3(1.5f, 0);
        static Vector3 Focus => Player.Instance.PlayerInteract.InteractFocus.position;

        // 77
        [Fact]
        public void ConsoleOpensOnF1AndRunsCommands()
        {
            NewGame();
            Object.FindObjectOfType<GameRoot>().OpenTest = true;
            Key("f1");
            Assert.False(Date.TimeSwitch);                          // time paused while it is open
            Key("escape");
            Assert.Null(UIKit.GetPanel<UIControlConsolePanel>());
            Assert.True(Date.TimeSwitch);
            // Example: NewGame leaves 50 coins, so add_Coin 100 gives 150, and the log carries the
            // success line with the command text.
            var log = Console_("add_Coin 100");
            Assert.Equal(150, Coins);
            Assert.Contains("执行成功: add_Coin 100", log);
            // After a command the console panel is gone and the Esc menu HUD is back.
            Assert.Null(UIKit.GetPanel<UIControlConsolePanel>());
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());
        }

        [Fact]
        public void ConsoleChecksRefuseMistakes()
        {
            NewGame();
            // Each bad input is checked only through the log: an unknown command warns with its
            // name, too few arguments report so, a non-number argument logs a FormatException, and
            // a blank line runs nothing.
            Assert.Contains("[Warning] 指令错误: foo", Console_("foo"));
            Assert.Contains("参数不足！", Console_("add_item 10001"));
            Assert.Contains("FormatException", Console_("add_Coin x"));
            Assert.DoesNotContain("执行成功", Console_("   "));
            Assert.Contains("执行成功: ADD_COIN -5", Console_("ADD_COIN -5"));   // any case; n > 0 only
            Assert.Equal(50, Coins);
            // RL must run without an exception line in the log.
            Assert.DoesNotContain("[Exception]", Console_("RL"));
        }

        [Fact]
        public void ConsoleCommandsDoWhatTheyName()
        {
            NewGame();
            // ExecuteCommand is called directly here, so no console panel or log capture is
            // involved and an exception reaches the test.
            Action<string> run = System<HelpSystem>().ExecuteCommand;
            var inv = System<InventorySystem>();
            run("add_item 10001 5");
            Assert.Equal(5, Count(10001));
            run("add_pet 10026 2 5");
            Assert.Equal(2, System<PetSystem>().PetData.Count(p => p.ConfigID == 10026));
            run("set_main_adversary_pet_id 10027");
            Assert.Equal(10027, Flag<int>(ConfigModel.Flag_PlayerModel_MainAdversaryPetID));
            run("add_player_bag_max_weight 50");
            // Example: the bag weight flag reads 100 before and add_player_bag_max_weight 50 makes
            // it 150; likewise add_bag_slot_count 3 takes the bag to 10 slots from 7.
            Assert.Equal(150, Flag<int>(ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight));
            run("upgrade_point_race_score 40");
            Assert.Equal(40, Flag<int>(ConfigModel.Flag_PlayerModel_PlayerPointRaceScore));
            run("Modify_NpcFeelValue 10005 30");
            Assert.Equal(30, Game.Interface.SendQuery(new Query_NpcFeel { NpcID = Bram }).Item2);
            run("accept_quest 20001");
            Assert.Contains(PlayerM.QuestDatas, q => q.ConfigID == 20001);
            run("abandon_quest 20001");
            Assert.DoesNotContain(PlayerM.QuestDatas, q => q.ConfigID == 20001);
            run("UnLock_Craft 10022");
            Assert.True(Flag<bool>($"{ConfigModel.Flag_PlayerModel_CraftLock}_10022"));
            run("UnLock_Construction 10016");
            Assert.True(Flag<bool>($"{ConfigModel.Flag_PlayerModel_ConstructionLock}_10016"));
            inv.GetContainer(ConfigModel.ContainerDataID_Bag, out var bag);
            run("add_bag_slot_count 3");
            Assert.Equal(10, bag.SlotCount);
            run("upgrade_score 5");
            Assert.InRange(System<ScoreSystem>().GetCurrentScore(), 5, 10);
            run("accept_quest 10015");
            run("complete_quest 10015");
            Assert.Equal((int)cfg.quest.QuestStatus.Completed, PlayerM.QuestDatas.Find(q => q.ConfigID == 10015).Status);
            Assert.Throws<NullReferenceException>(() => run("complete_quest 99"));
            float day = Date.DayTime;
            // sleep 2 must advance the clock by two hours, 7200 game seconds; the 100-second
            // margin covers time that flows during the 4 of frames.
            run("sleep 2");
            Frames(4f);
            Assert.InRange(Date.DayTime - day, 7200, 7300);
        }

        // 70
        [Fact]
        public void TimeFlowsWhileTheSwitchIsOnAndANewDayResetsDailyCounts()
        {
            NewGame();
            float t = Date.DayTime;
            Frames(1f);
            Assert.InRange(Date.DayTime - t, 3.5f, 4.5f);          // 4 game seconds a second
            // With the player locked the clock must not move at all.
            Player.Instance.LockPlayer(true);
            t = Date.DayTime;
            Frames(1f);
            Assert.Equal(t, Date.DayTime);
            Player.Instance.LockPlayer(false);

            // The daily point-race count and the NPC feel flag are set first so the midnight check
            // can see them reset to 0 and false.
            Game.Interface.SendCommand(new Command_SetGameStateFlag<int> { Key = ConfigModel.Flag_PlayerModel_PlayerDailyPointRaceCount, DefaultValue = 3 });
            Game.Interface.SendCommand(new Command_SetGameStateFlag<bool> { Key = $"{ConfigModel.Flag_PlayerModel_NpcFeel}_{Bram}", DefaultValue = true });
            var walkHome = new GameObject("WalkHome").AddComponent<PlotSequence>();   // an NPC's schedule, as a scene holds it
            walkHome.AddSequence(new PlotActionData { Type = ActionType.SetFlagState_Bool, Key = "Npc_AtHome", StateValue_Bool = true });
            // The schedule entry plays its plot when the Hour_00_01 range starts; the 0.1 of
            // frames lets the new objects start before the clock jumps.
            new GameObject("Schedule").AddComponent<ActivityPlanSchedule>().activities.Add(new ActivityPlan { TriggerTime = TimeRange.Hour_00_01, PlotSequence = walkHome });
            Frames(0.1f);
            Date.NextSecond(9 * 3600);                              // 15:00 -> 00:00
            // The frames after the jump let the new-day and time-range handlers run before the
            // flags are read.
            Frames(0.2f);
            Assert.True(Flag<bool>("Npc_AtHome"));
            Assert.Equal(0, Flag<int>(ConfigModel.Flag_PlayerModel_PlayerDailyPointRaceCount));
            Assert.False(Flag<bool>($"{ConfigModel.Flag_PlayerModel_NpcFeel}_{Bram}"));
        }

        // 71
        [Fact]
        public void SleepAtTheInnRestoresAndSaves()
        {
            NewGame();
            // Saved is taken before anything changes, so the check at the end sees only the save
            // made by resting.
            var saved = Saved();
            // Each change here is one that rest must undo: stamina down 90, a daily gift and a
            // quest lock recorded, a pet at 1 HP and a dining buff with 100 left.
            Stm(-90);
            PlayerM.DailyGiftRecord.Add(10012);
            PlayerM.QuestAcceptLockRecord.Add(20001);
            System<PetSystem>().AddPetFromHelp(10026, 5);
            var pet = System<PetSystem>().PetData.Last();
            pet.CurrentHP = 1;
            System<BuffSystem>().AddBuff(new EatDiningBuff { Correction = 0.1f, Duration = 100, RemainingTime = 100 });
            float day = Date.DayTime;
            var bram = Npc(Bram);
            bram.Interact(Player.Instance.gameObject);
            Frames(2f);
            Choose("Rest for 8 hours.");
            Frames(4f);
            // Example: resting adds 8 * 3600 = 28800 game seconds; up to 60 more is allowed for
            // the frames spent in dialogue and fades.
            Assert.InRange(Date.DayTime - day, 8 * 3600, 8 * 3600 + 60);
            Assert.Equal(PlayerM.PlayerMaxSTM, PlayerM.PlayerCurSTM);
            Assert.Empty(PlayerM.DailyGiftRecord);
            Assert.Empty(PlayerM.QuestAcceptLockRecord);
            Assert.Equal(pet.GetAttr_HP(), pet.CurrentHP);
            Assert.Empty(System<BuffSystem>().Buffs);
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());
            Assert.True(Date.TimeSwitch);
            Assert.True(saved());

            // The same NPC can be used again; Sleep until morning must stop the clock at 7
            // o'clock.
            bram.Interact(Player.Instance.gameObject);
            Frames(2f);
            Choose("Sleep until morning.");
            Frames(4f);
            // Two seconds are added before converting, so a DayTime just under 7:00 still reads as
            // hour 7: 25199 + 2 = 25201 seconds, which is 7:00:01.
            Assert.Equal(7, TimeSpan.FromSeconds(Date.DayTime + 2).Hours);
        }

        // 72
        [Fact]
        public void WorkingAtZeroStaminaPassesOutAndWakesInTheInfirmary()
        {
            NewGame();
            // The reward chest gives the player something to work at; with stamina at zero the 'e'
            // press must not open it.
            var chest = Place<Env_Trigger_Encounter_Reward>(Focus);
            chest.DeviceID = "chest";
            chest.RewardID = 10012;
            Frames(0.5f);
            Stm(-100);
            Key("e", 0.5f);
            Assert.Equal(50, Coins);                               // no work done
            // The quick-talk line is compared with the localized string, so the check holds in any
            // language.
            Assert.Equal("我感觉有点不舒服..".Localized(), Object.FindObjectOfType<QuickTalkControl>().Text.text);
            // After 8 of frames the pass-out must have moved the player to the TeachBuild room at
            // (15, 3.5), refilled stamina and set the clock to 7 o'clock.
            Frames(8f);
            Assert.Equal("TeachBuild", Flag<string>(ConfigModel.Flag_PlayerModel_LastRoomName));
            Assert.Equal(new Vector3(15, 3.5f, 0), Player.Instance.transform.position);
            Assert.Equal(PlayerM.PlayerMaxSTM, PlayerM.PlayerCurSTM);
            Assert.Equal(7, TimeSpan.FromSeconds(Date.DayTime).Hours);
            Assert.True(Date.TimeSwitch);
        }

        // 73
        [Fact]
        public void HerbalTeaGivesABuffWithAHudIconThatTicksAndRestoresStamina()
        {
            NewGame();
            // Two teas are added so one is left after use, which shows that a single use takes
            // one.
            Game.Interface.SendCommand(new Command_AddInventoryIntoBag { ItemID = 10023, Count = 2 });
            Stm(-50);
            var bag = UIKit.OpenPanel<UIBagPanel>();
            Frames(0.2f);
            // The slot is found by asking the inventory which slot holds item 10023; d may be null
            // for an empty slot, hence the null-conditional.
            Click(bag.GetComponentsInChildren<btn_ItemSlot>().First(s =>
            {
                System<InventorySystem>().GetInventory(s.ContainerID, s.SlotNumber, out var d);
                return d?.ItemID == 10023;
            }));
            Click(bag.btn_UseItem);
            // Using the item must add exactly one buff, of the keep-recover stamina type.
            var buff = Assert.IsType<PlayerKeepRecoverSTMBuff>(System<BuffSystem>().Buffs.Single());
            Assert.Equal(1, Count(10023));
            UIKit.ClosePanel<UIBagPanel>();
            Frames(0.5f);
            var hud = UIKit.GetPanel<UIEscMenuPanel>();
            // The HUD shows the buff with a sprite named after item 10023.
            Assert.Equal("Icon_Buff_10023", hud.Buffs.GetComponentInChildren<PlayerBuffIcon>().SelfImage.sprite.name);
            float left = buff.RemainingTime, stm = PlayerM.PlayerCurSTM;
            Frames(2f);
            // Over 2 of frames the remaining time drops by about 2, so the buff counts real
            // seconds, not the four game seconds each second.
            Assert.InRange(left - buff.RemainingTime, 1.5f, 2.5f);
            Assert.InRange(PlayerM.PlayerCurSTM - stm, 15f, 25f);   // 10 a second
            // Sleeping one hour must end the buff and remove both it and its HUD icon.
            System<HelpSystem>().ExecuteCommand("sleep 1");
            Frames(4f);
            Assert.Empty(System<BuffSystem>().Buffs);
            Assert.Null(UIKit.GetPanel<UIEscMenuPanel>().Buffs.GetComponentInChildren<PlayerBuffIcon>());
        }

        // DateSystem's rules
        [Fact]
        public void DateWrapsAtMidnightOnceAndCountsWeekdays()
        {
            // Only the new-game command runs here, with no scene or frames, so the clock moves
            // only through the NextSecond calls below, starting in the 15:00 range.
            Game.Interface.SendCommand(new Command_NewGame { PlayerName = "A", CustomParameter = new() });
            int newDays = 0, ranges = 0;
            // The handlers count events; NextSecond itself returns whether a new day began.
            TypeEventSystem.Global.Register<NewDayChangeEvent>(e => newDays++);
            TypeEventSystem.Global.Register<TimeRangeChangeEvent>(e => ranges++);
            Assert.Equal(TimeRange.Hour_15_16, Date.TimeRange);
            Assert.False(Date.NextSecond(60));                     // the first tick announces the range
            Assert.False(Date.NextSecond(1740));                   // 15:30: same hour, no event
            Assert.Equal(1, ranges);
            // Example: 15:00 + 60 + 1740 = 15:30, then + 1800 = 16:00, which enters the next range
            // and raises the second event.
            Assert.False(Date.NextSecond(1800));
            Assert.Equal(TimeRange.Hour_16_17, Date.TimeRange);
            Assert.Equal(2, ranges);
            Assert.Equal(0, Date.CurrentWeekday);
            Assert.True(Date.NextSecond(8 * 3600 + 60));           // 00:01 next day
            // Example: 16:00 + 8 hours + 60 = 24:01, so DayTime wraps to 60, GameTime counts the
            // whole first day as 86400 + 60, and the weekday goes from 0 to 1.
            Assert.Equal(60, Date.DayTime, 1);
            Assert.Equal(86400 + 60, Date.GameTime, 1);
            Assert.Equal(1, Date.CurrentWeekday);
            Assert.Equal(1, newDays);
            // With the switch off, an update must leave DayTime unchanged.
            Date.TimeSwitch = false;
            Date.DateSystemUpdate();
            Assert.Equal(60, Date.DayTime, 1);
        }

        // GameStateSystem's rules
        [Fact]
        public void GameStateFlagsDefaultSendChangesAndReset()
        {
            var state = System<GameStateSystem>();
            // Init sets the defaults, 50 coins and Station as last room; unknown keys read as
            // false, 0, 0 and null.
            state.Init();
            Assert.Equal(50, Coins);
            Assert.Equal("Station", state.GetString(ConfigModel.Flag_PlayerModel_LastRoomName));
            Assert.Equal((false, 0, 0f, null), (state.GetBool("no"), state.GetInt("no"), state.GetFloat("no"), state.GetString("no")));
            GameStateChangedEvent last = null;
            TypeEventSystem.Global.Register<GameStateChangedEvent>(e => last = e);
            // The increment adds DefaultValue to the current value: 0 + 3 = 3, then 3 + 4 = 7, and
            // the last event carries the previous and new values 3 and 7.
            Game.Interface.SendCommand(new Command_IncrementStateFlag<int> { Flag = "F", Key = "k", DefaultValue = 3 });
            Game.Interface.SendCommand(new Command_IncrementStateFlag<int> { Flag = "F", Key = "k", DefaultValue = 4 });
            Assert.Equal(7, state.GetInt("k"));
            Assert.Equal(("F", "k", 3, 7), (last.Flag, last.Key, last.IntValue_Prev, last.IntValue));
            last = null;
            // With an empty key the set command returns 5 and with a null key the query returns
            // its default 9, yet a missing key "other" reads 0 rather than the default, and none
            // of the three raise a change event.
            Assert.Equal(5, Game.Interface.SendCommand(new Command_SetGameStateFlag<int> { Key = "", DefaultValue = 5 }));
            Assert.Equal(9, Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = null, DefaultValue = 9 }));
            Assert.Equal(0, Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = "other", DefaultValue = 9 }));
            Assert.Null(last);
            // Init again clears the stored flags, so k is back to 0.
            state.Init();
            Assert.Equal(0, state.GetInt("k"));
        }

        // BuffSystem's rules
        [Fact]
        public void BuffsExpireUndoTheirEffectAndRefreshInsteadOfStacking()
        {
            NewGame();
            var buffs = System<BuffSystem>();
            int removed = 0;
            TypeEventSystem.Global.Register<RemoveBuffEvent>(e => removed++);
            Game.Interface.SendCommand(new Command_Dining());
            var dining = Assert.IsType<EatDiningBuff>(buffs.Buffs.Single());
            // One dining buff adds 0.1 to the keep-recover value.
            Assert.Equal(0.1f, PlayerM.PlayerKeepRecoverSTMValue, 3);
            dining.RemainingTime = 1;
            Game.Interface.SendCommand(new Command_Dining());          // again: time refreshed, not a second buff
            // Refreshing sets RemainingTime back to 2400 on the same buff, and the value stays 0.1
            // rather than 0.2.
            Assert.Equal(2400, ((EatDiningBuff)Assert.Single(buffs.Buffs)).RemainingTime);
            Assert.Equal(0.1f, PlayerM.PlayerKeepRecoverSTMValue, 3);
            // With half a second left, one second of frames expires it: one remove event, the
            // value back to 0 and no HUD icon.
            dining.RemainingTime = 0.5f;
            Frames(1f);
            Assert.Empty(buffs.Buffs);
            Assert.Equal(1, removed);
            Assert.Equal(0, PlayerM.PlayerKeepRecoverSTMValue, 3);
            Assert.Null(UIKit.GetPanel<UIEscMenuPanel>().Buffs.GetComponentInChildren<PlayerBuffIcon>());

            Game.Interface.SendCommand(new Command_Dining());          // saved and loaded: applied once, not twice
            var saved = Saved();
            System<SaveSystem>().Save();
            Assert.True(saved());
            // The same teardown as a restart, so after StartGame only what the save holds can
            // bring the buff back.
            Engine.Reset();
            Game.ResetArchitecture();
            TypeEventSystem.Global.Clear();
            StartGame();
            System<SaveSystem>().GetSaveDatas(out var saves);
            System<SaveSystem>().ApplySaveData(saves.Single());
            Assert.IsType<EatDiningBuff>(System<BuffSystem>().Buffs.Single());
            // Loading must restore the buff without adding its 0.1 twice.
            Assert.Equal(0.1f, PlayerM.PlayerKeepRecoverSTMValue, 3);
        }

        // 74
        [Fact]
        public void WalkingIntoTransfersChangesSceneAndBuildingsInAndOut()
        {
            NewGame();
            var saved = Saved();
            // The transfer box sits Ahead; walking right into it must load the Zero scene at (14,
            // 1), and the scene change also saves.
            var toFarm = Trigger<Env_Trigger_Encounter_Transfer>(Ahead);
            toFarm.SceneName = "Zero";
            toFarm.TransferPositionX = 14;
            toFarm.TransferPositionY = 1;
            Key("d", 0.3f);
            Frames(3f);
            Assert.NotNull(Object.FindObjectOfType<ZeroSceneMgr>());
            Assert.Equal(new Vector3(14, 1, 0), Player.Instance.transform.position);
            Assert.True(saved());

            // The first construction in the save is used as the building; the entrance box is
            // placed on the player, so it fires without walking.
            System<ConstructionSystem>().GetAllConstructionData(out var built);
            var home = built.First();
            var inside = Trigger<Env_Trigger_Encounter_Transfer_ConstructionIn>(Player.Instance.transform.position);
            inside.SceneName = "Room";
            inside.RoomName = "House";
            inside.TransferPositionX = 2;
            // TransferPositionY is left at its default, so the room position is (2, 0).
            inside.ConstructionID = home.ID;
            Frames(3f);
            Assert.NotNull(Object.FindObjectOfType<RoomSceneMgr>());
            Assert.Equal(new Vector3(2, 0, 0), Player.Instance.transform.position);
            // While inside, the flag holds the construction's ID; leaving clears it to an empty
            // string.
            Assert.Equal(home.ID, Flag<string>(ConfigModel.Flag_PlayerModel_IntoConstructionID));

            var outside = Trigger<Env_Trigger_Encounter_Transfer_ConstructionOut>(Ahead);
            // Leaving puts the player at the building's own position shifted by TransferOffsetY,
            // so -1 gives (PositionX, PositionY - 1).
            outside.TransferOffsetY = -1;
            Frames(1f);
            Key("d", 0.3f);
            Frames(3f);
            Assert.NotNull(Object.FindObjectOfType<ZeroSceneMgr>());
            Assert.Equal(new Vector3(home.PositionX, home.PositionY - 1, 0), Player.Instance.transform.position);
            Assert.Equal("", Flag<string>(ConfigModel.Flag_PlayerModel_IntoConstructionID));
        }

        [Fact]
        public void BramTransfersThePlayerToTheFarm()
        {
            NewGame();
            Npc(Bram).Interact(Player.Instance.gameObject);
            Frames(2f);
            Choose("Take me back to my farm.");
            Frames(3f);
            Assert.NotNull(Object.FindObjectOfType<ZeroSceneMgr>());
            // Choosing the farm option must take the player to the same spot as the transfer
            // trigger does.
            Assert.Equal(new Vector3(14, 1, 0), Player.Instance.transform.position);
        }

        // 75
        [Fact]
        public void DevicesDoorsAndSwitchesToggleAndRemember()
        {
            NewGame();
            var device = Place<Env_Trigger_Encounter_Device>(Focus);
            var lamp = new GameObject("lamp");
            device.DeviceKey = "lamp";
            device.InteractTips = "Switch";
            // The lamp is a new and so active object; the false check below shows the device hides
            // its on-objects while off, and OffGameObjects is an empty list.
            device.OnGameObjects = new() { lamp };
            device.OffGameObjects = new();
            device.InteractFocus = device.GetComponent<BoxCollider2D>();
            // A once-only device is deactivated after one use, and its interaction is recorded
            // under the device key.
            device.IsOnceDevice = true;
            Frames(0.5f);
            Assert.False(lamp.activeSelf);
            Key("e", 1f);
            Assert.True(lamp.activeSelf);
            Assert.True(Flag<bool>($"{ConfigModel.Flag_PlayerModel_InteractDeviceRecord}_lamp"));
            Assert.False(device.gameObject.activeSelf);             // once-only: no more switching
            // Each device is destroyed before the next is placed at the same focus, so only one of
            // them takes the 'e' press.
            Object.Destroy(device.gameObject);

            var door = Place<InteractiveDoor>(Focus);
            // The door's open state is kept in a flag built from DoorKey, and each 'e' toggles it.
            door.DoorKey = "gate";
            door.CloseDoor = new GameObject("closed");
            door.OpenDoor = new GameObject("open");
            Frames(0.5f);
            Key("e");
            Assert.True(door.OpenDoor.activeSelf && !door.CloseDoor.activeSelf);
            Assert.True(Flag<bool>("InteractiveDoor_HasOpenState_gate"));
            Key("e");
            Assert.False(Flag<bool>("InteractiveDoor_HasOpenState_gate"));
            Object.Destroy(door.gameObject);

            var fence = Place<LronFenceSwitch>(Focus);
            fence.Door = new GameObject("fence");
            // The fence switch must move Door to DoorPosition in local space and record its
            // interaction under a fixed key, not one set here.
            fence.DoorPosition = new Vector3(0, 3, 0);
            Frames(0.5f);
            Key("e", 1.5f);
            Assert.Equal(new Vector3(0, 3, 0), fence.Door.transform.localPosition);
            Assert.True(Flag<bool>($"{ConfigModel.Flag_PlayerModel_InteractDeviceRecord}_School_Sewer_TieZhaLan_Switch"));
        }

        [Fact]
        public void RewardSpotsPayOnceHideAndSeekRunsAwayAndDropsFall()
        {
            NewGame();
            var chest = Place<Env_Trigger_Encounter_Reward>(Focus);
            chest.DeviceID = "chest";
            chest.RewardID = 10012;
            chest.EffectName = "";
            Frames(0.5f);
            Key("e", 1f);
            // The reward takes the coins from 50 to 100 and hides the chest.
            Assert.Equal(100, Coins);
            Assert.False(chest.gameObject.activeSelf);
            // A second spot with the same DeviceID must hide itself at start because the first
            // payout was recorded.
            var again = Place<Env_Trigger_Encounter_Reward>(Focus);
            again.DeviceID = "chest";
            Frames(0.2f);
            Assert.False(again.gameObject.activeSelf);             // recorded: the spot stays empty

            var hiding = Object.Instantiate(PrefabFactory.Get("Pet"));
            var seek = Trigger<HideAndSeek>(Ahead);
            seek.HideGameObject = hiding;
            // The object moves to the first hide position at start; walking into the box must make
            // it run to the next one, set the stored index to 1 and free the player.
            seek.HidePosition = new() { new Vector3(8, 0, 0), new Vector3(9, 2, 0) };
            Frames(0.2f);
            Assert.Equal(new Vector3(8, 0, 0), hiding.transform.position);
            Key("d", 0.3f);
            Frames(4f);
            Assert.Equal(1, Flag<int>($"{ConfigModel.Flag_PlayerModel_PlotSequenceRecord}_HideAndSeekIndex"));
            Assert.True(Date.TimeSwitch);                           // the player is free again
            Assert.Equal("它好像被我吓跑了。。。".Localized(), Object.FindObjectOfType<QuickTalkControl>().Text.text);
            Assert.True(Vector3.Distance(new Vector3(9, 2, 0), hiding.transform.position) < 0.5f);   // ran to the next spot

            // A DropMgr is placed in the scene before the tree drops; after DropItem a DropItem
            // object must be found.
            new GameObject("DropMgr").AddComponent<DropMgr>();
            var tree = new GameObject("tree").AddComponent<RandomItemDrop>();
            tree.Init(10021, 1);
            tree.DropItem();
            Frames(0.2f);
            Assert.NotNull(Object.FindObjectOfType<DropItem>());
        }

        // 76
        [Fact]
        public void WalkingIntoAPlotRunsItOnceAndDialogueEndsTriggerPlots()
        {
            NewGame();
            var plot = new GameObject("Plot").AddComponent<PlotSequence>();
            // With IsLockPlayer the player's input is off while the plot runs and is given back at
            // its end.
            plot.IsLockPlayer = true;
            // The steps run in order: set a flag, add three items, speak and wait one second, set
            // the clock to 20:00, then open dialogue 100500, whose panel stays open after the plot
            // completes.
            plot.AddSequence(new PlotActionData { Type = ActionType.SetFlagState_Bool, Flag = "P", Key = "Plot_Seen", StateValue_Bool = true });
            plot.AddSequence(new PlotActionData { Type = ActionType.Add_Item, ItemID = 10001, Count = 3 });
            plot.AddSequence(new PlotActionData { Type = ActionType.PlayerControl_Speak, SpeakText = "Hm?", WaitDuration = 1 });
            plot.AddSequence(new PlotActionData { Type = ActionType.TimeControl, Time = 20 });
            plot.AddSequence(new PlotActionData { Type = ActionType.Dialogue, DialogueID = 100500 });
            var scene = Trigger<Env_Trigger_Encounter_PlotSequence>(Ahead);
            scene.PlotSequence = plot;
            // SelfBoxCollider2D is the box the plot trigger watches for the walk-in.
            scene.SelfBoxCollider2D = scene.GetComponent<BoxCollider2D>();
            Frames(0.1f);
            Key("d", 0.3f);
            // Checked right after the walk: the plot is already running and input is off.
            Assert.Equal(PlotSequence.PlotSequenceCoroutineState.Running, plot.CoroutineRunning);
            Assert.False(Player.Instance.PlayerInputHandler.Enabled);
            Frames(2.5f);
            Assert.Equal(PlotSequence.PlotSequenceCoroutineState.Completed, plot.CoroutineRunning);
            Assert.True(Flag<bool>("Plot_Seen"));
            Assert.Equal(3, Count(10001));
            Assert.Equal(20, TimeSpan.FromSeconds(Date.DayTime).Hours);
            Assert.NotNull(UIKit.GetPanel<UIDialoguePanel>());

            var after = new GameObject("After").AddComponent<PlotSequence>();
            after.AddSequence(new PlotActionData { Type = ActionType.Add_Item, ItemID = 10001, Count = 1 });
            // This trigger plays After when dialogue 100500 ends and its panel exits; choosing
            // Goodbye does that, so one more item arrives and input comes back.
            var onEnd = new GameObject("OnEnd").AddComponent<Event_Trigger_PlotSequence>();
            onEnd.PlotSequence = after;
            onEnd.Type = Event_Trigger_PlotSequence.EventTriggerType.UIDialoguePanelEvent_EndDialogueAndExitDialogue;
            onEnd.DialogueID = 100500;
            Frames(0.1f);
            Choose("Goodbye.");
            Frames(2f);
            Assert.True(Player.Instance.PlayerInputHandler.Enabled);
            Assert.Equal(4, Count(10001));
            // Walking left then right crosses the plot box again, yet a completed plot must not
            // run again.
            Key("a", 0.3f);
            Key("d", 0.3f);                                         // once only
            Assert.Equal(4, Count(10001));

            var story = new GameObject("FarmStory").AddComponent<FarmStory_PlantPet>();  // a story script: feeding plays its plot
            story.PlotSequence_4 = after;
            Frames(0.1f);
            // Sending the behavior event with key FeedTheTorvibex must make the story play
            // PlotSequence_4, which adds one more item, taking the count from 4 to 5.
            new GameObject("Feed").AddComponent<SpecifiedBehaviorEventTrigger>().Self(t => t.Key = "FeedTheTorvibex").Send();
            Frames(0.5f);
            Assert.Equal(5, Count(10001));
        }

        /// <summary>A walk-in trigger box as the scene places it.</summary>
        static T Trigger<T>(Vector3 at) where T : Component
        {
            // The box is added before T, so T already finds its collider when its Awake runs; a 1
            // by 1 trigger lets the player walk through while the components on this object get
            // the enter callbacks.
            var go = new GameObject(typeof(T).Name);
            go.transform.position = at;
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1, 1);
            return go.AddComponent<T>();
        }

        /// <summary>Bram at the inn, as the scene places him.</summary>
        static DialogueTrigger Npc(int id)
        {
            // A CharacterCustomizer is added to the NPC's sg_NPC object, and the trigger uses
            // dialogue 100500, whose options Choose clicks in these tests.
            var go = Object.Instantiate(PrefabFactory.Get("NPC"));
            go.GetComponent<NPC>().sg_NPC.gameObject.AddComponent<CharacterCustomizer>();
            go.GetComponent<NPC>().NpcID = id;
            var trigger = go.AddComponent<DialogueTrigger>().Self(t => { t.NpcID = id; t.DialogueID = 100500; });
            // The frames let the new NPC and its trigger start before the caller interacts.
            Frames(0.1f);
            return trigger;
        }

        static void Choose(string option)
        {
            // The option is matched by its displayed text; First throws if no option has that
            // text.
            Click(UIKit.GetPanel<UIDialoguePanel>().Pin_DialogueOption.GetComponentsInChildren<DialogueOption>().First(o => o.text_Content.text == option).SelfButton);
        }
    }
}
