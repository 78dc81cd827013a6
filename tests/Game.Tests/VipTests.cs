// The player at VIP level 1 opens the VIP page from the lobby's VIP button and buys the level's pack with quartz:
// the server keeps the pack as bought and takes its price; the level not reached stays closed.
using System;
using Player;
using Xunit;

namespace Game.Tests
{
    public class VipTests
    {
        [Fact]
        public void AReachedVipLevelsPackIsBoughtWithQuartz()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "vip-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The server URL is read first and passed to Start. This lets the player be set up
                // on the server before the client connects.
                string url = GameBoot.ServerUrl;
                GameServer.Player player;
                // Creating the player and raising its VIP level happen under Server.Lock, as one
                // step with respect to other code that takes that lock.
                lock (GameServer.Server.Lock)
                {
                    player = GameServer.Players.Create("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                    // The level is set before login, so the client sees the player at VIP level 1
                    // from the start.
                    player.UserData["vip_level"] = 1;
                }
                PlayerHost host = GameBoot.Start(url);
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/vipCollider"), host.Show());
                Assert.Contains("IAP_Main/vipPage_Obj/1/nowPrice_Obj/Value_Text  \"100\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/IAP_Main/vipPage_Obj/1/buy_Obj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());

                Assert.True((bool)player.State["vip/bought"]["1"]);
                // Free quartz is expected to fall from 300 by the pack price of 100 shown above,
                // leaving 200.
                Assert.Equal(300 - 100, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                // The bought level-1 pack's button is off, and so is level 2's because that level
                // is not reached.
                Assert.Contains("IAP_Main/vipPage_Obj/1/buy_Obj  button (off)", host.Show());
                Assert.Contains("IAP_Main/vipPage_Obj/2/buy_Obj  button (off)", host.Show());
                // The Click result is not asserted because the button is off. The asserts that
                // follow confirm nothing was bought and no quartz was taken.
                host.Click("MainCamera/Canvas/IAP_Main/vipPage_Obj/2/buy_Obj");
                Assert.Null(player.State["vip/bought"]["2"]);
                Assert.Equal(300 - 100, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
