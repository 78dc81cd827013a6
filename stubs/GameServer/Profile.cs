// Stand-in of the game server's profile actions (not rebuilt): the player's introduction (player/set_signature) and
// leader unit (player/set_leader), both kept in "player/me" where player/user_info reads them.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Profile
    {
        // body: signature.
        [Action("player/set_signature")]
        static object SetSignature(Request request)
        {
            Player player = request.NeedPlayer();
            string signature = request.Get("signature");
            if (signature == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "signature is needed");
            player.UserData["signature"] = signature;
            return new JObject();
        }

        // body: unit_id. Only a unit the player holds can lead.
        [Action("player/set_leader")]
        static object SetLeader(Request request)
        {
            Player player = request.NeedPlayer();
            string unitId = request.Get("unit_id");
            if (string.IsNullOrEmpty(unitId) || player.State["player/unit"]["unit_data"][unitId] == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unitId);
            player.UserData["leader_unit"] = int.Parse(unitId);
            return new JObject();
        }
    }
}
