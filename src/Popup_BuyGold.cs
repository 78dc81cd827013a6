/*
 * Shows a popup that trades quartz for gold, with one first free purchase and a daily limit set by
 * VIP level. In loads the money-charge and VIP master tables and queries today's purchase state
 * from the server. On success it runs ResetUI, which derives counts and costs in
 * SetBuyGoldRelatedVarible and lays out both buttons, and then shows the panel. The left button
 * buys once, free while the free purchase is unused; the right button buys up to ten at once,
 * priced by summing per-purchase costs. Successful buys go through PlayerBuyGold, which shows an
 * obtain popup and closes this one, and Out releases the master tables tracked in resetList.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ENUM;
using MasterClass;
using APIClass;
using CLASS;

public class Popup_BuyGold : GamePanel {
    #region Member

    public GameObject closeBtn;

    public GameObject mainInfoObj;
    public GameObject bottomInfoObj;

    public GameObject chargeOneBtn;
    public GameObject chargeMultipleBtn;

    public Text titleText;
    #endregion

    #region Private Member

    /// <summary>
    /// Cap on how many purchases the right button makes at once; it also fills that button's label
    /// in SetUILocalizationLabel before the real count is known.
    /// </summary>
    private const int MAX_CHARGE_TIME = 10;

    private readonly Color FREE_CHARGE_USED_COLOR = new Color(0.84313726f, 0.27058825f, 0.16470589f);
    private readonly Color FREE_CHARGE_UNUSED_COLOR = new Color(0.9764706f, 0.91764706f, 0.7411765f);

    int chargeOneTimeCost;
    int chargeOneTimeGetGold;

    int dayAlreadyChargeTimes;
    int dayChargeMaxTimes;
    int chargeMultipleTimes;
    int vipLv;

    /// <summary>
    /// True when the server reports first_buy_free as 0; it switches the left button between the
    /// free layout and the paid one.
    /// </summary>
    bool freeChargeUsed;

    /// <summary>
    /// Format string with one placeholder for a purchase count, read once in Awake and reused by
    /// ResetUI.
    /// </summary>
    string CHARGE_STRING;

    private Dictionary<string, Money_Charge_Data> master_MoneyCharge;
    public Dictionary<string, Vip_Data> master_VipData;

    /// <summary>
    /// Collects the master tables requested in In so Out can hand them back to ResetMasterData.
    /// </summary>
    private List<MasterData> resetList = new List<MasterData>();
    #endregion

    private int playerQuartz {
        get { return MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz(); }
    }

    bool outOfDayChargeMaxTimes {
        get { return dayAlreadyChargeTimes == dayChargeMaxTimes; }
    }

    #region override void
    private void Awake() {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    public override void Out(UnityAction action) {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    private void SetUILocalizationLabel() {
        // Must be set before the two button labels below format it.
        CHARGE_STRING = Localization.GetString("018000002");

        titleText.text = Localization.GetString("018000004");
        Utility.GetComponent<Text>(mainInfoObj, "Exchange/Hint/Text").text = Localization.GetString("018000008");
        Utility.GetComponent<Text>(mainInfoObj, "Title_Text").text = Localization.GetString("018000007");
        Utility.GetComponent<Text>(bottomInfoObj, "Right/Hint/Title_Text").text = Localization.GetString("018000006");

        Utility.GetComponent<Text>(bottomInfoObj, "Left/Charge_Btn/Text").text = string.Format(CHARGE_STRING, 1);
        Utility.GetComponent<Text>(bottomInfoObj, "Right/Charge_Btn/Text").text = string.Format(CHARGE_STRING, MAX_CHARGE_TIME);
    }

    private void RegisterBtnEvent() {
        EventListener.Get(closeBtn).onClick = OnClickFunction;
        EventListener.Get(chargeOneBtn).onClick = OnClickFunction;
        EventListener.Get(chargeMultipleBtn).onClick = OnClickFunction;
    }

    public override void In() {
        master_MoneyCharge = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Money_Charge_Data>>(MasterData.money_charge_data, resetList);
        master_VipData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Vip_Data>>(MasterData.vip_data, resetList);

        MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Buy_Gold((isSuccess, errorCode, userData) => {
            if (isSuccess) {
                ResetUI();
                base.In();
            }
        });
    }
    #endregion

    private void SetBuyGoldRelatedVarible() {
        Player_Query_Buy_Gold response = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Buy_Gold();
        // Price row for the next purchase: with 0 purchases made today the key is "1", with 4 made
        // it is "5".
        Money_Charge_Data cost_Info = master_MoneyCharge[(response.buy_gold_count.buy_gold_count + 1).ToString()];

        vipLv = Utility.LoadInt(response.buy_gold_count.vip_level);
        freeChargeUsed = response.buy_gold_count.first_buy_free == 0;
        dayAlreadyChargeTimes = response.buy_gold_count.buy_gold_count;
        dayChargeMaxTimes = master_VipData[vipLv.ToString()].gold_buy_count;
        chargeOneTimeCost = cost_Info.cost_dia;
        chargeOneTimeGetGold = cost_Info.money;
        // Clamps the bulk count to what is left today: a limit of 20 with 4 used gives 10, a limit
        // of 20 with 15 used gives 5, and a reached limit gives 0.
        chargeMultipleTimes = (dayChargeMaxTimes - dayAlreadyChargeTimes) >= MAX_CHARGE_TIME ? MAX_CHARGE_TIME : (dayChargeMaxTimes - dayAlreadyChargeTimes);
    }

    private void ResetUI() {
        SetBuyGoldRelatedVarible();

        Utility.GetComponent<Text>(mainInfoObj, "Exchange/Quartz/Text").text = chargeOneTimeCost.ToString();
        Utility.GetComponent<Text>(mainInfoObj, "Exchange/Gold/Text").text = chargeOneTimeGetGold.ToString();

        // The limit check comes first, so a reached limit shows the limit text even while the free
        // purchase is unused; otherwise a used free purchase shows the one-purchase label and an
        // unused one shows the free label.
        Utility.GetComponent<Text>(bottomInfoObj, "Left/Charge_Btn/Text").text = (outOfDayChargeMaxTimes) ? Localization.GetString("015000001") : (freeChargeUsed) ? string.Format(CHARGE_STRING, 1) : Localization.GetString("018000011");
        Utility.GetComponent<Text>(bottomInfoObj, "Right/Hint/Title_Text").color = (outOfDayChargeMaxTimes) ? FREE_CHARGE_USED_COLOR : FREE_CHARGE_UNUSED_COLOR;
        Utility.GetComponent<Text>(bottomInfoObj, "Right/Hint/Value_Text").color = (outOfDayChargeMaxTimes) ? FREE_CHARGE_USED_COLOR : FREE_CHARGE_UNUSED_COLOR;
        Utility.GetComponent<Text>(bottomInfoObj, "Right/Hint/Value_Text").text = (dayChargeMaxTimes - dayAlreadyChargeTimes) + "/" + dayChargeMaxTimes;
        Utility.GetComponent<Text>(bottomInfoObj, "Right/CostQuartz/Text").text = GetMultipleChargeQuartzCost().ToString();
        Utility.GetComponent<Text>(bottomInfoObj, "Right/Charge_Btn/Text").text = (outOfDayChargeMaxTimes) ? Localization.GetString("015000001") : string.Format(CHARGE_STRING, chargeMultipleTimes);

        // Hides the bulk cost once the daily limit is reached.
        bottomInfoObj.transform.Find("Right/CostQuartz").gameObject.SetActive(dayAlreadyChargeTimes < dayChargeMaxTimes);

        // Runs last because it re-lays the left button label that the lines above just set.
        CheckChargeOneBtn();
    }

    private void CheckChargeOneBtn() {
        // The free layout lifts the label 30 units and shrinks its font so the gold amount fits
        // below it in a larger button image.
        bottomInfoObj.transform.Find("Left/Charge_Btn/Text").localPosition = (freeChargeUsed) ? Vector3.zero : new Vector3(0, 30, 0);
        Utility.GetComponent<Text>(bottomInfoObj, "Left/Charge_Btn/Text").fontSize = (freeChargeUsed) ? 50 : 14;
        Utility.GetComponent<Image>(bottomInfoObj, "Left/Charge_Btn/Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
        bottomInfoObj.transform.Find("Left/Charge_Btn/Image").GetComponent<RectTransform>().sizeDelta = (freeChargeUsed) ? new Vector2(300, 100) : new Vector2(305, 138);
        bottomInfoObj.transform.Find("Left/Charge_Btn/GetGold").gameObject.SetActive(!freeChargeUsed);
        // Free gold comes from the entry keyed "0", which the paid lookups, keyed from 1 upward,
        // never read.
        Utility.GetComponent<Text>(bottomInfoObj, "Left/Charge_Btn/GetGold/Text").text = master_MoneyCharge["0"].money.ToString();
    }

    private void OnClickFunction(GameObject go) {
        string audioString = (go == closeBtn) ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(audioString);

        if (go == closeBtn) {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyGold);
        } else if (go == chargeOneBtn) {
            // An unused free purchase skips both the daily limit check and the quartz check and
            // buys one directly.
            if (freeChargeUsed) {
                if (outOfDayChargeMaxTimes) {
                    UnityAction cancelClose = () => {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyGold);
                    };
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.VIPTips, Localization.GetString("018000004"), cancelClose);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.VIPTips);
                } else if (playerQuartz >= chargeOneTimeCost) {
                    PlayerBuyGold(1);
                } else {
                    // Short on quartz opens a message of type GotoBuyQuartz, unlike the toast used
                    // by the AP popup.
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000030"), MessageType.GotoBuyQuartz);
                }
            } else {
                PlayerBuyGold(1);
            }
        } else if (go == chargeMultipleBtn) {
            if (outOfDayChargeMaxTimes) {
                UnityAction cancelClose = () => {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyGold);
                };
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.VIPTips, Localization.GetString("018000004"), cancelClose);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.VIPTips);
            } else if (playerQuartz >= GetMultipleChargeQuartzCost()) {
                PlayerBuyGold(chargeMultipleTimes);
            } else {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000030"), MessageType.GotoBuyQuartz);
            }
        }
    }

    /// <summary>
    /// Buys buyCount purchases on the server; on success it shows the obtain popup built from the
    /// reply and closes this popup, and on failure it does nothing.
    /// </summary>
    public void PlayerBuyGold(int buyCount) {
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Gold(buyCount, (isSuccess, errorCode, userData) => {
            if (isSuccess) {
                // The single obtained item uses id "1", with the amount taken from buy_gold.cost
                // in the reply.
                ItemInfo[] GetItemData = new ItemInfo[1] { new ItemInfo("1", ItemOneSlotType.Currency, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Gold().buy_gold.cost) };
                MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(GetItemData, false, null);
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyGold);
            }
        });
    }

    /// <summary>
    /// Sums the per-purchase price for the next chargeMultipleTimes purchases: with 4 made and 3 to
    /// buy it adds keys "5", "6" and "7", and with 0 to buy it returns 0.
    /// </summary>
    private int GetMultipleChargeQuartzCost() {
        int totalCost = 0;
        for (int i = dayAlreadyChargeTimes; i < dayAlreadyChargeTimes + chargeMultipleTimes; i++) {
            totalCost += master_MoneyCharge[(i + 1).ToString()].cost_dia;
        }
        return totalCost;
    }
}
