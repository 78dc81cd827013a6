// A new player fights stages 1-1 and 1-2 in a row from the stage map (the second battle's effects are made afresh);
// stage 1-2's exp reaches player level 2, and the finish pop-up shows the level-up pop-up (level 2's bonus in its box), closed with its ok button;
// the top bar then shows the AP that level 2 gives (its ap_gift added, its ap_max the new maximum).
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StageLevelUpTests
    {
        internal static void Fight(PlayerHost host, string stage)
        {
            Assert.True(host.Click("MainCamera/Canvas/Stage_Main/" + stage), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/enterStageBtnObj"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_SelectedFriendSupport/90001"), host.Show());
            host.Wait(40f);
            Assert.True(host.Click("MainCamera/Canvas/Popup_BattleWin/continueObj"), host.Show());
            host.Wait(8f);
        }

        [Fact]
        public void TwoStagesAreWonInARowAndTheSecondShowsThePlayerLevelUp()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "levelup-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
                Fight(host, "main_0101");
                Assert.DoesNotContain("Popup_PlayerLevelUp", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
                host.Wait(5f);
                Fight(host, "main_0102");

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.True((bool)player.State["player/stage"]["stage_data"]["1"]["stage"]["main_0102"]["is_finished"]);
                Assert.Equal(2, (int)player.UserData["level"]);
                string shown = host.Show();
                Assert.Contains("Popup_PlayerLevelUp/level_text  \"2\"", shown);
                Assert.Contains("Popup_PlayerLevelUp/afterStamina_text  \"62\"", shown);
                Assert.Contains("Popup_PlayerLevelUp/tip_text  \"AP +10\"", shown);
                Assert.Contains("Popup_PlayerLevelUp/unLockBonus_obj/unLockBonus_text  \"AP Potion\"", shown);
                Assert.True(host.Click("MainCamera/Canvas/Popup_PlayerLevelUp/ok_btn"), shown);
                Assert.DoesNotContain("Popup_PlayerLevelUp", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
                shown = host.Show();
                Assert.Contains("Member_Top/SushiAmount_Text  \"58\"", shown);
                Assert.Contains("Member_Top/SushiMax_Text  \" / 62\"", shown);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
