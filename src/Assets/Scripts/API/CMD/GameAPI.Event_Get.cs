/*
 * Client calls for event and activity endpoints, each made of three members: a request method, a
 * private handler and a getter. The request method pairs the handler with the caller's callback
 * and userData through createListenPack, builds the form fields, and sends the action constant
 * through HttpRequestToServer, passing lockButton on unchanged. The handler parses the response
 * text with ApiGenerator.JSONPopulate into a field for that endpoint, and the getter returns the
 * field, so it holds the most recent parsed response. Endpoints that take activity_id, alone or
 * with aid, use POST; those without parameters use GET with null params.
 */
using System.Collections.Generic;

public sealed partial class GameAPI
{

	/// <summary>
	/// Sends activity_id and aid as two POST fields in a dictionary built fresh on every call, so
	/// no two requests share parameters.
	/// </summary>
	public void Event_Firstv2_Transaction_Receive(System.String activity_id, System.String aid, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		// Bundles the parser for this endpoint with the caller's callback and userData into one
		// pack that goes with the request.
		var pack = createListenPack(new OnReceive(OnEvent_Firstv2_Transaction_Receive), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);
		param.Add("aid", aid);

		HttpRequestToServer(ACTION_EVENT_FIRSTV2_TRANSACTION_RECEIVE, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Firstv2_Transaction_Receive(GameAPI.DataPack pack)
	{
		// The as cast leaves the field null if JSONPopulate returns an object of another type, and
		// each new response replaces the earlier one.
		mEvent_Firstv2_Transaction_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Firstv2_Transaction_Receive>(pack.apiText, typeof(APIClass.Event_Firstv2_Transaction_Receive), null) as APIClass.Event_Firstv2_Transaction_Receive;
	}

	public APIClass.Event_Firstv2_Transaction_Receive GetEvent_Firstv2_Transaction_Receive()
	{
		// Returns the field exactly as the handler last set it; nothing here triggers a request.
		return mEvent_Firstv2_Transaction_Receive;
	}

	/// <summary>
	/// activity_id is the only POST field; the parsed result goes into the draw list field.
	/// </summary>
	public void Event_Get_Activity_Draw_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Activity_Draw_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_DRAW_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Activity_Draw_List(GameAPI.DataPack pack)
	{
		// Each endpoint writes only its own field, so parsing a draw list response leaves all
		// other cached results untouched.
		mEvent_Get_Activity_Draw_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Activity_Draw_List>(pack.apiText, typeof(APIClass.Event_Get_Activity_Draw_List), null) as APIClass.Event_Get_Activity_Draw_List;
	}

	public APIClass.Event_Get_Activity_Draw_List GetEvent_Get_Activity_Draw_List()
	{
		return mEvent_Get_Activity_Draw_List;
	}

	/// <summary>
	/// Same single activity_id POST shape as the draw list request, aimed at
	/// ACTION_EVENT_GET_ACTIVITY_FLOWERCARD_SEQUENCE.
	/// </summary>
	public void Event_Get_Activity_Flowercard_Sequence(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Activity_Flowercard_Sequence), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_FLOWERCARD_SEQUENCE, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Activity_Flowercard_Sequence(GameAPI.DataPack pack)
	{
		mEvent_Get_Activity_Flowercard_Sequence = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Activity_Flowercard_Sequence>(pack.apiText, typeof(APIClass.Event_Get_Activity_Flowercard_Sequence), null) as APIClass.Event_Get_Activity_Flowercard_Sequence;
	}

	public APIClass.Event_Get_Activity_Flowercard_Sequence GetEvent_Get_Activity_Flowercard_Sequence()
	{
		// One field per endpoint: requesting a second activity overwrites the first activity's
		// result, so read it for the activity that was just requested.
		return mEvent_Get_Activity_Flowercard_Sequence;
	}

	/// <summary>
	/// No parameters: a GET with null params, so only the callback, lockButton and userData vary
	/// between calls.
	/// </summary>
	public void Event_Get_Activity_List(GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Activity_List), callback, userData);

		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_LIST, null, RequestType.GET, pack, lockButton);
	}

	private void OnEvent_Get_Activity_List(GameAPI.DataPack pack)
	{
		// Replaces any activity list parsed earlier with the newest response.
		mEvent_Get_Activity_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Activity_List>(pack.apiText, typeof(APIClass.Event_Get_Activity_List), null) as APIClass.Event_Get_Activity_List;
	}

	public APIClass.Event_Get_Activity_List GetEvent_Get_Activity_List()
	{
		return mEvent_Get_Activity_List;
	}

	/// <summary>
	/// Single activity_id POST; lockButton defaults to true and is forwarded as given.
	/// </summary>
	public void Event_Get_Activity_Lv_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Activity_Lv_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_LV_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Activity_Lv_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Activity_Lv_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Activity_Lv_List>(pack.apiText, typeof(APIClass.Event_Get_Activity_Lv_List), null) as APIClass.Event_Get_Activity_Lv_List;
	}

	public APIClass.Event_Get_Activity_Lv_List GetEvent_Get_Activity_Lv_List()
	{
		// Returns the level list from the latest response, whichever activity it was requested
		// for.
		return mEvent_Get_Activity_Lv_List;
	}

	/// <summary>
	/// Single activity_id POST to the ranking list action.
	/// </summary>
	public void Event_Get_Activity_Ranking_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Activity_Ranking_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_RANKING_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Activity_Ranking_List(GameAPI.DataPack pack)
	{
		// Parses the ranking response into its own field, leaving the activity list and other
		// results as they were.
		mEvent_Get_Activity_Ranking_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Activity_Ranking_List>(pack.apiText, typeof(APIClass.Event_Get_Activity_Ranking_List), null) as APIClass.Event_Get_Activity_Ranking_List;
	}

	public APIClass.Event_Get_Activity_Ranking_List GetEvent_Get_Activity_Ranking_List()
	{
		return mEvent_Get_Activity_Ranking_List;
	}

	/// <summary>
	/// Parameterless GET to the return list action, the same shape as the activity list request.
	/// </summary>
	public void Event_Get_Activity_Return_List(GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Activity_Return_List), callback, userData);

		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_RETURN_LIST, null, RequestType.GET, pack, lockButton);
	}

	private void OnEvent_Get_Activity_Return_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Activity_Return_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Activity_Return_List>(pack.apiText, typeof(APIClass.Event_Get_Activity_Return_List), null) as APIClass.Event_Get_Activity_Return_List;
	}

	public APIClass.Event_Get_Activity_Return_List GetEvent_Get_Activity_Return_List()
	{
		// Returns the last parsed return list; calling the request again replaces it.
		return mEvent_Get_Activity_Return_List;
	}

	/// <summary>
	/// Parameterless GET to the seven-day list action.
	/// </summary>
	public void Event_Get_Activity_Sevenday_List(GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Activity_Sevenday_List), callback, userData);

		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_SEVENDAY_LIST, null, RequestType.GET, pack, lockButton);
	}

	private void OnEvent_Get_Activity_Sevenday_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Activity_Sevenday_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Activity_Sevenday_List>(pack.apiText, typeof(APIClass.Event_Get_Activity_Sevenday_List), null) as APIClass.Event_Get_Activity_Sevenday_List;
	}

	public APIClass.Event_Get_Activity_Sevenday_List GetEvent_Get_Activity_Sevenday_List()
	{
		return mEvent_Get_Activity_Sevenday_List;
	}

	/// <summary>
	/// Parameterless GET to the Part2 action, cached apart from the first seven-day list so both
	/// can be held at once.
	/// </summary>
	public void Event_Get_Activity_Sevenday_Part2_List(GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Activity_Sevenday_Part2_List), callback, userData);

		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_SEVENDAY_PART2_LIST, null, RequestType.GET, pack, lockButton);
	}

	private void OnEvent_Get_Activity_Sevenday_Part2_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Activity_Sevenday_Part2_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Activity_Sevenday_Part2_List>(pack.apiText, typeof(APIClass.Event_Get_Activity_Sevenday_Part2_List), null) as APIClass.Event_Get_Activity_Sevenday_Part2_List;
	}

	public APIClass.Event_Get_Activity_Sevenday_Part2_List GetEvent_Get_Activity_Sevenday_Part2_List()
	{
		return mEvent_Get_Activity_Sevenday_Part2_List;
	}

	/// <summary>
	/// Single activity_id POST to the VIP level list action.
	/// </summary>
	public void Event_Get_Activity_Vip_Lv_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Activity_Vip_Lv_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_VIP_LV_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Activity_Vip_Lv_List(GameAPI.DataPack pack)
	{
		// Stores the parsed VIP level list; if the cast fails, the field becomes null rather than
		// keeping the old value.
		mEvent_Get_Activity_Vip_Lv_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Activity_Vip_Lv_List>(pack.apiText, typeof(APIClass.Event_Get_Activity_Vip_Lv_List), null) as APIClass.Event_Get_Activity_Vip_Lv_List;
	}

	public APIClass.Event_Get_Activity_Vip_Lv_List GetEvent_Get_Activity_Vip_Lv_List()
	{
		return mEvent_Get_Activity_Vip_Lv_List;
	}

	/// <summary>
	/// Single activity_id POST to the Ap list action.
	/// </summary>
	public void Event_Get_Ap_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Ap_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_AP_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Ap_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Ap_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Ap_List>(pack.apiText, typeof(APIClass.Event_Get_Ap_List), null) as APIClass.Event_Get_Ap_List;
	}

	/// <summary>
	/// Returns the cached Ap list for the most recently requested activity.
	/// </summary>
	public APIClass.Event_Get_Ap_List GetEvent_Get_Ap_List()
	{
		return mEvent_Get_Ap_List;
	}

	/// <summary>
	/// Single activity_id POST to the continuous trade list action.
	/// </summary>
	public void Event_Get_Continuous_Trade_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Continuous_Trade_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_CONTINUOUS_TRADE_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Continuous_Trade_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Continuous_Trade_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Continuous_Trade_List>(pack.apiText, typeof(APIClass.Event_Get_Continuous_Trade_List), null) as APIClass.Event_Get_Continuous_Trade_List;
	}

	public APIClass.Event_Get_Continuous_Trade_List GetEvent_Get_Continuous_Trade_List()
	{
		return mEvent_Get_Continuous_Trade_List;
	}

	/// <summary>
	/// Single activity_id POST to the cost reward list action.
	/// </summary>
	public void Event_Get_Cost_Reward_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Cost_Reward_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_COST_REWARD_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Cost_Reward_List(GameAPI.DataPack pack)
	{
		// Cached apart from the grand-total cost reward list, so the two responses never overwrite
		// each other.
		mEvent_Get_Cost_Reward_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Cost_Reward_List>(pack.apiText, typeof(APIClass.Event_Get_Cost_Reward_List), null) as APIClass.Event_Get_Cost_Reward_List;
	}

	public APIClass.Event_Get_Cost_Reward_List GetEvent_Get_Cost_Reward_List()
	{
		return mEvent_Get_Cost_Reward_List;
	}

	/// <summary>
	/// Single activity_id POST to the Dau reward list action.
	/// </summary>
	public void Event_Get_Dau_Reward_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Dau_Reward_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_DAU_REWARD_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Dau_Reward_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Dau_Reward_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Dau_Reward_List>(pack.apiText, typeof(APIClass.Event_Get_Dau_Reward_List), null) as APIClass.Event_Get_Dau_Reward_List;
	}

	public APIClass.Event_Get_Dau_Reward_List GetEvent_Get_Dau_Reward_List()
	{
		return mEvent_Get_Dau_Reward_List;
	}

	/// <summary>
	/// Single activity_id POST to the exchange list action.
	/// </summary>
	public void Event_Get_Exchange_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Exchange_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_EXCHANGE_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Exchange_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Exchange_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Exchange_List>(pack.apiText, typeof(APIClass.Event_Get_Exchange_List), null) as APIClass.Event_Get_Exchange_List;
	}

	public APIClass.Event_Get_Exchange_List GetEvent_Get_Exchange_List()
	{
		// Returns the exchange list as last parsed.
		return mEvent_Get_Exchange_List;
	}

	/// <summary>
	/// Single activity_id POST; Comsume is spelled this way in the method, the field and the action
	/// constant alike.
	/// </summary>
	public void Event_Get_Grand_Total_Comsume_Reward_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Grand_Total_Comsume_Reward_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_GRAND_TOTAL_COMSUME_REWARD_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Grand_Total_Comsume_Reward_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Grand_Total_Comsume_Reward_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Grand_Total_Comsume_Reward_List>(pack.apiText, typeof(APIClass.Event_Get_Grand_Total_Comsume_Reward_List), null) as APIClass.Event_Get_Grand_Total_Comsume_Reward_List;
	}

	public APIClass.Event_Get_Grand_Total_Comsume_Reward_List GetEvent_Get_Grand_Total_Comsume_Reward_List()
	{
		return mEvent_Get_Grand_Total_Comsume_Reward_List;
	}

	/// <summary>
	/// Single activity_id POST to the grand-total cost reward list action.
	/// </summary>
	public void Event_Get_Grand_Total_Cost_Reward_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Grand_Total_Cost_Reward_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_GRAND_TOTAL_COST_REWARD_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Grand_Total_Cost_Reward_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Grand_Total_Cost_Reward_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Grand_Total_Cost_Reward_List>(pack.apiText, typeof(APIClass.Event_Get_Grand_Total_Cost_Reward_List), null) as APIClass.Event_Get_Grand_Total_Cost_Reward_List;
	}

	public APIClass.Event_Get_Grand_Total_Cost_Reward_List GetEvent_Get_Grand_Total_Cost_Reward_List()
	{
		return mEvent_Get_Grand_Total_Cost_Reward_List;
	}

	/// <summary>
	/// Parameterless GET to the Iap list action.
	/// </summary>
	public void Event_Get_Iap_List(GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Iap_List), callback, userData);

		HttpRequestToServer(ACTION_EVENT_GET_IAP_LIST, null, RequestType.GET, pack, lockButton);
	}

	private void OnEvent_Get_Iap_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Iap_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Iap_List>(pack.apiText, typeof(APIClass.Event_Get_Iap_List), null) as APIClass.Event_Get_Iap_List;
	}

	public APIClass.Event_Get_Iap_List GetEvent_Get_Iap_List()
	{
		return mEvent_Get_Iap_List;
	}

	/// <summary>
	/// Parameterless GET to the push-at action.
	/// </summary>
	public void Event_Get_Push_At(GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Push_At), callback, userData);

		HttpRequestToServer(ACTION_EVENT_GET_PUSH_AT, null, RequestType.GET, pack, lockButton);
	}

	private void OnEvent_Get_Push_At(GameAPI.DataPack pack)
	{
		mEvent_Get_Push_At = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Push_At>(pack.apiText, typeof(APIClass.Event_Get_Push_At), null) as APIClass.Event_Get_Push_At;
	}

	public APIClass.Event_Get_Push_At GetEvent_Get_Push_At()
	{
		// Returns the last parsed push-at response.
		return mEvent_Get_Push_At;
	}

	/// <summary>
	/// Single activity_id POST to the shop bonus list action.
	/// </summary>
	public void Event_Get_Shop_Bonus_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Shop_Bonus_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_SHOP_BONUS_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Shop_Bonus_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Shop_Bonus_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Shop_Bonus_List>(pack.apiText, typeof(APIClass.Event_Get_Shop_Bonus_List), null) as APIClass.Event_Get_Shop_Bonus_List;
	}

	public APIClass.Event_Get_Shop_Bonus_List GetEvent_Get_Shop_Bonus_List()
	{
		return mEvent_Get_Shop_Bonus_List;
	}

	/// <summary>
	/// Single activity_id POST to the shop sale list action.
	/// </summary>
	public void Event_Get_Shop_Sale_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Shop_Sale_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_SHOP_SALE_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Shop_Sale_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Shop_Sale_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Shop_Sale_List>(pack.apiText, typeof(APIClass.Event_Get_Shop_Sale_List), null) as APIClass.Event_Get_Shop_Sale_List;
	}

	public APIClass.Event_Get_Shop_Sale_List GetEvent_Get_Shop_Sale_List()
	{
		return mEvent_Get_Shop_Sale_List;
	}

	/// <summary>
	/// Parameterless GET for the sign-in form.
	/// </summary>
	public void Event_Get_Sign_In_Form(GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Sign_In_Form), callback, userData);

		HttpRequestToServer(ACTION_EVENT_GET_SIGN_IN_FORM, null, RequestType.GET, pack, lockButton);
	}

	private void OnEvent_Get_Sign_In_Form(GameAPI.DataPack pack)
	{
		mEvent_Get_Sign_In_Form = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Sign_In_Form>(pack.apiText, typeof(APIClass.Event_Get_Sign_In_Form), null) as APIClass.Event_Get_Sign_In_Form;
	}

	public APIClass.Event_Get_Sign_In_Form GetEvent_Get_Sign_In_Form()
	{
		return mEvent_Get_Sign_In_Form;
	}

	/// <summary>
	/// Parameterless GET for the sign-in reward, cached apart from the sign-in form.
	/// </summary>
	public void Event_Get_Sign_In_Reward(GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Sign_In_Reward), callback, userData);

		HttpRequestToServer(ACTION_EVENT_GET_SIGN_IN_REWARD, null, RequestType.GET, pack, lockButton);
	}

	private void OnEvent_Get_Sign_In_Reward(GameAPI.DataPack pack)
	{
		mEvent_Get_Sign_In_Reward = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Sign_In_Reward>(pack.apiText, typeof(APIClass.Event_Get_Sign_In_Reward), null) as APIClass.Event_Get_Sign_In_Reward;
	}

	public APIClass.Event_Get_Sign_In_Reward GetEvent_Get_Sign_In_Reward()
	{
		return mEvent_Get_Sign_In_Reward;
	}

	/// <summary>
	/// Single activity_id POST for turntable data; the turntable list below uses the same shape but
	/// has its own action and field.
	/// </summary>
	public void Event_Get_Turntable_Data(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Turntable_Data), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_TURNTABLE_DATA, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Turntable_Data(GameAPI.DataPack pack)
	{
		mEvent_Get_Turntable_Data = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Turntable_Data>(pack.apiText, typeof(APIClass.Event_Get_Turntable_Data), null) as APIClass.Event_Get_Turntable_Data;
	}

	public APIClass.Event_Get_Turntable_Data GetEvent_Get_Turntable_Data()
	{
		return mEvent_Get_Turntable_Data;
	}

	/// <summary>
	/// Single activity_id POST for the turntable list.
	/// </summary>
	public void Event_Get_Turntable_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Turntable_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_TURNTABLE_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Turntable_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Turntable_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Turntable_List>(pack.apiText, typeof(APIClass.Event_Get_Turntable_List), null) as APIClass.Event_Get_Turntable_List;
	}

	public APIClass.Event_Get_Turntable_List GetEvent_Get_Turntable_List()
	{
		return mEvent_Get_Turntable_List;
	}

	/// <summary>
	/// Single activity_id POST for the unit mission list.
	/// </summary>
	public void Event_Get_Unit_Mission_List(System.String activity_id, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Get_Unit_Mission_List), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);

		HttpRequestToServer(ACTION_EVENT_GET_UNIT_MISSION_LIST, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Get_Unit_Mission_List(GameAPI.DataPack pack)
	{
		mEvent_Get_Unit_Mission_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Get_Unit_Mission_List>(pack.apiText, typeof(APIClass.Event_Get_Unit_Mission_List), null) as APIClass.Event_Get_Unit_Mission_List;
	}

	public APIClass.Event_Get_Unit_Mission_List GetEvent_Get_Unit_Mission_List()
	{
		return mEvent_Get_Unit_Mission_List;
	}

	/// <summary>
	/// Sends activity_id and aid as POST fields, like the Firstv2 transaction receive request.
	/// </summary>
	public void Event_Grand_Total_Comsume_Receive(System.String activity_id, System.String aid, GameAPI.OnCallback callback, System.Boolean lockButton = true, System.Object userData = null)
	{
		var pack = createListenPack(new OnReceive(OnEvent_Grand_Total_Comsume_Receive), callback, userData);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("activity_id", activity_id);
		param.Add("aid", aid);

		HttpRequestToServer(ACTION_EVENT_GRAND_TOTAL_COMSUME_RECEIVE, param, RequestType.POST, pack, lockButton);
	}

	private void OnEvent_Grand_Total_Comsume_Receive(GameAPI.DataPack pack)
	{
		// Stores the parsed receive response, replacing any earlier one.
		mEvent_Grand_Total_Comsume_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Grand_Total_Comsume_Receive>(pack.apiText, typeof(APIClass.Event_Grand_Total_Comsume_Receive), null) as APIClass.Event_Grand_Total_Comsume_Receive;
	}

	public APIClass.Event_Grand_Total_Comsume_Receive GetEvent_Grand_Total_Comsume_Receive()
	{
		// Returns the receive response as last parsed.
		return mEvent_Grand_Total_Comsume_Receive;
	}
} //end of GameAPI
