/*
 * Draws one row of the friend screens and handles its buttons: gifting and receiving stamina,
 * deleting a friend, applying, accepting or rejecting a request, and opening a player-info popup.
 * Callers fill the row with SetInfo and SetLeaderInfo, then call RefreshFreindUI with a slot type
 * that picks which child section is visible. Handlers take the target uid from gameObject.name,
 * which SetInfo sets. The gift, apply, accept and reject handlers call GameAPI and, on success,
 * edit its cached friend, request and recommend lists before asking the Mail panel to redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Friend_OneSlot : MonoBehaviour {

    #region Unity function
    public GameObject charIconObj;
    public Text friendNameText;
    public GameObject playerLvObj;
    public GameObject lastLoginTimeObj;
    public GameObject friendListObj;
    public GameObject receiveStrBtn;
    public GameObject sentStrBtn;
    public GameObject deleteBtn;
    public GameObject addFriendObj;
    public GameObject applyBtn;
    public GameObject verifyObj;
    public GameObject acceptBtn;
    public GameObject rejectBtn;
    public GameObject friendInfoColliderObj;
    public Image redPointImg;
    #endregion

    #region private
    APIClass.Friend_List.Friend_List_Data friendListData;
    string uid;
    string nickname;
    int lv;
    int lastLoginTime;
    /// <summary>
    /// Leader unit shown in the character frame; these stay at their default values until
    /// SetLeaderInfo is called.
    /// </summary>
    string leaderID;
    int leader_lv;
    int leader_star_lv;
    int leader_quality_lv;
    bool canSentStr;
    /// <summary>
    /// The gift and receive flags only tint their buttons and toggle raycasts in OpenBtnObj;
    /// OnClick does not read them.
    /// </summary>
    bool canReceiveStr;
    /// <summary>
    /// When true, a successful apply leaves the recommend list untouched.
    /// </summary>
    bool fromSearchPlayer;
    /// <summary>
    /// Shows the red point, but only when the row is drawn in VerifyFriend mode.
    /// </summary>
    bool isNew;
    //FrinedList 的角色會有 二種狀態，一個是正式朋友，一個是新加朋友
    #endregion
    #region private

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    void RegisterBtnsEvent()
    {
        // Every button shares OnClick, which tells them apart by comparing the clicked object
        // against each field.
        EventListenerScroll.Get(receiveStrBtn).onClick = OnClick;
        EventListenerScroll.Get(sentStrBtn).onClick = OnClick;
        EventListenerScroll.Get(deleteBtn).onClick = OnClick;
        EventListenerScroll.Get(applyBtn).onClick = OnClick;
        EventListenerScroll.Get(acceptBtn).onClick = OnClick;
        EventListenerScroll.Get(rejectBtn).onClick = OnClick;
        EventListenerScroll.Get(friendInfoColliderObj).onClick = OnClick;
    }
    void SetUILocalizationLabel()
    {
        // The level and login objects each carry a Title_Text and a Value_Text looked up by name;
        // only the titles are set here, and the values are filled in RefreshFreindUI.
        playerLvObj.GetComponent<Text>("Title_Text").text = ElneRo.Localization.GetString("005000024");
        lastLoginTimeObj.GetComponent<Text>("Title_Text").text = ElneRo.Localization.GetString("005000025");
        receiveStrBtn.GetComponent<Text>("Text").text = ElneRo.Localization.GetString("005000026");
        sentStrBtn.GetComponent<Text>("Text").text = ElneRo.Localization.GetString("005000027");
        deleteBtn.GetComponent<Text>("Text").text = ElneRo.Localization.GetString("005000008");
        applyBtn.GetComponent<Text>("Text").text = ElneRo.Localization.GetString("005000028");
        acceptBtn.GetComponent<Text>("Text").text = ElneRo.Localization.GetString("005000029");
        rejectBtn.GetComponent<Text>("Text").text = ElneRo.Localization.GetString("005000030");
    }
    void OnClick(GameObject go)
    {
        // The sound plays on every click, including clicks that then stop at the friend-count
        // check.
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common); //共通按鈕聲音
        if (go == receiveStrBtn)
        { //點擊領取體力
            // Receiving is handed to GameManager with the uid, and this slot handles no result for
            // it.
            ElneRo.MonoBehaviourSingleton<GameManager>.Instance.Friend_Receiveap(gameObject.name);
        }
        else if (go == sentStrBtn)
        { //點擊贈送體力
            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Friend_Giftap(gameObject.name, (isSuccess, errorCode, userData) =>
            { 
                if (isSuccess)
                { //贈送成功   
                    // Marks the cached friend entry as gifted today, changing local data instead
                    // of fetching the list again before the redraw.
                    ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data[gameObject.name].is_can_ap_gift_today = false;
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshFriendList();
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("005000020"), ElneRo.MessageType.Confirm);
                }
            });
        }
        else if (go == deleteBtn)
        { //點擊刪除
            // The popup gets the uid, the nickname, the level as text and the login label's
            // current text, so that label must already have been filled by RefreshFreindUI.
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.DeleteFriendConfirm, new object[] { gameObject.name, nickname, lv.ToString(), lastLoginTimeObj.GetComponent<Text>("Value_Text").text});
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.DeleteFriendConfirm);
        }
        else if (go == applyBtn)
        { //申請加對方為好友
            // Checked on the client before any request: when friend_count is equal to or above
            // friend_max_count, the message is shown and no request is sent.
            if (ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_count >= ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_max_count)
            { 
                ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("005000019"), ElneRo.MessageType.Confirm);
                return;
            }
            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Friend_Apply(gameObject.name, (isSuccess, errorCode, userData) => {
                if (isSuccess)
                {
                    //刪除 推薦清單的 顯示
                    if (!fromSearchPlayer)
                    {
                        // Only rows not opened from a player search drop their uid from the
                        // recommend list; the recommend view is redrawn in both cases.
                        ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.Remove(gameObject.name);
                    }
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshRecommendFriendList();
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("005000021"), ElneRo.MessageType.Confirm);
                }
            });
            
        }
        else if (go == acceptBtn)
        { //接受別人的好友申請
            if (ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_count >= ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_max_count)
            {
                ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("005000019"), ElneRo.MessageType.Confirm);
                return;
            }
            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Friend_Agree(gameObject.name, (isSuccess, errorCode, userData) => {
                if (isSuccess)
                {
                    // The agree response carries its own friend list. Each uid that is missing
                    // from the cached friend list is copied field by field into a new Friend_List
                    // entry, because the two response classes use different data types.
                    foreach (string uid in ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree().friend_list_data.Keys)
                    {
                        if (!ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.ContainsKey(uid))
                        { //依據協議， 缺少所以要自己補上　( 之前有 補上nickname key )
                            APIClass.Friend_List.Friend_List_Data data = new APIClass.Friend_List.Friend_List_Data();
                            APIClass.Friend_Agree.Friend_List_Data data2 = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree().friend_list_data[uid];
                            data.is_can_ap_gift_today = data2.is_can_ap_gift_today;
                            data.is_can_ap_receive_today = data2.is_can_ap_receive_today;
                            data.last_login = data2.last_login;
                            data.level = data2.level;
                            // The nickname gets a new object, filled member by member from the
                            // agree data.
                            data.nickname = new APIClass.Friend_List.Nickname();
                            data.nickname.is_default = data2.nickname.is_default;
                            data.nickname.sn_id = data2.nickname.sn_id;
                            data.nickname.str = data2.nickname.str;
                            data.vip_level = data2.vip_level;
                            data.leader_unit = data2.leader_unit;
                            data.leader_unit_lv = data2.leader_unit_lv;
                            data.leader_unit_quality_lv = data2.leader_unit_quality_lv;
                            data.leader_unit_star_lv = data2.leader_unit_star_lv;
                            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.Add(uid, data);
                        }
                    }
                    // The count is taken from the agree response, not from counting the entries
                    // copied above.
                    ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_count = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree().friend_count;

                    //從雙方的好友申請中刪除 
                    ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Remove(gameObject.name);
                    //也從推薦好友中刪除
                    if (ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.ContainsKey(gameObject.name))
                    {
                        ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.Remove(gameObject.name);
                    }

                    // The verify list, the friend-related totals and the tab red point are
                    // recomputed in that order, once all cached lists are updated.
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshVerifyFriendList();
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).CalculatePlayerPerfFriendRelatedData();
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshFriendTabRedPoint();
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("005000022"), ElneRo.MessageType.Confirm);
                }
            });
        }
        else if (go == rejectBtn)
        { //拒絕別人的好友申請
            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Friend_Reject(gameObject.name, (isSuccess, errorCode, userData) => {
                if (isSuccess)
                {
                    ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Remove(gameObject.name);
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshVerifyFriendList();
                }
            });
        }
        else if (go == friendInfoColliderObj)
        { //查看玩家資訊
            // Uses the uid field rather than gameObject.name; after SetInfo both hold the same
            // value.
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.PlayerInfo, new object[] { uid });
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.PlayerInfo);

        }
    }
    #endregion

    #region public
    /// <summary>
    /// Only stores the values and renames the GameObject; nothing is drawn until RefreshFreindUI.
    /// The optional flags default to false, so a plain call later shows both stamina buttons gray
    /// and no red point.
    /// </summary>
    public void SetInfo(string _uid, string _nickname, int _lv, int _lastLoginTime, bool _canSentStr = false ,bool _canReceiveStr = false, bool _fromSearchPlayer = false, bool _isNew = false)
    {
        uid = _uid;
        nickname = _nickname;
        lv = _lv;
        lastLoginTime = _lastLoginTime;
        canSentStr = _canSentStr;
        canReceiveStr = _canReceiveStr;
        fromSearchPlayer = _fromSearchPlayer;
        isNew = _isNew;
        gameObject.name = uid;
    }
    public void SetLeaderInfo(string id, int lv, int star_lv, int quality_lv)
    {
        leaderID = id;
        leader_lv = lv;
        leader_star_lv = star_lv;
        leader_quality_lv = quality_lv;
    }

    public void RefreshFreindUI(ENUM.FRIEND_ONESLOT_TYPE friendOneSlotType)
    {
        //根據狀態讓不同區域顯示
        foreach (ENUM.FRIEND_ONESLOT_TYPE type in System.Enum.GetValues(typeof(ENUM.FRIEND_ONESLOT_TYPE)))
        {
            // Each enum value other than None must match the name of a child under this transform.
            // The child equal to friendOneSlotType is activated and all others are hidden, so
            // VerifyFriend shows only the VerifyFriend child.
            if (type != ENUM.FRIEND_ONESLOT_TYPE.None)
                transform.Find(type.ToString()).gameObject.SetActive(type == friendOneSlotType); //ex: 當固定 Metarial角色 顯示 FriendList 專有旳觀感， 用enum 切分
        }

        charIconObj.GetComponent<CharacterFrame>().SetInfo(leaderID, leader_lv, leader_star_lv, leader_quality_lv);
        friendNameText.text = nickname;
        playerLvObj.GetComponent<Text>("Value_Text").text = lv.ToString();
        SetLastLoginTimeLabel();
        OpenBtnObj(sentStrBtn, canSentStr);
        OpenBtnObj(receiveStrBtn, canReceiveStr);
        redPointImg.gameObject.SetActive(isNew && friendOneSlotType == ENUM.FRIEND_ONESLOT_TYPE.VerifyFriend);
    }
    #endregion

    #region UI
    void OpenBtnObj(GameObject btnObj, bool open)
    {
        // A closed button is tinted gray and its Image stops taking UI raycasts; an open one goes
        // back to white and takes raycasts again.
        btnObj.GetComponent<Image>("Image").color = open ? Color.white : Color.gray;
        btnObj.GetComponent<Image>("Image").raycastTarget = open;
    }

    void SetLastLoginTimeLabel()
    {
        System.DateTime nTime = ElneRo.Utility.ReturnTimestamp(lastLoginTime);
        System.TimeSpan nSpan = System.DateTime.Now.Subtract(nTime);
        // Truncated minutes since last login pick the format: below 1 counts as just now, below 60
        // shows minutes, 125 shows 125 / 60 = 2 hours, and 2900 shows 2900 / 1440 = 2 days.
        int diffMinutes = (int) nSpan.TotalMinutes;
        string value = "";
        if (diffMinutes < 1) value =  string.Format(ElneRo.Localization.GetString("005000034")); // 剛剛
        else if (diffMinutes < 60) value =  string.Format(ElneRo.Localization.GetString("005000033"), diffMinutes); // min前
        else if (diffMinutes < 1440) value =  string.Format(ElneRo.Localization.GetString("005000032"), diffMinutes / 60); // hr前
        else value =  string.Format(ElneRo.Localization.GetString("005000031"), diffMinutes / 1440); //day前
        lastLoginTimeObj.GetComponent<Text>("Value_Text").text = value;
    }
    #endregion
}
