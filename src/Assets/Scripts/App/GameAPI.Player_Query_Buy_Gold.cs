using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 花晶購買金幣
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Query_Buy_Gold(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Query_Buy_Gold), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_QUERY_BUY_GOLD, null, RequestType.GET, pack, lockButton);
    }

    private void OnPlayer_Query_Buy_Gold(DataPack pack)
    {
        mPlayer_Query_Buy_Gold = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Query_Buy_Gold>(pack.apiText, typeof(APIClass.Player_Query_Buy_Gold));
    }
    /// <summary>
    /// 説明: 花晶購買金幣 回傳資訊 ApiClass.Player_Query_Buy_Gold
    /// </summary>
    public APIClass.Player_Query_Buy_Gold GetPlayer_Query_Buy_Gold()
    {
        return mPlayer_Query_Buy_Gold;
    }
}
