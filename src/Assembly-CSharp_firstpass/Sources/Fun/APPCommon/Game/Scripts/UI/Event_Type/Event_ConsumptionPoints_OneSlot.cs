/*
 * Drives one redeemable row of the consumption-points event. SetInfo saves the event id and reward
 * key and calls RefreshUI(true), which spawns the row's reward icons, stores the confirm button's
 * base position and writes the point cost. The row entry and the shared point balance come from
 * GameAPI's cached consumption-points list, so Event_ConsumptionPoints must have fetched it first.
 * A confirm click redeems one unit through the receive API. On success the row updates the cached
 * buy count and balance itself, redraws, refreshes the parent's point display and shows what was
 * obtained.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using ElneRo;
using ENUM;
using CLASS;
using APIClass;

public class Event_ConsumptionPoints_OneSlot : MonoBehaviour
{
    public GameObject confirmBtnObj;

    public GameObject[] canBuyEffectObjArray;

    public Text titleText;

    public Text buyOncePointsCostText;

    public GameObject eventTimeLimitShopRewardObj;

    private string eventId;
    /// <summary>
    /// Key used by consumptionPointsData to index activity_reward_list, so the row data is only
    /// reachable after SetInfo sets it.
    /// </summary>
    private string activityKey;

    /// <summary>
    /// Set on the first refresh; RefreshUI places the button here, or 12 units lower when the row
    /// is sold out.
    /// </summary>
    Vector3 confirmBtnBaselocalPosition;

    /// <summary>
    /// Reward icons spawned by CreateRewardItemAndSetInfo and returned to the pool by Reset under
    /// the tag below.
    /// </summary>
    private List<GameObject> m_EventTimeLimitShopRewardList = new List<GameObject>();
    readonly private string EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG = "EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// Parent page; every RefreshUI calls its RefreshPoint, so the reference must be set before
    /// SetInfo.
    /// </summary>
    public Event_ConsumptionPoints eventConsumptionPointsScript;

    private Event_Consumption_Points_List.Consumption_Points_Data.Activity_Reward_List consumptionPointsData
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Consumption_Points_List().consumption_points_data.activity_reward_list[activityKey];
        }
    }
    private int pointQuantity
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Consumption_Points_List().consumption_points_data.point_quantity;
        }
    }
    /// <summary>
    /// Icons of rewards flagged reward_sp. Their effect is shown while the row can still be
    /// redeemed and switched off in Reset.
    /// </summary>
    List<GameObject> specialRewardObjList = new List<GameObject>();

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("001000005");
    }
    private void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            // When buy_count has reached limited_count the click only plays its sound.
            if (consumptionPointsData.buy_count >= consumptionPointsData.limited_count)
            {
                return;
            }
            // If the balance covers amount, one unit is requested. Otherwise a message opens whose
            // action calls MoveByTypeAndValue with the event's movetype and movevalue.
            if (pointQuantity >= consumptionPointsData.amount)
            {
                if (consumptionPointsData.limited_count - consumptionPointsData.buy_count > 0)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Consumption_Points_Receive(eventId, activityKey, 1, (apiIsSuccess, apiErrorCode, apiUserData) =>
                    {
                        if (apiIsSuccess)
                        {
                            // Builds one ItemInfo per received entry, in server order, for the
                            // obtain popup.
                            ItemInfo[] resultCommonItems = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Consumption_Points_Receive().receive_list.Length];
                            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Consumption_Points_Receive().receive_list.Length; i++)
                            {
                                Event_Consumption_Points_Receive.Receive_List receiveItemData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Consumption_Points_Receive().receive_list[i];
                                resultCommonItems[i] = new ItemInfo(receiveItemData.reward_id, (ItemOneSlotType)receiveItemData.reward_type, receiveItemData.quantity, receiveItemData.reward_lv);
                            }

                            // The list is not requested again, so the cached row and balance are
                            // changed here. With amount 30 and point_quantity 100, one redemption
                            // leaves 70 and raises buy_count by one.
                            consumptionPointsData.buy_count += 1;
                            var tmpAmount = consumptionPointsData.amount;
                            MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Consumption_Points_List().consumption_points_data.point_quantity -= tmpAmount;
                            // Redraws before showing the popup, so the row and the parent's point
                            // total already reflect the redemption.
                            RefreshUI();
                            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(resultCommonItems, true, null);

                        }
                    });
                }
            }
            else
            {
                UnityAction wantInsufficientItemEvent = () =>
                {
                    MonoBehaviourSingleton<GameManager>.Instance.MoveByTypeAndValue(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Consumption_Points_List().consumption_points_data.movetype,  MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Consumption_Points_List().consumption_points_data.movevalue );
                };

                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000137"), wantInsufficientItemEvent);
            }
        }
    }

    public void Reset()
    {
        // Effects are switched off while the list still names the objects, then the list is
        // cleared for the next SetInfo.
        MonoBehaviourSingleton<GameManager>.Instance.InactiveEventSpecialRewardObjEffect(specialRewardObjList);
        specialRewardObjList.Clear();

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG, m_EventTimeLimitShopRewardList);
    }


    public void SetInfo(EVENT_TYPE _eventType, string _eventId, string _activityKey)
    {
        eventId = _eventId;
        activityKey = _activityKey;

        RefreshUI(true);
    }

    public void RefreshUI(bool firstTime = false)
    {
        // Icons, base position and cost text are set up once here; later refreshes after
        // redemptions change only the parts below.
        if (firstTime)
        {
            CreateRewardItemAndSetInfo();
            confirmBtnBaselocalPosition = confirmBtnObj.transform.localPosition;

            buyOncePointsCostText.text = consumptionPointsData.amount.ToString();
        }
        // Appends remaining over limit to the name, so limited_count 4 and buy_count 4 read as
        // name(0/4).
        titleText.text = consumptionPointsData.name + string.Format("({0}/{1})", consumptionPointsData.limited_count - consumptionPointsData.buy_count, consumptionPointsData.limited_count);
        // Text shows only when the row is sold out and Quartz only while it is not. The red point
        // and can-buy effects need both remaining purchases and enough points: with limited 2,
        // bought 0, 20 points and amount 30, Quartz shows but neither of them does.
        confirmBtnObj.transform.Find("Text").gameObject.SetActive(consumptionPointsData.buy_count >= consumptionPointsData.limited_count);
        confirmBtnObj.transform.Find("Quartz").gameObject.SetActive(consumptionPointsData.buy_count < consumptionPointsData.limited_count);
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(consumptionPointsData.buy_count < consumptionPointsData.limited_count && pointQuantity >= consumptionPointsData.amount);

        OpenCanBuyEffect(consumptionPointsData.buy_count < consumptionPointsData.limited_count && pointQuantity >= consumptionPointsData.amount);

        Vector3 resultPosition = confirmBtnBaselocalPosition;
        // A sold-out row goes 12 below the base and turns grey. An open row is put back at the
        // base position in white.
        if (consumptionPointsData.buy_count >= consumptionPointsData.limited_count)
        {
            resultPosition.y -= 12;
            confirmBtnObj.transform.localPosition = resultPosition;
            Utility.SetColor(confirmBtnObj.transform, Color.gray);
        }
        else
        {
            confirmBtnObj.transform.localPosition = resultPosition;
            Utility.SetColor(confirmBtnObj.transform, Color.white);
        }

        MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, consumptionPointsData.buy_count < consumptionPointsData.limited_count);
        eventConsumptionPointsScript.RefreshPoint();
    }

    private void CreateRewardItemAndSetInfo()
    {
        // Returns icons from any earlier use to the pool before creating one icon per reward_list
        // entry.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG, m_EventTimeLimitShopRewardList);
        foreach (var rewardElement in consumptionPointsData.reward_list)
        {
            var rewardItem = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG, eventTimeLimitShopRewardObj, m_EventTimeLimitShopRewardList);
            var rewardScript = rewardItem.GetComponentInChildren<Item_OneSlot>(true);
            // Only reward_type 2 enables long-press details. For those rewards, Weapon and Job
            // items also pass reward_lv to SetInfo.
            if (rewardElement.reward_type == 2)
            {
                if(MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardElement.reward_id) == (int)ENUM.CharacterTagType.Weapon ||
                    MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardElement.reward_id) == (int)ENUM.CharacterTagType.Job)
                {
                    rewardScript.SetInfo(rewardElement.reward_id,  rewardElement.quantity,  rewardElement.reward_lv, (ItemOneSlotType)rewardElement.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    rewardScript.SetInfo(rewardElement.reward_id,  rewardElement.quantity, (ItemOneSlotType)rewardElement.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                rewardScript.SetInfo(rewardElement.reward_id,  rewardElement.quantity, (ItemOneSlotType)rewardElement.reward_type);
            }
            rewardItem.SetActive(true);
            if (rewardElement.reward_sp)
            {
                specialRewardObjList.Add(rewardItem);
            }
        }
    }

    private void OpenCanBuyEffect(bool open)
    {
        foreach (var obj in canBuyEffectObjArray)
        {
            obj.SetActive(open);
        }
    }
}
