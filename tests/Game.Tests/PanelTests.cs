// Panels and pop-ups through the game's PanelManager, booted as the Player does.
using System.Linq;
using ElneRo;
using Player;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// These tests call PanelManager directly, not through UI clicks, and read its bookkeeping from
    /// GamePanelManager.
    /// </summary>
    public class PanelTests
    {
        /// <summary>
        /// PanelManager singleton that shows and closes panels and pop-ups.
        /// </summary>
        static PanelManager Panels
        {
            get { return MonoBehaviourSingleton<PanelManager>.Instance; }
        }

        /// <summary>
        /// GamePanelManager singleton holding the current panel, the panel history and the current
        /// pop-up type.
        /// </summary>
        static GamePanelManager Shown
        {
            get { return MonoBehaviourSingleton<GamePanelManager>.Instance; }
        }

        [Fact]
        public void ShowPanelSwitchesPanelsAndShowPreviousPanelGoesBack()
        {
            PlayerHost host = GameBoot.Start();
            Title_Main title = GameBoot.Find<Title_Main>();
            GameBoot.EnterLobby(host);
            GameLobby_Main lobby = GameBoot.Find<GameLobby_Main>();
            Assert.NotNull(lobby);
            // Entering the lobby hides the title panel rather than destroying it, so the same
            // object can be checked again later.
            Assert.False(title.gameObject.activeSelf);

            // SetPanelInfo is called before ShowPanel to set the target panel and its type.
            Panels.SetPanelInfo(ENUM.GamePanelType.Title, ENUM.PanelType.Main);
            Panels.ShowPanel(ENUM.GamePanelType.Title, 0f);
            host.Wait(1f);

            Assert.Equal(ENUM.GamePanelType.Title, Shown.CurrentPanel.type);
            Assert.True(title.gameObject.activeSelf);
            Assert.False(lobby.gameObject.activeSelf);
            // Switching panels pushes the lobby onto the end of the history list.
            Assert.Equal(ENUM.GamePanelType.GameLobby, Shown.PastPanelList.Last().type);

            // Going back pops the lobby off the history, so it no longer appears in PastPanelList
            // afterwards.
            Panels.ShowPreviousPanel();
            host.Wait(1f);

            Assert.Equal(ENUM.GamePanelType.GameLobby, Shown.CurrentPanel.type);
            Assert.True(lobby.gameObject.activeSelf);
            Assert.False(title.gameObject.activeSelf);
            Assert.DoesNotContain(Shown.PastPanelList, info => info.type == ENUM.GamePanelType.GameLobby);
        }

        /// <summary>
        /// With no earlier panel, going back from the lobby opens the exit prompt instead of
        /// switching panels.
        /// </summary>
        [Fact]
        public void BackFromTheLobbyAsksBeforeLeavingTheGame()
        {
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);

            Panels.ShowPreviousPanel();
            host.Wait(1f);

            Popup_CommonMessage message = GameBoot.Find<Popup_CommonMessage>();
            Assert.NotNull(message);
            Assert.True(Panels.IsExitPop);
            Assert.Equal(ENUM.PopPanelType.CommonMessage, Shown.CurrentPopPanelType);
            Assert.Equal(Localization.GetString("015000054"), message.message_Text.text);

            // The left button declines: the prompt closes, IsExitPop resets and no quit is
            // requested.
            EngineHost.Click(message.left_Button);
            host.Wait(1f);

            Assert.False(message.gameObject.activeSelf);
            Assert.False(Panels.IsExitPop);
            Assert.Equal(ENUM.PopPanelType.None, Shown.CurrentPopPanelType);
            Assert.Equal(ENUM.GamePanelType.GameLobby, Shown.CurrentPanel.type);
            Assert.False(EngineHost.QuitRequested);
        }

        [Fact]
        public void ToastMessageShowsOverThePanelAndClosesAfterItsDuration()
        {
            PlayerHost host = GameBoot.Start();
            Title_Main title = GameBoot.Find<Title_Main>();

            // The toast lasts 1 s. It is checked at 0.5 s while open, then again at 1.5 s after it
            // has closed.
            Panels.ShowToastMessage("Saved", 1f);
            host.Wait(0.5f);

            Popup_ToastMessage toast = GameBoot.Find<Popup_ToastMessage>();
            Assert.NotNull(toast);
            Assert.Equal("Saved", toast.message_Text.text);
            Assert.Equal(ENUM.PopPanelType.ToastMessage, Shown.CurrentPopPanelType);
            // A toast is a pop-up over the panel; the title stays active beneath it.
            Assert.True(title.gameObject.activeSelf);

            host.Wait(1f);

            Assert.False(toast.gameObject.activeSelf);
            Assert.Equal(ENUM.PopPanelType.None, Shown.CurrentPopPanelType);
            Assert.True(title.gameObject.activeSelf);
        }

        [Fact]
        public void CommonMessageButtonRunsItsActionAndCloses()
        {
            PlayerHost host = GameBoot.Start();
            int clicked = 0;

            // One action means only the middle button is shown.
            Panels.ShowCommonMessage("Title", "Message", new UnityAction[] { () => clicked++ });
            host.Wait(1f);

            Popup_CommonMessage message = GameBoot.Find<Popup_CommonMessage>();
            Assert.NotNull(message);
            Assert.Equal("Title", message.title_Text.text);
            Assert.Equal("Message", message.message_Text.text);
            Assert.True(message.middle_Button.activeSelf);
            Assert.False(message.left_Button.activeSelf);
            Assert.False(message.right_Button.activeSelf);

            EngineHost.Click(message.middle_Button);
            host.Wait(1f);

            // The middle button ran its action exactly once before closing the pop-up.
            Assert.Equal(1, clicked);
            Assert.False(message.gameObject.activeSelf);
            Assert.Equal(ENUM.PopPanelType.None, Shown.CurrentPopPanelType);
        }

        [Fact]
        public void ExitGameMessageQuitsOnYes()
        {
            PlayerHost host = GameBoot.Start();

            // The ExitGame type shows a left and right button pair and no middle button.
            Panels.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000054"), MessageType.ExitGame);
            host.Wait(1f);

            Popup_CommonMessage message = GameBoot.Find<Popup_CommonMessage>();
            Assert.NotNull(message);
            Assert.True(message.left_Button.activeSelf && message.right_Button.activeSelf);
            Assert.False(message.middle_Button.activeSelf);

            // The right button confirms and asks the engine to quit.
            EngineHost.Click(message.right_Button);
            host.Wait(0.5f);

            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void ClosePopPanelAndCloseAllPopPanelCloseThePopUps()
        {
            PlayerHost host = GameBoot.Start();

            // A 30 s toast stays open for the whole test, so only the close calls can hide it.
            Panels.ShowToastMessage("Long", 30f);
            Panels.ShowCommonMessage("Title", "Message", MessageType.Confirm);
            host.Wait(1f);

            Popup_ToastMessage toast = GameBoot.Find<Popup_ToastMessage>();
            Popup_CommonMessage message = GameBoot.Find<Popup_CommonMessage>();
            Assert.NotNull(toast);
            Assert.NotNull(message);
            // The most recently shown pop-up counts as current.
            Assert.Equal(ENUM.PopPanelType.CommonMessage, Shown.CurrentPopPanelType);

            // Closing only the message makes the toast, still open, current again.
            Panels.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
            host.Wait(0.2f);

            Assert.False(message.gameObject.activeSelf);
            Assert.True(toast.gameObject.activeSelf);
            Assert.Equal(ENUM.PopPanelType.ToastMessage, Shown.CurrentPopPanelType);

            Panels.ShowCommonMessage("Again", "Message", MessageType.Confirm);
            host.Wait(1f);
            // Showing another message reactivates the same pop-up object held in message.
            Assert.True(message.gameObject.activeSelf);

            // CloseAllPopPanel hides every pop-up, so no pop-up type is current afterwards.
            Panels.CloseAllPopPanel();
            host.Wait(0.2f);

            Assert.False(message.gameObject.activeSelf);
            Assert.False(toast.gameObject.activeSelf);
            Assert.Equal(ENUM.PopPanelType.None, Shown.CurrentPopPanelType);
            // Closing pop-ups leaves the title panel in place.
            Assert.True(GameBoot.Find<Title_Main>() != null);
        }
    }
}
