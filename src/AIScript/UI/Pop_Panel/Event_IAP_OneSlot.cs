/*
 * Renders one event pack slot: title, purchases left, a countdown, a price or currency icon, a
 * discount badge and pooled reward icons. The slot shows a sold-out state, a VIP lock or the
 * price. Popup_EventIAP calls SetInfo each time it spawns the slot from its pool. Pressing
 * purchase, when allowed, calls Event_Buy_Iap_Receive; currency packs show the reward after a
 * balance check, and store packs (currency_type 0) show it after GameManager.Purchase completes.
 * The local purchase count then goes up, and the slot may switch to sold-out.
 */
using DG.Tweening;
using ElneRo;
using static ElneRo.API;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Event_IAP_OneSlot : MonoBehaviour, IReset
{
    public Text titleText;
    public Text buyTimesLeftText;
    public Text timeLeftText;
    public Text timeLeft;
    public Text priceText;
    public Text countryPriceText;
    public Image currencyTypeImage;
    public GameObject itemObj;
    public GameObject soldOutObj;       // 全賣完的Obj
    public GameObject discountObj;      // 爆殺的Obj
    public Text discountText;           // 爆殺的Obj上的文字
    public GameObject levelLimitObj;    // vip等級不夠的話會顯示這個UI

    /// <summary>
    /// Countdown sequence; every SetInfo replaces it with a new one.
    /// </summary>
    private DG.Tweening.Sequence m_Sequence;

    private const string OBJ_NAME = "Event_IAP_OneSlot_Obj";

    /// <summary>
    /// Pooled reward item objects for the current pack.
    /// </summary>
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    /// <summary>
    /// 購買按鈕
    /// </summary>
    public GameObject purchaseBtn;

    /// <summary>
    /// iap Data
    /// </summary>
    private APIClass.Event_Iap_List.IAP_Data m_IapData;

    #region iap初始化

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="iapData"></param>
    /// <param name="seconds"></param>
    public void SetInfo(APIClass.Event_Iap_List.IAP_Data iapData, int seconds, Dictionary<string, Product> productInfoDict)
    {
        // Slot objects are reused from the pool, so overlays and price text left by an earlier
        // pack are hidden first.
        InfoReset();

        m_IapData = iapData;

        PoolManager.Instance.DespawnList(OBJ_NAME, m_ItemObjList);

        titleText.text = Localization.GetString(iapData.title);

        timeLeftText.text = Localization.GetString("041000039");

        RefreshPurchaseCount();

        // Sold out when purchased_count reaches the limit; for example, limit 3 with 3 purchased.
        // Sold-out takes precedence over the VIP lock, and the price and discount appear only when
        // neither applies.
        bool soldOut = iapData.purchased_count >= iapData.limit_purchase_count;

        RefreshIAPTime(iapData, seconds);

        var playerUserData = GameAPI.Instance.GetPlayer_Me().user_data;

        int playerLv = playerUserData.level;

        if (soldOut)
        {
            soldOutObj.SetActive(true);
        }
        else if (GameAPI.Instance.GetPlayer_Me().user_data.vip_level < iapData.vip_level)
        {
            levelLimitObj.SetActive(true);
            Text text = levelLimitObj.transform.Find("LevelLimit_Text").GetComponent<Text>();
            text.text = Localization.GetString("041000614", iapData.vip_level);
        }
        else
        {
            // Price is filled only in this branch, so sold-out or locked slots keep the text that
            // InfoReset blanked.
            CheckPrice(productInfoDict);

            // client_price is shown as a percent badge; for example, 30 shows "30%".
            if (iapData.client_price > 0)
            {
                discountObj.SetActive(true);
                discountText.text = iapData.client_price.ToString() + "%";
            }
        }

        foreach (APIClass.Reward_List rewardCfg in iapData.reward)
        {
            var itemObjClone = PoolManager.Instance.SpawnInList(OBJ_NAME, this.itemObj, m_ItemObjList);
            var item = itemObjClone.GetComponent<Item_OneSlot>();

            // Rewards of type 2 enable long-press details whatever GetItemType returns; other
            // reward types do not.
            if (rewardCfg.reward_type == 2)
            {
                if (DataManager.Instance.GetItemType(rewardCfg.reward_id) == 6 ||
                    DataManager.Instance.GetItemType(rewardCfg.reward_id) == 4)
                {
                    item.SetInfo(rewardCfg.reward_id, rewardCfg.quantity, (ENUM.ItemOneSlotType)rewardCfg.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    item.SetInfo(rewardCfg.reward_id, rewardCfg.quantity, (ENUM.ItemOneSlotType)rewardCfg.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                item.SetInfo(rewardCfg.reward_id, rewardCfg.quantity, (ENUM.ItemOneSlotType)rewardCfg.reward_type);
            }

            itemObjClone.SetActive(true);
        }

        // Assigning onClick replaces the handler, so repeated SetInfo calls do not stack handlers.
        RegisterBtnsEvent();
    }

    /// <summary>
    /// 購買次數更新
    /// </summary>
    private void RefreshPurchaseCount()
    {
        // Left equals limit minus purchased; for example, limit 5 with 2 purchased shows 3 of 5,
        // and the text turns red when none are left.
        buyTimesLeftText.text = Localization.GetString("041000038", m_IapData.limit_purchase_count - m_IapData.purchased_count, m_IapData.limit_purchase_count);
        buyTimesLeftText.color = m_IapData.purchased_count >= m_IapData.limit_purchase_count ? Utility.HexToColor("FF0000") : Utility.HexToColor("FFFFFFFF");
    }

    /// <summary>
    /// 要換iap商品時，先reset資料
    /// </summary>
    private void InfoReset()
    {
        levelLimitObj.SetActive(false);
        soldOutObj.SetActive(false);
        discountObj.SetActive(false);

        currencyTypeImage.gameObject.SetActive(false);

        countryPriceText.text = string.Empty;
        priceText.text = string.Empty;
    }

    /// <summary>
    /// 設定iap倒數時間
    /// </summary>
    /// <param name="iapData"></param>
    /// <param name="seconds"></param>
    private void RefreshIAPTime(APIClass.Event_Iap_List.IAP_Data iapData, int seconds)
    {
        string lihgtFormatString = "{0} {1}";
        // Local float captured by the closure; it drops by each frame's deltaTime and is not
        // rechecked against the clock.
        float currentSecond = seconds;

        m_Sequence = DG.Tweening.DOTween.Sequence();
        // The interval lasts the remaining seconds, and OnUpdate refreshes the label every frame
        // during it.
        m_Sequence.AppendInterval(seconds).OnUpdate(() =>
        {
            currentSecond -= Time.deltaTime;

            TimeSpan t = TimeSpan.FromSeconds(currentSecond);

            string days = Localization.GetString("001000044", t.Days.ToString("00"));
            string hours = Localization.GetString("001000045", t.Hours.ToString("00"));
            string minutes = Localization.GetString("001000046", t.Minutes.ToString("00"));
            string secs = Localization.GetString("001000047", t.Seconds.ToString("00"));

            // Shows the two largest units. For example, 90061 s is 1 d 1 h 1 m 1 s and shows days
            // and hours; 3700 s shows hours and minutes; under an hour shows minutes and seconds.
            string formatString = t.Days > 0 ? string.Format(lihgtFormatString, days, hours) :
                                                t.Hours > 0 ? string.Format(lihgtFormatString, hours, minutes) :
                                                string.Format(lihgtFormatString, minutes, secs);

            timeLeft.text = formatString;
            // Red when less than a whole day remains, yellow otherwise.
            timeLeft.color = t.Days <= 0 ? Utility.HexToColor("FF0000FF") : Utility.HexToColor("FFFF3DFF");
        });
    }

    /// <summary>
    /// 檢查此項是否為錢幣購買，若是會接api得到的幣別字串及價格，不是的話會顯示對應的錢幣圖片
    /// </summary>
    private void CheckPrice(Dictionary<string, Product> productInfoDict)
    {
        var cointainsProductInfo = productInfoDict.ContainsKey(m_IapData.product_id);
        var soldOut = m_IapData.purchased_count >= m_IapData.limit_purchase_count;

        var priceArray = cointainsProductInfo ? productInfoDict[m_IapData.product_id].price.Split('.') : null;

        // Split on '.' keeps only the whole part of the store price; for example, "30.00" becomes
        // "30". Currency packs instead show their value, and a sold-out store pack shows nothing.
        var formatPrice = (priceArray != null && priceArray.Length > 0) ? priceArray[0] : (cointainsProductInfo ? productInfoDict[m_IapData.product_id].price : string.Empty);

        /// 要轉換1，是錢幣的話，商品表裡給的 currency_type 會是0而不是1
        priceText.text = m_IapData.currency_type != 0 ? m_IapData.value.ToString() : (cointainsProductInfo && !soldOut) ? formatPrice : string.Empty;

        // The currency code appears only for store packs that are not sold out.
        countryPriceText.text = m_IapData.currency_type == 0 ? (soldOut ? string.Empty : (cointainsProductInfo ? productInfoDict[m_IapData.product_id].currencyCode : string.Empty)) : string.Empty;
        // Currency types not listed, such as 4, give a null sprite. The icon object is still
        // activated for any non-zero type, but it is set to white only when a sprite was found.
        currencyTypeImage.sprite = m_IapData.currency_type == 1 ? SpriteManager.Instance.LoadSprite("common_icon_coin") :
                        m_IapData.currency_type == 2 ? SpriteManager.Instance.LoadSprite("common_icon_honorg") :
                        m_IapData.currency_type == 3 ? SpriteManager.Instance.LoadSprite("common_icon_honors") :
                        m_IapData.currency_type == 5 ? SpriteManager.Instance.LoadSprite("common_icon_fcoin") :
                        m_IapData.currency_type == 6 ? SpriteManager.Instance.LoadSprite("common_icon_bcoin") :
                        m_IapData.currency_type == 7 ? SpriteManager.Instance.LoadSprite("common_icon_gem") :
                        m_IapData.currency_type == 8 ? SpriteManager.Instance.LoadSprite("common_icon_friend") :
                        m_IapData.currency_type == 9 ? SpriteManager.Instance.LoadSprite("house_ui_icon_wood") :
                        m_IapData.currency_type == 10 ? SpriteManager.Instance.LoadSprite("house_ui_icon_rock") : null;

        currencyTypeImage.gameObject.SetActive(m_IapData.currency_type != 0);

        if (currencyTypeImage.sprite != null)
        {
            currencyTypeImage.color = Color.white;
        }
    }

    /// <summary>
    /// 購買次數是否為上限次數，是的話會將資訊隱藏起來，並顯示出soldOut的UI
    /// </summary>
    private void CheckIsSoldOut()
    {
        // Called after a purchase, so a slot that just reached its limit hides its price, currency
        // icon and discount.
        if (m_IapData.purchased_count >= m_IapData.limit_purchase_count)
        {
            soldOutObj.SetActive(true);
            priceText.text = string.Empty;
            countryPriceText.text = string.Empty;
            currencyTypeImage.gameObject.SetActive(false);
            discountObj.SetActive(false);
        }
    }
    #endregion 

    /// <summary>
    /// 註冊按鈕事件
    /// </summary>
    private void RegisterBtnsEvent()
    {
        /// 購買
        EventListener.Get(purchaseBtn).onClick = OnClick;
    }

    /// <summary>
    /// Called through IReset; returns reward icons to the pool and kills the countdown only if it
    /// is still playing.
    /// </summary>
    public void Reset()
    {
        PoolManager.Instance.DespawnList(OBJ_NAME, m_ItemObjList);
        if (m_Sequence.IsPlaying())
        {
            m_Sequence.Kill();
        }
    }

    /// <param name="itemInfos">領取物項目</param>
    private void ShowReward(CLASS.ItemInfo[] itemInfos)
    {
        GameManager.Instance.ShowCommonObtain(itemInfos, true, () =>
        {
            // The count rises locally in the callback handed to ShowCommonObtain, not from server
            // data.
            m_IapData.purchased_count += 1;
            RefreshPurchaseCount();
            CheckIsSoldOut();
        });
    }

    #region 購物含活動商城都要做的動作
    private void OnClick(GameObject obj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Confirm);
        if (obj == purchaseBtn)
        {
            // Mirrors SetInfo's sold-out and VIP checks; a blocked press still plays the confirm
            // sound.
            if (m_IapData.purchased_count >= m_IapData.limit_purchase_count ||
                GameAPI.Instance.GetPlayer_Me().user_data.vip_level < m_IapData.vip_level)
            {
                return;
            }
            BuyIap();
        }
    }

    /// <summary>
    /// 活動購買
    /// </summary>
    private void BuyIap()
    {
        GameAPI.Instance.Event_Buy_Iap_Receive(m_IapData.iap_id, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                var evt_Buy_Iap_Receive = GameAPI.Instance.GetEvent_Buy_Iap_Receive();

                var rewardList = evt_Buy_Iap_Receive.receive_list;

                // A null receive_list ends handling without any message.
                if (rewardList == null) return;

                var itemInfos = new CLASS.ItemInfo[rewardList.Length];
                for (int i = 0; i < itemInfos.Length; i++)
                {
                    itemInfos[i] = new CLASS.ItemInfo(rewardList[i].reward_id, (ENUM.ItemOneSlotType)rewardList[i].reward_type, rewardList[i].quantity, rewardList[i].reward_lv);
                }

                // 玩家幣別不足 ， 顯示 toast , 直接 return
                if (m_IapData.currency_type != 0)
                {
                    int count;
                    int buyPrice = m_IapData.value;
                    // The balance is checked only after the server call succeeds. Type 7 uses the
                    // total quartz; other types read the user_data field named after the
                    // ENUM.Currency value.
                    count = m_IapData.currency_type == 7 ?
                        DataManager.Instance.GetPlayerTotalQuartz() :
                        Utility.GetValue<int>(GameAPI.Instance.GetPlayer_Me().user_data, ((ENUM.Currency)m_IapData.currency_type).ToString());

                    // For example, a value of 100 with a balance of 80 shows the toast, and no
                    // reward is shown or counted.
                    if (count < buyPrice)
                    {
                        PanelManager.Instance.ShowToastMessage(string.Format(Localization.GetString("023000030"), DataManager.Instance.GetCurrencyName(m_IapData.currency_type)), 1);
                        return;
                    }
                    ShowReward(itemInfos);
                }
                else
                {
                    // Store packs go through GameManager.Purchase with the order and product ids;
                    // the reward is shown only in its completion callback.
                    GameManager.Instance.Purchase(2, "0", m_IapData.iap_id, m_IapData.order_id, m_IapData.product_id, () =>
                    {
                        ShowReward(itemInfos);
                    });
                }
            }
        });
    }
    #endregion
}
