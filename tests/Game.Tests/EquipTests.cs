// The player levels up a unit's weapon from the lobby: party -> the weapon slot -> enhance; the server takes the
// gold that equip_level_data asks and keeps the new level, and the equipment screen shows it.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EquipTests
    {
        [Fact]
        public void TheWeaponLevelledUpIsPaidInGoldKeptByTheServerAndShown()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "equip-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/0"), host.Show());
                Assert.Contains("EquipUpgradeBoard/enhance_Obj/enhanceEquipLv_Obj/EquipLevel_Text  \"1 / 5\"", host.Show());
                Assert.Contains("EquipUpgradeBoard/enhance_Obj/enhanceNormal_Obj/enhanceCost_Obj  \"[gold] 100\"", host.Show());
                // the enhance tab shows neither the star-up tab's parts nor the limit break
                Assert.DoesNotContain("EquipUpgradeBoard/starUp_Obj", host.Show());
                Assert.DoesNotContain("enhanceLimitBreak_Obj", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Equip_Main/EquipUpgradeBoard/enhance_Obj/enhanceNormal_Obj/enhance_Btn"), host.Show());
                Assert.Contains("EquipUpgradeBoard/enhance_Obj/enhanceEquipLv_Obj/EquipLevel_Text  \"2 / 5\"", host.Show());
                Assert.Contains("Equip_Main/Equip_obj[0]/Level_Text  \"LV.2\"", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(2, (int)player.State["player/unit"]["unit_data"]["1001"]["equip_info"][0][0]);
                Assert.Equal(5000 - 100, (int)player.UserData["gold"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
