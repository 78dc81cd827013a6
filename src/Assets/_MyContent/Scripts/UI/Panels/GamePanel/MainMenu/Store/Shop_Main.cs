/*
 * Runs a tabbed shop panel with five tab objects, each mapped to a store type, and fills a paged
 * horizontal scroll with pooled item slots, six to a page. Opening goes SetInfo, then In. In
 * requests all five stores. The callback, OnGetShopInfos, runs AllTabsLocked before ChangeTab,
 * because the lock icons it sets on the tab objects later decide whether items are built. Update
 * polls the current store's refresh time once startCheckRefreshTime is set, and requests that
 * store again when the timer runs out. The refresh button either refreshes for free or asks for
 * confirmation, checked against the VIP refresh limit and the quartz balance.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using UnityEngine.UI.Extensions;

public class Shop_Main : GamePanel
{
    #region UI
    public RawImage characterRawImage;
    public RawImage background_RawImage;
    public GameObject shopItemLayoutObj;
    public GameObject shopItemObj;
    public ScrollSnap shopItemSnap;
    public ScrollRect shopItemScrollRect;

    public GameObject normalStoreTabObj;
    public Text normalStoreTabText;
    public GameObject honorGoldTabObj;
    public Text honorGoldTabText;
    public GameObject honorSilverStoreTabObj;
    public Text honorSilverStoreTabText;
    public GameObject guildStoreTabObj;
    public Text guildStoreTabText;
    public GameObject equipStoreTabObj;
    public Text equipStoreTabText;

    public GameObject leftArrowBtnObj;
    public GameObject rightArrowBtnObj;

    public GameObject storeMainCurrencyObj;
    public Image storeMainCurrencyImage;
    public Text storeMainCurrencyPlayerHaveAmountText;
    public Text storeMainCurrencyTipText;

    public GameObject nextRefreshTimeObj;
    public Text nextRefreshTimeTitleText;
    public Text nextRefreshTimeText;
    public GameObject refreshBtnObj;
    public Text refreshBtnText;
    #endregion
    #region private member
    /// <summary>
    /// Items per page: item indices 0, 6, 12 and so on each start a new layout object in
    /// CreateShopItemsAndSetInfo.
    /// </summary>
    private readonly int MAX_SHOP_ITEM_AMOUNT_IN_ONE_GROUP = 6;
    /// <summary>
    /// Pool tags. Spawning and despawning must use the same tag so objects go back to the pool they
    /// came from.
    /// </summary>
    private readonly string SHOP_ITEM_OBJ_TAG = "SHOP_ITEM_OBJ";
    private readonly string SHOP_ITEM_LAYOUT_OBJ_TAG = "SHOP_ITEM_LAYOUT_OBJ_TAG";
    //用來紀錄clone出來的物件用
    private List<GameObject> m_ShopItemObjList = new List<GameObject>();
    private List<GameObject> m_ShopItemLayOutObjList = new List<GameObject>();
    /// <summary>
    /// Filled once in InitShopTab; every tab-to-store lookup in this class goes through it, so a
    /// tab missing here throws KeyNotFoundException.
    /// </summary>
    private Dictionary<GameObject, ENUM.SHOP_STORE_TYPE> shopTabMapToTypeDic = new Dictionary<GameObject, ENUM.SHOP_STORE_TYPE>();
    private Dictionary<GameObject, List<GameObject>> shopItemsDic = new Dictionary<GameObject, List<GameObject>>();
    /// <summary>
    /// The order here (Normal, HonorGold, HonorSilver, Guild, Equip) is the index order that
    /// AllTabsLocked steps through cyclically.
    /// </summary>
    private List<GameObject> tabs = new List<GameObject>();
    /// <summary>
    /// Tab to open after the next successful shop info response; OnGetShopInfos puts it back to the
    /// normal store tab after each use.
    /// </summary>
    private GameObject defaultTabObj;
    private GameObject nowTabObj;
    /// <summary>
    /// Gates the per-frame polling in CheckRefreshShop. It is false while a request is pending and
    /// stays false if that request fails.
    /// </summary>
    private bool startCheckRefreshTime = false;
    private static UnityAction btr;
    /// <summary>
    /// Number of stores requested by In and number of tabs; AllTabsLocked uses it as both loop
    /// bound and modulus.
    /// </summary>
    private readonly static int SHOP_STORE_INFO_API_REPONSE_COUNT = 5;
    #endregion
    #region COLOR
    private readonly Color UNSELECTED_TEXT_COLOR = new Color(216f / 255f, 171f / 255f, 148f / 255f);
    private readonly Color SELECTED_TEXT_COLOR = new Color(250f / 255f, 248f / 255f, 217f / 255f);
    private readonly Color LOCK_TEXT_COLOR = new Color(162f / 255f, 161f / 255f, 161f / 255f);
    #endregion
    #region API
    /// <summary>
    /// Passed to the GetMaster_Data calls made here, and later handed to ResetMasterData in Out.
    /// </summary>
    List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    #endregion
    #region Unity call back
    /// <summary>
    /// InitShopTab must run before anything that looks up shopTabMapToTypeDic or iterates tabs.
    /// </summary>
    private void Awake()
    {
        InitShopTab();
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    private void Update()
    {
        CheckRefreshShop();
    }
    #endregion
    #region init
    /// <summary>
    /// 設定Tab和Type的Map
    /// </summary>
    private void InitShopTab()
    {
        // InitShopTab is called from both Awake and SetInfo. Without this guard, the second call
        // would throw on a duplicate Dictionary.Add and add each tab to tabs twice.
        if (shopTabMapToTypeDic.Count != 0) return;

        shopTabMapToTypeDic.Add(normalStoreTabObj, ENUM.SHOP_STORE_TYPE.Normal);
        shopTabMapToTypeDic.Add(honorGoldTabObj, ENUM.SHOP_STORE_TYPE.HonorGold);
        shopTabMapToTypeDic.Add(honorSilverStoreTabObj, ENUM.SHOP_STORE_TYPE.HonorSilver);
        shopTabMapToTypeDic.Add(guildStoreTabObj, ENUM.SHOP_STORE_TYPE.Guild);
        shopTabMapToTypeDic.Add(equipStoreTabObj, ENUM.SHOP_STORE_TYPE.Equip);

        tabs.Add(normalStoreTabObj);
        tabs.Add(honorGoldTabObj);
        tabs.Add(honorSilverStoreTabObj);
        tabs.Add(guildStoreTabObj);
        tabs.Add(equipStoreTabObj);
    }
    #endregion
    #region In & Out
    /// <summary>
    /// _data[0] must be a SHOP_STORE_TYPE; an empty array throws. The map is built first because
    /// SetDefaultTabObj searches it.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        InitShopTab();

        SetDefaultTabObj((ENUM.SHOP_STORE_TYPE)_data[0]);
    }

    public override void In()
    {
        // Loads item, discount and character master data before the slots are built;
        // ShopItem_OneSlot reads item and discount data itself with a null reset list.
        Dictionary<string, MasterClass.Item_Data> item_Datas = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, resetList);
        Dictionary<string, string> shop_Discount_Datas = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, string>>(ENUM.MasterData.shop_discount_data, resetList);
        Dictionary<string, MasterClass.Character_Data> character_Datas = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, resetList);

        Reset();

        string bgName = WeatherManager.Instance.GetBgNameByWeather("lobby_bg");
        AssetBundleManager.Instance.LoadBackground(bgName, background_RawImage, null);
        AssetBundleManager.Instance.LoadCharacter("142", characterRawImage, null);
        // Requests all five stores at once. No tab content is drawn here; that happens in
        // OnGetShopInfos once the response arrives.
        GetShopInfos(new int[] { 1, 2, 3, 4, 5 });
    }

    protected override void OnOut()
    {
        Reset();
    }

    /// <summary>
    /// Master data gathered in resetList is reset before the base class handles leaving.
    /// </summary>
    public override void Out(UnityAction action)
    {
        MasterDataManager.Instance.ResetMasterData(resetList);

        base.Out(action);
    }
    #endregion

    /// <summary>
    /// Stops polling, clears the character texture and returns every spawned item and page layout
    /// to its pool.
    /// </summary>
    private void Reset()
    {
        startCheckRefreshTime = false;
        characterRawImage.texture = null;

        ClearShopItemList();
        PoolManager.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
        PoolManager.Instance.DespawnList(SHOP_ITEM_LAYOUT_OBJ_TAG, m_ShopItemLayOutObjList);
    }

    private void ClearShopItemList()
    {
        PoolManager.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);

        //再把物件的資料全部清掉
        foreach (GameObject key in shopItemsDic.Keys)
        {
            List<GameObject> tempList = shopItemsDic[key];
            if (tempList != null)
                tempList.Clear();
        }
        // Replaces the dictionary after emptying each list it held.
        shopItemsDic = new Dictionary<GameObject, List<GameObject>>();
    }

    #region UI Action
    private void RegisterBtnEvent()
    {
        // Only the refresh button is wired here. AllTabsLocked assigns tab handlers after each
        // shop info response.
        EventListener.Get(refreshBtnObj).onClick = OnClickFunction;
        shopItemSnap.onPageChange += OnPageChange;
    }

    /// <summary>
    /// Hides the left arrow on the first page and the right arrow on the last one. For example,
    /// with MaxPage 3 the right arrow is hidden at page 2.
    /// </summary>
    private void OnPageChange(int page)
    {
        leftArrowBtnObj.SetActive(page != 0);
        rightArrowBtnObj.SetActive(page != shopItemSnap.MaxPage - 1);
    }

    private void SetUILocalizationLabel()
    {
        normalStoreTabText.text = Localization.GetString("001000009");
        honorGoldTabText.text = Localization.GetString("001000010");
        honorSilverStoreTabText.text = Localization.GetString("001000011");
        guildStoreTabText.text = Localization.GetString("001000041");
        equipStoreTabText.text = Localization.GetString("001000012");

        nextRefreshTimeTitleText.text = Localization.GetString("001000001");
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        // Tabs are recognised by their parent being named "Tabs"; this picks both the sound and
        // the branch below.
        string seName = clickedObj.transform.parent.name == "Tabs" ? CONST.SE_Tab : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(seName);

        if (clickedObj.transform.parent.name == "Tabs")
        {
            // Clicking the tab already shown does nothing.
            if (nowTabObj == clickedObj) return;

            ChangeTab(clickedObj);
        }
        else
        {
            if (clickedObj == refreshBtnObj)
            {
                // Refresh state of the store on the current tab.
                APIClass.Player_Shop_Info.Shop_Type currentShopStoreType = DataManager.Instance.GetPlayer_Shop_Infos()[shopTabMapToTypeDic[nowTabObj]];
                if (currentShopStoreType.refresh_free)
                {
                    // Free refresh is requested at once. On success, defaultTabObj is set to the
                    // current tab so that OnGetShopInfos reopens the same store instead of the
                    // normal one.
                    GameAPI.Instance.Player_Refresh_Shop((int)shopTabMapToTypeDic[nowTabObj], (isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            defaultTabObj = nowTabObj;
                            OnPageChange(0);
                            GetShopInfos(new int[] { (int)shopTabMapToTypeDic[nowTabObj] });
                        }
                    }, true, null);
                }
                else
                {
                    // Paid refresh: cost, quartz balance, refresh count and VIP limit are read
                    // once here, and the confirm closure uses those values.
                    MasterClass.Game_Settings_Table_Data game_Settings_Table_Datas = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);
                    Dictionary<string, MasterClass.Vip_Data> vip_Datas = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Vip_Data>>(ENUM.MasterData.vip_data, resetList);

                    int playerQuartzAmount = DataManager.Instance.GetPlayerTotalQuartz();
                    int cost = game_Settings_Table_Datas.shop_refresh_cost;

                    int playerVipLevel = GameAPI.Instance.GetPlayer_Me().user_data.vip_level;
                    int playerRefreshCount = currentShopStoreType.refresh_count;
                    // vip_data is keyed by the VIP level as a string; for example, level 3 reads
                    // entry "3".
                    int refreshCountMax = vip_Datas[playerVipLevel.ToString()].shop_refresh_count;

                    UnityAction doNothingBtn = () =>
                    {
                        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    };

                    // Confirm action. It checks the refresh limit first, then the quartz balance,
                    // and only then calls the API.
                    UnityAction refreshBtn = () =>
                    {
                        //判斷有無達最大刷新次數
                        if (playerRefreshCount >= refreshCountMax)
                        {
                            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.VIPTips, Localization.GetString("016000012"));
                            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.VIPTips);
                            return;
                        }

                        if (playerQuartzAmount < cost)
                        {
                            // Not enough quartz: shows a message of type GotoBuyQuartz instead of
                            // refreshing.
                            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                        }
                        else
                        {
                            GameAPI.Instance.Player_Refresh_Shop((int)shopTabMapToTypeDic[nowTabObj], (isSuccess, errorCode, userData) =>
                            {
                                if (isSuccess)
                                {
                                    defaultTabObj = nowTabObj;
                                    GetShopInfos(new int[] { (int)shopTabMapToTypeDic[nowTabObj] });
                                    // The confirmation popup is closed only when the refresh
                                    // succeeds.
                                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                                }
                            }, true, null);
                        }
                    };

                    UnityAction[] actions = new UnityAction[] { refreshBtn, doNothingBtn };
                    // cost is formatted into the localized confirmation text; the actions are
                    // passed as refreshBtn first, doNothingBtn second.
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), string.Format(Localization.GetString("001000056"), cost), actions);
                }
            }
        }
    }
    #endregion
    #region Other
    /// <summary>
    /// Polling stops until the response arrives, so an expired timer cannot fire another request
    /// every frame while one is pending.
    /// </summary>
    private void GetShopInfos(int[] shopType)
    {
        startCheckRefreshTime = false;
        DataManager.Instance.Player_Shop_Info(shopType, OnGetShopInfos);
    }

    /// <summary>
    /// On failure nothing changes and polling stays off. If every tab is locked, the panel goes
    /// back to the previous panel with the transition turned off.
    /// </summary>
    private void OnGetShopInfos(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            if (AllTabsLocked())
            {
                GamePanelManager.Instance.SetTransition(false);
                PanelManager.Instance.ShowPreviousPanel();
            }
            else
            {
                // Opens the chosen tab and runs base.In, then sets the default back to the normal
                // store for the next response.
                ChangeTab(defaultTabObj, true);
                defaultTabObj = normalStoreTabObj;
                startCheckRefreshTime = true;
            }
        }
    }

    /// <summary>
    /// Steps in order: tab sprites, currency bar, items, refresh UI, then scroll back to the start.
    /// needCallBaseIn is true only from OnGetShopInfos.
    /// </summary>
    private void ChangeTab(GameObject selectedTabObj, bool needCallBaseIn = false)
    {
        nowTabObj = selectedTabObj;

        ChangeTabImage(nowTabObj);
        SetCurrency(nowTabObj);
        CreateShopItemsAndSetInfo(nowTabObj);
        SetRefreshRelatedUI(nowTabObj);
        shopItemScrollRect.horizontalNormalizedPosition = 0;

        if (needCallBaseIn)
            base.In();
    }

    private void SetRefreshRelatedUI(GameObject _tabObj)
    {
        APIClass.Player_Shop_Info.Shop_Type _shopInfo = DataManager.Instance.GetPlayer_Shop_Infos()[shopTabMapToTypeDic[_tabObj]];

        refreshBtnText.text = (_shopInfo.refresh_free) ? Localization.GetString("016000020") : Localization.GetString("016000010");

        // A refresh_time of 0 hides the countdown; CheckRefreshShop skips that store for the same
        // reason.
        if (_shopInfo.refresh_time == 0)
        {
            if (nextRefreshTimeObj.activeSelf) nextRefreshTimeObj.SetActive(false);
        }
        else
        {
            if (!nextRefreshTimeObj.activeSelf) nextRefreshTimeObj.SetActive(true);
        }
    }

    /// <summary>
    /// Runs every frame from Update. When the timer runs out it requests the current store again.
    /// That request turns polling off, and its response opens defaultTabObj, which the previous
    /// response had set back to the normal store.
    /// </summary>
    private void CheckRefreshShop()
    {
        if (!startCheckRefreshTime)
            return;

        APIClass.Player_Shop_Info.Shop_Type _shopInfo = DataManager.Instance.GetPlayer_Shop_Infos()[shopTabMapToTypeDic[nowTabObj]];
        if (_shopInfo.refresh_time == 0)
            return;

        CLASS.TimeLeftInfo info = GameManager.Instance.CheckTimeLeft(_shopInfo.refresh_time, true);
        if (info.timeOut)
            GetShopInfos(new int[] { ((int)shopTabMapToTypeDic[nowTabObj]) });

        // The countdown text is also written on the frame the timer runs out.
        nextRefreshTimeText.text = info.displayString;
    }

    /// <summary>
    /// 更改tab圖
    /// </summary>
    /// <param name="_tabObj"></param>
    private void ChangeTabImage(GameObject _tabObj)
    {
        // The selected tab gets the on sprite and the selected text colour; all others get the off
        // sprite and the unselected colour.
        foreach (GameObject _tab in tabs)
        {
            _tab.GetComponent<Image>("Image").sprite = _tab == _tabObj ? SpriteManager.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME) : SpriteManager.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
            _tab.GetComponent<Text>("Text").color = _tab == _tabObj ? SELECTED_TEXT_COLOR : UNSELECTED_TEXT_COLOR;
        }
    }

    /// <summary>
    /// 設置貨幣
    /// </summary>
    /// <param name="_tabObj"></param>
    private void SetCurrency(GameObject _tabObj)
    {
        // The normal store shows no currency bar.
        if (shopTabMapToTypeDic[_tabObj] == ENUM.SHOP_STORE_TYPE.Normal)
        {
            //一般商店不用顯示貨幣
            storeMainCurrencyObj.SetActive(false);
            return;
        }

        storeMainCurrencyObj.SetActive(true);

        // ChangeTab sets nowTabObj before calling this, and RefreshCurrency passes nowTabObj, so
        // both refer to the same tab here.
        ENUM.Currency currentCurrency = CONST.shopStoreCurrencyMapDic[shopTabMapToTypeDic[nowTabObj]];
        storeMainCurrencyImage.sprite = SpriteManager.Instance.LoadSprite(CONST.currencySpriteMapDic[currentCurrency]);
        // The player's balance is read from user_data by the currency enum's name.
        storeMainCurrencyPlayerHaveAmountText.text = Utility.GetValue<int>(GameAPI.Instance.GetPlayer_Me().user_data, currentCurrency.ToString()).ToString();

        // The tip text puts the same tab-name strings used in SetUILocalizationLabel into one
        // shared localized message.
        if (_tabObj == honorGoldTabObj)
        {
            storeMainCurrencyTipText.text = Localization.GetString("001000054", Localization.GetString("001000010"));
        }
        else if (_tabObj == honorSilverStoreTabObj)
        {
            storeMainCurrencyTipText.text = Localization.GetString("001000054", Localization.GetString("001000011"));
        }
        else if (_tabObj == guildStoreTabObj)
        {
            storeMainCurrencyTipText.text = Localization.GetString("001000054", Localization.GetString("001000041"));
        }
        else if (_tabObj == equipStoreTabObj)
        {
            storeMainCurrencyTipText.text = Localization.GetString("001000054", Localization.GetString("001000012"));
        }
    }

    /// <summary>
    /// 刷新顯示貨幣
    /// </summary>
    public void RefreshCurrency()
    {
        SetCurrency(nowTabObj);
    }

    /// <summary>
    /// 重整滑動區塊
    /// </summary>
    private void ResetScrollView()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(shopItemScrollRect.GetComponent<RectTransform>());
    }

    /// <summary>
    /// If no tab matches, defaultTabObj is left as it was; AllTabsLocked falls back to the normal
    /// store if it is null.
    /// </summary>
    private void SetDefaultTabObj(ENUM.SHOP_STORE_TYPE defaultShopStoreType)
    {
        foreach (GameObject tab in tabs)
        {
            if (shopTabMapToTypeDic[tab] == defaultShopStoreType)
            {
                defaultTabObj = tab;
                break;
            }
        }
    }

    /// <summary>
    /// Hides each lock icon, recentres the tab text and sets the unselected colour and a fixed tab
    /// sprite.
    /// </summary>
    private void UnlockAllTabs()
    {
        foreach (GameObject tab in tabs)
        {
            tab.transform.Find("Lock_Image").gameObject.SetActive(false);
            tab.transform.Find("Text").gameObject.transform.localPosition = Vector3.zero;

            tab.GetComponent<Text>("Text").color = UNSELECTED_TEXT_COLOR;

            tab.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite("common_button_tab2");
        }
    }

    /// <summary>
    /// Besides returning a result, this sets each tab's lock icon, colour and click handler, and
    /// picks defaultTabObj. Lock reasons are checked in order: no products in either item_list or
    /// event_item_list, player level below open_lv, then the guild tab while the guild name fails
    /// StringCheck.
    /// </summary>
    private bool AllTabsLocked()
    {
        int playerLevel = GameAPI.Instance.GetPlayer_Me().user_data.level;
        int tabsNum = 0;
        int defaultTabIndex = 0;
        int unlockTabAmount = 0;
        string lockString = string.Empty;

        if (defaultTabObj == null)
        {
            defaultTabObj = normalStoreTabObj;
        }

        foreach (GameObject tab in tabs)
        {
            ENUM.SHOP_STORE_TYPE shopStoreType = shopTabMapToTypeDic[tab];
            APIClass.Player_Shop_Info.Shop_Type playerShopStoreProductInfo = DataManager.Instance.GetPlayer_Shop_Infos()[shopStoreType];

            bool storeUnlocked = false;

            if (tab == defaultTabObj)
            {
                defaultTabIndex = tabsNum;
            }

            //有的話表示有上架商品
            if ((playerShopStoreProductInfo.item_list == null || playerShopStoreProductInfo.item_list.Length == 0)
                && (playerShopStoreProductInfo.event_item_list == null || playerShopStoreProductInfo.event_item_list.Length == 0))
            {
                lockString = Localization.GetString("810000004");
            }
            //等級有無達解鎖等級
            else if (playerLevel < playerShopStoreProductInfo.open_lv)
            {
                lockString = Localization.GetString("015000050", playerShopStoreProductInfo.open_lv);
            }
            else if (tab == guildStoreTabObj && !Utility.StringCheck(GameAPI.Instance.GetPlayer_User_Info().userinfo_data.guild_name))
            {
                lockString = Localization.GetString("001000079");
            }
            else
            {
                storeUnlocked = true;
            }

            tab.GetComponent<Text>("Text").color = storeUnlocked ? UNSELECTED_TEXT_COLOR : LOCK_TEXT_COLOR;
            tab.transform.Find("Lock_Image").gameObject.SetActive(!storeUnlocked);

            if (storeUnlocked)
            {
                EventListener.Get(tab).onClick = OnClickFunction;
            }
            else
            {
                // Copied into a per-iteration local because lockString is declared outside the
                // loop. A lambda capturing lockString itself would show the last tab's message on
                // every locked tab.
                string tabLockString = lockString;
                EventListener.Get(tab).onClick = (go) =>
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), tabLockString, MessageType.Confirm);
                };
            }

            tabsNum++;
        }

        // Starting at the default tab, steps forward past locked tabs; unlockTabAmount counts the
        // locked tabs stepped over. For example, if default index 3 (Guild) is locked and 4
        // (Equip) is open, it stops at 4 after one step.
        while (unlockTabAmount < SHOP_STORE_INFO_API_REPONSE_COUNT)
        {
            if (TabIsLock(tabs[defaultTabIndex]))
            {
                // Wraps around: index 4 plus one becomes 0.
                defaultTabIndex = ((defaultTabIndex + 1) % SHOP_STORE_INFO_API_REPONSE_COUNT);
                unlockTabAmount++;
            }
            else break;
        }
        defaultTabObj = tabs[defaultTabIndex];
        // True only when all five tabs were stepped over; defaultTabObj has then wrapped back to
        // the starting tab.
        return (unlockTabAmount >= SHOP_STORE_INFO_API_REPONSE_COUNT);
    }

    /// <summary>
    /// For a locked tab it returns before despawning, so the items already shown stay on screen.
    /// </summary>
    private void CreateShopItemsAndSetInfo(GameObject tabObj)
    {
        if (TabIsLock(tabObj)) return;

        PoolManager.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
        PoolManager.Instance.DespawnList(SHOP_ITEM_LAYOUT_OBJ_TAG, m_ShopItemLayOutObjList);

        ENUM.SHOP_STORE_TYPE shopStoreType = shopTabMapToTypeDic[tabObj];

        APIClass.Player_Shop_Info.Shop_Type playerShopStoreProductInfo = DataManager.Instance.GetPlayer_Shop_Infos()[shopStoreType];

        // Also saves today's date for this store, so NEW shows only on the first build of the day.
        bool showNewText = ShopItemShouldShowNew(shopStoreType);

        if (playerShopStoreProductInfo.item_list != null && playerShopStoreProductInfo.item_list.Length > 0)
        {
            GameObject newLayout = null;
            for (int i = 0; i < playerShopStoreProductInfo.item_list.Length; i++)
            {
                // Starts a new page at items 0, 6 and 12; for example, 14 items make three layouts
                // holding 6, 6 and 2.
                if (i % MAX_SHOP_ITEM_AMOUNT_IN_ONE_GROUP == 0)
                {
                    newLayout = PoolManager.Instance.SpawnInList(SHOP_ITEM_LAYOUT_OBJ_TAG, shopItemLayoutObj, m_ShopItemLayOutObjList);
                    // Each layout becomes a sibling of the template layout under the same parent.
                    newLayout.transform.SetParent(shopItemLayoutObj.transform.parent);
                    newLayout.SetActive(true);
                }

                GameObject newObj = PoolManager.Instance.SpawnInList(SHOP_ITEM_OBJ_TAG, shopItemObj, m_ShopItemObjList);
                newObj.transform.SetParent(newLayout.transform);
                newObj.transform.Find("NEW_Text").gameObject.SetActive(showNewText);
                // Only item_list is drawn, always with isEventItem false; event_item_list only
                // counts toward the lock check.
                newObj.GetComponent<ShopItem_OneSlot>().SetInfo(playerShopStoreProductInfo.item_list[i], false, i, shopStoreType);
                newObj.SetActive(true);
            }
        }
    }
    /// <summary>
    /// 是否該顯示NEW_Text
    /// </summary>
    /// <param name="shopStoreType"></param>
    private bool ShopItemShouldShowNew(ENUM.SHOP_STORE_TYPE shopStoreType)
    {
        bool showNewText = false;
        // One key per player uid and store type.
        string key = CONST.Player_Perfs_Key_Shop_Store_Type + CONST.Player_Uid + "_" + shopStoreType.ToString();
        if (ObscuredPrefs.HasKey(key))
        {
            int checkedDay = ObscuredPrefs.GetInt(key);
            // Compares only the day of the month. A value saved on the 5th also matches the 5th of
            // the next month, so NEW would not show then.
            if (checkedDay == DateTime.Now.Day)
            {
                showNewText = false;
            }
            else
            {
                showNewText = true;
                ObscuredPrefs.SetInt(key, DateTime.Now.Day);
            }
        }
        else
        {
            showNewText = true;
            ObscuredPrefs.SetInt(key, DateTime.Now.Day);
        }

        return showNewText;
    }

    /// <summary>
    /// Lock state is read from the Lock_Image visibility, so it is only meaningful after
    /// AllTabsLocked has run.
    /// </summary>
    private bool TabIsLock(GameObject tabObj)
    {
        return tabObj.transform.Find("Lock_Image").gameObject.activeSelf;
    }
    #endregion
}
