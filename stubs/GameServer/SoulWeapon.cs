// Stand-in of the game server's soul weapon equipping (not rebuilt): a player's soul weapons are their copy of
// Data/Player/player/get_lng_list.json (answers "player/get_lng_list"); player/lng_equipped puts one of them on a
// unit's soul weapon space (lng_using 1) or takes it off (lng_using 2), and the weapon's unit_id, space and lng_using are kept.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class SoulWeapon
    {
        const int LNG_USING_EQUIP = 1;
        const int LNG_USING_REMOVE = 2;
        const int SPACE_MAX = 6;

        // body: unit_id, id (the weapon's key in lng_data), lng_using, space (1..6).
        [Action("player/lng_equipped")]
        static object Equipped(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = (JObject)player.State["player/get_lng_list"];
            JObject weapon = (JObject)list["lng_data"][request.Get("id")];
            if (weapon == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no soul weapon " + request.Get("id"));
            int unitId = (int)request.Body["unit_id"];
            int space = (int)request.Body["space"];

            switch ((int)request.Body["lng_using"])
            {
                case LNG_USING_EQUIP:
                    if (player.State["player/unit"]["unit_data"][unitId.ToString()] == null)
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unitId);
                    if ((int)weapon["unit_id"] != 0)
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "soul weapon " + request.Get("id") + " is on unit " + weapon["unit_id"]);
                    if (space < 1 || space > SPACE_MAX || space > (int)list["lng_number"])
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "space " + space + " is not open");
                    foreach (JProperty other in ((JObject)list["lng_data"]).Properties())
                    {
                        if ((int)other.Value["unit_id"] == unitId && (int)other.Value["space"] == space)
                            throw new ApiError(Server.STATUS_SERVER_ERROR, "space " + space + " of unit " + unitId + " holds soul weapon " + other.Name);
                    }
                    weapon["unit_id"] = unitId;
                    weapon["space"] = space;
                    weapon["lng_using"] = LNG_USING_EQUIP;
                    break;
                case LNG_USING_REMOVE:
                    if ((int)weapon["unit_id"] != unitId)
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "soul weapon " + request.Get("id") + " is not on unit " + unitId);
                    weapon["unit_id"] = 0;
                    weapon["space"] = 0;
                    weapon["lng_using"] = 0;
                    break;
                default:
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "lng_using " + request.Body["lng_using"]);
            }
            return new JObject();
        }
    }
}
