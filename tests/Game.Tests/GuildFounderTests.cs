// A new player may not found a guild below the level rule; the welcome mail's exp reaches it, and in the same run
// the player founds one with a chosen icon, sets its join rule (to approval, then closed, which hides the level rule),
// and unlocks, donates to and upgrades its myth equipment with the mail's tokens. The server keeps the guild, its rule
// and its myth equipment.
using System;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The guild is founded through the game, not Guild.Found, so a new player has to pass the
    /// level rule first by claiming the welcome mail.
    /// </summary>
    public class GuildFounderTests
    {
        // From a new player's lobby to the island of the guild the player founds; returns the server's player.
        static GameServer.Player Found(PlayerHost host, string platformId, string name)
        {
            GameBoot.EnterLobby(host);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/createGuild_tabBtn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/createGuildView_obj/create_btn"), host.Show());
            // The refusal must be the localized 024000027 text formatted with 10; any other
            // message, or none, fails here.
            Assert.Contains("Popup_CommonMessage/message_Text  \"" + ElneRo.Localization.GetString("024000027", 10) + "\"", host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
            // The guild list is closed so the mail can be opened from the lobby.
            Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/close_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
            // Receive-all claims every mail at once: the exp for the level rule and the tokens the
            // myth test spends later.
            Assert.True(host.Click("MainCamera/Canvas/Mail_Main/bottomObj/Mail/ReceiveAll_Btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
            // Member_Top's back button returns from the mail screen to the lobby.
            Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/createGuild_tabBtn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/createGuildView_obj/IconSelect_btn"), host.Show());
            // Icon 3 is chosen here; the server's guild is later checked for Icon "3".
            Assert.True(host.Click("MainCamera/Canvas/Popup_SetGuildIcon/3"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_SetGuildIcon/change_btn"), host.Show());
            Assert.True(host.Type("MainCamera/Canvas/Popup_ALLGuildList/createGuildView_obj/create_input", name), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/createGuildView_obj/create_btn"), host.Show());
            // right_Button accepts the creation prompt, then middle_Button closes the message that
            // follows.
            Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
            // The long wait lets the new guild's island load before its title is read.
            host.Wait(8f);
            Assert.Contains("GuildIsland_Main/guild_title_text  \"" + name + "\"", host.Show());
            // The player is looked up only after founding, by the same platformId the boot used.
            return GameServer.Players.Find("S1", platformId);
        }

        // The found view, locked below the level rule, opens unlocked once the mail's exp reaches it.
        [Fact]
        public void TheFoundViewIsUnlockedOnceTheLevelRuleIsReached()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "guildlock-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/createGuild_tabBtn"), host.Show());
                // The lock tip under the create view is what marks creation as closed below the
                // level rule.
                Assert.Contains("Popup_ALLGuildList/createGuildView_obj/createLockTip_obj/Text", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/close_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/bottomObj/Mail/ReceiveAll_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ALLGuildList/createGuild_tabBtn"), host.Show());

                Assert.DoesNotContain("createLockTip_obj", host.Show());
                // Besides the tip being gone, the name input's InputField must be enabled for a
                // name to be typed.
                Assert.True(host.Find("MainCamera/Canvas/Popup_ALLGuildList/createGuildView_obj/create_input").GetComponent<UnityEngine.UI.InputField>().enabled);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void AGuildFoundedAtTheLevelRuleKeepsItsIconAndJoinRule()
        {
            string platformId = "guildfounder-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                string name = "Star" + platformId.Substring(platformId.Length - 4);
                GameServer.Player player = Found(GameBoot.Start(), platformId, name);
                // Guild.Of finds the guild through its member rather than its name.
                GameServer.Corps corps = GameServer.Guild.Of(player);
                Assert.Equal(name, corps.Name);
                Assert.Equal("3", corps.Icon);
                // Assert.Same: the guild's Master is the same server player object, not merely one
                // with the same id.
                Assert.Same(player, corps.Master);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        // The founder renames the guild to a name another guild holds: the server refuses it and the name stays.
        [Fact]
        public void ARenameTheServerRefusesKeepsTheGuildsName()
        {
            string platformId = "guildrename-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                string name = "Star" + platformId.Substring(platformId.Length - 4);
                PlayerHost host = GameBoot.Start();
                GameServer.Player player = Found(host, platformId, name);
                // The castle opens the guild lobby pop-up, given 3 s to appear.
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/guild_view/changeGuildName_btn"), host.Show());
                // Sunrise is held by another guild from Data/Others, the one GuildTests joins, so
                // the server refuses the rename.
                Assert.True(host.Type("MainCamera/Canvas/Popup_ChangeName/m_view/name_inputField", "Sunrise"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChangeName/m_view/confrim_btn"), host.Show());
                // right_Button confirms the rename, which sends it to the server.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());

                Assert.Equal(name, GameServer.Guild.Of(player).Name);
                // The localized 024000070 text must not appear anywhere on screen after the
                // refusal.
                Assert.DoesNotContain(ElneRo.Localization.GetString("024000070"), host.Show());
                // The guild lobby's title still shows the name the guild was founded with.
                Assert.Contains("Popup_GuildLobby/guildName_text  \"" + name + "\"", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TheFounderSetsTheJoinRuleAndUnlocksDonatesToAndUpgradesAMythEquipment()
        {
            string platformId = "guildmyth-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                // Found boots one host and founds the guild; the second Start boots another host
                // with a new empty folder but the same GAME_PLATFORM_ID, so it plays as that
                // founder.
                GameServer.Player player = Found(GameBoot.Start(), platformId, "Myth" + platformId.Substring(platformId.Length - 4));
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/guild_btn"), host.Show());
                host.Wait(8f);
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/castle"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/settingTab_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/settingView_obj/setting_btn"), host.Show());
                // One step right turns the new guild's join rule to approval, which the server
                // keeps as Type 2 and which is read with no wait.
                Assert.True(host.Click("MainCamera/Canvas/Popup_ApplyGuildLimitSetting/joinLimitRightBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ApplyGuildLimitSetting/confirmBtnObj"), host.Show());
                Assert.Equal(2, GameServer.Guild.Of(player).Type);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/settingView_obj/setting_btn"), host.Show());
                // A second step right reaches closed (Type 3), and lvLimitObj is hidden even
                // before the confirm.
                Assert.True(host.Click("MainCamera/Canvas/Popup_ApplyGuildLimitSetting/joinLimitRightBtnObj"), host.Show());
                Assert.DoesNotContain("lvLimitObj", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ApplyGuildLimitSetting/confirmBtnObj"), host.Show());
                Assert.Equal(3, GameServer.Guild.Of(player).Type);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GuildLobby/close_btn"), host.Show());

                // Guild_Temple and then its menu_enter_btn lead to the myth equipment screen.
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/Guild_Temple"), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/GuildIsland_Main/menu_with_enter/menu_enter_btn"), host.Show());
                host.Wait(3f);
                // The first donate press brings a prompt whose right_Button unlocks the equipment
                // (myth["unlock"] below); the second press opens the donate pop-up.
                Assert.True(host.Click("MainCamera/Canvas/MythEquip_Main/donateBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/MythEquip_Main/donateBtnObj"), host.Show());
                // With the maximum amount donated, the equipment reaches level 10 and 3 of item
                // 71001 remain with the player, as checked below.
                Assert.True(host.Click("MainCamera/Canvas/Popup_MythEquipDonate/maxBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_MythEquipDonate/confirmBtnObj"), host.Show());
                host.Wait(3f);
                Assert.Contains("Popup_MythEquipUpgrade/equipNameText", host.Show());
                // The upgrade pop-up is closed before the main screen's level text is read.
                Assert.True(host.Click("MainCamera/Canvas/Popup_MythEquipUpgrade/closeBtnObj"), host.Show());
                Assert.Contains("MythEquip_Main/equipLvText  \"Lv.10\"", host.Show());
                // Myths is keyed by equipment id; Myth001 is the one reached through the temple
                // here.
                Newtonsoft.Json.Linq.JToken myth = GameServer.Guild.Of(player).Myths["Myth001"];
                Assert.True((bool)myth["unlock"]);
                Assert.Equal(10, (int)myth["lv"]);
                Assert.Equal(3, (int)player.State["player/item"]["item_data"]["71001"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
