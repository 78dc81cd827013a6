// Stand-in of the game server's item-sell action (not rebuilt): player/item_sell takes items out of the player's bag
// ("player/item") and pays the item's sale_price (master item_data) in gold for each, kept in the player's "player/me"
// user_data. Only items whose abandon is 1 (ENUM.ITEM_ABANDON_TYPE.Sell) sell, and never more than the player holds.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ItemSell
    {
        const int ABANDON_SELL = 1;   // ENUM.ITEM_ABANDON_TYPE.Sell

        // body: item_id, quantity. Answers what was sold and the gold it paid (the client reads no answer).
        [Action("player/item_sell")]
        static object Sell(Request request)
        {
            Player player = request.NeedPlayer();
            string itemId = request.Get("item_id");
            int quantity = int.Parse(request.Get("quantity"));
            JToken itemData = Server.ReadData(Path.Combine(MasterData.FOLDER, "item_data.json"))[itemId];
            if (itemData == null || (int)itemData["abandon"] != ABANDON_SELL)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "item " + itemId + " can not be sold");

            int gold = (int)itemData["sale_price"] * quantity;
            Wallet.TakeItem(player, itemId, quantity);
            Wallet.Give(player, Wallet.REWARD_CURRENCY, Wallet.GOLD.ToString(), gold);

            JObject answer = new JObject();
            answer["item_id"] = itemId;
            answer["quantity"] = quantity;
            answer["gold"] = gold;
            return answer;
        }
    }
}
