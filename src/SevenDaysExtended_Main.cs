/*
 * Drives a seven-day event panel. In fetches the activity data and loads the background. OnIn then
 * builds, from nested dictionaries, the day tabs, the type tabs, one mission slot per mission, and
 * the stage reward boxes with their progress bar. Two keys, m_CurrentTab (the day) and
 * m_CurrentTypeTab (the type within that day), select which missions are shown. A day click clears
 * the type key, and RefreshTypeTab always ends by rebuilding the missions. OnOut unregisters
 * currency events and despawns every pooled object, Out releases master data, and Update redraws
 * both countdowns each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using CLASS;
using ENUM;
using APIClass;
using MasterClass;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SevenDaysExtended_Main : GamePanel
{
    public Text titleText;
    public Text boardTitleText;
    public Text quartzText;
    public Text goldText;
    public Text eventTimeLeftText;
    public Text receiveTimeLeftText;
    public Text receiveTimeLeftTitleText;
    public Text eventTimeLeftTitleText;
    public RawImage bgRawImage;
    public RawImage charRawImage;
    public RawImage charNameRawImage;
    public Image rarityImage;
    public Image barImage;
    public GameObject dayTabObj;
    public GameObject rewardBoxObj;
    public GameObject missionObj;
    public GameObject talkObj;
    public GameObject quartzBtn;
    public GameObject goldBtn;
    public GameObject helpBtn;
    public GameObject backBtn;
    /// <summary>
    /// Fixed set of type tab objects reused for every day; RefreshTypeTab fills them by index, so
    /// the array must hold at least as many elements as the largest type_list of any day.
    /// </summary>
    public GameObject[] typeTabObjs;

    /// <summary>
    /// Text colours shared by the day tabs and the type tabs; each channel is a byte value scaled
    /// to 0..1, e.g. 216/255 ≈ 0.847.
    /// </summary>
    private readonly Color UNSELECTED_TEXT_COLOR = new Color(216f / 255f, 171f / 255f, 148f / 255f);
    private readonly Color SELECTED_TEXT_COLOR = new Color(250f / 255f, 248f / 255f, 217f / 255f);
    /// <summary>
    /// Pooled instances are tracked in these lists so OnOut and CreateMission can despawn them
    /// under the matching pool key.
    /// </summary>
    private List<GameObject> m_DayTabObjList = new List<GameObject>();
    private List<GameObject> m_RewardBoxObjList = new List<GameObject>();
    private List<GameObject> m_MissionObjList = new List<GameObject>();
    /// <summary>
    /// Filled by GetMaster_Data in In and handed back to ResetMasterData in Out.
    /// </summary>
    private List<MasterData> resetList = new List<MasterData>();

    /// <summary>
    /// Key into activity_reward_list; while empty, CreateDayTabs takes the first key it enumerates.
    /// </summary>
    private string m_CurrentTab;
    /// <summary>
    /// Key into the current day's type_list; when empty, RefreshTypeTab takes the first type, and
    /// OnClickDayTab clears it for that reason.
    /// </summary>
    private string m_CurrentTypeTab;
    /// <summary>
    /// Pool keys are this prefix plus a suffix, e.g. "SevenDaysExtended_Main_MissionObj".
    /// </summary>
    private const string OBJ_NAME = "SevenDaysExtended_Main_";
    private const string DAY_TAB_NAME = "DayTabObj";
    private const string REWARD_BOX_NAME = "RewardBoxObj";
    private const string MISSION_OBJ_NAME = "MissionObj";
    /// <summary>
    /// Type tab key that switches RefreshMission and OnClickMission to purchase handling.
    /// </summary>
    private const string IAP = "041000181";

    /// <summary>
    /// Set in In; CheckTimeLeft checks it for null because Update can run before In has fetched it.
    /// </summary>
    private Event_Get_Activity_Sevenday_Part2_List m_ActivityList;
    private Dictionary<string, Rule_Description_Setting_Data> rule_description_setting;
    /// <summary>
    /// Matched against receiving_status ints: 1 drives red points and the claim request.
    /// RefreshDayTab compares with the literal 1 and RefreshRewardProgress with the literal 3.
    /// </summary>
    private enum ButtonReceiveStatus
    {
        Unreceived = 1,
        Other = 2,
        Received = 3
    }
    /// <summary>
    /// Cleared on every In and set once the InitIAPInfo callback runs, so later visits to the IAP
    /// tab during this entry skip the init.
    /// </summary>
    private bool m_InitIOS;
    /// <summary>
    /// Talk bubble tween, replaced on each character click.
    /// </summary>
    private Sequence m_Sequence;

    /// <summary>
    /// Button listeners are set once for the object's lifetime, unlike the currency events, which
    /// are paired with In and OnOut.
    /// </summary>
    private void Start()
    {
        RegisterButton();
    }

    /// <summary>
    /// Countdowns are recomputed every frame.
    /// </summary>
    private void Update()
    {
        CheckTimeLeft();
    }

    /// <summary>
    /// Order matters here. The data is fetched before the background load, which reads img_url from
    /// it, and base.In runs last, so the activity list and rule settings are ready for whatever it
    /// triggers.
    /// </summary>
    public override void In()
    {
        //Init.
        foreach (GameObject typeTabObj in typeTabObjs)
            typeTabObj.SetActive(false);
        // Forces IAP info to be initialised again on each entry.
        m_InitIOS = false;

        //Get data.
        m_ActivityList = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Sevenday_Part2_List();

        //Register.
        RegisterCurrencyRefresh();

        //Load stuff.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(m_ActivityList.img_url, bgRawImage);
        LanguageCheck();
        // Read by the help button to choose between the Tutorials and Information popups.
        rule_description_setting = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Rule_Description_Setting_Data>>(MasterData.rule_description_setting_data, resetList);
        base.In();
    }

    protected override void OnIn()
    {
        // Builds the panel content only after base.In, from the data fetched in In.
        RefreshMainPanel();
    }

    /// <summary>
    /// Undoes what In and OnIn set up: event handlers, the three pooled lists and the loaded
    /// images.
    /// </summary>
    protected override void OnOut()
    {
        //Unregister.
        UnregisterCurrencyRefresh();
        //Destroy.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME + DAY_TAB_NAME, m_DayTabObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME + REWARD_BOX_NAME, m_RewardBoxObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME + MISSION_OBJ_NAME, m_MissionObjList);

        //Clear.
        charNameRawImage.texture = null;
        charRawImage.texture = null;
        rarityImage.sprite = null;
        bgRawImage.texture = null;
    }

    /// <summary>
    /// Releases the master data loaded into resetList before handing the exit action to the base
    /// class.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    private void LanguageCheck()
    {
        eventTimeLeftTitleText.text = Localization.GetString("041000176");
        receiveTimeLeftTitleText.text = Localization.GetString("041000177");
    }

    #region Register Button
    /// <summary>
    /// Every type tab shares OnClickTypeTab. The other five objects share OnClick, which tells them
    /// apart by reference.
    /// </summary>
    private void RegisterButton()
    {
        foreach (GameObject typeTabObj in typeTabObjs)
            EventListener.Get(typeTabObj).onClick = OnClickTypeTab;
        EventListener.Get(backBtn).onClick = OnClick;
        EventListener.Get(helpBtn).onClick = OnClick;
        EventListener.Get(goldBtn).onClick = OnClick;
        EventListener.Get(quartzBtn).onClick = OnClick;
        EventListener.Get(charRawImage.gameObject).onClick = OnClick;
    }
    #endregion

    #region Register Currency
    private void RegisterCurrencyRefresh()
    {
        // Added in In and removed in OnOut; without the removal, each visit would add another pair
        // of handlers.
        MonoBehaviourSingleton<GameManager>.Instance.onQuartzRefresh += RefreshQuartz;
        MonoBehaviourSingleton<GameManager>.Instance.onGoldRefresh += RefreshGold;
    }

    private void UnregisterCurrencyRefresh()
    {
        MonoBehaviourSingleton<GameManager>.Instance.onQuartzRefresh -= RefreshQuartz;
        MonoBehaviourSingleton<GameManager>.Instance.onGoldRefresh -= RefreshGold;
    }

    private void RefreshQuartz()
    {
        // The events can fire while the panel is not shown, so text updates are skipped then.
        if (!IsIn)
            return;
        // Quartz comes from DataManager's total, while gold is read from the API's player data.
        int quartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
        quartzText.text = quartz.ToString();
    }

    private void RefreshGold()
    {
        if (!IsIn)
            return;
        int gold = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold;
        goldText.text = gold.ToString();
    }
    #endregion

    #region Refresh
    /// <summary>
    /// CreateDayTabs comes last because it also builds the type tabs, missions and reward boxes.
    /// </summary>
    private void RefreshMainPanel()
    {
        titleText.text = Localization.GetString(m_ActivityList.banner_title);
        RefreshGold();
        RefreshQuartz();
        LoadCharacter();
        CreateDayTabs();
    }

    //refresh middle part.
    private void Refresh()
    {
        // Redraws tab visuals and reward progress from current data without recreating day tabs or
        // reward boxes; RefreshTypeTab still rebuilds the mission slots.
        RefreshDayTab();
        RefreshTypeTab();
        RefreshRewardProgress();
    }
    private void LoadCharacter()
    {
        // The same id is used for the character image, its name image and the rarity sprite.
        string characterId = "151";
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(characterId, charRawImage);
        // Native size is applied in the load callback, so it uses the loaded texture's dimensions.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(characterId, charNameRawImage, () => charNameRawImage.SetNativeSize());
        rarityImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(characterId);
    }

    /// <summary>
    /// Maps the nth type key of the current day onto typeTabObjs[n]. It sets label, sprite, colour,
    /// and a red point when any mission of that type has Unreceived status. Example: a day with 2
    /// types and 4 tab objects fills and shows objects 0 and 1 and hides 2 and 3.
    /// </summary>
    private void RefreshTypeTab()
    {
        int index = 0;
        Activity_Reward_List typeList = m_ActivityList.activity_reward_list[m_CurrentTab];
        foreach (string typeTabName in typeList.type_list.Keys)
        {
            if (string.IsNullOrEmpty(m_CurrentTypeTab))
                m_CurrentTypeTab = typeTabName;

            //Check redpoint.
            bool redPoint = false;
            foreach (string missionName in typeList.type_list[typeTabName].Keys)
            {
                if (typeList.type_list[typeTabName][missionName].receiving_status == (int)ButtonReceiveStatus.Unreceived)
                {
                    redPoint = true;
                    break;
                }
            }

            // Each tab object is renamed to its type key so OnClickTypeTab can read the key back
            // from the name.
            GameObject typeTabObj = typeTabObjs[index];
            typeTabObj.name = typeTabName;
            Utility.GetGameObject(typeTabObj, "RedPoint_Image").SetActive(redPoint);
            Utility.GetComponent<Text>(typeTabObj, "Text").text = Localization.GetString(typeTabName);
            bool isTabSelected = typeTabName.Equals(m_CurrentTypeTab);
            string spriteName = isTabSelected ? CONST.TAB_V_ON_SPRITE_NAME : CONST.TAB_V_OFF_SPRITE_NAME;
            Utility.GetComponent<Image>(typeTabObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
            Color color = isTabSelected ? SELECTED_TEXT_COLOR : UNSELECTED_TEXT_COLOR;
            Utility.GetComponent<Text>(typeTabObj, "Text").color = color;
            typeTabObj.SetActive(true);

            ++index;
        }

        //Set disable.
        for (int i = 0; i < typeTabObjs.Length; ++i)
            typeTabObjs[i].SetActive(i < typeList.type_list.Count);

        // Mission slots are rebuilt for whichever type is now current.
        RefreshMission();
    }

    /// <summary>
    /// A click on the tab that is already selected does nothing; otherwise the clicked tab's name
    /// becomes the current type and the type tabs and missions are redrawn.
    /// </summary>
    private void OnClickTypeTab(GameObject obj)
    {
        foreach (GameObject typeTabObj in typeTabObjs)
        {
            if (obj == typeTabObj)
            {
                string newTypeTab = typeTabObj.name;
                if (m_CurrentTypeTab.Equals(newTypeTab))
                    return;

                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                m_CurrentTypeTab = newTypeTab;
                RefreshTypeTab();
            }
        }
    }

    /// <summary>
    /// Mission slots are created at once unless all three hold: the current type is IAP, IAP info
    /// is not yet initialised, and at least one mission has type IAP. Only then is creation
    /// deferred to the InitIAPInfo callback.
    /// </summary>
    private void RefreshMission()
    {
        //Check if recreate is needed.
        if (!m_CurrentTypeTab.Equals(IAP) || m_InitIOS)
        {
            CreateMission();
            return;
        }

        //Check if have any iap.
        bool haveIAP = false;
        Dictionary<string, Activity_Reward_List.Type_List> missionList = m_ActivityList.activity_reward_list[m_CurrentTab].type_list[m_CurrentTypeTab];
        foreach (string missionName in missionList.Keys)
        {
            if (missionList[missionName].type == (int)RewardType.IAP)
            {
                haveIAP = true;
                break;
            }
        }

        if (!haveIAP)
        {
            CreateMission();
            return;
        }

        // Slots for this tab appear only when this callback runs, and the flag set here skips the
        // init on later visits.
        MonoBehaviourSingleton<GameManager>.Instance.InitIAPInfo(m_ActivityList.product_id_list, () =>{
            m_InitIOS = true;
            CreateMission();
        });
    }

    /// <summary>
    /// Despawns the previous slots, then spawns one pooled slot per mission of the current day and
    /// type. Each slot's confirm object is wired to OnClickMission.
    /// </summary>
    private void CreateMission()
    {
        //Spawn lists.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME + MISSION_OBJ_NAME, m_MissionObjList);

        Dictionary<string, Activity_Reward_List.Type_List> missionList = m_ActivityList.activity_reward_list[m_CurrentTab].type_list[m_CurrentTypeTab];
        foreach (string missionName in missionList.Keys)
        {
            GameObject missionObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME + MISSION_OBJ_NAME, this.missionObj, m_MissionObjList);
            SevenDaysExtended_OneSlot oneSlot = missionObj.GetComponent<SevenDaysExtended_OneSlot>();
            oneSlot.SetInfo(m_CurrentTab, m_CurrentTypeTab, missionName);
            EventListener.Get(oneSlot.confirmObj).onClick = OnClickMission;
            missionObj.SetActive(true);
        }
    }

    /// <summary>
    /// Finds the slot whose confirm object was clicked and acts on its receiving status. Unreceived
    /// claims the reward through the API. Other is handled as below, and Received has no case, so
    /// nothing happens.
    /// </summary>
    private void OnClickMission(GameObject obj)
    {
        foreach (GameObject missionObj in m_MissionObjList)
        {
            SevenDaysExtended_OneSlot oneSlot = missionObj.GetComponent<SevenDaysExtended_OneSlot>();

            if (oneSlot.confirmObj == obj)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                Activity_Reward_List.Type_List typeTable = oneSlot.TypeList;

                switch ((ButtonReceiveStatus)typeTable.receiving_status)
                {
                    case ButtonReceiveStatus.Unreceived:
                        MonoBehaviourSingleton<GameAPI>.Instance.Event_Activity_Sevenday_Part2_Receive(oneSlot.Activity, (isSuccess, errorCode, userData) =>{
                            // On success, the slot redraws and the rewards shown come from the
                            // latest receive response, not from the slot's own reward list.
                            if (isSuccess)
                            {
                                oneSlot.Refresh();

                                Event_Activity_Sevenday_Part2_Receive.Receive_List[] receivedList =
                                    MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Activity_Sevenday_Part2_Receive().receive_list;
                                ShowReward(receivedList);
                            }
                        });
                        break;
                    case ButtonReceiveStatus.Other:
                    // Once the event end time has passed, only a toast is shown; the claim is
                    // Unreceived-only, so claiming still works after that point.
                    CLASS.TimeLeftInfo tLeftEvent = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Sevenday_Part2_List().activity_end_at, true);
                    if (tLeftEvent.timeOut )
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("3107"));
                        return;
                    }
                        //If is iap, special handling.
                        if (m_CurrentTypeTab.Equals(IAP))
                        {
                            switch ((RewardType)typeTable.type)
                            {
                                case RewardType.Quartz:
                                    //Check if quartz is enough.
                                    int quartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
                                    // finish_values serves as the quartz price. Example: 300
                                    // quartz against a price of 500 opens the go-to-buy-quartz
                                    // message instead of the request.
                                    int remainQuartz = typeTable.finish_values;
                                    if (quartz >= remainQuartz)
                                    {

                                        MonoBehaviourSingleton<GameAPI>.Instance.Event_Activity_Sevenday_Part2_Receive(oneSlot.Activity, (isSuccess, errorCode, userData) => {
                                            if (!isSuccess)
                                                return;
                                            // Progress is advanced locally, with no refetch, and
                                            // the boxes are redrawn before the slot.
                                            AddProgressStatus();
                                            RefreshRewardProgress();
                                            oneSlot.Refresh();

                                            Event_Activity_Sevenday_Part2_Receive.Receive_List[] receivedList =
                                                MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Activity_Sevenday_Part2_Receive().receive_list;
                                            ShowReward(receivedList);
                                        });
                                    }
                                    else
                                    {
                                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                                    }
                                    break;
                                case RewardType.IAP:
                                    string activityId = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Sevenday_Part2_List().activity_id.ToString();
                                    string activityType = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Sevenday_Part2_List().activity_type.ToString();
                                    // After a purchase, the rewards shown are built from the
                                    // slot's own reward_list, because there is no receive response
                                    // in this path.
                                    MonoBehaviourSingleton<GameManager>.Instance.Purchase(3, activityId, activityType, typeTable.id, typeTable.product_id, () =>{
                                        AddProgressStatus();
                                        RefreshRewardProgress();
                                        oneSlot.Refresh();

                                        //Create item data stuff.
                                        ItemInfo[] itemDatas = new ItemInfo[typeTable.reward_list.Length];
                                        for (int i = 0; i < typeTable.reward_list.Length; ++i)
                                        {
                                            Reward_List reward = typeTable.reward_list[i];
                                            itemDatas[i] = new ItemInfo(reward.reward_id, (ItemOneSlotType)reward.reward_type, reward.quantity, reward.reward_lv);
                                        }
                                        //Show reward.
                                        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemDatas);
                                    });
                                    break;
                                default:
                                    // Mission types other than Quartz and IAP on the IAP tab
                                    // navigate like the other tabs.
                                    MonoBehaviourSingleton<GameManager>.Instance.MoveByTypeAndValue(typeTable.movetype, typeTable.movevalue);
                                    break;
                            }

                        }
                        else
                            MonoBehaviourSingleton<GameManager>.Instance.MoveByTypeAndValue(typeTable.movetype, typeTable.movevalue);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// A zero timestamp leaves its countdown text unchanged; the two countdowns are checked
    /// independently.
    /// </summary>
    private void CheckTimeLeft()
    {
        if (m_ActivityList != null)
        {
            if (m_ActivityList.activity_end_at != 0)
            {
                TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(m_ActivityList.activity_end_at, true);
                eventTimeLeftText.text = timeLeftInfo.displayString;
            }

            if (m_ActivityList.activity_receiving_end_at != 0)
            {
                TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(m_ActivityList.activity_receiving_end_at, true);
                receiveTimeLeftText.text = timeLeftInfo.displayString;
            }
        }
    }

    /// <summary>
    /// Adds one to now_values of every stage reward entry, matching one more completed purchase.
    /// Example: stages needing 1, 3 and 5 with now at 2 all move to 3, so the second stage reaches
    /// its goal.
    /// </summary>
    private void AddProgressStatus()
    {
        Dictionary<string, Stage_Reward> stageRewardList = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Sevenday_Part2_List().stage_reward;

        foreach (string stageKey in stageRewardList.Keys)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Sevenday_Part2_List().stage_reward[stageKey].now_values++;
        }
    }

    /// <summary>
    /// Converts the server's receive entries one-to-one into ItemInfo and shows them in a single
    /// obtain popup.
    /// </summary>
    private void ShowReward(Event_Activity_Sevenday_Part2_Receive.Receive_List[] receivedList)
    {
        ItemInfo[] itemDatas = new ItemInfo[receivedList.Length];
        for (int i = 0; i < receivedList.Length; ++i)
        {
            Event_Activity_Sevenday_Part2_Receive.Receive_List reward = receivedList[i];
            itemDatas[i] = new ItemInfo(reward.reward_id, (ItemOneSlotType)reward.reward_type, reward.quantity, reward.reward_lv);
        }

        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemDatas);
    }
    #endregion

    #region Create Day Tabs
    /// <summary>
    /// Spawns one pooled tab per day key, named by that key, with a lock image that follows the
    /// day's onlock flag. It then draws tab states, type tabs, the board title and the reward
    /// boxes.
    /// </summary>
    private void CreateDayTabs()
    {
        foreach (string tabName in m_ActivityList.activity_reward_list.Keys)
        {
            if (string.IsNullOrEmpty(m_CurrentTab))
                m_CurrentTab = tabName;
            GameObject dayTabObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME + DAY_TAB_NAME, this.dayTabObj, m_DayTabObjList);
            // The day key is passed as the argument of the localized label format.
            Utility.GetComponent<Text>(dayTabObj, "Text").text = Localization.GetString("041000011", tabName);
            dayTabObj.name = tabName;
            Utility.GetGameObject(dayTabObj, "Lock_Image").SetActive(m_ActivityList.activity_reward_list[tabName].onlock);
            EventListenerScroll.Get(dayTabObj).onClick = OnClickDayTab;
            dayTabObj.SetActive(true);
        }

        RefreshDayTab();
        RefreshTypeTab();
        ChangeBoardTitleText();
        CreateRewardBoxes();
    }

    /// <summary>
    /// Sets each day tab's sprite and colour by comparing its name with m_CurrentTab. A red point
    /// shows when any mission in any type of that day has status 1; the search leaves both loops at
    /// the first hit.
    /// </summary>
    private void RefreshDayTab()
    {
        foreach (GameObject tabObj in m_DayTabObjList)
        {
            string tabName = tabObj.name;
            //TABS.
            bool curTab = tabName.Equals(m_CurrentTab);
            Image image = Utility.GetComponent<Image>(tabObj, "Image");
            string dayTabSpriteName = curTab ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME;
            image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(dayTabSpriteName);
            Text text = Utility.GetComponent<Text>(tabObj, "Text");
            Color textColor = curTab ? SELECTED_TEXT_COLOR : UNSELECTED_TEXT_COLOR;
            text.color = textColor;

            //RedPoint check.
            bool redPoint = false;
            Activity_Reward_List typeList = m_ActivityList.activity_reward_list[tabName];
            foreach (string missionListType in typeList.type_list.Keys)
            {
                foreach (string missionName in typeList.type_list[missionListType].Keys)
                {
                    if (typeList.type_list[missionListType][missionName].receiving_status == 1)
                    {
                        redPoint = true;
                        break;
                    }
                }

                if (redPoint)
                    break;
            }
            Utility.GetGameObject(tabObj, "RedPoint_Image").SetActive(redPoint);
        }
    }

    /// <summary>
    /// Locked days and the current day are ignored. Other days clear the type key, so
    /// RefreshTypeTab selects the new day's first type. Reward boxes are not rebuilt here because
    /// stage rewards are not per day.
    /// </summary>
    private void OnClickDayTab(GameObject obj)
    {
        foreach (GameObject tabObj in m_DayTabObjList)
        {

            if (obj == tabObj)
            {
                string newTab = tabObj.name;


                //Check status.
                if (m_ActivityList.activity_reward_list[newTab].onlock || m_CurrentTab.Equals(newTab))
                    return;

                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                m_CurrentTab = newTab;
                m_CurrentTypeTab = String.Empty;
                RefreshDayTab();
                RefreshTypeTab();
                ChangeBoardTitleText();
                break;
            }
        }
    }

    /// <summary>
    /// Day keys "1" to "7" map to their board title codes; any other key leaves the code empty
    /// before lookup.
    /// </summary>
    private void ChangeBoardTitleText()
    {
        string titleTextCode = string.Empty;

        switch (m_CurrentTab)
        {
            case "1":
                titleTextCode = "041000189";
                break;
            case "2":
                titleTextCode = "041000190";
                break;
            case "3":
                titleTextCode = "041000191";
                break;
            case "4":
                titleTextCode = "041000192";
                break;
            case "5":
                titleTextCode = "041000193";
                break;
            case "6":
                titleTextCode = "041000194";
                break;
            case "7":
                titleTextCode = "041000195";
                break;
        }

        this.boardTitleText.text = Localization.GetString(titleTextCode);
    }
    #endregion

    #region Create Reward Boxes
    /// <summary>
    /// One pooled box per stage_reward key; the object name keeps the key for RefreshRewardProgress
    /// and OnClickRewardBox.
    /// </summary>
    private void CreateRewardBoxes()
    {
        foreach (string rewardBoxId in m_ActivityList.stage_reward.Keys)
        {
            GameObject rewardBoxObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME + REWARD_BOX_NAME, this.rewardBoxObj, m_RewardBoxObjList);
            rewardBoxObj.name = rewardBoxId;
            EventListener.Get(rewardBoxObj).onClick = OnClickRewardBox;
            rewardBoxObj.SetActive(true);
        }

        RefreshRewardProgress();
    }

    /// <summary>
    /// Status 3 shows the "over" sprite. Otherwise, a stage whose now_values reaches finish_values
    /// shows the "on" sprite, a red point and a yellow count, and an unfinished stage shows "off".
    /// Example: now 3 of 5 gives
    /// "&lt;color=#FFFFFFFF&gt;3&lt;/color&gt;&lt;color=#FFFFFF&gt;/5&lt;/color&gt;".
    /// </summary>
    private void RefreshRewardProgress()
    {
        foreach (GameObject rewardBoxObj in m_RewardBoxObjList)
        {
            string key = rewardBoxObj.name;
            string spriteName = string.Empty;
            bool redPoint = false;
            string hexColor = "FFFFFF"+"FF";

            Stage_Reward stageReward = m_ActivityList.stage_reward[key];
            switch (stageReward.receiving_status)
            {
                case 3:
                    spriteName = "story_button_starpoint10_over";
                    break;
                default:
                    if (stageReward.now_values >= stageReward.finish_values)
                    {
                        spriteName = "story_button_starpoint10_on";
                        redPoint = true;
                        hexColor = "FAFA3C";
                    }
                    else
                        spriteName = "story_button_starpoint10_off";
                    break;
            }

            //Check lazy load loading.
            Image rewardBoxImage = Utility.GetComponent<Image>(rewardBoxObj, "Image");
            // A sprite is loaded only when the wanted name differs from the current one, so
            // repeated refreshes reuse the loaded sprite.
            if (rewardBoxImage.sprite == null || !rewardBoxImage.sprite.name.Equals(spriteName))
                rewardBoxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);

            Utility.GetGameObject(rewardBoxObj, "RedPoint_Image").SetActive(redPoint);
            Utility.GetComponent<Text>(rewardBoxObj, "Condition_Text").text = string.Format("<color=#{0}>{1}</color><color=#FFFFFF>/{2}</color>",
                hexColor, stageReward.now_values, stageReward.finish_values);
        }

        // The bar follows the last entry in dictionary enumeration order. Example: now 3 of finish
        // 7 fills it to about 0.43.
        Stage_Reward lastReward = m_ActivityList.stage_reward.ElementAt(m_ActivityList.stage_reward.Count - 1).Value;
        float currentProgress = lastReward.now_values;
        float maxProgress = lastReward.finish_values;

        barImage.fillAmount = currentProgress / maxProgress;
    }

    /// <summary>
    /// Hands the box key and a redraw callback to the confirm popup, so the boxes update after the
    /// popup acts.
    /// </summary>
    private void OnClickRewardBox(GameObject obj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        string key = obj.name;
        UnityEngine.Events.UnityAction callBack = () =>{
            RefreshRewardProgress();
        };
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.EventFlowerCardRewardBoxConfirm, string.Empty, key, callBack, 3);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.EventFlowerCardRewardBoxConfirm);
    }
    #endregion

    #region Button Actions
    /// <summary>
    /// Every listed button shares this handler and the click sound; the clicked object is matched
    /// by reference.
    /// </summary>
    private void OnClick(GameObject obj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

        if (obj == helpBtn)
        { 
            // Uses the Tutorials popup when rule settings have an entry named after this panel
            // type; otherwise it shows the activity's own help text.
            if (rule_description_setting.ContainsKey(GamePanelType.EventSevenDaysExtended.ToString()))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Tutorials, GamePanelType.EventSevenDaysExtended);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Tutorials);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, m_ActivityList.help);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
            }
        }
        else if (obj == backBtn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
        }
        else if (obj == goldBtn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.BuyGold);
        }
        else if (obj == quartzBtn)
        {
            //Show iap panel.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.IAP);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.IAP);
        }
        else if (obj == charRawImage.gameObject)
        {
            string[] texts =
            {
                "041000158",
                "041000159",
            };
            // The int overload excludes the upper bound, so the index is 0 or 1.
            int index = UnityEngine.Random.Range(0, texts.Length);
            ShowTalkingBubble(talkObj, texts[index]);
        }
    }

    /// <summary>
    /// Kills the running sequence with completion first, then shrinks the bubble instantly, sets
    /// the text and shows it. It grows over 0.5 s, holds for 3 s, shrinks over 0.5 s and hides,
    /// about 4 s in total.
    /// </summary>
    private void ShowTalkingBubble(GameObject obj, string text)
    {
        m_Sequence.Kill(true);
        m_Sequence = DOTween.Sequence();
        m_Sequence.Append(obj.transform.DOScale(new Vector3(0, 0, 0), 0f))
            .AppendCallback(() =>
            {
                obj.SetActive(true);
                Utility.GetComponent<Text>(obj, "TalkBubble_Text").text = Localization.GetString(text);
            })
            .Append(obj.transform.DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBack))
            .AppendInterval(3)
            .Append(obj.transform.DOScale(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.InBack))
            .AppendCallback(() =>
            { obj.SetActive(false); });
    }
    #endregion
}
