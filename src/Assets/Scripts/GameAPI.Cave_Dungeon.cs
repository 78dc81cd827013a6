/*
 * Wraps server endpoints as request methods on the GameAPI singleton. Each request builds a listen
 * pack from an optional receive handler, the caller's callback and userData. Any arguments go into
 * a string-keyed dictionary, and the request is sent with a fixed action, GET or POST, and the
 * lockButton flag. Endpoints with a handler parse the response text into an APIClass type and
 * store it in a field that the matching getter returns. A caller therefore reads the result
 * through the getter, not from the request call. Endpoints whose pack has a null handler keep
 * nothing on this side.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// Takes no arguments, so the request goes out as a GET with a null data dictionary.
    /// </summary>
    public void Ab_Version(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // The handler passed here is what turns the response into the object GetAb_Version
        // returns.
        ListenPack pack = createListenPack(new OnReceive(OnAb_Version), callback, userData);
        HttpRequestToServer(ACTION_AB_VERSION, null, RequestType.GET, pack, lockButton);
    }

    private void OnAb_Version(DataPack pack)
    {
        // Each response overwrites the stored object; it is parsed with JSONPopulate into the
        // named APIClass type.
        mAb_Version = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Ab_Version>(pack.apiText, typeof(APIClass.Ab_Version));
    }

    /// <summary>
    /// Returns the last parsed response; nothing in these methods clears it, so it keeps the
    /// previous result until a newer one is parsed.
    /// </summary>
    public APIClass.Ab_Version GetAb_Version()
    {
        return mAb_Version;
    }

    public void Cave_Buy_Reset_Count(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // No receive handler is given, so only the callback sees this response and no getter
        // exists for it.
        ListenPack pack = createListenPack(null, callback, userData);
        HttpRequestToServer(ACTION_CAVE_BUY_RESET_COUNT, null, RequestType.POST, pack, lockButton);
    }

    public void Cave_Current(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // A GET with no arguments; the result is read afterwards through GetCave_Current.
        ListenPack pack = createListenPack(new OnReceive(OnCave_Current), callback, userData);
        HttpRequestToServer(ACTION_CAVE_CURRENT, null, RequestType.GET, pack, lockButton);
    }

    private void OnCave_Current(DataPack pack)
    {
        mCave_Current = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Cave_Current>(pack.apiText, typeof(APIClass.Cave_Current));
    }

    /// <summary>
    /// Holds the state from the most recent Cave_Current response, not a live value.
    /// </summary>
    public APIClass.Cave_Current GetCave_Current()
    {
        return mCave_Current;
    }

    public void Cave_Fight_End(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // A POST without a body; the server's answer is kept for GetCave_Fight_End.
        ListenPack pack = createListenPack(new OnReceive(OnCave_Fight_End), callback, userData);
        HttpRequestToServer(ACTION_CAVE_FIGHT_END, null, RequestType.POST, pack, lockButton);
    }

    private void OnCave_Fight_End(DataPack pack)
    {
        mCave_Fight_End = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Cave_Fight_End>(pack.apiText, typeof(APIClass.Cave_Fight_End));
    }

    public APIClass.Cave_Fight_End GetCave_Fight_End()
    {
        return mCave_Fight_End;
    }

    public void Cave_Fight_Start(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Also a POST with a null data dictionary; the caller picks up the result through
        // GetCave_Fight_Start.
        ListenPack pack = createListenPack(new OnReceive(OnCave_Fight_Start), callback, userData);
        HttpRequestToServer(ACTION_CAVE_FIGHT_START, null, RequestType.POST, pack, lockButton);
    }

    private void OnCave_Fight_Start(DataPack pack)
    {
        mCave_Fight_Start = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Cave_Fight_Start>(pack.apiText, typeof(APIClass.Cave_Fight_Start));
    }

    public APIClass.Cave_Fight_Start GetCave_Fight_Start()
    {
        return mCave_Fight_Start;
    }

    public void Cave_Reset(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Like Cave_Buy_Reset_Count, it passes a null handler, so nothing from the response is
        // stored here.
        ListenPack pack = createListenPack(null, callback, userData);
        HttpRequestToServer(ACTION_CAVE_RESET, null, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// The only cave request that carries an argument, sent as the single "enemy_id" entry.
    /// </summary>
    public void Cave_Special_Fight_Start(string enemy_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnCave_Special_Fight_Start), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        // Keys are fixed literals added once each, so Add cannot throw for a duplicate key here.
        data.Add("enemy_id", enemy_id);
        HttpRequestToServer(ACTION_CAVE_SPECIAL_FIGHT_START, data, RequestType.POST, pack, lockButton);
    }

    private void OnCave_Special_Fight_Start(DataPack pack)
    {
        mCave_Special_Fight_Start = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Cave_Special_Fight_Start>(pack.apiText, typeof(APIClass.Cave_Special_Fight_Start));
    }

    public APIClass.Cave_Special_Fight_Start GetCave_Special_Fight_Start()
    {
        return mCave_Special_Fight_Start;
    }

    public void Cave_Sweep(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Sweep sends no body, and its parsed result replaces any earlier sweep result.
        ListenPack pack = createListenPack(new OnReceive(OnCave_Sweep), callback, userData);
        HttpRequestToServer(ACTION_CAVE_SWEEP, null, RequestType.POST, pack, lockButton);
    }

    private void OnCave_Sweep(DataPack pack)
    {
        mCave_Sweep = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Cave_Sweep>(pack.apiText, typeof(APIClass.Cave_Sweep));
    }

    public APIClass.Cave_Sweep GetCave_Sweep()
    {
        return mCave_Sweep;
    }

    public void Convert_Editor_Data(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // One of the three conversion requests: GET, no data, no handler, result seen only by the
        // callback.
        ListenPack pack = createListenPack(null, callback, userData);
        HttpRequestToServer(ACTION_CONVERT_EDITOR_DATA, null, RequestType.GET, pack, lockButton);
    }

    public void Convert_Master_Data(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Same shape as Convert_Editor_Data, differing only in the action sent.
        ListenPack pack = createListenPack(null, callback, userData);
        HttpRequestToServer(ACTION_CONVERT_MASTER_DATA, null, RequestType.GET, pack, lockButton);
    }

    public void Convert_Trans_Data(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Same shape again; none of the conversion calls leaves anything for a getter.
        ListenPack pack = createListenPack(null, callback, userData);
        HttpRequestToServer(ACTION_CONVERT_TRANS_DATA, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// Sends dungeon_type and difficult as ints under those exact keys.
    /// </summary>
    public void Dungeon_Fight_Start(int dungeon_type, int difficult, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnDungeon_Fight_Start), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("dungeon_type", dungeon_type);
        data.Add("difficult", difficult);
        // Start goes out as a POST even though it only carries the two selectors.
        HttpRequestToServer(ACTION_DUNGEON_FIGHT_START, data, RequestType.POST, pack, lockButton);
    }

    private void OnDungeon_Fight_Start(DataPack pack)
    {
        mDungeon_Fight_Start = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Dungeon_Fight_Start>(pack.apiText, typeof(APIClass.Dungeon_Fight_Start));
    }

    public APIClass.Dungeon_Fight_Start GetDungeon_Fight_Start()
    {
        return mDungeon_Fight_Start;
    }

    public void Dungeon_Fight_Victory(int dungeon_type, int difficult, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Takes the same two keys as Dungeon_Fight_Start, so the caller should pass the same
        // values used to start the fight.
        ListenPack pack = createListenPack(new OnReceive(OnDungeon_Fight_Victory), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("dungeon_type", dungeon_type);
        data.Add("difficult", difficult);
        HttpRequestToServer(ACTION_DUNGEON_FIGHT_VICTORY, data, RequestType.POST, pack, lockButton);
    }

    private void OnDungeon_Fight_Victory(DataPack pack)
    {
        mDungeon_Fight_Victory = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Dungeon_Fight_Victory>(pack.apiText, typeof(APIClass.Dungeon_Fight_Victory));
    }

    public APIClass.Dungeon_Fight_Victory GetDungeon_Fight_Victory()
    {
        return mDungeon_Fight_Victory;
    }

    /// <summary>
    /// Only the dungeon type is sent; the list comes back in GetDungeon_List.
    /// </summary>
    public void Dungeon_List(int dungeon_type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnDungeon_List), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("dungeon_type", dungeon_type);
        // This list request is a POST, unlike the GET used by the other list-like calls in this
        // file.
        HttpRequestToServer(ACTION_DUNGEON_LIST, data, RequestType.POST, pack, lockButton);
    }

    private void OnDungeon_List(DataPack pack)
    {
        mDungeon_List = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Dungeon_List>(pack.apiText, typeof(APIClass.Dungeon_List));
    }

    public APIClass.Dungeon_List GetDungeon_List()
    {
        return mDungeon_List;
    }

    public void Dungeon_Sweep(int dungeon_type, int difficult, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Same keys as the fight calls; the sweep result is kept separately in its own field.
        ListenPack pack = createListenPack(new OnReceive(OnDungeon_Sweep), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("dungeon_type", dungeon_type);
        data.Add("difficult", difficult);
        HttpRequestToServer(ACTION_DUNGEON_SWEEP, data, RequestType.POST, pack, lockButton);
    }

    private void OnDungeon_Sweep(DataPack pack)
    {
        mDungeon_Sweep = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Dungeon_Sweep>(pack.apiText, typeof(APIClass.Dungeon_Sweep));
    }

    public APIClass.Dungeon_Sweep GetDungeon_Sweep()
    {
        return mDungeon_Sweep;
    }

    /// <summary>
    /// GET with no data; the response feeds both the master data split and the stored editor data.
    /// </summary>
    public void Editor_Data(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnEditor_Data), callback, userData);
        HttpRequestToServer(ACTION_EDITOR_DATA, null, RequestType.GET, pack, lockButton);
    }

    private void OnEditor_Data(DataPack pack)
    {
        // Only when Utility.StringCheck accepts the text is anything done. Otherwise mEditor_Data
        // keeps its earlier value and the master data is left untouched.
        if (Utility.StringCheck(pack.apiText))
        {
            // The same text is handed to the master data manager first and then parsed again into
            // Master_Data_Sometimes.
            MonoBehaviourSingleton<MasterDataManager>.Instance.SplitData(pack.apiText);
            mEditor_Data = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Master_Data_Sometimes>(pack.apiText, typeof(APIClass.Master_Data_Sometimes));
        }
    }

    /// <summary>
    /// Returns the editor data from the last response that passed the check in OnEditor_Data.
    /// </summary>
    public APIClass.Master_Data_Sometimes GetEditor_Data()
    {
        return mEditor_Data;
    }

    /// <summary>
    /// Three fields are sent: the activity id string plus type and is_free as ints.
    /// </summary>
    public void Event_Activity_Draw_Get_Sign(string activity_id, int type, int is_free, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnEvent_Activity_Draw_Get_Sign), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        data.Add("type", type);
        data.Add("is_free", is_free);
        HttpRequestToServer(ACTION_EVENT_ACTIVITY_DRAW_GET_SIGN, data, RequestType.POST, pack, lockButton);
    }

    private void OnEvent_Activity_Draw_Get_Sign(DataPack pack)
    {
        mEvent_Activity_Draw_Get_Sign = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Activity_Draw_Get_Sign>(pack.apiText, typeof(APIClass.Event_Activity_Draw_Get_Sign));
    }

    public APIClass.Event_Activity_Draw_Get_Sign GetEvent_Activity_Draw_Get_Sign()
    {
        return mEvent_Activity_Draw_Get_Sign;
    }

    /// <summary>
    /// Only the activity id is sent; the pool listing is stored for the getter below.
    /// </summary>
    public void Event_Activity_Draw_Pool_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnEvent_Activity_Draw_Pool_List), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        HttpRequestToServer(ACTION_EVENT_ACTIVITY_DRAW_POOL_LIST, data, RequestType.POST, pack, lockButton);
    }

    private void OnEvent_Activity_Draw_Pool_List(DataPack pack)
    {
        mEvent_Activity_Draw_Pool_List = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Activity_Draw_Pool_List>(pack.apiText, typeof(APIClass.Event_Activity_Draw_Pool_List));
    }

    public APIClass.Event_Activity_Draw_Pool_List GetEvent_Activity_Draw_Pool_List()
    {
        return mEvent_Activity_Draw_Pool_List;
    }

    /// <summary>
    /// The pair activity_id and id selects which draw reward is claimed.
    /// </summary>
    public void Event_Activity_Draw_Receive(string activity_id, string id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnEvent_Activity_Draw_Receive), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        data.Add("id", id);
        HttpRequestToServer(ACTION_EVENT_ACTIVITY_DRAW_RECEIVE, data, RequestType.POST, pack, lockButton);
    }

    private void OnEvent_Activity_Draw_Receive(DataPack pack)
    {
        mEvent_Activity_Draw_Receive = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Activity_Draw_Receive>(pack.apiText, typeof(APIClass.Event_Activity_Draw_Receive));
    }

    public APIClass.Event_Activity_Draw_Receive GetEvent_Activity_Draw_Receive()
    {
        return mEvent_Activity_Draw_Receive;
    }

    /// <summary>
    /// Here is_free is a bool parameter and goes into the dictionary as a bool, not as the int used
    /// by Get_Sign.
    /// </summary>
    public void Event_Activity_Draw_Start_Draw(string activity_id, bool is_free, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnEvent_Activity_Draw_Start_Draw), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        data.Add("is_free", is_free);
        HttpRequestToServer(ACTION_EVENT_ACTIVITY_DRAW_START_DRAW, data, RequestType.POST, pack, lockButton);
    }

    private void OnEvent_Activity_Draw_Start_Draw(DataPack pack)
    {
        mEvent_Activity_Draw_Start_Draw = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Activity_Draw_Start_Draw>(pack.apiText, typeof(APIClass.Event_Activity_Draw_Start_Draw));
    }

    public APIClass.Event_Activity_Draw_Start_Draw GetEvent_Activity_Draw_Start_Draw()
    {
        return mEvent_Activity_Draw_Start_Draw;
    }

    /// <summary>
    /// Same activity_id plus id body as the draw and ranking receive calls, but sent to the level
    /// reward action.
    /// </summary>
    public void Event_Activity_Lv_Receive(string activity_id, string id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnEvent_Activity_Lv_Receive), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        data.Add("id", id);
        HttpRequestToServer(ACTION_EVENT_ACTIVITY_LV_RECEIVE, data, RequestType.POST, pack, lockButton);
    }

    private void OnEvent_Activity_Lv_Receive(DataPack pack)
    {
        mEvent_Activity_Lv_Receive = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Activity_Lv_Receive>(pack.apiText, typeof(APIClass.Event_Activity_Lv_Receive));
    }

    public APIClass.Event_Activity_Lv_Receive GetEvent_Activity_Lv_Receive()
    {
        return mEvent_Activity_Lv_Receive;
    }

    /// <summary>
    /// Ranking rewards use the same two-key body; the response has its own stored field.
    /// </summary>
    public void Event_Activity_Ranking_Receive(string activity_id, string id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnEvent_Activity_Ranking_Receive), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        data.Add("id", id);
        HttpRequestToServer(ACTION_EVENT_ACTIVITY_RANKING_RECEIVE, data, RequestType.POST, pack, lockButton);
    }

    private void OnEvent_Activity_Ranking_Receive(DataPack pack)
    {
        mEvent_Activity_Ranking_Receive = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Activity_Ranking_Receive>(pack.apiText, typeof(APIClass.Event_Activity_Ranking_Receive));
    }

    public APIClass.Event_Activity_Ranking_Receive GetEvent_Activity_Ranking_Receive()
    {
        return mEvent_Activity_Ranking_Receive;
    }

    /// <summary>
    /// Sends one entry under the key "aid", not "activity_id" as the other activity calls use.
    /// </summary>
    public void Event_Activity_Return_Receive(string aid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnEvent_Activity_Return_Receive), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("aid", aid);
        HttpRequestToServer(ACTION_EVENT_ACTIVITY_RETURN_RECEIVE, data, RequestType.POST, pack, lockButton);
    }

    private void OnEvent_Activity_Return_Receive(DataPack pack)
    {
        mEvent_Activity_Return_Receive = MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate<APIClass.Event_Activity_Return_Receive>(pack.apiText, typeof(APIClass.Event_Activity_Return_Receive));
    }

    public APIClass.Event_Activity_Return_Receive GetEvent_Activity_Return_Receive()
    {
        return mEvent_Activity_Return_Receive;
    }

    /// <summary>
    /// Sends the chosen unit_id as the only field, using the same handler-plus-getter pattern as
    /// the other activity calls.
    /// </summary>
    public void Event_Activity_Sevenday_Choose(string unit_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(new OnReceive(OnEvent_Activity_Sevenday_Choose), callback, userData);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("unit_id", unit_id);
        HttpRequestToServer(ACTION_EVENT_ACTIVITY_SEVENDAY_CHOOSE, data, RequestType.POST, pack, lockButton);
    }
}
