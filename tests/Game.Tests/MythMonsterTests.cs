// The player opens the myth monsters from the lobby's training menu, unlocks the first creature with a Creature Seal
// and raises its quality with a Creature Crest and guild gold; the server keeps both and the screen shows the quality.
// Fed two Creature Treats on the food tab (whose board alone shows), it reaches level 2, kept by the server.
using System;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Both tests reach creature mc_1 the same way: lobby training menu, myth monsters, then the
    /// creature.
    /// </summary>
    public class MythMonsterTests
    {
        [Fact]
        public void ACreatureUnlockedAndUpgradedOnTheMythMonsterScreenIsKeptByTheServerAndShown()
        {
            // Fresh player per run; the starting item and guild-gold counts used below depend on
            // it.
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
                // Selecting a locked creature unlocks it; the 4-second wait covers that request.
                host.Wait(4f);
                // "Phoenix+0" is the name plus quality 0 right after unlocking.
                Assert.Contains("MythMonster_Main/monsterNameText  \"Phoenix+0\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/MythMonster_Main/upGradeTabObj"), host.Show());
                // The upgrade button exists only on the upgrade board, so its tab must be chosen
                // first.
                Assert.True(host.Click("MainCamera/Canvas/MythMonster_Main/upGradeBoardObj/upGradeBtnObj"), host.Show());
                host.Wait(2f);
                // Tapping the result pop-up dismisses it.
                Assert.True(host.Click("MainCamera/Canvas/Popup_MythMonsterUpgrade/tap_obj"), host.Show());
                host.Wait(1f);

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                JToken beast = player.State["player/beast_list"]["beast_data"]["mc_1"];
                Assert.True((bool)beast["is_unlock"]);
                Assert.Equal(1, (int)beast["quality_lv"]);
                // Written as start minus cost: the player began with two of item 80001 and the
                // unlock used one.
                Assert.Equal(2 - 1, (int)player.State["player/item"]["item_data"]["80001"]);
                // The crest entry is gone entirely, not left at 0, once the upgrade spends it.
                Assert.Null(player.State["player/item"]["item_data"]["creature_quality"]);
                // All 1000 starting guild gold went on the quality upgrade.
                Assert.Equal(1000 - 1000, (int)player.UserData["guild_gold"]);
                Assert.Contains("MythMonster_Main/monsterNameText  \"Phoenix+1\"", host.Show());
                // The board now shows the next upgrade's guild-gold cost, 2000.
                Assert.Contains("MythMonster_Main/upGradeBoardObj/upgradeGuildGoldCostText  \"2000\"", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void ACreatureFedTwiceOnTheFoodTabLevelsUpKeptByTheServer()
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
                // On the food tab only the food board is listed; the attribute board must be
                // absent.
                Assert.True(host.Click("MainCamera/Canvas/MythMonster_Main/foodTabObj"), host.Show());
                Assert.DoesNotContain("MythMonster_Main/attributeBoardObj/", host.Show());
                // One treat is worth 60 EXP.
                Assert.Contains("MythMonster_Main/foodBoardObj/creature_food/Exp_Text  \"+60EXP\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/MythMonster_Main/foodBoardObj/creature_food"), host.Show());
                // A short wait lets the first feed finish before the second click.
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/MythMonster_Main/foodBoardObj/creature_food"), host.Show());
                host.Wait(2f);
                Assert.Contains("MythMonster_Main/monsterLvText  \"Lv.2\"", host.Show());
                // Two treats were eaten and one is left.
                Assert.Contains("MythMonster_Main/foodBoardObj/creature_food/creature_food/countText  \"1\"", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                JToken beast = player.State["player/beast_list"]["beast_data"]["mc_1"];
                Assert.Equal(2, (int)beast["lv"]);
                // Two feeds give 2 × 60 = 120 EXP. Ending at level 2 with 20 left means 100 EXP
                // went into that level.
                Assert.Equal(20, (int)beast["exp"]);
                Assert.Equal(1, (int)player.State["player/item"]["item_data"]["creature_food"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
