/*
 * Drives one panel with three top tabs (mail, friends, ban list), and the friends tab has three
 * sub-tabs (friend list, pending requests, recommendations). When the panel opens, In() queues
 * friend, recommendation, blacklist and pending-request requests. When the pending-request call
 * succeeds, it recalculates red points, opens the default tab and shows the panel once the
 * background has loaded. Every tab change goes through ChangeTab, which lights the tab sprite
 * before rebuilding pooled slot objects from the GameAPI caches. Button handlers send a request
 * and, on success, edit those same caches by hand, then rebuild the affected slots. Red-point
 * flags are kept in ObscuredPrefs and keyed by the player uid, so they survive between sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using CodeStage.AntiCheat.ObscuredTypes;
using MasterClass;

/// <summary>
/// One panel script serves both the mail list and the friend features. OnClickFunction is the
/// single click handler for every button.
/// </summary>
public class Mail_Main : GamePanel
{
    /// <summary>
    /// Chooses which info and bottom sections OpenMailRelatedObj shows. Friend sub-tabs do not have
    /// a value here, because they share the FRIEND layout.
    /// </summary>
    private enum TAB_TYPE
    {
        MAIL,
        FRIEND,
        BAN_LIST
    }


    [SerializeField]
    public ScrollRect mailScrollRect;
    [SerializeField]
    public Slider mailSlider;
    [SerializeField]
    public GameObject rightMailTabObj;
    [SerializeField]
    public GameObject rigthMailTabRedPointObj;
    [SerializeField]
    public GameObject mainObj;
    [SerializeField]
    public GameObject bottomObj;
    [SerializeField]
    public GameObject receiveBtn;
    [SerializeField]
    public GameObject receiveAllBtn;
    [SerializeField]
    public GameObject deleteBtn;

    [SerializeField]
    public ScrollRect friendScrollRect;
    [SerializeField]
    public Slider friendSlider;
    [SerializeField]
    public GameObject rightFriendTabObj;
    [SerializeField]
    public GameObject rightFriendTabRedPointObj;
    [SerializeField]
    public GameObject friendListTabObj;
    [SerializeField]
    public GameObject friendListTabRedPointObj;
    [SerializeField]
    public GameObject verifyTabObj;
    [SerializeField]
    public GameObject friendVerifyTabRedPointObj;
    [SerializeField]
    public GameObject recommendTabObj;
    [SerializeField]
    public GameObject friendCountObj;
    [SerializeField]
    public GameObject remainderSentStrCountObj;
    [SerializeField]
    public GameObject mailOneSlotObj;
    [SerializeField]
    public GameObject friendOneSlotObj;
    [SerializeField]
    public GameObject banListOneSlotObj;
    [SerializeField]
    public GameObject oneKeySentStrBtn;
    [SerializeField]
    public GameObject oneKeyReceiveStrBtn;

    [SerializeField]
    public GameObject refreshRecommendBtn;
    [SerializeField]
    public GameObject acceptAllBtn;
    [SerializeField]
    public GameObject rejectAllBtn;
    [SerializeField]
    public GameObject searchPlayerBtn;
    [SerializeField]
    public Text searchPlayerText;
    [SerializeField]
    public Text hintText;
    [SerializeField]
    public GameObject hintObj;
    [SerializeField]
    public GameObject hintArrowObj;

    [SerializeField]
    public GameObject rightBanListTabObj;
    [SerializeField]
    public ScrollRect banListScrollRect;
    [SerializeField]
    public Slider banListSlider;

    /// <summary>
    /// The tab last passed to ChangeTab. ChangeTab uses it to ignore a repeated click on the same
    /// tab, and Reset clears it so the next In() rebuilds from scratch.
    /// </summary>
    private GameObject currentTab;
    /// <summary>
    /// Set by SetInfo before In(). CheckDefaultTab falls back to the mail tab when it is still
    /// null.
    /// </summary>
    private GameObject defaultTab;
    /// <summary>
    /// Time of the last accepted recommendation refresh. DateTime.MinValue means there has been no
    /// refresh since the last Reset, and the next click is then always allowed.
    /// </summary>
    private DateTime lastTimeCleckedRefreshRecommendBtn;
    /// <summary>
    /// Pool tags. Each one keeps its slot type in a separate pool, so despawning one list never
    /// recycles another list's objects.
    /// </summary>
    readonly string MAIL_OBJ_TAG = "MAIL_OBJ_TAG";
    readonly string FRIEND_OBJ_TAG = "FRIEND_OBJ_TAG";
    readonly string BAN_LIST_OBJ_TAG = "BAN_LIST_OBJ_TAG";
    /// <summary>
    /// Maps a mail id string to its slot. ChangeAllSuccessReceiveMailStatus looks slots up here by
    /// the ids the server returns, so every received id must have a live entry.
    /// </summary>
    private Dictionary<string, GameObject> m_MailObjDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Slots whose checkbox is ticked, toggled by tickMailCheckBox. Delete and receive read mail
    /// ids from these objects' names, and ClearTickedMails empties the list after every request.
    /// </summary>
    private List<GameObject> checkBoxTickedMailList = new List<GameObject>();
    /// <summary>
    /// m_MailObjList holds every spawned mail slot, and its Count is what the empty checks read.
    /// m_FriendObjList is shared by the friend, pending, recommend and search views, so each of
    /// those views despawns the others' slots before it spawns its own.
    /// </summary>
    private List<GameObject> m_MailObjList = new List<GameObject>();
    private List<GameObject> m_FriendObjList = new List<GameObject>();
    private List<GameObject> m_BanListObjList = new List<GameObject>();
    /// <summary>
    /// Minimum number of seconds between two accepted recommendation refreshes, checked by
    /// CouldClickRefreshRecommendBtn.
    /// </summary>
    readonly int REFRESH_RECOMMAND_BUTTON_TIME_LIMIT_SECONEDS = 3;
    /// <summary>
    /// Filled by the GetMaster_Data calls in SetMasterData, and handed back to ResetMasterData in
    /// Out() so the same tables are released.
    /// </summary>
    List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();

    public RawImage background_rawImage;
    private int mailRedPointCount;
    private Dictionary<string, Quality_Disp_Data> quality_disp_data;
    private Dictionary<string, Character_Data> character_data;
    

    /// <summary>
    /// Loads the quality display and character master tables. Each call records its table in
    /// masterDataList, which is why In() calls this before anything else.
    /// </summary>
    void SetMasterData()
    {
        quality_disp_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, masterDataList);
        character_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(ENUM.MasterData.character_data, masterDataList);
    }

    /// <summary>
    /// Button bindings and static labels are set once per instance here, not in In(), so reopening
    /// the panel does not bind them again.
    /// </summary>
    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    /// <summary>
    /// All requests between SetStart and Execute go into one batch. Only Friend_Agree_List has a
    /// callback, and the UI is built inside it, where the friend, recommendation and blacklist
    /// caches are read as well. If that call fails, no tab is built and base.In() is never reached.
    /// </summary>
    public override void In()
	{
        SetMasterData();
        MonoBehaviourSingleton<GameAPI>.Instance.SetStart();

        MonoBehaviourSingleton<GameAPI>.Instance.Friend_List(null, true);
        MonoBehaviourSingleton<GameAPI>.Instance.Friend_Recommend_List(null, true);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Blacklist(null, true);
        MonoBehaviourSingleton<GameAPI>.Instance.Friend_Agree_List((isSuccess, errorCode, userData) =>
        {
            if (isSuccess == true)
            {
                // Red points are recalculated before the tab opens, because ChangeTab then clears
                // the flag of whichever friend tab it lands on.
                CalculatePlayerPerfFriendRelatedData();
                RefreshRightMailTabRedPoint();
                RefreshFriendTabRedPoint();
                CheckDefaultTab();
                ChangeTab(defaultTab);
                var background = MonoBehaviourSingleton<WeatherManager>.Instance.GetBgNameByWeather("lobby_bg");
                // base.In() runs only after the background texture has loaded and its alpha is set
                // to 1, so the panel never appears without its background.
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(background, background_rawImage, () =>
                {
                    Utility.SetAlpha(background_rawImage.transform, 1.0f);
                    base.In();
                });
            }
        }, true);

        MonoBehaviourSingleton<GameAPI>.Instance.Execute();
    }

    /// <summary>
    /// Cleanup runs on every exit, so the next In() starts with empty mail slots and no current or
    /// default tab.
    /// </summary>
    protected override void OnOut()
    {
        Reset();
    }

    /// <summary>
    /// Returning to this panel only redraws the red points from the current caches and prefs. The
    /// open list is not rebuilt.
    /// </summary>
    public override void OnFocus()
    {
        RefreshRightMailTabRedPoint();
        RefreshFriendTabRedPoint();
    }

    /// <summary>
    /// _data[0] is read as a string. For example, "2" opens the friends tab and "3" opens the ban
    /// list, while any other value, including an empty one, opens mail. This must run before In(),
    /// because CheckDefaultTab keeps a non-null default.
    /// </summary>
    public override void SetInfo(params System.Object[] _data)
    {
        var tabIndex = Utility.LoadString(_data[0], string.Empty);
        switch (tabIndex)
        {
            case "2":
                defaultTab = rightFriendTabObj;
                break;
            case "3":
                defaultTab = rightBanListTabObj;
                break;
            default:
                defaultTab = rightMailTabObj;
                break;
        }
    }

    /// <summary>
    /// Despawns the mail slots, clears the tick list and the id map, hides both friend-only
    /// controls, and resets the refresh throttle, so that a reopened panel behaves like a first
    /// open.
    /// </summary>
    private void Reset()
    {
        MonoBehaviourSingleton<GameManager>.Instance.SetTextureNull(true, background_rawImage);

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(MAIL_OBJ_TAG, m_MailObjList);
        checkBoxTickedMailList.Clear();
        m_MailObjDic.Clear();
        m_MailObjList.Clear();

        currentTab = null;
        defaultTab = null;
        hintObj.SetActive(false);

        //Clear Friend Page
        mainObj.transform.Find("Info/Friend/Tabs").gameObject.SetActive(false);
        mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(false);
        friendCountObj.SetActive(true);
        remainderSentStrCountObj.SetActive(true);
        // MinValue lets the first recommendation refresh after reopening pass
        // CouldClickRefreshRecommendBtn without waiting.
        lastTimeCleckedRefreshRecommendBtn = DateTime.MinValue;
    }

    /// <summary>
    /// Releases the master tables listed in masterDataList before base.Out() runs. Reset itself
    /// happens later, through OnOut.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    /// <summary>
    /// Tab buttons, both top tabs and friend sub-tabs, play the tab sound. Every other button plays
    /// the common sound.
    /// </summary>
    private void PlayButtonSE(GameObject btn)
    {
        string sePath = string.Empty;

        if (btn == rightMailTabObj ||
            btn == rightFriendTabObj ||
            btn == friendListTabObj ||
            btn == verifyTabObj ||
            btn == recommendTabObj ||
            btn == rightBanListTabObj)
        {
            sePath = CONST.SE_Tab;
        }
        else
        {
            sePath = CONST.SE_Common;
        }

        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(sePath);
    }

    /// <summary>
    /// The buttons are told apart by reference equality against the serialized fields. An object
    /// matching none of them only plays the common sound.
    /// </summary>
    public void OnClickFunction(GameObject obj)
    {
        PlayButtonSE(obj);

        if (obj == rightMailTabObj ||
            obj == rightFriendTabObj ||
            obj == friendListTabObj ||
            obj == verifyTabObj ||
            obj == recommendTabObj ||
            obj == rightBanListTabObj)
        {
            ChangeTab(obj);
        }
        else if (obj == receiveBtn)
        {
            // Each mail action runs only when at least one mail slot exists. Otherwise a localized
            // message is shown instead.
            CheckMailEmptyOrNot(CheckReceiveMails);
        }
        else if (obj == receiveAllBtn)
        {
            CheckMailEmptyOrNot(CheckReceiveAllMails);
        }
        else if (obj == deleteBtn)
        {
            CheckMailEmptyOrNot(CheckDeleteMail);
        }
        else if (obj == oneKeySentStrBtn)
        {
            // Gift-to-all: each uid in success_uid_list is marked as no longer giftable today. The
            // remaining daily count then drops by the number of successes, for example 10
            // remaining and 4 successes leaves 6. At 0 or below, is_gift_max_today is set, which
            // hides every per-slot send button on the next rebuild.
            MonoBehaviourSingleton<GameAPI>.Instance.Friend_Giftap_All((isSuccess, errorCode, userData) =>
            {
                if (isSuccess == true)
                {
                    foreach (var uid in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Giftap_All().success_uid_list)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data[uid].is_can_ap_gift_today = false;
                    }

                    MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().gift_last_count_today -= MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Giftap_All().success_uid_list.Length;
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().gift_last_count_today <= 0)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_gift_max_today = true;
                    }
                    // The friend slots, the count labels and the bottom bar are rebuilt from the
                    // edited cache, so the changes appear without another friend-list request.
                    RefreshFriendList();
                    RefreshFriendInfoTitleLabels();
                    RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);

                    PopupSystemInfo(Localization.GetString("005000013"));
                }
            }, true);
        }
        else if (obj == oneKeyReceiveStrBtn)
        {
            // Receive-from-all mirrors the gift branch, working on the receive flags and
            // receive_last_count_today. Here the count drops by the whole success list length,
            // including uids that the loop below skips.
            MonoBehaviourSingleton<GameAPI>.Instance.Friend_Receiveap_All((isSuccess, errorCode, userData) =>
            {
                if (isSuccess == true)
                {
                    foreach (var uid in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Receiveap_All().success_uid_list)
                    {
                        // Skip uids that are not in the local friend list
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.ContainsKey(uid))
                        {
                            MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data[uid].is_can_ap_receive_today = false;
                        }
                    }

                    MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().receive_last_count_today -= MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Receiveap_All().success_uid_list.Length;
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().receive_last_count_today <= 0)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_receive_max_today = true;
                    }
                    RefreshFriendList();
                    RefreshFriendInfoTitleLabels();
                    RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);

                    PopupSystemInfo(Localization.GetString("005000014"));
                }
            }, true);
        }
        else if(obj == refreshRecommendBtn)
        {
            // If the throttle rejects the click, no request is sent and the last accepted click
            // time is left unchanged.
            if (CouldClickRefreshRecommendBtn())
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Friend_Refresh_Recommend((isSuccess, errorCode, userData) =>
                {
                    if (isSuccess == true)
                    {
                        // The recommendation cache is emptied and then refilled field by field
                        // from the refresh response, converting each entry to the recommend-list
                        // data type that CreateObjSlotsAndSetInfo reads.
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.Clear();
                        foreach (var recommendFriendUid in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Refresh_Recommend().friend_list_data.Keys)
                        {
                            var recommendFriendListData = new APIClass.Friend_Recommend_List.Friend_List_Data();
                            var friendRefreshRecommendListData = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Refresh_Recommend().friend_list_data[recommendFriendUid];
                            recommendFriendListData.nickname = new APIClass.Friend_Recommend_List.Nickname();
                            recommendFriendListData.nickname.is_default = friendRefreshRecommendListData.nickname.is_default;
                            recommendFriendListData.nickname.sn_id = friendRefreshRecommendListData.nickname.sn_id;
                            recommendFriendListData.nickname.str = friendRefreshRecommendListData.nickname.str;
                            recommendFriendListData.level = friendRefreshRecommendListData.level;
                            recommendFriendListData.vip_level = friendRefreshRecommendListData.vip_level;
                            recommendFriendListData.last_login = friendRefreshRecommendListData.last_login;
                            recommendFriendListData.is_new = friendRefreshRecommendListData.is_new;
                            recommendFriendListData.leader_unit = friendRefreshRecommendListData.leader_unit;
                            recommendFriendListData.leader_unit_lv = friendRefreshRecommendListData.leader_unit_lv;
                            recommendFriendListData.leader_unit_quality_lv = friendRefreshRecommendListData.leader_unit_quality_lv;
                            recommendFriendListData.leader_unit_star_lv = friendRefreshRecommendListData.leader_unit_star_lv;

                            MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.Add(recommendFriendUid, recommendFriendListData);
                        }

                        RefreshRecommendFriendList();
                    }
                }, true);
            }
            else
            {
                PopupSystemInfo(Localization.GetString("005000044"));
            }
        }
        else if (obj == acceptAllBtn)
        {
            // Accept-all is sent only when there are pending requests. With none, a localized
            // message is shown instead.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Count > 0)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Friend_Agree_All((isSuccess, errorCode, userData) =>
                {
                    if (isSuccess == true)
                    {
                        // A message is shown when the local friend count plus the recommendation
                        // count is not equal to the number of entries in the accept-all response.
                        if ((MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.Count + MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.Count) != MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_All().friend_list_data.Count)
                        {
                            PopupSystemInfo(Localization.GetString("005000015"));
                        }

                        // Only uids that are not already friends are copied into the friend cache,
                        // so Dictionary.Add cannot meet a duplicate key. friend_count is then
                        // taken from the response, not counted locally.
                        foreach (var uid in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_All().friend_list_data.Keys)
                        {
                            if (!MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.ContainsKey(uid))
                            {
                                var friendListData = new APIClass.Friend_List.Friend_List_Data();
                                var friendAgreeAllList = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_All().friend_list_data[uid];
                                friendListData.is_can_ap_gift_today = friendAgreeAllList.is_can_ap_gift_today ;
                                friendListData.is_can_ap_receive_today = friendAgreeAllList.is_can_ap_receive_today;
                                friendListData.last_login = friendAgreeAllList.last_login;
                                friendListData.level = friendAgreeAllList.level;
                                friendListData.nickname = new APIClass.Friend_List.Nickname();
                                friendListData.nickname.is_default = friendAgreeAllList.nickname.is_default;
                                friendListData.nickname.sn_id = friendAgreeAllList.nickname.sn_id;
                                friendListData.nickname.str = friendAgreeAllList.nickname.str;
                                friendListData.vip_level = friendAgreeAllList.vip_level;
                                
                                MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.Add(uid, friendListData);
                            }
                        }
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_count = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_All().friend_count;
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Clear();

                        // Any uid that is now a friend is removed from the recommendation cache.
                        // The removal is from a different dictionary than the one being
                        // enumerated.
                        foreach (var uid in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.Keys)
                        {
                            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.ContainsKey(uid))
                            {
                                MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.Remove(uid);
                            }
                        }

                        // These calls go to the Mail_Main instance registered with PanelManager
                        // for the mail panel. They rebuild the pending list and then recompute the
                        // friend red points from the updated caches.
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshVerifyFriendList();
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).CalculatePlayerPerfFriendRelatedData();
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshFriendTabRedPoint();
                        PopupSystemInfo(Localization.GetString("005000016"));
                    }
                }, true);
            }
            else
            {
                PopupSystemInfo(Localization.GetString("005000045"));
            }
        }
        else if(obj == rejectAllBtn)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Count > 0)
            {
                // On success the pending cache is cleared and the pending view is rebuilt, which
                // shows the empty hint.
                MonoBehaviourSingleton<GameAPI>.Instance.Friend_Reject_All((isSuccess, errorCode, userData) =>
                {
                    if (isSuccess == true)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Clear();

                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshVerifyFriendList();
                    }
                }, true);
            }
            else
            {
                PopupSystemInfo(Localization.GetString("005000045"));
            }
        }
        else if(obj == searchPlayerBtn)
        {
            // An empty search text returns without a request. The current slots stay as they are
            // when the search returns no match.
            var keyword = searchPlayerText.text;
            if(string.IsNullOrEmpty(keyword))
            {
                return;
            }
            MonoBehaviourSingleton<GameAPI>.Instance.Friend_Search(keyword, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess == true)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Search().friend_list_data.Count > 0)
                    {
                        // Search results replace whatever friend-type slots are showing. Each
                        // result is drawn with the add-friend layout.
                        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FRIEND_OBJ_TAG, m_FriendObjList);

                        foreach (var uid in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Search().friend_list_data.Keys)
                        {
                            var go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FRIEND_OBJ_TAG, friendOneSlotObj, m_FriendObjList);
                            var friendSearchListData = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Search().friend_list_data[uid];

                            string nickname = friendSearchListData.nickname.is_default ? string.Format(Localization.GetString(friendSearchListData.nickname.str), friendSearchListData.nickname.sn_id) : friendSearchListData.nickname.str;
                            go.GetComponent<Friend_OneSlot>().SetInfo(uid, nickname, friendSearchListData.level, friendSearchListData.last_login, false, false, true, false);
                            go.GetComponent<Friend_OneSlot>().SetLeaderInfo(friendSearchListData.leader_unit, friendSearchListData.level, friendSearchListData.leader_unit_star_lv, friendSearchListData.leader_unit_quality_lv);
                            go.GetComponent<Friend_OneSlot>().RefreshFreindUI(ENUM.FRIEND_ONESLOT_TYPE.AddFriend);
                            go.SetActive(true);
                        }
                    }
                }
            }, true);
        }
    }

    /// <summary>
    /// Used once In()'s batch succeeds, so that a panel opened without SetInfo lands on mail.
    /// </summary>
    void CheckDefaultTab()
    {
        if (defaultTab == null)
        {
            defaultTab = rightMailTabObj;
        }
    }

    /// <summary>
    /// Throttles refreshes to one every 3 seconds, and only an accepted click moves the timestamp.
    /// For example, clicks at 0 s, 2 s and 3.5 s are accepted, rejected and accepted, because 3.5 −
    /// 0 ≥ 3.
    /// </summary>
    private bool CouldClickRefreshRecommendBtn()
    {
        if (lastTimeCleckedRefreshRecommendBtn == DateTime.MinValue)
        {
            lastTimeCleckedRefreshRecommendBtn = DateTime.Now;
            return true;
        }

        if (DateTime.Now.Subtract(lastTimeCleckedRefreshRecommendBtn).TotalSeconds >= REFRESH_RECOMMAND_BUTTON_TIME_LIMIT_SECONEDS)
        {
            lastTimeCleckedRefreshRecommendBtn = DateTime.Now;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Judges emptiness by spawned mail slots rather than by the mail cache, because deleted mails
    /// stay in the cache.
    /// </summary>
    private void CheckMailEmptyOrNot(UnityEngine.Events.UnityAction mailIsNotEmptyAction)
    {
        if (m_MailObjList.Count > 0)
        {
            mailIsNotEmptyAction();
        }
        else
        {
            PopupSystemInfo(Localization.GetString("005000010"));
        }
    }

    /// <summary>
    /// OnClickFunction is assigned to every button, so it handles all clicks on them.
    /// </summary>
    private void RegisterBtnsEvent()
    {
        // Register all button events here
        EventListener.Get(rightMailTabObj).onClick = OnClickFunction;
        EventListener.Get(rightFriendTabObj).onClick = OnClickFunction;
        EventListener.Get(rightBanListTabObj).onClick = OnClickFunction;
        EventListener.Get(receiveBtn).onClick = OnClickFunction;
        EventListener.Get(receiveAllBtn).onClick = OnClickFunction;
        EventListener.Get(deleteBtn).onClick = OnClickFunction;
        EventListener.Get(oneKeySentStrBtn).onClick = OnClickFunction;
        EventListener.Get(oneKeyReceiveStrBtn).onClick = OnClickFunction;
        EventListener.Get(friendListTabObj).onClick = OnClickFunction;
        EventListener.Get(verifyTabObj).onClick = OnClickFunction;
        EventListener.Get(recommendTabObj).onClick = OnClickFunction;
        EventListener.Get(refreshRecommendBtn).onClick = OnClickFunction;
        EventListener.Get(acceptAllBtn).onClick = OnClickFunction;
        EventListener.Get(rejectAllBtn).onClick = OnClickFunction;
        EventListener.Get(searchPlayerBtn).onClick = OnClickFunction;

        // Each scroll view and its slider mirror each other through value = 1 −
        // verticalNormalizedPosition. In Unity a normalized position of 1 is the top of the list,
        // so a slider value of 0 means top; for example, scrolling to 0.25 sets the slider to
        // 0.75.
        mailScrollRect.onValueChanged.AddListener((a) => mailSlider.value = 1.0f - mailScrollRect.verticalNormalizedPosition);
        friendScrollRect.onValueChanged.AddListener((a) => friendSlider.value = 1.0f - friendScrollRect.verticalNormalizedPosition);
        banListScrollRect.onValueChanged.AddListener((a) => banListSlider.value = 1.0f - banListScrollRect.verticalNormalizedPosition);

        mailSlider.onValueChanged.AddListener((a) => mailScrollRect.verticalNormalizedPosition = 1.0f - mailSlider.value);
        friendSlider.onValueChanged.AddListener((a) => friendScrollRect.verticalNormalizedPosition = 1.0f - friendSlider.value);
        banListSlider.onValueChanged.AddListener((a) => banListScrollRect.verticalNormalizedPosition = 1.0f - banListSlider.value);
    }

    /// <summary>
    /// Writes the localized text of the tabs, info titles, mail buttons, friend buttons and search
    /// placeholder once. The hint text set here is overwritten by each list build.
    /// </summary>
    private void SetUILocalizationLabel()
    {
        // Right Tab Text
        rightMailTabObj.GetComponent<Text>("Text").text = Localization.GetString("005000001");
        rightFriendTabObj.GetComponent<Text>("Text").text = Localization.GetString("005000002");
        rightBanListTabObj.GetComponent<Text>("Text").text = Localization.GetString("029000001");

        //Info
        friendCountObj.GetComponent<Text>("Title_Text").text = Localization.GetString("005000003");
        remainderSentStrCountObj.GetComponent<Text>("Title_Text").text = Localization.GetString("005000004");

        // Mail
        bottomObj.GetComponent<Text>("Mail/Receive_Btn/Text").text = Localization.GetString("005000006");
        bottomObj.GetComponent<Text>("Mail/ReceiveAll_Btn/Text").text = Localization.GetString("005000007");
        bottomObj.GetComponent<Text>("Mail/Delete_Btn/Text").text = Localization.GetString("005000008");
        hintText.text = Localization.GetString("005000038");

        //Friend
        searchPlayerText.transform.parent.gameObject.GetComponent<Text>("Placeholder").text = Localization.GetString("005000043");
        acceptAllBtn.GetComponent<Text>("Text").text = Localization.GetString("005000047");
        rejectAllBtn.GetComponent<Text>("Text").text = Localization.GetString("005000046");
        bottomObj.GetComponent<Text>("Friend/FriendList/OneKeySentStr_Btn/Text").text = Localization.GetString("005000050");
        bottomObj.GetComponent<Text>("Friend/FriendList/OneKeyReceiveStr_Btn/Text").text = Localization.GetString("005000051");
        bottomObj.GetComponent<Text>("Friend/AddFriend/Refresh_Btn/Text").text = Localization.GetString("016000010");
    }

    /// <summary>
    /// Order matters here. ChangeTabImage swaps sprites before CreateObjSlotsAndSetInfo runs,
    /// because that method's ResetScrollRect finds the active top tab by sprite name. Clicking the
    /// current tab again does nothing.
    /// </summary>
    private void ChangeTab(GameObject tabObj)
    {
        if (currentTab == tabObj)
        {
            return;
        }
        
        currentTab = tabObj;

        ClearTabRedPoint(currentTab);
        ChangeTabImage(currentTab);
        ChangeInfoUIByTab(tabObj);
        CreateObjSlotsAndSetInfo(tabObj);
    }

    /// <summary>
    /// Shown while any cached mail has state 0, as checked by MailTabNeedShowRedPoint.
    /// </summary>
    public void RefreshRightMailTabRedPoint()
    {
        rigthMailTabRedPointObj.SetActive(MailTabNeedShowRedPoint());
    }

    /// <summary>
    /// The friends top tab lights when either sub-tab flag exists. The flags are present-or-absent
    /// prefs keys, and their stored values are not read.
    /// </summary>
    public void RefreshFriendTabRedPoint()
    {
        rightFriendTabRedPointObj.SetActive(friendVerifyTabHasRedPoint() || friendListTabHasRedPoint());
        friendListTabRedPointObj.SetActive(friendListTabHasRedPoint());
        friendVerifyTabRedPointObj.SetActive(friendVerifyTabHasRedPoint());
    }

    /// <summary>
    /// The same procedure is run twice, first for pending requests and then for friends. The
    /// current uids are joined with commas and compared with the list saved last time. If any uid
    /// is new, the tab's red-point key is set, and the current list is then saved. For example,
    /// saved "a,b" and current a,b,c sets the flag because c is new, and saves "a,b,c". An empty
    /// list deletes both keys.
    /// </summary>
    public void CalculatePlayerPerfFriendRelatedData()
    {
        List<string> currentVerifyIdList = new List<string>();
        List<string> playerPerfPassedVerifyIdList = new List<string>();
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Count > 0)
        {
            foreach (var uid in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Keys)
            {
                currentVerifyIdList.Add(uid);
            }

            var uidCharCating = string.Empty;

            for (int i = 0; i < currentVerifyIdList.Count; i++)
            {
                if (i == 0)
                {
                    uidCharCating += currentVerifyIdList[i];
                }
                else
                {
                    uidCharCating += "," + currentVerifyIdList[i];
                }
            }

            // Except yields the current uids missing from the saved list. Removals alone, such as
            // going from saved a,b,c to current a,b, set no flag but still overwrite the saved
            // list.
            playerPerfPassedVerifyIdList = ObscuredPrefs.GetString(CONST.Player_Perfs_Key_friendVerifyIds + CONST.Player_Uid).Split(',').ToList();
            if (currentVerifyIdList.Except(playerPerfPassedVerifyIdList).Count() > 0)
            {
                ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_friendVerifyTabHasRedPoint + CONST.Player_Uid, (int)CONST.FRIEND_VERIFY_NEW_STATUS.New);
            }

            ObscuredPrefs.SetString(CONST.Player_Perfs_Key_friendVerifyIds + CONST.Player_Uid, uidCharCating);
        }
        else
        {
            DeletePlayerPerfsKey(CONST.Player_Perfs_Key_friendVerifyTabHasRedPoint + CONST.Player_Uid);
            DeletePlayerPerfsKey(CONST.Player_Perfs_Key_friendVerifyIds + CONST.Player_Uid);
        }

        // The list is reused for the friend pass, so it must be emptied here or the pending uids
        // would be counted as friends.
        currentVerifyIdList.Clear();

        if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.Count > 0)
        {
            foreach (var uid in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.Keys)
            {
                currentVerifyIdList.Add(uid);
            }

            var uidCharCating = string.Empty;

            for (int i = 0; i < currentVerifyIdList.Count; i++)
            {
                if (i == 0)
                {
                    uidCharCating += currentVerifyIdList[i];
                }
                else
                {
                    uidCharCating += "," + currentVerifyIdList[i];
                }
            }

            playerPerfPassedVerifyIdList = ObscuredPrefs.GetString(CONST.Player_Perfs_Key_friendListIds + CONST.Player_Uid).Split(',').ToList();
            if (currentVerifyIdList.Except(playerPerfPassedVerifyIdList).Count() > 0)
            {
                ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_friendListTabHasRedPoint + CONST.Player_Uid, (int)CONST.FRIEND_VERIFY_NEW_STATUS.New);
            }

            ObscuredPrefs.SetString(CONST.Player_Perfs_Key_friendListIds + CONST.Player_Uid, uidCharCating);
        }
        else
        {
            DeletePlayerPerfsKey(CONST.Player_Perfs_Key_friendListTabHasRedPoint + CONST.Player_Uid);
            DeletePlayerPerfsKey(CONST.Player_Perfs_Key_friendListIds + CONST.Player_Uid);
        }
    }

    /// <summary>
    /// Guarded with HasKey so a missing key is simply left alone.
    /// </summary>
    void DeletePlayerPerfsKey(string key)
    {
        if (ObscuredPrefs.HasKey(key))
        {
            ObscuredPrefs.DeleteKey(key);
        }
    }

    /// <summary>
    /// Presence of the key alone means a red point. ClearTabRedPoint removes the key when the tab
    /// is opened.
    /// </summary>
    bool friendListTabHasRedPoint()
    {
        return ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_friendListTabHasRedPoint + CONST.Player_Uid);
    }

    bool friendVerifyTabHasRedPoint()
    {
        return ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_friendVerifyTabHasRedPoint + CONST.Player_Uid);
    }

    /// <summary>
    /// Returns at the first cached mail whose state is 0. Deleted mails (state 3) and received
    /// mails (state 2) do not count.
    /// </summary>
    bool MailTabNeedShowRedPoint()
    {
        foreach (var mailId in MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data[mailId].state == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Public entry points used after server changes. Each one rebuilds the slots of one view
    /// without going through ChangeTab, so the tab sprites and currentTab stay as they are.
    /// </summary>
    public void RefreshRecommendFriendList()
    {
        CreateObjSlotsAndSetInfo(recommendTabObj);
    }

    public void RefreshFriendList()
    {
        CreateObjSlotsAndSetInfo(rightFriendTabObj);
    }

    public void RefreshVerifyFriendList()
    {
        CreateObjSlotsAndSetInfo(verifyTabObj);
    }

    /// <summary>
    /// Rebuilds the slots of one view from the GameAPI caches. Each branch first despawns its
    /// pooled list, then sets the empty hint. An empty friend, pending, recommend or ban list
    /// returns early and skips ResetScrollRect.
    /// </summary>
    private void CreateObjSlotsAndSetInfo(GameObject tabObj)
    {
        // Mail
        if (tabObj == rightMailTabObj)
        {
            // The mail view is rebuilt from scratch. Ticks and the id map are cleared too, because
            // they refer to slots that are being despawned.
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(MAIL_OBJ_TAG, m_MailObjList);
            checkBoxTickedMailList.Clear();
            m_MailObjDic.Clear();
            m_MailObjList.Clear();

            foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data.Keys)
            {
                var data = MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data[id];
                // State 3 is what DealWithSuccessDeleteMails writes, so deleted mails stay in the
                // cache but get no slot.
                if (data.state != 3)
                {
                    var go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(MAIL_OBJ_TAG, mailOneSlotObj, m_MailObjList);
                    go.GetComponent<Mail_OneSlot>().SetInfo(id);
                    m_MailObjDic.Add(id, go);
                    go.SetActive(true);
                }
            }
            hintObj.SetActive(m_MailObjList.Count < 1 ? true : false);
            hintArrowObj.SetActive(false);
            hintText.text = Localization.GetString("005000089");
        }
        //Friend
        else if (tabObj == rightFriendTabObj || tabObj == friendListTabObj)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FRIEND_OBJ_TAG, m_FriendObjList);

            hintObj.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.Count < 1 ? true : false);
            hintArrowObj.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.Count < 1 ? true : false);
            hintText.text = Localization.GetString("005000038");
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.Count < 1)
            {
                return;
            }

            foreach (var uid in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.Keys)
            {
                var go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FRIEND_OBJ_TAG, friendOneSlotObj, m_FriendObjList);
                var friendListData = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data[uid];
                string nickname = friendListData.nickname.is_default ? string.Format(Localization.GetString(friendListData.nickname.str), friendListData.nickname.sn_id) : friendListData.nickname.str;
                go.GetComponent<Friend_OneSlot>().SetInfo(uid, nickname, friendListData.level, friendListData.last_login, friendListData.is_can_ap_gift_today, friendListData.is_can_ap_receive_today, false, false);
                go.GetComponent<Friend_OneSlot>().SetLeaderInfo(friendListData.leader_unit, friendListData.level, friendListData.leader_unit_star_lv, friendListData.leader_unit_quality_lv);
                // The per-slot receive and send buttons hide once the daily limit flags are set by
                // the one-key handlers.
                go.transform.Find("FriendList/ReceiveStr_Btn").gameObject.SetActive(!MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_receive_max_today);
                go.transform.Find("FriendList/SentStr_Btn").gameObject.SetActive(!MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_gift_max_today);
                go.GetComponent<Friend_OneSlot>().RefreshFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);
                go.SetActive(true);
            }
        }
        else if (tabObj == verifyTabObj)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FRIEND_OBJ_TAG, m_FriendObjList);
            hintObj.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Count < 1 ? true : false);
            hintArrowObj.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Count < 1 ? true : false);
            hintText.text = Localization.GetString("005000038");
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Count < 1)
            {
                return;
            }
            else
            {
                // The hint was already hidden by the check above when the list is not empty, so
                // this has no further effect.
                hintObj.SetActive(false);
            }

            foreach (var uid in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Keys)
            {
                var go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FRIEND_OBJ_TAG, friendOneSlotObj, m_FriendObjList);
                var verifyFriendListData = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data[uid];
                string nickname = verifyFriendListData.nickname.is_default ? string.Format(Localization.GetString(verifyFriendListData.nickname.str), verifyFriendListData.nickname.sn_id) : verifyFriendListData.nickname.str;
                go.GetComponent<Friend_OneSlot>().SetInfo(uid, nickname, verifyFriendListData.level, verifyFriendListData.last_login, false, false, false, verifyFriendListData.is_new);
                go.GetComponent<Friend_OneSlot>().SetLeaderInfo(verifyFriendListData.leader_unit, verifyFriendListData.level, verifyFriendListData.leader_unit_star_lv, verifyFriendListData.leader_unit_quality_lv);
                go.GetComponent<Friend_OneSlot>().RefreshFreindUI(ENUM.FRIEND_ONESLOT_TYPE.VerifyFriend);
                go.SetActive(true);
                // is_new is cleared in the cache after the slot is drawn, so the new mark appears
                // only on the first view of a request. Friend_Disable_New is then sent after the
                // loop.
                verifyFriendListData.is_new = false;
            }
            MonoBehaviourSingleton<GameAPI>.Instance.Friend_Disable_New(1);
        }
        else if (tabObj == recommendTabObj)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FRIEND_OBJ_TAG, m_FriendObjList);
            // The recommend view always hides the empty hint and leaves the arrow as the previous
            // view set it.
            hintObj.SetActive(false);

            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.Count < 1)
            {
                return;
            }

            foreach (var uid in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.Keys)
            {
                var go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FRIEND_OBJ_TAG, friendOneSlotObj, m_FriendObjList);
                var recommendFriendListData = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data[uid];
                string nickname = recommendFriendListData.nickname.is_default ? string.Format(Localization.GetString(recommendFriendListData.nickname.str), recommendFriendListData.nickname.sn_id) : recommendFriendListData.nickname.str;
                go.GetComponent<Friend_OneSlot>().SetInfo(uid, nickname, recommendFriendListData.level, recommendFriendListData.last_login, false, false, false, false); 
                go.GetComponent<Friend_OneSlot>().SetLeaderInfo(recommendFriendListData.leader_unit, recommendFriendListData.level, recommendFriendListData.leader_unit_star_lv, recommendFriendListData.leader_unit_quality_lv);
                go.GetComponent<Friend_OneSlot>().RefreshFreindUI(ENUM.FRIEND_ONESLOT_TYPE.AddFriend);
                go.SetActive(true);
            }            
        }
        else if(tabObj == rightBanListTabObj)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(BAN_LIST_OBJ_TAG, m_BanListObjList);
            hintObj.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list.Count < 1 ? true : false);
            hintArrowObj.SetActive(false);
            hintText.text = Localization.GetString("005000090");

            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list.Count < 1)
            {
                return;
            }

            // Ban slots receive only the uid. BanList_OneSlot resolves the rest itself.
            foreach (var uid in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list.Keys)
            {
                var go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(BAN_LIST_OBJ_TAG, banListOneSlotObj, m_BanListObjList);
                go.GetComponent<BanList_OneSlot>().SetInfo(uid);
                go.SetActive(true);
            }
        }

        ResetScrollRect();
    }

    /// <summary>
    /// The layout is rebuilt first so that the content size is current, and the slider is then set
    /// to 0, which scrolls to the top through the slider listener. The rebuilt view is picked by
    /// which top tab's sprite is lit.
    /// </summary>
    private void ResetScrollRect()
    {
        if (IsTargetRightTab(rightMailTabObj))
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(mailScrollRect.GetComponent<RectTransform>());
            mailSlider.value = 0.0f;
        }
        else if (IsTargetRightTab(rightFriendTabObj))
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(friendScrollRect.GetComponent<RectTransform>());
            friendSlider.value = 0.0f;
        }
        else if (IsTargetRightTab(rightBanListTabObj))
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(banListScrollRect.GetComponent<RectTransform>());
            banListSlider.value = 0.0f;
        }
    }

    /// <summary>
    /// Top tabs switch whole sections through OpenMailRelatedObj. Sub-tabs change only the search
    /// bar and the bottom bar, which leaves the friend section that the friends tab opened in
    /// place.
    /// </summary>
    void ChangeInfoUIByTab(GameObject tabObj)
    {
        if (tabObj == rightMailTabObj)
        {
            OpenMailRelatedObj(TAB_TYPE.MAIL);
            hintObj.SetActive(false);
            mainObj.transform.Find("Info/Friend/Tabs").gameObject.SetActive(false);
            mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(false);
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);
        }
        else if (tabObj == rightFriendTabObj)
        {
            // Friend sub-tab row on, friend-list bottom bar shown, and count labels refreshed from
            // the cached friend list.
            OpenMailRelatedObj(TAB_TYPE.FRIEND);
            mainObj.transform.Find("Info/Friend/Tabs").gameObject.SetActive(true);
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);
            RefreshFriendInfoTitleLabels();
        }
        else if (tabObj == friendListTabObj)
        {
            mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(false);
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);
        }
        else if (tabObj == verifyTabObj)
        {
            mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(false);
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.VerifyFriend);
        }
        else if(tabObj == recommendTabObj)
        {
            mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(true);
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.AddFriend);
        }
        else if (tabObj == rightBanListTabObj)
        {
            OpenMailRelatedObj(TAB_TYPE.BAN_LIST);
            hintObj.SetActive(false);
            mainObj.transform.Find("Info/Friend/Tabs").gameObject.SetActive(false);
            mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(false);
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.None);
        }
    }

    /// <summary>
    /// Shows the count as "count/max", for example 12/50, and shows the number of gifts left today.
    /// </summary>
    public void RefreshFriendInfoTitleLabels()
    {
        friendCountObj.GetComponent<Text>("Value_Text").text = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_count + "/" + MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_max_count;
        remainderSentStrCountObj.GetComponent<Text>("Value_Text").text = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().gift_last_count_today.ToString();
    }

    /// <summary>
    /// A gray tint with raycastTarget off makes the image stop receiving clicks. White with
    /// raycastTarget on restores it.
    /// </summary>
    private void OpenBtnObj(GameObject btnObj, bool open)
    {
        btnObj.GetComponent<Image>("Image").color = open ? Color.white : Color.gray;
        btnObj.GetComponent<Image>("Image").raycastTarget = open;
    }

    /// <summary>
    /// Walks every enum value and activates only the child of Friend whose name equals that value's
    /// name, so exactly one bottom bar shows. Passing None matches nothing and hides them all,
    /// because None itself is skipped.
    /// </summary>
    public void RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE friendOneSlotType)
    {
        foreach (ENUM.FRIEND_ONESLOT_TYPE type in Enum.GetValues(typeof(ENUM.FRIEND_ONESLOT_TYPE)))
        {
            if (type == ENUM.FRIEND_ONESLOT_TYPE.None)
            {
                continue;
            }

            bottomObj.transform.Find("Friend/" + type).gameObject.SetActive(type == friendOneSlotType);
        }

        // The one-key buttons are greyed out from the daily flags only when the add-friend bar is
        // selected.
        if (friendOneSlotType == ENUM.FRIEND_ONESLOT_TYPE.AddFriend)
        {
            var openSentBtn = !MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_gift_max_today;
            OpenBtnObj(oneKeySentStrBtn, openSentBtn);

            var openReceiveBtn = !MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_receive_max_today;
            OpenBtnObj(oneKeyReceiveStrBtn, openReceiveBtn);
        }
    }

    /// <summary>
    /// Exactly one info section is shown. The ban list has no bottom section, so both bottom groups
    /// hide for it.
    /// </summary>
    void OpenMailRelatedObj(TAB_TYPE tabType)
    {
        mainObj.transform.Find("Info/Mail").gameObject.SetActive(tabType == TAB_TYPE.MAIL);
        mainObj.transform.Find("Info/Friend").gameObject.SetActive(tabType == TAB_TYPE.FRIEND);
        mainObj.transform.Find("Info/BanList").gameObject.SetActive(tabType == TAB_TYPE.BAN_LIST);

        bottomObj.transform.Find("Mail").gameObject.SetActive(tabType == TAB_TYPE.MAIL);
        bottomObj.transform.Find("Friend").gameObject.SetActive(tabType == TAB_TYPE.FRIEND);
    }

    /// <summary>
    /// Opening a friend-list or pending tab deletes that tab's prefs flag and redraws the red
    /// points. The recommend tab has no flag.
    /// </summary>
    void ClearTabRedPoint(GameObject tabObj)
    {
        if (tabObj == rightFriendTabObj || tabObj == friendListTabObj)
        {
            if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_friendListTabHasRedPoint + CONST.Player_Uid))
            {
                ObscuredPrefs.DeleteKey(CONST.Player_Perfs_Key_friendListTabHasRedPoint + CONST.Player_Uid);
                RefreshFriendTabRedPoint();
            }
        }
        else if (tabObj == verifyTabObj)
        {
            if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_friendVerifyTabHasRedPoint + CONST.Player_Uid))
            {
                ObscuredPrefs.DeleteKey(CONST.Player_Perfs_Key_friendVerifyTabHasRedPoint + CONST.Player_Uid);
                RefreshFriendTabRedPoint();
            }
        }
    }

    /// <summary>
    /// A top tab counts as selected when its background sprite has the ON name. This relies on
    /// ChangeTabImage having already run.
    /// </summary>
    private bool IsTargetRightTab(GameObject tab)
    {
        return tab.GetComponent<Image>("Bg_Image").sprite.name == CONST.TAB_H_ON_SPRITE_NAME ? true : false;
    }

    /// <summary>
    /// A top-tab click lights the clicked one of the three top tabs. When the friends tab is
    /// chosen, the friend-list sub-tab is also lit because that view opens first. Any other click
    /// lights the clicked one of the three sub-tabs.
    /// </summary>
    private void ChangeTabImage(GameObject tabObj)
    {
        if (tabObj == rightMailTabObj || tabObj == rightFriendTabObj || tabObj == rightBanListTabObj)
        {
            CheckLightUpTabImageAndText(tabObj, rightMailTabObj, CONST.TAB_H_ON_SPRITE_NAME, CONST.TAB_H_OFF_SPRITE_NAME);
            CheckLightUpTabImageAndText(tabObj, rightFriendTabObj, CONST.TAB_H_ON_SPRITE_NAME, CONST.TAB_H_OFF_SPRITE_NAME);
            CheckLightUpTabImageAndText(tabObj, rightBanListTabObj, CONST.TAB_H_ON_SPRITE_NAME, CONST.TAB_H_OFF_SPRITE_NAME);

            if (tabObj == rightFriendTabObj)
            {
                SetTabImageAndText(friendListTabObj, true, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
                SetTabImageAndText(verifyTabObj, false, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
                SetTabImageAndText(recommendTabObj, false, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
            }
        }
        else
        {
            CheckLightUpTabImageAndText(tabObj, friendListTabObj, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
            CheckLightUpTabImageAndText(tabObj, verifyTabObj, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
            CheckLightUpTabImageAndText(tabObj, recommendTabObj, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
        }
    }

    /// <summary>
    /// Sets a tab lit or dark without comparing it against a clicked tab. It is used to force the
    /// friend sub-tab sprites when the friends tab opens.
    /// </summary>
    private void SetTabImageAndText(GameObject tabObj, bool light, string lightTabSpriteName, string darkTabSpriteName)
    {
        tabObj.GetComponent<Image>("Bg_Image").sprite = light ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(lightTabSpriteName) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(darkTabSpriteName);
        tabObj.GetComponent<Text>("Text").color = light ? Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR) : Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
    }

    /// <summary>
    /// needCheckTabObj gets the lit sprite and text color only when it is the clicked tab.
    /// Otherwise it is darkened.
    /// </summary>
    private void CheckLightUpTabImageAndText(GameObject clickedTabObj, GameObject needCheckTabObj, string lightTabSpriteName, string darkTabSpriteName)
    {
        needCheckTabObj.GetComponent<Image>("Bg_Image").sprite = needCheckTabObj == clickedTabObj ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(lightTabSpriteName) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(darkTabSpriteName);
        needCheckTabObj.GetComponent<Text>("Text").color = needCheckTabObj == clickedTabObj ? Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR) : Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
    }

    /// <summary>
    /// Toggles membership, so a second tick on the same slot removes it.
    /// </summary>
    public void tickMailCheckBox(GameObject mailObj)
    {
        if(checkBoxTickedMailList.Contains(mailObj))
        {
            checkBoxTickedMailList.Remove(mailObj);
        }
        else
        {
            checkBoxTickedMailList.Add(mailObj);
        }
    }

    /// <summary>
    /// Needs at least one tick. Mail ids are parsed from the slot GameObject names, so a slot whose
    /// name is not an integer makes int.Parse throw before any request is sent.
    /// </summary>
    private void CheckDeleteMail()
    {
        if(checkBoxTickedMailList.Count == 0)
        {
            PopupSystemInfo(Localization.GetString("005000009"));
            return;
        }

        var deleteMailIdArray = new List<int>();

        foreach (var mailObj in checkBoxTickedMailList)
        {
            deleteMailIdArray.Add(int.Parse(mailObj.name));
        }

        MonoBehaviourSingleton<GameAPI>.Instance.Mail_Delete(deleteMailIdArray.ToArray(), (isSuccess, errorCode, userData) =>
        {
            if (isSuccess == true)
            {
                DealWithSuccessDeleteMails();
                // The message is chosen by MailHasAttachmentAndNotReceive, which reads the ticked
                // slots after DealWithSuccessDeleteMails has updated them.
                var hitString = MailHasAttachmentAndNotReceive(checkBoxTickedMailList) ? Localization.GetString("005000017") : Localization.GetString("005000018");
                PopupSystemInfo(hitString);
            }
            // Ticks are cleared whether or not the request succeeded.
            ClearTickedMails();
        }, true);
    }

    /// <summary>
    /// True as soon as one slot carries an attachment whose state is 0 or 1, the states that
    /// receive also treats as not yet received.
    /// </summary>
    bool MailHasAttachmentAndNotReceive(List<GameObject> objList)
    {
        bool mailHasAttachmentAndNotReceive = false;
        foreach (var obj in objList)
        {
            APIClass.Mail_List.Mail_List_Data mailListData = obj.GetComponent<Mail_OneSlot>().mailListData;
            if (mailListData.is_attach == true)
            {
                if (mailListData.state == 0 || mailListData.state == 1)
                {
                    mailHasAttachmentAndNotReceive = true;
                    break;
                }
            }
        }
        return mailHasAttachmentAndNotReceive;
    }

    /// <summary>
    /// Sends only the ticked mails that have an attachment and a state of 0 or 1. If none qualify,
    /// a message is shown, the ticks are cleared and no request goes out.
    /// </summary>
    private void CheckReceiveMails()
    {
        if(checkBoxTickedMailList.Count == 0)
        {
            PopupSystemInfo(Localization.GetString("005000009"));
            return;
        }

        var receiveMailIdArray = new List<int>();

        foreach (var mailObj in checkBoxTickedMailList)
        {
            var mailData = mailObj.GetComponent<Mail_OneSlot>().mailListData;
            // Is_Attach
            if (mailData.is_attach == true)
            {
                //Is Received?
                if (mailData.state == 0 || mailData.state == 1)
                {
                    receiveMailIdArray.Add(int.Parse(mailObj.name));
                }
            }
        }

        if (receiveMailIdArray.Count > 0)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Mail_Receive(receiveMailIdArray.ToArray(), (isSuccess, errorCode, userData) =>
            {
                if (isSuccess == true)
                {
                    AddPlayerItemsWhenSuccessReceiveMail(receiveAll: false);
                    // The receive_mail_id array from the response drives the state update.
                    // ChangeAllSuccessReceiveMailStatus also shows a message of its own.
                    ChangeAllSuccessReceiveMailStatus(receivedMailIdArray: MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Receive().receive_mail_id);
                    RefreshRightMailTabRedPoint();
                    PopupSystemInfo(Localization.GetString("005000017"));
                }
                ClearTickedMails();
            }, true);
        }
        else
        {
            PopupSystemInfo(Localization.GetString("005000011"));
            ClearTickedMails();
        }
    }
    /// <summary>
    /// Adds only Item rewards to the local inventory. Other reward types are skipped. The
    /// single-receive response's quantity is cast to int, while the receive-all response's quantity
    /// is passed as it is.
    /// </summary>
    private void AddPlayerItemsWhenSuccessReceiveMail(bool receiveAll)
    {
        if (receiveAll)
        {
            foreach(var dataWithReceiveItem in MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Receiveall().receive_list)
            {
                if(dataWithReceiveItem.reward_type == (int)ENUM.MailRewardType.Item)
                {
                    MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(dataWithReceiveItem.reward_id, dataWithReceiveItem.quantity);
                }
            }
        }
        else
        {
            foreach (var oneDataWithReceiveMail in MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Receive().receive_list)
            {
                if (oneDataWithReceiveMail.reward_type == (int)ENUM.MailRewardType.Item)
                {
                    MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(oneDataWithReceiveMail.reward_id, (int)oneDataWithReceiveMail.quantity);
                }
            }
        }
    }

    /// <summary>
    /// Receive-all is sent without checking the ticks. The id list and rewards come from the
    /// receive-all response.
    /// </summary>
    private void CheckReceiveAllMails()
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Mail_Receiveall((isSuccess, errorCode, userData) =>
        {
            if (isSuccess == true)
            {
                AddPlayerItemsWhenSuccessReceiveMail(receiveAll: true);
                ChangeAllSuccessReceiveMailStatus(receivedMailIdArray: MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Receiveall().receive_mail_id);
                RefreshRightMailTabRedPoint();
            }
            ClearTickedMails();
        }, true);
    }

    /// <summary>
    /// Shows the empty hint when no mail slots are left, for example after the last mails are
    /// deleted. It then unticks every slot visually and empties the tick list.
    /// </summary>
    private void ClearTickedMails()
    {
        if(m_MailObjList.Count < 1)
        {
            hintObj.SetActive(true);
            hintArrowObj.SetActive(false);
            hintText.text = Localization.GetString("005000089");
        }

        foreach (var mailObj in m_MailObjList)
        {
            mailObj.GetComponent<Mail_OneSlot>().ClearTicked();
        }

        checkBoxTickedMailList.Clear();
    }

    /// <summary>
    /// A null array returns silently, and an empty array shows a localized message. Each id sets
    /// state 2 in both the cache and the slot's own data, then redraws that slot. An id with no
    /// entry in m_MailObjDic makes the dictionary indexer throw.
    /// </summary>
    private void ChangeAllSuccessReceiveMailStatus(int[] receivedMailIdArray)
    {
        if (receivedMailIdArray == null)
        {
            return;
        }

        if (receivedMailIdArray.Length > 0)
        {
            foreach (var receiveMailId in receivedMailIdArray)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data[receiveMailId.ToString()].state = 2;
                var go = m_MailObjDic[receiveMailId.ToString()];
                var script = go.GetComponent<Mail_OneSlot>();
                script.mailListData.state = 2;
                script.RefreshMailUI();
            }
            PopupSystemInfo(Localization.GetString("005000017"));
        }
        else
        {
            PopupSystemInfo(Localization.GetString("005000011"));
        }
    }

    /// <summary>
    /// Removes one ban slot, rebuilds the layout so the shorter content is measured, and scrolls
    /// back to the top.
    /// </summary>
    public void RemovePeopleFromBanList(GameObject obj)
    {
        m_BanListObjList.Remove(obj);
        MonoBehaviourSingleton<PoolManager>.Instance.Despawn(BAN_LIST_OBJ_TAG, obj);
        LayoutRebuilder.ForceRebuildLayoutImmediate(banListScrollRect.GetComponent<RectTransform>());
        banListSlider.value = 0.0f;
    }

    /// <summary>
    /// Marks each ticked mail as state 3 in the cache, so later rebuilds skip it, and then removes
    /// and despawns its slot. checkBoxTickedMailList is read but not changed here, and
    /// ClearTickedMails empties it afterwards.
    /// </summary>
    private void DealWithSuccessDeleteMails()
    {
        foreach (var mailObj in checkBoxTickedMailList)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data[mailObj.name].state = 3;
            var mailSlotScript = mailObj.GetComponent<Mail_OneSlot>();
            mailSlotScript.mailListData.state = 3;
            m_MailObjDic.Remove(mailObj.name);
            m_MailObjList.Remove(mailObj);
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(MAIL_OBJ_TAG, mailObj);
        }
    }

    /// <summary>
    /// Every message in this panel uses a confirm dialog with the same localized title.
    /// </summary>
    private void PopupSystemInfo(string contentMessage)
    {
        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), contentMessage, MessageType.Confirm);
    }
}
