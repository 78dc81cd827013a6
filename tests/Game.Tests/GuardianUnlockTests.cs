// The player unlocks the second guardian a new player is given from the guardian screen and sets it in use.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The test frees guardian 2 from its locked state through the release, the reward pop-up and
    /// the select, and then checks both the server's flags and the labels on screen.
    /// </summary>
    public class GuardianUnlockTests
    {
        [Fact]
        public void AGuardianUnlockedAndSetInUseFromTheGuardianScreenIsKeptByTheServerAndShownSelected()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guardian-unlock-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/patronsaint_btn"), host.Show());
                host.Wait(1f);
                // a locked guardian offers its release, not level up or select
                Assert.DoesNotContain("Guardian_Main/2/unlocked_Obj", host.Show());
                // release_Obj sits under locked_Obj, the only part slot 2 shows while locked.
                Assert.True(host.Click("MainCamera/Canvas/Guardian_Main/2/locked_Obj/release_Obj"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuardianReleaseConfirm/confirm_Btn"), host.Show());
                // The long wait lets Popup_GetNewGuardian come up after the release before its
                // confirm is clicked.
                host.Wait(10f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GetNewGuardian/confirm_Btn"), host.Show());
                host.Wait(1f);
                // select_Obj exists only now that slot 2 shows unlocked_Obj.
                Assert.True(host.Click("MainCamera/Canvas/Guardian_Main/2/unlocked_Obj/select_Obj"), host.Show());
                host.Wait(1f);

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(1, (int)player.State["player/guardian"]["guardian_data"]["2"]["guardian_unlock"]);
                // The server keeps unlock and in-use as 1/0 flags, and setting guardian 2 in use
                // clears guardian 1's flag.
                Assert.Equal(1, (int)player.State["player/guardian"]["guardian_data"]["2"]["guardian_using"]);
                Assert.Equal(0, (int)player.State["player/guardian"]["guardian_data"]["1"]["guardian_using"]);
                // The release spends every item 50001 the new player held, leaving no entry.
                Assert.Null(player.State["player/item"]["item_data"]["50001"]);
                Assert.Contains("Guardian_Main/2/name_Text  \"Bran\"", host.Show());
                // Selected_Text and Select_Text are different objects under select_Obj, so each
                // slot is checked for the label that matches its state.
                Assert.Contains("Guardian_Main/2/unlocked_Obj/select_Obj/Selected_Text  \"" + Localization.GetString("038000002") + "\"", host.Show());
                Assert.Contains("Guardian_Main/1/unlocked_Obj/select_Obj/Select_Text  \"" + Localization.GetString("038000003") + "\"", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
