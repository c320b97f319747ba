/*
 * Drives the pet features end to end through real input and UI. Each test starts a new game and
 * adds pets with console commands. It then clicks, drags and presses keys, and checks the
 * resulting pet data, coins, inventory and panels. The helpers run in a fixed order: NewGame
 * first, then console commands, then a scene change or an opened panel. Frames follows each step
 * so the game updates before any assertion. Team returns the pets with the player in list order,
 * so index 0 is the first team pet.
 */
using System.Collections.Generic;
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

namespace Torvibex.Tests
{
    public class PetTests : GameTest
    {
        /// <summary>
        /// Expression-bodied, so System&lt;PetSystem&gt;() is called again on every use instead of
        /// a reference being kept across NewGame calls.
        /// </summary>
        static PetSystem Pets => System<PetSystem>();
        /// <summary>
        /// Only pets whose location is WithPlayer are returned, taken from the out list; the call's
        /// own return value is discarded.
        /// </summary>
        static List<PetData> Team() { Pets.GetAllPetData(LocationStatus.WithPlayer, "", "", out var t); return t; }
        /// <summary>
        /// Holds the key for `hold` seconds, one frame by default, then waits 0.3 s after release
        /// so the release is handled before the next step; Key("q", 1.5f) gives the long hold the
        /// cancel test needs.
        /// </summary>
        static void Key(string key, float hold = Dt) { HostInput.SetKey(key, true); Frames(hold); HostInput.SetKey(key, false); Frames(0.3f); }
        /// <summary>
        /// Searches all pet data, not just the team; First throws when no pet has this config ID
        /// and returns the earliest match when several do.
        /// </summary>
        static PetData Pet(int configID) => Pets.PetData.First(p => p.ConfigID == configID);
        /// <summary>
        /// Reads and writes the coin flag through the query/command interface; the tests set a
        /// value and read it back (2999 stays 2999), so the setter replaces the amount.
        /// </summary>
        static int Coins
        {
            get => Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = ConfigModel.Flag_PlayerModel_Coin });
            // The new amount travels in DefaultValue, with the coin flag given as both Flag and
            // Key.
            set => Game.Interface.SendCommand(new Command_SetGameStateFlag<int> { Flag = ConfigModel.Flag_PlayerModel_Coin, Key = ConfigModel.Flag_PlayerModel_Coin, DefaultValue = value });
        }

        /// <summary>Nurse Clover (NPC 10003) as the scene places her: talked to, then one of her options chosen.</summary>
        static string Clinic(string option)
        {
            // The NPC is built in code and set up with its IDs before the first frame runs.
            var go = Object.Instantiate(PrefabFactory.Get("NPC"));
            go.GetComponent<NPC>().NpcID = 10003;
            go.GetComponent<NPC>().sg_NPC.gameObject.AddComponent<CharacterCustomizer>();
            var npc = go.AddComponent<DialogueTrigger>();
            npc.NpcID = 10003;
            npc.DialogueID = 100300;
            // One short wait so the new components start before Interact is called.
            Frames(0.1f);
            npc.Interact(Player.Instance.gameObject);
            // Three seconds for the dialogue panel to open and show its options.
            Frames(3f);
            var panel = UIKit.GetPanel<UIDialoguePanel>();
            // First throws when no option has exactly this text, so a renamed option fails the
            // test here.
            Click(panel.Pin_DialogueOption.GetComponentsInChildren<DialogueOption>().First(o => o.text_Content.text == option).SelfButton);
            Frames(3f);
            // Null-conditional: null comes back when the dialogue panel closed after the choice,
            // otherwise the text of the last dialogue line shown.
            return UIKit.GetPanel<UIDialoguePanel>()?.Pin_DialogueText.GetComponentsInChildren<DialogueText>().Last().text_content.text;
        }

        /// <summary>
        /// The return value of GetConstructionData is ignored; the construction data comes from the
        /// out parameter.
        /// </summary>
        static ConstructionData Site(string id) { System<ConstructionSystem>().GetConstructionData(id, out var d); return d; }

        /// <summary>New game, pets from the console (one of them at work), then scene Zero with buildings (id, state, x) made from their data on entering it.</summary>
        static string[] Zero(string[] pets, int worker, params (int id, BuildState state, int x)[] buildings)
        {
            NewGame();
            // Each string is passed unchanged as the arguments of one add_pet console command.
            foreach (var p in pets) System<HelpSystem>().ExecuteCommand("add_pet " + p);
            // 0 means no worker; any other ID must be among the added pets or Pet throws. The
            // status is set before the scene loads, and the tests then expect a PetWork in Zero.
            if (worker != 0) Pet(worker).SetLocationStatus(LocationStatus.WorkInBase, "", "", 0);
            // Select is lazy; the ToArray below runs it, so every building exists before the scene
            // change reads the data.
            var ids = buildings.Select(b =>
            {
                // Every building sits on row 3, the row that Use puts the player on.
                System<ConstructionSystem>().AddConstructionData(b.id, b.x, 3, out var d);
                // The state is overwritten after creation, so a site can start finished or still
                // building.
                d.State = (int)b.state;
                return d.ID;
            }).ToArray();
            Game.Interface.SendCommand(new Command_ChangeScene { NextSceneName = "Zero" });
            // Five seconds for the scene to load and spawn its buildings and workers.
            Frames(5f);
            return ids;
        }

        /// <summary>The player walks up to the building at (x, 3) and presses the interact key.</summary>
        static void Use(int x)
        {
            // Puts the player half a unit into the cell at (x, 3), e.g. x = 8 gives (8.5, 3.5).
            Player.Instance.transform.position = new Vector3(x + 0.5f, 3.5f);
            // Lets the game notice the player is in range before the key is pressed.
            Frames(0.3f);
            Key("e");
        }

        /// <summary>New game, school entered (quest 10023), pets from the console, then the iPad's pet button.</summary>
        static UIPetTeamPanel OpenTeam(params string[] pets)
        {
            NewGame();
            var help = System<HelpSystem>();
            // Accepting and then completing the quest through the console skips its own checks.
            help.ExecuteCommand("accept_quest 10023");
            help.ExecuteCommand("complete_quest 10023");
            foreach (var p in pets) help.ExecuteCommand("add_pet " + p);
            // Closing first means the Esc menu is opened fresh, whatever state NewGame left it in.
            UIKit.ClosePanel<UIEscMenuPanel>();
            UIKit.OpenPanel<UIEscMenuPanel>();
            Frames(0.2f);
            Click(UIKit.GetPanel<UIEscMenuPanel>().btn_Pet);
            // May be null if the pet button opened nothing; the tests then fail on first use.
            return UIKit.GetPanel<UIPetTeamPanel>();
        }

        [Fact]
        public void TeamViewListsTheTeamAfterSchoolEntry()
        {
            var panel = OpenTeam("10026 1 5", "10027 1 3");
            Assert.Equal(2, panel.TeamList.childCount);
            Assert.Equal("Sproutling", panel.text_PetName.text);
            Assert.Equal(Team()[0].ManageSkills.Count, panel.ManageSkill.childCount);
            // At most four battle skills are shown: a pet with six would show four icons.
            Assert.Equal(Mathf.Min(4, Team()[0].BattleSkills.Count), panel.BattleSkill.childCount);
        }

        [Fact]
        public void DraggingATeamPetSwapsSlots()
        {
            var panel = OpenTeam("10026 1 5", "10027 1 5", "10028 1 5");
            var views = panel.TeamList.GetComponentsInChildren<btn_PetView_1>();
            // Dragging slot 0 onto slot 2 gives 10027, 10028, 10026: the dragged pet moves to the
            // target and the others shift forward, instead of two pets trading places.
            HostPointer.Drag(views[0].gameObject, views[2].gameObject);
            Frames(0.2f);
            Assert.Equal(new[] { 10027, 10028, 10026 }, Team().Select(p => p.ConfigID));
            Game.Interface.SendCommand(new Command_ChangePetTeamIndex { PrevIndex = 5, NextIndex = 5 }); // same (empty) slot: nothing to do
            // Slot indexes must stay consecutive from 0 after the move and after the no-op
            // command.
            Assert.Equal(new[] { 0, 1, 2 }, Team().Select(p => p.SlotIndex));
        }

        [Fact]
        public void DraggingAManageSkillReordersThem()
        {
            var panel = OpenTeam("10026 1 5");
            var before = Team()[0].ManageSkills.Select(m => m.skillId).ToArray();
            var icons = panel.ManageSkill.GetComponentsInChildren<img_ManageSkillIcon>();
            HostPointer.Drag(icons[0].gameObject, icons[2].gameObject);
            // Moving icon 0 onto icon 2 rotates the list: [a, b, c] becomes [b, c, a].
            Assert.Equal(new[] { before[1], before[2], before[0] }, Team()[0].ManageSkills.Select(m => m.skillId));
        }

        [Fact]
        public void EditingBattleSkillsSwapsOrForgetsTheFifth()
        {
            var panel = OpenTeam("10026 1 8");
            var pet = Team()[0];
            Click(panel.BattleSkill.GetComponentsInChildren<img_BattleSkill>()[1].SelfButton);
            // With no spare skill, clicking a battle skill opens no edit panel.
            Assert.Null(UIKit.GetPanel<UISkillEditPanel>());
            Pets.AddSkillToPet(pet.ID, 10005);
            // Clicking the pet's view redraws the panel with the skill just added.
            Click(UIKit.GetPanel<UIPetTeamPanel>().TeamList.GetComponentsInChildren<btn_PetView_1>()[0].GetComponent<UnityEngine.UI.Button>());
            var old = pet.BattleSkills[1];
            Click(panel.BattleSkill.GetComponentsInChildren<img_BattleSkill>()[1].SelfButton);
            // Picking the only option puts the new skill in slot 1 and moves the replaced one to
            // index 4.
            Click(UIKit.GetPanel<UISkillEditPanel>().Skills.GetComponentInChildren<SkillIEditOptions>().SelfButton);
            Assert.Equal(new[] { 10005, old }, new[] { pet.BattleSkills[1], pet.BattleSkills[4] });
            Assert.Null(UIKit.GetPanel<UISkillEditPanel>());
            Assert.Equal("Rock Throw", panel.BattleSkill.GetComponentsInChildren<img_BattleSkill>()[1].text_Name.text);
            Click(panel.BattleSkill.GetComponentsInChildren<img_BattleSkill>()[0].SelfButton);
            // Forget removes the spare fifth skill, the old one, although slot 0 was clicked,
            // which leaves four.
            Click(UIKit.GetPanel<UISkillEditPanel>().Skills.GetComponentInChildren<SkillIEditOptions>().btn_Forget);
            Assert.Equal(4, pet.BattleSkills.Count);
            Assert.DoesNotContain(old, pet.BattleSkills);
        }

        [Fact]
        public void QuickMenuUsesAnItemOnThePetAndReleasesItOnConfirm()
        {
            var panel = OpenTeam("10026 1 5", "10027 1 5");
            System<HelpSystem>().ExecuteCommand("add_item 10033 1");
            var pet = Team()[1];
            // HP of 1 makes any healing from the item visible.
            pet.CurrentHP = 1;
            // The extra argument 1 on Click is what brings up the quick menu popup fetched next.
            Click(panel.TeamList.GetComponentsInChildren<btn_PetView_1>()[1], 1);
            Click(UIKit.GetPanel<UIPetFastMenuPop>().btn_EquipItem);
            var menu = UIKit.GetPanel<UIItemMenuPanel>();
            Click(menu.BagSlot.GetComponentInChildren<btn_ItemSlot>());
            Click(menu.btn_UseItem);
            Assert.True(pet.CurrentHP > 1);
            // The one item added is used up by the pet.
            Assert.Equal(0, System<InventorySystem>().GetInventoryCount(10033));
            panel = UIKit.GetPanel<UIPetTeamPanel>();
            for (int i = 0; i < 2; i++) // cancelled first, then confirmed
            {
                // Still two pets on both passes, so the cancelled release removed nothing.
                Assert.Equal(2, Pets.PetData.Count);
                Click(panel.TeamList.GetComponentsInChildren<btn_PetView_1>()[1], 1);
                Click(UIKit.GetPanel<UIPetFastMenuPop>().btn_Free);
                Click(i == 0 ? UIKit.GetPanel<UICommonConfirmPanel>().btn_Cancel : UIKit.GetPanel<UICommonConfirmPanel>().btn_Enter);
            }
            Assert.Equal(new[] { 10026 }, Pets.PetData.Select(p => p.ConfigID));
            Assert.Single(panel.TeamList.GetComponentsInChildren<btn_PetView_1>());
        }

        [Fact]
        public void TerminalSendsATeamPetToWorkAndItBuildsASite()
        {
            var ids = Zero(new[] { "10026 1 5", "10027 1 5" }, 0, (10005, BuildState.Finish, 3), (10001, BuildState.Buiding, 8));
            Use(3);
            var panel = UIKit.GetPanel<UIPetManagerPanel>();
            var work = panel.sv_WorkList.content.GetComponentsInChildren<btn_PetSlot>();
            // Team slot 1 holds 10027, which is dragged onto the first work slot.
            HostPointer.Drag(panel.TeamList.GetComponentsInChildren<btn_PetSlot>()[1].gameObject, work[0].gameObject);
            Click(work[0]);
            Key("escape");
            Assert.Equal((int)LocationStatus.WorkInBase, Pet(10027).Status);
            System<HelpSystem>().ExecuteCommand("sleep 18"); // a new day: the terminal sends its workers out
            // Fifteen seconds for the worker to reach the unfinished site at x = 8 and finish it.
            Frames(15f);
            Assert.Single(Object.FindObjectsOfType<PetWork>());
            Assert.Equal((int)BuildState.Finish, Site(ids[1]).State);
        }

        [Fact]
        public void AWorkingPetShowsItsInfoAndHoldingCancelCallsItBack()
        {
            Zero(new[] { "10026 1 5", "10027 1 5" }, 10027, (10005, BuildState.Finish, 3));
            var worker = Object.FindObjectOfType<PetWork>();
            // Standing on the working pet brings up its info panel.
            Player.Instance.transform.position = worker.mPet.transform.position;
            Frames(0.3f);
            // Assert.Same checks that the panel holds the very PetData instance of the spawned
            // pet, not a copy.
            Assert.Same(worker.mPet.mPetData, UIKit.GetPanel<UIWorkPetInfoPanel>().Data.PetData);
            Key("q", 1.5f);
            // The recalled pet goes back into the team after the pet already there.
            Assert.Equal(new[] { 10026, 10027 }, Team().Select(p => p.ConfigID));
            Assert.Empty(Object.FindObjectsOfType<PetWork>());
        }

        [Fact]
        public void FeederTakesForageAndAHungryWorkerEatsIt()
        {
            var ids = Zero(new[] { "10026 1 5", "10027 1 5" }, 10027, (10005, BuildState.Finish, 3), (10009, BuildState.Finish, 8));
            System<HelpSystem>().ExecuteCommand("add_item 10020 5");
            Use(8);
            var panel = UIKit.GetPanel<UIAutomaticFeederPanel>();
            // The bag slot with the hay is found by reading each slot's inventory; d?. covers
            // empty slots, and First throws if no slot holds 10020.
            var hay = panel.GetComponentsInChildren<btn_ItemSlot>().First(s => { System<InventorySystem>().GetInventory(s.ContainerID, s.SlotNumber, out var d); return d?.ItemID == 10020; });
            var feeder = panel.FeederSlot.GetComponentInChildren<btn_ItemSlot>();
            HostPointer.Drag(hay.gameObject, feeder.gameObject);
            // The drop is then confirmed with a click on the feeder slot.
            Click(feeder);
            Assert.Equal("1/24", panel.text_ForageTips.text);
            Key("escape");
            var pet = Pet(10027);
            // Mood 0 makes eating visible as a rise.
            pet.CurrentMood = 0;
            Frames(10f);
            Assert.True(pet.CurrentMood > 0);
            // The feeder's container is looked up by the feeder's construction ID.
            System<InventorySystem>().GetContainerInventory(ids[1], out var left);
            Assert.True(left.Sum(d => d.Count) < 5);
        }

        [Fact]
        public void AdoptingAtTheClinicCosts3000AndGivesALevel1TeamPet()
        {
            NewGame();
            // 3500 less the 3000 price leaves the 500 asserted below.
            Coins = 3500;
            Clinic("Adopt a Bloomon (3000 coins).");
            Assert.Equal(500, Coins);
            var pet = Assert.Single(Team());
            // The adopted pet is level 1 and fills team slot 0.
            Assert.Equal((1, 0), (pet.Level, pet.SlotIndex));
        }

        [Fact]
        public void HealingAtTheClinicRestoresTheTeam()
        {
            NewGame();
            System<HelpSystem>().ExecuteCommand("add_pet 10026 1 5");
            var pet = Team()[0];
            (pet.CurrentHP, pet.CurrentSTM, pet.CurrentMood, pet.Condition) = (1, 0, 0, 2);
            Assert.Equal("Your Bloomon are fully healed!", Clinic("Please heal my Bloomon."));
            // Healing sets each value back to its maximum and clears the condition to 0.
            Assert.Equal((pet.GetAttr_HP(), pet.GetAttr_STM(), pet.GetMoodMax(), 0), (pet.CurrentHP, pet.CurrentSTM, pet.CurrentMood, pet.Condition));
        }

        [Fact]
        public void AdoptionNeeds3000CoinsAndGoesToTheFirstBoxWhenTheTeamIsFull()
        {
            NewGame();
            // The assertion below expects six pets from this one command, which fills the team.
            System<HelpSystem>().ExecuteCommand("add_pet 10026 6 5");
            // One coin short of the price: the refusal must leave both coins and pet count
            // unchanged.
            Coins = 2999;
            Assert.Equal("You do not have enough coins.", Clinic("Adopt a Bloomon (3000 coins)."));
            Assert.Equal((2999, 6), (Coins, Pets.PetData.Count));
            Coins = 3000;
            // Closing the refusal dialogue lets the next Clinic call start a new conversation.
            UIKit.ClosePanel<UIDialoguePanel>();
            Clinic("Adopt a Bloomon (3000 coins).");
            var pet = Pets.PetData.Last();
            // With a full team, the new pet is stored in box1 at slot 0, and all 3000 coins are
            // spent.
            Assert.Equal((0, LocationStatus.Stored, "box1", 0), (Coins, (LocationStatus)pet.Status, pet.Tag, pet.SlotIndex));
        }

        [Fact]
        public void TheLastTeamPetCannotBeReleased()
        {
            var panel = OpenTeam("10026 1 5");
            Click(panel.TeamList.GetComponentInChildren<btn_PetView_1>(), 1);
            Click(UIKit.GetPanel<UIPetFastMenuPop>().btn_Free);
            var confirm = UIKit.GetPanel<UICommonConfirmPanel>();
            Assert.Equal("You need Bloomon to protect your safety!", confirm.text_Tips.text);
            // Only the Enter button is active, so the player can only acknowledge the refusal.
            Assert.False(confirm.btn_Cancel.gameObject.activeSelf);
            Click(confirm.btn_Enter);
            Assert.Single(Pets.PetData);
        }

        [Fact]
        public void TerminalWorkSlotsTagsAndAHeldPetReturnedOnClose()
        {
            Zero(new[] { "10026 1 5", "10027 1 5" }, 0, (10005, BuildState.Finish, 3), (10025, BuildState.Finish, 8));
            Use(3);
            var panel = UIKit.GetPanel<UIPetManagerPanel>();
            Assert.Equal(ConfigModel.Pet_BaseWorkingCount + 1, panel.sv_WorkList.content.childCount); // a finished comfy bed adds a slot
            var team = panel.TeamList.GetComponentsInChildren<btn_PetSlot>();
            // Dropping a slot onto itself picks the pet up and holds it on the pointer, as
            // asserted for 10026 further down.
            HostPointer.Drag(team[1].gameObject, team[1].gameObject);
            Click(panel.Tag.GetChild(1).GetComponent<UnityEngine.UI.Button>()); // box2
            var pet = Pet(10027);
            Assert.Equal((LocationStatus.Stored, "box2", 0), ((LocationStatus)pet.Status, pet.Tag, pet.SlotIndex));
            // Clicking the tag again shows that box, so its stored pet can be selected.
            Click(panel.Tag.GetChild(1).GetComponent<UnityEngine.UI.Button>());
            Click(panel.BoxList.GetComponentInChildren<btn_PetSlot>());
            var skills = pet.ManageSkills.Select(m => m.skillId).ToArray();
            var icons = panel.ManageSkill.GetComponentsInChildren<img_ManageSkillIcon>();
            HostPointer.Drag(icons[0].gameObject, icons[1].gameObject);
            // Here dragging icon 0 onto icon 1 swaps the two: [a, b, c] becomes [b, a, c].
            Assert.Equal(new[] { skills[1], skills[0], skills[2] }, pet.ManageSkills.Select(m => m.skillId));
            HostPointer.Drag(team[0].gameObject, team[0].gameObject);
            Assert.Equal((int)LocationStatus.Pointer, Pet(10026).Status);
            // Closing the terminal while holding 10026 puts it back in the team; 10027 stays in
            // box2.
            Key("escape");
            Assert.Equal(new[] { 10026 }, Team().Select(p => p.ConfigID));
        }
    }
}
