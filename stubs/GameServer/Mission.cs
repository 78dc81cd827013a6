// Stand-in of the game server's mission actions (not rebuilt): the player's missions and their progress are
// "mission/list" (kept per player, from the template Data/Player/mission/list.json; status 1 = done, not claimed,
// 2 = under way, 3 = claimed); mission/complete claims one done mission (an arena mission through Arena), mission/daily_claim_all and
// mission/achievement_claim_all every done mission of refresh type "1" / "2". A claim gives the player the mission's
// reward (mission_data.reward_id -> cmn_reward_data: items kept in "player/item", currencies in "player/me") and
// answers what was given as APIClass.Mission_Complete / Mission_Daily_Claim_All / Mission_Achievement_Claim_All.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Mission
    {
        const int STATUS_DONE = 1;
        const int STATUS_CLAIMED = 3;

        static JObject RefreshTypes(Player player)
        {
            return (JObject)player.State["mission/list"]["refresh_type"];
        }

        // body: mission_id.
        [Action("mission/complete")]
        static object Complete(Request request)
        {
            Player player = request.NeedPlayer();
            string id = request.Get("mission_id");
            if (Arena.IsMission(id))
                return Arena.ClaimMissions(player, new[] { id });
            JToken mission = RefreshTypes(player).Properties().Select(p => p.Value["mission_data"][id]).FirstOrDefault(m => m != null);
            if (mission == null || (int)mission["status"] != STATUS_DONE)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "mission " + id + " is not done or already claimed");
            return Answer(Claim(player, new[] { id }));
        }

        [Action("mission/daily_claim_all")]
        static object DailyClaimAll(Request request)
        {
            return ClaimAll(request.NeedPlayer(), "1");
        }

        [Action("mission/achievement_claim_all")]
        static object AchievementClaimAll(Request request)
        {
            return ClaimAll(request.NeedPlayer(), "2");
        }

        static object ClaimAll(Player player, string refreshType)
        {
            JObject missions = (JObject)RefreshTypes(player)[refreshType]["mission_data"];
            return Answer(Claim(player, missions.Properties().Where(p => (int)p.Value["status"] == STATUS_DONE).Select(p => p.Name).ToList()));
        }

        static object Answer(JArray received)
        {
            JObject answer = new JObject();
            answer["receive_list"] = received;
            return answer;
        }

        // Marks the missions claimed and gives their rewards; returns the receive_list.
        static JArray Claim(Player player, IEnumerable<string> ids)
        {
            JObject missionData = (JObject)Server.ReadData(Path.Combine(MasterData.FOLDER, "mission_data.json"));
            JArray received = new JArray();
            foreach (string id in ids)
            {
                foreach (JProperty type in RefreshTypes(player).Properties())
                {
                    if (type.Value["mission_data"][id] != null)
                        type.Value["mission_data"][id]["status"] = STATUS_CLAIMED;
                }
                Wallet.GiveReward(player, (string)missionData[id]["reward_id"], received);
            }
            return received;
        }
    }
}
