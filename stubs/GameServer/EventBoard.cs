// Part of the stand-in of the game server (not rebuilt): what the event hub's boards share. A board's list is the
// player's copy of its template (Data/Player/event/<list action>.json), which its claim, buy or draw actions change
// in place; a reward row of a list ({reward_type, reward_id, quantity, reward_lv}) is given through Wallet and
// answered as the client's receive_list holds it.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventBoard
    {
        // The player's list of a board, by its list action ("event/get_shop_sale_list").
        public static JObject List(Player player, string action)
        {
            return (JObject)player.State[action];
        }

        // A row of a list by its key, refused when it is not there.
        public static JToken Row(JToken rows, string key)
        {
            JToken row = rows[key ?? string.Empty];
            if (row == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no such row " + key);
            return row;
        }

        // Each reward of a reward_list given times over; the rewards given, as a receive_list.
        public static JArray Give(Player player, JToken rewardList, int times)
        {
            JArray received = new JArray();
            foreach (JToken reward in rewardList)
            {
                JObject item = new JObject();
                item["reward_type"] = reward["reward_type"];
                item["reward_id"] = reward["reward_id"];
                item["quantity"] = (int)reward["quantity"] * times;
                item["reward_lv"] = reward["reward_lv"] ?? 0;
                Wallet.Give(player, (int)item["reward_type"], (string)item["reward_id"], (int)item["quantity"]);
                received.Add(item);
            }
            return received;
        }

        public static JObject ReceiveList(JArray received)
        {
            JObject answer = new JObject();
            answer["receive_list"] = received;
            return answer;
        }
    }
}
