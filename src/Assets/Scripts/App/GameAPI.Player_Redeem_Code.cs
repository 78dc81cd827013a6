using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家兌換碼
    /// </summary>
    /// <param name="redeem_code">兌換碼</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Redeem_Code(string redeem_code, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("redeem_code", redeem_code);
        HttpRequestToServer(ACTION_PLAYER_REDEEM_CODE, form, RequestType.POST, pack, lockButton);
    }
}
