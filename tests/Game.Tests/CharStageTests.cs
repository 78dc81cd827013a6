// A new player opens the character stages from the lobby's challenge menu: Eve's first story stage is fought and won,
// then swept once (the server keeps it swept today), each lowering the fights left today, and her story is read in the
// novel reader.
using System;
using ElneRo;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CharStageTests
    {
        [Fact]
        public void ACharacterStageIsFoughtSweptAndItsStoryRead()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "charstage-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/improve_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/ImproveMenu/charStage_btn"), host.Show());
                // the stage page's tabs and list show only once a character's stages are opened
                Assert.DoesNotContain("CharStage_Main/stage_view", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/CharStage_Main/start_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/CharStage_Main/stage_view/stage_obj(Clone)/start_button"), host.Show());
                host.Wait(40f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_BattleWin/continueObj"), host.Show());
                host.Wait(8f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
                host.Wait(5f);
                const string count = "CharStage_Main/stage_view/counttime_text  \"";
                Assert.Contains(count + Localization.GetString("018000006") + "2/3\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/CharStage_Main/stage_view/stage_obj(Clone)/start_button"), host.Show());
                host.Wait(3f);
                Assert.Contains("Popup_CharStageSweepResult/gold_text  \"+ 100\"", host.Show());
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.True((bool)player.State["player/unit_stage"]["stage_data"]["13"]["stage"]["char_main_10101"]["today_finished"]);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CharStageSweepResult/close_btn"), host.Show());
                Assert.Contains(count + Localization.GetString("018000006") + "1/3\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/CharStage_Main/stage_view/stroybtn"), host.Show());
                host.Wait(5f);
                Assert.Contains("Novel_Main/mainText  \"" + Localization.GetString("417101101").Substring(0, 15) + "\\n", host.Show());
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
