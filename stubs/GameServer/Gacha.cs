// Stand-in of the game server's gacha actions (not rebuilt): the pools offered are Data/Gacha/gacha_list.json
// (APIClass.Gacha_List; each reward of a pool carries a "weight" the server keeps to itself), one or more for each tab of
// the gacha screen (machine_type). gacha/draw takes the cost of one draw in the pool's consumption currency of
// ENUM.Currency (Wallet.Pay: quartz from "player/query_quartz", free quartz first), picks a reward of the pool by
// weight in turn (a player's n-th draw of a pool takes the point n * 0.618... mod 1 along the pool's weights: the draws
// follow the weights evenly, the first is the pool's first reward, and runs repeat), hands it to the player
// ("player/unit" and a practice line for a unit not held yet, else its fragments; "player/item" for an item) and keeps
// the draw in the player's "gacha/history".
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Gacha
    {
        const int REWARD_TYPE_UNIT = 1;
        const int REWARD_TYPE_ITEM = 2;

        const double GOLDEN = 0.6180339887498949;

        static JArray Pools
        {
            get { return (JArray)Server.ReadData(Path.Combine("Gacha", "gacha_list.json"))["gacha_list"]; }
        }

        // Answers APIClass.Gacha_List: the pools without the weights of their rewards.
        [Action("gacha/list")]
        static object List(Request request)
        {
            request.NeedPlayer();
            JArray pools = Pools;
            foreach (JObject reward in pools.SelectMany(pool => pool["reward_list"]))
                reward.Remove("weight");
            JObject answer = new JObject();
            answer["gacha_list"] = pools;
            return answer;
        }

        // body: gacha_series_id, gacha_id, allow_10_draw. Answers APIClass.Gacha_Draw.
        [Action("gacha/draw")]
        static object Draw(Request request)
        {
            Player player = request.NeedPlayer();
            JToken pool = Pools.FirstOrDefault(p => (string)p["gacha_series_id"] == request.Get("gacha_series_id"));
            JToken gacha = pool == null ? null : pool["gachas"].FirstOrDefault(g => (string)g["gacha_id"] == request.Get("gacha_id"));
            if (gacha == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no gacha " + request.Get("gacha_series_id") + "/" + request.Get("gacha_id"));
            int cost = (int)gacha["cost"];
            Wallet.Pay(player, (int)pool["consumption"], cost);

            if (!player.State.ContainsKey("gacha/history"))
                player.State["gacha/history"] = new JArray();
            int drawn = player.State["gacha/history"].Where(r => (string)r["gacha_series_id"] == (string)pool["gacha_series_id"]).Sum(r => r["draw_list"].Count());
            JArray drawList = new JArray();
            for (int i = 0; i < (int)gacha["frequency"]; i++)
                drawList.Add(Give(player, Pick((JArray)pool["reward_list"], drawn + i)));

            JObject record = new JObject();
            record["gacha_series_id"] = pool["gacha_series_id"].DeepClone();
            record["gacha_id"] = gacha["gacha_id"].DeepClone();
            record["consumption"] = pool["consumption"].DeepClone();
            record["spent"] = cost;
            record["draw_list"] = drawList.DeepClone();
            ((JArray)player.State["gacha/history"]).Add(record);

            JObject answer = new JObject();
            answer["draw_list"] = drawList;
            answer["is_wards"] = false;
            answer["is_get_unit"] = drawList.Any(d => (int)d["reward_type"] == REWARD_TYPE_UNIT);
            return answer;
        }

        static JToken Pick(JArray rewards, int n)
        {
            double roll = n * GOLDEN % 1 * rewards.Sum(r => (int)r["weight"]);
            foreach (JToken reward in rewards)
            {
                roll -= (int)reward["weight"];
                if (roll < 0)
                    return reward;
            }
            return rewards.Last;
        }

        // Hands the reward to the player; answers it as an APIClass.Gacha_Draw.Draw_List.
        static JObject Give(Player player, JToken reward)
        {
            JObject draw = new JObject();
            draw["reward_type"] = reward["type"].DeepClone();
            draw["reward_id"] = reward["id"].DeepClone();
            draw["reward_qty"] = reward["quantity"].DeepClone();
            draw["reward_lv"] = reward["lv"].DeepClone();
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            string id = (string)reward["id"];
            if ((int)reward["type"] == REWARD_TYPE_UNIT && units[id] == null)
            {
                AddUnit(player, id, (int)reward["lv"]);
                return draw;
            }
            if ((int)reward["type"] == REWARD_TYPE_UNIT)
            {
                // a unit held already comes as its fragments
                JToken character = Server.ReadData(Path.Combine("Master", "character_data.json"))[id];
                draw["reward_type"] = REWARD_TYPE_ITEM;
                draw["reward_id"] = character["frag"].DeepClone();
                draw["reward_qty"] = character["frag_replace"].DeepClone();
            }
            Wallet.GiveItem(player, (string)draw["reward_id"], (int)draw["reward_qty"]);
            return draw;
        }

        // A unit the player did not hold, added with its practice line (the client reads one for every unit held) and the
        // power the client's formula gives it.
        internal static void AddUnit(Player player, string id, int lv)
        {
            ((JObject)player.State["player/unit"]["unit_data"])[id] = JObject.Parse("{\"lv\": " + Math.Max(lv, 1) + ", \"exp\": 0, \"power\": 0, \"quality_lv\": 0, \"star_lv\": 1, \"favorite_lv\": 1, "
                + "\"favorite_exp\": 0, \"fate\": [], \"skill_info\": [1, 1, 1, 1, 1, 0, 0], \"equip_info\": [[1, 0, 0, 0], [1, 0, 0, 0], [1, 0, 0, 0], "
                + "[1, 0, 0, 0], [1, 0, 0, 0], [1, 0, 0, 0]], \"is_in_house\": false, \"exceed_point\": 0, \"exceed_lv\": 0, \"exceed_info\": {}, "
                + "\"soul_info\": \"\", \"specific_ability_info\": \"\", \"share\": 0}");
            ((JObject)player.State["player/practice_query"]["practice_data"])[id] = new JObject();
            player.State["player/unit"]["unit_data"][id]["power"] = UnitPower.Of(player, id);
        }
    }
}
