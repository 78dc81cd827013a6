// Stand-in of the game server's VIP pack actions (not rebuilt): each VIP level of master vip_pack_data has one pack,
// bought once with quartz (its price) by a player whose user_data vip_level has reached that level. The levels a
// player bought are kept in State["vip/bought"]; the pack's rewards are given as the client lists them.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Vip
    {
        static JObject VipPackData()
        {
            return (JObject)Server.ReadData(Path.Combine("Master", "vip_pack_data.json"));
        }

        static JObject Bought(Player player)
        {
            JToken bought;
            if (!player.State.TryGetValue("vip/bought", out bought))
            {
                bought = new JObject();
                player.State["vip/bought"] = bought;
            }
            return (JObject)bought;
        }

        // Answers APIClass.Player_Query_Vip_Pack: every level of vip_pack_data, true where its pack was bought.
        [Action("player/query_vip_pack")]
        static object QueryVipPack(Request request)
        {
            Player player = request.NeedPlayer();
            JObject bought = Bought(player);
            JObject packs = new JObject();
            foreach (JProperty level in VipPackData().Properties())
                packs[level.Name] = bought[level.Name] != null;
            JObject answer = new JObject();
            answer["query_vip_pack"] = packs;
            return answer;
        }

        // body: vip_lv. Takes the pack's price in quartz (free before paid), gives its rewards and keeps it as bought.
        [Action("player/buy_vip_pack")]
        static object BuyVipPack(Request request)
        {
            Player player = request.NeedPlayer();
            string level = request.Get("vip_lv") ?? string.Empty;
            JToken pack = VipPackData()[level];
            JObject bought = Bought(player);
            if (pack == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no such vip pack: " + level);
            if (int.Parse(level) > (int)player.UserData["vip_level"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "vip level " + level + " not reached");
            if (bought[level] != null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "vip pack " + level + " already bought");
            Wallet.SpendQuartz(player, (int)pack["price"]);
            foreach (JToken reward in (JArray)pack["vip_pack"])
                Wallet.Give(player, (int)reward["type"], (string)reward["id"], (int)reward["quantity"]);
            bought[level] = true;
            return new JObject();
        }
    }
}
