using System;
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : ElneRo.MonoBehaviourSingleton<GameAPI> {
	/// <summary>
	/// 수령받지 않은 보상을 수령한다.
	/// </summary>
	/// <param name='activity_id'>Activity_id.</param>
	/// <param name='aid'>Aid.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Grand_Total_Cost_Receive(System.String activity_id, System.String aid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Grand_Total_Cost_Receive, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("activity_id", activity_id);
		parameterTable.Add("aid", aid);
		HttpRequestToServer(ACTION_EVENT_GRAND_TOTAL_COST_RECEIVE, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>EVENT_GRAND_TOTAL_COST_RECEIVE 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Grand_Total_Cost_Receive(DataPack pack)
	{
		mEvent_Grand_Total_Cost_Receive = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Grand_Total_Cost_Receive>(pack.apiText, typeof(APIClass.Event_Grand_Total_Cost_Receive)) as APIClass.Event_Grand_Total_Cost_Receive;

	}
	public APIClass.Event_Grand_Total_Cost_Receive GetEvent_Grand_Total_Cost_Receive() {
		return mEvent_Grand_Total_Cost_Receive;
	}

	/// <summary>
	/// 이벤트 IAP를 가져온다
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Iap_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Iap_List, callback, userData);
		HttpRequestToServer(ACTION_EVENT_IAP_LIST, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>EVENT_IAP_LIST 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Iap_List(DataPack pack)
	{
		mEvent_Iap_List = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Iap_List>(pack.apiText, typeof(APIClass.Event_Iap_List)) as APIClass.Event_Iap_List;

	}
	public APIClass.Event_Iap_List GetEvent_Iap_List() {
		return mEvent_Iap_List;
	}

	/// <summary>
	/// 이벤트 IAP 그룹을 읽음 처리한다
	/// </summary>
	/// <param name='iap_group_id'>Iap group identifier.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Iap_Read(System.String iap_group_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("iap_group_id", iap_group_id);
		HttpRequestToServer(ACTION_EVENT_IAP_READ, parameterTable, RequestType.POST, pack, lockButton);
	}

	/// <summary>
	/// 구매하면 받을수 있는 보상 리스트를 가져온다.
	/// </summary>
	/// <param name='activity_id'>Activity_id.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_List_Of_Awards(System.String activity_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_List_Of_Awards, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("activity_id", activity_id);
		HttpRequestToServer(ACTION_EVENT_LIST_OF_AWARDS, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>EVENT_LIST_OF_AWARDS 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_List_Of_Awards(DataPack pack)
	{
		mEvent_List_Of_Awards = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_List_Of_Awards>(pack.apiText, typeof(APIClass.Event_List_Of_Awards)) as APIClass.Event_List_Of_Awards;

	}
	public APIClass.Event_List_Of_Awards GetEvent_List_Of_Awards() {
		return mEvent_List_Of_Awards;
	}

	/// <summary>
	/// 로비에서 진행중인 이벤트 및 이벤트 잠금 해제 가능 목록을 가져온다.
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Lobby_Event_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Lobby_Event_List, callback, userData);
		HttpRequestToServer(ACTION_EVENT_LOBBY_EVENT_LIST, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>EVENT_LOBBY_EVENT_LIST 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Lobby_Event_List(DataPack pack)
	{
		mEvent_Lobby_Event_List = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Lobby_Event_List>(pack.apiText, typeof(APIClass.Event_Lobby_Event_List)) as APIClass.Event_Lobby_Event_List;

	}
	public APIClass.Event_Lobby_Event_List GetEvent_Lobby_Event_List() {
		return mEvent_Lobby_Event_List;
	}

	/// <summary>
	/// 로비에서 이벤트 아이콘을 가져온다 이벤트 버튼에 표시할 이벤트 아이콘이다.
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Lobby_Icon_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Lobby_Icon_List, callback, userData);
		HttpRequestToServer(ACTION_EVENT_LOBBY_ICON_LIST, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>EVENT_LOBBY_ICON_LIST 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Lobby_Icon_List(DataPack pack)
	{
		mEvent_Lobby_Icon_List = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Lobby_Icon_List>(pack.apiText, typeof(APIClass.Event_Lobby_Icon_List)) as APIClass.Event_Lobby_Icon_List;

	}
	public APIClass.Event_Lobby_Icon_List GetEvent_Lobby_Icon_List() {
		return mEvent_Lobby_Icon_List;
	}

	/// <summary>
	/// Event_pvp 전투 완료
	/// </summary>
	/// <param name='is_win'>Is_win.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Pvp_Fight_End(System.Int32 is_win, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Pvp_Fight_End, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("is_win", is_win);
		HttpRequestToServer(ACTION_EVENT_PVP_FIGHT_END, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>EVENT_PVP_FIGHT_END 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Pvp_Fight_End(DataPack pack)
	{
		mEvent_Pvp_Fight_End = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Pvp_Fight_End>(pack.apiText, typeof(APIClass.Event_Pvp_Fight_End)) as APIClass.Event_Pvp_Fight_End;

	}
	public APIClass.Event_Pvp_Fight_End GetEvent_Pvp_Fight_End() {
		return mEvent_Pvp_Fight_End;
	}

	/// <summary>
	/// Event_pvp 전투 요청
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Pvp_Fight_Start(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Pvp_Fight_Start, callback, userData);
		HttpRequestToServer(ACTION_EVENT_PVP_FIGHT_START, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>EVENT_PVP_FIGHT_START 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Pvp_Fight_Start(DataPack pack)
	{
		mEvent_Pvp_Fight_Start = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Pvp_Fight_Start>(pack.apiText, typeof(APIClass.Event_Pvp_Fight_Start)) as APIClass.Event_Pvp_Fight_Start;

	}
	public APIClass.Event_Pvp_Fight_Start GetEvent_Pvp_Fight_Start() {
		return mEvent_Pvp_Fight_Start;
	}

	/// <summary>
	/// Event_Pvp 랭킹 및 미션정보
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Pvp_Info(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Pvp_Info, callback, userData);
		HttpRequestToServer(ACTION_EVENT_PVP_INFO, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>EVENT_PVP_INFO 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Pvp_Info(DataPack pack)
	{
		mEvent_Pvp_Info = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Pvp_Info>(pack.apiText, typeof(APIClass.Event_Pvp_Info)) as APIClass.Event_Pvp_Info;

	}
	public APIClass.Event_Pvp_Info GetEvent_Pvp_Info() {
		return mEvent_Pvp_Info;
	}

	/// <summary>
	/// 달성한 모든 PVP 미션에 대한 보상수령
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Pvp_Mission_Claim_All(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Pvp_Mission_Claim_All, callback, userData);
		HttpRequestToServer(ACTION_EVENT_PVP_MISSION_CLAIM_ALL, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>EVENT_PVP_MISSION_CLAIM_ALL 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Pvp_Mission_Claim_All(DataPack pack)
	{
		mEvent_Pvp_Mission_Claim_All = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Pvp_Mission_Claim_All>(pack.apiText, typeof(APIClass.Event_Pvp_Mission_Claim_All)) as APIClass.Event_Pvp_Mission_Claim_All;

	}
	public APIClass.Event_Pvp_Mission_Claim_All GetEvent_Pvp_Mission_Claim_All() {
		return mEvent_Pvp_Mission_Claim_All;
	}

	/// <summary>
	/// PVP 미션완료 리퀘스트 및 보상 가져오기
	/// </summary>
	/// <param name='mission_id'>Mission_id.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Pvp_Mission_Complete(System.String mission_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Pvp_Mission_Complete, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("mission_id", mission_id);
		HttpRequestToServer(ACTION_EVENT_PVP_MISSION_COMPLETE, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>EVENT_PVP_MISSION_COMPLETE 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Pvp_Mission_Complete(DataPack pack)
	{
		mEvent_Pvp_Mission_Complete = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Pvp_Mission_Complete>(pack.apiText, typeof(APIClass.Event_Pvp_Mission_Complete)) as APIClass.Event_Pvp_Mission_Complete;

	}
	public APIClass.Event_Pvp_Mission_Complete GetEvent_Pvp_Mission_Complete() {
		return mEvent_Pvp_Mission_Complete;
	}

	/// <summary>
	/// PVP 미션목록 가져오기
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Pvp_Mission_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Pvp_Mission_List, callback, userData);
		HttpRequestToServer(ACTION_EVENT_PVP_MISSION_LIST, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>EVENT_PVP_MISSION_LIST 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Pvp_Mission_List(DataPack pack)
	{
		mEvent_Pvp_Mission_List = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Pvp_Mission_List>(pack.apiText, typeof(APIClass.Event_Pvp_Mission_List)) as APIClass.Event_Pvp_Mission_List;

	}
	public APIClass.Event_Pvp_Mission_List GetEvent_Pvp_Mission_List() {
		return mEvent_Pvp_Mission_List;
	}

	/// <summary>
	/// Event Pvp 유닛 랭킹을 가져온다
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Pvp_Unit_Ranking(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Pvp_Unit_Ranking, callback, userData);
		HttpRequestToServer(ACTION_EVENT_PVP_UNIT_RANKING, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>EVENT_PVP_UNIT_RANKING 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Pvp_Unit_Ranking(DataPack pack)
	{
		mEvent_Pvp_Unit_Ranking = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Pvp_Unit_Ranking>(pack.apiText, typeof(APIClass.Event_Pvp_Unit_Ranking)) as APIClass.Event_Pvp_Unit_Ranking;

	}
	public APIClass.Event_Pvp_Unit_Ranking GetEvent_Pvp_Unit_Ranking() {
		return mEvent_Pvp_Unit_Ranking;
	}

	/// <summary>
	/// 수령받지 않은 보상을 수령한다.
	/// </summary>
	/// <param name='activity_id'>Activity_id.</param>
	/// <param name='store_id'>Store_id.</param>
	/// <param name='buy_count'>Buy_count.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Shop_Bonus_Receive(System.String activity_id, System.String store_id, System.Int32 buy_count, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Shop_Bonus_Receive, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("activity_id", activity_id);
		parameterTable.Add("store_id", store_id);
		parameterTable.Add("buy_count", buy_count);
		HttpRequestToServer(ACTION_EVENT_SHOP_BONUS_RECEIVE, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>EVENT_SHOP_BONUS_RECEIVE 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Shop_Bonus_Receive(DataPack pack)
	{
		mEvent_Shop_Bonus_Receive = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Shop_Bonus_Receive>(pack.apiText, typeof(APIClass.Event_Shop_Bonus_Receive)) as APIClass.Event_Shop_Bonus_Receive;

	}
	public APIClass.Event_Shop_Bonus_Receive GetEvent_Shop_Bonus_Receive() {
		return mEvent_Shop_Bonus_Receive;
	}

	/// <summary>
	/// 수령받지 않은 보상을 수령한다.
	/// </summary>
	/// <param name='activity_id'>Activity_id.</param>
	/// <param name='store_id'>Store_id.</param>
	/// <param name='buy_count'>Buy_count.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Shop_Sale_Receive(System.String activity_id, System.String store_id, System.Int32 buy_count, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Shop_Sale_Receive, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("activity_id", activity_id);
		parameterTable.Add("store_id", store_id);
		parameterTable.Add("buy_count", buy_count);
		HttpRequestToServer(ACTION_EVENT_SHOP_SALE_RECEIVE, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>EVENT_SHOP_SALE_RECEIVE 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Shop_Sale_Receive(DataPack pack)
	{
		mEvent_Shop_Sale_Receive = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Shop_Sale_Receive>(pack.apiText, typeof(APIClass.Event_Shop_Sale_Receive)) as APIClass.Event_Shop_Sale_Receive;

	}
	public APIClass.Event_Shop_Sale_Receive GetEvent_Shop_Sale_Receive() {
		return mEvent_Shop_Sale_Receive;
	}

	/// <summary>
	/// 수령받지 않은 보상을 수령한다.
	/// </summary>
	/// <param name='activity_id'>Activity_id.</param>
	/// <param name='aid'>Aid.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Single_Cost_Receive(System.String activity_id, System.String aid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Single_Cost_Receive, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("activity_id", activity_id);
		parameterTable.Add("aid", aid);
		HttpRequestToServer(ACTION_EVENT_SINGLE_COST_RECEIVE, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>EVENT_SINGLE_COST_RECEIVE 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Single_Cost_Receive(DataPack pack)
	{
		mEvent_Single_Cost_Receive = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Single_Cost_Receive>(pack.apiText, typeof(APIClass.Event_Single_Cost_Receive)) as APIClass.Event_Single_Cost_Receive;

	}
	public APIClass.Event_Single_Cost_Receive GetEvent_Single_Cost_Receive() {
		return mEvent_Single_Cost_Receive;
	}

	/// <summary>
	/// 뽑기 상품 목록 데이터를 가져온다.
	/// </summary>
	/// <param name='activity_id'>Activity_id.</param>
	/// <param name='aid'>Aid.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Turntable_List_Receive(System.String activity_id, System.String aid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Turntable_List_Receive, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("activity_id", activity_id);
		parameterTable.Add("aid", aid);
		HttpRequestToServer(ACTION_EVENT_TURNTABLE_LIST_RECEIVE, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>EVENT_TURNTABLE_LIST_RECEIVE 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Turntable_List_Receive(DataPack pack)
	{
		mEvent_Turntable_List_Receive = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Turntable_List_Receive>(pack.apiText, typeof(APIClass.Event_Turntable_List_Receive)) as APIClass.Event_Turntable_List_Receive;

	}
	public APIClass.Event_Turntable_List_Receive GetEvent_Turntable_List_Receive() {
		return mEvent_Turntable_List_Receive;
	}

	/// <summary>
	/// 룰렛(뽑기)를 뽑는다.
	/// </summary>
	/// <param name='activity_id'>Activity_id.</param>
	/// <param name='buy_count'>Buy_count.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Turntable_Lottery(System.String activity_id, System.Int32 buy_count, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Turntable_Lottery, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("activity_id", activity_id);
		parameterTable.Add("buy_count", buy_count);
		HttpRequestToServer(ACTION_EVENT_TURNTABLE_LOTTERY, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>EVENT_TURNTABLE_LOTTERY 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Turntable_Lottery(DataPack pack)
	{
		mEvent_Turntable_Lottery = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Turntable_Lottery>(pack.apiText, typeof(APIClass.Event_Turntable_Lottery)) as APIClass.Event_Turntable_Lottery;

	}
	public APIClass.Event_Turntable_Lottery GetEvent_Turntable_Lottery() {
		return mEvent_Turntable_Lottery;
	}

	/// <summary>
	/// 유닛 뽑기 미션처리
	/// </summary>
	/// <param name='activity_id'>Activity_id.</param>
	/// <param name='mission_id'>Mission_id.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Event_Unit_Mission_Receive(System.String activity_id, System.String mission_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnEvent_Unit_Mission_Receive, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("activity_id", activity_id);
		parameterTable.Add("mission_id", mission_id);
		HttpRequestToServer(ACTION_EVENT_UNIT_MISSION_RECEIVE, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>EVENT_UNIT_MISSION_RECEIVE 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnEvent_Unit_Mission_Receive(DataPack pack)
	{
		mEvent_Unit_Mission_Receive = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Event_Unit_Mission_Receive>(pack.apiText, typeof(APIClass.Event_Unit_Mission_Receive)) as APIClass.Event_Unit_Mission_Receive;

	}
	public APIClass.Event_Unit_Mission_Receive GetEvent_Unit_Mission_Receive() {
		return mEvent_Unit_Mission_Receive;
	}

	/// <summary>
	/// 조각을 이용하여 즉시 완료하도록 한다.
	/// </summary>
	/// <param name='map_id'>Map_id.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Explore_Explore_Finish_Quartz(System.String map_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("map_id", map_id);
		HttpRequestToServer(ACTION_EXPLORE_EXPLORE_FINISH_QUARTZ, parameterTable, RequestType.POST, pack, lockButton);
	}

	/// <summary>
	/// 탐색 맵을 잠금 해제한다
	/// </summary>
	/// <param name='map_id'>Map_id.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Explore_Explore_Id_Unlock(System.String map_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("map_id", map_id);
		HttpRequestToServer(ACTION_EXPLORE_EXPLORE_ID_UNLOCK, parameterTable, RequestType.POST, pack, lockButton);
	}

	/// <summary>
	/// 레벨을 올려준다.
	/// </summary>
	/// <param name='map_id'>Map_id.</param>
	/// <param name='useItem'>Use item.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Explore_Explore_Lv_Up(System.String map_id, System.Boolean useItem, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("map_id", map_id);
		parameterTable.Add("useItem", useItem);
		HttpRequestToServer(ACTION_EXPLORE_EXPLORE_LV_UP, parameterTable, RequestType.POST, pack, lockButton);
	}

	/// <summary>
	/// 보상을 수령한다.
	/// </summary>
	/// <param name='map_id'>Map_id.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Explore_Explore_Receive_Award(System.String map_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnExplore_Explore_Receive_Award, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("map_id", map_id);
		HttpRequestToServer(ACTION_EXPLORE_EXPLORE_RECEIVE_AWARD, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>EXPLORE_EXPLORE_RECEIVE_AWARD 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnExplore_Explore_Receive_Award(DataPack pack)
	{
		mExplore_Explore_Receive_Award = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Explore_Explore_Receive_Award>(pack.apiText, typeof(APIClass.Explore_Explore_Receive_Award)) as APIClass.Explore_Explore_Receive_Award;

	}
	public APIClass.Explore_Explore_Receive_Award GetExplore_Explore_Receive_Award() {
		return mExplore_Explore_Receive_Award;
	}

	/// <param name='map_id'>Map_id.</param>
	/// <param name='difficulty_type'>Difficulty_type.</param>
	/// <param name='unit_list'>Unit_list.</param>
	/// <param name='explore_timereward_id'>Explore_timereward_id.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Explore_Explore_Start(System.String map_id, System.Int32 difficulty_type, System.String[] unit_list, System.Int32 explore_timereward_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("map_id", map_id);
		parameterTable.Add("difficulty_type", difficulty_type);
		parameterTable.Add("unit_list", unit_list);
		parameterTable.Add("explore_timereward_id", explore_timereward_id);
		HttpRequestToServer(ACTION_EXPLORE_EXPLORE_START, parameterTable, RequestType.POST, pack, lockButton);
	}

	/// <summary>
	/// 탐색표와 현재 진행상황을 가져온다
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Explore_Get_Explore_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnExplore_Get_Explore_List, callback, userData);
		HttpRequestToServer(ACTION_EXPLORE_GET_EXPLORE_LIST, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>EXPLORE_GET_EXPLORE_LIST 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnExplore_Get_Explore_List(DataPack pack)
	{
		mExplore_Get_Explore_List = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Explore_Get_Explore_List>(pack.apiText, typeof(APIClass.Explore_Get_Explore_List)) as APIClass.Explore_Get_Explore_List;

	}
	public APIClass.Explore_Get_Explore_List GetExplore_Get_Explore_List() {
		return mExplore_Get_Explore_List;
	}

	/// <summary>
	/// 친구 요청을 수락
	/// </summary>
	/// <param name='uid'>Uid.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Friend_Agree(System.String uid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnFriend_Agree, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("uid", uid);
		HttpRequestToServer(ACTION_FRIEND_AGREE, parameterTable, RequestType.POST, pack, lockButton);
	}
	/// <summary>FRIEND_AGREE 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnFriend_Agree(DataPack pack)
	{
		mFriend_Agree = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Friend_Agree>(pack.apiText, typeof(APIClass.Friend_Agree)) as APIClass.Friend_Agree;

	}
	public APIClass.Friend_Agree GetFriend_Agree() {
		return mFriend_Agree;
	}

	/// <summary>
	/// 친구 요청을 모두 수락
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Friend_Agree_All(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnFriend_Agree_All, callback, userData);
		HttpRequestToServer(ACTION_FRIEND_AGREE_ALL, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>FRIEND_AGREE_ALL 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnFriend_Agree_All(DataPack pack)
	{
		mFriend_Agree_All = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Friend_Agree_All>(pack.apiText, typeof(APIClass.Friend_Agree_All)) as APIClass.Friend_Agree_All;

	}
	public APIClass.Friend_Agree_All GetFriend_Agree_All() {
		return mFriend_Agree_All;
	}

	/// <summary>
	/// 친구 요청받은 목록 반환
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Friend_Agree_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnFriend_Agree_List, callback, userData);
		HttpRequestToServer(ACTION_FRIEND_AGREE_LIST, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>FRIEND_AGREE_LIST 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnFriend_Agree_List(DataPack pack)
	{
		mFriend_Agree_List = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Friend_Agree_List>(pack.apiText, typeof(APIClass.Friend_Agree_List)) as APIClass.Friend_Agree_List;

	}
	public APIClass.Friend_Agree_List GetFriend_Agree_List() {
		return mFriend_Agree_List;
	}

	/// <summary>
	/// 친구 요청 보냄 Uid는 유저가 입력한 ID
	/// </summary>
	/// <param name='uid'>Uid.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Friend_Apply(System.String uid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("uid", uid);
		HttpRequestToServer(ACTION_FRIEND_APPLY, parameterTable, RequestType.POST, pack, lockButton);
	}

	/// <summary>
	/// New알림 종료
	/// </summary>
	/// <param name='type'>Type.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Friend_Disable_New(System.Int32 type, OnCallback callback = null, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("type", type);
		HttpRequestToServer(ACTION_FRIEND_DISABLE_NEW, parameterTable, RequestType.POST, pack, lockButton);
	}

	/// <summary>
	/// 친구에게 우정포인트 선물하기
	/// </summary>
	/// <param name='uid'>Uid.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Friend_Giftap(System.String uid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("uid", uid);
		HttpRequestToServer(ACTION_FRIEND_GIFTAP, parameterTable, RequestType.POST, pack, lockButton);
	}

	/// <summary>
	/// 모든 친구에게 우정포인트 선물하기
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Friend_Giftap_All(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnFriend_Giftap_All, callback, userData);
		HttpRequestToServer(ACTION_FRIEND_GIFTAP_ALL, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>FRIEND_GIFTAP_ALL 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnFriend_Giftap_All(DataPack pack)
	{
		mFriend_Giftap_All = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Friend_Giftap_All>(pack.apiText, typeof(APIClass.Friend_Giftap_All)) as APIClass.Friend_Giftap_All;

	}
	public APIClass.Friend_Giftap_All GetFriend_Giftap_All() {
		return mFriend_Giftap_All;
	}

	/// <summary>
	/// 친구목록 반환
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Friend_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnFriend_List, callback, userData);
		HttpRequestToServer(ACTION_FRIEND_LIST, null, RequestType.GET, pack, lockButton);
	}
	/// <summary>FRIEND_LIST 요청 결과 처리</summary>
	/// <param name='pack'>데이터 팩</param>
	private void OnFriend_List(DataPack pack)
	{
		mFriend_List = ElneRo.ApiGenerator.Instance.JSONPopulate<APIClass.Friend_List>(pack.apiText, typeof(APIClass.Friend_List)) as APIClass.Friend_List;

	}
	public APIClass.Friend_List GetFriend_List() {
		return mFriend_List;
	}

	/// <summary>
	/// 보낸사람이 주는 우정포인트 수령하기
	/// </summary>
	/// <param name='uid'>Uid.</param>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Friend_Receiveap(System.String uid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		Dictionary<string, object> parameterTable = new Dictionary<string, object>();
		parameterTable.Add("uid", uid);
		HttpRequestToServer(ACTION_FRIEND_RECEIVEAP, parameterTable, RequestType.POST, pack, lockButton);
	}

	/// <summary>
	/// 보낸사람이 주는 우정포인트를 한번에 모두 수령하기
	/// </summary>
	/// <param name='callback'>Callback.</param>
	/// <param name='lockButton'>Lock button.</param>
	/// <param name='userData'>User data.</param>
	public void Friend_Receiveap_All(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(OnFriend_Receiveap_All, callback, userData);
		HttpRequestToServer(ACTION_FRIEND_RECEIVEAP_ALL, null, RequestType.GET, pack, lockButton);
	}
}
