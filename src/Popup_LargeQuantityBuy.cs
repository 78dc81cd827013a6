/*
 * Runs a popup for buying a chosen quantity of one limited-time shop package. SetInfo stores the
 * event id, activity key, the calling shop slot and the purchase cap, then RefreshUI builds the
 * reward icons and resets the quantity to 1. The plus, minus, min and max buttons and the slider
 * all end in UpdateBuyCount, which keeps the count, labels, cost, button states and slider in
 * sync. Confirm sends the count to the server, and on success updates the cached buy count,
 * refreshes the slot and shows the obtained items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using APIClass;
using CLASS;
using ENUM;
using ElneRo;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;

public class Popup_LargeQuantityBuy : GamePanel
{
    public GameObject closeBtnObj;
    public Text titleText;
    public Text giftPackageTitleText;
    public GameObject itemObj;
    public GameObject minBtnObj;
    public Text minText;
    public GameObject decBtnObj;
    public Text buyCountTitleText;
    public Text buyCountText;
    public GameObject addBtnObj;
    public GameObject maxBtnObj;
    public Text maxText;
    public Slider buySlider;
    public Text quartzCostTitleText;
    public Text quartzCostAmountText;
    public GameObject confirmBtnObj;

    /// <summary>
    /// Selected purchase quantity. It stays between 1 and maxCount because the minus and plus
    /// buttons stop taking taps at the ends and the slider range is 1..maxCount.
    /// </summary>
    int buyCount;
    string eventId;
    string activityKey;
    Event_TimeLimitShop_OneSlot eventTimeLimitShopOneSlotScript;
    int maxCount;

    /// <summary>
    /// Fetched again from the cached shop sale list on every access, keyed by activityKey, so each
    /// read sees the latest server data for this package.
    /// </summary>
    APIClass.Event_Get_Shop_Sale_List.Shop_Activity_Data.Activity_Reward_List timeLimitShopData
    {
        get
        {
            return GameAPI.Instance.GetEvent_Get_Shop_Sale_List().shop_activity_data.activity_reward_list[activityKey];
        }
    }

    readonly string LARGE_QUANTITY_BUY_ITEM_OBJECT_TAG = "LARGE_QUANTITY_BUY_ITEM_OBJECT_TAG";

    List<GameObject> m_LargeQuantityBuyItemList = new List<GameObject>();

    /// <summary>
    /// Button listeners and fixed labels are set up once here, not on each open, so reopening the
    /// popup does not stack duplicate handlers.
    /// </summary>
    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    /// <summary>
    /// Callers must pass, in this order, the event id, the activity key, the
    /// Event_TimeLimitShop_OneSlot that opened the popup, and the highest buyable count. That count
    /// becomes the slider maximum and the plus/max limit.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        eventId = Utility.LoadString(_data[0]);
        activityKey = Utility.LoadString(_data[1]);
        eventTimeLimitShopOneSlotScript = (Event_TimeLimitShop_OneSlot)_data[2];
        maxCount = Utility.LoadInt(_data[3]);

        RefreshUI();
    }

    protected override void OnOut()
    {
        Reset();
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(addBtnObj).onClick = OnClickFunction;
        EventListener.Get(decBtnObj).onClick = OnClickFunction;
        EventListener.Get(maxBtnObj).onClick = OnClickFunction;
        EventListener.Get(minBtnObj).onClick = OnClickFunction;
        // Dragging the slider feeds back into UpdateBuyCount. That method also sets slider.value,
        // but Unity fires onValueChanged only when the value actually changes, so the round trip
        // ends after one repeat.
        buySlider.onValueChanged.AddListener((float value) => {
            ChangeScrollPos();
        });
    }

    public void ChangeScrollPos()
    {
        // The cast drops the fraction if the slider is not limited to whole numbers, so a value of
        // 3.7 becomes 3.
        UpdateBuyCount((int)buySlider.value);
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        string soundName = (clickedObj == closeBtnObj) ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(soundName);
        if (clickedObj == closeBtnObj)
        {
            PanelManager.Instance.ClosePopPanel(PopPanelType.LargeQuantityBuy);
        }
        else if (clickedObj == confirmBtnObj)
        {
            // Sends the chosen quantity. Nothing happens on failure, and the popup stays open with
            // the same count.
            GameAPI.Instance.Event_Shop_Sale_Receive(eventId, activityKey, buyCount, (isSuccess, errorCode, userData) => {
                if (isSuccess)
                {
                    // Turns every server reward entry into an ItemInfo, in the same order, for the
                    // common obtain display.
                    ItemInfo[] gotItemData = new ItemInfo[GameAPI.Instance.GetEvent_Shop_Sale_Receive().receive_list.Length];
                    for (int i = 0; i < GameAPI.Instance.GetEvent_Shop_Sale_Receive().receive_list.Length; i++)
                    {
                        APIClass.Event_Shop_Sale_Receive.Receive_List rewardData = GameAPI.Instance.GetEvent_Shop_Sale_Receive().receive_list[i];
                        gotItemData[i] = new ItemInfo(rewardData.reward_id, (ItemOneSlotType)rewardData.reward_type, rewardData.quantity, rewardData.reward_lv);
                    }
                    PanelManager.Instance.ClosePopPanel(PopPanelType.LargeQuantityBuy);
                    // Adds the purchased amount to the cached package data here, because the shop
                    // list is not fetched again. The slot then redraws from this updated count.
                    timeLimitShopData.buy_count += buyCount;
                    eventTimeLimitShopOneSlotScript.RefreshUI(false);
                    GameManager.Instance.ShowCommonObtain(gotItemData);
                }
            });
        }
        else if (clickedObj == addBtnObj)
        {
            // The field is incremented before the call, so tapping plus at count 4 passes 5. At
            // maxCount the plus button has already stopped taking taps.
            UpdateBuyCount(buyCount += 1);
        }
        else if (clickedObj == decBtnObj)
        {
            // The field is decremented the same way, and at count 1 the minus button no longer
            // takes taps.
            UpdateBuyCount(buyCount -= 1);
        }
        else if (clickedObj == maxBtnObj)
        {
            UpdateBuyCount(maxCount);
        }
        else if (clickedObj == minBtnObj)
        {
            UpdateBuyCount(1);
        }
    }

    void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("041000034");
        buyCountTitleText.text = Localization.GetString("041000035");
        quartzCostTitleText.text = Localization.GetString("001000055");
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000007");
        minText.text = Localization.GetString("020000023");
        maxText.text = Localization.GetString("020000024");
    }

    void RefreshUI()
    {
        CreateRewardItemAndSetInfo();
        giftPackageTitleText.text = timeLimitShopData.name;
        // Sets the slider range before UpdateBuyCount assigns its value, so the value 1 is not
        // clamped against an old range.
        buyCount = 1;
        buySlider.minValue = 1;
        buySlider.maxValue = maxCount;
        UpdateBuyCount(1);
    }

    void CreateRewardItemAndSetInfo()
    {
        // Returns earlier pooled icons first, so reopening the popup does not add to the previous
        // set.
        PoolManager.Instance.DespawnList(LARGE_QUANTITY_BUY_ITEM_OBJECT_TAG, m_LargeQuantityBuyItemList);
        foreach (Event_Get_Shop_Sale_List.Shop_Activity_Data.Activity_Reward_List.Reward_List reward in timeLimitShopData.reward_list)
        {
            GameObject itemGmaeObj = PoolManager.Instance.SpawnInList(LARGE_QUANTITY_BUY_ITEM_OBJECT_TAG, itemObj, m_LargeQuantityBuyItemList);
            Item_OneSlot itemScript = itemGmaeObj.GetComponentInChildren<Item_OneSlot>(true);
            if (reward.reward_type == (int)ItemOneSlotType.Data)
            {
                // For item types 6 and 4 the reward level is also passed to the slot. Every
                // Data-type reward gets long-press details, and other reward types do not.
                if (DataManager.Instance.GetItemType(reward.reward_id) == 6 || DataManager.Instance.GetItemType(reward.reward_id) == 4)
                {
                    itemScript.SetInfo(reward.reward_id, reward.quantity, reward.reward_lv, (ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    itemScript.SetInfo(reward.reward_id, reward.quantity, (ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                itemScript.SetInfo(reward.reward_id, reward.quantity, (ItemOneSlotType)reward.reward_type);
            }
            itemGmaeObj.SetActive(true);
        }
    }

    void UpdateBuyCount(int count)
    {
        // Blocks taps on minus at a count of 1 and on plus at maxCount by turning off their
        // background raycasts.
        Utility.GetComponent<Image>(decBtnObj, "Bg_Image").raycastTarget = count > 1;
        Utility.GetComponent<Image>(addBtnObj, "Bg_Image").raycastTarget = count < maxCount;
        // Highlights the max label at the cap and the min label at 1, and leaves both white in
        // between.
        Color btnColor = (count == maxCount) ? Utility.HexToColor("#8FFF72FF") : Color.white;
        maxText.color = btnColor;
        btnColor = (count == 1) ? Utility.HexToColor("#8FFF72FF") : Color.white;
        minText.color = btnColor;
        buyCount = count;
        buyCountText.text = count.ToString();
        // Total cost is the per-package amount times the count, so an amount of 50 with count 3
        // shows 150.
        quartzCostAmountText.text = (count * timeLimitShopData.amount).ToString();
        buySlider.value = count;
    }

    void Reset()
    {
        PoolManager.Instance.DespawnList(LARGE_QUANTITY_BUY_ITEM_OBJECT_TAG, m_LargeQuantityBuyItemList);
    }
}
