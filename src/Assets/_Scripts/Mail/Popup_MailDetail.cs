/*
 * Shows one mail in a popup and lets the player take its attachments. SetInfo stores the mail id
 * and the slot GameObject that opened the popup, and looks up the list entry. In then loads item
 * master data and requests the mail detail. Only on success does it fill the text, attachments and
 * expiry timer, mark an unread mail as read locally, and show the panel. While the timer runs,
 * Update counts the remaining time down each frame and closes the popup at expiry. Closing,
 * receiving and expiring all refresh the originating slot.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using MasterClass;
using UnityEngine.UI.Extensions;
using ENUM;
using ElneRo;

public class Popup_MailDetail : GamePanel
{
    public GameObject   subjectObj;
    public GameObject   senderObj;
    public GameObject   detailsObj;
    public GameObject   attachmentObj;
    public GameObject   leftArrowObj;
    public GameObject   rightArrowObj;
    public GameObject   itemObj;
    public GameObject   itemLayoutObj;
    public GameObject   confirmBtn;
    public GameObject   closeBtn;
    public Text         reciprocalTimeText;
    public Text         reciprocalTimeHintText;
    public Text         mailContentText;
    public ScrollSnap   itemSnap;

    /// <summary>
    /// The row that opened the popup. Every close path calls RefreshMailUI on it, so it must carry
    /// a Mail_OneSlot.
    /// </summary>
    private GameObject targetSlotObj;

    private APIClass.Mail_List.Mail_List_Data mailListData;
    private APIClass.Mail_Detail mailDetail;
    private int mailId;
    /// <summary>
    /// Seconds from expiry to now. The value is negative while the mail is still valid and grows
    /// toward zero as Update adds frame time.
    /// </summary>
    private double reciprocalTime;
    private bool startCheckTime;

    //MasterData
    private Dictionary<string, Item_Data> item_data;

    /// <summary>
    /// Number of attachments per page of the snap scroll; each group gets its own layout object.
    /// </summary>
    private readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 7;
    private readonly string ITEM_LAYOUT_OBJ_TAG = "ITEM_LAYOUT_OBJ_TAGTAG";
    private readonly string ITEM_OBJ_TAG = "ITEM_OBJ_TAG";

    private List<GameObject> m_ItemLayoutObjList = new List<GameObject>();
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    /// <summary>
    /// Master data loaded for this popup, released again in Out.
    /// </summary>
    private List<MasterData> masterDataList = new List<MasterData>();

    private void SetMasterData()
    {
        item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data, masterDataList);
    }

    #region UI

    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    void Update()
    {
        CheckReciprocalTime();
    }

    protected override void OnOut()
    {
        Reset();
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(subjectObj, "Title_Text").text = Localization.GetString("005000035");
        Utility.GetComponent<Text>(senderObj, "Title_Text").text = Localization.GetString("005000036");
        reciprocalTimeHintText.text = Localization.GetString("005000039");
    }

    private void RegisterBtnsEvent()
    {
        EventListenerScroll.Get(closeBtn).onClick = OnClick;
        EventListenerScroll.Get(confirmBtn).onClick = OnClick;
        itemSnap.onPageChange += OnPageChange;
    }

    #endregion
    #region Button Event

    private void OnClick(GameObject go)
    {
        string seStr = (go == closeBtn) ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(seStr);
        // The slot is refreshed first, so its icons reflect the read state set in In.
        if (go == closeBtn)
        {
            //refresh one slot UI
            targetSlotObj.GetComponent<Mail_OneSlot>().RefreshMailUI();
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.MailDetail);
            Reset();
        }
        else if (go == confirmBtn)
        {
            CheckAttachmentReceiveStatus();
        }
    }

    #endregion
    #region implements
    public override void SetInfo(params object[] _data)
    {
        mailId = (int)_data[0];
        targetSlotObj = (GameObject)_data[1];
        mailListData = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data[mailId.ToString()];
    }

    public override void In()
    {
        SetMasterData();

        GameAPI.Instance.Mail_Detail(mailId, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                // Clears pooled items from any earlier mail before new ones are spawned.
                Reset();

                mailDetail = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Detail();

                // Only the local list entry changes here; the row's red dot goes away when the
                // slot is refreshed.
                if (mailListData.state == (int)ENUM.MailState.IsNotRead)
                    mailListData.state = (int)ENUM.MailState.IsRead;

                CheckAttachment();
                SetTextLabel();

                base.In();
            }
        },lockButton: true);
    }

    private void Reset()
    {
        // Stops the timer and returns the spawned item and layout objects to their pools.
        startCheckTime = false;

        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(masterDataList);

        base.Out(action);
    }

    private void OnPageChange(int page)
    {
        // The left arrow hides on the first page and the right arrow on the last; with a single
        // page (MaxPage 1) both hide.
        leftArrowObj.SetActive(!(page == 0));
        rightArrowObj.SetActive(!(page == itemSnap.MaxPage - 1));
    }

    #endregion
    #region private area

    private void CheckReciprocalTime()
    {
        if (startCheckTime)
        {
            if (reciprocalTime < 0)
            {
                // Colors: under 5 minutes left is red, up to an hour is yellow, and longer is
                // green. Example: reciprocalTime -93784 gives splitTime 93784, day 1 with 7384
                // left, hour 2 with 184 left, and min 3. The localized format gets 1, 2, 3, and
                // the seconds are dropped.
                int splitTime = (int)System.Math.Abs(reciprocalTime);
                if (splitTime < 300)
                {
                    reciprocalTimeText.color = Color.red;
                }
                else if (splitTime <= 3600)
                {
                    reciprocalTimeText.color = Color.yellow;
                }
                else
                {
                    reciprocalTimeText.color = Color.green;
                }
                int day = splitTime / 86400;
                splitTime -= day * 60 * 60 * 24;
                int hour = splitTime / 3600;
                splitTime -= hour * 60 * 60;
                int min = splitTime / 60;

                string resultString = string.Format(Localization.GetString("005000041"), day, hour, min);
                reciprocalTimeText.text = resultString;
                // Adding frame time moves the value toward zero, so the countdown runs without
                // rereading the clock.
                reciprocalTime += Time.deltaTime;
            }
            else
            {
                // At or past expiry the timer is switched off, so the close below runs once.
                reciprocalTimeText.color = Color.red;
                reciprocalTimeText.text = "0";
                startCheckTime = false;

                CloseSelfPanelAndRefreshSlotUI();
            }
        }
    }

    private void SetReciprocalTime(int value)
    {
        // An expired_at of 0 means no time limit: the timer text and the hint's parent are hidden
        // and the countdown stays off.
        reciprocalTimeText.gameObject.SetActive(!(value == 0));
        reciprocalTimeHintText.transform.parent.gameObject.SetActive(!(value == 0));

        if (value != 0)
        {
            startCheckTime = true;
            //計算出有多久需要到期的時間
            System.DateTime endTime = ElneRo.Utility.ReturnTimestamp(value);
            var timeTaken = System.DateTime.Now.Subtract(endTime);
            // Now minus end time, so a future expiry yields a negative number of seconds.
            reciprocalTime = timeTaken.TotalSeconds;
        }
    }

    private double GetTimeDifferencesInTimeSpanInSeconds(int value)
    {
        //計算出有多久需要到期的時間
        System.DateTime endTime = ElneRo.Utility.ReturnTimestamp(value);
        var timeTaken = System.DateTime.Now.Subtract(endTime);
        return timeTaken.TotalSeconds;
    }

    private string GetReciprocalTime()
    {
        int splitTime = (int)System.Math.Abs(reciprocalTime);
        //24hr = 24 * 60 * 60 = 86,400

        int hour = splitTime / 3600;
        splitTime -= hour * 60 * 60;

        int min = splitTime / 60;
        int sec = splitTime % 60;
        return string.Format("{0:D2}", hour) + ":" + string.Format("{0:D2}", min) + ":"
               + string.Format("{0:D2}", sec);
    }

    private void CheckAttachmentReceiveStatus()
    {
        // Only a mail with attachments not yet received contacts the server; otherwise confirm
        // just closes the popup.
        if (mailListData.is_attach && !(mailListData.state == (int)ENUM.MailState.IsReceived))
        {
            GameAPI.Instance.Mail_Receive(new int[] { mailId }, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    // On success, the local state is set to received. Each item reward in
                    // GameAPI's receive list is then added to the player's items through
                    // DataManager; other reward types are not added here.
                    mailListData.state = (int)ENUM.MailState.IsReceived;

                    //有領到的需要更改放在DataManager的資料
                    foreach (var one in ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Receive().receive_list)
                    {
                        if (one.reward_type == (int)ENUM.RewardIdType.Item)
                        {
                            ElneRo.MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(one.reward_id, one.quantity);
                        }
                    }

                    CloseSelfPanelAndRefreshSlotUI();

                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"),Localization.GetString("005000017"), MessageType.Confirm);
                }
                else
                {
                    // On failure the popup stays open and only the slot is redrawn.
                    targetSlotObj.GetComponent<Mail_OneSlot>().RefreshMailUI();
                }
            },lockButton: true);
        }
        else
        {
            //沒有附加物直接關閉該面板
            CloseSelfPanelAndRefreshSlotUI();
        }

        // This runs right after the request is sent, not inside its callback, so the pooled
        // attachment objects go back before the reply arrives.
        Reset();
    }

    private void CheckAttachment()
    {
        // The button shows the receive label and the green sprite only while attachments remain
        // unclaimed; otherwise it gets the other label and the red sprite.
        var isCanReceive = mailListData.is_attach && !(mailListData.state == (int)ENUM.MailState.IsReceived);
        attachmentObj.SetActive(mailListData.is_attach);
        Utility.GetComponent<Text>(confirmBtn, "Text").text = isCanReceive ? Localization.GetString("005000006") : Localization.GetString("005000037");
        Utility.GetComponent<Image>(confirmBtn, "Image").sprite = isCanReceive ?
        SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_ONE) : SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);

        // Without attachments, the detail area grows from 324 to 550 high to take the space of the
        // hidden attachment row.
        detailsObj.GetComponent<RectTransform>().sizeDelta = mailListData.is_attach ? new Vector2(1044, 324) : new Vector2(1044, 550);

        if (mailListData.is_attach)
        {
            CreateAttachmentAndSetInfo();
        }
    }

    private void CreateAttachmentAndSetInfo()
    {
        GameObject createdItemLayoutObj = null;

        for (int i = 0; i < mailDetail.attachment.Length; i++)
        {
            // A new layout starts at indices 0, 7, 14 and so on. For example, 9 attachments give
            // two layouts holding 7 and 2 items. Index 0 always opens a layout, so
            // createdItemLayoutObj is set before it is used.
            if (i % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0)
            {
                createdItemLayoutObj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG, itemLayoutObj, m_ItemLayoutObjList);
                createdItemLayoutObj.transform.SetParent(itemLayoutObj.transform.parent);
                createdItemLayoutObj.SetActive(true);
            }

            GameObject createItemObj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
            Item_OneSlot item_oneslot = createItemObj.GetComponent<Item_OneSlot>();
            createItemObj.transform.SetParent(createdItemLayoutObj.transform);
            createItemObj.transform.localScale = new Vector3(0.7f,0.7f,1);

            // Item rewards whose item type is TrainingMethod or Event also pass reward_lv. All
            // item rewards get long-press detail; other reward types do not.
            if (mailDetail.attachment[i].reward_type == (int)RewardIdType.Item)
            {
                if (DataManager.Instance.GetItemType(mailDetail.attachment[i].reward_id) == (int)ENUM.ItemOneSlotType.TrainingMethod ||
                    DataManager.Instance.GetItemType(mailDetail.attachment[i].reward_id) == (int)ENUM.ItemOneSlotType.Event)
                {
                    item_oneslot.SetInfo(mailDetail.attachment[i].reward_id,
                        mailDetail.attachment[i].quantity, 
                        mailDetail.attachment[i].reward_lv,
                        (ItemOneSlotType)mailDetail.attachment[i].reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    item_oneslot.SetInfo(mailDetail.attachment[i].reward_id,
                        mailDetail.attachment[i].quantity, 
                        (ItemOneSlotType)mailDetail.attachment[i].reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                item_oneslot.SetInfo(mailDetail.attachment[i].reward_id, mailDetail.attachment[i].quantity,
                                     (ItemOneSlotType)mailDetail.attachment[i].reward_type);
            }

            // Each item shows the received overlay once the mail's state is received.
            createItemObj.transform.Find("AlreadyReceive").gameObject.SetActive(mailListData.is_attach && mailListData.state == (int)MailState.IsReceived);

            Utility.GetComponent<Text>(createItemObj, "AlreadyReceive/Text").text = Localization.GetString("005000042");

            createItemObj.SetActive(true);
        }
    }

    private void SetTextLabel()
    {
        SetSubject();
        SetSender();
        SetDetails();
        SetReciprocalTime(mailListData.expired_at);
    }

    private void SetSubject()
    {
        Utility.GetComponent<Text>(subjectObj, "Value_Text").text = Localization.GetString(mailDetail.subject);
    }

    private void SetSender()
    {
        Utility.GetComponent<Text>(senderObj, "Value_Text").text = Localization.GetString(mailDetail.sender);
    }

    private void SetDetails()
    {
        // The creation time is appended on a new line after padding spaces, below the mail body.
        string spaceToCreateTimeTetx = "\n                               ";
        string mailCreateTime = spaceToCreateTimeTetx + ElneRo.Utility.ReturnTimestamp(mailListData.created_at).ToString("yyyy/MM/dd HH:mm");
        string str = Localization.GetString(mailDetail.content);
        mailContentText.text = str + mailCreateTime;
    }

    private void CloseSelfPanelAndRefreshSlotUI()
    {
        // Refreshes the slot and the Mail tab's red point before the popup closes.
        targetSlotObj.GetComponent<Mail_OneSlot>().RefreshMailUI();
        PanelManager.Instance.GetPanelScript<Mail_Main>(GamePanelType.Mail,PanelType.Main).RefreshRightMailTabRedPoint();
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.MailDetail);
    }

    #endregion
}
