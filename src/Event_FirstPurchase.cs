/*
 * Drives a first-purchase event panel that shows two reward tiers from the event reward list
 * cached in GameAPI. The first key of first_activity_data feeds the right-top board and the
 * lower-reward image, and the last key feeds the right-bottom board and the higher-reward image.
 * Initial clears pooled reward slots, fills the image area and both boards, then freezes the
 * layout and selects the default board. Clicking a board moves the highlight, the sibling order,
 * the visible image and the character id used by the detail button to that board. A confirm click
 * either claims a waiting reward through the server, which may close the event tab, or opens the
 * purchase panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using UnityEngine.Events;
using UnityEngine.UI;

public class Event_FirstPurchase : EventInfo, IReset, IInitial
{
    /// <summary>
    /// Layout group that arranges the two boards; SelectDefaultBoard disables it after one forced
    /// rebuild, so later sibling reordering changes only draw order and not the boards' positions.
    /// </summary>
    public VerticalLayoutGroup gridScript;

    public GameObject rightTopBoardObj;
    public GameObject rightTopConfirmBtnObj;
    public GameObject rightTopRewardObj;
    /// <summary>
    /// ChangeToSelectedBoard indexes entries 0 and 1 here and in rightBotSelectEffect, so both
    /// arrays need at least two elements.
    /// </summary>
    public GameObject[] rightTopSelectEffect;
    public Text rightTopTitleText;
    public Text rightTopHintText;

    public GameObject rightBotBoardObj;
    public GameObject rightBotConfirmBtnObj;
    public GameObject rightBotRewardObj;
    public GameObject[] rightBotSelectEffect;
    public Text rightBotTitleText;
    public Text rightBotHintText;

    public GameObject lowerRewardHintObj;
    public GameObject higherRewardHintObj;
    public RawImage lowerRewardRawImage;
    public RawImage higherRewardRawImage;

    public GameObject helpBtnObj;
    public GameObject charDetailInfoBtnObj;
    /// <summary>
    /// Character id passed to the unit info panel; SetDetailCharId rewrites it on every board
    /// selection, so it always follows the selected board.
    /// </summary>
    private string detailCharId;

    /// <summary>
    /// Collects every reward slot spawned into either board, so Reset can return all of them to the
    /// pool under the same tag.
    /// </summary>
    private List<GameObject> m_EventFirstPurchaseRewardList = new List<GameObject>();
    private readonly string EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG = "EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// Mirrors the integer receiving_status from the server data by casting, so the member order
    /// fixes the values: HIDE is 0, WAIT_FOR_RECEIVE 1, GOTO_PURCHASE 2, RECEIVED 3.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        HIDE,
        WAIT_FOR_RECEIVE,
        GOTO_PURCHASE,
        RECEIVED,
    }

    /// <summary>
    /// Hooks the six clickable objects to the single dispatcher when the component wakes, before
    /// Initial runs.
    /// </summary>
    private void Awake()
    {
        RegisterBtnsEvent();
    }

    private void RegisterBtnsEvent()
    {
        // Plain assignment replaces any earlier onClick handler on these objects instead of adding
        // another one.
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
        EventListener.Get(charDetailInfoBtnObj).onClick = OnClickFunction;

        EventListener.Get(rightTopBoardObj).onClick = OnClickFunction;
        EventListener.Get(rightBotBoardObj).onClick = OnClickFunction;

        EventListener.Get(rightTopConfirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(rightBotConfirmBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// The common sound plays before the object comparisons, so it plays for every click, even one
    /// that matches no branch.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (clickedObj == helpBtnObj)
        {
            // Help text is read only from the first activity entry, and the popup opens only when
            // Utility.StringCheck accepts that text.
            string dataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.First();
            if (Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[dataKey].help))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[dataKey].help);                                 
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
        else if (clickedObj == charDetailInfoBtnObj)
        {
            // Uses whichever character id the most recent board selection stored.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main, detailCharId);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo);
        }
        else if (clickedObj == rightTopBoardObj)
        {
            ChangeToSelectedBoard(true);
        }
        else if (clickedObj == rightBotBoardObj)
        {
            ChangeToSelectedBoard(false);
        }
        else if (clickedObj == rightTopConfirmBtnObj)
        {
            ClickConfirmBtn(true);
        }
        else if (clickedObj == rightBotConfirmBtnObj)
        {
            ClickConfirmBtn(false);
        }
    }

    /// <summary>
    /// Must run before RefreshUI, because CreateItems only appends to the slot list. Re-enabling
    /// the layout group lets the boards be laid out again for the new content.
    /// </summary>
    public void Reset()
    {
        gridScript.enabled = true;

        lowerRewardHintObj.SetActive(false);
        higherRewardHintObj.SetActive(false);

        lowerRewardRawImage.texture = null;
        higherRewardRawImage.texture = null;

        rightTopConfirmBtnObj.SetActive(false);
        rightBotConfirmBtnObj.SetActive(false);

        // 回收物件
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventFirstPurchaseRewardList);
    }

    public void Initial(params object[] data)
    {
        // Order matters: Reset clears the previous opening, RefreshUI rebuilds the boards, and
        // CheckInitIAP then shows the confirm buttons that Reset hid.
        Reset();
        RefreshUI();
        CheckInitIAP();
    }

    private void RefreshUI()
    {
        SetLeftBoard();
        SetRightTopBoard();
        SetRightBotBoard();
        // Runs after both boards are filled, so the forced layout rebuild measures their final
        // content.
        SelectDefaultBoard();
    }

    private void CheckInitIAP()
    {
        rightTopConfirmBtnObj.SetActive(true);
        rightBotConfirmBtnObj.SetActive(true);
    }

    /// <summary>
    /// The default comes from the first entry's is_default: true selects the top board, false
    /// selects the bottom one. For example, is_default false highlights the bottom board and shows
    /// the higher-reward image.
    /// </summary>
    private void SelectDefaultBoard()
    {
        // Like every Keys.First() and Keys.Last() lookup here, this assumes first_activity_data
        // has at least one entry, because LINQ First and Last throw on an empty sequence.
        string dataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.First();
        APIClass.Event_First_Reward_List.First_Activity_Data firstDataInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[dataKey];

        // Settles the layout immediately and then disables the group so the positions stay fixed;
        // with the group still enabled, the SetAsFirstSibling and SetAsLastSibling calls would
        // swap the boards' positions.
        LayoutRebuilder.ForceRebuildLayoutImmediate(gridScript.gameObject.GetComponent<RectTransform>());
        gridScript.enabled = false;

        ChangeToSelectedBoard(firstDataInfo.is_default);
    }

    /// <summary>
    /// Loads both the lower (first key) and the higher (last key) image and hint now;
    /// ChangeToSelectedBoard later decides which pair is visible.
    /// </summary>
    private void SetLeftBoard()
    {
        string firstDataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.First();
        string lastDataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.Last();

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[firstDataKey].img_url + "tw", lowerRewardRawImage);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[lastDataKey].img_url + "tw", higherRewardRawImage);

        // top_text is passed to Localization as a key, and the label is the child named "Text"
        // under each hint object.
        Utility.GetComponent<Text>(lowerRewardHintObj, "Text").text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[firstDataKey].top_text);
        Utility.GetComponent<Text>(higherRewardHintObj, "Text").text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[lastDataKey].top_text);
    }

    /// <summary>
    /// The top board is always activated, even when its entry's status is HIDE; only the bottom
    /// board checks for HIDE.
    /// </summary>
    private void SetRightTopBoard()
    {
        string firstDataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.First();
        APIClass.Event_First_Reward_List.First_Activity_Data firstDataInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[firstDataKey];

        rightTopBoardObj.SetActive(true);
        rightTopTitleText.text = Localization.GetString(firstDataInfo.title_text);
        rightTopHintText.text = Localization.GetString(firstDataInfo.description);

        Utility.GetComponent<Text>(rightTopConfirmBtnObj, "Text").text = GetBtnString(firstDataInfo.receiving_status);

        // Only GOTO_PURCHASE gets the yellow sprite. Every other status, RECEIVED included, gets
        // red, and RECEIVED is then also tinted gray below.
        string confirmBtnSpriteName = firstDataInfo.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? 
            CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
        Utility.GetComponent<Image>(rightTopConfirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(confirmBtnSpriteName);

        Color btnSpriteColor = firstDataInfo.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ?  Color.gray : Color.white;
        Utility.SetColor(rightTopConfirmBtnObj.transform, btnSpriteColor);
        // The red dot shows only while a reward is waiting to be claimed.
        rightTopConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(firstDataInfo.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        CreateItems(firstDataKey, rightTopRewardObj);
    }

    private void SetRightBotBoard()
    {
        string dataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.Last();
        APIClass.Event_First_Reward_List.First_Activity_Data firstDataInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[dataKey];

        // A hidden bottom tier returns before any slots are created. When the data has a single
        // key, First and Last are the same key, so both boards show the same entry.
        if (firstDataInfo.receiving_status == (int)BUTTON_RECEVIE_STATUS.HIDE)
        {
            rightBotBoardObj.SetActive(false);
            return;
        }

        rightBotBoardObj.SetActive(true);
        rightBotTitleText.text = Localization.GetString(firstDataInfo.title_text);
        rightBotHintText.text = Localization.GetString(firstDataInfo.description);

        Utility.GetComponent<Text>(rightBotConfirmBtnObj, "Text").text = GetBtnString(firstDataInfo.receiving_status);

        string confirmBtnSpriteName = firstDataInfo.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ?
            CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
        Utility.GetComponent<Image>(rightBotConfirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(confirmBtnSpriteName);

        Color btnSpriteColor = firstDataInfo.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;
        Utility.SetColor(rightBotConfirmBtnObj.transform, btnSpriteColor);
        rightBotConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(firstDataInfo.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        CreateItems(dataKey, rightBotRewardObj);
    }

    /// <summary>
    /// Maps a status to its localized button label; HIDE, or any value outside the enum, yields an
    /// empty string.
    /// </summary>
    private string GetBtnString(int btnReceivingStatus)
    {
        string btnString = string.Empty;
        switch ((BUTTON_RECEVIE_STATUS)btnReceivingStatus)
        {
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                btnString = Localization.GetString("005000026");
                break;
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                btnString = Localization.GetString("041000014");
                break;
            case BUTTON_RECEVIE_STATUS.RECEIVED:
                btnString = Localization.GetString("005000042");                
                break;
        }
        return btnString;
    }

    private void CreateItems(string activityKey, GameObject targetRewardObj)
    {
        // Spawns one pooled slot per reward in the entry's reward_list under the target board,
        // recording each slot in the shared list for Reset.
        foreach (APIClass.Event_First_Reward_List.First_Activity_Data.Reward_List dataInfo in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[activityKey].reward_list)
        {
            GameObject rewardObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, targetRewardObj, m_EventFirstPurchaseRewardList);
            // Passing true lets the search find the slot component even on an inactive child; the
            // slot object is activated only after it is filled.
            Item_OneSlot rewardScript = rewardObj.GetComponentInChildren<Item_OneSlot>(true);            

            // Only character-type rewards get long-press details. Among them, those whose item
            // type lookup is character or pet also pass reward_lv to SetInfo.
            if(dataInfo.reward_type == (int)ENUM.ItemOneSlotType.Charater)
            {
                // 等於寵物 或 升階後的物件
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(dataInfo.reward_id) == (int)CONST.REWARD_ITEM_TYPE.Charater ||
                    MonoBehaviourSingleton<DataManager>.Instance.GetItemType(dataInfo.reward_id) == (int)CONST.REWARD_ITEM_TYPE.Pet)
                {
                    rewardScript.SetInfo(dataInfo.reward_id, dataInfo.quantity, dataInfo.reward_lv, (ENUM.ItemOneSlotType)dataInfo.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    rewardScript.SetInfo(dataInfo.reward_id, dataInfo.quantity, (ENUM.ItemOneSlotType)dataInfo.reward_type).EnableLongPressShowItemDetail();
                }                                
            }
            else
            {
                rewardScript.SetInfo(dataInfo.reward_id, dataInfo.quantity, (ENUM.ItemOneSlotType)dataInfo.reward_type);
            }

            rewardObj.SetActive(true);
        }
    }

    /// <summary>
    /// Called by board clicks and by SelectDefaultBoard. The selected board becomes the last
    /// sibling so it draws on top, and the other board becomes the first.
    /// </summary>
    public void ChangeToSelectedBoard(bool isRightTopBoard)
    {
        for (int i = 0; i < 2; i++)
        {
            rightTopSelectEffect[i].SetActive(isRightTopBoard);
            rightBotSelectEffect[i].SetActive(!isRightTopBoard);
        }

        if (isRightTopBoard)
        {
            rightTopBoardObj.transform.SetAsLastSibling();
            rightBotBoardObj.transform.SetAsFirstSibling();
        }
        else
        {
            rightTopBoardObj.transform.SetAsFirstSibling();
            rightBotBoardObj.transform.SetAsLastSibling();
        }

        // The lower image and hint belong to the top board and the higher pair to the bottom
        // board, so exactly one pair is visible at a time.
        lowerRewardRawImage.gameObject.SetActive(isRightTopBoard);
        lowerRewardHintObj.SetActive(isRightTopBoard);

        higherRewardRawImage.gameObject.SetActive(!isRightTopBoard);
        higherRewardHintObj.SetActive(!isRightTopBoard);

        SetDetailCharId(isRightTopBoard);
    }

    /// <summary>
    /// The top board maps to the first key and the bottom board to the last, matching the boards
    /// built in RefreshUI.
    /// </summary>
    private void SetDetailCharId(bool isRightTopBoard)
    {
        string dataKey;
        if(isRightTopBoard)
        {
            dataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.First();
        }
        else
        {
            dataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.Last();
        }
        
        detailCharId = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[dataKey].detail_char_id;
    }

    /// <summary>
    /// The top button uses the first key and the bottom button the last. WAIT_FOR_RECEIVE claims
    /// through the server, GOTO_PURCHASE opens the IAP panel, and HIDE or RECEIVED does nothing.
    /// </summary>
    private void ClickConfirmBtn(bool isRightTopConfirmBtn)
    {
        string firstDataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.First();
        string lastDataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.Last();
        string activityKey = isRightTopConfirmBtn ? firstDataKey : lastDataKey;
        APIClass.Event_First_Reward_List.First_Activity_Data firstDataInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[activityKey];

        switch ((BUTTON_RECEVIE_STATUS)firstDataInfo.receiving_status)
        {
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                // On success, the cached status is set to RECEIVED before CheckCloseFirstTab reads
                // it, so that method sees this tier as claimed. On failure nothing changes and the
                // button keeps its state.
                MonoBehaviourSingleton<GameAPI>.Instance.Event_First_Transaction_Receive(
                    event_id,
                    activityKey,                    
                    delegate (bool isSuccess, int errorCode, object userData)
                    {
                        if (isSuccess)
                        {
                            MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[activityKey].receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                            ShowCommonObtain();
                            CheckCloseFirstTab(isRightTopConfirmBtn);
                        }
                    });
                break;
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);                
                break;
        }
    }

    private void ShowCommonObtain()
    {
        // Reads the response cached by the receive call that just succeeded; the array is sized to
        // receive_list, so an empty list still opens the obtain display with no items.
        CLASS.ItemInfo[] rewardInfo = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction_Receive().receive_list.Length];
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction_Receive().receive_list.Length; ++i)
        {
            var info = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction_Receive().receive_list[i];
            rewardInfo[i] = new CLASS.ItemInfo(info.reward_id, (ENUM.ItemOneSlotType)info.reward_type, info.quantity, info.reward_lv);
        }

        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(rewardInfo);
    }

    /// <summary>
    /// The tab closes once both tiers are settled. After a top claim, the bottom tier must be
    /// RECEIVED or HIDE; after a bottom claim, the top tier must be RECEIVED. Example: claiming top
    /// while bottom is WAIT_FOR_RECEIVE keeps the panel open and only grays the top button.
    /// </summary>
    private void CheckCloseFirstTab(bool isRightTopConfirmBtn)
    {
        bool isClosedFirstTab = false;

        string firstDataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.First();
        string lastDataKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys.Last();
        string activityKey = isRightTopConfirmBtn ? firstDataKey : lastDataKey;
        APIClass.Event_First_Reward_List.First_Activity_Data firstDataInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[activityKey];

        if (isRightTopConfirmBtn)
        {
            if(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[lastDataKey].receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ||
                MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[lastDataKey].receiving_status == (int)BUTTON_RECEVIE_STATUS.HIDE)
            {
                isClosedFirstTab = true;
            }
        }
        else
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[firstDataKey].receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED)
            {
                isClosedFirstTab = true;
            }
        }
        
        if(isClosedFirstTab)
        {            
            // Drops this panel from the past-panel record, then reports to the server. Success
            // resets the event tabs with true. Failure forces the cached received_status to 2 and
            // resets the tabs with false and this event id.
            MonoBehaviourSingleton<GamePanelManager>.Instance.RemovePastPanel(ENUM.GamePanelType.FirstPurchase);

            MonoBehaviourSingleton<GameAPI>.Instance.Event_First_Transaction(
                delegate (bool isSuccess, int errorCode, object userData)
                {
                    if (isSuccess)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).ResetTabs(true);
                    }
                    else
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().received_status = 2;
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).ResetTabs(false, event_id);
                    }
                });
        }
        else
        {
            if (isRightTopConfirmBtn)
            {
                // Only the label, tint and red dot are updated, and the sprite set during refresh
                // is kept. The status is already RECEIVED here, so the label is the received text.
                Utility.GetComponent<Text>(rightTopConfirmBtnObj, "Text").text = GetBtnString(firstDataInfo.receiving_status);
                Utility.SetColor(rightTopConfirmBtnObj.transform, Color.gray);
                rightTopConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            }
            else
            {
                Utility.GetComponent<Text>(rightBotConfirmBtnObj, "Text").text = GetBtnString(firstDataInfo.receiving_status);
                Utility.SetColor(rightBotConfirmBtnObj.transform, Color.gray);
                rightBotConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            }
        }
    }

    // 事件介面继承方法
    public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
    {
        // Requests this event's reward list. The success action runs only on success, and the
        // completion action runs afterwards whether or not the request succeeded.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_First_Reward_List(
            event_id,
            delegate (bool isSuccess, int errorCode, object userData)
            {
                if (isSuccess)
                {
                    postSuccessAction.Invoke();
                }

                postCompleteAction.Invoke();
            });
    }

    public override bool NeedPostToServerClearRedPoint()
    {
        // Returns false as soon as any entry is WAIT_FOR_RECEIVE, and true otherwise, including
        // when there are no entries.
        bool needPostToServer = true;
        foreach (string dataKey in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data[dataKey].receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
            {
                needPostToServer = false;
                break;
            }
        }

        return needPostToServer;
    }
}
