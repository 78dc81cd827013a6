// A screen's tween (DOTween stand-in) runs over game time to its end in the Player.
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The menu width is read from sizeDelta.x. Sampling it at a fixed time inside the tween and
    /// again after it has ended shows both that the width moves and where it comes to rest.
    /// </summary>
    public class TweenTests
    {
        [Fact]
        public void LobbyMenuButtonFoldsAndOpensTheMenuToTheTweensEnd()
        {
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            GameLobby_Bottom bottom = GameBoot.Find<GameLobby_Bottom>();
            RectTransform menu = bottom.menu_screen_image.rectTransform;
            // This is the open width, captured before any click. The last assert requires the
            // second click to return to exactly this value.
            float openWidth = menu.sizeDelta.x;

            EngineHost.Click(bottom.menu_btn);
            host.Wait(0.1f);
            // 0.1 s after the click the tween is still running. The width must differ from both
            // the open width and the folded 100, compared to 3 decimal places.
            Assert.NotEqual(openWidth, menu.sizeDelta.x, 3);
            Assert.NotEqual(100f, menu.sizeDelta.x, 3);
            // This brings the total to 0.6 s, which is past the tween's end, so the width must
            // have settled at 100.
            host.Wait(0.5f);
            Assert.Equal(100f, menu.sizeDelta.x, 3);

            EngineHost.Click(bottom.menu_btn);
            host.Wait(0.5f);
            Assert.Equal(openWidth, menu.sizeDelta.x, 3);
        }
    }
}
