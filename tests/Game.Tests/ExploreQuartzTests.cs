// Field exploration paid with quartz: a locked field too dear is refused and a cheaper one unlocked, a field's blessing
// levelled up, and a running exploration finished at once and collected; the server keeps each and takes the quartz.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test gives the game a fresh platform id through the GAME_PLATFORM_ID environment
    /// variable and clears it in finally, so no later test picks up this player. OpenFields boots
    /// the game, enters the lobby, finds the server's player record by that id and clicks through
    /// to field exploration; it returns both the UI host and that record. The tests then click
    /// through the screens. After each step they check the screen dump from host.Show() and the
    /// server's JSON state for the same change.
    /// </summary>
    public class ExploreQuartzTests
    {
        /// <summary>
        /// Path prefix of the cloned field layout. A field's number and child path are appended to
        /// it, for example FIELD + "2/unlockHintObj/Btn".
        /// </summary>
        const string FIELD = "MainCamera/Canvas/FieldExploration_Main/fieldAreaLayoutObj(Clone)/";

        /// <summary>
        /// The caller must set GAME_PLATFORM_ID first, because the player is looked up by that same
        /// variable; the lookup runs after EnterLobby.
        /// </summary>
        static PlayerHost OpenFields(out GameServer.Player player)
        {
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
            // Click reports whether the path was found and clicked. host.Show() is the failure
            // message, so a miss prints the whole screen.
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Mission_Main/4/confirm_Btn"), host.Show());
            return host;
        }

        [Fact]
        public void ALockedFieldIsUnlockedForItsQuartzOrRefusedWithoutItAndItsBlessingLevelsUp()
        {
            // A GUID suffix makes the id unique to this run.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "explore-quartz-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = OpenFields(out GameServer.Player player);
                // fields points into the server's JSON. The map_unlock and map_lv checks below
                // read through it after the clicks.
                var fields = player.State["explore/get_explore_list"]["explore_data"];

                // Field 3 costs 500 quartz, more than the 300 held: refused.
                Assert.True(host.Click(FIELD + "3/unlockHintObj/Btn"), host.Show());
                // right_Button confirms the unlock. With too little quartz, the message 810000002
                // then replaces the prompt, and left_Button closes it.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                Assert.Contains("Popup_CommonMessage/message_Text  \"" + Localization.GetString("810000002") + "\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/left_Button"), host.Show());
                // map_unlock 0 means still locked. The quartz check after field 2's unlock (300 -
                // 200) also shows that no 500 was taken here.
                Assert.Equal(0, (int)fields["3"]["map_unlock"]);

                Assert.True(host.Click(FIELD + "2/unlockHintObj/Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                Assert.Equal(1, (int)fields["2"]["map_unlock"]);
                // 300 held minus field 2's price of 200 leaves 100 free quartz.
                Assert.Equal(300 - 200, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);

                Assert.True(host.Click(FIELD + "2/FieldArea/BlessingLv/Btn"), host.Show());
                // The dump writes the label's newline as \n, so the button text is the localized
                // label, a newline, and the price 10.
                Assert.Contains("Popup_ExploreBlessingLvUpConfirm/quartzCostConfrimBtnObj/Text  \"" + Localization.GetString("036000066") + "\\n10\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ExploreBlessingLvUpConfirm/quartzCostConfrimBtnObj"), host.Show());
                Assert.Contains(FIELD + "2/FieldArea/BlessingLv/blessingLvText  \"Lv.1\"", host.Show());
                Assert.Equal(1, (int)fields["2"]["map_lv"]);
                // The 100 left after the unlock minus the blessing's 10 leaves 90.
                Assert.Equal(100 - 10, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                // The engine must have logged no error during the whole run.
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                // Runs even when an assert throws, so the id never outlives this test.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void ARunningExplorationIsFinishedWithQuartzAndCollected()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "explore-finish-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = OpenFields(out GameServer.Player player);
                // Unit 1001 is put into the party before the field is opened; the popup is then
                // closed.
                Assert.True(host.Click("MainCamera/Canvas/SPStage_Bottom/change_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectUnit/listRoot_obj/1001/select_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectUnit/close_btn"), host.Show());
                // The start path is field 1, then the first difficulty, then the start button; the
                // common message's right button confirms the start.
                Assert.True(host.Click(FIELD + "1"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/ExploreChoiceDifficulty_Main/1"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectExploreTime/startExploreBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());

                // Under an hour left: 50 quartz.
                Assert.True(host.Click(FIELD + "1/FieldArea/Explore/ConfirmBtn"), host.Show());
                // Confirming pays and ends the exploration at once. The status then shows
                // 034000019, the same text ExploreTests shows once the time has passed.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                Assert.Contains(FIELD + "1/FieldArea/Explore/Status/Text  \"" + Localization.GetString("034000019") + "\"", host.Show());
                // 300 - 50 leaves 250 free quartz.
                Assert.Equal(300 - 50, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);

                // A second tap on the same button now collects, and the reward popup lists 10 of
                // item 40001.
                Assert.True(host.Click(FIELD + "1/FieldArea/Explore/ConfirmBtn"), host.Show());
                Assert.Contains("exploreRewardItemObj(Clone)/40001/countText  \"10\"", host.Show());
                // start_at back at 0 marks the field as idle on the server.
                Assert.Equal(0, (long)player.State["explore/get_explore_list"]["explore_data"]["1"]["start_at"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
