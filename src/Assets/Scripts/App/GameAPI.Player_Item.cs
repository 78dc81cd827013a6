using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家個人物品資訊列表
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Item(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Item), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_ITEM, null, RequestType.GET, pack, lockButton);
    }

    private void OnPlayer_Item(DataPack pack)
    {
        mPlayer_Item = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Item>(pack.apiText, typeof(APIClass.Player_Item));
    }
    /// <summary>
    /// 説明: 個人物品 回傳資訊 ApiClass.Player_Item
    /// </summary>
    public APIClass.Player_Item GetPlayer_Item()
    {
        return mPlayer_Item;
    }
}
