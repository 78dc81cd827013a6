// The player opens the leaderboard from the lobby: guild button -> a guild of the list -> ranking -> the top player's info,
// and asks that player to be friends from there (the friend list loaded at login).
using System;
using System.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class LeaderboardTests
    {
        [Fact]
        public void PlayersAreRankedByLevelThenByPowerAndARankedPlayersInfoOpens()
        {
            string platformId = "rank-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                // The last four characters of the GUID tag every name and the guild, which keeps
                // this run's entries apart from those of other runs on the same server.
                string tag = platformId.Substring(platformId.Length - 4);
                // The two orders differ on purpose. By level it is player 1 (99), then 2 (98),
                // then 0 (97). By power it is 0 (90000), then 2 (80000), then 1 (70000).
                int[] levels = { 97, 99, 98 };
                int[] powers = { 90000, 70000, 80000 };
                string[] names = new string[levels.Length];
                GameServer.Player[] players = new GameServer.Player[levels.Length];
                for (int i = 0; i < levels.Length; i++)
                {
                    players[i] = GameServer.Players.Create("S1", "rank-other-" + i + "-" + platformId);
                    names[i] = "Rank" + i + tag;
                    players[i].UserData["nickname"]["str"] = names[i];
                    players[i].UserData["level"] = levels[i];
                    // Power is set on unit 1001 in each player's unit_data.
                    players[i].State["player/unit"]["unit_data"]["1001"]["power"] = powers[i];
                }
                // Only players[0] founds the guild, so opening that guild's ranking covers all
                // three players.
                GameServer.Corps corps = GameServer.Guild.Found(players[0], "Hall" + tag, "1", 1);

                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                // The row index is the guild's position among S1's guilds in GameServer.Guild.All;
                // the click relies on the list showing them in that order.
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/allListView_obj/allGuildList_scrollView/Root/" + GameServer.Guild.All.Where(c => c.ServerNumber == "S1").ToList().IndexOf(corps)), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/guild_view/rank_btn"), host.Show());
                host.Wait(3f);

                string shown = host.Show();
                Assert.Contains("Leaderboard_Main/no1name_Text  \"" + names[1] + "\"", shown);
                // The first tab ranks by level, so the expected order is 1, 2, 0.
                AssertOrder(shown, names[1], names[2], names[0]);

                // tab_obj[2] switches to the order by power, so the expected order is 0, 2, 1.
                Assert.True(host.Click("MainCamera/Canvas/Leaderboard_Main/tab_obj[2]"), host.Show());
                AssertOrder(host.Show(), names[0], names[2], names[1]);

                // The unsuffixed clone path is expected to be the top row, players[0] on this tab,
                // and the name check that follows confirms it.
                Assert.True(host.Click("MainCamera/Canvas/Leaderboard_Main/ranking_obj(Clone)"), host.Show());
                shown = host.Show();
                Assert.Contains("Popup_LeaderboardPlayerInfo/name_Text  \"" + names[0] + "\"", shown);
                Assert.Contains("Popup_LeaderboardPlayerInfo/level_Text", shown);
                Assert.True(host.Click("MainCamera/Canvas/Popup_LeaderboardPlayerInfo/addFriend_Obj"), host.Show());
                Assert.Contains("Popup_CommonMessage/message_Text  \"Your friend request was sent.\"", host.Show());
                // The request is stored in players[0]'s agree list under the logged-in player's
                // Uid.
                Assert.NotNull(players[0].State["friend/agree_list"]["friend_list_data"][GameServer.Players.Find("S1", platformId).Uid]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        // The ranking slots show these names first, in this order.
        static void AssertOrder(string shown, params string[] names)
        {
            // Slots are the shown name-text lines of the ranking rows, in shown order. Only the
            // leading slots are compared, so rows after the given names are ignored.
            string[] slots = shown.Split('\n').Where(l => l.Contains("Leaderboard_Main/ranking_obj(Clone)/name_Obj/name_Text")).ToArray();
            Assert.True(slots.Length >= names.Length, shown);
            for (int i = 0; i < names.Length; i++)
                Assert.Contains("\"" + names[i] + "\"", slots[i]);
        }
    }
}
