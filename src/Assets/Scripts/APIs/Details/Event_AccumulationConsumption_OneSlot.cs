/*
 * Drives one row of the accumulated-consumption event: a title, a pooled set of reward slots and
 * one button whose sprite, tint, label, red point and effects follow the row's receiving_status.
 * SetInfo stores the event type, event id and activity key, then RefreshUI builds the slots and
 * paints the button. Every read of the row's data goes back to the GameAPI cache through
 * accumulationConsumptionRewardData, so activityKey must be set before any other member runs. A
 * click either posts a receive request or opens the IAP panel. On a successful receive the cached
 * status is set to RECEIVED locally, the row is redrawn, the owner's ReSortOneSlot is called and
 * the granted items are shown; Reset returns the slots so a pool can reuse the row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 文件名稱:Event_AccumulationConsumption_OneSlot
/// 摘 要:關於Event_AccumulationConsumption上 reward 為一個slot的腳本 
/// </summary>
public class Event_AccumulationConsumption_OneSlot : MonoBehaviour,IReset
{
    // 領取獎勵按鈕prefab
    public GameObject confirmBtnObj;
    // 領取獎勵可用特效
    public GameObject[] canReceiveEffectObjArray;
    // title顯示累積金額
    public Text titleText;
    // 累積消耗任務獎勵slot物件
    public GameObject eventAccumulationConsumptionRewardObj;
    /// <summary>
    /// Set by SetInfo; eventType is only passed to the Event_Main tab red-point refresh, and
    /// eventId goes to that refresh and to the receive request.
    /// </summary>
    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    /// <summary>
    /// Key into activity_reward_list; each access of accumulationConsumptionRewardData indexes the
    /// cache with it, so it must be assigned through SetInfo before RefreshUI or a click runs.
    /// </summary>
    private string activityKey;
    /// <summary>
    /// 累積消耗任務的腳本
    /// </summary>
    private Event_AccumulationConsumption eventAccumulationConsumptionScript;
    /// <summary>
    /// 累積消耗任務獎勵slot清單，用以弄成Pool管理
    /// </summary>
    private List<GameObject> m_EventAccumulationConsumptionRewardList = new List<GameObject>();
    /// <summary>
    /// 累積消耗任務獎勵slot的TAG，用以弄成Pool管理
    /// </summary>
    readonly string EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG = "EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG";
    /// <summary>
    /// 記錄所有累積消耗slot中的所有帶特效獎勵
    /// </summary>
    private List<GameObject> specialRewardObjList = new List<GameObject>();

    /// <summary>
    /// 自身累積消耗資料的取用
    /// </summary>
    public APIClass.Event_Get_Grand_Total_Comsume_Reward_List.Grand_Total_Comsume_Activity_Data.Activity_Reward_List accumulationConsumptionRewardData
    {
        // Not cached here: each access fetches the list from GameAPI again and indexes it by
        // activityKey. Because the receive callback assigns receiving_status through this
        // property, the entry is a reference type, and the write changes the shared cached entry
        // that later reads see.
        get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Comsume_Reward_List().grand_total_comsume_activity_data.activity_reward_list[activityKey]; }
    }

    /// <summary>
    /// Wires the click handler once for this component's life. Since onClick is assigned with '=',
    /// any earlier handler on the same listener is replaced, not added to.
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
        // 確認點擊的是領取按鈕
        if (clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            // Status is read at click time from the cache. RECEIVED (3), or any value outside 1 to
            // 3, matches no case, so the click only plays the sound.
            switch ((BUTTON_RECEVIE_STATUS)accumulationConsumptionRewardData.receiving_status)
            {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    // Asynchronous request; nothing on the row changes until the callback runs.
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Grand_Total_Comsume_Receive(eventId, activityKey,
                    (isSuccess, errorCode, userData) =>
                    {
                        // On failure the row keeps its WAIT_FOR_RECEIVE status and look, so the
                        // player can press again.
                        if (!isSuccess)
                        {
                            return;
                        }
                        // Sized from the receive response so that each receive_list entry maps to
                        // one ItemInfo at the same index; the loop below fills it.
                        CLASS.ItemInfo[] accumulationConsumptionRewardsItemInfos = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Comsume_Receive().receive_list.Length];
                        
                        // Marks the row received locally instead of fetching the list again. Every
                        // step after this reads the new status.
                        accumulationConsumptionRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                        // Placed after the status write, so anything it reads from the cached list
                        // already holds RECEIVED for this row.
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType,eventId);

                        RefreshButtonStatusAndEffect();
                        // The status was just set to RECEIVED, so the flag passed here is false
                        // for this row's special rewards.
                        MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, accumulationConsumptionRewardData.receiving_status != (int)BUTTON_RECEVIE_STATUS.RECEIVED);
                        // Runs after the status write, so the owner's ReSortOneSlot sees this
                        // row's updated value.
                        eventAccumulationConsumptionScript.ReSortOneSlot();

                        // Example: a receive_list of two entries fills ItemInfos[0] and [1] in
                        // response order, and ShowCommonObtain receives both.
                        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Comsume_Receive().receive_list.Length; i++)
                        {
                            APIClass.Event_Grand_Total_Comsume_Receive.Receive_List eventReceiveItem = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Comsume_Receive().receive_list[i];
                            accumulationConsumptionRewardsItemInfos[i] = new CLASS.ItemInfo(eventReceiveItem.reward_id, (ENUM.ItemOneSlotType)eventReceiveItem.reward_type, eventReceiveItem.quantity, eventReceiveItem.reward_lv);
                        }
                        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(accumulationConsumptionRewardsItemInfos);
                    });
                    break;
                // Row not yet eligible: opens the IAP main panel with IAP_Main.Type.IAP.
                // SetPanelInfo has to come before ShowPanel so the panel opens with that argument.
                case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new object[] { IAP_Main.Type.IAP });
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
                    break;
            }
        }
    }

    /// <summary>
    /// Clears the button sprite, stops and forgets the special-reward effects and returns every
    /// reward slot to the pool. eventId and activityKey are kept, so the data property still reads
    /// the old key until SetInfo runs again.
    /// </summary>
    public void Reset()
    {
        Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = null;
        //取消帶特效獎勵的特效
        MonoBehaviourSingleton<GameManager>.Instance.InactiveEventSpecialRewardObjEffect(specialRewardObjList);
        // Needed because CreateRewardItemAndSetInfo only appends; without it a reused row would
        // keep references to slots already returned to the pool.
        specialRewardObjList.Clear();
        //關閉獎勵的slot
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationConsumptionRewardList);
    }

    /// <summary>
    ///設定累積消耗任務oneslot資訊
    /// </summary>
    public void SetInfo(ENUM.EVENT_TYPE _eventType,string _eventId, string _activityKey,Event_AccumulationConsumption _eventAccumulationConsumptionScript)
    {
        // All four fields must be set before RefreshUI, since each data read in it indexes by
        // activityKey.
        eventType = _eventType;
        eventId = _eventId;

        activityKey = _activityKey;
        eventAccumulationConsumptionScript = _eventAccumulationConsumptionScript;

        RefreshUI();
    }

    private void RefreshUI()
    {
        // Slots are built before the effect check so that specialRewardObjList holds this row's
        // special rewards when their effects are toggled; the flag is true only while the reward
        // isn't yet received.
        titleText.text = accumulationConsumptionRewardData.name;
        CreateRewardItemAndSetInfo();
        MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, accumulationConsumptionRewardData.receiving_status != (int)BUTTON_RECEVIE_STATUS.RECEIVED);
        RefreshButtonStatusAndEffect();
    }

    /// <summary>
    /// 根據現在獎勵狀態給予按鈕及特效
    /// </summary>
    private void RefreshButtonStatusAndEffect()
    {
        // Example: status 2 gives the yellow sprite, white tint, no red point, no can-receive
        // effects and the purchase label. Status 1 gives green, white, red point and effects on.
        // Status 3 gives green tinted gray with both off.
        int currentReceiveStatus = accumulationConsumptionRewardData.receiving_status;
        string targetSprite = currentReceiveStatus == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_GREEN_TYPE_ONE;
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
        // Returns the slots of an earlier SetInfo first, so a repeated refresh doesn't stack extra
        // reward items.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationConsumptionRewardList);
        foreach (APIClass.Event_Get_Grand_Total_Comsume_Reward_List.Grand_Total_Comsume_Activity_Data.Activity_Reward_List.Reward_List eventItem in accumulationConsumptionRewardData.reward_list)
        {
            var rewardObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG, eventAccumulationConsumptionRewardObj, m_EventAccumulationConsumptionRewardList);
            var itemOneSlotImage = rewardObj.GetComponentInChildren<Item_OneSlot>(true);
            
            // Only equipment rewards enable long-press details. Among them, weapons and armor use
            // the SetInfo overload that also takes reward_lv; every other reward type uses the
            // overload without a level.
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

                // Rewards flagged reward_sp are collected so RefreshUI and the receive callback
                // can switch their effects as one group.
                if (eventItem.reward_sp)
            {
                specialRewardObjList.Add(rewardObj);
            }
        }
    }

    /// <summary>
    /// Shows or hides all can-receive effect objects together; RefreshButtonStatusAndEffect passes
    /// true only in WAIT_FOR_RECEIVE.
    /// </summary>
    private void OpenCanReceiveEffect(bool open)
    {
        foreach (GameObject eventItem in canReceiveEffectObjArray)
        {
            eventItem.SetActive(open);
        }
    }

    /// <summary>
    /// Values match the integers stored in receiving_status, which is cast to this enum; any other
    /// value matches no case in either switch.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        GOTO_PURCHASE = 2,
        RECEIVED = 3
    }
}
