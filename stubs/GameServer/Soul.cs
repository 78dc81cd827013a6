// Stand-in of the game server's soul equipping (not rebuilt): a player's souls are their copy of
// Data/Player/player/get_soul_list.json (answers "player/get_soul_list"); player/soul_equipped puts one of them on a
// unit's soul space (soul_using 1) or takes it off (soul_using 2), and the soul's unit_id, space and soul_using are kept.
// player/soul_expansion opens the next space (soul_number + 1) for the quartz of its soul_number_data row, from the
// player level of that row on.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Soul
    {
        const int SOUL_USING_EQUIP = 1;
        const int SOUL_USING_REMOVE = 2;
        const int SPACE_MAX = 6;

        // body: unit_id, id (the soul's key in soul_data), soul_using, space (1..6).
        [Action("player/soul_equipped")]
        static object Equipped(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = (JObject)player.State["player/get_soul_list"];
            JObject soul = (JObject)list["soul_data"][request.Get("id")];
            if (soul == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no soul " + request.Get("id"));
            int unitId = (int)request.Body["unit_id"];
            int space = (int)request.Body["space"];

            switch ((int)request.Body["soul_using"])
            {
                case SOUL_USING_EQUIP:
                    if (player.State["player/unit"]["unit_data"][unitId.ToString()] == null)
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unitId);
                    if ((int)soul["unit_id"] != 0)
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "soul " + request.Get("id") + " is on unit " + soul["unit_id"]);
                    if (space < 1 || space > SPACE_MAX || space > (int)list["soul_number"])
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "space " + space + " is not open");
                    foreach (JProperty other in ((JObject)list["soul_data"]).Properties())
                    {
                        if ((int)other.Value["unit_id"] == unitId && (int)other.Value["space"] == space)
                            throw new ApiError(Server.STATUS_SERVER_ERROR, "space " + space + " of unit " + unitId + " holds soul " + other.Name);
                    }
                    soul["unit_id"] = unitId;
                    soul["space"] = space;
                    soul["soul_using"] = SOUL_USING_EQUIP;
                    break;
                case SOUL_USING_REMOVE:
                    if ((int)soul["unit_id"] != unitId)
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "soul " + request.Get("id") + " is not on unit " + unitId);
                    soul["unit_id"] = 0;
                    soul["space"] = 0;
                    soul["soul_using"] = 0;
                    break;
                default:
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "soul_using " + request.Body["soul_using"]);
            }
            return new JObject();
        }

        // body: number (the space to open: soul_number + 1).
        [Action("player/soul_expansion")]
        static object Expansion(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = (JObject)player.State["player/get_soul_list"];
            int number = (int?)request.Body["number"] ?? 0;
            if (number != (int)list["soul_number"] + 1 || number > SPACE_MAX)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "space " + number + " is not the next space");
            JToken price = Server.ReadData(Path.Combine(MasterData.FOLDER, "soul_number_data.json"))[number.ToString()];
            if ((int)player.UserData["level"] < (int)price["user_lv"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "space " + number + " opens at level " + price["user_lv"]);
            Wallet.SpendQuartz(player, (int)price["paid_quartz"]);
            list["soul_number"] = number;
            return new JObject();
        }
    }
}
