// Stand-in of the game server's leaderboard (not rebuilt): player/ranking_list ranks every player of the asking
// player's server by what the ranking type names (1: level, 3: power, the sum of the player's units' power, 8: the event PvP score, 10: the event boss's best score), the
// higher first, a tie going to the player made first; types this stand-in keeps nothing for (2: spirit soldiers,
// 4/5: Sparta) rank nobody. Computed from the kept state on each call, a page of page_size players at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Ranking
    {
        const int TYPE_LEVEL = 1;
        const int TYPE_POWER = 3;
        const int TYPE_EVENT_PVP = 8;
        const int TYPE_EVENT_BOSS = 10;

        // The score the ranking type names, or null when the player is not ranked by it.
        static long? Score(Player player, int type)
        {
            switch (type)
            {
                case TYPE_LEVEL:
                    return (long)player.UserData["level"];
                case TYPE_POWER:
                    JObject units = (JObject)player.State["player/unit"]["unit_data"];
                    return units.Properties().Sum(p => (long?)p.Value["power"] ?? 0);
                case TYPE_EVENT_PVP:
                    return EventPvp.Score(player);
                case TYPE_EVENT_BOSS:
                    return EventBoss.MaxScore(player);
                default:
                    return null;
            }
        }

        // Uid as the number the players were made in ("100001" before "100002").
        static long Order(Player player)
        {
            long order;
            return long.TryParse(player.Uid, out order) ? order : long.MaxValue;
        }

        // One player as APIClass.Ranking_Data / Ranking_List_Data: nickname, level, leader unit, rank and score.
        static JObject Entry(Player player, int rank, long score)
        {
            JObject user = player.UserData;
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            string leader = user["leader_unit"].ToString();
            JToken leaderUnit = units[leader];
            JObject entry = new JObject();
            entry["uid"] = player.Uid;
            entry["nickname"] = user["nickname"].DeepClone();
            entry["level"] = user["level"].DeepClone();
            entry["unit_id"] = leaderUnit == null ? string.Empty : leader;
            entry["unit_lv"] = leaderUnit == null ? 0 : (int)leaderUnit["lv"];
            entry["unit_quality_lv"] = leaderUnit == null ? 0 : (int)leaderUnit["quality_lv"];
            entry["unit_star_lv"] = leaderUnit == null ? 0 : (int)leaderUnit["star_lv"];
            entry["rank"] = rank;
            entry["score"] = score;
            entry["additional_info"] = 0;
            return entry;
        }

        // body: ranking_type, page, page_size. Answers APIClass.Player_Ranking_List.
        [Action("player/ranking_list")]
        static object List(Request request)
        {
            Player self = request.NeedPlayer();
            int type = (int)request.Body["ranking_type"];
            int page = Math.Max(1, (int?)request.Body["page"] ?? 1);
            int pageSize = Math.Max(1, (int?)request.Body["page_size"] ?? 10);

            List<KeyValuePair<Player, long>> ranked = Players.All
                .Where(p => p.ServerNumber == self.ServerNumber)
                .Select(p => new { Player = p, Score = Score(p, type) })
                .Where(x => x.Score != null)
                .OrderByDescending(x => x.Score.Value).ThenBy(x => Order(x.Player))
                .Select(x => new KeyValuePair<Player, long>(x.Player, x.Score.Value))
                .ToList();

            JObject answer = new JObject();
            answer["refresh_complete_time"] = 0;
            answer["max_page_count"] = (ranked.Count + pageSize - 1) / pageSize;
            answer["top_one_guild_name"] = ranked.Count == 0 ? string.Empty : ranked[0].Key.UserData["guild_name"].DeepClone();
            answer["top_one_rank_data"] = ranked.Count == 0 ? new JObject() : Entry(ranked[0].Key, 1, ranked[0].Value);

            int selfIndex = ranked.FindIndex(x => x.Key == self);
            answer["self_rank_data_page"] = selfIndex < 0 ? 0 : selfIndex / pageSize + 1;
            answer["self_rank_data"] = selfIndex < 0 ? Entry(self, 0, Score(self, type) ?? 0) : Entry(self, selfIndex + 1, ranked[selfIndex].Value);

            if (ranked.Count == 0)
            {
                answer["rank_list_data"] = null;
            }
            else
            {
                JArray list = new JArray();
                for (int i = (page - 1) * pageSize; i < ranked.Count && i < page * pageSize; i++)
                    list.Add(Entry(ranked[i].Key, i + 1, ranked[i].Value));
                answer["rank_list_data"] = list;
            }
            return answer;
        }
    }
}
