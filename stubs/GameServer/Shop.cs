// Stand-in of the game server's shop actions (not rebuilt): the in-game shops (ENUM.SHOP_STORE_TYPE 1-5) of a player.
// Each shop's goods are drawn from its pool in Data/Settings/shop.json (goods_count of them, ids of item_data) and kept
// per player in State["shop"] with their stock and bought count, until the shop's refresh_time (next UTC midnight)
// passes or the player refreshes it (player/refresh_shop: shop_refresh_cost quartz of game_settings_table_data, at most
// the VIP level's shop_refresh_count a day). A buy takes the price in the currency of ENUM.Currency that the good names
// (Wallet.Pay), and puts the goods in the player's items. The normal shop's goods carry their price; the other shops price
// a good at its item's buy_<currency> of item_data times its count, as the client's ShopItem_OneSlot does.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Shop
    {
        static readonly Random s_Random = new Random();

        // ENUM.Currency names by value (user_data fields).
        static readonly string[] CURRENCY_NAMES = { "", "gold", "honor_gold", "honor_silver", "ordeal_gold", "guild_gold", "equip_frag_gold", "quartz" };

        static JObject Settings()
        {
            return (JObject)Server.ReadData(Path.Combine("Settings", "shop.json"));
        }

        static int Now()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        static int NextMidnight()
        {
            return (int)new DateTimeOffset(DateTime.UtcNow.Date.AddDays(1)).ToUnixTimeSeconds();
        }

        // The price of a good of a shop type.
        static int Price(string type, JToken good)
        {
            if (type == "1")
                return (int)good["price"];
            JToken item = Server.ReadData(Path.Combine("Master", "item_data.json"))[(string)good["item_id"]];
            return (int)item["buy_" + CURRENCY_NAMES[(int)good["currency_type"]]] * (int)good["item_count"];
        }

        // Draws the shop's goods anew from its pool; the day's refresh count starts again when the day changed.
        static void Draw(JObject shop, JObject setting, bool newDay)
        {
            JArray goods = new JArray();
            foreach (JToken good in ((JArray)setting["goods"]).OrderBy(g => s_Random.Next()).Take((int)setting["goods_count"]))
            {
                JObject item = (JObject)good.DeepClone();
                item["bought"] = 0;
                goods.Add(item);
            }
            shop["goods"] = goods;
            shop["refresh_time"] = NextMidnight();
            if (newDay)
                shop["refresh_count"] = 0;
        }

        // The player's shop of a type, drawn again once its refresh time passed.
        static JObject PlayerShop(Player player, string type)
        {
            JObject setting = (JObject)Settings()[type];
            if (setting == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no shop " + type);
            JToken shops;
            if (!player.State.TryGetValue("shop", out shops))
            {
                shops = new JObject();
                player.State["shop"] = shops;
            }
            JObject shop = (JObject)shops[type];
            if (shop == null)
            {
                shop = new JObject();
                shops[type] = shop;
                Draw(shop, setting, true);
            }
            else if (Now() >= (int)shop["refresh_time"])
            {
                Draw(shop, setting, true);
            }
            return shop;
        }

        // APIClass.Player_Shop_Info.Shop_Type of a player's shop.
        static JObject ShopType(Player player, string type)
        {
            JObject setting = (JObject)Settings()[type];
            JObject shop = PlayerShop(player, type);
            JArray items = new JArray();
            foreach (JObject good in shop["goods"])
            {
                JObject item = new JObject();
                item["item_id"] = good["item_id"];
                item["item_count"] = good["item_count"];
                item["currency_type"] = good["currency_type"];
                item["discount"] = good["discount"];
                item["price"] = Price(type, good);
                item["item_stock"] = (int)good["item_stock"] - (int)good["bought"];
                items.Add(item);
            }
            JObject answer = new JObject();
            answer["name"] = setting["name"];
            answer["open_lv"] = setting["open_lv"];
            answer["item_list"] = items;
            answer["refresh_time"] = shop["refresh_time"];
            answer["refresh_count"] = shop["refresh_count"];
            answer["refresh_free"] = false;
            answer["event_item_list"] = new JArray();
            answer["event_update_at"] = 0;
            answer["event_end_time"] = 0;
            return answer;
        }

        static JObject ShopInfo(Player player, JToken types)
        {
            JObject shopTypes = new JObject();
            foreach (JToken type in types)
                shopTypes[type.ToString()] = ShopType(player, type.ToString());
            JObject answer = new JObject();
            answer["shop_type"] = shopTypes;
            answer["shop_mystic_expired_countdown"] = 0;
            answer["shop_mystic_expired_at"] = 0;
            return answer;
        }

        // body: shop_type (array of shop types). Answers APIClass.Player_Shop_Info.
        [Action("player/shop_info")]
        static object Info(Request request)
        {
            Player player = request.NeedPlayer();
            JToken types = request.Body["shop_type"];
            if (types == null || types.Type != JTokenType.Array)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no shop_type");
            return ShopInfo(player, types);
        }

        // body: shop_type. A paid refresh draws the goods anew. Answers APIClass.Player_Shop_Info of that shop.
        [Action("player/refresh_shop")]
        static object Refresh(Request request)
        {
            Player player = request.NeedPlayer();
            string type = request.Get("shop_type");
            JObject shop = PlayerShop(player, type);
            JObject vip = (JObject)Server.ReadData(Path.Combine("Master", "vip_data.json"))[player.UserData["vip_level"].ToString()];
            if ((int)shop["refresh_count"] >= (int)vip["shop_refresh_count"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no refreshes left today");
            Wallet.SpendQuartz(player, (int)Server.ReadData(Path.Combine("Master", "game_settings_table_data.json"))["shop_refresh_cost"]);
            Draw(shop, (JObject)Settings()[type], false);
            shop["refresh_count"] = (int)shop["refresh_count"] + 1;
            return ShopInfo(player, new JArray(type));
        }

        // body: shop_type, item_index, event_item, refresh_time (of the list the player saw). Answers {}.
        [Action("player/buy_shop_item")]
        static object Buy(Request request)
        {
            Player player = request.NeedPlayer();
            string type = request.Get("shop_type");
            JObject shop = PlayerShop(player, type);
            if (request.Get("refresh_time") != shop["refresh_time"].ToString())
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the shop was refreshed");
            int index = int.Parse(request.Get("item_index"));
            JArray goods = (JArray)shop["goods"];
            if (index < 0 || index >= goods.Count)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no such goods");
            JObject good = (JObject)goods[index];
            if ((int)good["bought"] >= (int)good["item_stock"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "sold out");
            Wallet.Pay(player, (int)good["currency_type"], Price(type, good));
            good["bought"] = (int)good["bought"] + 1;
            Wallet.GiveItem(player, (string)good["item_id"], (int)good["item_count"]);
            return new JObject();
        }
    }
}
