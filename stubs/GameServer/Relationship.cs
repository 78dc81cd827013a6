// Stand-in of the game server's intimacy action (not rebuilt): player/unit_intimacy_batch_up gives a unit the gifts of
// its master char_intimacy_data material_list, spent from the player's bag ("player/item"); each gift's item_data exp
// raises the unit's favorite_exp, and each intimacy_lv_data level's exp (times the unit's talent magnification, as
// Popup_Relationship counts it) reached raises favorite_lv, up to game_settings role_level_max; kept in "player/unit".
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Relationship
    {
        // body: unit_id, material_list (how many of each of the unit's material_list gifts). Answers
        // APIClass.Player_Unit_Intimacy_Batch_Up: the unit's favorite_lv and favorite_exp.
        [Action("player/unit_intimacy_batch_up")]
        static object BatchUp(Request request)
        {
            Player player = request.NeedPlayer();
            string unitId = request.Get("unit_id");
            JObject unit = player.State["player/unit"]["unit_data"][unitId] as JObject;
            JToken intimacy = Server.ReadData(Path.Combine(MasterData.FOLDER, "char_intimacy_data.json"))[unitId];
            JArray counts = request.Body["material_list"] as JArray;
            if (unit == null || intimacy == null || counts == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unitId);

            JObject items = (JObject)player.State["player/item"]["item_data"];
            JObject itemData = (JObject)Server.ReadData(Path.Combine(MasterData.FOLDER, "item_data.json"));
            JArray gifts = (JArray)intimacy["material_list"];
            JObject left = new JObject();
            int exp = 0;
            for (int i = 0; i < counts.Count && i < gifts.Count; i++)
            {
                string itemId = (string)gifts[i];
                int count = (int)counts[i];
                int have = (int?)left[itemId] ?? (int?)items[itemId] ?? 0;
                if (count < 0 || have < count)
                    throw Wallet.Refusal(Wallet.NOT_ENOUGH_ITEMS);
                left[itemId] = have - count;
                exp += (int)itemData[itemId]["exp"] * count;
            }
            foreach (JProperty item in left.Properties())
                items[item.Name] = item.Value;

            JObject levels = (JObject)Server.ReadData(Path.Combine(MasterData.FOLDER, "intimacy_lv_data.json"));
            int levelMax = (int)Server.ReadData(Path.Combine(MasterData.FOLDER, "game_settings_table_data.json"))["role_level_max"];
            int talent = (int)Server.ReadData(Path.Combine(MasterData.FOLDER, "character_data.json"))[unitId]["talent"] - 10;
            int lv = (int)unit["favorite_lv"];
            exp += (int)unit["favorite_exp"];
            while (lv < levelMax && exp >= (int)levels[(lv + 1).ToString()]["exp"] * talent)
            {
                exp -= (int)levels[(lv + 1).ToString()]["exp"] * talent;
                lv++;
            }
            if (lv >= levelMax)
                exp = 0;
            unit["favorite_lv"] = lv;
            unit["favorite_exp"] = exp;

            JObject answer = new JObject();
            answer["favorite_lv"] = lv;
            answer["favorite_exp"] = exp;
            return answer;
        }
    }
}
