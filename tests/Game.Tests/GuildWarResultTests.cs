// A new player of the second server joins its guild (Starfall of Data/Others), whose war is over (its castle at stage 4):
// the guild lobby's war tab shows the war's results, the attack's rows and then the defence's; read once, the next visit
// only says so.
using System;
using System.Text.RegularExpressions;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class GuildWarResultTests
    {
        [Fact]
        public void AFinishedWarsResultsAreShownWithTheirRowsOnce()
        {
            // A GUID-suffixed platform id gives this run a player of its own on the server; the
            // finally block resets the variable so tests that run later in the same process don't
            // inherit it.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guildwarresult-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                // The server must be chosen on the title screen before GameBoot.EnterLobby, so the
                // new player is made on S2 and not on the S1 server that the other guild tests
                // use.
                Assert.True(host.Click("MainCamera/Canvas/Title_Main/server_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChoiceServer/S2"), host.Show());
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                // Row 0 is checked to be Starfall before it is clicked, so the join below can't
                // land in some other guild that happens to be listed first.
                Assert.Contains("Popup_ALLGuildList/allListView_obj/allGuildList_scrollView/Root/0/name_text  \"Starfall\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/allListView_obj/allGuildList_scrollView/Root/0"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/guild_view/join_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                // The 8 seconds let the join finish and the guild island load; without them the
                // castle button below isn't there yet.
                host.Wait(8f);
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleTab_btn"), host.Show());
                // The results popup opens on its own a few seconds after the war tab is shown, so
                // the snapshot must wait for it.
                host.Wait(5f);

                // One snapshot serves the four checks below, so they all describe the same moment.
                string shown = host.Show();
                Assert.Contains("Popup_GuildWarResult/wholeAtk_Obj/oriResult_Obj(Clone)/name_Text[0]  \"Faye\"", shown);
                Assert.Contains("Popup_GuildWarResult/wholeAtk_Obj/oriResult_Obj(Clone)/name_Text[0]  \"Gale\"", shown);
                Assert.Contains("Popup_GuildWarResult/wholeAtk_Obj/topWinLose_Text  \"" + Localization.GetString("025000011") + "\"", shown);
                // Only the attack page is built at first; the defence rows appear only after the
                // arrow is pressed.
                Assert.DoesNotContain("Popup_GuildWarResult/wholeDef_Obj/", shown);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildWarResult/wholeAtk_Obj/arrow_Obj"), host.Show());
                host.Wait(3f);
                Assert.Contains("Popup_GuildWarResult/wholeDef_Obj/DeforiResult_Obj(Clone)/name_Text[1]  \"Starfall\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildWarResult/wholeDef_Obj/Defclose_Btn"), host.Show());
                // Closing the defence page closes the whole results popup, not just that page.
                Assert.DoesNotContain("Popup_GuildWarResult", host.Show());

                // Opening the tab a second time, with the same wait, shows no popup: the results
                // now count as read.
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleTab_btn"), host.Show());
                host.Wait(5f);
                Assert.DoesNotContain("Popup_GuildWarResult", host.Show());
                // The engine host's error list must still be empty after the whole run.
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        // Both sides won: the defence says its castle passes on; close pressed twice on the way shows its one row once.
        [Fact]
        public void BothSidesWonTheDefenceSaysItsCastlePassesOnAndShowsItsRowOnce()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guildwarresult2-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                Assert.True(host.Click("MainCamera/Canvas/Title_Main/server_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChoiceServer/S2"), host.Show());
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/allListView_obj/allGuildList_scrollView/Root/0"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/guild_view/join_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                host.Wait(8f);
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleTab_btn"), host.Show());
                host.Wait(5f);

                // The close button is looked up once, so both presses below hit the same object
                // even after the first one has moved the popup on to the defence page.
                UnityEngine.GameObject close = host.Find("MainCamera/Canvas/Popup_GuildWarResult/wholeAtk_Obj/close_Btn");
                Assert.True(UnityEngine.EngineHost.Click(close), host.Show());
                // The second press is not asserted, since the button may no longer react; what
                // counts is its effect, which the single-match check below measures.
                UnityEngine.EngineHost.Click(close);
                host.Wait(3f);

                string shown = host.Show();
                // Exactly one match: the double press must not add the defence row twice.
                Assert.Single(Regex.Matches(shown, "wholeDef_Obj/DeforiResult_Obj\\(Clone\\)/name_Text\\[1\\]  \"Starfall\""));
                Assert.Contains("DefbotResult_Obj/DefbotResultTop_Text  \"Castle held! As your guild moves to its new castle, this one passes to Guardians.\"", shown);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
