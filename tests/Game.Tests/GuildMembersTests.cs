// The guild's members are listed in the guild lobby: guild island -> castle -> member tab -> each member's name, level
// and position (the master first as position 1) from the server's guild.
using System;
using System.Linq;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Both players are made on the server and joined there, so the member tab is checked against
    /// the server's guild as it stands when the game boots.
    /// </summary>
    public class GuildMembersTests
    {
        [Fact]
        public void TheLobbysMemberTabListsTheServersMembersWithTheirLevelsAndPositions()
        {
            string platformId = "guildmembers-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                string name = "Band" + platformId.Substring(platformId.Length - 4);
                // The master gets an id derived from platformId, so it is never the booted player.
                GameServer.Player master = GameServer.Players.Create("S1", "guildmembers-master-" + platformId);
                string chief = "Chief" + platformId.Substring(platformId.Length - 4);
                // The nickname is an object holding the shown name in str with is_default false,
                // so the tab shows chief rather than a default name.
                master.UserData["nickname"] = new Newtonsoft.Json.Linq.JObject { ["is_default"] = false, ["str"] = chief, ["sn_id"] = "" };
                // 37 is the level the master's row must show.
                master.UserData["level"] = 37;
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                string hand = "Hand" + platformId.Substring(platformId.Length - 4);
                player.UserData["nickname"] = new Newtonsoft.Json.Linq.JObject { ["is_default"] = false, ["str"] = hand, ["sn_id"] = "" };
                // Founding makes the master the guild's master, listed with the first position
                // text below.
                GameServer.Corps corps = GameServer.Guild.Found(master, name, "1", 1);
                // The player is made a member by adding it to Members and setting guild_name, the
                // two things GuildTests checks after a real join.
                corps.Members.Add(player);
                player.UserData["guild_name"] = name;

                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                host.Wait(8f);
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/memberListTab_btn"), host.Show());

                // Show gives one line per object, path then quoted text, so the rows are found
                // line by line.
                string[] lines = host.Show().Split('\n');
                // The row's prefix is the path before /name_text on the chief's line; its
                // level_text and position_text lines share that prefix.
                string row = lines.First(l => l.EndsWith("/name_text  \"" + chief + "\"")).Split("/name_text")[0];
                Assert.Contains(row + "/level_text  \"37\"", lines);
                Assert.Contains(row + "/position_text  \"" + Localization.GetString("024000101") + "\"", lines);
                string own = lines.First(l => l.EndsWith("/name_text  \"" + hand + "\"")).Split("/name_text")[0];
                // The two names must sit on different rows.
                Assert.NotEqual(row, own);
                // The booted player's row shows a different localized position text.
                Assert.Contains(own + "/position_text  \"" + Localization.GetString("024000094") + "\"", lines);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
