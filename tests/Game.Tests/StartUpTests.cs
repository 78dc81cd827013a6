/*
 * Boots the game alone and checks the title screen is up, as a PanelManager panel and a Title_Main
 * object.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartUpTests
    {
        [Fact]
        public void StartUpAsksPanelManagerForTheTitle()
        {
            GameBoot.Start();
            Assert.True(ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.HasPanel(ENUM.GamePanelType.Title));
            Assert.NotNull(Object.FindObjectOfType<Title_Main>());
        }
    }
}
