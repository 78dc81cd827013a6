/*
 * Confirms an investment into a guild island building and shows its cost and the investments
 * remaining. SetInfo stores the building id and the count already made. In fills the cost and
 * remaining-count text and wires the two buttons. On confirm the fund request is sent. On success
 * the popup closes, and a level-up is detected by comparing the returned level with the cached
 * building list. That cache is then updated, and the island main panel gets the new level and exp.
 */
using ElneRo;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Popup_GuildIslandInvestment : GamePanel {

    public GameObject confirm_btn;

    public GameObject close_btn;

    public Text deduct_msg;

    public Text times_msg;
    public Text title_text;


    string building_id;
    /// <summary>
    /// The count of investments already made, taken from SetInfo. It drives both the cost text and
    /// the remaining-count text.
    /// </summary>
    int invested_times ;
    int quarts_quantity;
    int could_invest_times;
    /// <summary>
    /// A fixed cap used for the remaining count; the displayed text hard-codes the same 10.
    /// </summary>
    int daily_invest_times = 10;



    public override void SetInfo(params System.Object[] _data) {
        building_id = Utility.LoadString(_data[0], string.Empty);

        invested_times = Utility.LoadInt(_data[1], 0);


    }

    public override void In() {
        SetInvestPanel();
        // Runs on every In. The handlers are assigned with =, so reopening replaces them rather
        // than stacking more.
        RegisterBtnEvent();
        base.In();
    }
    void Start() {

    }

    void OnClickFunction(GameObject obj) {
        var SE_Type = obj == close_btn ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(SE_Type);
        if (obj == confirm_btn) {
            OnSystemCorpsBuildingFound();
        }
        else if (obj == close_btn) {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(global::ENUM.PopPanelType.GuildIslandInvestment);
        }
    }
    void RegisterBtnEvent() {
        EventListener.Get(confirm_btn).onClick = OnClickFunction;
        EventListener.Get(close_btn).onClick = OnClickFunction;
    }
    void SetInvestPanel() {
        // The cost grows by 50 per earlier investment. With 3 made, the cost is 150 and the
        // remaining text reads "7/ 10".
        quarts_quantity = invested_times * 50;
        int value = daily_invest_times - invested_times;
        string times_text = value.ToString() + "/ 10";
        deduct_msg.text = "<color=#000000>" + Localization.GetString("024000145", quarts_quantity) + "</color>";
        times_msg.text = Localization.GetString("024000144", times_text);
        title_text.text = Localization.GetString("024000143");
        Utility.GetComponent<Text>(close_btn, "Text").text = Localization.GetString("016000006");
        Utility.GetComponent<Text>(confirm_btn, "Text").text = Localization.GetString("024000137");

    }
    void OnSystemCorpsBuildingFound() {
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Building_Fund(building_id,
        (bool isSuccess, int errorCode, System.Object userData) => {
            if (isSuccess) {
                // Must be computed before the cached list is overwritten below. Otherwise the
                // cached level would already equal the new one, and no level-up would be seen.
                var isLevelUp = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_Fund().corps_building_fund_list[building_id].level > MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_list[building_id].level;

                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(global::ENUM.PopPanelType.GuildIslandInvestment);
                var newLv = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_Fund().corps_building_fund_list[building_id].level;
                var newExp = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_Fund().corps_building_fund_list[building_id].exp;

                if (isLevelUp) {
                    // Called before ShouldRecheckCharacterPower is set. On the first level-up,
                    // PresetPowerUpShowPower therefore takes the party's current power as the old
                    // value.
                    PresetPowerUpShowPower();
                    MonoBehaviourSingleton<DataManager>.Instance.ShouldRecheckCharacterPower = true;
                }
                MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_list[building_id].level = newLv;
                MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_List().corps_building_list[building_id].exp = newExp;
                // Hands the refreshed level and exp to the main island panel after the cache has
                // been updated.
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GuildIsland_Main>(global::ENUM.GamePanelType.GuildIsland, ENUM.PanelType.Main).CheckAfterInvest(building_id, newLv, newExp);
            }
        }, true, null);

    }

    void PresetPowerUpShowPower() {
        // If a recheck is already pending, the baseline stored at that earlier level-up is kept as
        // the old power, so repeated level-ups show the gain from that first baseline. Otherwise
        // the party's current power is used.
        var oldPower = MonoBehaviourSingleton<DataManager>.Instance.ShouldRecheckCharacterPower ? MonoBehaviourSingleton<DataManager>.Instance.TmpPowerBeforeLvUp : MonoBehaviourSingleton<DataManager>.Instance.GetTotalPowerOfUsingParty();
        // Stores the server's power after this investment as the baseline that the next call reads
        // while the flag stays set.
        MonoBehaviourSingleton<DataManager>.Instance.TmpPowerBeforeLvUp = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_Fund().power_after;
        int newPower = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Building_Fund().power_after;
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GuildIsland_Main>(ENUM.GamePanelType.GuildIsland, ENUM.PanelType.Main).PresetPowerUpShowPower(oldPower, newPower);
    }
}
