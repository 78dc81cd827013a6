// Stand-in of the game server's player info actions (not rebuilt): a player's profile as the info pop-up reads it
// (player/user_info, made from that player's kept state) and the change of the player's nickname
// (player/modify_nickname: free while "nickname_free" lasts, then paid in quartz at the cost of Data/Settings/nickname.json).
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Nickname
    {
        static int RenameCost
        {
            get { return (int)Server.ReadData(Path.Combine("Settings", "nickname.json"))["rename_cost"]; }
        }

        // body: uid. Answers APIClass.Player_User_Info for that player of the asking player's server.
        [Action("player/user_info")]
        static object UserInfo(Request request)
        {
            Player self = request.NeedPlayer();
            string uid = request.Get("uid");
            Player player = Players.All.FirstOrDefault(p => p.Uid == uid && p.ServerNumber == self.ServerNumber);
            if (player == null)
                throw new ApiError(Server.STATUS_NO_PLAYER, "no player " + uid);
            JObject user = player.UserData;
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            JToken party = player.State["player/party"];

            JObject info = new JObject();
            info["nickname"] = user["nickname"].DeepClone();
            info["signature"] = user["signature"].DeepClone();
            info["level"] = user["level"].DeepClone();
            info["exp"] = user["exp"].DeepClone();
            string leader = user["leader_unit"].ToString();
            JToken leaderUnit = units[leader];
            info["leader_unit"] = leaderUnit == null ? string.Empty : leader;
            info["leader_unit_lv"] = leaderUnit == null ? 0 : (int)leaderUnit["lv"];
            info["leader_unit_quality_lv"] = leaderUnit == null ? 0 : (int)leaderUnit["quality_lv"];
            info["leader_unit_star_lv"] = leaderUnit == null ? 0 : (int)leaderUnit["star_lv"];
            info["unit_list"] = new JArray(units.Properties().Select(p => int.Parse(p.Name)));
            info["unit_total_power"] = units.Properties().Sum(p => (int?)p.Value["power"] ?? 0);
            info["used_team_id"] = party["use_party"].ToString();
            info["main_stage"] = string.Empty;
            info["rename_cost"] = RenameCost;
            info["guild_name"] = user["guild_name"].DeepClone();

            JObject answer = new JObject();
            answer["userinfo_data"] = info;
            return answer;
        }

        // body: new_nickname. Renames the player (kept in "player/me"); a name another player of the server has is refused.
        [Action("player/modify_nickname")]
        static object ModifyNickname(Request request)
        {
            Player player = request.NeedPlayer();
            string name = request.Get("new_nickname");
            if (string.IsNullOrEmpty(name))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "new_nickname is needed");
            if (Players.All.Any(p => p != player && p.ServerNumber == player.ServerNumber && (string)p.UserData["nickname"]["str"] == name))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "nickname " + name + " is taken");
            JObject user = player.UserData;
            if ((int)user["nickname_free"] > 0)
            {
                user["nickname_free"] = 0;
            }
            else
            {
                Wallet.SpendQuartz(player, RenameCost);
            }
            user["nickname"]["str"] = name;
            user["nickname"]["is_default"] = false;
            return new JObject();
        }
    }
}
