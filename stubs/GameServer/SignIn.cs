// Stand-in of the game server's monthly sign-in actions (not rebuilt): a player's sign-in of this month, kept in memory
// (event/get_sign_in_form: today's day, days signed this month, signed today, make-up sign-ins bought), and the sign-in
// itself (event/get_sign_in_reward): the next day's reward of master daily_reward_data -> giftbox_reward_data goes to the
// player's items or gold. Once signed today, a further sign-in is a make-up of a missed day paid in quartz; with no day
// missed it is refused.
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SignIn
    {

        // State["event/get_sign_in_form"]: the answer; State["sign_in"]: the month it counts and the last day signed.
        static JObject Form(Player player)
        {
            DateTime today = DateTime.Now;
            string month = today.ToString("yyyy-MM");
            JToken kept;
            if (!player.State.TryGetValue("sign_in", out kept) || (string)kept["month"] != month)
            {
                JObject data = new JObject();
                data["now_day"] = today.Day;
                data["month_sign_in_count"] = 0;
                data["today_sign_in"] = false;
                data["buy_sign_in_conut"] = 0;
                player.State["event/get_sign_in_form"] = new JObject(new JProperty("daily_reward_data", data));
                kept = new JObject(new JProperty("month", month), new JProperty("signed_on", string.Empty));
                player.State["sign_in"] = kept;
            }
            JObject form = (JObject)player.State["event/get_sign_in_form"]["daily_reward_data"];
            form["now_day"] = today.Day;
            form["today_sign_in"] = (string)kept["signed_on"] == today.ToString("yyyy-MM-dd");
            return form;
        }

        // Answers APIClass.Event_Get_Sign_In_Form.
        [Action("event/get_sign_in_form")]
        static object GetSignInForm(Request request)
        {
            Player player = request.NeedPlayer();
            Form(player);
            return player.State["event/get_sign_in_form"];
        }

        // Answers APIClass.Event_Get_Sign_In_Reward: the reward of the day signed (month_sign_in_count + 1).
        [Action("event/get_sign_in_reward")]
        static object GetSignInReward(Request request)
        {
            Player player = request.NeedPlayer();
            JObject form = Form(player);
            int count = (int)form["month_sign_in_count"];
            if (count >= (int)form["now_day"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "signed in every day up to today");
            string month = DateTime.Now.Month.ToString();
            string rewardId = (string)Server.ReadData("Master/daily_reward_data.json")[month]["day"][(count + 1).ToString()]["reward_id"];
            JToken reward = Server.ReadData("Master/giftbox_reward_data.json")[rewardId]["reward_list"][0];
            int type = (int)reward["type"];
            string id = (string)reward["item_id"];
            int quantity = (int)reward["count"];
            if (type != Wallet.REWARD_ITEM && !(type == Wallet.REWARD_CURRENCY && id == Wallet.GOLD.ToString()))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "reward " + rewardId + " is not kept by this server");
            if ((bool)form["today_sign_in"])
            {
                int bought = (int)form["buy_sign_in_conut"];
                int cost = bought < 1 ? 20 : 20 + (bought - 1) * 10;
                Wallet.SpendQuartz(player, cost);
                form["buy_sign_in_conut"] = bought + 1;
            }
            else
            {
                player.State["sign_in"]["signed_on"] = DateTime.Now.ToString("yyyy-MM-dd");
                form["today_sign_in"] = true;
            }
            form["month_sign_in_count"] = count + 1;

            Wallet.Give(player, type, id, quantity);

            JObject receive = new JObject();
            receive["reward_type"] = type;
            receive["reward_id"] = id;
            receive["quantity"] = quantity;
            receive["reward_lv"] = (int)reward["lv"];
            return new JObject(new JProperty("receive_list", receive));
        }
    }
}
