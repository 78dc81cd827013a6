/*
 * Shows and runs one entry of the item-exchange event, identified by its store key in the cached
 * exchange-list response. SetInfo stores the identifiers and the parent, builds an ExchangeInfo
 * snapshot, spawns cost items on the left and rewards on the right, then sets button states
 * through RefreshUI. A click checks the snapshot and sends the exchange request. On success it
 * updates local item counts and the cached buy_count, rebuilds the snapshot, refreshes all sibling
 * slots through the parent and shows the obtained rewards. Button states come only from
 * ExchangeInfo, so every state change goes through building a new one.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Event_ItemExchange_OneSlot : MonoBehaviour, IReset
{
    public GameObject lvLimitObj;
    public GameObject exchangeOneTimeBtnObj;
    public GameObject exchangeTenTimeBtnObj;
    public GameObject exchangeCompletedObj;
    public GameObject effectObj;
    public Text remainingTimeText;

    public GameObject leftEventItemExchangeObj;
    public GameObject rightEventItemExchangeObj;
    private List<GameObject> m_eventItemExchangeObjList = new List<GameObject>();
    private readonly string EVENT_ITEM_OBJECT_TAG = "EVENT_ITEM_OBJECT_TAG";
    private List<GameObject> specialRewardObjList = new List<GameObject>();

    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    private string storeKey;
    /// <summary>
    /// Snapshot of the cached data at the moment it was built. It goes stale when counts or
    /// buy_count change and is replaced rather than updated.
    /// </summary>
    private ExchangeInfo exchangeInfo;
    private Event_ItemExchange eventItemExchangeScript;

    public delegate void ExchangeDelegate();
    /// <summary>
    /// Called after the obtain popup closes; Event_ItemExchange assigns its RefreshPlayerItem here.
    /// </summary>
    public ExchangeDelegate onClickedExchangeBtn;
    private void Awake()
    {
        RegisterBtnsEvent();
    }
    private void RegisterBtnsEvent()
    {
        EventListener btnListener;
        btnListener = EventListener.Get(exchangeOneTimeBtnObj);
        btnListener.onClick = OnClickFunction;

        btnListener = EventListener.Get(exchangeTenTimeBtnObj);
        btnListener.onClick = OnClickFunction;
    }
    /// <summary>
    /// The level and sold-out guard comes first because RefreshUI still shows both buttons when the
    /// player's level is too low, so those clicks are ignored here.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        if(!exchangeInfo.isReachedLvLimit || exchangeInfo.remainingTimes == 0)
        {
            return;
        }

        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

        if (clickedObj == exchangeOneTimeBtnObj)
        {
            if (!exchangeInfo.isEnoughOneTimeExchange)
            {
                return;
            }
            SentReceiveApi(1);
        }
        else if (clickedObj == exchangeTenTimeBtnObj)
        {
            // Ten exchanges need enough cost items for ten and at least ten remaining. With 7
            // remaining, this button stays blocked however much the player holds.
            if (!exchangeInfo.isEnoughTenTimeExchange || exchangeInfo.remainingTimes < 10)
            {
                return;
            }
            SentReceiveApi(10);
        }
    }
    void SentReceiveApi(int count)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

        MonoBehaviourSingleton<GameAPI>.Instance.Event_Exchange_Receive(eventId, storeKey, count, delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                // The obtained list is sized to the reward list, and each reward quantity is
                // multiplied by count: a reward of 5 exchanged ten times shows as 50.
                CLASS.ItemInfo[] items = new CLASS.ItemInfo[exchangeInfo.rightItemArray.Length];
                foreach (var item in exchangeInfo.leftItemArray)
                {
                    // Only item-type costs are deducted from local counts here; this method does
                    // not change currency amounts.
                    if(item.reward.reward_type == (int)ENUM.ItemOneSlotType.Item)
                    {
                        MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(item.reward.reward_id, item.reward.quantity * count);
                    }
                }
                for (int i = 0; i < exchangeInfo.rightItemArray.Length; i++)
                {
                    APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List.Reward reward = exchangeInfo.rightItemArray[i].reward;
                    items[i] = new CLASS.ItemInfo(reward.reward_id, (ENUM.ItemOneSlotType)reward.reward_type, reward.quantity * count, reward.reward_lv);
                }
                // buy_count in the cached response is raised before the new ExchangeInfo below is
                // built, so remainingTimes drops by count. In the other order, the snapshot would
                // still hold the old remaining number.
                MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_reward_list[storeKey].buy_count += count;

                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                exchangeInfo = new ExchangeInfo(storeKey);
                if(eventItemExchangeScript != null)
                {
                    eventItemExchangeScript.RefreshOneSlotUI();
                }
                // onClickedExchangeBtn runs only from the popup's callback, so the parent's item
                // counts update after the rewards have been shown.
                MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(items, true, delegate
                {
                    onClickedExchangeBtn();
                });
            }
        });
    }
    /// <summary>
    /// Must run before any click or RefreshUI, because both read exchangeInfo, which stays null
    /// until here.
    /// </summary>
    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _storeKey, Event_ItemExchange _eventItemExchangeScript)
    {
        eventType = _eventType;
        eventId = _eventId;
        storeKey = _storeKey;
        exchangeInfo = new ExchangeInfo(storeKey);
        eventItemExchangeScript = _eventItemExchangeScript;
        CreateLeftItems();
        CreateRightItems();
        RefreshUI();
    }
    /// <summary>
    /// Special-reward effects are turned off before the objects go back to the pool, so reused item
    /// objects do not keep them.
    /// </summary>
    public void Reset()
    {
        MonoBehaviourSingleton<GameManager>.Instance.InactiveEventSpecialRewardObjEffect(specialRewardObjList);
        specialRewardObjList.Clear();
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ITEM_OBJECT_TAG, m_eventItemExchangeObjList);
    }
    /// <summary>
    /// Pass true to rebuild the snapshot from cached data first; without it, the existing
    /// exchangeInfo is only redrawn.
    /// </summary>
    public void RefreshUI(bool reGetData = false)
    {
        if(reGetData)
        {
            exchangeInfo = new ExchangeInfo(storeKey);
        }

        // All state objects are hidden first and then only those for the current state are shown,
        // so nothing left over from a previous call stays visible.
        lvLimitObj.SetActive(false);
        exchangeOneTimeBtnObj.SetActive(false);
        exchangeTenTimeBtnObj.SetActive(false);
        exchangeCompletedObj.SetActive(false);
        effectObj.SetActive(false);
        // Shows remaining and maximum exchanges; limited_count 5 with buy_count 2 shows 3 of 5.
        remainingTimeText.text = string.Format(Localization.GetString("041000002"), exchangeInfo.remainingTimes, exchangeInfo.maxTimes);

        if (exchangeInfo.isReachedLvLimit)
        {
            //已達等級條件
            if(exchangeInfo.remainingTimes == 0)
            {
                //已交換次數到達上限
                exchangeCompletedObj.SetActive(true);
            }
            else
            {
                exchangeOneTimeBtnObj.SetActive(true);
                exchangeTenTimeBtnObj.SetActive(true);

                Color oneTimeBtnColor = exchangeInfo.isEnoughOneTimeExchange ? Color.white : Color.gray;
                exchangeOneTimeBtnObj.transform.SetColor(oneTimeBtnColor);
                // The ten-time button stays gray with 3 remaining, even when the player could
                // afford ten.
                Color tenTimeBtnColor = exchangeInfo.isEnoughTenTimeExchange && exchangeInfo.remainingTimes >= 10 ? Color.white : Color.gray;
                exchangeTenTimeBtnObj.transform.SetColor(tenTimeBtnColor);

                // The highlight effect follows one-time affordability only.
                if(exchangeInfo.isEnoughOneTimeExchange)
                {
                    effectObj.SetActive(true);
                }
            }
        }
        else
        {
            //等級不足
            lvLimitObj.GetComponent<Text>("Hint/Text").text = string.Format(Localization.GetString("041000003"), exchangeInfo.lvLimit);
            exchangeOneTimeBtnObj.SetActive(true);
            exchangeTenTimeBtnObj.SetActive(true);
            lvLimitObj.SetActive(true);
        }

        // Special reward effects are active only while the level is reached and exchanges remain.
        MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, exchangeInfo.isReachedLvLimit && exchangeInfo.remainingTimes != 0);
    }
    void CreateLeftItems()
    {
        foreach (var item in exchangeInfo.leftItemArray)
        {
            GameObject itemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ITEM_OBJECT_TAG, leftEventItemExchangeObj, m_eventItemExchangeObjList);
            itemObj.GetComponent<Item_OneSlot>().SetInfo(item.reward.reward_id, item.reward.quantity, (ENUM.ItemOneSlotType)item.reward.reward_type).EnableLongPressShowItemDetail();
            itemObj.SetActive(true);
        }
    }
    void CreateRightItems()
    {
        foreach (var item in exchangeInfo.rightItemArray)
        {
            GameObject itemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ITEM_OBJECT_TAG, rightEventItemExchangeObj, m_eventItemExchangeObjList);
            itemObj.GetComponent<Item_OneSlot>().SetInfo(item.reward.reward_id, item.reward.quantity, (ENUM.ItemOneSlotType)item.reward.reward_type).EnableLongPressShowItemDetail();
            itemObj.SetActive(true);
            // Entries flagged reward_sp are collected so Reset and RefreshUI can switch their
            // special effect.
            if(item.reward_sp)
            {
                specialRewardObjList.Add(itemObj);
            }
        }
    }
    /// <summary>
    /// Values for one store key, read from the cached response and the player data in the
    /// constructor; nothing updates them afterwards.
    /// </summary>
    class ExchangeInfo
    {
        public int remainingTimes;
        public int maxTimes;
        public int lvLimit;
        public bool isReachedLvLimit;
        public APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List[] leftItemArray;
        public APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List[] rightItemArray;
        public string bannerUrl;
        public int endAt;
        public bool isEnoughOneTimeExchange;
        public bool isEnoughTenTimeExchange;
        public ExchangeInfo(string storeKey)
        {
            APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List activityRewardData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_reward_list[storeKey];
            // Remaining is limited_count minus buy_count; for example, 10 - 4 = 6.
            remainingTimes = activityRewardData.limited_count - activityRewardData.buy_count;
            maxTimes = activityRewardData.limited_count;
            lvLimit = activityRewardData.limit_lv;
            // A level equal to limit_lv counts as reached.
            isReachedLvLimit = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= lvLimit;
            leftItemArray = activityRewardData.original_reward_list;
            rightItemArray = activityRewardData.exchange_reward_list;
            bannerUrl = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_img_url;
            endAt = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_end_at;

            bool isEnoughOneTimeExchange = true;
            bool isEnoughTenTimeExchange = true;
            //左邊的道具
            foreach (var rewardItem in leftItemArray)
            {
                int playerHasCount = 0;
                switch (rewardItem.reward.reward_type)
                {
                    // reward_id holds a number cast to the currency enum. Quartz uses the total
                    // from DataManager; other currencies are read from user_data by the enum's
                    // name.
                    case (int)ENUM.ItemOneSlotType.Currency:
                        ENUM.Currency eventCurrency = (ENUM.Currency)Utility.LoadInt(rewardItem.reward.reward_id);
                        if(eventCurrency == ENUM.Currency.quartz)
                        {
                            playerHasCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
                        }
                        else
                        {
                            playerHasCount = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.GetValue<int>(((ENUM.Currency)Utility.LoadInt(rewardItem.reward.reward_id)).ToString());
                        }
                        break;
                    // Other reward types keep a count of 0, so any positive quantity of them makes
                    // the exchange unaffordable.
                    case (int)ENUM.ItemOneSlotType.Item:
                        playerHasCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(rewardItem.reward.reward_id);
                        break;
                }

                if (playerHasCount < rewardItem.reward.quantity)
                {
                    isEnoughOneTimeExchange = false;
                    isEnoughTenTimeExchange = false;
                }
                else if (playerHasCount < 10 * rewardItem.reward.quantity)
                {
                    isEnoughTenTimeExchange = false;
                }

                if (!isEnoughOneTimeExchange)
                {
                    break;
                }
            }
            this.isEnoughOneTimeExchange = isEnoughOneTimeExchange;
            this.isEnoughTenTimeExchange = isEnoughTenTimeExchange;
        }
    }
}
