// The player sells items from the bag: bag -> Gold Pouch's item info -> sell -> two chosen -> confirmed. The server
// takes them and pays their sale price in gold; the bag counts the one left, and the amount can not exceed it.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class ItemSellTests
    {
        [Fact]
        public void TwoItemsSoldPayTheirPriceInGoldAndNoMoreThanHeldCanBeChosen()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "itemsell-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // Gold is read before the sale as the base for the payment check; Find succeeds
                // because the player was made on entering the lobby.
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                int gold = (int)player.UserData["gold"];
                // ITEM is the bag slot of item 10002. It is clicked twice, and its part after
                // MainCamera/Canvas/ is later matched against the shown tree.
                const string ITEM = "MainCamera/Canvas/NewBag_Main/view/itemScrollRect/Item_List/10002";
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/box_btn"), host.Show());
                Assert.True(host.Click(ITEM), host.Show());
                Assert.Contains("Popup_ItemInfo/exchangeBtnObj/Btn_Text  \"Sell\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemInfo/exchangeBtnObj"), host.Show());
                // A single press of add brings the chosen amount to 2, as the next check expects.
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemExchange/addBtnObj"), host.Show());
                Assert.Contains("Popup_ItemExchange/exchangeAmountText  \"2\"", host.Show());
                // The 20 in the popup's first slot equals the 2 × 10 gold the server is checked to
                // pay below.
                Assert.Contains("Popup_ItemExchange/1/countText  \"20\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemExchange/confirmBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ExchangeConfirm/confirmBtnObj"), host.Show());

                // Gold rises by 2 × 10, that is two items at 10 each.
                Assert.Equal(gold + 2 * 10, (int)player.UserData["gold"]);
                // One left after selling two means the bag started with 3.
                Assert.Equal(1, (int)player.State["player/item"]["item_data"]["10002"]);
                Assert.Contains(ITEM.Substring("MainCamera/Canvas/".Length) + "/countText  \"1\"", host.Show());
                Assert.DoesNotContain("Popup_ItemExchange", host.Show());

                Assert.True(host.Click(ITEM), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemInfo/exchangeBtnObj"), host.Show());
                // With only 1 held, pressing add leaves the amount at 1, so the amount can not go
                // past what the bag holds.
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemExchange/addBtnObj"), host.Show());
                Assert.Contains("Popup_ItemExchange/exchangeAmountText  \"1\"", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
