// The player trains a unit from the lobby: practice -> practice -> a stat's level-up, paid in soul ore; then another
// unit picked in the bottom bar.
using System;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Trains unit stats through the practice screen and checks the server record and the labels.
    /// </summary>
    public class PracticeTests
    {
        [Fact]
        public void AStatLevelledUpOnThePracticeScreenIsPaidKeptByTheServerAndShown()
        {
            // Fresh player per run; the soul-ore and level checks assume starting values.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "practice-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/practice_btn"), host.Show());
                // Stat 1 of the first unit starts at level 0 out of 5.
                Assert.Contains("Practice_Main/1/Lv_Text  \"Lv.0 / 5\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Practice_Main/1/lvUp_Btn"), host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Practice levels are stored per unit id, then per stat id: unit 1001, stat 1 is
                // now level 1.
                Assert.Equal(1, (int)player.State["player/practice_query"]["practice_data"]["1001"]["1"]);
                // After paying for the level-up, 20 soul ore is left.
                Assert.Equal(20, (int)player.State["player/item"]["item_data"]["soul_mine"]);
                Assert.Contains("Practice_Main/1/Lv_Text  \"Lv.1 / 5\"", host.Show());
                // Both numbers in the cost text are 20 after the first level-up.
                Assert.Contains("Practice_Main/1/Cost_Text  \"20 / 20\"", host.Show());

                // another unit (Bran) picked in the bottom bar and levelled
                Assert.True(host.Click("MainCamera/Canvas/Member_Bot/1002"), host.Show());
                // Levels are kept per unit, so the newly picked unit 1002 starts again at Lv.0.
                Assert.Contains("Practice_Main/1/Lv_Text  \"Lv.0 / 5\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Practice_Main/1/lvUp_Btn"), host.Show());
                // Unit 1002's stat 1 is stored under its own id, apart from 1001's.
                Assert.Equal(1, (int)player.State["player/practice_query"]["practice_data"]["1002"]["1"]);
                Assert.Contains("Practice_Main/1/Lv_Text  \"Lv.1 / 5\"", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
