// The player chooses the seven-day event's unit among three turned cards, then the main panel shows (a tap on its
// character, a line in the bubble); the player claims a done seven-day task: seven days -> day 1's done task -> its reward;
// a locked day's tab previews its rewards; a pack bought with quartz fills the reward box, which then opens and pays;
// seven days part 2 opens from its lobby icon and its done task is claimed.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class SevenDaysTests
    {
        // A new player's seven days first asks for the event's unit: the front card is chosen.
        static void OpenAndChoose(PlayerHost host)
        {
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/event_seven_days_btn"), host.Show());
            host.Wait(3f);
            Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/selectPenelObj/check_btn"), host.Show());
            host.Wait(3f);
        }

        [Fact]
        public void TheUnitIsChosenAmongTheTurnedCardsAndTheMainPanelThenShows()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "sevendays-choose-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/event_seven_days_btn"), host.Show());
                host.Wait(3f);
                // Before any choice, the select panel shows Juno, and the main panel is absent.
                Assert.Contains("SevenDays_Main/selectPenelObj/unit_title_obj/Unit_Name/UnitName_Text  \"Juno\"", host.Show());
                Assert.DoesNotContain("mainPanelObj", host.Show());
                // Turned, the front card is Kira (138): her skills, and one of her lines (041000143-144) in the bubble.
                Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/selectPenelObj/right_btn"), host.Show());
                Assert.Contains("SevenDays_Main/selectPenelObj/s138_4/SkillName_Text  \"Kira Skill 5\"", host.Show());
                string turned = host.Show();
                Assert.True(turned.Contains("TalkBubble_Text  \"" + Localization.GetString("041000143") + "\"") || turned.Contains("TalkBubble_Text  \"" + Localization.GetString("041000144") + "\""), turned);

                Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/selectPenelObj/check_btn"), host.Show());
                host.Wait(3f);
                // The server keeps the chosen unit's ID as "138", and the select panel gives way
                // to the main panel.
                Assert.Equal("138", (string)player.State["event/get_activity_sevenday_list"]["unit_id"]);
                Assert.DoesNotContain("selectPenelObj", host.Show());
                Assert.Contains("SevenDays_Main/mainPanelObj/missionObj(Clone)/titleText  \"Log in on day 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/mainPanelObj/charRawImage"), host.Show());
                string bubble = host.Show();
                // These checks use Contains with no closing quote, so they only match the start of
                // the bubble text.
                Assert.True(bubble.Contains("TalkBubble_Text  \"" + Localization.GetString("041000158")) || bubble.Contains("TalkBubble_Text  \"" + Localization.GetString("041000159")), bubble);

                // Back closes the screen (its Out clip fades the unit's name); opened again, it goes straight to the main panel.
                Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/back_button"), host.Show());
                host.Wait(3f);
                Assert.DoesNotContain("SevenDays_Main", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/event_seven_days_btn"), host.Show());
                host.Wait(3f);
                Assert.DoesNotContain("selectPenelObj", host.Show());
                Assert.Contains("SevenDays_Main/mainPanelObj/missionObj(Clone)/titleText  \"Log in on day 1\"", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void ClaimingTheDoneTaskOfDayOneGivesItsRewardAndTheServerKeepsItClaimed()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "sevendays-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Starting gold and potion counts are read before claiming, so the reward checks
                // add to them.
                int gold = (int)player.UserData["gold"];
                int potions = (int)player.State["player/item"]["item_data"]["10001"];

                OpenAndChoose(host);
                Assert.Contains("SevenDays_Main/mainPanelObj/missionObj(Clone)/titleText  \"Log in on day 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/mainPanelObj/missionObj(Clone)/confirmBtnObj"), host.Show());
                host.Wait(3f);

                // Day 1's task pays 500 gold and 2 potions (10001); the server stores its
                // receiving_status as 3.
                Assert.Equal(gold + 500, (int)player.UserData["gold"]);
                Assert.Equal(potions + 2, (int)player.State["player/item"]["item_data"]["10001"]);
                Assert.Equal(3, (int)player.State["event/get_activity_sevenday_list"]["activity_reward_list"]["1"]["type_list"]["041000180"]["sd_1_1"]["receiving_status"]);
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/10001/countText  \"2\"", host.Show());
                // The task's button then shows the localized text for key 005000042.
                Assert.Contains("SevenDays_Main/mainPanelObj/missionObj(Clone)/confirmBtnObj/Text  \"" + Localization.GetString("005000042") + "\"", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void ALockedDaysTabListsItsRewards()
        {
            // No platform ID is set here, so this test runs with whatever player GameBoot picks
            // without one.
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            OpenAndChoose(host);
            // Day 2's tab is clicked to preview its rewards; the pop-up lists 3 potions and closes
            // on its close button.
            Assert.Contains("SevenDays_Main/mainPanelObj/tabScrollRect/content/2/Text  \"Day 2\"", host.Show());
            Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/mainPanelObj/tabScrollRect/content/2"), host.Show());

            Assert.Contains("Popup_SevenDayReward/titleText  \"Day 2 rewards\"", host.Show());
            Assert.Contains("Popup_SevenDayReward/10001/countText  \"3\"", host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_SevenDayReward/closeBtn"), host.Show());
            Assert.DoesNotContain("Popup_SevenDayReward", host.Show());
            Assert.Empty(UnityEngine.EngineHost.Errors);
        }

        [Fact]
        public void ABoughtPackFillsTheRewardBoxWhichOpensAndPays()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "sevendays-box-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                OpenAndChoose(host);
                // The reward box's condition starts at 0 of 1 bought packs.
                Assert.Contains("SevenDays_Main/mainPanelObj/barImage/1/Condition_Text  \"0/1\"", host.Show());
                // Opens the pack tab and buys its pack for 100 quartz; the server's free quartz is
                // then 200.
                Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/mainPanelObj/041000181"), host.Show());
                Assert.Contains("SevenDays_Main/mainPanelObj/missionObj(Clone)/quartzNodeObj/Text  \"100\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/mainPanelObj/missionObj(Clone)/confirmBtnObj"), host.Show());
                host.Wait(3f);
                Assert.Equal(200, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                // Closing the obtain pop-up returns to the panel, where the condition now reads 1
                // of 1.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());
                Assert.Contains("SevenDays_Main/mainPanelObj/barImage/1/Condition_Text  \"1/1\"", host.Show());

                // The filled box confirms 5 of item 10002, then pays them; the server marks the
                // stage reward's status 3.
                Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/mainPanelObj/barImage/1"), host.Show());
                Assert.Contains("Popup_EventFlowerCardRewardBoxConfirm/10002/countText  \"5\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EventFlowerCardRewardBoxConfirm/confirmBtnObj"), host.Show());
                host.Wait(3f);
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/10002/countText  \"5\"", host.Show());
                Assert.Equal(3, (int)player.State["event/get_activity_sevenday_list"]["stage_reward"]["1"]["receiving_status"]);
                // The box's 5 counted on top of 3 + 3 of item 10002.
                Assert.Equal(3 + 3 + 5, (int)player.State["player/item"]["item_data"]["10002"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        // A pack priced in money whose product the store (none on the desktop) did not describe still lists with its button.
        [Fact]
        public void APackPricedInMoneyListsWithItsButtonWithoutTheStoresProduct()
        {
            // The pack's server entry is changed before the client loads it: type 2 and a product
            // ID, so the client lists it as priced in money.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "sevendays-money-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                var pack = player.State["event/get_activity_sevenday_list"]["activity_reward_list"]["1"]["type_list"]["041000181"]["sd_1_3"];
                pack["type"] = 2;
                pack["product_id"] = "event_pack_30";
                OpenAndChoose(host);
                Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/mainPanelObj/041000181"), host.Show());
                Assert.Contains("SevenDays_Main/mainPanelObj/missionObj(Clone)/titleText  \"Day 1 pack\"", host.Show());
                // The pack still lists, and its confirm button shows with a click handler.
                Assert.Contains("SevenDays_Main/mainPanelObj/missionObj(Clone)/confirmBtnObj  click", host.Show());
                // The only engine error allowed is the client's message that it found no info for
                // event_pack_30.
                Assert.Equal(new[] { "not find product_id : event_pack_30 info." }, UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void PartTwosDoneTaskIsClaimedFromItsLobbyIcon()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "sevendays2-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                int gold = (int)player.UserData["gold"];
                // Part 2 opens from its own lobby icon and lists the day 8 task first.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/eventSevenDays2Btn"), host.Show());
                host.Wait(3f);
                Assert.Contains("SevenDaysExtended_Main/missionObj(Clone)/titleText  \"Log in on day 8\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/SevenDaysExtended_Main/missionObj(Clone)/confirmObj"), host.Show());
                host.Wait(3f);

                // Claiming pays 800 gold, shown on the obtain pop-up as item 1 with 800, and the
                // server stores the task's receiving_status as 3.
                Assert.Equal(gold + 800, (int)player.UserData["gold"]);
                Assert.Equal(3, (int)player.State["event/get_activity_sevenday_part2_list"]["activity_reward_list"]["1"]["type_list"]["041000180"]["sd2_1_1"]["receiving_status"]);
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/1/countText  \"800\"", host.Show());
                // The claimed task's button then shows the localized text for key 005000042.
                Assert.Contains("SevenDaysExtended_Main/missionObj(Clone)/confirmObj/Text  \"" + Localization.GetString("005000042") + "\"", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
