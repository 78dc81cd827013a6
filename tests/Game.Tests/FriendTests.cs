// A player asks a recommended player of the same server to be friends from the lobby's mailbox; that player logs in,
// sees the request and accepts it; the server keeps each in the other's friend list. A new player accepts the request
// that one of the server's players (Dorn, Data/Others) holds for each new player; each row shows its state's buttons only.
using System;
using Player;
using Xunit;

namespace Game.Tests
{
    public class FriendTests
    {
        [Fact]
        public void ARecommendedPlayerAcceptsTheRequestAndBothAreFriends()
        {
            string id = Guid.NewGuid().ToString("N");
            // The stand-in clears its players when it starts: started before the other player is made.
            Assert.NotNull(GameBoot.ServerUrl);
            // The other player is made directly on the server. The test's own player is made by
            // logging in, below.
            GameServer.Player other = GameServer.Players.Create("S1", "friend-test-other-" + id);
            try
            {
                // The requesting player logs in first, under its own platform id.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "friend-test-" + id);
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // Found only after EnterLobby, since the login creates this player.
                GameServer.Player self = GameServer.Players.Find("S1", "friend-test-" + id);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightFriendTabObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/Tabs/recommendTabObj"), host.Show());
                // A player made this way shows the default name "Player" followed by its uid in
                // the recommend list.
                Assert.Contains("Mail_Main/mainObj/Info/Friend/" + other.Uid + "/friendNameText  \"Player" + other.Uid + "\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/" + other.Uid + "/AddFriend/applyBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                // Once the request is sent, the player's row leaves the recommend list.
                Assert.DoesNotContain("Mail_Main/mainObj/Info/Friend/" + other.Uid + "/", host.Show());

                // The second session logs in as the player who received the request.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "friend-test-other-" + id);
                host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightFriendTabObj"), host.Show());
                // The requester is not yet in the friend list; the request waits in the verify
                // tab.
                Assert.DoesNotContain("Mail_Main/mainObj/Info/Friend/" + self.Uid + "/", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/Tabs/verifyTabObj"), host.Show());
                // Accepting from the verify tab needs the common pop-up's middle button to finish.
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/" + self.Uid + "/VerifyFriend/acceptBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                // The friend list tab now shows the requester by default name.
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/Tabs/friendListTabObj"), host.Show());
                Assert.Contains("Mail_Main/mainObj/Info/Friend/" + self.Uid + "/friendNameText  \"Player" + self.Uid + "\"", host.Show());

                // Both sides hold each other in friend/list on the server.
                Assert.NotNull(other.State["friend/list"]["friend_list_data"][self.Uid]);
                Assert.NotNull(self.State["friend/list"]["friend_list_data"][other.Uid]);
                // The accepted request is cleared from the receiver's friend/agree_list.
                Assert.Null(other.State["friend/agree_list"]["friend_list_data"][self.Uid]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void ANewPlayerAcceptsTheRequestOfAServersPlayerFromTheRequestsTab()
        {
            // A new player is made by this login, so the friend count starts at zero.
            string platformId = "friendrequest-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightFriendTabObj"), host.Show());
                // The count shows friends over the list's limit, here 0 of 30.
                Assert.Contains("Mail_Main/friendCountObj/Value_Text  \"0/30\"", host.Show());
                // With the friend tab open, no mail rows are shown, neither in the list nor in the
                // bottom bar.
                Assert.DoesNotContain("Mail_Main/mainObj/Info/Mail/", host.Show());
                Assert.DoesNotContain("Mail_Main/bottomObj/Mail/", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/Tabs/verifyTabObj"), host.Show());
                // Dorn's request, uid 900004, is already waiting in the verify tab for a new
                // player.
                Assert.Contains("Mail_Main/mainObj/Info/Friend/900004/friendNameText  \"Dorn\"", host.Show());
                // In the verify tab, Dorn's row carries neither the friend-list buttons nor the
                // add-friend buttons, only its VerifyFriend ones.
                Assert.DoesNotContain("Mail_Main/mainObj/Info/Friend/900004/FriendList/", host.Show());
                Assert.DoesNotContain("Mail_Main/mainObj/Info/Friend/900004/AddFriend/", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/900004/VerifyFriend/acceptBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());

                // Switching to the mail tab and back rebuilds the friend tab from the server's
                // data.
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightMailTabObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightFriendTabObj"), host.Show());
                string shown = host.Show();
                // The count rises to 1/30, and Dorn's row now shows the delete button of a friend
                // row instead of the accept button.
                Assert.Contains("Mail_Main/friendCountObj/Value_Text  \"1/30\"", shown);
                Assert.Contains("Mail_Main/mainObj/Info/Friend/900004/FriendList/deleteBtn", shown);
                Assert.DoesNotContain("Mail_Main/mainObj/Info/Friend/900004/VerifyFriend/", shown);
                // The server's state must hold 900004 in the new player's friend list too.
                Assert.NotNull(GameServer.Players.Find("S1", platformId).State["friend/list"]["friend_list_data"]["900004"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
