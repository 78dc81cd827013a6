/*
 * Shows one purchase-reward slot in a one-time-purchase event: a title, a pooled row of reward
 * items, and a single confirm button whose look and action depend on the slot's receiving status.
 * All state is read live from the cached cost-reward list in GameAPI through the activityKey set
 * by SetInfo, so SetInfo has to run before any refresh. A click either buys the product through
 * the IAP helpers or claims the reward from the server. After a successful purchase or claim it
 * writes the new status into that cached data, then refreshes the button, the event tab red point
 * and the parent list's sort order. Reset returns pooled reward items and clears special-reward
 * effects so the slot can be reused.
 */
using APIClass;
using CLASS;
using ENUM;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Event_OneTimesPurchase_OneSlot : MonoBehaviour, IReset
{
    public GameObject confirmBtnObj;
    /// <summary>
    /// Effect objects that are turned on only while the reward is waiting to be claimed.
    /// </summary>
    public GameObject[] canReceiveEffectObjArray;
    public Text titleText;
    /// <summary>
    /// Template passed to the pool for every reward entry, so each reward row is a pooled copy of
    /// this object.
    /// </summary>
    public GameObject eventOneTimesPurchaseRewardObj;

    private EVENT_TYPE eventType;
    private string eventId;
    private string activityKey;
    private Event_OneTimesPurchase eventOneTimesPurchaseScript;
    /// <summary>
    /// Pooled reward rows. They are spawned and despawned as a group under the tag below, so
    /// entries must only be added through SpawnInList.
    /// </summary>
    private List<GameObject> m_EventOneTimesPurchaseRewardList = new List<GameObject>();
    private readonly string EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG = "EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// Re-reads the cached server response on every access, so any write to receiving_status
    /// through it changes the shared data that other slots and the parent also read; activityKey
    /// must be set first.
    /// </summary>
    public Event_Get_Cost_Reward_List.Single_Cost_Activity_Data.Activity_Reward_List oneTimesPurchaseRewardData => MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Cost_Reward_List().single_cost_activity_data.activity_reward_list[activityKey];
    /// <summary>
    /// Reward rows flagged reward_sp, whose special effect is turned on or off as a group.
    /// </summary>
    private List<GameObject> specialRewardObjList = new List<GameObject>();

    /// <summary>
    /// Values are compared as ints with the server's receiving_status: WAIT_FOR_RECEIVE is 1, so
    /// GOTO_PURCHASE is 2 and RECEIVED is 3.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        GOTO_PURCHASE,
        RECEIVED
    }

    void Awake()
    {
        RegisterBtnsEvent();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        // Clicks from any other object are ignored.
        if (clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

            // RECEIVED has no case, so clicking a claimed slot only plays the sound.
            switch (oneTimesPurchaseRewardData.receiving_status)
            {
                case (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:

                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Single_Cost_Receive(eventId, activityKey, (bool isSuccess, int errorCode, object userData)
                        => {
                            
                            // On failure the status and the UI are left unchanged, so the player
                            // can press again.
                            if (!isSuccess)
                            {
                                return;
                            }
                            ItemInfo[] itemInfoArray = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Single_Cost_Receive().receive_list.Length];
                            // The status is set locally before the refreshes below, because each
                            // of them reads it back through the property.
                            oneTimesPurchaseRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                            RefreshButtonStatusAndEffect();

                            // Status is now RECEIVED, so this passes false and turns the
                            // special-reward effects off.
                            MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, oneTimesPurchaseRewardData.receiving_status != (int)BUTTON_RECEVIE_STATUS.RECEIVED);

                            // The parent re-sorts its slots, since the status change can move this
                            // slot in the list.
                            eventOneTimesPurchaseScript.ReSortOneSlot();

                            // Each server reward entry becomes one ItemInfo; reward_type is cast
                            // straight to ItemOneSlotType.
                            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Single_Cost_Receive().receive_list.Length; i++)
                            {
                                Event_Single_Cost_Receive.Receive_List obtainItemInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Single_Cost_Receive().receive_list[i];
                                itemInfoArray[i] = new ItemInfo(obtainItemInfo.reward_id, (ItemOneSlotType)obtainItemInfo.reward_type, obtainItemInfo.quantity, obtainItemInfo.reward_lv);
                            }

                            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfoArray, true);

                        });
                    break;
                case (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                    // Product info is loaded for this one product id first, and Purchase is only
                    // started from inside its callback.
                    MonoBehaviourSingleton<GameManager>.Instance.InitIAPInfo(new string[] { oneTimesPurchaseRewardData.product_id }, () => {
                        MonoBehaviourSingleton<GameManager>.Instance.Purchase(0, "0", "0", oneTimesPurchaseRewardData.product_serial_number, oneTimesPurchaseRewardData.product_id, () => {
                            // A finished purchase does not claim the reward; it only moves the
                            // slot to WAIT_FOR_RECEIVE, so the next click sends the claim request.
                            oneTimesPurchaseRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE;
                            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                            RefreshButtonStatusAndEffect();
                            eventOneTimesPurchaseScript.ReSortOneSlot();
                        });
                    });
                    break;
            }
        }
    }

    public void Reset()
    {
        // Clears the button sprite so a reused slot does not show the old button type before its
        // next refresh.
        Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = null;
        MonoBehaviourSingleton<GameManager>.Instance.InactiveEventSpecialRewardObjEffect(specialRewardObjList);
        // The list is cleared after the effects are turned off, so none of the returned objects
        // keeps a running effect.
        specialRewardObjList.Clear();
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventOneTimesPurchaseRewardList);
    }

    /// <summary>
    /// Stores the keys that the data property and the refresh calls depend on, then builds the
    /// whole UI.
    /// </summary>
    public void SetInfo(EVENT_TYPE _eventType, string _eventId, string _activityKey, Event_OneTimesPurchase _eventOneTimesPurchaseScript)
    {
        eventType = _eventType;
        eventId = _eventId;
        activityKey = _activityKey;
        eventOneTimesPurchaseScript = _eventOneTimesPurchaseScript;

        RefreshUI();
    }

    private void RefreshUI()
    {
        titleText.text = oneTimesPurchaseRewardData.name;
        CreateRewardItemAndSetInfo();

        // Special effects stay on for every status except RECEIVED.
        MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, oneTimesPurchaseRewardData.receiving_status != (int)BUTTON_RECEVIE_STATUS.RECEIVED);

        RefreshButtonStatusAndEffect();
    }

    private void RefreshButtonStatusAndEffect()
    {
        // Example: status 2 (GOTO_PURCHASE) gives the yellow button; status 1 or 3 gives the red
        // one, and status 3 is also grayed below.
        string buttonType = oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
        Color effectColor = oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;

        Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(buttonType);
        // The red point is shown only while the reward can be claimed.
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
        Utility.SetColor(confirmBtnObj.transform, effectColor);

        OpenCanReceiveEffect(oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        // A status outside the three cases leaves the button text as it was.
        switch (oneTimesPurchaseRewardData.receiving_status)
        {
            case (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
                break;
            case (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("003000004");
                break;
            case (int)BUTTON_RECEVIE_STATUS.RECEIVED:
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000042");
                break;
        }
    }

    private void CreateRewardItemAndSetInfo()
    {
        // Returns rows from an earlier call first, so calling SetInfo again does not pile up
        // reward rows.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventOneTimesPurchaseRewardList);

        foreach (Event_Get_Cost_Reward_List.Single_Cost_Activity_Data.Activity_Reward_List.Reward_List data in oneTimesPurchaseRewardData.reward_list)
        {
            GameObject rewardObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG, eventOneTimesPurchaseRewardObj, m_EventOneTimesPurchaseRewardList);
            Item_OneSlot oneSlot = rewardObj.GetComponentInChildren<Item_OneSlot>(true);

            // Redemption and QuartzExchange items use the overload that also takes reward_lv;
            // other items drop the level, and non-item rewards get no long-press detail.
            if (data.reward_type == (int)ENUM.ItemOneSlotType.Item)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(data.reward_id) == (int)ItemType.Redemption || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(data.reward_id) == (int)ItemType.QuartzExchange)
                {
                    oneSlot.SetInfo(data.reward_id, data.quantity, data.reward_lv, (ENUM.ItemOneSlotType)data.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    oneSlot.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                oneSlot.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type);
            }
            // Activated only after SetInfo so the row first appears with its new data.
            rewardObj.SetActive(true);

            if (data.reward_sp)
            {
                specialRewardObjList.Add(rewardObj);
            }
        }
    }

    private void OpenCanReceiveEffect(bool open)
    {
        // Every effect object gets the same on/off state.
        foreach(GameObject obj in canReceiveEffectObjArray)
        {
            obj.SetActive(open);
        }
    }
}
