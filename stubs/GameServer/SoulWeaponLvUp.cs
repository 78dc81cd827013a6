// Stand-in of the game server's soul weapon level-up (not rebuilt): player/lng_lv_up combines a player's spare soul
// weapons (not worn, of item_id at lv; in their copy of Data/Player/player/get_lng_list.json) two to one: number copies
// are used up, number / 2 new weapons of item_id at lv + 1 are added to lng_data, and the gold the client shows is
// taken: item_data quality x (lv + 1) x game_settings_table soul_weapon_coin_cost for each new weapon.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SoulWeaponLvUp
    {
        const int RATE = 2;

        // body: item_id, number (copies used, RATE per new weapon), lv (of the copies).
        [Action("player/lng_lv_up")]
        static object LvUp(Request request)
        {
            Player player = request.NeedPlayer();
            string itemId = (string)request.Body["item_id"];
            int number = (int?)request.Body["number"] ?? 0;
            int lv = (int?)request.Body["lv"] ?? 0;
            JObject settings = (JObject)Server.ReadData(Path.Combine(MasterData.FOLDER, "game_settings_table_data.json"));
            JToken item = Server.ReadData(Path.Combine(MasterData.FOLDER, "item_data.json"))[itemId ?? string.Empty];
            if (item == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no item " + itemId);
            if (number <= 0 || number % RATE != 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "number " + number);
            if (lv < 1 || lv >= (int)settings["soul_weapon_lv_max"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "lv " + lv + " cannot go up");

            JObject weapons = (JObject)player.State["player/get_lng_list"]["lng_data"];
            List<JProperty> copies = weapons.Properties().Where(w => (string)w.Value["item_id"] == itemId && (int)w.Value["lv"] == lv && (int)w.Value["unit_id"] == 0).Take(number).ToList();
            if (copies.Count < number)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not enough soul weapons " + itemId + " at lv " + lv);
            int made = number / RATE;
            Wallet.Pay(player, Wallet.GOLD, (int)item["quality"] * (lv + 1) * (int)settings["soul_weapon_coin_cost"] * made);

            int nextId = weapons.Properties().Select(w => int.Parse(w.Name)).Max() + 1;
            foreach (JProperty copy in copies)
                copy.Remove();
            for (int i = 0; i < made; i++)
            {
                JObject weapon = new JObject();
                weapon["item_id"] = itemId;
                weapon["lv"] = lv + 1;
                weapon["lng_using"] = 0;
                weapon["unit_id"] = 0;
                weapon["space"] = 0;
                weapons[(nextId + i).ToString()] = weapon;
            }
            return new JObject();
        }
    }
}
