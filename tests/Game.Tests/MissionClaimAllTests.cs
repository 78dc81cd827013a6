// The player claims every done daily mission at once from the lobby: missions -> claim-all -> each done mission's
// reward obtained and shown claimed; a mission under way stays as it was.
using System;
using ElneRo;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Claim-all is driven through the UI against missions the test plants in the server-side
    /// record.
    /// </summary>
    public class MissionClaimAllTests
    {
        [Fact]
        public void ClaimAllGivesEveryDoneDailyMissionsRewardAndLeavesTheUnfinishedOne()
        {
            // A new platform id per run makes the server create a fresh player. The finally block
            // clears it.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "mission-claim-all-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // Looks up the server's own record for this player on server "S1". Changes written
                // to it are what the client then fetches.
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Daily missions sit under refresh_type "1". The assertions show how status works:
                // 1 is done but not claimed, and it becomes 3 once claimed. m_4, with status 2,
                // stays unchanged.
                JObject daily = (JObject)player.State["mission/list"]["refresh_type"]["1"]["mission_data"];
                daily["m_1"] = JObject.Parse("{ \"mission_value\": 1, \"status\": 1 }");
                daily["m_2"] = JObject.Parse("{ \"mission_value\": 3, \"status\": 1 }");
                daily["m_4"] = JObject.Parse("{ \"mission_value\": 0, \"status\": 2 }");
                int gold = (int)player.UserData["gold"];
                // The player may not own item 10002 yet; a missing entry counts as 0.
                int potions = (int?)player.State["player/item"]["item_data"]["10002"] ?? 0;

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/Mission_Main/oneKeyGetMission_Btn"), host.Show());
                // Leaves time for the claim request and the obtain pop-up.
                host.Wait(5f);

                // Together, the two done missions give 500 gold and two of item 10002.
                Assert.Equal(gold + 500, (int)player.UserData["gold"]);
                Assert.Equal(potions + 2, (int)player.State["player/item"]["item_data"]["10002"]);
                Assert.Equal(3, (int)daily["m_1"]["status"]);
                Assert.Equal(3, (int)daily["m_2"]["status"]);
                Assert.Equal(2, (int)daily["m_4"]["status"]);
                string show = host.Show();
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/1/countText  \"500\"", show);
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/10002/countText  \"2\"", show);
                // The label a claimed row shows, taken from localization so the check follows the
                // text table.
                string claimed = "/confirm_Btn/confirm_Text  \"" + Localization.GetString("019000053") + "\"";
                // Rows 0 and 1 (m_1, m_2) show claimed; row 2, the mission under way, must not.
                Assert.Contains("Mission_Main/0" + claimed, show);
                Assert.Contains("Mission_Main/1" + claimed, show);
                Assert.DoesNotContain("Mission_Main/2" + claimed, show);
                // No engine errors may have been logged during the run.
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                // Clearing the variable keeps later tests in the same process from logging in as
                // this player.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
