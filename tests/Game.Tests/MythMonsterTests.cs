// The player opens the myth monsters from the lobby's training menu, unlocks the first creature with a Creature Seal
// and raises its quality with a Creature Crest and guild gold; the server keeps both and the screen shows the quality.
using System;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class MythMonsterTests
    {
        [Fact]
        public void ACreatureUnlockedAndUpgradedOnTheMythMonsterScreenIsKeptByTheServerAndShown()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "myth-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/myth_monster_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/MythMonster_Main/mc_1"), host.Show());
                host.Wait(4f);
                Assert.Contains("MythMonster_Main/monsterNameText  \"Phoenix+0\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/MythMonster_Main/upGradeTabObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/MythMonster_Main/upGradeBtnObj"), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_MythMonsterUpgrade/tap_obj"), host.Show());
                host.Wait(1f);

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                JToken beast = player.State["player/beast_list"]["beast_data"]["mc_1"];
                Assert.True((bool)beast["is_unlock"]);
                Assert.Equal(1, (int)beast["quality_lv"]);
                Assert.Equal(2 - 1, (int)player.State["player/item"]["item_data"]["80001"]);
                Assert.Null(player.State["player/item"]["item_data"]["creature_quality"]);
                Assert.Equal(1000 - 1000, (int)player.UserData["guild_gold"]);
                Assert.Contains("MythMonster_Main/monsterNameText  \"Phoenix+1\"", host.Show());
                Assert.Contains("MythMonster_Main/upgradeGuildGoldCostText  \"2000\"", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
