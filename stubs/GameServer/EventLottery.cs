// Stand-in of the game server's lucky wheel (not rebuilt): event/turntable_lottery spins the wheel of
// Data/Player/event/get_turntable_data.json buy_count times for need_quartz each, each spin landing on one of its
// rewards at random (given through Wallet; a special one's winner is listed by event/list_of_awards), and counts the
// spins in event/get_turntable_list, whose rewards open (receiving_status 0 -> 1) once need_extraction_qty spins are
// reached and are claimed once with event/turntable_list_receive (-> 3).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventLottery
    {
        const string WHEEL = "event/get_turntable_data";
        const string SPIN_REWARDS = "event/get_turntable_list";
        static readonly Random s_Random = new Random();
        // the big wins of the server's players, newest first: {server_number, nickname}
        static readonly List<JObject> s_BigWins = new List<JObject>();

        // body: activity_id, buy_count. Answers APIClass.Event_Turntable_Lottery: the index of each spin's reward.
        [Action("event/turntable_lottery")]
        static object Lottery(Request request)
        {
            Player player = request.NeedPlayer();
            JObject wheel = EventBoard.List(player, WHEEL);
            int count = int.Parse(request.Get("buy_count"));
            if (!((JArray)wheel["frequency"]).Values<int>().Contains(count))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no spin of " + count);
            Wallet.SpendQuartz(player, (int)wheel["need_quartz"] * count);
            JArray rewards = (JArray)wheel["reward_list"];
            JArray landed = new JArray();
            for (int i = 0; i < count; i++)
            {
                int index = s_Random.Next(rewards.Count);
                JToken reward = rewards[index];
                Wallet.Give(player, (int)reward["reward_type"], (string)reward["reward_id"], (int)reward["quantity"]);
                if ((bool)reward["reward_sp"])
                {
                    JObject win = new JObject();
                    win["server_number"] = player.ServerNumber;
                    win["nickname"] = player.UserData["nickname"].DeepClone();
                    s_BigWins.Insert(0, win);
                }
                landed.Add(index);
            }
            foreach (JProperty step in ((JObject)EventBoard.List(player, SPIN_REWARDS)["activity_reward_list"]).Properties())
            {
                foreach (JToken reward in step.Value["reward_list"])
                    reward["cumulative_qty"] = (int)reward["cumulative_qty"] + count;
                if ((int)step.Value["receiving_status"] == 0 && (int)step.Value["reward_list"][0]["cumulative_qty"] >= (int)step.Value["need_extraction_qty"])
                    step.Value["receiving_status"] = 1;
            }
            JObject answer = new JObject();
            answer["lottery_list"] = landed;
            return answer;
        }

        // body: activity_id. Answers APIClass.Event_List_Of_Awards.
        [Action("event/list_of_awards")]
        static object Awards(Request request)
        {
            request.NeedPlayer();
            JObject answer = new JObject();
            answer["awards_list"] = new JArray(s_BigWins.GetRange(0, Math.Min(10, s_BigWins.Count)));
            return answer;
        }

        // body: activity_id, aid. Answers APIClass.Event_Turntable_List_Receive.
        [Action("event/turntable_list_receive")]
        static object SpinRewardReceive(Request request)
        {
            Player player = request.NeedPlayer();
            JToken step = EventBoard.Row(EventBoard.List(player, SPIN_REWARDS)["activity_reward_list"], request.Get("aid"));
            if ((int)step["receiving_status"] != 1)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "spin reward " + request.Get("aid") + " cannot be claimed");
            step["receiving_status"] = 3;
            return EventBoard.ReceiveList(EventBoard.Give(player, step["reward_list"], 1));
        }
    }
}
