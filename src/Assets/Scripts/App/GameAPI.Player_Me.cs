using UnityEngine;
using ElneRo;
using APIClass;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家基本資訊
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Me(OnCallback callback = null, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Me), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_ME, null, RequestType.GET, pack, lockButton);
    }

    private void OnPlayer_Me(DataPack pack)
    {
        mPlayer_Me = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Me>(pack.apiText, typeof(APIClass.Player_Me));

        Utility.ScheduleTimer(CONST.APTIMEKEY, mPlayer_Me.user_data.ap_countdown);
        Utility.ScheduleTimer(CONST.SPTIMEKEY, mPlayer_Me.user_data.skill_point_countdown);
    }
    /// <summary>
    /// 説明: 玩家基本資訊 回傳資訊 ApiClass.Player_Me
    /// </summary>
    public APIClass.Player_Me GetPlayer_Me()
    {
        return mPlayer_Me;
    }
}
