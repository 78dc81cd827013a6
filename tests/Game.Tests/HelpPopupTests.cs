// Help pop-ups: the arena's help button shows its how-to page and a touch closes it; the fourth AP buy of the day
// (VIP 0 buys three) shows the VIP tips, whose confirm goes to the top-up page.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class HelpPopupTests
    {
        [Fact]
        public void TheArenasHelpShowsItsPageAndATouchClosesIt()
        {
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
            // The second mission entry's confirm button is the route to Arena_Main, where the help
            // button sits.
            Assert.True(host.Click("MainCamera/Canvas/Mission_Main/2/confirm_Btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Arena_Main/helpBtnObj"), host.Show());

            Assert.Contains("Popup_Tutorials/content_text  \"How to play: Arena\"", host.Show());
            Assert.Contains("Popup_Tutorials/char_name_text  \"Aria\"", host.Show());
            // The touch mask covers the help page, so any tap on it closes the page.
            Assert.True(host.Click("MainCamera/Canvas/Popup_Tutorials/click_mask_obj"), host.Show());
            Assert.DoesNotContain("Popup_Tutorials", host.Show());
            Assert.Empty(UnityEngine.EngineHost.Errors);
        }

        [Fact]
        public void TheFourthApBuyShowsTheVipTipsWhichGoToTheTopUpPage()
        {
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            // Each pass opens the AP popup from the plus button and presses charge. At VIP 0 three
            // buys succeed, so the fourth charge press brings up the VIP tips instead.
            for (int i = 0; i < 4; i++)
            {
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/stamina_btn/Plus_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_BuyAp/bottomInfoObj/Charge_Btn"), host.Show());
            }

            Assert.Contains("Popup_VIPTips/UpText  \"" + Localization.GetString("015000001") + "\"", host.Show());
            Assert.Contains("Popup_VIPTips/BotText  \"" + Localization.GetString("015000002") + "\"", host.Show());
            Assert.Contains("Popup_VIPTips/confirmBtn/Text  \"Top up\"", host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_VIPTips/confirmBtn"), host.Show());
            Assert.DoesNotContain("Popup_VIPTips", host.Show());
            // Confirming the tips closes both the tips and the AP popup, and the top-up page opens
            // in their place.
            Assert.DoesNotContain("Popup_BuyAp", host.Show());
            Assert.Contains("MainCamera/Canvas/IAP_Main", host.Show());
            Assert.Empty(UnityEngine.EngineHost.Errors);
        }
    }
}
