// Stand-in of the game server's system rewards (not rebuilt): system/receive_systemreward pays a reward of
// Data/Settings/system_reward.json once a day: "guild_treasure" (the castle treasure of a guild that holds a castle,
// GuildIsland_Main) and "collect_reward" (for sharing the collection, Collection_Main). The rewards go to the player's
// items or currencies (Wallet); a second claim the same day answers none. Answers APIClass.System_Receive_Systemreward.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SystemReward
    {
        public const string GUILD_TREASURE = "guild_treasure";
        // player and reward id -> the day it was last received
        static readonly Dictionary<(Player, string), DateTime> s_Received = new Dictionary<(Player, string), DateTime>();

        public static bool ReceivedToday(Player player, string rewardId)
        {
            DateTime day;
            return s_Received.TryGetValue((player, rewardId), out day) && day == DateTime.Today;
        }

        // body: reward_id.
        [Action("system/receive_systemreward")]
        static object Receive(Request request)
        {
            Player player = request.NeedPlayer();
            string rewardId = request.Get("reward_id") ?? string.Empty;
            JArray rewards = Server.ReadData(Path.Combine("Settings", "system_reward.json"))[rewardId] as JArray;
            if (rewards == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no system reward " + rewardId);
            if (rewardId == GUILD_TREASURE && (Guild.Of(player) == null || !GuildWar.Held(Guild.Of(player)).Any()))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the guild holds no castle");

            JArray received = new JArray();
            if (!ReceivedToday(player, rewardId))
            {
                s_Received[(player, rewardId)] = DateTime.Today;
                foreach (JObject reward in rewards)
                {
                    Wallet.Give(player, (int)reward["reward_type"], (string)reward["reward_id"], (int)reward["quantity"]);
                    received.Add(reward.DeepClone());
                }
            }
            JObject answer = new JObject();
            answer["reward_list"] = received;
            return answer;
        }
    }
}
