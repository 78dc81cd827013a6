// The player looks up where to get a unit's fragments: party -> unit info -> wiki tab -> get button lists the ways
// (its stage, the shop, exploration), and the stage row's Go opens that stage's entry; Bran's fragments also come from
// the events, whose row opens the event hub.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class ItemGetWayTests
    {
        [Fact]
        public void TheFragmentsWaysAreListedAndTheStageRowOpensItsStage()
        {
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            // Party, then unit info, then the second tab (tabs_obj[1]), then the get button; each
            // Click is asserted true, with host.Show() as the message, so a failed step prints the
            // whole shown tree.
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Party_Main/charInfo_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/tabs_obj[1]"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/unitWiki/get_btn"), host.Show());

            // One snapshot is taken for all three rows; every row has the same getWay_obj(Clone)
            // path, so only their Value_Text tells them apart, and the stage row's text carries a
            // leading space.
            string shown = host.Show();
            Assert.Contains("Popup_ItemGetWay/name_obj/Title_Text  \"Aria Fragment\"", shown);
            Assert.Contains("Popup_ItemGetWay/getWay_obj(Clone)/title_obj/Value_Text  \" Stage 1-1\"", shown);
            Assert.Contains("Popup_ItemGetWay/getWay_obj(Clone)/title_obj/Value_Text  \"General store\"", shown);
            Assert.Contains("Popup_ItemGetWay/getWay_obj(Clone)/title_obj/Value_Text  \"Exploration\"", shown);
            // The unsuffixed row path is taken to be the stage row, which the stage entry popup
            // checked next confirms.
            Assert.True(host.Click("MainCamera/Canvas/Popup_ItemGetWay/getWay_obj(Clone)/go_btn"), shown);

            // Going to the stage closes the ways popup before the stage confirm opens.
            Assert.DoesNotContain("Popup_ItemGetWay", host.Show());
            Assert.Contains("Popup_EnterStageConfirm/stageNameLabel  \"Stage 1-1\"", host.Show());
            Assert.Empty(UnityEngine.EngineHost.Errors);
        }

        [Fact]
        public void TheEventRowOpensTheEventHub()
        {
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
            // Party_Bot/1 switches to another unit before its info page opens, so the ways listed
            // are that unit's.
            Assert.True(host.Click("MainCamera/Canvas/Party_Bot/1"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Party_Main/charInfo_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/tabs_obj[1]"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/unitWiki/get_btn"), host.Show());
            // The #4 suffix singles out one of the same-named getWay_obj(Clone) rows; the event
            // row is reached by that suffix, not by its text.
            Assert.True(host.Click("MainCamera/Canvas/Popup_ItemGetWay/getWay_obj(Clone)#4/go_btn"), host.Show());

            // The test treats the event hub's entry shown as clicked as proof that the row led
            // there.
            Assert.Contains("Event_Main/14_1  click", host.Show());
            Assert.Empty(UnityEngine.EngineHost.Errors);
        }

        // The stage row's slot, used again for Eve's only way (the VIP event), opens the VIP page, not the stage.
        [Fact]
        public void ASlotUsedAgainOpensItsOwnWayNotTheStageBefore()
        {
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Party_Main/charInfo_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/tabs_obj[1]"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/unitWiki/get_btn"), host.Show());
            // This first pass uses the stage row's Go exactly as the first test does, so that slot
            // has already opened a stage.
            Assert.True(host.Click("MainCamera/Canvas/Popup_ItemGetWay/getWay_obj(Clone)/go_btn"), host.Show());
            // Closing the confirm and going Back leaves the stage popup behind and returns to the
            // party screen.
            Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/closeBtnObj"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Party_Bot/2"), host.Show());
            // Party_Bot/2 opens the unit select list, and slot 3's detail button opens a different
            // unit's info page.
            Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/3/HaveChar/charDetail_Btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/tabs_obj[1]"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/unitWiki/get_btn"), host.Show());
            // That unit lists a single Events row, in the same getWay_obj(Clone) slot the stage
            // row filled before.
            Assert.Contains("Popup_ItemGetWay/getWay_obj(Clone)/title_obj/Value_Text  \"Events\"", host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_ItemGetWay/getWay_obj(Clone)/go_btn"), host.Show());

            // With no stage confirm shown, the Go did not keep the stage target the slot had in
            // the first unit's list.
            Assert.DoesNotContain("Popup_EnterStageConfirm", host.Show());
            Assert.Contains("IAP_Main/vipPage_Obj/0/name_Text  \"VIP 00 Pack\"", host.Show());
            Assert.Empty(UnityEngine.EngineHost.Errors);
        }
    }
}
