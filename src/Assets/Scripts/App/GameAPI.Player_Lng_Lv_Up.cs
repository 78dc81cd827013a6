/*
 * Posts a weapon-soul strengthening request with item_id, number and lv as form fields; with a
 * null receive handler, no handler here parses or stores the reply.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 武魂強化
    /// </summary>
    /// <param name="item_id">ID</param>
    /// <param name="number">數量</param>
    /// <param name="lv">等級</param>
    public void Player_Lng_Lv_Up(string item_id, int number,int lv, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        // All three fields are sent exactly as given; number and lv are not range-checked here.
        form.Add("item_id", item_id);
        form.Add("number", number);
        form.Add("lv", lv);
        HttpRequestToServer(ACTION_PLAYER_LNG_LV_UP, form, RequestType.POST, pack, lockButton);
    }
}
