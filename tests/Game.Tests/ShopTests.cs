// The player buys goods in the shop reached from the lobby (practice -> mythic creatures -> shop): the goods reach the
// bag and the server takes the price, keeps the bought count and the player's gold. Each store's tab lists its goods and
// sells them for its currency, down to sold out at the good's stock.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test sets GAME_PLATFORM_ID to a new value before booting and reads it back for
    /// GameServer.Players.Find("S1", ...), so the server player it checks is the one stored under
    /// that value; the finally block clears the variable so the next test does not inherit it.
    /// </summary>
    public class ShopTests
    {
        [Fact]
        public void GoodsBoughtInTheShopReachTheBagAndTheServerTakesThePrice()
        {
            // Guid "N" format is 32 hex digits with no hyphens, so every run gets an id of its
            // own.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "shop-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Start boots the client and EnterLobby must follow it; every later Click and Show
                // goes through this host.
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                // Click returns false when the path cannot be clicked, and Show() passed as the
                // message puts the shown screen text into the failure report.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                // Gives the next screen a second of game time before its button is looked up; the
                // second test clicks the same path without these waits.
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/myth_monster_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/MythMonster_Main/guildShopBtnObj"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Shop_Main/Tabs/normalStoreTabObj"), host.Show());
                // The normal store shows no storeMainCurrency element, while the honor silver tab
                // in the next test does.
                Assert.DoesNotContain("storeMainCurrency", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // good and items are tokens inside player.State, not copies, so the checks after
                // buying read them again instead of querying the server anew.
                JArray goods = (JArray)player.State["shop"]["1"]["goods"];
                // FindIndex gives -1 if no good has currency_type 1, and goods[-1] then throws
                // before any click.
                int index = goods.ToList().FindIndex(g => (int)g["currency_type"] == 1);
                JToken good = goods[index];
                string id = (string)good["item_id"];
                int gold = (int)player.UserData["gold"];
                JObject items = (JObject)player.State["player/item"]["item_data"];
                int had = items[id] == null ? 0 : (int)items[id];
                // Before buying, the client's DataManager must agree with the server's count.
                Assert.Equal(had, ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(id));

                // The good's button is addressed by its item_id under the layout clone.
                Assert.True(host.Click("MainCamera/Canvas/Shop_Main/shopItemLayoutObj(Clone)/" + id), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_ShopBuy/buyBtn"), host.Show());
                host.Wait(1f);

                // Price is taken from gold: with 5000 gold and a price of 200, 4800 is expected.
                Assert.Equal(gold - (int)good["price"], (int)player.UserData["gold"]);
                Assert.Equal(had + (int)good["item_count"], (int)items[id]);
                // Expects exactly 1 because the new platform id means nothing was bought before.
                Assert.Equal(1, (int)good["bought"]);
                Assert.Equal(had + (int)good["item_count"], ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(id));
                // No engine errors may be logged at any point in the flow.
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                // Runs even when an assert fails, so the variable never leaks.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void EachStoreTabSellsItsGoodsForItsCurrencyDownToSoldOut()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "shoptabs-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/myth_monster_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/MythMonster_Main/guildShopBtnObj"), host.Show());
                // The server player is found after the shop opens; its values are read later as
                // each purchase happens.
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));

                // honor silver store: gold pouches (stock 2) at 20 honor silver each, bought twice down to sold out
                Assert.True(host.Click("MainCamera/Canvas/Shop_Main/Tabs/honorSilverStoreTabObj"), host.Show());
                // Show prints a path, two spaces, then the quoted text, so this string pins both
                // the element and its text.
                Assert.Contains("storeMainCurrencyTipText  \"Currency of the Honor Silver Store\"", host.Show());
                // The player must already hold an entry for 10002, since casting a missing key to
                // int throws.
                int pouches = (int)player.State["player/item"]["item_data"]["10002"];
                // Two passes, each checking the good is not sold out yet before buying it.
                for (int i = 0; i < 2; i++)
                {
                    Assert.DoesNotContain("10002/soldOutObj/Text", host.Show());
                    Assert.True(host.Click("MainCamera/Canvas/Shop_Main/shopItemLayoutObj(Clone)/10002"), host.Show());
                    Assert.True(host.Click("MainCamera/Canvas/Popup_ShopBuy/buyBtn"), host.Show());
                }
                // After the second purchase the good's label reads sold out.
                Assert.Contains("shopItemLayoutObj(Clone)/10002/soldOutObj/Text  \"Sold out\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Shop_Main/shopItemLayoutObj(Clone)/10002"), host.Show());
                // Clicking a sold-out good brings up no buy button.
                Assert.DoesNotContain("Popup_ShopBuy/buyBtn", host.Show());
                // Two buys at 20 each from 100 honor silver: 100 - 40 = 60.
                Assert.Equal(100 - 40, (int)player.UserData["honor_silver"]);
                Assert.Equal(pouches + 2, (int)player.State["player/item"]["item_data"]["10002"]);
                Assert.True(host.Click("MainCamera/Canvas/Popup_ShopBuy/closeBtn"), host.Show());

                // honor gold store (no honor yet: the buy is refused) and equipment store (one good for its currency)
                Assert.True(host.Click("MainCamera/Canvas/Shop_Main/Tabs/honorGoldTabObj"), host.Show());
                // Store "2" holds 10001; the buy is clicked although the player lacks the
                // currency.
                Assert.True(host.Click("MainCamera/Canvas/Shop_Main/shopItemLayoutObj(Clone)/10001"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ShopBuy/buyBtn"), host.Show());
                // A refused buy leaves bought at 0; First throws if store 2 has no good 10001.
                Assert.Equal(0, (int)((JArray)player.State["shop"]["2"]["goods"]).First(g => (string)g["item_id"] == "10001")["bought"]);
                Assert.True(host.Click("MainCamera/Canvas/Shop_Main/Tabs/equipStoreTabObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Shop_Main/shopItemLayoutObj(Clone)/equip_fragment"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ShopBuy/buyBtn"), host.Show());
                // One equipment fragment at 25 from 100: 75 left.
                Assert.Equal(100 - 25, (int)player.UserData["equip_frag_gold"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                // Clears the variable whether or not the asserts passed.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
