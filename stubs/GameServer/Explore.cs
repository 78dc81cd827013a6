// Stand-in of the game server's field exploration (not rebuilt): a player's fields are their copy of
// Data/Player/explore/get_explore_list.json (State["explore/get_explore_list"]); each field keeps the time its
// exploration started (start_at, unix seconds) and the chosen explore_timereward_id, and its end_at is start_at plus
// that id's seconds of master explore_timereward_data. explore/explore_start sends units that are not exploring, as
// strong as the difficulty's power_limit (master explore_data); explore/explore_receive_award, once end_at has passed,
// gives the difficulty's reward_id (cmn_reward_data) and frees the field and its units. explore/explore_finish_quartz
// ends a running exploration for 50 quartz an hour left (as the client counts it); explore/explore_id_unlock opens a
// locked field for its act_quartz_cost; explore/explore_lv_up raises the field's blessing (map_lv) for the next level's
// item_cost of the blessing item or its quartz_cost (master explore_level_data).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Explore
    {
        // the blessing's level-up item (the client's CONST.EXPLORE_LV_UP_ITEM_ID)
        const string ITEM = "explore_lv_up";

        static JObject MasterTable(string name)
        {
            return (JObject)Server.ReadData(Path.Combine("Master", name + ".json"));
        }

        static JObject List(Player player)
        {
            return (JObject)player.State["explore/get_explore_list"];
        }

        static JObject Field(Player player, string mapId)
        {
            JObject field = (JObject)List(player)["explore_data"][mapId];
            if (field == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no field " + mapId);
            return field;
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        static long EndAt(JObject field)
        {
            if ((long)field["start_at"] == 0)
                return 0;
            return (long)field["start_at"] + (int)MasterTable("explore_timereward_data")[(string)field["explore_timereward_id"]];
        }

        // Answers APIClass.Explore_Get_Explore_List: each field's end_at from the time its exploration started.
        [Action("explore/get_explore_list")]
        static object GetList(Request request)
        {
            JObject answer = (JObject)List(request.NeedPlayer()).DeepClone();
            foreach (JProperty map in ((JObject)answer["explore_data"]).Properties())
            {
                JObject field = (JObject)map.Value;
                field["end_at"] = EndAt(field);
                field.Remove("start_at");
                field.Remove("explore_timereward_id");
            }
            return answer;
        }

        // body: map_id, difficulty_type, unit_list, explore_timereward_id.
        [Action("explore/explore_start")]
        static object Start(Request request)
        {
            Player player = request.NeedPlayer();
            string mapId = request.Get("map_id");
            JObject field = Field(player, mapId);
            if ((int)field["map_unlock"] != 1 || (long)field["start_at"] != 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "field " + mapId + " is locked or exploring");

            string difficulty = request.Get("difficulty_type");
            JToken difficultyData = MasterTable("explore_data")[mapId]["difficulty_type"][difficulty];
            string timerewardId = request.Get("explore_timereward_id");
            if (difficultyData == null || MasterTable("explore_timereward_data")[timerewardId] == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no difficulty " + difficulty + " or time " + timerewardId);

            string[] units = ((JArray)request.Body["unit_list"]).Select(u => (string)u).ToArray();
            JObject unitData = (JObject)player.State["player/unit"]["unit_data"];
            JArray exploring = (JArray)List(player)["unit_id_list"];
            if (units.Length == 0 || units.Any(u => unitData[u] == null || exploring.Any(e => (string)e == u)))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "units not free to explore");
            if (units.Sum(u => (int)unitData[u]["power"]) < (int)difficultyData["power_limit"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "party power under " + difficultyData["power_limit"]);

            field["difficulty_type"] = int.Parse(difficulty);
            field["explore_timereward_id"] = int.Parse(timerewardId);
            field["start_at"] = Now();
            field["unit_id_list"] = new JArray(units);
            foreach (string unit in units)
                exploring.Add(unit);
            return new JObject();
        }

        // body: map_id.
        [Action("explore/explore_finish_quartz")]
        static object FinishQuartz(Request request)
        {
            Player player = request.NeedPlayer();
            string mapId = request.Get("map_id");
            JObject field = Field(player, mapId);
            long left = EndAt(field) - Now();
            if ((long)field["start_at"] == 0 || left <= 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "field " + mapId + " has no running exploration");
            Wallet.SpendQuartz(player, (int)Math.Ceiling(left / 3600f) * 50);
            field["start_at"] = (long)field["start_at"] - left - 1;
            return new JObject();
        }

        // body: map_id.
        [Action("explore/explore_id_unlock")]
        static object IdUnlock(Request request)
        {
            Player player = request.NeedPlayer();
            string mapId = request.Get("map_id");
            JObject field = Field(player, mapId);
            if ((int)field["map_unlock"] == 1)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "field " + mapId + " is already unlocked");
            Wallet.SpendQuartz(player, (int)MasterTable("explore_data")[mapId]["act_quartz_cost"]);
            field["map_unlock"] = 1;
            return new JObject();
        }

        // body: map_id, useItem (pay with the blessing item, else with quartz).
        [Action("explore/explore_lv_up")]
        static object LvUp(Request request)
        {
            Player player = request.NeedPlayer();
            string mapId = request.Get("map_id");
            JObject field = Field(player, mapId);
            JToken next = MasterTable("explore_level_data")[((int)field["map_lv"] + 1).ToString()];
            if (next == null || (int)field["map_unlock"] != 1)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "field " + mapId + " is locked or at its top level");
            if ((bool)request.Body["useItem"])
            {
                JObject items = (JObject)player.State["player/item"]["item_data"];
                int have = (int?)items[ITEM] ?? 0;
                Wallet.NeedItem(player, ITEM, (int)next["item_cost"]);
                items[ITEM] = have - (int)next["item_cost"];
            }
            else
                Wallet.SpendQuartz(player, (int)next["quartz_cost"]);
            field["map_lv"] = (int)field["map_lv"] + 1;
            return new JObject();
        }

        // body: map_id. Answers APIClass.Explore_Explore_Receive_Award.
        [Action("explore/explore_receive_award")]
        static object ReceiveAward(Request request)
        {
            Player player = request.NeedPlayer();
            string mapId = request.Get("map_id");
            JObject field = Field(player, mapId);
            if ((long)field["start_at"] == 0 || Now() < EndAt(field))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "field " + mapId + " has no finished exploration");

            string rewardId = (string)MasterTable("explore_data")[mapId]["difficulty_type"][(string)field["difficulty_type"]]["reward_id"];
            JArray received = new JArray();
            foreach (JToken reward in MasterTable("cmn_reward_data")[rewardId]["reward_list"])
            {
                Wallet.Give(player, (int)reward["type"], (string)reward["item_id"], (int)reward["count"]);
                JObject one = new JObject();
                one["reward_type"] = reward["type"].DeepClone();
                one["reward_id"] = reward["item_id"].DeepClone();
                one["quantity"] = reward["count"].DeepClone();
                received.Add(one);
            }

            JArray exploring = (JArray)List(player)["unit_id_list"];
            foreach (JToken unit in field["unit_id_list"])
                exploring.Where(e => (string)e == (string)unit).ToList().ForEach(e => e.Remove());
            field["difficulty_type"] = 0;
            field["explore_timereward_id"] = 0;
            field["start_at"] = 0;
            field["unit_id_list"] = new JArray();

            JObject answer = new JObject();
            answer["receive_list"] = received;
            return answer;
        }
    }
}
