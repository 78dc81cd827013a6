using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家排行榜
    /// </summary>
    /// <param name="ranking_type">排行榜類型(1:等級 2:靈兵 3:戰鬥力 4:斯巴達戰功 5:斯巴達戰神)</param>
    /// <param name="page">頁數</param>
    /// <param name="page_size">頁面長度</param>
    /// <param name="is_relative_to_self">是否需要前後多三個人</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Ranking_List(int ranking_type, int page, int page_size, OnCallback callback, bool lockButton = true, object userData = null,bool is_relative_to_self=false)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Ranking_List), callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("ranking_type", ranking_type);
        form.Add("page", page);
        form.Add("page_size", page_size);
        form.Add("is_relative_to_self",is_relative_to_self);
        HttpRequestToServer(ACTION_PLAYER_RANKING_LIST, form, RequestType.POST, pack, lockButton);
    }

    private void OnPlayer_Ranking_List(DataPack pack)
    {
        mPlayer_Ranking_List = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Ranking_List>(pack.apiText, typeof(APIClass.Player_Ranking_List));
    }
    /// <summary>
    /// 説明: 玩家排行榜 回傳資訊 ApiClass.Player_Ranking_List
    /// </summary>
    public APIClass.Player_Ranking_List GetPlayer_Ranking_List()
    {
        return mPlayer_Ranking_List;
    }


}
