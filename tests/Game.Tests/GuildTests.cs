// The player without a guild joins one from the lobby: guild button -> guild list -> the guild -> join -> the guild island.
// A member of a guild that holds a castle receives its treasure from the island once a day.
// A member opens the leaderboard from the rank button of the guild lobby's own guild view.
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
                // The guild name takes the last four hex digits of the GUID so this run's guild is
                // told apart from others in the list.
                string name = "Wing" + platformId.Substring(platformId.Length - 4);
                GameServer.Player master = GameServer.Players.Create("S1", "guild-master-" + platformId);
                // A second account founds the guild, so the test player joins as an ordinary
                // member.
                GameServer.Corps corps = GameServer.Guild.Found(master, name, "1", 1);

                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                Assert.Contains("\"" + name + "\"", host.Show());
                // The screen dump has one "path  \"text\"" line per element. The row's path is the
                // part of the line whose name text matches, cut before "/name_text". First throws
                // if no such row is shown.
                string row = host.Show().Split('\n').First(l => l.EndsWith("/name_text  \"" + name + "\"")).Split("/name_text")[0];
                Assert.True(host.Click(row), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/guild_view/join_btn"), host.Show());
                // Joining asks for confirmation in the common message popup, accepted with its
                // middle button.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                // Joining loads the guild island, so the test waits for it before reading its
                // title.
                host.Wait(8f);
                Assert.Contains("GuildIsland_Main/guild_title_text  \"" + name + "\"", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", platformId);
                // Both the server's member list and the player's stored guild name must show the
                // join.
                Assert.Contains(player, corps.Members);
                Assert.Equal(name, (string)player.UserData["guild_name"]);

                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/back_btn"), host.Show());
                // As a member, the guild button goes straight to the island, and the guild list
                // popup no longer opens.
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

        // From the lobby to the island of the free guild of that name, joined from the guild list.
        internal static void Join(PlayerHost host, string name)
        {
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
            // Same row lookup as in the join test. An unknown name makes First throw rather than
            // click anything.
            string row = host.Show().Split('\n').First(l => l.EndsWith("/name_text  \"" + name + "\"")).Split("/name_text")[0];
            Assert.True(host.Click(row), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/guild_view/join_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
            host.Wait(8f);
            Assert.Contains("GuildIsland_Main/guild_title_text  \"" + name + "\"", host.Show());
        }

        [Fact]
        public void TheCastleTreasureOfAGuildHoldingACastleIsReceivedOnceADay()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guildgift-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Join(host, "Sunrise");      // holds two castles (Data/Others/guilds.json)
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Guild gold is read after joining so the treasure is measured against it.
                int coins = (int)player.UserData["guild_gold"];

                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/guild_gift"), host.Show());
                host.Wait(2f);
                // The obtain popup's slot 5 shows 50, matching the 50 guild gold the server adds.
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/5/countText  \"50\"", host.Show());
                Assert.Equal(coins + 50, (int)player.UserData["guild_gold"]);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());

                // the toast lasts 1 s: clicked without the Player's settling time
                Assert.True(UnityEngine.EngineHost.Click(GameBoot.Find<GuildIsland_Main>().guild_gift));
                UnityEngine.EngineHost.RunFor(0.5f);
                Assert.Contains("Popup_ToastMessage/message_Text  \"" + ElneRo.Localization.GetString("024000141") + "\"", host.Show());
                // The second claim on the same day adds nothing, so guild gold is still the first
                // claim's total.
                Assert.Equal(coins + 50, (int)player.UserData["guild_gold"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TheRankButtonOfTheOwnGuildViewOpensTheLeaderboard()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guildrank-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Join(host, "Sunrise");

                // The island's castle opens the guild lobby, whose own-guild view holds the rank
                // button.
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guild_view/rank_btn"), host.Show());
                host.Wait(3f);
                Assert.Contains("MainCamera/Canvas/Leaderboard_Main/", host.Show());
                // The leaderboard replaces the guild lobby rather than opening over it.
                Assert.DoesNotContain("Popup_GuildLobby", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
