/*
 * Wraps the game server's player, shop, party, soul, stage, unit, user and server-list endpoints
 * as one-call methods on the GameAPI singleton. Each request method builds a ListenPack from an
 * optional internal handler, the caller's callback and userData. It packs its arguments into a
 * string-keyed parameter table, or passes null when the endpoint takes none, and sends it through
 * HttpRequestToServer with an action constant, GET or POST, and lockButton. Where a handler is
 * given, it parses the response text with ApiGenerator.JSONPopulate and overwrites one cached
 * field, and the matching Get method returns that field. A getter therefore only reflects a
 * response after its request has been made and its handler has run.
 */
using System;
using UnityEngine;
using ElneRo;
using System.Collections.Generic;
using Newtonsoft.Json;
using Facebook.Unity;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
	////////////////////////////////////////////////////////////////////////////////////////////#Player_Refresh_Ranking_Realtime_List
	public void Player_Refresh_Ranking_Realtime_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		// createListenPack pairs the internal handler with the caller's callback and opaque
		// userData. Methods that pass null as the handler keep nothing from the response in this
		// class, so only their callback sees the result.
		ListenPack oTemp = createListenPack(OnPlayer_Refresh_Ranking_Realtime_List, callback, userData);
		// The endpoint takes no arguments, so it uses GET with a null parameter table. lockButton
		// is forwarded unchanged and defaults to true.
		HttpRequestToServer(ACTION_PLAYER_REFRESH_RANKING_REALTIME_LIST, null, RequestType.GET, oTemp, lockButton);
	}

	/// <summary>
	/// Runs with the server response and replaces the cached ranking list, discarding whatever the
	/// previous call stored.
	/// </summary>
	void OnPlayer_Refresh_Ranking_Realtime_List(DataPack pack)
	{
		// JSONPopulate receives the target both as a type argument and as a Type object. The `as`
		// cast yields null instead of throwing if the returned object is not that type, so the
		// cache can end up null.
		mPlayer_Refresh_Ranking_Realtime_List = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Refresh_Ranking_Realtime_List>(pack.apiText, typeof(APIClass.Player_Refresh_Ranking_Realtime_List)) as APIClass.Player_Refresh_Ranking_Realtime_List;
	}

	/// <summary>
	/// Only reads the cache and never issues a request. Call Player_Refresh_Ranking_Realtime_List
	/// first and read this once its response has been handled.
	/// </summary>
	public APIClass.Player_Refresh_Ranking_Realtime_List GetPlayer_Refresh_Ranking_Realtime_List()
	{ 
		return mPlayer_Refresh_Ranking_Realtime_List; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Refresh_Shop
	public void Player_Refresh_Shop(int shop_type, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_Refresh_Shop, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// Here shop_type is a single int, while Player_Shop_Info sends an int array under the same
		// key.
		value.Add("shop_type", shop_type);
		// POST is used because the action carries a parameter table.
		HttpRequestToServer(ACTION_PLAYER_REFRESH_SHOP, value, RequestType.POST, oTemp, lockButton);
	}

	/// <summary>
	/// Writes to mPlayer_Refresh_Shop, not mPlayer_Shop_Info, even though both hold the same
	/// response type. After a refresh, GetPlayer_Shop_Info still returns the older info result.
	/// </summary>
	void OnPlayer_Refresh_Shop(DataPack pack)
	{
		mPlayer_Refresh_Shop = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Shop_Info>(pack.apiText, typeof(APIClass.Player_Shop_Info)) as APIClass.Player_Shop_Info;
	}

	/// <summary>
	/// Returns only the result of the last Player_Refresh_Shop call, not of Player_Shop_Info.
	/// </summary>
	public APIClass.Player_Shop_Info GetPlayer_Refresh_Shop()
	{ 
		return mPlayer_Refresh_Shop; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Set_Leader
	public void Player_Set_Leader(int unit_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// A null handler means the response is not cached here. The server result reaches only the
		// callback.
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);
		HttpRequestToServer(ACTION_PLAYER_SET_LEADER, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Set_Party
	public void Player_Set_Party(int party_num, int[] party_data, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("party_num", party_num);
		// The int array is placed in the table as is. How it is serialized is left to
		// HttpRequestToServer.
		value.Add("party_data", party_data);
		HttpRequestToServer(ACTION_PLAYER_SET_PARTY, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Set_Party_All
	public void Player_Set_Party_All(Dictionary<string, int[]> list, int nowPartyIndex, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// Filling a separate dictionary leaves the caller's list untouched. The int arrays
		// themselves are shared, not copied.
		Dictionary<string, int[]> temp = new Dictionary<string, int[]>();

		foreach (string key in list.Keys)
		{
			// int.Parse throws FormatException for a non-numeric key such as "a" and
			// OverflowException for one outside the int range. Either exception stops the method
			// before any request is sent.
			int keyToint = int.Parse(key);
			// Keeps only keys whose number is below 6. For example, keys "0", "3", "5" and "7"
			// send "0", "3" and "5". A negative key such as "-1" also passes this check.
			if (keyToint < 6)
			{
				// Stores the original key string, so "05" is forwarded as "05" rather than "5".
				temp.Add(key, list[key]);
			}
		}

		// If no key passes the filter, an empty party_list is still sent.
		value.Add("party_list", temp);
		// nowPartyIndex goes out under the key "use_party" and is not range-checked here.
		value.Add("use_party", nowPartyIndex);

		HttpRequestToServer(ACTION_PLAYER_SET_PARTY_ALL, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Set_Signature
	public void Player_Set_Signature(string signature, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// The signature string is forwarded without any length or null check in this method.
		value.Add("signature", signature);
		HttpRequestToServer(ACTION_PLAYER_SET_SIGNATURE, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Shop_Info
	public void Player_Shop_Info(int[] shop_type, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Takes an array of shop types, so several shops can be fetched in one request. The result
		// is cached in mPlayer_Shop_Info.
		ListenPack oTemp = createListenPack(OnPlayer_Shop_Info, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("shop_type", shop_type);
		HttpRequestToServer(ACTION_PLAYER_SHOP_INFO, value, RequestType.POST, oTemp, lockButton);
	}

	void OnPlayer_Shop_Info(DataPack pack)
	{
		// Replaces the cached shop info with this response. It does not affect the refresh cache,
		// which has the same type.
		mPlayer_Shop_Info = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Shop_Info>(pack.apiText, typeof(APIClass.Player_Shop_Info)) as APIClass.Player_Shop_Info;
	}

	public APIClass.Player_Shop_Info GetPlayer_Shop_Info()
	{ 
		return mPlayer_Shop_Info; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Soul_Equipped
	public void Player_Soul_Equipped(int unit_id, string soul_id, int soul_using, int space, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);

		// soul_id arrives as a string and is converted with Utility.LoadInt before sending.
		int idInt = Utility.LoadInt(soul_id);

		// The converted soul id goes out under the key "id", not "soul_id", so the server receives
		// an integer.
		value.Add("id", idInt);
		value.Add("soul_using", soul_using);
		// soul_using and space are forwarded as given, with no range checks here.
		value.Add("space", space);
		
		HttpRequestToServer(ACTION_PLAYER_SOUL_EQUIPPED, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Soul_Expansion
	public void Player_Soul_Expansion(int space, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// The parameter is named space but is sent under the key "number".
		value.Add("number", space);
		HttpRequestToServer(ACTION_PLAYER_SOUL_EXPANSION, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Soul_Frag_Mixing
	public void Player_Soul_Frag_Mixing(string item_id, int number, int star, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// Frag_Mixing and Star_Up send the same three keys (item_id, number and star). Only the
		// action constant differs between them.
		value.Add("item_id", item_id);
		value.Add("number", number);
		value.Add("star", star);
		HttpRequestToServer(ACTION_PLAYER_SOUL_FRAG_MIXING, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Soul_Star_Up
	public void Player_Soul_Star_Up(string item_id, int number, int star, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("item_id", item_id);
		value.Add("number", number);
		value.Add("star", star);
		// No handler is registered, so the star-up outcome is available only through the callback.
		HttpRequestToServer(ACTION_PLAYER_SOUL_STAR_UP, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Special_Equip_Quality_Up
	public void Player_Special_Equip_Quality_Up(int unit_id, int equip_type, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);
		// equip_type is passed straight through. The same pair of unit_id and equip_type also
		// drives Player_Special_Equip_Strengthen.
		value.Add("equip_type", equip_type);
		HttpRequestToServer(ACTION_PLAYER_SPECIAL_EQUIP_QUALITY_UP, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Special_Equip_Strengthen
	public void Player_Special_Equip_Strengthen(int unit_id, int equip_type, Dictionary<string, int> item_list, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);
		value.Add("equip_type", equip_type);
		// The caller's item_list dictionary is placed in the table itself. Changing it before the
		// request is serialized would change what is sent.
		value.Add("item_list", item_list);
		HttpRequestToServer(ACTION_PLAYER_SPECIAL_EQUIP_STRENGTHEN, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Stage
	public void Player_Stage(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_Stage, callback, userData);
		// Fetches the player's stage data with no arguments. The response is cached by
		// OnPlayer_Stage.
		HttpRequestToServer(ACTION_PLAYER_STAGE, null, RequestType.GET, oTemp, lockButton);
	}

	void OnPlayer_Stage(DataPack pack)
	{
		// Overwrites the stage cache on each response, so GetPlayer_Stage shows the most recently
		// handled fetch.
		mPlayer_Stage = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Stage>(pack.apiText, typeof(APIClass.Player_Stage)) as APIClass.Player_Stage;
	}

	public APIClass.Player_Stage GetPlayer_Stage()
	{ 
		return mPlayer_Stage; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Stage_Charge_Sweep_Count
	public void Player_Stage_Charge_Sweep_Count(string stage_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_Stage_Charge_Sweep_Count, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// The stage is identified by a string id, unlike the int unit ids used elsewhere in this
		// class.
		value.Add("stage_id", stage_id);
		HttpRequestToServer(ACTION_PLAYER_STAGE_CHARGE_SWEEP_COUNT, value, RequestType.POST, oTemp, lockButton);
	}

	void OnPlayer_Stage_Charge_Sweep_Count(DataPack pack)
	{
		// Stores the charge result so the caller can read it through
		// GetPlayer_Stage_Charge_Sweep_Count after the callback.
		mPlayer_Stage_Charge_Sweep_Count = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Stage_Charge_Sweep_Count>(pack.apiText, typeof(APIClass.Player_Stage_Charge_Sweep_Count)) as APIClass.Player_Stage_Charge_Sweep_Count;
	}

	public APIClass.Player_Stage_Charge_Sweep_Count GetPlayer_Stage_Charge_Sweep_Count()
	{ 
		return mPlayer_Stage_Charge_Sweep_Count; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Stage_Support
	public void Player_Stage_Support(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_Stage_Support, callback, userData);
		// Support data needs no parameters and is fetched with GET.
		HttpRequestToServer(ACTION_PLAYER_STAGE_SUPPORT, null, RequestType.GET, oTemp, lockButton);
	}

	void OnPlayer_Stage_Support(DataPack pack)
	{
		mPlayer_Stage_Support = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Stage_Support>(pack.apiText, typeof(APIClass.Player_Stage_Support)) as APIClass.Player_Stage_Support;
	}

	public APIClass.Player_Stage_Support GetPlayer_Stage_Support()
	{ 
		return mPlayer_Stage_Support; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Stage_Sweep
	public void Player_Stage_Sweep(string stage_id, int count, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_Stage_Sweep, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("stage_id", stage_id);
		// count is sent as given. Zero or negative values are not rejected before the request.
		value.Add("count", count);
		HttpRequestToServer(ACTION_PLAYER_STAGE_SWEEP, value, RequestType.POST, oTemp, lockButton);
	}

	void OnPlayer_Stage_Sweep(DataPack pack)
	{
		// Caches the sweep response. Each new sweep replaces the previous one.
		mPlayer_Stage_Sweep = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Stage_Sweep>(pack.apiText, typeof(APIClass.Player_Stage_Sweep)) as APIClass.Player_Stage_Sweep;
	}

	public APIClass.Player_Stage_Sweep GetPlayer_Stage_Sweep()
	{ 
		return mPlayer_Stage_Sweep; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Stage_Treasure_Info
	public void Player_Stage_Treasure_Info(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_Stage_Treasure_Info, callback, userData);
		// Treasure info is read with GET and kept by OnPlayer_Stage_Treasure_Info.
		HttpRequestToServer(ACTION_PLAYER_STAGE_TREASURE_INFO, null, RequestType.GET, oTemp, lockButton);
	}

	void OnPlayer_Stage_Treasure_Info(DataPack pack)
	{
		mPlayer_Stage_Treasure_Info = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Stage_Treasure_Info>(pack.apiText, typeof(APIClass.Player_Stage_Treasure_Info)) as APIClass.Player_Stage_Treasure_Info;
	}

	public APIClass.Player_Stage_Treasure_Info GetPlayer_Stage_Treasure_Info()
	{ 
		return mPlayer_Stage_Treasure_Info; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Stage_Victory
	public void Player_Stage_Victory(int[] evaluate, int score, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_Stage_Victory, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// The evaluate array and score are the only data sent. No stage id is part of this
		// request.
		value.Add("evaluate", evaluate);
		value.Add("score", score);
		HttpRequestToServer(ACTION_PLAYER_STAGE_VICTORY, value, RequestType.POST, oTemp, lockButton);
	}

	void OnPlayer_Stage_Victory(DataPack pack)
	{
		// Stores the victory response, replacing any earlier result.
		mPlayer_Stage_Victory = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Stage_Victory>(pack.apiText, typeof(APIClass.Player_Stage_Victory)) as APIClass.Player_Stage_Victory;
	}

	public APIClass.Player_Stage_Victory GetPlayer_Stage_Victory()
	{ 
		return mPlayer_Stage_Victory; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit
	public void Player_Unit(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_Unit, callback, userData);
		// Fetches all unit data. The handler also updates CharacterStatManager as well as caching
		// the result.
		HttpRequestToServer(ACTION_PLAYER_UNIT, null, RequestType.GET, oTemp, lockButton);
	}

	void OnPlayer_Unit(DataPack pack)
	{
		// The result is stored first because the loop below reads unit_data from this field.
		mPlayer_Unit = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Unit>(pack.apiText, typeof(APIClass.Player_Unit)) as APIClass.Player_Unit;

		// Pushes each unit's power into CharacterStatManager so it matches the server values after
		// every unit fetch. Keys are passed through as strings.
		foreach(string key in mPlayer_Unit.unit_data.Keys)
		{
			// The key comes from Keys, so the lookup always finds an entry. For example, unit_data
			// {"101": power 5000} leads to SetPower("101", 5000).
			MonoBehaviourSingleton<CharacterStatManager>.Instance.SetPower(key, mPlayer_Unit.unit_data[key].power);
		}
	}

	public APIClass.Player_Unit GetPlayer_Unit()
	{ 
		// Returns the last unit response. It is the same object whose powers were copied into
		// CharacterStatManager.
		return mPlayer_Unit; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Exceed_Skill_Reset
	public void Player_Unit_Exceed_Skill_Reset(int unit_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);
		// Resetting exceed skills registers no handler, so nothing is cached for it.
		HttpRequestToServer(ACTION_PLAYER_UNIT_EXCEED_SKILL_RESET, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Exceed_Skill_Up
	public void Player_Unit_Exceed_Skill_Up(int unit_id, string exceed_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);
		// exceed_id is a string, while unit_id is an int.
		value.Add("exceed_id", exceed_id);
		HttpRequestToServer(ACTION_PLAYER_UNIT_EXCEED_SKILL_UP, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Exceed_Up
	public void Player_Unit_Exceed_Up(int unit_id, int up_value, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);
		// up_value is forwarded without checks.
		value.Add("up_value", up_value);
		HttpRequestToServer(ACTION_PLAYER_UNIT_EXCEED_UP, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Intimacy_Batch_Up
	public void Player_Unit_Intimacy_Batch_Up(int unit_id, int[] material_list, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// The batch variant registers its own handler and cache, separate from the single-material
		// Player_Unit_Intimacy_Up.
		ListenPack oTemp = createListenPack(OnPlayer_Unit_Intimacy_Batch_Up, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);
		// Sends all materials as one int array, while the single variant sends one material_index.
		value.Add("material_list", material_list);
		HttpRequestToServer(ACTION_PLAYER_UNIT_INTIMACY_BATCH_UP, value, RequestType.POST, oTemp, lockButton);
	}

	void OnPlayer_Unit_Intimacy_Batch_Up(DataPack pack)
	{
		// Caches the batch response in mPlayer_Unit_Intimacy_Batch_Up.
		mPlayer_Unit_Intimacy_Batch_Up = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Unit_Intimacy_Batch_Up>(pack.apiText, typeof(APIClass.Player_Unit_Intimacy_Batch_Up)) as APIClass.Player_Unit_Intimacy_Batch_Up;
	}

	public APIClass.Player_Unit_Intimacy_Batch_Up GetPlayer_Unit_Intimacy_Batch_Up()
	{ 
		return mPlayer_Unit_Intimacy_Batch_Up; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Intimacy_Up
	public void Player_Unit_Intimacy_Up(int unit_id, int material_index, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_Unit_Intimacy_Up, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);
		value.Add("material_index", material_index);
		HttpRequestToServer(ACTION_PLAYER_UNIT_INTIMACY_UP, value, RequestType.POST, oTemp, lockButton);
	}

	void OnPlayer_Unit_Intimacy_Up(DataPack pack)
	{
		// Caches the single-material response. Reading the batch getter does not show this result.
		mPlayer_Unit_Intimacy_Up = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Unit_Intimacy_Up>(pack.apiText, typeof(APIClass.Player_Unit_Intimacy_Up)) as APIClass.Player_Unit_Intimacy_Up;
	}

	public APIClass.Player_Unit_Intimacy_Up GetPlayer_Unit_Intimacy_Up()
	{ 
		return mPlayer_Unit_Intimacy_Up; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Merge_Fragment
	public void Player_Unit_Merge_Fragment(int unit_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);
		HttpRequestToServer(ACTION_PLAYER_UNIT_MERGE_FRAGMENT, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Quality_Up
	public void Player_Unit_Quality_Up(Dictionary<string, int> quality_up_list, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// The string-keyed dictionary goes into the table whole, as one nested value.
		value.Add("quality_up_list", quality_up_list);
		HttpRequestToServer(ACTION_PLAYER_UNIT_QUALITY_UP, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Skill_Up
	public void Player_Unit_Skill_Up(Dictionary<string, int[]> skill_up_list, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// Each key maps to an int array, and the whole dictionary is sent nested under
		// skill_up_list.
		value.Add("skill_up_list", skill_up_list);
		HttpRequestToServer(ACTION_PLAYER_UNIT_SKILL_UP, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Stage
	public void Player_Unit_Stage(string unit_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// unit_id is a string here, whereas the other unit methods in this class take an int.
		ListenPack oTemp = createListenPack(OnPlayer_Unit_Stage, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);
		HttpRequestToServer(ACTION_PLAYER_UNIT_STAGE, value, RequestType.POST, oTemp, lockButton);
	}

	void OnPlayer_Unit_Stage(DataPack pack)
	{
		// Stores the stage data for the requested unit, replacing the previously fetched unit's
		// data.
		mPlayer_Unit_Stage = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Unit_Stage>(pack.apiText, typeof(APIClass.Player_Unit_Stage)) as APIClass.Player_Unit_Stage;
	}

	public APIClass.Player_Unit_Stage GetPlayer_Unit_Stage()
	{ 
		return mPlayer_Unit_Stage; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Stage_List
	public void Player_Unit_Stage_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_Unit_Stage_List, callback, userData);
		// The list variant takes no unit and uses GET. Its result is kept apart from the
		// single-unit Player_Unit_Stage cache.
		HttpRequestToServer(ACTION_PLAYER_UNIT_STAGE_LIST, null, RequestType.GET, oTemp, lockButton);
	}

	void OnPlayer_Unit_Stage_List(DataPack pack)
	{
		mPlayer_Unit_Stage_List = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Unit_Stage_List>(pack.apiText, typeof(APIClass.Player_Unit_Stage_List)) as APIClass.Player_Unit_Stage_List;
	}

	public APIClass.Player_Unit_Stage_List GetPlayer_Unit_Stage_List()
	{ 
		return mPlayer_Unit_Stage_List; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Star_Up
	public void Player_Unit_Star_Up(Dictionary<string, int> star_up_list, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("star_up_list", star_up_list);
		// Sent the same way as quality_up_list: one nested string-to-int dictionary.
		HttpRequestToServer(ACTION_PLAYER_UNIT_STAR_UP, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Unit_Strengthen
	public void Player_Unit_Strengthen(int unit_id, Dictionary<string, int> item_list, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("unit_id", unit_id);
		// Pairs the target unit with a string-keyed item_list dictionary, passed by reference.
		value.Add("item_list", item_list);
		HttpRequestToServer(ACTION_PLAYER_UNIT_STRENGTHEN, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Universal_Fragment
	public void Player_Universal_Fragment(Dictionary<string, int> conversion_list, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// conversion_list is sent as one nested dictionary, and no handler keeps the response.
		value.Add("conversion_list", conversion_list);
		HttpRequestToServer(ACTION_PLAYER_UNIVERSAL_FRAGMENT, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_User_Info
	public void Player_User_Info(string uid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_User_Info, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// The user is identified by a string uid, and the result is cached by OnPlayer_User_Info.
		value.Add("uid", uid);

		HttpRequestToServer(ACTION_PLAYER_USER_INFO, value, RequestType.POST, oTemp, lockButton);
	}

	void OnPlayer_User_Info(DataPack pack)
	{
		mPlayer_User_Info = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_User_Info>(pack.apiText, typeof(APIClass.Player_User_Info)) as APIClass.Player_User_Info;
	}

	public APIClass.Player_User_Info GetPlayer_User_Info()
	{ 
		return mPlayer_User_Info; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_User_Teaminfo
	public void Player_User_Teaminfo(string uid, int team_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnPlayer_User_Teaminfo, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		value.Add("uid", uid);
		// The uid and team_id together select which team's info is returned.
		value.Add("team_id", team_id);
		HttpRequestToServer(ACTION_PLAYER_USER_TEAMINFO, value, RequestType.POST, oTemp, lockButton);
	}

	void OnPlayer_User_Teaminfo(DataPack pack)
	{
		// Overwrites the cached team info. Only the latest uid and team_id pair can be read back.
		mPlayer_User_Teaminfo = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_User_Teaminfo>(pack.apiText, typeof(APIClass.Player_User_Teaminfo)) as APIClass.Player_User_Teaminfo;
	}

	public APIClass.Player_User_Teaminfo GetPlayer_User_Teaminfo()
	{ 
		return mPlayer_User_Teaminfo; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Player_Vip_Status
	public void Player_Vip_Status(OnCallback callback = null, bool lockButton = true, object userData = null)
	{
		// callback defaults to null, so a caller can request only the VIP status cache update. The
		// handler is still registered.
		ListenPack oTemp = createListenPack(OnPlayer_Vip_Status, callback, userData);
		HttpRequestToServer(ACTION_PLAYER_VIP_STATUS, null, RequestType.GET, oTemp, lockButton);
	}

	void OnPlayer_Vip_Status(DataPack pack)
	{
		// Replaces the cached VIP status that GetPlayer_Vip_Status returns.
		mPlayer_Vip_Status = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Player_Vip_Status>(pack.apiText, typeof(APIClass.Player_Vip_Status)) as APIClass.Player_Vip_Status;
	}

	public APIClass.Player_Vip_Status GetPlayer_Vip_Status()
	{ 
		return mPlayer_Vip_Status; 
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Refresh
	public void Refresh(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		// A parameterless GET with no handler, so the response reaches only the callback.
		HttpRequestToServer(ACTION_REFRESH, null, RequestType.GET, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Save_Token
	public void Save_Token(string token_push, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(null, callback, userData);
		Dictionary<string, object> value = new Dictionary<string, object>();
		// The push token is forwarded as given under token_push.
		value.Add("token_push", token_push);
		HttpRequestToServer(ACTION_SAVE_TOKEN, value, RequestType.POST, oTemp, lockButton);
	}

	////////////////////////////////////////////////////////////////////////////////////////////#Server_List
	public void Server_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack oTemp = createListenPack(OnServer_List, callback, userData);
        Dictionary<string, object> value = new Dictionary<string, object>();
        // PlatformID is read from the singleton instance when the call is made, so it must already
        // be set. Otherwise whatever value it holds at that moment is sent.
        value.Add("platform_id", GameAPI.Instance.PlatformID);
		// Uses POST because it carries platform_id, even though it only fetches a list.
		HttpRequestToServer(ACTION_SERVER_LIST, value, RequestType.POST, oTemp, lockButton);
	}

	void OnServer_List(DataPack pack)
	{
		// Stores the server list, which GetServer_List returns until the next Server_List response
		// replaces it.
		mServer_List = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Server_List>(pack.apiText, typeof(APIClass.Server_List)) as APIClass.Server_List;
	}

	public APIClass.Server_List GetServer_List()
	{
        return mServer_List;
    }
}
