// The player raises a unit's weapon by a star from the lobby: party -> the weapon slot -> the star-up tab -> star up;
// the server takes the rarity stone and the weapon's material that equip_rarity_data asks and keeps the new star, the
// star-up pop-up shows the weapon and, once tapped, the equipment screen shows the new star and the next star's cost.
// The star taken down again (confirmed in its pop-up) costs the quartz the pop-up shows (that of the star it goes down
// to: none) and gives the materials back; with no star left the star-down is refused.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Two facts, each on its own fresh account. The star-down fact first repeats the star-up, so
    /// it has a star to take down.
    /// </summary>
    public class EquipStarTests
    {
        [Fact]
        public void TheWeaponsStarRaisedIsPaidInMaterialsKeptByTheServerAndShown()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "equipstar-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                // Party_Main/0 opens the first party slot's equipment; the server checks below
                // read unit 1001's first equip entry.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/0"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/upgradeTab_Obj"), host.Show());
                // The star-up tab hides the enhance parts, just as the enhance tab hides the
                // star-up parts.
                Assert.DoesNotContain("EquipUpgradeBoard/enhance_Obj", host.Show());
                // Counts read have/need: "1/1" means the one rarity stone and the one fragment
                // asked for are in hand.
                Assert.Contains("EquipUpgradeBoard/starUp_Obj/rarity_stone/countText  \"1/1\"", host.Show());
                Assert.Contains("EquipUpgradeBoard/starUp_Obj/equip_fragment/countText  \"1/1\"", host.Show());
                // Star_Control/0 is the first star shown; its absence shows the weapon starts with
                // no star.
                Assert.Null(host.Find("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/starUp_Obj/starUpBeforeEquipControl/Star_Control/0"));

                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/starUp_Obj/starUp_Btn"), host.Show());
                // The wait lets the star-up pop-up come up before its name is read.
                host.Wait(5f);
                Assert.Contains("Popup_EquipStarUp/name_text  \"Aria's Weapon\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EquipStarUp/tab_btn"), host.Show());
                Assert.DoesNotContain("Popup_EquipStarUp/", host.Show());
                Assert.NotNull(host.Find("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/starUp_Obj/starUpBeforeEquipControl/Star_Control/0"));
                Assert.NotNull(host.Find("MainCamera/Canvas/Equip_Main/Equip_obj[0]/Star_Control/0"));
                // After the star-up the stone is spent and the next star asks for 2, so the count
                // reads "0/2".
                Assert.Contains("EquipUpgradeBoard/starUp_Obj/rarity_stone/countText  \"0/2\"", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // In equip_info[0], index 0 holds the level, index 1 the quality and index 2 the
                // star, as the level, quality and star tests read them.
                Assert.Equal(1, (int)player.State["player/unit"]["unit_data"]["1001"]["equip_info"][0][2]);
                // Both materials fall from 1 to 0.
                Assert.Equal(0, (int)player.State["player/item"]["item_data"]["rarity_stone"]);
                Assert.Equal(0, (int)player.State["player/item"]["item_data"]["equip_fragment"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TheWeaponsStarTakenDownGivesItsMaterialsBackForQuartz()
        {
            // A separate id keeps this fact's account apart from the star-up fact's account.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "equipstardown-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/0"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/upgradeTab_Obj"), host.Show());
                // The same star-up as the fact above, without its checks, to bring the star to 1.
                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/starUp_Obj/starUp_Btn"), host.Show());
                host.Wait(5f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_EquipStarUp/tab_btn"), host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/starUp_Obj/starDown_Btn"), host.Show());
                // The confirm pop-up lists the one stone given back. The cost text is matched
                // without its closing quote, so only its start has to match.
                Assert.Contains("Popup_EquipDowngradeConfirm/rarity_stone/countText  \"1\"", host.Show());
                Assert.Contains("Popup_EquipDowngradeConfirm/cost_Text  \"Take the star down to 0 for 0 quartz?", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EquipDowngradeConfirm/confirmBtn"), host.Show());
                // Back at star 0, the board again reads 1/1, since the stone was returned.
                Assert.Contains("EquipUpgradeBoard/starUp_Obj/rarity_stone/countText  \"1/1\"", host.Show());
                Assert.Equal(0, (int)player.State["player/unit"]["unit_data"]["1001"]["equip_info"][0][2]);
                Assert.Equal(1, (int)player.State["player/item"]["item_data"]["rarity_stone"]);
                Assert.Equal(1, (int)player.State["player/item"]["item_data"]["equip_fragment"]);
                Newtonsoft.Json.Linq.JToken quartz = player.State["player/query_quartz"]["quartz_data"];
                // Free and paid quartz are summed so the check holds whichever pool pays. 300 - 0
                // is the starting 300 less the 0 quartz the pop-up showed.
                Assert.Equal(300 - 0, (int)quartz["free"] + (int)quartz["paid"]);

                // At star 0 the star-down button opens no pop-up, which is how the refusal shows.
                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/starUp_Obj/starDown_Btn"), host.Show());
                Assert.DoesNotContain("Popup_EquipDowngradeConfirm", host.Show());
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
