using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 武魂編輯裝備相關
    /// </summary>
    /// <param name="unit_id">Unit ID</param>
    /// <param name="lng_id">武魂ID</param>
    /// <param name="lng_using">是否使用中(0 :未使用 1:使用中)</param>
    /// <param name="space">武魂欄位位置</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Lng_Equipped(int unit_id, string lng_id, int lng_using, int space, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("unit_id", unit_id);
        form.Add("id", Utility.LoadInt(lng_id));
        form.Add("lng_using", lng_using);
        form.Add("space", space);
        HttpRequestToServer(ACTION_PLAYER_LNG_EQUIPPED, form, RequestType.POST, pack, lockButton);

    }
}
