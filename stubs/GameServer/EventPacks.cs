// Stand-in of the game server's event packs and level gifts (not rebuilt): the daily top-up run
// (event/continuous_trade_receive), the first top-up rewards (event/first_transaction_receive), both claimable only once
// a top-up is paid, which only the platform's billing does (never here: they stay at 2, go to the top-up page); the
// growth fund (event/check_activity_vip_iap buys it once for its sum_payable quartz at its VIP level; then
// event/get_activity_vip_lv_list opens each level the player has reached, claimed with event/activity_vip_lv_receive)
// and the level gifts (event/get_activity_lv_list: 1 once the level is reached, else 4; event/activity_lv_receive).
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventPacks
    {
        const int CLAIMABLE = 1;
        const int NOT_YET = 2;
        const int RECEIVED = 3;
        const int LEVEL_NOT_REACHED = 4;
        const string FUND_LIST = "event/get_activity_vip_lv_list";
        const string LEVEL_LIST = "event/get_activity_lv_list";

        // A claimable row claimed: marked received, its rewards given.
        static object Claim(Player player, JToken row, string what)
        {
            if ((int)row["receiving_status"] != CLAIMABLE)
                throw new ApiError(Server.STATUS_SERVER_ERROR, what + " cannot be claimed");
            row["receiving_status"] = RECEIVED;
            return EventBoard.ReceiveList(EventBoard.Give(player, row["reward_list"], 1));
        }

        // body: activity_id, amount (the grade), id (the day). Answers APIClass.Event_Continuous_Trade_Receive.
        [Action("event/continuous_trade_receive")]
        static object ContinuousTradeReceive(Request request)
        {
            Player player = request.NeedPlayer();
            JToken grade = EventBoard.Row(EventBoard.List(player, "event/get_continuous_trade_list")["list"], request.Get("amount"));
            return Claim(player, EventBoard.Row(grade["day"], request.Get("id")), "day " + request.Get("id"));
        }

        // body: activity_id, aid. Answers APIClass.Event_First_Transaction_Receive.
        [Action("event/first_transaction_receive")]
        static object FirstTransactionReceive(Request request)
        {
            Player player = request.NeedPlayer();
            JToken tier = EventBoard.Row(EventBoard.List(player, "event/first_reward_list")["first_activity_data"], request.Get("aid"));
            return Claim(player, tier, "first top-up " + request.Get("aid"));
        }

        static int Level(Player player)
        {
            return (int)player.UserData["level"];
        }

        // body: activity_id. Answers APIClass.Event_Get_Activity_Vip_Lv_List.
        [Action("event/get_activity_vip_lv_list")]
        static object FundList(Request request)
        {
            Player player = request.NeedPlayer();
            JObject fund = EventBoard.List(player, FUND_LIST);
            if ((bool)fund["is_opened"])
            {
                foreach (JProperty row in ((JObject)fund["list"]).Properties())
                {
                    if ((int)row.Value["receiving_status"] == NOT_YET && Level(player) >= (int)row.Value["lv"])
                        row.Value["receiving_status"] = CLAIMABLE;
                }
            }
            return fund;
        }

        // body: activity_id. The fund bought for its sum_payable quartz; answers nothing more.
        [Action("event/check_activity_vip_iap")]
        static object FundBuy(Request request)
        {
            Player player = request.NeedPlayer();
            JObject fund = EventBoard.List(player, FUND_LIST);
            if ((bool)fund["is_opened"] || (int)player.UserData["vip_level"] < (int)fund["viplv"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the fund cannot be bought");
            Wallet.SpendQuartz(player, (int)fund["sum_payable"]);
            fund["is_opened"] = true;
            FundList(request);
            return new JObject();
        }

        // body: activity_id, id. Answers APIClass.Event_Activity_Vip_Lv_Receive.
        [Action("event/activity_vip_lv_receive")]
        static object FundReceive(Request request)
        {
            Player player = request.NeedPlayer();
            JObject fund = (JObject)FundList(request);
            return Claim(player, EventBoard.Row(fund["list"], request.Get("id")), "fund level " + request.Get("id"));
        }

        // body: activity_id. Answers APIClass.Event_Get_Activity_Lv_List.
        [Action("event/get_activity_lv_list")]
        static object LevelList(Request request)
        {
            Player player = request.NeedPlayer();
            JObject gifts = EventBoard.List(player, LEVEL_LIST);
            foreach (JProperty row in ((JObject)gifts["list"]).Properties())
            {
                if ((int)row.Value["receiving_status"] != RECEIVED)
                    row.Value["receiving_status"] = Level(player) >= (int)row.Value["lv"] ? CLAIMABLE : LEVEL_NOT_REACHED;
            }
            return gifts;
        }

        // body: activity_id, id. Answers APIClass.Event_Activity_Lv_Receive.
        [Action("event/activity_lv_receive")]
        static object LevelReceive(Request request)
        {
            Player player = request.NeedPlayer();
            JObject gifts = (JObject)LevelList(request);
            return Claim(player, EventBoard.Row(gifts["list"], request.Get("id")), "level gift " + request.Get("id"));
        }
    }
}
