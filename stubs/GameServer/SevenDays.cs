// Stand-in of the game server's seven-day event actions (not rebuilt): the player's event is
// "event/get_activity_sevenday_list" (kept per player, from the template Data/Player/event/get_activity_sevenday_list.json;
// a task's receiving_status 1 = done, not claimed, 2 = under way, 3 = claimed). The event runs seven days from the
// player's first look at it, its rewards claimable one day more; the day tabs after today stay locked.
// event/activity_sevenday_receive claims one done task (aid = the task's key): it is kept claimed, its reward_list goes
// to the player's items or currencies, and what was given is answered as APIClass.Event_Activity_Sevenday_Receive.
// A task of the buy tab (041000181) of type 1 under way is bought with its finish_values of quartz and claimed at once.
// The cumulative reward boxes (stage_reward) count the bought tasks (now_values), as the client adds one a purchase;
// the same action with a box's key (aid) opens a box whose count is reached: its reward_list given, kept claimed.
// The event starts unchosen (is_choose false): event/activity_sevenday_choose (unit_id, one of its unit_list) keeps the
// chosen unit as its unit_id, is_choose true.
// Seven days part 2 is a second such event, "event/get_activity_sevenday_part2_list" (from its template), with
// event/activity_sevenday_part2_receive; it runs seven days from the player's first look at it too.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SevenDays
    {
        const int STATUS_DONE = 1;
        const int STATUS_UNDER_WAY = 2;
        const string TYPE_BUY = "041000181";
        const int STATUS_CLAIMED = 3;
        const int DAYS = 7;

        const string LIST = "event/get_activity_sevenday_list";
        const string PART2_LIST = "event/get_activity_sevenday_part2_list";

        static JObject Event(Player player, string list)
        {
            JObject data = (JObject)player.State[list];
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
            int bought = BuyTasks(data).Count(task => (int)task["receiving_status"] == STATUS_CLAIMED);
            foreach (JProperty box in ((JObject)data["stage_reward"]).Properties())
                box.Value["now_values"] = bought;
            return data;
        }

        [Action("event/get_activity_sevenday_list")]
        static object GetList(Request request)
        {
            return Event(request.NeedPlayer(), LIST);
        }

        [Action("event/get_activity_sevenday_part2_list")]
        static object GetPart2List(Request request)
        {
            return Event(request.NeedPlayer(), PART2_LIST);
        }

        // body: unit_id.
        [Action("event/activity_sevenday_choose")]
        static object Choose(Request request)
        {
            JObject data = Event(request.NeedPlayer(), LIST);
            string unit = request.Get("unit_id");
            if ((bool)data["is_choose"] || !data["unit_list"].Any(id => (string)id == unit))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "unit " + unit + " is not to be chosen");
            data["unit_id"] = unit;
            data["is_choose"] = true;
            return new JObject();
        }

        // body: aid.
        [Action("event/activity_sevenday_receive")]
        static object Receive(Request request)
        {
            return Receive(request, LIST);
        }

        // body: aid.
        [Action("event/activity_sevenday_part2_receive")]
        static object ReceivePart2(Request request)
        {
            return Receive(request, PART2_LIST);
        }

        static object Receive(Request request, string list)
        {
            Player player = request.NeedPlayer();
            string aid = request.Get("aid");
            JObject data = Event(player, list);
            if (((int)data["activity_receiving_end_at"]) < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the seven-day event is over");
            JToken buy = BuyTasks(data, true).FirstOrDefault(task => (string)task["id"] == aid);
            if (buy != null && (int)buy["type"] == 1 && (int)buy["receiving_status"] == STATUS_UNDER_WAY)
            {
                Wallet.SpendQuartz(player, (int)buy["finish_values"]);
                buy["receiving_status"] = STATUS_DONE;
            }
            JToken box = data["stage_reward"][aid];
            if (box == null)
                return ClaimTask(player, data, aid);
            if ((int)box["receiving_status"] == STATUS_CLAIMED || (int)box["now_values"] < (int)box["finish_values"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "box " + aid + " is not reached or already claimed");
            box["receiving_status"] = STATUS_CLAIMED;
            return new JObject(new JProperty("receive_list", Give(player, box["reward_list"])));
        }

        // The tasks of the buy tab of every day (of the unlocked days only).
        static System.Collections.Generic.IEnumerable<JToken> BuyTasks(JObject data, bool unlockedOnly = false)
        {
            return data["activity_reward_list"].Children<JProperty>()
                .Where(day => !unlockedOnly || !(bool)day.Value["onlock"])
                .Select(day => day.Value["type_list"][TYPE_BUY]).Where(type => type != null)
                .SelectMany(type => type.Children<JProperty>().Select(task => task.Value));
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

            task["receiving_status"] = STATUS_CLAIMED;
            return new JObject(new JProperty("receive_list", Give(player, task["reward_list"])));
        }

        // Gives each reward of a reward_list; answers them as a receive_list.
        static JArray Give(Player player, JToken rewards)
        {
            JArray received = new JArray();
            foreach (JToken reward in rewards)
            {
                Wallet.Give(player, (int)reward["reward_type"], (string)reward["reward_id"], (int)reward["quantity"]);
                JObject one = new JObject();
                one["reward_type"] = reward["reward_type"].DeepClone();
                one["reward_id"] = reward["reward_id"].DeepClone();
                one["quantity"] = reward["quantity"].DeepClone();
                one["reward_lv"] = reward["reward_lv"].DeepClone();
                received.Add(one);
            }
            return received;
        }
    }
}
