// Stand-in of the game server's chat room actions (not rebuilt): the player's blacklist, kept in the player's copy of
// "player/blacklist" (Data/Player/player/blacklist.json), and the nickname check of a private message's receiver.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Chat
    {
        // body: uid. Puts that player on the blacklist (APIClass.Player_Blacklist.list[uid]).
        [Action("player/blacklist_add")]
        static object BlacklistAdd(Request request)
        {
            Player player = request.NeedPlayer();
            string uid = request.Get("uid");
            Player other = Players.All.FirstOrDefault(p => p.Uid == uid);
            if (other == null)
                throw new ApiError(Server.STATUS_NO_PLAYER, "no player " + uid);
            JObject entry = new JObject();
            entry["nickname"] = other.UserData["nickname"].DeepClone();
            entry["leader_unit"] = other.UserData["leader_unit"].ToString();
            entry["level"] = other.UserData["level"].DeepClone();
            entry["last_login"] = (int)(other.LastLogin - System.DateTime.UnixEpoch).TotalSeconds;
            ((JObject)player.State["player/blacklist"]["list"])[uid] = entry;
            return new JObject();
        }

        // body: uid. Takes that player off the blacklist.
        [Action("player/blacklist_cancel")]
        static object BlacklistCancel(Request request)
        {
            Player player = request.NeedPlayer();
            ((JObject)player.State["player/blacklist"]["list"]).Remove(request.Get("uid"));
            return new JObject();
        }

        // body: nickname. Answers ok when a player of this server goes by that nickname, else 601.
        [Action("player/chatroom_check")]
        static object ChatroomCheck(Request request)
        {
            Player player = request.NeedPlayer();
            string nickname = request.Get("nickname");
            if (!Players.All.Any(p => p.ServerNumber == player.ServerNumber && (string)p.UserData["nickname"]["str"] == nickname))
                throw new ApiError(Server.STATUS_NO_PLAYER, "no player " + nickname);
            return new JObject();
        }
    }
}
