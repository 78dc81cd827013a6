/*
 * Runs one AP reward slot whose state comes from a server status stored in the cached AP list: not
 * yet claimable, waiting for claim, late claim for quartz, or claimed. SetInfo binds the slot to a
 * reward_list key and draws it. While the status is one of the first two, Update compares the
 * device time with the slot's start and end times and moves the status forward. A normal claim and
 * a quartz-paid late claim both use ReceiveAp. After a successful claim the slot marks itself
 * claimed, raises the late-claim count if needed, refreshes the red point and shows the AP gained.
 */
using APIClass;
using CLASS;
using ENUM;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Event_ReceiveAP_OneSlot : MonoBehaviour, IReset
{
    public GameObject sushiObj;
    public GameObject diskObj;
    public GameObject confirmBtnObj;
    public GameObject patchBtnObj;
    public Text prepareText;
    public Text receiveTimeText;

    private EVENT_TYPE eventType;
    private string eventId;
    private string activityKey;
    /// <summary>
    /// Turns on the per-frame time check in Update; it is set only by RefreshButtonUIByStatus and
    /// cleared by Reset.
    /// </summary>
    private bool startCheckTime;

    private Event_Get_Ap_List.Reward_List eventApRewardListData => MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List().reward_list[activityKey];
    /// <summary>
    /// Read from the shared cache each time, so status changes made by Update or ReceiveAp show up
    /// here straight away.
    /// </summary>
    private BUTTON_RECEVIE_STATUS buttonReceiveStatus => (BUTTON_RECEVIE_STATUS)MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List().reward_list[activityKey].status;

    private enum BUTTON_RECEVIE_STATUS
    {
        CAN_NOT_RECEIVE = 0,
        WAIT_FOR_RECEIVE = 1,
        PATCH_RECEIVE,
        RECEIVED
    }

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(patchBtnObj).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel()
    {
        prepareText.text = Localization.GetString("041000076");
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        // The sound plays for every click, even when the status then blocks the action.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (clickedObj == confirmBtnObj)
        {
            if (buttonReceiveStatus == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
            {
                ReceiveAp();
            }
        }
        else if (clickedObj == patchBtnObj)
        {
            // The cost is the reclaim_quartz entry at index reclaim_count, so each later late
            // claim uses the next entry in the list.
            int patchQuartzCost = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List().reclaim_quartz[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List().reclaim_count];
            int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();

            // The cost number is wrapped in a rich-text color tag and put into the localized
            // message.
            string messageText = string.Format(Localization.GetString("041000063"), "<color=#60fdfbff>" + patchQuartzCost + "</color>");

            UnityAction cancelAction = () => {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
            };

            UnityAction confirmAction = () =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
                // The cost and the player's quartz are read when the dialog opens and compared
                // when Confirm is pressed.
                if (playerQuartz >= patchQuartzCost)
                {
                    ReceiveAp();
                }
                else
                {
                    // With too little quartz no request is sent; a message is shown with the
                    // buy-quartz message type.
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), ElneRo.MessageType.GotoBuyQuartz);
                }
            };

            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("015000081"), messageText, confirmAction, cancelAction);
        }
    }

    private void ReceiveAp()
    {
        // Read before the request, since the callback sets the status to RECEIVED and the old
        // state would be lost.
        bool isPatchReceive = buttonReceiveStatus == BUTTON_RECEVIE_STATUS.PATCH_RECEIVE;
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Ap_Receive(eventId, activityKey, (bool isSuccess, int errorCode, object userData)
            => {
                if (isSuccess)
                {
                    if (isPatchReceive)
                    {
                        // Raising the count moves the next late claim to the next cost entry, and
                        // the patch label below shows it.
                        MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List().reclaim_count++;
                    }
                    eventApRewardListData.status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;

                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                    RefreshButtonUIByStatus();
                    ItemInfo[] itemInfoArray = new ItemInfo[1];
                    // The reward is shown as a single AP entry with the amount from the receive
                    // response and no item id.
                    itemInfoArray[0] = new ItemInfo(string.Empty, ItemOneSlotType.Ap, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Ap_Receive().ap);
                    MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfoArray, false);
                }
            });
    }

    void Update()
    {
        if (startCheckTime)
        {
            // Device time, taken in the same unit as start_at and end_at.
            long currentTime = Utility.GetTimestamp(System.DateTime.Now);

            switch (buttonReceiveStatus)
            {
                case BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE:
                    // Example: with start_at 1000 the slot becomes claimable once the current time
                    // reaches 1000.
                    if (currentTime >= eventApRewardListData.start_at)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List().reward_list[activityKey].status = (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE;
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                        RefreshButtonUIByStatus();
                    }
                    break;
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    // Example: with end_at 2000 it turns into a late claim from 2001 on; at
                    // exactly 2000 it is still a normal claim.
                    if (currentTime > eventApRewardListData.end_at)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List().reward_list[activityKey].status = (int)BUTTON_RECEVIE_STATUS.PATCH_RECEIVE;
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                        RefreshButtonUIByStatus();
                    }
                    break;
            }
        }

    }

    public void Reset()
    {
        // Stops polling before the object is deactivated, so a hidden slot does not change any
        // status.
        startCheckTime = false;
        gameObject.SetActive(false);
    }

    public void SetInfo(EVENT_TYPE _eventType, string _eventId, string _activityKey)
    {
        eventType = _eventType;
        eventId = _eventId;
        activityKey = _activityKey;
        // activityKey must be set before this, since the text and the status come from the
        // reward_list entry for that key.
        receiveTimeText.text = Localization.GetString(eventApRewardListData.text);
        RefreshButtonUIByStatus();
        gameObject.SetActive(true);
    }

    private void RefreshButtonUIByStatus()
    {
        // Polling runs only in the two statuses that time can change; after a late claim or a
        // claim it stops.
        startCheckTime = buttonReceiveStatus == BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE || buttonReceiveStatus == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE;

        Color effectColor = buttonReceiveStatus == BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE ? Color.gray : Color.white;
        Color buttonColor = buttonReceiveStatus == BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;

        patchBtnObj.SetActive(buttonReceiveStatus == BUTTON_RECEVIE_STATUS.PATCH_RECEIVE);
        // The confirm button stays visible once claimed but is grayed; the patch button appears
        // only for a late claim.
        confirmBtnObj.SetActive(buttonReceiveStatus == BUTTON_RECEVIE_STATUS.RECEIVED || buttonReceiveStatus == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
        prepareText.gameObject.SetActive(buttonReceiveStatus == BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE);


        sushiObj.SetActive(buttonReceiveStatus != BUTTON_RECEVIE_STATUS.RECEIVED);
        Utility.SetColor(gameObject.transform, effectColor);
        Utility.SetColor(confirmBtnObj.transform, buttonColor);
        Utility.SetColor(gameObject.transform.Find("ReceiveTime_Text"), Color.white);

        gameObject.transform.Find("ConfirmButton/RedPoint_Image").gameObject.SetActive(buttonReceiveStatus == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        // Label shows the quartz cost of the next late claim, using the same index as the click
        // handler.
        Utility.GetComponent<Text>(patchBtnObj, "Text").text = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List().reclaim_quartz[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Ap_List().reclaim_count] + " " + Localization.GetString("041000005");

        if (buttonReceiveStatus == BUTTON_RECEVIE_STATUS.RECEIVED)
        {
            Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000060");
        }
        else if (buttonReceiveStatus == BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
        {
            Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000061");
        }
    }
}
