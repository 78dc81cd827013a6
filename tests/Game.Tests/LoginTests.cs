// From the title to the lobby, booted as the Player does against the game server stand-in.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets a fresh platform id from the
    /// constructor, and Dispose clears it.
    /// </summary>
    public class LoginTests : IDisposable
    {
        const string PlatformIdVariable = "GAME_PLATFORM_ID";

        public LoginTests()
        {
            Environment.SetEnvironmentVariable(PlatformIdVariable, "login-test-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(PlatformIdVariable, null);
        }

        /// <summary>
        /// The id is read from the environment each time, so it is always the one the constructor
        /// set for the current test.
        /// </summary>
        static string PlatformId
        {
            get { return Environment.GetEnvironmentVariable(PlatformIdVariable); }
        }

        static GameObject PathOf(PlayerHost host, string objectName)
        {
            // This finds the first shown line whose path, the text before the two-space separator,
            // ends in /objectName, and then resolves that path with host.Find.
            string line = host.Show().Split('\n').FirstOrDefault(l => l.Split("  ")[0].EndsWith("/" + objectName));
            Assert.True(line != null, objectName + " is not shown:\n" + host.Show());
            return host.Find(line.Split("  ")[0]);
        }

        /// <summary>
        /// The click goes straight to the engine with an object already in hand, and the wait for
        /// SettleSeconds lets the screen react before the next check.
        /// </summary>
        static void ClickObject(PlayerHost host, GameObject go)
        {
            Assert.NotNull(go);
            EngineHost.Click(go);
            host.Wait(PlayerHost.SettleSeconds);
        }

        static void AssertLobbyShows(PlayerHost host, GameLobby_Top top, GameServer.Player player)
        {
            JObject user = player.UserData;
            string nickname = (string)user["nickname"]["str"];
            Assert.Equal(nickname, top.name_Text.text);
            Assert.Equal(((int)user["level"]).ToString(), top.lv_Text.text);
            // N0 adds group separators, so 1234 becomes "1,234".
            Assert.Equal(((int)user["gold"]).ToString("N0"), top.gold_Text.text);
            // The quartz shown is the sum of every quartz_data value; for example, 300 free and 0
            // paid give 300.
            int quartz = ((JObject)player.State["player/query_quartz"]["quartz_data"]).Properties().Sum(p => (int)p.Value);
            Assert.Equal(quartz.ToString("N0"), top.diamond_Text.text);
            // Stamina text holds the AP, the closing color tag, then " / " and the AP maximum.
            Assert.Contains(((int)user["ap"]).ToString("N0") + "</color> / " + ((int)user["ap_max"]).ToString("N0"), top.stamina_Text.text);
            Assert.Contains("\"" + nickname + "\"", host.Show());
            Assert.NotNull(GameBoot.Find<GameLobby_Main>());
            Assert.NotNull(GameBoot.Find<GameLobby_Bottom>());
        }

        [Fact]
        public void NewPlatformIdGetsAPlayerMadeAndReachesTheLobby()
        {
            PlayerHost host = GameBoot.Start();
            Assert.Contains("\"Aurora\"", host.Show());
            // No player exists for this id before login, so the check after login proves the login
            // made one.
            Assert.Null(GameServer.Players.Find("S1", PlatformId));

            GameLobby_Top top = GameBoot.EnterLobby(host);

            GameServer.Player player = GameServer.Players.Find("S1", PlatformId);
            Assert.NotNull(player);
            AssertLobbyShows(host, top, player);
        }

        [Fact]
        public void KnownPlatformIdLogsStraightIntoItsPlayer()
        {
            // The URL is read first and passed to Start, so the game boots against this same
            // server.
            string url = GameBoot.ServerUrl;
            GameServer.Player player;
            // Creating and editing the player under the server's lock keeps those writes from
            // interleaving with the server's own work.
            lock (GameServer.Server.Lock)
            {
                player = GameServer.Players.Create("S1", PlatformId);
                player.UserData["gold"] = 1234;
                player.UserData["level"] = 7;
            }
            // The player count is taken before login, so the test can check afterwards that
            // logging in created no new player.
            int players = GameServer.Players.All.Count();

            PlayerHost host = GameBoot.Start(url);
            // the server list shows the player's level on S1 only
            Assert.True(host.Click("MainCamera/Canvas/Title_Main/server_btn"), host.Show());
            Assert.Contains("Popup_ChoiceServer/S1/player_info_obj/player_level_text  \"7\"", host.Show());
            Assert.DoesNotContain("S2/player_info_obj", host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_ChoiceServer/closeBtn"), host.Show());
            GameLobby_Top top = GameBoot.EnterLobby(host);

            // An unchanged count means the login reused the existing player.
            Assert.Equal(players, GameServer.Players.All.Count());
            AssertLobbyShows(host, top, player);
            Assert.Equal("1,234", top.gold_Text.text);
        }

        [Fact]
        public void TheChosenServerIsTheOneLoggedInto()
        {
            PlayerHost host = GameBoot.Start();
            Title_Main title = GameBoot.Find<Title_Main>();
            ClickObject(host, title.server_btn);

            Popup_ChoiceServer choice = GameBoot.Find<Popup_ChoiceServer>();
            Assert.True(choice != null, "no server list:\n" + host.Show());
            Assert.Contains("\"Borealis\"", host.Show());
            // S2 is picked by the shown line whose path ends in /S2.
            ClickObject(host, PathOf(host, "S2"));

            Assert.Equal("S2", title.serverNum_Text.text);
            Assert.Equal("Borealis", title.serverName_Text.text);
            GameLobby_Top top = GameBoot.EnterLobby(host);
            // No S1 player exists afterwards, so the login went to S2 only.
            Assert.Null(GameServer.Players.Find("S1", PlatformId));
            AssertLobbyShows(host, top, GameServer.Players.Find("S2", PlatformId));
        }

        [Fact]
        public void AServerThatDoesNotAnswerShowsTheErrorMessage()
        {
            // Port 0 makes the OS choose a free port. Stopping the listener leaves nothing
            // listening there, so the game's requests get no answer.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            PlayerHost host = GameBoot.Start("http://127.0.0.1:" + port + "/");
            // The wait gives the failed request time to bring up its message.
            host.Wait(2f);

            Popup_CommonMessage message = GameBoot.Find<Popup_CommonMessage>();
            Assert.True(message != null, "no error message:\n" + host.Show());
            // The message carries the network error code in parentheses.
            Assert.Contains("(" + GameAPI.ERROR_CODE_NETWORK_NOT_REACHABLE + ")", message.message_Text.text);
            Assert.True(message.left_Button.activeSelf && message.right_Button.activeSelf);
            // No lobby top bar exists, so the failed boot did not get past the title.
            Assert.Null(GameBoot.Find<GameLobby_Top>());
        }
    }
}
