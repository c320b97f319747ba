/*
 * Plays battles end to end through the game's own commands and UI. A test starts a new game, fills
 * the team and bag with help-console lines, and enters a battle either by command or by walking
 * into a trainer object. It then clicks battle-menu buttons and lets the game run until the next
 * turn or the end. The constructor's handlers record what the battle shows and sends, and
 * assertions read those lists next to the battle's data context, inventory counts and state flags.
 * The last three tests call BattleSystem's settlement methods on pets built by Pet, with no battle
 * running.
 */
using System.Collections.Generic;
using System.Linq;
using cfg.pet;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Torvibex.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each Fact, so the three lists start empty in every test
    /// while the constructor's handlers fill them.
    /// </summary>
    public class BattleTests : GameTest
    {
        readonly List<string> mMsgs = new List<string>();
        /// <summary>
        /// Holds two kinds of entries in arrival order: BattleEndEvent objects and the string keys
        /// of SpecifiedBehaviorEvent. Tests pick the end events out with OfType, and the point race
        /// test compares the whole list, so an extra key there fails it.
        /// </summary>
        readonly List<object> mEvents = new List<object>();
        readonly List<string> mShown = new List<string>(); // presentations that played to their end

        public BattleTests()
        {
            // Subscribed before any test step runs, so messages from the first frame of a battle
            // are caught; tests check mShown with nameof of the presentation's event type.
            TypeEventSystem.Global.Register<ShowBattleMsgEvent>(e => mMsgs.Add(e.Str));
            TypeEventSystem.Global.Register<BattleEndEvent>(e => mEvents.Add(e));
            TypeEventSystem.Global.Register<SpecifiedBehaviorEvent>(e => mEvents.Add(e.Key));
            TypeEventSystem.Global.Register<ContinueEvent>(e => mShown.Add(e.Keyword));
        }

        /// <summary>
        /// The first object of type T, or null; the loops read null as "that menu is not open".
        /// </summary>
        static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
        static BattleDataContext Ctx => BattleSceneMgr.Instance.DataContext;
        static void Console(string line) => System<HelpSystem>().ExecuteCommand(line);
        static int Count(int itemID) => System<InventorySystem>().GetInventoryCount(itemID);
        static int Flag(string key) => Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = key });
        /// <summary>
        /// The end-of-battle check the loops use: a room scene manager exists and no battle scene
        /// manager does.
        /// </summary>
        static bool InRoom => RoomSceneMgr.Instance != null && BattleSceneMgr.Instance == null;

        /// <summary>Frames until the player's menu is up again or the battle is over and the last scene is back.</summary>
        static void NextTurn()
        {
            // Lets the action just clicked take effect first; the battle menu that was open when
            // it was chosen would otherwise still be found and end the loop below at once.
            Frames(1f);
            // Stops on the first of four: the player's menu back, the room back, the game-over
            // panel open, or 120 more advances, a cap that makes a stuck battle fail on the next
            // assertion instead of hanging.
            for (int i = 0; i < 120 && Find<BattleMenu>() == null && !InRoom && UIKit.GetPanel<UIGameOverPanel>() == null; i++) Frames(1f);
            Frames(1f);
        }

        /// <summary>A new game, the team from the console, then the battle as a world object enters it.</summary>
        static void Battle(int battleID, params string[] consoleLines)
        {
            NewGame();
            // Console lines run after NewGame and before the battle starts, because the team and
            // bag they fill are what the battle uses.
            foreach (var line in consoleLines) Console(line);
            Game.Interface.SendCommand(new Command_EnterBattle { BattleID = battleID });
            // Gives the battle scene and its intro time to come up before NextTurn starts waiting
            // for the menu.
            Frames(3f);
            NextTurn();
        }

        static void UseSkill(int slot = 0)
        {
            Click(Find<BattleMenu>().btn_Battle);
            Frames(1f);
            // Skill buttons are taken in child order, so slot 0 is the first one listed; a slot
            // past the last button throws IndexOutOfRangeException.
            Click(Find<SkillMenu>().GetComponentsInChildren<btn_SkillMenu>()[slot].SelfButton);
            NextTurn();
        }

        static void WinBySkills()
        {
            // Up to 30 skill turns, stopping as soon as the room is back; the assert fails if the
            // enemy outlasts them or the fight ends some other way, such as a game over.
            for (int i = 0; i < 30 && !InRoom; i++) UseSkill();
            Assert.True(InRoom);
        }

        static void SkipUntilOver()
        {
            // Skips while the player's menu keeps coming back; ends when a turn leaves no menu
            // (battle or game over) or after 30 skips.
            for (int i = 0; i < 30 && Find<BattleMenu>() != null; i++)
            {
                Click(Find<BattleMenu>().btn_Skip);
                NextTurn();
            }
        }

        static Button[] TeamButtons()
        {
            Click(Find<BattleMenu>().btn_Team);
            // Opens the team panel and returns each pet view's Button in child order, which the
            // tests take as team order: index 1 is the second pet added.
            return Find<PetTeam>().GetComponentsInChildren<btn_PetView_2>().Select(b => b.GetComponent<Button>()).ToArray();
        }

        static void UseItem(int itemID)
        {
            Click(Find<BattleMenu>().btn_Item);
            var menu = Find<ItemMenu>();
            // Picks the first slot whose stored item has the wanted ID; First throws
            // InvalidOperationException when no listed slot holds it.
            Click(menu.GetComponentsInChildren<btn_ItemSlot>().First(s =>
            {
                System<InventorySystem>().GetInventory(s.ContainerID, s.SlotNumber, out var data);
                return data.ItemID == itemID;
            }));
            // No NextTurn here: an item used on an own pet still needs its target clicked in the
            // team panel, so the caller decides when the turn runs.
            Click(menu.btn_UseItem);
        }

        static Env_Trigger_Encounter_BattleNPC Trainer(int battleID)
        {
            var go = new GameObject("Trainer");
            // Built inactive and switched on only after the encounter ID and trigger collider are
            // set, so the component's start-up code sees both.
            go.SetActive(false);
            // Three units to the player's right, the direction the trainer test walks.
            go.transform.position = Player.Instance.transform.position + new Vector3(3f, 0);
            var npc = go.AddComponent<Env_Trigger_Encounter_BattleNPC>();
            npc.EnemyEncounterConfigID = battleID;
            npc.SelfBoxCollider2D = go.AddComponent<BoxCollider2D>();
            npc.SelfBoxCollider2D.isTrigger = true;
            go.SetActive(true);
            Frames(0.2f);
            // Returned so a test can also see what a second trainer with an already won battle ID
            // does with itself.
            return npc;
        }

        static BattlePetData Pet(int configID, int level)
        {
            // Builds a battle pet with no battle running: a stored PetData is reset to the config
            // and level, then a BattlePetData is filled from it.
            var data = new PetData();
            data.ResetData(configID, level);
            var pet = new BattlePetData();
            pet.ResetData(data);
            return pet;
        }

        // 45 + 46 + 50 (trainer branch): a trainer's collider starts its encounter; won by skills it pays its reward and is not fought again
        [Fact]
        public void ATrainerStartsItsEncounterAndOnceWonIsNotRepeated()
        {
            NewGame();
            Console("add_pet 10027 1 12");
            Trainer(10013);
            HostInput.SetKey("rightArrow", true); // the player walks into the trainer
            Frames(2f);
            HostInput.SetKey("rightArrow", false);
            Frames(1f);
            NextTurn();
            // Holding right for 2 carries the player across the gap into the trainer's trigger,
            // which must have opened the battle panel.
            Assert.NotNull(UIKit.GetPanel<UIBattlePanel>());
            Assert.Equal(new[] { 10002, 10002 }, Ctx.EnemyTeam.Select(p => p.ConfigID));
            Assert.All(Ctx.EnemyTeam, p => Assert.InRange(p.Level, 3, 4));
            Assert.Equal(10027, Ctx.CurBattlePlayerPet.ConfigID);
            Assert.IsType<DefaultEnemyBehavior>(BattleSceneMgr.Instance.EnemyBehavior);

            WinBySkills();
            // The skill's effect presentation must have played to its end at least once during the
            // fight.
            Assert.Contains(nameof(PetActionEffectEvent), mShown);
            Assert.Equal(BattleState.WON, Assert.Single(mEvents.OfType<BattleEndEvent>()).BattleState);
            Frames(1f);
            // 150 is the new game's 50 coins, as the halving test's 25 shows, plus the 100 that
            // reward 10013 pays in CaptureOddsAndRewardsOnce.
            Assert.Equal(150, Model<PlayerModel>().Coin);
            Assert.Equal(2, Count(10033));
            // The battle is marked as done, and a second trainer with the same battle ID switches
            // itself off once started.
            Assert.False(System<BattleSystem>().CanBattleRepeat(10013));
            Assert.False(Trainer(10013).gameObject.activeSelf);
        }

        // 46: recover SP, skip and switch each take the turn; the enemy acts in each
        [Fact]
        public void RecoverSkipAndSwitchEachTakeATurn()
        {
            Battle(10001, "add_pet 10027 1 10", "add_pet 10026 1 10");
            var first = Ctx.CurBattlePlayerPet;
            // Low enough that recovery shows a rise; the expected message rounds 30% of the
            // maximum, e.g. a maximum of 37 gives 11.1, so 11.
            first.CurrentSTM = 2;
            Click(Find<BattleMenu>().btn_RecoverSP);
            NextTurn();
            Assert.Contains(mMsgs, m => m.EndsWith($"Backup {Mathf.RoundToInt(first.STM * 0.3f)} point STM。"));
            Assert.True(first.CurrentSTM > 2);

            Click(Find<BattleMenu>().btn_Skip);
            NextTurn();
            Assert.Contains("Emberpup decided not to do anything this turn..", mMsgs);

            Click(TeamButtons()[1]);
            NextTurn();
            Assert.Equal(10026, Ctx.CurBattlePlayerPet.ConfigID);
            // Three actions were taken, so round 4 now waits for input, and the enemy acted once
            // in each of the three played rounds.
            Assert.Equal(4, Ctx.RoundNumber);
            Assert.Equal(3, Ctx.RoundHistory.Count(r => r.Team == TeamType.ENEMY));
        }

        // 46 checks: no stamina -> the skill fails with a message; the active and a fainted pet can't be switched to
        [Fact]
        public void ASkillWithoutStaminaFailsAndFaintedOrActivePetsCannotBeSwitchedTo()
        {
            Battle(10001, "add_pet 10027 1 10", "add_pet 10026 1 10");
            var enemyHP = Ctx.CurBattleEnemyPet.CurrentHP;
            // The test treats 1 STM as below the first skill's cost, so the skill fails and the
            // enemy's HP must not change.
            Ctx.CurBattlePlayerPet.CurrentSTM = 1;
            UseSkill();
            Assert.Contains("Emberpup STM not enough，used Tackle has fail!", mMsgs);
            Assert.Equal(enemyHP, Ctx.CurBattleEnemyPet.CurrentHP);

            // With the second pet fainted and the first active, no team button may be clickable;
            // clicking one must leave the panel open and the active index at 0.
            Ctx.PlayerTeam[1].CurrentHP = 0;
            var buttons = TeamButtons();
            Assert.All(buttons, b => Assert.False(b.interactable));
            Click(buttons[1]);
            Assert.NotNull(Find<PetTeam>());
            Assert.Equal(0, Ctx.CurBattlePlayerPetIndex);
        }

        // 47: the item menu lists only battle items; a potion on an own pet heals half its HP and is used up
        [Fact]
        public void APotionFromTheItemMenuHealsTheChosenPet()
        {
            Battle(10001, "add_pet 10027 1 10", "add_item 10033 2", "add_item 10021 1");
            var pet = Ctx.CurBattlePlayerPet;
            pet.CurrentHP = 1;
            Click(Find<BattleMenu>().btn_Item);
            // Both items are in the bag, but the menu shows a single slot: only one of them counts
            // as a battle item.
            Assert.Single(Find<ItemMenu>().GetComponentsInChildren<btn_ItemSlot>());
            Click(Find<ItemMenu>().btn_Close);
            UseItem(10033);
            // The potion's target: the first pet in the team panel, the active one.
            Click(Find<PetTeam>().GetComponentsInChildren<btn_PetView_2>()[0].GetComponent<Button>());
            NextTurn();
            // Half the maximum HP, rounded: a maximum of 38 expects "BackUp 19 point HP.".
            Assert.Contains($"Emberpup BackUp {Mathf.RoundToInt(pet.HP * 0.5f)} point HP.", mMsgs);
            Assert.Equal(1, Count(10033));
        }

        // 48: a capture gourd on a weakened wild pet catches it: the fight ends and the pet joins the team
        [Fact]
        public void ACaughtWildPetEndsTheBattleAndJoinsTheTeam()
        {
            Battle(10001, "add_pet 10027 1 10", "add_item 10032 2");
            // One HP and sleep are the conditions under which CaptureOddsAndRewardsOnce sees every
            // roll succeed at strength 1.
            Ctx.CurBattleEnemyPet.CurrentHP = 1;
            Ctx.CurBattleEnemyPet.SetConditions((int)ConditionsType.Asleep);
            UseItem(10032);
            NextTurn();
            Assert.Contains(nameof(CapturePetEvent), mShown);
            Assert.True(InRoom);
            Assert.Equal(1, Count(10032));
            System<PetSystem>().GetAllPetData(LocationStatus.WithPlayer, out var team);
            // Ordered by slot, the caught pet comes after the starter.
            Assert.Equal(new[] { 10027, 10001 }, team.OrderBy(p => p.SlotIndex).Select(p => p.ConfigID));
        }

        // 48/49 checks: no capture or flight where the encounter forbids them
        [Fact]
        public void CaptureAndFlightAreRefusedWhereTheEncounterForbidsThem()
        {
            Battle(10020, "add_pet 10027 1 30", "add_item 10032 1");
            UseItem(10032);
            NextTurn();
            Assert.Contains("Catching someone else's Bloomon is considered a criminal act!", mMsgs);
            // The refused gourd stays in the bag.
            Assert.Equal(1, Count(10032));
            Click(Find<BattleMenu>().btn_Run);
            NextTurn();
            Assert.Contains("You can't retreat from this battle!", mMsgs);
            // Refused flight leaves the player's menu up, and no enemy may be marked as caught.
            Assert.NotNull(Find<BattleMenu>());
            Assert.DoesNotContain(Ctx.EnemyTeam, p => p.IsCapture);
        }

        // 49: the faster pet flees: back in the room, no reward, the flight recorded
        [Fact]
        public void FleeingReturnsToTheRoomWithoutReward()
        {
            Battle(10001, "add_pet 10027 1 20"); // at level 20 always fast enough to flee a wild Wheatail
            Click(Find<BattleMenu>().btn_Run);
            NextTurn();
            Assert.True(InRoom);
            Assert.Contains("Retreat!!", mMsgs);
            Assert.Equal(BattleState.FLEE, Assert.Single(mEvents.OfType<BattleEndEvent>()).BattleState);
            // The wild pet's drop arrives only after the room is back, so the zero is read one
            // advance later.
            Frames(1f);
            Assert.Equal(0, Count(10020) + Count(10006));
            // The record flag's key is the flag name with the battle ID appended; its value is the
            // BattleState as an int.
            Assert.Equal((int)BattleState.FLEE, Flag($"{ConfigModel.Flag_PlayerModel_EnemyEncounterRecord}_10001"));
        }

        // 50 (wild branch): EXP by the rarity formula, level-up, the wild pet's drop after the room is back
        [Fact]
        public void AWonWildBattleGivesExpAndThePetsDrop()
        {
            Battle(10001, "add_pet 10027 1 2");
            var enemy = Ctx.CurBattleEnemyPet;
            var pet = Ctx.CurBattlePlayerPet;
            enemy.CurrentHP = 1;
            int exp = pet.Exp, level = pet.Level;
            // The expected gain is fixed before the fight: the base is rarity × 25 + 100, so a
            // rarity-2 enemy gives 150, passed with both levels to EXPSettlement and rounded.
            var expected = Mathf.RoundToInt(System<BattleSystem>().EXPSettlement(enemy.GetInfoData().Rarity * 25 + 100, enemy.Level, 1, level, 1));
            WinBySkills();
            System<PetSystem>().GetAllPetData(LocationStatus.WithPlayer, out var team);
            // Read from the stored pet data, not the battle copy; the sum expects Exp to keep
            // counting across the level-up.
            Assert.Equal(exp + expected, team[0].Exp);
            Assert.True(team[0].Level > level);
            Frames(1f);
            Assert.Equal(1, Count(10020) + Count(10006));
        }

        // 45 + 51: a trainer's fight opens with the versus intro; lost with punishment, it halves the coins, heals the team, returns to the room
        [Fact]
        public void ALostBattleWithPunishmentHalvesTheCoins()
        {
            NewGame();
            Console("add_pet 10027 1 1");
            Game.Interface.SendCommand(new Command_EnterBattle { BattleID = 10020 });
            Frames(3f);
            // After 3 advances the trainer's intro panel is up with the trainer's title.
            Assert.Equal("Coach Flint", UIKit.GetPanel<UIBattlePrevPanel>().text_EnemyTitle.text);
            NextTurn();
            SkipUntilOver();
            Frames(1f);
            Assert.True(InRoom);
            Assert.Equal(BattleState.LOST, Assert.Single(mEvents.OfType<BattleEndEvent>()).BattleState);
            // The new game's 50 coins, halved.
            Assert.Equal(25, Model<PlayerModel>().Coin);
            System<PetSystem>().GetAllPetData(LocationStatus.WithPlayer, out var team);
            // The team is healed to full after the loss.
            Assert.Equal(team[0].GetAttr_HP(), team[0].CurrentHP);
        }

        // 51: losing the rival fight ends the game; Continue wakes the player in the room the next morning
        [Fact]
        public void ALostRivalFightShowsGameOverThenWakesInTheRoom()
        {
            Battle(10021, "add_pet 10027 1 1", "set_main_adversary_pet_id 10025");
            Assert.Equal(10025, Assert.Single(Ctx.EnemyTeam).ConfigID);
            SkipUntilOver();
            var panel = UIKit.GetPanel<UIGameOverPanel>();
            // A game over sends no BattleEndEvent.
            Assert.Empty(mEvents.OfType<BattleEndEvent>());
            Click(panel.btn_Continue);
            Frames(20f);
            Assert.Null(UIKit.GetPanel<UIGameOverPanel>());
            Assert.True(InRoom);
            // 7 * 3600 and 8 * 3600 bound the hour from 7 to 8 if DayTime counts seconds of the
            // day.
            Assert.InRange(System<DateSystem>().DayTime, 7 * 3600, 8 * 3600);
        }

        // 52: a point race needs 3 team pets; then a race encounter starts after 5 s, the win scores and counts the race
        [Fact]
        public void ThePointRaceNeedsThreePetsThenScoresAndCountsTheRace()
        {
            NewGame();
            Console("add_pet 10027 2 30");
            // Reopens dialogue 100400 on each call, since choosing an option moves the dialogue
            // on, and finds the option by its shown text.
            DialogueOption Option(string text)
            {
                UIKit.OpenPanel<UIDialoguePanel>(new UIDialoguePanelData { DialogueID = 100400 });
                Frames(1f);
                return Object.FindObjectsOfType<DialogueOption>().First(o => o.text_Content.text == text);
            }
            // Too few team pets: the refusal text must appear, and no join key may be sent, as the
            // list check below requires.
            Click(Option("Join the point race.").SelfButton);
            Frames(3f);
            Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "You need at least 3 Bloomon in your team to enter.");
            UIKit.ClosePanel<UIDialoguePanel>();
            Frames(1f);
            Console("add_pet 10026 1 30");
            // Joining the elimination race only adds its key, which the list check expects ahead
            // of the point race's.
            Click(Option("Join the elimination race.").SelfButton);
            UIKit.ClosePanel<UIDialoguePanel>();
            Frames(1f);
            Click(Option("Join the point race.").SelfButton);
            // Covers the race's 5-second start delay and the battle's intro.
            Frames(8f);
            NextTurn();
            var encounter = Game.Interface.SendQuery(new Query_EnemyEncounterConfigID());
            // The drawn encounter must be one of the IDs 10061 to 10065.
            Assert.InRange(encounter, 10061, 10065);
            Assert.Equal(new object[] { "JoinEliminationRace", "JoinPointRace" }, mEvents);
            WinBySkills();
            Frames(1f);
            var reward = Model<ConfigModel>().GetTable().TbReward.DataMap[encounter].PointRaceScore;
            // The score flag equals the PointRaceScore in the reward row keyed by that encounter
            // ID.
            Assert.Equal(reward, Flag(ConfigModel.Flag_PlayerModel_PlayerPointRaceScore));
            Assert.Equal(1, Flag(ConfigModel.Flag_PlayerModel_PlayerDailyPointRaceCount));
            // A new day resets the daily count.
            TypeEventSystem.Global.Send(new NewDayChangeEvent());
            Assert.Equal(0, Flag(ConfigModel.Flag_PlayerModel_PlayerDailyPointRaceCount));
        }

        // BattleSystem: elements multiply the damage (Fire on Nature x2, Water on Nature x0.5); a critical hit is x1.5
        [Fact]
        public void DamageFollowsElementsAndCriticalHits()
        {
            var tables = Model<ConfigModel>().GetTable();
            var system = System<BattleSystem>();
            Assert.Equal(2f, system.ComputeElementCorrection(Element.Fire, 10026));
            Assert.Equal(0.5f, system.ComputeElementCorrection(Element.Water, 10026));
            Assert.Equal(1f, system.ComputeElementCorrection(Element.Normal, 10027));
            var user = Pet(10027, 50);
            var target = Pet(10026, 50);
            // CRIT level 3 is what the expected ranges below treat as a certain critical hit.
            user.AbilityLevels[BattleAbilityType.CRIT] = 3;
            // Base damage: (2 × 50 / 5 + 2) = 22, times the skill's power and SATK / SDEF, over
            // 50, plus 2. Skill 10003's power is used for both checks, so the second holds only
            // while skill 10004 has the same power.
            float raw = (2 * 50 / 5f + 2) * tables.TBBattleSkill.DataMap[10003].Power * user.SATK / target.SDEF / 50f + 2;
            // The range spans a random factor from 0.95 to 1; 3 is the ×2 element bonus times the
            // ×1.5 critical hit, and 0.75 below is ×0.5 times ×1.5.
            Assert.InRange(system.DamageSettlement(user, target, 10003, BattleEnvironmentType.Normal), Mathf.RoundToInt(raw * 0.95f * 3), Mathf.RoundToInt(raw * 3));
            Assert.InRange(system.DamageSettlement(user, target, 10004, BattleEnvironmentType.Normal), Mathf.RoundToInt(raw * 0.95f * 0.75f), Mathf.RoundToInt(raw * 0.75f));
        }

        // BattleSystem: conditions stick one at a time, can be cured, and stop skills (flinch, asleep, stamina doubled when dizzy)
        [Fact]
        public void ConditionsBlockSkillsAndStickOneAtATime()
        {
            var system = System<BattleSystem>();
            var pet = Pet(10027, 10);
            // Applying Paralyzed succeeds and sets the first-round lock; a second condition is
            // then refused, and the call with -1 and 0 clears Paralyzed back to 0.
            Assert.True(system.ConditionSettlement(pet, ConditionsType.Paralyzed, 1, 2));
            Assert.Equal((int)ConditionsType.Paralyzed, pet.Condition.Value);
            Assert.True(pet.FirstRoundConditionLock);
            Assert.False(system.ConditionSettlement(pet, ConditionsType.Burnt, 1, 2));
            Assert.True(system.ConditionSettlement(pet, ConditionsType.Paralyzed, -1, 0));
            Assert.Equal(0, pet.Condition.Value);

            var tackle = Model<ConfigModel>().GetTable().TBBattleSkill.DataMap[10001];
            var action = new UseSkillBattleAction { SkillID = 10001, User = pet };
            // "ok" when the skill may be used, otherwise the reason code CheckSkillUseConditions
            // gives out.
            string Check() => system.CheckSkillUseConditions(action, tackle, out var msg) ? "ok" : msg;
            Assert.Equal("ok", Check());
            pet.SetConditions((int)ConditionsType.Flinch);
            Assert.Equal("flinch", Check());
            pet.SetConditions((int)ConditionsType.Asleep);
            Assert.Equal("asleep", Check());
            pet.SetConditions((int)ConditionsType.Dizzy);
            // One STM short of twice the skill's spend: a spend of 5 leaves 9 against the 10 a
            // dizzy pet needs.
            pet.CurrentSTM = (int)tackle.Spend * 2 - 1;
            Assert.Equal("stm", Check());
        }

        // BattleSystem: the capture roll grows as HP falls and with sleep; rewards pay once unless repeatable; unknown ids pay nothing
        [Fact]
        public void CaptureOddsAndRewardsOnce()
        {
            var system = System<BattleSystem>();
            var wild = Pet(10001, 5);
            wild.CurrentHP = wild.HP;
            Assert.DoesNotContain(true, system.CaptureSettlement(wild, 0f)); // no strength: never (any strength rolls)
            wild.CurrentHP = 1;
            wild.SetConditions((int)ConditionsType.Asleep);
            // At 1 HP and asleep, strength 1 must make every roll true.
            Assert.DoesNotContain(false, system.CaptureSettlement(wild, 1f));

            // Rewards go through the game interface, which needs a started game.
            NewGame();
            foreach (var id in new[] { 10013, 10013, 10020, 10020, 99999 })
                Game.Interface.SendCommand(new Command_GetReward { RewardID = id });
            // On top of the new game's 50, reward 10013 pays its 100 once, 10020 pays 80 each
            // time, and 99999 pays nothing.
            Assert.Equal(50 + 100 + 2 * 80, Model<PlayerModel>().Coin);
            // The two 10033 come from reward 10013's single payout.
            Assert.Equal(2, Count(10033));
        }
    }
}
