// Stand-in of the game server's main stage actions (not rebuilt): player/enter_stage takes the stage's AP
// (stage_data.ap_cost) from "player/me" once the stage is open to the player (it stands in "player/stage") and
// answers APIClass.Player_Enter_Stage: the drops the stage gives (stage_drop_data of its stage_drop_key_array) and
// the chosen supporter's unit (from "player/stage_support").
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Stage
    {
        // body: stage_id, party_num, support_uid.
        [Action("player/enter_stage")]
        static object EnterStage(Request request)
        {
            Player player = request.NeedPlayer();
            string stageId = request.Get("stage_id");
            JToken stage = Server.ReadData(Path.Combine("Master", "stage_data.json"))[stageId];
            if (stage == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no stage " + stageId);
            JToken area = player.State["player/stage"]["stage_data"][(string)stage["type"]];
            if (area == null || area["stage"][stageId] == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "stage " + stageId + " is not open");
            JObject user = player.UserData;
            int apCost = (int)stage["ap_cost"];
            if ((int)user["ap"] < apCost)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not enough ap");
            user["ap"] = (int)user["ap"] - apCost;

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
    }
}
