// The player opens the chat from the lobby's chat button and sends a message to the World channel. The game sends chat
// messages through ChatManager only (no game server action carries them), so no second player is asked here. The
// user buttons stand in the card that a tap on a message's name opens, and act on that message's user.
using System;
using System.Text.RegularExpressions;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class ChatTests
    {
        [Fact]
        public void AMessageSentFromTheChatAppearsInTheWorldChannel()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "chat-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("Canvas_Chat/ChatManager/chat_btn"), host.Show());
                Assert.True(host.Type("Canvas_Chat/Popup_Chat/chat_InputField", "Hello world"), host.Show());
                Assert.True(host.Click("Canvas_Chat/Popup_Chat/send_Button"), host.Show());

                ChatManager chat = MonoBehaviourSingleton<ChatManager>.Instance;
                ChatManager.Message message = Assert.Single(chat.ChatDict[chat.ChannelDict[ChatManager.Channel.World]]);
                Assert.Equal("Hello world", message.message);
                Assert.Equal(chat.UID, message.uid);
                Assert.Matches("Canvas_Chat/Popup_Chat/[0-9]+/message_Text  \"Hello world\"", host.Show());

                Assert.DoesNotContain("privateMessage_Button", host.Show());
                Match name = Regex.Match(host.Show(), "Canvas_Chat/Popup_Chat/[0-9]+/name_Text");
                Assert.True(host.Click(name.Value), host.Show());
                Assert.True(host.Click("Canvas_Chat/Popup_Chat/popupInfo_Rect/privateMessage_Button"), host.Show());
                Assert.Contains("Canvas_Chat/Popup_Chat/name_InputField  input \"" + message.name + "\"", host.Show());
                Assert.DoesNotContain("privateMessage_Button", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
