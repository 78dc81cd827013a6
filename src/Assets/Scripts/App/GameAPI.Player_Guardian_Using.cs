using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    ///説明 : 玩家使用守護神
    /// </summary>
    /// <param name="guardian_id">守護神ID</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Guardian_Using(int guardian_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("guardian_id", guardian_id);
        HttpRequestToServer(ACTION_PLAYER_GUARDIAN_USING, form, RequestType.POST, pack, lockButton);
    }
}
