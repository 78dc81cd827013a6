// In the arena the report button opens the fight reports the server keeps: a fight another player started against
// this one and lost is listed with that player's name and power, a win for this player and the rank it left.
using System;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class ArenaReportTests
    {
        [Fact]
        public void TheReportButtonListsTheKeptFightFromThePlayersSide()
        {
            string id = Guid.NewGuid().ToString("N");
            Assert.NotNull(GameBoot.ServerUrl);
            GameServer.Player other = GameServer.Players.Create("S1", "arenareport-test-other-" + id);
            try
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "arenareport-test-" + id);
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player self = GameServer.Players.Find("S1", "arenareport-test-" + id);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/Mission_Main/2/confirm_Btn"), host.Show());
                host.Wait(3f);
                // The other player challenged this one and lost: the server kept the fight for both.
                JObject report = new JObject();
                report["attacker"] = other.Uid;
                report["defender"] = self.Uid;
                report["attacker_power"] = 1234;
                report["defender_power"] = 5678;
                report["attacker_win"] = false;
                report["attacker_rank"] = 9;
                report["defender_rank"] = 7;
                ((JArray)self.State["arena"]["report"]).Add(report);

                Assert.True(host.Click("MainCamera/Canvas/Arena_Main/arenaReportObj"), host.Show());
                host.Wait(2f);
                string shown = host.Show();
                string row = "Popup_ArenaReport/" + other.Uid + "/";
                Assert.Contains(row + "PlayerName/Text  \"Player" + other.Uid + "\"", shown);
                Assert.Contains(row + "Power/Value_Text  \"1234\"", shown);
                Assert.Contains(row + "Rank/Value_Text  \"7\"", shown);
                Assert.Contains(row + "Result/Text  \"" + ElneRo.Localization.GetString("025000011") + "\"", shown);
                Assert.True(UnityEngine.EngineHost.Errors.Count == 0, string.Join("\n", UnityEngine.EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
