// Stand-in of the game server's exceed (limit break) actions (not rebuilt), on a unit of "player/unit":
// player/unit_exceed_up raises exceed_lv (up to 10) once favorite_lv reaches the grade's level (20 per grade, 100 from
// grade 5), spending the unit's char_intimacy_data exceed_list materials in the amounts the client shows
// (DataManager.GetItemAmount) and adding the grade's exceed_point (1, 2 from grade 6); player/unit_exceed_skill_up puts
// one point in an exceed_table_data skill whose required skills hold their points; player/unit_exceed_skill_reset
// takes every point back (exceed_info emptied).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Exceed
    {
        const int MAX_LV = 10;
        static readonly int[] ITEM_COUNT = { 10, 6, 10 };
        static readonly int[] NEED_COUNT = { 2, 3, 2 };

        static JObject Unit(Player player, string unitId)
        {
            JObject unit = player.State["player/unit"]["unit_data"][unitId ?? string.Empty] as JObject;
            if (unit == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unitId);
            return unit;
        }

        // body: unit_id, up_value (grades raised).
        [Action("player/unit_exceed_up")]
        static object Up(Request request)
        {
            Player player = request.NeedPlayer();
            string unitId = request.Get("unit_id");
            JObject unit = Unit(player, unitId);
            JArray materials = (JArray)Server.ReadData(Path.Combine(MasterData.FOLDER, "char_intimacy_data.json"))[unitId]["exceed_list"];
            int upValue = (int?)request.Body["up_value"] ?? 0;
            int lv = (int)unit["exceed_lv"];
            int points = 0;
            JObject cost = new JObject();
            for (int n = 0; n < upValue; n++)
            {
                lv++;
                if (lv > MAX_LV)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "exceed at max grade");
                if ((int)unit["favorite_lv"] < Math.Min(20 * lv, 100))
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "favorite_lv too low for exceed grade " + lv);
                for (int i = 0; i < materials.Count; i++)
                    cost[(string)materials[i]] = ((int?)cost[(string)materials[i]] ?? 0) + (int)(ITEM_COUNT[i] * Math.Pow(lv, 2)) / NEED_COUNT[i];
                points += lv > 5 ? 2 : 1;
            }
            Wallet.TakeItems(player, cost);
            unit["exceed_lv"] = lv;
            unit["exceed_point"] = (int)unit["exceed_point"] + points;
            return new JObject();
        }

        // body: unit_id, exceed_id (a skill of the unit's exceed_table_data).
        [Action("player/unit_exceed_skill_up")]
        static object SkillUp(Request request)
        {
            Player player = request.NeedPlayer();
            string unitId = request.Get("unit_id");
            string skillId = request.Get("exceed_id");
            JObject unit = Unit(player, unitId);
            JObject info = (JObject)unit["exceed_info"];
            JToken groups = Server.ReadData(Path.Combine(MasterData.FOLDER, "exceed_table_data.json"))[unitId];
            JObject requires = groups?.Children<JProperty>().SelectMany(g => g.Value.Children<JProperty>()).Select(l => l.Value[skillId]).FirstOrDefault(s => s != null) as JObject;
            if (requires == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no exceed skill " + skillId);
            int spent = info.Properties().Sum(p => (int)p.Value);
            if (spent >= (int)unit["exceed_point"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no exceed point left");
            foreach (JProperty require in requires.Properties())
            {
                if (((int?)info[require.Name] ?? 0) < (int)require.Value)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "exceed skill " + skillId + " needs " + require.Name);
            }
            info[skillId] = ((int?)info[skillId] ?? 0) + 1;
            return new JObject();
        }

        // body: unit_id.
        [Action("player/unit_exceed_skill_reset")]
        static object SkillReset(Request request)
        {
            Player player = request.NeedPlayer();
            JObject unit = Unit(player, request.Get("unit_id"));
            unit["exceed_info"] = new JObject();
            return new JObject();
        }
    }
}
