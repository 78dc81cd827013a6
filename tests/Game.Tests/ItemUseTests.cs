// The player uses an AP Potion from the bag: bag -> the potion's item info -> use. The server spends it and gives the
// AP that item_data names; the bag counts one less and the player's AP shows what the answer gave. The bag's Back
// (Member_Top, laid over the bag as over the other screens) returns to the lobby.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class ItemUseTests
    {
        [Fact]
        public void AnApPotionUsedFromTheBagIsSpentAndItsApKeptByTheServer()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "itemuse-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/box_btn"), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/NewBag_Main/view/itemScrollRect/Item_List/10001"), host.Show());
                Assert.Contains("Popup_ItemInfo/nameText  \"AP Potion\"", host.Show());
                Assert.Contains("Popup_ItemInfo/countText  \"5\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemInfo/useBtnObj"), host.Show());
                host.Wait(1f);

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(60 + 30, (int)player.UserData["ap"]);
                Assert.Equal(4, (int)player.State["player/item"]["item_data"]["10001"]);
                Assert.Contains("NewBag_Main/view/itemScrollRect/Item_List/10001/countText  \"4\"", host.Show());
                Assert.Contains("Popup_ItemInfo/countText  \"4\"", host.Show());
                Assert.Equal(4, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("10001"));
                Assert.Equal(90, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.ap);

                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemInfo/closeBtnObj"), host.Show());
                Assert.DoesNotContain("Popup_ItemInfo", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                Assert.Contains("GameLobby_Bottom/box_btn", host.Show());
                Assert.DoesNotContain("NewBag_Main", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
