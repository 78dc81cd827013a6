/*
 * A popup that lets the player convert owned "soul_universal" items into a chosen soul at a target
 * star level. SetInfo must run before In: SetInfo loads the item master data, the soul ID, the
 * star and the owned count, and In derives the exchange rate before the first count update divides
 * by it. The slider and the min, max, minus and plus buttons all go through UpdateExchangeCount,
 * which keeps the chosen amount in range and in whole multiples of the rate. Confirm hands the
 * amounts to a separate confirmation popup, and Out releases the master data loaded in SetInfo.
 */
using UnityEngine;
using System;
using ElneRo;
using UnityEngine.UI;
using System.Collections.Generic;

public class Popup_SoulExchange : GamePanel
{
    string mainSoulID;
    /// <summary>
    /// Number of universal items to spend; after each update it is a multiple of exchangeRate
    /// between 0 and itemCount.
    /// </summary>
    int exchangeCount;
    int itemCount;
    int targetStar;

    //Obj
    public GameObject close_Btn;

    public GameObject itmeForExchange;
    public GameObject getSoul;

    public Text forExchangeItemTitleText;
    public Text getSoulTitleText;

    public Text minText;
    public Text maxText;
    public GameObject min_Btn;
    public GameObject max_Btn;

    public GameObject dec_Btn;
    public GameObject add_Btn;

    public Text ExchangeAmountText;
    public Text ExchangeAmountTitleText;
    public Text exchangeRateText;
    public Text exchangeRateTitleText;

    public Slider exchangeSlider;
    public GameObject confirm_Btn;

    /// <summary>
    /// Universal items needed per target soul; it is used as a divisor, so In or ResetInfo must set
    /// it before any count update.
    /// </summary>
    int exchangeRate;

    public Text Title_Text;

    Dictionary<string, MasterClass.Item_Data> m_ItemData;
    /// <summary>
    /// Filled by GetMaster_Data in SetInfo and handed back to ResetMasterData in Out.
    /// </summary>
    List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

    //==============================================================================

    #region Event
    void Start()
    {
        forExchangeItemTitleText.text = Localization.GetString("020000019");
        getSoulTitleText.text = Localization.GetString("020000020");
        minText.text = Localization.GetString("020000023");
        maxText.text = Localization.GetString("020000024");
        ExchangeAmountTitleText.text = Localization.GetString("020000021");
        exchangeRateTitleText.text = Localization.GetString("020000006");
        EventListener.Get(close_Btn).onClick = OnClickFunction;
        exchangeSlider.onValueChanged.AddListener((float a) => { ChangeScrollPos(); });

        EventListener.Get(min_Btn).onClick = OnClickFunction;
        EventListener.Get(max_Btn).onClick = OnClickFunction;
        EventListener.Get(dec_Btn).onClick = OnClickFunction;
        EventListener.Get(add_Btn).onClick = OnClickFunction;

        EventListener.Get(confirm_Btn).onClick = OnClickFunction;

        Utility.GetComponent<Text>(confirm_Btn, "Text").text = Localization.GetString("020000022");
        Title_Text.text = Localization.GetString("020000022");
    }

    public void ChangeScrollPos()
    {
        UpdateExchangeCount((int)exchangeSlider.value);
    }

    /// <summary>
    /// Clamps to [0, itemCount], turns the min or max label green when a bound was hit, then rounds
    /// down to a multiple of the rate. For example, with itemCount 25 and rate 4, a request of 30
    /// becomes 25, then 24, which gives 6 souls.
    /// </summary>
    void UpdateExchangeCount(int count)
    {
        if (count > itemCount)
        {
            count = itemCount;
            maxText.color = new Color(143f/255f, 1, 114f/255f);
            minText.color = Color.white;
        }
        else if (count < 0)
        {
            count = 0;
            minText.color = new Color(143f / 255f, 1, 114f / 255f);
            maxText.color = Color.white; ;
        }
        else
        {
            minText.color = Color.white;
            maxText.color = Color.white;
        }

        exchangeCount = count;

        if (exchangeCount % exchangeRate != 0)
        {
            exchangeCount = exchangeCount - (exchangeCount % exchangeRate);
        }

        // The source slot receives the spent amount negated, while the target slot receives the
        // number of souls gained.
        itmeForExchange.GetComponent<Item_OneSlot>().UpdateCountText(-exchangeCount);
        getSoul.GetComponent<Item_OneSlot>().UpdateCountText(exchangeCount / exchangeRate, true);
        ExchangeAmountText.text = exchangeCount.ToString();
        // Writing a changed value makes the slider raise onValueChanged, which re-enters this
        // method once with the snapped value; that pass changes nothing, so the updates stop
        // there.
        exchangeSlider.value = exchangeCount;
    }
    #endregion

