// Stand-in of the game server's equipment quality-up (not rebuilt): player/equip_quality_up raises the quality of the
// unit's equipment flagged in quality_up_list (its equip_info[slot][1] in "player/unit") by one, up to
// game_settings_table equip_quality_max, once the unit's level reaches equip_quality_data max_lv of the new quality,
// and takes that quality's gold_consumpt from the player's gold and its materials from the player's items.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EquipQuality
    {
        // body: unit_id, quality_up_list ([1 or 0 for slot 0, 1, 2, 3]).
        [Action("player/equip_quality_up")]
        static object QualityUp(Request request)
        {
            Player player = request.NeedPlayer();
            string unitId = (string)request.Body["unit_id"];
            JArray list = request.Body["quality_up_list"] as JArray;
            JToken unit = player.State["player/unit"]["unit_data"][unitId ?? string.Empty];
            if (unit == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unitId);
            if (list == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "quality_up_list is needed");

            JObject qualities = (JObject)Server.ReadData(Path.Combine("Master", "equip_quality_data.json"));
            JObject settings = (JObject)Server.ReadData(Path.Combine("Master", "game_settings_table_data.json"));
            JArray equips = (JArray)unit["equip_info"];

            int gold = 0;
            JObject cost = new JObject();
            for (int slot = 0; slot < list.Count && slot < 4; slot++)
            {
                if ((int)list[slot] == 0)
                    continue;
                int quality = (int)equips[slot][1];
                if (quality >= (int)settings["equip_quality_max"])
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "the equipment's quality is at its max");
                JToken data = qualities[(quality + 1).ToString()];
                if ((int)unit["lv"] < (int)data["max_lv"])
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "the unit's level is under " + data["max_lv"]);
                gold += (int)data["gold_consumpt"];
                foreach (JProperty material in ((JObject)data["materials"]).Properties())
                    cost[material.Name] = ((int?)cost[material.Name] ?? 0) + (int)material.Value;
            }
            Wallet.NeedGold(player, gold);
            Wallet.TakeItems(player, cost);
            player.UserData["gold"] = (int)player.UserData["gold"] - gold;
            for (int slot = 0; slot < list.Count && slot < 4; slot++)
            {
                if ((int)list[slot] != 0)
                    equips[slot][1] = (int)equips[slot][1] + 1;
            }
            return new JObject();
        }
    }
}
