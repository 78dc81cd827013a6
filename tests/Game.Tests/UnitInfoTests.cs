// The player opens a unit's info from the party screen: its name, level, stats and fates (from master data, the
// player's unit and the server's player/query_fate) are shown, a skill's info pop-up shows its level, and the story
// tab shows its profile; Eve's, opened from the member list, shows her own skills and awakening and her fragments held
// of those she needs. A skill's cost shows in the pop-up after a skill without one.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test sets its own GAME_PLATFORM_ID before GameBoot.Start and clears it in finally. A
    /// Guid in "N" format (32 hex digits, no dashes) makes the id unique per run, so each run
    /// reaches the server as a different player id.
    /// </summary>
    public class UnitInfoTests
    {
        [Fact]
        public void TheUnitInfoOpenedFromThePartyShowsTheUnitsStatsAndFatesAndItsStoryTab()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "unitinfo-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                // Click returns false when the path can't be clicked. The assert message is
                // host.Show(), so a failure prints the whole screen dump.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/charInfo_btn"), host.Show());
                // Show renders each shown element as its path, two spaces and its quoted text.
                // Every check below is a substring match against that dump.
                string show = host.Show();
                Assert.Contains("PartyUnitInfo_Main/unitInfo/name_text  \"Aria\"", show);
                Assert.Contains("PartyUnitInfo_Main/unitInfo/talent_obj/Value_Text  \"R\"", show);
                // The expected text is the localized label from the same key the screen uses,
                // followed by the value. This way the check does not depend on what the label
                // says.
                Assert.Contains("PartyUnitInfo_Main/unitInfo/lv_text  \"" + ElneRo.Localization.GetString("033000004") + "1\"", show);
                Assert.Contains("PartyUnitInfo_Main/unitInfo/power_text  \"" + ElneRo.Localization.GetString("036000033") + "298\"", show);
                // The [0] index picks the first of several same-named stat texts.
                Assert.Contains("PartyUnitInfo_Main/unitInfo/states_text[0]  \"" + ElneRo.Localization.GetString("036000036") + "129\"", show);
                // Fates are listed in order, so [0] and [1] pin both which fates appear and their
                // positions.
                Assert.Contains("PartyUnitInfo_Main/unitInfo/fates_obj[0]/name_text  \"Old Friends\"", show);
                Assert.Contains("PartyUnitInfo_Main/unitInfo/fates_obj[1]/name_text  \"Aria's Awakening\"", show);

                // a skill's info: its name, level and description
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/unitInfo/skillOneSlot_obj(Clone)/Collider"), host.Show());
                show = host.Show();
                Assert.Contains("Popup_SkillInfo/name_text  \"Aria Skill 1\"", show);
                Assert.Contains("Popup_SkillInfo/lv_obj/SkillLevel_Text  \"1\"", show);
                // The dump writes a newline inside the quotes as backslash-n. The C# literal
                // therefore needs an escaped backslash.
                Assert.Contains("Popup_SkillInfo/description_text  \"Deals damage.\\n\"", show);
                Assert.True(host.Click("MainCamera/Canvas/Popup_SkillInfo/close_btn"), host.Show());
                // Once closed, the pop-up leaves no line at all in the dump.
                Assert.DoesNotContain("Popup_SkillInfo", host.Show());

                // tabs_obj[1] is the second tab. Switching to it replaces the info view, which is
                // why unitInfo's name_text is absent afterwards.
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/tabs_obj[1]"), host.Show());
                show = host.Show();
                Assert.Contains("PartyUnitInfo_Main/unitWiki/story_obj/Value_Text  \"Brave\"", show);
                Assert.DoesNotContain("PartyUnitInfo_Main/unitInfo/name_text", show);
                // EngineHost.Errors gathers errors logged during the run, so it must be empty.
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                // The id is cleared even after a failure, so later tests in the same process don't
                // inherit it.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void EvesUnitInfoOpenedFromTheMemberListShowsHerOwnSkillsAwakeningAndFragments()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "unitinfoeve-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                // Row 3 of the member list opens its detail frame first. Its detail_Btn is what
                // opens the unit info screen.
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/3/HaveChar/charDetail_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/detailFrame_Obj/ButtonRect/detail_Btn"), host.Show());
                string show = host.Show();
                Assert.Contains("PartyUnitInfo_Main/unitInfo/name_text  \"Eve\"", show);
                Assert.Contains("PartyUnitInfo_Main/unitInfo/fates_obj[1]/name_text  \"Eve's Awakening\"", show);
                Assert.Contains("PartyUnitInfo_Main/unitInfo/skillOneSlot_obj(Clone)/name_text  \"Eve Skill 1\"", show);
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/tabs_obj[1]"), host.Show());
                show = host.Show();
                Assert.Contains("PartyUnitInfo_Main/unitWiki/frag_101/nameText  \"Eve Fragment\"", show);
                // The held/needed count is written inside full-width parentheses: 0 held of 10
                // needed.
                Assert.Contains("PartyUnitInfo_Main/unitWiki/amount_text  \"（0 / 10）\"", show);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        // the skill info pop-up, shown again for a skill with a cost after one without, shows that cost
        [Fact]
        public void ASkillsCostShowsAfterASkillWithoutOne()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "unitinfocost-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/1/HaveChar/charDetail_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/detailFrame_Obj/ButtonRect/detail_Btn"), host.Show());
                // "#2" and "#3" select different instances among skill slots that share the clone
                // name.
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/unitInfo/skillOneSlot_obj(Clone)#2/Collider"), host.Show());
                // The first skill shown has no cost, so no useCost_obj line appears in the dump.
                Assert.DoesNotContain("Popup_SkillInfo/useCost_obj", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SkillInfo/close_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitInfo_Main/unitInfo/skillOneSlot_obj(Clone)#3/Collider"), host.Show());
                // The expected text is whatever the localization gives for this key when filled
                // with the value 1.
                Assert.Contains("Popup_SkillInfo/useCost_obj/SkillUseCost_Text  \"" + ElneRo.Localization.GetString("036000068", 1) + "\"", host.Show());
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
