// Stand-in of the game server's soul exchange (not rebuilt): player/soul_frag_mixing turns a player's universal soul
// fragments (item soul_universal in player/item) into souls: number fragments are used up and number / rate new souls
// of item_id at star are added to their soul_data, rate being the client's 2^(star - 1) x item_data plus_img; too few
// fragments are refused with the client's text for it.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SoulExchange
    {
        const string UNIVERSAL = "soul_universal";
        // The refusal when fewer fragments are held than given (or none given): as its message and status the
        // client's text id for it (015000043, not enough materials).
        const string NOT_ENOUGH_FRAGMENTS = "015000043";

        // body: item_id (the soul got), number (fragments given), star (of the souls got).
        [Action("player/soul_frag_mixing")]
        static object FragMixing(Request request)
        {
            Player player = request.NeedPlayer();
            string itemId = (string)request.Body["item_id"];
            int number = (int?)request.Body["number"] ?? 0;
            int star = (int?)request.Body["star"] ?? 0;
            JToken item = Server.ReadData(Path.Combine(MasterData.FOLDER, "item_data.json"))[itemId ?? string.Empty];
            if (item == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no item " + itemId);
            int plusImg;
            int.TryParse((string)item["plus_img"], out plusImg);
            int rate = (int)Math.Pow(2, star - 1) * plusImg;
            if (star < 1 || rate <= 0 || number % rate != 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "number " + number + " at star " + star);
            JObject items = (JObject)player.State["player/item"]["item_data"];
            if (number <= 0 || ((int?)items[UNIVERSAL] ?? 0) < number)
                throw new ApiError(int.Parse(NOT_ENOUGH_FRAGMENTS), NOT_ENOUGH_FRAGMENTS);

            items[UNIVERSAL] = (int)items[UNIVERSAL] - number;
            JObject souls = (JObject)player.State["player/get_soul_list"]["soul_data"];
            int nextId = souls.Properties().Select(s => int.Parse(s.Name)).DefaultIfEmpty(0).Max() + 1;
            for (int i = 0; i < number / rate; i++)
            {
                JObject soul = new JObject();
                soul["item_id"] = itemId;
                soul["star"] = star;
                soul["soul_using"] = 0;
                soul["unit_id"] = 0;
                soul["space"] = 0;
                souls[(nextId + i).ToString()] = soul;
            }
            return new JObject();
        }
    }
}
