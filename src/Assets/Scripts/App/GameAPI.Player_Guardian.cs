using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家守護神列表
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Guardian(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Guardian), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_GUARDIAN, null, RequestType.GET, pack, lockButton);

    }

    private void OnPlayer_Guardian(DataPack pack)
    {
        mPlayer_Guardian = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Guardian>(pack.apiText, typeof(APIClass.Player_Guardian));
    }
    /// <summary>
    /// 説明: 玩家守護神列表 回傳資訊 ApiClass.Player_Guardian
    /// </summary>
    public APIClass.Player_Guardian GetPlayer_Guardian()
    {
        return mPlayer_Guardian;
    }
}
