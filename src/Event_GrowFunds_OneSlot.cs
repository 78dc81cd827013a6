/*
 * Shows one level tier of the grow fund: its reward icons, a level title coloured by whether the
 * player has reached it, and a button whose look and action follow the tier's receiving_status.
 * The slot keeps only an activity key and re-reads its entry from GameAPI's cached list on every
 * access, so edits by the parent page or by its own claim show on the next
 * RefreshButtonStatusAndEffect. SetInfo must run after spawning, because it stores the key and
 * parent and then builds the rewards and button state. A claim sends a receive request, marks the
 * tier received, shows the obtained items, and then asks the parent whether every tier is done.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


using ElneRo;

public class Event_GrowFunds_OneSlot : MonoBehaviour, IReset
{
	public GameObject confirmBtnObj;
    public GameObject[] canReceiveEffectObjArray;

	public Text titleText;
    public GameObject eventGrowFundsRewardObj;

    /// <summary>
    /// The values equal the integer receiving_status from the server data, and comparisons cast
    /// them to int.
    /// </summary>
    enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        GOTO_LV_UP       = 2,
        RECEIVED         = 3
    }

    ENUM.EVENT_TYPE eventType;
    string eventId;
    string activityKey;
    /// <summary>
    /// The parent page. It is used after a claim to check whether all tiers have been received.
    /// </summary>
    Event_GrowFunds eventGrowFundsScript;


    /// <summary>
    /// Pooled reward icon objects. Both Reset and CreateRewardItemAndSetInfo return them to the
    /// pool.
    /// </summary>
    List<GameObject> m_EventGrowFundsRewardList = new List<GameObject>();

    readonly string EVENT_GROW_FUNDS_REWARD_ITEM_OBJECT_TAG = "EVENT_GROW_FUNDS_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// Looked up by activityKey on every read, so it is only valid after SetInfo has set the key.
    /// </summary>
    public APIClass.Event_Get_Activity_Vip_Lv_List.List growFundsRewardData { get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Vip_Lv_List().list[activityKey]; } }
    APIClass.Event_Get_Activity_Vip_Lv_List growFundsData { get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Vip_Lv_List(); } }

    void Awake()
	{
        RegisterBtnsEvent();
	}

    void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// Clicks do nothing until the fund is opened. Status 3 matches no case, so a received tier
    /// only plays the sound.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

            if (growFundsData.is_opened == true)
            {
                switch (growFundsRewardData.receiving_status)
                {
                    case (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                        {
                            MonoBehaviourSingleton<GameAPI>.Instance.Event_Activity_Vip_Lv_Receive(eventId, activityKey, (bool isSuccess, int errorCode, object userData) =>
                            {
                                if (!isSuccess)
                                {
                                    return;
                                }
                                // The array is sized from the receive list that GameAPI holds from
                                // this receive response.
                                CLASS.ItemInfo[] receiveArray = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Activity_Vip_Lv_Receive().receive_list.Length];
                                // The tier is marked received before the obtain display, so both
                                // the later refresh and CheckAllLvRewardReceived see the new
                                // status.
                                growFundsRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;

                                for (int i = 0, j = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Activity_Vip_Lv_Receive().receive_list.Length; i < j; ++i)
                                {
                                    var receive = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Activity_Vip_Lv_Receive().receive_list[i];
                                    // Each server reward is converted to an ItemInfo, with
                                    // reward_type cast to ItemOneSlotType.
                                    receiveArray[i] = new CLASS.ItemInfo(receive.reward_id, (ENUM.ItemOneSlotType)receive.reward_type, receive.quantity, receive.reward_lv);
                                }

                                // The callback runs after the obtain display. If all tiers are
                                // received, the parent has already reset the tabs, so the red
                                // point update and refresh are skipped.
                                MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(receiveArray, true, ()=>
                                {
                                    if (!eventGrowFundsScript.CheckAllLvRewardReceived())
                                    {
                                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event).RefreshTabRedPoint(eventType, eventId);
                                        // 刷新
                                        RefreshButtonStatusAndEffect();
                                    }
                                });
                            });
                        }
                        break;
                    case (int)BUTTON_RECEVIE_STATUS.GOTO_LV_UP:
                        // A tier whose level is not yet reached sends the player to the Stage
                        // panel.
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Stage);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Clears the button sprite and returns this slot's reward icons to the pool.
    /// </summary>
    public void Reset()
    {
        Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = null;

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_GROW_FUNDS_REWARD_ITEM_OBJECT_TAG, m_EventGrowFundsRewardList);
    }

    /// <summary>
    /// Stores the context that every data read depends on, then builds the UI. It must run before
    /// any click or refresh.
    /// </summary>
    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _activityKey, Event_GrowFunds _eventGrowFundsScript)
    {
        eventType               = _eventType;
        eventId                 = _eventId;
        activityKey             = _activityKey;
        eventGrowFundsScript    = _eventGrowFundsScript;

        RefreshUI();
    }

    void RefreshUI()
    {
        // Rewards are built first, and then the button state is derived from the same entry.
        CreateRewardItemAndSetInfo();
        RefreshButtonStatusAndEffect();
    }

    public void RefreshButtonStatusAndEffect()
    {
        // The title colour depends only on the player's level against the tier's lv. For example,
        // at level 25 a tier at lv 30 uses the second colour string and a tier at lv 20 uses the
        // first.
        bool isLvReached                = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= growFundsRewardData.lv;
        string switchLvColorString      = isLvReached ? "#99FFFEFF" : "#FF4242FF";

		if (growFundsData.is_opened == true)
		{
            // Status 2 gets the yellow sprite, and statuses 1 and 3 get the red one. Only status 3
            // is tinted grey.
            string confirmBtnSpriteName = growFundsRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_LV_UP ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
            Color buttonColor               = growFundsRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;

            Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(confirmBtnSpriteName);
            // The red point and the claim effects are shown only for status 1.
            confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(growFundsRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
            Utility.SetColor(confirmBtnObj.transform, buttonColor);
            OpenCanReceiveEffect(growFundsRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

            switch (growFundsRewardData.receiving_status)
            {
                case (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
                    break;
                case (int)BUTTON_RECEVIE_STATUS.GOTO_LV_UP:
                    Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000083");
                    break;
                case (int)BUTTON_RECEVIE_STATUS.RECEIVED:
                    Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000042");
                    break;
            }
        }
        else
        {
            // Before the fund is opened, every tier shows the same grey yellow button with no red
            // point or effect, whatever its status.
            Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000101");
            Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
            confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            Utility.SetColor(confirmBtnObj.transform, Color.gray);
            OpenCanReceiveEffect(false);
        }

        // The level title is set in both branches, so it updates even before the fund is opened.
        titleText.text = string.Format(Localization.GetString("041000081"), "<color=" + switchLvColorString + ">" + growFundsRewardData.lv + "</color>");
    }

    /// <summary>
    /// Despawns the previous icons first, so calling this again on a reused slot does not duplicate
    /// rewards.
    /// </summary>
    void CreateRewardItemAndSetInfo()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_GROW_FUNDS_REWARD_ITEM_OBJECT_TAG, m_EventGrowFundsRewardList);

        foreach(APIClass.Event_Get_Activity_Vip_Lv_List.List.Reward_List rewardData in growFundsRewardData.reward_list)
        {
            GameObject newEventGrowFundsRewardObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_GROW_FUNDS_REWARD_ITEM_OBJECT_TAG, eventGrowFundsRewardObj, m_EventGrowFundsRewardList);
            Item_OneSlot newEventGrowFundsReward = newEventGrowFundsRewardObj.GetComponentInChildren<Item_OneSlot>(true);
            // Only reward_type 2 looks up the item type and enables the long-press detail. Item
            // types 6 and 4 also pass reward_lv to SetInfo.
            if (rewardData.reward_type == 2)
            {
                int type = MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.reward_id);
                if (type == 6 || type == 4)
                {
                    newEventGrowFundsReward.SetInfo(rewardData.reward_id, rewardData.quantity, rewardData.reward_lv, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    newEventGrowFundsReward.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                newEventGrowFundsReward.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type);
            }
            newEventGrowFundsRewardObj.SetActive(true);
        }
    }

    /// <summary>
    /// Switches every effect object in the array on or off together.
    /// </summary>
    void OpenCanReceiveEffect(bool open)
    {
        foreach(GameObject reveiveEffectObj in canReceiveEffectObjArray)
        {
            reveiveEffectObj.SetActive(open);
        }
    }
}
