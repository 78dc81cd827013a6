/*
 * Drives a guild popup with four tabs: the full guild list, guild creation, search by name, and
 * the list of guilds the player has applied to. In() loads master data, starts a loading spinner,
 * prepares the create tab and requests the ALL query; its callback stores the result in
 * tempAllList, fills pooled slots and only then calls base.In(). Each spawned slot is named after
 * its position in the query dictionary, and OnSelectGuild parses that name back to find the guild
 * ID and data for the detail view. Button clicks all go through OnClick, which switches pages via
 * ChangePage, and Out despawns every slot and resets the panel to the full-list page.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using APIClass;
using MasterClass;
using System;
using DG.Tweening;

/// <summary>
/// class Popup_ALLGuildList.
/// </summary>
public class Popup_ALLGuildList : GamePanel
{
    #region property
    // OBJ
    public GameObject allGuild_oneSlot;
    public GameObject searchGuild_oneSlot;
    public GameObject loading_obj;
    public GameObject selectEffect_obj;
    public GameObject allListView_obj;
    public GameObject createGuildView_obj;
    public GameObject searchGuildView_obj;
    public GameObject allListTitle_obj;
    public GameObject searchAndWaitingTitle_obj;
    public GameObject createLockTip_obj;
    // BTN
    public GameObject help_btn;
    public GameObject close_btn;
    public GameObject allList_tabBtn;
    public GameObject createGuild_tabBtn;
    public GameObject searchGuild_tabBtn;
    public GameObject waitJoinList_tabBtn;
    public GameObject create_btn;
    public GameObject IconSelect_btn;
    public GameObject searchGuild_btn;
    // OTHER
    public OtherGuild_View guild_view;
    public ScrollRect allGuildList_scrollView;
    public ScrollRect searchGuildList_scrollview;
    public Text listMsg_text;
    public Text createTip_text;
    public Text createNameTitle_text;
    public Text createIconTitle_text;
    public Text createAmount_text;
    public Image guildIcon_image;
    public InputField create_input;
    public InputField search_input;
    // 
    private readonly string ALLGUILD_ITEM_TAG = "AllGuild_Item";
    private readonly string SEARCH_ITEM_TAG = "Search_Item";
    private List<GameObject> allGuildOneSlot_list = new List<GameObject>();
    private List<GameObject> searchGuildOneSlot_list = new List<GameObject>();
    /// <summary>
    /// Guild ID to guild data from the last successful ALL query; slot names are indexes into its
    /// enumeration order, so it must not change between building the list and a selection.
    /// </summary>
    private Dictionary<string, System_Corps_Query.CorpsList_Data> tempAllList = new Dictionary<string, System_Corps_Query.CorpsList_Data>();
    /// <summary>
    /// Current tab; SetTabState, SetViewState, OnSelectGuild, UpdateList and the search button all
    /// branch on it, so it must be set before they run.
    /// </summary>
    private ENUM.PageType nowPage;
    private string nowGuildID = string.Empty;
    /// <summary>
    /// Icon ID sent with the create check and create requests; also appended to the sprite name
    /// shown in guildIcon_image.
    /// </summary>
    private string createGuildIconID = "1";
    /// <summary>
    /// True when the player's level reaches corps_level_create_init; the create button reads it to
    /// choose between sending a request and showing the level requirement.
    /// </summary>
    private bool isCanCreate;
    /// <summary>
    /// Tab number 1 to 4 (all list, create, search, waiting); used only to build the help text key
    /// in GetHelpMsg.
    /// </summary>
    private int pageType = 1;
    private int max_textCount = 8;
    /// <summary>
    /// Multiplied by max_textCount in CheckText, so the guild name byte limit is 3 * 8 = 24.
    /// </summary>
    private int _byte = 3;
    private Game_Settings_Table_Data game_settings_table_data;
    private Dictionary<string, UI_Activate_Data> ui_activate_data;
    /// <summary>
    /// Filled by the GetMaster_Data calls in In() with the master data that was loaded, so Out can
    /// pass the same list to ResetMasterData.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

    #endregion
    #region function
    private void Awake()
    {
        // Handlers are bound once per component; texts set here come from Localization and are not
        // refreshed in In().
        RegisterBtnEvent();
        SetLocalization();
    }

    /// <summary>
    /// 按鈕點擊事件綁定.
    /// </summary>
    private void RegisterBtnEvent()
    {
        // All nine buttons share OnClick, which tells them apart by comparing the clicked object
        // with these fields.
        EventListener.Get(help_btn).onClick = OnClick;
        EventListener.Get(close_btn).onClick = OnClick;
        EventListener.Get(allList_tabBtn).onClick = OnClick;
        EventListener.Get(createGuild_tabBtn).onClick = OnClick;
        EventListener.Get(searchGuild_tabBtn).onClick = OnClick;
        EventListener.Get(waitJoinList_tabBtn).onClick = OnClick;
        EventListener.Get(IconSelect_btn).onClick = OnClick;
        EventListener.Get(create_btn).onClick = OnClick;
        EventListener.Get(searchGuild_btn).onClick = OnClick;
    }

    /// <summary>
    /// 設置各種文本.
    /// </summary>
    private void SetLocalization()
    {
        // TitleText
        SetTitle(searchAndWaitingTitle_obj);
        // Both list headers use the same column captions.
        SetTitle(allListTitle_obj);
        // TabText
        allList_tabBtn.GetComponent<Text>("Tab_Text").text = Localization.GetString("024000001");
        createGuild_tabBtn.GetComponent<Text>("Tab_Text").text = Localization.GetString("024000002");
        searchGuild_tabBtn.GetComponent<Text>("Tab_Text").text = Localization.GetString("024000003");
        waitJoinList_tabBtn.GetComponent<Text>("Tab_Text").text = Localization.GetString("024000004");
        // Button
        search_input.gameObject.GetComponent<Text>("Placeholder").text = Localization.GetString("024000103");
        createNameTitle_text.text = Localization.GetString("024000023");
        createIconTitle_text.text = Localization.GetString("024000025");
        create_btn.GetComponent<Text>("Text").text = Localization.GetString("024000105");
        // Text
        createLockTip_obj.GetComponent<Text>("Text").text = Localization.GetString("024000027");
    }

    public override void In()
    {
        // 取得 MasterData
        game_settings_table_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);
        // Game settings must be loaded before SetCreateGuildUI and the level check below, which
        // read corps_level_create_init and the cost values from it.
        ui_activate_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, UI_Activate_Data>>(ENUM.MasterData.ui_activate_data, resetList);

        loading_obj.SetActive(true);
        // Spins the loading icon a full turn every second at constant speed; SetLoops(-1) repeats
        // it without end.
        loading_obj.transform.DOLocalRotate(new Vector3(0, 0, -360), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        SetCreateGuildUI();
        isCanCreate = (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= game_settings_table_data.corps_level_create_init);
        // The panel itself is shown later by base.In() in OnSystemCorpsQueryALL, after the query
        // returns.
        SetALLGuildList();
    }

    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        // Both slot lists go back to the pool so the next opening starts empty.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ALLGUILD_ITEM_TAG, allGuildOneSlot_list);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SEARCH_ITEM_TAG, searchGuildOneSlot_list);
        guild_view.gameObject.SetActive(false);
        loading_obj.SetActive(false);
        // nowPage is set before the calls below so tab sprites and view visibility are computed
        // for the full-list page.
        nowPage = ENUM.PageType.GuildList;
        SetPageType(1);
        ChangePage(ENUM.PageType.GuildList);
        listMsg_text.gameObject.SetActive(false);
        tempAllList.Clear();
        // Releases the master data recorded in resetList during In().
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    #region 工會所有List
    /// <summary>
    /// 設置工會所有List.
    /// </summary>
    private void CreateALLGuildList()
    {
        // Both lists are emptied because this can be called from any page, including after search
        // or waiting results were shown.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ALLGUILD_ITEM_TAG, allGuildOneSlot_list);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SEARCH_ITEM_TAG, searchGuildOneSlot_list);
        // 這裡有做判斷是為了防止使用者快速的切換頁籤所導致的相關問題
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query() != null && tempAllList.Count > 0)
        {
            listMsg_text.gameObject.SetActive(false);
            for (int i = 0; i < tempAllList.Count; i++)
            {
                // Slots are spawned in dictionary enumeration order; with three guilds the slots
                // are named "0", "1" and "2", matching ElementAt in OnSelectGuild.
                GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ALLGUILD_ITEM_TAG, allGuild_oneSlot, allGuildOneSlot_list);
                item.GetComponent<Guild_OneSlot>().SetGuildInfo(tempAllList.Values.ElementAt(i));
                item.name = i.ToString();
                EventListenerScroll.Get(item).onClick = OnSelectGuild;
                item.SetActive(true);
                // Rebuilds the content height and scrolls to the top (normalized position 1) so
                // the list starts at its first guild.
                allGuildList_scrollView.gameObject.GetGameObject("Root").GetComponent<ContentSizeFitter>().SetLayoutVertical();
                allGuildList_scrollView.verticalNormalizedPosition = 1;
            }
            // The view is shown only if the user is still on the full-list tab when the list is
            // built.
            allListView_obj.SetActive((nowPage == ENUM.PageType.GuildList) ? true : false);
        }
        else
        {
            // Reached when no ALL query result exists or it held no guilds.
            SetTipMessage("024000091");
        }
    }

    /// <summary>
    /// 更新工會所有List的申請狀態.
    /// </summary>
    private void UpdateAllGuildList(string index, int type)
    {
        // index is a guild ID key of tempAllList and must exist; the application state is stored
        // as the enum's int value before the list is rebuilt to show it.
        tempAllList[index].application_type = type;
        CreateALLGuildList();
    }
    #endregion

    #region 查詢工會及等待List
    /// <summary>
    /// 設置搜尋工會List.
    /// </summary>
    private void CreateSearchGuildList()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ALLGUILD_ITEM_TAG, allGuildOneSlot_list);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SEARCH_ITEM_TAG, searchGuildOneSlot_list);
        // Reads the last query result held by GameAPI, which is whichever NAME or APPLICATION
        // query finished most recently.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.Count > 0)
        {
            listMsg_text.gameObject.SetActive(false);
            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.Count; i++)
            {
                GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SEARCH_ITEM_TAG, searchGuild_oneSlot, searchGuildOneSlot_list);
                // Slot names are indexes into corps_query_data, resolved back in OnSelectGuild
                // while nowPage is not GuildList.
                item.GetComponent<Guild_OneSlot>().SetGuildInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.Values.ElementAt(i));
                item.name = i.ToString();
                EventListenerScroll.Get(item).onClick = OnSelectGuild;
                item.SetActive(true);
            }
            // Normalized position 0 scrolls the search list to its bottom.
            searchGuildList_scrollview.verticalNormalizedPosition = 0;
        }
        else
        {
            SetTipMessage("024000091");
        }
    }
    #endregion

    /// <summary>
    /// 設定創立工會相關.
    /// </summary>
    private void SetCreateGuildUI()
    {
        // Same level check as In(); the create tab is locked (gray button, disabled input, lock
        // tip) below the configured level.
        isCanCreate = (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= game_settings_table_data.corps_level_create_init);
        if (!isCanCreate)
        {
            createLockTip_obj.SetActive(true);
            create_btn.transform.SetColor(Color.gray);
            create_input.enabled = false;
        }
        else
        {
            createLockTip_obj.SetActive(false);
            create_btn.transform.SetColor(Color.white);
            create_input.enabled = true;
        }
        create_input.gameObject.GetComponent<Text>("Placeholder").text = Localization.GetString("024000103");
        // The create tip is formatted with the required level, the creation cost and the member
        // cap from game settings.
        createTip_text.text = Localization.GetString("024000022",
            game_settings_table_data.corps_level_create_init,
            game_settings_table_data.corps_create_cost,
            game_settings_table_data.corps_people_max);
        createAmount_text.text = Localization.GetString("024000026", game_settings_table_data.corps_create_cost);
        // The preview always starts with icon 1 when the create tab is set up.
        guildIcon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guild_icon_guild" + "1");
    }

    /// <summary>
    /// 更新選取的工會icon.
    /// </summary>
    public void UpdateCreateGuildUI(string icon_id)
    {
        // Sprite names are the prefix plus the ID, for example "4" loads "guild_icon_guild4".
        createGuildIconID = icon_id;
        guildIcon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guild_icon_guild" + createGuildIconID);
    }

    /// <summary>
    /// 更新工會list.
    /// </summary>
    public void UpdateList(string index, ENUM.GuildState state)
    {
        // Hides any selection and detail view, since the slots they point to are rebuilt.
        selectEffect_obj.SetActive(false);
        guild_view.gameObject.SetActive(false);
        // Rebuilding the full list despawns the search slots as well, so the Search and Waiting
        // cases below request their lists again.
        UpdateAllGuildList(index, (int)state);
        switch (nowPage)
        {
            case ENUM.PageType.Search:
                MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SEARCH_ITEM_TAG, searchGuildOneSlot_list);
                // Repeats the name search with the text still in the input field.
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.NAME.ToString(), search_input.text, OnSystemCorpsQueryName);
                break;
            case ENUM.PageType.Waiting:
                MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SEARCH_ITEM_TAG, searchGuildOneSlot_list);
                search_input.text = string.Empty;
                // The last argument is the userData that OnSystemCorpsQueryWaiting compares with
                // APPLICATION to show the whole waiting list.
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.APPLICATION.ToString(), ENUM.SearchType.APPLICATION.ToString(), OnSystemCorpsQueryWaiting, false, ENUM.SearchType.APPLICATION.ToString());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 設置Title.
    /// </summary>
    private void SetTitle(GameObject title_obj)
    {
        title_obj.GetComponent<Text>("Name_Text").text = Localization.GetString("024000007");
        title_obj.GetComponent<Text>("Member_Text").text = Localization.GetString("024000008");
        title_obj.GetComponent<Text>("Stint_Text").text = Localization.GetString("024000009");
        title_obj.GetComponent<Text>("Level_Text").text = Localization.GetString("036000045");
    }

    /// <summary>
    /// 設置提示訊息.
    /// </summary>
    private void SetTipMessage(string key)
    {
        // Shows a localized message in the list area, used for empty, failed or unmatched results.
        listMsg_text.gameObject.SetActive(true);
        listMsg_text.text = Localization.GetString(key);
    }

    /// <summary>
    /// 設置PageType.
    /// </summary>
    public void SetPageType(int type_id)
    {
        pageType = type_id;
    }

    /// <summary>
    /// 處理按鈕的State.
    /// </summary>
    private void ChangePage(ENUM.PageType page)
    {
        // Must run before SetTabState and SetViewState, which both read nowPage.
        nowPage = page;
        SetTabState();
        SetViewState();
        switch (page)
        {
            case ENUM.PageType.Waiting:
                search_input.text = string.Empty;
                // Opening the waiting tab always fetches the full application list, tagged
                // APPLICATION in userData.
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.APPLICATION.ToString(), ENUM.SearchType.APPLICATION.ToString(), OnSystemCorpsQueryWaiting, false, ENUM.SearchType.APPLICATION.ToString());
                break;
            case ENUM.PageType.Create:
                listMsg_text.gameObject.SetActive(false);
                break;
            case ENUM.PageType.Search:
                search_input.text = string.Empty;
                listMsg_text.gameObject.SetActive(false);
                // Previous search results are cleared so the tab opens empty until a new search is
                // made.
                MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SEARCH_ITEM_TAG, searchGuildOneSlot_list);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 設置Tab按鈕State.
    /// </summary>
    private void SetTabState()
    {
        SetTabSprite(allList_tabBtn, ENUM.PageType.GuildList);
        SetTabSprite(createGuild_tabBtn, ENUM.PageType.Create);
        SetTabSprite(searchGuild_tabBtn, ENUM.PageType.Search);
        SetTabSprite(waitJoinList_tabBtn, ENUM.PageType.Waiting);
    }

    private void SetTabSprite(GameObject tab_btn, ENUM.PageType targetPage)
    {
        // The tab matching nowPage gets the ON background and text color; the other three get OFF.
        tab_btn.GetComponent<Image>("TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(nowPage.Equals(targetPage) ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
        tab_btn.GetComponent<Text>("Tab_Text").color = Utility.HexToColor(nowPage.Equals(targetPage) ? CONST.TAB_ON_TEXT_COLOR : CONST.TAB_OFF_TEXT_COLOR);
    }
    /// <summary>
    /// 設置ListView和GuildView的State.
    /// </summary>
    private void SetViewState()
    {
        // Switching pages always closes the detail view and selection highlight; the search view
        // serves both Search and Waiting pages.
        selectEffect_obj.SetActive(false);
        guild_view.gameObject.SetActive(false);
        allListView_obj.SetActive((nowPage == ENUM.PageType.GuildList) ? true : false);
        createGuildView_obj.SetActive((nowPage == ENUM.PageType.Create) ? true : false);
        searchGuildView_obj.SetActive((nowPage == ENUM.PageType.Search || nowPage == ENUM.PageType.Waiting) ? true : false);
    }

    /// <summary>
    /// 設置工會LIST.
    /// </summary>
    private void SetALLGuildList()
    {
        guild_view.gameObject.SetActive(false);
        // pageType 1 matches the full-list tab, which is the first page shown on opening.
        SetPageType(1);
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.ALL.ToString(), ENUM.SearchType.ALL.ToString(), OnSystemCorpsQueryALL);
    }

    /// <summary>
    /// 顯示說明頁面.
    /// </summary>
    private void ShowHelp()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, GetHelpMsg());
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
    }

    private string GetHelpMsg()
    {
        // Appends the tab number to the key prefix, so tab 3 gives "024000033" for the help popup.
        return "02400003" + pageType;
    }

    /// <summary>
    /// 創建工會.
    /// </summary>
    private void CreateGuild()
    {
        // Runs only from the confirmation dialog opened by OnSystem_Corps_Create_Check.
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Create(create_input.text, createGuildIconID, OnSystem_Corps_Create);
    }

    /// <summary>
    /// Checks run in order and stop at the first failure with its own message: first the byte
    /// length against _byte * max_count, then the content check; returns true only if both pass.
    /// </summary>
    private bool CheckText(string text, int max_count)
    {
        // check byte length
        if (!(MonoBehaviourSingleton<GameManager>.Instance.CheckTextBytes(text, _byte * max_count)))
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000097"), MessageType.Confirm);
            return false;
        }
        // check if contains specific characters
        if (!(MonoBehaviourSingleton<GameManager>.Instance.CheckTextLegal(text)))
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000036"), MessageType.Confirm);
            return false;
        }
        return true;
    }

    /// <summary>
    /// 依據輸入尋找輸入工作等待接取的工會List.
    /// </summary>
    private void SearchWaitingByInput()
    {
        // Looks for the first guild in the APPLICATION results whose name equals the typed text
        // exactly.
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.Count; i++)
        {
            if (search_input.text == MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(i).Value.corps_name)
            {
                listMsg_text.gameObject.SetActive(false);
                // Only the matching guild is shown as a single slot named with its index.
                CreateWaiting(i);
                return;
            }
        }
        // No match clears the list and shows the not-found message.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SEARCH_ITEM_TAG, searchGuildOneSlot_list);
        SetTipMessage("024000020");
    }

    /// <summary>
    /// 創建工等List.
    /// </summary>
    private void CreateWaiting(int index)
    {
        // Any earlier slots are removed so only the matched guild remains.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SEARCH_ITEM_TAG, searchGuildOneSlot_list);
        GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SEARCH_ITEM_TAG, searchGuild_oneSlot, searchGuildOneSlot_list);
        item.GetComponent<Guild_OneSlot>().SetGuildInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(index).Value);
        item.name = index.ToString();
        // Uses EventListener for the click, while the list builders use EventListenerScroll.
        EventListener.Get(item).onClick = OnSelectGuild;
        item.SetActive(true);
    }
    #endregion

    #region "DelegateManager"
    /// <summary>
    /// 顯示工會加入成功.
    /// </summary>
    public void JoinSuccess(string msg, string guild_Name)
    {
        // Writes the new guild name into both player records before the party power recheck and
        // the chat channel update that follow.
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.guild_name = guild_Name;
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.guild_name = guild_Name;
        MonoBehaviourSingleton<GameManager>.Instance.SetUsingPartyReCheckPower();
        MonoBehaviourSingleton<ChatManager>.Instance.UpdateGuildChannel(guild_Name);
        // The message type GotoGuild is the same one shown after creating a guild.
        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), msg, MessageType.GotoGuild);
    }

    //The result of the Query GuildList All
    private void OnSystemCorpsQueryALL(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Keeps this result so the full list can be rebuilt later without another query.
            tempAllList = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data;
            loading_obj.SetActive(false);
            CreateALLGuildList();
        }
        else
        {
            SetTipMessage("024000091");
        }
        // Shows the panel whether the query succeeded or not.
        base.In();
    }

    //The result of the Check Create
    private void OnSystem_Corps_Create_Check(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            string msg = Localization.GetString("024000037", create_input.text);
            // Asks for confirmation with the chosen name; CreateGuild runs only if the user
            // confirms.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), msg, CreateGuild, null);                
        }
    }

    //The result of the Create
    private void OnSystem_Corps_Create(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Stores the name from the input field as the player's guild name in both player
            // records.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.guild_name = create_input.text;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.guild_name = create_input.text;
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000102"), MessageType.GotoGuild);          
        }
    }

    //The result of the Query GuildList ByName
    private void OnSystemCorpsQueryName(bool isSuccess, int errorCode, object userData)
    {
        // Hides the spinner started by the search button before showing results or the not-found
        // message.
        loading_obj.SetActive(false);
        if (isSuccess)
        {
            CreateSearchGuildList();
        }
        else
        {
            SetTipMessage("024000020");
        }
    }

    //The result of the Query GuildList Waiting
    private void OnSystemCorpsQueryWaiting(bool isSuccess, int errorCode, object userData)
    {
        loading_obj.SetActive(false);
        if (isSuccess)
        {
            // userData is APPLICATION when the waiting tab or UpdateList asked for the full list;
            // otherwise it is the text typed in the search field, which selects filtering by name.
            if (Utility.LoadString(userData, string.Empty) == ENUM.SearchType.APPLICATION.ToString())
            {
                CreateSearchGuildList();
            }
            else
            {
                SearchWaitingByInput();
            }
        }
        else
        {
            string add_Msg = string.Empty;
            if (Utility.LoadString(userData, string.Empty) == ENUM.SearchType.APPLICATION.ToString())
            {
                // The full-list and typed-search requests fail with different messages.
                add_Msg = "024000091";
            }
            else
            {
                add_Msg = "024000020";
            }
            SetTipMessage(add_Msg);
        }
    }
    #endregion

    #region "EventHandler"
    /// <summary>
    /// 處理選取工會.
    /// </summary>
    private void OnSelectGuild(GameObject btn)
    {
        // The clicked slot's name is parsed as an index into the data source of the current page.
        var tempList = new List<GameObject>();
        System_Corps_Query.CorpsList_Data tempListData = new System_Corps_Query.CorpsList_Data();
        if(nowPage == ENUM.PageType.GuildList)
        {
            tempList = allGuildOneSlot_list;
            // On the full-list page the guild ID and data come from tempAllList; on the search and
            // waiting pages they come from GameAPI's last query result.
            nowGuildID = tempAllList.ElementAt(int.Parse(btn.name)).Key;
            tempListData = tempAllList.Values.ElementAt(int.Parse(btn.name));
        }
        else
        {
            tempList = searchGuildOneSlot_list;
            nowGuildID = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(int.Parse(btn.name)).Key;
            tempListData = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.Values.ElementAt(int.Parse(btn.name));
        }
        // Only a slot from the current page's list opens the detail view; its highlight, guild
        // data and page-specific buttons are set before it is shown.
        if (tempList.Contains(btn))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            selectEffect_obj.SetActive(true);
            btn.GetComponent<Guild_OneSlot>().SetSelect(selectEffect_obj);
            guild_view.SetGuildViewInfo(nowGuildID, tempListData);
            guild_view.SetButtons(nowPage);
            guild_view.gameObject.SetActive(true);
        }
    }
    #endregion

    #region "EventFunc"

    /// <summary>
    /// 播放按鈕音效.
    /// </summary>
    private void PlayBtnSE(GameObject btn)
    {
        string _seType = string.Empty;
        // Close uses the close sound, the four tabs use the tab sound, and every other button uses
        // the common sound.
        if (btn == close_btn)
        {
            _seType = CONST.SE_Close;
        }
        else if (btn == allList_tabBtn || btn == createGuild_tabBtn || btn == searchGuild_tabBtn || btn == waitJoinList_tabBtn)
        {
            _seType = CONST.SE_Tab;
        }
        else
        {
            _seType = CONST.SE_Common;
        }
        if (_seType != string.Empty)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(_seType);
        }
    }

    /// <summary>
    /// 處理按鈕點擊事件.
    /// </summary>
    private void OnClick(GameObject btn)
    {
        // The sound plays before the click is handled, including for the close button.
        PlayBtnSE(btn);
        // 顯示說明
        if (btn == help_btn)
        {
            ShowHelp();
        }
        // 工會總表
        else if (btn == allList_tabBtn)
        {
            // Each tab sets its help page number first, then switches page; the full-list tab also
            // rebuilds from tempAllList without a new query.
            SetPageType(1);
            ChangePage(ENUM.PageType.GuildList);
            CreateALLGuildList();
        }
        // 創立工會
        else if (btn == createGuild_tabBtn)
        {
            SetPageType(2);
            ChangePage(ENUM.PageType.Create);
        }
        // 搜尋工會
        else if (btn == searchGuild_tabBtn)
        {
            SetPageType(3);
            ChangePage(ENUM.PageType.Search);
        }
        // 等待工會
        else if (btn == waitJoinList_tabBtn)
        {
            SetPageType(4);
            ChangePage(ENUM.PageType.Waiting);
        }
        // 設置工會Icon
        else if (btn == IconSelect_btn)
        {
            // Opens the icon picker popup.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SetGuildIcon, false);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SetGuildIcon);
        }
        // 創立工會
        else if (btn == create_btn)
        {
            // Spaces are stripped only for the empty check; CheckText and the server request get
            // the text as typed.
            string trim_input = create_input.text.Replace(" ", string.Empty);
            if (isCanCreate)
            {
                // 輸入值為空
                if (trim_input == string.Empty)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("040000009"), MessageType.Confirm);
                }
                // 符合限制的輸入
                else if (CheckText(create_input.text, max_textCount))
                {
                    // A server check runs before the confirmation dialog; creation itself is
                    // requested only after confirming.
                    MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Create_Check(create_input.text, createGuildIconID, OnSystem_Corps_Create_Check);
                }
            }
            else
            {
                // Below the level requirement the message shows the required level instead.
                int lv = game_settings_table_data.corps_level_create_init;
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000027", lv), MessageType.Confirm);
            }
        }
        // 查詢工會
        else if (btn == searchGuild_btn)
        {
            // Input made only of spaces counts as empty and shows a short toast.
            if (search_input.text.Replace(" ", string.Empty) != string.Empty)
            {
                // Hides the old selection and message and starts the spinner, which the query
                // callbacks hide again.
                selectEffect_obj.SetActive(false);
                listMsg_text.gameObject.SetActive(false);
                loading_obj.SetActive(true);
                loading_obj.transform.DOLocalRotate(new Vector3(0, 0, -360), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
                if(nowPage == ENUM.PageType.Search)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.NAME.ToString(), search_input.text, OnSystemCorpsQueryName);
                }
                else
                {
                    // On the waiting page the typed text is passed as userData, so the callback
                    // filters the application list by that name.
                    MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query(ENUM.SearchType.APPLICATION.ToString(), search_input.text, OnSystemCorpsQueryWaiting, false, search_input.text);
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("040000009"), 1f);
            }
        }
        // 關閉
        else if (btn == close_btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ALLGuildList);
        }
    }

    #endregion
}
