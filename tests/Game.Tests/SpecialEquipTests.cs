// The player strengthens a unit's medal from the lobby: party -> the unit -> the medal slot -> its polish; two small
// polishes of the new player's raise it a level, kept by the server, and with none left the polish is refused.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SpecialEquipTests
    {
        [Fact]
        public void TheMedalFedItsPolishLevelsUpAndTheServerKeepsIt()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "specialequip-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // Taken before the clicks; its State is read afterwards to see what the server
                // kept.
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/0"), host.Show());
                // Slot index 4 is the medal slot; the same index is used in the server's
                // equip_info below.
                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/Equip_obj[4]"), host.Show());
                Assert.Contains("EquipUpgradeBoard/enhance_Obj/enhanceEquipName_Text  \"Aria's Medal+0\"", host.Show());
                // Each click spends one token_exp_01. Two clicks take the medal from +0 to level 2
                // of a maximum of 5.
                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/enhance_Obj/enhanceSpecial_Obj/token_exp_01"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/enhance_Obj/enhanceSpecial_Obj/token_exp_01"), host.Show());

                Assert.Contains("EquipUpgradeBoard/enhance_Obj/enhanceEquipLv_Obj/EquipLevel_Text  \"2 / 5\"", host.Show());
                Assert.Contains("Equip_obj[4]/Level_Text  \"LV.2\"", host.Show());
                // equip_info[4] is the medal's entry, and its element 0 is the level.
                Assert.Equal(2, (int)player.State["player/unit"]["unit_data"]["1001"]["equip_info"][4][0]);
                // Both tokens were spent, leaving a count of 0 rather than a removed entry.
                Assert.Equal(0, (int)player.State["player/item"]["item_data"]["token_exp_01"]);
                // With no token left, the click still lands and returns true. Only the unchanged
                // level on the next line shows the polish was refused.
                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/enhance_Obj/enhanceSpecial_Obj/token_exp_01"), host.Show());
                Assert.Equal(2, (int)player.State["player/unit"]["unit_data"]["1001"]["equip_info"][4][0]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
