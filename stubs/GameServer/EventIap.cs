// Stand-in of the game server's limited-time packs (not rebuilt): the packs by tab (event/iap_list, the player's copy of
// Data/Player/event/iap_list.json), a tab read (event/iap_read clears its spot) and a pack taken
// (event/buy_iap_receive): a pack priced in a currency (currency_type, ENUM.Currency) is paid and given at once and
// counted; a pack priced in money (currency_type 0) answers what it gives, given only once its order
// (player/create_gameorder, its order_id; the store's product is its store_product_id, as the desktop has no store to
// ask for product details) is paid by the platform's billing, which this server never sees paid.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class EventIap
    {
        const string LIST = "event/iap_list";

        // body: iap_group_id.
        [Action("event/iap_read")]
        static object Read(Request request)
        {
            Player player = request.NeedPlayer();
            EventBoard.Row(EventBoard.List(player, LIST)["iap_list"], request.Get("iap_group_id"))["is_spot"] = false;
            return new JObject();
        }

        // body: iap_id. Answers APIClass.Event_Buy_Iap_Receive.
        [Action("event/buy_iap_receive")]
        static object BuyReceive(Request request)
        {
            Player player = request.NeedPlayer();
            string id = request.Get("iap_id");
            JToken pack = ((JObject)EventBoard.List(player, LIST)["iap_list"]).Properties()
                .SelectMany(tab => tab.Value["list"]).FirstOrDefault(p => (string)p["iap_id"] == id);
            if (pack == null || (int)pack["purchased_count"] >= (int)pack["limit_purchase_count"] || (int)player.UserData["vip_level"] < (int)pack["vip_level"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "pack " + id + " cannot be bought");
            if ((int)pack["currency_type"] == 0)
            {
                JArray preview = new JArray(pack["reward"].Select(r => r.DeepClone()));
                return EventBoard.ReceiveList(preview);
            }
            Wallet.Pay(player, (int)pack["currency_type"], (int)pack["value"]);
            pack["purchased_count"] = (int)pack["purchased_count"] + 1;
            return EventBoard.ReceiveList(EventBoard.Give(player, pack["reward"], 1));
        }
    }
}
