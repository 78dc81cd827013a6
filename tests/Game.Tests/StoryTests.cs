// The first main stage's story plays on the stage map from the lobby: after the chapter tip its lines type out over
// game time, a touch skips to the end, the server keeps the story as seen and pays its reward, and the map goes on; on
// the next start, even on another phone, it is not played again.
// The story met on the map once chapter 1 is won (stage 2-1 opens) asks which way to go: the server keeps the route
// taken for the stage last entered, and the route's line follows.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StoryTests
    {
        [Fact]
        public void TheFirstStagesStoryTypesOutIsSkippedByATouchAndIsKeptAsSeen()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "story-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                int stones = (int?)player.State["player/item"]["item_data"]["10001"] ?? 0;

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
                Assert.Contains("EventManager/Event_Title(Clone)/Single/Text  \"Our jou\"", host.Show());
                Assert.True(ElneRo.MonoBehaviourSingleton<EventManager>.Instance.IsPlaying);
                host.Wait(5f);
                Assert.Contains("EventManager/Event_Title(Clone)/Single/Text  \"Stay", host.Show());
                Assert.Empty(player.State["story/list"]["story_id"]);

                Assert.True(host.Click("EventManager/Event_Title(Clone)/Touch_Obj"), host.Show());
                Assert.False(ElneRo.MonoBehaviourSingleton<EventManager>.Instance.IsPlaying);
                Assert.DoesNotContain("Event_Title", host.Show());
                Assert.Equal("1", (string)player.State["story/list"]["story_id"][0]);
                Assert.Equal(stones + 1, (int)player.State["player/item"]["item_data"]["10001"]);

                Assert.True(host.Click("MainCamera/Canvas/Stage_Main/main_0101"), host.Show());
                Assert.Contains("Popup_EnterStageConfirm/stageNameLabel  \"Stage 1-1\"", host.Show());
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));

                // Started again on another phone: the stories seen come back from the server at login.
                host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj");
                Assert.False(ElneRo.MonoBehaviourSingleton<EventManager>.Instance.IsPlaying);
                Assert.DoesNotContain("Event_Title", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void AStoryChoiceIsKeptAndItsRouteFollows()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "storyroute-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
                host.Wait(5f);
                Assert.True(host.Click("EventManager/Event_Title(Clone)/Touch_Obj"), host.Show());
                foreach (string stage in new[] { "main_0101", "main_0102", "main_0103" })
                {
                    StageLevelUpTests.Fight(host, stage);
                    host.Click("MainCamera/Canvas/Popup_PlayerLevelUp/ok_btn");
                    Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
                    host.Wait(5f);
                }
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/confirmBtnObj"), host.Show());
                host.Wait(2f);
                const string dialog = "EventManager/Event_Dialog(Clone)/";
                Assert.Contains(dialog + "Button2/B_Button/Text  \"Climb the hill\"", host.Show());
                Assert.True(host.Click(dialog + "Button2/B_Button"), host.Show());
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(2, (int)player.State["story/get_unit_story_choose_list"]["story_choose"]["main_0103"]);
                Assert.Contains(dialog + "Dialog/Name_Obj/Name_Text  \"Bran\"", host.Show());
                Assert.True(host.Click(dialog + "Touch_Obj"), host.Show());
                Assert.Contains(dialog + "Dialog/Text  \"Up the hill, then. Mind the rocks.\"", host.Show());
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
