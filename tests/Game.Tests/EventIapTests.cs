// The player opens the limited-time packs from the lobby's pack button: the pop-up lists the packs of its first tab;
// buying the money-priced pack opens an order that billing (the stand-in) leaves unpaid, and nothing is given.
using System;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The test checks both the listed packs and what a money-priced purchase leaves on the server.
    /// </summary>
    public class EventIapTests
    {
        [Fact]
        public void ThePacksAreListedByTabAndAMoneyPackIsLeftUnpaid()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "eventiap-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/iap_btn"), host.Show());
                // The screen text is captured once and reused for the four listing checks that
                // follow.
                string shown = host.Show();
                Assert.Contains("Popup_EventIAP/tabObj(Clone)/Anchor/Text  \"Limited packs\"", shown);
                Assert.Contains("Popup_EventIAP/tabObj(Clone)/Anchor/Text  \"Gold packs\"", shown);
                Assert.Contains("Popup_EventIAP/iapOneSlotObj(Clone)/titleText  \"Bran's pack\"", shown);
                Assert.Contains("Popup_EventIAP/iapOneSlotObj(Clone)/titleText  \"Quartz potion pack\"", shown);
                // Pack "1" in the server's list has is_spot set to false.
                Assert.False((bool)player.State["event/iap_list"]["iap_list"]["1"]["is_spot"]);

                // The purchase button of the shown pack slot is clicked, then the wait gives the
                // order time to be placed.
                Assert.True(host.Click("MainCamera/Canvas/Popup_EventIAP/iapOneSlotObj(Clone)/purchaseBtn"), host.Show());
                host.Wait(2f);
                // Assert.Single fails unless the server holds exactly one order, and it returns
                // that order as a JSON property.
                JProperty order = Assert.Single(((JObject)player.State["gameorder"]).Properties());
                Assert.Equal("event_pack_30", (string)order.Value["product_id"]);
                // The order exists, but its paid flag is false.
                Assert.False((bool)order.Value["paid"]);
                // The frag_1002 item has no entry, so the pack's contents were not given.
                Assert.Null(player.State["player/item"]["item_data"]["frag_1002"]);
                // No obtain pop-up appears, consistent with nothing being received.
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
