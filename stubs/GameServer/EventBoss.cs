// Stand-in of the game server's event boss actions (not rebuilt): the player's event boss is "event/boss_info" (kept per
// player, from the template Data/Player/event/boss_info.json: the boss group of event_boss_data, the best score, the
// challenges left today). The event runs seven days from the player's first look at it; the player's rank is the place of
// the best score among the players of the server (as player/ranking_list type 10 ranks them). event/boss_fight_start
// takes one challenge for a difficulty of the boss group and counts it in the challenge missions ("019000284");
// event/boss_fight_end scores the started fight from its damage and time and keeps the best score; event/buy_boss_fight
// sells challenges for quartz; event/boss_unit_ranking ranks the units of the players' best teams.
// The missions are "event/boss_mission_list" (template Data/Player/event/boss_mission_list.json; status 1 = done, not
// claimed, 2 = under way, 3 = claimed); event/boss_mission_complete claims one done mission and
// event/boss_mission_claim_all every done one: the mission's reward (mission_data.reward_id -> cmn_reward_data) goes to
// the player's items or currencies and is answered as APIClass.Event_Boss_Mission_Complete / _Claim_All.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventBoss
    {
        const int STATUS_DONE = 1;
        const int STATUS_UNDER_WAY = 2;
        const int STATUS_CLAIMED = 3;
        const int DAYS = 7;
        const string CHALLENGE_MISSION = "019000284";
        const int TIME_BONUS = 10;

        static JObject Master(string table)
        {
            return (JObject)Server.ReadData(Path.Combine("Master", table + ".json"));
        }

        public static long MaxScore(Player player)
        {
            return (long)player.State["event/boss_info"]["boss_data"]["max_score"];
        }

        static JObject BossData(Player player)
        {
            JObject boss = (JObject)player.State["event/boss_info"]["boss_data"];
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if ((int)boss["end_time"] == 0)
            {
                boss["start_time"] = now;
                boss["end_time"] = now + DAYS * 86400;
                boss["close_time"] = now + (DAYS + 1) * 86400;
            }
            long score = MaxScore(player);
            boss["rank"] = 1 + Players.All.Count(p => p.ServerNumber == player.ServerNumber && p != player
                && (MaxScore(p) > score || (MaxScore(p) == score && string.CompareOrdinal(p.Uid, player.Uid) < 0)));
            return boss;
        }

        [Action("event/boss_info")]
        static object Info(Request request)
        {
            Player player = request.NeedPlayer();
            BossData(player);
            return player.State["event/boss_info"];
        }

        // The units of the server's players' best-score teams, each scored the sum of those best scores, the higher
        // first. Answers APIClass.Event_Boss_Unit_Ranking.
        [Action("event/boss_unit_ranking")]
        static object UnitRanking(Request request)
        {
            Player player = request.NeedPlayer();
            Dictionary<string, long> scores = new Dictionary<string, long>();
            foreach (Player other in Players.All.Where(p => p.ServerNumber == player.ServerNumber && p.State.ContainsKey("event/boss_info")))
            {
                JToken team = other.State["event/boss_info"]["boss_data"]["team"];
                foreach (JToken unit in team == null ? new JArray() : team.Where(u => (int)u != 0))
                    scores[unit.ToString()] = (scores.ContainsKey(unit.ToString()) ? scores[unit.ToString()] : 0) + MaxScore(other);
            }
            JArray list = new JArray();
            foreach (KeyValuePair<string, long> unit in scores.OrderByDescending(u => u.Value).ThenBy(u => u.Key))
                list.Add(new JObject { ["rank"] = list.Count + 1, ["unit_id"] = unit.Key, ["score"] = unit.Value });
            JObject answer = new JObject();
            answer["rank_list_data"] = list;
            return answer;
        }

        // body: fight_difficult. Answers APIClass.Event_Boss_Fight_Start.
        [Action("event/boss_fight_start")]
        static object FightStart(Request request)
        {
            Player player = request.NeedPlayer();
            JObject boss = BossData(player);
            string difficult = request.Get("fight_difficult");
            if (Master("event_boss_data")[(string)boss["group_id"]]["difficult_info"][difficult] == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no difficulty " + difficult);
            if ((int)boss["end_time"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the event boss is over");
            if ((int)boss["daily_last_fight_count"] <= 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no challenge left today");
            boss["daily_last_fight_count"] = (int)boss["daily_last_fight_count"] - 1;
            player.State["event/boss_fight"] = new JObject { ["difficult"] = difficult };

            JObject missionData = Master("mission_data");
            foreach (JProperty mission in Missions(player).Where(m => (string)missionData[m.Name]["name"] == CHALLENGE_MISSION))
            {
                mission.Value["mission_value"] = (long)mission.Value["mission_value"] + 1;
                if ((int)mission.Value["status"] == STATUS_UNDER_WAY && (long)mission.Value["mission_value"] >= (long)missionData[mission.Name]["threshold"])
                    mission.Value["status"] = STATUS_DONE;
            }

            JObject answer = new JObject();
            answer["boss_data"] = new JObject();
            answer["boss_data"]["daily_last_fight_count"] = boss["daily_last_fight_count"].DeepClone();
            answer["boss_data"]["daily_max_fight_count"] = boss["daily_max_fight_count"].DeepClone();
            return answer;
        }

        // body: fight_time, fight_damage. The started fight's score: the damage, TIME_BONUS a second survived, times the
        // difficulty's score_bonus percent; the best score (and its difficulty and team, party 9) is kept. Answers
        // APIClass.Event_Boss_Fight_End.
        [Action("event/boss_fight_end")]
        static object FightEnd(Request request)
        {
            Player player = request.NeedPlayer();
            JObject boss = BossData(player);
            JToken fight;
            if (!player.State.TryGetValue("event/boss_fight", out fight) || fight == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no event boss fight started");
            player.State.Remove("event/boss_fight");
            string difficult = (string)fight["difficult"];
            long damage = long.Parse(request.Get("fight_damage"));
            int timeBonus = int.Parse(request.Get("fight_time")) * TIME_BONUS;
            int bonus = (int)Master("event_boss_data")[(string)boss["group_id"]]["difficult_info"][difficult]["score_bonus"];
            long score = (damage + timeBonus) * bonus / 100;
            long best = (long)boss["max_score"];
            if (score > best)
            {
                boss["max_score"] = score;
                boss["max_score_difficult"] = int.Parse(difficult);
                boss["team"] = player.State["player/party"]["party_data"]["9"].DeepClone();
            }

            JObject data = new JObject();
            data["score_base"] = damage;
            data["score_time_bonus"] = timeBonus;
            data["score_difficult_bonus"] = bonus;
            data["score"] = score;
            data["max_score"] = boss["max_score"].DeepClone();
            data["max_score_difficult"] = boss["max_score_difficult"].DeepClone();
            JObject answer = new JObject();
            answer["boss_data"] = data;
            return answer;
        }

        // event_boss_get_count challenges more for event_boss_quartz_cost quartz (game_settings_table_data). Answers
        // APIClass.Event_Buy_Boss_Fight.
        [Action("event/buy_boss_fight")]
        static object BuyFight(Request request)
        {
            Player player = request.NeedPlayer();
            JObject boss = BossData(player);
            JObject settings = Master("game_settings_table_data");
            Wallet.SpendQuartz(player, (int)settings["event_boss_quartz_cost"]);
            boss["daily_last_fight_count"] = (int)boss["daily_last_fight_count"] + (int)settings["event_boss_get_count"];
            JObject answer = new JObject();
            answer["boss_data"] = new JObject();
            answer["boss_data"]["daily_last_fight_count"] = boss["daily_last_fight_count"].DeepClone();
            answer["boss_data"]["daily_max_fight_count"] = boss["daily_max_fight_count"].DeepClone();
            return answer;
        }

        static IEnumerable<JProperty> Missions(Player player)
        {
            return ((JObject)player.State["event/boss_mission_list"]["refresh_type"]).Properties()
                .SelectMany(type => ((JObject)type.Value["mission_data"]).Properties());
        }

        // body: mission_id.
        [Action("event/boss_mission_complete")]
        static object MissionComplete(Request request)
        {
            Player player = request.NeedPlayer();
            string id = request.Get("mission_id");
            JProperty mission = Missions(player).FirstOrDefault(m => m.Name == id);
            if (mission == null || (int)mission.Value["status"] != STATUS_DONE)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "mission " + id + " is not done or already claimed");
            return Claim(player, new[] { mission });
        }

        [Action("event/boss_mission_claim_all")]
        static object MissionClaimAll(Request request)
        {
            Player player = request.NeedPlayer();
            return Claim(player, Missions(player).Where(m => (int)m.Value["status"] == STATUS_DONE).ToList());
        }

        // Marks the missions claimed and gives their rewards; answers the receive_list.
        static object Claim(Player player, IEnumerable<JProperty> missions)
        {
            JObject missionData = Master("mission_data");
            JArray received = new JArray();
            foreach (JProperty mission in missions)
            {
                mission.Value["status"] = STATUS_CLAIMED;
                Wallet.GiveReward(player, (string)missionData[mission.Name]["reward_id"], received);
            }
            JObject answer = new JObject();
            answer["receive_list"] = received;
            return answer;
        }
    }
}
