// What a player of the game server stand-in holds and spends: items (player/item), the currencies kept in
// user_data (numbered as the client's ENUM.Currency), and quartz, free quartz spent before paid. Too little quartz,
// gold or items is refused with the client's text for it, as its status and its message.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Wallet
    {
        // ENUM.ItemOneSlotType of a reward
        public const int REWARD_ITEM = 2;
        public const int REWARD_CURRENCY = 3;
        // ENUM.Currency
        public const int GOLD = 1;
        public const int QUARTZ = 7;
        public const int EXP = 11;
        // The client's texts of the refusals of a spend (the title shows the message as a toast).
        public const string NOT_ENOUGH_QUARTZ = "1007";
        public const string NOT_ENOUGH_GOLD = "1009";
        public const string NOT_ENOUGH_ITEMS = "016000048";
        static readonly string[] CURRENCIES = { "", "gold", "honor_gold", "honor_silver", "ordeal_gold", "guild_gold", "equip_frag_gold", "quartz", "friend_point", "wood_point", "stone_point" };

        public static void GiveItem(Player player, string id, int count)
        {
            JObject items = (JObject)player.State["player/item"]["item_data"];
            items[id] = ((int?)items[id] ?? 0) + count;
        }

        // A refusal answering the client's text id as its status and its message.
        public static ApiError Refusal(string text)
        {
            return new ApiError(int.Parse(text), text);
        }

        // Refused when the player holds fewer than count of the item: an action that takes several things checks
        // each before it takes the first.
        public static void NeedItem(Player player, string id, int count)
        {
            if (((int?)player.State["player/item"]["item_data"][id] ?? 0) < count)
                throw Refusal(NOT_ENOUGH_ITEMS);
        }

        public static void NeedGold(Player player, int gold)
        {
            if ((int)player.UserData["gold"] < gold)
                throw Refusal(NOT_ENOUGH_GOLD);
        }

        // Takes count of the item out of the player's bag; refused when fewer are held (or none asked).
        public static void TakeItem(Player player, string id, int count)
        {
            if (count <= 0)
                throw Refusal(NOT_ENOUGH_ITEMS);
            NeedItem(player, id, count);
            JObject items = (JObject)player.State["player/item"]["item_data"];
            items[id] = (int)items[id] - count;
        }

        // Takes the items (id: count) from the player, or refuses them all when one is short.
        public static void TakeItems(Player player, JObject cost)
        {
            JObject items = (JObject)player.State["player/item"]["item_data"];
            foreach (JProperty item in cost.Properties())
                NeedItem(player, item.Name, (int)item.Value);
            foreach (JProperty item in cost.Properties())
                items[item.Name] = (int)items[item.Name] - (int)item.Value;
        }

        // A reward of ENUM.ItemOneSlotType type: an item, or a currency by its ENUM.Currency id.
        public static void Give(Player player, int type, string id, int count)
        {
            if (type == REWARD_ITEM)
                GiveItem(player, id, count);
            else if (type == REWARD_CURRENCY && id == QUARTZ.ToString())
                player.State["player/query_quartz"]["quartz_data"]["free"] = (int)player.State["player/query_quartz"]["quartz_data"]["free"] + count;
            else if (type == REWARD_CURRENCY && id == EXP.ToString())
                GiveExp(player, count);
            else if (type == REWARD_CURRENCY && UserDataField(player, id) != null)
                player.UserData[UserDataField(player, id)] = (int)player.UserData[UserDataField(player, id)] + count;
            else
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no such reward: type " + type + " id " + id);
        }

        // The player's exp, levelled up as far as master user_level_data's exp allows: each new level's row gives
        // its ap_max as the AP's maximum and its ap_gift as AP (as Popup_PlayerLevelUp states them).
        public static void GiveExp(Player player, int count)
        {
            JObject user = player.UserData;
            user["exp"] = (int)user["exp"] + count;
            JToken levels = Server.ReadData(Path.Combine(MasterData.FOLDER, "user_level_data.json"));
            JToken next;
            while ((next = levels[((int)user["level"] + 1).ToString()]) != null && (int)user["exp"] >= (int)next["exp"])
            {
                user["level"] = (int)user["level"] + 1;
                user["ap_max"] = next["ap_max"];
                user["ap"] = (int)user["ap"] + (int)next["ap_gift"];
            }
        }

        // A reward of cmn_reward_data: each of its rewards given, and added to received as the client's receive_list holds it.
        public static void GiveReward(Player player, string rewardId, JArray received)
        {
            JObject rewardData = (JObject)Server.ReadData(Path.Combine(MasterData.FOLDER, "cmn_reward_data.json"));
            foreach (JToken reward in rewardData[rewardId]["reward_list"])
            {
                Give(player, (int)reward["type"], (string)reward["item_id"], (int)reward["count"]);
                JObject one = new JObject();
                one["reward_type"] = reward["type"].DeepClone();
                one["reward_id"] = reward["item_id"].DeepClone();
                one["quantity"] = reward["count"].DeepClone();
                one["reward_lv"] = reward["lv"].DeepClone();
                received.Add(one);
            }
        }

        public static void SpendQuartz(Player player, int cost)
        {
            JObject quartz = (JObject)player.State["player/query_quartz"]["quartz_data"];
            if ((int)quartz["free"] + (int)quartz["paid"] < cost)
                throw Refusal(NOT_ENOUGH_QUARTZ);
            int free = Math.Min((int)quartz["free"], cost);
            quartz["free"] = (int)quartz["free"] - free;
            quartz["paid"] = (int)quartz["paid"] - (cost - free);
            EventShop.QuartzSpent(player, cost);
        }

        // A price in a currency of ENUM.Currency.
        public static void Pay(Player player, int currency, int price)
        {
            if (currency == QUARTZ)
            {
                SpendQuartz(player, price);
                return;
            }
            if (currency == GOLD)
                NeedGold(player, price);
            string name = UserDataField(player, currency.ToString());
            if (name == null || (int)player.UserData[name] < price)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not enough currency " + currency);
            player.UserData[name] = (int)player.UserData[name] - price;
        }

        static string UserDataField(Player player, string currency)
        {
            int index;
            if (!int.TryParse(currency, out index) || index <= 0 || index >= CURRENCIES.Length || player.UserData[CURRENCIES[index]] == null)
                return null;
            return CURRENCIES[index];
        }
    }
}
