// The player opens the guardian screen from the lobby, where the guardian a new player is given reads its name, and levels
// it up; at the max level, reached from the pop-up, it shows the Max boxes in place of the cost slots and the next level's
// stat.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Both tests take the lobby -&gt; guardian screen -&gt; pop-up path and then compare the
    /// server's stored player with what the screens show.
    /// </summary>
    public class GuardianTests
    {
        [Fact]
        public void ALevelUpPaidFromTheGuardianScreenIsKeptByTheServerAndShown()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guardian-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                // patronsaint_btn is the lobby button that leads to the guardian screen.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/patronsaint_btn"), host.Show());
                host.Wait(1f);
                // Aria is how guardian 1 is named on screen for a new player.
                Assert.Contains("Guardian_Main/1/name_Text  \"Aria\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Guardian_Main/1/unlocked_Obj/levelUp_Obj"), host.Show());
                host.Wait(1f);
                // The pop-up's own levelUp_Obj pays for a single level, unlike the one-key button.
                Assert.True(host.Click("MainCamera/Canvas/Popup_Guardian/levelUp_Obj"), host.Show());
                host.Wait(1f);

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(2, (int)player.State["player/guardian"]["guardian_data"]["1"]["guardian_lv"]);
                // One level, from 1 to 2, takes 400 of the new player's 5000 gold and 2 of the 5
                // glv_improver_1.
                Assert.Equal(5000 - 400, (int)player.UserData["gold"]);
                Assert.Equal(5 - 2, (int)player.State["player/item"]["item_data"]["glv_improver_1"]);
                Assert.Contains("Guardian_Main/1/level_Text  \"" + Localization.GetString("038000005") + "2\"", host.Show());
                // The pop-up reads the new level as well, with a localized prefix of its own.
                Assert.Contains("Popup_Guardian/level_Text  \"" + Localization.GetString("038000006") + "2\"", host.Show());
                // 3/3 is the 3 items left against the 3 that level 3 takes, so the cost slot now
                // prices the next level.
                Assert.Contains("Popup_Guardian/costNormal_Obj/glv_improver_1/countText  \"3/3\"", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void AGuardianLevelledUpToTheMaxLevelShowsNoCostNorNextStat()
        {
            string platformId = "guardian-max-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                // The player is made on the server before the boot and set to level 9 with 10
                // glv_improver_1, so a single press of the pop-up's level-up reaches 10.
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                player.State["player/guardian"]["guardian_data"]["1"]["guardian_lv"] = 9;
                player.State["player/item"]["item_data"]["glv_improver_1"] = 10;
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/patronsaint_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Guardian_Main/1/unlocked_Obj/levelUp_Obj"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_Guardian/levelUp_Obj"), host.Show());
                host.Wait(1f);

                // 10 is the level at which the pop-up swaps its cost and next-stat parts for the
                // Max boxes checked below.
                Assert.Equal(10, (int)player.State["player/guardian"]["guardian_data"]["1"]["guardian_lv"]);
                string shown = host.Show();
                Assert.Contains("Popup_Guardian/costMax_Obj/Max_Text  \"Max level reached.\"", shown);
                Assert.Contains("Popup_Guardian/nextMax_Obj/Max_Text  \"Max level reached.\"", shown);
                // No glv_improver_1 anywhere on screen means the cost slot is not drawn at all,
                // not merely emptied.
                Assert.DoesNotContain("glv_improver_1", shown);
                // The next level's stat text is gone as well.
                Assert.DoesNotContain("nextStat_Text", shown);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
