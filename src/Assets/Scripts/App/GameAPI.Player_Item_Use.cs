using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 物品使用接口
    /// </summary>
    /// <param name="item_id">物品ID</param>
    /// <param name="exchange_item_id">兌換物品ID</param>
    /// <param name="quantity">物品數量</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Item_Use(string item_id, string exchange_item_id, int quantity, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Item_Use), callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("item_id", item_id);
        form.Add("exchange_item_id", exchange_item_id);
        form.Add("quantity", quantity);
        HttpRequestToServer(ACTION_PLAYER_ITEM_USE, form, RequestType.POST, pack, lockButton);
    }

    private void OnPlayer_Item_Use(DataPack pack)
    {
        mPlayer_Item_Use = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Item_Use>(pack.apiText, typeof(APIClass.Player_Item_Use));
    }
    /// <summary>
    /// 説明: 物品使用接口 回傳資訊
    /// </summary>
    public APIClass.Player_Item_Use GetPlayer_Item_Use()
    {
        return mPlayer_Item_Use;
    }
}
