// Stand-in of the game server's event shop actions (not rebuilt): the time-limited sale (event/shop_sale_receive: a
// pack bought buy_count times for its amount of quartz, up to its limited_count), the bonus shop
// (event/shop_bonus_receive: paid in bonus points, which only top-ups bring) and the spending-points shop
// (event/consumption_points_receive: paid in points, one for each quartz the player spends, QuartzSpent). Each
// counts the pack's buy_count in the player's list (EventBoard) and answers the rewards given as a receive_list.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventShop
    {
        const string SALE_LIST = "event/get_shop_sale_list";
        const string BONUS_LIST = "event/get_shop_bonus_list";
        const string POINTS_LIST = "event/consumption_points_list";

        // Quartz spent anywhere counts as spending points and towards the accumulated-spending rewards.
        public static void QuartzSpent(Player player, int quartz)
        {
            JToken points;
            if (player.State.TryGetValue(POINTS_LIST, out points))
                points["consumption_points_data"]["point_quantity"] = (int)points["consumption_points_data"]["point_quantity"] + quartz;
            EventTotals.QuartzSpent(player, quartz);
        }

        // A pack of a list bought count times: refused past its limited_count; its buy_count raised, its rewards given.
        static JArray Buy(Player player, JToken pack, int count)
        {
            if (count <= 0 || (int)pack["buy_count"] + count > (int)pack["limited_count"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "buy limit reached");
            pack["buy_count"] = (int)pack["buy_count"] + count;
            return EventBoard.Give(player, pack["reward_list"], count);
        }

        // body: activity_id, store_id, buy_count. Answers APIClass.Event_Shop_Sale_Receive.
        [Action("event/shop_sale_receive")]
        static object SaleReceive(Request request)
        {
            Player player = request.NeedPlayer();
            JToken pack = EventBoard.Row(EventBoard.List(player, SALE_LIST)["shop_activity_data"]["activity_reward_list"], request.Get("store_id"));
            int count = int.Parse(request.Get("buy_count"));
            if ((int)pack["buy_count"] + count > (int)pack["limited_count"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "buy limit reached");
            Wallet.SpendQuartz(player, (int)pack["amount"] * count);
            return EventBoard.ReceiveList(Buy(player, pack, count));
        }

        // body: activity_id, store_id, buy_count. Answers APIClass.Event_Shop_Bonus_Receive.
        [Action("event/shop_bonus_receive")]
        static object BonusReceive(Request request)
        {
            Player player = request.NeedPlayer();
            JToken data = EventBoard.List(player, BONUS_LIST)["bonus_activity_data"];
            return EventBoard.ReceiveList(PayPoints(player, data, "bonus_quantity", request));
        }

        // body: activity_id, store_id, buy_count. Answers APIClass.Event_Consumption_Points_Receive.
        [Action("event/consumption_points_receive")]
        static object PointsReceive(Request request)
        {
            Player player = request.NeedPlayer();
            JToken data = EventBoard.List(player, POINTS_LIST)["consumption_points_data"];
            return EventBoard.ReceiveList(PayPoints(player, data, "point_quantity", request));
        }

        // A pack of a points shop bought with the list's points (field).
        static JArray PayPoints(Player player, JToken data, string field, Request request)
        {
            JToken pack = EventBoard.Row(data["activity_reward_list"], request.Get("store_id"));
            int count = int.Parse(request.Get("buy_count"));
            int cost = (int)pack["amount"] * count;
            if ((int)data[field] < cost)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not enough points");
            JArray received = Buy(player, pack, count);
            data[field] = (int)data[field] - cost;
            return received;
        }
    }
}
