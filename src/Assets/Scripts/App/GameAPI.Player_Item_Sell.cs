using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家出售物品
    /// </summary>
    /// <param name="item_id">物品ID</param>
    /// <param name="quantity">物品數量</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Item_Sell(string item_id, int quantity, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("item_id", item_id);
        form.Add("quantity", quantity);
        HttpRequestToServer(ACTION_PLAYER_ITEM_SELL, form, RequestType.POST, pack, lockButton);
    }
}
