/*
 * Drives the title screen through a chain of asynchronous API calls in which each callback starts
 * the next step. Platform authentication picks a platform ID and token. The asset bundle version
 * then initialises AssetBundleManager, and the server list preselects a server before the start
 * button appears. Pressing start logs in on m_ServerNum; when login fails with code 601, a player
 * is created first. The server's master version is compared with the one stored in ObscuredPrefs,
 * and a mismatch downloads six master tables as one SetStart/Execute group. Player data is then
 * fetched the same way before the lobby is shown, while m_ServerNum and m_MasterVersion carry
 * state between the callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 標題畫面: 平台登入, 資源包版本, 選擇伺服器, 登入遊戲, 下載總表, 取得玩家資料後進入大廳
/// </summary>
public class Title_Main : GamePanel
{
    /// <summary>
    /// Shows the selected server number; UpdateServerInfo writes it together with serverName_Text.
    /// </summary>
    public Text serverNum_Text;
    public Text serverName_Text;
    /// <summary>
    /// OnClickFunction tells this button and start_btn apart by comparing object references, so
    /// both can share one handler.
    /// </summary>
    public GameObject server_btn;
    /// <summary>
    /// Hidden from In until OnServer_List has chosen a server, and hidden again while a login
    /// request is pending.
    /// </summary>
    public GameObject start_btn;

    /// <summary>
    /// PlayerPrefs key for a generated platform ID, so a device without a platform login reuses the
    /// same ID across runs.
    /// </summary>
    private const string PLATFORM_ID_KEY = "Platform_ID";
    /// <summary>
    /// ObscuredPrefs key for the master version whose tables last downloaded successfully;
    /// OnMaster_Version_V2 compares against it and only OnMaster_Data writes it.
    /// </summary>
    private const string MASTER_VERSION_KEY = "Master_Version";

    /// <summary>
    /// Server key sent with Login and Player_Create; OnClickFunction ignores the start button while
    /// Utility.StringCheck rejects this value.
    /// </summary>
    private string m_ServerNum = string.Empty;
    /// <summary>
    /// Carries the server's master version from OnMaster_Version_V2 to OnMaster_Data, so the stored
    /// version changes only after the download callback reports success.
    /// </summary>
    private string m_MasterVersion = string.Empty;

    private void Start()
    {
        EventListener.Get(server_btn).onClick = OnClickFunction;
        EventListener.Get(start_btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        // Both handlers are registered on every In, so errors and notifications raised during the
        // title chain reach this panel.
        MonoBehaviourSingleton<GameAPI>.Instance.RegisterErrorMessage(OnError);
        MonoBehaviourSingleton<GameAPI>.Instance.onNotification = OnNotification;
        start_btn.SetActive(false);
        // Everything after this point runs from callbacks, beginning with OnGalleTecAuth.
        MonoBehaviourSingleton<API>.Instance.GalleTecAuth(MonoBehaviourSingleton<API>.Instance.GetLocale(), OnGalleTecAuth);
        base.In();
    }

    /// <summary>
    /// 更新選擇的伺服器, 並將API指向該伺服器
    /// </summary>
    public void UpdateServerInfo(string serverNum, string serverName)
    {
        m_ServerNum = serverNum;
        serverNum_Text.text = serverNum;
        serverName_Text.text = serverName;
        // serverNum must be a key of server_list_data in the fetched server list; its api_url
        // becomes the URL for later calls, including Login.
        MonoBehaviourSingleton<GameAPI>.Instance.SetURL(MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_list_data[serverNum].api_url);
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == server_btn)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.ChoiceServer);
        else if (btn == start_btn && Utility.StringCheck(m_ServerNum))
        {
            // Hiding the button first stops a second press from sending another Login while this
            // one is pending.
            start_btn.SetActive(false);
            MonoBehaviourSingleton<GameAPI>.Instance.Login(m_ServerNum, OnLogin);
        }
    }

    /// <summary>
    /// 平台登入: 行動裝置以外沒有平台帳號, 使用本次執行設定的ID (未設定則產生一個並保存)
    /// </summary>
    private void OnGalleTecAuth(bool isSuccess, object userData)
    {
        string platformID;
        string token;
        if (isSuccess)
        {
            platformID = MonoBehaviourSingleton<API>.Instance.GetUserInfo().uid;
            token = MonoBehaviourSingleton<API>.Instance.GetUserInfo().token;
        }
        else
        {
            // Fallback order: the ID set in GameSettings, then the one saved under
            // PLATFORM_ID_KEY, then a new GUID.
            platformID = GameSettings.Instance.PlatformID;
            if (!Utility.StringCheck(platformID))
            {
                // The new GUID is used only when the key is absent; "N" format gives 32 hex digits
                // without hyphens, and saving it lets the next run read the same value back.
                platformID = PlayerPrefs.GetString(PLATFORM_ID_KEY, Guid.NewGuid().ToString("N"));
                PlayerPrefs.SetString(PLATFORM_ID_KEY, platformID);
            }
            token = string.Empty;
        }

        MonoBehaviourSingleton<GameAPI>.Instance.SetPlatformID(platformID);
        MonoBehaviourSingleton<GameAPI>.Instance.SetToken(token);
        // The ID and token are set before the chain moves on, because Player_Create later reads
        // both from GameAPI.
        MonoBehaviourSingleton<GameAPI>.Instance.Ab_Version(OnAb_Version);
    }

    /// <summary>
    /// 資源包初始化後取得伺服器列表
    /// </summary>
    private void OnAb_Version(bool isSuccess, int errorCode, object userData)
    {
        // A failed response ends the chain here, and the start button stays hidden.
        if (!isSuccess)
            return;

        int version = MonoBehaviourSingleton<GameAPI>.Instance.GetAb_Version().ab_version;
        MonoBehaviourSingleton<GameAPI>.Instance.SetAssetBundleVersion(version);
        // The integer version is passed as text, so 12 becomes "12"; the other two arguments are
        // empty.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Init(string.Empty, string.Empty, version.ToString());
        MonoBehaviourSingleton<GameAPI>.Instance.Server_List(OnServer_List);
    }

    private void OnServer_List(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
            return;

        APIClass.Server_List serverList = MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List();
        string serverKey = string.Empty;
        // Takes only the first key enumerated. It comes from server_last_login when the server
        // sent one, otherwise from the whole server_list_data, and the break leaves the rest
        // unread.
        foreach (string key in serverList.server_last_login != null ? serverList.server_last_login.Keys : serverList.server_list_data.Keys)
        {
            serverKey = key;
            break;
        }

        // serverKey must also exist in server_list_data, because both the name here and the URL in
        // UpdateServerInfo are read from it.
        UpdateServerInfo(serverKey, Localization.GetString(serverList.server_list_data[serverKey].server_name));
        start_btn.SetActive(true);
    }

    private void OnLogin(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            APIClass.Login login = MonoBehaviourSingleton<GameAPI>.Instance.GetLogin();
            // Session and trans version are stored from the login response before the master
            // version check is requested.
            MonoBehaviourSingleton<GameAPI>.Instance.SetSession(login.session);
            MonoBehaviourSingleton<GameAPI>.Instance.SetTransVersion(login.trans_version);
            MonoBehaviourSingleton<GameAPI>.Instance.Master_Version_V2(OnMaster_Version_V2);
        }
        else if (errorCode == 601)
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Create(m_ServerNum, OnPlayer_Create);
        else
            OnError(errorCode, string.Empty);
    }

    private void OnPlayer_Create(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
            MonoBehaviourSingleton<GameAPI>.Instance.Login(m_ServerNum, OnLogin);
        else
            OnError(errorCode, string.Empty);
    }

    /// <summary>
    /// 總表版本不同時重新下載總表
    /// </summary>
    private void OnMaster_Version_V2(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
            return;

        m_MasterVersion = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version_V2().data_version.master_version;
        // When the versions match, the table download is skipped and the chain goes straight to
        // player data.
        if (ObscuredPrefs.GetString(MASTER_VERSION_KEY, string.Empty) == m_MasterVersion)
        {
            GetPlayerData();
            return;
        }

        // Six table requests sit between SetStart and Execute, and only the last carries a
        // callback, so OnMaster_Data is the single continuation for the whole group.
        MonoBehaviourSingleton<GameAPI>.Instance.SetStart();
        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Char(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Daily(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Idle(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Month(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Seldom(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Master_Data_Sometimes(OnMaster_Data);
        MonoBehaviourSingleton<GameAPI>.Instance.Execute();
    }

    private void OnMaster_Data(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Because the version is saved only on success, a failed download leaves the versions
            // different and the tables are requested again on the next login.
            ObscuredPrefs.SetString(MASTER_VERSION_KEY, m_MasterVersion);
            // ClearMasterData runs after the new tables arrive and before player data is
            // requested.
            MonoBehaviourSingleton<MasterDataManager>.Instance.ClearMasterData();
            GetPlayerData();
        }
    }

    /// <summary>
    /// 取得大廳需要的玩家資料
    /// </summary>
    private void GetPlayerData()
    {
        // Called before SetStart, so this request is outside the player data group.
        MonoBehaviourSingleton<EventManager>.Instance.GetEventMasterData();
        MonoBehaviourSingleton<GameAPI>.Instance.SetStart();
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Me();
        // The uid passed here is read from the stored login response.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Info(MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid, null);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Party(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Guardian(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Item(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Quartz(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Beast_List(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Soul_List(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Lng_List(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Practice_Query(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Vip_Status(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage_Treasure_Info(null);
        MonoBehaviourSingleton<GameAPI>.Instance.System_Collect_Info(null);
        MonoBehaviourSingleton<GameAPI>.Instance.System_Spot_List(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Friend_List(null);
        MonoBehaviourSingleton<EventManager>.Instance.LoadCheckPoint(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Event_First_Transaction(null);
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Sign_In_Form(null);
        // Only this last request has a callback, so OnPlayerData is reached once for the whole
        // group.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Lobby_Icon_List(OnPlayerData);
        MonoBehaviourSingleton<GameAPI>.Instance.Execute();
    }

    private void OnPlayerData(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // 大廳按鈕在顯示前先取用的面板 (Party_Main -> Equip, DailyStage_Main -> Stage_Bottom)
            MonoBehaviourSingleton<PanelManager>.Instance.LoadPanelOnly(GamePanelType.Equip);
            MonoBehaviourSingleton<PanelManager>.Instance.LoadPanelOnly(GamePanelType.Forging);
            MonoBehaviourSingleton<PanelManager>.Instance.LoadPanelOnly(GamePanelType.Stage);
            // The lobby opens only after the three panels above have been loaded without being
            // shown.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.GameLobby);
        }
    }

    /// <summary>
    /// 伺服器回應附帶的訊息為文字編號時 (例如拒絕的原因): 以提示訊息顯示
    /// </summary>
    private void OnNotification(string message)
    {
        string text = Localization.GetString(message);
        // The code treats GetString as returning its input when no entry exists, so only a message
        // that maps to different text is toasted.
        if (text != message)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(text);
        }
    }

    /// <summary>
    /// API連線失敗: 顯示訊息, 可重試
    /// </summary>
    private void OnError(int errorCode, string errorMessage)
    {
        // The title comes from a fixed localization key and the body appends the code, e.g.
        // message "timeout" with code 500 gives "timeout (500)"; MessageType.RetryApi selects the
        // retry form of the message.
        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), errorMessage + " (" + errorCode + ")", MessageType.RetryApi);
    }
}
