/*
 * Sends the story and corps requests of the game client to the server, and keeps the parsed reply
 * of each request that has a handler. Every public request method builds an OnReceive handler or
 * leaves it null, wraps it with the caller's callback and userData through createListenPack, puts
 * its arguments in a dictionary, and calls HttpRequestToServer with GET or POST. Each private
 * On... handler parses pack.apiText with ApiGenerator.Instance.JSONPopulate into its APIClass type
 * and stores it in an m... field, which the matching Get... accessor returns. Two handlers also
 * patch results cached by other calls: the embrave reply updates the cached attack city info, and
 * the defense jobs reply updates the cached defense city info. Those info requests must therefore
 * have been handled first.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using APIClass;
using ElneRo;
using UnityEngine;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{	// C:System\corps\story_check_ore.php
	// 啟動添加故事
	public void Story_Check_Point(string[] story_id,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		// Binding the handler here ties the reply of this request to OnStory_Check_Point, which is
		// the only place that refreshes the value GetStory_Check_Point returns.
		OnReceive or=new OnReceive(OnStory_Check_Point);
		// The listen pack carries the handler, the caller's callback and the opaque userData
		// together, so the request layer can hand userData back with the reply. Every request in
		// this file builds one the same way.
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// The whole string array is boxed and stored under a single "story_id" key, not one key
		// per element. How it is encoded on the wire is left to HttpRequestToServer.
		datas.Add("story_id",(object)story_id);
		// POST is used because the request carries a body of parameters. lockButton is passed
		// through unchanged.
		HttpRequestToServer(ACTION_STORY_CHECK_POINT,datas,RequestType.POST,lp,lockButton);
		
	}
	private void OnStory_Check_Point(DataPack pack)
	{
		// The `as` cast yields null rather than throwing if JSONPopulate returns some other type.
		// Each reply replaces the earlier cached value, so the field holds only the latest
		// response.
		mStory_Check_Point=(ApiGenerator.Instance.JSONPopulate<APIClass.Story_Check_Point>(pack.apiText,typeof(APIClass.Story_Check_Point) )as APIClass.Story_Check_Point);
	}
	
	/// <summary>
	///啟動添加故事 - GetStory_Check_Point
	/// </summary>
	public APIClass.Story_Check_Point GetStory_Check_Point()
	{
		// Returns the cached field as it stands and sends no request. Read it after a
		// Story_Check_Point reply has been handled to get current data.
		return mStory_Check_Point;
	}
	// C:System\corps\story_get_unit_story_choose_list.php
	// 取得擁有英雄的故事
	public void Story_Get_Unit_Story_Choose_List(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		// The reply goes to OnStory_Get_Unit_Story_Choose_List, which fills the field this group's
		// getter returns.
		OnReceive or=new OnReceive(OnStory_Get_Unit_Story_Choose_List);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// GET requests here pass null instead of a dictionary, since the endpoint takes no
		// parameters.
		HttpRequestToServer(ACTION_STORY_GET_UNIT_STORY_CHOOSE_LIST,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnStory_Get_Unit_Story_Choose_List(DataPack pack)
	{
		// Overwrites the previous list on each handled reply, with the same null-on-mismatch `as`
		// cast as the other handlers.
		mStory_Get_Unit_Story_Choose_List=(ApiGenerator.Instance.JSONPopulate<APIClass.Story_Get_Unit_Story_Choose_List>(pack.apiText,typeof(APIClass.Story_Get_Unit_Story_Choose_List) )as APIClass.Story_Get_Unit_Story_Choose_List);
	}
	
	/// <summary>
	///取得擁有英雄的故事 - GetStory_Get_Unit_Story_Choose_List
	/// </summary>
	public APIClass.Story_Get_Unit_Story_Choose_List GetStory_Get_Unit_Story_Choose_List()
	{
		// Returns whatever the last handled reply stored. Calling it earlier returns the field's
		// prior value.
		return mStory_Get_Unit_Story_Choose_List;
	}
	// C:System\corps\story_list.php
	// 故事列表
	public void Story_List(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnStory_List);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// The story list is a parameterless GET. Its reply is parsed by OnStory_List.
		HttpRequestToServer(ACTION_STORY_LIST,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnStory_List(DataPack pack)
	{
		// Stores the parsed story list for GetStory_List.
		mStory_List=(ApiGenerator.Instance.JSONPopulate<APIClass.Story_List>(pack.apiText,typeof(APIClass.Story_List) )as APIClass.Story_List);
	}
	
	/// <summary>
	///故事列表 - GetStory_List
	/// </summary>
	public APIClass.Story_List GetStory_List()
	{
		return mStory_List;
	}
	// C:System\corps\story_receive_reward.php
	// 領取故事里程碑達成獎勵
	public void Story_Receive_Reward(string story_id,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		// The reward reply is parsed and cached, unlike the reset and unit story requests below,
		// which bind no handler.
		OnReceive or=new OnReceive(OnStory_Receive_Reward);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// Here story_id is a single string, unlike the array that Story_Check_Point sends under
		// the same key name.
		datas.Add("story_id",(object)story_id);
		HttpRequestToServer(ACTION_STORY_RECEIVE_REWARD,datas,RequestType.POST,lp,lockButton);
		
	}
	private void OnStory_Receive_Reward(DataPack pack)
	{
		// Caches the reward reply so callers can read the granted result through
		// GetStory_Receive_Reward.
		mStory_Receive_Reward=(ApiGenerator.Instance.JSONPopulate<APIClass.Story_Receive_Reward>(pack.apiText,typeof(APIClass.Story_Receive_Reward) )as APIClass.Story_Receive_Reward);
	}
	
	/// <summary>
	///領取故事里程碑達成獎勵 - GetStory_Receive_Reward
	/// </summary>
	public APIClass.Story_Receive_Reward GetStory_Receive_Reward()
	{
		return mStory_Receive_Reward;
	}
	// C:System\corps\story_reset.php
	// 重置故事進度
	public void Story_Reset(int story_type,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		// No handler is bound, so nothing in this class parses or stores the reply and there is no
		// getter for it. Only the callback passed in is attached.
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// The int is boxed into the dictionary as a number, not converted to text here.
		datas.Add("story_type",(object)story_type);
		HttpRequestToServer(ACTION_STORY_RESET,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\story_unit_story_check_point.php
	// 啟動武將故事
	public void Story_Unit_Story_Check_Point(string stage_id,string story_id,OnCallback callback=null,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		// This is the only request in the file whose callback parameter defaults to null, so
		// callers may fire it without a callback. Like the reset request, it caches nothing.
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		datas.Add("stage_id",(object)stage_id);
		// Both ids go in as strings under separate keys. Insertion order matches the parameter
		// order.
		datas.Add("story_id",(object)story_id);
		HttpRequestToServer(ACTION_STORY_UNIT_STORY_CHECK_POINT,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_battle_info.php
	// 軍團戰戰报
	public void System_Attack_Building(string city_id,string building_id,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		// Despite the method name, the reply is parsed into APIClass.System_Attack_Building and
		// cached through this handler.
		OnReceive or=new OnReceive(OnSystem_Attack_Building);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		datas.Add("city_id",(object)city_id);
		datas.Add("building_id",(object)building_id);
		// The city and building ids travel as strings in a POST body.
		HttpRequestToServer(ACTION_SYSTEM_ATTACK_BUILDING,datas,RequestType.POST,lp,lockButton);
		
	}
	private void OnSystem_Attack_Building(DataPack pack)
	{
		// Stores the parsed reply for GetSystem_Attack_Building.
		mSystem_Attack_Building=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Attack_Building>(pack.apiText,typeof(APIClass.System_Attack_Building) )as APIClass.System_Attack_Building);
	}
	
	/// <summary>
	///軍團戰戰报 - GetSystem_Attack_Building
	/// </summary>
	public APIClass.System_Attack_Building GetSystem_Attack_Building()
	{
		return mSystem_Attack_Building;
	}
	// C:System\corps\system_collect_info.php
	// 軍團訊息收集
	public void System_Collect_Info(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Collect_Info);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// A parameterless GET, with the reply parsed by OnSystem_Collect_Info.
		HttpRequestToServer(ACTION_SYSTEM_COLLECT_INFO,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnSystem_Collect_Info(DataPack pack)
	{
		// Caches the collected info. Its getter is named Get_System_Collect_Info, with an extra
		// underscore compared with the other getters.
		mSystem_Collect_Info=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Collect_Info>(pack.apiText,typeof(APIClass.System_Collect_Info) )as APIClass.System_Collect_Info);
	}
	
	/// <summary>
	///軍團訊息收集 - Get_System_Collect_Info
	/// </summary>
	public APIClass.System_Collect_Info Get_System_Collect_Info()
	{
		// Returns the last cached collect info without contacting the server.
		return mSystem_Collect_Info;
	}
	// C:System\corps\system_corps_application.php
	// 玩家申请入团
	public void System_Corps_Application(string corps_id,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		// The application request binds no handler, so success or failure is visible only through
		// the callback.
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// The id is taken as a string but sent as an int, so it must be a base-10 integer string.
		// For example, "42" becomes 42. int.Parse throws FormatException for "abc",
		// ArgumentNullException for null and OverflowException past int range, before any request
		// is sent.
		int c_id=int.Parse(corps_id);// 先轉INT
		datas.Add("corps_id",(object)c_id);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_APPLICATION,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_application_cancel.php
	// 玩家取消申请入团
	public void System_Corps_Application_Cancel(string corps_id,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// Same conversion and preconditions as the application request: a non-numeric or null
		// corps_id throws here and no cancel request goes out.
		int c_id=int.Parse(corps_id);// 先轉INT
		datas.Add("corps_id",(object)c_id);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_APPLICATION_CANCEL,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_application_query.php
	// 玩家入团申请查询
	public void System_Corps_Application_Query(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		// The query reply is routed to OnSystem_Corps_Application_Query for caching.
		OnReceive or=new OnReceive(OnSystem_Corps_Application_Query);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// A parameterless GET. The server identifies the player itself, since no id is passed.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_APPLICATION_QUERY,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnSystem_Corps_Application_Query(DataPack pack)
	{
		// Caches the application query result read by GetSystem_Corps_Application_Query.
		mSystem_Corps_Application_Query=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_Application_Query>(pack.apiText,typeof(APIClass.System_Corps_Application_Query) )as APIClass.System_Corps_Application_Query);
	}
	
	/// <summary>
	///玩家入团申请查询 - GetSystem_Corps_Application_Query
	/// </summary>
	public APIClass.System_Corps_Application_Query GetSystem_Corps_Application_Query()
	{
		return mSystem_Corps_Application_Query;
	}
	// C:System\corps\system_corps_approved.php
	// 团长审批玩家申请入团
	public void System_Corps_Approved(int id,int type,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		datas.Add("id",(object)id);
		// Both id and type are sent as boxed ints. The values type may take are set by the server
		// and are not checked here.
		datas.Add("type",(object)type);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_APPROVED,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_approved_all.php
	// 团长审批全部玩家申请入团
	public void System_Corps_Approved_All(int type,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// The all-applications variant sends only type, with no per-application id.
		datas.Add("type",(object)type);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_APPROVED_ALL,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_building_fund.php
	// 军团建筑捐献
	public void System_Corps_Building_Fund(string building_id,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		// The fund reply is cached via OnSystem_Corps_Building_Fund.
		OnReceive or=new OnReceive(OnSystem_Corps_Building_Fund);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		datas.Add("building_id",(object)building_id);
		// building_id stays a string here, unlike corps_id, which the application requests convert
		// to int.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_BUILDING_FUND,datas,RequestType.POST,lp,lockButton);
		
	}
	private void OnSystem_Corps_Building_Fund(DataPack pack)
	{
		// Stores the fund reply for GetSystem_Corps_Building_Fund.
		mSystem_Corps_Building_Fund=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_Building_Fund>(pack.apiText,typeof(APIClass.System_Corps_Building_Fund) )as APIClass.System_Corps_Building_Fund);
	}
	
	/// <summary>
	///军团建筑捐献 - GetSystem_Corps_Building_Fund
	/// </summary>
	public APIClass.System_Corps_Building_Fund GetSystem_Corps_Building_Fund()
	{
		return mSystem_Corps_Building_Fund;
	}
	// C:System\corps\system_corps_building_list.php
	// 军团建筑信息清单
	public void System_Corps_Building_List(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_Building_List);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// The building list is a parameterless GET.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_BUILDING_LIST,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnSystem_Corps_Building_List(DataPack pack)
	{
		// Caches the building list returned by GetSystem_Corps_Building_List.
		mSystem_Corps_Building_List=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_Building_List>(pack.apiText,typeof(APIClass.System_Corps_Building_List) )as APIClass.System_Corps_Building_List);
	}
	
	/// <summary>
	///军团建筑信息清单 - GetSystem_Corps_Building_List
	/// </summary>
	public APIClass.System_Corps_Building_List GetSystem_Corps_Building_List()
	{
		return mSystem_Corps_Building_List;
	}
	// C:System\corps\system_corps_create.php
	// 军团长创建军团
	public void System_Corps_Create(string name,string image,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		datas.Add("name",(object)name);
		// name and image are sent as given, with no length or empty-string checks on the client
		// side.
		datas.Add("image",(object)image);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_CREATE,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_create_check.php
	// 军团创建条件判断
	public void System_Corps_Create_Check(string name,string image,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// Sends exactly the same fields as System_Corps_Create but to the check endpoint, so
		// callers can validate before creating. Neither request caches a reply.
		datas.Add("name",(object)name);
		datas.Add("image",(object)image);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_CREATE_CHECK,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_edit.php
	// 军团长编辑军团
	public void System_Corps_Edit(string name,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// Only the name is sent. The icon has its own request, System_Corps_Edit_Icon.
		datas.Add("name",(object)name);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_EDIT,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_edit_icon.php
	// 军团长编辑军团图档
	public void System_Corps_Edit_Icon(string image,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// The image value goes to the server unchanged.
		datas.Add("image",(object)image);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_EDIT_ICON,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_edit_position.php
	// 军团长编辑成员职位
	public void System_Corps_Edit_Position(string id,int position,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// The endpoint expects a map of member id to position, but this method always builds it
		// with exactly one entry. For example, id "105" with position 2 is sent as position_list
		// {"105": 2}.
		Dictionary<string,int> dict_position_list=new Dictionary<string,int>();// 參數ID + 位置
		dict_position_list.Add(id,position);
		// The nested dictionary is boxed as one value under "position_list". Its encoding is left
		// to HttpRequestToServer.
		datas.Add("position_list",(object)dict_position_list);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_EDIT_POSITION,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_exit.php
	// 玩家玩家退出军团
	public void System_Corps_Exit(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// Leaving the corps is a GET with no data and no handler, so the result reaches only the
		// callback.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_EXIT,null,RequestType.GET,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_get_message.php
	// 读取军团公告
	public void System_Corps_Get_Message(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		// The notice reply is routed to OnSystem_Corps_Get_Message for caching.
		OnReceive or=new OnReceive(OnSystem_Corps_Get_Message);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		HttpRequestToServer(ACTION_SYSTEM_CORPS_GET_MESSAGE,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnSystem_Corps_Get_Message(DataPack pack)
	{
		// Caches the corps notice for GetSystem_Corps_Get_Message.
		mSystem_Corps_Get_Message=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_Get_Message>(pack.apiText,typeof(APIClass.System_Corps_Get_Message) )as APIClass.System_Corps_Get_Message);
	}
	
	/// <summary>
	///读取军团公告 - GetSystem_Corps_Get_Message
	/// </summary>
	public APIClass.System_Corps_Get_Message GetSystem_Corps_Get_Message()
	{
		return mSystem_Corps_Get_Message;
	}
	// C:System\corps\system_corps_info_setting.php
	// 团长修改军团描述
	public void System_Corps_Info_Setting(string corps_info,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// The description string is sent unchanged in the POST body.
		datas.Add("corps_info",(object)corps_info);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_INFO_SETTING,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_join_quickly.php
	// 快速加入军团
	public void System_Corps_Join_Quickly(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_Join_Quickly);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// Quick join is a GET with no parameters, but unlike the exit request its reply is parsed
		// and cached.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_JOIN_QUICKLY,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnSystem_Corps_Join_Quickly(DataPack pack)
	{
		// Stores the quick-join reply for GetSystem_Corps_Join_Quickly.
		mSystem_Corps_Join_Quickly=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_Join_Quickly>(pack.apiText,typeof(APIClass.System_Corps_Join_Quickly) )as APIClass.System_Corps_Join_Quickly);
	}
	
	/// <summary>
	///快速加入军团 - GetSystem_Corps_Join_Quickly
	/// </summary>
	public APIClass.System_Corps_Join_Quickly GetSystem_Corps_Join_Quickly()
	{
		return mSystem_Corps_Join_Quickly;
	}
	// C:System\corps\system_corps_kick_member.php
	// 军团长将军团成员退出军团
	public void System_Corps_Kick_Member(int id,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// The member id here is already an int, boxed directly without parsing.
		datas.Add("id",(object)id);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_KICK_MEMBER,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_query.php
	// 军团查询
	public void System_Corps_Query(string query_type, string corps_name,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_Query);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		datas.Add("query_type",(object)query_type);
		// Both query fields go as strings. The accepted values of query_type are decided by the
		// server.
		datas.Add("corps_name",(object)corps_name);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_QUERY,datas,RequestType.POST,lp,lockButton);
		
	}
	private void OnSystem_Corps_Query(DataPack pack)
	{
		// Caches the latest query result, so a new search replaces the previous one.
		mSystem_Corps_Query=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_Query>(pack.apiText,typeof(APIClass.System_Corps_Query) )as APIClass.System_Corps_Query);
	}
	
	/// <summary>
	///军团查询 - GetSystem_Corps_Query
	/// </summary>
	public APIClass.System_Corps_Query GetSystem_Corps_Query()
	{
		return mSystem_Corps_Query;
	}
	// C:System\corps\system_corps_query_member.php
	// 成员仪表板
	public void System_Corps_Query_Member(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_Query_Member);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// The member dashboard is a parameterless GET.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_QUERY_MEMBER,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnSystem_Corps_Query_Member(DataPack pack)
	{
		// Stores the member dashboard reply for GetSystem_Corps_Query_Member.
		mSystem_Corps_Query_Member=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_Query_Member>(pack.apiText,typeof(APIClass.System_Corps_Query_Member) )as APIClass.System_Corps_Query_Member);
	}
	
	/// <summary>
	///成员仪表板 - GetSystem_Corps_Query_Member
	/// </summary>
	public APIClass.System_Corps_Query_Member GetSystem_Corps_Query_Member()
	{
		return mSystem_Corps_Query_Member;
	}
	// C:System\corps\system_corps_send_message.php
	// 发布军团公告
	public void System_Corps_Send_Message(string message,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		// The notice text is sent as given. Its reply is not cached.
		datas.Add("message",(object)message);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_SEND_MESSAGE,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_setting.php
	// 团长进行军团设置
	public void System_Corps_Setting(int corps_type, int level_limit,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=null;
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		datas.Add("corps_type",(object)corps_type);
		// Both settings are sent as boxed ints in one POST.
		datas.Add("level_limit",(object)level_limit);
		HttpRequestToServer(ACTION_SYSTEM_CORPS_SETTING,datas,RequestType.POST,lp,lockButton);
		
	}
	
	// C:System\corps\system_corps_warfare_attack_city_info.php
	// 军团攻战报名资讯
	public void System_Corps_War_Atk_City_Info(string city_id,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_War_Atk_City_Info);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		datas.Add("city_id",(object)city_id);
		// The city id selects which city's attack sign-up info the server returns.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_WAR_ATK_CITY_INFO,datas,RequestType.POST,lp,lockButton);
		
	}
	private void OnSystem_Corps_War_Atk_City_Info(DataPack pack)
	{
		// This cached result is also written to by OnSystem_Corps_War_Attack_Embrave, which
		// overwrites its embrave_count.
		mSystem_Corps_War_Atk_City_Info=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_War_Atk_City_Info>(pack.apiText,typeof(APIClass.System_Corps_War_Atk_City_Info) )as APIClass.System_Corps_War_Atk_City_Info);
	}
	
	/// <summary>
	///军团攻战报名资讯 - GetSystem_Corps_War_Atk_City_Info
	/// </summary>
	public APIClass.System_Corps_War_Atk_City_Info GetSystem_Corps_War_Atk_City_Info()
	{
		return mSystem_Corps_War_Atk_City_Info;
	}
	// C:System\corps\system_corps_warfare_attack_result.php
	// 军团攻战战绩
	public void System_Corps_War_Atk_Result(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_War_Atk_Result);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// The attack result is a parameterless GET.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_WAR_ATK_RESULT,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnSystem_Corps_War_Atk_Result(DataPack pack)
	{
		// Caches the attack result for GetSystem_Corps_War_Atk_Result.
		mSystem_Corps_War_Atk_Result=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_War_Atk_Result>(pack.apiText,typeof(APIClass.System_Corps_War_Atk_Result) )as APIClass.System_Corps_War_Atk_Result);
	}
	
	/// <summary>
	///军团攻战战绩 - GetSystem_Corps_War_Atk_Result
	/// </summary>
	public APIClass.System_Corps_War_Atk_Result GetSystem_Corps_War_Atk_Result()
	{
		return mSystem_Corps_War_Atk_Result;
	}
	// C:System\corps\system_corps_warfare_attack_atk_embrave.php
	// 军团攻战鼓舞
	public void System_Corps_War_Attack_Embrave(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_War_Attack_Embrave);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// Embrave is a parameterless GET whose reply also feeds the cached attack city info.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_WAR_ATTACK_EMBRAVE,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnSystem_Corps_War_Attack_Embrave(DataPack pack)
	{
		// Parses the embrave reply first, because the next line reads its embrave_count.
		mSystem_Corps_War_Attack_Embrave=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_War_Attack_Embrave>(pack.apiText,typeof(APIClass.System_Corps_War_Attack_Embrave) )as APIClass.System_Corps_War_Attack_Embrave);
		// Copies the new count into the result cached by System_Corps_War_Atk_City_Info, so
		// screens reading that object see it without refetching. This requires that request to
		// have been handled first, and this reply to have parsed to a non-null value. Otherwise a
		// NullReferenceException is thrown.
		GameAPI.Instance.GetSystem_Corps_War_Atk_City_Info().embrave_count=mSystem_Corps_War_Attack_Embrave.embrave_count;
	}
	
	/// <summary>
	///军团攻战鼓舞 - GetSystem_Corps_War_Attack_Embrave
	/// </summary>
	public APIClass.System_Corps_War_Attack_Embrave GetSystem_Corps_War_Attack_Embrave()
	{
		// Returns the last embrave reply. The same count is also mirrored in the cached attack
		// city info.
		return mSystem_Corps_War_Attack_Embrave;
	}
	// C:System\corps\system_corps_warfare_city_info.php
	// 报名分派都市状态
	public void System_Corps_War_City_Info(string city_id,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_War_City_Info);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		datas.Add("city_id",(object)city_id);
		// The city id is posted to get that city's sign-up and assignment state.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_WAR_CITY_INFO,datas,RequestType.POST,lp,lockButton);
		
	}
	private void OnSystem_Corps_War_City_Info(DataPack pack)
	{
		// Caches the city state for GetSystem_Corps_War_City_Info.
		mSystem_Corps_War_City_Info=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_War_City_Info>(pack.apiText,typeof(APIClass.System_Corps_War_City_Info) )as APIClass.System_Corps_War_City_Info);
	}
	
	/// <summary>
	///报名分派都市状态 - GetSystem_Corps_War_City_Info
	/// </summary>
	public APIClass.System_Corps_War_City_Info GetSystem_Corps_War_City_Info()
	{
		return mSystem_Corps_War_City_Info;
	}
	// C:System\corps\system_corps_warfare_city_list.php
	// 军团战都市状态总览
	public void System_Corps_War_City_List(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_War_City_List);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// The city overview is a parameterless GET.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_WAR_CITY_LIST,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnSystem_Corps_War_City_List(DataPack pack)
	{
		// Stores the overview for GetSystem_Corps_War_City_List.
		mSystem_Corps_War_City_List=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_War_City_List>(pack.apiText,typeof(APIClass.System_Corps_War_City_List) )as APIClass.System_Corps_War_City_List);
	}
	
	/// <summary>
	///军团战都市状态总览 - GetSystem_Corps_War_City_List
	/// </summary>
	public APIClass.System_Corps_War_City_List GetSystem_Corps_War_City_List()
	{
		return mSystem_Corps_War_City_List;
	}
	// C:System\corps\system_corps_warfare_def_city_info.php
	// 军团战防卫战都市资讯
	public void System_Corps_War_Def_City_Info(string city_id,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_War_Def_City_Info);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		datas.Add("city_id",(object)city_id);
		// The city id selects the city whose defense info is returned.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_WAR_DEF_CITY_INFO,datas,RequestType.POST,lp,lockButton);
		
	}
	private void OnSystem_Corps_War_Def_City_Info(DataPack pack)
	{
		// This cached result is the object that OnSystem_Corps_War_Defense_Jobs later updates in
		// place, building by building.
		mSystem_Corps_War_Def_City_Info=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_War_Def_City_Info>(pack.apiText,typeof(APIClass.System_Corps_War_Def_City_Info) )as APIClass.System_Corps_War_Def_City_Info);
	}
	
	/// <summary>
	///军团战防卫战都市资讯 - GetSystem_Corps_War_Def_City_Info
	/// </summary>
	public APIClass.System_Corps_War_Def_City_Info GetSystem_Corps_War_Def_City_Info()
	{
		return mSystem_Corps_War_Def_City_Info;
	}
	// C:System\corps\system_corps_warfare_def_result.php
	// 军团战防卫战战绩
	public void System_Corps_War_Def_Result(OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_War_Def_Result);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		// The defense result is a parameterless GET.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_WAR_DEF_RESULT,null,RequestType.GET,lp,lockButton);
		
	}
	private void OnSystem_Corps_War_Def_Result(DataPack pack)
	{
		// Caches the defense result for GetSystem_Corps_War_Def_Result.
		mSystem_Corps_War_Def_Result=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_War_Def_Result>(pack.apiText,typeof(APIClass.System_Corps_War_Def_Result) )as APIClass.System_Corps_War_Def_Result);
	}
	
	/// <summary>
	///军团战防卫战战绩 - GetSystem_Corps_War_Def_Result
	/// </summary>
	public APIClass.System_Corps_War_Def_Result GetSystem_Corps_War_Def_Result()
	{
		return mSystem_Corps_War_Def_Result;
	}
	// C:System\corps\system_corps_warfare_defense_jobs.php
	// 防卫战建筑分派
	public void System_Corps_War_Defense_Jobs(string city_id,string building_id,OnCallback callback,bool lockButton=true,object userData=null)
	{
		// Add Some Dictionary...
		OnCallback cb=callback; //新增callback
		OnReceive or=new OnReceive(OnSystem_Corps_War_Defense_Jobs);
		ListenPack lp=createListenPack(or,cb,userData); // userData = 傳值出去
		Dictionary<string,object> datas=new Dictionary<string,object>();
		datas.Add("city_id",(object)city_id);
		datas.Add("building_id",(object)building_id);
		// Posts the city and the building to assign. The reply carries updated building data.
		HttpRequestToServer(ACTION_SYSTEM_CORPS_WAR_DEFENSE_JOBS,datas,RequestType.POST,lp,lockButton);
		
	}
	private void OnSystem_Corps_War_Defense_Jobs(DataPack pack)
	{
		// The parsed reply must be non-null and have a non-null city_info, because the loop below
		// enumerates its keys.
		mSystem_Corps_War_Defense_Jobs=(ApiGenerator.Instance.JSONPopulate<APIClass.System_Corps_War_Defense_Jobs>(pack.apiText,typeof(APIClass.System_Corps_War_Defense_Jobs) )as APIClass.System_Corps_War_Defense_Jobs);
		// Only keys from the new reply are visited. Entries in the cached defense info that the
		// reply lacks keep their old values.
		foreach(var item in mSystem_Corps_War_Defense_Jobs.city_info.Keys)
		{
			// Keys missing from the cached defense info are skipped, so this handler never adds
			// entries. For example, a reply with keys "b1" and "b2" against a cache holding only
			// "b1" updates "b1" alone. The cached defense info must already exist, or this throws.
			if(GameAPI.Instance.GetSystem_Corps_War_Def_City_Info().city_info.ContainsKey(item) )
			{
				// Four fields are copied one by one into the existing cached entry. Other fields
				// of that entry are left unchanged.
				GameAPI.Instance.GetSystem_Corps_War_Def_City_Info().city_info[item].hp=mSystem_Corps_War_Defense_Jobs.city_info[item].hp;
				GameAPI.Instance.GetSystem_Corps_War_Def_City_Info().city_info[item].lv=mSystem_Corps_War_Defense_Jobs.city_info[item].lv;
				GameAPI.Instance.GetSystem_Corps_War_Def_City_Info().city_info[item].isdamage=mSystem_Corps_War_Defense_Jobs.city_info[item].isdamage;
				GameAPI.Instance.GetSystem_Corps_War_Def_City_Info().city_info[item].maxhp=mSystem_Corps_War_Defense_Jobs.city_info[item].maxhp;
			}
		}
	}
	
	/// <summary>
	///防卫战建筑分派 - GetSystem_Corps_War_Defense_Jobs
	/// </summary>
	public APIClass.System_Corps_War_Defense_Jobs GetSystem_Corps_War_Defense_Jobs()
	{
		// Returns the last defense-jobs reply. Its building values have already been merged into
		// the cached defense city info.
		return mSystem_Corps_War_Defense_Jobs;
	}
}
