// A player who has cleared up to stage 2-1 fights stage 2-2, whose enemies are far stronger than a new party: the
// party falls, Popup_BattleLose shows, and its unit training button leads back to the menu's Forging screen for the
// party's first unit.
using System;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BattleLoseTests
    {
        [Fact]
        public void TheStrongStageIsLostAndTheLosePopupLeadsToForging()
        {
            // A new GUID per run gives this player its own platform id, which is read back below
            // to find the player on the server. The finally block clears it so no later test
            // inherits it.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "lose-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // stage_data is the server's live state for this player, so the edits land before
                // the stage screen is opened, and the is_finished check after the fight reads this
                // same object.
                JObject stages = (JObject)player.State["player/stage"]["stage_data"];
                string cleared = "{\"is_finished\": true, \"evaluate\": [1, 1, 1], \"max_score\": 0, \"sss_reward\": false, \"sweep_count\": 0, \"charge_sweep_count\": 0}";
                foreach (string stage in new[] { "main_0101", "main_0102", "main_0103", "main_0201" })
                    stages["1"]["stage"][stage] = JObject.Parse(cleared);
                // Tracing the Replace calls: is_finished becomes false and evaluate becomes 0, 0,
                // 0. "true" appears only in is_finished, so nothing else changes.
                stages["1"]["stage"]["main_0202"] = JObject.Parse(cleared.Replace("true", "false").Replace("1, 1, 1", "0, 0, 0"));

                // Each Click returns whether the path was found and clicked. Show() is the failure
                // message, so a missing button dumps the current screen.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                // Not asserted: the run continues whether or not the chapter tip is up.
                host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj");
                Assert.True(host.Click("MainCamera/Canvas/Stage_Main/main_0202"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/enterStageBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectedFriendSupport/90001"), host.Show());
                // Forty seconds for the party to fall; the checks below need the battle over by
                // then.
                host.Wait(40f);

                Assert.Equal(GameplayManager.State.End, ElneRo.MonoBehaviourSingleton<GameplayManager>.Instance.GameState);
                Assert.False((bool)stages["1"]["stage"]["main_0202"]["is_finished"]);
                Assert.Contains("Popup_BattleLose/charStrengtheningBtnText  \"Train units\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_BattleLose/charStrengtheningBtnObj"), host.Show());
                host.Wait(3f);
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
                Forging_Main forging = GameBoot.Find<Forging_Main>();
                Assert.True(forging != null, host.Show());
                Assert.Equal("1001", forging.char_id);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
