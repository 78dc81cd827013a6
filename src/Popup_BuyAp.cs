/*
 * Shows a popup that trades quartz for a fixed amount of AP, with a daily purchase limit set by
 * VIP level. In loads the VIP and energy-charge master tables and asks the server for today's
 * purchase count. Only after a successful reply does it fill the labels through ResetUI and show
 * the panel. The charge button then does one of three things: it opens the VIP tips popup when the
 * daily limit is reached, buys through the server when the player holds enough quartz, or shows a
 * toast. Out releases the master tables that In recorded in resetList.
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

public class Popup_BuyAp : GamePanel {
    #region Member
    public GameObject closeBtn;

    public GameObject mainInfoObj;
    public GameObject bottomInfoObj;

    public GameObject chargeBtn;

    public Text titleText;
    #endregion

    #region Private Member

    /// <summary>
    /// Fixed AP gained per purchase; it is only shown in a label, and the purchase call sends no
    /// amount.
    /// </summary>
    private const int AP_ADD_AMOUNT = 120;

    private int chargeCost;
    private int dayAlreadyChargeTimes;
    private int dayChargeMaxTimes;
    int vipLv;

    private readonly Color RUN_OUT_COLOR = new Color(0.84313726f, 0.27058825f, 0.16470589f);
    private readonly Color NORMAL_COLOR = new Color(0.9764706f, 0.91764706f, 0.7411765f);
    private Dictionary<string, Vip_Data> master_Vip;
    private Dictionary<string, int> master_EnergyCharge;
    /// <summary>
    /// Filled by GetMaster_Data in In and handed to ResetMasterData in Out, so the tables loaded
    /// for this popup are released when it closes.
    /// </summary>
    private List<MasterData> resetList = new List<MasterData>();
    #endregion

    private int playerQuartz {
        get { return MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz(); }
    }

    /// <summary>
    /// Equality test that is true once today's purchases equal the VIP limit read in
    /// SetBuyGoldRelatedVarible; it drives both the hint color and the charge button branch.
    /// </summary>
    bool outOfDayChargeMaxTimes {
        get { return dayAlreadyChargeTimes == dayChargeMaxTimes; }
    }

    private void Awake() {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel() {
        titleText.text = Localization.GetString("018000005");
        Utility.GetComponent<Text>(mainInfoObj, "Exchange/Hint/Title_Text").text = Localization.GetString("018000006");
        Utility.GetComponent<Text>(mainInfoObj, "Title_Text").text = Localization.GetString("018000009");
        Utility.GetComponent<Text>(bottomInfoObj, "Charge_Btn/Text").text = Localization.GetString("016000007");
    }

    private void RegisterBtnEvent() {
        EventListener.Get(closeBtn).onClick = OnClickFunction;
        EventListener.Get(chargeBtn).onClick = OnClickFunction;
    }

    public override void Out(UnityAction action) {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    public override void In() {
        // Both tables are keyed by strings: the VIP table by level, the energy table by the
        // ordinal of the next purchase.
        master_Vip = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Vip_Data>>(MasterData.vip_data, resetList);
        master_EnergyCharge = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, int>>(MasterData.energy_charge_data, resetList);
        // base.In is deferred to the success callback so the panel appears only once the counts
        // are known; on failure the popup is not shown.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Buy_Ap((isSuccess, errorCode, userData) => {
            if (isSuccess) {
                ResetUI();
                base.In();
            }
        });
    }

    private void SetBuyGoldRelatedVarible() {
        // Reads the reply cached by Player_Query_Buy_Ap, so this must run inside that call's
        // success callback.
        Player_Query_Buy_Ap response = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Buy_Ap();

        vipLv = response.buy_ap_count.vip_level;
        dayAlreadyChargeTimes = response.buy_ap_count.buy_ap_count;
        dayChargeMaxTimes = master_Vip[vipLv.ToString()].ap_buy_count;
        // Cost of the next purchase: with 3 purchases already made today the key is "4".
        chargeCost = master_EnergyCharge[(dayAlreadyChargeTimes + 1).ToString()];
    }

    private void ResetUI() {
        SetBuyGoldRelatedVarible();

        Utility.GetComponent<Text>(mainInfoObj, "Exchange/Quartz/Text").text = chargeCost.ToString();
        Utility.GetComponent<Text>(mainInfoObj, "Exchange/Ap/Text").text = AP_ADD_AMOUNT.ToString();

        Utility.GetComponent<Text>(mainInfoObj, "Exchange/Hint/Title_Text").color = outOfDayChargeMaxTimes ? RUN_OUT_COLOR : NORMAL_COLOR;
        Utility.GetComponent<Text>(mainInfoObj, "Exchange/Hint/Value_Text").color = outOfDayChargeMaxTimes ? RUN_OUT_COLOR : NORMAL_COLOR;
        // Shows remaining over total, e.g. a limit of 5 with 2 used reads "3/5".
        Utility.GetComponent<Text>(mainInfoObj, "Exchange/Hint/Value_Text").text = (dayChargeMaxTimes - dayAlreadyChargeTimes) + "/" + dayChargeMaxTimes;
    }

    /// <summary>
    /// The close button plays the close sound and every other button plays the common sound before
    /// its action runs.
    /// </summary>
    private void OnClickFunction(GameObject go) {
        string audioString = (go == closeBtn) ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(audioString);

        if (go == closeBtn) {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyAp);
        } else if (go == chargeBtn) {
            if (outOfDayChargeMaxTimes) {
                // Passed to the VIP tips popup, which invokes it after its confirm button, so this
                // purchase popup closes along with it.
                UnityAction cancelClose = () => {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyAp);
                };
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.VIPTips, Localization.GetString("018000005"), cancelClose);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.VIPTips);
            } else if (playerQuartz >= chargeCost) {
                // The quartz check uses the local total; the popup closes only on a successful
                // server reply and stays open otherwise.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Ap((isSuccess, errorCode, userData) => {
                    if (isSuccess) {
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyAp);
                    }
                });
            } else {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1007"), 1f);
            }
        }
    }
}
