// A network error's "Cancel" restarts the game into its start scene (GalleTecLogo), which comes back to the title.
using Player;
using Xunit;

namespace Game.Tests
{
    public class RestartTests
    {
        [Fact]
        public void CancelOnANetworkErrorComesBackToTheTitle()
        {
            PlayerHost host = GameBoot.Start("http://127.0.0.1:1/");
            host.Wait(2f);
            Title_Main title = GameBoot.Find<Title_Main>();
            Assert.Contains("Popup_CommonMessage/left_Button/Text  \"Cancel\"", host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/left_Button"), host.Show());
            host.Wait(2f);
            Assert.NotNull(GameBoot.Find<Title_Main>());
            Assert.NotSame(title, GameBoot.Find<Title_Main>());
            Assert.Contains("MainCamera/Canvas/Title_Main/server_btn", host.Show());
            Assert.Empty(UnityEngine.EngineHost.Errors);
        }
    }
}
