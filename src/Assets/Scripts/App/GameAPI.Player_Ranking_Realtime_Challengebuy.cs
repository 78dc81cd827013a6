/*
 * Buys extra arena challenge attempts with a GET that sends no form data.
 * OnPlayer_Ranking_Realtime_Challengebuy parses the reply into
 * mPlayer_Ranking_Realtime_Challengebuy, and GetPlayer_Ranking_Realtime_Challengebuy returns that
 * stored object until the next purchase reply replaces it.
 */
using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明 : 玩家購買打擂台挑戰次數
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Ranking_Realtime_Challengebuy(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Ranking_Realtime_Challengebuy), callback, userData);
        // A null form means the request carries no parameters, as with the soul-list GET, so the
        // purchase is identified only by the action constant.
        HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_CHALLENGEBUY, null, RequestType.GET, pack, lockButton);
    }

    private void OnPlayer_Ranking_Realtime_Challengebuy(DataPack pack)
    {
        mPlayer_Ranking_Realtime_Challengebuy = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Ranking_Realtime_Challengebuy>(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_Challengebuy));
    }
    /// <summary>
    /// 説明: 玩家購買打擂台挑戰次數 回傳資訊 ApiClass.Player_Ranking_Realtime_Challengebuy
    /// </summary>
    public APIClass.Player_Ranking_Realtime_Challengebuy GetPlayer_Ranking_Realtime_Challengebuy()
    {
        return mPlayer_Ranking_Realtime_Challengebuy;
    }
}
