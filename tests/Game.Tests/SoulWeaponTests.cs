// The player puts a soul weapon on a unit from the lobby: training menu -> soul weapons -> the weapon in the list ->
// equip; the server keeps the weapon on the unit's first space, and the screen shows it there with the stat it adds.
// Its combine pop-up levels two spare copies up into one, kept by the server for the gold shown.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Two tests that drive a booted game client and its in-process server through the screen. Each
    /// runs under its own platform id, so the server player it inspects is the one made for that
    /// run.
    /// </summary>
    public class SoulWeaponTests
    {
        [Fact]
        public void TheSoulWeaponEquippedOnAUnitIsKeptByTheServerAndShownOnItsSpace()
        {
            // The same variable is read back below to find this run's player on server "S1". The
            // Guid suffix keeps runs from sharing a player.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "soulweapon-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                // Click's result only says the click landed. Passing Show() as the message puts
                // the whole screen dump into any failure.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/soul_weapon_btn"), host.Show());
                Assert.Contains("SoulWeapon_Main/soulWeaponList_Obj(Clone)/70001/nameText  \"Spirit Blade\"", host.Show());
                // Before equipping, the first board space shows as an empty space that can be
                // clicked.
                Assert.Contains("SoulWeapon_Main/soulWeaponBoard_Obj[0]/emptyorLock_Obj  click", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/SoulWeapon_Main/soulWeaponList_Obj(Clone)/70001"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/SoulWeapon_Main/equip_Btn"), host.Show());
                Assert.Contains("SoulWeapon_Main/soulWeaponBoard_Obj[0]/70001/nameText  \"Spirit Blade\"", host.Show());
                Assert.Contains("SoulWeapon_Main/nowEquipOn_Obj/Value_Text  \"Aria\"", host.Show());
                // Once the weapon sits on the unit, its total bonus reads +10%.
                Assert.Contains("SoulWeapon_Main/totalPlusValue_Obj(Clone)/beforeValue_Text  \"+10%\"", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Board space [0] on screen is stored by the server as space 1, under weapon entry
                // "1" for unit 1001.
                Assert.Equal(1001, (int)player.State["player/get_lng_list"]["lng_data"]["1"]["unit_id"]);
                Assert.Equal(1, (int)player.State["player/get_lng_list"]["lng_data"]["1"]["space"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                // This is cleared even when an assert fails, so no later test inherits this run's
                // id.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TwoSpareSoulWeaponsLevelUpIntoOneKeptByTheServer()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "soulweapon-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Gold is read before the combine so the charge can be checked against the price
                // the pop-up shows.
                int gold = (int)player.UserData["gold"];
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/soul_weapon_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/SoulWeapon_Main/soulWeaponList_Obj(Clone)/70001"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/SoulWeapon_Main/combine_Btn"), host.Show());
                // The expected text comes from the same localized template filled with 2, so the
                // check holds in any language.
                Assert.Contains("Popup_SoulWeaponCombine/ownCount_Text  \"" + ElneRo.Localization.GetString("030000033", 2) + "\"", host.Show());
                Assert.Contains("Popup_SoulWeaponCombine/plusValue_obj/afterValue_Text  \"+15%\"", host.Show());
                // Reads the price off the screen. The needCoin_Text line looks like path  "N", so
                // splitting on quotes and taking part [1] gives N. First throws if the pop-up
                // shows no such line.
                string cost = host.Show().Split('\n').First(l => l.Contains("Popup_SoulWeaponCombine/needCoin_Text")).Split('"')[1];
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulWeaponCombine/combine_Btn"), host.Show());
                // After the combine the count falls to 0: both spare copies were used up.
                Assert.Contains("Popup_SoulWeaponCombine/ownCount_Text  \"" + ElneRo.Localization.GetString("030000033", 0) + "\"", host.Show());

                JObject weapons = (JObject)player.State["player/get_lng_list"]["lng_data"];
                // Exactly one weapon entry remains and its lv is 2, so the copies merged into one
                // rather than a new one being added.
                Assert.Equal(new[] { 2 }, weapons.Properties().Select(w => (int)w.Value["lv"]));
                Assert.Equal(gold - int.Parse(cost), (int)player.UserData["gold"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
