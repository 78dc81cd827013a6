// Stand-in of the game server's item-use action (not rebuilt): player/item_use spends items of the player's bag
// ("player/item") and gives what the item's row of master item_data says it gives: an AP item (is_ap_item) gives
// common_value AP each, kept in the player's "player/me" user_data.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ItemUse
    {
        const int REWARD_TYPE_AP = 5;   // ENUM.ItemOneSlotType.Ap

        // body: item_id, exchange_item_id, quantity. Answers APIClass.Player_Item_Use: what the used items gave.
        [Action("player/item_use")]
        static object Use(Request request)
        {
            Player player = request.NeedPlayer();
            string itemId = request.Get("item_id");
            int quantity = int.Parse(request.Get("quantity"));
            JToken itemData = Server.ReadData(Path.Combine(MasterData.FOLDER, "item_data.json"))[itemId];
            if (itemData == null || !((bool?)itemData["is_ap_item"] ?? false))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "item " + itemId + " can not be used");

            int ap = (int)itemData["common_value"] * quantity;
            Wallet.TakeItem(player, itemId, quantity);
            player.UserData["ap"] = (int)player.UserData["ap"] + ap;

            JObject reward = new JObject();
            reward["reward_type"] = REWARD_TYPE_AP;
            reward["reward_id"] = string.Empty;
            reward["quantity"] = ap;
            reward["reward_lv"] = 0;
            JObject answer = new JObject();
            answer["receive_list"] = new JArray(reward);
            return answer;
        }
    }
}
