using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 查詢玩家道場資訊
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Ranking_Realtime_Dojo(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Ranking_Realtime_Dojo), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_DOJO, null, RequestType.GET, pack, lockButton);
    }

    private void OnPlayer_Ranking_Realtime_Dojo(DataPack pack)
    {
        mPlayer_Ranking_Realtime_Dojo = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Ranking_Realtime_Dojo>(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_Dojo));
    }
    /// <summary>
    /// 説明: 查詢玩家道場資訊 回傳資訊 ApiClass.Player_Ranking_Realtime_Dojo
    /// </summary>
    public APIClass.Player_Ranking_Realtime_Dojo GetPlayer_Ranking_Realtime_Dojo()
    {
        return mPlayer_Ranking_Realtime_Dojo;
    }
}
