// A new player's unit grows on the forging screen (lobby -> party -> forging) once the player is level 2 (stages 1-1
// and 1-2 won, then back to the lobby): an EXP item and the one-key level-up raise it to the player's level (a second
// one-key is refused there; sorted by level, the unit list puts it first), its limit is broken and its star raised with
// the template's materials and fragments; skill points run out after a skill level-up and are bought with quartz. The
// server keeps each change and takes each price. A unit fought as an enemy keeps its own power. A unit already at the
// highest quality and star opens in the lobby, the members list and the forging screen, its pages telling it is at
// its highest. The day's skill point refills stop at the VIP level's limit.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// OpenForging brings a fresh player to level 2 by fighting stages 1-1 and 1-2 through
    /// StageLevelUpTests.Fight. It then dismisses the popups that follow and opens forging for the
    /// first unit; three tests start from it. The other two create the player on the server with
    /// Players.Create and edit its unit or VIP state before booting the game, so the client loads
    /// the edited values. Every test has GAME_PLATFORM_ID set, either itself or through
    /// OpenForging, and clears it in finally. The asserts compare the screen dump with the server's
    /// JSON after each step.
    /// </summary>
    public class ForgingTests
    {
        /// <summary>
        /// Sets GAME_PLATFORM_ID itself, so callers only clear it in finally. The player is looked
        /// up only after both stages, and the level check then confirms that both stages counted.
        /// </summary>
        static PlayerHost OpenForging(string name, out GameServer.Player player)
        {
            string platformId = name + "-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
            StageLevelUpTests.Fight(host, "main_0101");
            Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
            // The five-second waits after each continue let the next scene settle before it is
            // clicked.
            host.Wait(5f);
            StageLevelUpTests.Fight(host, "main_0102");
            // The player level-up popup comes after 1-2 only, ahead of the stage finish popup. The
            // first-purchase offer and Back_Btn then lead to the lobby.
            Assert.True(host.Click("MainCamera/Canvas/Popup_PlayerLevelUp/ok_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
            host.Wait(5f);
            Assert.True(host.Click("MainCamera/Canvas/Popup_NewFirstPurchase/closeBtnObj"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
            host.Wait(3f);
            player = GameServer.Players.Find("S1", platformId);
            Assert.Equal(2, (int)player.UserData["level"]);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Party_Main/charForging_btn"), host.Show());
            host.Wait(1f);
            return host;
        }

        [Fact]
        public void AUnitIsLevelledLimitBrokenAndStarredUpWithTheTemplatesMaterials()
        {
            try
            {
                GameServer.Player player;
                PlayerHost host = OpenForging("forging", out player);
                // unit and items point into the server's JSON and are read again after each click.
                JObject unit = (JObject)player.State["player/unit"]["unit_data"]["1001"];
                JObject items = (JObject)player.State["player/item"]["item_data"];

                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/lvUpPage_obj/charUpGrade/exp_water_01"), host.Show());
                host.Wait(1f);
                // One exp_water_01 gives 100 exp, and the bar shows 100 of the 160 needed for
                // level 2.
                Assert.Equal(100, (int)unit["exp"]);
                Assert.Contains("charInfo/exp_obj/exp_text  \"100/160\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/lvUpPage_obj/charUpGrade/levelUp_Btn"), host.Show());
                Assert.Contains("Popup_OneKeyLevelUp/afterLv_text  \"2\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_OneKeyLevelUp/confirm_btn"), host.Show());
                Assert.Equal(2, (int)unit["lv"]);
                // The sum is the 100 held plus 300 and 100 from the remaining potions, minus the
                // 160 used for level 2, leaving 340 carried over.
                Assert.Equal(100 + 300 + 100 - 160, (int)unit["exp"]);
                Assert.Equal(0, (int)items["exp_water_01"] + (int)items["exp_water_02"]);
                // Unit 1001 is now at the player's level of 2, so the button opens no popup.
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/lvUpPage_obj/charUpGrade/levelUp_Btn"), host.Show());
                Assert.DoesNotContain("Popup_OneKeyLevelUp", host.Show());
                // the unit list sorted by level: the levelled unit first, then the others as the server lists them; the sort
                // list, closed at first, opens and closes again with its mask
                Assert.DoesNotContain("Member_Bot/sortlist_obj", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Member_Bot/sort_Obj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Member_Bot/sortlist_obj/level_Btn"), host.Show());
                // The regex collects unit ids in dump order; each row line ends in "  click".
                Assert.Equal(new[] { "1001", "101", "1002", "1003" },
                    Regex.Matches(host.Show(), "Member_Bot/(\\d+)  click").Select(m => m.Groups[1].Value));
                Assert.True(host.Click("MainCamera/Canvas/Member_Bot/sortlist_obj/sortMask_Obj"), host.Show());
                Assert.DoesNotContain("Member_Bot/sortlist_obj", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/limit_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/limitPage_obj/charLimitBreak/limitBreak_btn"), host.Show());
                // The long wait lets the success popup appear before it is read.
                host.Wait(12f);
                Assert.Contains("Popup_LimitBreakSuccess/newQuality_text  \"Aria + 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_LimitBreakSuccess/tab_btn"), host.Show());
                Assert.Equal(1, (int)unit["quality_lv"]);
                // breath falls to 0, so the second press below leaves quality_lv at 1.
                Assert.Equal(0, (int)items["breath"]);
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/limitPage_obj/charLimitBreak/limitBreak_btn"), host.Show());
                Assert.Equal(1, (int)unit["quality_lv"]);

                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/starUp_btn"), host.Show());
                // Colour tags are stripped so the fragment count compares as plain text: 20 held
                // of 20 needed.
                Assert.Contains("charStarUp/fragmentAmount_text  \"20/20\"", host.Show().Replace("<color=#FFFFFFFF>", "").Replace("</color>", ""));
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/starUp_obj/charStarUp/charFragment_btn"), host.Show());
                host.Wait(10f);
                Assert.Contains("Popup_StarUp/name_text  \"Aria + 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_StarUp/tab_btn"), host.Show());
                Assert.Equal(2, (int)unit["star_lv"]);
                Assert.Equal(0, (int)items["frag_1001"]);
                // Starting gold of 5300 minus the two gold prices paid in this test, 1000 and
                // 2000, leaves 2300.
                Assert.Equal(5300 - 1000 - 2000, (int)player.UserData["gold"]);
                // With frag_1001 at 0, a second star up leaves star_lv at 2.
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/starUp_obj/charStarUp/charFragment_btn"), host.Show());
                Assert.Equal(2, (int)unit["star_lv"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        // Stages 1-1 and 1-2 fight Bran and Cyra as enemies: Cyra's power stays her own (the formula's, as the server
        // seeds it) and rises at her level-up
        [Fact]
        public void AUnitsPowerIsItsOwnAfterABattleAgainstItsLikenessAndRisesAtALevelUp()
        {
            try
            {
                PlayerHost host = OpenForging("power", out _);
                // Unit 1003 shows power 303 before the one-key level-up and 305 after it. The rise
                // panel's +2 is 305 - 303.
                Assert.True(host.Click("MainCamera/Canvas/Member_Bot/1003"), host.Show());
                Assert.Contains("leftFrame/charInfo/power_obj/Value_Text  \"303\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/lvUpPage_obj/charUpGrade/levelUp_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_OneKeyLevelUp/confirm_btn"), host.Show());
                string shown = host.Show();
                Assert.Contains("leftFrame/charInfo/power_obj/Value_Text  \"305\"", shown);
                Assert.Contains("powerShow_Obj/plus_Text  \"+2\"", shown);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void SkillPointsRunOutAndAreBoughtWithQuartz()
        {
            try
            {
                GameServer.Player player;
                PlayerHost host = OpenForging("skillpoint", out player);
                // The one-key level-up of unit 1001 runs before the skill page is opened.
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/lvUpPage_obj/charUpGrade/levelUp_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_OneKeyLevelUp/confirm_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/skillUp_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/skillUp_obj/charSkillUp/skills_btn[0]/up_btn"), host.Show());
                host.Wait(1f);
                // One skill level-up spends every skill point held.
                Assert.Equal(0, (int)player.UserData["skill_point"]);
                // With no points left, the next up press opens the buy popup instead.
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/skillUp_obj/charSkillUp/skills_btn[2]/up_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_BuySkillPoint/buy_btn"), host.Show());

                // One purchase refills the points to 20 of 20 and counts one refill bought today.
                Assert.Contains("charSkillUp/skill_obj/Value_Text  \"20/20\"", host.Show());
                Assert.Equal(20, (int)player.UserData["skill_point"]);
                Assert.Equal(1, (int)player.State["player/vip_status"]["vip_status"]["buy_sp_count"]);
                JObject quartz = (JObject)player.State["player/query_quartz"]["quartz_data"];
                // free and paid are summed, so the check holds whichever pool the 50 quartz came
                // from: 300 - 50 = 250.
                Assert.Equal(300 - 50, (int)quartz["free"] + (int)quartz["paid"]);
                Assert.Equal(2, (int)player.State["player/unit"]["unit_data"]["1001"]["skill_info"][0]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void AUnitAtTheHighestQualityAndStarOpensAndItsPagesTellItIsAtItsHighest()
        {
            string platformId = "forgingmax-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                // The player is created on the server before the game boots, so the client's first
                // load already carries quality 5 and star 5.
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                JObject unit = (JObject)player.State["player/unit"]["unit_data"]["1001"];
                unit["quality_lv"] = 5;
                unit["star_lv"] = 5;
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                host.Wait(1f);
                // The member list shows the quality as a name suffix: Aria+5.
                Assert.Contains("PartyUnitSelect_Main/0/name_Text  \"Aria+5\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/charForging_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/limit_btn"), host.Show());
                // At the highest quality, the press only shows a tip, and quality_lv stays 5, as
                // the check below confirms.
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/limitPage_obj/charLimitBreak/limitBreak_btn"), host.Show());
                Assert.Contains("charLimitBreak/tip_text  \"The limit break is at its highest.\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/starUp_btn"), host.Show());
                // The star-up page shows MAX in place of a gold cost.
                Assert.Contains("charStarUp/sixStarGoldCostText  \"MAX\"", host.Show());
                Assert.Equal(5, (int)unit["quality_lv"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void SkillPointRefillsStopAtTheVipLevelsLimit()
        {
            string platformId = "skillpointlimit-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                // VIP 0 allows three refills a day, all bought
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                player.State["player/unit"]["unit_data"]["1001"]["lv"] = 5;
                // With zero points, the up press opens the buy popup.
                player.UserData["skill_point"] = 0;
                player.State["player/vip_status"]["vip_status"]["buy_sp_count"] = 3;
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/charForging_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/skillUp_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/skillUp_obj/charSkillUp/skills_btn[0]/up_btn"), host.Show());
                Assert.Contains("Popup_BuySkillPoint/tip_Text  \"Refills bought today: 3/3\"", host.Show());
                // the toast lasts 1 s: clicked without the Player's settling time
                Assert.True(EngineHost.Click(host.Find("MainCamera/Canvas/Popup_BuySkillPoint/buy_btn")));
                // 0.5 s lies within the toast's 1 s, so the toast is still on screen when read.
                EngineHost.RunFor(0.5f);
                Assert.Contains("Popup_ToastMessage/message_Text  \"No skill point refills left today.\"", host.Show());
                // The wait lets the toast pass before the server checks.
                host.Wait(2f);

                Assert.Equal(3, (int)player.State["player/vip_status"]["vip_status"]["buy_sp_count"]);
                Assert.Equal(0, (int)player.UserData["skill_point"]);
                JObject quartz = (JObject)player.State["player/query_quartz"]["quartz_data"];
                // The full 300 quartz remains, because the refused refill takes nothing.
                Assert.Equal(300, (int)quartz["free"] + (int)quartz["paid"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
