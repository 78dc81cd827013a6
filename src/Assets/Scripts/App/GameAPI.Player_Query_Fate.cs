using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家命格資訊
    /// </summary>
    /// <param name="unit_id">Unit ID</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Query_Fate(int unit_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Query_Fate), callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("unit_id", unit_id);
        HttpRequestToServer(ACTION_PLAYER_QUERY_FATE, form, RequestType.POST, pack, lockButton);
    }

    private void OnPlayer_Query_Fate(DataPack pack)
    {
        mPlayer_Query_Fate = MonoBehaviourSingleton<ApiGenerator>.Instance. JSONPopulate<APIClass.Player_Query_Fate>(pack.apiText, typeof(APIClass.Player_Query_Fate));
    }
    /// <summary>
    /// 説明: 玩家命格資訊 回傳資訊 ApiClass.Player_Query_Fate
    /// </summary>
    public APIClass.Player_Query_Fate GetPlayer_Query_Fate()
    {
        return mPlayer_Query_Fate;
    }
}
