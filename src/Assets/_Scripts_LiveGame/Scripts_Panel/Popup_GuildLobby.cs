/*
 * Runs the guild lobby popup. In loads master tables and asks for the member list, and the member
 * callback fills the guild header and member rows. For a player at position 2 or lower it also
 * requests pending applications, then calls base.In when its userData is true. Four tabs set
 * nowPage, and ChangePage recolours the tabs, toggles the views and starts that page's own
 * request, whose callback rebuilds pooled rows. Update drives the 60-second message auto-refresh
 * and the cooldown images beside the two manual refresh buttons. pageType holds the entry page
 * from SetInfo, tab clicks rewrite it, and it also selects the help text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;
using Spine.Unity;

/// <summary>
/// Overrides the GamePanel hooks In, Out, OnOut and SetInfo. base.In is not called in In itself but
/// from the first successful member query, so the panel appears only once its data has arrived.
/// </summary>
public class Popup_GuildLobby : GamePanel
{
    #region 參數
    /// <summary>
    /// Pool tags. Each list is spawned and despawned under one fixed tag: memberList with
    /// LIST_ITEM_TAG, waitingList with WAIT_ITEM_TAG, and so on.
    /// </summary>
    readonly string LIST_ITEM_TAG = "MEMBERLIST_ITEM";          //成員列表的物件標籤
    readonly string WAIT_ITEM_TAG = "WAITINGLIST_ITEM";         //等待列表的物件標籤
    readonly string SYSTEM_MSG_ITEM_TAG = "SYSTEM_MSG_ITEM";    //系統訊息物件標籤
    readonly string PLAYER_MSG_ITEM_TAG = "PLAYER_MSG_ITEM";    //玩家訊息物件標籤
    readonly string CASTLE_ITEM_TAG = "CASTLE_ITEM";            //城堡訊息標籤

    /// <summary>
    /// Templates handed to PoolManager.SpawnInList; each spawned copy is filled through its
    /// Member_OneSlot, Text or Castle_OneSlot component.
    /// </summary>
    public GameObject member_oneSlot            = null;         //成員一行
    public GameObject player_oneSlot            = null;         //請求加入工會玩家一行
    public GameObject systemMsg_oneSlot         = null;         //系統訊息一行 
    public GameObject playerMsg_oneSlot         = null;         //玩家訊息一行 
    public GameObject castle_oneSlot            = null;         //公會戰城堡一行

    public GameObject help_btn                  = null;         //教學按鈕
    public GameObject sendMsg_btn               = null;         //送出訊息按鈕
    public GameObject refresh_btn               = null;         //訊息刷新按鈕
    public GameObject allOK_btn                 = null;         //設定全部人員通過
    public GameObject allCancel_btn             = null;         //設定全部人員拒絕
    public GameObject setting_btn               = null;         //確認公會設定
    public GameObject refreshList_btn           = null;         //等候名單刷新按鈕
    public GameObject close_btn                 = null;         //關閉按鈕
    public GameObject memberListTab_btn         = null;         //公會成員列表tab  
    public GameObject msgBoardTab_btn           = null;         //訊息板Tab  
    public GameObject settingTab_btn            = null;         //設定Tab 
    public GameObject guildBattleTab_btn        = null;         //公會戰Tab 

    public GameObject loading_obj               = null;         //Loading
    public GameObject selectEffect_obj          = null;         //點選時所出現的框
    
    public GameObject memberListView_obj        = null;         //成員列表View
    public GameObject msgBoardView_obj          = null;         //訊息板View
    public GameObject settingView_obj           = null;         //設定View
    public GameObject guildBattleView_obj       = null;         //公會戰頁面
    public GameObject listTitle_obj             = null;         //列表title文字
    public GameObject settingTitle_obj          = null;         //設定List的標題列
    public GameObject memberCount_obj           = null;         //公會人數顯示
    public GameObject board_obj                 = null;         //公布欄
    public GameObject gem_obj                   = null;         //公會幣Icon

    public Text settingTip_text                 = null;         //表示該公會成員狀態
    public Text noWaitingTip_text               = null;         //沒有申請公會玩家的提示
    public Text guildName_text                  = null;         //公會名稱
    public Text topGuildName_text               = null;         //上方工會名稱
    public Text gem_text                        = null;         //公會幣
    public Text guild_coin_text                 = null;         //公會貨幣，

    /// <summary>
    /// Both images are written by SetCoolDownTime every frame while their timer key still has a
    /// positive interval.
    /// </summary>
    public Image refreshCoolTime_image          = null;         //刷新時間提示，這是CoolDown佔比的Img
    public Image refreshListCoolTime_image      = null;         //刷新準備列表時間提示，這是CoolDown佔比的Img
    public Image icon_image                     = null;         //公會Icon
    public Image topIcon_image                  = null;         //上方工會Icon

    public InputField message_input             = null;         //輸入訊息到公會的地物建
    public ScrollRect msg_scroll                = null;         //訊息列表
    /// <summary>
    /// Shared guild info view. It is shown on both the Guild and GuildBattle pages and gets the
    /// icon, name, member count and per-page button set.
    /// </summary>
    public CastleGuild_View guild_view          = null;

    /// <summary>
    /// Within this class it is only written: SetInfo sets GameLobby and OnOut puts it back to
    /// GuildIsland, so an opening without SetInfo keeps GuildIsland.
    /// </summary>
    public ENUM.GamePanelType fromPanelType     = ENUM.GamePanelType.GuildIsland;
   
    /// <summary>
    /// Message id to message data, rebuilt on every CreateMessageList. The server's string keys are
    /// parsed to int so sorting is numeric, which puts "10" after "9".
    /// </summary>
    Dictionary<int, APIClass.System_Corps_Get_Message.message_data> mDic = new Dictionary<int, APIClass.System_Corps_Get_Message.message_data>(); //訊息Dictionary

    /// <summary>
    /// Active pooled rows. A member or waiting row's index in its list is also written as its
    /// GameObject name, which OnClickMember parses back into an index.
    /// </summary>
    List<GameObject> memberList = new List<GameObject>();                                                                                       //成員一行List
    List<GameObject> waitingList = new List<GameObject>();                                                                                      //玩家一行List
    List<GameObject> systemMsgList = new List<GameObject>();                                                                                    //系統訊息一行List
    List<GameObject> playerMsgList = new List<GameObject>();                                                                                    //玩家訊息一行List
    List<GameObject> castleList = new List<GameObject>();                                                                                       //城堡List
    
    /// <summary>
    /// Starts on Guild. TimeCount auto-fetches messages only while this is MessageBoard, and
    /// SetTabState and SetPageState both read it.
    /// </summary>
    ENUM.PageType nowPage = ENUM.PageType.Guild;                                                                                                //目前頁面
    public ENUM.GuildSetting newGuildType = ENUM.GuildSetting.Free;
    
    /// <summary>
    /// 1 on a first open; SetGuildUI turns 1 into 5, and tab clicks set 5, 6, 7 or 8. GetHelpMsg
    /// builds the help key from the current value.
    /// </summary>
    int pageType = 1; //前一頁傳來的頁面
    /// <summary>
    /// Taken from the first corps entry's max_persons in In and used only as the denominator of the
    /// member count text.
    /// </summary>
    int corps_people_max;
    /// <summary>
    /// Lower numbers pass the rank checks: 2 or below unlocks the settings tab and the application
    /// query.
    /// </summary>
    int myPosition;
    /// <summary>
    /// Application count taken just before approve-all; the callback subtracts the refreshed count
    /// to know how many joined.
    /// </summary>
    int tempWaitingCount;
    /// <summary>
    /// Together they form the message byte cap in ValueCheck: 3 × 45 = 135 bytes.
    /// </summary>
    int max_textCount = 45;
    int _byte = 3;

    /// <summary>
    /// Seconds used as timer lengths: the message auto-refresh period and the two manual refresh
    /// cooldowns.
    /// </summary>
    float autoGetMessageTime = 60f; //60秒自動刷新訊息板
    float refreshMsgCoolTime = 5f; //訊息板refresh冷卻時間5秒
    float refreshWaitingCoolTime = 10f; //等候列表refresh冷卻時間10秒

    public GameObject info_obj = null;          //詳細公會部分的資訊OBJ
    public GameObject infoDetail_obj = null;    //詳細公會部分的資訊Detail OBJ

    public Image castleIcon_Image = null;           //城堡ICON
    public Text castleName_text = null;             //城堡名稱
    public Text masterNameTitle_text = null;        //會長名稱標題
    public Text masterName_text = null;             //會長名稱
    public Text castleGuildNameTitle_text = null;   //目前持有公會標題
    public Text castleGuildName_text = null;        //目前持有公會名稱
    public Image castleGuildIcon_Image = null;      //目前持有公會ICON
    public Text castleGuildPowerTitle_text = null;  //公會戰力標題
    public Text castleGuildPower_text = null;       //公會戰力
    public Text castleGuildPeopleTitle_text = null; //公會人數標題
    public Text castleGuildPeople_text = null;      //公會人數
    public Text castleApplyTitle_text = null;       //申請數標題
    public Text castleApply_text = null;            //申請數
    public Text caslteAttackGuildTitle_text = null; //挑戰公會標題
    public Text castleAttackGuild_text = null;      //挑戰公會數
    public Text winGetTitle_text = null;            //勝利數標題
    public Text winGet_text = null;                 //勝場獲得AP
    public Text unique_text = null;                 //唯一勝利獎勵標題
    public Item_OneSlot unique_item = null;         //唯一勝場獎勵
    public Image guildIcon_image = null;            //Icon

    /// <summary>
    /// Castle id to localization key. CreateCastleList names the i-th castle slot after the i-th
    /// entry here, so entry order matters as well as the keys.
    /// </summary>
    Dictionary<string, string> castleNameList = new Dictionary<string, string>()     //城堡名稱
    {
        {"castle_01", "024000395" },
        {"castle_02", "024000396" },
        {"castle_03", "024000397" },
        {"castle_04", "024000398" },
    };
    #endregion

    /// <summary>
    /// Passed to every GetMaster_Data call in In and handed to ResetMasterData in Reset when the
    /// panel closes.
    /// </summary>
    List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    Dictionary<string, MasterClass.UI_Activate_Data> ui_activate_data;
    MasterClass.Game_Settings_Table_Data game_settings_table_data;
    Dictionary<string, MasterClass.Quality_Disp_Data> quality_disp_data;
    Dictionary<string, MasterClass.Character_Data> character_data;
    /// <summary>
    /// VIP table keyed by the VIP level as a string; SetCasterDetail reads battle_ap from it for
    /// the win reward.
    /// </summary>
    public Dictionary<string, MasterClass.Vip_Data> master_VipData;
    Dictionary<string, MasterClass.Rule_Description_Setting_Data> rule_description_setting;

    #region 貨幣刷新&粉紅
    /// <summary>
    /// Runs once in In; afterwards the two GameManager events call the single refresh methods
    /// directly.
    /// </summary>
    private void RefreshTopCurrency()
    {
        RefreshQuartz();
        RefreshGuildCoin();
    }

    private void RefreshQuartz()
    {
        if (gem_text != null)
        {
            gem_text.text = DataManager.Instance.GetPlayerTotalQuartz().ToString();
        }
    }

    /// <summary>
    /// Reads guild_gold from the cached player record, so it shows whatever the last player fetch
    /// stored.
    /// </summary>
    private void RefreshGuildCoin()
    {
        if (guild_coin_text != null)
        {
            //介接拿公會盤
            guild_coin_text.text = GameAPI.Instance.GetPlayer_Me().user_data.guild_gold.ToString();
        }
    }

    /// <summary>
    /// In subscribes and OnOut unsubscribes. Subscribing again without an OnOut in between would
    /// add a second copy of each handler, so it would run twice per event.
    /// </summary>
    private void RegisterCurrencyChangeCallBack()
    {
        GameManager.Instance.onQuartzRefresh += RefreshQuartz;
        GameManager.Instance.onGuildCoinRefresh += RefreshGuildCoin;
    }

    private void UnRegisterCurrencyChangeCallBack()
    {
        GameManager.Instance.onQuartzRefresh -= RefreshQuartz;
        GameManager.Instance.onGuildCoinRefresh -= RefreshGuildCoin;
    }
    #endregion

    #region 初始化&銷毀
    /// <summary> 註冊 </summary>
    void Start()
    {
        // Start runs once for this component, so these bindings persist across closes and reopens;
        // Out does not remove them.
        RegisterBtnEvent();
        SetLocalization();
        // Checks the text each time editing ends rather than on every keystroke.
        message_input.onEndEdit.AddListener(delegate { ValueCheck(message_input); });
    }

    /// <summary> 註冊BTN </summary>
    private void RegisterBtnEvent()
    {
        // Every button shares OnClick, which picks the action by comparing the clicked object by
        // reference. gem_obj and its PlusBtn_Image child both lead to the shop.
        EventListener.Get(help_btn).onClick           =    OnClick;
        EventListener.Get(sendMsg_btn).onClick        =    OnClick;
        EventListener.Get(refresh_btn).onClick        =    OnClick;
        EventListener.Get(allOK_btn).onClick          =    OnClick;
        EventListener.Get(allCancel_btn).onClick      =    OnClick;
        EventListener.Get(setting_btn).onClick        =    OnClick;
        EventListener.Get(close_btn).onClick          =    OnClick;
        EventListener.Get(memberListTab_btn).onClick  =    OnClick;
        EventListener.Get(msgBoardTab_btn).onClick    =    OnClick;
        EventListener.Get(settingTab_btn).onClick     =    OnClick;
        EventListener.Get(guildBattleTab_btn).onClick =    OnClick;
        EventListener.Get(refreshList_btn).onClick    =    OnClick;
        EventListener.Get(gem_obj).onClick            =    OnClick;
        EventListener.Get(info_obj).onClick           =    OnClick;
        EventListener.Get(gem_obj.GetComponent<Image>("PlusBtn_Image").gameObject).onClick = OnClick;
    }

    private void SetLocalization()
    {
        // Labels are located by child object name through GetComponent<T>(name) and filled once,
        // since Start runs once.
        noWaitingTip_text.text = Localization.GetString("024000057");
        memberListTab_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("024000048");
        msgBoardTab_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("024000049");
        settingTab_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("024000050");
        guildBattleTab_btn.GetComponent<Text>("Tab_Text").text = Localization.GetString("024000123");

        listTitle_obj.GetComponent<Text>("TitleName_Text").text         = Localization.GetString("024000106");    //排名
        listTitle_obj.GetComponent<Text>("TitleLevel_Text").text        = Localization.GetString("001000026");    //等級
        listTitle_obj.GetComponent<Text>("TitleLoginTime_Text").text    = Localization.GetString("017000015");    //上次登入時間

        settingTitle_obj.GetComponent<Text>("TitleName_Text").text      = Localization.GetString("033000015");    //玩家ID
        settingTitle_obj.GetComponent<Text>("TitleLevel_Text").text     = Localization.GetString("001000026");    //等級
        settingTitle_obj.GetComponent<Text>("TitlePower_Text").text     = Localization.GetString("036000043");    //戰力
        settingTitle_obj.GetComponent<Text>("TitleLoginTime_Text").text = Localization.GetString("017000015");    //上次登入時間

        message_input.gameObject.GetComponent<Text>("Placeholder").text = Localization.GetString("024000059");    //寫入你想說的話
        sendMsg_btn.GetComponent<Text>("Btn_Text").text                 = Localization.GetString("024000061");    //送出訊息
        refresh_btn.GetComponent<Text>("Btn_Text").text                 = Localization.GetString("016000010");    //刷新
        allOK_btn.GetComponent<Text>("Btn_Text").text                   = Localization.GetString("024000052");    //全部同意
        allCancel_btn.GetComponent<Text>("Btn_Text").text               = Localization.GetString("024000053");    //全部拒絕
        setting_btn.GetComponent<Text>("Btn_Text").text                 = Localization.GetString("024000054");    //確認設定
    }
    #endregion

    #region 出入Panel
    /// <summary> 執行出入Panel動畫 </summary>
    public override void In()
    {
        // Master tables are loaded on every opening with resetList, and Reset releases them on
        // Out.
        ui_activate_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data, resetList);
        game_settings_table_data = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);
        quality_disp_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, resetList);
        character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, resetList);
        master_VipData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Vip_Data>>(ENUM.MasterData.vip_data, resetList);
        // Treats the first corps entry as the player's own guild; an empty corps_query_data would
        // make ElementAt(0) throw.
        corps_people_max = GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.Values.ElementAt(0).max_persons;
        rule_description_setting = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, resetList);
        
        // Member request whose callback builds the UI; the final true is the path on which the
        // callback calls base.In.
        GameAPI.Instance.System_Corps_Query_Member(OnSystem_Corps_Query_Member, true, true);

        RefreshTopCurrency();
        RegisterCurrencyChangeCallBack();
        // The castle detail overlay starts hidden on each opening; clicking info_obj or
        // ShowCastleDetail toggles it later.
        info_obj.SetActive(false);
    }

    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        // Despawns every pooled row and releases master data before base.Out carries out the close
        // with the given action.
        Reset();
        base.Out(action);
    }
    protected override void OnOut()
    {
        // Pairs with RegisterCurrencyChangeCallBack in In.
        UnRegisterCurrencyChangeCallBack();
        fromPanelType = ENUM.GamePanelType.GuildIsland;
    }
    /// <summary> 設定panel資訊 </summary>
    public override void SetInfo(params object[] _data)
    {
        //0:頁面別
        pageType = Utility.LoadInt(_data[0]);

        // Reaching SetInfo marks the lobby as the source. The pageType assignment above reads
        // _data[0], so an empty argument array would throw.
        fromPanelType = ENUM.GamePanelType.GameLobby;
    }
    #endregion

    void Update()
    {
        // Runs every frame: the auto message refresh first, then the two cooldown fills.
        TimeCount();
        SetCoolDownTime(refreshCoolTime_image, CONST.GUILD_MSG_REFRESH_TIME, refreshMsgCoolTime);
        SetCoolDownTime(refreshListCoolTime_image, CONST.GUILD_REFRESHLIST_TIME, refreshWaitingCoolTime);
    }

    /// <summary> 計時器 </summary>
    private void TimeCount()
    {
        // Auto-refresh works only on the message board and only while the auto-refresh timer key
        // still reports a positive interval.
        if (nowPage == ENUM.PageType.MessageBoard && Utility.GetTimerInterval(CONST.GUILD_MSG_AUTO_REFRESH_TIME) > 0)
        {
            // Remainder of the interval modulo 60: an interval of 120 gives 0 and fires, while 61
            // gives 1 and does not.
            var timePass = Utility.GetTimerInterval(CONST.GUILD_MSG_AUTO_REFRESH_TIME) % autoGetMessageTime;
            if (timePass <= 0 || (Utility.GetCountdownTimeSpan(timePass).Minutes == 0 && Utility.GetCountdownTimeSpan(timePass).Seconds == 0))
            {
                GameAPI.Instance.System_Corps_Get_Message(OnSystem_Corps_Get_Message);
                // Starts a fresh 60-second timer so the next fetch comes one period later.
                Utility.ScheduleTimer(CONST.GUILD_MSG_AUTO_REFRESH_TIME, autoGetMessageTime);
            }
        }
    }

    private void SetCoolDownTime(Image image, string key, float sec)
    {
        // When the interval is 0 or below, the image is not written and keeps its last fill.
        if (Utility.GetTimerInterval(key) > 0)
        {
            var timePass = Utility.GetTimerInterval(key) % sec;
            // The remainder is cut to an int: 3.7 of a 5-second cooldown gives 3, and Image clamps
            // fillAmount to the 0–1 range, so any whole second shows full and under one second
            // shows empty.
            image.fillAmount = (int)timePass;
        }
    }

    /// <summary> 輸入檢查器 </summary>
    private void ValueCheck(InputField target)
    {
        // Only the message box is checked, though the target parameter allows others.
        if (target == message_input)
        {
            // Text over 135 bytes only triggers a warning and stays in the box; illegal text is
            // cleared before its warning.
            if (!GameManager.Instance.CheckTextBytes(target.text, _byte * max_textCount)) 
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000097"), MessageType.Confirm);
                return;
            }
            if (!GameManager.Instance.CheckTextLegal(target.text))
            {
                message_input.text = string.Empty;
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000036"), MessageType.Confirm);
                return;
            }
        }
    }

    /// <summary> 更新Guild的Icon 由GuildIconPopup點選更改 </summary>
    public void UpdateGuildIcon(string id)
    {
        // Pushes the new icon to the shared view, this panel's two icons and the GuildIsland main
        // panel, which must exist for GetPanelScript to succeed.
        guild_view.SetGuildIcon(id);
        SetGuildIcon(id);
        PanelManager.Instance.GetPanelScript<GuildIsland_Main>(ENUM.GamePanelType.GuildIsland, ENUM.PanelType.Main).UpdateGuildIcon(id);
    }

    /// <summary> 更新Guild的名字 由GuildNamePopup更改 </summary>
    public void UpdateGuildName(string name)
    {
        // Same fan-out as UpdateGuildIcon, for the name.
        guild_view.SetGuildName(name);
        SetGuildName(name);
        PanelManager.Instance.GetPanelScript<GuildIsland_Main>(ENUM.GamePanelType.GuildIsland, ENUM.PanelType.Main).UpdateGuildName(name);
    }

    /// <summary> 更新公會設定 由GuildSettingPopup更改 </summary>
    public void UpdateGuildSetting(ENUM.GuildSetting setting, int lv)
    {
        // Writes the new type and level limit into the cached query data, so later reads such as
        // the setting_btn handler see them without a new request.
        GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.corps_type = (int)setting;
        GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.level_limit = lv;
        int sendType = GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.corps_type;
        settingTip_text.text = GetGuildSettingText((ENUM.GuildSetting)sendType);
    }

    /// <summary> 更新成員數 </summary>
    public void UpdateMemberCount(int count)
    {
        // Adjusts the cached person count by count, which may be negative. For example, 20 members
        // plus 3 gives 23, shown as "23/30" when corps_people_max is 30.
        GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.persons += count;
        int persons= GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.persons;
        guild_view.SetGuildMemberCount(persons);
        ObjValueManager.Instance.SetText(memberCount_obj, Localization.GetString("024000014"), persons+ "/" + corps_people_max);
    }

    /// <summary> 更新城堡狀態 由戰報選項呼叫 </summary>
    public void UpdateCastleStatus()
    {
        // Re-requests the city list; its callback rebuilds the castle rows and may start the
        // war-report chain.
        GameAPI.Instance.System_Corps_War_City_List(OnSystem_Corps_War_City_List);
    }

    /// <summary> 設定成員列表 </summary>
    public void SetMemberList()
    {
        // Public entry so other code can rebuild the member rows from the cached member query.
        CreateMemberList();
    }

    #region 換頁&頁面狀態
    /// <summary> 換頁 </summary>
    private void ChangePage(ENUM.PageType page)
    {
        // nowPage must be set first, because SetTabState and SetPageState both read it.
        nowPage = page;
        SetTabState();
        SetPageState();

        if (nowPage == ENUM.PageType.Guild)
        {
            guild_view.SetButtons(ENUM.PageType.Guild);
        }
        else if (nowPage == ENUM.PageType.MessageBoard)
        {
            // The timer is scheduled before the fetch, so TimeCount's next automatic fetch comes a
            // full period after this one.
            Utility.ScheduleTimer(CONST.GUILD_MSG_AUTO_REFRESH_TIME, autoGetMessageTime);
            GameAPI.Instance.System_Corps_Get_Message(OnSystem_Corps_Get_Message);
        }
        else if (nowPage == ENUM.PageType.GuildBattle)
        {
            // The castle rows and the war-report check both happen in the city list callback, not
            // here.
            GameAPI.Instance.System_Corps_War_City_List(OnSystem_Corps_War_City_List);
        }
    }


    /// <summary> 設定Tab狀態 </summary>
    private void SetTabState()
    {
        // Each tab compares itself to nowPage, so exactly one tab shows the on sprite and colour.
        SetTabSprite(memberListTab_btn, ENUM.PageType.Guild);

        SetTabSprite(msgBoardTab_btn, ENUM.PageType.MessageBoard);

        SetTabSprite(settingTab_btn, ENUM.PageType.GuildSetting);

        SetTabSprite(guildBattleTab_btn, ENUM.PageType.GuildBattle);
    }

    /// <summary> 設定頁面狀態 </summary>
    private void SetPageState()
    {
        // The selection frame is hidden on every page change, so a member highlight never carries
        // over.
        selectEffect_obj.SetActive(false);                                     //關閉選取框
        memberListView_obj.SetActive(nowPage == ENUM.PageType.Guild);
        guild_view.gameObject.SetActive(nowPage == ENUM.PageType.Guild || nowPage == ENUM.PageType.GuildBattle);
        msgBoardView_obj.SetActive(nowPage == ENUM.PageType.MessageBoard);
        settingView_obj.SetActive(nowPage == ENUM.PageType.GuildSetting);
        // The waiting tip below is updated only for position 2 or lower on the settings page; in
        // every other case it keeps its last state.
        guildBattleView_obj.SetActive(nowPage == ENUM.PageType.GuildBattle);

        //是否正顯示設定頁面 且 玩家有"會長" or "副會長"
        if (myPosition <= 2 && nowPage == ENUM.PageType.GuildSetting)
        {
            //當前申請人數塞選單，如果是空的就顯示提示
            noWaitingTip_text.gameObject.SetActive(GameAPI.Instance.GetSystem_Corps_Application_Query().corps_application_query.Count <= 0 && nowPage == ENUM.PageType.GuildSetting);
        }
    }

    /// <summary> 設定Tab Sprite </summary>
    private void SetTabSprite(GameObject tab_btn, ENUM.PageType targetPage)
    {
        // Picks the on or off sprite and text colour depending on whether this tab's page is the
        // current one.
        tab_btn.GetComponent<Image>("TabBg_Image").sprite      = SpriteManager.Instance.LoadSprite(nowPage == targetPage ? CONST.TAB_H_ON_SPRITE_NAME       : CONST.TAB_H_OFF_SPRITE_NAME);
        tab_btn.GetComponent<Text>("Tab_Text").color           = Utility.HexToColor(nowPage == targetPage ? CONST.TAB_ON_TEXT_COLOR          : CONST.TAB_OFF_TEXT_COLOR);
    }
    #endregion

    #region 設定
    /// <summary> 設定公會部分的UI </summary>
    private void SetGuildUI()
    {
        // Header text, icon and name come from the first cached corps entry before the entry page
        // is chosen.
        SetText();
        SetGuildIcon(GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.corps_icon);
        SetGuildName(GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.corps_name);

        #region 這裡要設定pageType是甚麼，有哪些
        // pageType 1 is rewritten to 5 so the help key matches the member tab. Values outside 1
        // and 5–8 call no ChangePage, leaving tabs and views untouched.
        if (pageType == 1)          //來自公會島
        {
            pageType = 5;
            ChangePage(ENUM.PageType.Guild);
        }
        else if (pageType == 5)     //聊天室
        {
            ChangePage(ENUM.PageType.Guild);
        }
        else if (pageType == 6)     //通知
        {
            ChangePage(ENUM.PageType.MessageBoard);
        }
        else if (pageType == 7)     //設定
        {
            ChangePage(ENUM.PageType.GuildSetting);
        }
        else if(pageType == 8)      //公會QP
        {
            ChangePage(ENUM.PageType.GuildBattle);
        }
        #endregion
    }

    /// <summary> 設定公會Icon UI </summary>
    private void SetGuildIcon(string id)
    {
        // The sprite name is built from the id, so id "3" loads "guild_icon_guild3".
        icon_image.sprite = SpriteManager.Instance.LoadSprite("guild_icon_guild"+id);
        topIcon_image.sprite = SpriteManager.Instance.LoadSprite("guild_icon_guild"+id);
    }

    /// <summary> 設定公會Name UI </summary>
    private void SetGuildName(string name)
    {
        guildName_text.text = name;
        topGuildName_text.text = name;
    }

    /// <summary> 設置特定人事 public為了讓scroll的調閱 </summary>
    public void SetPosition(int index, int newPos)
    {
        // index is the row's position in memberList, which matches the number in the row's name.
        memberList[index].GetComponent<Member_OneSlot>().UpdatePosition(newPos);

        //移交副會就會讓會長變副會長、副會長變會長
        if (newPos == 1)
        {
            // Giving position 1 to someone moves the first slot in memberList to whatever
            // GetNewPosition returns.
            memberList[0].GetComponent<Member_OneSlot>().UpdatePosition(GetNewPosition());
        }

        // The settings tab stays visible only while GetNewPosition returns 2, that is, while fewer
        // than three members hold position 2.
        settingTab_btn.SetActive(GetNewPosition() <= 2);
    }

    /// <summary> 設定文字 UI </summary>
    private void SetText()
    {
        //設定公會種類
        int sendType = GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.corps_type;
        // The type stored in the cached query is cast to GuildSetting to pick the tip text.
        settingTip_text.text = GetGuildSettingText((ENUM.GuildSetting)sendType);

        //設定公會人數
        int persons = GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.persons;
        ObjValueManager.Instance.SetText(memberCount_obj, Localization.GetString("024000014"), persons + "/" + corps_people_max);
    }

    /// <summary> 設定公會種類 </summary> 
    private string GetGuildSettingText(ENUM.GuildSetting type)
    {
        // Values outside the three handled settings produce an empty tip.
        switch (type)
        {
            case ENUM.GuildSetting.CanJoin:
                int level = GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.level_limit;
                // The level goes inside the colour tag, and the closing tag is appended after the
                // localized string: level 10 yields the formatted text followed by "</color>".
                return Localization.GetString("024000107", "<color=#E94626FF>" + level)+"</color>";

            case ENUM.GuildSetting.CanNotJoin:
                return "<color=#E94626FF>" + Localization.GetString("024000005") + "</color>";

            case ENUM.GuildSetting.Free:
                return "<color=#60fdfb>" + Localization.GetString("024000011") + "</color>";

            default:
                return string.Empty;
        }
    }

    /// <summary> 取得新職位 1變成2，3變4 </summary>
    private int GetNewPosition()
    {
        // Counts the rows at position 2 and at position 3 across memberList.
        int count = 0;
        int countVice = 0;

        for (int i = 0; i < memberList.Count; i++)
        {
            if (memberList[i].GetComponent<Member_OneSlot>().GetPosition() == 2)
            {
                count += 1;
            }
            else if (memberList[i].GetComponent<Member_OneSlot>().GetPosition() == 3)
            {
                countVice += 1;
            }
        }

        // Returns the first position with room under three holders. Two members at position 2 give
        // 2; three at position 2 and one at position 3 give 3; three at each give 4.
        if (count < 3)
        {
            return 2;
        }
        else if (countVice < 3)
        {
            return 3;
        }
        return 4;
    }


    /// <summary> 產生成員列表 </summary>
    private void CreateMemberList()
    {
        //清除列表
        PoolManager.Instance.DespawnList(LIST_ITEM_TAG, memberList);

        //建立列表
        for (int i = 0; i < GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.Count; i++)
        {
            // The loop re-reads the cached member query on every pass; row i shows the i-th key in
            // the dictionary's enumeration order.
            GameObject one = PoolManager.Instance.SpawnInList(LIST_ITEM_TAG, member_oneSlot, memberList);
            one.GetComponent<Member_OneSlot>().SetInfo(true, GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.ElementAt(i).Key);
            // The index becomes the row name, which OnClickMember parses to find the row again.
            one.name = i.ToString();

            // A scroll-aware listener, so the click handler sits on a row inside a scroll view.
            EventListenerScroll.Get(one).onClick = OnClickMember;
            one.SetActive(true);
        }
    }

    /// <summary> 產生訊息列表 </summary>
    private void CreateMessageList()
    {
        //清除列表
        PoolManager.Instance.DespawnList(SYSTEM_MSG_ITEM_TAG, systemMsgList);
        // Both date headers and message rows are returned to their pools before the rebuild.
        PoolManager.Instance.DespawnList(PLAYER_MSG_ITEM_TAG, playerMsgList);
        mDic.Clear(); //清除Dictionary
        //把訊息加入到Dictionary裡面
        #region 將訊息以id排序

        string lastDate = string.Empty; //年月日
        // Reused for each message in the loop below.
        APIClass.System_Corps_Get_Message.message_data message_Data = new APIClass.System_Corps_Get_Message.message_data();

        foreach (var item in GameAPI.Instance.GetSystem_Corps_Get_Message().corps_get_message_data.Keys)
        {
            // Two server keys that parse to the same number would make Dictionary.Add throw.
            mDic.Add(Utility.LoadInt(item), GameAPI.Instance.GetSystem_Corps_Get_Message().corps_get_message_data[item]);
        }

        // Replaces mDic with a copy built from the keys sorted in ascending order, so message id
        // order is the display order.
        mDic = mDic.OrderBy(o => o.Key).ToDictionary(p => p.Key, p => p.Value);

        foreach (var key in mDic.Keys)
        {
            message_Data = mDic[key];

            GameObject oneMsg = null;

            DateTime time = Utility.ReturnTimestamp(message_Data.create_date);
            string date = Localization.GetString("024000060", time.Month.ToString("00"), time.Day.ToString("00"));

            // A header row is added each time the formatted month/day changes. Messages dated
            // 03/01, 03/01 and 03/02 give a header, two messages, then another header and a
            // message.
            if (lastDate != date)
            {
                oneMsg = PoolManager.Instance.SpawnInList(SYSTEM_MSG_ITEM_TAG, systemMsg_oneSlot, systemMsgList);
                oneMsg.GetComponent<Text>().text = Localization.GetString("024000060", time.Month.ToString("00"), time.Day.ToString("00"));

                // lastDate takes the header text, which is the same formatted string as date.
                lastDate = oneMsg.GetComponent<Text>().text;
                oneMsg.SetActive(true);
            }

            oneMsg = PoolManager.Instance.SpawnInList(PLAYER_MSG_ITEM_TAG, playerMsg_oneSlot, playerMsgList);
            oneMsg.GetComponent<Text>().text = message_Data.corps_message;
            oneMsg.GetComponent<Text>("Name_Text").text = DataManager.Instance.GetNickName(message_Data.nickname);
            // Hours and minutes are zero-padded, for example 09 and 05.
            oneMsg.GetComponent<Text>("Time_Text").text = time.Hour.ToString("00") + "："+ time.Minute.ToString("00");
            oneMsg.SetActive(true);
        }
        #endregion

        //強制Refresh canvas 我覺得是Scroll_Rect需要計算的需求
        Canvas.ForceUpdateCanvases();
        // Canvases are forced to update before and after setting the scroll position to 0, which
        // is the bottom, so the newest message shows.
        msg_scroll.verticalNormalizedPosition = 0; //bottom
        Canvas.ForceUpdateCanvases();
    }

    /// <summary> 產生等候模板 </summary>
    private void CreateWaitingList()
    {
        //清除列表
        PoolManager.Instance.DespawnList(WAIT_ITEM_TAG, waitingList);

        //建立列表
        for (int i = 0; i < GameAPI.Instance.GetSystem_Corps_Application_Query().corps_application_query.Count; i++)
        {
            // Waiting rows use the same Member_OneSlot as members, with false as the first SetInfo
            // argument, and share OnClickMember.
            GameObject one = PoolManager.Instance.SpawnInList(WAIT_ITEM_TAG, player_oneSlot, waitingList);
            one.GetComponent<Member_OneSlot>().SetInfo(false, GameAPI.Instance.GetSystem_Corps_Application_Query().corps_application_query.ElementAt(i).Key);
            one.name = i.ToString();

            EventListenerScroll.Get(one).onClick = OnClickMember;
            one.SetActive(true);
        }
    }

    /// <summary> 產生城堡 </summary>
    private void CreateCastleList()
    {
        // Castle rows are rebuilt from scratch on every city list callback.
        PoolManager.Instance.DespawnList(CASTLE_ITEM_TAG, castleList);

        for (int i = 0; i < GameAPI.Instance.GetSystem_Corps_War_City_List().corps_city_list.Count; i++)
        {
            GameObject one = PoolManager.Instance.SpawnInList(CASTLE_ITEM_TAG, castle_oneSlot, castleList);
            // Each castle slot gets its index and the player's own position, looked up by login
            // uid; a uid missing from the member dictionary would throw.
            one.GetComponent<Castle_OneSlot>().SetCastleInfo(i, GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member[GameAPI.Instance.GetLogin().uid].position);
            // The row is named after the i-th castleNameList key. A city list with more entries
            // than castleNameList would make ElementAt throw, and ShowCastleDetail finds rows by
            // this name.
            one.name = castleNameList.ElementAt(i).Key;
            one.SetActive(true);
        }
    }

    

    /// <summary> 移除如果是踢人的時候 </summary>
    public void RemoveMember(int index)
    {
        // index refers to the same position in memberList used when the row was spawned.
        PoolManager.Instance.Despawn(LIST_ITEM_TAG, memberList[index]);
    }


    /// <summary> 移除等待列表 </summary>
    public void RemoveWaitingPlayer(int index)
    {
        PoolManager.Instance.Despawn(WAIT_ITEM_TAG, waitingList[index]);
        // The tip is shown when waitingList is empty at this point.
        noWaitingTip_text.gameObject.SetActive(waitingList.Count <= 0);
    }

    /// <summary> 獲得城堡的戰報 </summary>
    private void SetCastleListUI()
    {
        // Rows are built first, then the city list's stage and read flag decide between fetching
        // reports and showing a toast.
        CreateCastleList();

        // At stage 4 with the report unread, the attack result is fetched and its callback chains
        // to the defense result.
        if(GameAPI.Instance.GetSystem_Corps_War_City_List().stage == 4 && !GameAPI.Instance.GetSystem_Corps_War_City_List().is_read_war_report)
        {
            GameAPI.Instance.System_Corps_War_Atk_Result(OnSystem_Corps_War_Atk_Result);
            // The flag is set as soon as the request goes out, so any later call at stage 4 shows
            // the toast instead of fetching again.
            GameAPI.Instance.GetSystem_Corps_War_City_List().is_read_war_report = true;
        }
        else if (GameAPI.Instance.GetSystem_Corps_War_City_List().stage == 4)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("024000403"), 1f);
        }

        // The shared view gets the GuildBattle button set after every city list refresh.
        guild_view.SetButtons(ENUM.PageType.GuildBattle);
        
    }

    #endregion

    #region callback
    /// <summary> 取得GuildInfo之後的callback </summary>
    private void OnSystem_Corps_Query_Member(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The shared view gets the first corps key and value before this panel's own header
            // and rows are built.
            guild_view.SetGuildViewInfo(GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Key, GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.Values.ElementAt(0));
            SetGuildUI();
            SetMemberList();

            //取得自己的Position
            foreach (var item in GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.Keys)
            {
                // Scans for the logged-in uid to get the player's own position, which is stored in
                // myPosition.
                if (item == GameAPI.Instance.GetLogin().uid)
                {
                    myPosition = GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member[item].position;
                    // The settings tab shows for position 2 or lower.
                    settingTab_btn.SetActive(myPosition <= 2);

                    #region 如果我是會長或副會長的話
                    if (myPosition <= 2)
                    {
                        // Only these ranks request pending applications; the callback builds the
                        // waiting rows.
                        GameAPI.Instance.System_Corps_Application_Query(OnSystem_Corps_Application_Query, true, false);
                    }
                    #endregion
                }
            }

            // The refresh after approve-all passes false here, so base.In runs only on the opening
            // path.
            if (Utility.LoadBool(userData))
            {
                base.In();
            }
        }
    }

    /// <summary> 取得訊息表的callback </summary>
    private void OnSystem_Corps_Get_Message(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Every successful fetch rebuilds all date headers and message rows.
            CreateMessageList();
        }
    }

    /// <summary> 發送訊息的callback </summary>
    private void OnSystem_Corps_Send_Message(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The input is cleared only on success, so a failed send leaves the text in place to
            // resend.
            message_input.text = string.Empty;
            GameAPI.Instance.System_Corps_Get_Message(OnSystem_Corps_Get_Message);
        }
    }

    /// <summary> 取得申請玩家的callback </summary>
    private void OnSystem_Corps_Application_Query(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The tip and the button tint both follow the new application count.
            CreateWaitingList();
            noWaitingTip_text.gameObject.SetActive(GameAPI.Instance.GetSystem_Corps_Application_Query().corps_application_query.Count <= 0);

            //有人時設定按鈕為白色，沒人時設定按鈕為灰色
            var color = waitingList.Count > 0 ? Color.white : Color.gray;
            // Both batch buttons are white when someone is waiting and gray otherwise.
            allOK_btn.transform.SetColor(color);
            allCancel_btn.transform.SetColor(color);
            
            if(Utility.LoadBool(userData))
            {
                // Members gained equal the applications before approve-all minus those remaining:
                // 5 before and 1 left adds 4. The members are then re-queried.
                int count = tempWaitingCount - GameAPI.Instance.GetSystem_Corps_Application_Query().corps_application_query.Count;
                UpdateMemberCount(count);
                GameAPI.Instance.System_Corps_Query_Member(OnSystem_Corps_Query_Member, true, false);
            }
        }
    }

    /// <summary> 設定全部人員通過/拒絕的callback </summary>
    private void OnSystem_Corps_Approved_All(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            string key = string.Empty;
            // userData carries the action code passed with the request: 2 for approve-all and 3
            // for reject-all, which pick different result texts.
            key = Utility.LoadInt(userData) == 2 ? "024000112" : "024000113";
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(key), MessageType.Confirm);
            // Re-queries applications with true so the member count is adjusted from
            // tempWaitingCount.
            GameAPI.Instance.System_Corps_Application_Query(OnSystem_Corps_Application_Query, true, true);
        }
    }

    /// <summary> 公會戰->城堡戰狀態</summary>
    private void OnSystem_Corps_War_City_List(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Castle rows and the report check run only after a successful fetch.
            SetCastleListUI();            
        }
    }

    /// <summary> 公會戰->城堡戰狀態 戰報 攻擊 </summary>
    private void OnSystem_Corps_War_Atk_Result(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The defense report is fetched only after the attack report arrives, so the popup can
            // see both.
            GameAPI.Instance.System_Corps_War_Def_Result(OnSystem_Corps_War_Def_Result);
        }
    }

    /// <summary> 公會戰->城堡戰狀態 戰報 防守 </summary>
    private void OnSystem_Corps_War_Def_Result(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            //關掉這個戰報之後要做的事情
            UnityEngine.Events.UnityAction _nextActionClose = () =>
            {
                // On close, today's day of the month is stored under a key built from the login
                // uid, and the panel returns to the Guild page.
                PlayerPrefs.SetInt("GuildWarResult" + GameAPI.Instance.GetLogin().uid, DateTime.Now.Day);
                pageType = 5;
                ChangePage(ENUM.PageType.Guild);
            };
            

            //勝利則顯示勝利戰報否則顯示失敗戰報
            if (GameAPI.Instance.GetSystem_Corps_War_Atk_Result().is_data && GameAPI.Instance.GetSystem_Corps_War_Def_Result().is_data)  //兩邊都有戰報
            {
                // The popup mode is 2 when both reports exist, 1 for attack only and 0 for defense
                // only; with neither, only the toast shows.
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.GuildWarResult, 2, _nextActionClose);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.GuildWarResult);
            }
            else if (GameAPI.Instance.GetSystem_Corps_War_Atk_Result().is_data) //攻擊戰報
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.GuildWarResult, 1, _nextActionClose);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.GuildWarResult);
            }
            else if (GameAPI.Instance.GetSystem_Corps_War_Def_Result().is_data) //防守戰報
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.GuildWarResult, 0, _nextActionClose);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.GuildWarResult);
            }
            else //兩邊都沒有顯示提示
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("024000403"), 1f);
            }
        }
    }

    #endregion

    #region 其他
    /// <summary> 重置零件 </summary>
    private void Reset()
    {
        // Releases the master tables loaded in In and despawns member, waiting and message rows.
        MasterDataManager.Instance.ResetMasterData(resetList);
        PoolManager.Instance.DespawnList(LIST_ITEM_TAG, memberList);
        PoolManager.Instance.DespawnList(WAIT_ITEM_TAG, waitingList);
        PoolManager.Instance.DespawnList(SYSTEM_MSG_ITEM_TAG, systemMsgList);
        PoolManager.Instance.DespawnList(PLAYER_MSG_ITEM_TAG, playerMsgList);
        noWaitingTip_text.gameObject.SetActive(false);
        // Puts the selection frame back under board_obj and hides it, so the next opening starts
        // with no row marked.
        selectEffect_obj.transform.SetParent(board_obj.transform);
        selectEffect_obj.SetActive(false);
    }

    /// <summary> 按鈕音效 </summary>
    private void PlayButtonSE(GameObject btn)
    {
        // Clicks on info_obj make no sound; close and tab buttons get their own effects and every
        // other button gets the common one.
        string SE = CONST.SE_Common;

        if(btn != info_obj)
        {
            if (btn == close_btn)
            {
                SE = CONST.SE_Close;
            }
            else if (btn == memberListTab_btn || btn == msgBoardTab_btn || btn == settingTab_btn || btn == guildBattleTab_btn)
            {
                SE = CONST.SE_Tab;
            }
            else
            {
                SE = CONST.SE_Common;
            }

            AudioManager.Instance.PlayEffect(SE);
        }
    }

    private string GetHelpMsg()
    {
        // Key for the help popup: on the battle page it is the fixed key, otherwise the page
        // number is appended, so pageType 5 gives "024000045".
        return pageType == 8 ? "024000444" : "02400004" + pageType.ToString(); 
    }

    #endregion

    #region 事件
    //按鈕綁定
    private void OnClick(GameObject btn)
    {
        // The sound plays before the action for every button.
        PlayButtonSE(btn);

        if (btn == help_btn)                    //公會幫助
        {
            // On the battle page with a GuildWar rule entry, the tutorial opens; otherwise the
            // information popup shows the GetHelpMsg key.
            if (nowPage == ENUM.PageType.GuildBattle && rule_description_setting.ContainsKey(ENUM.GamePanelType.GuildWar.ToString()))
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Tutorials,ENUM.GamePanelType.GuildWar);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Tutorials);
            }
            else
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, GetHelpMsg());
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
        else if (btn == sendMsg_btn)            //送出訊息
        {
            // Sends only non-empty text; the length and legality checks run separately in
            // ValueCheck when editing ends.
            if (message_input.text != String.Empty)
            {
                GameAPI.Instance.System_Corps_Send_Message(message_input.text, OnSystem_Corps_Send_Message);
            }
            else
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000059"), MessageType.Confirm);
            }
        }
        else if (btn == refresh_btn)            //刷新訊息
        {
            // A new fetch is allowed only once the 5-second cooldown has run out, and each fetch
            // restarts it.
            if (Utility.GetTimerInterval(CONST.GUILD_MSG_REFRESH_TIME) <= 0)
            {
                GameAPI.Instance.System_Corps_Get_Message(OnSystem_Corps_Get_Message);
                Utility.ScheduleTimer(CONST.GUILD_MSG_REFRESH_TIME, refreshMsgCoolTime);
            }
        }
        else if (btn == allOK_btn)              //所有人員都同意
        {
            // This limit comes from the game settings table, not from corps_people_max, and is
            // compared with the member count before approving.
            int max = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data).corps_people_max; //檢查公會人數是否超過上限
            if (waitingList.Count > 0)  //有人才能點
            {
                if (GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.Count < max)
                {
                    // Snapshot taken before the request so the callback can compute how many
                    // players joined.
                    tempWaitingCount = GameAPI.Instance.GetSystem_Corps_Application_Query().corps_application_query.Count;
                    GameAPI.Instance.System_Corps_Approved_All(2, OnSystem_Corps_Approved_All, true, 2);
                }
                else
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000170"), MessageType.Confirm);
                }
            }
            else
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000118"), MessageType.Confirm);
            }
        }
        else if (btn == allCancel_btn)          //所有人員都拒絕
        {
            if (waitingList.Count > 0)  //有人才能點
            {
                // Reject-all needs no capacity check; its callback re-queries applications just
                // like approve-all.
                GameAPI.Instance.System_Corps_Approved_All(3, OnSystem_Corps_Approved_All, true, 3);
            }
            else
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000118"), MessageType.Confirm);
            }
        }
        else if (btn == setting_btn)            //開啟設定的Popup
        {
            // The popup is seeded with the cached type and level limit, and UpdateGuildSetting
            // writes its result back.
            int type = GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.corps_type;
            int lv = GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Value.level_limit;
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ApplyGuildLimitSetting, (ENUM.GuildSetting)type, lv);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ApplyGuildLimitSetting);
        }
        else if (btn == refreshList_btn)        //刷新等候列表
        {
            // The waiting list refresh is gated by its own 10-second cooldown.
            if (Utility.GetTimerInterval(CONST.GUILD_REFRESHLIST_TIME) <= 0)
            {
                GameAPI.Instance.System_Corps_Application_Query(OnSystem_Corps_Application_Query, true, false);
                Utility.ScheduleTimer(CONST.GUILD_REFRESHLIST_TIME, refreshWaitingCoolTime);
            }
        }
        else if (btn == close_btn)              //關閉
        {
            // Closing goes through PanelManager, which leads to Out and Reset.
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.GuildLobby);
        }
        else if (btn == memberListTab_btn)      //切換公會成員列表 Tab
        {
            // Each tab sets the pageType that GetHelpMsg uses before switching pages.
            pageType = 5;
            ChangePage(ENUM.PageType.Guild);
        }
        else if (btn == msgBoardTab_btn)        //切換訊息板 Tab
        {
            pageType = 6;
            ChangePage(ENUM.PageType.MessageBoard);
        }
        else if (btn == settingTab_btn)         //切換公會設定 Tab
        {
            pageType = 7;
            ChangePage(ENUM.PageType.GuildSetting);
        }
        else if(btn == guildBattleTab_btn)      //切換公會戰 Tab
        {            
            pageType = 8;
            ChangePage(ENUM.PageType.GuildBattle);
        }
        //接往鑽石商城
        else if (btn == gem_obj || btn == gem_obj.GetComponent<Image>("PlusBtn_Image").gameObject)
        {
            // Opens the IAP main panel on its IAP type, then closes this popup.
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.GuildLobby);
        }
        //關閉城堡資訊
        else if (btn == info_obj)
        {
            // Clicking the overlay itself hides it.
            info_obj.SetActive(false);
        }
    }

    //訊息按鈕綁定
    private void OnClickMember(GameObject btn)
    {
        // The row's name is parsed as an index into memberList. Waiting rows share this handler,
        // but they react only if the same object sits at that index in memberList; a name at or
        // beyond memberList's count makes the indexer throw.
        if (btn == memberList[int.Parse(btn.name)])
        {
            //創造選中會員的框
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            selectEffect_obj.SetActive(true);
            // The frame is activated before being handed to the selected row's SetSelect.
            memberList[int.Parse(btn.name)].GetComponent<Member_OneSlot>().SetSelect(selectEffect_obj);
        }
    }
    #endregion

    #region 公會戰部分
    /// <summary> 顯示城堡詳細資料 </summary>
    public void ShowCastleDetail(string castle_id, int index)
    {
        // The overlay opens first, then its contents are filled and moved.
        info_obj.SetActive(true);

        // Fallback target if no castle row carries castle_id as its name.
        GameObject targetObj = new GameObject();

        // Matches rows by name; if several rows share a name, the last one wins.
        foreach(var item in castleList)
        {
            if(castle_id == item.name)
            {
                targetObj = item;
            }
        }

        SetCasterDetail(castle_id, index);
        // The detail box is placed at the matching row's position.
        infoDetail_obj.transform.position = targetObj.transform.position;
    }

    /// <summary> 設定城堡細項 </summary>
    private void SetCasterDetail(string castle_id, int index)
    {
        // A castle_id missing from the cached city list makes this lookup throw.
        var castle_data = GameAPI.Instance.GetSystem_Corps_War_City_List().corps_city_list[castle_id];

        // The badge uses the index plus one: index 0 loads "War_Badge_01".
        castleIcon_Image.sprite = SpriteManager.Instance.LoadSprite("War_Badge_0" + (index+1));
        // castle_id must also be a castleNameList key, or the indexer throws.
        castleName_text.text = Localization.GetString(castleNameList[castle_id]);
        masterNameTitle_text.text = Localization.GetString("024000422");
        masterName_text.text = Localization.GetString(DataManager.Instance.GetNickName(castle_data.nickname));
        castleGuildNameTitle_text.text = Localization.GetString("024000423");
        castleGuildIcon_Image.sprite = SpriteManager.Instance.LoadSprite("guild_icon_guild"+castle_data.corps_icon);
        castleGuildName_text.text = Localization.GetString(castle_data.corps_name);
        castleGuildPowerTitle_text.text = Localization.GetString("024000424");
        castleGuildPower_text.text = castle_data.total_power.ToString("N0");
        castleGuildPeopleTitle_text.text = Localization.GetString("024000425");
        castleGuildPeople_text.text = castle_data.corps_total_member.ToString();
        castleApplyTitle_text.text = Localization.GetString("024000426");
        castleApply_text.text = castle_data.corps_apply_count.ToString();
        caslteAttackGuildTitle_text.text = Localization.GetString("024000427");
        castleAttackGuild_text.text = castle_data.offensive_corps_count.ToString();
        winGetTitle_text.text = Localization.GetString("024000428");
        int level = GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.Values.ElementAt(0).corps_level;
        // Win AP is (corps level + 1) × 10 × 0.6, times the VIP battle_ap, truncated: level 4 with
        // battle_ap 1.5 gives 5 × 10 × 0.6 × 1.5 = 45.
        int ap = (int)(((level + 1) * 10 * 0.6f) * master_VipData[GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()].battle_ap);
        winGet_text.text = " X" + ap.ToString("N0");
        unique_text.text = Localization.GetString("024000429");
        // The exclusive reward slot shows the item's details on a long press.
        unique_item.SetInfo(castle_data.exclusive_reward_id, castle_data.exclusive_reward_qty, (ENUM.ItemOneSlotType)castle_data.exclusive_reward_type).EnableLongPressShowItemDetail();
        guildIcon_image.sprite = SpriteManager.Instance.LoadSprite("guild_icon_guild"+castle_data.corps_icon);
    }
    #endregion
}
