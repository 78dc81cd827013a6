// The player opens the mailbox from the lobby, reads the welcome mail (which never expires, so shows no expiry) and
// receives its attachment.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class MailTests
    {
        [Fact]
        public void TheWelcomeMailsAttachmentIsReceivedIntoThePlayersItems()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "mail-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // The starting count is read from the client after login, so the +3 checks below
                // hold whatever the player began with.
                int before = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("10001");

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.Contains("Mail_Main/mainObj/Info/Mail/1/titleText  \"Welcome to the adventure!\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Mail/1/mailDetailBtn"), host.Show());
                // The welcome mail's attachment is 3 of item 10001.
                Assert.Contains("Popup_MailDetail/itemLayoutObj(Clone)/10001/countText  \"3\"", host.Show());
                // The expiry hint appears nowhere in the shown tree.
                Assert.DoesNotContain("reciprocalTimeHintText", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_MailDetail/confirmBtn"), host.Show());
                // Confirming shows a common message, and its middle button finishes the receive.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // The server's state is compared with the client enum's IsReceived cast to int.
                Assert.Equal((int)ENUM.MailState.IsReceived, (int)player.State["mail/list"]["mail_list_data"]["1"]["state"]);
                Assert.Equal(before + 3, (int)player.State["player/item"]["item_data"]["10001"]);
                // Server and client both count 3 more, so the client took the server's answer.
                Assert.Equal(before + 3, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("10001"));
                // The list row now shows the mail as already received, and the detail popup has
                // closed.
                Assert.Contains("Mail_Main/mainObj/Info/Mail/1/alreadyReceiveText", host.Show());
                Assert.DoesNotContain("Popup_MailDetail", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
