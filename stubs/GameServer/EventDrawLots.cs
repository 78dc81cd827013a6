// Stand-in of the game server's draw-lots board (not rebuilt): event/activity_draw_get_sign fills the bottle of
// Data/Player/event/get_activity_draw_list.json with a sign's lots (its "lots", each receiving_status 1): the first
// sign is free (type 1), a reset (type 2) takes a free reset, the "event_sign_reset" item or reset_point of
// draw_point_type. event/activity_draw_start_draw draws one lot left at random for draw_point (given through Wallet;
// the grand prize, type 5, sets draw_status 3; the last lot drawn, 4), and event/activity_draw_receive pays a box of
// stage_reward once the draws reach its finish_values. The pool list is Data/Player/event/activity_draw_pool_list.json.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventDrawLots
    {
        const string LOTS = "event/get_activity_draw_list";
        const string RESET_ITEM = "event_sign_reset";
        const int GRAND_PRIZE = 5;
        static readonly Random s_Random = new Random();

        // body: activity_id, type (1 a new sign, 2 a reset), is_free (1 free, 2 the item, 3 paid). Answers
        // APIClass.Event_Activity_Draw_Get_Sign.
        [Action("event/activity_draw_get_sign")]
        static object GetSign(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = EventBoard.List(player, LOTS);
            int status = (int)data["draw_status"];
            if (request.Get("type") == "1")
            {
                if (status != 0 && status != 4)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "the bottle is not empty");
            }
            else
            {
                if (status != 2 && status != 3)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "the bottle cannot be reset now");
                string isFree = request.Get("is_free");
                if (isFree == "1" && (int)data["free_reset_count"] > 0)
                    data["free_reset_count"] = (int)data["free_reset_count"] - 1;
                else if (isFree == "2")
                    SpendResetItem(player);
                else if (isFree == "3")
                    Wallet.Pay(player, (int)data["draw_point_type"], (int)data["reset_point"]);
                else
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "no free reset left");
                data["reset_count"] = (int)data["reset_count"] + 1;
            }
            data["reward_list"] = data["lots"].DeepClone();
            data["draw_status"] = 1;

            JObject answer = (JObject)data.DeepClone();
            answer.Remove("lots");
            answer["reset_point_type"] = data["draw_point_type"];
            answer["next_point"] = data["reset_point"];
            return answer;
        }

        static void SpendResetItem(Player player)
        {
            JObject items = (JObject)player.State["player/item"]["item_data"];
            Wallet.NeedItem(player, RESET_ITEM, 1);
            items[RESET_ITEM] = (int)items[RESET_ITEM] - 1;
        }

        // body: activity_id, is_free. Answers APIClass.Event_Activity_Draw_Start_Draw.
        [Action("event/activity_draw_start_draw")]
        static object StartDraw(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = EventBoard.List(player, LOTS);
            JToken[] left = ((JObject)data["reward_list"]).Properties().Select(p => p.Value).Where(l => (int)l["receiving_status"] == 1).ToArray();
            if (((int)data["draw_status"] != 1 && (int)data["draw_status"] != 2 && (int)data["draw_status"] != 3) || left.Length == 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no lot to draw");
            if (request.Get("is_free") == "true" && (int)data["free_draw_count"] > 0)
                data["free_draw_count"] = (int)data["free_draw_count"] - 1;
            else
                Wallet.Pay(player, (int)data["draw_point_type"], (int)data["draw_point"]);

            JToken lot = left[s_Random.Next(left.Length)];
            lot["receiving_status"] = 3;
            data["total_draw_count"] = (int)data["total_draw_count"] + 1;
            if (left.Length == 1)
                data["draw_status"] = 4;
            else if ((int)lot["type"] == GRAND_PRIZE || (int)data["draw_status"] == 3)
                data["draw_status"] = 3;
            else
                data["draw_status"] = 2;
            foreach (JProperty box in ((JObject)data["stage_reward"]).Properties())
            {
                if ((int)box.Value["receiving_status"] == 2 && (int)data["total_draw_count"] >= (int)box.Value["finish_values"])
                    box.Value["receiving_status"] = 1;
            }

            JObject answer = new JObject();
            answer["draw_type"] = lot["type"];
            answer["draw_point_type"] = data["draw_point_type"];
            answer["next_point"] = data["draw_point"];
            answer["receive_list"] = EventBoard.Give(player, lot["reward_list"], 1);
            return answer;
        }

        // body: activity_id, id (a key of stage_reward). Answers APIClass.Event_Activity_Draw_Receive.
        [Action("event/activity_draw_receive")]
        static object BoxReceive(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = EventBoard.List(player, LOTS);
            JToken box = EventBoard.Row(data["stage_reward"], request.Get("id"));
            if ((int)box["receiving_status"] == 3 || (int)data["total_draw_count"] < (int)box["finish_values"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "box " + request.Get("id") + " cannot be claimed");
            box["receiving_status"] = 3;
            return EventBoard.ReceiveList(EventBoard.Give(player, box["reward_list"], 1));
        }
    }
}
