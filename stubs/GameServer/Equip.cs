// Stand-in of the game server's equipment actions (not rebuilt): player/equip_strengthen raises the levels of a
// unit's equipment (its equip_info[slot][0] in "player/unit") and takes the gold that equip_level_data asks for each
// level (the weapon, slot 0, the full gold_cost; the other slots half of it) from the player's gold.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Equip
    {
        // body: strengthen_list ({"<unit id>": [levels to add to slot 0, 1, 2, 3]}).
        [Action("player/equip_strengthen")]
        static object Strengthen(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = request.Body["strengthen_list"] as JObject;
            if (list == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "strengthen_list is needed");
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            JObject levels = (JObject)Server.ReadData(Path.Combine("Master", "equip_level_data.json"));

            int cost = 0;
            foreach (JProperty unit in list.Properties())
            {
                if (units[unit.Name] == null)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unit.Name);
                JArray equips = (JArray)units[unit.Name]["equip_info"];
                JArray adds = (JArray)unit.Value;
                for (int slot = 0; slot < adds.Count; slot++)
                {
                    int level = (int)equips[slot][0];
                    for (int lv = level + 1; lv <= level + (int)adds[slot]; lv++)
                    {
                        JToken data = levels[lv.ToString()];
                        if (data == null)
                            throw new ApiError(Server.STATUS_SERVER_ERROR, "no equipment level " + lv);
                        cost += slot == 0 ? (int)data["gold_cost"] : (int)((int)data["gold_cost"] * 0.5f);
                    }
                }
            }
            Wallet.NeedGold(player, cost);

            player.UserData["gold"] = (int)player.UserData["gold"] - cost;
            foreach (JProperty unit in list.Properties())
            {
                JArray equips = (JArray)units[unit.Name]["equip_info"];
                JArray adds = (JArray)unit.Value;
                for (int slot = 0; slot < adds.Count; slot++)
                    equips[slot][0] = (int)equips[slot][0] + (int)adds[slot];
            }
            return new JObject();
        }
    }
}
