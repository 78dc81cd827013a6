/*
 * Reports the outcome of an arena fight by sending the bool flag as battle_results in a POST form.
 * OnPlayer_Ranking_Realtime_Challengeresult parses the reply into
 * mPlayer_Ranking_Realtime_Challengeresult, and the getter returns that object. Only the latest
 * parsed reply is kept, so reading the getter before any result has been handled gives whatever
 * the field held before.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家戰鬥結束結果
    /// </summary>
    /// <param name="battle_results">玩家戰鬥結果</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Ranking_Realtime_Challengeresult(bool battle_results, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Ranking_Realtime_Challengeresult), callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        // The flag is added to the form as a boxed bool; how it is encoded in the request is left
        // to HttpRequestToServer.
        form.Add("battle_results", battle_results);
        HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_CHALLENGERESULT, form, RequestType.POST, pack, lockButton);
    }

    private void OnPlayer_Ranking_Realtime_Challengeresult(DataPack pack)
    {
        mPlayer_Ranking_Realtime_Challengeresult = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Ranking_Realtime_Challengeresult>(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_Challengeresult));
    }
    /// <summary>
    /// 説明: 玩家戰鬥結束結果 回傳資訊 ApiClass.Player_Ranking_Realtime_Challengeresult
    /// </summary>
    public APIClass.Player_Ranking_Realtime_Challengeresult GetPlayer_Ranking_Realtime_Challengeresult()
    {
        return mPlayer_Ranking_Realtime_Challengeresult;
    }
}
