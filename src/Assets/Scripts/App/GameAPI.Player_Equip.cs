using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    ///説明 : 玩家升階
    /// </summary>
    /// <param name="unit_id">Unit_ID</param>
    /// <param name="quality_up_list">Equip_ID</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Equip_Quality_Up(int unit_id, int[] quality_up_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("unit_id", unit_id);
        form.Add("quality_up_list", quality_up_list);
        HttpRequestToServer(ACTION_PLAYER_EQUIP_QUALITY_UP, form, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// 説明 : 玩家星級降低
    /// </summary>
    /// <param name="unit_id">Unit_ID</param>
    /// <param name="equip_type">Equip_Type</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Equip_Star_Down(int unit_id, int equip_type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("unit_id", unit_id);
        form.Add("equip_type", equip_type);
        HttpRequestToServer(ACTION_PLAYER_EQUIP_STAR_DOWN, form, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// 説明 : 玩家星級提升
    /// </summary>
    /// <param name="unit_id">Unit_ID</param>
    /// <param name="equip_type">Equip_Type</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Equip_Star_Up(int unit_id, int equip_type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("unit_id", unit_id);
        form.Add("equip_type", equip_type);
        HttpRequestToServer(ACTION_PLAYER_EQUIP_STAR_UP, form, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    ///説明 : 玩家裝備强化
    /// </summary>
    /// <param name="strengthen_list">Strengthen_List</param>
                            
    /// <param name="callback">OnCallback</param>
    /// <param name="lockButton">point of butten ' true ' of lock</param>
    /// <param name="userData">Object of UserData</param>
    public void Player_Equip_Strengthen(Dictionary<string, int[]> strengthen_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> form = new Dictionary<string, object>();
        form.Add("strengthen_list", strengthen_list);
        HttpRequestToServer(ACTION_PLAYER_EQUIP_STRENGTHEN, form, RequestType.POST, pack, lockButton);
    }
}
