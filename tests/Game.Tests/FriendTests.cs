// A player asks a recommended player of the same server to be friends from the lobby's mailbox; that player logs in,
// sees the request and accepts it; the server keeps each in the other's friend list.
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
            GameServer.Player other = GameServer.Players.Create("S1", "friend-test-other-" + id);
            try
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "friend-test-" + id);
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player self = GameServer.Players.Find("S1", "friend-test-" + id);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightFriendTabObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/recommendTabObj"), host.Show());
                Assert.Contains("Mail_Main/" + other.Uid + "/friendNameText  \"Player" + other.Uid + "\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/" + other.Uid + "/applyBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                Assert.DoesNotContain("Mail_Main/" + other.Uid + "/", host.Show());

                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "friend-test-other-" + id);
                host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightFriendTabObj"), host.Show());
                Assert.DoesNotContain("Mail_Main/" + self.Uid + "/", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/verifyTabObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/" + self.Uid + "/acceptBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/friendListTabObj"), host.Show());
                Assert.Contains("Mail_Main/" + self.Uid + "/friendNameText  \"Player" + self.Uid + "\"", host.Show());

                Assert.NotNull(other.State["friend/list"]["friend_list_data"][self.Uid]);
                Assert.NotNull(self.State["friend/list"]["friend_list_data"][other.Uid]);
                Assert.Null(other.State["friend/agree_list"]["friend_list_data"][self.Uid]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
