/*
 * Sends the player's new nickname to the server in a POST form under new_nickname; no receive
 * handler is passed, so nothing here parses or stores the reply.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI> {

    /// 説明: 玩家修改暱稱
    public void Player_Modify_Nickname(string nickName, OnCallback callback, bool lockButton = true, object userData = null) {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("new_nickname", nickName);
        HttpRequestToServer(ACTION_PLAYER_MODIFY_NICKNAME, form, RequestType.POST, pack, lockButton);
    }

}
