public sealed partial class GameAPI : ElneRo.MonoBehaviourSingleton<GameAPI>
{
	//----------------------------------------------
	
	private void OnMail_Receive (GameAPI.DataPack pack)
	{
		// Each response of this action replaces mMail_Receive; the as cast leaves the field null
		// when JSONPopulate returns an object of another type.
		mMail_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Mail_Receive> (pack.apiText, typeof(APIClass.Mail_Receive)) as APIClass.Mail_Receive;
	}
	
	/// <summary>
	/// Returns only the most recently parsed response, which a later call of the same action
	/// overwrites, so read it inside the callback before issuing another request.
	/// </summary>
	public APIClass.Mail_Receive GetMail_Receive ()
	{
		return mMail_Receive;
	}
	
	//----------------------------------------------
	
	public void Mail_Receiveall (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Request methods here share one shape: createListenPack pairs the private parser with the
		// caller's callback and userData, and HttpRequestToServer sends the action constant with a
		// parameter dictionary, or null as here for a parameterless GET; lockButton defaults to
		// true.
		GameAPI.ListenPack pack = this.createListenPack (OnMail_Receiveall, callback, userData);
		this.HttpRequestToServer (ACTION_MAIL_RECEIVEALL, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnMail_Receiveall (GameAPI.DataPack pack)
	{
		// Populates a new Mail_Receiveall from the raw response text, discarding any earlier
		// result.
		mMail_Receiveall = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Mail_Receiveall> (pack.apiText, typeof(APIClass.Mail_Receiveall)) as APIClass.Mail_Receiveall;
	}
	
	public APIClass.Mail_Receiveall GetMail_Receiveall ()
	{
		return mMail_Receiveall;
	}
	
	//----------------------------------------------
	
	public void Master_Data_Char (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Title_Main sends this with a null callback inside a SetStart/Execute group and relies on
		// the last table request's callback to continue.
		GameAPI.ListenPack pack = this.createListenPack (OnMaster_Data_Char, callback, userData);
		this.HttpRequestToServer (ACTION_MASTER_DATA_CHAR, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnMaster_Data_Char (GameAPI.DataPack pack)
	{
		// A body rejected by Utility.StringCheck skips both steps, so MasterDataManager receives
		// nothing and mMaster_Data_Char keeps its earlier value.
		if (ElneRo.Utility.StringCheck (pack.apiText)) {
			// The raw text goes to SplitData before the typed parse; all six Master_Data handlers
			// use this order.
			ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.SplitData (pack.apiText);
			mMaster_Data_Char = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Master_Data_Char> (pack.apiText, typeof(APIClass.Master_Data_Char)) as APIClass.Master_Data_Char;
		}
	}
	
	public APIClass.Master_Data_Char GetMaster_Data_Char ()
	{
		// Holds the parsed character table until the next accepted response replaces it.
		return mMaster_Data_Char;
	}
	
	//----------------------------------------------
	
	public void Master_Data_Daily (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnMaster_Data_Daily, callback, userData);
		// A parameterless GET, like the other five table requests.
		this.HttpRequestToServer (ACTION_MASTER_DATA_DAILY, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnMaster_Data_Daily (GameAPI.DataPack pack)
	{
		// As with the other tables, a body that fails StringCheck leaves both MasterDataManager
		// and mMaster_Data_Daily unchanged.
		if (ElneRo.Utility.StringCheck (pack.apiText)) {
			ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.SplitData (pack.apiText);
			mMaster_Data_Daily = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Master_Data_Daily> (pack.apiText, typeof(APIClass.Master_Data_Daily)) as APIClass.Master_Data_Daily;
		}
	}
	
	public APIClass.Master_Data_Daily GetMaster_Data_Daily ()
	{
		return mMaster_Data_Daily;
	}
	
	//----------------------------------------------
	
	public void Master_Data_Idle (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Title_Main issues this between Master_Data_Daily and Master_Data_Month in the same
		// group, again with a null callback.
		GameAPI.ListenPack pack = this.createListenPack (OnMaster_Data_Idle, callback, userData);
		this.HttpRequestToServer (ACTION_MASTER_DATA_IDLE, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnMaster_Data_Idle (GameAPI.DataPack pack)
	{
		// Same guard and order as the other table handlers: SplitData receives the text first, and
		// then mMaster_Data_Idle is replaced.
		if (ElneRo.Utility.StringCheck (pack.apiText)) {
			ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.SplitData (pack.apiText);
			mMaster_Data_Idle = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Master_Data_Idle> (pack.apiText, typeof(APIClass.Master_Data_Idle)) as APIClass.Master_Data_Idle;
		}
	}
	
	public APIClass.Master_Data_Idle GetMaster_Data_Idle ()
	{
		return mMaster_Data_Idle;
	}
	
	//----------------------------------------------
	
	public void Master_Data_Month (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Another table request that Title_Main groups with a null callback.
		GameAPI.ListenPack pack = this.createListenPack (OnMaster_Data_Month, callback, userData);
		this.HttpRequestToServer (ACTION_MASTER_DATA_MONTH, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnMaster_Data_Month (GameAPI.DataPack pack)
	{
		// Guarded like the other tables, so an unusable body leaves mMaster_Data_Month and
		// MasterDataManager as they were.
		if (ElneRo.Utility.StringCheck (pack.apiText)) {
			ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.SplitData (pack.apiText);
			mMaster_Data_Month = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Master_Data_Month> (pack.apiText, typeof(APIClass.Master_Data_Month)) as APIClass.Master_Data_Month;
		}
	}
	
	public APIClass.Master_Data_Month GetMaster_Data_Month ()
	{
		return mMaster_Data_Month;
	}
	
	//----------------------------------------------
	
	public void Master_Data_Seldom (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Part of the same six-request group in Title_Main, without its own callback.
		GameAPI.ListenPack pack = this.createListenPack (OnMaster_Data_Seldom, callback, userData);
		this.HttpRequestToServer (ACTION_MASTER_DATA_SELDOM, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnMaster_Data_Seldom (GameAPI.DataPack pack)
	{
		// SplitData runs before the parse here too, so MasterDataManager sees this table even if
		// the typed cast later yields null.
		if (ElneRo.Utility.StringCheck (pack.apiText)) {
			ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.SplitData (pack.apiText);
			mMaster_Data_Seldom = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Master_Data_Seldom> (pack.apiText, typeof(APIClass.Master_Data_Seldom)) as APIClass.Master_Data_Seldom;
		}
	}
	
	public APIClass.Master_Data_Seldom GetMaster_Data_Seldom ()
	{
		return mMaster_Data_Seldom;
	}
	
	//----------------------------------------------
	
	public void Master_Data_Sometimes (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Title_Main sends this one last in the group and passes its OnMaster_Data callback, so
		// this request carries the continuation for all six tables.
		GameAPI.ListenPack pack = this.createListenPack (OnMaster_Data_Sometimes, callback, userData);
		this.HttpRequestToServer (ACTION_MASTER_DATA_SOMETIMES, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnMaster_Data_Sometimes (GameAPI.DataPack pack)
	{
		// Same guard and order as the other five table handlers.
		if (ElneRo.Utility.StringCheck (pack.apiText)) {
			ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.SplitData (pack.apiText);
			mMaster_Data_Sometimes = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Master_Data_Sometimes> (pack.apiText, typeof(APIClass.Master_Data_Sometimes)) as APIClass.Master_Data_Sometimes;
		}
	}
	
	public APIClass.Master_Data_Sometimes GetMaster_Data_Sometimes ()
	{
		return mMaster_Data_Sometimes;
	}
	
	//----------------------------------------------
	
	public void Master_Version_V2 (GameAPI.OnCallback callback = null, bool lockButton = true, object userData = null)
	{
		// Unlike the other request methods here, callback defaults to null, so callers may omit
		// it.
		GameAPI.ListenPack pack = this.createListenPack (OnMaster_Version_V2, callback, userData);
		this.HttpRequestToServer (ACTION_MASTER_VERSION_V2, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnMaster_Version_V2 (GameAPI.DataPack pack)
	{
		// Parsed without a StringCheck guard, unlike the table handlers; Title_Main reads
		// data_version.master_version from this stored result.
		mMaster_Version_V2 = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Master_Version_V2> (pack.apiText, typeof(APIClass.Master_Version_V2)) as APIClass.Master_Version_V2;
	}
	
	public APIClass.Master_Version_V2 GetMaster_Version_V2 ()
	{
		return mMaster_Version_V2;
	}
	
	//----------------------------------------------
	
	public void Mission_Achievement_Claim_All (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnMission_Achievement_Claim_All, callback, userData);
		// A parameterless GET, even though it claims rewards on the server.
		this.HttpRequestToServer (ACTION_MISSION_ACHIEVEMENT_CLAIM_ALL, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnMission_Achievement_Claim_All (GameAPI.DataPack pack)
	{
		mMission_Achievement_Claim_All = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Mission_Achievement_Claim_All> (pack.apiText, typeof(APIClass.Mission_Achievement_Claim_All)) as APIClass.Mission_Achievement_Claim_All;
	}
	
	public APIClass.Mission_Achievement_Claim_All GetMission_Achievement_Claim_All ()
	{
		return mMission_Achievement_Claim_All;
	}
	
	//----------------------------------------------
	
	public void Mission_Complete (string mission_id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// A new dictionary is built on each call with the single key mission_id, and the request
		// is sent as POST.
		GameAPI.ListenPack pack = this.createListenPack (OnMission_Complete, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		param.Add ("mission_id", mission_id);
		this.HttpRequestToServer (ACTION_MISSION_COMPLETE, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	private void OnMission_Complete (GameAPI.DataPack pack)
	{
		// Each completion response replaces the previous one stored in mMission_Complete.
		mMission_Complete = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Mission_Complete> (pack.apiText, typeof(APIClass.Mission_Complete)) as APIClass.Mission_Complete;
	}
	
	public APIClass.Mission_Complete GetMission_Complete ()
	{
		return mMission_Complete;
	}
	
	//----------------------------------------------
	
	public void Mission_Daily_Claim_All (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnMission_Daily_Claim_All, callback, userData);
		// Follows the same parameterless GET pattern as Mission_Achievement_Claim_All, but targets
		// a different action.
		this.HttpRequestToServer (ACTION_MISSION_DAILY_CLAIM_ALL, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnMission_Daily_Claim_All (GameAPI.DataPack pack)
	{
		mMission_Daily_Claim_All = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Mission_Daily_Claim_All> (pack.apiText, typeof(APIClass.Mission_Daily_Claim_All)) as APIClass.Mission_Daily_Claim_All;
	}
	
	public APIClass.Mission_Daily_Claim_All GetMission_Daily_Claim_All ()
	{
		return mMission_Daily_Claim_All;
	}
	
	//----------------------------------------------
	
	public void Mission_List (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnMission_List, callback, userData);
		this.HttpRequestToServer (ACTION_MISSION_LIST, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnMission_List (GameAPI.DataPack pack)
	{
		// The whole mission list is replaced on every response, not merged.
		mMission_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Mission_List> (pack.apiText, typeof(APIClass.Mission_List)) as APIClass.Mission_List;
	}
	
	public APIClass.Mission_List GetMission_List ()
	{
		return mMission_List;
	}
	
	//----------------------------------------------
	
	public void Player_Accept_Stage_Treasure (string box_id, ENUM.TreasureBoxType boxType, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// The parser is null, so nothing from this response is stored and no getter exists; the
		// caller learns the outcome only through its callback.
		GameAPI.ListenPack pack = this.createListenPack (null, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		param.Add ("box_id", box_id);
		// The enum is cast to int, so the value sent is the member's number rather than its name.
		param.Add ("box_type", ( int )boxType);
		this.HttpRequestToServer (ACTION_PLAYER_ACCEPT_STAGE_TREASURE, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	//----------------------------------------------
	
	public void Player_Achievement_Claim_All (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Achievement_Claim_All, callback, userData);
		// Parameterless GET stored into mPlayer_Achievement_Claim_All.
		this.HttpRequestToServer (ACTION_PLAYER_ACHIEVEMENT_CLAIM_ALL, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnPlayer_Achievement_Claim_All (GameAPI.DataPack pack)
	{
		mPlayer_Achievement_Claim_All = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Achievement_Claim_All> (pack.apiText, typeof(APIClass.Player_Achievement_Claim_All)) as APIClass.Player_Achievement_Claim_All;
	}
	
	public APIClass.Player_Achievement_Claim_All GetPlayer_Achievement_Claim_All ()
	{
		return mPlayer_Achievement_Claim_All;
	}
	
	//----------------------------------------------
	
	public void Player_Arena_Mission_List (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Arena_Mission_List, callback, userData);
		this.HttpRequestToServer (ACTION_PLAYER_ARENA_MISSION_LIST, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnPlayer_Arena_Mission_List (GameAPI.DataPack pack)
	{
		// Replaces the stored arena mission list with each new response.
		mPlayer_Arena_Mission_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Arena_Mission_List> (pack.apiText, typeof(APIClass.Player_Arena_Mission_List)) as APIClass.Player_Arena_Mission_List;
	}
	
	public APIClass.Player_Arena_Mission_List GetPlayer_Arena_Mission_List ()
	{
		return mPlayer_Arena_Mission_List;
	}
	
	//----------------------------------------------
	
	public void Player_Arena_Ranking_List (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Arena_Ranking_List, callback, userData);
		this.HttpRequestToServer (ACTION_PLAYER_ARENA_RANKING_LIST, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnPlayer_Arena_Ranking_List (GameAPI.DataPack pack)
	{
		// Each new ranking response replaces the stored one in mPlayer_Arena_Ranking_List.
		mPlayer_Arena_Ranking_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Arena_Ranking_List> (pack.apiText, typeof(APIClass.Player_Arena_Ranking_List)) as APIClass.Player_Arena_Ranking_List;
	}
	
	public APIClass.Player_Arena_Ranking_List GetPlayer_Arena_Ranking_List ()
	{
		return mPlayer_Arena_Ranking_List;
	}
	
	//----------------------------------------------
	
	public void Player_Beast_List (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Title_Main requests this in its player data group with a null callback.
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Beast_List, callback, userData);
		this.HttpRequestToServer (ACTION_PLAYER_BEAST_LIST, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnPlayer_Beast_List (GameAPI.DataPack pack)
	{
		mPlayer_Beast_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Beast_List> (pack.apiText, typeof(APIClass.Player_Beast_List)) as APIClass.Player_Beast_List;
	}
	
	public APIClass.Player_Beast_List GetPlayer_Beast_List ()
	{
		return mPlayer_Beast_List;
	}
	
	//----------------------------------------------
	
	public void Player_Beast_Lv_Up (string beast_id, System.Collections.Generic.Dictionary<string,int> fodder_list, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Beast_Lv_Up, callback, userData);
		// beast_id and fodder_list are added under their own keys; the caller's dictionary goes in
		// as one value, e.g. {"a": 3} sits nested under "fodder_list".
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		param.Add ("beast_id", beast_id);
		param.Add ("fodder_list", fodder_list);
		this.HttpRequestToServer (ACTION_PLAYER_BEAST_LV_UP, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	private void OnPlayer_Beast_Lv_Up (GameAPI.DataPack pack)
	{
		mPlayer_Beast_Lv_Up = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Beast_Lv_Up> (pack.apiText, typeof(APIClass.Player_Beast_Lv_Up)) as APIClass.Player_Beast_Lv_Up;
	}
	
	public APIClass.Player_Beast_Lv_Up GetPlayer_Beast_Lv_Up ()
	{
		return mPlayer_Beast_Lv_Up;
	}
	
	//----------------------------------------------
	
	public void Player_Beast_Quality_Up (string beast_id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// POST with beast_id alone; the result is kept in mPlayer_Beast_Quality_Up.
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Beast_Quality_Up, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		param.Add ("beast_id", beast_id);
		this.HttpRequestToServer (ACTION_PLAYER_BEAST_QUALITY_UP, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	private void OnPlayer_Beast_Quality_Up (GameAPI.DataPack pack)
	{
		mPlayer_Beast_Quality_Up = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Beast_Quality_Up> (pack.apiText, typeof(APIClass.Player_Beast_Quality_Up)) as APIClass.Player_Beast_Quality_Up;
	}
	
	public APIClass.Player_Beast_Quality_Up GetPlayer_Beast_Quality_Up ()
	{
		return mPlayer_Beast_Quality_Up;
	}
	
	//----------------------------------------------
	
	public void Player_Beast_Unlock (string beast_id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// No parser is given, so only the callback reports the outcome of the unlock.
		GameAPI.ListenPack pack = this.createListenPack (null, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		param.Add ("beast_id", beast_id);
		this.HttpRequestToServer (ACTION_PLAYER_BEAST_UNLOCK, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	//----------------------------------------------
	
	public void Player_Blacklist (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Blacklist, callback, userData);
		this.HttpRequestToServer (ACTION_PLAYER_BLACKLIST, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnPlayer_Blacklist (GameAPI.DataPack pack)
	{
		// The stored blacklist is replaced whole on each response.
		mPlayer_Blacklist = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Blacklist> (pack.apiText, typeof(APIClass.Player_Blacklist)) as APIClass.Player_Blacklist;
	}
	
	public APIClass.Player_Blacklist GetPlayer_Blacklist ()
	{
		return mPlayer_Blacklist;
	}
	
	//----------------------------------------------
	
	public void Player_Blacklist_Add (string uid, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Add and Cancel share this shape: the uid key, a POST and a null parser; they differ only
		// in the action constant.
		GameAPI.ListenPack pack = this.createListenPack (null, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		param.Add ("uid", uid);
		this.HttpRequestToServer (ACTION_PLAYER_BLACKLIST_ADD, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	//----------------------------------------------
	
	public void Player_Blacklist_Cancel (string uid, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (null, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		param.Add ("uid", uid);
		this.HttpRequestToServer (ACTION_PLAYER_BLACKLIST_CANCEL, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	//----------------------------------------------
	
	public void Player_Buy_Ap (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Buy_Ap, callback, userData);
		// A parameterless GET whose parsed result is kept in mPlayer_Buy_Ap.
		this.HttpRequestToServer (ACTION_PLAYER_BUY_AP, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnPlayer_Buy_Ap (GameAPI.DataPack pack)
	{
		mPlayer_Buy_Ap = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Buy_Ap> (pack.apiText, typeof(APIClass.Player_Buy_Ap)) as APIClass.Player_Buy_Ap;
	}
	
	public APIClass.Player_Buy_Ap GetPlayer_Buy_Ap ()
	{
		return mPlayer_Buy_Ap;
	}
	
	//----------------------------------------------
	
	public void Player_Buy_Gold (int quantity, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Buy_Gold, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		// quantity is added as given; this method applies no range check, so zero or negative
		// values are sent unchanged.
		param.Add ("quantity", quantity);
		this.HttpRequestToServer (ACTION_PLAYER_BUY_GOLD, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	private void OnPlayer_Buy_Gold (GameAPI.DataPack pack)
	{
		mPlayer_Buy_Gold = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Buy_Gold> (pack.apiText, typeof(APIClass.Player_Buy_Gold)) as APIClass.Player_Buy_Gold;
	}
	
	public APIClass.Player_Buy_Gold GetPlayer_Buy_Gold ()
	{
		return mPlayer_Buy_Gold;
	}
	
	//----------------------------------------------
	
	public void Player_Buy_Quartz_List (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// The list response is stored for GetPlayer_Buy_Quartz_List to return.
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Buy_Quartz_List, callback, userData);
		this.HttpRequestToServer (ACTION_PLAYER_BUY_QUARTZ_LIST, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnPlayer_Buy_Quartz_List (GameAPI.DataPack pack)
	{
		mPlayer_Buy_Quartz_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Buy_Quartz_List> (pack.apiText, typeof(APIClass.Player_Buy_Quartz_List)) as APIClass.Player_Buy_Quartz_List;
	}
	
	public APIClass.Player_Buy_Quartz_List GetPlayer_Buy_Quartz_List ()
	{
		return mPlayer_Buy_Quartz_List;
	}
	
	//----------------------------------------------
	
	public void Player_Buy_Quartz_Order (string id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Buy_Quartz_Order, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		// POST with the single key id; the parsed order response replaces
		// mPlayer_Buy_Quartz_Order.
		param.Add ("id", id);
		this.HttpRequestToServer (ACTION_PLAYER_BUY_QUARTZ_ORDER, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	private void OnPlayer_Buy_Quartz_Order (GameAPI.DataPack pack)
	{
		mPlayer_Buy_Quartz_Order = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Buy_Quartz_Order> (pack.apiText, typeof(APIClass.Player_Buy_Quartz_Order)) as APIClass.Player_Buy_Quartz_Order;
	}
	
	public APIClass.Player_Buy_Quartz_Order GetPlayer_Buy_Quartz_Order ()
	{
		return mPlayer_Buy_Quartz_Order;
	}
	
	//----------------------------------------------
	
	public void Player_Buy_Quartz_Result (string gameorder, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Buy_Quartz_Result, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		// POST with the single key gameorder; the parsed response replaces
		// mPlayer_Buy_Quartz_Result.
		param.Add ("gameorder", gameorder);
		this.HttpRequestToServer (ACTION_PLAYER_BUY_QUARTZ_RESULT, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	private void OnPlayer_Buy_Quartz_Result (GameAPI.DataPack pack)
	{
		mPlayer_Buy_Quartz_Result = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Buy_Quartz_Result> (pack.apiText, typeof(APIClass.Player_Buy_Quartz_Result)) as APIClass.Player_Buy_Quartz_Result;
	}
	
	public APIClass.Player_Buy_Quartz_Result GetPlayer_Buy_Quartz_Result ()
	{
		return mPlayer_Buy_Quartz_Result;
	}
	
	//----------------------------------------------
	
	public void Player_Buy_Shop_Item (int shop_type, int item_index, bool event_item, int refresh_time, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (null, callback, userData);
		// Four entries are sent as POST; the bool event_item is stored as a bool value in the
		// object dictionary, and the response is not parsed because the parser is null.
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		param.Add ("shop_type", shop_type);
		param.Add ("item_index", item_index);
		param.Add ("event_item", event_item);
		param.Add ("refresh_time", refresh_time);
		this.HttpRequestToServer (ACTION_PLAYER_BUY_SHOP_ITEM, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	//----------------------------------------------
	
	public void Player_Buy_Skill_Point (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Neither parameters nor a parser: a GET whose outcome reaches the caller only through its
		// callback.
		GameAPI.ListenPack pack = this.createListenPack (null, callback, userData);
		this.HttpRequestToServer (ACTION_PLAYER_BUY_SKILL_POINT, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	//----------------------------------------------
	
	public void Player_Buy_Vip_Pack (int vip_lv, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (null, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		// vip_lv is the only parameter; no parser, so only the callback reports the result.
		param.Add ("vip_lv", vip_lv);
		this.HttpRequestToServer (ACTION_PLAYER_BUY_VIP_PACK, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	//----------------------------------------------
	
	public void Player_Chatroom_Ban (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Chatroom_Ban, callback, userData);
		// A parameterless GET; the response is kept in mPlayer_Chatroom_Ban.
		this.HttpRequestToServer (ACTION_PLAYER_CHATROOM_BAN, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnPlayer_Chatroom_Ban (GameAPI.DataPack pack)
	{
		mPlayer_Chatroom_Ban = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Chatroom_Ban> (pack.apiText, typeof(APIClass.Player_Chatroom_Ban)) as APIClass.Player_Chatroom_Ban;
	}
	
	public APIClass.Player_Chatroom_Ban GetPlayer_Chatroom_Ban ()
	{
		return mPlayer_Chatroom_Ban;
	}
	
	//----------------------------------------------
	
	public void Player_Chatroom_Check (string nickname, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (null, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		param.Add ("nickname", nickname);
		// POST with nickname only; no parser, so only the callback reports the result.
		this.HttpRequestToServer (ACTION_PLAYER_CHATROOM_CHECK, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	//----------------------------------------------
	
	public void Player_Create (string server_number, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (null, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		// PlatformID and Token are read from the GameAPI instance at call time. Title_Main calls
		// SetPlatformID and SetToken before its chain can reach this request, and on its
		// non-platform path the token is the empty string.
		param.Add ("platform_id", ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.PlatformID);
		param.Add ("server_number", server_number);
		param.Add ("token_9s", ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Token);
		// Title_Main passes OnPlayer_Create as the callback and sends Login again on success; no
		// response body is stored here.
		this.HttpRequestToServer (ACTION_PLAYER_CREATE, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	//----------------------------------------------
	
	public void Player_Create_Gameorder (int buy_type, string activity_id, string event_id, string id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Create_Gameorder, callback, userData);
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		// All four entries are added even when a string argument is null, because a
		// Dictionary<string, object> allows null values.
		param.Add ("buy_type", buy_type);
		param.Add ("activity_id", activity_id);
		param.Add ("event_id", event_id);
		param.Add ("id", id);
		this.HttpRequestToServer (ACTION_PLAYER_CREATE_GAMEORDER, param, GameAPI.RequestType.POST, pack, lockButton);
	}
	
	private void OnPlayer_Create_Gameorder (GameAPI.DataPack pack)
	{
		// The parsed game order replaces any earlier one in mPlayer_Create_Gameorder.
		mPlayer_Create_Gameorder = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Create_Gameorder> (pack.apiText, typeof(APIClass.Player_Create_Gameorder)) as APIClass.Player_Create_Gameorder;
	}
	
	public APIClass.Player_Create_Gameorder GetPlayer_Create_Gameorder ()
	{
		return mPlayer_Create_Gameorder;
	}
	
	//----------------------------------------------
	
	public void Player_Daily_Claim_All (GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Daily_Claim_All, callback, userData);
		// Parameterless GET stored into mPlayer_Daily_Claim_All.
		this.HttpRequestToServer (ACTION_PLAYER_DAILY_CLAIM_ALL, null, GameAPI.RequestType.GET, pack, lockButton);
	}
	
	private void OnPlayer_Daily_Claim_All (GameAPI.DataPack pack)
	{
		mPlayer_Daily_Claim_All = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Daily_Claim_All> (pack.apiText, typeof(APIClass.Player_Daily_Claim_All)) as APIClass.Player_Daily_Claim_All;
	}
	
	public APIClass.Player_Daily_Claim_All GetPlayer_Daily_Claim_All ()
	{
		return mPlayer_Daily_Claim_All;
	}
	
	//----------------------------------------------
	
	public void Player_Enter_Stage (string stage_id, int party_num, string support_uid, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
	{
		GameAPI.ListenPack pack = this.createListenPack (OnPlayer_Enter_Stage, callback, userData);
		// stage_id, party_num and support_uid go in as separate POST entries; the parsed response
		// replaces mPlayer_Enter_Stage through OnPlayer_Enter_Stage.
		System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object> (); 
		param.Add ("stage_id", stage_id);
		param.Add ("party_num", party_num);
		param.Add ("support_uid", support_uid);
		this.HttpRequestToServer (ACTION_PLAYER_ENTER_STAGE, param, GameAPI.RequestType.POST, pack, lockButton);
	}
}
