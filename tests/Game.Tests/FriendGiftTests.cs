// Two friends: one sends the other AP from the mailbox's friend list; the other logs in, sees the gift and receives it;
// the server grows that player's AP and keeps what each sent and received today.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FriendGiftTests
    {
        [Fact]
        public void AFriendsApGiftIsReceivedAndAddedToTheAp()
        {
            // The random suffix gives each run its own pair of platform ids, so players from
            // earlier runs are never reused.
            string id = Guid.NewGuid().ToString("N");
            // Read before the two players are made. The server is taken to clear its players when
            // it starts, so this order keeps them.
            Assert.NotNull(GameBoot.ServerUrl);
            // Both players are made directly on the server rather than by logging in.
            GameServer.Player sender = GameServer.Players.Create("S1", "gift-test-sender-" + id);
            GameServer.Player friend = GameServer.Players.Create("S1", "gift-test-friend-" + id);
            // The friendship is set up through the server's own friend/apply and friend/agree
            // actions, skipping the mailbox screens, so the test starts with the two players
            // already friends.
            GameServer.Server.Actions["friend/apply"](new GameServer.Request { Player = sender, Body = new JObject { ["uid"] = friend.Uid } });
            GameServer.Server.Actions["friend/agree"](new GameServer.Request { Player = friend, Body = new JObject { ["uid"] = sender.Uid } });
            // The friend's AP before the gift is the base for the final check.
            int ap = (int)friend.UserData["ap"];
            // The gift size comes from the server's Settings/friend.json, so the expected rise
            // follows that file and not a fixed number.
            int apPerGift = (int)GameServer.Server.ReadData(Path.Combine("Settings", "friend.json"))["ap_per_gift"];
            try
            {
                // The client logs in as whichever player GAME_PLATFORM_ID names, so this first
                // session plays as the sender.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "gift-test-sender-" + id);
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightFriendTabObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/" + friend.Uid + "/FriendList/SentStr_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                // After sending, the send button's image stops taking taps (raycastTarget false),
                // so the same friend can't be sent AP again.
                Assert.False(host.Find("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/" + friend.Uid + "/FriendList/SentStr_Btn/Image").GetComponent<Image>().raycastTarget);

                // A second GameBoot.Start, with the id switched to the friend, replaces the host
                // and logs in as the receiver.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "gift-test-friend-" + id);
                host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightFriendTabObj"), host.Show());
                // Before receiving, the receive button takes taps, which shows the client saw the
                // pending gift.
                Assert.True(host.Find("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/" + sender.Uid + "/FriendList/ReceiveStr_Btn/Image").GetComponent<Image>().raycastTarget);
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/" + sender.Uid + "/FriendList/ReceiveStr_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                Assert.False(host.Find("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/" + sender.Uid + "/FriendList/ReceiveStr_Btn/Image").GetComponent<Image>().raycastTarget);

                // The AP must rise by exactly one gift. For example, 50 AP with ap_per_gift 10
                // must read 60.
                Assert.Equal(ap + apPerGift, (int)friend.UserData["ap"]);
                Assert.False((bool)sender.State["friend/list"]["friend_list_data"][friend.Uid]["is_can_ap_gift_today"]);
                // After this one gift, the sender's count left for today reads 19.
                Assert.Equal(19, (int)sender.State["friend/list"]["gift_last_count_today"]);
                Assert.False((bool)friend.State["friend/list"]["friend_list_data"][sender.Uid]["is_can_ap_receive_today"]);
                Assert.Equal(19, (int)friend.State["friend/list"]["receive_last_count_today"]);
            }
            finally
            {
                // Clearing the id in finally keeps later tests from logging in as these players,
                // even when an assert fails.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
