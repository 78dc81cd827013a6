// The player puts a soul on a unit from the soul screen's quench tab: training menu -> souls -> quench tab -> the
// quench soul -> action; the server keeps the soul on the unit, and the quench list marks it worn with the action turned
// to take it off. A drag that ends on a set's row of the quench list shows that set's bonus lines, set or star by sub-tab.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Both tests open the soul screen's quench tab from the lobby; the first checks equipping from
    /// there on the client and on the server, the second checks only the bonus text shown after
    /// drags and tab switches.
    /// </summary>
    public class SoulQuenchTests
    {
        [Fact]
        public void TheSoulPutOnFromTheQuenchTabIsKeptByTheServerAndShownWorn()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "quench-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/soul_btn"), host.Show());
                // rightTab2_Obj opens the quench tab, where soul 60001 heads the first row.
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/rightTab2_Obj"), host.Show());
                Assert.Contains("Soul_Main/quenchMain_Obj/mQuenchScroll/quenchGrid_Obj/quenchSoulList[0]/60001/60001/nameText  \"Soul of Flame\"", host.Show());
                // Selecting the soul fills in the action button below the list.
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/quenchMain_Obj/mQuenchScroll/quenchGrid_Obj/quenchSoulList[0]/60001/60001"), host.Show());
                // The title is compared with localized strings fetched by key, so the check
                // follows the client's text table; after the action it must switch to the other
                // key's text.
                Assert.Contains("Soul_Main/quenchMain_Obj/action_Btn/Title_Text  \"" + ElneRo.Localization.GetString("030000006") + "\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/quenchMain_Obj/action_Btn"), host.Show());

                Assert.Contains("Soul_Main/quenchMain_Obj/action_Btn/Title_Text  \"" + ElneRo.Localization.GetString("030000007") + "\"", host.Show());
                Assert.Contains("Soul_Main/SoulBoard_Obj[0]/60001/nameText  \"Soul of Flame\"", host.Show());
                // The board shows the soul on its first slot, and the stat line it adds reads +2%.
                Assert.Contains("Soul_Main/plusValue_Obj(Clone)/Value_Text  \"+2%\"", host.Show());
                QuenchObj quench = GameBoot.Find<QuenchObj>();
                // After equipping, the QuenchObj's status must be 5 and its equipped frame active.
                Assert.Equal(5, quench.status);
                Assert.True(quench.equipedFrame_Image.activeSelf);

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Key "1" of soul_data is the soul; it must sit on unit 1001 at space 1.
                Assert.Equal(1001, (int)player.State["player/get_soul_list"]["soul_data"]["1"]["unit_id"]);
                Assert.Equal(1, (int)player.State["player/get_soul_list"]["soul_data"]["1"]["space"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                // Clears the variable even after a failure.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void ADragEndingOnASetsRowShowsThatSetsBonus()
        {
            // Path prefixes shared by the clicks and drags below.
            const string SOUL = "MainCamera/Canvas/Soul_Main/";
            const string SCROLL = SOUL + "quenchMain_Obj/mQuenchScroll";
            // This test sets no GAME_PLATFORM_ID and reads no server state; it checks only what
            // the screen shows.
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/soul_btn"), host.Show());
            Assert.True(host.Click(SOUL + "rightTab2_Obj"), host.Show());
            // No set bonus line is shown before any drag.
            Assert.DoesNotContain("quenchPower_Text", host.Show());

            // Drags from the first row to the scroll view over 0.1 s; afterwards the set sub-tab
            // lists that row's two-piece line.
            Assert.True(host.Drag(SCROLL + "/quenchGrid_Obj/quenchSoulList[0]", SCROLL, 0.1f), host.Show());
            Assert.Contains("Soul_Main/quenchMain_Obj/quenchPower_Obj/quenchPower_Text[0]  \"2-piece set: HP3%\"", host.Show());
            // quenchTab2_Obj switches to the star sub-tab: set lines are hidden and star lines
            // such as the 5-star one are shown.
            Assert.True(host.Click(SOUL + "quenchTab_Obj/quenchTab2_Obj"), host.Show());
            Assert.DoesNotContain("quenchPower_Text", host.Show());
            Assert.Contains("Soul_Main/quenchMain_Obj/starPower_Obj/starPower_Text[2]  \"5 stars: HP3%\"", host.Show());

            // A drag from the second row replaces the star lines with that set's lines.
            Assert.True(host.Drag(SCROLL + "/quenchGrid_Obj/quenchSoulList[1]", SCROLL, 0.1f), host.Show());
            Assert.Contains("Soul_Main/quenchMain_Obj/starPower_Obj/starPower_Text[0]  \"1 stars: Physical ATK1%\"", host.Show());
            // Leaving for rightTab1_Obj hides the star lines too.
            Assert.True(host.Click(SOUL + "rightTab1_Obj"), host.Show());
            Assert.DoesNotContain("starPower_Text", host.Show());
            Assert.Empty(EngineHost.Errors);
        }
    }
}
