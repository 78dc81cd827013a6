// Stand-in of the game server's flower cards (not rebuilt): event/draw_flowercard turns one face-down card of
// Data/Player/event/get_activity_flowercard_sequence.json for its next_cost (a currency of ENUM.Currency), the card
// landing on one of its card_rewards at random (given through Wallet), and counts the draws; the next card costs 500
// more. event/claim_flowercard_cumulate_reward pays a box of cumulate_reward_status once the draws reach its count.
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventFlowerCard
    {
        const string CARDS = "event/get_activity_flowercard_sequence";
        const int COST_STEP = 500;
        static readonly Random s_Random = new Random();

        // body: activity_id, card_index. Answers APIClass.Event_Draw_Flowercard.
        [Action("event/draw_flowercard")]
        static object Draw(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = EventBoard.List(player, CARDS);
            string card = request.Get("card_index");
            int index;
            if (!int.TryParse(card, out index) || index < 0 || index >= (int)data["card_count"] || data["cards"][card] != null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "card " + card + " cannot be turned");
            Wallet.Pay(player, (int)data["next_cost"]["currency_type"], (int)data["next_cost"]["amount"]);
            JArray rewards = (JArray)data["card_rewards"];
            JToken reward = rewards[s_Random.Next(rewards.Count)];
            data["cards"][card] = reward["card_img"];
            data["draw_count_today"] = (int)data["draw_count_today"] + 1;
            data["draw_count_total"] = (int)data["draw_count_total"] + 1;
            data["next_cost"]["amount"] = (int)data["next_cost"]["amount"] + COST_STEP;

            JObject answer = new JObject();
            answer["card_img"] = reward["card_img"];
            answer["talk_string_id"] = string.Empty;
            answer["next_cost"] = data["next_cost"].DeepClone();
            answer["recieved_reward"] = EventBoard.Give(player, new JArray(reward), 1);
            return answer;
        }

        // body: activity_id, cumulate_count. Answers APIClass.Event_Claim_Flowercard_Cumulate_Reward.
        [Action("event/claim_flowercard_cumulate_reward")]
        static object ClaimBox(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = EventBoard.List(player, CARDS);
            string count = request.Get("cumulate_count");
            JToken box = EventBoard.Row(data["cumulate_reward_status"], count);
            if ((bool)box["is_claimed"] || (int)data["draw_count_total"] < int.Parse(count))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "box " + count + " cannot be claimed");
            box["is_claimed"] = true;
            JObject answer = new JObject();
            answer["recieved_reward"] = EventBoard.Give(player, box["reward_list"], 1);
            return answer;
        }
    }
}
