// Stand-in of the game server's unit merge (not rebuilt): player/unit_merge_fragment turns a unit's fragments into the
// unit: the character_data frag_replace of its fragments (character_data frag, in "player/item") are taken and the unit
// is added to "player/unit" as a new unit (as the gacha hands one); a unit held already, or too few fragments, is refused.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class UnitMerge
    {
        // body: unit_id.
        [Action("player/unit_merge_fragment")]
        static object MergeFragment(Request request)
        {
            Player player = request.NeedPlayer();
            string unitId = request.Get("unit_id");
            JToken character = Server.ReadData(Path.Combine(MasterData.FOLDER, "character_data.json"))[unitId ?? string.Empty];
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            if (character == null || string.IsNullOrEmpty((string)character["frag"]) || units[unitId] != null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "unit " + unitId + " cannot be merged");
            Wallet.TakeItem(player, (string)character["frag"], (int)character["frag_replace"]);
            Gacha.AddUnit(player, unitId, 1);
            return new JObject();
        }
    }
}
