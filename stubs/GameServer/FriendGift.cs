// Stand-in of the game server's friend AP gifts (not rebuilt): friend/giftap sends a friend AP for today (the sender's
// "friend/list" entry of the friend: is_can_ap_gift_today off, gift_last_count_today one less; the friend's entry of the
// sender: is_can_ap_receive_today on); friend/receiveap takes a friend's gift (the entry's is_can_ap_receive_today off,
// receive_last_count_today one less, the player's AP grown by ap_per_gift of Data/Settings/friend.json). The day's
// counts at 0 set is_gift_max_today / is_receive_max_today, as the client reads them. The _all actions do it for
// every friend they can and answer APIClass.Friend_Giftap_All / Friend_Receiveap_All (success_uid_list).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class FriendGift
    {
        static JObject List(Player player)
        {
            return (JObject)player.State["friend/list"];
        }

        static JObject Entry(Player player, string uid)
        {
            return (JObject)List(player)["friend_list_data"][uid];
        }

        static bool CanGift(Player self, string uid)
        {
            JObject entry = Entry(self, uid);
            return entry != null && (bool)entry["is_can_ap_gift_today"] && (int)List(self)["gift_last_count_today"] > 0;
        }

        static bool CanReceive(Player self, string uid)
        {
            JObject entry = Entry(self, uid);
            return entry != null && (bool)entry["is_can_ap_receive_today"] && (int)List(self)["receive_last_count_today"] > 0;
        }

        public static void Gift(Player self, string uid)
        {
            Player friend = Players.All.FirstOrDefault(p => p.Uid == uid && p.ServerNumber == self.ServerNumber);
            Entry(self, uid)["is_can_ap_gift_today"] = false;
            List(self)["gift_last_count_today"] = (int)List(self)["gift_last_count_today"] - 1;
            List(self)["is_gift_max_today"] = (int)List(self)["gift_last_count_today"] <= 0;
            if (friend != null && Entry(friend, self.Uid) != null)
                Entry(friend, self.Uid)["is_can_ap_receive_today"] = true;
        }

        static void Receive(Player self, string uid)
        {
            Entry(self, uid)["is_can_ap_receive_today"] = false;
            List(self)["receive_last_count_today"] = (int)List(self)["receive_last_count_today"] - 1;
            List(self)["is_receive_max_today"] = (int)List(self)["receive_last_count_today"] <= 0;
            self.UserData["ap"] = (int)self.UserData["ap"] + (int)Server.ReadData(Path.Combine("Settings", "friend.json"))["ap_per_gift"];
        }

        // body: uid (a friend). Answers nothing (the client marks the friend itself).
        [Action("friend/giftap")]
        static object GiftAp(Request request)
        {
            Player self = request.NeedPlayer();
            string uid = request.Get("uid");
            if (!CanGift(self, uid))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no gift to " + uid + " today");
            Gift(self, uid);
            return new JObject();
        }

        [Action("friend/giftap_all")]
        static object GiftApAll(Request request)
        {
            Player self = request.NeedPlayer();
            List<string> done = new List<string>();
            foreach (string uid in ((JObject)List(self)["friend_list_data"]).Properties().Select(p => p.Name).ToList())
            {
                if (!CanGift(self, uid))
                    continue;
                Gift(self, uid);
                done.Add(uid);
            }
            JObject answer = new JObject();
            answer["success_uid_list"] = new JArray(done);
            return answer;
        }

        // body: uid (a friend who sent AP). Answers nothing (the client marks the friend itself).
        [Action("friend/receiveap")]
        static object ReceiveAp(Request request)
        {
            Player self = request.NeedPlayer();
            string uid = request.Get("uid");
            if (!CanReceive(self, uid))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no gift from " + uid + " to receive");
            Receive(self, uid);
            return new JObject();
        }

        [Action("friend/receiveap_all")]
        static object ReceiveApAll(Request request)
        {
            Player self = request.NeedPlayer();
            List<string> done = new List<string>();
            foreach (string uid in ((JObject)List(self)["friend_list_data"]).Properties().Select(p => p.Name).ToList())
            {
                if (!CanReceive(self, uid))
                    continue;
                Receive(self, uid);
                done.Add(uid);
            }
            JObject answer = new JObject();
            answer["success_uid_list"] = new JArray(done);
            return answer;
        }
    }
}
