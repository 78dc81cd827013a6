// The player enters the first main stage from the lobby: stage map -> stage 1-1 -> confirm -> supporter -> the battle
// scene and its panel.
using System;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StageTests
    {
        [Fact]
        public void TheFirstStageIsEnteredFromTheStageMapAndTheServerTakesItsAp()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "stage-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                Assert.Contains("Stage_Main/chapterText  \"Chapter 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Stage_Main/main_0101"), host.Show());
                Assert.Contains("Popup_EnterStageConfirm/stageNameLabel  \"Stage 1-1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/enterStageBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectedFriendSupport/90001"), host.Show());
                host.Wait(2f);

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(60 - 6, (int)player.UserData["ap"]);
                Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
                Assert.NotNull(GameBoot.Find<Gameplay_Main>());
                Assert.Equal("main_0101", ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CurrentStageID);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
