/*
 * Exercises the farm's building, crafting, paving, farming and tool jobs through simulated input.
 * A test enters the farm scene "Zero" with EnterZero, then holds keys, walks the player and clicks
 * panel buttons as a player would, and reads results from systems, models and game queries. Key
 * and Hold always release their key and pause briefly, so calls can be chained. Many tests count
 * cells from EnterZero's arrival point (2, -5), where Workbench leaves a finished workbench. The
 * tests after the rules marker call systems and managers directly.
 */
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Torvibex.Tests
{
    public class BuildingTests : GameTest
    {
        /// <summary>New game; the player walks into a door to the farm, as the room's scene places it.</summary>
        static void EnterZero()
        {
            NewGame();
            var door = new GameObject("Door");
            var t = door.AddComponent<Env_Trigger_Encounter_Transfer>();
            // The door sends the player to scene Zero at (2, -5); placed on the player, its
            // trigger overlaps at once, and 3 advances cover the scene change.
            t.SceneName = "Zero"; t.TransferPositionX = 2; t.TransferPositionY = -5;
            door.AddComponent<BoxCollider2D>().isTrigger = true;
            door.transform.position = Player.Instance.transform.position;
            Frames(3f);
        }

        static void Key(string key, float hold = Dt)
        {
            // Press, hold for the given time (one step by default), release, then 0.2 so the next
            // key starts from a released state.
            HostInput.SetKey(key, true);
            Frames(hold);
            HostInput.SetKey(key, false);
            Frames(0.2f);
        }

        /// <summary>Holds the arrows until the player stands at x (then y).</summary>
        static void WalkTo(float x, float? y = null)
        {
            // x first, then y; each axis picks its arrow from where the player stands now.
            Hold(x > Player.Instance.transform.position.x ? "rightArrow" : "leftArrow", () => Player.Instance.transform.position.x, x);
            if (y is float to) Hold(to > Player.Instance.transform.position.y ? "upArrow" : "downArrow", () => Player.Instance.transform.position.y, to);
        }

        static void Hold(string key, global::System.Func<float> at, float to)
        {
            // Remembers which side of the target the player starts on; the loop stops at the first
            // step where that side changes, or after 600 steps, so the player may overshoot by one
            // step's movement, e.g. from x 2 to 6 it stops at the first step ending at or past 6.
            bool up = to > at();
            HostInput.SetKey(key, true);
            // Engine.Step rather than Frames, so the position is checked after every single step.
            for (int i = 0; i < 600 && up == (at() < to); i++) Engine.Step(Dt);
            HostInput.SetKey(key, false);
            Frames(0.2f);
        }

        static void Give(int id, int count) => Game.Interface.SendCommand(new Command_AddInventoryIntoBag { ItemID = id, Count = count });
        static int Count(int id) => System<InventorySystem>().GetInventoryCount(id);

        /// <summary>Job 22's path: the iPad's build button, the menu's entry of that name, Build, arrows, Enter.</summary>
        static UIConstructionMenuPanel Menu(string name)
        {
            // UIKit.GetPanel must find the Esc menu panel open here.
            Click(UIKit.GetPanel<UIEscMenuPanel>().btn_Construction);
            var menu = UIKit.GetPanel<UIConstructionMenuPanel>();
            // Clicks each entry until the shown name matches; when none matches, the last entry
            // stays selected.
            foreach (Transform o in menu.Slot) { Click(o.GetComponent<Button>()); if (menu.text_ConstructionName.text == name) break; }
            return menu;
        }

        static ConstructionData PlaceSite(string name, int right = 0)
        {
            // Build starts a preview, each right arrow moves it one cell, and Enter places the
            // site if the ground allows.
            Click(Menu(name).btn_Build);
            for (int i = 0; i < right; i++) Key("rightArrow");
            Key("enter");
            System<ConstructionSystem>().GetAllConstructionData(out var all);
            // The newest construction, or null when there is none; when Enter is refused this is
            // still the previous one, which the refusal test relies on.
            return all.LastOrDefault();
        }

        /// <summary>
        /// Counts placed sites of a config whether or not they are finished, as the refusal test's
        /// 1 after a bare placement shows.
        /// </summary>
        static int Built(int id) => Game.Interface.SendQuery(new Query_ConstructionCount { ConstructionConfigID = id });
        /// <summary>
        /// Raises the coin flag through the increment command, the amount passed as DefaultValue.
        /// </summary>
        static void Coins(int n) => Game.Interface.SendCommand(new Command_IncrementStateFlag<int> { Flag = ConfigModel.Flag_PlayerModel_Coin, Key = ConfigModel.Flag_PlayerModel_Coin, DefaultValue = n });
        static int Coin() => Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = ConfigModel.Flag_PlayerModel_Coin });
        /// <summary>In the bag or on the ground (drops scatter; the player may pick some up).</summary>
        static int Owned(int id)
        {
            // Ground items sit in the scene container whose ID joins the scene container prefix
            // and the current map ID; a missing container counts as none.
            System<InventorySystem>().GetContainerInventory($"{ConfigModel.ContainerDataID_Scene}_{Game.Interface.SendQuery(new Query_CurrentSceneMapID())}", out var items);
            return Count(id) + (items == null ? 0 : items.Where(i => i.ItemID == id).Sum(i => i.Count));
        }

        [Fact]
        public void EachConstructionIsBuiltBySiteWork()
        {
            EnterZero();
            // Wood, stone and coin for all eight sites in turn.
            Give(10001, 80); Give(10002, 20); Coins(200);
            foreach (var name in new[] { "Workbench", "Warehouse", "Sell Crate", "Pet Terminal", "Ranch", "Mining Site", "Automatic Feeder", "Pet Bed" })
            {
                int wood = Count(10001), stone = Count(10002), coin = Coin();
                var site = PlaceSite(name);
                var info = site.GetInfoData();
                Assert.Equal(name, info.Name);
                // Each site must take exactly its listed wood and stone and its gold when placed,
                // before any work.
                Assert.Equal((wood - info.ExpendItem.Where(e => e.Id == 10001).Sum(e => e.Num), stone - info.ExpendItem.Where(e => e.Id == 10002).Sum(e => e.Num),
                    coin - info.ExpendGold), (Count(10001), Count(10002), Coin()));
                // Holding e for 11 works the site until it is finished.
                Key("e", 11f);
                Assert.True(site.State == (int)BuildState.Finish, name);
                // Four units right so the next site gets free ground.
                WalkTo(Player.Instance.transform.position.x + 4);
            }
        }

        [Fact]
        public void ConstructionChecksRefuseMissingItemsOccupiedGroundAndTheLimit()
        {
            EnterZero();
            // No materials: Build is disabled.
            Assert.False(Menu("Workbench").btn_Build.interactable);
            Key("escape");
            Give(10001, 15);
            var crate = PlaceSite("Sell Crate");
            Assert.False(Menu("Sell Crate").btn_Build.interactable); // one at most
            Key("escape");
            Assert.Same(crate, PlaceSite("Workbench")); // the crate's ground is taken: Enter keeps the preview
            // The refused preview is still active, so these arrows move it off the crate's ground
            // and Enter places the workbench.
            Key("rightArrow"); Key("rightArrow"); Key("enter");
            Assert.Equal(1, Built(10001));
        }

        [Fact]
        public void CancelASiteRefundsItsMaterials()
        {
            EnterZero();
            Give(10001, 5);
            PlaceSite("Workbench");
            // Holding q cancels the site; Owned counts the refund in the bag or on the ground.
            Key("q", 1f);
            Assert.Equal((0, 5), (Built(10001), Owned(10001)));
        }

        /// <summary>A finished workbench at the player's cell.</summary>
        static ConstructionData Workbench()
        {
            Give(10001, 5);
            var site = PlaceSite("Workbench");
            Key("e", 11f);
            // Leaves the player facing the finished bench again, at the arrival cell.
            StepOffAndBack();
            return site;
        }

        /// <summary>Tips changed while the player works show when the player faces the thing anew.</summary>
        static void StepOffAndBack()
        {
            float x = Player.Instance.transform.position.x;
            // 1.5 left and back to the starting x.
            WalkTo(x - 1.5f); WalkTo(x);
        }

        [Fact]
        public void TheEditorMovesAndDemolishesABuilding()
        {
            EnterZero();
            var bench = Workbench();
            Click(UIKit.GetPanel<UIEscMenuPanel>().btn_Editor);
            // UpTerrain mode picks a building up with e and sets it down with the second e.
            Click(UIKit.GetPanel<UIBuildPanel>().btn_UpTerrain);
            Key("e");
            // The bench stands at (2, -5): two rights and an up move it to (4, -4).
            Key("rightArrow"); Key("rightArrow"); Key("upArrow");
            Key("e");
            Assert.Equal((4, -4), (bench.PositionX, bench.PositionY));
            Key("escape"); Key("escape");
            Click(UIKit.GetPanel<UIEscMenuPanel>().btn_Editor);
            // DownTerrain mode demolishes what is under the cursor after a confirmation.
            Click(UIKit.GetPanel<UIBuildPanel>().btn_DownTerrain);
            Key("e"); // nothing under the cursor: no question
            Assert.Null(UIKit.GetPanel<UICommonConfirmPanel>());
            Key("rightArrow"); Key("rightArrow"); Key("upArrow");
            Key("e");
            Assert.Equal("Are you sure to destroy this building?", UIKit.GetPanel<UICommonConfirmPanel>().text_Tips.text);
            Click(UIKit.GetPanel<UICommonConfirmPanel>().btn_Enter);
            // Demolition refunds all 5 wood, in the bag or on the ground.
            Assert.Equal((0, 5), (Built(10001), Owned(10001)));
        }

        static int Pavage(int x, int y)
        {
            // Layer 4's tile at the cell, or 0 when there is none; fields, tilled soil and paving
            // all read back on layer 4 in these tests.
            System<TilemapSystem>().GetBaseTileData(4, x, y, out var data);
            return data?.TileID ?? 0;
        }

        static UIFlooringMenuPanel StonePath()
        {
            Click(UIKit.GetPanel<UIEscMenuPanel>().btn_Flooring);
            var menu = UIKit.GetPanel<UIFlooringMenuPanel>();
            // The third flooring entry, which the flooring test checks is named Stone Path.
            Click(menu.Slot.GetChild(2).GetComponent<Button>());
            return menu;
        }

        [Fact]
        public void FlooringPavesTilesWhileTheStoneLasts()
        {
            EnterZero();
            var menu = StonePath();
            // No stone yet: Apply is disabled.
            Assert.Equal(("Stone Path", false), (menu.text_FlooringName.text, menu.btn_Apply.interactable));
            Key("escape");
            Workbench();
            // The workbench stays at x 2; paving starts at the player's x 6.
            WalkTo(6);
            Give(10002, 2);
            Click(StonePath().btn_Apply);
            // Three strokes at x 6, 7 and 8 with two stones: the third finds none and leaves (8,
            // -5) bare.
            Key("e"); Key("rightArrow"); Key("e"); Key("rightArrow"); Key("e");
            Assert.Equal((10010, 10010, 0, 0), (Pavage(6, -5), Pavage(7, -5), Pavage(8, -5), Count(10002)));
            Assert.True(Player.Instance.HasLock); // time stands while paving
            Give(10002, 1);
            // Six lefts take the cursor from 8 back to 2, onto the workbench's cell.
            for (int i = 0; i < 6; i++) Key("leftArrow");
            Key("e"); // the workbench stands there
            // A taken cell is not paved and the stone stays.
            Assert.Equal((0, 1), (Pavage(2, -5), Count(10002)));
            Key("escape"); Key("escape");
            // The two escapes end paving and close the menu, releasing the lock.
            Assert.False(Player.Instance.HasLock); // free to walk again
        }

        [Fact]
        public void ADecorationIsPlacedAndTakenBack()
        {
            EnterZero();
            Give(10040, 2);
            Key("1");
            Key("e", 2.5f);
            var placed = Model<PlayerModel>().mDecorationDatas;
            // One placed, one left in the bag.
            Assert.Equal((1, 1), (placed.Count, Count(10040)));
            Key("e", 2.5f); // its ground is taken now
            Assert.Equal((1, 1), (placed.Count, Count(10040)));
            Key("2"); // empty hands
            // Holding q with empty hands takes it back into the bag.
            Key("q", 2.5f);
            Assert.Equal((0, 2), (placed.Count, Count(10040)));
        }

        [Fact]
        public void AHoeTillsSoilWhereTheQuestsAllow()
        {
            EnterZero();
            Give(10010, 1);
            Key("1");
            // (11.2, -1.3) lies in cell (11, -2) when positions round down to cells.
            WalkTo(11.2f, -1.3f);
            Key("e", 5f); // before quest 10038: not here
            Assert.Equal(0, Pavage(11, -2));
            // A forced accept puts quest 10038 in progress without an NPC.
            Game.Interface.SendCommand(new Command_AcceptQuest { QuestID = 10038, NpcID = -1, ForceActivation = true });
            WalkTo(9.2f);
            Key("e", 5f); // outside the first field until quest 10046 is done
            Assert.Equal(0, Pavage(9, -2));
            WalkTo(11.2f);
            float stm = Model<PlayerModel>().PlayerCurSTM;
            Key("e", 5f);
            // Tilled soil is tile 10001, with a SoilFarm object placed at (11, -2).
            Assert.Equal(10001, Pavage(11, -2));
            Assert.NotNull(Object.FindObjectsOfType<SoilFarm>().FirstOrDefault(f => f.transform.position == new Vector3(11, -2)));
            Assert.True(Model<PlayerModel>().PlayerCurSTM < stm);
            stm = Model<PlayerModel>().PlayerCurSTM;
            Key("e", 5f); // tilled already
            Assert.Equal(stm, Model<PlayerModel>().PlayerCurSTM);
            WalkTo(12.2f);
            // One durability left: the next stroke both tills (12, -2) and uses up the hoe.
            Player.Instance.PlayerState.HandheldItem.CurDurability = 1;
            Key("e", 5f); // the last stroke breaks the hoe
            Assert.Equal((10001, 0), (Pavage(12, -2), Count(10010)));
        }

        /// <summary>Job 28's path: Details on a field or ranch, a Bloomon 10001 dragged from the team into its first slot, the panel left.</summary>
        static PetData Plant()
        {
            Key("f");
            var panel = UIKit.GetPanel<UIPetFarmPanel>();
            var team = panel.TeamList.GetComponentsInChildren<btn_PetSlot>();
            // Assert.All also passes when no 10002 is listed, so this checks only listed pets.
            Assert.All(team.Where(t => t.mData?.ConfigID == 10002), t => Assert.True(t.img_Unable.enabled)); // not farmable here
            var slot = panel.WorkList.GetComponentInChildren<btn_PetSlot>();
            // Drags the first team slot holding Bloomon 10001 onto the first work slot.
            HostPointer.Drag(team.First(t => t.mData?.ConfigID == 10001).gameObject, slot.gameObject);
            Click(slot);
            // Read after the click: the caller gets the planted pet's data.
            var pet = slot.mData;
            Key("escape");
            return pet;
        }

        /// <summary>Bloomon 10001 (and an unfarmable 10002) planted in the field at (12, 0).</summary>
        static PetData PlantOnTheField()
        {
            System<PetSystem>().AddPetFromHelp(10001, 5);
            System<PetSystem>().AddPetFromHelp(10002, 5);
            // (12.5, 0.5) puts the player on the field at (12, 0), which the tilemap test reads as
            // tile 10006.
            WalkTo(12.5f, 0.5f);
            return Plant();
        }

        [Fact]
        public void BloomonArePlantedInTheFieldAndInARanch()
        {
            EnterZero();
            var pet = PlantOnTheField();
            Assert.Equal((10001, LocationStatus.InBreed), (pet.ConfigID, (LocationStatus)pet.Status));
            System<FarmSystem>().GetFarmData(pet.ID, out var farm);
            Assert.Equal(10001, farm.FarmID);
            // Free ground for the ranch.
            WalkTo(16f, -5f);
            Give(10001, 10);
            var ranch = PlaceSite("Ranch");
            Key("e", 11f);
            StepOffAndBack();
            System<PetSystem>().AddPetFromHelp(10001, 5);
            // The third pet goes to the ranch: its farm key is the ranch's construction ID.
            Assert.Equal(ranch.ID, Plant().FarmKeyID);
            // One PetFarm for the field and one for the ranch.
            Assert.Equal(2, Object.FindObjectsOfType<PetFarm>().Length);
        }

        [Fact]
        public void AFarmBloomonIsTendedThroughItsPhasesToWool()
        {
            EnterZero();
            var pet = PlantOnTheField();
            System<FarmSystem>().GetFarmData(pet.ID, out var farm);
            Key("e", 6f); // caring needs hay in hand
            Assert.Equal((0, 0f), (farm.CurPhaseIndex, farm.CurrentWorkLoad));
            Give(10020, 2);
            Key("1");
            Key("e", 6f);
            // Care with hay moves phase 0 to 1 and uses one of the two hay.
            Assert.Equal((1, 1), (farm.CurPhaseIndex, Count(10020)));
            // The next phase comes with time alone, 61 units later.
            Frames(61f);
            Assert.Equal(2, farm.CurPhaseIndex);
            Key("2");
            Key("e", 6f);
            // Bare hands on the grown Bloomon harvest it: the phase returns to 0 and four of item
            // 10006 turn up.
            Assert.Equal(0, farm.CurPhaseIndex);
            Assert.Equal(4, Owned(10006));
        }

        static UICraftPanel OpenCraft(string item)
        {
            // e at the workbench opens the craft panel; entries are clicked until the shown name
            // matches.
            Key("e");
            var panel = UIKit.GetPanel<UICraftPanel>();
            foreach (Transform o in panel.CraftSlot) { Click(o.GetComponent<Button>()); if (panel.text_ItemName.text == item) break; }
            return panel;
        }

        [Fact]
        public void TheWorkbenchCraftsPlanksByWork()
        {
            EnterZero();
            Workbench();
            Give(10001, 5);
            var panel = OpenCraft("Plank");
            Click(panel.btn_Max);
            Click(panel.btn_Add);
            // Max then Add stays at 2: five wood allows two planks, and the count cannot go past
            // that.
            Assert.Equal(("2", 2f), (panel.text_TargetCount.text, panel.slider_Count.value));
            Click(panel.btn_Production);
            // Wood is taken when production starts: 5 − 2 × 2 = 1.
            Assert.Equal(1, Count(10001));
            Key("e"); // nothing made yet: no panel, nothing taken
            Assert.Null(UIKit.GetPanel<UICraftPanel>());
            Key("e", 11f);
            StepOffAndBack();
            // After the work and a fresh facing, e collects both planks.
            Key("e");
            Assert.Equal(2, Count(10005));
        }

        [Fact]
        public void CraftingRefusesMissingInputsAndRefundsACancel()
        {
            EnterZero();
            Workbench();
            var panel = OpenCraft("Potion");
            // No materials for a potion: count 0 and production disabled.
            Assert.Equal(("0", false), (panel.text_TargetCount.text, panel.btn_Production.interactable));
            Key("escape");
            Give(10001, 4);
            panel = OpenCraft("Plank");
            Click(panel.btn_Production);
            // One plank at the default count takes 2 of the 4 wood.
            Assert.Equal(2, Count(10001));
            Key("q", 1f);
            // Cancelling returns those 2 wood and removes the production.
            Assert.Equal(4, Owned(10001));
            Assert.Empty(System<CraftSystem>().mProductionDatas);
        }

        [Fact]
        public void AMiningSiteYieldsOreToThePickaxeAndGivesItUp()
        {
            EnterZero();
            Give(10002, 5);
            var site = PlaceSite("Mining Site");
            Key("e", 11f);
            StepOffAndBack();
            System<MiningSystem>().GetMiningData(site.ID, out var mine);
            float stm = Model<PlayerModel>().PlayerCurSTM;
            Key("e", 3f); // bare hands: "Maybe I need a tool..."
            Assert.Equal(0f, mine.Progress);
            // Bare hands give no progress yet still cost STM.
            Assert.True(Model<PlayerModel>().PlayerCurSTM < stm);
            Give(10013, 1);
            Key("1");
            Key("e", 2f);
            int ore = mine.ItemCounts[10003], stone = mine.ItemCounts[10002];
            // The pickaxe work stores ore and exactly one stone in the mine.
            Assert.True(ore >= 1 && stone == 1);
            Key("2");
            Key("e");
            // Empty-handed e moves the whole store into the bag.
            Assert.Equal((ore, stone, 0), (Count(10003), Count(10002), mine.GetAllItemCount()));
            for (int i = 0; i < 10; i++) mine.UpProgress(5f); // the store fills up: its work pours it out
            Frames(0.5f);
            // The store is empty and ten more stone are owned.
            Assert.Equal((0, stone + 10), (mine.GetAllItemCount(), Owned(10002)));
        }

        [Fact]
        public void CollectiblesBreakUnderTheRightToolAndStayGone()
        {
            EnterZero();
            int broken = 0;
            TypeEventSystem.Global.Register<CollectionBrokenEvent>(e => broken = e.ConfigID);
            // The farm scene places six collectibles, two of them trees of config 10001.
            Assert.Equal(6, Object.FindObjectsOfType<CollectionItem>().Length);
            WalkTo(3f, 7f);
            Key("e", 3f); // a tree wants an axe
            int Trees() => Object.FindObjectsOfType<CollectionItem>().Count(c => c.ConfigID == 10001);
            Assert.Equal(2, Trees());
            Give(10012, 1);
            Key("1");
            Key("e", 3f);
            // The break event names the tree's config; one tree stays.
            Assert.Equal((10001, 1), (broken, Trees()));
            Assert.True(Owned(10001) >= 2);
            // The break is recorded by scene name and position.
            Assert.True(System<CollectionSystem>().HasCollectionRecord("Zero", new Vector3(3, 7)));
            CollectionMgr.Instance.ResetMapCollection();
            Frames(0.1f);
            // Rebuilding the map's collectibles skips the recorded one: 5 of the 6.
            Assert.Equal(5, Object.FindObjectsOfType<CollectionItem>().Length);
        }

        /// <summary>A scene object as the farm scene places it: its InteractFocus collider is the trigger the player meets.</summary>
        static T SceneObject<T>(float x, float y, global::System.Func<T, BoxCollider2D> focus) where T : Component
        {
            // Instantiates the prefab named after T and places it.
            var thing = Object.Instantiate(PrefabFactory.Get(typeof(T).Name)).GetComponent<T>();
            thing.transform.position = new Vector3(x, y);
            focus(thing).isTrigger = true;
            // The trigger points back at the object, so the player's contact with the focus
            // collider finds it.
            focus(thing).gameObject.AddComponent<InteractTrigger>().Owner = thing.gameObject;
            Frames(0.1f);
            return thing;
        }

        [Fact]
        public void WateringTheSeedAndFeedingTheWheatailTellTheQuests()
        {
            EnterZero();
            var said = new global::System.Collections.Generic.List<string>();
            TypeEventSystem.Global.Register<SpecifiedBehaviorEvent>(e => said.Add(e.Key));
            var seed = SceneObject<Seed>(2, -5, s => s.InteractFocus);
            // The key the seed's behaviour event will send.
            seed.SelfSpecifiedBehaviorEventTrigger.Key = "water_seed";
            Key("e", 2f); // "I need WateringCan ..."
            Assert.Empty(said);
            Give(10020, 1); Give(10011, 1);
            Key("2");
            Key("e", 2f);
            // With the can in hand, watering sends the seed's key.
            Assert.Equal(new[] { "water_seed" }, said);
            var wheatail = SceneObject<WheatailWaitPlant>(8, -5, w => w.InteractFocus);
            wheatail.FeedTheTorvibexEvent.Key = "feed_wheatail"; wheatail.WaterTheTorvibexEvent.Key = "water_wheatail";
            WalkTo(8.5f);
            Key("e", 2f); // it wants forage first
            Assert.Single(said);
            Key("1");
            Key("e", 3f);
            // Feeding uses up the hay.
            Assert.Equal(0, Count(10020));
            Frames(6f);
            // The feed key arrives only after 6 more advances.
            Assert.Equal("feed_wheatail", said.Last());
            Key("2");
            Key("e", 3f);
            Assert.Equal("water_wheatail", said.Last());
        }

        [Fact]
        public void FoodRecipeMemoryCanFragmentsAndMapAreUsedFromTheHand()
        {
            EnterZero();
            Give(10022, 2);
            Game.Interface.SendCommand(new Command_SetPlayerCurSTM { Value = -60 });
            Key("1");
            Key("space"); // food
            // Eating the food in slot 1 takes one of the two and leaves STM at 90.
            Assert.Equal((90f, 1), (Model<PlayerModel>().PlayerCurSTM, Count(10022)));
            Give(10030, 1);
            Key("2");
            Key("space");
            // The recipe sets the craft-lock flag for item 10022 and is used up.
            Assert.True(Game.Interface.SendQuery(new Query_GetGameStateFlag<bool> { Key = $"{ConfigModel.Flag_PlayerModel_CraftLock}_10022" }));
            Assert.Equal(0, Count(10030));
            System<PetSystem>().AddPetFromHelp(10001, 5);
            System<PetSystem>().GetPetData(LocationStatus.WithPlayer, "", "", 0, out var pet);
            // The first battle skill the pet does not know yet.
            int skill = Model<ConfigModel>().GetTable().TBBattleSkill.DataList.First(k => !pet.BattleSkills.Contains(k.Id)).Id;
            for (int i = 0; i < 2; i++)
            {
                // Each can carries the skill as a SkillID key value.
                Game.Interface.SendCommand(new Command_AddInventoryIntoBag { ItemID = 10031, Count = 1, KeyValues = new[] { $"SkillID,{skill}" } });
                Key("3"); Key("2");
                Key("space");
                // The can closes the Esc menu while the team pet picker is open; picking the first
                // pet teaches the skill and brings the menu back.
                Assert.Null(UIKit.GetPanel<UIEscMenuPanel>());
                Click(UIKit.GetPanel<UISelectTeamPetPanel>().Teams.GetChild(0).GetComponent<Button>());
                Assert.Contains(skill, pet.BattleSkills);
                Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());
            }
            Assert.Equal(1, Count(10031)); // the second can: the skill is known, nothing is spent
            Give(10035, 4);
            Key("3"); Key("space"); // three fragments make a treasure map; one left is not enough
            Key("space");
            // Four fragments: three became one map, one is left.
            Assert.Equal((1, 1), (Count(10035), Count(10034)));
            System<InventorySystem>().GetContainerInventory(ConfigModel.ContainerDataID_ShortcutBar, out var bar);
            // Shortcut keys count from 1 and slot numbers from 0: a map in slot 2 is on key 3.
            Key((bar.First(i => i.ItemID == 10034).SlotNumber + 1).ToString()); Key("space"); // the map starts its quest
            Assert.Equal(0, Count(10034));
            Assert.Contains(Model<PlayerModel>().QuestDatas, q => q.ConfigID == 10060 && q.Status == (int)cfg.quest.QuestStatus.InProgress);
            Assert.Equal(100600, UIKit.GetPanel<UIDialoguePanel>().Data.DialogueID);
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void TilemapKeepsOneTilePerLayerAndPavesOnlyItsWhitelistedGround()
        {
            EnterZero();
            var tiles = System<TilemapSystem>();
            Assert.Equal(10006, Pavage(12, 0)); // the farm's first field
            tiles.AddBaseTileData(1, 2, 40, 40, out _);
            tiles.AddBaseTileData(1, 1, 40, 40, out _);
            tiles.AddBaseTileData(4, 10010, 40, 40, out _);
            // Two tiles on layer 1 at one cell: the second replaces the first, so the cell holds
            // two layers, layer 1's tile is 1 and the top layer is 4.
            Assert.Equal((2, 1, 4), (tiles.mBaseTileDataDic[(40, 40)].Count, tiles.mBaseTileDataDic[(40, 40)][0].TileID, tiles.GetPositionMaxLayer(40, 40)));
            tiles.RemoveBaseTileData(4, 40, 40);
            tiles.RemoveBaseTileData(1, 40, 40);
            // Removing the last layer drops the cell's entry altogether.
            Assert.False(tiles.mBaseTileDataDic.ContainsKey((40, 40)));
            tiles.AddBaseTileData(1, 1, 20, 5, out _); // water
            Game.Interface.SendCommand(new Command_TilemapSetPavage { ConfigID = 10001, Position = new Vector2(20, 5) });
            Game.Interface.SendCommand(new Command_TilemapSetPavage { ConfigID = 10001, Position = new Vector2(21, 5) });
            // Paving is refused on the water cell and done next to it.
            Assert.Equal((0, 10001), (Pavage(20, 5), Pavage(21, 5)));
        }

        [Fact]
        public void ConstructionCreateChecksItemsAndTheLimitAgain()
        {
            EnterZero();
            ConstructionMgr.Instance.Create(10016, new Vector3(20, 0)); // no wood
            Assert.Equal(0, Built(10016));
            Give(10001, 10);
            ConstructionMgr.Instance.Create(10016, new Vector3(20, 0));
            ConstructionMgr.Instance.Create(10016, new Vector3(24, 0)); // one sell crate at most
            // The crate took 5 of the 10 wood; the second one was refused.
            Assert.Equal((1, 5), (Built(10016), Count(10001)));
        }

        [Fact]
        public void ProductionAdvancesOneItemPerFullWorkloadUpToItsCount()
        {
            StartGame();
            int made = 0;
            TypeEventSystem.Global.Register<ProductionCompletedEvent>(e => made += e.Count);
            System<CraftSystem>().AddProductionData("bench", 10005, 3, false, out var p);
            p.UpProgress(12f); // a surplus is not carried over
            p.UpProgress(4f);
            // The numbers imply a full workload of 5: the 12 finishes one and the 7 beyond it is
            // dropped, then the 4 stays as 4.
            Assert.Equal((1, 4f), (p.FinishCount, p.CurrentWorkLoad));
            p.UpProgress(1f); p.UpProgress(5f); p.UpProgress(5f);
            // 1 more reaches 5 and finishes the second, the next 5 finishes the third, and the
            // last 5 is past the count.
            Assert.Equal((3, 3), (p.FinishCount, made));
            // Taking 2 of the 3 finished returns them as one (ID, count) pair and leaves 1
            // finished.
            Assert.Equal(new[] { (10005, 2) }, p.TakeFinishItem(2));
            Assert.Equal((1, 1), (p.FinishCount, p.PendingCount));
        }

        [Fact]
        public void AWorkThatFailsIsDroppedAndAFinishedOneLeaves()
        {
            StartGame();
            var manage = System<ManageSystem>();
            // Emptied so that works the scene registered take no part.
            manage.Works.Clear();
            Work broken = new Work(), done = new Work();
            manage.AddWork("a", cfg.pet.ManageSkillType.Crafting, 1, f => throw new global::System.InvalidOperationException(), null, 1, ref broken);
            manage.AddWork("b", cfg.pet.ManageSkillType.Crafting, 1, f => true, null, 1, ref done);
            manage.ManageUpdate();
            // A callback that throws ends its work as finished rather than stopping the update;
            // the one returning true finishes too.
            Assert.True(broken.IsFinish && done.IsFinish);
            manage.ManageUpdate();
            // Finished works leave the list on the next update.
            Assert.Empty(manage.Works);
        }

        [Fact]
        public void TheDetailsKeySwitchesADecorationsShape()
        {
            EnterZero();
            Give(10042, 1);
            Key("1");
            // f before placing switches the held decoration to variant 1.
            Key("f");
            Key("e", 2.5f);
            var stall = Assert.Single(Model<PlayerModel>().mDecorationDatas);
            Assert.Equal((10042, 1), (stall.ConfigID, stall.VariantIndex));
            // Variant 1's trigger collider measures 1 by 2.
            Assert.Equal(new Vector2(1, 2), Object.FindObjectOfType<DecorationItem>().InteractTrigger.GetComponent<BoxCollider2D>().size);
        }
    }
}
