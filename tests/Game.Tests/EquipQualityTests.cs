// The player raises a unit's weapon's quality from the lobby once the weapon is at its level cap (5) and the unit at
// level 15: party -> the weapon slot -> level break; the server takes the gold and the materials equip_quality_data
// asks and keeps the new quality, the quality-up pop-up plays and, once tapped, the equipment screen shows the weapon's
// new level cap. A weapon already at the highest quality (5) opens in the lobby, the members list and the equipment
// screen.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EquipQualityTests
    {
        [Fact]
        public void TheWeaponsQualityRaisedIsPaidInGoldAndMaterialsKeptByTheServerAndShown()
        {
            string platformId = "equipquality-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                // The account is created on the server before the Player boots, so the lobby loads
                // these edited values.
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                // Unit 1001 is raised to level 15, the unit level the quality-up needs.
                player.State["player/unit"]["unit_data"]["1001"]["lv"] = 15;
                // equip_info[0] is the weapon. Index 0 is set to the level cap of 5, which the
                // board shows as "5 / 5".
                player.State["player/unit"]["unit_data"]["1001"]["equip_info"][0][0] = 5;
                // Two of each material are given, and both counts must reach 0 afterwards. The
                // quality-up therefore consumes exactly two of each.
                player.State["player/item"]["item_data"]["equip_fragment"] = 2;
                player.State["player/item"]["item_data"]["40001"] = 2;

                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/0"), host.Show());
                Assert.Contains("EquipUpgradeBoard/enhance_Obj/enhanceEquipLv_Obj/EquipLevel_Text  \"5 / 5\"", host.Show());
                // The level-break cost shown, 1,000 gold, is what the server later takes.
                Assert.Contains("EquipUpgradeBoard/enhance_Obj/enhanceLimitBreak_Obj/levelbreakCost_Obj  \"[gold] 1,000\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/enhance_Obj/enhanceLimitBreak_Obj/levelBreak_Btn"), host.Show());
                // The quality-up pop-up needs time to play before its name text can be read.
                host.Wait(5f);
                Assert.Contains("Popup_EquipQualityUp/name_text  \"Aria's Weapon\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EquipQualityUp/tab_btn"), host.Show());
                // Tapping the pop-up removes it entirely from the screen.
                Assert.DoesNotContain("Popup_EquipQualityUp/", host.Show());
                // The level stays 5 while the cap rises from 5 to 10 with the new quality.
                Assert.Contains("EquipUpgradeBoard/enhance_Obj/enhanceEquipLv_Obj/EquipLevel_Text  \"5 / 10\"", host.Show());

                Assert.Contains("Equip_Main/Equip_obj[0]/Plus_Text  \"+1\"", host.Show());
                // Index 1 of the weapon's entry is its quality, raised from 0 to 1 and shown as
                // "+1".
                Assert.Equal(1, (int)player.State["player/unit"]["unit_data"]["1001"]["equip_info"][0][1]);
                // The new account starts with 5000 gold, and 1000 are taken for the break.
                Assert.Equal(5000 - 1000, (int)player.UserData["gold"]);
                Assert.Equal(0, (int)player.State["player/item"]["item_data"]["equip_fragment"]);
                Assert.Equal(0, (int)player.State["player/item"]["item_data"]["40001"]);
                // Any logged engine error fails the test.
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void AWeaponAtTheHighestQualityOpensInTheLobbyTheMembersListAndTheEquipmentScreen()
        {
            string platformId = "equipqualitymax-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                // The weapon's quality (index 1) is set straight to 5, the highest.
                player.State["player/unit"]["unit_data"]["1001"]["equip_info"][0][1] = 5;
                // Gold is set to 0 for the highest-quality case.
                player.UserData["gold"] = 0;

                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                // The members list needs a moment to fill its rows before the first row's name is
                // read.
                host.Wait(1f);
                Assert.Contains("PartyUnitSelect_Main/0/name_Text  \"Aria+0\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/0"), host.Show());
                // At quality 5, a level-1 weapon shows a cap of 30, and the slot shows "+5".
                Assert.Contains("EquipUpgradeBoard/enhance_Obj/enhanceEquipLv_Obj/EquipLevel_Text  \"1 / 30\"", host.Show());
                Assert.Contains("Equip_Main/Equip_obj[0]/Plus_Text  \"+5\"", host.Show());
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
