// The player goes from the lobby's missions to the challenge menu's field exploration, sends a unit to explore the
// first field from master data, and once its time has passed collects the reward; the server keeps both.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A single test walks the whole exploration by clicks, waiting after each one so the next
    /// screen can load, and checks the server's JSON between steps. It does not wait out the
    /// exploration's length. Instead it moves the server's stored start time back, then leaves and
    /// returns so the field screen is fetched again. A tap on the finished field then collects the
    /// reward.
    /// </summary>
    public class ExploreTests
    {
        /// <summary>
        /// This prefix already ends in field 1, so it is clicked as it stands and extended with
        /// child paths.
        /// </summary>
        const string FIELD = "MainCamera/Canvas/FieldExploration_Main/fieldAreaLayoutObj(Clone)/1";

        [Fact]
        public void AUnitSentToExploreAFieldBringsBackItsRewardOnceTheTimeHasPassed()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "explore-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // The nullable cast counts a missing item as 0, so the final check of stones + 10
                // holds whether or not the player had any.
                int stones = (int?)player.State["player/item"]["item_data"]["40001"] ?? 0;

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/Mission_Main/4/confirm_Btn"), host.Show());
                host.Wait(2f);
                // The title comes from the first field in the master data.
                Assert.Contains(FIELD + "/titleText  \"Field 1\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/SPStage_Bottom/change_btn"), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectUnit/listRoot_obj/1001/select_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectUnit/close_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click(FIELD), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/ExploreChoiceDifficulty_Main/1"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectExploreTime/startExploreBtnObj"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                host.Wait(2f);

                // field points at the server's record. The test relies on writes through it
                // reaching the server, as the start_at edit below does.
                var field = player.State["explore/get_explore_list"]["explore_data"]["1"];
                Assert.Equal("1001", (string)field["unit_id_list"][0]);
                // 034000018 is the status while exploring; the check after the time shift expects
                // 034000019 instead.
                Assert.Contains(FIELD + "/FieldArea/Explore/Status/Text  \"" + Localization.GetString("034000018") + "\"", host.Show());

                // The exploration's time passes: the server's kept start time is moved back past its length.
                field["start_at"] = (long)field["start_at"] - 1000;
                // Back from the screen the exploration returned to: the field screen shown before it, refetched.
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                host.Wait(2f);
                // The refetched screen now counts the exploration as finished.
                Assert.Contains(FIELD + "/FieldArea/Explore/Status/Text  \"" + Localization.GetString("034000019") + "\"", host.Show());
                // Tapping a finished field collects its reward; a field that is not exploring
                // opens the difficulty choice instead.
                Assert.True(host.Click(FIELD), host.Show());
                host.Wait(2f);

                string shown = host.Show();
                Assert.Contains("Popup_ReceiveExploreReward/exploreRewardItemLayoutObj(Clone)/exploreRewardItemObj(Clone)/40001/countText  \"10\"", shown);
                // Exactly 10 stones are added to the count held before.
                Assert.Equal(stones + 10, (int)player.State["player/item"]["item_data"]["40001"]);
                Assert.Equal(0, (long)field["start_at"]);
                // After collecting, the list-level unit_id_list is empty.
                Assert.Empty(player.State["explore/get_explore_list"]["unit_id_list"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
