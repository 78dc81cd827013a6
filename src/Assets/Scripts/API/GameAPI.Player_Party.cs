using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 隊伍資訊
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Party(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Party), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_PARTY, null, RequestType.GET, pack, lockButton);
    }

    private void OnPlayer_Party(DataPack pack)
    {
        mPlayer_Party = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Party>(pack.apiText, typeof(APIClass.Player_Party));
    }
    /// <summary>
    /// 説明: 隊伍資訊 回傳資訊 ApiClass.Player_Party
    /// </summary>
    public APIClass.Player_Party GetPlayer_Party()
    {
        return mPlayer_Party;
    }
}
