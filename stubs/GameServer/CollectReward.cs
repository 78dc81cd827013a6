// Stand-in of the game server's collection reward action (not rebuilt): system/receive_collectreward claims the
// reward of a collection group (event_data illustration, group_id = its key) once the player owns all of the
// group's units: the group's cmn_reward_id (cmn_reward_data) goes to the player's items or currencies (Wallet), the
// group is kept claimed in "system/collect_info" collect_reward_receive (so it can't be claimed twice), and what was
// given is answered as APIClass.System_Receive_Collectreward.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class CollectReward
    {
        // body: group_id.
        [Action("system/receive_collectreward")]
        static object Receive(Request request)
        {
            Player player = request.NeedPlayer();
            string groupId = request.Get("group_id");
            JToken group = Server.ReadData(Path.Combine(MasterData.FOLDER, "event_data.json"))["illustration"][groupId ?? string.Empty];
            if (group == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no collection group " + groupId);
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            if (group["unit_array"].Any(unit => units[(string)unit] == null))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "collection group " + groupId + " is not complete");
            JArray claimed = (JArray)player.State["system/collect_info"]["collect_reward_receive"];
            if (claimed.Any(key => (string)key == groupId))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "collection group " + groupId + " already claimed");

            JArray received = new JArray();
            Wallet.GiveReward(player, (string)group["cmn_reward_id"], received);
            claimed.Add(groupId);
            return new JObject(new JProperty("reward_list", received));
        }
    }
}
