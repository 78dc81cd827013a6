/*
 * Shows one day of the login event and handles its normal claim and its paid reclaim. SetInfo
 * stores the event identity, day key and parent panel. RefreshUI then fills the labels, spawns
 * pooled reward items, toggles effects on special rewards and sets the buttons from the day's
 * receiving_status. Day data is looked up live in GameAPI's cached list by dayKey. A successful
 * claim writes RECEIVED into that cache, and a reclaim also increments buy_reclaim_count, so the
 * parent panel and sibling slots see the change without a refetch. A reclaim first opens a
 * confirmation popup, which checks quartz before calling the server.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;

public class Event_TimeLimitLogin_OneSlot : MonoBehaviour, IReset
{
    public GameObject confirmBtnObj;
    public GameObject patchBtnObj;
    public GameObject vipObj;

    public Text dayText;
    public Text quartzCostText;
    public Text vipLimitText;

    public GameObject eventTimeLimitLoginRewardObj;

    /// <summary>
    /// Pooled reward items for this day. They are despawned in Reset and again at the start of
    /// CreateRewardItemAndSetInfo.
    /// </summary>
    private List<GameObject> m_EventTimeLimitLoginRewardList = new List<GameObject>();
    private readonly string EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG = "EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG";
    /// <summary>
    /// Holds the spawned rewards flagged reward_sp, whose effect GameManager switches on or off.
    /// </summary>
    private List<GameObject> specialRewardObjList = new List<GameObject>();

    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    private string dayKey;

    private Event_TimeLimitLogin timeLimitLoginScript;

    private enum BUTTON_RECEVIE_STATUS
    {
        CAN_NOT_RECEIVE,
        WAIT_FOR_RECEIVE,
        PATCH_RECEIVE,
        RECEIVED
    }

    private APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data eventTimeLimitLoginData
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data;
        }
    }

    /// <summary>
    /// Uses dayKey for the lookup on every access, so it only gives meaningful data after SetInfo
    /// has set dayKey.
    /// </summary>
    private APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List eventTimeLimitLoginTargetDayData
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data.activity_reward_list[dayKey];
        }
    }

    private int patchQuartzCost
    {
        get
        {
            // The cost grows by 10 for each reclaim already bought. A count of 0 or less gives 20,
            // 1 gives 20, 2 gives 30 and 3 gives 40.
            return (eventTimeLimitLoginData.buy_reclaim_count < 1) ? 20 : 20 + (eventTimeLimitLoginData.buy_reclaim_count - 1) * 10 ;
        }
    }

    #region Initial
    private void Awake()
    {
        RegisterBtnsEvent();
    }
    #endregion

    #region BtnEvent
    private void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(patchBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

        if (clickedObj == confirmBtnObj)
        {
            // Only a day in CAN_RECEIVE continues; for any other status the click just plays the
            // sound.
            if (eventTimeLimitLoginTargetDayData.receiving_status != (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.CAN_RECEIVE)
            {
                return;
            }
            MonoBehaviourSingleton<GameAPI>.Instance.Event_Dau_Sign_In(eventId, dayKey, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    // Sized from the sign-in response's receive_list and filled by the loop below.
                    CLASS.ItemInfo[] itemInfos = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Dau_Sign_In().receive_list.Length];

                    // The cached status is updated before RefreshTabRedPoint and
                    // RefreshButtonStatus run, so both read RECEIVED.
                    eventTimeLimitLoginTargetDayData.receiving_status = (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.RECEIVED;
                    
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);

                    RefreshButtonStatus();

                    // The status was just set to RECEIVED, so the flag passed here evaluates to
                    // false.
                    MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, (eventTimeLimitLoginTargetDayData.receiving_status != (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.RECEIVED));

                    for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Dau_Sign_In().receive_list.Length; i++)
                    {
                        var _info = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Dau_Sign_In().receive_list[i];
                        itemInfos[i] = new CLASS.ItemInfo(_info.reward_id, (ENUM.ItemOneSlotType)_info.reward_type, _info.quantity, _info.reward_lv);
                    }
                    MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfos);
                }

            });
        }
        else if (clickedObj == patchBtnObj)
        {
            // Quartz is read once when the popup opens. action2 compares this snapshot with
            // patchQuartzCost as it stands at confirm time.
            int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
            // Inserts the current reclaim cost, colour-tagged, into the localized confirmation
            // text.
            string _quartzCostString = string.Format(Localization.GetString("041000006"), "<color=#60fdfbff>" + patchQuartzCost.ToString() + "</color>");

            // Cancel handler: plays the close sound and closes the popup.
            UnityAction action1 = () =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
            };

            // Confirm handler, passed to ShowCommonMessage ahead of action1.
            UnityAction action2 = () =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
                if (playerQuartz >= patchQuartzCost)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Dau_Reclaim(eventId, dayKey, (isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            CLASS.ItemInfo[] itemInfos = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Dau_Reclaim().receive_list.Length];

                            eventTimeLimitLoginTargetDayData.receiving_status = (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.RECEIVED;
                            // Raises the shared count, so the next reclaim on any day costs 10
                            // more. For example, going from 1 to 2 moves the cost from 20 to 30.
                            eventTimeLimitLoginData.buy_reclaim_count += 1;

                            RefreshButtonStatus();
                            MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, (eventTimeLimitLoginTargetDayData.receiving_status != (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.RECEIVED));

                            // Has the parent refresh every slot's displayed cost from the new
                            // count.
                            timeLimitLoginScript.RefreshOneSlotPatchButtonQuartzCost();

                            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Dau_Reclaim().receive_list.Length; i++)
                            {
                                var _info = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Dau_Reclaim().receive_list[i];
                                itemInfos[i] = new CLASS.ItemInfo(_info.reward_id, (ENUM.ItemOneSlotType)_info.reward_type, _info.quantity, _info.reward_lv);
                            }

                            // The popup is closed only on success; after a failed reclaim it stays
                            // open.
                            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfos);
                        }
                    });
                }
                else
                {
                    // With too little quartz the server is not called. A different message is
                    // shown with the GotoBuyQuartz type.
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                }
            };
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), _quartzCostString, action2, action1);
        }
    }
    #endregion

    #region Reset
    /// <summary>
    /// Effects are switched off before the list is cleared, because afterwards those objects can no
    /// longer be reached through it.
    /// </summary>
    public void Reset()
    {
        MonoBehaviourSingleton<GameManager>.Instance.InactiveEventSpecialRewardObjEffect(specialRewardObjList);
        specialRewardObjList.Clear();
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG, m_EventTimeLimitLoginRewardList);
    }
    #endregion

    #region SetInfo
    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _dayKey, Event_TimeLimitLogin _timeLimitLoginScript)
    {
        eventType = _eventType;
        eventId = _eventId;
        dayKey = _dayKey;
        timeLimitLoginScript = _timeLimitLoginScript;
        // Runs last because RefreshUI reads the day data through dayKey.
        RefreshUI();
    }

    public void RefreshPatchButtonQuartzCost()
    {
        // Only days in CAN_RECLAIM get their cost text updated; other days keep the text set in
        // RefreshUI.
        if(eventTimeLimitLoginTargetDayData.receiving_status == (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.CAN_RECLAIM)
        {
            quartzCostText.text = patchQuartzCost.ToString();
        }
    }

    private void RefreshUI()
    {
        int playerVipLevel = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level;
        int vipLimitLevel = eventTimeLimitLoginTargetDayData.vip_lv;

        dayText.text = string.Format(Localization.GetString("041000011"), "<color=#FEFB04FF>" + dayKey + "</color>");
        vipLimitText.text = vipLimitLevel.ToString();
        quartzCostText.text = patchQuartzCost.ToString();

        // The VIP badge is shown only when the day's vip_lv is above DEFAULT.
        vipObj.SetActive(vipLimitLevel > (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.VipRequired.DEFAULT);
        // Set on the reward template before CreateRewardItemAndSetInfo spawns from it. It is shown
        // when the player's VIP level meets a requirement above DEFAULT.
        eventTimeLimitLoginRewardObj.transform.Find("Addition_Text").gameObject.SetActive(playerVipLevel >= vipLimitLevel && vipLimitLevel > (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.VipRequired.DEFAULT );

        CreateRewardItemAndSetInfo();

        MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, (eventTimeLimitLoginTargetDayData.receiving_status != (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.RECEIVED));

        RefreshButtonStatus();
    }

    private void RefreshButtonStatus()
    {
        // The confirm button is hidden only for CAN_RECLAIM, which is exactly when the patch
        // button is shown, so exactly one of the two is active.
        confirmBtnObj.SetActive(!(eventTimeLimitLoginTargetDayData.receiving_status == (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.CAN_RECLAIM));
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(eventTimeLimitLoginTargetDayData.receiving_status == (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.CAN_RECEIVE);
        patchBtnObj.SetActive(eventTimeLimitLoginTargetDayData.receiving_status == (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.CAN_RECLAIM);
        // There is no CAN_RECLAIM case because the confirm button is hidden then. CAN_NOT_RECEIVE
        // and CAN_RECEIVE share a label and differ only in gray versus white. Any other value
        // leaves the colour and text unchanged.
        switch (eventTimeLimitLoginTargetDayData.receiving_status)
        {
            case (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.CAN_NOT_RECEIVE:
                Utility.SetColor(confirmBtnObj.transform, Color.gray);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
                break;

            case (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.RECEIVED:
                Utility.SetColor(confirmBtnObj.transform, Color.gray);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000042");
                break;

            case (int)APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.ReceivingStatus.CAN_RECEIVE:
                Utility.SetColor(confirmBtnObj.transform, Color.white);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
                break;
        }
    }
    #endregion

    private void CreateRewardItemAndSetInfo()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG, m_EventTimeLimitLoginRewardList);
        // Spawns one pooled item per reward_list entry of this day.
        foreach (APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.Reward_List info in eventTimeLimitLoginTargetDayData.reward_list)
        {
            GameObject eventTimeLimitLoginRewardGo = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG, eventTimeLimitLoginRewardObj, m_EventTimeLimitLoginRewardList);
            Item_OneSlot itemOneSlot = eventTimeLimitLoginRewardGo.GetComponentInChildren<Item_OneSlot>(true);

            // Item rewards get long-press details. Skill and dev materials also pass reward_lv.
            // Non-item rewards are shown without long-press.
            if ((ENUM.ItemOneSlotType)info.reward_type == ENUM.ItemOneSlotType.ITEM)
            {
                switch (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(info.reward_id))
                {
                    case ENUM.Item_TYPE.MAT_SKILL:
                    case ENUM.Item_TYPE.MAT_DEV:
                        itemOneSlot.SetInfo(info.reward_id, info.quantity, info.reward_lv, (ENUM.ItemOneSlotType)info.reward_type).EnableLongPressShowItemDetail();
                        break;

                    default:
                        itemOneSlot.SetInfo(info.reward_id, info.quantity, (ENUM.ItemOneSlotType)info.reward_type).EnableLongPressShowItemDetail();
                        break;
                }
            }
            else
            {
                itemOneSlot.SetInfo(info.reward_id, info.quantity, (ENUM.ItemOneSlotType)info.reward_type);

            }
            eventTimeLimitLoginRewardGo.SetActive(true);

            // Special rewards are collected so RefreshUI can toggle their effects by the claim
            // status.
            if (info.reward_sp)
            {
                specialRewardObjList.Add(eventTimeLimitLoginRewardGo);
            }
        }
    }
}
