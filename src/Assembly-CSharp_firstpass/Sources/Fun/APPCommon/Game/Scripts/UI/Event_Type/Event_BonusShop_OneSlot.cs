/*
 * Drives one purchasable row of the bonus shop. SetInfo stores the event id and reward key, then
 * RefreshUI(true) spawns the row's reward icons, records the confirm button's base position and
 * writes the cost. The row's data and the shared point balance are read live from GameAPI's cached
 * shop list, so Event_BonusShop must have loaded that list first. A confirm click buys one unit
 * through the receive API. On success the row raises its cached buy count, deducts the cost from
 * the cached balance, redraws itself and the parent's point display, and shows the obtained items.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using ElneRo;
using ENUM;
using CLASS;
using APIClass;

public class Event_BonusShop_OneSlot : MonoBehaviour
{
    public GameObject confirmBtnObj;

    public GameObject[] canBuyEffectObjArray;

    public Text titleText;

    public Text buyOncePointsCostText;

    public GameObject eventBonusShopRewardObj;

    private string eventId;
    /// <summary>
    /// Key into activity_reward_list. The bonusShopData property can only find its entry after
    /// SetInfo has set this key.
    /// </summary>
    private string activityKey;

    /// <summary>
    /// Confirm button position captured on the first refresh; sold-out rows are drawn 12 units
    /// below it.
    /// </summary>
    Vector3 confirmBtnBaselocalPosition;

    private List<GameObject> m_BonusShopRewardList = new List<GameObject>();
    readonly private string EVENT_BONUS_SHOP_ITEM_OBJECT_TAG = "EVENT_BONUS_SHOP_ITEM_OBJECT_TAG";
    /// <summary>
    /// Parent page whose RefreshPoint is called at the end of every RefreshUI, so this reference
    /// has to be assigned.
    /// </summary>
    public Event_BonusShop eventBonusShopScript;

    private Event_Get_Shop_Bonus_List.Shop_Bonus_Data.Activity_Reward_List bonusShopData
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Shop_Bonus_List().bonus_activity_data.activity_reward_list[activityKey];
        }
    }
    private int pointQuantity
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Shop_Bonus_List().bonus_activity_data.bonus_quantity;
        }
    }
    /// <summary>
    /// Reward icons flagged reward_sp. Their special effect stays on while purchases remain and is
    /// turned off by Reset.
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
            // A sold-out row still plays the click sound but does nothing else.
            if (bonusShopData.buy_count >= bonusShopData.limited_count)
            {
                return;
            }
            // With enough points a single unit is requested. Otherwise a message is shown, and its
            // action calls MoveByTypeAndValue with the event's movetype and movevalue.
            if (pointQuantity >= bonusShopData.amount)
            {
                if (bonusShopData.limited_count - bonusShopData.buy_count > 0)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Shop_Bonus_Receive(eventId, activityKey, 1, (apiIsSuccess, apiErrorCode, apiUserData) =>
                    {
                        if (apiIsSuccess)
                        {
                            // Turns each received entry into an ItemInfo for the obtain popup,
                            // keeping the server's order.
                            ItemInfo[] resultCommonItems = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Shop_Bonus_Receive().receive_list.Length];
                            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Shop_Bonus_Receive().receive_list.Length; i++)
                            {
                                Event_Shop_Bonus_Receive.Receive_List receiveItemData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Shop_Bonus_Receive().receive_list[i];
                                resultCommonItems[i] = new ItemInfo(receiveItemData.reward_id, (ItemOneSlotType)receiveItemData.reward_type, receiveItemData.quantity, receiveItemData.reward_lv);
                            }

                            // The shop list is not fetched again, so the cached row and balance
                            // are updated here. With an amount of 100 and a balance of 250, one
                            // purchase leaves 150 and raises buy_count by one.
                            bonusShopData.buy_count += 1;
                            var tmpAmount = bonusShopData.amount;
                            MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Shop_Bonus_List().bonus_activity_data.bonus_quantity -= tmpAmount;
                            // Redraws before the popup opens, so the count, button state and
                            // parent point total behind it are already current.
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
                    MonoBehaviourSingleton<GameManager>.Instance.MoveByTypeAndValue(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Shop_Bonus_List().bonus_activity_data.movetype,  MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Shop_Bonus_List().bonus_activity_data.movevalue );
                };

                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000138"), wantInsufficientItemEvent);
            }
        }
    }

    public void Reset()
    {
        // Switches off the special-reward effects before clearing the list that tracks those
        // objects.
        MonoBehaviourSingleton<GameManager>.Instance.InactiveEventSpecialRewardObjEffect(specialRewardObjList);
        specialRewardObjList.Clear();

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_BONUS_SHOP_ITEM_OBJECT_TAG, m_BonusShopRewardList);
    }


    public void SetInfo(EVENT_TYPE _eventType, string _eventId, string _activityKey)
    {
        eventId = _eventId;
        activityKey = _activityKey;

        RefreshUI(true);
    }

    public void RefreshUI(bool firstTime = false)
    {
        if (firstTime)
        {
            // Only the first refresh rebuilds reward icons and reads the base position; refreshes
            // after a purchase reuse both.
            CreateRewardItemAndSetInfo();
            confirmBtnBaselocalPosition = confirmBtnObj.transform.localPosition;

            buyOncePointsCostText.text = bonusShopData.amount.ToString();
        }

        // Title shows remaining purchases over the limit, so a name Gem with limited_count 5 and
        // buy_count 2 reads Gem(3/5).
        titleText.text = bonusShopData.name + string.Format("({0}/{1})", bonusShopData.limited_count - bonusShopData.buy_count, bonusShopData.limited_count);
        // The Text child shows only when the row is sold out and Quartz only while it can still be
        // bought. The red point and the can-buy effects also need points at least equal to amount,
        // so limited 3, bought 1, 50 points and amount 100 shows Quartz with no red point.
        confirmBtnObj.transform.Find("Text").gameObject.SetActive(bonusShopData.buy_count >= bonusShopData.limited_count);
        confirmBtnObj.transform.Find("Quartz").gameObject.SetActive(bonusShopData.buy_count < bonusShopData.limited_count);
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(bonusShopData.buy_count < bonusShopData.limited_count && pointQuantity >= bonusShopData.amount);

        OpenCanBuyEffect(bonusShopData.buy_count < bonusShopData.limited_count && pointQuantity >= bonusShopData.amount);

        Vector3 resultPosition = confirmBtnBaselocalPosition;
        // Sold-out rows move 12 down from the recorded base and turn grey. Otherwise the base
        // position is restored, which also undoes any earlier shift.
        if (bonusShopData.buy_count >= bonusShopData.limited_count)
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

        MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, bonusShopData.buy_count < bonusShopData.limited_count);
        eventBonusShopScript.RefreshPoint();
    }

    private void CreateRewardItemAndSetInfo()
    {
        // Clears icons left from any earlier use, then spawns one icon per reward_list entry.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_BONUS_SHOP_ITEM_OBJECT_TAG, m_BonusShopRewardList);
        foreach (var rewardElement in bonusShopData.reward_list)
        {
            var rewardItem = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_BONUS_SHOP_ITEM_OBJECT_TAG, eventBonusShopRewardObj, m_BonusShopRewardList);
            var rewardScript = rewardItem.GetComponentInChildren<Item_OneSlot>(true);
            // Only reward_type 2 enables long-press details. Among those rewards, Weapon and Job
            // items also pass reward_lv to SetInfo.
            if (rewardElement.reward_type == 2)
            {
                if(MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardElement.reward_id) == (int)ENUM.CharacterTagType.Weapon ||
                    MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardElement.reward_id) == (int)ENUM.CharacterTagType.Job)
                {
                    rewardScript.SetInfo( rewardElement.reward_id,  rewardElement.quantity,  rewardElement.reward_lv, (ItemOneSlotType)rewardElement.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    rewardScript.SetInfo( rewardElement.reward_id, rewardElement.quantity, (ItemOneSlotType)rewardElement.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                rewardScript.SetInfo(rewardElement.reward_id, rewardElement.quantity, (ItemOneSlotType)rewardElement.reward_type);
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
