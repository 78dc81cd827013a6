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
// The elite line (area_data group 2, kept under "player/stage" stage_data "2"): an area whose conditions' area_clear
// areas are cleared opens its first stage (the elite chapter 1 once chapter 1 is); an elite stage is won or swept
// MAX_ELITE_FIGHTS times a UTC day (sweep_count), and player/stage_charge_sweep_count gives those fights back for quartz
// (charge_sweep_count), as many times a day as the VIP's max_buy_elite_stage_count ("player/vip_status").
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Stage
    {
        // The stage the player entered last (player/enter_stage), ended by player/stage_victory.
        const string ENTERED_STAGE = "stage/entered";
        const string NEW_STAGE = "{\"is_finished\": false, \"evaluate\": [0, 0, 0], \"max_score\": 0, \"sss_reward\": false, \"sweep_count\": 0, \"charge_sweep_count\": 0}";
        // The elite stages: their area type (ENUM.AreaType.Elite), fights a day (CONST.MAX_ELITE_STAGE_SWEEP_COUNT), the
        // price of giving them back (as Popup_EnterStageConfirm shows it) and the day they count.
        const string ELITE = "2";
        const int MAX_ELITE_FIGHTS = 3;
        const int CHARGE_COST = 30, CHARGE_ADD_COST = 5;
        const string ELITE_DAY = "stage/elite_day";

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
            EliteFights(player, stage, area["stage"][stageId], 1);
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
                    area[(string)next] = JObject.Parse(NEW_STAGE);
                }
            }
            if ((string)stage["type"] == ELITE)
                cleared["sweep_count"] = (int)cleared["sweep_count"] + 1;
            OpenAreas(player);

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
            EliteFights(player, stage, cleared, count);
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

        // body: stage_id. Gives an elite stage's fights of the day back for 30 quartz, 5 more for each charge before;
        // refused while fights are left or past the VIP's max_buy_elite_stage_count. Answers
        // APIClass.Player_Stage_Charge_Sweep_Count.
        [Action("player/stage_charge_sweep_count")]
        static object StageChargeSweepCount(Request request)
        {
            Player player = request.NeedPlayer();
            EliteDay(player);
            string stageId = request.Get("stage_id");
            JToken kept = player.State["player/stage"]["stage_data"][ELITE]?["stage"]?[stageId];
            if (kept == null || (int)kept["sweep_count"] < MAX_ELITE_FIGHTS)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "elite stage " + stageId + " has fights left");
            int charges = (int)kept["charge_sweep_count"];
            if (charges >= (int)player.State["player/vip_status"]["vip_status"]["max_buy_elite_stage_count"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "015000066");
            Wallet.SpendQuartz(player, CHARGE_COST + CHARGE_ADD_COST * charges);
            kept["sweep_count"] = 0;
            kept["charge_sweep_count"] = charges + 1;

            JObject answer = new JObject();
            answer["sweep_count"] = kept["sweep_count"];
            answer["charge_sweep_count"] = kept["charge_sweep_count"];
            return answer;
        }

        // The elite stages' fights and charges, begun anew each UTC day.
        public static void EliteDay(Player player)
        {
            string day = DateTime.UtcNow.ToString("yyyy-MM-dd");
            JToken kept;
            if (player.State.TryGetValue(ELITE_DAY, out kept) && (string)kept == day)
                return;
            player.State[ELITE_DAY] = day;
            foreach (JProperty stage in player.State["player/stage"]["stage_data"][ELITE]?["stage"]?.Children<JProperty>() ?? Enumerable.Empty<JProperty>())
            {
                stage.Value["sweep_count"] = 0;
                stage.Value["charge_sweep_count"] = 0;
            }
        }

        // An elite stage won or swept count more times today: refused past its fights (015000067 while a charge is left,
        // else 015000066, the texts the client shows).
        static void EliteFights(Player player, JToken stage, JToken kept, int count)
        {
            if ((string)stage["type"] != ELITE)
                return;
            EliteDay(player);
            if ((int)kept["sweep_count"] + count > MAX_ELITE_FIGHTS)
                throw new ApiError(Server.STATUS_SERVER_ERROR, (int)kept["charge_sweep_count"] < (int)player.State["player/vip_status"]["vip_status"]["max_buy_elite_stage_count"] ? "015000067" : "015000066");
        }

        // Opens the first stage of each area whose conditions' area_clear areas have all their stages finished, under
        // its stage type in "player/stage".
        static void OpenAreas(Player player)
        {
            JObject stageData = (JObject)player.State["player/stage"]["stage_data"];
            JToken areas = Server.ReadData(Path.Combine("Master", "area_data.json"))["area"];
            JToken stages = Server.ReadData(Path.Combine("Master", "stage_data.json"));
            foreach (JProperty area in areas.Children<JProperty>().Where(a => a.Value["conditions"]["area_clear"] != null))
            {
                if (!area.Value["conditions"]["area_clear"].All(cleared => areas[(string)cleared]["stages"].Children<JProperty>()
                        .All(s => stageData.Properties().Any(type => (bool?)type.Value["stage"][s.Name]?["is_finished"] == true))))
                    continue;
                foreach (JProperty first in area.Value["stages"].Children<JProperty>().Where(s => (int)s.Value["sequence"] == 1))
                {
                    string type = (string)stages[first.Name]["type"];
                    if (stageData[type] == null)
                        stageData[type] = new JObject(new JProperty("stage", new JObject()));
                    if (stageData[type]["stage"][first.Name] == null)
                        stageData[type]["stage"][first.Name] = JObject.Parse(NEW_STAGE);
                }
            }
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
