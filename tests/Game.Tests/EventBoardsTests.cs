// The event hub's boards, each reached as a player does (lobby -> event stage -> the event's map -> its exchange
// button -> the event hub) and its tab: one job of each board, with what the screen shows and what the server keeps.
// A reward that needs a payment opens an order that billing (the stand-in) leaves unpaid: nothing is given.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each fact. The constructor therefore opens the hub on a new
    /// account every time, and Dispose clears the variable afterwards, so no fact sees another
    /// fact's purchases or claims.
    /// </summary>
    public class EventBoardsTests : IDisposable
    {
        /// <summary>
        /// Prefix of every hub path; tab ids such as "1_101" are used under it as they stand.
        /// </summary>
        const string HUB = "MainCamera/Canvas/Event_Main/";
        readonly PlayerHost m_Host;
        readonly GameServer.Player m_Player;

        /// <summary>
        /// Every fact starts with the hub already open, so a fact's first click is its tab.
        /// </summary>
        public EventBoardsTests()
        {
            string platformId = "eventboards-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            m_Host = GameBoot.Start();
            GameBoot.EnterLobby(m_Host);
            // The server's player is looked up with the same id the client was started with, after
            // the lobby has been entered.
            m_Player = GameServer.Players.Find("S1", platformId);
            Assert.True(m_Host.Click("MainCamera/Canvas/GameLobby_Top/event_stage_button"), m_Host.Show());
            Assert.True(m_Host.Click("MainCamera/Canvas/Popup_ChoiceEventStage/choiceEventStageOneSlot_obj(Clone)/bannerObj"), m_Host.Show());
            Assert.True(m_Host.Click("MainCamera/Canvas/EventStage_Main/goChangeObj"), m_Host.Show());
            // The 1 s wait lets the hub come up before a fact's first tab click.
            m_Host.Wait(1f);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
        }

        /// <summary>
        /// A missing item key yields a null token. The nullable cast turns that into null and then
        /// 0, so an absent item counts as none.
        /// </summary>
        int Item(string id)
        {
            return (int?)m_Player.State["player/item"]["item_data"][id] ?? 0;
        }

        /// <summary>
        /// Only free quartz is read; the facts' sums start from 300.
        /// </summary>
        int Quartz()
        {
            return (int)m_Player.State["player/query_quartz"]["quartz_data"]["free"];
        }

        void Click(string path)
        {
            Assert.True(m_Host.Click(HUB + path), m_Host.Show());
        }

        /// <summary>
        /// The 2 s wait lets the obtain pop-up appear. The click fails the fact when no pop-up is
        /// shown, so this also checks that something was given.
        /// </summary>
        void CloseObtain()
        {
            m_Host.Wait(2f);
            Assert.True(m_Host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), m_Host.Show());
        }

        // a text of the string table as show prints it
        static string Text(string id)
        {
            // Uses the lookup with the id alone; the added quotes match how Show prints a text.
            return "\"" + ElneRo.Localization.GetString(id) + "\"";
        }

        void NoErrors()
        {
            // The joined error list is the message, so a failure shows every logged error.
            Assert.True(UnityEngine.EngineHost.Errors.Count == 0, string.Join("\n", UnityEngine.EngineHost.Errors));
        }

        // Buys the sale's potion pack (limited to one) for 50 quartz.
        void BuySalePack()
        {
            // The sale tab. The pack title shows the purchases left over the limit.
            Click("1_101");
            Assert.Contains("TimeLimitShop/eventTimeLimitShopOneSlotObj(Clone)/titleText  \"Potion pack(1/1)\"", m_Host.Show());
            Click("TimeLimitShop/eventTimeLimitShopOneSlotObj(Clone)/ConfirmButton");
            CloseObtain();
        }

        [Fact]
        public void ASalePackIsBoughtForQuartzOnceOnly()
        {
            // After the buy: 0 of 1 left, 300 - 50 quartz, and item 10001 up from 5 to 7 by the
            // pack's 2.
            BuySalePack();
            Assert.Contains("TimeLimitShop/eventTimeLimitShopOneSlotObj(Clone)/titleText  \"Potion pack(0/1)\"", m_Host.Show());
            Assert.Equal(300 - 50, Quartz());
            Assert.Equal(5 + 2, Item("10001"));
            Assert.Equal(1, (int)m_Player.State["event/get_shop_sale_list"]["shop_activity_data"]["activity_reward_list"]["1"]["buy_count"]);
            NoErrors();
        }

        [Fact]
        public void QuartzSpentGivesSpendingPointsThatBuyAPack()
        {
            // The 50 quartz spent on the sale pack give 50 spending points. The pack here takes
            // all of them, leaving 0, and adds 1 more of item 10001.
            BuySalePack();
            Click("3_103");
            Assert.Contains("ConsumptionPoints/pointObj/Point_Text  \"50\"", m_Host.Show());
            Click("ConsumptionPoints/eventConsumptionPointsOneSlotObj(Clone)/ConfirmButton");
            CloseObtain();
            Assert.Contains("ConsumptionPoints/pointObj/Point_Text  \"0\"", m_Host.Show());
            Assert.Equal(5 + 2 + 1, Item("10001"));
            Assert.Equal(0, (int)m_Player.State["event/consumption_points_list"]["consumption_points_data"]["point_quantity"]);
            NoErrors();
        }

        [Fact]
        public void TheBonusShopRefusesWithoutBonusPoints()
        {
            // With no bonus points the buy shows a message instead of the obtain pop-up, and
            // neither the item count (3) nor buy_count moves.
            Click("2_102");
            Assert.Contains("BonusShop/bonusShopOneSlotObj(Clone)/titleText  \"Potion crate(3/3)\"", m_Host.Show());
            Click("BonusShop/bonusShopOneSlotObj(Clone)/ConfirmButton");
            Assert.Contains("Popup_CommonMessage/message_Text  \"Not enough bonus points.\"", m_Host.Show());
            Assert.Equal(3, Item("10002"));
            Assert.Equal(0, (int)m_Player.State["event/get_shop_bonus_list"]["bonus_activity_data"]["activity_reward_list"]["1"]["buy_count"]);
            NoErrors();
        }

        [Fact]
        public void ASpendingRewardReachedByTheQuartzSpentIsClaimedOnce()
        {
            BuySalePack();
            Click("5_105");
            // The 50 quartz spent on the sale pack reach the first tier. After the claim that tier
            // goes to status 3 while tier 2 stays at 2, and the button text changes from 005000026
            // to 005000042.
            Assert.Contains("AccumulationConsumption/accumulateQuartzCostValueText  \"50\"", m_Host.Show());
            Assert.Contains("AccumulationConsumption/eventAccumulationConsumptionOneSlotObj(Clone)/confirmBtnObj/Text  " + Text("005000026"), m_Host.Show());
            Click("AccumulationConsumption/eventAccumulationConsumptionOneSlotObj(Clone)/confirmBtnObj");
            CloseObtain();
            // The tier pays 2000 gold.
            Assert.Equal(5000 + 2000, (int)m_Player.UserData["gold"]);
            JToken tiers = m_Player.State["event/get_grand_total_comsume_reward_list"]["grand_total_comsume_activity_data"]["activity_reward_list"];
            Assert.Equal(3, (int)tiers["1"]["receiving_status"]);
            Assert.Equal(2, (int)tiers["2"]["receiving_status"]);
            Assert.Contains("confirmBtnObj/Text  " + Text("005000042"), m_Host.Show());
            NoErrors();
        }

        [Fact]
        public void ATopUpRewardNotReachedLeadsToTheTopUpPage()
        {
            // The unreached reward's button (003000004) opens the top-up page instead of paying,
            // and item 10002 stays at 3.
            Click("4_104");
            Assert.Contains("AccumulationPurchase/eventAccumulationPurchaseOneSlotObj(Clone)/confirmBtnObj/Text  " + Text("003000004"), m_Host.Show());
            Click("AccumulationPurchase/eventAccumulationPurchaseOneSlotObj(Clone)/confirmBtnObj");
            Assert.Contains("IAP_Main/iapPage_Obj/1/name_Text  \"60 Quartz\"", m_Host.Show());
            Assert.Equal(3, Item("10002"));
            NoErrors();
        }

        [Fact]
        public void AOneTimePackOpensAnOrderThatBillingLeavesUnpaid()
        {
            Click("6_106");
            Assert.Contains("OneTimesPurchase/eventOneTimesPurchaseOneSlotObj(Clone)/titleText  \"Starter pack\"", m_Host.Show());
            Click("OneTimesPurchase/eventOneTimesPurchaseOneSlotObj(Clone)/confirmBtnObj");
            // Assert.Single fails unless exactly one order exists, and returns that order for the
            // product and paid checks.
            JProperty order = Assert.Single(((JObject)m_Player.State["gameorder"]).Properties());
            Assert.Equal("event_pack_30", (string)order.Value["product_id"]);
            Assert.False((bool)order.Value["paid"]);
            // While the order is unpaid, the reward stays at status 2, item 10001 stays at 5, and
            // the button keeps its buy text.
            Assert.Equal(2, (int)m_Player.State["event/get_cost_reward_list"]["single_cost_activity_data"]["activity_reward_list"]["1"]["receiving_status"]);
            Assert.Equal(5, Item("10001"));
            Assert.Contains("OneTimesPurchase/eventOneTimesPurchaseOneSlotObj(Clone)/confirmBtnObj/Text  " + Text("003000004"), m_Host.Show());
            NoErrors();
        }
            [Fact]
        public void TheFirstLoginDayIsClaimedOnce()
        {
            // Day 1 pays 3 of item 10001 (5 to 8). Day 1 then goes to status 3 and day 2 stays at
            // 2.
            Click("11_111");
            Assert.Contains("TimeLimitLogin/eventTimeLimitLoginOneSlotObj(Clone)/dayText  \"Day 1\"", m_Host.Show());
            Click("TimeLimitLogin/eventTimeLimitLoginOneSlotObj(Clone)/confirmBtnObj");
            CloseObtain();
            Assert.Equal(5 + 3, Item("10001"));
            JToken days = m_Player.State["event/get_dau_reward_list"]["dau_activity_data"]["activity_reward_list"];
            Assert.Equal(3, (int)days["1"]["receiving_status"]);
            Assert.Equal(2, (int)days["2"]["receiving_status"]);
            Assert.Contains("TimeLimitLogin/eventTimeLimitLoginOneSlotObj(Clone)/confirmBtnObj/Text  " + Text("005000042"), m_Host.Show());
            NoErrors();
        }

        [Fact]
        public void AUnitTrialReachedByTheUnitsLevelPaysItsReward()
        {
            Click("12_112");
            // The claim pays 500 gold; um_1 goes to status 3 and um_2 stays at 0.
            Assert.Contains("TimeLimitMission/missionOneSlot_obj(Clone)/title_text  \"Raise Bran to level 1\"", m_Host.Show());
            Assert.Contains("TimeLimitMission/missionOneSlot_obj(Clone)/progress_obj/progress_text  \"1 / 10\"", m_Host.Show());
            Click("TimeLimitMission/missionOneSlot_obj(Clone)/confirm_btn");
            CloseObtain();
            Assert.Equal(5000 + 500, (int)m_Player.UserData["gold"]);
            Assert.Equal(3, (int)m_Player.State["event/get_unit_mission_list"]["mission_data"]["um_1"]["status"]);
            Assert.Equal(0, (int)m_Player.State["event/get_unit_mission_list"]["mission_data"]["um_2"]["status"]);
            NoErrors();
        }

        [Fact]
        public void TheMealOfTheHourGivesItsAp()
        {
            // Meals follow the local hour: before 12 is "0", 12 to 17 is "1", 18 on is "2". At
            // 14:00, for example, the fact taps Meal_1. This uses local time, not UTC.
            int hour = DateTime.Now.Hour;
            string meal = hour < 12 ? "0" : hour < 18 ? "1" : "2";
            Click("13_113");
            Assert.Contains("ReceiveAP/Meal_" + meal + "/ConfirmButton/Text  \"Eat\"", m_Host.Show());
            Click("ReceiveAP/Meal_" + meal + "/ConfirmButton");
            // No obtain pop-up is closed here. AP is checked at once: the starting 60 plus the
            // meal's 30.
            Assert.Equal(60 + 30, (int)m_Player.UserData["ap"]);
            Assert.Equal(3, (int)m_Player.State["event/get_ap_list"]["reward_list"][meal]["status"]);
            Assert.Contains("ReceiveAP/Meal_" + meal + "/ConfirmButton/Text  \"Taken\"", m_Host.Show());
            NoErrors();
        }

        // A meal eaten on time leaves the make-up price of a missed meal at its first step (20 quartz), which the server takes.
        [Fact]
        public void AMissedMealAfterAMealEatenOnTimeCostsTheFirstMakeUpPrice()
        {
            // The meal windows are changed on the server before the tab is opened. Meal 0 runs to
            // hour 24, so it is on time now; meal 1's 0 to 0 window has already passed; meal 2,
            // starting at 24, has not begun.
            JToken meals = m_Player.State["event/get_ap_list"]["reward_list"];
            meals["0"]["end_hour"] = 24;
            meals["1"]["start_hour"] = 0;
            meals["1"]["end_hour"] = 0;
            meals["2"]["start_hour"] = 24;
            Click("13_113");
            Click("ReceiveAP/Meal_0/ConfirmButton");
            CloseObtain();
            // The missed meal's patch button asks 20 quartz. Accepting gives 30 more AP and counts
            // one reclaim.
            Click("ReceiveAP/Meal_1/patchBtnObj");
            Assert.Contains("Popup_CommonMessage/message_Text  \"Spend 20 quartz to eat this missed meal?\"", m_Host.Show());
            Assert.True(m_Host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), m_Host.Show());
            CloseObtain();
            Assert.Equal(300 - 20, Quartz());
            Assert.Equal(60 + 30 + 30, (int)m_Player.UserData["ap"]);
            Assert.Equal(1, (int)m_Player.State["event/get_ap_list"]["reclaim_count"]);
            NoErrors();
        }

        [Fact]
        public void ThePowerReachedIsClaimedFromTheNewServerRanking()
        {
            Click("15_115");
            // The tab shows the power of 1198.
            Assert.Contains("NewServerCompetition/nowPowarText  \"1198\"", m_Host.Show());
            Click("NewServerCompetition/eventNewServerCompetitionOneSlotObj(Clone)/confirmBtnObj");
            CloseObtain();
            Assert.Equal(5 + 2, Item("10001"));
            JToken rows = m_Player.State["event/get_activity_ranking_list"]["activity_reward_list"];
            // After the claim, row 1 is at status 3, row 2 at 2, and item 10001 at 5 + 2.
            Assert.Equal(3, (int)rows["1"]["receiving_status"]);
            Assert.Equal(2, (int)rows["2"]["receiving_status"]);
            NoErrors();
        }

        // A power row already claimed on another device is refused by the server: the row stays, nothing is shown as obtained.
        [Fact]
        public void APowerRowClaimedElsewhereIsNotShownAsObtained()
        {
            Click("15_115");
            // The status is set after the tab is open, so the tab already on screen still offers
            // the row when its button is tapped.
            m_Player.State["event/get_activity_ranking_list"]["activity_reward_list"]["1"]["receiving_status"] = 3;
            Click("NewServerCompetition/eventNewServerCompetitionOneSlotObj(Clone)/confirmBtnObj");
            Assert.DoesNotContain("Popup_CommonObtain", m_Host.Show());
            Assert.Equal(5, Item("10001"));
            NoErrors();
        }

            [Fact]
        public void ADayOfTheTopUpRunIsLeftUnpaidAndLeadsToTheTopUpPage()
        {
            Click("7_107");
            // The 30-quartz run tab. Day 1's button (041000068) opens the top-up page, and day 1
            // stays at status 2 with nothing given.
            Assert.Contains("ContinuousPurchase/Tabs/30/Text  \"30 quartz\"", m_Host.Show());
            Assert.Contains("ContinuousPurchase/eventContinuousPurchaseOneSlotObj(Clone)/confirmBtnObj/Text  " + Text("041000068"), m_Host.Show());
            Click("ContinuousPurchase/eventContinuousPurchaseOneSlotObj(Clone)/confirmBtnObj");
            Assert.Contains("IAP_Main/iapPage_Obj/1/name_Text  \"60 Quartz\"", m_Host.Show());
            Assert.Equal(2, (int)m_Player.State["event/get_continuous_trade_list"]["list"]["30"]["day"]["1"]["receiving_status"]);
            Assert.Equal(5, Item("10001"));
            NoErrors();
        }

        [Fact]
        public void TheGrowthFundBoughtWithQuartzPaysTheLevelReached()
        {
            Click("8_108");
            Click("GrowFunds/bannerConfirmBtnObj");
            // Buying the fund is confirmed in the common message; after that the banner button
            // reads Bought.
            Assert.Contains("Popup_CommonMessage/message_Text  \"Buy the fund for 100 quartz?\"", m_Host.Show());
            Assert.True(m_Host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), m_Host.Show());
            Assert.Contains("GrowFunds/bannerConfirmBtnObj/Text  \"Bought\"", m_Host.Show());
            Click("GrowFunds/eventGrowFundsOneSlotObj(Clone)/confirmBtnObj");
            CloseObtain();
            // 300 - 100 for the fund, + 150 from the first row. Row 1 goes to status 3 and row 2
            // stays at 2.
            Assert.Equal(300 - 100 + 150, Quartz());
            JToken levels = m_Player.State["event/get_activity_vip_lv_list"]["list"];
            Assert.Equal(3, (int)levels["1"]["receiving_status"]);
            Assert.Equal(2, (int)levels["2"]["receiving_status"]);
            NoErrors();
        }

        [Fact]
        public void TheLevelGiftOfTheLevelReachedIsClaimed()
        {
            Click("9_109");
            // The gift claim takes item 10002 from 3 to 5. Row 1 goes to status 3 and row 2 reads
            // 4.
            Assert.Contains("LevelIAP/eventLevelIAPOneSlotObj(Clone)/confirmBtnObj/Text  \"Level up\"", m_Host.Show());
            Click("LevelIAP/eventLevelIAPOneSlotObj(Clone)/confirmBtnObj");
            CloseObtain();
            Assert.Equal(3 + 2, Item("10002"));
            Assert.Equal(3, (int)m_Player.State["event/get_activity_lv_list"]["list"]["1"]["receiving_status"]);
            Assert.Equal(4, (int)m_Player.State["event/get_activity_lv_list"]["list"]["2"]["receiving_status"]);
            NoErrors();
        }

        [Fact]
        public void TheFirstTopUpRewardsWaitForAPaymentAndLeadToTheTopUpPage()
        {
            Click("10_110");
            Assert.Contains("FirstPurchase/rightTopTitleText  \"First top-up\"", m_Host.Show());
            // The button (041000014) leads to the top-up page. The status stays 2, and frag_1002
            // is absent, which reads as a null token.
            Assert.Contains("FirstPurchase/rightTopConfirmBtnObj/Text  " + Text("041000014"), m_Host.Show());
            Click("FirstPurchase/rightTopConfirmBtnObj");
            Assert.Contains("IAP_Main/iapPage_Obj/1/name_Text  \"60 Quartz\"", m_Host.Show());
            Assert.Equal(2, (int)m_Player.State["event/first_reward_list"]["first_activity_data"]["1"]["receiving_status"]);
            Assert.Null(m_Player.State["player/item"]["item_data"]["frag_1002"]);
            NoErrors();
        }
            [Fact]
        public void ASpinOfTheWheelIsPaidInQuartzAndItsSpinRewardClaimed()
        {
            Click("16_116");
            // One spin costs 20 quartz. The 10 s wait lets the wheel stop and its obtain pop-up
            // show.
            Assert.Contains("Turntable/Spin_1/Message_Text  \"20 quartz\"", m_Host.Show());
            Click("Turntable/Spin_1");
            m_Host.Wait(10f);
            Assert.True(m_Host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), m_Host.Show());
            Assert.Equal(300 - 20, Quartz());
            // Gold is read after the spin, so the next check measures only the 800 from the spin
            // reward row.
            int gold = (int)m_Player.UserData["gold"];
            Click("Turntable/reward_btn");
            Assert.True(m_Host.Click("MainCamera/Canvas/Popup_TurntableReward/rewardOneSlot_obj(Clone)/Bg_Image/Get_Btn"), m_Host.Show());
            Assert.Equal(gold + 800, (int)m_Player.UserData["gold"]);
            JToken steps = m_Player.State["event/get_turntable_list"]["activity_reward_list"];
            // The claimed row 1 goes to status 3; row 2 stays at 0.
            Assert.Equal(3, (int)steps["1"]["receiving_status"]);
            Assert.Equal(0, (int)steps["2"]["receiving_status"]);
            // ten spins: the obtain pop-up holds all ten rewards in its grid
            Click("Turntable/Spin_10");
            // Skip ends the ten-spin animation, and the obtain pop-up is read 3 s later.
            Click("Turntable/skip_btn");
            m_Host.Wait(3f);
            // Each clickable grid entry prints a line ending in "  click", so counting those lines
            // counts the rewards shown.
            Assert.Equal(10, m_Host.Show().Split('\n').Count(l => l.StartsWith("MainCamera/Canvas/Popup_CommonObtain/item_grid_layout_obj/") && l.EndsWith("  click")));
            // 300 - 20 for the single spin, then - 200 for ten spins at 20 each.
            Assert.Equal(300 - 20 - 200, Quartz());
            NoErrors();
        }
            [Fact]
        public void AFlowerCardIsTurnedForGoldAndTheNextCostsMore()
        {
            Click("17_117");
            // The first card costs 500 gold; after one turn the next costs 1000.
            Assert.Contains("FlowerCard/drawCardCostText  \"500\"", m_Host.Show());
            Click("FlowerCard/0");
            Assert.True(m_Host.Click("MainCamera/Canvas/Popup_EventFlowerCardDrawConfirm/confirmBtnObj"), m_Host.Show());
            CloseObtain();
            JToken cards = m_Player.State["event/get_activity_flowercard_sequence"];
            Assert.Equal(1, (int)cards["draw_count_total"]);
            Assert.NotNull(cards["cards"]["0"]);
            // The turned card may itself hold 800 gold, so both 4500 and 5300 are accepted.
            Assert.Contains((int)m_Player.UserData["gold"], new[] { 5000 - 500, 5000 - 500 + 800 });
            Assert.Contains("FlowerCard/drawCardCostText  \"1000\"", m_Host.Show());
            // Card 4's condition reads 1/4 after one card has been turned.
            Assert.Contains("FlowerCard/4/Condition_Text  \"1/4\"", m_Host.Show());
            NoErrors();
        }
            [Fact]
        public void ALotIsDrawnForGoldThenRefusedAndTheBottleResetWithTheTicket()
        {
            Click("18_118");
            // the pool's list holds its character prize in the list that scrolls
            Click("DrawLots/reward_list_btn");
            Assert.NotNull(m_Host.Find("MainCamera/Canvas/Popup_DrawPoolInfo/item_ScrollRect/item_Obj(Clone)"));
            Assert.True(m_Host.Click("MainCamera/Canvas/Popup_DrawPoolInfo/confirm_Obj"), m_Host.Show());
            // The first tap and the 3 s wait bring up the reward display, read for its x20
            // quantity. The second tap and the 4 s wait lay out the lots to pick from.
            Click("DrawLots/draw_action_btn");
            m_Host.Wait(3f);
            Assert.Contains("show_draw_reward_obj(Clone)/quantity_text  \"x20\"", m_Host.Show());
            Click("DrawLots/draw_action_btn");
            m_Host.Wait(4f);
            Click("DrawLots/in_bottle_draw_lots_group/Draws_Obj_1");
            CloseObtain();
            JToken lots = m_Player.State["event/get_activity_draw_list"];
            Assert.Equal(1, (int)lots["total_draw_count"]);
            // The one draw costs 3000 gold (5000 to 2000).
            Assert.Equal(5000 - 3000, (int)m_Player.UserData["gold"]);
            // The draws text is string 041000389 followed by 3.
            Assert.Contains("DrawLots/drawlots_info_obj/DrawsQuantity_Text  \"" + ElneRo.Localization.GetString("041000389") + "3\"", m_Host.Show());
            // Picking again shows message 001000031. Its middle button closes it, and
            // total_draw_count stays 1.
            Click("DrawLots/in_bottle_draw_lots_group/Draws_Obj_1");
            Assert.Contains("Popup_CommonMessage/message_Text  " + Text("001000031"), m_Host.Show());
            Assert.True(m_Host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), m_Host.Show());
            Assert.Equal(1, (int)lots["total_draw_count"]);
            // The reset uses up the event_sign_reset ticket (down to 0), counts one reset and puts
            // 4 rows back at status 1. 3 s later the draw button shows 041000613.
            Click("DrawLots/reset_btn");
            Assert.True(m_Host.Click("MainCamera/Canvas/Popup_DrawLotsItemConfirm/confirmBtnObj"), m_Host.Show());
            Assert.Equal(0, Item("event_sign_reset"));
            Assert.Equal(1, (int)lots["reset_count"]);
            Assert.Equal(4, ((JObject)lots["reward_list"]).Properties().Count(l => (int)l.Value["receiving_status"] == 1));
            m_Host.Wait(3f);
            Assert.Contains("DrawLots/draw_action_btn/Text  " + Text("041000613"), m_Host.Show());
            NoErrors();
        }
    }
}
