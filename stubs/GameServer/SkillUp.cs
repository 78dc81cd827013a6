// Stand-in of the game server's skill level-up (not rebuilt): player/unit_skill_up raises a unit's skill levels (its
// skill_info[i] in "player/unit"), one skill point a level, and takes the gold that skill_level_data asks for the new
// level (gold_cost_sk<i>, scaled by the unit's talent / 10, rounded up, as the forging screen shows it).
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SkillUp
    {
        // body: skill_up_list ({"<unit id>": [levels to add to skill 0, 1, ...]}).
        [Action("player/unit_skill_up")]
        static object UnitSkillUp(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = request.Body["skill_up_list"] as JObject;
            if (list == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "skill_up_list is needed");
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            JObject levels = (JObject)Server.ReadData(Path.Combine("Master", "skill_level_data.json"));
            JObject characters = (JObject)Server.ReadData(Path.Combine("Master", "character_data.json"));

            int cost = 0;
            int points = 0;
            foreach (JProperty unit in list.Properties())
            {
                if (units[unit.Name] == null || characters[unit.Name] == null)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unit.Name);
                JArray skills = (JArray)units[unit.Name]["skill_info"];
                JArray adds = (JArray)unit.Value;
                int talent = (int)characters[unit.Name]["talent"];
                for (int i = 0; i < adds.Count && i < skills.Count; i++)
                {
                    int level = (int)skills[i];
                    if ((int)adds[i] > 0 && level == 0)
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "skill " + i + " is locked");
                    if (level + (int)adds[i] > (int)units[unit.Name]["lv"])
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "skill level above the unit's level");
                    for (int lv = level + 1; lv <= level + (int)adds[i]; lv++)
                    {
                        JToken data = levels[lv.ToString()];
                        if (data == null)
                            throw new ApiError(Server.STATUS_SERVER_ERROR, "no skill level " + lv);
                        cost += (int)Math.Ceiling((int)data["gold_cost_sk" + i] * talent / 10f);
                        points++;
                    }
                }
            }
            Wallet.NeedGold(player, cost);
            if ((int)player.UserData["skill_point"] < points)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not enough skill points");

            player.UserData["gold"] = (int)player.UserData["gold"] - cost;
            player.UserData["skill_point"] = (int)player.UserData["skill_point"] - points;
            foreach (JProperty unit in list.Properties())
            {
                JArray skills = (JArray)units[unit.Name]["skill_info"];
                JArray adds = (JArray)unit.Value;
                for (int i = 0; i < adds.Count && i < skills.Count; i++)
                    skills[i] = (int)skills[i] + (int)adds[i];
            }
            return new JObject();
        }
    }
}
