// The player renames themself from the lobby: player info -> change name -> typed name -> confirmed.
using System;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Renaming is driven through the lobby pop-ups and checked on both the server and the screen.
    /// </summary>
    public class NicknameTests
    {
        [Fact]
        public void ANameTypedInChangeNameIsKeptByTheServerAndShownInTheLobby()
        {
            // Fresh player per run, so the free rename is still available.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "nickname-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                // EnterLobby returns the lobby's top bar, which is read directly at 353.
                GameLobby_Top top = GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/playerInfo_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_PlayerInfo/editName_btn"), host.Show());
                Assert.True(host.Type("MainCamera/Canvas/Popup_ChangeName/m_view/name_inputField", "Kestrel"), host.Show());
                // The button name confrim_btn is used exactly as it is spelled in the scene path.
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChangeName/m_view/confrim_btn"), host.Show());
                // The confirm dialog's right button accepts the rename.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal("Kestrel", (string)player.UserData["nickname"]["str"]);
                // nickname_free drops to 0 once the rename has been made.
                Assert.Equal(0, (int)player.UserData["nickname_free"]);
                // The top bar's text is checked directly and through Show, and so is the
                // still-open player info pop-up.
                Assert.Equal("Kestrel", top.name_Text.text);
                Assert.Contains("GameLobby_Top/name_Text  \"Kestrel\"", host.Show());
                Assert.Contains("Popup_PlayerInfo/name_text  \"Kestrel\"", host.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
