/*
 * Holds the game's client side of the server API as one singleton that lives across scene loads,
 * keeping the base URL, session and version strings, and a cache field for each response type.
 * HttpRequestToServer serializes request data to JSON, encrypts it when non-empty, builds the URL
 * and starts a coroutine for the request. Requests either go out at once or, between SetStart and
 * Execute, are queued under a key and released by NextActionQueue. Callbacks are wrapped in
 * ListenPack objects kept in an id-keyed pool on the singleton instance. The most recent request
 * is also kept as a replayable action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using ElneRo;
using Newtonsoft.Json.Linq;
using UnityEngine.Assertions;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using APIClass;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// Session key kept for the lifetime of the singleton; it starts empty.
    /// </summary>
    private string session_Key = string.Empty;

    private string trans_Version = string.Empty;

    /// <summary>
    /// Version strings for the separate master-data groups. Each starts empty, matching the
    /// Master_Data_* cache fields declared further down.
    /// </summary>
    private string master_Version = string.Empty,
                   m_MasterVersionSometimes = string.Empty,
                   m_MasterVersionMonth = string.Empty,
                   m_MasterVersionIdle = string.Empty,
                   m_MasterVersionDaily = string.Empty,
                   m_MasterVersionChar = string.Empty,
                   m_MasterVersionSeldom = string.Empty;

    /// <summary>
    /// Default language tag, used until something else overwrites it.
    /// </summary>
    private string language = "zh-TW";

    /// <summary>
    /// Ordered keys of queued requests; each key has the form action_timestamp, built in
    /// HttpRequestToServer.
    /// </summary>
    Queue<string> m_QueueKey = new Queue<string>();
    /// <summary>
    /// Per-key progress values averaged by Progress; Clear empties it together with the other queue
    /// collections.
    /// </summary>
    Dictionary<string, float> m_ProgressDict = new Dictionary<string, float>();
    /// <summary>
    /// Deferred request actions keyed like m_QueueKey, so queue order and action lookup are kept in
    /// step.
    /// </summary>
    Dictionary<string, UnityAction> m_QueueDict = new Dictionary<string, UnityAction>();
    Queue<CLASS.QueueInfo> m_QueueInfo = new Queue<CLASS.QueueInfo>();

    #region BinaryProtocol

    /// <summary>
    /// Pool of callback packs keyed by packID. It stays null until the first createListenPack call,
    /// so readers must handle null, as GetListenPack does.
    /// </summary>
    Dictionary<int, ListenPack> listenPackPool = null;

    /// <summary>
    /// Next pack id. It only increments, so ids are unique while the counter does not wrap.
    /// </summary>
    int listenPackIDCount = 0;

    /// <summary>
    /// Error codes in this region are distinct numbers so callers can switch on them;
    /// ERROR_CODE_NONE is zero.
    /// </summary>
    public const int ERROR_CODE_NONE = 0;

    public const int ERROR_CODE_NETWORK_NOT_REACHABLE = 100;

    public const int ERROR_CODE_TIME_OUT = 110;

    public const int ERROR_CODE_HTTP_FAILED = 120;

    public const int ERROR_CODE_INCORRECTFORMAT = 130;

    public const int ERROR_CODE_SERVER_ERROR = 500;

    public const int ERROR_CODE_NEED_UPDATE_APP = 1011;

    /// <summary>
    /// Error handler set through RegisterErrorMessage. When it is null, every request logs a
    /// reminder to register one.
    /// </summary>
    public OnError onError = null;

    public NotificationDelegate onNotification;

    /// <summary>
    /// Replaces any earlier handler rather than adding to it, so only the last registered delegate
    /// is kept.
    /// </summary>
    public void RegisterErrorMessage(OnError action)
    {
        onError = action;
    }

    /// <summary>
    /// Shorthand for the three-argument overload with userData set to null.
    /// </summary>
    public ListenPack createListenPack(OnReceive receiveback, OnCallback callback)
    {
        return createListenPack(receiveback, callback, null);
    }

    /// <summary>
    /// Builds a pack, gives it the next id and registers it in the pool, so a later GetListenPack
    /// with that id finds the same object. For example, the first two calls yield ids 0 and 1.
    /// </summary>
    public ListenPack createListenPack(OnReceive receiveback, OnCallback callback, System.Object userData)
    {
        ListenPack pPack = new ListenPack();

        // Reads and bumps the counter on GameAPI.Instance rather than this, so ids stay unique
        // across the singleton even if called through another reference.
        pPack.packID = GameAPI.Instance.listenPackIDCount++;

        pPack.receiveback = receiveback;
        pPack.callback = callback;
        pPack.userData = userData;

        // The pool is created lazily on first use.
        if (GameAPI.Instance.listenPackPool == null)
            GameAPI.Instance.listenPackPool = new Dictionary<int, ListenPack>();

        // Dictionary.Add throws on a duplicate key; the increasing counter keeps keys apart.
        GameAPI.Instance.listenPackPool.Add(pPack.packID, pPack);

        return pPack;
    }

    /// <summary>
    /// Returns the registered pack, or null when the pool was never created or the id is unknown.
    /// </summary>
    public ListenPack GetListenPack(int packID)
    {
        if (GameAPI.Instance.listenPackPool == null || false == GameAPI.Instance.listenPackPool.ContainsKey(packID))
            return null;

        return GameAPI.Instance.listenPackPool[packID];
    }

    #endregion

    /// <summary>
    /// True while a button-locking request is in flight. HttpRequestToServer sets it when
    /// lockButton is true.
    /// </summary>
    public bool IsQuerying
    {
        get { return m_IsQuerying; }
    }

    /// <summary>
    /// Count of requests that were queued rather than sent at once; only the queued branch
    /// increments it.
    /// </summary>
    public int RequestCount
    {
        get { return m_RequestCount; }
    }

    /// <summary>
    /// Average of all per-key progress values. With three keys at 1, 0.5 and 0, this returns 0.5.
    /// With no keys, this divides float zero by zero and yields NaN.
    /// </summary>
    public float Progress
    {
        get { return m_ProgressDict.Sum(x => x.Value) / m_ProgressDict.Count; }
    }

    public int ABVersion
    {
        get { return assetbunde_version; }
    }

    /// <summary>
    /// AssetBundle version exposed read-only through ABVersion.
    /// </summary>
    private int assetbunde_version;
    private int m_RequestCount;
    private bool m_IsQuerying;
    private float m_Progress;
    /// <summary>
    /// Queue mode flag: while true, requests are deferred instead of sent. SetStart sets it;
    /// Execute and Clear reset it.
    /// </summary>
    private bool m_Start = false;
    private string m_CurrentQueueKey;
    private CLASS.QueueInfo m_CurrentQueueInfo;
    private string m_URL;
    /// <summary>
    /// URL of the most recent request, written in both branches of HttpRequestToServer.
    /// </summary>
    public string finalurl;
    /// <summary>
    /// Replay action for the most recent request, exposed as GetFinalAction. It always replays with
    /// the queued flag false.
    /// </summary>
    private UnityAction m_finalAction;

    public const string MASTER_VERSION = "1553023459";

    /// <summary>
    /// Base64-encoded public key kept as a readonly instance field.
    /// </summary>
    public readonly string PUBLICKEY = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAjhhYaq1m0nw/Y0sArHvKqPZ7djGki31GtQsxdLc232rr1eGkSX5BBDt2fuHmznlBOwvKkqixFhNroYKSO61q2kXpw8HzJ4oYsn1lNws961lkeFvCayYXSrMXQ5lSg23dbIkhuwlPlMP5pMI5fBo+beGyM1C3JcR3hHBgdL2wwR4kJjBvQBQ32LyY4/J1/oX6Hd2CcAqlryuRlxe8NImdls6U/7kvn1mATHwYZdAvRrfuY3svGUsRT5yOYnTgrcK+aanUUfkIdEjGyAYymvaXZ6lxZ7yrcbvAWGCx6wa51jFzXJb+mhkY7cWs5lGP8hWqLZtY64T3e/JcrNhjuWhHGQIDAQAB";

    /// <summary>
    /// Takes the base URL from GameSettings when the singleton wakes up. DontDestroyOnLoad keeps
    /// the object, and with it the pool and queues, alive across scene changes.
    /// </summary>
    protected override void OnAwake()
    {
        SetURL(GameSettings.Instance.URL);

        DontDestroyOnLoad(gameObject);
    }

    public void SetURL(string url)
    {
        m_URL = url;
    }

    /// <summary>
    /// Drops every queued request, key and progress entry and leaves queue mode, so the next
    /// request is sent immediately. The ListenPack pool and m_RequestCount are not touched here.
    /// </summary>
    public void Clear()
    {
        m_CurrentQueueInfo = null;
        m_QueueInfo.Clear();
        m_ProgressDict.Clear();
        m_QueueDict.Clear();
        m_QueueKey.Clear();
        m_CurrentQueueKey = string.Empty;
        m_Start = false;
    }

    /// <summary>
    /// Call before issuing requests that should be batched; each request made afterwards is queued
    /// until Execute.
    /// </summary>
    public void SetStart()
    {
        m_Start = true;
    }

    /// <summary>
    /// Leaves queue mode first, so requests made from callbacks go out directly, then hands control
    /// to NextActionQueue to run the queued actions.
    /// </summary>
    public void Execute()
    {
        m_Start = false;
        NextActionQueue();
    }

    public UnityAction GetFinalAction
    {
        get { return m_finalAction; }
    }

    /// <summary>
    /// Sends or queues one API call. The order of steps is: serialize, encrypt, build the URL, then
    /// either start the coroutine or queue it. In both cases the request is also stored as the
    /// replayable final action.
    /// </summary>
    private void HttpRequestToServer(string action, Dictionary<string, System.Object> data, RequestType type, ListenPack pack, bool lockButton = true)
    {
        // Only a false flag is overwritten, so a locking request stays locked even if a later
        // non-locking request starts.
        if (m_IsQuerying == false)
        {
            m_IsQuerying = lockButton;
        }
        // warn when no delegate for incoming errors is registered
        if (onError == null)
        {
            Utility.DebugLog("OnError delegate is null, Please remember to register it with === RegisterErrorMessage(OnError action) ===");
        }

        // Null or empty data gives an empty body, which then skips encryption below.
        string msg = data != null && data.Count > 0 ? Json.Serialize(data) : string.Empty;

        Utility.DebugLog("<color=orange>Calling API : </color>" + action);

        if (!string.IsNullOrEmpty(msg))
        {
            Utility.DebugLog("msg : " + msg);
            // The plain JSON is logged before encryption; only the encrypted text is passed on to
            // the coroutine.
            msg = AESEncrypt(msg, KEY, IV);
        }

        string url = GenerateURL(action);
        Utility.DebugLog("url : " + url);

        // Immediate path: the request starts now, and its final flag argument is false.
        if (m_Start == false)
        {
            // The timestamp is captured once and closed over, so a replay through m_finalAction
            // sends the same timestamp as the first attempt.
            string timestamp = Utility.GetUtcTimestamp().ToString();

            StartCoroutine(OnHttpRequestReceive(url, msg, type, pack, action, timestamp, false));

            finalurl = url;
            // The lambda captures url, msg, pack and timestamp, so invoking it later rebuilds the
            // identical request.
            m_finalAction = delegate { StartCoroutine(OnHttpRequestReceive(url, msg, type, pack, action, timestamp, false)); };
        }
        else
        {
            string timestamp = Utility.GetUtcTimestamp().ToString();

            // Queued path: it counts the request and registers a key such as "Login_1700000000"
            // (action plus timestamp) before storing the action.
            m_RequestCount++;
            SetQueue(action + "_" + timestamp);

            // The deferred coroutine passes true as its last argument, marking it as queued,
            // unlike the immediate path and the replay action.
            SetActionQueue(delegate { StartCoroutine(OnHttpRequestReceive(url, msg, type, pack, action, timestamp, true)); });

            finalurl = url;
            // Replay stays non-queued even for a request that was first queued, so GetFinalAction
            // always bypasses the queue.
            m_finalAction = delegate { StartCoroutine(OnHttpRequestReceive(url, msg, type, pack, action, timestamp, false)); };
        }
    }

    private int device
    {
        get
        {
            // Device code is 0 on the iOS player and 1 on every other platform, including the
            // editor and Android.
            return Application.platform == RuntimePlatform.IPhonePlayer ? 0 : 1;
        }
    }

    public int Device
    {
        get { return device; }
    }

    public float SingleProgress
    {
        // Dividing by one leaves the value unchanged, so this returns m_Progress as it is.
        get { return m_Progress / 1; }
    }

    private string m_PlatformID;
    private string m_Token;

    /// <summary>
    /// Cached response objects follow, one field per API response class, named m plus the class
    /// name.
    /// </summary>
    APIClass.Ab_Version mAb_Version;

    APIClass.Cave_Current mCave_Current;

    APIClass.Cave_Fight_End mCave_Fight_End;

    APIClass.Cave_Fight_Start mCave_Fight_Start;

    APIClass.Cave_Special_Fight_Start mCave_Special_Fight_Start;

    APIClass.Cave_Sweep mCave_Sweep;

    APIClass.Dungeon_Fight_Start mDungeon_Fight_Start;

    APIClass.Dungeon_Fight_Victory mDungeon_Fight_Victory;

    APIClass.Dungeon_List mDungeon_List;

    APIClass.Dungeon_Sweep mDungeon_Sweep;

    /// <summary>
    /// This field uses the Master_Data_Sometimes type, the same type as mMaster_Data_Sometimes
    /// further down.
    /// </summary>
    APIClass.Master_Data_Sometimes mEditor_Data;

    APIClass.Event_Activity_Draw_Get_Sign mEvent_Activity_Draw_Get_Sign;

    APIClass.Event_Activity_Draw_Pool_List mEvent_Activity_Draw_Pool_List;

    APIClass.Event_Activity_Draw_Receive mEvent_Activity_Draw_Receive;

    APIClass.Event_Activity_Draw_Start_Draw mEvent_Activity_Draw_Start_Draw;

    APIClass.Event_Activity_Lv_Receive mEvent_Activity_Lv_Receive;

    APIClass.Event_Activity_Ranking_Receive mEvent_Activity_Ranking_Receive;

    APIClass.Event_Activity_Return_Receive mEvent_Activity_Return_Receive;

    APIClass.Event_Activity_Sevenday_Choose mEvent_Activity_Sevenday_Choose;

    APIClass.Event_Activity_Sevenday_Part2_Receive mEvent_Activity_Sevenday_Part2_Receive;

    APIClass.Event_Activity_Sevenday_Receive mEvent_Activity_Sevenday_Receive;

    APIClass.Event_Activity_Vip_Lv_Receive mEvent_Activity_Vip_Lv_Receive;

    APIClass.Event_Ap_Receive mEvent_Ap_Receive;

    APIClass.Event_Boss_Fight_End mEvent_Boss_Fight_End;

    APIClass.Event_Boss_Fight_Start mEvent_Boss_Fight_Start;

    APIClass.Event_Boss_Info mEvent_Boss_Info;

    APIClass.Event_Boss_Mission_Claim_All mEvent_Boss_Mission_Claim_All;

    APIClass.Event_Boss_Mission_Complete mEvent_Boss_Mission_Complete;

    APIClass.Event_Boss_Mission_List mEvent_Boss_Mission_List;

    APIClass.Event_Boss_Unit_Ranking mEvent_Boss_Unit_Ranking;

    APIClass.Event_Buy_Boss_Fight mEvent_Buy_Boss_Fight;

    APIClass.Event_Buy_Iap_Receive mEvent_Buy_Iap_Receive;

    APIClass.Event_Buy_Pvp_Fight mEvent_Buy_Pvp_Fight;

    APIClass.Event_Check_Activity_Event mEvent_Check_Activity_Event;

    APIClass.Event_Claim_Flowercard_Cumulate_Reward mEvent_Claim_Flowercard_Cumulate_Reward;

    APIClass.Event_Consumption_Points_List mEvent_Consumption_Points_List;

    APIClass.Event_Consumption_Points_Receive mEvent_Consumption_Points_Receive;

    APIClass.Event_Continuous_Trade_Receive mEvent_Continuous_Trade_Receive;

    APIClass.Event_Dau_Reclaim mEvent_Dau_Reclaim;

    APIClass.Event_Dau_Sign_In mEvent_Dau_Sign_In;

    APIClass.Event_Draw_Flowercard mEvent_Draw_Flowercard;

    APIClass.Event_Exchange_Receive mEvent_Exchange_Receive;

    APIClass.Event_First_Reward_List mEvent_First_Reward_List;

    APIClass.Event_First_Transaction mEvent_First_Transaction;

    APIClass.Event_First_Transaction_Receive mEvent_First_Transaction_Receive;

    APIClass.Event_Firstv2_Transaction mEvent_Firstv2_Transaction;

    APIClass.Event_Firstv2_Transaction_Receive mEvent_Firstv2_Transaction_Receive;

    APIClass.Event_Get_Activity_Draw_List mEvent_Get_Activity_Draw_List;

    APIClass.Event_Get_Activity_Flowercard_Sequence mEvent_Get_Activity_Flowercard_Sequence;

    APIClass.Event_Get_Activity_List mEvent_Get_Activity_List;

    APIClass.Event_Get_Activity_Lv_List mEvent_Get_Activity_Lv_List;

    APIClass.Event_Get_Activity_Ranking_List mEvent_Get_Activity_Ranking_List;

    APIClass.Event_Get_Activity_Return_List mEvent_Get_Activity_Return_List;

    APIClass.Event_Get_Activity_Sevenday_List mEvent_Get_Activity_Sevenday_List;

    APIClass.Event_Get_Activity_Sevenday_Part2_List mEvent_Get_Activity_Sevenday_Part2_List;

    APIClass.Event_Get_Activity_Vip_Lv_List mEvent_Get_Activity_Vip_Lv_List;

    APIClass.Event_Get_Ap_List mEvent_Get_Ap_List;

    APIClass.Event_Get_Continuous_Trade_List mEvent_Get_Continuous_Trade_List;

    APIClass.Event_Get_Cost_Reward_List mEvent_Get_Cost_Reward_List;

    APIClass.Event_Get_Dau_Reward_List mEvent_Get_Dau_Reward_List;

    APIClass.Event_Get_Exchange_List mEvent_Get_Exchange_List;

    APIClass.Event_Get_Grand_Total_Comsume_Reward_List mEvent_Get_Grand_Total_Comsume_Reward_List;

    APIClass.Event_Get_Grand_Total_Cost_Reward_List mEvent_Get_Grand_Total_Cost_Reward_List;

    APIClass.Event_Get_Iap_List mEvent_Get_Iap_List;

    APIClass.Event_Get_Push_At mEvent_Get_Push_At;

    APIClass.Event_Get_Shop_Bonus_List mEvent_Get_Shop_Bonus_List;

    APIClass.Event_Get_Shop_Sale_List mEvent_Get_Shop_Sale_List;

    APIClass.Event_Get_Sign_In_Form mEvent_Get_Sign_In_Form;

    APIClass.Event_Get_Sign_In_Reward mEvent_Get_Sign_In_Reward;

    APIClass.Event_Get_Turntable_Data mEvent_Get_Turntable_Data;

    APIClass.Event_Get_Turntable_List mEvent_Get_Turntable_List;

    APIClass.Event_Get_Unit_Mission_List mEvent_Get_Unit_Mission_List;

    APIClass.Event_Grand_Total_Comsume_Receive mEvent_Grand_Total_Comsume_Receive;

    APIClass.Event_Grand_Total_Cost_Receive mEvent_Grand_Total_Cost_Receive;

    APIClass.Event_Iap_List mEvent_Iap_List;

    APIClass.Event_List_Of_Awards mEvent_List_Of_Awards;

    APIClass.Event_Lobby_Event_List mEvent_Lobby_Event_List;

    APIClass.Event_Lobby_Icon_List mEvent_Lobby_Icon_List;

    APIClass.Event_Pvp_Fight_End mEvent_Pvp_Fight_End;

    APIClass.Event_Pvp_Fight_Start mEvent_Pvp_Fight_Start;

    APIClass.Event_Pvp_Info mEvent_Pvp_Info;

    APIClass.Event_Pvp_Mission_Claim_All mEvent_Pvp_Mission_Claim_All;

    APIClass.Event_Pvp_Mission_Complete mEvent_Pvp_Mission_Complete;

    APIClass.Event_Pvp_Mission_List mEvent_Pvp_Mission_List;

    APIClass.Event_Pvp_Unit_Ranking mEvent_Pvp_Unit_Ranking;

    APIClass.Event_Shop_Bonus_Receive mEvent_Shop_Bonus_Receive;

    APIClass.Event_Shop_Sale_Receive mEvent_Shop_Sale_Receive;

    APIClass.Event_Single_Cost_Receive mEvent_Single_Cost_Receive;

    APIClass.Event_Turntable_List_Receive mEvent_Turntable_List_Receive;

    APIClass.Event_Turntable_Lottery mEvent_Turntable_Lottery;

    APIClass.Event_Unit_Mission_Receive mEvent_Unit_Mission_Receive;

    APIClass.Explore_Explore_Receive_Award mExplore_Explore_Receive_Award;

    APIClass.Explore_Get_Explore_List mExplore_Get_Explore_List;

    APIClass.Friend_Agree mFriend_Agree;

    APIClass.Friend_Agree_All mFriend_Agree_All;

    APIClass.Friend_Agree_List mFriend_Agree_List;

    APIClass.Friend_Giftap_All mFriend_Giftap_All;

    APIClass.Friend_List mFriend_List;

    APIClass.Friend_Receiveap_All mFriend_Receiveap_All;

    APIClass.Friend_Recommend_List mFriend_Recommend_List;

    APIClass.Friend_Refresh_Recommend mFriend_Refresh_Recommend;

    APIClass.Friend_Search mFriend_Search;

    APIClass.Gacha_Draw mGacha_Draw;

    APIClass.Gacha_List mGacha_List;

    APIClass.House_Buy_Furniture mHouse_Buy_Furniture;

    APIClass.House_Buy_Furniture_Result mHouse_Buy_Furniture_Result;

    APIClass.House_Game_Result mHouse_Game_Result;

    APIClass.House_Game_Start mHouse_Game_Start;

    APIClass.House_Get_All_Resource mHouse_Get_All_Resource;

    APIClass.House_Get_Friends mHouse_Get_Friends;

    APIClass.House_Get_Furniture_Purchase_Items mHouse_Get_Furniture_Purchase_Items;

    APIClass.House_Get_Furniture_Resource mHouse_Get_Furniture_Resource;

    APIClass.House_Get_Idle_Furniture mHouse_Get_Idle_Furniture;

    APIClass.House_Get_Me_House mHouse_Get_Me_House;

    APIClass.House_Get_Player_House mHouse_Get_Player_House;

    APIClass.House_Get_Player_Resource mHouse_Get_Player_Resource;

    APIClass.House_Get_Unit_Resource mHouse_Get_Unit_Resource;

    APIClass.House_Give_Like mHouse_Give_Like;

    APIClass.House_Interact_Unit mHouse_Interact_Unit;

    APIClass.House_Place_Furniture mHouse_Place_Furniture;

    APIClass.House_Place_Unit mHouse_Place_Unit;

    APIClass.House_Remove_Furniture mHouse_Remove_Furniture;

    /// <summary>
    /// Login response cache, of the APIClass.Login type.
    /// </summary>
    APIClass.Login mLogin;

    APIClass.Mail_Delete mMail_Delete;

    APIClass.Mail_Detail mMail_Detail;

    APIClass.Mail_List mMail_List;

    APIClass.Mail_Receive mMail_Receive;

    APIClass.Mail_Receiveall mMail_Receiveall;

    /// <summary>
    /// Master-data caches, one per group, parallel to the m_MasterVersion* strings at the top.
    /// </summary>
    APIClass.Master_Data_Char mMaster_Data_Char;

    APIClass.Master_Data_Daily mMaster_Data_Daily;

    APIClass.Master_Data_Idle mMaster_Data_Idle;

    APIClass.Master_Data_Month mMaster_Data_Month;

    APIClass.Master_Data_Seldom mMaster_Data_Seldom;

    APIClass.Master_Data_Sometimes mMaster_Data_Sometimes;

    /// <summary>
    /// Master version response cache of the V2 response type.
    /// </summary>
    APIClass.Master_Version_V2 mMaster_Version_V2;

    APIClass.Mission_Achievement_Claim_All mMission_Achievement_Claim_All;

    APIClass.Mission_Complete mMission_Complete;

    APIClass.Mission_Daily_Claim_All mMission_Daily_Claim_All;

    APIClass.Mission_List mMission_List;

    APIClass.Player_Achievement_Claim_All mPlayer_Achievement_Claim_All;

    APIClass.Player_Arena_Mission_List mPlayer_Arena_Mission_List;

    APIClass.Player_Arena_Ranking_List mPlayer_Arena_Ranking_List;

    APIClass.Player_Beast_List mPlayer_Beast_List;

    APIClass.Player_Beast_Lv_Up mPlayer_Beast_Lv_Up;

    APIClass.Player_Beast_Quality_Up mPlayer_Beast_Quality_Up;

    APIClass.Player_Blacklist mPlayer_Blacklist;

    APIClass.Player_Buy_Ap mPlayer_Buy_Ap;

    APIClass.Player_Buy_Gold mPlayer_Buy_Gold;

    APIClass.Player_Buy_Quartz_List mPlayer_Buy_Quartz_List;

    APIClass.Player_Buy_Quartz_Order mPlayer_Buy_Quartz_Order;

    APIClass.Player_Buy_Quartz_Result mPlayer_Buy_Quartz_Result;

    APIClass.Player_Chatroom_Ban mPlayer_Chatroom_Ban;

    APIClass.Player_Create_Gameorder mPlayer_Create_Gameorder;

    APIClass.Player_Daily_Claim_All mPlayer_Daily_Claim_All;

    APIClass.Player_Enter_Stage mPlayer_Enter_Stage;

    APIClass.Player_Event_Stage mPlayer_Event_Stage;

    APIClass.Player_Get_Lng_List mPlayer_Get_Lng_List;

    APIClass.Player_Get_Soul_List mPlayer_Get_Soul_List;

    APIClass.Player_Guardian mPlayer_Guardian;

    APIClass.Player_Guardian_Lv_Up mPlayer_Guardian_Lv_Up;

    APIClass.Player_Guardian_One_Key_Lv_Up mPlayer_Guardian_One_Key_Lv_Up;

    APIClass.Player_Item mPlayer_Item;

    APIClass.Player_Item_Use mPlayer_Item_Use;

    APIClass.Player_Me mPlayer_Me;

    APIClass.Player_Party mPlayer_Party;

    APIClass.Player_Practice_Query mPlayer_Practice_Query;

    APIClass.Player_Query_Buy_Ap mPlayer_Query_Buy_Ap;

    APIClass.Player_Query_Buy_Gold mPlayer_Query_Buy_Gold;

    APIClass.Player_Query_Fate mPlayer_Query_Fate;

    APIClass.Player_Query_Quartz mPlayer_Query_Quartz;

    APIClass.Player_Query_Vip_Pack mPlayer_Query_Vip_Pack;

    APIClass.Player_Ranking_List mPlayer_Ranking_List;

    APIClass.Player_Ranking_Realtime_Challengebuy mPlayer_Ranking_Realtime_Challengebuy;

    APIClass.Player_Ranking_Realtime_Challengeresult mPlayer_Ranking_Realtime_Challengeresult;

    APIClass.Player_Ranking_Realtime_Challengetarget mPlayer_Ranking_Realtime_Challengetarget;

    APIClass.Player_Ranking_Realtime_Dojo mPlayer_Ranking_Realtime_Dojo;

    APIClass.Player_Ranking_Realtime_List mPlayer_Ranking_Realtime_List;

    APIClass.Player_Refresh_Ranking_Realtime_List mPlayer_Refresh_Ranking_Realtime_List;

    /// <summary>
    /// Refresh-shop cache shares the Player_Shop_Info type with mPlayer_Shop_Info below, so both
    /// hold the same shape of data.
    /// </summary>
    APIClass.Player_Shop_Info mPlayer_Refresh_Shop;

    APIClass.Player_Shop_Info mPlayer_Shop_Info;

    APIClass.Player_Stage mPlayer_Stage;

    APIClass.Player_Stage_Charge_Sweep_Count mPlayer_Stage_Charge_Sweep_Count;

    APIClass.Player_Stage_Support mPlayer_Stage_Support;

    APIClass.Player_Stage_Sweep mPlayer_Stage_Sweep;

    APIClass.Player_Stage_Treasure_Info mPlayer_Stage_Treasure_Info;

    APIClass.Player_Stage_Victory mPlayer_Stage_Victory;

    APIClass.Player_Unit mPlayer_Unit;

    APIClass.Player_Unit_Intimacy_Batch_Up mPlayer_Unit_Intimacy_Batch_Up;

    APIClass.Player_Unit_Intimacy_Up mPlayer_Unit_Intimacy_Up;

    APIClass.Player_Unit_Stage mPlayer_Unit_Stage;

    APIClass.Player_Unit_Stage_List mPlayer_Unit_Stage_List;

    APIClass.Player_User_Info mPlayer_User_Info;

    /// <summary>
    /// Team info cache for the Player_User_Teaminfo response, next to the user info field above.
    /// </summary>
    APIClass.Player_User_Teaminfo mPlayer_User_Teaminfo;
        
    APIClass.Player_Vip_Status mPlayer_Vip_Status;

    /// <summary>
    /// Server list response cache.
    /// </summary>
    APIClass.Server_List mServer_List;

    APIClass.Story_Check_Point mStory_Check_Point;

    APIClass.Story_Get_Unit_Story_Choose_List mStory_Get_Unit_Story_Choose_List;

    APIClass.Story_List mStory_List;

    APIClass.Story_Receive_Reward mStory_Receive_Reward;

    APIClass.System_Attack_Building mSystem_Attack_Building;

    APIClass.System_Collect_Info mSystem_Collect_Info;

    APIClass.System_Corps_Application_Query mSystem_Corps_Application_Query;

    APIClass.System_Corps_Building_Fund mSystem_Corps_Building_Fund;

    APIClass.System_Corps_Building_List mSystem_Corps_Building_List;

    APIClass.System_Corps_Get_Message mSystem_Corps_Get_Message;

    APIClass.System_Corps_Join_Quickly mSystem_Corps_Join_Quickly;

    APIClass.System_Corps_Query mSystem_Corps_Query;

    APIClass.System_Corps_Query_Member mSystem_Corps_Query_Member;

    /// <summary>
    /// Corps war caches: attack and defence city info, results and registration each have their own
    /// field.
    /// </summary>
    APIClass.System_Corps_War_Atk_City_Info mSystem_Corps_War_Atk_City_Info;

    APIClass.System_Corps_War_Atk_Result mSystem_Corps_War_Atk_Result;

    APIClass.System_Corps_War_Attack_Embrave mSystem_Corps_War_Attack_Embrave;

    APIClass.System_Corps_War_City_Info mSystem_Corps_War_City_Info;

    APIClass.System_Corps_War_City_List mSystem_Corps_War_City_List;

    APIClass.System_Corps_War_Def_City_Info mSystem_Corps_War_Def_City_Info;

    APIClass.System_Corps_War_Def_Result mSystem_Corps_War_Def_Result;

    APIClass.System_Corps_War_Defense_Jobs mSystem_Corps_War_Defense_Jobs;

    APIClass.System_Corps_War_Register mSystem_Corps_War_Register;

    APIClass.System_Get_Banner mSystem_Get_Banner;

    APIClass.System_Get_Marquee mSystem_Get_Marquee;

    APIClass.System_Get_Setting mSystem_Get_Setting;

    APIClass.System_Mend_Building mSystem_Mend_Building;

    APIClass.System_Myth_List mSystem_Myth_List;

    APIClass.System_Myth_Upgrade mSystem_Myth_Upgrade;

    APIClass.System_Receive_Collectreward mSystem_Receive_Collectreward;

    APIClass.System_Receive_Systemreward mSystem_Receive_Systemreward;

    APIClass.System_Select_Attack_City mSystem_Select_Attack_City;

    APIClass.System_Setting_Corps_War_Type mSystem_Setting_Corps_War_Type;

    /// <summary>
    /// Spot list response cache, the last of the per-response fields.
    /// </summary>
    APIClass.System_Spot_List mSystem_Spot_List;
}
