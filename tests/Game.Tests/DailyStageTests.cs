// A new player opens the endless abyss from the lobby's challenge menu: the server serves today's weekday area, its
// stage, which offers no sweep, is fought and won, kept cleared by the server, and a second entry is refused.
using System;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// One fact on a fresh account. The platform id gets a new GUID, and the same environment value
    /// is read back for the server lookup, so the screen checks and the server checks concern one
    /// player.
    /// </summary>
    public class DailyStageTests
    {
        [Fact]
        public void TodaysAbyssStageIsFoughtClearedAndNotEnteredAgain()
        {
            // The variable is process-wide, so the finally block resets it to null even when an
            // assertion throws.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "daily-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // Monday maps to 31 and Sunday to 37. On a Wednesday (DayOfWeek 3), (3 + 6) % 7 =
                // 2 gives "33"; on a Sunday (0), 6 gives "37". The weekday is taken in UTC.
                string today = (31 + ((int)DateTime.UtcNow.DayOfWeek + 6) % 7).ToString();
                // host.Show() is the assertion message, so a click that returns false reports the
                // screen as it was then.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/improve_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/ImproveMenu/endless_abyss_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/DailyStage_Main/abyss_" + today), host.Show());
                Assert.DoesNotContain("sweepOnceBtnObj", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/enterStageBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectedFriendSupport/90001"), host.Show());
                // The battle runs for 40 s before its win pop-up is tapped; the continue click
                // fails if the fight has not ended by then.
                host.Wait(40f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_BattleWin/continueObj"), host.Show());
                host.Wait(8f);
                Assert.Contains("Popup_StageFinish/goldText  \"+300\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
                host.Wait(5f);

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // deep_id holds the area id as a string, so it is compared with the same
                // "31".."37" text.
                Assert.Equal(today, (string)player.State["player/stage"]["deep_id"]);
                Assert.True((bool)player.State["player/stage"]["stage_data"][today]["stage"]["abyss_" + today]["is_finished"]);
                // On the second entry the confirm tap leaves the scene at Menu and opens no
                // friend-support pop-up, which is how the refusal shows.
                Assert.True(host.Click("MainCamera/Canvas/DailyStage_Main/abyss_" + today), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/enterStageBtnObj"), host.Show());
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
                Assert.DoesNotContain("Popup_SelectedFriendSupport/90001", host.Show());
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
