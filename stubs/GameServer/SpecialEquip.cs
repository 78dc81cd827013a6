// Stand-in of the game server's special equipment, a unit's medal (equip_type 4) and seal (5) (not rebuilt), kept in
// its equip_info[type] ([level, quality, star, exp]) in "player/unit": player/special_equip_strengthen feeds it the
// player's medal polish (token_exp_0*) or seal ink (seal_exp_0*), each giving its item_data exp, levelling it by
// equip_level_data medal_exp/seal_exp of the next level up to 10 + (quality - 1) * 5 as the client counts;
// player/special_equip_quality_up raises its quality once the unit reaches equip_quality_data max_lv of the new
// quality, taking that quality's materials and honor_gold.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SpecialEquip
    {
        const int MEDAL = 4;
        const int SEAL = 5;
        // ENUM.Currency
        const int HONOR_GOLD = 2;

        static JArray Equip(Player player, Request request, out JToken unit)
        {
            string unitId = (string)request.Body["unit_id"];
            int type = (int?)request.Body["equip_type"] ?? -1;
            unit = player.State["player/unit"]["unit_data"][unitId ?? string.Empty];
            if (unit == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unitId);
            if (type != MEDAL && type != SEAL)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no special equipment type " + type);
            return (JArray)unit["equip_info"][type];
        }

        // body: unit_id, equip_type, item_list ({"<polish or ink id>": count}).
        [Action("player/special_equip_strengthen")]
        static object Strengthen(Request request)
        {
            Player player = request.NeedPlayer();
            JToken unit;
            JArray equip = Equip(player, request, out unit);
            bool medal = (int)request.Body["equip_type"] == MEDAL;
            JObject list = request.Body["item_list"] as JObject;
            if (list == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "item_list is needed");

            JObject itemData = (JObject)Server.ReadData(Path.Combine("Master", "item_data.json"));
            JObject levels = (JObject)Server.ReadData(Path.Combine("Master", "equip_level_data.json"));
            JObject items = (JObject)player.State["player/item"]["item_data"];
            int level = (int)equip[0];
            int exp = (int)equip[3];
            int limit = 10 + ((int)equip[1] - 1) * 5;
            foreach (JProperty item in list.Properties())
            {
                if (!item.Name.StartsWith(medal ? "token_exp_0" : "seal_exp_0") || itemData[item.Name] == null)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, item.Name + " does not feed this equipment");
                Wallet.NeedItem(player, item.Name, (int)item.Value);
                if (level >= limit)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "the equipment is at its level limit");
                for (int i = 0; i < (int)item.Value; i++)
                {
                    exp += (int)itemData[item.Name]["exp"];
                    while (level < limit && exp >= (int)levels[(level + 1).ToString()][medal ? "medal_exp" : "seal_exp"])
                    {
                        exp -= (int)levels[(level + 1).ToString()][medal ? "medal_exp" : "seal_exp"];
                        level++;
                    }
                }
            }
            foreach (JProperty item in list.Properties())
                items[item.Name] = (int)items[item.Name] - (int)item.Value;
            equip[0] = level;
            equip[3] = exp;
            return new JObject();
        }

        // body: unit_id, equip_type.
        [Action("player/special_equip_quality_up")]
        static object QualityUp(Request request)
        {
            Player player = request.NeedPlayer();
            JToken unit;
            JArray equip = Equip(player, request, out unit);
            int quality = (int)equip[1];
            JObject settings = (JObject)Server.ReadData(Path.Combine("Master", "game_settings_table_data.json"));
            if (quality >= (int)settings["equip_quality_max"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the equipment's quality is at its max");
            JToken data = Server.ReadData(Path.Combine("Master", "equip_quality_data.json"))[(quality + 1).ToString()];
            if ((int)unit["lv"] < (int)data["max_lv"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the unit's level is under " + data["max_lv"]);
            JObject items = (JObject)player.State["player/item"]["item_data"];
            foreach (JProperty material in ((JObject)data["materials"]).Properties())
            {
                Wallet.NeedItem(player, material.Name, (int)material.Value);
            }
            Wallet.Pay(player, HONOR_GOLD, (int)data["honor_gold"]);
            foreach (JProperty material in ((JObject)data["materials"]).Properties())
                items[material.Name] = (int)items[material.Name] - (int)material.Value;
            equip[1] = quality + 1;
            return new JObject();
        }
    }
}
