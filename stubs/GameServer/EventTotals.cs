// Stand-in of the game server's event reward-by-amount actions (not rebuilt): the accumulated top-up rewards
// (event/grand_total_cost_receive), the accumulated spending rewards (event/grand_total_comsume_receive: the quartz
// spent, QuartzSpent, opens each tier whose amount it reaches) and the one-time pack rewards
// (event/single_cost_receive). A tier is claimed once its receiving_status is 1 (reached), and becomes 3 (received);
// 2 is not reached, or not paid: top-ups and packs are paid only by the platform's billing, which this server never
// sees paid. Product finds the pack an event row sells, for player/create_gameorder.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventTotals
    {
        const int REACHED = 1;
        const int NOT_REACHED = 2;
        const int RECEIVED = 3;
        const string CONSUME_LIST = "event/get_grand_total_comsume_reward_list";

        public static void QuartzSpent(Player player, int quartz)
        {
            JToken list;
            if (!player.State.TryGetValue(CONSUME_LIST, out list))
                return;
            JToken data = list["grand_total_comsume_activity_data"];
            data["sum_comsume_quantity"] = (int)data["sum_comsume_quantity"] + quartz;
            foreach (JProperty tier in ((JObject)data["activity_reward_list"]).Properties())
            {
                if ((int)tier.Value["receiving_status"] == NOT_REACHED && (int)data["sum_comsume_quantity"] >= (int)tier.Value["amount"])
                    tier.Value["receiving_status"] = REACHED;
            }
        }

        // The row of an event list that sells product serial (or order) id ({product_id, product_serial_number, ...}), or null.
        public static JToken Product(Player player, string id)
        {
            foreach (string action in player.State.Keys.Where(k => k.StartsWith("event/")).ToList())
            {
                JContainer list = player.State[action] as JContainer;
                JToken row = list == null ? null : list.DescendantsAndSelf().OfType<JObject>()
                    .FirstOrDefault(o => o["product_id"] != null && ((string)o["product_serial_number"] == id || (string)o["order_id"] == id));
                if (row != null)
                    return row;
            }
            return null;
        }

        // A reached tier of list[data]["activity_reward_list"][aid] claimed: marked received, its rewards given.
        static object Claim(Request request, string action, string data)
        {
            Player player = request.NeedPlayer();
            JToken tier = EventBoard.Row(EventBoard.List(player, action)[data]["activity_reward_list"], request.Get("aid"));
            if ((int)tier["receiving_status"] != REACHED)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "reward " + request.Get("aid") + " cannot be claimed");
            tier["receiving_status"] = RECEIVED;
            return EventBoard.ReceiveList(EventBoard.Give(player, tier["reward_list"], 1));
        }

        // body: activity_id, aid. Answers APIClass.Event_Grand_Total_Cost_Receive.
        [Action("event/grand_total_cost_receive")]
        static object CostReceive(Request request)
        {
            return Claim(request, "event/get_grand_total_cost_reward_list", "grand_total_cost_activity_data");
        }

        // body: activity_id, aid. Answers APIClass.Event_Grand_Total_Comsume_Receive.
        [Action("event/grand_total_comsume_receive")]
        static object ComsumeReceive(Request request)
        {
            return Claim(request, CONSUME_LIST, "grand_total_comsume_activity_data");
        }

        // body: activity_id, aid. Answers APIClass.Event_Single_Cost_Receive.
        [Action("event/single_cost_receive")]
        static object SingleCostReceive(Request request)
        {
            return Claim(request, "event/get_cost_reward_list", "single_cost_activity_data");
        }
    }
}
