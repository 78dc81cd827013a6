// Stand-in of the game server's soul star-up (not rebuilt): player/soul_star_up combines a player's spare souls (not
// worn, of item_id at star; in their copy of Data/Player/player/get_soul_list.json) two to one: number copies are used
// up, number / 2 new souls of item_id at star + 1 are added to soul_data, and the gold the client shows is taken:
// item_data plus_img x star x game_settings_table soul_elc_coin_cost for each new soul.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SoulStar
    {
        // The refusal when too few spare copies are held: its status, and as its message the client's text id for it (2803).
        const int NOT_ENOUGH_COPIES = 2803;

        const int RATE = 2;

        // body: item_id, number (copies used, RATE per new soul), star (of the copies).
        [Action("player/soul_star_up")]
        static object StarUp(Request request)
        {
            Player player = request.NeedPlayer();
            string itemId = (string)request.Body["item_id"];
            int number = (int?)request.Body["number"] ?? 0;
            int star = (int?)request.Body["star"] ?? 0;
            JObject settings = (JObject)Server.ReadData(Path.Combine(MasterData.FOLDER, "game_settings_table_data.json"));
            JToken item = Server.ReadData(Path.Combine(MasterData.FOLDER, "item_data.json"))[itemId ?? string.Empty];
            if (item == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no item " + itemId);
            if (number <= 0 || number % RATE != 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "number " + number);
            if (star < 1 || star >= (int)settings["soul_elc_lv_max"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "star " + star + " cannot go up");

            JObject souls = (JObject)player.State["player/get_soul_list"]["soul_data"];
            List<JProperty> copies = souls.Properties().Where(s => (string)s.Value["item_id"] == itemId && (int)s.Value["star"] == star && (int)s.Value["unit_id"] == 0).Take(number).ToList();
            if (copies.Count < number)
                throw new ApiError(NOT_ENOUGH_COPIES, NOT_ENOUGH_COPIES.ToString());
            int made = number / RATE;
            int plusImg;
            int.TryParse((string)item["plus_img"], out plusImg);
            Wallet.Pay(player, Wallet.GOLD, plusImg * star * (int)settings["soul_elc_coin_cost"] * made);

            int nextId = souls.Properties().Select(s => int.Parse(s.Name)).Max() + 1;
            foreach (JProperty copy in copies)
                copy.Remove();
            for (int i = 0; i < made; i++)
            {
                JObject soul = new JObject();
                soul["item_id"] = itemId;
                soul["star"] = star + 1;
                soul["soul_using"] = 0;
                soul["unit_id"] = 0;
                soul["space"] = 0;
                souls[(nextId + i).ToString()] = soul;
            }
            return new JObject();
        }
    }
}
