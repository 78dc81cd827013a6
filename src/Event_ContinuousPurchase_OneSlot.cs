/*
 * Drives one day's slot in a continuous-purchase event panel. SetInfo stores the event, day and
 * grade keys. RefreshUI then fills the title and progress bar, spawns pooled reward icons and sets
 * up the button. All shown state is read fresh from the trade list cached in GameAPI, indexed by
 * purchaseGradeKey and activityKey, so SetInfo must run before any refresh or click. The button
 * either sends a receive request, whose success callback marks the day received and repaints, or
 * opens the IAP panel. Reset returns reward icons to the pool and clears sprites so the slot can
 * be reused.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Event_ContinuousPurchase_OneSlot : MonoBehaviour
{
    /// <summary>
    /// 按鈕可領取狀態
    /// </summary>
    enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        GOTO_PURCHASE = 2,
        RECEIVED = 3,
    }
    public GameObject confirmBtnObj;
    public Text notOpenText;
    public GameObject[] canReceiveEffectObjArray;
    public GameObject oneSlotNodeExceptTitleObj;
    public Text titleText;
    public Text progressValueText;
    public Text progressCostText;
    public Image progressBarImage;
    public GameObject eventContinuousPurchaseRewardObj;
    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    private string purchaseGradeKey;
    private string activityKey;
    private int dayIndex;
    private const int firstDayIndex = 0;
    private Event_ContinuousPurchase eventContinuousPurchaseScript;
    /// <summary>
    /// Holds the reward icons spawned under the pool tag declared on the same line. The same list
    /// goes back to the pool in Reset and before each respawn.
    /// </summary>
    private List<GameObject> m_EventContinuousPurchaseRewardList = new List<GameObject>(); readonly string EVENT_CONTINUOUS_PURCHASE_REWARD_ITEM_OBJECT_TAG = "EVENT_CONTINUOUS_PURCHASE_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// Looks up this slot's day entry on every access instead of caching it, so it always reflects
    /// the current GameAPI data. purchaseGradeKey and activityKey must already be set by SetInfo
    /// and must match entries in the list.
    /// </summary>
    public APIClass.Event_Get_Continuous_Trade_List.List.Day continuousPurchaseRewardData
    {
        get { return GameAPI.Instance.GetEvent_Get_Continuous_Trade_List().list[purchaseGradeKey].day[activityKey]; }
    }

    private APIClass.Event_Get_Continuous_Trade_List continuousPurchaseData
    {
        get { return GameAPI.Instance.GetEvent_Get_Continuous_Trade_List(); }
    }

    void Awake()
    {
        RegisterBtnsEvent();
    }

    void RegisterBtnsEvent()
    {
        // Assigns rather than adds, so this replaces any handler already set on the button.
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);

            // The action follows the current status in the data, not what the button last
            // displayed.
            switch ((BUTTON_RECEVIE_STATUS)continuousPurchaseRewardData.receiving_status)
            {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    // On failure the callback returns before changing anything, so the status
                    // stays WAIT_FOR_RECEIVE and the slot can be clicked again.
                    GameAPI.Instance.Event_Continuous_Trade_Receive(eventId, purchaseGradeKey, activityKey, (bool isSuccess, int errorCode, object userData) =>
                    {
                        if (!isSuccess)
                        {
                            return;
                        }
                        CLASS.ItemInfo[] itemInfo = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Continuous_Trade_Receive().receive_list.Length];
                        // Marks the cached day as RECEIVED locally. The refreshes below and later
                        // reads of continuousPurchaseRewardData then see the new status without
                        // refetching the list.
                        continuousPurchaseRewardData.receiving_status = 3;

                        // Converts each receive_list entry into an ItemInfo, one-to-one with the
                        // array sized above, for the obtain popup.
                        for (int i = 0; i < GameAPI.Instance.GetEvent_Continuous_Trade_Receive().receive_list.Length; i++)
                        {
                            APIClass.Event_Continuous_Trade_Receive.Receive_List receiveListData = GameAPI.Instance.GetEvent_Continuous_Trade_Receive().receive_list[i];
                            itemInfo[i] = new CLASS.ItemInfo(receiveListData.reward_id, (ENUM.ItemOneSlotType)receiveListData.reward_type, receiveListData.quantity, receiveListData.reward_lv);
                        }

                        // Red points on the event script and the main event panel are refreshed
                        // before this slot repaints and the obtain popup appears.
                        eventContinuousPurchaseScript.RefreshTabRedPoint();
                        PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                        RefreshButtonStatusAndEffect();
                        GameManager.Instance.ShowCommonObtain(itemInfo, true, null);
                    }, true, null);

                    break;

                case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                    // This case is reached even when the slot shows the grayed past-day text,
                    // since this handler checks only the status.
                    PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new object[] { IAP_Main.Type.IAP });
                    PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP, 0f);
                    break;
            }
        }
    }

    public void Reset()
    {
        // Clears the sprites loaded by SetTitle and RefreshButtonStatusAndEffect and returns the
        // reward icons, leaving the slot blank until SetInfo runs again.
        confirmBtnObj.GetComponent<Image>("Image").sprite = null;
        progressBarImage.sprite = null;
        PoolManager.Instance.DespawnList(EVENT_CONTINUOUS_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventContinuousPurchaseRewardList);
    }

    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _activityKey, Event_ContinuousPurchase _eventContinuousPurchaseScript, int _dayIndex, string _purchaseGradeKey)
    {
        eventType = _eventType;
        eventId = _eventId;
        activityKey = _activityKey;
        eventContinuousPurchaseScript = _eventContinuousPurchaseScript;
        dayIndex = _dayIndex;
        purchaseGradeKey = _purchaseGradeKey;
        // Every field must be assigned before this call, because each refresh step reads them
        // through the data properties.
        RefreshUI();
    }

    void RefreshUI()
    {
        SetTitle();
        CreateRewardItemAndSetInfo();
        RefreshButtonStatusAndEffect();
    }

    void SetTitle()
    {
        int progressValue, valueDigit;

        // Caps the day's amount at the threshold read from purchaseGradeKey. With a threshold of
        // 500, an amount of 300 gives 300 and an amount of 800 gives 500. valueDigit keeps the
        // uncapped amount.
        progressValue = continuousPurchaseData.amount[dayIndex] >= Utility.LoadInt(purchaseGradeKey, 0) ? Utility.LoadInt(purchaseGradeKey, 0) : continuousPurchaseData.amount[dayIndex];
        valueDigit = continuousPurchaseData.amount[dayIndex];
        
        string progressBarSpriteName;
        // Reaching the threshold switches the bar sprite and, further down, turns the value text
        // yellow.
        progressBarSpriteName = continuousPurchaseData.amount[dayIndex] >= Utility.LoadInt(purchaseGradeKey, 0) ? "gamelobby_expbar_02" : "gamelobby_expbar_06";

        // Shows one-based day numbers, so dayIndex 0 reads as day 1.
        titleText.text = string.Format(Localization.GetString("041000066"), "<color=#ffff3d>" + (dayIndex + 1) + "</color>");
        progressValueText.text = progressValue.ToString();
        progressValueText.color = continuousPurchaseData.amount[dayIndex] >= Utility.LoadInt(purchaseGradeKey, 0) ? Utility.HexToColor("#ffff3d") : Color.white;
        progressCostText.text = purchaseGradeKey;
        // The fill uses the uncapped amount, for example 300 / 500 = 0.6. Unity clamps fillAmount
        // to at most 1, so amounts above the threshold show a full bar.
        progressBarImage.fillAmount = Utility.LoadFloat(valueDigit, 0f) / Utility.LoadFloat(purchaseGradeKey, 0f);
        progressBarImage.sprite = SpriteManager.Instance.LoadSprite(progressBarSpriteName);
    }

    public void RefreshButtonStatusAndEffect()
    {
        // A day is open while dayIndex is below the event's day count. With day = 2, indexes 0 and
        // 1 are open and index 2 shows the not-open text.
        bool isOpen = dayIndex < continuousPurchaseData.day;
        Color setColor = isOpen ? Color.white : Color.gray;
        notOpenText.gameObject.SetActive(!isOpen);
        confirmBtnObj.SetActive(isOpen);
        oneSlotNodeExceptTitleObj.transform.SetColor(setColor, new List<string>() { "DetailDescription", "BackgroundMask" });

        if (isOpen)
        {
            // GOTO_PURCHASE gets the yellow sprite and every other status the red one. RECEIVED
            // also tints the button gray.
            string buttonSpriteName = continuousPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
            Color setButtonColor = continuousPurchaseRewardData.receiving_status == (int) BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;

            confirmBtnObj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(buttonSpriteName);
            // The red point and the can-receive effects appear only while a reward is waiting.
            confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(continuousPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
            confirmBtnObj.transform.SetColor(setButtonColor, null);
            OpenCanReceiveEffect(continuousPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

            switch ((BUTTON_RECEVIE_STATUS)continuousPurchaseRewardData.receiving_status)
            {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("005000026");
                    break;

                case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                    // A later day is already open here, so this day's purchase has passed. The
                    // button gets different text and is grayed, overriding the white tint set
                    // above. On the last open day the purchase prompt stays.
                    if (dayIndex + 1 < continuousPurchaseData.day)
                    {
                        confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("041000124");
                        confirmBtnObj.transform.SetColor(Color.gray, null);
                    }

                    else confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("041000068");
                    break;

                case BUTTON_RECEVIE_STATUS.RECEIVED:
                    confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("005000042");
                    break;
            }
        }
        else
        {
            notOpenText.text = Localization.GetString("041000070");
            // Closed slots switch off the red point and effects explicitly, so nothing left on
            // from an earlier open state stays visible.
            confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            OpenCanReceiveEffect(false);
        }
    }

    void CreateRewardItemAndSetInfo()
    {
        // Despawning first keeps repeated SetInfo calls from stacking icons on top of earlier
        // ones.
        PoolManager.Instance.DespawnList(EVENT_CONTINUOUS_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventContinuousPurchaseRewardList);

        // Spawns one pooled icon per reward_list entry, in list order. An empty list leaves the
        // slot with no icons.
        foreach (APIClass.Event_Get_Continuous_Trade_List.List.Day.Reward_List rewardList in continuousPurchaseRewardData.reward_list)
        {
            GameObject rewardObj = PoolManager.Instance.SpawnInList(EVENT_CONTINUOUS_PURCHASE_REWARD_ITEM_OBJECT_TAG, eventContinuousPurchaseRewardObj, m_EventContinuousPurchaseRewardList);
            Item_OneSlot itemScript = rewardObj.GetComponentInChildren<Item_OneSlot>(true);

            if (rewardList.reward_type == (int)ENUM.ItemOneSlotType.ITEM)
            {
                // Items whose DataManager type is 6 or 4 use the overload that also passes
                // reward_lv. Other items leave it out.
                if (DataManager.Instance.GetItemType(rewardList.reward_id) == 6 || DataManager.Instance.GetItemType(rewardList.reward_id) == 4)
                {
                    itemScript.SetInfo(rewardList.reward_id, rewardList.quantity, rewardList.reward_lv, (ENUM.ItemOneSlotType)rewardList.reward_type, null).EnableLongPressShowItemDetail();
                }
                else
                {
                    itemScript.SetInfo(rewardList.reward_id, rewardList.quantity, (ENUM.ItemOneSlotType)rewardList.reward_type, null).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                // Non-item rewards get no long-press detail.
                itemScript.SetInfo(rewardList.reward_id, rewardList.quantity, (ENUM.ItemOneSlotType)rewardList.reward_type, null);
            }

            // Each icon is activated only after its slot info is set.
            rewardObj.SetActive(true);
        }
    }

    void OpenCanReceiveEffect(bool open)
    {
        // Receives true only when the status is WAIT_FOR_RECEIVE. Every other path passes false.
        foreach (GameObject effectObj in canReceiveEffectObjArray)
            effectObj.SetActive(open);
    }
}
