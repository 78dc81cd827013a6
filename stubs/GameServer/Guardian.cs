// Stand-in of the game server's guardian level-up (not rebuilt): a player's guardians are their copy of
// Data/Player/player/guardian.json (answers "player/guardian"); player/guardian_lv_up raises one unlocked guardian a level,
// paying the next level's cost_gold and material_1..3 ("glv_improver_1".."3" items) of master guardian_lv_data;
// player/guardian_one_key_lv_up raises it as many levels as those pay for.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Guardian
    {
        const int MATERIAL_COUNT = 3;

        static JObject MasterTable(string name)
        {
            return (JObject)Server.ReadData(Path.Combine("Master", name + ".json"));
        }

        // The player's unlocked guardian of the request's guardian_id.
        static JObject UnlockedGuardian(Player player, string guardianId)
        {
            JObject guardian = (JObject)player.State["player/guardian"]["guardian_data"][guardianId];
            if (guardian == null || (int)guardian["guardian_unlock"] != 1)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unlocked guardian " + guardianId);
            return guardian;
        }

        // Raises the guardian one level, paying the next level's cost; false (nothing paid) at the top level or when the
        // player cannot pay it.
        static bool PayLevel(Player player, JObject guardian)
        {
            int nextLv = (int)guardian["guardian_lv"] + 1;
            JObject cost = (JObject)MasterTable("guardian_lv_data")[nextLv.ToString()];
            if (nextLv > (int)MasterTable("game_settings_table_data")["guardian_level_max"] || cost == null)
                return false;
            JObject user = player.UserData;
            JObject items = (JObject)player.State["player/item"]["item_data"];
            if ((int)user["gold"] < (int)cost["cost_gold"])
                return false;
            for (int i = 1; i <= MATERIAL_COUNT; i++)
            {
                if (((int?)items["glv_improver_" + i] ?? 0) < (int)cost["material_" + i])
                    return false;
            }

            user["gold"] = (int)user["gold"] - (int)cost["cost_gold"];
            for (int i = 1; i <= MATERIAL_COUNT; i++)
            {
                string itemId = "glv_improver_" + i;
                int need = (int)cost["material_" + i];
                if (need == 0)
                    continue;
                int left = (int)items[itemId] - need;
                if (left > 0)
                    items[itemId] = left;
                else
                    items.Remove(itemId);
            }
            guardian["guardian_lv"] = nextLv;
            return true;
        }

        static int PowerAfter(Player player)
        {
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            return units.Properties().Sum(p => (int?)p.Value["power"] ?? 0);
        }

        // body: guardian_id. Answers APIClass.Player_Guardian_Lv_Up; the guardian's level, the gold and the items are kept.
        [Action("player/guardian_lv_up")]
        static object LvUp(Request request)
        {
            Player player = request.NeedPlayer();
            string guardianId = request.Get("guardian_id");
            if (!PayLevel(player, UnlockedGuardian(player, guardianId)))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "guardian " + guardianId + " cannot level up");
            JObject answer = new JObject();
            answer["power_after"] = PowerAfter(player);
            return answer;
        }

        // player/guardian_one_key_lv_up: as many levels as the player's gold and items pay for, up to guardian_level_max.
        // body: guardian_id. Answers APIClass.Player_Guardian_One_Key_Lv_Up.
        [Action("player/guardian_one_key_lv_up")]
        static object OneKeyLvUp(Request request)
        {
            Player player = request.NeedPlayer();
            string guardianId = request.Get("guardian_id");
            JObject guardian = UnlockedGuardian(player, guardianId);
            int levels = 0;
            while (PayLevel(player, guardian))
                levels++;
            if (levels == 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "guardian " + guardianId + " cannot level up");
            JObject answer = new JObject();
            answer["final_guardian_lv"] = guardian["guardian_lv"].DeepClone();
            answer["power_after"] = PowerAfter(player);
            return answer;
        }
    }
}
