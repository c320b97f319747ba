/*
 * Exercises quests, score targets and titles, the handbook and the map through dialogue, console
 * input, game events and keys. One-line helpers each send one query or command to Game.Interface.
 * Talk spawns a DialogueTrigger and clicks options by their shown text. Each test starts with
 * NewGame, mixes direct commands with UI input and checks quest status, objective amounts, coins,
 * flags and panel texts. Turn-in is checked both ways: through dialogue and through the command
 * itself, which refuses unfinished quests. Score tests read per-target records from game state
 * flags whose keys are built by Record.
 */
using System.Linq;
using cfg.quest;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Torvibex.Tests
{
    /// <summary>Jobs 64-69: quests (accept, progress, turn in, log), score and title, handbook, map.</summary>
    public class QuestTests : GameTest
    {
        /// <summary>
        /// Wood and Maple share one value: it is an item ID in Add and Count and an NPC ID in Talk
        /// and Accept.
        /// </summary>
        const int Wood = 10001, Maple = 10001, Mira = 10002;

        static void Press(string key) { HostInput.SetKey(key, true); Frames(0.1f); HostInput.SetKey(key, false); Frames(0.1f); }

        /// <summary>
        /// Returns an empty array when no dialogue panel is open, so callers can compare without a
        /// null check.
        /// </summary>
        static string[] Options() => UIKit.GetPanel<UIDialoguePanel>()?.Pin_DialogueOption.GetComponentsInChildren<DialogueOption>().Select(o => o.text_Content.text).ToArray() ?? new string[0];

        /// <summary>Talks to an NPC as the scene's DialogueTrigger does, reads on (Enter) and picks the options with these texts in turn.</summary>
        static void Talk(int npcID, int dialogueID, bool daily, params string[] options)
        {
            var npc = new GameObject("npc").AddComponent<DialogueTrigger>();
            npc.NpcID = npcID; npc.DialogueID = dialogueID; npc.IsShowDaily = daily;
            // No interacting object is passed; the trigger starts the dialogue with null.
            npc.Interact(null);
            Frames(0.5f);
            foreach (var text in options)
            {
                DialogueOption option = null;
                // Presses Enter up to 20 times to read on until an option with this text appears.
                for (int i = 0; i < 20 && option == null; i++)
                {
                    option = UIKit.GetPanel<UIDialoguePanel>()?.Pin_DialogueOption.GetComponentsInChildren<DialogueOption>().FirstOrDefault(o => o.text_Content.text == text);
                    if (option == null) Press("enter");
                }
                // Fails with the missing option's text instead of throwing a null reference on the
                // click.
                Assert.True(option != null, "no option " + text);
                Click(option.SelfButton);
            }
            // One second for the last choice's effects to be handled.
            Frames(1f);
        }

        /// <summary>
        /// Returns null when the player has no record of the quest, as asserted after a refused
        /// accept.
        /// </summary>
        static QuestData Quest(int id) => Game.Interface.SendQuery(new Query_QuestData { QuestID = id.ToString() });
        static int Count(int itemID) => System<InventorySystem>().GetInventoryCount(itemID);
        static void Add(int itemID, int count) { Game.Interface.SendCommand(new Command_AddInventoryIntoBag { ItemID = itemID, Count = count }); Frames(0.1f); }
        /// <summary>
        /// The feel value is the second element of the tuple returned by the query.
        /// </summary>
        static int Feel(int npcID) => Game.Interface.SendQuery(new Query_NpcFeel { NpcID = npcID }).Item2;
        static bool CanAccept(int id) => Game.Interface.SendQuery(new Query_CanAcceptQuest { QuestID = id });
        /// <summary>
        /// Always names Maple as the giving NPC; force sets ForceActivation.
        /// </summary>
        static void Accept(int id, bool force = false) => Game.Interface.SendCommand(new Command_AcceptQuest { QuestID = id, NpcID = Maple, ForceActivation = force });
        static void TurnIn(int id) => Game.Interface.SendCommand(new Command_TurnInQuest { QuestID = id.ToString() });

        [Fact]
        public void AcceptQuestFromDialogueCountsWhatIsAlreadyHeld()
        {
            NewGame();
            Add(Wood, 2);
            Talk(Maple, 100100, false, "About the farm field...", "Leave it to me.");
            var quest = Quest(10038);
            Assert.Equal((int)QuestStatus.InProgress, quest.Status);
            Assert.Equal(Maple, quest.NpcID);
            // Wood held before accepting counts at once: two held gives 2.
            Assert.Equal(2, quest.Objectives[0].CurrentAmount);
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());
        }

        [Fact]
        public void TurnInQuestTakesTheItemsAndGivesTheRewards()
        {
            NewGame();
            Talk(Maple, 100100, false, "About the farm field...", "Leave it to me.");
            // Four wood meets the objective of three.
            Add(Wood, 4);
            Assert.Equal((int)QuestStatus.ReadyToTurnIn, Quest(10038).Status);
            int coin = Model<PlayerModel>().Coin;
            Talk(Maple, 100100, false, "About the farm field...", "Here are 3 wood.");
            Assert.Equal((int)QuestStatus.Completed, Quest(10038).Status);
            // The turn-in takes three of the four wood and leaves one.
            Assert.Equal(1, Count(Wood));
            Assert.Equal(coin + 50, Model<PlayerModel>().Coin);
            Assert.Equal(1, Count(10030));
            Assert.Contains(Object.FindObjectsOfType<QuickTips>(), t => t.text_Tips.text == "Clear the field"); // the quest-complete tip
        }

        [Fact]
        public void AcceptRefusesUnmetPrerequisitesAndLockedQuests()
        {
            NewGame();
            Assert.False(CanAccept(10046)); // needs 10038 turned in
            // A refused accept creates no quest record.
            Accept(10046);
            Assert.Null(Quest(10046));
            Accept(10038);
            Add(Wood, 3);
            TurnIn(10038);
            Assert.True(CanAccept(10046));

            Accept(20001);
            Add(Wood, 2);
            TurnIn(20001);
            Assert.False(CanAccept(20001)); // a daily locks itself until the player sleeps
            Accept(20001);
            // Accepting the locked daily again leaves one record, still completed.
            Assert.Equal((int)QuestStatus.Completed, Assert.Single(Model<PlayerModel>().QuestDatas, d => d.ConfigID == 20001).Status);
            // Eight hours in seconds: 8 * 3600 = 28800; ten seconds of frames let the new day be
            // handled.
            Game.Interface.SendCommand(new Command_Sleep { Duration = 8 * 3600, Text = "" });
            Frames(10f);
            Assert.True(CanAccept(20001));
        }

        [Fact]
        public void ConsoleAcceptIgnoresTheChecks()
        {
            NewGame();
            // Enables the test console, which F1 then opens for typing.
            Object.FindObjectOfType<GameRoot>().OpenTest = true;
            Press("f1");
            UnityEngine.EventSystems.HostPointer.Type("accept_quest 10046");
            Frames(0.2f);
            Assert.Equal((int)QuestStatus.InProgress, Quest(10046).Status);
            // The console path records -1 as NpcID because no NPC gave the quest.
            Assert.Equal(-1, Quest(10046).NpcID);
        }

        [Fact]
        public void TurnInBeforeCompletionIsRefused()
        {
            NewGame();
            Talk(Maple, 100100, false, "About the farm field...", "Leave it to me.");
            // One wood of the three needed keeps the quest in progress.
            Add(Wood, 1);
            Talk(Maple, 100100, false, "About the farm field...");
            Press("enter");
            Assert.Equal(new[] { "Goodbye." }, Options()); // "Here are 3 wood." is hidden
            int coin = Model<PlayerModel>().Coin;
            // Turning in directly is also refused: status, wood and coins stay as they were.
            TurnIn(10038);
            Assert.Equal((int)QuestStatus.InProgress, Quest(10038).Status);
            Assert.Equal(1, Count(Wood));
            Assert.Equal(coin, Model<PlayerModel>().Coin);
        }

        [Fact]
        public void ObjectivesFollowTheGamesEvents()
        {
            NewGame();
            // Forced accepts skip prerequisites so all six quests can track events at once.
            foreach (var id in new[] { 10050, 10051, 10008, 10046, 20002, 10038 }) Accept(id, true);
            System<ConstructionSystem>().AddConstructionData(10004, 0, 0, out _);
            TypeEventSystem.Global.Send(new ProductionCompletedEvent { ItemID = 10005, Count = 1 });
            // One production event counts as 1 toward quest 10051's first objective.
            Assert.Equal(1, Quest(10051).Objectives[0].CurrentAmount);
            TypeEventSystem.Global.Send(new ProductionCompletedEvent { ItemID = 10005, Count = 1 });
            System<PetSystem>().AddPetData(10001, out _);
            TypeEventSystem.Global.Send(new AddFarmPetEvent { PetConfigID = 10001 });
            TypeEventSystem.Global.Send(new BattleEndEvent { EnemyEncounterID = 10001, BattleState = BattleState.LOST });
            Assert.Equal((int)QuestStatus.InProgress, Quest(20002).Status); // a lost battle is no win
            TypeEventSystem.Global.Send(new BattleEndEvent { EnemyEncounterID = 10001, BattleState = BattleState.WON });
            // Taken together, the events above leave all five quests ready to turn in.
            foreach (var id in new[] { 10050, 10051, 10008, 10046, 20002 }) Assert.Equal((int)QuestStatus.ReadyToTurnIn, Quest(id).Status);

            Add(Wood, 3);
            Assert.Equal((int)QuestStatus.ReadyToTurnIn, Quest(10038).Status);
            Game.Interface.SendCommand(new Command_ExpendItem { ItemID = Wood, Count = 1 }); // dropping below the amount takes it back
            Assert.Equal((int)QuestStatus.InProgress, Quest(10038).Status);
            // Spending one of three wood lowers the count to 2.
            Assert.Equal(2, Quest(10038).Objectives[0].CurrentAmount);
        }

        [Fact]
        public void DailyQuestsAreOfferedTurnedInOnceAndClearedNextDay()
        {
            NewGame();
            // Raising Mira's feel by 1 lets the next day's draw include her.
            Game.Interface.SendCommand(new Command_ModifyNpcFeelValue { NpcID = Mira, Value = 1 });
            // Moving time forward by the configured span draws one daily offer into the pool.
            System<DateSystem>().NextSecond(ConfigModel.GameTime_AvailableTime);
            var offer = Assert.Single(Model<PlayerModel>().DailyQuestPool);
            Assert.Equal(Mira, offer.NpcID);
            offer.QuestConfigID = 20001; // the pool's draw: firewood delivery
            // The option text is built from localized strings so it matches the dialogue in any
            // language.
            var title = $"[{"每日".Localized()}] {"Firewood delivery".Localized()}";
            Talk(Mira, 100200, true, title, "没问题".Localized());
            var quest = Quest(20001);
            Assert.Equal(Mira, quest.NpcID);
            // Accepting the offer takes it out of the pool.
            Assert.Empty(Model<PlayerModel>().DailyQuestPool);

            Add(Wood, 2);
            int coin = Model<PlayerModel>().Coin, feel = Feel(Mira);
            Talk(Mira, 100200, true, title, "谢谢".Localized());
            Assert.Equal((int)QuestStatus.Completed, quest.Status);
            Assert.Equal(feel + 5, Feel(Mira)); // once, though the option turns in twice
            Assert.True(Model<PlayerModel>().Coin > coin);
            // The score record kept under this key counts the turn-in.
            Assert.Equal(1, Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_100011" }));

            // The next draw removes the completed daily and offers a new one.
            System<DateSystem>().NextSecond(ConfigModel.GameTime_AvailableTime);
            Assert.Null(Quest(20001));
            Assert.Single(Model<PlayerModel>().DailyQuestPool);
        }

        [Fact]
        public void QuestLogListsOpenQuestsByTypeTab()
        {
            NewGame();
            // 10023 is accepted and turned in at once, which leaves two open quests.
            Accept(10038); Accept(10013); Accept(10023); TurnIn(10023);
            // One wood gives the (1/3) shown on the side tab.
            Add(Wood, 1);
            Press("j");
            var log = UIKit.GetPanel<UIQuestPanel>();
            Assert.Equal(2, log.Slot.GetComponentsInChildren<QuestCard>().Length); // the turned-in enrollment is not listed
            Assert.Equal("Choose a partner", log.text_QuestTitle.text); // main quests first
            Click(log.btn_NextTag); // Main
            Assert.Single(log.Slot.GetComponentsInChildren<QuestCard>());
            Click(log.btn_NextTag); // Side
            Assert.Equal("Clear the field", log.text_QuestTitle.text);
            Assert.Contains("(1/3)", log.ObjectivesList.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Click(log.btn_PrevTag); Click(log.btn_PrevTag); // All
            // The second card of the All tab is the side quest.
            Click(log.Slot.GetComponentsInChildren<QuestCard>()[1].SelfButton);
            Assert.Equal("Clear the field", log.text_QuestTitle.text);
            Press("escape");
            Assert.Null(UIKit.GetPanel<UIQuestPanel>());
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());
        }

        static void Enroll()
        {
            // The first talk takes the enrollment quest and the second hands it in; the two Enter
            // presses read through the closing lines.
            Talk(Maple, 100100, false, "About enrollment...", "I will sign it.");
            Talk(Maple, 100100, false, "About enrollment...", "Here it is.");
            Press("enter"); Press("enter");
            Frames(1f);
        }

        /// <summary>
        /// Builds the flag key from the record prefix and the score ID, e.g. prefix_100002.
        /// </summary>
        static int Record(int scoreID) => Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_{scoreID}" });

        [Fact]
        public void ScoreCountsTargetsOnceAndOpensTheTitleUpgrade()
        {
            NewGame();
            var score = System<ScoreSystem>();
            int done = 0;
            // Counts every completed score target, to prove that a target completes only once.
            TypeEventSystem.Global.Register<ScoreTargetCompleteEvent>(e => done++);
            score.UpdateScoreData("get_coin", 600);
            int earned = Record(100002); // with the new game's first coins
            // Despite the records, no points have been scored yet.
            Assert.Equal(0, score.CurrentScore);
            // A negative increment spends 40 coins.
            Game.Interface.SendCommand(new Command_IncrementStateFlag<int> { Flag = ConfigModel.Flag_PlayerModel_Coin, Key = ConfigModel.Flag_PlayerModel_Coin, DefaultValue = -40 });
            Assert.Equal(earned, Record(100002)); // spending is no earning
            score.UpdateScoreData("get_coin", 500);
            score.UpdateScoreData("get_coin", 500);
            // The two 500 updates add only 500 to the record, because no more is counted once the
            // target is reached.
            Assert.Equal(earned + 500, Record(100002)); // no tally past a reached target
            Assert.Equal(1, done);
            Assert.Equal(3, score.CurrentScore);
            Assert.False(Game.Interface.SendQuery(new Query_GetGameStateFlag<bool> { Key = ConfigModel.Flag_PlayerModel_SchoolYearCanUpgrade }));
            // No options are given, so the dialogue is only opened here; the Enter below reads on
            // to the options.
            Talk(10004, 100400, false);
            Press("enter");
            Assert.DoesNotContain("Upgrade my title.", Options());
            Press("escape");

            // These two updates complete further targets, and the upgrade flag becomes true.
            score.UpdateScoreData("give_gift", 1);
            score.UpdateScoreData("plant_torvibex", 1);
            Assert.True(Game.Interface.SendQuery(new Query_GetGameStateFlag<bool> { Key = ConfigModel.Flag_PlayerModel_SchoolYearCanUpgrade }));
            Talk(10004, 100400, false, "Upgrade my title.");
            // The upgrade asks for confirmation before it applies.
            Click(UIKit.GetPanel<UICommonConfirmPanel>().btn_Enter);
            Frames(0.5f);
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>()); // the HUD is back
            Assert.Equal("Sophomore", score.CurrentScoreTitleLevel.Title);
            Assert.Equal(1, Record(100020));
            // After upgrading, the flag is cleared until the next title's points are reached.
            Assert.False(Game.Interface.SendQuery(new Query_GetGameStateFlag<bool> { Key = ConfigModel.Flag_PlayerModel_SchoolYearCanUpgrade }));
        }

        [Fact]
        public void ScorePanelShowsPointsTitlesAndTabs()
        {
            NewGame();
            Enroll();
            System<PetSystem>().AddPetData(10001, out _); // meets a new Bloomon: +1
            Click(UIKit.GetPanel<UIEscMenuPanel>().btn_Score);
            var panel = UIKit.GetPanel<UIScorePanel>();
            // The current points text starts with the one point just earned.
            Assert.StartsWith("1 ", panel.text_CurrentPoint.text);
            Assert.Equal("5", panel.text_NextLevelPoint.text);
            Assert.Equal("Freshman", panel.CurrentTitleCard.GetComponentInChildren<TitleCard>().text_Title.text);
            // Tab 4 holds the meet-a-Bloomon targets.
            Click(panel.btn_ScoreTag_4);
            Assert.Equal("1/3", panel.text_ProgressCount.text);
            var card = panel.sv_ScoreTagetCardList.content.GetComponentsInChildren<ScoreTagetCard>().Single(); // catch_wheatail stays hidden until 100012
            Assert.Equal("Meet a new Bloomon", card.text_Title.text);
            Assert.True(card.img_Completed.enabled);
            Press("escape");
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());
        }

        [Fact]
        public void HandBookShowsUnlockedPetsAndFoods()
        {
            NewGame();
            Enroll();
            System<PetSystem>().AddPetData(10001, out _);
            Add(10022, 1); // bread: a recipe food
            Frames(1f);
            // Unlocking a food shows a quick tip whose text is the localized prefix followed by
            // the food's name.
            Assert.Contains(Object.FindObjectsOfType<QuickTips>(), t => t.text_Tips.text == "图鉴解锁：".Localized() + "Bread");
            Click(UIKit.GetPanel<UIEscMenuPanel>().btn_HandBook);
            var book = UIKit.GetPanel<UIHandBookPanel>();
            var cards = book.sv_HandBookCardList.content.GetComponentsInChildren<HandBookCard>();
            // The progress shows unlocked cards over all cards, e.g. 1/12 if twelve are listed.
            Assert.Equal("1/" + cards.Length, book.text_ProgressCount.text);
            // Locked cards show "?" as their name, so only the unlocked pet's name remains.
            Assert.Equal(new[] { "Wheatail" }, cards.Select(c => c.text_Name.text).Where(n => n != "?"));
            // Hovering a card opens the floating pop for that card.
            UnityEngine.EventSystems.HostPointer.Enter(cards.First(c => c.text_Name.text == "Wheatail").gameObject);
            Assert.Equal("Wheatail", UIKit.GetPanel<UIHandBookFloatingPop>().text_title.text);
            Click(book.Menu.GetComponentsInChildren<UnityEngine.UI.Button>()[2]); // food
            Assert.StartsWith("1/", book.text_ProgressCount.text);
            Assert.Contains(book.sv_HandBookCardList.content.GetComponentsInChildren<HandBookCard>(), c => c.text_Name.text == "Bread");
            Click(book.btn_Back);
            Assert.Null(UIKit.GetPanel<UIHandBookPanel>());
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());
        }

        [Fact]
        public void MapShowsTheCurrentPlaceFiltersAndZooms()
        {
            NewGame();
            Press("m");
            var map = UIKit.GetPanel<UIMapPanel>();
            Assert.Equal("Room", map.text_PlaceName.text);
            // The filter has one toggle per MapTagType value.
            Assert.Equal(global::System.Enum.GetValues(typeof(cfg.map.MapTagType)).Length, map.Filter.GetComponentsInChildren<UnityEngine.UI.Toggle>().Length);
            var npcTag = new GameObject("tag").AddComponent<MapTag>(); // a marker of the map prefab
            npcTag.MapTagType = cfg.map.MapTagType.NPC;
            npcTag.img_TagIcon = new GameObject("icon").AddComponent<UnityEngine.UI.Image>();
            npcTag.img_TagIcon_ET = npcTag.img_TagIcon.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            npcTag.img_Mask = new GameObject("mask").AddComponent<UnityEngine.UI.Image>();
            // Parenting the marker into the map content makes the filters apply to it; one frame
            // lets it register.
            npcTag.transform.SetParent(map.sv_Map.content);
            Frames(0.1f);
            // The toggle is picked by the enum's int value, so toggle order must follow enum
            // order.
            var npcToggle = map.Filter.GetComponentsInChildren<UnityEngine.UI.Toggle>()[(int)cfg.map.MapTagType.NPC];
            // On then off makes sure a change to off fires and hides NPC markers.
            npcToggle.isOn = true; npcToggle.isOn = false;
            Assert.False(npcTag.img_TagIcon.gameObject.activeSelf);
            // Scrolling up by 400 zooms in, which raises the content scale above 1.
            HostInput.Scroll(new Vector2(0, 400));
            Frames(0.1f);
            Assert.True(map.sv_Map.content.localScale.x > 1f);
            Click(map.btn_Back);
            Assert.Null(UIKit.GetPanel<UIMapPanel>());
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());
        }
    }
}
