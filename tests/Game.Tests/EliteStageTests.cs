// A new player's elite line: locked (its tap names Chapter 1) until stages 1-1 to 1-3 are won, then the elite chapter
// opens; Elite 1-1 is won (paid, Elite 1-2 opened) and swept twice, the day's three fights used up; entering is refused,
// the reset takes 30 quartz and gives the fights back, and once the VIP's one reset is used the reset is refused.
// A VIP 1 player (normal stages' ten-times sweep open) is refused an elite stage's multi-sweep until VIP 3, the first
// level with elite_sweep_3.
using System;
using ElneRo;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EliteStageTests
    {
        /// <summary>
        /// Path prefix of the stage-entry confirmation popup. The helpers and tests append its
        /// enter, sweep and reset button paths to it.
        /// </summary>
        const string Confirm = "MainCamera/Canvas/Popup_EnterStageConfirm/";

        // A click whose toast is read before it goes (a toast lasts 1 s, less than the Player's settling time).
        static string Toast(PlayerHost host, string path)
        {
            Assert.True(EngineHost.Click(host.Find(path)), host.Show());
            EngineHost.RunFor(0.5f);
            string shown = host.Show();
            host.Wait(2f);
            return shown;
        }

        /// <summary>
        /// Sweeps the confirmed stage once and closes the result popup, which returns to the
        /// confirmation popup so its remaining-fights counter can be read again. Each call uses one
        /// of the stage's daily fights.
        /// </summary>
        static void Sweep(PlayerHost host)
        {
            Assert.True(host.Click(Confirm + "sweepNode/sweepBtnNodeObj/sweepOnceBtnObj"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_StageSweepResult/close_btn"), host.Show());
        }

        [Fact]
        public void TheEliteLineOpensAfterChapterOneAndCountsItsFightsResetForQuartz()
        {
            // A fresh GUID-based platform ID makes GameBoot create a new account for this run. The
            // same ID is used to look the account up on the server.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "elite-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                const string elite = "MainCamera/Canvas/Stage_Bottom/rightBtnNodeObj/heavenAreaBtnObj";
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
                // Before chapter 1 is cleared, the elite button carries an active lock image.
                Assert.True(GameBoot.Find<Stage_Bottom>().heavenAreaBtnObj.transform.Find("Lock_Image").gameObject.activeSelf);
                // The refusal toast must quote the localized chapter name, whose fallback is
                // "Chapter 1".
                Assert.Contains("\"" + Localization.GetString("010000070", "Stage", "Chapter 1") + "\"", Toast(host, elite));

                foreach (string stage in new[] { "main_0101", "main_0102", "main_0103" })
                {
                    StageLevelUpTests.Fight(host, stage);
                    // The click is not asserted because the level-up popup only appears when the
                    // win raises the player's level.
                    host.Click("MainCamera/Canvas/Popup_PlayerLevelUp/ok_btn");
                    Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
                }
                // After main_0101 to main_0103 are won, the same button opens the elite chapter
                // instead of toasting.
                Assert.True(host.Click(elite), host.Show());
                Assert.False(GameBoot.Find<Stage_Bottom>().heavenAreaBtnObj.transform.Find("Lock_Image").gameObject.activeSelf);
                Assert.Contains("Stage_Main/chapterText  \"Elite Chapter 1\"", host.Show());
                // Gold is read before the elite win so the +500 reward can be checked against it
                // rather than against a fixed balance.
                long gold = (long)player.UserData["gold"];
                StageLevelUpTests.Fight(host, "elite_0101");
                Assert.Contains("Popup_StageFinish/goldText  \"+500\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
                // Elite stages sit under stage_data key "2". elite_0102 appearing there after the
                // win is how the test sees the next elite stage opened.
                Newtonsoft.Json.Linq.JToken eliteStages = player.State["player/stage"]["stage_data"]["2"]["stage"];
                Assert.Equal(gold + 500, (long)player.UserData["gold"]);
                Assert.NotNull(eliteStages["elite_0102"]);

                Assert.True(host.Click("MainCamera/Canvas/Stage_Main/elite_0101"), host.Show());
                // The win itself used one of the three daily fights: 3 - 1 = 2. The two sweeps
                // that follow bring it to 0.
                Assert.Contains("sweepRemainingTimesObj/Value_Text  \"2\"", host.Show());
                Sweep(host);
                Sweep(host);
                Assert.Contains("sweepRemainingTimesObj/Value_Text  \"0\"", host.Show());
                // With no fights left, entering is refused with the toast for key 015000067, and
                // no battle starts.
                Assert.Contains(Localization.GetString("015000067"), Toast(host, Confirm + "enterStageBtnObj"));
                Assert.True(host.Click(Confirm + "sweepNode/refreshSweepTimesBtnObj"), host.Show());
                // The reset asks for confirmation in the common message popup, and its right
                // button accepts.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                Assert.Contains("sweepRemainingTimesObj/Value_Text  \"3\"", host.Show());
                // Free quartz after the reset's 30-quartz charge. The same value is checked again
                // after the refused second reset to show nothing more was taken.
                Assert.Equal(270, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);

                Sweep(host);
                Sweep(host);
                Sweep(host);
                // The count is 3, not 6: the reset zeroed it, so only the three sweeps after it
                // are counted.
                Assert.Equal(3, (int)eliteStages["elite_0101"]["sweep_count"]);
                // The second reset on the same day is refused with the toast for key 015000066.
                Assert.Contains(Localization.GetString("015000066"), Toast(host, Confirm + "sweepNode/refreshSweepTimesBtnObj"));
                Assert.Equal(270, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                // Any engine error logged during the run fails the test, and the message lists the
                // errors.
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                // The ID is cleared even on failure so later tests don't reuse this account.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TheEliteMultiSweepWaitsForTheFirstVipLevelWithEliteSweepThree()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "elite-vip-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // The VIP level is written on the server before any screen is opened, so the
                // client reads it when the stage screens load.
                player.UserData["vip_level"] = 1;
                JObject stages = (JObject)player.State["player/stage"]["stage_data"];
                // One cleared-stage record: finished, three evaluations of 1 and zero sweeps.
                // Writing it for main_0101 to main_0103 and elite_0101 opens the elite line
                // without playing the battles.
                string cleared = "{\"is_finished\": true, \"evaluate\": [1, 1, 1], \"max_score\": 0, \"sss_reward\": false, \"sweep_count\": 0, \"charge_sweep_count\": 0}";
                foreach (string stage in new[] { "main_0101", "main_0102", "main_0103" })
                    stages["1"]["stage"][stage] = JObject.Parse(cleared);
                // Elite stages live under key "2", which is created here with elite_0101 as its
                // only stage.
                stages["2"] = JObject.Parse("{\"stage\": {\"elite_0101\": " + cleared + "}}");

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Stage_Bottom/rightBtnNodeObj/heavenAreaBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Stage_Main/elite_0101"), host.Show());
                // A gray Image tint marks the multi-sweep button as unavailable at VIP 1.
                Assert.Equal(Color.gray, GameBoot.Find<Popup_EnterStageConfirm>().sweepMultipleBtnObj.GetComponent<UnityEngine.UI.Image>("Image").color);
                // Tapping the gray button still gives a toast, the key 010000044 text formatted
                // with 3 and 3.
                Assert.Contains(Localization.GetString("010000044", 3, 3), Toast(host, Confirm + "sweepNode/sweepBtnNodeObj/sweepMultipleBtnObj"));
                // sweep_count stays 0, so the refused multi-sweep spent no fights.
                Assert.Equal(0, (int)stages["2"]["stage"]["elite_0101"]["sweep_count"]);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
