// The player runs out of AP and recovers it with an AP item: stage 1-1 won, then swept until less AP than its cost is
// left (the level-ups on the way give theirs); entering
// it again opens the AP recovery pop-up, which lists the held AP Potion, and its use gives the potion's AP.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class RecoverStaminaTests
    {
        [Fact]
        public void WithNoApLeftEnteringAStageOffersTheApPotionWhoseUseGivesItsAp()
        {
            // A fresh platform ID for each run makes GameBoot and GameServer.Players.Find use a
            // new player, so the AP and potion counts read below start from a new account; the
            // finally block clears the ID again.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "recover-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // The same player object is read again after later clicks and gives new values, so
                // UserData and State here follow what the server keeps.
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Each click is asserted true with host.Show() as the message, so a path that is
                // not on screen fails with the whole screen tree printed.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Stage_Main/main_0101"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/enterStageBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectedFriendSupport/90001"), host.Show());
                // Lets the battle play out before the win pop-up's continue button is clicked.
                host.Wait(32f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_BattleWin/continueObj"), host.Show());
                host.Wait(5f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
                host.Wait(5f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_NewFirstPurchase/closeBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Stage_Main/main_0101"), host.Show());
                // AP is read from the server on each pass, so the loop ends only once sweeps have
                // brought it under 6; each sweep's result pop-up is closed so the next pass can
                // click the sweep button again.
                while ((int)player.UserData["ap"] >= 6)
                {
                    Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/sweepNode/sweepBtnNodeObj/sweepOnceBtnObj"), host.Show());
                    Assert.True(host.Click("MainCamera/Canvas/Popup_StageSweepResult/close_btn"), host.Show());
                }
                // Both counts are taken after the sweeps and before the pop-up, so any AP from
                // level-ups is already in ap.
                int potions = (int)player.State["player/item"]["item_data"]["10001"];
                int ap = (int)player.UserData["ap"];

                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/enterStageBtnObj"), host.Show());
                Assert.Contains("Popup_RecoverStamina/10001/itemName_text  \"AP Potion\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_RecoverStamina/10001/use_btn"), host.Show());

                // One potion adds 30: for example, 4 AP left becomes 34, and the held count drops
                // by one.
                Assert.Equal(ap + 30, (int)player.UserData["ap"]);
                Assert.Equal(potions - 1, (int)player.State["player/item"]["item_data"]["10001"]);
                Assert.Contains("Popup_RecoverStamina/10001/10001/countText  \"" + (potions - 1) + "\"", host.Show());
                // The top bar's SushiAmount_Text must show the same new AP as the server.
                Assert.Contains("Member_Top/SushiAmount_Text  \"" + (ap + 30) + "\"", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
