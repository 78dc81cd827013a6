// The player gives a unit gifts from the lobby: units -> a unit's card -> relationship -> the Flower Bouquet gift twice;
// the unit's intimacy level shown rises and the server keeps the level and the gifts spent. One-click use gives all the
// gifts held at once, and the grade reached is shown; the highest grade's pop-up shows its added stats and "Tap to close"
// only when its animation ends. The exceed tabs of a unit at relationship level 20 list its exceed
// skills, and one exceed grade up spends the materials shown, kept by the server; its point is put in a skill from the
// skill's slot and given back by Reset. Each tab shows only its own buttons and texts. The voices tab opens the lines of the grade
// reached, and a tap on an open one shows it in the talk bubble.
using System;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class RelationshipTests
    {
        [Fact]
        public void GiftsGivenInTheRelationshipRaiseTheUnitsIntimacyLevelShownAndKeptByTheServer()
        {
            // Each test sets its own fresh platform ID, so every test starts from a new player and
            // gifts or grades from one test never carry into another; finally clears it.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "relationship-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                // Path into the relationship screen: lobby units button, the first card's detail,
                // then its relationship button; the waits let the list and the pop-up open.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/0/HaveChar/charDetail_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/detailFrame_Obj/ButtonRect/relationship_Btn"), host.Show());
                host.Wait(1f);
                // Starting point for a new player: intimacy level 1 with 3 Flower Bouquets (90001)
                // held.
                Assert.Contains("Popup_Relationship/relationship_panel/level_text  \"1\"", host.Show());
                Assert.Contains("Popup_Relationship/relationship_panel/90001/countText  \"3\"", host.Show());

                // Each click on the gift's slot gives one bouquet; the waits let the level text
                // update between gifts.
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/relationship_panel/90001"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/relationship_panel/90001"), host.Show());
                host.Wait(1f);
                // Worked numbers: 3 held, 2 given, so 1 left, and the level goes from 1 to 2.
                Assert.Contains("Popup_Relationship/relationship_panel/level_text  \"2\"", host.Show());
                Assert.Contains("Popup_Relationship/relationship_panel/90001/countText  \"1\"", host.Show());

                // The server is checked only after the screen, so the UI and the stored state must
                // agree; the first card is unit 1001 in unit_data.
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(2, (int)player.State["player/unit"]["unit_data"]["1001"]["favorite_lv"]);
                // favorite_exp is 0 after the rise, so the two gifts give exactly the level and
                // leave no exp over.
                Assert.Equal(0, (int)player.State["player/unit"]["unit_data"]["1001"]["favorite_exp"]);
                Assert.Equal(1, (int)player.State["player/item"]["item_data"]["90001"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void OneClickGiftsGiveEveryGiftHeldAndShowTheGradeReached()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "relationship-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/0/HaveChar/charDetail_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/detailFrame_Obj/ButtonRect/relationship_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/relationship_panel/one_click_obj"), host.Show());
                // The preview shows level 3 before anything is spent.
                Assert.Contains("Popup_RelationOneClick/after_lv_text  \"3\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_RelationOneClick/confirm_btn"), host.Show());

                // Reaching grade 2 opens the grade-up pop-up; a tap on its mask closes it and
                // returns to the relationship panel.
                Assert.Contains("Popup_RelationshipGradeUp/relationIcon_obj/Text  \"Grade 2\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_RelationshipGradeUp/mask_image"), host.Show());
                Assert.Contains("Popup_Relationship/relationship_panel/level_text  \"3\"", host.Show());
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(3, (int)player.State["player/unit"]["unit_data"]["1001"]["favorite_lv"]);
                // Item 90002 falls to 0, which shows every one held was given.
                Assert.Equal(0, (int)player.State["player/item"]["item_data"]["90002"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TheHighestGradeReachedShowsItsStatsAndTapToCloseOnlyAfterItsAnimation()
        {
            // The ID is kept in a local because the player is created before the game boots.
            string platformId = "relationship-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                // Creating the player first lets the test set 5 of item 90003 before the client
                // loads, so one-click has enough to reach the highest grade.
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                player.State["player/item"]["item_data"]["90003"] = 5;
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/0/HaveChar/charDetail_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/detailFrame_Obj/ButtonRect/relationship_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/relationship_panel/one_click_obj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_RelationOneClick/confirm_btn"), host.Show());
                // One second in, the pop-up's title is up but its added stats (Number_Text) and
                // "Tap to close" are not yet shown.
                host.Wait(1f);
                string shown = host.Show();
                Assert.Contains("Popup_RelationshipHigherGradeUp/title_text  \"Relationship up!\"", shown);
                Assert.DoesNotContain("Number_Text", shown);
                Assert.DoesNotContain("Tap to close", shown);
                // Twenty more seconds let the animation end; only then do the cloned stat row and
                // the tap text appear.
                host.Wait(20f);
                shown = host.Show();
                Assert.Contains("Popup_RelationshipHigherGradeUp/state_obj/add_state_obj(Clone)/Number_Text", shown);
                Assert.Contains("Popup_RelationshipHigherGradeUp/tap_obj/button_text  \"Tap to close\"", shown);
                // The stale snapshot is used only as the failure message; after the tap the pop-up
                // is gone from the tree.
                Assert.True(host.Click("MainCamera/Canvas/Popup_RelationshipHigherGradeUp/mask_image"), shown);
                Assert.DoesNotContain("Popup_RelationshipHigherGradeUp", host.Show());
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TheExceedTabListsTheSkillsAndAGradeUpIsKeptByTheServer()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "relationship-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                host.Wait(1f);
                // The third card (index 2) is unit 1003, which the server checks at the end use.
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/2/HaveChar/charDetail_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/detailFrame_Obj/ButtonRect/relationship_Btn"), host.Show());
                // On the relationship tab the exceed skill info button is absent, and on the
                // exceed tab the relationship tab's one_click_obj and "Stat bonus" are absent, so
                // each tab shows only its own controls.
                Assert.DoesNotContain("exceed_skill_info_btn", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/exceed_tab"), host.Show());
                // A skill slot starts with 0 points.
                Assert.Contains("Popup_Relationship/exceed_panel/group_1/layer_1/x_1/point_Text  \"0\"", host.Show());
                Assert.DoesNotContain("one_click_obj", host.Show());
                Assert.DoesNotContain("Stat bonus", host.Show());
                // The skill list pop-up names the exceed skills and is closed before switching
                // tabs.
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/exceed_panel/exceed_skill_info_btn"), host.Show());
                Assert.Contains("Popup_ExceedSkill_List/x_2/Name_Text  \"Awakened Blade\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ExceedSkill_List/close_btn"), host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/exceed_levelup_tab"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/exceed_level_up_panel/exceedGradeUp_btn"), host.Show());
                // The materials text reads 10/5: 10 breath held against 5 needed; after confirm
                // the server keeps 10 - 5 = 5.
                Assert.Contains("Popup_ExceedGradeUp/breath/Item_Amount_Text  \"10/5\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ExceedGradeUp/confirm_btn"), host.Show());
                Assert.DoesNotContain("Popup_ExceedGradeUp", host.Show());
                // The pop-up closes and the panel shows exceed grade 1.
                Assert.Contains("Popup_Relationship/exceed_level_up_panel/exceedGrade_text  \"1\"", host.Show());
                // the grade's point spent on the first skill from its slot, then given back by Reset
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/exceed_tab"), host.Show());
                // Clicking the first slot spends the grade's one point there (0 to 1); Reset with
                // its confirm gives it back (1 to 0).
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/exceed_panel/group_1/layer_1/x_1"), host.Show());
                Assert.Contains("Popup_Relationship/exceed_panel/group_1/layer_1/x_1/point_Text  \"1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/exceed_panel/reset_point_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ExceedSkill_Reset/confirm_btn"), host.Show());
                Assert.Contains("Popup_Relationship/exceed_panel/group_1/layer_1/x_1/point_Text  \"0\"", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Server state after the whole run: grade 1, the point back unspent (exceed_point
                // 1), 5 breath left and no skill points recorded in exceed_info.
                Assert.Equal(1, (int)player.State["player/unit"]["unit_data"]["1003"]["exceed_lv"]);
                Assert.Equal(1, (int)player.State["player/unit"]["unit_data"]["1003"]["exceed_point"]);
                Assert.Equal(5, (int)player.State["player/item"]["item_data"]["breath"]);
                Assert.Empty(player.State["player/unit"]["unit_data"]["1003"]["exceed_info"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TheVoicesTabOpensTheLinesOfTheGradeReachedAndATapShowsItsLine()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "relationship-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/0/HaveChar/charDetail_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/detailFrame_Obj/ButtonRect/relationship_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/sound_tab"), host.Show());
                // Rows are cloned, so each is found by this prefix plus its index after "#".
                string row = "MainCamera/Canvas/Popup_Relationship/sound_panel/sound_obj(Clone)#";
                // Row 3 is locked until grade 2; clicking it still succeeds but shows no talk
                // bubble text.
                Assert.Equal("Reach Grade 2 to unlock.", host.Find(row + "3/lockedObj/Locked_Text").GetComponent<Text>().text);
                Assert.True(host.Click(row + "3"), host.Show());
                Assert.DoesNotContain("Talk_Text", host.Show());
                // Row 1 is open, and a tap puts its line in the talk bubble.
                Assert.True(host.Click(row + "1"), host.Show());
                Assert.Contains("Popup_Relationship/talking_obj/Talking_Image/Talk_Text  \"Let's go.\"", host.Show());

                // one-click gifts reach grade 2: its lines open
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/relation_tab"), host.Show());
                // The grade-up pop-up from one-click must be closed by its mask before the voices
                // tab can be clicked again.
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/relationship_panel/one_click_obj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_RelationOneClick/confirm_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_RelationshipGradeUp/mask_image"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_Relationship/sound_tab"), host.Show());
                // host.Find gives null once a row's lock object is gone: row 3 is now open, while
                // row 5 still needs a higher grade.
                Assert.Null(host.Find(row + "3/lockedObj"));
                Assert.NotNull(host.Find(row + "5/lockedObj"));
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
