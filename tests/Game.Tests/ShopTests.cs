// The player buys goods in the shop reached from the lobby (practice -> mythic creatures -> shop): the goods reach the
// bag and the server takes the price, keeps the bought count and the player's gold.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        [Fact]
        public void GoodsBoughtInTheShopReachTheBagAndTheServerTakesThePrice()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "shop-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/myth_monster_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/MythMonster_Main/guildShopBtnObj"), host.Show());
                host.Wait(1f);

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                JArray goods = (JArray)player.State["shop"]["1"]["goods"];
                int index = goods.ToList().FindIndex(g => (int)g["currency_type"] == 1);
                JToken good = goods[index];
                string id = (string)good["item_id"];
                int gold = (int)player.UserData["gold"];
                JObject items = (JObject)player.State["player/item"]["item_data"];
                int had = items[id] == null ? 0 : (int)items[id];
                Assert.Equal(had, ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(id));

                Assert.True(host.Click("MainCamera/Canvas/Shop_Main/shopItemLayoutObj(Clone)/" + id), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_ShopBuy/buyBtn"), host.Show());
                host.Wait(1f);

                Assert.Equal(gold - (int)good["price"], (int)player.UserData["gold"]);
                Assert.Equal(had + (int)good["item_count"], (int)items[id]);
                Assert.Equal(1, (int)good["bought"]);
                Assert.Equal(had + (int)good["item_count"], ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(id));
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}
