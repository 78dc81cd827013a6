using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 擴展金魂位欄數量
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Lng_Expansion(int space, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("number", space);
        HttpRequestToServer(ACTION_PLAYER_LNG_EXPANSION, form, RequestType.POST, pack, lockButton);
    }
}
