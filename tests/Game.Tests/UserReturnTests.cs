// A returning player claims a task of the returning-player event from the lobby: the lobby's return button -> the
// event's day 1 done task -> its reward obtained. The server opened the event for the player (back after a long time).
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class UserReturnTests
    {
        [Fact]
        public void AReturningPlayerClaimsADoneTaskOfTheReturnEventAndTheServerKeepsItClaimed()
        {
            // The id is kept in a local because both the environment variable and Players.Create
            // need the same value.
            string platformId = "userreturn-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                PlayerHost host = GameBoot.Start();
                // The server-side player is created after Start but before EnterLobby. This lets
                // its event state be edited before the client loads it.
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                // Times are Unix seconds. The event ends 7 days (604800 s) from now and rewards
                // can be received until 8 days from now, so both are still open during the test.
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                player.State["event/get_activity_return_list"]["activity_end_at"] = now + 7 * 86400;
                player.State["event/get_activity_return_list"]["activity_receiving_end_at"] = now + 8 * 86400;
                // Gold and item 10001 are read before the claim. The asserts then check the gains
                // (+1000 and +3) rather than absolute amounts.
                int gold = (int)player.UserData["gold"];
                int potions = (int)player.State["player/item"]["item_data"]["10001"];
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/userReturnBtn"), host.Show());
                host.Wait(3f);
                Assert.Contains("UserReturn_Main/missionObj(Clone)/titleText  \"Welcome back\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/UserReturn_Main/missionObj(Clone)/confirmObj"), host.Show());
                host.Wait(3f);

                // These server values change only after the click round-trips, which the 3 s wait
                // allows for.
                Assert.Equal(gold + 1000, (int)player.UserData["gold"]);
                Assert.Equal(potions + 3, (int)player.State["player/item"]["item_data"]["10001"]);
                // The claimed task ur_1_1, under day "1", must carry receiving_status 3 in the
                // server's state.
                Assert.Equal(3, (int)player.State["event/get_activity_return_list"]["activity_reward_list"]["1"]["type_list"]["041000180"]["ur_1_1"]["receiving_status"]);
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/10001/countText  \"3\"", host.Show());
                // After the claim the task's button shows the localized text for this key.
                Assert.Contains("UserReturn_Main/missionObj(Clone)/confirmObj/Text  \"" + Localization.GetString("005000042") + "\"", host.Show());
                // On failure, the message joins every logged engine error with newlines.
                Assert.True(UnityEngine.EngineHost.Errors.Count == 0, string.Join("\n", UnityEngine.EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
