/*
 * Runs an item-exchange event tab from the exchange-list response cached by GameAPI. It shows a
 * banner, the player's counts of the event items and one pooled slot per reward key, and counts
 * down to the activity's end. Initial first clears earlier pooled objects through Reset, then
 * builds the banner, the item counts and the slots in that order. Each slot gets this component
 * and RefreshPlayerItem, so a successful exchange re-evaluates every slot and then updates the
 * counts shown here. NeedPostToServerClearRedPoint reads the same cached data to decide whether
 * any exchange is still affordable.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Event_ItemExchange : EventInfo, IReset, IInitial
{
    public Text playerItemTitleText;
    public GameObject goGetItemBtnObj;
    public GameObject eventItemExchangePlayerItemOneSlotObj;
    private List<GameObject> m_eventItemExchangePlayerItemObjList = new List<GameObject>();
    private readonly string EVENT_ITEM_EXCHANGE_PLAYER_ITEM_ONESLOT_OBJECT_TAG = "EVENT_ITEM_EXCHANGE_PLAYER_ITEM_ONESLOT_OBJECT_TAG";
    public GameObject eventItemExchangeOneSlotObj;
    private List<GameObject> m_eventItemExchangeObjList = new List<GameObject>();
    private readonly string EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG = "EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG";
    public Image bannerImage;
    public GameObject helpBtnObj;
    public Text remainingTimeText;

    /// <summary>
    /// Fetches from GameAPI on every access instead of keeping a copy, so each read sees the latest
    /// cached response, including buy_count changes written by the slots.
    /// </summary>
    private APIClass.Event_Get_Exchange_List.Exchange_Activity_Data exchangeActivityData
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data;
        }
    }
    private void Awake()
    {
        SetUILocalizationLabel();
        RegisterBtnsEvent();
    }
    private void RegisterBtnsEvent()
    {
        EventListener btnListener;
        btnListener = EventListener.Get(helpBtnObj);
        btnListener.onClick = OnClickFunction;

        btnListener = EventListener.Get(goGetItemBtnObj);
        btnListener.onClick = OnClickFunction;
    }
    /// <summary>
    /// Both registered buttons share this handler and are told apart by reference; the click sound
    /// plays before the branch.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

        if (clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, exchangeActivityData.help);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
        else if (clickedObj == goGetItemBtnObj)
        {
            // SetPlayerItem hides this button when movetype is -1, so this only runs for a
            // configured destination.
            MonoBehaviourSingleton<GameManager>.Instance.MoveByTypeAndValue(exchangeActivityData.movetype, exchangeActivityData.movevalue);
        }
    }
    /// <summary>
    /// Icons and the banner are blanked and set transparent before reuse, so a pooled object does
    /// not show its old image before the new load's callback makes it visible again.
    /// </summary>
    public void Reset()
    {
        bannerImage.sprite = null;
        bannerImage.transform.SetAlpha(0);

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG, m_eventItemExchangeObjList);

        foreach (var eventItemObj in m_eventItemExchangePlayerItemObjList)
        {
            eventItemObj.GetComponent<RawImage>("RawImage").texture = null;
            eventItemObj.transform.Find("RawImage").SetAlpha(0);
        }
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ITEM_EXCHANGE_PLAYER_ITEM_ONESLOT_OBJECT_TAG, m_eventItemExchangePlayerItemObjList);
    }

    /// <summary>
    /// Reset must come first so the pooled lists hold only objects from this call; otherwise rows
    /// and slots from an earlier Initial would stay next to the new ones.
    /// </summary>
    public void Initial(params object[] data)
    {
        Reset();
        SetBanner();
        SetPlayerItem();
        CreateOneSlotObjsAndSetInfo();
    }
    void SetPlayerItem()
    {
        Dictionary<string, MasterClass.Item_Data> itemDataDictionary = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data);
        // One row per item ID in the activity's item list; an ID missing from the item master
        // dictionary would throw at the lookup below.
        foreach (var itemID in exchangeActivityData.items)
        {
            GameObject newObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ITEM_EXCHANGE_PLAYER_ITEM_ONESLOT_OBJECT_TAG, eventItemExchangePlayerItemOneSlotObj, m_eventItemExchangePlayerItemObjList);
            // The row is named after the item ID because RefreshPlayerItem later looks up counts
            // by eventItemObj.name.
            newObj.name = itemID;
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(itemDataDictionary[itemID].icon_resource, newObj.GetComponent<RawImage>("RawImage"), delegate{
                newObj.transform.Find("RawImage").SetAlpha(1);
            });

            // A count of 0 is shown in red and anything above it in white; for example, 3 shows as
            // a white "3".
            newObj.GetComponent<Text>("Have_Text").color = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(itemID) > 0 ? Color.white : Color.red;
            newObj.GetComponent<Text>("Have_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(itemID).ToString();

            newObj.SetActive(true);
        }
        goGetItemBtnObj.SetActive(exchangeActivityData.movetype != -1);
    }
    /// <summary>
    /// Updates only the count texts of rows that already exist; it does not respawn rows or reload
    /// icons.
    /// </summary>
    void RefreshPlayerItem()
    {
        foreach (var eventItemObj in m_eventItemExchangePlayerItemObjList)
        {
            eventItemObj.GetComponent<Text>("Have_Text").color = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(eventItemObj.name) > 0 ? Color.white : Color.red;
            eventItemObj.GetComponent<Text>("Have_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(eventItemObj.name).ToString();
        }
    }
    void CreateOneSlotObjsAndSetInfo()
    {
        // One slot per key of activity_reward_list; the slot uses the key to find its entry again
        // in the cached data.
        foreach (var storeKey in exchangeActivityData.activity_reward_list.Keys)
        {
            GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG, eventItemExchangeOneSlotObj, m_eventItemExchangeObjList);
            item.GetComponent<Event_ItemExchange_OneSlot>().SetInfo(this.event_type, this.event_id, storeKey, this.gameObject.GetComponent<Event_ItemExchange>());
            item.GetComponent<Event_ItemExchange_OneSlot>().onClickedExchangeBtn = RefreshPlayerItem;
            item.SetActive(true);
        }
    }
    void SetBanner()
    {
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(exchangeActivityData.activity_img_url, bannerImage, delegate { bannerImage.transform.SetAlpha(1f); });
    }

    /// <summary>
    /// These texts go onto the slot template eventItemExchangeOneSlotObj, not onto spawned slots.
    /// The same format string is filled with 1 and 10 for the two exchange buttons.
    /// </summary>
    void SetUILocalizationLabel()
    {
        eventItemExchangeOneSlotObj.GetComponent<Text>("Exchange/ExchangeCompleted/Text").text = Localization.GetString("018000003");
        eventItemExchangeOneSlotObj.GetComponent<Text>("Exchange/OneTimeBtn/Text").text = string.Format(Localization.GetString("018000002"), 1);
        eventItemExchangeOneSlotObj.GetComponent<Text>("Exchange/TenTimeBtn/Text").text = string.Format(Localization.GetString("018000002"), 10);
        playerItemTitleText.text = Localization.GetString("020000019") + "：";
        goGetItemBtnObj.GetComponent<Text>("Text").text = Localization.GetString("036000101");
    }

    private void Update()
    {
        CheckTimeLeft();
    }

    private void CheckTimeLeft()
    {
        // An end time of 0 means no deadline, so neither the countdown nor the timeout path runs.
        if (exchangeActivityData != null && exchangeActivityData.activity_end_at != 0)
        {
            CLASS.TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(exchangeActivityData.activity_end_at, true);
            if (timeLeftInfo.timeOut)
            {
                // On timeout, Event_Main is asked to reset its tabs for this event's id instead of
                // the text being updated.
                Event_Main eventMainScript = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main);
                string eventId = event_id;
                eventMainScript.ResetTabs(false, eventId);
            }
            else
            {
                remainingTimeText.text = string.Format(Localization.GetString("041000001"), timeLeftInfo.displayString);
            }
        }
    }

    /// <summary>
    /// A slot calls this after a successful exchange. RefreshUI(true) rebuilds each slot's
    /// ExchangeInfo from cached data, because the items just spent may also be costs in other
    /// slots.
    /// </summary>
    public void RefreshOneSlotUI()
    {
        foreach (var eventItemExchange in m_eventItemExchangeObjList)
        {
            eventItemExchange.GetComponent<Event_ItemExchange_OneSlot>().RefreshUI(true);
        }
    }
    public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
    {
        // postCompleteAction runs whether or not the request succeeds; on success it runs after
        // postSuccessAction.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Exchange_List(this.event_id, delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                postSuccessAction();
            }
            postCompleteAction();
        });
    }
    

    /// <summary>
    /// Returns false as soon as one entry has at least one exchange left and the player holds
    /// enough of every cost for a single exchange. Returns true when no entry qualifies, which
    /// includes an empty list. For example, limited_count 5 with buy_count 5 leaves 0, so that
    /// entry is skipped.
    /// </summary>
    public override bool NeedPostToServerClearRedPoint()
    {
        bool needPostToServerClearRedPoint = true;
        foreach (var activityStoreKey in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_reward_list.Keys)
        {
            APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List activityRewardData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_reward_list[activityStoreKey];
            if (activityRewardData.limited_count - activityRewardData.buy_count < 1)
            {
                continue;
            }
            bool isEnoughOneTimeExchange = true;
            //左邊的道具
            foreach(var rewardItem in activityRewardData.original_reward_list)
            {
                int playerHasCount = 0;
                switch (rewardItem.reward.reward_type)
                {
                    // reward_id is parsed as an int and cast to the currency enum. Quartz uses the
                    // player's total from DataManager; other currencies are read from user_data by
                    // the enum's name.
                    case (int)ENUM.ItemOneSlotType.Currency:
                        ENUM.Currency eventCurrency = (ENUM.Currency)Utility.LoadInt(rewardItem.reward.reward_id);
                        if (eventCurrency == ENUM.Currency.quartz)
                        {
                            playerHasCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
                        }
                        else
                        {
                            playerHasCount = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.GetValue<int>(((ENUM.Currency)Utility.LoadInt(rewardItem.reward.reward_id)).ToString());
                        }
                        break;
                    case (int)ENUM.ItemOneSlotType.Item:
                        playerHasCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(rewardItem.reward.reward_id);
                        break;
                }

                // Reward types other than currency and item keep a count of 0, so any positive
                // quantity of them counts as unaffordable.
                if (playerHasCount < rewardItem.reward.quantity)
                {
                    isEnoughOneTimeExchange = false;
                    break;
                }
            }

            if (isEnoughOneTimeExchange)
            {
                needPostToServerClearRedPoint = false;
                break;
            }
        }
        return needPostToServerClearRedPoint;
    }
}
