using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家購買AP相關資訊
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Query_Buy_Ap(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Query_Buy_Ap), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_QUERY_BUY_AP, null, RequestType.GET, pack, lockButton);
    }

    private void OnPlayer_Query_Buy_Ap(DataPack pack)
    {
        mPlayer_Query_Buy_Ap = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Query_Buy_Ap>(pack.apiText, typeof(APIClass.Player_Query_Buy_Ap));
    }
    /// <summary>
    /// 説明: 玩家購買相關資訊 回傳資訊 ApiClass.Player_Query_Buy_Ap
    /// </summary>
    public APIClass.Player_Query_Buy_Ap GetPlayer_Query_Buy_Ap()
    {
        return mPlayer_Query_Buy_Ap;
    }


}
