// Stand-in of the game server's seven-day event actions (not rebuilt): the player's event is
// "event/get_activity_sevenday_list" (kept per player, from the template Data/Player/event/get_activity_sevenday_list.json;
// a task's receiving_status 1 = done, not claimed, 2 = under way, 3 = claimed). The event runs seven days from the
// player's first look at it, its rewards claimable one day more; the day tabs after today stay locked.
// event/activity_sevenday_receive claims one done task (aid = the task's key): it is kept claimed, its reward_list goes
// to the player's items or currencies, and what was given is answered as APIClass.Event_Activity_Sevenday_Receive.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SevenDays
    {
        const int STATUS_DONE = 1;
        const int STATUS_CLAIMED = 3;
        const int DAYS = 7;

        static JObject Event(Player player)
        {
            JObject data = (JObject)player.State["event/get_activity_sevenday_list"];
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if ((int)data["activity_end_at"] == 0)
            {
                data["activity_end_at"] = now + DAYS * 86400;
                data["activity_receiving_end_at"] = now + (DAYS + 1) * 86400;
            }
            long start = (int)data["activity_end_at"] - DAYS * 86400;
            long today = (now - start) / 86400 + 1;
            foreach (JProperty day in ((JObject)data["activity_reward_list"]).Properties())
                day.Value["onlock"] = int.Parse(day.Name) > today;
            return data;
        }

        [Action("event/get_activity_sevenday_list")]
        static object GetList(Request request)
        {
            return Event(request.NeedPlayer());
        }

        // body: aid.
        [Action("event/activity_sevenday_receive")]
        static object Receive(Request request)
        {
            Player player = request.NeedPlayer();
            string aid = request.Get("aid");
            JObject data = Event(player);
            if (((int)data["activity_receiving_end_at"]) < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the seven-day event is over");
            return ClaimTask(player, data, aid);
        }

        // The done task aid of an unlocked day of a day-by-day event (this one, the returning player's): its rewards
        // given, the task kept claimed; answers the receive_list.
        public static JObject ClaimTask(Player player, JObject data, string aid)
        {
            JToken task = data["activity_reward_list"].Children<JProperty>()
                .Where(day => !(bool)day.Value["onlock"])
                .SelectMany(day => day.Value["type_list"].Children<JProperty>())
                .Select(type => type.Value[aid]).FirstOrDefault(t => t != null);
            if (task == null || (int)task["receiving_status"] != STATUS_DONE)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "task " + aid + " is not done or already claimed");

            JArray received = new JArray();
            foreach (JToken reward in task["reward_list"])
            {
                Wallet.Give(player, (int)reward["reward_type"], (string)reward["reward_id"], (int)reward["quantity"]);
                JObject one = new JObject();
                one["reward_type"] = reward["reward_type"].DeepClone();
                one["reward_id"] = reward["reward_id"].DeepClone();
                one["quantity"] = reward["quantity"].DeepClone();
                one["reward_lv"] = reward["reward_lv"].DeepClone();
                received.Add(one);
            }
            task["receiving_status"] = STATUS_CLAIMED;
            return new JObject(new JProperty("receive_list", received));
        }
    }
}
