// The player with two more mails holding attachments receives them all at once from the mailbox, then ticks the two
// received mails and deletes them: the list no longer shows them and the server keeps them as deleted.
using System;
using ElneRo;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class MailManageTests
    {
        /// <summary>
        /// This copies mail 1's list entry and detail as templates, so the new mail takes their
        /// other fields, state included. It then sets the subject, the id and the first
        /// attachment's item and quantity. Mail 1 must already be in the player's state.
        /// </summary>
        static void GiveMail(GameServer.Player player, string mailId, string itemId, int quantity)
        {
            // DeepClone keeps the edits that follow from changing mail 1 itself.
            JObject listData = (JObject)player.State["mail/list"]["mail_list_data"]["1"].DeepClone();
            listData["subject"] = "Gift " + mailId;
            player.State["mail/list"]["mail_list_data"][mailId] = listData;
            JObject detail = (JObject)player.State["mail/detail"]["1"].DeepClone();
            // The detail holds the id as a number, while both maps are keyed by the string id.
            detail["mail_id"] = int.Parse(mailId);
            detail["subject"] = "Gift " + mailId;
            detail["attachment"][0]["reward_id"] = itemId;
            detail["attachment"][0]["quantity"] = quantity;
            player.State["mail/detail"][mailId] = detail;
        }

        [Fact]
        public void ReceiveAllHandsOverEveryAttachmentAndDeleteHidesTheTickedMails()
        {
            string platformId = "mailmanage-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                // The player and its gifts are created before Start, so the mails are there at
                // login.
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                GiveMail(player, "2", "10001", 5);
                GiveMail(player, "3", "10001", 7);
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // The starting count is read from the client's data after login, so every later
                // check adds to what login loaded.
                int before = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("10001");

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.Contains("Mail_Main/mainObj/Info/Mail/3/titleText  \"Gift 3\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/bottomObj/Mail/ReceiveAll_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());

                // Receive all gives mail 1's 3 plus the gifts' 5 and 7, which is 15 over the
                // starting count.
                Assert.Equal(before + 3 + 5 + 7, (int)player.State["player/item"]["item_data"]["10001"]);
                Assert.Equal(before + 3 + 5 + 7, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("10001"));
                Assert.Contains("Mail_Main/mainObj/Info/Mail/2/alreadyReceiveText", host.Show());
                Assert.Contains("Mail_Main/mainObj/Info/Mail/3/alreadyReceiveText", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Mail/2/checkBoxObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Mail/3/checkBoxObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/bottomObj/Mail/Delete_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());

                string show = host.Show();
                // The trailing slash keeps "Mail/2/" from matching other ids that begin with 2.
                Assert.DoesNotContain("Mail_Main/mainObj/Info/Mail/2/", show);
                Assert.DoesNotContain("Mail_Main/mainObj/Info/Mail/3/", show);
                // Mail 1 was not ticked, so it stays in the list.
                Assert.Contains("Mail_Main/mainObj/Info/Mail/1/titleText", show);
                // The server's list entries for both deleted mails read state 3.
                Assert.Equal(3, (int)player.State["mail/list"]["mail_list_data"]["2"]["state"]);
                Assert.Equal(3, (int)player.State["mail/list"]["mail_list_data"]["3"]["state"]);
                // Deleting received mails leaves the item count as it was.
                Assert.Equal(before + 3 + 5 + 7, (int)player.State["player/item"]["item_data"]["10001"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
