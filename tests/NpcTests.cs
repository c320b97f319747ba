/*
 * Drives NPC dialogue end to end through the game's real panels: a spawned NPC prefab is reached,
 * talked to with E, and then steered through the options, item menu, shop and settlement panels
 * with simulated keys and clicks. Results are checked through the framework's commands, queries
 * and systems. The private helpers wrap the steps each test repeats. Each spawn or input helper
 * runs frames before it returns, so the next read sees the game after that step. Each test starts
 * with NewGame, so no state carries from one test to the next.
 */
using System.Linq;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Torvibex.Tests
{
    /// <summary>NPC dialogue (jobs 53-63): the NPC as a scene places it, talked to, then through the game's own panels.</summary>
    public class NpcTests : GameTest
    {
        /// <summary>
        /// NPC ids; Npc derives each one's dialogue id and spawn position from how far it sits
        /// above 10000.
        /// </summary>
        const int Maple = 10001, Mira = 10002, Clover = 10003, Bram = 10005;

        /// <summary>
        /// Spawns the NPC prefab and sets the id on both its NPC and its DialogueTrigger. Its
        /// dialogue id is 100000 plus the offset times 100, so Bram (10005) gets 100500. It is
        /// placed at x = 20 × offset, y = 50 (Bram at x = 100), which keeps NPCs spawned in one
        /// test apart. The 0.1 s of frames let the object initialise before a test moves the player
        /// onto it.
        /// </summary>
        static DialogueTrigger Npc(int id)
        {
            var go = Object.Instantiate(PrefabFactory.Get("NPC"));
            go.GetComponent<NPC>().NpcID = id;
            var trigger = go.GetComponent<DialogueTrigger>();
            trigger.NpcID = id;
            trigger.DialogueID = 100000 + (id - 10000) * 100;
            go.transform.position = new Vector3(20 * (id - 10000), 50);
            Frames(0.1f);
            return trigger;
        }

        /// <summary>The player stands at the thing (its interact trigger in reach) and presses E.</summary>
        static void Reach(Component thing)
        {
            // The player is moved onto the object itself, and the 0.1 s wait lets the overlap
            // register before E is pressed.
            Player.Instance.transform.position = thing.transform.position;
            Frames(0.1f);
            Key("e");
        }

        /// <summary>
        /// Opening a talk means reaching the NPC and then waiting for its first line to finish.
        /// </summary>
        static void Talk(DialogueTrigger npc) { Reach(npc); Settle(); }

        /// <summary>Frames until the text has been typed out and its options are shown (or a reply with none is done).</summary>
        static void Settle()
        {
            // Waits 1.5 s, then up to 90 more frames while the panel is still open and shows no
            // options. The loop ends early when the panel closes, so a reply with no options does
            // not stall the test.
            Frames(1.5f);
            for (int i = 0; i < 90 && Dialogue != null && Options.Length == 0; i++) Frames(Dt);
        }
        /// <summary>
        /// Null once the dialogue panel is closed, which is what the tests assert to check that a
        /// talk ended.
        /// </summary>
        static UIDialoguePanel Dialogue => UIKit.GetPanel<UIDialoguePanel>();
        /// <summary>
        /// The last DialogueText child is read, so this is always the newest line of the
        /// conversation.
        /// </summary>
        static string Said => Dialogue.Pin_DialogueText.GetComponentsInChildren<DialogueText>().Last().text_content.text;
        static string[] Options => Dialogue.Pin_DialogueOption.GetComponentsInChildren<DialogueOption>().Select(o => o.text_Content.text).ToArray();

        static void Choose(string option)
        {
            // First throws if no option carries exactly this text, so a test fails at once on a
            // missing or renamed option.
            Click(Dialogue.Pin_DialogueOption.GetComponentsInChildren<DialogueOption>().First(o => o.text_Content.text == option).SelfButton);
            Settle();
        }

        /// <summary>
        /// The key is pressed, held for the given time, released, and then 0.5 s passes so the game
        /// can react. A longer hold is how the stall test walks the player.
        /// </summary>
        static void Key(string key, float hold = Dt)
        {
            HostInput.SetKey(key, true);
            Frames(hold);
            HostInput.SetKey(key, false);
            Frames(0.5f);
        }

        /// <summary>In the item menu the dialogue opened: select the slot holding the item, then Use.</summary>
        static void Hand(int item)
        {
            // The item menu is opened by the dialogue itself; the first bag slot whose item id
            // matches is clicked, then Use. First throws if the item is not in the bag.
            var menu = UIKit.GetPanel<UIItemMenuPanel>();
            Click(menu.BagSlot.GetComponentsInChildren<btn_ItemSlot>().First(s => ItemIn(s) == item));
            Click(menu.btn_UseItem);
            Settle();
        }

        static int ItemIn(btn_ItemSlot slot)
        {
            // An empty slot gives null data, which is read as item 0.
            Game.Interface.GetSystem<InventorySystem>().GetInventory(slot.ContainerID, slot.SlotNumber, out var data);
            return data?.ItemID ?? 0;
        }

        static void Add(int item, int count) => Game.Interface.SendCommand(new Command_AddInventoryIntoBag { ItemID = item, Count = count });
        static int Count(int item) => Game.Interface.GetSystem<InventorySystem>().GetInventoryCount(item);
        /// <summary>
        /// Item2 of the feel query's pair is the feel value; the stall and feel tests show the pair
        /// as (level, value), for example (1, 29).
        /// </summary>
        static int Feel(int npc) => Game.Interface.SendQuery(new Query_NpcFeel { NpcID = npc }).Item2;
        static int Coins => Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = ConfigModel.Flag_PlayerModel_Coin });
        /// <summary>
        /// Sets the coin flag to n through the game-state command.
        /// </summary>
        static void SetCoins(int n) => Game.Interface.SendCommand(new Command_SetGameStateFlag<int> { Flag = ConfigModel.Flag_PlayerModel_Coin, Key = ConfigModel.Flag_PlayerModel_Coin, DefaultValue = n });

        [Fact]
        public void TalkShowsTextAndOptionsAndKeysChooseAndEscExits()
        {
            NewGame();
            var bram = Npc(Bram);
            // The first line shown comes from dialogue 100500, the id derived for Bram.
            Talk(bram);
            Assert.Equal("Welcome to the inn by the well.", Said);
            // The spine preview under the first text line is active while the NPC speaks.
            Assert.True(Dialogue.GetComponentInChildren<DialogueText>().spine_Preview.gameObject.activeSelf);
            Assert.Contains("Tell me a story.", Options);

            Choose("Tell me a story.");
            Assert.Equal("They say a student once broke every rule here...", Said);
            Assert.Equal(new[] { "Break the rules too.", "Goodbye." }, Options);
            // Reaching the story reply sets the end flag for dialogue 100500 to true.
            Assert.True(Game.Interface.SendQuery(new Query_GetGameStateFlag<bool> { Key = $"{ConfigModel.Flag_PlayerModel_Dialogue_End}_100500" }));

            // Down arrow moves to the second option, "Goodbye.", and Enter picks it. The asserts
            // show the dialogue closed and the Esc menu panel open.
            Key("downArrow");
            Key("enter");
            Settle();
            Assert.Null(Dialogue);
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());

            Talk(bram);
            // Escape during a talk closes the dialogue panel.
            Key("escape");
            Assert.Null(Dialogue);

            // The hay option adds 5 to the current count of item 10020 and ends the talk on its
            // own.
            int hay = Count(10020);
            Talk(bram);
            Choose("Can I have some hay?");
            Assert.Equal(hay + 5, Count(10020));
            Assert.Null(Dialogue);

            Talk(bram);
            Choose("Tell me a story.");
            // Picking the rule-breaking reply opens the game-over panel.
            Choose("Break the rules too.");
            Assert.NotNull(UIKit.GetPanel<UIGameOverPanel>());
        }

        [Fact]
        public void FeelRisesOnTheFirstTalkEachDayAndItsLevelGatesOptions()
        {
            NewGame();
            var mira = Npc(Mira);
            Talk(mira);
            // The first talk of the day raises feel from 0 to 1, which is still too low for the
            // secret option.
            Assert.Equal(1, Feel(Mira));
            Assert.DoesNotContain("Tell me a secret.", Options);
            Choose("Goodbye.");
            // A second talk on the same day leaves feel at 1.
            Talk(mira);
            Assert.Equal(1, Feel(Mira));
            Choose("Goodbye.");

            // Adding 28 gives (1, 29), one short of the next level. A new-day event plus a talk
            // adds 1 more, giving (2, 30), and at that level the secret option appears.
            Game.Interface.SendCommand(new Command_ModifyNpcFeelValue { NpcID = Mira, Value = 28 });
            Assert.Equal((1, 29), Game.Interface.SendQuery(new Query_NpcFeel { NpcID = Mira }));
            TypeEventSystem.Global.Send(new NewDayChangeEvent());
            Talk(mira);
            Assert.Equal((2, 30), Game.Interface.SendQuery(new Query_NpcFeel { NpcID = Mira }));
            Choose("Tell me a secret.");
            Assert.StartsWith("Since we are friends", Said);
        }

        [Fact]
        public void GiftsRaiseFeelTradeOrAreTakenWithNoEffect()
        {
            NewGame();
            // Two of 10021, two of 10006 and one of 10002 give three gifts with different
            // outcomes.
            Add(10021, 2); Add(10006, 2); Add(10002, 1);
            int coins = Coins;
            var mira = Npc(Mira);
            Talk(mira);
            Choose("I have a gift for you.");
            // Item 10021 is loved: feel goes from 1 to 6 (+5) and one of the two is taken.
            Hand(10021);
            Assert.Equal("Oh, thank you! I love it!", Said);
            Assert.Equal(1 + 5, Feel(Mira));
            Assert.Equal(1, Count(10021));

            // Enter closes the reply, and the NPC's quick-talk bubble then shows a thanks line.
            Key("enter");
            Assert.Equal("Thanks for the gift!", mira.GetComponent<NPC>().Pin_QuickTalk.GetComponentInChildren<QuickTalkControl>().Text.text);
            Talk(mira);
            Choose("I have a gift for you.");
            // Item 10006 is traded: feel rises to 7 (+1), coins go up 15 and one of the two is
            // taken.
            Hand(10006);
            Assert.Equal("A fair trade! Here you go.", Said);
            Assert.Equal((7, coins + 15, 1), (Feel(Mira), Coins, Count(10006)));

            Key("enter");
            Talk(mira);
            Choose("I have a gift for you.");
            // Item 10002 is taken (1 → 0), but feel stays at 7.
            Hand(10002);
            Assert.Equal("Hmm... thanks, I guess.", Said);
            Assert.Equal((7, 0), (Feel(Mira), Count(10002)));

            Key("enter");
            // NPC 10006 is spawned but given dialogue 100100 instead of its derived 100600. The
            // extra Enter and Settle advance its opening line before the options appear.
            var pip = Npc(10006);
            pip.DialogueID = 100100;
            Talk(pip);
            Key("enter");
            Settle();
            Choose("I have a gift for you.");
            Hand(10021);
            Frames(1f);
            Assert.Null(Dialogue);
            // The gift closes the talk with the berry still in the bag (count 1) and this NPC's
            // feel still 0.
            Assert.Equal((1, 0), (Count(10021), Feel(10006)));
        }

        [Fact]
        public void RequestedItemIsTakenOnlyWhenRightAndEnough()
        {
            NewGame();
            Add(10001, 2); Add(10006, 1);
            var bram = Npc(Bram);
            Talk(bram);
            Choose("Here is the wood you asked for.");
            // With only 2 of item 10001 the NPC refuses it, and the count stays 2.
            Hand(10001);
            Assert.Equal(("That is not what I asked for.", 2), (Said, Count(10001)));

            Key("enter");
            // One more makes 3, and then all of them are taken (count 0).
            Add(10001, 1);
            Talk(bram);
            Choose("Here is the wood you asked for.");
            Hand(10001);
            Assert.Equal(("Thanks for the wood!", 0), (Said, Count(10001)));
        }

        [Fact]
        public void DailyGiftOnceADayUntilSleep()
        {
            NewGame();
            var mira = Npc(Mira);
            int berries = Count(10021);
            Talk(mira);
            Choose("Anything for me today?");
            Assert.Equal("Here, take these berries!", Said);
            // The size of the gift is measured rather than fixed, so the later checks compare
            // against one or two gifts.
            int gift = Count(10021) - berries;
            Assert.True(gift > 0);

            Key("enter");
            Talk(mira);
            Choose("Anything for me today?");
            // A second ask on the same day gives the refusal line and no more items.
            Assert.Equal("I already gave you something today. Come back tomorrow!", Said);
            Assert.Equal(berries + gift, Count(10021));

            Key("enter");
            Talk(Npc(Bram));
            // Sleeping, with 6 s of frames for the night to pass, resets the daily gift, so a
            // third ask adds a second gift.
            Choose("Sleep until morning.");
            Frames(6f);
            Talk(mira);
            Choose("Anything for me today?");
            Assert.Equal(berries + 2 * gift, Count(10021));
        }

        [Fact]
        public void ServicesChargeAHundredAndGiveBuffsOrRefuse()
        {
            NewGame();
            var clover = Npc(Clover);
            // 300 coins pay for exactly three 100-coin services, which leaves 0.
            SetCoins(300);
            foreach (var service in new[] { "Reading room (100 coins).", "Have a meal (100 coins).", "Train my Bloomon (100 coins)." })
            {
                Talk(clover);
                Choose(service);
                // Enter closes each service's reply before the next talk.
                Key("enter");
            }
            Assert.Equal(0, Coins);
            // Each service adds its own buff type. The asserts also show current stamina equal to
            // the maximum.
            var buffs = System<BuffSystem>().Buffs;
            Assert.Contains(buffs, b => b is ReadingBuff);
            Assert.Contains(buffs, b => b is EatDiningBuff);
            Assert.Contains(buffs, b => b is EncounterBattleUpBuff);
            Assert.Equal(Model<PlayerModel>().PlayerMaxSTM, Model<PlayerModel>().PlayerCurSTM);

            // At 99 coins the service is refused: coins stay 99 and the line shown is the first
            // content of dialogue 101342 in the config table.
            SetCoins(99);
            Talk(clover);
            Choose("Reading room (100 coins).");
            Assert.Equal(99, Coins);
            Assert.Equal(Game.Interface.GetModel<ConfigModel>().GetTable().TBDialogue.DataMap[101342].Contents[0], Said);
        }

        [Fact]
        public void WishingWellTakesTheCostOrRefuses()
        {
            NewGame();
            var bram = Npc(Bram);
            // 49 coins is one short of the 50 cost, so the wish is refused and coins stay 49.
            SetCoins(49);
            Talk(bram);
            Choose("Toss a coin into the well (50 coins).");
            Assert.Equal(("You do not have enough coins for a wish.", 49), (Said, Coins));

            Key("enter");
            SetCoins(50);
            // The encounter record for 10030 is set to 3 before the wish. With it, the wish opens
            // no battle panel.
            Game.Interface.SendCommand(new Command_SetGameStateFlag<int> { Flag = ConfigModel.Flag_PlayerModel_EnemyEncounterRecord, Key = $"{ConfigModel.Flag_PlayerModel_EnemyEncounterRecord}_10030", DefaultValue = 3 });
            Talk(bram);
            Choose("Toss a coin into the well (50 coins).");
            // With 50 coins, coins end at 0 when the wish finds nothing. When it finds the reward,
            // one of item 10033 appears and coins end at 200.
            Assert.Equal(200 * Count(10033), Coins); // the cost is taken (one wish in 100 finds the reward: 200 coins and a potion)
            Assert.Null(UIKit.GetPanel<UIBattlePanel>());

            Key("enter");
            // With the record reset to 0, wishes are retried up to three times until the battle
            // panel opens.
            Game.Interface.SendCommand(new Command_SetGameStateFlag<int> { Flag = ConfigModel.Flag_PlayerModel_EnemyEncounterRecord, Key = $"{ConfigModel.Flag_PlayerModel_EnemyEncounterRecord}_10030", DefaultValue = 0 });
            for (int i = 0; i < 3 && UIKit.GetPanel<UIBattlePanel>() == null; i++) // one wish in 100 finds the reward and ends the talk
            {
                SetCoins(50);
                Talk(bram);
                Choose("Toss a coin into the well (50 coins).");
                Frames(3f);
            }
            Assert.NotNull(UIKit.GetPanel<UIBattlePanel>());
        }

        /// <summary>
        /// Null when the list shows no card with that name, which the stock test uses to tell that
        /// an item is sold out.
        /// </summary>
        static ShopCard Card(UIShopPanel shop, string name) => shop.sv_ShopCardList.content.GetComponentsInChildren<ShopCard>().FirstOrDefault(c => c.text_Name.text == name);

        [Fact]
        public void ShopBuysAndSellsForCoins()
        {
            NewGame();
            SetCoins(100);
            var mira = Npc(Mira);
            Talk(mira);
            Choose("Let me see your goods.");
            var shop = UIKit.GetPanel<UIShopPanel>();
            var hay = Card(shop, "Hay");
            // Two adds of hay make the total twice its buy price.
            Click(hay.btn_Add); Click(hay.btn_Add);
            int price = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem.DataMap[10020].PriceBuy;
            Assert.Equal((2 * price).ToString(), shop.text_TotalPrice.text);
            Assert.True(shop.btn_Buy.enabled);
            // Buy only opens the checkout; Cancel hides it, and the second Buy plus Enter
            // completes the purchase.
            Click(shop.btn_Buy);
            Assert.True(shop.Checkout.gameObject.activeSelf);
            Click(shop.btn_Cancel);
            Assert.False(shop.Checkout.gameObject.activeSelf);
            Click(shop.btn_Buy);
            int hayBefore = Count(10020);
            Click(shop.btn_Enter);
            Frames(1f);
            // 100 coins minus two buy prices, two more hay, and both the shop and the dialogue
            // closed.
            Assert.Equal((100 - 2 * price, hayBefore + 2), (Coins, Count(10020)));
            Assert.Null(UIKit.GetPanel<UIShopPanel>());
            Assert.Null(Dialogue);

            Talk(mira);
            Choose("Let me see your goods.");
            shop = UIKit.GetPanel<UIShopPanel>();
            // The button at child index 2 of the menu switches the shop to selling, which shows
            // the Sell button.
            Click(shop.Menu.transform.GetChild(2).GetComponent<UnityEngine.UI.Button>());
            Assert.True(shop.btn_Sell.gameObject.activeSelf);
            hay = Card(shop, "Hay");
            Click(hay.btn_Add);
            int coins = Coins;
            Click(shop.btn_Sell);
            Click(shop.btn_Enter);
            // Selling one hay pays the item's Price field, not PriceBuy, and leaves one of the two
            // bought hay.
            Assert.Equal((coins + Game.Interface.GetModel<ConfigModel>().GetTable().TbItem.DataMap[10020].Price, hayBefore + 1), (Coins, Count(10020)));
        }

        [Fact]
        public void ShopBuyIsRefusedWhenTooDearOrEmptyAndWarnsOfWeight()
        {
            NewGame();
            SetCoins(0);
            // With 0 coins and a bag weight limit of 2, both the price check and the weight check
            // can be hit.
            Game.Interface.SendCommand(new Command_SetGameStateFlag<int> { Flag = ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight, Key = ConfigModel.Flag_PlayerModel_PlayerBagMaxWeight, DefaultValue = 2 });
            Talk(Npc(Mira));
            Choose("Let me see your goods.");
            var shop = UIKit.GetPanel<UIShopPanel>();
            // Buy with nothing added opens no checkout.
            Click(shop.btn_Buy);
            Assert.False(shop.Checkout.gameObject.activeSelf);
            Click(Card(shop, "Hay").btn_Add);
            // One hay at 0 coins disables Buy and shows the price warning, and clicking Buy still
            // opens no checkout.
            Assert.False(shop.btn_Buy.enabled);
            Assert.True(shop.img_WarningPrice.enabled);
            Click(shop.btn_Buy);
            Assert.False(shop.Checkout.gameObject.activeSelf);

            Assert.False(shop.img_WarningWeight.enabled);
            // Three more adds make four hay, which shows the weight warning.
            for (int i = 0; i < 3; i++) Click(Card(shop, "Hay").btn_Add);
            Assert.True(shop.img_WarningWeight.enabled);
            // Reset brings the total back to "0" and enables Buy again. Back then closes the shop
            // and the dialogue with it.
            Click(shop.btn_Reset);
            Assert.Equal(("0", true), (shop.text_TotalPrice.text, shop.btn_Buy.enabled));
            Click(shop.btn_Back);
            Frames(1f);
            Assert.Null(UIKit.GetPanel<UIShopPanel>());
            Assert.Null(Dialogue);
        }

        [Fact]
        public void SellCrateContentsAreSoldAtTheDailySettlement()
        {
            NewGame();
            Add(10006, 3);
            SetCoins(0);
            // A finished sell-crate construction is added at 2,2 and bound to a spawned crate with
            // BuildInit; its data ID also serves as the crate's container id.
            System<ConstructionSystem>().AddConstructionData(10016, 2, 2, out var data);
            data.State = (int)BuildState.Finish;
            var crate = Object.Instantiate(PrefabFactory.Get("SellCrate")).GetComponent<SellCrate>();
            crate.BuildInit(data.ID);
            crate.transform.position = new Vector3(2, -30);
            Reach(crate);
            var panel = UIKit.GetPanel<UISellCratePanel>();
            // The bag slot holding 10006 (one outside the crate's container) is dragged, and the
            // click on the crate's first slot drops all 3 there.
            UnityEngine.EventSystems.HostPointer.Drag(panel.GetComponentsInChildren<btn_ItemSlot>().First(s => s.ContainerID != data.ID && ItemIn(s) == 10006).gameObject, null);
            Click(panel.SellCrateSlot.GetComponentsInChildren<btn_ItemSlot>()[0]);
            Assert.Equal(3, System<InventorySystem>().GetInventoryCount(10006, data.ID));
            // 3 items give a total of 24, so 8 each. The settlement-only test's 2 of the same item
            // give 16, which matches.
            Assert.Equal("24", panel.text_Total.text);
            Key("escape");
            Assert.Null(UIKit.GetPanel<UISellCratePanel>());

            Talk(Npc(Bram));
            Choose("Sleep until morning.");
            var settlement = UIKit.GetPanel<UIDailySettlementPanel>();
            // Sleeping shows the crate sale in the daily summary, one row for the one item.
            Assert.Equal("24", settlement.text_Total.text);
            Assert.Single(settlement.SellInfoSlots.GetComponentsInChildren<SellInfoSlot>());
            Assert.Equal(0, Coins); // paid once Enter closes the summary
            Key("enter");
            Frames(5f);
            Assert.Null(UIKit.GetPanel<UIDailySettlementPanel>());
            Assert.Equal(24, Coins);
            // After payment the crate's container is empty.
            System<InventorySystem>().GetContainerInventory(data.ID, out var left);
            Assert.Empty(left);
        }

        [Fact]
        public void RentingTheStallPaysAndSetsUpMirasStall()
        {
            NewGame();
            // Holding down arrow for 2.5 s walks the player to the farm, and 3 s more let the
            // scene change finish.
            Key("downArrow", 2.5f); // through the room's door to the farm
            Frames(3f);
            Add(10042, 1);
            // The asserts below show that key 1 followed by a held E places exactly one
            // decoration, the stall.
            Key("1");
            Key("e", 2.5f); // the stall is placed in front of the player
            var stall = Model<PlayerModel>().mDecorationDatas.Single();
            // Mira's feel is raised by 30, and a 24-hour sleep through the help command plus Enter
            // past the summary give the stall ShopID 2.
            Game.Interface.SendCommand(new Command_ModifyNpcFeelValue { NpcID = Mira, Value = 30 });
            System<HelpSystem>().ExecuteCommand("sleep 24");
            Frames(2f);
            Key("enter");
            Frames(5f);
            Assert.Equal(2, stall.ShopID);
            SetCoins(0);
            // The coin count is set to 0 first, so the 50 seen after renting comes only from the
            // rent.
            Key("e"); // the keeper stands at the stall
            Settle();
            Choose("Rent the stall on my farm.");
            Assert.Equal("Thank you! I will set up my stall on your farm for a few days.", Said);
            Assert.Equal(50, Coins);
            Assert.True(stall.HasSetUpStall);
            // The stall is set up with 3 or 4 days left.
            Assert.InRange(stall.RemainingDate, 3, 4);
        }

        [Fact]
        public void ChoosingTheStarterPetGivesItAndSetsTheRival()
        {
            NewGame();
            var maple = Npc(Maple);
            Talk(maple);
            // Maple's opening line has a follow-up that Enter plus Settle advance to the options.
            Assert.Equal("Welcome to Jinyue University, Alice!", Said);
            Key("enter");
            Settle();
            Choose("About my partner...");
            Choose("I am ready!");
            Frames(1f);
            Talk(maple);
            Key("enter");
            Settle();
            Choose("About my partner...");
            Assert.Equal("Which Bloomon will you take?", Said);
            // Emberpup adds the pet with config 10027, sets the rival pet flag to 10036 and gives
            // 5 of item 10032.
            Choose("Emberpup, the Fire type.");
            Assert.Contains(System<PetSystem>().PetData, p => p.ConfigID == 10027);
            Assert.Equal(10036, Game.Interface.SendQuery(new Query_GetGameStateFlag<int> { Key = ConfigModel.Flag_PlayerModel_MainAdversaryPetID }));
            Assert.Equal(5, Count(10032));

            Talk(maple);
            Key("enter");
            // Once a pet is chosen the partner topic is no longer offered.
            Assert.DoesNotContain("About my partner...", Options);
        }

        [Fact]
        public void ShopStockRunsOutAndIsRefreshedDailyWithStallGoodsGatedByFeel()
        {
            NewGame();
            var shops = System<ShopSystem>();
            // Shop 1 starts with these eight items in this order.
            Assert.Equal(new[] { 10001, 10002, 10020, 10021, 10032, 10033, 10040, 10042 }, shops.GetShopRefreshData(1).Select(i => i.ItemId));
            shops.ReduceItemCount(1, 10020, 5);
            shops.ReduceItemCount(1, 10042, 3);
            // After the reductions hay reads -1 and the stall item reads 0. The stall card is then
            // gone from the shop while the hay card is still shown.
            Assert.Equal((-1, 0), (shops.GetItemRemainingCount(1, 10020), shops.GetItemRemainingCount(1, 10042)));
            Talk(Npc(Mira));
            Choose("Let me see your goods.");
            Assert.Null(Card(UIKit.GetPanel<UIShopPanel>(), "Market Stall"));
            Assert.NotNull(Card(UIKit.GetPanel<UIShopPanel>(), "Hay"));

            // Shop 2 lacks item 10030 until Mira's feel rises by 10 and a day passes. The new-day
            // event also restocks the stall item to 1 in shop 1.
            Assert.DoesNotContain(shops.GetShopRefreshData(2), i => i.ItemId == 10030);
            Game.Interface.SendCommand(new Command_ModifyNpcFeelValue { NpcID = Mira, Value = 10 });
            TypeEventSystem.Global.Send(new NewDayChangeEvent());
            Assert.Equal((1, 1), (shops.GetItemRemainingCount(1, 10042), shops.GetItemRemainingCount(2, 10030)));
        }

        [Fact]
        public void SettlementWithoutANewDaySellsTheCrateWithNoSummary()
        {
            NewGame();
            SetCoins(0);
            System<ConstructionSystem>().AddConstructionData(10016, 2, 2, out var data);
            data.State = (int)BuildState.Finish;
            // The 0.2 s wait lets the bound crate initialise before inventory is moved into it.
            Object.Instantiate(PrefabFactory.Get("SellCrate")).GetComponent<SellCrate>().BuildInit(data.ID);
            Frames(0.2f);
            var inventory = System<InventorySystem>();
            // Two of 10006 are registered outside any bag and moved straight into the crate's
            // first slot.
            inventory.RegisterInventory(10006, 2, null, out var wool);
            inventory.TransferInventory(data.ID, 0, 0, 0, wool);
            Talk(Npc(Bram));
            Choose("Rest for 8 hours.");
            // Resting 8 hours, without a new day, still opens the settlement panel, but with no
            // sale rows. The panel closes by itself within 4 s.
            Assert.Empty(UIKit.GetPanel<UIDailySettlementPanel>().SellInfoSlots.GetComponentsInChildren<SellInfoSlot>());
            Frames(4f);
            Assert.Null(UIKit.GetPanel<UIDailySettlementPanel>());
            // The crate pays 2 × 8 = 16 coins and is left empty.
            Assert.Equal((16, 0), (Coins, inventory.GetInventoryCount(10006, data.ID)));
        }

        [Fact]
        public void WalkingIntoADialogueTriggerOpensItOnce()
        {
            NewGame();
            // The trigger is placed on the player, with a 2 by 2 trigger box, so it overlaps
            // without any key press.
            var go = new GameObject("Env_Trigger_Encounter_Dialogue");
            go.transform.position = Player.Instance.transform.position;
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2, 2);
            var trigger = go.AddComponent<Env_Trigger_Encounter_Dialogue>();
            trigger.SelfBoxCollider2D = box;
            trigger.DialogueID = 100600;
            Settle();
            Assert.Equal("The map shows a cross near the mine... There must be treasure!", Said);
            // The trigger object deactivates itself after opening the dialogue, so it can only
            // fire once.
            Assert.False(go.activeSelf);
        }
    }
}
