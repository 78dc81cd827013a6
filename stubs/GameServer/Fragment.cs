// Stand-in of the game server's fragment exchanges (not rebuilt): player/item_frag decomposes items of the player's bag
// ("player/item") whose abandon is 2 (ENUM.ITEM_ABANDON_TYPE.Decompose, the units' fragments) into fragment coins,
// sale_price each (ENUM.Currency.CharFragment, kept as the "player/me" user_data's equip_frag_gold);
// player/universal_fragment turns universal fragments ("universal") into units' own fragments (character_data frag),
// one for one. Never more than the player holds.
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Fragment
    {
        const int ABANDON_DECOMPOSE = 2;   // ENUM.ITEM_ABANDON_TYPE.Decompose
        const int CHAR_FRAGMENT = 6;       // ENUM.Currency.CharFragment
        const string UNIVERSAL = "universal";

        // body: item_id, quantity. Answers what was decomposed and the coins it gave (the client reads no answer).
        [Action("player/item_frag")]
        static object Decompose(Request request)
        {
            Player player = request.NeedPlayer();
            string itemId = request.Get("item_id");
            int quantity = int.Parse(request.Get("quantity"));
            JToken itemData = Server.ReadData(Path.Combine(MasterData.FOLDER, "item_data.json"))[itemId ?? string.Empty];
            if (itemData == null || (int)itemData["abandon"] != ABANDON_DECOMPOSE)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "item " + itemId + " can not be decomposed");

            int coins = (int)itemData["sale_price"] * quantity;
            Wallet.TakeItem(player, itemId, quantity);
            Wallet.Give(player, Wallet.REWARD_CURRENCY, CHAR_FRAGMENT.ToString(), coins);

            JObject answer = new JObject();
            answer["item_id"] = itemId;
            answer["quantity"] = quantity;
            answer["coins"] = coins;
            return answer;
        }

        // body: conversion_list {unit id: count}. Answers the fragments given (the client reads player/item again).
        [Action("player/universal_fragment")]
        static object Universal(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = request.Body["conversion_list"] as JObject;
            if (list == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "conversion_list is needed");
            JToken characters = Server.ReadData(Path.Combine(MasterData.FOLDER, "character_data.json"));
            JObject given = new JObject();
            foreach (JProperty one in list.Properties())
            {
                string frag = (string)characters[one.Name]?["frag"];
                if (string.IsNullOrEmpty(frag))
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "unit " + one.Name + " has no fragments");
                Wallet.TakeItem(player, UNIVERSAL, (int)one.Value);
                Wallet.GiveItem(player, frag, (int)one.Value);
                given[frag] = one.Value.DeepClone();
            }
            return given;
        }
    }
}
