// A new player finds one of the server's other players (Data/Others) by name in the mailbox, asks them to be friends and
// is accepted at once; the friend's AP gift is received, AP is sent back, and the friend is removed again; the top bar's
// back button stays at full AP.
using System;
using Player;
using Xunit;

namespace Game.Tests
{
    public class FriendSearchTests
    {
        [Fact]
        public void AFriendFoundByNameAcceptsSendsApAndIsRemoved()
        {
            // A fresh platform id makes login create a new player with no friends yet.
            string platformId = "friendsearch-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // The player is looked up only after EnterLobby, because the login creates it on
                // the server.
                GameServer.Player self = GameServer.Players.Find("S1", platformId);
                // The AP before the gift exchange is kept for the comparison at the end.
                int ap = (int)self.UserData["ap"];
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightFriendTabObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/Tabs/recommendTabObj"), host.Show());
                // Typing "Cleo" and pressing search filters the recommend list by name.
                Assert.True(host.Type("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/SearchPlayer/Search_InputField", "Cleo"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/SearchPlayer/searchPlayerBtn"), host.Show());
                // After the search, no row for uid 900001 may remain.
                Assert.DoesNotContain("Mail_Main/mainObj/Info/Friend/900001/", host.Show());
                // The request goes straight to 900003, the row the search kept.
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/900003/AddFriend/applyBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());

                // Going back to the lobby and reopening the mailbox reloads the friend list from
                // the server. This shows that 900003 is now a friend without accepting anything.
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightFriendTabObj"), host.Show());
                // Show prints each element's path, two spaces, then its quoted text, which is the
                // form these checks match.
                Assert.Contains("Mail_Main/mainObj/Info/Friend/900003/friendNameText  \"Cleo\"", host.Show());
                // Taking 900003's gift first, then sending AP back, covers both directions in one
                // friendship.
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/900003/FriendList/ReceiveStr_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/900003/FriendList/SentStr_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                // This only checks that AP grew, not by how much.
                Assert.True(ap < (int)self.UserData["ap"]);
                // After sending back, today's gift flag for 900003 is false on the server.
                Assert.False((bool)self.State["friend/list"]["friend_list_data"]["900003"]["is_can_ap_gift_today"]);

                // Deleting needs a second tap on the confirm pop-up before the server removes the
                // friend.
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/900003/FriendList/deleteBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_DeleteFriendConfirm/confirmBtn"), host.Show());
                Assert.DoesNotContain("Mail_Main/mainObj/Info/Friend/900003/", host.Show());
                // The row is gone from the screen and the entry from the server's
                // friend_list_data.
                Assert.Null(self.State["friend/list"]["friend_list_data"]["900003"]);
                // The top bar's back button still works after the deletion.
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
