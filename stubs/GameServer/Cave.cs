// Stand-in of the game server's cave actions (not rebuilt): the player's cave of the day (floor, fights and resets
// left, buffs held, strong enemies met) is made on first need from game_settings_table_data (cave_stage_fight_max,
// cave_restart_max) and kept per player; cave/current answers it as APIClass.Cave_Current; cave/fight_start spends one
// of the day's fights on the floor reached and answers the floor's loot (cave_data reward_id / special_reward_id ->
// giftbox_reward_data) as APIClass.Cave_Fight_Start, the loot kept until the fight ends; cave/fight_end (the floor
// cleared) gives that loot, gives back the fight (only lost fights use up the day's fights), adds a buff of master
// cave_buff_data (taken in turn by floor) and answers it as APIClass.Cave_Fight_End, takes the player a floor up (to
// cave_floor_max at most) and, where cave_data holds a strong enemy for the floor (key 1000 + floor), lets it come for
// cave_comestage_fight_time minutes with cave_comestage_fight_max fights; cave/special_fight_start (body: enemy_id, a
// key of enemy_list) spends one of a strong enemy's fights (it leaves with its last) and answers its loot (cave_data of
// the enemy) as APIClass.Cave_Special_Fight_Start, which cave/fight_end then gives, the floor and buffs left as they
// were (no buff answered); cave/reset spends a reset and takes the
// player back to floor 1 without the buffs; cave/buy_reset_count buys a reset for cave_restart_cost quartz, as many a
// day as the VIP level's cave_count (vip_data); cave/sweep clears at once the floors from the one reached up to five
// under the best cleared one's multiple of five (as the client allows it) and answers each floor's loot as
// APIClass.Cave_Sweep.
using System;
using System.IO;
using System.Linq;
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

        [Action("cave/special_fight_start")]
        static object SpecialFightStart(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = Data(player);
            string enemyId = request.Get("enemy_id") ?? "";
            JToken enemy = data["enemy_list"][enemyId];
            if (enemy == null || (long)enemy["expired_at"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no strong enemy " + enemyId);
            enemy["last_fight_count"] = (int)enemy["last_fight_count"] - 1;
            if ((int)enemy["last_fight_count"] <= 0)
                ((JObject)data["enemy_list"]).Remove(enemyId);

            JToken cave = Master("cave_data")[enemyId];
            JObject answer = new JObject();
            answer["cave_loot"] = Loot((string)cave["reward_id"]);
            answer["cave_special_loot"] = Loot((string)cave["special_reward_id"]);
            data["fight"] = answer.DeepClone();
            data["fight"]["enemy_id"] = enemyId;
            return answer;
        }

        [Action("cave/fight_end")]
        static object FightEnd(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = Data(player);
            if (data["fight"] == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no cave fight started");
            foreach (JToken loot in ((JArray)data["fight"]["cave_loot"]).Concat((JArray)data["fight"]["cave_special_loot"]))
                Wallet.Give(player, (int)loot["reward_type"], (string)loot["reward_id"], (int)loot["quantity"]);
            bool strongEnemy = data["fight"]["enemy_id"] != null;
            data.Remove("fight");
            if (strongEnemy)
                return new JObject(new JProperty("get_buff_list", new JObject()));
            data["today_last_fight_count"] = (int)data["today_last_fight_count"] + 1;

            int floor = (int)data["today_floor"];
            JObject buffs = (JObject)Master("cave_buff_data");
            string buff = buffs.Properties().ElementAt((floor - 1) % buffs.Count).Name;
            data["buff_list"][buff] = ((int?)data["buff_list"][buff] ?? 0) + 1;
            data["max_floor"] = Math.Max((int)data["max_floor"], floor);
            JToken settings = Master("game_settings_table_data");
            data["today_floor"] = Math.Min(floor + 1, (int)settings["cave_floor_max"]);

            string enemy = (1000 + floor).ToString();
            if (Master("cave_data")[enemy] != null)
            {
                JObject come = new JObject();
                come["last_fight_count"] = (int)settings["cave_comestage_fight_max"];
                come["expired_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (int)settings["cave_comestage_fight_time"] * 60;
                data["enemy_list"][enemy] = come;
            }

            JObject answer = new JObject();
            answer["get_buff_list"] = new JObject(new JProperty(buff, 1));
            return answer;
        }

        [Action("cave/buy_reset_count")]
        static object BuyResetCount(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = Data(player);
            int bought = (int)data["today_vip_buy_reset_count"];
            if (bought >= (int)Master("vip_data")[(string)player.UserData["vip_level"]]["cave_count"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no cave reset to buy today");
            Wallet.SpendQuartz(player, (int)Master("game_settings_table_data")["cave_restart_cost"]);
            data["today_vip_buy_reset_count"] = bought + 1;
            data["today_last_reset_count"] = (int)data["today_last_reset_count"] + 1;
            return new JObject();
        }

        [Action("cave/sweep")]
        static object Sweep(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = Data(player);
            int maxFloor = (int)data["max_floor"];
            int last = maxFloor - maxFloor % 5 - 5;
            if (maxFloor < 10 || (int)data["today_floor"] > last)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no cave floor to sweep");
            JObject received = new JObject();
            for (int floor = (int)data["today_floor"]; floor <= last; floor++)
            {
                JArray loot = Loot((string)Master("cave_data")[floor.ToString()]["reward_id"]);
                foreach (JToken one in loot)
                    Wallet.Give(player, (int)one["reward_type"], (string)one["reward_id"], (int)one["quantity"]);
                JObject floorReward = new JObject();
                floorReward["reward_list"] = loot;
                received[floor.ToString()] = floorReward;
            }
            data["today_floor"] = last + 1;

            JObject answer = new JObject();
            answer["receive_list"] = received;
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
