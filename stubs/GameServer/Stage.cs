// Stand-in of the game server's main stage actions (not rebuilt): player/enter_stage takes the stage's AP
// (stage_data.ap_cost) from "player/me" once the stage is open to the player (it stands in "player/stage", or for an
// event stage in "player/event_stage", a character stage in "player/unit_stage") and
// answers APIClass.Player_Enter_Stage: the drops the stage gives (stage_drop_data of its stage_drop_key_array) and
// the chosen supporter's unit (from "player/stage_support"). player/stage_victory ends the entered stage won: marks it
// finished in "player/stage" with its stars (evaluate) and best score, opens its next_stage, counts a character stage's
// fight (UnitStage.Won), pays the stage's gold and exp (levels and their AP from user_level_data: Wallet.GiveExp) into
// "player/me" and its drops into "player/item", and answers
// APIClass.Player_Stage_Victory. player/stage_sweep sweeps a stage cleared with three stars: takes its AP, pays it
// as a victory does and counts the sweep in "player/stage", answering APIClass.Player_Stage_Sweep.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Stage
    {
        // The stage the player entered last (player/enter_stage), ended by player/stage_victory.
        const string ENTERED_STAGE = "stage/entered";

        // body: stage_id, party_num, support_uid.
        [Action("player/enter_stage")]
        static object EnterStage(Request request)
        {
            Player player = request.NeedPlayer();
            string stageId = request.Get("stage_id");
            JToken stage = Server.ReadData(Path.Combine("Master", "stage_data.json"))[stageId];
            if (stage == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no stage " + stageId);
            JToken area = player.State["player/stage"]["stage_data"][(string)stage["type"]] ?? player.State["player/event_stage"]["stage_data"][(string)stage["type"]] ?? UnitStage.Area(player, (string)stage["type"]);
            if (area == null || area["stage"][stageId] == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "stage " + stageId + " is not open");
            UnitStage.Left(player, (string)stage["type"]);
            JObject user = player.UserData;
            int apCost = (int)stage["ap_cost"];
            if ((int)user["ap"] < apCost)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not enough ap");
            user["ap"] = (int)user["ap"] - apCost;
            player.State[ENTERED_STAGE] = stageId;

            JArray loot = new JArray();
            JToken drops = Server.ReadData(Path.Combine("Master", "stage_drop_data.json"));
            foreach (JToken key in stage["stage_drop_key_array"])
            {
                foreach (JToken drop in drops[(string)key]["drop_list"])
                {
                    JObject item = new JObject();
                    item["reward_type"] = drop["type"];
                    item["reward_id"] = drop["item_id"];
                    item["quantity"] = drop["count"];
                    loot.Add(item);
                }
            }

            JObject answer = new JObject();
            answer["stage_loot"] = loot;
            JToken support = player.State["player/stage_support"]["support_data"][request.Get("support_uid") ?? ""];
            if (support != null)
            {
                JObject unit = new JObject();
                unit["unit_id"] = support["leader_unit"];
                unit["lv"] = support["unit_lv"];
                unit["power"] = support["unit_power"];
                unit["quality_lv"] = support["unit_quality_lv"];
                unit["star_lv"] = support["unit_star_lv"];
                answer["support_unit_data"] = unit;
            }
            return answer;
        }

        // body: evaluate (the three stars, 1 = reached), score.
        [Action("player/stage_victory")]
        static object StageVictory(Request request)
        {
            Player player = request.NeedPlayer();
            JToken entered;
            if (!player.State.TryGetValue(ENTERED_STAGE, out entered) || entered.Type != JTokenType.String)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no stage entered");
            string stageId = (string)entered;
            player.State.Remove(ENTERED_STAGE);
            JToken stage = Server.ReadData(Path.Combine("Master", "stage_data.json"))[stageId];
            JObject area = (JObject)(player.State["player/stage"]["stage_data"][(string)stage["type"]] ?? player.State["player/event_stage"]["stage_data"][(string)stage["type"]] ?? UnitStage.Area(player, (string)stage["type"]))["stage"];

            JArray evaluate = (JArray)request.Body["evaluate"];
            int score = (int)request.Body["score"];
            JObject cleared = (JObject)area[stageId];
            cleared["is_finished"] = true;
            JArray stars = (JArray)cleared["evaluate"];
            for (int i = 0; i < stars.Count && i < evaluate.Count; i++)
            {
                if ((int)evaluate[i] > (int)stars[i])
                    stars[i] = evaluate[i];
            }
            if (score > (int)cleared["max_score"])
                cleared["max_score"] = score;
            foreach (JToken next in stage["next_stage"])
            {
                if (area[(string)next] == null)
                {
                    area[(string)next] = JObject.Parse("{\"is_finished\": false, \"evaluate\": [0, 0, 0], \"max_score\": 0, \"sss_reward\": false, \"sweep_count\": 0, \"charge_sweep_count\": 0}");
                }
            }

            UnitStage.Won(player, (string)stage["type"]);
            Pay(player, stage);

            JObject answer = new JObject();
            answer["shop_mystic_is_active"] = false;
            return answer;
        }

        // body: stage_id, count. Sweeps a stage cleared with three stars count times: each time takes its AP, pays
        // its gold, exp and drops (as a victory does) and counts the sweep; answers APIClass.Player_Stage_Sweep, one
        // loot list a sweep (gold as reward_type 3 "1", exp as 4, the drops by their type as player/enter_stage gives them).
        [Action("player/stage_sweep")]
        static object StageSweep(Request request)
        {
            Player player = request.NeedPlayer();
            string stageId = request.Get("stage_id");
            int count = (int)request.Body["count"];
            JToken stage = Server.ReadData(Path.Combine("Master", "stage_data.json"))[stageId];
            if (stage == null || count < 1)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no stage " + stageId);
            JToken cleared = (player.State["player/stage"]["stage_data"][(string)stage["type"]] ?? UnitStage.Area(player, (string)stage["type"]))?["stage"]?[stageId];
            if (cleared == null || !(bool)cleared["is_finished"] || ((JArray)cleared["evaluate"]).Any(star => (int)star == 0))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "stage " + stageId + " is not cleared with three stars");
            UnitStage.Swept(player, (string)stage["type"], cleared);
            JObject user = player.UserData;
            int apCost = (int)stage["ap_cost"] * count;
            if ((int)user["ap"] < apCost)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not enough ap");
            user["ap"] = (int)user["ap"] - apCost;

            JArray loots = new JArray();
            JToken drops = Server.ReadData(Path.Combine("Master", "stage_drop_data.json"));
            for (int i = 0; i < count; i++)
            {
                Pay(player, stage);
                JArray loot = new JArray();
                loot.Add(JObject.FromObject(new { reward_type = 3, reward_id = "1", quantity = (int)stage["gold"] }));
                loot.Add(JObject.FromObject(new { reward_type = 4, reward_id = "", quantity = (int)stage["exp"] }));
                foreach (JToken key in stage["stage_drop_key_array"])
                {
                    foreach (JToken drop in drops[(string)key]["drop_list"])
                        loot.Add(JObject.FromObject(new { reward_type = (int)drop["type"], reward_id = (string)drop["item_id"], quantity = (int)drop["count"] }));
                }
                loots.Add(loot);
            }
            cleared["sweep_count"] = (int)cleared["sweep_count"] + count;

            JObject answer = new JObject();
            answer["stage_loot"] = loots;
            answer["shop_mystic_is_active"] = false;
            return answer;
        }

        // Pays a won or swept stage: its gold and exp (levels from user_level_data, Wallet.GiveExp) into "player/me", its drops
        // (stage_drop_data of its stage_drop_key_array) into "player/item".
        static void Pay(Player player, JToken stage)
        {
            JObject user = player.UserData;
            user["gold"] = (long)user["gold"] + (int)stage["gold"];
            Wallet.GiveExp(player, (int)stage["exp"]);

            JObject items = (JObject)player.State["player/item"]["item_data"];
            JToken drops = Server.ReadData(Path.Combine("Master", "stage_drop_data.json"));
            foreach (JToken key in stage["stage_drop_key_array"])
            {
                foreach (JToken drop in drops[(string)key]["drop_list"])
                {
                    string itemId = (string)drop["item_id"];
                    items[itemId] = (items[itemId] == null ? 0 : (int)items[itemId]) + (int)drop["count"];
                }
            }
        }
    }
}
