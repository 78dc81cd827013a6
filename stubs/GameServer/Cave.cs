// Stand-in of the game server's cave actions (not rebuilt): the player's cave of the day (floor, fights and resets
// left, buffs held, strong enemies met) is made on first need from game_settings_table_data (cave_stage_fight_max,
// cave_restart_max) and kept per player; cave/current answers it as APIClass.Cave_Current; cave/fight_start spends one
// of the day's fights on the floor reached and answers the floor's loot (cave_data reward_id / special_reward_id ->
// giftbox_reward_data) as APIClass.Cave_Fight_Start, the loot kept until the fight ends (not served here);
// cave/reset spends a reset and takes the player back to floor 1 without the buffs.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Cave
    {
        const string STATE = "cave";

        static JToken Master(string table)
        {
            return Server.ReadData(Path.Combine("Master", table + ".json"));
        }

        static JObject Data(Player player)
        {
            if (!player.State.ContainsKey(STATE))
            {
                JToken settings = Master("game_settings_table_data");
                JObject data = new JObject();
                data["buff_list"] = new JObject();
                data["enemy_list"] = new JObject();
                data["today_floor"] = 1;
                data["today_last_fight_count"] = (int)settings["cave_stage_fight_max"];
                data["today_last_reset_count"] = (int)settings["cave_restart_max"];
                data["is_can_buy_reset_count"] = true;
                data["today_vip_buy_reset_count"] = 0;
                data["max_floor"] = 0;
                player.State[STATE] = data;
            }
            return (JObject)player.State[STATE];
        }

        [Action("cave/current")]
        static object Current(Request request)
        {
            return Data(request.NeedPlayer());
        }

        [Action("cave/fight_start")]
        static object FightStart(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = Data(player);
            if ((int)data["today_last_fight_count"] <= 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no cave fight left today");
            JToken floor = Master("cave_data")[(string)data["today_floor"]];
            if (floor == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no cave floor " + data["today_floor"]);
            data["today_last_fight_count"] = (int)data["today_last_fight_count"] - 1;

            JObject answer = new JObject();
            answer["cave_loot"] = Loot((string)floor["reward_id"]);
            answer["cave_special_loot"] = Loot((string)floor["special_reward_id"]);
            data["fight"] = answer.DeepClone();
            return answer;
        }

        [Action("cave/reset")]
        static object Reset(Request request)
        {
            JObject data = Data(request.NeedPlayer());
            if ((int)data["today_last_reset_count"] <= 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no cave reset left today");
            data["today_last_reset_count"] = (int)data["today_last_reset_count"] - 1;
            data["today_floor"] = 1;
            data["buff_list"] = new JObject();
            return new JObject();
        }

        // A giftbox reward as Cave_Fight_Start.Reward_Data[] (none when the floor names none).
        static JArray Loot(string rewardId)
        {
            JArray loot = new JArray();
            JToken reward = string.IsNullOrEmpty(rewardId) ? null : Master("giftbox_reward_data")[rewardId];
            if (reward == null)
                return loot;
            foreach (JToken one in reward["reward_list"])
            {
                JObject item = new JObject();
                item["reward_type"] = one["type"].DeepClone();
                item["reward_id"] = one["item_id"].DeepClone();
                item["quantity"] = one["count"].DeepClone();
                item["reward_lv"] = one["lv"].DeepClone();
                loot.Add(item);
            }
            return loot;
        }
    }
}
