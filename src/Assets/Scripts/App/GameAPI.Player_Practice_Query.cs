using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家研修資訊
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Practice_Query(OnCallback callback = null, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Practice_Query), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_PRACTICE_QUERY, null, RequestType.GET, pack, lockButton);
    }

    private void OnPlayer_Practice_Query(DataPack pack)
    {
        mPlayer_Practice_Query = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Practice_Query>(pack.apiText, typeof(APIClass.Player_Practice_Query));
    }
    /// <summary>
    /// 説明: 玩家研修回傳資訊 ApiClass.Player_Practice_Query
    /// </summary>
    public APIClass.Player_Practice_Query GetPlayer_Practice_Query()
    {
        return mPlayer_Practice_Query;
    }
}
