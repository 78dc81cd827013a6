/*
 * Lets the player choose a guild join setting and a minimum level, then sends both to the server.
 * SetInfo sets the two values from its arguments and reads the level ceiling from the game
 * settings master data. In builds the localized label table and draws both values. The arrow
 * buttons change the values locally and redraw only their own row. Confirm sends the values; on
 * success it updates the guild lobby and closes this popup.
 */
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_ApplyGuildLimitSetting : GamePanel {
    public Text titleText;
    public Text joinLimitTitleText;
    public Text lvLimitTitleText;
    public Text targetJoinTypeText;
    public Text lvText;
    public GameObject joinLimitLeftBtnObj;
    public GameObject joinLimitRightBtnObj;
    public GameObject lvLimitLeftBtnObj;
    public GameObject lvLimitRightBtnObj;
    public GameObject closeBtnObj;
    public GameObject confirmBtnObj;
    /// <summary>
    /// The join setting on screen. The arrow buttons keep it among the integer values 1 to 3.
    /// </summary>
    ENUM.GuildSetting targetJoinType;
    int lv;
    /// <summary>
    /// The upper bound for lv, read from master data in SetInfo. It is also the value lv wraps to
    /// when stepping down past 0.
    /// </summary>
    int corps_set_level_max;

    /// <summary>
    /// Rebuilt on every In, so the labels follow the current localization. RefreshJoinLimitText
    /// indexes into it.
    /// </summary>
    Dictionary<ENUM.GuildSetting, string> joinLimitStrDic = new Dictionary<ENUM.GuildSetting, string>();

    /// <summary>
    /// Button handlers and fixed labels are set once here. Text that depends on the values is
    /// redrawn on each In.
    /// </summary>
    private void Awake() {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    void SetUILocalizationLabel() {
        titleText.text = Localization.GetString("024000054");
        joinLimitTitleText.text = Localization.GetString("024000110");
        lvLimitTitleText.text = Localization.GetString("024000111");
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000005");
    }

    void RegisterBtnsEvent() {
        EventListener.Get(joinLimitLeftBtnObj).onClick = OnClickFunction;
        EventListener.Get(joinLimitRightBtnObj).onClick = OnClickFunction;
        EventListener.Get(lvLimitLeftBtnObj).onClick = OnClickFunction;
        EventListener.Get(lvLimitRightBtnObj).onClick = OnClickFunction;
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public override void In() {
        SetJoinDic();
        RefreshAllValueText();
        base.In();
    }

    void RefreshAllValueText() {
        RefreshJoinLimitText();
        RefreshLvLimitText();
    }

    void RefreshJoinLimitText() {
        // Hides the level row's parent object when the join setting is CanNotJoin. The lookup
        // below needs targetJoinType to be one of the three keys SetJoinDic adds, so SetJoinDic
        // must run first, as In does.
        lvText.transform.parent.gameObject.SetActive(targetJoinType != ENUM.GuildSetting.CanNotJoin);
        targetJoinTypeText.text = joinLimitStrDic[targetJoinType];
    }
    void RefreshLvLimitText() {
        // A level of 0 shows a localized string instead of the digit 0.
        string showStr = lv == 0 ? Localization.GetString("024000109") : lv.ToString();
        lvText.text = showStr;
    }

    /// <summary>
    /// _data[0] is cast to a GuildSetting and _data[1] is read as the level, with 0 passed to
    /// Utility.LoadInt as its default.
    /// </summary>
    public override void SetInfo(params System.Object[] _data) {
        corps_set_level_max = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, null).corps_set_level_max;
        targetJoinType = (ENUM.GuildSetting)_data[0];
        lv = Utility.LoadInt(_data[1], 0);
    }

    void SetJoinDic() {
        joinLimitStrDic.Clear();
        joinLimitStrDic.Add(ENUM.GuildSetting.CanNotJoin, Localization.GetString("024000005"));
        joinLimitStrDic.Add(ENUM.GuildSetting.CanJoin, Localization.GetString("024000010"));
        joinLimitStrDic.Add(ENUM.GuildSetting.Free, Localization.GetString("024000011"));
    }

    public void OnClickFunction(GameObject clickedObj) {
        var SE_Type = clickedObj == closeBtnObj ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(SE_Type);

        if (clickedObj == closeBtnObj) {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(global::ENUM.PopPanelType.ApplyGuildLimitSetting);
        }
        else if (clickedObj == joinLimitLeftBtnObj) {
            // Steps down with wraparound. From 1, the result 0 is not positive, so it becomes 3;
            // from 3 it becomes 2.
            targetJoinType = (ENUM.GuildSetting)(((int)targetJoinType - 1) <= 0 ? 3 : ((int)targetJoinType - 1));
            RefreshJoinLimitText();
        } 
        else if (clickedObj == joinLimitRightBtnObj) {
            // Steps up with wraparound. From 3, the result 4 reaches the limit, so it becomes 1;
            // from 1 it becomes 2.
            targetJoinType = (ENUM.GuildSetting)(((int)targetJoinType + 1) >= 4 ? 1 : ((int)targetJoinType + 1));
            RefreshJoinLimitText();
        }
        else if (clickedObj == lvLimitLeftBtnObj) {
            // Steps by 5 and wraps to the maximum. With a maximum of 60, lv 0 and lv 3 both go to
            // 60, while lv 10 goes to 5.
            lv = (lv - 5) < 0 ? corps_set_level_max : (lv - 5);
            RefreshLvLimitText();
        }
        else if (clickedObj == lvLimitRightBtnObj) {
            // With a maximum of 60, lv 55 goes to 60, while lv 58 and lv 60 wrap to 0 because
            // adding 5 passes the maximum.
            lv = (lv + 5) > corps_set_level_max ? 0 : (lv + 5);
            RefreshLvLimitText();
        }
        else if (clickedObj == confirmBtnObj) {
            // The callback reads targetJoinType and lv when the response arrives, so the lobby
            // gets the values held at that moment. On failure the callback does nothing and the
            // popup stays open.
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Setting((int)targetJoinType, lv, (bool isSuccess, int errorCode, System.Object userData) => {
                if (isSuccess) {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000114"), 1);
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(ENUM.PopPanelType.GuildLobby).UpdateGuildSetting(targetJoinType, lv);
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ApplyGuildLimitSetting);
                }
            }, true, null);
        }
    }
}
