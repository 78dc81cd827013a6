using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 球球購買接口
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Query_Quartz(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Query_Quartz), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_QUERY_QUARTZ, null, RequestType.GET, pack, lockButton);
    }

    private void OnPlayer_Query_Quartz(DataPack pack)
    {
        mPlayer_Query_Quartz = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Query_Quartz>(pack.apiText, typeof(APIClass.Player_Query_Quartz));
    }
    /// <summary>
    /// 説明: 花晶購買相關資訊 回傳購買商品資訊 ApiClass.Player_Query_Quartz
    /// </summary>
    public APIClass.Player_Query_Quartz GetPlayer_Query_Quartz()
    {
        return mPlayer_Query_Quartz;
    }
}
