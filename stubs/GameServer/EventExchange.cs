// Stand-in of the game server's item-exchange activity actions (not rebuilt): the activities of the event hub
// (event/get_activity_list, a template in Data/Player/event/) and, for an exchange activity of Data/Settings/exchange.json,
// its exchanges with the player's exchange counts (event/get_exchange_list); event/exchange_receive takes an exchange's
// cost from the player's items or currencies, gives its rewards (Wallet) and counts it in State["event/exchange_count"]
// until the exchange's limited_count is reached.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventExchange
    {
        static JObject Activity(string activityId)
        {
            JObject activity = (JObject)Server.ReadData(Path.Combine("Settings", "exchange.json"))[activityId ?? string.Empty];
            if (activity == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no exchange activity " + activityId);
            return activity;
        }

        // The player's exchange counts of an activity, by store id.
        static JObject Counts(Player player, string activityId)
        {
            JToken counts;
            if (!player.State.TryGetValue("event/exchange_count", out counts))
            {
                counts = new JObject();
                player.State["event/exchange_count"] = counts;
            }
            if (counts[activityId] == null)
                counts[activityId] = new JObject();
            return (JObject)counts[activityId];
        }

        // body: activity_id. Answers APIClass.Event_Get_Exchange_List: the activity's exchanges, each with the player's buy_count.
        [Action("event/get_exchange_list")]
        static object List(Request request)
        {
            Player player = request.NeedPlayer();
            string activityId = request.Get("activity_id");
            JObject activity = (JObject)Activity(activityId).DeepClone();
            JObject counts = Counts(player, activityId);
            foreach (JProperty store in ((JObject)activity["activity_reward_list"]).Properties())
                store.Value["buy_count"] = (int?)counts[store.Name] ?? 0;
            JObject answer = new JObject();
            answer["exchange_activity_data"] = activity;
            return answer;
        }

        // body: activity_id, store_id, exchange_count. Answers APIClass.Event_Exchange_Receive: the rewards received.
        [Action("event/exchange_receive")]
        static object Receive(Request request)
        {
            Player player = request.NeedPlayer();
            string activityId = request.Get("activity_id");
            string storeId = request.Get("store_id");
            int count = int.Parse(request.Get("exchange_count"));
            JToken store = Activity(activityId)["activity_reward_list"][storeId];
            if (store == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no exchange " + storeId);
            JObject counts = Counts(player, activityId);
            int bought = (int?)counts[storeId] ?? 0;
            if (count <= 0 || bought + count > (int)store["limited_count"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "exchange limit reached");
            if ((int)player.UserData["level"] < (int)store["limit_lv"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "level too low");

            JObject items = (JObject)player.State["player/item"]["item_data"];
            foreach (JToken cost in store["original_reward_list"])
            {
                string id = (string)cost["reward"]["reward_id"];
                int quantity = (int)cost["reward"]["quantity"] * count;
                if ((int)cost["reward"]["reward_type"] == Wallet.REWARD_ITEM)
                    Wallet.NeedItem(player, id, quantity);
            }
            // the currencies first: a refused payment takes nothing
            foreach (JToken cost in store["original_reward_list"].OrderBy(c => (int)c["reward"]["reward_type"] == Wallet.REWARD_ITEM))
            {
                string id = (string)cost["reward"]["reward_id"];
                int quantity = (int)cost["reward"]["quantity"] * count;
                if ((int)cost["reward"]["reward_type"] == Wallet.REWARD_ITEM)
                    items[id] = (int)items[id] - quantity;
                else
                    Wallet.Pay(player, int.Parse(id), quantity);
            }

            JArray received = new JArray();
            foreach (JToken reward in store["exchange_reward_list"])
            {
                JObject item = new JObject();
                item["reward_type"] = reward["reward"]["reward_type"];
                item["reward_id"] = reward["reward"]["reward_id"];
                item["quantity"] = (int)reward["reward"]["quantity"] * count;
                Wallet.Give(player, (int)item["reward_type"], (string)item["reward_id"], (int)item["quantity"]);
                received.Add(item);
            }
            counts[storeId] = bought + count;

            JObject answer = new JObject();
            answer["receive_list"] = received;
            return answer;
        }
    }
}
