/*
 * Lets the player pick how many of an owned item to sell, decompose or trade, then hands the
 * choice to the ExchangeConfirm popup. SetInfo decides the mode and what is received. Every count
 * change goes through UpdateExchangeCount, which clamps the value and keeps the label, slider and
 * received amount in step. The four amount buttons, the confirm button and the close button share
 * one click handler, which tells them apart by reference.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 道具出售/分解/兌換數量選擇 (itemData, 持有數量, itemKey[, 兌換目標道具]), 確認後開啟ExchangeConfirm
/// </summary>
public class Popup_ItemExchange : GamePanel
{
    #region UI Object
    [Header("Title")]
    public Text titleText;

    [Header("Close Btn")]
    public GameObject closeBtnObj;

    [Header("Exchange")]
    public Item_OneSlot exchangeItemOneSlotScript;
    public Item_OneSlot getItemOneSlotScript;

    [Header("Amount")]
    public Text exchangeAmountText;
    public GameObject minBtnObj;
    public GameObject decBtnObj;
    public GameObject addBtnObj;
    public GameObject maxBtnObj;
    public Slider exchangeSlider;

    [Header("Confirm Btn")]
    public GameObject confirmBtnObj;
    #endregion

    #region Private Variable
    private MasterClass.Item_Data itemData;
    private int itemCount;
    private string itemKey;
    private string getItemId;
    /// <summary>
    /// Kept between 1 and the owned count, or at exactly 1 when the owned count is below 1.
    /// </summary>
    private int exchangeCount = 1;
    private ENUM.ITEM_ABANDON_TYPE itemAbandonType;
    #endregion

    private void Awake()
    {
        SetUILocalizationLabel();

        RegisterBtnEvent();
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(minBtnObj, "Text").text = Localization.GetString("020000023"); //1個
        Utility.GetComponent<Text>(maxBtnObj, "Text").text = Localization.GetString("020000024"); //最大數
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000005"); //確認
    }

    private void RegisterBtnEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(minBtnObj).onClick = OnClickFunction;
        EventListener.Get(decBtnObj).onClick = OnClickFunction;
        EventListener.Get(addBtnObj).onClick = OnClickFunction;
        EventListener.Get(maxBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        // Slider moves go through the same clamp as the buttons, and the cast drops any fraction.
        exchangeSlider.onValueChanged.AddListener(delegate
        {
            UpdateExchangeCount((int)exchangeSlider.value);
        });
    }

    public override void SetInfo(params object[] _data)
    {
        itemData = (MasterClass.Item_Data)_data[0];
        itemCount = Utility.LoadInt(_data[1]);
        itemKey = Utility.LoadString(_data[2]);
        // A fourth argument, the target item id, forces trade mode; otherwise the item's own
        // abandon type decides.
        itemAbandonType = _data.Length > 3 ? ENUM.ITEM_ABANDON_TYPE.None : (ENUM.ITEM_ABANDON_TYPE)itemData.abandon;

        //出售得金幣, 分解得角色碎片幣, 兌換得指定道具
        if (itemAbandonType == ENUM.ITEM_ABANDON_TYPE.Sell)
        {
            getItemId = ((int)ENUM.Currency.gold).ToString();
            titleText.text = Localization.GetString("020000017");
        }
        else if (itemAbandonType == ENUM.ITEM_ABANDON_TYPE.Decompose)
        {
            getItemId = ((int)ENUM.Currency.CharFragment).ToString();
            titleText.text = Localization.GetString("020000018");
        }
        else
        {
            // Reached in trade mode and for any abandon type other than Sell or Decompose; both
            // cases read the fourth argument.
            getItemId = Utility.LoadString(_data[3]);
            titleText.text = Localization.GetString("001000012");
        }

        exchangeSlider.minValue = 1;
        exchangeSlider.maxValue = itemCount;
        exchangeItemOneSlotScript.SetInfo(itemKey, itemCount, ENUM.ItemOneSlotType.Item, null);
        // Trade mode shows what is received as an item; sell and decompose show it as a currency.
        getItemOneSlotScript.SetInfo(getItemId, 0, itemAbandonType == ENUM.ITEM_ABANDON_TYPE.None ? ENUM.ItemOneSlotType.Item : ENUM.ItemOneSlotType.Currency, null);
        UpdateExchangeCount(1);
    }

    /// <summary>
    /// 兌換數量限制在1到持有數量之間
    /// </summary>
    private void UpdateExchangeCount(int count)
    {
        exchangeCount = Mathf.Clamp(count, 1, Mathf.Max(itemCount, 1));
        exchangeAmountText.text = exchangeCount.ToString();
        // Setting the slider raises onValueChanged, which re-enters this method with the already
        // clamped value. The slider does not raise the event again for an unchanged value, so the
        // loop stops after one round.
        exchangeSlider.value = exchangeCount;
        getItemOneSlotScript.UpdateCountText(GetItemCount(), true, false);
    }

    private int GetItemCount()
    {
        // Trade is one for one; sell and decompose multiply by sale_price, so 3 items at
        // sale_price 50 give 150.
        return itemAbandonType == ENUM.ITEM_ABANDON_TYPE.None ? exchangeCount : exchangeCount * itemData.sale_price;
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        var audioName = (clickedObj == closeBtnObj) ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(audioName);

        if (clickedObj == closeBtnObj)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemExchange);
        }
        else if (clickedObj == minBtnObj)
        {
            UpdateExchangeCount(1);
        }
        else if (clickedObj == decBtnObj)
        {
            UpdateExchangeCount(exchangeCount - 1);
        }
        else if (clickedObj == addBtnObj)
        {
            UpdateExchangeCount(exchangeCount + 1);
        }
        else if (clickedObj == maxBtnObj)
        {
            UpdateExchangeCount(itemCount);
        }
        else if (clickedObj == confirmBtnObj)
        {
            // ExchangeConfirm receives, in this order, the item key, the chosen count, the
            // received id and the received amount.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ExchangeConfirm, new object[] { itemKey, exchangeCount, getItemId, GetItemCount() });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ExchangeConfirm);
        }
    }
}
