// The player opens the login bonus from the lobby, signs in for today and gets the day's reward; a second sign-in
// the same day gives nothing more.
using System;
using System.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Reads the gold baseline on the server, signs in through the popup, and checks the client
    /// slot and the server state, then signs in again to show that nothing more is granted.
    /// </summary>
    public class SignInTests
    {
        [Fact]
        public void TodaysSignInHandsTheDaysRewardOverOnceAndTheServerKeepsIt()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "signin-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                int gold = (int)player.UserData["gold"];

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/login_btn"), host.Show());
                // The day-1 slot shows 1000 before sign-in, and patch_btn must be absent.
                Assert.Contains("Popup_SignIn/view/1/1/countText  \"1000\"", host.Show());
                Assert.Contains("Popup_SignIn/view/confirm_btn/Btn_Text  \"Login bonus\"", host.Show());
                Assert.DoesNotContain("Popup_SignIn/view/patch_btn", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Popup_SignIn/view/confirm_btn"), host.Show());
                // Waits three seconds of game time before looking for the obtain popup.
                host.Wait(3f);
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/1/countText  \"1000\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());

                // Keeps only slots active in the hierarchy and named "1"; First throws if the
                // day-1 slot is not shown.
                SignInReward_OneSlot day1 = UnityEngine.Object.FindObjectsOfType<SignInReward_OneSlot>().First(s => s.gameObject.activeInHierarchy && s.name == "1");
                Assert.True(day1.received_obj.activeSelf);
                Assert.Equal(gold + 1000, (int)player.UserData["gold"]);
                Assert.True((bool)player.State["event/get_sign_in_form"]["daily_reward_data"]["today_sign_in"]);

                // The repeat click is not asserted: the checks after it require the count to stay
                // 1 and gold to stay at gold + 1000.
                host.Click("MainCamera/Canvas/Popup_SignIn/view/confirm_btn");
                host.Wait(1f);
                Assert.Equal(1, (int)player.State["event/get_sign_in_form"]["daily_reward_data"]["month_sign_in_count"]);
                Assert.Equal(gold + 1000, (int)player.UserData["gold"]);
            }
            finally
            {
                // Clears the variable even after a failure.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
