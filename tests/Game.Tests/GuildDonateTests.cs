// A guild member invests in a building of the guild island: guild button -> the island -> the building -> invest ->
// confirm. The server keeps the building's exp, the day's fund count and the member's guild coin.
using System;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The guild is founded directly on the server before the boot, so the game starts as a member
    /// and only the island's investment flow is driven.
    /// </summary>
    public class GuildDonateTests
    {
        [Fact]
        public void ABuildingInvestedInFromTheIslandGainsExpAndPaysGuildCoin()
        {
            string platformId = "guilddonate-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                // The name ends with the id's last four hex characters, so guilds from earlier
                // runs on the same server are unlikely to share it.
                string name = "Fund" + platformId.Substring(platformId.Length - 4);
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                // Found makes the guild on the server with this player as its founder, ahead of
                // any login by the game.
                GameServer.Corps corps = GameServer.Guild.Found(player, name, "1", 1);
                // The guild coin is read after founding, so the +20 below is measured from
                // whatever founding left.
                int guildGold = (int)player.UserData["guild_gold"];

                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                // The long wait lets the island load before its buildings are clicked.
                host.Wait(8f);
                // the building menu shows only for a building chosen
                Assert.DoesNotContain("GuildIsland_Main/menu_with_enter", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/Guild_Dining"), host.Show());
                host.Wait(2f);
                // 0/30: the dining building starts with no exp.
                Assert.Contains("GuildIsland_Main/menu_with_enter/menu_invest_bar/InvestmentBar_Text  \"0/30\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/menu_with_enter/menu_invest_btn"), host.Show());
                // There is no wait before the server checks; they count on the request having
                // taken effect by the time Click returns.
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildIslandInvestment/confirm_btn"), host.Show());

                // The investment's 10 exp goes to the chosen building only; Guild_Cloth staying at
                // 0 shows it is not spread.
                Assert.Equal(10, (int)corps.Buildings["Guild_Dining"]["exp"]);
                Assert.Equal(0, (int)corps.Buildings["Guild_Cloth"]["exp"]);
                // TimesToday counts the day's investments, so this one makes 1.
                Assert.Equal(1, GameServer.GuildDonate.TimesToday(player));
                Assert.Equal(guildGold + 20, (int)player.UserData["guild_gold"]);
                // The bar redraws to 10/30 while the building stays chosen.
                Assert.Contains("GuildIsland_Main/menu_with_enter/menu_invest_bar/InvestmentBar_Text  \"10/30\"", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
