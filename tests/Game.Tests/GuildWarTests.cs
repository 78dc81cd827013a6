// A guild holding a castle builds up one of its defences: guild island -> castle -> guild war tab -> the castle's defend
// button -> the war screen -> the gate -> build -> confirm. A member registers the guild for the next war from the same
// tab: the join reward shows and is paid, and the tab shows the guild registered when the lobby is opened again. A
// castle tapped on the tab shows its detail, which a tap closes and no other page shows.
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
            // The id is kept in a local because it names the server player made below and also
            // seeds the guild name.
            string platformId = "guildwar-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                // The guild name takes the id's last four hex digits, so an id ending in "a1b2"
                // gives "Keepa1b2". Guilds founded by earlier runs on the shared server then don't
                // clash with it.
                string name = "Keep" + platformId.Substring(platformId.Length - 4);
                // The player, its guild and the held castle are all made on the server before the
                // client boots. On login with the same platform id, the client finds a guild that
                // already holds castle_01.
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                GameServer.Corps corps = GameServer.Guild.Found(player, name, "1", 1);
                GameServer.GuildWar.Hold(corps, "castle_01");
                // The free quartz is read before the build, so the check further down can show
                // that the build cost something.
                int quartz = (int)player.State["player/query_quartz"]["quartz_data"]["free"];

                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                // The wait lets the guild island load before the castle is clicked.
                host.Wait(8f);
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleTab_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleView_obj/castle_01/startBattle_btn"), host.Show());
                host.Wait(3f);
                // The main castle menu must show a count of "1 / 1". Tapping its mask then closes
                // the menu, so the gate can be tapped next.
                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/main_OBj"), host.Show());
                Assert.Contains("GuildWar_Main/mainCastleMenu_Obj/mainCastleCount_Text  \"1 / 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/mainCastleMenu_Obj/mainCastleMask_Obj"), host.Show());

                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/door_Obj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GuildWar_Main/buildingMenu_Obj/buildingMenu_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_BuildingConfirm/confirm_Btn"), host.Show());

                // Only the gate (war_door) is raised to level 1, and the tower stays at 0. This
                // shows the build went to the building that was tapped.
                Assert.Equal(1, (int)GameServer.GuildWar.Building(corps, "castle_01", "war_door")["lv"]);
                Assert.Equal(0, (int)GameServer.GuildWar.Building(corps, "castle_01", "war_tower")["lv"]);
                // The cost is only checked to be above zero, so a change in the build price won't
                // break this check.
                Assert.True((int)player.State["player/query_quartz"]["quartz_data"]["free"] < quartz);
                // The pattern allows any prefix before the closing 1, such as "1" or "Lv.1", as
                // long as the text holds no quote mark.
                Assert.Matches("buildingLv_Text  \"[^\"]*1\"", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void AMemberRegistersTheGuildForTheNextWar()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guildwarjoin-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // The player joins Sunrise first, so the server player looked up next already
                // belongs to a guild.
                GuildTests.Join(host, "Sunrise");
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // The guild_gold balance is read after the join, so the reward below is measured
                // from the balance just before registering.
                int coins = (int)player.UserData["guild_gold"];
                // Both label checks share this prefix: before registering the label is string
                // 024000124, and after it is 024000385.
                const string button = "Popup_GuildLobby/guild_view/registerBattle_btn/Btn_Text  \"";

                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleTab_btn"), host.Show());
                Assert.Contains(button + ElneRo.Localization.GetString("024000124") + "\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guild_view/registerBattle_btn"), host.Show());
                host.Wait(2f);
                // The obtain popup's sixth grid entry (index 5) must show the 100 that the server
                // is checked to pay on the next line.
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/5/countText  \"100\"", host.Show());
                // The server balance must rise by exactly 100, so any other payout or charge made
                // by registering would fail here.
                Assert.Equal(coins + 100, (int)player.UserData["guild_gold"]);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());

                // Closing the lobby and opening it again makes the tab load afresh. This shows the
                // registered state comes from the server and isn't just left over in the open
                // page.
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/close_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleTab_btn"), host.Show());
                Assert.Contains(button + ElneRo.Localization.GetString("024000385") + "\"", host.Show());
                Assert.DoesNotContain("hint_obj/message1_text", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void ACastlesDetailShowsOnTheWarTabUntilATapClosesIt()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guildcastle-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GuildTests.Join(host, "Sunrise");
                // The detail is recognised by the holder's name, and Sunrise holds castle_04.
                const string detail = "Popup_GuildLobby/guildBattleView_obj/info_obj/infoDetail_obj/castleGuildName_text  \"Sunrise\"";

                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleTab_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleView_obj/castle_04"), host.Show());
                Assert.Contains(detail, host.Show());
                // A tap on the detail's own info_obj is what closes it.
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleView_obj/info_obj"), host.Show());
                // The whole castleGuildName_text line must be gone, not just changed.
                Assert.DoesNotContain("castleGuildName_text", host.Show());
                // The detail is opened again and then the member tab is picked. The detail must
                // not carry over to another page of the lobby.
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guildBattleView_obj/castle_04"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/memberListTab_btn"), host.Show());
                Assert.DoesNotContain("castleGuildName_text", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
