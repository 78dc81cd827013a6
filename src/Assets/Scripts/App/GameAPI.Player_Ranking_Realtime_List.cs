using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 打擂台資訊
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Ranking_Realtime_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Ranking_Realtime_List), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_LIST, null, RequestType.GET, pack, lockButton);
    }

    private void OnPlayer_Ranking_Realtime_List(DataPack pack)
    {
        mPlayer_Ranking_Realtime_List = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Ranking_Realtime_List>(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_List));
    }
    /// <summary>
    /// 説明: 打擂台資訊 回傳資訊 ApiClass.Player_Ranking_Realtime_List
    /// </summary>
    public APIClass.Player_Ranking_Realtime_List GetPlayer_Ranking_Realtime_List()
    {
        return mPlayer_Ranking_Realtime_List;
    }
}
