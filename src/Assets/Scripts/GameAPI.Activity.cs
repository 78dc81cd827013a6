/*
 * Wraps server actions for activities and events in one repeated shape. Each public request method
 * puts its handler, callback and userData into a listen pack and passes it to HttpRequestToServer
 * under an ACTION_ constant. A private OnX handler turns the reply's apiText into a typed APIClass
 * object through the ApiGenerator singleton. A matching GetX method returns that stored object.
 * Calls with arguments send a name-to-value dictionary as POST, and calls without arguments send
 * null parameters as GET; each handler writes one field shared only with its getter, so a newer
 * reply replaces an older one.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed partial class GameAPI : ElneRo.MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// Parses the reply text into an Event_Activity_Sevenday_Choose and keeps it for the getter
    /// below. The `as` cast yields null when JSONPopulate returns null or an object of another
    /// type. In that case the earlier stored result is overwritten with null rather than kept.
    /// </summary>
    private void OnEvent_Activity_Sevenday_Choose( GameAPI.DataPack pack )
    {
        mEvent_Activity_Sevenday_Choose = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Activity_Sevenday_Choose>(pack.apiText, typeof(APIClass.Event_Activity_Sevenday_Choose)) as APIClass.Event_Activity_Sevenday_Choose;
    }

    /// <summary>
    /// Sends no request. It returns whatever the handler above stored last, so its value changes
    /// only when that handler runs.
    /// </summary>
    public APIClass.Event_Activity_Sevenday_Choose GetEvent_Activity_Sevenday_Choose()
    {
        return mEvent_Activity_Sevenday_Choose;
    }

    /// <summary>
    /// Builds a listen pack whose OnReceive delegate wraps OnEvent_Activity_Sevenday_Part2_Receive,
    /// so the reply is parsed into its field. The caller's callback and userData travel in the same
    /// pack. lockButton defaults to true and is passed through to HttpRequestToServer unchanged.
    /// </summary>
    public void Event_Activity_Sevenday_Part2_Receive( string aid, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Activity_Sevenday_Part2_Receive), callback, userData );
        
        // Each key is a field name the action reads. Dictionary.Add throws on a repeated key, so
        // every name is added exactly once.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "aid",   aid );
        
        // The request carries a parameter, so it goes as POST. The argument-free requests in this
        // file pass null parameters and GET instead.
        HttpRequestToServer( ACTION_EVENT_ACTIVITY_SEVENDAY_PART2_RECEIVE, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Activity_Sevenday_Part2_Receive( GameAPI.DataPack pack )
    {
        // Overwrites the stored part 2 result with the newly parsed object, or with null if the
        // cast fails.
        mEvent_Activity_Sevenday_Part2_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Activity_Sevenday_Part2_Receive>(pack.apiText, typeof(APIClass.Event_Activity_Sevenday_Part2_Receive)) as APIClass.Event_Activity_Sevenday_Part2_Receive;
    }

    /// <summary>
    /// Reflects only the most recent reply parsed by OnEvent_Activity_Sevenday_Part2_Receive.
    /// </summary>
    public APIClass.Event_Activity_Sevenday_Part2_Receive GetEvent_Activity_Sevenday_Part2_Receive()
    {
        return mEvent_Activity_Sevenday_Part2_Receive;
    }

    /// <summary>
    /// Has the same shape and sends the same single aid key as the part 2 request above. Only the
    /// action constant and the handler that receives the reply differ, so the action constant alone
    /// decides which endpoint is reached.
    /// </summary>
    public void Event_Activity_Sevenday_Receive( string aid, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Activity_Sevenday_Receive), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "aid",   aid );
        
        // Sends to ACTION_EVENT_ACTIVITY_SEVENDAY_RECEIVE rather than the part 2 action, with an
        // identical parameter dictionary.
        HttpRequestToServer( ACTION_EVENT_ACTIVITY_SEVENDAY_RECEIVE, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Activity_Sevenday_Receive( GameAPI.DataPack pack )
    {
        // Stores the seven-day receive result separately from the part 2 result, so the two
        // getters never share a value.
        mEvent_Activity_Sevenday_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Activity_Sevenday_Receive>(pack.apiText, typeof(APIClass.Event_Activity_Sevenday_Receive)) as APIClass.Event_Activity_Sevenday_Receive;
    }

    public APIClass.Event_Activity_Sevenday_Receive GetEvent_Activity_Sevenday_Receive()
    {
        return mEvent_Activity_Sevenday_Receive;
    }

    /// <summary>
    /// Takes two string identifiers, activity_id and id. Both are put into the dictionary
    /// unchanged, with no parsing or checking here.
    /// </summary>
    public void Event_Activity_Vip_Lv_Receive( string activity_id, string id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Activity_Vip_Lv_Receive), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        parameters.Add( "id",   id );
        
        // The OnReceive delegate built above ties this POST's reply to
        // OnEvent_Activity_Vip_Lv_Receive.
        HttpRequestToServer( ACTION_EVENT_ACTIVITY_VIP_LV_RECEIVE, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Activity_Vip_Lv_Receive( GameAPI.DataPack pack )
    {
        // The parsed VIP level result replaces any earlier one. Two quick requests leave only the
        // result of whichever reply is handled last.
        mEvent_Activity_Vip_Lv_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Activity_Vip_Lv_Receive>(pack.apiText, typeof(APIClass.Event_Activity_Vip_Lv_Receive)) as APIClass.Event_Activity_Vip_Lv_Receive;
    }

    public APIClass.Event_Activity_Vip_Lv_Receive GetEvent_Activity_Vip_Lv_Receive()
    {
        return mEvent_Activity_Vip_Lv_Receive;
    }

    /// <summary>
    /// Sends activity_id together with receive_id, so one activity can carry several receivable
    /// entries told apart by the second key.
    /// </summary>
    public void Event_Ap_Receive( string activity_id, string receive_id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Ap_Receive), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        parameters.Add( "receive_id",   receive_id );
        
        HttpRequestToServer( ACTION_EVENT_AP_RECEIVE, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Ap_Receive( GameAPI.DataPack pack )
    {
        // Parses into Event_Ap_Receive. A cast failure stores null, which the getter then returns.
        mEvent_Ap_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Ap_Receive>(pack.apiText, typeof(APIClass.Event_Ap_Receive)) as APIClass.Event_Ap_Receive;
    }

    public APIClass.Event_Ap_Receive GetEvent_Ap_Receive()
    {
        return mEvent_Ap_Receive;
    }

    /// <summary>
    /// fight_time is an int and fight_damage is a ulong. A damage value above int.MaxValue
    /// (2147483647), for example 3000000000, reaches the dictionary without narrowing.
    /// </summary>
    public void Event_Boss_Fight_End( int fight_time, ulong fight_damage, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Boss_Fight_End), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Values are boxed into object here, so each keeps its own numeric type in the dictionary
        // instead of being turned into a string at this point.
        parameters.Add( "fight_time",   fight_time );
        parameters.Add( "fight_damage",   fight_damage );
        
        HttpRequestToServer( ACTION_EVENT_BOSS_FIGHT_END, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Boss_Fight_End( GameAPI.DataPack pack )
    {
        // Stores the reply for the fight end request. GetEvent_Boss_Fight_End is where callers
        // read it back.
        mEvent_Boss_Fight_End = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Boss_Fight_End>(pack.apiText, typeof(APIClass.Event_Boss_Fight_End)) as APIClass.Event_Boss_Fight_End;
    }

    public APIClass.Event_Boss_Fight_End GetEvent_Boss_Fight_End()
    {
        return mEvent_Boss_Fight_End;
    }

    /// <summary>
    /// Sends one int, fight_difficult, which is boxed as an int just like fight_time above.
    /// </summary>
    public void Event_Boss_Fight_Start( int fight_difficult, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Boss_Fight_Start), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "fight_difficult",   fight_difficult );
        
        HttpRequestToServer( ACTION_EVENT_BOSS_FIGHT_START, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Boss_Fight_Start( GameAPI.DataPack pack )
    {
        // The fight start result lives in its own field, separate from the fight end result, so
        // starting a new fight does not clear the last end result.
        mEvent_Boss_Fight_Start = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Boss_Fight_Start>(pack.apiText, typeof(APIClass.Event_Boss_Fight_Start)) as APIClass.Event_Boss_Fight_Start;
    }

    public APIClass.Event_Boss_Fight_Start GetEvent_Boss_Fight_Start()
    {
        return mEvent_Boss_Fight_Start;
    }

    /// <summary>
    /// Takes no arguments, so no dictionary is allocated. Only the action constant identifies the
    /// request.
    /// </summary>
    public void Event_Boss_Info( GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Boss_Info), callback, userData );
        
        // null parameters with GET is the pattern shared by every argument-free request in this
        // file.
        HttpRequestToServer( ACTION_EVENT_BOSS_INFO, null, RequestType.GET, listenPack ,lockButton);
    }

    private void OnEvent_Boss_Info( GameAPI.DataPack pack )
    {
        // Parses the boss info reply. Callers read it through GetEvent_Boss_Info.
        mEvent_Boss_Info = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Boss_Info>(pack.apiText, typeof(APIClass.Event_Boss_Info)) as APIClass.Event_Boss_Info;
    }

    public APIClass.Event_Boss_Info GetEvent_Boss_Info()
    {
        return mEvent_Boss_Info;
    }

    /// <summary>
    /// Is sent as GET with null parameters, like the other argument-free calls. The action constant
    /// alone tells the server which request this is.
    /// </summary>
    public void Event_Boss_Mission_Claim_All( GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Boss_Mission_Claim_All), callback, userData );
        
        HttpRequestToServer( ACTION_EVENT_BOSS_MISSION_CLAIM_ALL, null, RequestType.GET, listenPack ,lockButton);
    }

    private void OnEvent_Boss_Mission_Claim_All( GameAPI.DataPack pack )
    {
        // Replaces the stored claim-all result with the newly parsed one.
        mEvent_Boss_Mission_Claim_All = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Boss_Mission_Claim_All>(pack.apiText, typeof(APIClass.Event_Boss_Mission_Claim_All)) as APIClass.Event_Boss_Mission_Claim_All;
    }

    public APIClass.Event_Boss_Mission_Claim_All GetEvent_Boss_Mission_Claim_All()
    {
        return mEvent_Boss_Mission_Claim_All;
    }

    /// <summary>
    /// Sends a single string mission_id by POST. The value goes into the dictionary as given, so a
    /// null id is stored as a null value under the key.
    /// </summary>
    public void Event_Boss_Mission_Complete( string mission_id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Boss_Mission_Complete), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "mission_id",   mission_id );
        
        HttpRequestToServer( ACTION_EVENT_BOSS_MISSION_COMPLETE, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Boss_Mission_Complete( GameAPI.DataPack pack )
    {
        // Stores the mission complete reply. A later call of this request overwrites it.
        mEvent_Boss_Mission_Complete = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Boss_Mission_Complete>(pack.apiText, typeof(APIClass.Event_Boss_Mission_Complete)) as APIClass.Event_Boss_Mission_Complete;
    }

    public APIClass.Event_Boss_Mission_Complete GetEvent_Boss_Mission_Complete()
    {
        return mEvent_Boss_Mission_Complete;
    }

    /// <summary>
    /// Is a GET with no parameters. Its reply is parsed by OnEvent_Boss_Mission_List into a field
    /// of its own.
    /// </summary>
    public void Event_Boss_Mission_List( GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Boss_Mission_List), callback, userData );
        
        HttpRequestToServer( ACTION_EVENT_BOSS_MISSION_LIST, null, RequestType.GET, listenPack ,lockButton);
    }

    private void OnEvent_Boss_Mission_List( GameAPI.DataPack pack )
    {
        // The list result is separate from the mission complete and claim-all results, so
        // refreshing the list does not touch them.
        mEvent_Boss_Mission_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Boss_Mission_List>(pack.apiText, typeof(APIClass.Event_Boss_Mission_List)) as APIClass.Event_Boss_Mission_List;
    }

    public APIClass.Event_Boss_Mission_List GetEvent_Boss_Mission_List()
    {
        return mEvent_Boss_Mission_List;
    }

    /// <summary>
    /// Is an argument-free GET. Its reply fills the field read by GetEvent_Boss_Unit_Ranking.
    /// </summary>
    public void Event_Boss_Unit_Ranking( GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Boss_Unit_Ranking), callback, userData );
        
        HttpRequestToServer( ACTION_EVENT_BOSS_UNIT_RANKING, null, RequestType.GET, listenPack ,lockButton);
    }

    private void OnEvent_Boss_Unit_Ranking( GameAPI.DataPack pack )
    {
        // Parses into Event_Boss_Unit_Ranking and stores null when the cast fails.
        mEvent_Boss_Unit_Ranking = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Boss_Unit_Ranking>(pack.apiText, typeof(APIClass.Event_Boss_Unit_Ranking)) as APIClass.Event_Boss_Unit_Ranking;
    }

    public APIClass.Event_Boss_Unit_Ranking GetEvent_Boss_Unit_Ranking()
    {
        return mEvent_Boss_Unit_Ranking;
    }

    /// <summary>
    /// Sends no parameters, so nothing from the client states a quantity or price. The request is
    /// identified only by its action constant.
    /// </summary>
    public void Event_Buy_Boss_Fight( GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Buy_Boss_Fight), callback, userData );
        
        HttpRequestToServer( ACTION_EVENT_BUY_BOSS_FIGHT, null, RequestType.GET, listenPack ,lockButton);
    }

    private void OnEvent_Buy_Boss_Fight( GameAPI.DataPack pack )
    {
        // Stores the boss fight purchase reply for GetEvent_Buy_Boss_Fight.
        mEvent_Buy_Boss_Fight = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Buy_Boss_Fight>(pack.apiText, typeof(APIClass.Event_Buy_Boss_Fight)) as APIClass.Event_Buy_Boss_Fight;
    }

    public APIClass.Event_Buy_Boss_Fight GetEvent_Buy_Boss_Fight()
    {
        return mEvent_Buy_Boss_Fight;
    }

    /// <summary>
    /// Sends one string, iap_id, by POST. Its reply is parsed into Event_Buy_Iap_Receive.
    /// </summary>
    public void Event_Buy_Iap_Receive( string iap_id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Buy_Iap_Receive), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "iap_id",   iap_id );
        
        HttpRequestToServer( ACTION_EVENT_BUY_IAP_RECEIVE, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Buy_Iap_Receive( GameAPI.DataPack pack )
    {
        // Each new purchase reply overwrites the previous one. Code that needs results from
        // several purchases has to read the getter after each reply arrives.
        mEvent_Buy_Iap_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Buy_Iap_Receive>(pack.apiText, typeof(APIClass.Event_Buy_Iap_Receive)) as APIClass.Event_Buy_Iap_Receive;
    }

    public APIClass.Event_Buy_Iap_Receive GetEvent_Buy_Iap_Receive()
    {
        return mEvent_Buy_Iap_Receive;
    }

    /// <summary>
    /// Is the PVP counterpart of Event_Buy_Boss_Fight: an argument-free GET with its own action
    /// constant, handler and field.
    /// </summary>
    public void Event_Buy_Pvp_Fight( GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Buy_Pvp_Fight), callback, userData );
        
        HttpRequestToServer( ACTION_EVENT_BUY_PVP_FIGHT, null, RequestType.GET, listenPack ,lockButton);
    }

    private void OnEvent_Buy_Pvp_Fight( GameAPI.DataPack pack )
    {
        // Stores the PVP fight purchase reply, kept apart from the boss fight purchase result.
        mEvent_Buy_Pvp_Fight = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Buy_Pvp_Fight>(pack.apiText, typeof(APIClass.Event_Buy_Pvp_Fight)) as APIClass.Event_Buy_Pvp_Fight;
    }

    public APIClass.Event_Buy_Pvp_Fight GetEvent_Buy_Pvp_Fight()
    {
        return mEvent_Buy_Pvp_Fight;
    }

    /// <summary>
    /// Is an argument-free GET. Its parsed reply is read through GetEvent_Check_Activity_Event.
    /// </summary>
    public void Event_Check_Activity_Event( GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Check_Activity_Event), callback, userData );
        
        HttpRequestToServer( ACTION_EVENT_CHECK_ACTIVITY_EVENT, null, RequestType.GET, listenPack ,lockButton);
    }

    private void OnEvent_Check_Activity_Event( GameAPI.DataPack pack )
    {
        // Replaces the stored activity check result with the new parse.
        mEvent_Check_Activity_Event = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Check_Activity_Event>(pack.apiText, typeof(APIClass.Event_Check_Activity_Event)) as APIClass.Event_Check_Activity_Event;
    }

    public APIClass.Event_Check_Activity_Event GetEvent_Check_Activity_Event()
    {
        return mEvent_Check_Activity_Event;
    }

    /// <summary>
    /// Passes null instead of an OnReceive delegate to createListenPack. No handler in this file
    /// parses or stores this reply and there is no matching getter, so the caller's callback is the
    /// only place given the result.
    /// </summary>
    public void Event_Check_Activity_Vip_Iap( string activity_id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( null, callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // activity_id is the only parameter, so the request is POST even though nothing is stored
        // for it here.
        parameters.Add( "activity_id",   activity_id );
        
        HttpRequestToServer( ACTION_EVENT_CHECK_ACTIVITY_VIP_IAP, parameters, RequestType.POST, listenPack ,lockButton);
    }

    /// <summary>
    /// cumulate_count is taken as a string and sent as a string. A caller holding a number, for
    /// example 10, must convert it to "10" before calling.
    /// </summary>
    public void Event_Claim_Flowercard_Cumulate_Reward( string activity_id, string cumulate_count, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Claim_Flowercard_Cumulate_Reward), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        parameters.Add( "cumulate_count",   cumulate_count );
        
        HttpRequestToServer( ACTION_EVENT_CLAIM_FLOWERCARD_CUMULATE_REWARD, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Claim_Flowercard_Cumulate_Reward( GameAPI.DataPack pack )
    {
        // Parses the cumulative reward reply into Event_Claim_Flowercard_Cumulate_Reward.
        mEvent_Claim_Flowercard_Cumulate_Reward = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Claim_Flowercard_Cumulate_Reward>(pack.apiText, typeof(APIClass.Event_Claim_Flowercard_Cumulate_Reward)) as APIClass.Event_Claim_Flowercard_Cumulate_Reward;
    }

    public APIClass.Event_Claim_Flowercard_Cumulate_Reward GetEvent_Claim_Flowercard_Cumulate_Reward()
    {
        return mEvent_Claim_Flowercard_Cumulate_Reward;
    }

    /// <summary>
    /// Sends activity_id by POST and fills the field read through GetEvent_Consumption_Points_List.
    /// </summary>
    public void Event_Consumption_Points_List( string activity_id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Consumption_Points_List), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        
        HttpRequestToServer( ACTION_EVENT_CONSUMPTION_POINTS_LIST, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Consumption_Points_List( GameAPI.DataPack pack )
    {
        // The list reply is stored apart from the receive reply below, so reading one getter never
        // returns the other's data.
        mEvent_Consumption_Points_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Consumption_Points_List>(pack.apiText, typeof(APIClass.Event_Consumption_Points_List)) as APIClass.Event_Consumption_Points_List;
    }

    public APIClass.Event_Consumption_Points_List GetEvent_Consumption_Points_List()
    {
        return mEvent_Consumption_Points_List;
    }

    /// <summary>
    /// Mixes two strings with an int buy_count. The int is boxed as a number, unlike the string
    /// counts used by the flower card and trade requests.
    /// </summary>
    public void Event_Consumption_Points_Receive( string activity_id, string store_id, int buy_count, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Consumption_Points_Receive), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        parameters.Add( "store_id",   store_id );
        // buy_count is passed as given. A value of 0 or below goes to the server unchanged, since
        // nothing here checks its range.
        parameters.Add( "buy_count",   buy_count );
        
        HttpRequestToServer( ACTION_EVENT_CONSUMPTION_POINTS_RECEIVE, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Consumption_Points_Receive( GameAPI.DataPack pack )
    {
        // Stores the consumption points receive reply and replaces any earlier one.
        mEvent_Consumption_Points_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Consumption_Points_Receive>(pack.apiText, typeof(APIClass.Event_Consumption_Points_Receive)) as APIClass.Event_Consumption_Points_Receive;
    }

    public APIClass.Event_Consumption_Points_Receive GetEvent_Consumption_Points_Receive()
    {
        return mEvent_Consumption_Points_Receive;
    }

    /// <summary>
    /// Takes amount as a string, not a number. All three values, activity_id, amount and id, are
    /// sent as strings.
    /// </summary>
    public void Event_Continuous_Trade_Receive( string activity_id, string amount, string id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Continuous_Trade_Receive), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        parameters.Add( "amount",   amount );
        parameters.Add( "id",   id );
        
        HttpRequestToServer( ACTION_EVENT_CONTINUOUS_TRADE_RECEIVE, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Continuous_Trade_Receive( GameAPI.DataPack pack )
    {
        // Parses the continuous trade reply into Event_Continuous_Trade_Receive.
        mEvent_Continuous_Trade_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Continuous_Trade_Receive>(pack.apiText, typeof(APIClass.Event_Continuous_Trade_Receive)) as APIClass.Event_Continuous_Trade_Receive;
    }

    public APIClass.Event_Continuous_Trade_Receive GetEvent_Continuous_Trade_Receive()
    {
        return mEvent_Continuous_Trade_Receive;
    }

    /// <summary>
    /// Sends the same two keys, activity_id and day, as Event_Dau_Sign_In below. Only the action
    /// constant and the stored field differ between the two.
    /// </summary>
    public void Event_Dau_Reclaim( string activity_id, string day, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Dau_Reclaim), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        parameters.Add( "day",   day );
        
        HttpRequestToServer( ACTION_EVENT_DAU_RECLAIM, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Dau_Reclaim( GameAPI.DataPack pack )
    {
        // The reclaim result is kept apart from the sign-in result, so a reclaim reply does not
        // overwrite a sign-in reply.
        mEvent_Dau_Reclaim = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Dau_Reclaim>(pack.apiText, typeof(APIClass.Event_Dau_Reclaim)) as APIClass.Event_Dau_Reclaim;
    }

    public APIClass.Event_Dau_Reclaim GetEvent_Dau_Reclaim()
    {
        return mEvent_Dau_Reclaim;
    }

    /// <summary>
    /// day is a string here, so a day number such as 3 is sent as "3" by whoever calls this.
    /// </summary>
    public void Event_Dau_Sign_In( string activity_id, string day, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Dau_Sign_In), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        parameters.Add( "day",   day );
        
        HttpRequestToServer( ACTION_EVENT_DAU_SIGN_IN, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Dau_Sign_In( GameAPI.DataPack pack )
    {
        // Stores the sign-in reply for GetEvent_Dau_Sign_In.
        mEvent_Dau_Sign_In = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Dau_Sign_In>(pack.apiText, typeof(APIClass.Event_Dau_Sign_In)) as APIClass.Event_Dau_Sign_In;
    }

    public APIClass.Event_Dau_Sign_In GetEvent_Dau_Sign_In()
    {
        return mEvent_Dau_Sign_In;
    }

    /// <summary>
    /// card_index is sent as a string along with activity_id. The reply is parsed into
    /// Event_Draw_Flowercard.
    /// </summary>
    public void Event_Draw_Flowercard( string activity_id, string card_index, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Draw_Flowercard), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        parameters.Add( "card_index",   card_index );
        
        HttpRequestToServer( ACTION_EVENT_DRAW_FLOWERCARD, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Draw_Flowercard( GameAPI.DataPack pack )
    {
        // Each draw reply replaces the last. A second draw made before the first result is read
        // leaves only the later result available.
        mEvent_Draw_Flowercard = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Draw_Flowercard>(pack.apiText, typeof(APIClass.Event_Draw_Flowercard)) as APIClass.Event_Draw_Flowercard;
    }

    public APIClass.Event_Draw_Flowercard GetEvent_Draw_Flowercard()
    {
        return mEvent_Draw_Flowercard;
    }

    /// <summary>
    /// Follows the same three-key shape as Event_Consumption_Points_Receive, with exchange_count as
    /// a boxed int in place of buy_count.
    /// </summary>
    public void Event_Exchange_Receive( string activity_id, string store_id, int exchange_count, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Exchange_Receive), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        parameters.Add( "store_id",   store_id );
        parameters.Add( "exchange_count",   exchange_count );
        
        HttpRequestToServer( ACTION_EVENT_EXCHANGE_RECEIVE, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_Exchange_Receive( GameAPI.DataPack pack )
    {
        // Stores the exchange reply and clears it to null when the cast fails.
        mEvent_Exchange_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Exchange_Receive>(pack.apiText, typeof(APIClass.Event_Exchange_Receive)) as APIClass.Event_Exchange_Receive;
    }

    public APIClass.Event_Exchange_Receive GetEvent_Exchange_Receive()
    {
        return mEvent_Exchange_Receive;
    }

    /// <summary>
    /// Sends activity_id by POST. The reply fills the field read through
    /// GetEvent_First_Reward_List.
    /// </summary>
    public void Event_First_Reward_List( string activity_id, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_First_Reward_List), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        
        HttpRequestToServer( ACTION_EVENT_FIRST_REWARD_LIST, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_First_Reward_List( GameAPI.DataPack pack )
    {
        // Parses the first reward list reply into its own field.
        mEvent_First_Reward_List = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_First_Reward_List>(pack.apiText, typeof(APIClass.Event_First_Reward_List)) as APIClass.Event_First_Reward_List;
    }

    public APIClass.Event_First_Reward_List GetEvent_First_Reward_List()
    {
        return mEvent_First_Reward_List;
    }

    /// <summary>
    /// Is an argument-free GET. Its reply is stored separately from the first transaction receive
    /// result below.
    /// </summary>
    public void Event_First_Transaction( GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_First_Transaction), callback, userData );
        
        HttpRequestToServer( ACTION_EVENT_FIRST_TRANSACTION, null, RequestType.GET, listenPack ,lockButton);
    }

    private void OnEvent_First_Transaction( GameAPI.DataPack pack )
    {
        // Replaces the stored first transaction result with the latest parse.
        mEvent_First_Transaction = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_First_Transaction>(pack.apiText, typeof(APIClass.Event_First_Transaction)) as APIClass.Event_First_Transaction;
    }

    public APIClass.Event_First_Transaction GetEvent_First_Transaction()
    {
        return mEvent_First_Transaction;
    }

    /// <summary>
    /// Sends both activity_id and aid, unlike the seven-day requests, which send aid alone.
    /// </summary>
    public void Event_First_Transaction_Receive( string activity_id, string aid, GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_First_Transaction_Receive), callback, userData );
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add( "activity_id",   activity_id );
        parameters.Add( "aid",   aid );
        
        HttpRequestToServer( ACTION_EVENT_FIRST_TRANSACTION_RECEIVE, parameters, RequestType.POST, listenPack ,lockButton);
    }

    private void OnEvent_First_Transaction_Receive( GameAPI.DataPack pack )
    {
        // Parses the first transaction receive reply and overwrites the previous value.
        mEvent_First_Transaction_Receive = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_First_Transaction_Receive>(pack.apiText, typeof(APIClass.Event_First_Transaction_Receive)) as APIClass.Event_First_Transaction_Receive;
    }

    public APIClass.Event_First_Transaction_Receive GetEvent_First_Transaction_Receive()
    {
        return mEvent_First_Transaction_Receive;
    }

    /// <summary>
    /// Has the same argument-free GET shape as Event_First_Transaction but a separate action
    /// constant, handler and field. The two results never overwrite each other.
    /// </summary>
    public void Event_Firstv2_Transaction( GameAPI.OnCallback callback, bool lockButton = true, object userData = null)
    {
        GameAPI.ListenPack listenPack = createListenPack( new GameAPI.OnReceive(OnEvent_Firstv2_Transaction), callback, userData );
        
        HttpRequestToServer( ACTION_EVENT_FIRSTV2_TRANSACTION, null, RequestType.GET, listenPack ,lockButton);
    }

    private void OnEvent_Firstv2_Transaction( GameAPI.DataPack pack )
    {
        // Stores the Firstv2 reply. GetEvent_Firstv2_Transaction returns it until the next reply
        // replaces it.
        mEvent_Firstv2_Transaction = ElneRo.MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Firstv2_Transaction>(pack.apiText, typeof(APIClass.Event_Firstv2_Transaction)) as APIClass.Event_Firstv2_Transaction;
    }

    public APIClass.Event_Firstv2_Transaction GetEvent_Firstv2_Transaction()
    {
        return mEvent_Firstv2_Transaction;
    }
}
