// Stand-in of the game server's free event claims (not rebuilt): the login days (event/dau_sign_in: a day open to
// claim; event/dau_reclaim: a missed day made up for quartz, 20 then 10 more each time), the unit trials
// (event/get_unit_mission_list: each mission's progress is the trial unit's level in "player/unit", against master
// mission_data's threshold; event/unit_mission_receive pays its cmn_reward_data reward), the meal AP
// (event/get_ap_list: each meal open from its start to its end hour of today, missed after it;
// event/ap_receive gives its AP, a missed one for reclaim_quartz) and the new server's power ranking
// (event/get_activity_ranking_list: the power of the player's units and their rank among the server's players;
// a power row reached is claimed with event/activity_ranking_receive). Claims are kept in the player's lists.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventClaims
    {
        // receiving_status of the login days
        const int DAY_OPEN = 1;
        const int DAY_RECEIVED = 3;
        const int DAY_MISSED = 4;
        // status of the unit missions and the meals
        const int MISSION_OPEN = 0;
        const int MISSION_DONE = 1;
        const int MISSION_RECEIVED = 3;
        const int MEAL_NOT_YET = 0;
        const int MEAL_OPEN = 1;
        const int MEAL_MISSED = 2;
        const int MEAL_RECEIVED = 3;
        // the ranking's rows: a rank range, or a power to reach
        const int ROW_COMPETITION = 0;
        const int ROW_REACHED = 1;
        const int ROW_NOT_REACHED = 2;
        const int ROW_RECEIVED = 3;

        // body: activity_id, day. Answers APIClass.Event_Dau_Sign_In.
        [Action("event/dau_sign_in")]
        static object DauSignIn(Request request)
        {
            Player player = request.NeedPlayer();
            JToken day = EventBoard.Row(EventBoard.List(player, "event/get_dau_reward_list")["dau_activity_data"]["activity_reward_list"], request.Get("day"));
            if ((int)day["receiving_status"] != DAY_OPEN)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "day " + request.Get("day") + " cannot be claimed");
            day["receiving_status"] = DAY_RECEIVED;
            return EventBoard.ReceiveList(EventBoard.Give(player, day["reward_list"], 1));
        }

        // body: activity_id, day. Answers APIClass.Event_Dau_Reclaim.
        [Action("event/dau_reclaim")]
        static object DauReclaim(Request request)
        {
            Player player = request.NeedPlayer();
            JToken data = EventBoard.List(player, "event/get_dau_reward_list")["dau_activity_data"];
            JToken day = EventBoard.Row(data["activity_reward_list"], request.Get("day"));
            if ((int)day["receiving_status"] != DAY_MISSED)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "day " + request.Get("day") + " is not missed");
            int bought = (int)data["buy_reclaim_count"];
            Wallet.SpendQuartz(player, bought < 1 ? 20 : 20 + (bought - 1) * 10);
            data["buy_reclaim_count"] = bought + 1;
            day["receiving_status"] = DAY_RECEIVED;
            return EventBoard.ReceiveList(EventBoard.Give(player, day["reward_list"], 1));
        }

        static JObject Master(string table)
        {
            return (JObject)Server.ReadData(Path.Combine(MasterData.FOLDER, table + ".json"));
        }

        // body: activity_id. Answers APIClass.Event_Get_Unit_Mission_List.
        [Action("event/get_unit_mission_list")]
        static object UnitMissionList(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = EventBoard.List(player, "event/get_unit_mission_list");
            JToken unit = player.State["player/unit"]["unit_data"][(string)list["unit"]];
            int level = unit == null ? 0 : (int)unit["lv"];
            JObject missions = Master("mission_data");
            foreach (JProperty mission in ((JObject)list["mission_data"]).Properties())
            {
                mission.Value["mission_value"] = Math.Min(level, (int)missions[mission.Name]["threshold"]);
                if ((int)mission.Value["status"] == MISSION_OPEN && level >= (int)missions[mission.Name]["threshold"])
                    mission.Value["status"] = MISSION_DONE;
            }
            return list;
        }

        // body: activity_id, mission_id. Answers APIClass.Event_Unit_Mission_Receive (no mission follows).
        [Action("event/unit_mission_receive")]
        static object UnitMissionReceive(Request request)
        {
            Player player = request.NeedPlayer();
            UnitMissionList(request);
            string id = request.Get("mission_id");
            JToken mission = EventBoard.Row(EventBoard.List(player, "event/get_unit_mission_list")["mission_data"], id);
            if ((int)mission["status"] != MISSION_DONE)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "mission " + id + " is not done");
            mission["status"] = MISSION_RECEIVED;
            JArray received = new JArray();
            Wallet.GiveReward(player, (string)Master("mission_data")[id]["reward_id"], received);
            JObject answer = EventBoard.ReceiveList(received);
            answer["mission_data"] = new JObject();
            return answer;
        }

        // body: activity_id. Answers APIClass.Event_Get_Ap_List: today's meals, each open, missed, not yet or received.
        [Action("event/get_ap_list")]
        static object ApList(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = EventBoard.List(player, "event/get_ap_list");
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            if ((string)list["day"] != today)
            {
                list["day"] = today;
                list["reclaim_count"] = 0;
                foreach (JProperty meal in ((JObject)list["reward_list"]).Properties())
                    meal.Value["status"] = MEAL_NOT_YET;
            }
            DateTimeOffset midnight = new DateTimeOffset(DateTime.Today);
            long now = DateTimeOffset.Now.ToUnixTimeSeconds();
            foreach (JProperty meal in ((JObject)list["reward_list"]).Properties())
            {
                meal.Value["start_at"] = midnight.AddHours((int)meal.Value["start_hour"]).ToUnixTimeSeconds();
                meal.Value["end_at"] = midnight.AddHours((int)meal.Value["end_hour"]).ToUnixTimeSeconds() - 1;
                if ((int)meal.Value["status"] == MEAL_RECEIVED)
                    continue;
                meal.Value["status"] = now < (long)meal.Value["start_at"] ? MEAL_NOT_YET : now <= (long)meal.Value["end_at"] ? MEAL_OPEN : MEAL_MISSED;
            }
            return list;
        }

        // body: activity_id, receive_id. Answers APIClass.Event_Ap_Receive: the AP given.
        [Action("event/ap_receive")]
        static object ApReceive(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = (JObject)ApList(request);
            JToken meal = EventBoard.Row(list["reward_list"], request.Get("receive_id"));
            if ((int)meal["status"] == MEAL_MISSED)
            {
                int count = (int)list["reclaim_count"];
                Wallet.SpendQuartz(player, (int)list["reclaim_quartz"][Math.Min(count, ((JArray)list["reclaim_quartz"]).Count - 1)]);
                list["reclaim_count"] = count + 1;
            }
            else if ((int)meal["status"] != MEAL_OPEN)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "meal " + request.Get("receive_id") + " cannot be taken");
            meal["status"] = MEAL_RECEIVED;
            int ap = (int)meal["ap"];
            player.UserData["ap"] = (int)player.UserData["ap"] + ap;
            JObject answer = new JObject();
            answer["ap"] = ap;
            return answer;
        }

        static int Power(Player other)
        {
            return ((JObject)other.State["player/unit"]["unit_data"]).Properties().Sum(u => (int?)u.Value["power"] ?? 0);
        }

        // body: activity_id. Answers APIClass.Event_Get_Activity_Ranking_List.
        [Action("event/get_activity_ranking_list")]
        static object RankingList(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = EventBoard.List(player, "event/get_activity_ranking_list");
            int power = Power(player);
            int rank = 1 + Players.All.Count(p => p != player && p.ServerNumber == player.ServerNumber && Power(p) > power);
            list["now_values"] = power;
            list["now_ranking"] = rank;
            foreach (JProperty row in ((JObject)list["activity_reward_list"]).Properties())
            {
                if ((int)row.Value["reward_type"] == ROW_COMPETITION)
                    row.Value["position"] = rank >= (int)row.Value["rank_from"] && rank <= (int)row.Value["rank_to"];
                else if ((int)row.Value["receiving_status"] == ROW_NOT_REACHED && power >= (int)row.Value["power"])
                    row.Value["receiving_status"] = ROW_REACHED;
            }
            return list;
        }

        // body: activity_id, id. Answers APIClass.Event_Activity_Ranking_Receive.
        [Action("event/activity_ranking_receive")]
        static object RankingReceive(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = (JObject)RankingList(request);
            JToken row = EventBoard.Row(list["activity_reward_list"], request.Get("id"));
            if ((int)row["reward_type"] == ROW_COMPETITION || (int)row["receiving_status"] != ROW_REACHED)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "row " + request.Get("id") + " cannot be claimed");
            row["receiving_status"] = ROW_RECEIVED;
            return EventBoard.ReceiveList(EventBoard.Give(player, row["reward_list"], 1));
        }
    }
}
