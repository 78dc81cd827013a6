// Stand-in of the game server's guardian one-key level-up (not rebuilt): player/guardian_one_key_lv_up raises one unlocked
// guardian as many levels as the player's gold and "glv_improver_1".."3" items pay for, up to guardian_level_max,
// each level costing its cost_gold and material_1..3 of master guardian_lv_data.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GuardianOneKey
    {
        const int MATERIAL_COUNT = 3;

        static JObject MasterTable(string name)
        {
            return (JObject)Server.ReadData(Path.Combine("Master", name + ".json"));
        }

        // body: guardian_id. Answers APIClass.Player_Guardian_One_Key_Lv_Up; the guardian's level, the gold and the items are kept.
        [Action("player/guardian_one_key_lv_up")]
        static object OneKeyLvUp(Request request)
        {
            Player player = request.NeedPlayer();
            string guardianId = request.Get("guardian_id");
            JObject guardian = (JObject)player.State["player/guardian"]["guardian_data"][guardianId];
            if (guardian == null || (int)guardian["guardian_unlock"] != 1)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unlocked guardian " + guardianId);

            int maxLv = (int)MasterTable("game_settings_table_data")["guardian_level_max"];
            JObject lvData = MasterTable("guardian_lv_data");
            JObject user = player.UserData;
            JObject items = (JObject)player.State["player/item"]["item_data"];

            int gold = (int)user["gold"];
            int[] owned = new int[MATERIAL_COUNT + 1];
            for (int i = 1; i <= MATERIAL_COUNT; i++)
                owned[i] = (int?)items["glv_improver_" + i] ?? 0;

            int lv = (int)guardian["guardian_lv"];
            while (lv < maxLv)
            {
                JObject cost = (JObject)lvData[(lv + 1).ToString()];
                if (cost == null || gold < (int)cost["cost_gold"])
                    break;
                bool enough = true;
                for (int i = 1; i <= MATERIAL_COUNT; i++)
                {
                    if (owned[i] < (int)cost["material_" + i])
                        enough = false;
                }
                if (!enough)
                    break;
                gold -= (int)cost["cost_gold"];
                for (int i = 1; i <= MATERIAL_COUNT; i++)
                    owned[i] -= (int)cost["material_" + i];
                lv++;
            }
            if (lv == (int)guardian["guardian_lv"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "guardian " + guardianId + " cannot level up");

            user["gold"] = gold;
            for (int i = 1; i <= MATERIAL_COUNT; i++)
            {
                string itemId = "glv_improver_" + i;
                if (owned[i] > 0)
                    items[itemId] = owned[i];
                else
                    items.Remove(itemId);
            }
            guardian["guardian_lv"] = lv;

            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            JObject answer = new JObject();
            answer["final_guardian_lv"] = lv;
            answer["power_after"] = units.Properties().Sum(p => (int?)p.Value["power"] ?? 0);
            return answer;
        }
    }
}
