/*
 * Starts an arena challenge against another player by sending target_player_uid in a POST form.
 * OnPlayer_Ranking_Realtime_Challengetarget parses the reply into
 * mPlayer_Ranking_Realtime_Challengetarget, and the getter returns that object. Only one reply is
 * cached, so a later challenge request overwrites the earlier one's result.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家攻擊對人介面
    /// </summary>
    /// <param name="target_player_uid">對面玩家</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Ranking_Realtime_Challengetarget(string target_player_uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Binding the receive handler is what fills the cached field; without it the getter keeps
        // its previous value.
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Ranking_Realtime_Challengetarget), callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        // The uid is passed through as given; an empty or unknown uid is not checked here.
        form.Add("target_player_uid", target_player_uid);
        HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_CHALLENGETARGET, form, RequestType.POST, pack, lockButton);
    }

    private void OnPlayer_Ranking_Realtime_Challengetarget(DataPack pack)
    {
        mPlayer_Ranking_Realtime_Challengetarget = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Ranking_Realtime_Challengetarget>(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_Challengetarget));
    }
    /// <summary>
    /// 説明: 玩家攻擊對人介面 回傳資訊 ApiClass.Player_Ranking_Realtime_Challengetarget
    /// </summary>
    public APIClass.Player_Ranking_Realtime_Challengetarget GetPlayer_Ranking_Realtime_Challengetarget()
    {
        return mPlayer_Ranking_Realtime_Challengetarget;
    }
}
