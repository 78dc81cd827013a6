// Stand-in of the game server's event PvP actions (not rebuilt): the player's event PvP is "event/pvp_info" (kept per
// player, from the template Data/Player/event/pvp_info.json: score, wins and losses, the fights left, which come back one
// every fight_times_restore_seconds up to fight_times_max). The event runs seven days from the player's first look at
// it; the player's rank is the place of the score among the server's players (as player/ranking_list type 8 ranks them).
// event/pvp_fight_start takes one fight and picks, of the server's other players in the event (a score above 0, as the
// unit ranking counts them), the one nearest in score as the target (its team is party 8, player/user_teaminfo);
// event/pvp_fight_end keeps the client's result: a win scores WIN_SCORE, a loss takes LOSE_SCORE (not below 0).
// event/buy_pvp_fight sells event_pvp_get_count fights for event_pvp_quartz_cost quartz (game_settings_table_data).
// The missions are the mission_data ids starting "ep_" (event/pvp_mission_list): named
// "019000266" the fights made, "019000267" the wins, "019000268" the class reached (done at the score_min of
// event_pvp_class_data's class threshold); event/pvp_mission_complete claims one done mission and
// event/pvp_mission_claim_all every done one, paying its reward (mission_data.reward_id -> cmn_reward_data).
// event/pvp_unit_ranking ranks the units of the server's players' event teams (party 8) by those players' scores.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventPvp
    {
        const string INFO = "event/pvp_info";
        const string KEPT = "event/pvp";
        const string MISSION_PREFIX = "ep_";
        const int DAYS = 7;
        const int WIN_SCORE = 30;
        const int LOSE_SCORE = 10;
        const int STATUS_DONE = 1;
        const int STATUS_UNDER_WAY = 2;
        const int STATUS_CLAIMED = 3;

        static JObject Master(string table)
        {
            return (JObject)Server.ReadData(Path.Combine("Master", table + ".json"));
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static long Score(Player player)
        {
            return (long)player.State[INFO]["pvp_data"]["score"];
        }

        // What the client is not shown: the fights made, the target of the started fight, the missions claimed.
        static JObject Kept(Player player)
        {
            if (!player.State.ContainsKey(KEPT))
                player.State[KEPT] = new JObject { ["fights"] = 0, ["target"] = string.Empty, ["claimed"] = new JArray() };
            return (JObject)player.State[KEPT];
        }

        static int Rank(Player player)
        {
            long score = Score(player);
            return 1 + Players.All.Count(p => p.ServerNumber == player.ServerNumber && p != player
                && (Score(p) > score || (Score(p) == score && string.CompareOrdinal(p.Uid, player.Uid) < 0)));
        }

        // The player's pvp_data: the event's time set on first look, the fights come back, the rank counted.
        static JObject PvpData(Player player)
        {
            JObject pvp = (JObject)player.State[INFO]["pvp_data"];
            long now = Now();
            if ((int)pvp["end_time"] == 0)
            {
                pvp["start_time"] = now;
                pvp["end_time"] = now + DAYS * 86400;
                pvp["close_time"] = now + (DAYS + 1) * 86400;
            }
            int max = (int)pvp["fight_times_max"];
            int restore = (int)pvp["fight_times_restore_seconds"];
            while ((int)pvp["fight_times"] < max && (long)pvp["fight_times_surplus_timestamp"] > 0 && now >= (long)pvp["fight_times_surplus_timestamp"])
            {
                pvp["fight_times"] = (int)pvp["fight_times"] + 1;
                pvp["fight_times_surplus_timestamp"] = (long)pvp["fight_times_surplus_timestamp"] + restore;
            }
            if ((int)pvp["fight_times"] >= max)
            {
                pvp["fight_times_surplus_timestamp"] = 0;
                pvp["fight_times_full_timestamp"] = 0;
            }
            else
            {
                if ((long)pvp["fight_times_surplus_timestamp"] == 0)
                    pvp["fight_times_surplus_timestamp"] = now + restore;
                pvp["fight_times_full_timestamp"] = (long)pvp["fight_times_surplus_timestamp"] + (max - (int)pvp["fight_times"] - 1) * restore;
            }
            pvp["rank"] = Rank(player);
            return pvp;
        }

        [Action("event/pvp_info")]
        static object Info(Request request)
        {
            Player player = request.NeedPlayer();
            PvpData(player);
            return player.State[INFO];
        }

        // Answers APIClass.Event_Pvp_Fight_Start: the target and how it stands.
        [Action("event/pvp_fight_start")]
        static object FightStart(Request request)
        {
            Player player = request.NeedPlayer();
            JObject pvp = PvpData(player);
            if ((int)pvp["end_time"] < Now())
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the event PvP is over");
            if ((int)pvp["fight_times"] <= 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no fight left");
            long score = Score(player);
            Player target = Players.All.Where(p => p.ServerNumber == player.ServerNumber && p != player && Score(p) > 0)
                .OrderBy(p => Math.Abs(Score(p) - score)).ThenBy(p => p.Uid, StringComparer.Ordinal).FirstOrDefault();
            if (target == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no other player to fight");
            if ((int)pvp["fight_times"] >= (int)pvp["fight_times_max"])
                pvp["fight_times_surplus_timestamp"] = Now() + (int)pvp["fight_times_restore_seconds"];
            pvp["fight_times"] = (int)pvp["fight_times"] - 1;
            PvpData(player);
            JObject kept = Kept(player);
            kept["target"] = target.Uid;
            kept["fights"] = (int)kept["fights"] + 1;

            JObject targetPvp = PvpData(target);
            JObject user = target.UserData;
            JObject units = (JObject)target.State["player/unit"]["unit_data"];
            int[] team = target.State["player/party"]["party_data"]["8"].Select(u => (int)u).Where(u => u != 0 && units[u.ToString()] != null).ToArray();
            string leader = team.Length > 0 ? team[0].ToString() : user["leader_unit"].ToString();
            JToken leaderUnit = units[leader];
            JObject data = new JObject();
            data["target_uid"] = target.Uid;
            data["target_score"] = targetPvp["score"].DeepClone();
            data["target_rank"] = targetPvp["rank"].DeepClone();
            data["target_win_count"] = targetPvp["win_count"].DeepClone();
            data["target_lose_count"] = targetPvp["lose_count"].DeepClone();
            data["target_winning_streak"] = targetPvp["winning_streak"].DeepClone();
            data["target_team_power"] = team.Sum(u => (int?)units[u.ToString()]["power"] ?? 0);
            data["target_player_info"] = new JObject
            {
                ["nickname"] = user["nickname"].DeepClone(),
                ["level"] = user["level"].DeepClone(),
                ["unit_id"] = leader,
                ["unit_lv"] = (int?)leaderUnit?["lv"] ?? 0,
                ["unit_quality_lv"] = (int?)leaderUnit?["quality_lv"] ?? 0,
                ["unit_star_lv"] = (int?)leaderUnit?["star_lv"] ?? 0,
            };
            JObject answer = new JObject();
            answer["pvp_data"] = data;
            return answer;
        }

        // body: is_win (1 or 0). Answers APIClass.Event_Pvp_Fight_End.
        [Action("event/pvp_fight_end")]
        static object FightEnd(Request request)
        {
            Player player = request.NeedPlayer();
            JObject kept = Kept(player);
            if (string.IsNullOrEmpty((string)kept["target"]))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no event PvP fight started");
            kept["target"] = string.Empty;
            JObject pvp = (JObject)player.State[INFO]["pvp_data"];
            if (request.Get("is_win") == "1")
            {
                pvp["score"] = (int)pvp["score"] + WIN_SCORE;
                pvp["win_count"] = (int)pvp["win_count"] + 1;
                pvp["winning_streak"] = (int)pvp["winning_streak"] + 1;
            }
            else
            {
                pvp["score"] = Math.Max(0, (int)pvp["score"] - LOSE_SCORE);
                pvp["lose_count"] = (int)pvp["lose_count"] + 1;
                pvp["winning_streak"] = 0;
            }
            PvpData(player);
            JObject data = new JObject();
            data["score"] = pvp["score"].DeepClone();
            data["win_count"] = pvp["win_count"].DeepClone();
            data["lose_coount"] = pvp["lose_count"].DeepClone();
            data["winning_streak"] = pvp["winning_streak"].DeepClone();
            JObject answer = new JObject();
            answer["pvp_data"] = data;
            return answer;
        }

        // Answers APIClass.Event_Buy_Pvp_Fight.
        [Action("event/buy_pvp_fight")]
        static object BuyFight(Request request)
        {
            Player player = request.NeedPlayer();
            JObject pvp = PvpData(player);
            JObject settings = Master("game_settings_table_data");
            Wallet.SpendQuartz(player, (int)settings["event_pvp_quartz_cost"]);
            pvp["fight_times"] = (int)pvp["fight_times"] + (int)settings["event_pvp_get_count"];
            PvpData(player);
            JObject answer = new JObject();
            answer["fight_times"] = pvp["fight_times"].DeepClone();
            return answer;
        }

        // The event PvP missions with their value and status, by refresh type and id.
        static JObject Missions(Player player)
        {
            JObject pvp = PvpData(player);
            JObject kept = Kept(player);
            JObject classes = (JObject)Master("event_pvp_class_data")[(string)pvp["group_id"]]["class_info"];
            JObject types = new JObject();
            foreach (JProperty mission in Master("mission_data").Properties().Where(m => m.Name.StartsWith(MISSION_PREFIX)))
            {
                string name = (string)mission.Value["name"];
                int threshold = (int)mission.Value["threshold"];
                int value = name == "019000266" ? (int)kept["fights"] : name == "019000267" ? (int)pvp["win_count"] : (int)pvp["score"];
                bool done = name == "019000268" ? classes[threshold.ToString()] != null && value >= (int)classes[threshold.ToString()]["score_min"] : value >= threshold;
                bool claimed = ((JArray)kept["claimed"]).Any(c => (string)c == mission.Name);
                string type = mission.Value["refresh_type"].ToString();
                if (types[type] == null)
                    types[type] = new JObject { ["mission_data"] = new JObject() };
                types[type]["mission_data"][mission.Name] = new JObject
                {
                    ["mission_value"] = value,
                    ["status"] = claimed ? STATUS_CLAIMED : done ? STATUS_DONE : STATUS_UNDER_WAY,
                };
            }
            return types;
        }

        [Action("event/pvp_mission_list")]
        static object MissionList(Request request)
        {
            JObject answer = new JObject();
            answer["refresh_type"] = Missions(request.NeedPlayer());
            return answer;
        }

        // body: mission_id.
        [Action("event/pvp_mission_complete")]
        static object MissionComplete(Request request)
        {
            Player player = request.NeedPlayer();
            return Claim(player, new[] { request.Get("mission_id") });
        }

        [Action("event/pvp_mission_claim_all")]
        static object MissionClaimAll(Request request)
        {
            Player player = request.NeedPlayer();
            return Claim(player, Missions(player).Properties().SelectMany(t => ((JObject)t.Value["mission_data"]).Properties()).Select(m => m.Name).ToList());
        }

        // Claims the done missions among ids (an error when none is); answers the receive_list.
        static object Claim(Player player, IEnumerable<string> ids)
        {
            Dictionary<string, JToken> missions = Missions(player).Properties()
                .SelectMany(t => ((JObject)t.Value["mission_data"]).Properties()).ToDictionary(m => m.Name, m => m.Value);
            List<string> done = ids.Where(id => missions.ContainsKey(id) && (int)missions[id]["status"] == STATUS_DONE).ToList();
            if (done.Count == 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no event PvP mission done to claim");
            JArray received = new JArray();
            foreach (string id in done)
            {
                ((JArray)Kept(player)["claimed"]).Add(id);
                Wallet.GiveReward(player, (string)Master("mission_data")[id]["reward_id"], received);
            }
            JObject answer = new JObject();
            answer["receive_list"] = received;
            return answer;
        }

        // Answers APIClass.Event_Pvp_Unit_Ranking.
        [Action("event/pvp_unit_ranking")]
        static object UnitRanking(Request request)
        {
            Player player = request.NeedPlayer();
            Dictionary<string, long> scores = new Dictionary<string, long>();
            foreach (Player other in Players.All.Where(p => p.ServerNumber == player.ServerNumber && Score(p) > 0))
            {
                foreach (JToken unit in other.State["player/party"]["party_data"]["8"].Where(u => (int)u != 0))
                    scores[unit.ToString()] = (scores.ContainsKey(unit.ToString()) ? scores[unit.ToString()] : 0) + Score(other);
            }
            JArray list = new JArray();
            foreach (KeyValuePair<string, long> unit in scores.OrderByDescending(u => u.Value).ThenBy(u => u.Key))
                list.Add(new JObject { ["rank"] = list.Count + 1, ["unit_id"] = unit.Key, ["score"] = unit.Value });
            JObject answer = new JObject();
            answer["rank_list_data"] = list;
            return answer;
        }
    }
}
