// The player puts a soul on a unit from the lobby: training menu -> souls -> the unit's exclusive soul -> equip; the
// server keeps the soul on the unit's first space, and the soul screen shows it there with the stat it adds. A locked
// space opens for the quartz of its row once the player has its level (the welcome mail's exp), and not below it, nor
// with too little quartz: the server's refusal is shown as the client's text for it. From another unit's slot the soul
// picker lists each soul, marking the worn one, and a soul picked there is equipped.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test logs in under its own GAME_PLATFORM_ID and checks a soul-slot change both on
    /// screen and in the server's soul_data, soul_number and quartz values.
    /// </summary>
    public class SoulTests
    {
        [Fact]
        public void TheSoulEquippedOnAUnitIsKeptByTheServerAndShownOnItsSpace()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "soul-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/soul_btn"), host.Show());
                Assert.Contains("Soul_Main/exclusiveMain_Obj/exclusive_Obj[0]/soulName_Text  \"Soul of Flame\"", host.Show());
                // Before equipping, the unit's first board space is empty and shown as clickable.
                Assert.Contains("Soul_Main/SoulBoard_Obj[0]/emptyorLock_Obj  click", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/exclusiveMain_Obj/exclusive_Obj[0]/action_Btn"), host.Show());
                Assert.Contains("Soul_Main/SoulBoard_Obj[0]/60001/nameText  \"Soul of Flame\"", host.Show());
                Assert.Contains("Soul_Main/plusValue_Obj(Clone)/Value_Text", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Soul "1" must be on unit 1001 at space 1 after the exclusive soul's action.
                Assert.Equal(1001, (int)player.State["player/get_soul_list"]["soul_data"]["1"]["unit_id"]);
                Assert.Equal(1, (int)player.State["player/get_soul_list"]["soul_data"]["1"]["space"]);

                // another unit's slot: the picker lists each soul (filled once seen), "Equipped" only on the worn one
                Assert.True(host.Click("MainCamera/Canvas/Member_Bot/1002"), host.Show());
                // After switching to unit 1002 its first space is empty, and clicking it opens the
                // soul picker.
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/SoulBoard_Obj[0]/emptyorLock_Obj"), host.Show());
                string shown = host.Show();
                // Split yields one more part than there are matches, so subtracting 1 counts them:
                // three name lines give four parts, so three 60001 entries are listed.
                Assert.Equal(3, shown.Split("Popup_SoulSelect/soul_Obj(Clone)/60001/nameText  \"Soul of Flame\"").Length - 1);
                // A length of 2 means the marker occurs exactly once, on the worn soul.
                Assert.Equal(2, shown.Split("onEquip_Text  \"Equipped\"").Length);
                Assert.DoesNotContain("Popup_SoulSelect/mainSoul/have_Obj", shown);
                // The clone addressed with "#2" is picked and equipped; the server then records
                // soul "2" on unit 1002.
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulSelect/soul_Obj(Clone)#2"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulSelect/equiporRemove_Btn"), host.Show());
                Assert.Equal(1002, (int)player.State["player/get_soul_list"]["soul_data"]["2"]["unit_id"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                // Clears the variable even after a failure.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void ALockedSpaceOpensForItsQuartzFromItsLevel()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "soulspace-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Receiving all mail and closing its message comes first; the test needs the
                // welcome mail's exp before the space can open.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/bottomObj/Mail/ReceiveAll_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/soul_btn"), host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/SoulBoard_Obj[1]/emptyorLock_Obj"), host.Show());
                // The confirm text must equal the localized string formatted with 10 and 100.
                Assert.Contains("\"" + ElneRo.Localization.GetString("030000035", 10, 100) + "\"", host.Show());
                // Confirming opens the space: soul_number becomes 2 and free quartz reads 200.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                Assert.Equal(2, (int)player.State["player/get_soul_list"]["soul_number"]);
                Assert.Equal(200, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                // An opened space loses its level label, and clicking it opens the picker instead
                // of the unlock message.
                Assert.DoesNotContain("SoulBoard_Obj[1]/lvOpen_Text", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/SoulBoard_Obj[1]/emptyorLock_Obj"), host.Show());
                Assert.Contains("Popup_SoulSelect/title_Text", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulSelect/close_Btn"), host.Show());

                // the next space opens at level 15
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/SoulBoard_Obj[2]/emptyorLock_Obj"), host.Show());
                // Confirming here changes nothing: soul_number stays 2, quartz stays 200 and the
                // level label remains.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                Assert.Equal(2, (int)player.State["player/get_soul_list"]["soul_number"]);
                Assert.Equal(200, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                Assert.Contains("SoulBoard_Obj[2]/lvOpen_Text", host.Show());
            }
            finally
            {
                // Clears the variable even after a failure.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void ASpaceIsNotOpenedWithTooLittleQuartzAndThePlayerIsToldSo()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "soulquartz-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The server url is read before the player is made, and Start(url) below boots
                // against it.
                string url = GameBoot.ServerUrl;
                GameServer.Player player;
                // The player is created and its free quartz set to 10 while holding
                // GameServer.Server.Lock, in step with any server code that takes the same lock.
                lock (GameServer.Server.Lock)
                {
                    player = GameServer.Players.Create("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                    player.State["player/query_quartz"]["quartz_data"]["free"] = 10;
                }
                PlayerHost host = GameBoot.Start(url);
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/bottomObj/Mail/ReceiveAll_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/soul_btn"), host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/SoulBoard_Obj[1]/emptyorLock_Obj"), host.Show());
                // the toast lasts 1 s: clicked without the Player's settling time
                Assert.True(EngineHost.Click(host.Find("MainCamera/Canvas/Popup_CommonMessage/right_Button")));
                // Half a second is less than the toast lasts, so it is still on screen when Show
                // is read.
                EngineHost.RunFor(0.5f);
                // The refusal appears as the client's text for key 1007.
                Assert.Contains("Popup_ToastMessage/message_Text  \"" + ElneRo.Localization.GetString("1007") + "\"", host.Show());
                // Nothing changed on the server: one space, 10 quartz, and the level label still
                // shown.
                Assert.Equal(1, (int)player.State["player/get_soul_list"]["soul_number"]);
                Assert.Equal(10, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                Assert.Contains("SoulBoard_Obj[1]/lvOpen_Text", host.Show());
            }
            finally
            {
                // Clears the variable even after a failure.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
