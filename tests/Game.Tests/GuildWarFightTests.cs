// A new player applies to the server's approving guild (Moonlight of Data/Others) and quick-joins its free guild (Sunrise, holding castle_04 in its siege with a damaged
// tower and attacking Moonlight's castle_02): the tower is mended from the war screen, and a door of the attacked castle
// is attacked: its battle is fought and the war screen comes back. The server keeps the mended hp, the damage and the
// day's battles.
using System;
using System.Text.RegularExpressions;
using Player;
using Xunit;

namespace Game.Tests
{
    public class GuildWarFightTests
    {
        // The guild list's row of the guild of that name (guilds that other tests founded on the server are listed too).
        static string Row(PlayerHost host, string name)
        {
            Match row = Regex.Match(host.Show(), "Popup_ALLGuildList/allListView_obj/allGuildList_scrollView/Root/(\\d+)/name_text  \"" + name + "\"");
            Assert.True(row.Success, host.Show());
            return "MainCamera/Canvas/Popup_ALLGuildList/allListView_obj/allGuildList_scrollView/Root/" + row.Groups[1].Value;
        }

        [Fact]
        public void AHeldTowerIsMendedAndTheTargetsDoorAttacked()
        {
            string platformId = "guildwarfight-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                Assert.True(host.Click(Row(host, "Moonlight")), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/guild_view/join_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                Assert.Contains(GameServer.Players.Find("S1", platformId), GameServer.GuildWar.HolderOf("S1", "castle_02").Applications);
                Assert.True(host.Click(Row(host, "Sunrise")), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/guild_view/fastJoin_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                host.Wait(8f);
                Assert.Contains("GuildIsland_Main/guild_title_text  \"Sunrise\"", host.Show());
                GameServer.Player player = GameServer.Players.Find("S1", platformId);
                GameServer.Corps sunrise = GameServer.Guild.Of(player);

                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleTab_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleView_obj/castle_04/startBattle_btn"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/tower_Obj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/buildingMenu_Obj/buildingMenu_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_BuildingFixConfirm/confirm_Btn"), host.Show());
                Assert.Contains("GuildWar_Main/buildingMenu_Obj/buildingHp_Text  \"5,000,000 / 5,000,000\"", host.Show());
                Assert.Equal(5000000L, (long)GameServer.GuildWar.Building(sunrise, "castle_04", "war_tower")["hp"]);

                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/back_Btn"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleTab_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleView_obj/castle_02/goGuildBattle_btn"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/door_Obj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/buildingMenu_Obj/buildingMenu_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_AttackBuildingConfirm/confirm_Btn"), host.Show());
                host.Wait(90f);
                Assert.Contains("GuildWar_Main/door_Obj/hp_Text  \"98%\"", host.Show());
                GameServer.Corps moonlight = GameServer.GuildWar.HolderOf("S1", "castle_02");
                Assert.True((long)GameServer.GuildWar.Building(moonlight, "castle_02", "war_door")["hp"] < 5000000L);
                Assert.Equal(1, GameServer.GuildWarFight.RemainingCount(player));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
