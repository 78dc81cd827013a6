// The player levels up a unit's weapon with the one-key button from the lobby: party -> the weapon slot -> one-key
// enhance raises it as far as the gold allows (to its level cap); the server takes the sum of the gold that
// equip_level_data asks for each level and keeps the new level, and the equipment screen shows it.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EquipOneKeyTests
    {
        [Fact]
        public void TheOneKeyLevelUpRaisesTheWeaponToItsCapPayingEachLevelsGold()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "equip-onekey-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/0"), host.Show());
                Assert.Contains("EquipUpgradeBoard/enhance_Obj/enhanceEquipLv_Obj/EquipLevel_Text  \"1 / 5\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/enhance_Obj/enhanceNormal_Obj/oneKeyEnhance_Btn"), host.Show());
                Assert.Contains("EquipUpgradeBoard/enhance_Obj/enhanceEquipLv_Obj/EquipLevel_Text  \"5 / 5\"", host.Show());
                Assert.Contains("Equip_Main/Equip_obj[0]/Level_Text  \"LV.5\"", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(5, (int)player.State["player/unit"]["unit_data"]["1001"]["equip_info"][0][0]);
                // equip_level_data gold_cost of levels 2, 3, 4 and 5
                Assert.Equal(5000 - (100 + 150 + 200 + 250), (int)player.UserData["gold"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
