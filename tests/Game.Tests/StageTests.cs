// The player enters the first main stage from the lobby: stage map -> stage 1-1 -> confirm -> supporter -> the battle
// scene and its panel; the party wins the fight over game time, the server records the victory, and the win and finish
// pop-ups lead back to the stage map, which shows stage 1-1 cleared.
using System;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StageTests
    {
        [Fact]
        public void TheFirstStageIsEnteredFromTheStageMapWonAndShownClearedOnTheMap()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "stage-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                // The chapter title is already shown while the chapter tip still covers the map.
                Assert.Contains("Stage_Main/chapterText  \"Chapter 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Stage_Main/main_0101"), host.Show());
                Assert.Contains("Popup_EnterStageConfirm/stageNameLabel  \"Stage 1-1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/enterStageBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectedFriendSupport/90001"), host.Show());
                // Two seconds of game time let the battle scene load before its state is checked.
                host.Wait(2f);

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // The stage's 6 AP is taken on entry, before the fight: a new player's 60 drops to
                // 54.
                Assert.Equal(60 - 6, (int)player.UserData["ap"]);
                Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
                Assert.NotNull(GameBoot.Find<Gameplay_Main>());
                Assert.Equal("main_0101", ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CurrentStageID);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));

                // The fight plays out over 30 seconds of game time, after which the manager's
                // state must be Clear.
                host.Wait(30f);
                Assert.Equal(GameplayManager.State.Clear, ElneRo.MonoBehaviourSingleton<GameplayManager>.Instance.GameState);
                Assert.True(host.Click("MainCamera/Canvas/Popup_BattleWin/continueObj"), host.Show());
                host.Wait(5f);
                // The finish pop-up shows the stage's 100 gold only after the win pop-up is
                // continued and five seconds pass.
                Assert.Contains("Popup_StageFinish/goldText  \"+100\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
                host.Wait(5f);

                Newtonsoft.Json.Linq.JToken area = player.State["player/stage"]["stage_data"]["1"]["stage"];
                Assert.True((bool)area["main_0101"]["is_finished"]);
                // Clearing 1-1 makes an entry for stage 1-2 appear in the server's area 1 data.
                Assert.NotNull(area["main_0102"]);
                // Continuing from the finish pop-up leaves the battle scene for Menu.
                Assert.Equal("Menu", SceneManager.GetActiveScene().name);
                // The bottom bar counts all three of the stage's stars as earned.
                Assert.Contains("Stage_Bottom/conditionStarText  \"3/3\"", host.Show());
                // Only the active slot named main_0101 is taken, since the map may hold more than
                // one object with that name.
                Stage_OneSlot cleared = UnityEngine.Object.FindObjectsOfType<Stage_OneSlot>().First(s => s.name == "main_0101" && s.gameObject.activeInHierarchy);
                // Once cleared, the slot hides its hint and lights its first star with the shared
                // light-star sprite.
                Assert.False(cleared.hintImageObj.activeSelf);
                Assert.Equal(CONST.LIGHT_STAR_SPRITE_NAME, cleared.starImageArray[0].sprite.name);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
