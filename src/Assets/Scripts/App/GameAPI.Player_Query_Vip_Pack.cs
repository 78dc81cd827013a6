using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: VIP禮包查詢
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Query_Vip_Pack(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Query_Vip_Pack), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_QUERY_VIP_PACK, null, RequestType.GET, pack, lockButton);
    }

    private void OnPlayer_Query_Vip_Pack(DataPack pack)
    {
        mPlayer_Query_Vip_Pack = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Query_Vip_Pack>(pack.apiText, typeof(APIClass.Player_Query_Vip_Pack));
    }
    /// <summary>
    /// 説明: VIP禮包查詢 回傳資訊 ApiClass.Player_Query_Vip_Pack
    /// </summary>
    public APIClass.Player_Query_Vip_Pack GetPlayer_Query_Vip_Pack()
    {
        return mPlayer_Query_Vip_Pack;
    }
}
