// Stand-in of the game server's buy actions (not rebuilt): gold and AP bought with quartz. The day's buys are counted
// per player (kept in State["buy/today"], begun anew each UTC day); the VIP level's gold_buy_count / ap_buy_count of
// master vip_data bound them. Gold: the day's first buy is free (money_charge_data "0"), the n-th paid buy costs and
// gives money_charge_data "n". AP: the n-th buy costs energy_charge_data "n" and gives ap_per_buy of
// Data/Settings/buy.json. Quartz is spent free before paid.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Buy
    {
        static JToken Master(string table)
        {
            return Server.ReadData(Path.Combine("Master", table + ".json"));
        }

        static JObject VipData(Player player)
        {
            return (JObject)Master("vip_data")[player.UserData["vip_level"].ToString()];
        }

        // The player's buys of today: {"day", "gold", "ap", "first_buy_free"}.
        static JObject Today(Player player)
        {
            string day = DateTime.UtcNow.ToString("yyyy-MM-dd");
            JToken today;
            if (!player.State.TryGetValue("buy/today", out today) || (string)today["day"] != day)
            {
                today = new JObject();
                today["day"] = day;
                today["gold"] = 0;
                today["ap"] = 0;
                today["first_buy_free"] = 1;
                player.State["buy/today"] = today;
            }
            return (JObject)today;
        }

        // Answers APIClass.Player_Query_Buy_Gold.
        [Action("player/query_buy_gold")]
        static object QueryBuyGold(Request request)
        {
            Player player = request.NeedPlayer();
            JObject today = Today(player);
            JObject count = new JObject();
            count["vip_level"] = player.UserData["vip_level"].ToString();
            count["buy_gold_count"] = today["gold"];
            count["first_buy_free"] = today["first_buy_free"];
            JObject answer = new JObject();
            answer["buy_gold_count"] = count;
            return answer;
        }

        // body: quantity. The day's free buy when it is left (quantity 1), else quantity paid buys. Answers
        // APIClass.Player_Buy_Gold: the gold given ("cost", as the client shows it).
        [Action("player/buy_gold")]
        static object BuyGold(Request request)
        {
            Player player = request.NeedPlayer();
            int quantity = int.Parse(request.Get("quantity"));
            JObject today = Today(player);
            JToken charge = Master("money_charge_data");
            int gold = 0;
            if ((int)today["first_buy_free"] == 1 && quantity == 1)
            {
                gold = (int)charge["0"]["money"];
                today["first_buy_free"] = 0;
            }
            else
            {
                int bought = (int)today["gold"];
                if (quantity < 1 || bought + quantity > (int)VipData(player)["gold_buy_count"])
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "no gold buys left today");
                int cost = 0;
                for (int i = bought + 1; i <= bought + quantity; i++)
                {
                    cost += (int)charge[i.ToString()]["cost_dia"];
                    gold += (int)charge[i.ToString()]["money"];
                }
                Wallet.SpendQuartz(player, cost);
                today["gold"] = bought + quantity;
            }
            player.UserData["gold"] = (int)player.UserData["gold"] + gold;

            JObject buy = new JObject();
            buy["CriticalStrike2"] = 0;
            buy["CriticalStrike3"] = 0;
            buy["cost"] = gold;
            JObject answer = new JObject();
            answer["buy_gold"] = buy;
            return answer;
        }

        // Answers APIClass.Player_Query_Buy_Ap.
        [Action("player/query_buy_ap")]
        static object QueryBuyAp(Request request)
        {
            Player player = request.NeedPlayer();
            JObject count = new JObject();
            count["vip_level"] = (int)player.UserData["vip_level"];
            count["buy_ap_count"] = Today(player)["ap"];
            JObject answer = new JObject();
            answer["buy_ap_count"] = count;
            return answer;
        }

        // One AP buy. Answers APIClass.Player_Buy_Ap (empty).
        [Action("player/buy_ap")]
        static object BuyAp(Request request)
        {
            Player player = request.NeedPlayer();
            JObject today = Today(player);
            int bought = (int)today["ap"];
            if (bought + 1 > (int)VipData(player)["ap_buy_count"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no AP buys left today");
            Wallet.SpendQuartz(player, (int)Master("energy_charge_data")[(bought + 1).ToString()]);
            today["ap"] = bought + 1;
            player.UserData["ap"] = (int)player.UserData["ap"] + (int)Server.ReadData(Path.Combine("Settings", "buy.json"))["ap_per_buy"];
            return new JObject();
        }
    }
}
