// The player claims a done mission from the lobby: missions -> the done mission's claim button -> its reward obtained;
// an unfinished stage mission's Go reaches the stage map.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives the mission screen from the lobby against a new player's default missions.
    /// </summary>
    public class MissionTests
    {
        [Fact]
        public void ClaimingTheDoneMissionGivesItsRewardAndShowsItClaimed()
        {
            // A unique platform id gives a fresh player, so the first mission starts done and
            // unclaimed.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "mission-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Gold is read before claiming, so the check at 199 measures only this reward.
                int gold = (int)player.UserData["gold"];

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
                host.Wait(2f);
                // Row 0 is the default "Clear a stage" mission; its reward item 1 shows a count of
                // 500.
                Assert.Contains("Mission_Main/0/title_Text  \"Clear a stage\"", host.Show());
                Assert.Contains("Mission_Main/0/1/countText  \"500\"", host.Show());
                // On a done mission the confirm button claims it.
                Assert.True(host.Click("MainCamera/Canvas/Mission_Main/0/confirm_Btn"), host.Show());
                // Waits for the claim request and the obtain pop-up.
                host.Wait(5f);

                Assert.Equal(gold + 500, (int)player.UserData["gold"]);
                // Status 3 marks the mission claimed in the server record.
                Assert.Equal(3, (int)player.State["mission/list"]["refresh_type"]["1"]["mission_data"]["m_1"]["status"]);
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/1/countText  \"500\"", host.Show());
                // After claiming, the row's button label switches to the localized claimed text.
                Assert.Contains("Mission_Main/0/confirm_Btn/confirm_Text  \"" + Localization.GetString("019000053") + "\"", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        /// <summary>
        /// For an unfinished mission the same confirm button acts as Go and navigates instead of
        /// claiming.
        /// </summary>
        [Fact]
        public void AStageMissionsGoReachesTheStageMap()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "mission-go-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
                host.Wait(2f);
                // Row 1, "Clear 3 stages", is not done for a new player, so its button leads to
                // the stages.
                Assert.Contains("Mission_Main/1/title_Text  \"Clear 3 stages\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mission_Main/1/confirm_Btn"), host.Show());
                host.Wait(2f);

                // The stage map is open with main_0101 clickable.
                Assert.Contains("MainCamera/Canvas/Stage_Main/main_0101  click", host.Show());
                // The mission screen has closed, and no buy-AP pop-up appeared on the way.
                Assert.DoesNotContain("Mission_Main", host.Show());
                Assert.DoesNotContain("Popup_BuyAp", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
