// Stand-in of the game server's practice (not rebuilt): a player's practice levels are their copy of
// Data/Player/player/practice_query.json (answers "player/practice_query": unit id -> stat type -> level);
// player/practice_lv_up raises one stat of a unit a level, paying (level + 1) * lingling_consumption soul ore
// (CONST.SOUL_MINE_ITME_KEY) as master practice_data says, up to game_settings_table_data.practice_level_max.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Practice
    {
        const string SOUL_MINE = "soul_mine";

        static JObject MasterTable(string name)
        {
            return (JObject)Server.ReadData(Path.Combine("Master", name + ".json"));
        }

        // body: unit_id, type (ENUM.StatType). No answer data (the client counts the level and the ore itself).
        [Action("player/practice_lv_up")]
        static object LvUp(Request request)
        {
            Player player = request.NeedPlayer();
            string unitId = request.Get("unit_id");
            string type = request.Get("type");
            JToken master = MasterTable("practice_data")[unitId];
            JToken valueType = master == null ? null : master["value_type"][type];
            if (valueType == null || player.State["player/unit"]["unit_data"][unitId] == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "unit " + unitId + " has no practice of type " + type);

            JObject practice = (JObject)player.State["player/practice_query"]["practice_data"];
            if (practice[unitId] == null)
                practice[unitId] = new JObject();
            int lv = (int?)practice[unitId][type] ?? 0;
            if (lv + 1 > (int)MasterTable("game_settings_table_data")["practice_level_max"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "practice " + type + " of unit " + unitId + " at max level");

            int cost = (lv + 1) * (int)valueType["lingling_consumption"];
            JObject items = (JObject)player.State["player/item"]["item_data"];
            Wallet.NeedItem(player, SOUL_MINE, cost);
            items[SOUL_MINE] = (int)items[SOUL_MINE] - cost;
            practice[unitId][type] = lv + 1;
            return new JObject();
        }
    }
}
