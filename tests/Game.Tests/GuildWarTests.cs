// A guild holding a castle builds up one of its defences: guild island -> castle -> guild war tab -> the castle's defend
// button -> the war screen -> the gate -> build -> confirm.
using System;
using Player;
using Xunit;

namespace Game.Tests
{
    public class GuildWarTests
    {
        [Fact]
        public void AHeldCastlesGateIsBuiltUpFromTheWarScreenAndTheServerKeepsIt()
        {
            string platformId = "guildwar-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                string name = "Keep" + platformId.Substring(platformId.Length - 4);
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                GameServer.Corps corps = GameServer.Guild.Found(player, name, "1", 1);
                GameServer.GuildWar.Hold(corps, "castle_01");
                int quartz = (int)player.State["player/query_quartz"]["quartz_data"]["free"];

                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                host.Wait(8f);
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleTab_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleView_obj/castle_01/startBattle_btn"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/main_OBj"), host.Show());
                Assert.Contains("GuildWar_Main/mainCastleMenu_Obj/mainCastleCount_Text  \"1 / 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/mainCastleMenu_Obj/mainCastleMask_Obj"), host.Show());

                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/door_Obj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/buildingMenu_Obj/buildingMenu_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_BuildingConfirm/confirm_Btn"), host.Show());

                Assert.Equal(1, (int)GameServer.GuildWar.Building(corps, "castle_01", "war_door")["lv"]);
                Assert.Equal(0, (int)GameServer.GuildWar.Building(corps, "castle_01", "war_tower")["lv"]);
                Assert.True((int)player.State["player/query_quartz"]["quartz_data"]["free"] < quartz);
                Assert.Matches("buildingLv_Text  \"[^\"]*1\"", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
