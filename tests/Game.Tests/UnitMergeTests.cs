// A new player gathers Mira's fragments in play and unlocks her from the units screen's uncollected tab: stage 1-1 won
// drops five of the ten needed, and a tap on her lock shows the game's message; one sweep of 1-1 gives the rest, and the
// tap merges them: the server takes the fragments and adds the unit, shown by Popup_GetNewUnit and among the members.
using System;
using ElneRo;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class UnitMergeTests
    {
        const string LOCK = "MainCamera/Canvas/PartyUnitSelect_Main/0/HaveChar/lock_Obj";

        static void OpenUncollected(PlayerHost host)
        {
            Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
            host.Wait(3f);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/uncollected_Obj"), host.Show());
        }

        [Fact]
        public void AUnitsFragmentsGatheredInPlayUnlockItFromTheUncollectedTab()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "merge-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
                StageLevelUpTests.Fight(host, "main_0101");
                Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
                host.Wait(5f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_NewFirstPurchase/closeBtnObj"), host.Show());
                OpenUncollected(host);
                // The tab lists the units that can merge first, then by talent: Juno (13), Lark (12), Mira and Kira (11).
                Assert.Contains("PartyUnitSelect_Main/2/uncollected_Obj/FragmentBar/Amount_Text  \"5/10\"", host.Show());
                // too few: the toast lasts 1 s, so clicked without the Player's settling time
                Assert.True(EngineHost.Click(host.Find(LOCK.Replace("/0/", "/2/"))));
                EngineHost.RunFor(0.5f);
                Assert.Contains("Popup_ToastMessage/message_Text  \"" + Localization.GetString("016000048") + "\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Stage_Main/main_0101"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/sweepNode/sweepBtnNodeObj/sweepOnceBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_StageSweepResult/close_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/closeBtnObj"), host.Show());
                OpenUncollected(host);
                Assert.Contains("PartyUnitSelect_Main/0/uncollected_Obj/FragmentBar/Amount_Text  \"10/10\"", host.Show());
                Assert.True(host.Click(LOCK), host.Show());
                host.Wait(5f);
                Assert.Contains("Popup_GetNewUnit/unitName_Text  \"Mira\"", host.Show());
                Assert.Matches("PartyUnitSelect_Main/\\d+/name_Text  \"Mira\\+0\"", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.NotNull(player.State["player/unit"]["unit_data"]["102"]);
                Assert.Equal(0, (int)player.State["player/item"]["item_data"]["frag_102"]);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
