// The player opens the guardian screen from the lobby and levels the new player's guardian up with the one-key level-up;
// a player short of gold is offered only the levels the gold pays for.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test sets GAME_PLATFORM_ID to a fresh id before booting and later looks the server's
    /// player up by that same variable, so the game and the assertions meet on one player that no
    /// earlier test touched.
    /// </summary>
    public class GuardianOneKeyTests
    {
        [Fact]
        public void AOneKeyLevelUpPaysAsManyLevelsAsTheEssenceAllowsAndIsKeptAndShown()
        {
            // A new GUID each run means the server holds no player for this id, so the boot makes
            // one with a new player's defaults, which the gold and item counts below rely on.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guardian-one-key-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                // With no arguments the game points at the in-process server and keeps its files
                // in a new empty folder, so no local files from another test carry over.
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                // Click returns whether the path was found and clicked; passing host.Show() as the
                // message prints the screen as it stood when a step fails.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/patronsaint_btn"), host.Show());
                host.Wait(1f);
                // The segment 1 is guardian 1's entry on the screen, the same key "1" read from
                // guardian_data on the server below.
                Assert.True(host.Click("MainCamera/Canvas/Guardian_Main/1/unlocked_Obj/levelUp_Obj"), host.Show());
                host.Wait(1f);
                // The one-key button opens a confirm pop-up showing the level it would reach,
                // before anything is paid.
                Assert.True(host.Click("MainCamera/Canvas/Popup_Guardian/oneKeyLvUpBtnObj"), host.Show());
                host.Wait(1f);
                // Lv.3 is where the essence runs out: after levels 2 and 3 none of the 5 is left
                // for a fourth.
                Assert.Contains("Popup_GuardianOneKeyLvUpConfirm/afterLvText  \"Lv.3\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuardianOneKeyLvUpConfirm/confirmBtnObj"), host.Show());
                // The wait lets the request reach the server before the assertions read its state
                // directly.
                host.Wait(1f);

                // levels 2 and 3 cost 400 + 600 gold and 2 + 3 of the 5 glv_improver_1 a new player holds
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(3, (int)player.State["player/guardian"]["guardian_data"]["1"]["guardian_lv"]);
                Assert.Equal(5000 - 1000, (int)player.UserData["gold"]);
                // All 5 spent leaves no glv_improver_1 entry at all, hence Null rather than a zero
                // count.
                Assert.Null(player.State["player/item"]["item_data"]["glv_improver_1"]);
                // The guardian screen under the pop-up shows the new level too, as the localized
                // prefix followed by the number.
                Assert.Contains("Guardian_Main/1/level_Text  \"" + Localization.GetString("038000005") + "3\"", host.Show());
            }
            finally
            {
                // Clearing the variable in finally keeps a failed test's id from reaching the next
                // test's boot.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void AOneKeyLevelUpOffersOnlyTheLevelsTheGoldPaysFor()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guardian-one-key-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                string url = GameBoot.ServerUrl;
                GameServer.Player player;
                // The player is made and given 500 gold under Server.Lock before the game boots,
                // so the game's login finds an existing player short of gold.
                lock (GameServer.Server.Lock)
                {
                    player = GameServer.Players.Create("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                    // 500 lies between 400 (level 2 alone) and 1000 (levels 2 and 3), which is
                    // what stops the offer at level 2.
                    player.UserData["gold"] = 500;
                }
                // url is the same ServerUrl that Start uses by default.
                PlayerHost host = GameBoot.Start(url);
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/patronsaint_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Guardian_Main/1/unlocked_Obj/levelUp_Obj"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_Guardian/oneKeyLvUpBtnObj"), host.Show());
                host.Wait(1f);
                // 500 gold pays for level 2 (400), not level 3 (600 more), though the essence would pay for both
                Assert.Contains("Popup_GuardianOneKeyLvUpConfirm/afterLvText  \"Lv.2\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuardianOneKeyLvUpConfirm/confirmBtnObj"), host.Show());
                host.Wait(1f);

                // The player object made above is read back directly, with no Find.
                Assert.Equal(2, (int)player.State["player/guardian"]["guardian_data"]["1"]["guardian_lv"]);
                // Only level 2's 2 of the 5 are spent, leaving 3.
                Assert.Equal(5 - 2, (int)player.State["player/item"]["item_data"]["glv_improver_1"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
