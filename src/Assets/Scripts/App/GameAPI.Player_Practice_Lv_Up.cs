using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 研修升級接口
    /// </summary>
    /// <param name="unit_id">Unit ID</param>
    /// <param name="type">道具種類</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Practice_Lv_Up(int unit_id, int type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("unit_id", unit_id);
        form.Add("type", type);
        HttpRequestToServer(ACTION_PLAYER_PRACTICE_LV_UP, form, RequestType.POST, pack, lockButton);
    }
}
