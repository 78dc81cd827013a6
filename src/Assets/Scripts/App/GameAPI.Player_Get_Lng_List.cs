/*
 * Sends a GET for the player's lng list and, when the response arrives, parses it into the cached
 * mPlayer_Get_Lng_List, then stamps each lng_data entry with its dictionary key as its id; the
 * getter returns whatever was last parsed.
 */
using UnityEngine;
using System;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// 説明: 玩家武魂列表
    /// </summary>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Get_Lng_List(OnCallback callback = null, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnPlayer_Get_Lng_List), callback, userData);
        HttpRequestToServer(ACTION_PLAYER_GET_LNG_LIST, null, RequestType.GET, pack, lockButton);

    }

    private void OnPlayer_Get_Lng_List(DataPack pack)
    {
       
        mPlayer_Get_Lng_List = MonoBehaviourSingleton<ApiGenerator>.Instance. JSONPopulate<APIClass.Player_Get_Lng_List>(pack.apiText, typeof(APIClass.Player_Get_Lng_List));

        foreach (string k in mPlayer_Get_Lng_List.lng_data.Keys)
        {
            // The id field is overwritten with the key, so entries keep the key that identified
            // them even when read apart from the dictionary.
            mPlayer_Get_Lng_List.lng_data[k].id = k;
        }
    }
    /// <summary>
    /// 説明: 玩家武魂 回傳資訊 ApiClass.Player_Get_Lng_List
    /// </summary>
    public APIClass.Player_Get_Lng_List GetPlayer_Get_Lng_List()
    {
        return mPlayer_Get_Lng_List;
    }
}
