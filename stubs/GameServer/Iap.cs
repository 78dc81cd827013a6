// Stand-in of the game server's top-up actions (not rebuilt): the quartz packs on sale (Data/Settings/iap.json: the
// list as APIClass.Player_Buy_Quartz_List holds it, and each product's price) and the orders a player opens for one.
// An order is kept per player in State["gameorder"] as unpaid: only the platform's billing pays it, and no quartz
// is given here.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Iap
    {
        // ENUM buy_type of player/create_gameorder: a single purchase of a pack of the list
        const int BUY_TYPE_SINGLE = 0;
        // ... and of an event's pack (event_id: the pack, id: its order_id)
        const int BUY_TYPE_EVENT = 2;

        static JObject Settings()
        {
            return (JObject)Server.ReadData(Path.Combine("Settings", "iap.json"));
        }

        // Answers APIClass.Player_Buy_Quartz_List.
        [Action("player/buy_quartz_list")]
        static object BuyQuartzList(Request request)
        {
            request.NeedPlayer();
            JObject answer = new JObject();
            answer["buy_quartz_list"] = Settings()["buy_quartz_list"];
            return answer;
        }

        // The player's first-purchase offer (event/firstv2_transaction) when id is its product_serial_number: the first
        // purchase buys its product as a single purchase of that id.
        static JToken FirstPurchaseOffer(Player player, string id)
        {
            JToken offer;
            if (!player.State.TryGetValue("event/firstv2_transaction", out offer) || (string)offer["product_serial_number"] != id)
                return null;
            return offer;
        }

        // body: buy_type, activity_id, event_id, id (the pack's key in the list, or the first-purchase offer's serial). Opens an unpaid order for the pack's
        // product at its price. Answers APIClass.Player_Create_Gameorder.
        [Action("player/create_gameorder")]
        static object CreateGameorder(Request request)
        {
            Player player = request.NeedPlayer();
            JObject settings = Settings();
            JToken pack = settings["buy_quartz_list"][request.Get("id") ?? string.Empty] ?? FirstPurchaseOffer(player, request.Get("id")) ?? EventTotals.Product(player, request.Get("id"));
            if ((int.Parse(request.Get("buy_type")) != BUY_TYPE_SINGLE && int.Parse(request.Get("buy_type")) != BUY_TYPE_EVENT) || pack == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no such pack: buy_type " + request.Get("buy_type") + " id " + request.Get("id"));
            JToken orders;
            if (!player.State.TryGetValue("gameorder", out orders))
            {
                orders = new JObject();
                player.State["gameorder"] = orders;
            }
            string productId = (string)pack["store_product_id"] ?? (string)pack["product_id"];
            JObject order = new JObject();
            order["id"] = request.Get("id");
            order["product_id"] = productId;
            order["currency"] = settings["prices"][productId]["currency"];
            order["price"] = settings["prices"][productId]["price"];
            order["paid"] = false;
            order["created_at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string gameorder = player.ServerNumber + "-" + player.Uid + "-" + (((JObject)orders).Count + 1);
            orders[gameorder] = order;

            JObject buy = new JObject();
            buy["gameorder"] = gameorder;
            buy["product_id"] = productId;
            buy["server_number"] = player.ServerNumber;
            JObject answer = new JObject();
            answer["buy_quartz_order"] = buy;
            return answer;
        }
    }
}
