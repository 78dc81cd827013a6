// The player opens the first-purchase offer from the lobby's first-pay button: it shows its rewards from the master
// data; a tap on buy opens an order, the platform's billing (the stand-in) answers unpaid, and no reward is given.
using System;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A single test opens the offer and reads its reward rows from the screen dump, then taps buy.
    /// It then checks the server's order record, the server's event and item state, and the
    /// client's cached event. The order must exist unpaid, and no reward may have been added.
    /// </summary>
    public class FirstPurchaseTests
    {
        [Fact]
        public void TheOfferShowsItsRewardsAndATapNotPaidLeavesThePlayerWithoutThem()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "firstpurchase-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/new_firstpay_btn"), host.Show());
                Assert.Contains("Popup_NewFirstPurchase/rewardObj(Clone)/frag_1002/nameText  \"Bran Fragment\"", host.Show());
                Assert.Contains("Popup_NewFirstPurchase/rewardObj(Clone)/frag_1002/countText  \"30\"", host.Show());
                Assert.Contains("Popup_NewFirstPurchase/rewardObj(Clone)/10001/nameText  \"AP Potion\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Popup_NewFirstPurchase/confirmBtnObj"), host.Show());
                // Assert.Single requires exactly one entry under gameorder, so a second order from
                // the tap would fail here.
                JProperty order = Assert.Single(((JObject)player.State["gameorder"]).Properties());
                Assert.Equal("first_topup_1", (string)order.Value["product_id"]);
                Assert.False((bool)order.Value["paid"]);
                // receiving_status 2 is checked on the server here and in GameAPI's client copy
                // below, so the two must agree.
                Assert.Equal(2, (int)player.State["event/firstv2_transaction"]["receiving_status"]);
                // frag_1002 is still absent, and the AP Potion stays at 5. The missing obtain
                // popup shows the same on screen.
                Assert.Null(player.State["player/item"]["item_data"]["frag_1002"]);
                Assert.Equal(5, (int)player.State["player/item"]["item_data"]["10001"]);
                Assert.Equal(2, (int)GameAPI.Instance.GetEvent_Firstv2_Transaction().receiving_status);
                Assert.DoesNotContain("Popup_CommonObtain", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
