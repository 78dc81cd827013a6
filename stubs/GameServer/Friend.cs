// Stand-in of the game server's friend actions (not rebuilt): a player's friends are their copy of Data/Player/friend/list.json
// (answers "friend/list"), the requests they were sent their copy of Data/Player/friend/agree_list.json ("friend/agree_list").
// friend/recommend_list answers the other players of the same server who are neither friends nor asked yet; friend/apply
// puts the asking player into the other's requests; friend/agree makes both players friends of each other. One of the
// server's other players (Data/Others) accepts a request at once and sends the new friend AP, as a player would; those
// of them marked "asks_new_players" ask each new player to be friends, their request waiting in the new player's requests.
// friend/search finds the server's players by nickname; friend/reject(_all) drops requests, friend/agree_all agrees
// to every one; friend/remove ends a friendship on both sides.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Friend
    {
        static JObject FriendList(Player player)
        {
            return (JObject)player.State["friend/list"]["friend_list_data"];
        }

        static JObject AgreeList(Player player)
        {
            return (JObject)player.State["friend/agree_list"]["friend_list_data"];
        }

        static Player OtherPlayer(Player self, string uid)
        {
            Player player = Players.All.FirstOrDefault(p => p.Uid == uid && p != self && p.ServerNumber == self.ServerNumber);
            if (player == null)
                throw new ApiError(Server.STATUS_NO_PLAYER, "no player " + uid);
            return player;
        }

        // One player as the friend lists show them (APIClass.Friend_Recommend_List/Friend_Agree_List.Friend_List_Data).
        static JObject Entry(Player player)
        {
            JObject user = player.UserData;
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            string leader = user["leader_unit"].ToString();
            JToken leaderUnit = units[leader];
            DateTime lastLogin = player.LastLogin == default(DateTime) ? DateTime.UtcNow : player.LastLogin;

            JObject entry = new JObject();
            entry["nickname"] = user["nickname"].DeepClone();
            entry["level"] = user["level"].DeepClone();
            entry["vip_level"] = user["vip_level"].DeepClone();
            entry["last_login"] = (int)new DateTimeOffset(lastLogin, TimeSpan.Zero).ToUnixTimeSeconds();
            entry["is_new"] = false;
            entry["leader_unit"] = leaderUnit == null ? string.Empty : leader;
            entry["leader_unit_lv"] = leaderUnit == null ? 0 : (int)leaderUnit["lv"];
            entry["leader_unit_quality_lv"] = leaderUnit == null ? 0 : (int)leaderUnit["quality_lv"];
            entry["leader_unit_star_lv"] = leaderUnit == null ? 0 : (int)leaderUnit["star_lv"];
            return entry;
        }

        static void AddFriend(Player player, Player friend)
        {
            JObject entry = Entry(friend);
            entry["is_can_ap_gift_today"] = true;
            entry["is_can_ap_receive_today"] = false;
            FriendList(player)[friend.Uid] = entry;
            player.State["friend/list"]["friend_count"] = FriendList(player).Count;
        }

        // Answers APIClass.Friend_Recommend_List (and Friend_Refresh_Recommend): the server's other players, leaving out
        // friends, players already asked and players who asked.
        [Action("friend/recommend_list")]
        [Action("friend/refresh_recommend")]
        static object RecommendList(Request request)
        {
            Player self = request.NeedPlayer();
            JObject list = new JObject();
            foreach (Player player in Players.All.Where(p => p != self && p.ServerNumber == self.ServerNumber))
            {
                if (FriendList(self)[player.Uid] != null || AgreeList(player)[self.Uid] != null || AgreeList(self)[player.Uid] != null)
                    continue;
                list[player.Uid] = Entry(player);
            }
            JObject answer = new JObject();
            answer["friend_list_data"] = list;
            return answer;
        }

        // The asking player's request is kept in the asked player's "friend/agree_list", new until seen.
        static void Ask(Player self, Player player)
        {
            JObject entry = Entry(self);
            entry["is_new"] = true;
            AgreeList(player)[self.Uid] = entry;
        }

        // A new player is asked by the server's other players who ask each new player (Data/Others "asks_new_players").
        public static void AskedByOthers(Player player)
        {
            foreach (Player other in Players.All.Where(p => p.AsksNewPlayers && p.ServerNumber == player.ServerNumber))
                Ask(other, player);
        }

        // body: uid.
        [Action("friend/apply")]
        static object Apply(Request request)
        {
            Player self = request.NeedPlayer();
            Player player = OtherPlayer(self, request.Get("uid"));
            if (FriendList(self)[player.Uid] != null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "already friends");
            Ask(self, player);
            if (player.Other)
            {
                MakeFriends(player, self);
                FriendGift.Gift(player, self.Uid);
            }
            return new JObject();
        }

        static void MakeFriends(Player self, Player player)
        {
            AgreeList(self).Remove(player.Uid);
            AgreeList(player).Remove(self.Uid);
            AddFriend(self, player);
            AddFriend(player, self);
        }

        // body: nickname. Answers APIClass.Friend_Search: the server's other players of that nickname.
        [Action("friend/search")]
        static object Search(Request request)
        {
            Player self = request.NeedPlayer();
            string nickname = request.Get("nickname");
            JObject list = new JObject();
            foreach (Player player in Players.All.Where(p => p != self && p.ServerNumber == self.ServerNumber && (string)p.UserData["nickname"]["str"] == nickname))
                list[player.Uid] = Entry(player);
            JObject answer = new JObject();
            answer["friend_list_data"] = list;
            return answer;
        }

        // Answers APIClass.Friend_Agree_All: the agreeing player's friend list with every asking player in it.
        [Action("friend/agree_all")]
        static object AgreeAll(Request request)
        {
            Player self = request.NeedPlayer();
            foreach (Player player in Players.All.Where(p => AgreeList(self)[p.Uid] != null && p.ServerNumber == self.ServerNumber).ToList())
                MakeFriends(self, player);
            return self.State["friend/list"];
        }

        // body: uid (a player who asked).
        [Action("friend/reject")]
        static object Reject(Request request)
        {
            AgreeList(request.NeedPlayer()).Remove(request.Get("uid"));
            return new JObject();
        }

        [Action("friend/reject_all")]
        static object RejectAll(Request request)
        {
            AgreeList(request.NeedPlayer()).RemoveAll();
            return new JObject();
        }

        // body: uid (a friend). Neither is the other's friend any more.
        [Action("friend/remove")]
        static object Remove(Request request)
        {
            Player self = request.NeedPlayer();
            Player player = OtherPlayer(self, request.Get("uid"));
            if (!FriendList(self).Remove(player.Uid))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not friends with " + player.Uid);
            FriendList(player).Remove(self.Uid);
            self.State["friend/list"]["friend_count"] = FriendList(self).Count;
            player.State["friend/list"]["friend_count"] = FriendList(player).Count;
            return new JObject();
        }

        // body: uid (a player who asked). Both become friends; answers APIClass.Friend_Agree: the agreeing player's friend list.
        [Action("friend/agree")]
        static object Agree(Request request)
        {
            Player self = request.NeedPlayer();
            Player player = OtherPlayer(self, request.Get("uid"));
            if (AgreeList(self)[player.Uid] == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no request from " + player.Uid);
            MakeFriends(self, player);
            return self.State["friend/list"];
        }

        // body: type (1: the requests). The requests are no longer new.
        [Action("friend/disable_new")]
        static object DisableNew(Request request)
        {
            Player self = request.NeedPlayer();
            foreach (JProperty entry in AgreeList(self).Properties())
                entry.Value["is_new"] = false;
            return new JObject();
        }
    }
}
