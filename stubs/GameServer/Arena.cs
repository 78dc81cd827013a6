// Stand-in of the game server's arena actions (not rebuilt): every player of a server holds a rank, given in the
// order the players were made; the list shows the players nearest above the asking one (below for the first);
// a challenge spends one of the day's challenges (game_settings_table_data.pk_times_max); the result is decided
// here from the two teams' power (the higher wins, a tie goes to the defender), the winner taking the loser's
// rank when it was the better one; both players keep a report of the fight. The change button shows the next
// LIST_COUNT of those players, on from the last of them back to the nearest; a challenge more is bought with quartz,
// as many as the VIP level's arena_challenge_count of master vip_data, the n-th costing 15 * n as the screen
// says. The hall of fame (player/arena_ranking_list) shows the HALL_OF_FAME_COUNT best-ranked players of the server.
// The arena missions are the mission_data ids starting "pk_" (player/arena_mission_list): refresh type 1, the day's
// challenges made (pk_times_max + bought - left); type 2, the best rank reached (done at a rank of threshold or
// better). mission/complete claims one done (Mission hands arena ids on here), player/daily_claim_all and
// player/achievement_claim_all every done one of type 1 / 2; the ids claimed are kept in the player's arena data.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Arena
    {
        const string STATE = "arena";
        const int LIST_COUNT = 3;
        const int HALL_OF_FAME_COUNT = 10;

        static JToken Master(string table)
        {
            return Server.ReadData(Path.Combine("Master", table + ".json"));
        }

        // The player's arena data, made on first need: rank after every ranked player of the server.
        static JObject Data(Player player)
        {
            if (!player.State.ContainsKey(STATE))
            {
                int rank = Ranked(player.ServerNumber).Count() + 1;
                JObject data = new JObject();
                data["rank"] = rank;
                data["max_rank"] = rank;
                data["remaining_count"] = (int)Master("game_settings_table_data")["pk_times_max"];
                data["buy_count"] = 0;
                data["batch"] = 0;
                data["target"] = string.Empty;
                data["report"] = new JArray();
                data["claimed"] = new JArray();
                player.State[STATE] = data;
            }
            return (JObject)player.State[STATE];
        }

        static IEnumerable<Player> Ranked(string serverNumber)
        {
            return Players.All.Where(p => p.ServerNumber == serverNumber && p.State.ContainsKey(STATE));
        }

        // Every player of the server gets its rank, in the order they were made.
        static void RankAll(string serverNumber)
        {
            foreach (Player p in Players.All.Where(p => p.ServerNumber == serverNumber).ToList())
                Data(p);
        }

        static int Rank(Player player)
        {
            return (int)Data(player)["rank"];
        }

        // The units of the player's team (party team_id, the party in use when that team is not set), as
        // APIClass.Player_User_Teaminfo.Teaminfo_Data.
        static List<JObject> Team(Player player, string teamId)
        {
            JToken party = player.State["player/party"];
            JToken uids = party["party_data"][teamId] ?? party["party_data"][party["use_party"].ToString()];
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            List<JObject> team = new List<JObject>();
            foreach (JToken uid in uids)
            {
                JObject unit = units[uid.ToString()] as JObject;
                if ((int)uid == 0 || unit == null)
                    continue;
                JObject data = (JObject)unit.DeepClone();
                data["unit_id"] = uid.ToString();
                // The bonus stats the unit gets from its player's other systems (myth monsters, guardians, fates,
                // souls, practice, guild, relationships): the stand-in's template players have none of them.
                data["addition_ability_info"] = new JObject();
                team.Add(data);
            }
            return team;
        }

        static int Power(Player player)
        {
            return Team(player, player.State["player/party"]["use_party"].ToString()).Sum(u => (int?)u["power"] ?? 0);
        }

        // Nickname, team power and leader as the arena list and the result show a player.
        static JObject Show(Player player)
        {
            JObject user = player.UserData;
            List<JObject> team = Team(player, player.State["player/party"]["use_party"].ToString());
            JObject leader = team.FirstOrDefault(u => (string)u["unit_id"] == user["leader_unit"].ToString()) ?? team.FirstOrDefault();
            JObject shown = new JObject();
            shown["nickname"] = user["nickname"].DeepClone();
            shown["team_power"] = Power(player);
            shown["leader_unit"] = new JObject
            {
                ["unit_id"] = leader == null ? string.Empty : (string)leader["unit_id"],
                ["lv"] = leader == null ? 0 : (int)leader["lv"],
                ["quality_lv"] = leader == null ? 0 : (int)leader["quality_lv"],
                ["star_lv"] = leader == null ? 0 : (int)leader["star_lv"],
            };
            return shown;
        }

        // The players nearest above the player's rank (below for the first), nearest first, LIST_COUNT of them from
        // the player's batch on (back to the nearest past the last): answers APIClass.Player_Ranking_Realtime_List.
        static JObject ListAnswer(Player player)
        {
            RankAll(player.ServerNumber);
            JObject data = Data(player);
            int rank = (int)data["rank"];
            List<Player> others = Ranked(player.ServerNumber).Where(p => p != player).ToList();
            List<Player> near = others.Where(p => Rank(p) < rank).OrderByDescending(Rank).ToList();
            if (near.Count == 0)
                near = others.OrderBy(Rank).ToList();
            int batches = (near.Count + LIST_COUNT - 1) / LIST_COUNT;
            int batch = batches == 0 ? 0 : ((int?)data["batch"] ?? 0) % batches;
            List<Player> shown = near.Skip(batch * LIST_COUNT).Take(LIST_COUNT).ToList();

            JObject list = new JObject();
            foreach (Player other in shown.OrderBy(Rank))
            {
                JObject entry = Show(other);
                entry["rank"] = Rank(other).ToString();
                entry["level"] = other.UserData["level"].DeepClone();
                list[other.Uid] = entry;
            }
            JObject answer = new JObject();
            answer["arena_list_data"] = list;
            answer["arena_rank"] = rank;
            answer["arena_max_rank"] = data["max_rank"].DeepClone();
            answer["arena_remaining_count"] = data["remaining_count"].DeepClone();
            answer["buy_arena_count"] = data["buy_count"].DeepClone();
            return answer;
        }

        [Action("player/ranking_realtime_list")]
        static object List(Request request)
        {
            return ListAnswer(request.NeedPlayer());
        }

        // The best-ranked players of the server, by uid: answers APIClass.Player_Arena_Ranking_List.
        [Action("player/arena_ranking_list")]
        static object RankingList(Request request)
        {
            Player player = request.NeedPlayer();
            RankAll(player.ServerNumber);
            JObject list = new JObject();
            foreach (Player other in Ranked(player.ServerNumber).OrderBy(Rank).Take(HALL_OF_FAME_COUNT))
            {
                JObject entry = Show(other);
                entry["rank"] = Rank(other).ToString();
                list[other.Uid] = entry;
            }
            JObject answer = new JObject();
            answer["arena_list_data"] = list;
            return answer;
        }

        const string MISSION_PREFIX = "pk_";
        const int MISSION_DONE = 1;
        const int MISSION_UNDER_WAY = 2;
        const int MISSION_CLAIMED = 3;

        public static bool IsMission(string id)
        {
            return id.StartsWith(MISSION_PREFIX);
        }

        // The arena missions of a refresh type with their value and status, by id.
        static JObject Missions(Player player, string refreshType)
        {
            JObject data = Data(player);
            int made = (int)Master("game_settings_table_data")["pk_times_max"] + (int)data["buy_count"] - (int)data["remaining_count"];
            JArray claimed = (JArray)(data["claimed"] ?? (data["claimed"] = new JArray()));
            JObject missions = new JObject();
            foreach (JProperty mission in ((JObject)Master("mission_data")).Properties())
            {
                if (!IsMission(mission.Name) || mission.Value["refresh_type"].ToString() != refreshType)
                    continue;
                int threshold = (int)mission.Value["threshold"];
                int value = refreshType == "1" ? made : (int)data["max_rank"];
                bool done = refreshType == "1" ? value >= threshold : value <= threshold;
                JObject one = new JObject();
                one["mission_value"] = value;
                one["status"] = claimed.Any(c => (string)c == mission.Name) ? MISSION_CLAIMED : done ? MISSION_DONE : MISSION_UNDER_WAY;
                missions[mission.Name] = one;
            }
            return missions;
        }

        // Answers APIClass.Player_Arena_Mission_List.
        [Action("player/arena_mission_list")]
        static object MissionList(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = Data(player);
            JObject types = new JObject();
            foreach (string type in new[] { "1", "2" })
                types[type] = new JObject { ["mission_data"] = Missions(player, type) };
            JObject answer = new JObject();
            answer["refresh_type"] = types;
            answer["arena_rank"] = data["rank"].DeepClone();
            answer["arena_max_rank"] = data["max_rank"].DeepClone();
            answer["arena_remaining_count"] = data["remaining_count"].DeepClone();
            answer["buy_arena_count"] = data["buy_count"].DeepClone();
            return answer;
        }

        // Claims the done arena missions among ids (an error when none is); answers the receive_list.
        public static object ClaimMissions(Player player, IEnumerable<string> ids)
        {
            JObject missions = Missions(player, "1");
            missions.Merge(Missions(player, "2"));
            List<string> done = ids.Where(id => missions[id] != null && (int)missions[id]["status"] == MISSION_DONE).ToList();
            if (done.Count == 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no arena mission done to claim");
            JArray received = new JArray();
            foreach (string id in done)
            {
                ((JArray)Data(player)["claimed"]).Add(id);
                Wallet.GiveReward(player, (string)Master("mission_data")[id]["reward_id"], received);
            }
            JObject answer = new JObject();
            answer["receive_list"] = received;
            return answer;
        }

        [Action("player/daily_claim_all")]
        static object DailyClaimAll(Request request)
        {
            Player player = request.NeedPlayer();
            return ClaimMissions(player, Missions(player, "1").Properties().Select(p => p.Name).ToList());
        }

        [Action("player/achievement_claim_all")]
        static object AchievementClaimAll(Request request)
        {
            Player player = request.NeedPlayer();
            return ClaimMissions(player, Missions(player, "2").Properties().Select(p => p.Name).ToList());
        }

        // The change button: the next batch of players is kept as the player's. Answers
        // APIClass.Player_Refresh_Ranking_Realtime_List.
        [Action("player/refresh_ranking_realtime_list")]
        static object RefreshList(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = Data(player);
            data["batch"] = ((int?)data["batch"] ?? 0) + 1;
            return ListAnswer(player);
        }

        // One challenge more, paid with quartz. Answers APIClass.Player_Ranking_Realtime_Challengebuy.
        [Action("player/ranking_realtime_challengebuy")]
        static object ChallengeBuy(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = Data(player);
            int bought = (int)data["buy_count"];
            int most = (int)Master("vip_data")[player.UserData["vip_level"].ToString()]["arena_challenge_count"];
            if (bought >= most)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no challenge left to buy");
            Wallet.SpendQuartz(player, 15 + bought * 15);
            data["buy_count"] = bought + 1;
            data["remaining_count"] = (int)data["remaining_count"] + 1;
            JObject answer = new JObject();
            answer["arena_remaining_count"] = data["remaining_count"].DeepClone();
            answer["buy_arena_count"] = data["buy_count"].DeepClone();
            return answer;
        }

        // body: target_player_uid. Spends one challenge and keeps the target for the result.
        [Action("player/ranking_realtime_challengetarget")]
        static object ChallengeTarget(Request request)
        {
            Player player = request.NeedPlayer();
            string uid = request.Get("target_player_uid");
            Player target = Players.All.FirstOrDefault(p => p.Uid == uid && p.ServerNumber == player.ServerNumber && p != player);
            if (target == null)
                throw new ApiError(Server.STATUS_NO_PLAYER, "no player " + uid);
            JObject data = Data(player);
            if ((int)data["remaining_count"] <= 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no challenge left");
            Data(target);
            data["remaining_count"] = (int)data["remaining_count"] - 1;
            data["target"] = uid;
            JObject answer = new JObject();
            answer["drop_count"] = 0;
            return answer;
        }

        // body: uid, team_id. Answers APIClass.Player_User_Teaminfo: that player's team.
        [Action("player/user_teaminfo")]
        static object UserTeaminfo(Request request)
        {
            Player self = request.NeedPlayer();
            string uid = request.Get("uid");
            Player player = Players.All.FirstOrDefault(p => p.Uid == uid && p.ServerNumber == self.ServerNumber);
            if (player == null)
                throw new ApiError(Server.STATUS_NO_PLAYER, "no player " + uid);
            JObject answer = new JObject();
            answer["teaminfo_data"] = new JArray(Team(player, request.Get("team_id")));
            return answer;
        }

        // body: battle_results (the client's, kept in the report). The server decides from the two teams' power.
        // Answers APIClass.Player_Ranking_Realtime_Challengeresult.
        [Action("player/ranking_realtime_challengeresult")]
        static object ChallengeResult(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = Data(player);
            Player target = Players.All.FirstOrDefault(p => p.Uid == (string)data["target"] && p.ServerNumber == player.ServerNumber);
            if (target == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no challenge started");
            JObject targetData = Data(target);
            int power = Power(player);
            int targetPower = Power(target);
            bool win = power > targetPower;
            int rank = (int)data["rank"];
            int targetRank = (int)targetData["rank"];
            if (win && targetRank < rank)
            {
                data["rank"] = targetRank;
                targetData["rank"] = rank;
                data["max_rank"] = System.Math.Min((int)data["max_rank"], targetRank);
            }
            data["target"] = string.Empty;

            JObject report = new JObject();
            report["attacker"] = player.Uid;
            report["defender"] = target.Uid;
            report["attacker_power"] = power;
            report["defender_power"] = targetPower;
            report["attacker_win"] = win;
            report["client_result"] = request.Body["battle_results"]?.DeepClone();
            report["attacker_rank"] = data["rank"].DeepClone();
            report["defender_rank"] = targetData["rank"].DeepClone();
            report["battle_at"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            ((JArray)data["report"]).Add(report);
            ((JArray)targetData["report"]).Add(report.DeepClone());

            JObject answer = new JObject();
            answer["reward_list"] = new JArray();
            answer["reward_drop_list"] = new JArray();
            answer["target_player_data"] = Show(target);
            answer["target_rank"] = targetData["rank"].DeepClone();
            answer["arena_rank"] = data["rank"].DeepClone();
            return answer;
        }

        // The player's kept reports, newest first, each from the player's side: the other player (nickname and
        // leader as now, power at the fight), won or lost, and the rank the fight left the player at. Answers
        // APIClass.Player_Ranking_Realtime_Dojo.
        [Action("player/ranking_realtime_dojo")]
        static object Dojo(Request request)
        {
            Player player = request.NeedPlayer();
            JArray list = new JArray();
            foreach (JToken report in ((JArray)Data(player)["report"]).Reverse())
            {
                bool attacker = (string)report["attacker"] == player.Uid;
                string uid = (string)report[attacker ? "defender" : "attacker"];
                Player other = Players.All.FirstOrDefault(p => p.Uid == uid && p.ServerNumber == player.ServerNumber);
                if (other == null)
                    continue;
                JObject shown = Show(other);
                JObject entry = new JObject();
                entry["uid"] = uid;
                entry["rank"] = report[attacker ? "attacker_rank" : "defender_rank"].DeepClone();
                entry["battle_result"] = (bool)report["attacker_win"] == attacker ? 1 : 0;
                entry["battle_at"] = (int?)report["battle_at"] ?? 0;
                entry["nickname"] = shown["nickname"];
                entry["team_power"] = report[attacker ? "defender_power" : "attacker_power"].DeepClone();
                entry["leader_unit"] = new JObject { ["unit_id"] = shown["leader_unit"]["unit_id"].DeepClone() };
                list.Add(entry);
            }
            JObject answer = new JObject();
            answer["dojo_list_data"] = list;
            return answer;
        }
    }
}
