// Stand-in of the game server's guardian unlock and choice (not rebuilt): player/guardian_unlock frees a locked guardian
// of the player's "player/guardian" for one of its master guardian_data lock_item (an item of "player/item");
// player/guardian_using sets one unlocked guardian in use, the others out of use.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GuardianUnlock
    {
        static JObject PlayerGuardian(Player player, string guardianId)
        {
            JObject guardian = (JObject)player.State["player/guardian"]["guardian_data"][guardianId];
            if (guardian == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no guardian " + guardianId);
            return guardian;
        }

        // body: guardian_id. The guardian is kept unlocked, the lock item paid.
        [Action("player/guardian_unlock")]
        static object Unlock(Request request)
        {
            Player player = request.NeedPlayer();
            string guardianId = request.Get("guardian_id");
            JObject guardian = PlayerGuardian(player, guardianId);
            if ((int)guardian["guardian_unlock"] == 1 || (int)guardian["guardian_can_unlock"] != 1)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "guardian " + guardianId + " cannot be unlocked");

            JObject master = (JObject)((JObject)Server.ReadData(Path.Combine("Master", "guardian_data.json")))[guardianId];
            string lockItem = (string)master["lock_item"];
            JObject items = (JObject)player.State["player/item"]["item_data"];
            int have = (int?)items[lockItem] ?? 0;
            Wallet.NeedItem(player, lockItem, 1);
            if (have > 1)
                items[lockItem] = have - 1;
            else
                items.Remove(lockItem);

            guardian["guardian_unlock"] = 1;
            guardian["guardian_can_unlock"] = 0;
            return new JObject();
        }

        // body: guardian_id. The guardian is kept in use, the others not.
        [Action("player/guardian_using")]
        static object Using(Request request)
        {
            Player player = request.NeedPlayer();
            string guardianId = request.Get("guardian_id");
            if ((int)PlayerGuardian(player, guardianId)["guardian_unlock"] != 1)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "guardian " + guardianId + " is locked");

            foreach (JProperty p in ((JObject)player.State["player/guardian"]["guardian_data"]).Properties())
                p.Value["guardian_using"] = p.Name == guardianId ? 1 : 0;
            return new JObject();
        }
    }
}
