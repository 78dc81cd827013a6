/*
 * Asks the server to level up one guardian by sending guardian_id in a POST form, and registers
 * OnPlayer_Guardian_Lv_Up so the reply is parsed into mPlayer_Guardian_Lv_Up.
 * GetPlayer_Guardian_Lv_Up returns that cached result, which stays as the last parsed reply until
 * the next one overwrites it.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    ///説明 : 守護神升級
    /// </summary>
    /// <param name="guardian_id">守護神ID</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Guardian_Lv_Up(int guardian_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Guardian_Lv_Up), callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        // guardian_id is added as an int here, while the one-key level-up call takes it as a
        // string.
        form.Add("guardian_id", guardian_id);
        HttpRequestToServer(ACTION_PLAYER_GUARDIAN_LV_UP, form, RequestType.POST, pack, lockButton);
    }

    private void OnPlayer_Guardian_Lv_Up(DataPack pack)
    {
        mPlayer_Guardian_Lv_Up = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Guardian_Lv_Up>(pack.apiText, typeof(APIClass.Player_Guardian_Lv_Up));
    }
    /// <summary>
    /// 説明 : 守護神升級回傳資訊 ApiClass.Player_Guardian_Lv_Up
    /// </summary>
    public APIClass.Player_Guardian_Lv_Up GetPlayer_Guardian_Lv_Up()
    {
        return mPlayer_Guardian_Lv_Up;
    }
}