    #region Function

    public override void SetInfo(params object[] _data)
    {
        m_ItemData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, m_ResetList);

        mainSoulID = Utility.LoadString(_data[0]);
        targetStar = Utility.LoadInt(_data[1]);

        exchangeSlider.maxValue = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("soul_universal");
        itemCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("soul_universal");
    }

    public override void In()
    {
        itmeForExchange.GetComponent<Item_OneSlot>().SetInfo("soul_universal", MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("soul_universal"), ENUM.ItemOneSlotType.Item);
        getSoul.GetComponent<Item_OneSlot>().SetInfo(mainSoulID, 0, targetStar, ENUM.ItemOneSlotType.Item);

        //교환량 초기화
        ExchangeAmountText.text = "0";

        // The rate doubles with each star above 1 and is scaled by the item's plus_img field. For
        // example, star 3 with plus_img "5" gives 4 × 5 = 20.
        exchangeRate = (int)Math.Pow(2, targetStar-1) * Utility.LoadInt(m_ItemData[mainSoulID].plus_img);
        exchangeRateText.text = exchangeRate + ":1";

        UpdateExchangeCount(0);
        
        base.In();
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
        base.Out(action);
    }

    /// <summary>
    /// Re-reads the owned count and rebuilds both slots and the rate, leaving exchangeCount and the
    /// slider position as they were.
    /// </summary>
    public void ResetInfo()
    {
        itemCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("soul_universal");
        exchangeSlider.maxValue = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("soul_universal");
        itmeForExchange.GetComponent<Item_OneSlot>().SetInfo("soul_universal", MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("soul_universal"), ENUM.ItemOneSlotType.Item);
        getSoul.GetComponent<Item_OneSlot>().SetInfo(mainSoulID, 0, targetStar, ENUM.ItemOneSlotType.Item);

        ExchangeAmountText.text = exchangeCount.ToString();

        exchangeRate = (int)Math.Pow(2, targetStar-1) * Utility.LoadInt(m_ItemData[mainSoulID].plus_img);
        exchangeRateText.text = exchangeRate + ":1";
    }

    void OnClickFunction(GameObject btn)
    {
        // The close button plays its own sound effect, and every other button plays the common
        // one.
        string se_str = (btn == close_Btn) ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se_str);

        if (btn == close_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SoulExchange);
        }
        else if (btn == min_Btn)
        {
            UpdateExchangeCount(0);
        }
        else if (btn == max_Btn)
        {
            // Passes the full owned count, which UpdateExchangeCount then rounds down to a whole
            // multiple of the rate.
            UpdateExchangeCount(itemCount);
        }
        else if (btn == dec_Btn)
        {
            // Minus and plus step by exactly one rate, and UpdateExchangeCount clamps the result
            // at 0 and at itemCount.
            UpdateExchangeCount(exchangeCount - exchangeRate);
        }
        else if (btn == add_Btn)
        {
            UpdateExchangeCount(exchangeCount + exchangeRate);
        }
        else if(btn == confirm_Btn)
        {
            // Sends the source item ID, the soul ID, the items spent, the souls gained and the
            // star to the confirmation popup, then opens it.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ExchangeSoulConfirm, "soul_universal", mainSoulID, exchangeCount, (exchangeCount / exchangeRate), targetStar);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ExchangeSoulConfirm);
        }
    }

    #endregion
}
