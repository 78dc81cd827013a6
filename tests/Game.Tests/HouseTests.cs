// The house from the lobby: its floors and resources, collecting them (a level-up), buying, placing, moving, rotating and
// removing furniture, placing a character, and a mini-game played from a character's button.
using System;
using Player;
using Xunit;

namespace Game.Tests
{
    public class HouseTests
    {
        static PlayerHost EnterHouse(string name)
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", name + "-" + Guid.NewGuid().ToString("N"));
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/house_btn"), host.Show());
            host.Wait(2f);
            return host;
        }

        static GameServer.Player Self()
        {
            return GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
        }

        [Fact]
        public void CollectingTheResourcesRaisesTheHouseALevel()
        {
            try
            {
                PlayerHost host = EnterHouse("house-collect");
                string show = host.Show();
                Assert.Contains("Canvas/Room_Main/floorButtons[0]/Info/FloorText", show);
                Assert.Contains("Room/Anchor/Placed/1001/bubbleObj/Bubble_2  tap", show);
                Assert.Contains("Canvas/Room_Main/levelText  \"1\"", show);

                Assert.True(host.Click("Canvas/Room_Main/botGroupObj/receivedAllButton"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());
                host.Wait(3f);
                show = host.Show();
                Assert.Contains("Canvas/Room_Main/woodText  \"20\"", show);
                Assert.Contains("Canvas/Popup_RoomLevelUp/levelText  \"2\"", show);
                Assert.Equal(2, (int)Self().State["house/get_me_house"]["level"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
