// The player opens the guardian screen from the lobby and levels the new player's guardian up with the one-key level-up.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class GuardianOneKeyTests
    {
        [Fact]
        public void AOneKeyLevelUpPaysAsManyLevelsAsTheEssenceAllowsAndIsKeptAndShown()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guardian-one-key-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/patronsaint_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Guardian_Main/1/unlocked_Obj/levelUp_Obj"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_Guardian/oneKeyLvUpBtnObj"), host.Show());
                host.Wait(1f);
                Assert.Contains("Popup_GuardianOneKeyLvUpConfirm/afterLvText  \"Lv.3\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuardianOneKeyLvUpConfirm/confirmBtnObj"), host.Show());
                host.Wait(1f);

                // levels 2 and 3 cost 400 + 600 gold and 2 + 3 of the 5 glv_improver_1 a new player holds
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(3, (int)player.State["player/guardian"]["guardian_data"]["1"]["guardian_lv"]);
                Assert.Equal(5000 - 1000, (int)player.UserData["gold"]);
                Assert.Null(player.State["player/item"]["item_data"]["glv_improver_1"]);
                Assert.Contains("Guardian_Main/1/level_Text  \"" + Localization.GetString("038000005") + "3\"", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
