// Stand-in of the game server's equipment star-up (not rebuilt): player/equip_star_up raises the star of one of a
// unit's equipment (its equip_info[type][2] in "player/unit") by one, up to game_settings_table equip_rarity_max, and
// takes what equip_rarity_data asks for the new star from the player's items: stone_cost rarity stones, and of the
// equipment's rarity_material (equip_data) w_material_cost for the weapon, ts_material_cost for the medal and seal,
// stone_cost for the others (as the client counts them). player/equip_star_down takes a star off for the quartz_cost
// of the star it goes down to (the price the client shows) and gives back what equip_rarity_data asks for the star it
// had: its rarity stones and the equipment's rarity material.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EquipStar
    {
        const string RARITY_STONE = "rarity_stone";
        static readonly string[] s_EquipKeys = { "weapon", "clothes", "artifact_a", "artifact_b", "medal", "seal" };

        // body: unit_id, equip_type (0 weapon .. 5 seal).
        [Action("player/equip_star_up")]
        static object StarUp(Request request)
        {
            Player player = request.NeedPlayer();
            string unitId = (string)request.Body["unit_id"];
            int type = (int?)request.Body["equip_type"] ?? -1;
            JToken unit = player.State["player/unit"]["unit_data"][unitId ?? string.Empty];
            if (unit == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unitId);
            if (type < 0 || type >= s_EquipKeys.Length)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no equipment type " + type);

            JArray equip = (JArray)unit["equip_info"][type];
            int star = (int)equip[2];
            JObject settings = (JObject)Server.ReadData(Path.Combine("Master", "game_settings_table_data.json"));
            if (star >= (int)settings["equip_rarity_max"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the equipment's star is at its max");

            JToken rarity = Server.ReadData(Path.Combine("Master", "equip_rarity_data.json"))[(star + 1).ToString()];
            JToken charEquip = Server.ReadData(Path.Combine("Master", "char_equip_data.json"))[unitId];
            string equipName = (string)charEquip[s_EquipKeys[type] + (star > 0 ? "_awake" : string.Empty)];
            string material = (string)Server.ReadData(Path.Combine("Master", "equip_data.json"))[equipName]["rarity_material"];

            JObject items = (JObject)player.State["player/item"]["item_data"];
            JObject cost = new JObject();
            cost[RARITY_STONE] = (int)rarity["stone_cost"];
            if (!string.IsNullOrEmpty(material) && material != "null")
            {
                int materialCost = type == 0 ? (int)rarity["w_material_cost"] : type >= 4 ? (int)rarity["ts_material_cost"] : (int)rarity["stone_cost"];
                cost[material] = ((int?)cost[material] ?? 0) + materialCost;
            }
            foreach (JProperty item in cost.Properties())
                Wallet.NeedItem(player, item.Name, (int)item.Value);

            foreach (JProperty item in cost.Properties())
                items[item.Name] = (int)items[item.Name] - (int)item.Value;
            equip[2] = star + 1;
            return new JObject();
        }

        // body: unit_id, equip_type (0 weapon .. 5 seal).
        [Action("player/equip_star_down")]
        static object StarDown(Request request)
        {
            Player player = request.NeedPlayer();
            string unitId = (string)request.Body["unit_id"];
            int type = (int?)request.Body["equip_type"] ?? -1;
            JToken unit = player.State["player/unit"]["unit_data"][unitId ?? string.Empty];
            if (unit == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unitId);
            if (type < 0 || type >= s_EquipKeys.Length)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no equipment type " + type);

            JArray equip = (JArray)unit["equip_info"][type];
            int star = (int)equip[2];
            if (star < 1)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the equipment has no star");
            JToken rarities = Server.ReadData(Path.Combine("Master", "equip_rarity_data.json"));
            JToken rarity = rarities[star.ToString()];
            JToken charEquip = Server.ReadData(Path.Combine("Master", "char_equip_data.json"))[unitId];
            string equipName = (string)charEquip[s_EquipKeys[type] + "_awake"];
            string material = (string)Server.ReadData(Path.Combine("Master", "equip_data.json"))[equipName]["rarity_material"];

            Wallet.SpendQuartz(player, (int)rarities[(star - 1).ToString()]["quartz_cost"]);
            Wallet.GiveItem(player, RARITY_STONE, (int)rarity["stone_cost"]);
            if (!string.IsNullOrEmpty(material) && material != "null")
                Wallet.GiveItem(player, material, type == 0 ? (int)rarity["w_material_cost"] : type >= 4 ? (int)rarity["ts_material_cost"] : (int)rarity["stone_cost"]);
            equip[2] = star - 1;
            return new JObject();
        }
    }
}
