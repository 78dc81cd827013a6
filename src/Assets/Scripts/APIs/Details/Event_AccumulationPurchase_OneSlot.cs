/*
 * Drives one row of the accumulated-purchase event: a title, pooled reward slots and one button
 * that reflects the row's receiving_status. SetInfo records the event type, event id, activity key
 * and owning Event_AccumulationPurchase, then RefreshUI builds the slots, toggles the
 * special-reward effects and paints the button. The row's data is fetched from the GameAPI cost
 * reward cache on every access, keyed by activityKey. A click sends a receive request while the
 * reward is claimable, or opens the IAP panel while it is not yet reached. A successful receive
 * writes RECEIVED into the cached entry, redraws the row, asks the owner to re-sort its rows and
 * shows the granted items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 文件名稱:Event_AccumulationPurchase_OneSlot
/// 摘 要:關於Event_AccumulationPurchase上 reward 為一個slot的腳本 
/// </summary>
public class Event_AccumulationPurchase_OneSlot : MonoBehaviour,IReset
{
    // 領取獎勵按鈕prefab
    public GameObject confirmBtnObj;
    // 領取獎勵可用特效
    public GameObject[] canReceiveEffectObjArray;
    // title顯示累積金額
    public Text titleText;
    // 累積購買任務獎勵slot物件
    public GameObject eventAccumulationPurchaseRewardObj;
    /// <summary>
    /// Set by SetInfo; eventType feeds only the Event_Main red-point refresh, and eventId feeds
    /// that refresh and the receive request.
    /// </summary>
    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    /// <summary>
    /// Key into activity_reward_list; it must be assigned before any read of
    /// accumulationPurchaseRewardData, or the lookup uses an unset key.
    /// </summary>
    private string activityKey;
    /// <summary>
    /// 累積購買任務的腳本
    /// </summary>
    private Event_AccumulationPurchase eventAccumulationPurchaseScript;
    /// <summary>
    /// 累積購買任務獎勵slot清單，用以弄成Pool管理
    /// </summary>
    private List<GameObject> m_EventAccumulationPurchaseRewardList = new List<GameObject>();
    /// <summary>
    /// 累積購買任務獎勵slot的TAG，用以弄成Pool管理
    /// </summary>
    readonly string EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG = "EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG";
    /// <summary>
    /// 記錄所有累積購買slot中的所有帶特效獎勵
    /// </summary>
    private List<GameObject> specialRewardObjList = new List<GameObject>();

    /// <summary>
    /// 自身累積購買資料的取用
    /// </summary>
    public APIClass.Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data.Activity_Reward_List accumulationPurchaseRewardData
    {
        // Fetched again on each access rather than stored. Writes through it, like the status
        // change after a receive, land in the shared cached entry, which the owner's ReSortOneSlot
        // then reads through this same property.
        get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Cost_Reward_List().grand_total_cost_activity_data.activity_reward_list[activityKey]; }
    }

    /// <summary>
    /// Registers the click handler once; the '=' assignment replaces any handler previously on the
    /// listener.
    /// </summary>
    private void Awake()
    {
        // 注冊按鈕事件
        RegisterBtnsEvent();
    }

    /// <summary>
    /// 按鈕事件注冊
    /// </summary>
    private void RegisterBtnsEvent()
    {
        #region button
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        #endregion
    }

    /// <summary>
    /// 按鈕功能
    /// </summary>
    /// <param name="clickedObj"></param>
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            // Read at click time from the cache. RECEIVED (3), or any other value outside the two
            // cases, leaves the click as just the sound effect.
            switch ((BUTTON_RECEVIE_STATUS)accumulationPurchaseRewardData.receiving_status)
            {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    // The result arrives later in the callback; the row is not changed before it
                    // runs.
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Grand_Total_Cost_Receive(eventId, activityKey,
                    (isSuccess, errorCode, userData) => 
                        {
                            // A failed request returns without touching the status or the UI, so
                            // the button still offers receiving.
                            if (!isSuccess)
                            {
                                return;
                            }
                            // One ItemInfo slot per receive_list entry, filled at matching indexes
                            // by the loop below.
                            CLASS.ItemInfo[] accumulationPurchaseRewardsItemInfos = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Cost_Receive().receive_list.Length];
                            // Local status update instead of a refetch; the redraw, effect check
                            // and re-sort after it all depend on this value.
                            accumulationPurchaseRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                            // Comes after the status write, so anything it reads from the cached
                            // list already holds RECEIVED for this row.
                            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType,eventId);

                            RefreshButtonStatusAndEffect();
                            // Now always false, since the status was just set to RECEIVED.
                            MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, accumulationPurchaseRewardData.receiving_status != (int)BUTTON_RECEVIE_STATUS.RECEIVED);
                            // Owner sorts by receiving_status * 10000000 + amount. Example: this
                            // row goes from status 1 to 3, so its key rises by 20000000 and it
                            // moves below every row still at status 1 or 2.
                            eventAccumulationPurchaseScript.ReSortOneSlot();

                            // Example: three received entries become ItemInfos[0..2] in response
                            // order before ShowCommonObtain is called.
                            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Cost_Receive().receive_list.Length; i++)
                            {
                                APIClass.Event_Grand_Total_Cost_Receive.Receive_List eventReceiveItem = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Cost_Receive().receive_list[i];
                                accumulationPurchaseRewardsItemInfos[i] = new CLASS.ItemInfo(eventReceiveItem.reward_id, (ENUM.ItemOneSlotType)eventReceiveItem.reward_type, eventReceiveItem.quantity, eventReceiveItem.reward_lv);
                            }
                            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(accumulationPurchaseRewardsItemInfos);
                        });
                    break;
                // Not yet reached: opens the IAP main panel with IAP_Main.Type.IAP, and
                // SetPanelInfo must come before ShowPanel.
                case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new object[] { IAP_Main.Type.IAP });
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
                    break;
            }
        }
    }

    /// <summary>
    /// Undoes SetInfo's visible state: clears the button sprite, stops and forgets the
    /// special-reward effects and returns the reward slots. The stored keys remain until the next
    /// SetInfo.
    /// </summary>
    public void Reset()
    {
        Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = null;
        //取消帶特效獎勵的特效
        MonoBehaviourSingleton<GameManager>.Instance.InactiveEventSpecialRewardObjEffect(specialRewardObjList);
        // CreateRewardItemAndSetInfo only appends to this list, so it is cleared here to avoid
        // holding slots already returned to the pool.
        specialRewardObjList.Clear();
        //關閉獎勵的slot
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationPurchaseRewardList);
    }

    /// <summary>
    ///設定累積購買任務oneslot資訊
    /// </summary>
    public void SetInfo(ENUM.EVENT_TYPE _eventType,string _eventId, string _activityKey,Event_AccumulationPurchase _eventAccumulationPurchaseScript)
    {
        // All four fields must be set before RefreshUI, which indexes the cache by activityKey.
        eventType = _eventType;
        eventId = _eventId;

        activityKey = _activityKey;
        eventAccumulationPurchaseScript = _eventAccumulationPurchaseScript;

        RefreshUI();
    }

    private void RefreshUI()
    {
        // Slots are created before the effect check so specialRewardObjList is filled when their
        // effects are switched; the flag is true until the reward is received.
        titleText.text = accumulationPurchaseRewardData.name;
        CreateRewardItemAndSetInfo();
        MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, accumulationPurchaseRewardData.receiving_status != (int)BUTTON_RECEVIE_STATUS.RECEIVED);
        RefreshButtonStatusAndEffect();
    }

    /// <summary>
    /// 根據現在獎勵狀態給予按鈕及特效
    /// </summary>
    private void RefreshButtonStatusAndEffect()
    {
        int currentReceiveStatus = accumulationPurchaseRewardData.receiving_status;
        // Example: status 2 gives the yellow sprite with the purchase label. Status 1 gives red
        // with the red point and can-receive effects on. Status 3 gives red tinted gray with the
        // red point and effects off.
        string targetSprite = currentReceiveStatus == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
        Color targetColor = currentReceiveStatus == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;
        Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(targetSprite);
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(currentReceiveStatus == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
        Utility.SetColor(confirmBtnObj.transform, targetColor);
        OpenCanReceiveEffect(currentReceiveStatus == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        switch ((BUTTON_RECEVIE_STATUS)currentReceiveStatus)
        {
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026"); // 領取

                break;
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("003000004"); // 購買

                break;
            case BUTTON_RECEVIE_STATUS.RECEIVED:
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000042"); // 領取完成

                break;
        }
    }

    /// <summary>
    /// 用RewardList之後生成Item的情況
    /// </summary>
    private void CreateRewardItemAndSetInfo()
    {
        // Clears slots from an earlier call first, so refreshing the same row doesn't duplicate
        // reward items.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationPurchaseRewardList);
        foreach (APIClass.Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data.Activity_Reward_List.Reward_List eventItem in accumulationPurchaseRewardData.reward_list)
        {
            var rewardObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG, eventAccumulationPurchaseRewardObj, m_EventAccumulationPurchaseRewardList);
            var itemOneSlotImage = rewardObj.GetComponentInChildren<Item_OneSlot>(true);
            
            // Long-press details are enabled only for equipment rewards. Weapons and armor among
            // them use the overload that takes reward_lv; other rewards use the overload without a
            // level.
            if (eventItem.reward_type == (int)ENUM.EVENT_REWARD_TYPE.Equipment)
            {
                // 目前只有武防具有強化元素，所以先用這個條件區分有沒有強化值的本地表格
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(eventItem.reward_id) == (int)ENUM.ITEM_TYPE.Weapon
                    || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(eventItem.reward_id) == (int)ENUM.ITEM_TYPE.Armor)
                {
                    itemOneSlotImage.SetInfo(eventItem.reward_id, eventItem.quantity, eventItem.reward_lv, (ENUM.ItemOneSlotType)eventItem.reward_type).EnableLongPressShowItemDetail();

                }
                else
                {
                    itemOneSlotImage.SetInfo(eventItem.reward_id, eventItem.quantity, (ENUM.ItemOneSlotType)eventItem.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                itemOneSlotImage.SetInfo(eventItem.reward_id, eventItem.quantity, (ENUM.ItemOneSlotType)eventItem.reward_type);
            }

            rewardObj.SetActive(true);

            // Collects reward_sp items so their effects can be switched on or off as a group by
            // RefreshUI and the receive callback.
            if (eventItem.reward_sp)
            {
                specialRewardObjList.Add(rewardObj);
            }
        }
    }
    /// <summary>
    /// Toggles every can-receive effect object at once; the button refresh passes true only for
    /// WAIT_FOR_RECEIVE.
    /// </summary>
    private void OpenCanReceiveEffect(bool open)
    {
        foreach (GameObject eventItem in canReceiveEffectObjArray)
        {
            eventItem.SetActive(open);
        }
    }

    /// <summary>
    /// Matches the integers in receiving_status. The owner's sort multiplies this value, so the
    /// numeric order 1 &lt; 2 &lt; 3 places claimable rows first, unreached rows next and received
    /// rows last.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        GOTO_PURCHASE = 2,
        RECEIVED = 3
    }
}
