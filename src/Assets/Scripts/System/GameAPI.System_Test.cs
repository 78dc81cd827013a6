using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
	#region Request
	/// <summary>
	/// V賽報隊伍
	/// </summary>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Corps_War_Register(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Corps_War_Register, callback, userData);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_WAR_REGISTER, null, RequestType.GET, lp, lockButton);
	}

	private void OnSystem_Corps_War_Register(DataPack pack)
	{
		mSystem_Corps_War_Register = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Corps_War_Register>(pack.apiText, typeof(APIClass.System_Corps_War_Register), null) as APIClass.System_Corps_War_Register;
	}
    /// <summary>
    /// 取得V賽報隊伍結果
    /// </summary>
    /// <returns>The system_ corps_ war_ register.</returns>
    public APIClass.System_Corps_War_Register GetSystem_Corps_War_Register(){
        return mSystem_Corps_War_Register;
    }

	/// <summary>
	/// 接收unity端傳過來的錯誤
	/// </summary>
	/// <param name="condition">Condition.</param>
	/// <param name="stack_trace">Stack trace.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Error_Report(string condition, string stack_trace, OnCallback callback = null, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(null, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("condition", condition);
		dict.Add("stack_trace", stack_trace);
		HttpRequestToServer(ACTION_SYSTEM_ERROR_REPORT, dict, RequestType.POST, lp, lockButton);
	}

	/// <summary>
	/// 取得對應類型和語系的公告
	/// </summary>
	/// <param name="type">公告類型(1:主畫面公告,2:新聞公告)</param>
	/// <param name="language">語言</param>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Get_Banner(int type, string language, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Get_Banner, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("type", type);
		dict.Add("language", language);
		HttpRequestToServer(ACTION_SYSTEM_GET_BANNER, dict, RequestType.POST, lp, lockButton);
	}

	private void OnSystem_Get_Banner(DataPack pack)
	{
		mSystem_Get_Banner = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Get_Banner>(pack.apiText, typeof(APIClass.System_Get_Banner), null) as APIClass.System_Get_Banner;
	}
    /// <summary>
    /// 取得對應類型和語系的公告
    /// </summary>
    /// <returns>The system_ get_ banner.</returns>
    public APIClass.System_Get_Banner GetSystem_Get_Banner(){
        return mSystem_Get_Banner;
    }

    /// <summary>
    /// 要求跑馬燈
    /// </summary>
    /// <param name="callback">Callback.</param>
    /// <param name="lockButton">If set to <c>true</c> lock button.</param>
    /// <param name="userData">User data.</param>
    public void System_Get_Marquee(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Get_Marquee, callback, userData);
		HttpRequestToServer(ACTION_SYSTEM_GET_MARQUEE, null, RequestType.GET, lp, lockButton);
	}
	private void OnSystem_Get_Marquee(DataPack pack)
	{
		mSystem_Get_Marquee = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Get_Marquee>(pack.apiText, typeof(APIClass.System_Get_Marquee), null) as APIClass.System_Get_Marquee;
	}
    /// <summary>
    /// 跑馬燈內容
    /// </summary>
    /// <returns>The system_ get_ marquee.</returns>
    public APIClass.System_Get_Marquee GetSystem_Get_Marquee(){
        return mSystem_Get_Marquee;
    }

    /// <summary>
    /// 取得ConfigInfo
    /// </summary>
    /// <param name="callback">Callback.</param>
    /// <param name="lockButton">If set to <c>true</c> lock button.</param>
    /// <param name="userData">User data.</param>
    public void System_Get_Setting(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Get_Setting, callback, userData);
		HttpRequestToServer(ACTION_SYSTEM_GET_SETTING, null, RequestType.GET, lp, lockButton);
	}
	private void OnSystem_Get_Setting(DataPack pack)
	{
		mSystem_Get_Setting = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Get_Setting>(pack.apiText, typeof(APIClass.System_Get_Setting), null) as APIClass.System_Get_Setting;
	}
    /// <summary>
    /// The system_ get_ setting.
    /// </summary>
    /// <returns>The system_ get_ setting.</returns>
    public APIClass.System_Get_Setting GetSystem_Get_Setting(){
        return mSystem_Get_Setting;
    }

	/// <summary>
	/// 修理防禦都市建築
	/// </summary>
	/// <param name="city_id">City_id.</param>
	/// <param name="building_id">Building_id.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Mend_Building(string city_id, string building_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Mend_Building, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("city_id", city_id);
		dict.Add("building_id", building_id);
		HttpRequestToServer(ACTION_SYSTEM_MEND_BUILDING, dict, RequestType.POST, lp, lockButton);
	}

	private void OnSystem_Mend_Building(DataPack pack)
	{
		mSystem_Mend_Building = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Mend_Building>(pack.apiText, typeof(APIClass.System_Mend_Building), null) as APIClass.System_Mend_Building;
		foreach (string city_id in mSystem_Mend_Building.city_info.Keys)
		{
			if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info.ContainsKey(city_id))
			{
				MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[city_id].hp = mSystem_Mend_Building.city_info[city_id].hp;
				MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[city_id].lv = mSystem_Mend_Building.city_info[city_id].lv;
                MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[city_id].isdamage = mSystem_Mend_Building.city_info[city_id].isdamage;
                MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[city_id].maxhp = mSystem_Mend_Building.city_info[city_id].maxhp;
			}
		}
	}
    /// <summary>
    /// 取得修理防禦都市建築
    /// </summary>
    /// <returns>The system_ mend_ building.</returns>
    public APIClass.System_Mend_Building GetSystem_Mend_Building(){
        return mSystem_Mend_Building;
    }

	/// <summary>
	/// 神話兌換
	/// </summary>
	/// <param name="token_id">Token identifier.</param>
	/// <param name="amount">Amount.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Myth_Convert(string token_id, int amount, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(null, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("token_id", token_id);
		dict.Add("amount", amount);
		HttpRequestToServer(ACTION_SYSTEM_MYTH_CONVERT, dict, RequestType.POST, lp, lockButton);
	}

	/// <summary>
	/// 要求取得神話列表
	/// </summary>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Myth_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Myth_List, callback, userData);
		HttpRequestToServer(ACTION_SYSTEM_MYTH_LIST, null, RequestType.GET, lp, lockButton);
	}
	private void OnSystem_Myth_List(DataPack pack)
	{
		mSystem_Myth_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Myth_List>(pack.apiText, typeof(APIClass.System_Myth_List), null) as APIClass.System_Myth_List;
	}
	public APIClass.System_Myth_List GetSystem_Myth_List(){
		return mSystem_Myth_List;
	}

	/// <summary>
	/// 神話解鎖
	/// </summary>
	/// <param name="myth_id">神話id</param>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Myth_Unlock(string myth_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(null, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("myth_id", myth_id);
		HttpRequestToServer(ACTION_SYSTEM_MYTH_UNLOCK, dict, RequestType.POST, lp, lockButton);
	}

	/// <summary>
	/// 神話升級
	/// </summary>
	/// <param name="myth_id">Myth_id.</param>
	/// <param name="amount">Amount.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Myth_Upgrade(string myth_id, int amount, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Myth_Upgrade, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("myth_id", myth_id);
		dict.Add("amount", amount);
		HttpRequestToServer(ACTION_SYSTEM_MYTH_UPGRADE, dict, RequestType.POST, lp, lockButton);
	}
	private void OnSystem_Myth_Upgrade(DataPack pack)
	{
		mSystem_Myth_Upgrade = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Myth_Upgrade>(pack.apiText, typeof(APIClass.System_Myth_Upgrade), null) as APIClass.System_Myth_Upgrade;
	}
	public APIClass.System_Myth_Upgrade GetSystem_Myth_Upgrade(){
		return mSystem_Myth_Upgrade;
	}

    /// <summary>
    /// 領取結算獎勵
    /// </summary>
    /// <param name="groupKey">Group key.</param>
    /// <param name="callback">Callback.</param>
    /// <param name="lockButton">If set to <c>true</c> lock button.</param>
    /// <param name="userData">User data.</param>
    public void System_Receive_Collectreward(string groupKey, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Receive_Collectreward, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("group_id", groupKey);
		HttpRequestToServer(ACTION_SYSTEM_RECEIVE_COLLECTREWARD, dict, RequestType.POST, lp, lockButton);
	}
	private void OnSystem_Receive_Collectreward(DataPack pack)
	{
		mSystem_Receive_Collectreward = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Receive_Collectreward>(pack.apiText, typeof(APIClass.System_Receive_Collectreward), null) as APIClass.System_Receive_Collectreward;
	}
    /// <summary>
    /// 取得領取結算獎勵
    /// </summary>
    /// <returns>The system_ receive_ collectreward.</returns>
    public APIClass.System_Receive_Collectreward GetSystem_Receive_Collectreward(){
        return mSystem_Receive_Collectreward;
    }

	/// <summary>
	/// 系統獎勵
	/// </summary>
	/// <param name="reward_id">Reward id.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Receive_Systemreward(string reward_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Receive_Systemreward, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("reward_id", reward_id);
		HttpRequestToServer(ACTION_SYSTEM_RECEIVE_SYSTEMREWARD, dict, RequestType.POST, lp, lockButton);
	}
	private void OnSystem_Receive_Systemreward(DataPack pack)
	{
		mSystem_Receive_Systemreward = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Receive_Systemreward>(pack.apiText, typeof(APIClass.System_Receive_Systemreward), null) as APIClass.System_Receive_Systemreward;
	}
	/// <summary>
	/// 系統獎勵
	/// </summary>
	/// <returns>The system_ receive_ systemreward.</returns>
	public APIClass.System_Receive_Systemreward GetSystem_Receive_Systemreward()
	{
		return mSystem_Receive_Systemreward;
	}

	/// <summary>
	/// 重置軍團戰的次數
	/// </summary>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Reset_Corps_War_Count(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(null, callback, userData);
		HttpRequestToServer(ACTION_SYSTEM_RESET_CORPS_WAR_COUNT, null, RequestType.GET, lp, lockButton);
	}

    /// <summary>
    /// 設置進攻城池
    /// </summary>
    /// <param name="city_id">City_id.</param>
    /// <param name="callback">Callback.</param>
    /// <param name="lockButton">If set to <c>true</c> lock button.</param>
    /// <param name="userData">User data.</param>
    public void System_Select_Attack_City(string city_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Select_Attack_City, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("city_id", city_id);
		HttpRequestToServer(ACTION_SYSTEM_SELECT_ATTACK_CITY, dict, RequestType.POST, lp, lockButton);
	}
	private void OnSystem_Select_Attack_City(DataPack pack)
	{
		mSystem_Select_Attack_City = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Select_Attack_City>(pack.apiText, typeof(APIClass.System_Select_Attack_City), null) as APIClass.System_Select_Attack_City;
	}
    /// <summary>
    /// The system_ select_ attack_ city.
    /// </summary>
    /// <returns>The system_ select_ attack_ city.</returns>
    public APIClass.System_Select_Attack_City GetSystem_Select_Attack_City(){
        return mSystem_Select_Attack_City;
    }

	/// <summary>
	/// 設置遊戲 玩家設定
	/// </summary>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Set_Setting(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(null, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("language", MonoBehaviourSingleton<GameManager>.Instance.Language); // 玩家語言
		dict.Add("push_notification_on", MonoBehaviourSingleton<GameManager>.Instance.IsNotificationOn ? 1 : 0); // 推播開啟
		HttpRequestToServer(ACTION_SYSTEM_SET_SETTING, dict, RequestType.POST, lp, lockButton);
	}
	/// <summary>
	/// 設置V賽類型
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Setting_Corps_War_Type(int type, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Setting_Corps_War_Type, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("type", type);
		HttpRequestToServer(ACTION_SYSTEM_SETTING_CORPS_WAR_TYPE, dict, RequestType.POST, lp, lockButton);
	}
	private void OnSystem_Setting_Corps_War_Type(DataPack pack)
	{
		mSystem_Setting_Corps_War_Type = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Setting_Corps_War_Type>(pack.apiText, typeof(APIClass.System_Setting_Corps_War_Type), null) as APIClass.System_Setting_Corps_War_Type;
	}
	/// <summary>
	/// 設置V賽類型
	/// </summary>
	/// <returns>The system_ setting_ corps_ war_ type.</returns>
	public APIClass.System_Setting_Corps_War_Type GetSystem_Setting_Corps_War_Type()
	{
		return mSystem_Setting_Corps_War_Type;
	}

	/// <summary>
	/// 時間加法
	/// </summary>
	/// <param name="add_day">Add day.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="lockButton">If set to <c>true</c> lock button.</param>
	/// <param name="userData">User data.</param>
	public void System_Setting_Time_At(int add_day, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(null, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("add_day", add_day);
		HttpRequestToServer(ACTION_SYSTEM_SETTING_TIME_AT, dict, RequestType.POST, lp, lockButton);
	}

    /// <summary>
    /// 要求區域清單
    /// </summary>
    /// <param name="callback">Callback.</param>
    /// <param name="lockButton">If set to <c>true</c> lock button.</param>
    /// <param name="userData">User data.</param>
    public void System_Spot_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(OnSystem_Spot_List, callback, userData);
		HttpRequestToServer(ACTION_SYSTEM_SPOT_LIST, null, RequestType.GET, lp, lockButton);
	}
	private void OnSystem_Spot_List(DataPack pack)
	{
		mSystem_Spot_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.System_Spot_List>(pack.apiText, typeof(APIClass.System_Spot_List), null) as APIClass.System_Spot_List;
	}
    /// <summary>
    /// 取得區域清單
    /// </summary>
    /// <returns>The system_ spot_ list.</returns>
    public APIClass.System_Spot_List GetSystem_Spot_List(){
        return mSystem_Spot_List;
    }

    /// <summary>
    /// 設置區域清單
    /// </summary>
    /// <param name="spot_list">Spot_list.</param>
    /// <param name="callback">Callback.</param>
    /// <param name="lockButton">If set to <c>true</c> lock button.</param>
    /// <param name="userData">User data.</param>
    public void System_Spot_Set(string[] spot_list, OnCallback callback = null, bool lockButton = true, object userData = null)
	{
		ListenPack lp = createListenPack(null, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("spot_list", spot_list);
		HttpRequestToServer(ACTION_SYSTEM_SPOT_SET, dict, RequestType.POST, lp, lockButton);
	}

    #region 測試用

    public void Test_Add_Point(Dictionary<string, int> itemDic, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack lp = createListenPack(null, callback, userData);
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("point_list", itemDic);
        HttpRequestToServer(ACTION_TEST_ADD_POINT, dict, RequestType.POST, lp, lockButton);
    }

    public void Test_Item(Dictionary<string, int> itemDic,  OnCallback callback, bool lockButton = true, object userData = null)
	{
        ListenPack lp = createListenPack(null, callback, userData);
		Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("item_list", itemDic);
		HttpRequestToServer(ACTION_TEST_ITEM, dict, RequestType.POST, lp, lockButton);
	}

    public void Test_Quartz_Add(int point, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack lp = createListenPack(null, callback, userData);
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("point", point);
        HttpRequestToServer(ACTION_TEST_QUARTZ_ADD, dict, RequestType.POST, lp, lockButton);
    }

    public void Test_Unit_Equip_Reset(int[] unit_id_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack lp = createListenPack(null, callback, userData);
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("unit_id_list", unit_id_list);
        HttpRequestToServer(ACTION_TEST_UNIT_EQUIP_RESET, dict, RequestType.POST, lp, lockButton);
    }

    #endregion

    #endregion
	/// <summary>
	/// 平台ID
	/// </summary>
	/// <value>The platform I.</value>
	public string PlatformID { get { return m_PlatformID; } }
	public void SetPlatformID(string id)
	{
		m_PlatformID = id;
	}

	/// <summary>
	/// Token
	/// </summary>
	/// <value>The token.</value>
	public string Token { get { return m_Token; } }
	public void SetToken(string token)
	{
		m_Token = token;
	}

}
