using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家活動副本
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Event_Stage(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Event_Stage), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_EVENT_STAGE, null, RequestType.GET, pack, lockButton);

    }

    private void OnPlayer_Event_Stage(DataPack pack)
    {
        mPlayer_Event_Stage = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Event_Stage>(pack.apiText, typeof(APIClass.Player_Event_Stage));
    }
    /// <summary>
    /// 説明: 活動副本回傳資訊 ApiClass.Player_Event_Stage
    /// </summary>
    public APIClass.Player_Event_Stage GetPlayer_Event_Stage()
    {
        return mPlayer_Event_Stage;
    }
}
