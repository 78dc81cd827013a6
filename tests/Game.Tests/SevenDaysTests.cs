// The player claims a done seven-day task from the lobby: seven days -> day 1's done task -> its reward obtained.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class SevenDaysTests
    {
        [Fact]
        public void ClaimingTheDoneTaskOfDayOneGivesItsRewardAndTheServerKeepsItClaimed()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "sevendays-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                int gold = (int)player.UserData["gold"];
                int potions = (int)player.State["player/item"]["item_data"]["10001"];

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/event_seven_days_btn"), host.Show());
                host.Wait(3f);
                Assert.Contains("SevenDays_Main/missionObj(Clone)/titleText  \"Log in on day 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/SevenDays_Main/missionObj(Clone)/confirmBtnObj"), host.Show());
                host.Wait(3f);

                Assert.Equal(gold + 500, (int)player.UserData["gold"]);
                Assert.Equal(potions + 2, (int)player.State["player/item"]["item_data"]["10001"]);
                Assert.Equal(3, (int)player.State["event/get_activity_sevenday_list"]["activity_reward_list"]["1"]["type_list"]["041000180"]["sd_1_1"]["receiving_status"]);
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/10001/countText  \"2\"", host.Show());
                Assert.Contains("SevenDays_Main/missionObj(Clone)/confirmBtnObj/Text  \"" + Localization.GetString("005000042") + "\"", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
