// The player buys gold and AP with quartz from the lobby's top bar, a tap on each pop-up's labelled button: the day's free
// gold, a paid gold buy and an AP buy; the bar then shows the new amounts.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class BuyTests
    {
        [Fact]
        public void GoldAndApBoughtWithQuartzAreKeptByTheServer()
        {
            // A unique platform id per run lets Players.Find get this run's player; it is cleared
            // in finally.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "buy-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // Starting gold, shown with a thousands separator.
                Assert.Contains("GameLobby_Top/gold_Text  \"5,000\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/gold_btn/Plus_Btn"), host.Show());
                // The Wait lets the server's reply arrive before Popup_CommonObtain can be
                // confirmed.
                Assert.True(host.Click("MainCamera/Canvas/Popup_BuyGold/bottomInfoObj/Left/Charge_Btn"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/gold_btn/Plus_Btn"), host.Show());
                // Reopened after the free buy, the pop-up shows 20 under Quartz for the next gold
                // buy.
                Assert.Contains("Popup_BuyGold/mainInfoObj/Exchange/Quartz/Text  \"20\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_BuyGold/bottomInfoObj/Left/Charge_Btn"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/stamina_btn/Plus_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_BuyAp/bottomInfoObj/Charge_Btn"), host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Traced totals: gold is 5000 start + 1000 free + 2000 paid = 8000, AP is 60 + 120
                // = 180, and free quartz is 300 - 20 for the paid gold - 20 for AP = 260. The bar
                // checks below must show these same numbers.
                Assert.Equal(5000 + 1000 + 2000, (int)player.UserData["gold"]);
                Assert.Equal(60 + 120, (int)player.UserData["ap"]);
                Assert.Equal(300 - 20 - 20, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                // buy/today holds 1 for gold after both the free and the paid gold buy, and 1 for
                // AP.
                Assert.Equal(1, (int)player.State["buy/today"]["gold"]);
                Assert.Equal(1, (int)player.State["buy/today"]["ap"]);
                // The AP pop-up is gone once its Charge_Btn tap is handled.
                Assert.DoesNotContain("Popup_BuyAp", host.Show());
                // the lobby's bar shows what the server now holds
                Assert.Contains("GameLobby_Top/gold_Text  \"8,000\"", host.Show());
                Assert.Contains("GameLobby_Top/diamond_Text  \"260\"", host.Show());
                Assert.Contains("GameLobby_Top/stamina_Text  \"180 / 60\"", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void WithoutEnoughQuartzApIsNotBought()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "buy-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The server URL is read and the player created before the client starts, so the
                // login below finds this prepared player.
                string url = GameBoot.ServerUrl;
                GameServer.Player player;
                // The lock is held while creating and editing, so the change is complete before
                // anything else takes that lock.
                lock (GameServer.Server.Lock)
                {
                    player = GameServer.Players.Create("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                    // 10 free quartz is below the 20 the AP buy cost in the first test.
                    player.State["player/query_quartz"]["quartz_data"]["free"] = 10;
                }
                PlayerHost host = GameBoot.Start(url);
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/stamina_btn/Plus_Btn"), host.Show());
                // the toast lasts 1 s: clicked without the Player's settling time
                Assert.True(UnityEngine.EngineHost.Click(GameBoot.Find<Popup_BuyAp>().chargeBtn));
                // Half a second keeps the toast on screen for the check below.
                UnityEngine.EngineHost.RunFor(0.5f);

                Assert.Contains("Popup_ToastMessage/message_Text  \"" + Localization.GetString("1007") + "\"", host.Show());
                // Neither value moved: still the starting 60 AP and the 10 quartz set above.
                Assert.Equal(60, (int)player.UserData["ap"]);
                Assert.Equal(10, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
