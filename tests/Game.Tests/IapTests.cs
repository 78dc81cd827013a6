// The player opens the top-up screen from the lobby's quartz button and taps a quartz pack: the server opens an order,
// the platform's billing (the stand-in) answers unpaid, and no quartz is given.
using System;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class IapTests
    {
        [Fact]
        public void AListedQuartzPackTappedButNotPaidGivesNoQuartz()
        {
            // A platform id made from a new GUID gives this run its own player on the server, so
            // the order and quartz checks see no state left by other tests; the finally block
            // clears the variable again.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "iap-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/diamond_btn"), host.Show());
                Assert.Contains("IAP_Main/iapPage_Obj/2/name_Text  \"300 Quartz\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/IAP_Main/iapPage_Obj/2"), host.Show());

                // The player is looked up by the same platform id after the tap, because logging
                // in is what made it on the server.
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Assert.Single fails if the tap opened no order or more than one, and it returns
                // the one order for the checks that follow.
                JProperty order = Assert.Single(((JObject)player.State["gameorder"]).Properties());
                Assert.Equal("quartz_300", (string)order.Value["product_id"]);
                Assert.False((bool)order.Value["paid"]);
                // Quartz stays at 300 free and 0 paid, and the gem count in the top bar still
                // reads 300, so the unpaid order changed nothing.
                Assert.Equal(300, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                Assert.Equal(0, (int)player.State["player/query_quartz"]["quartz_data"]["paid"]);
                Assert.Contains("Member_Top/Gem_Obj/GemAmount_Text  \"300\"", host.Show());
                Assert.Contains("IAP_Main/iapPage_Obj/2/name_Text  \"300 Quartz\"", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
