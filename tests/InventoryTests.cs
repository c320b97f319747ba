/*
 * Drives the game the way a player does and checks the HUD, the hotbar and hand, the bag, dropped
 * items, the warehouse and InventorySystem's rules. Each test starts from GameTest's fresh game,
 * usually through NewGame. It then acts through simulated keys, clicks and drags, stepping frames
 * after each so the panels and systems react, and uses console commands to give items, coin, pets
 * and quests. Items are read back by container id ("Bag", "ShortcutBar", the pointer's container,
 * a warehouse site's ID) and slot index. Tests that need dropping on the ground or building first
 * enter scene Zero. The last group calls InventorySystem directly, without the UI.
 */
using System;
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Torvibex.Tests
{
    /// <summary>Jobs 10-21: the iPad HUD, the hotbar and hand, the bag, dropping and picking up, the warehouse; InventorySystem's rules.</summary>
    public class InventoryTests : GameTest
    {
        /// <summary>
        /// Item ids from the game's item table; the tests rely on Hoe being a tool that never
        /// stacks and on Wood and Bread stacking to 99.
        /// </summary>
        const int Wood = 10001, Hoe = 10010, Berry = 10021, Bread = 10022, Tea = 10023, Recipe = 10030, Potion = 10033,
            Fragment = 10035, Flowerpot = 10040;

        /// <summary>
        /// Holds the key for the given time, one frame by default, and then waits 0.2 s after
        /// release so the press is handled before the next step.
        /// </summary>
        static void Key(string key, float hold = Dt) { HostInput.SetKey(key, true); Frames(hold); HostInput.SetKey(key, false); Frames(0.2f); }
        static void Console(string line) => System<HelpSystem>().ExecuteCommand(line); // what F1's console sends
        static InventorySystem Inv => System<InventorySystem>();
        static int Count(int id) => Inv.GetInventoryCount(id);
        /// <summary>
        /// Returns null for an empty slot; several assertions depend on that.
        /// </summary>
        static InventoryItemData At(string container, int slot) { Inv.GetInventory(container, slot, out var d); return d; }
        /// <summary>
        /// The pointer container's single slot is what the cursor carries between slots.
        /// </summary>
        static InventoryItemData Held => At(ConfigModel.ContainerDataID_Pointer, 0);
        static UIEscMenuPanel Pad => UIKit.GetPanel<UIEscMenuPanel>();
        static btn_ItemSlot[] Slots(RectTransform parent) => parent.GetComponentsInChildren<btn_ItemSlot>();
        /// <summary>
        /// Collects both the queued and the shown tips, so a message is found whatever its state
        /// when the test looks.
        /// </summary>
        static string Tips => string.Join("|", UIKit.GetPanel<UITipsPop>().MsgWaitList.GetComponentsInChildren<QuickTips>().Concat(UIKit.GetPanel<UITipsPop>().MsgList.GetComponentsInChildren<QuickTips>()).Select(t => t.text_Tips.text));
        /// <summary>
        /// Null when the player has no talk bubble; the overweight test relies on this.
        /// </summary>
        static string Talk => Player.Instance.PlayerAnimation.transform.Find("Pin_Talk").GetComponentInChildren<QuickTalkControl>()?.Text.text;

        static UIBagPanel OpenBag()
        {
            Click(Pad.btn_Bag);
            return UIKit.GetPanel<UIBagPanel>();
        }

        /// <summary>Into scene Zero as its door trigger sends the player (Env_Trigger_Encounter_Transfer_ConstructionOut).</summary>
        static void EnterZero()
        {
            // Sets the arrival point before the scene change, so the player stands at (3, 2) in
            // Zero; the full-bag test expects dropped items at that spot.
            Game.Interface.SendCommand(new Command_SetPlayerLastPosition { LastSceneName = "Zero", LastRoomName = "", CurrutScenePositionX = 3, CurrutScenePositionY = 2 });
            Game.Interface.SendCommand(new Command_ChangeScene { NextSceneName = "Zero" });
            Frames(3f);
        }

        /// <summary>
        /// Places the player directly instead of walking, then steps one second so triggers and
        /// pickups fire.
        /// </summary>
        static void WalkTo(float x, float y) { Player.Instance.transform.position = new Vector3(x, y); Frames(1f); }

        static PetData TeamPet()
        {
            // Adds a pet through the console, then reads it back as the first team member, so the
            // pet is assumed to join the team.
            Console("add_pet 10001 1 5");
            return Game.Interface.SendQuery(new Query_GetTeamPetDatas())[0];
        }

        // ---- 10. iPad up/down ----

        [Fact]
        public void TabRaisesTheIPadStoppingTimeAndLocksThePlayerThenLowersIt()
        {
            NewGame();
            var date = System<DateSystem>();
            Console($"add_item {Wood} 1");
            Key("tab");
            float t = date.GameTime;
            Frames(1f);
            // The raised iPad sits at y 0 and the lowered one at -320.
            Assert.Equal(0f, Pad.GetComponent<RectTransform>().anchoredPosition.y);
            Assert.Equal(t, date.GameTime);
            Assert.True(Player.Instance.HasLock);
            // Key 1 would otherwise put the wood from hotbar slot 0 in hand.
            Key("1"); // the hotbar keys only work with the iPad down
            Assert.Null(Player.Instance.PlayerState.HandheldItem);

            Key("tab");
            t = date.GameTime;
            Frames(1f);
            Assert.Equal(-320f, Pad.GetComponent<RectTransform>().anchoredPosition.y);
            Assert.True(date.GameTime > t);
            Assert.False(Player.Instance.HasLock);
        }

        [Fact]
        public void FirstIPadOpenAfterEnteringSchoolGivesItsScore()
        {
            NewGame();
            Key("tab");
            Key("tab");
            Assert.Equal(0, Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_100047" }));
            Console("accept_quest 10023");
            // Marks the quest completed directly, skipping its steps, because that is the gate for
            // the score and the other buttons.
            Game.Interface.SendQuery(new Query_QuestData { QuestID = "10023" }).Status = (int)cfg.quest.QuestStatus.Completed;
            UIKit.ClosePanel<UIEscMenuPanel>(); // the next scene opens it again
            UIKit.OpenPanel<UIEscMenuPanel>();
            Frames(0.2f);
            Assert.True(Pad.btn_Pet.gameObject.activeSelf && Pad.btn_Score.gameObject.activeSelf && Pad.btn_HandBook.gameObject.activeSelf);
            for (int i = 0; i < 4; i++) Key("tab");
            // The flag goes from 0 to 1, so the score is given once, when the iPad opens after the
            // gate.
            Assert.Equal(1, Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = $"{ConfigModel.Flag_PlayerModel_ScoreRecord}_100047" }));
        }

        // ---- 11. hotbar keys and the item in hand ----

        [Fact]
        public void HotbarKeysPutEachKindOfItemInHandAndAnEmptySlotClearsIt()
        {
            NewGame();
            foreach (var id in new[] { Hoe, Bread, Flowerpot, Recipe, Fragment }) Console($"add_item {id} 1");
            var state = Player.Instance.PlayerState;
            var interact = Player.Instance.PlayerInteract;
            string HandTips() => string.Join("|", UIKit.GetPanel<UITipsPop>().InteractTipsList.GetComponentsInChildren<InteractTips>().Select(t => t.text_Tips.text));

            Key("1");
            // Key 1 picks hotbar slot 0, and so on for keys 2 to 5; the items fill the slots in
            // the order they were added.
            Assert.Equal(Hoe, state.HandheldItem.ItemID);
            var tool = Player.Instance.PlayerAnimation.transform.Find("Tool").GetComponent<SpriteRenderer>();
            Assert.True(tool.enabled);
            Assert.Equal("Icon_Item_10010", tool.sprite.name);
            Assert.NotNull(interact.PlotSelector); // the hoe tills through a plot selector

            Key("2");
            Assert.Equal(Bread, state.HandheldItem.ItemID);
            Assert.False(tool.enabled);
            Assert.Null(interact.PlotSelector);
            Assert.Equal("UseItem".Localized(), HandTips());

            Key("3");
            Assert.NotNull(interact.PlotSelector); // a decoration is placed through one too
            Assert.Equal("放置".Localized(), interact.PlotSelector.GetInteractType()[0].text_Tips.text);
            Key("4");
            Assert.Equal("学习配方".Localized(), HandTips());
            Key("5");
            Assert.Equal("组合碎片".Localized(), HandTips());

            // Only five items were added, so slot six is empty.
            Key("6"); // an empty slot clears the hand
            Assert.Null(state.HandheldItem);
            Assert.Equal("", HandTips());
            Click(Slots(Pad.ItemShortcutBar)[1]); // a click on a slot holds its item too
            Assert.Equal(Bread, state.HandheldItem.ItemID);
        }

        // ---- 12. HUD status ----

        [Fact]
        public void TheHudShowsCoinDateStaminaAndBuffs()
        {
            NewGame();
            Console("add_Coin 25");
            Game.Interface.SendCommand(new Command_SetPlayerCurSTM { Value = -40 });
            Key("tab"); // time stands still while the clock is read
            Frames(0.5f);
            // 50 starting coin plus the 25 added.
            Assert.Equal((50 + 25).ToString(), Pad.img_Coin.GetComponentInChildren<Text>().text);
            var time = TimeSpan.FromSeconds(System<DateSystem>().DayTime);
            Assert.Equal(time.ToString("hh\\:mm"), Pad.text_Date_Time.text);
            Assert.StartsWith("Day ", Pad.text_Date_MD.text);
            // Stamina is 60 after the -40 change, which the bar shows as a fill of 0.6.
            Assert.Equal(0.6f, Pad.img_Energy.fillAmount, 3);
            Assert.Contains(">60<", Pad.img_Energy.GetComponentInChildren<Text>().text);

            Console($"add_item {Tea} 1");
            Key("tab");
            Key("1");
            // With the tea in hand, space uses it, and its buff icon appears.
            Key("space");
            var icon = Pad.Buffs.GetComponentInChildren<PlayerBuffIcon>();
            Assert.Equal("Icon_Buff_10023", icon.SelfImage.sprite.name);
            HostPointer.Enter(icon.gameObject);
            Assert.True(UIKit.GetPanel<UIBuffInfoPop>().gameObject.activeSelf);

            var bell = Pad.btn_QuestQuick.transform.Find("img_Icon");
            Console("accept_quest 10023"); // a new quest rings the bell
            // Samples the bell's scale over ten frames; any value above 1.01 shows it is pulsing.
            Assert.Contains(Enumerable.Range(0, 10).Select(_ => { Frames(Dt); return bell.localScale.x; }), s => s > 1.01f);
        }

        // ---- 13. menu buttons, shortcut keys and their gates ----

        [Fact]
        public void MenuButtonsAndKeysOpenTheirPanelsAndTheGatesHideTheRest()
        {
            NewGame();
            Assert.False(Pad.btn_Pet.gameObject.activeSelf);
            Assert.False(Pad.btn_Score.gameObject.activeSelf);
            Assert.False(Pad.btn_HandBook.gameObject.activeSelf);
            Assert.False(Pad.btn_Construction.gameObject.activeSelf); // building menus only in Zero
            Assert.False(Pad.btn_Flooring.gameObject.activeSelf);
            Assert.False(Pad.btn_Editor.gameObject.activeSelf);

            Click(Pad.btn_Quest);
            Assert.NotNull(UIKit.GetPanel<UIQuestPanel>());
            // Opening a menu panel closes the iPad, so the test opens it again by hand.
            Assert.Null(Pad);
            UIKit.ClosePanel<UIQuestPanel>();
            UIKit.OpenPanel<UIEscMenuPanel>();
            Frames(0.2f);
            Key("m");
            Assert.NotNull(UIKit.GetPanel<UIMapPanel>());
            UIKit.ClosePanel<UIMapPanel>();
            UIKit.OpenPanel<UIEscMenuPanel>();
            Frames(0.2f);
            Key("c"); // the building route outside Zero
            Assert.Null(UIKit.GetPanel<UIConstructionMenuPanel>());
            Assert.NotNull(Pad);
            // Outside Zero the build key opens nothing, and the player says the refusal line
            // instead.
            Assert.Equal("I can't do that!".Localized(), Talk);

            EnterZero();
            Assert.True(Pad.btn_Construction.gameObject.activeSelf);
            Assert.True(Pad.btn_Editor.gameObject.activeSelf);
            Key("x"); // the editor key works from the scene's start
            Assert.NotNull(UIKit.GetPanel<UIBuildPanel>());
        }

        // ---- 14-17. the bag ----

        [Fact]
        public void TheBagShowsTheChosenItemAndAnEmptySlotHidesTheButtons()
        {
            NewGame();
            // Ten hoes take all ten hotbar slots because tools never stack, so the wood goes to
            // bag slot 0.
            Console($"add_item {Hoe} 10"); // fills the hotbar
            Console($"add_item {Wood} 12");
            var bag = OpenBag();
            Assert.Null(Pad);
            Assert.True(Player.Instance.HasLock);
            Click(Slots(bag.BagSlot)[0]);
            Assert.Equal("Wood", bag.text_ItemName.text);
            Assert.Equal("x12", bag.text_ItemCount.text);
            // Twelve wood weigh 12.0, one each.
            Assert.Equal("12.0", bag.text_ItemWeight.text);
            Assert.Equal("A sturdy log.", bag.text_itemDesc.text);
            Assert.True(bag.btn_DropItem.gameObject.activeSelf);
            Assert.False(bag.btn_UseItem.gameObject.activeSelf); // wood has no effect
            // 12 from the wood plus 30 from the ten hoes gives 42 of the 100 limit.
            Assert.Equal("42/100", bag.text_WeightTips.text);

            Click(Slots(bag.BagSlot)[1]);
            Assert.Equal("", bag.text_ItemName.text);
            Assert.False(bag.btn_DropItem.gameObject.activeSelf);

            Key("escape");
            Assert.NotNull(Pad);
            Assert.False(Player.Instance.HasLock);
        }

        [Fact]
        public void UsingAnItemFromTheBagAppliesItsEffectAndSpendsIt()
        {
            NewGame();
            Console($"add_item {Bread} 2");
            Game.Interface.SendCommand(new Command_SetPlayerCurSTM { Value = -70 });
            var bag = OpenBag();
            Click(Slots(bag.ItemShortcutBar)[0]);
            Click(bag.btn_UseItem);
            // The -70 change leaves 30 stamina; the bread brings it to 80 and one of the two is
            // spent.
            Assert.Equal(80f, Model<PlayerModel>().PlayerCurSTM);
            Assert.Equal(1, Count(Bread));
            Assert.Contains("UseItemSuccess".Localized(), Tips);
        }

        [Fact]
        public void AHealingItemGoesThroughThePetChoiceAndFailsOnAFaintedPet()
        {
            NewGame();
            var pet = TeamPet();
            Console($"add_item {Potion} 2");
            pet.CurrentHP = 1;
            var bag = OpenBag();
            Click(Slots(bag.ItemShortcutBar)[0]);
            Click(bag.btn_UseItem);
            // A healing item closes the bag and opens the team pet choice; the bag is back after
            // the choice.
            Assert.Null(UIKit.GetPanel<UIBagPanel>());
            Click(UIKit.GetPanel<UISelectTeamPetPanel>().Teams.GetComponentInChildren<Button>());
            Assert.True(pet.CurrentHP > 1);
            Assert.Equal(1, Count(Potion));

            pet.CurrentHP = 0;
            bag = UIKit.GetPanel<UIBagPanel>();
            Click(Slots(bag.ItemShortcutBar)[0]);
            Click(bag.btn_UseItem);
            Click(UIKit.GetPanel<UISelectTeamPetPanel>().Teams.GetComponentInChildren<Button>());
            Assert.Equal(0, pet.CurrentHP);
            // Healing a fainted pet fails, and the potion is not spent.
            Assert.Equal(1, Count(Potion));
            Assert.Contains("UseItemFailed".Localized(), Tips);
        }

        [Fact]
        public void DiscardingFromTheBagDestroysTheWholeStack()
        {
            NewGame();
            Console($"add_item {Wood} 30");
            var bag = OpenBag();
            Click(Slots(bag.ItemShortcutBar)[0]);
            Click(bag.btn_DropItem);
            Assert.Equal(0, Count(Wood));
            // The whole stack of 30 goes, not one, so the carried weight drops to 0.
            Assert.Equal("0/100", bag.text_WeightTips.text);
        }

        [Fact]
        public void SlotsMoveSwapAndStackWhatThePointerHolds()
        {
            NewGame();
            Console($"add_item {Wood} 90");
            Console($"add_item {Hoe} 1");
            var bag = OpenBag();
            var bar = Slots(bag.ItemShortcutBar);
            var slots = Slots(bag.BagSlot);

            // A drag from a slot picks up its item onto the pointer.
            HostPointer.Drag(bar[0].gameObject, slots[2].gameObject); // pick the wood up
            Assert.Equal(Wood, Held.ItemID);
            // While something is held, a drag from a slot picks up nothing, so the hoe stays in
            // hotbar slot 1.
            HostPointer.Drag(bar[1].gameObject, bar[1].gameObject); // cannot pick up while holding
            Assert.Equal(Hoe, At("ShortcutBar", 1).ItemID);
            Click(slots[2]); // into an empty slot
            Assert.Null(Held);
            Assert.Equal(90, At("Bag", 2).Count);

            HostPointer.Drag(bar[1].gameObject, bar[1].gameObject);
            Click(slots[2]); // onto another item: swap
            Assert.Equal(Hoe, At("Bag", 2).ItemID);
            Assert.Equal(Wood, Held.ItemID);
            // Puts the 90 wood into hotbar slot 1, which the hoe left empty.
            Click(bar[1]);

            Console($"add_item {Wood} 20");
            // The new 20 wood lands in the empty slot 0. Dropping them on the 90 gives 110, capped
            // at 99, so 11 stay in hand.
            HostPointer.Drag(bar[0].gameObject, bar[0].gameObject); // 20 wood onto 90: the stack stops at 99
            Click(bar[1]);
            Assert.Equal(99, At("ShortcutBar", 1).Count);
            Assert.Equal(11, Held.Count);
            Click(bar[1]); // a full stack takes no more
            Assert.Equal(11, Held.Count);
            // The 11 wood go back into the empty slot 0.
            Click(bar[0]);
            Assert.Null(Held);

            HostPointer.Drag(bar[0].gameObject, bar[0].gameObject);
            Click(slots[2]); // a tool never stacks: swap
            Assert.Equal(Hoe, Held.ItemID);
        }

        [Fact]
        public void ShiftClickSplitsAStackWithinItsCount()
        {
            NewGame();
            Console($"add_item {Wood} 20");
            var bag = OpenBag();
            var bar = Slots(bag.ItemShortcutBar);
            HostInput.SetKey("leftShift", true);
            Frames(Dt);
            Click(bar[0]);
            HostInput.SetKey("leftShift", false);
            var pop = UIKit.GetPanel<UIItemSplitPop>();
            Assert.Equal("1", pop.if_Count.text);
            Click(pop.btn_Less); // not below 1
            Assert.Equal("1", pop.if_Count.text);
            // Typing more than the stack holds is clamped to the stack's 20 after a frame.
            pop.if_Count.text = "500";
            Frames(0.1f);
            Assert.Equal("20", pop.if_Count.text);
            Click(pop.btn_More); // not above the count
            Assert.Equal("20", pop.if_Count.text);
            pop.if_Count.text = "7";
            Click(pop.btn_OK);
            Assert.Equal(7, Held.Count);
            // Splitting off 7 leaves 13 of the 20 in the slot.
            Assert.Equal(13, At("ShortcutBar", 0).Count);

            HostInput.SetKey("leftShift", true); // shift over an empty slot puts down one
            Frames(Dt);
            Click(bar[1]);
            HostInput.SetKey("leftShift", false);
            Assert.Equal(1, At("ShortcutBar", 1).Count);
            // A shift-click on an empty slot puts down one of the 7 held, leaving 6.
            Assert.Equal(6, Held.Count);
        }

        // ---- 18-19. dropping a held item, picking it up ----

        [Fact]
        public void OutsideZeroDiscardingTheHeldItemAsksThenDeletesIt()
        {
            NewGame();
            Click(UIKit.GetPanel<UIDiscardOverlayPanel>().btn_Discard); // nothing held: nothing asked
            Assert.Null(UIKit.GetPanel<UICommonConfirmPanel>());
            Console($"add_item {Wood} 5");
            var bag = OpenBag();
            // A drag onto the panel itself, not a slot, still picks the stack up onto the pointer.
            HostPointer.Drag(Slots(bag.ItemShortcutBar)[0].gameObject, bag.gameObject);
            Click(UIKit.GetPanel<UIDiscardOverlayPanel>().btn_Discard);
            Click(UIKit.GetPanel<UICommonConfirmPanel>().btn_Enter);
            Assert.Null(Held);
            Assert.Equal(0, Count(Wood));
        }

        [Fact]
        public void InZeroTheHeldItemDropsAtThePlayerAndIsPickedUpOnComingBack()
        {
            NewGame();
            EnterZero();
            Console($"add_item {Wood} 5");
            var bag = OpenBag();
            HostPointer.Drag(Slots(bag.ItemShortcutBar)[0].gameObject, bag.gameObject);
            // Escape closes the bag while the item stays held, so the discard overlay is
            // reachable.
            Key("escape");
            Click(UIKit.GetPanel<UIDiscardOverlayPanel>().btn_Discard);
            Frames(2f);
            var drop = Object.FindObjectOfType<DropItem>();
            Assert.Equal("5", drop.text_Count.text);
            // The drop appears where the player stands, and it is not picked up until the player
            // leaves and comes back.
            Assert.Equal(0, Count(Wood)); // standing on a dropped item does not pick it up again

            WalkTo(10, 10);
            WalkTo(drop.transform.position.x, drop.transform.position.y);
            Assert.Equal(5, Count(Wood));
            Assert.Null(Object.FindObjectOfType<DropItem>());
            Assert.Contains("Wood X 5", Tips);
        }

        // ---- 20. the warehouse ----

        [Fact]
        public void AFinishedWarehouseStoresAndReturnsItems()
        {
            NewGame();
            EnterZero();
            // Places warehouse 10004 at (12, 6) as an unfinished site; Refresh makes its scene
            // object appear.
            System<ConstructionSystem>().AddConstructionData(10004, 12, 6, out var site);
            ConstructionMgr.Instance.Refresh();
            Frames(0.5f);
            WalkTo(11.5f, 6.5f);
            Key("e"); // still a building site
            Assert.Null(UIKit.GetPanel<UIWarehousePanel>());

            // Holding the interact key for 11 seconds builds the site; a single press did nothing.
            Key("e", 11f); // held: the player builds it
            Console($"add_item {Wood} 5");
            // Stepping away and back makes the finished warehouse's trigger fire again.
            WalkTo(10, 10);
            WalkTo(11.5f, 6.5f);
            Key("e");
            var panel = UIKit.GetPanel<UIWarehousePanel>();
            Assert.Null(Pad);
            // The weight tips show what the player carries, so storing the 5 wood turns 5/100 into
            // 0/100.
            Assert.Equal("5/100", panel.text_WeightTips.text);
            HostPointer.Drag(Slots(panel.ItemShortcutBar)[0].gameObject, panel.gameObject);
            Click(Slots(panel.WarehouseSlot)[3]);
            // The warehouse's container is addressed by the site's ID.
            Assert.Equal(5, At(site.ID, 3).Count);
            Assert.Equal("0/100", panel.text_WeightTips.text);

            HostPointer.Drag(Slots(panel.WarehouseSlot)[3].gameObject, panel.gameObject);
            Click(Slots(panel.BagSlot)[0]);
            Assert.Equal(5, At("Bag", 0).Count);
            Key("escape");
            Assert.NotNull(Pad);
        }

        // ---- 21. receiving items with a full bag ----

        [Fact]
        public void ItemsBeyondAFullBagDropAtThePlayersFeet()
        {
            NewGame();
            EnterZero();
            // Seventeen hoes fill the 10 hotbar and 7 bag slots, so the wood has nowhere to go.
            Console($"add_item {Hoe} 17");
            Console($"add_item {Wood} 5");
            Inv.GetContainerInventory("Scene_10000", out var ground);
            var wood = Assert.Single(ground);
            // The overflow is stored in the scene's ground container at the player's arrival point
            // (3, 2).
            Assert.Equal((Wood, 5, 3, 2), (wood.ItemID, wood.Count, wood.PositionX, wood.PositionY));
            Assert.Equal(0, Count(Wood)); // the ground is not the player's
            Frames(2f);
            var drop = Object.FindObjectOfType<DropItem>();
            WalkTo(10, 10);
            WalkTo(drop.transform.position.x, drop.transform.position.y); // picked up into a full bag: dropped again
            // The picked-up object is destroyed, and a destroyed Unity object compares equal to
            // null. A new drop takes its place, because the bag is still full.
            Assert.True(drop == null);
            Assert.Equal(0, Count(Wood));
            Assert.Equal(5, Assert.Single(ground).Count);
        }

        [Fact]
        public void AnOverweightBagMakesThePlayerComplain()
        {
            NewGame();
            Console($"add_item {Wood} 89");
            Assert.Null(Talk);
            Console($"add_item {Wood} 1");
            // 89 wood draw no remark; the 90th starts the overweight complaint.
            Assert.Equal("I have too many items on me...".Localized(), Talk);
        }

        // ---- InventorySystem's rules ----

        static InventoryItemData New(int id, int count)
        {
            // Hands back a new item through the out parameter; the tests below then place it with
            // TransferInventory or the pointer.
            Inv.RegisterInventory(id, count, null, out var item);
            return item;
        }

        [Fact]
        public void TransferStacksUpToTheMaximumThenTakesAFreeSlotAndRefusesAFullContainer()
        {
            NewGame();
            Assert.True(Inv.TransferInventory("Bag", New(Wood, 90)));
            Assert.True(Inv.TransferInventory("Bag", New(Wood, 20)));
            // 90 + 20 wood fills slot 0 to 99 and opens slot 1 with 11.
            Assert.Equal(new[] { 99, 11 }, new[] { At("Bag", 0).Count, At("Bag", 1).Count });
            Assert.True(Inv.TransferInventory("Bag", New(Hoe, 1)));
            Assert.True(Inv.TransferInventory("Bag", New(Hoe, 1))); // tools never stack
            Assert.Equal(Hoe, At("Bag", 3).ItemID);
            // Three stacks of 99 bread take slots 4 to 6, so all seven bag slots are used.
            for (int i = 0; i < 3; i++) Inv.TransferInventory("Bag", New(Bread, 99));
            Assert.False(Inv.TransferInventory("Bag", New(Berry, 1))); // 7 slots
            // 11 + 88 = 99 fits the open wood stack exactly, so a full bag still takes it.
            Assert.True(Inv.TransferInventory("Bag", New(Wood, 88))); // but the open stack still takes wood
            Assert.Equal(99, At("Bag", 1).Count);
            // 198 wood in two full stacks plus 297 bread.
            Assert.Equal(198 + 99 * 3, Count(Wood) + Count(Bread));
        }

        [Fact]
        public void WeightCountsWhatThePlayerCarriesOnly()
        {
            NewGame();
            Console($"add_item {Wood} 10");   // hotbar: 10
            Console($"add_item {Tea} 10");    // 3
            Inv.TransferInventory("Bag", New(Bread, 4)); // 2
            Pointer.Instance.HoldItem(New(Berry, 5));     // 1
            Inv.CreateContainer("Store", ContainerType.Warehouse, 24, out _);
            Inv.TransferInventory("Store", New(Wood, 50));
            // 10 + 3 + 2 + 1 = 16; the 50 wood in the warehouse adds no weight to the player.
            Assert.Equal(16f, Inv.PlayerCurWeight, 3);
            Assert.Equal(50f, Inv.GetContainerWeight("Store"));
            // The count includes the warehouse wood, 10 + 50.
            Assert.Equal(60, Count(Wood));
        }

        [Fact]
        public void SplittingTakesTheCountOffTheStackAndAWholeSplitUnregistersIt()
        {
            NewGame();
            Console($"add_item {Wood} 10");
            var stack = At("ShortcutBar", 0);
            // The part gets its own counterfoil, and the original stack keeps the rest.
            Inv.SplitItemCount(stack, 4, out var part);
            Assert.Equal((6, 4, Wood), (stack.Count, part.Count, part.ItemID));
            Assert.NotEqual(stack.Counterfoil, part.Counterfoil);
            Assert.Equal(6, Count(Wood)); // the part is nowhere until it is put somewhere
            // Splitting off the whole remaining count empties the slot.
            Inv.SplitItemCount(stack, 6, out _);
            Assert.Null(At("ShortcutBar", 0));
        }

        [Fact]
        public void SellingAnItemThatIsGoneDoesNothing()
        {
            NewGame();
            Console($"add_item {Bread} 1");
            var bread = At("ShortcutBar", 0);
            Inv.SellItem("ShortcutBar", bread.Counterfoil); // all of it
            Assert.Null(At("ShortcutBar", 0));
            Inv.SellItem("ShortcutBar", bread.Counterfoil); // gone: nothing happens
            // 50 starting coin plus 10 from the one bread; the second sale adds nothing.
            Assert.Equal(50 + 10, Model<PlayerModel>().Coin);
        }
    }
}
