// The player without a guild joins one from the lobby: guild button -> guild list -> the guild -> join -> the guild island.
using System;
using System.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class GuildTests
    {
        [Fact]
        public void AGuildJoinedFromTheListIsKeptByTheServerAndTheGuildButtonLeadsToIt()
        {
            string platformId = "guild-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                string name = "Wing" + platformId.Substring(platformId.Length - 4);
                GameServer.Player master = GameServer.Players.Create("S1", "guild-master-" + platformId);
                GameServer.Corps corps = GameServer.Guild.Found(master, name, "1", 1);

                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                Assert.Contains("\"" + name + "\"", host.Show());
                string row = host.Show().Split('\n').First(l => l.EndsWith("/name_text  \"" + name + "\"")).Split("/name_text")[0];
                Assert.True(host.Click(row), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/guild_view/join_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                host.Wait(8f);
                Assert.Contains("GuildIsland_Main/guild_title_text  \"" + name + "\"", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", platformId);
                Assert.Contains(player, corps.Members);
                Assert.Equal(name, (string)player.UserData["guild_name"]);

                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/back_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                host.Wait(8f);
                Assert.Contains("GuildIsland_Main/guild_title_text  \"" + name + "\"", host.Show());
                Assert.DoesNotContain("Popup_ALLGuildList", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
