/*
 * Selection state for choosing the player's leader unit in the unit-selection popup. It tracks the
 * leader at open (defaultLeaderId) and the current pick (nowLeaderId) as string ids. Each pick
 * restyles both the new and the old leader's slot and passes a one-element party to the view for
 * sorting. On close, the new leader is sent to the server only if it changed; local copies and
 * popups are updated and the panel is closed only in the success callback.
 */
using System;
using UnityEngine;
using ElneRo;

public class SelectLeader : ISelectUnitType {
    #region Privte Valiable
    private  SelectUnitView view         = null;
    private  string         nowLeaderId    = null;
    private  string         defaultLeaderId = null;
    private readonly string[] outLine_colors = { "1F4C74FF", "6D2319FF" };
    /// <summary>
    /// One-element array so the leader goes through the same UpdatePartyList path as a full party.
    /// </summary>
    private  int[]          partyList       = new int [1];
    #endregion

    public SelectLeader(SelectUnitView _view, bool _isShowParty) {
        this.view         = _view;
        isShowParty       = _isShowParty;
        // leader_unit must parse as an int, since it later goes through int.Parse.
        nowLeaderId        = userInfoData.leader_unit;
        defaultLeaderId    = nowLeaderId;
        view.SetTitle(Localization.GetString("021000013"));
        RegisterBtnEvent();
    }


    #region Privte Properties

    private APIClass.Player_User_Info.UserInfo_Data userInfoData => MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data;

    #endregion

    #region Public Method

    public override void RegisterBtnEvent() {
        EventListener.Get(view.close_btn).onClick = OnClick;
    }

    public override void SetBtnDefaultStatus() {
        for (int i = 0; i < view.unitOneSlot_class.m_oneSlot_list.Count; i++) {
            var nowId = view.unitOneSlot_class.GetOneSlotGameObject(i).name;
            UpdateSelectStatus(nowId);
        }

        partyList [ 0 ] = int.Parse(nowLeaderId);
        view.UpdatePartyList(partyList);
        view.SetTargetObjList();
    }

    /// <summary>
    /// The current leader gets the blue button and leader icon; every other unit gets the red
    /// button with the icon hidden.
    /// </summary>
    public override void UpdateSelectStatus(string _id) {
        var bgIcon   = _id == nowLeaderId ? CONST.COMMON_BUTTON_BLUE_TYPE_TWO : CONST.COMMON_BUTTON_RED_TYPE_TWO;
        var text     = _id == nowLeaderId ? Localization.GetString("026000051") : Localization.GetString("026000052");
        var outColor = _id == nowLeaderId ? outLine_colors[0] : outLine_colors[1];
        SetOneSlotBtnUI(_id, bgIcon, text, outColor);
        
    }
    public void SetOneSlotBtnUI(string _id, string _btnBg, string _btnText, string _outLineColor) {
        view.UpdateOneSlotUI(_id, _btnBg, _btnText, _outLineColor, "FFFFFFFF");
        view.UpdateOneSlotStatus(_id, "LeaderIcon_Image", new Vector3(0.5f, 0.5f, 1), nowLeaderId == _id);
    }

    /// <summary>
    /// On a failed request the callback does nothing, so the popup stays open with the new pick
    /// still selected.
    /// </summary>
    public override void CheckIsHaveUpdate() {
        if (defaultLeaderId == nowLeaderId) {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.NewSelectUnit);
            return;
        }

        MonoBehaviourSingleton<GameAPI>.Instance.Player_Set_Leader(int.Parse(nowLeaderId), (_isSuccess, _errorCode, user_data) => {
            if (_isSuccess) {
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.leader_unit = nowLeaderId;
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.leader_unit            = int.Parse(nowLeaderId);
                MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_PlayerInfo>(ENUM.PopPanelType.PlayerInfo).UpdateLeader(nowLeaderId);
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.NewSelectUnit);
            }
        });
    }

    #endregion

    #region Button Action 

    /// <summary>
    /// Clicking the current leader does nothing. Otherwise the old id is kept in tempId so both
    /// slots can be restyled after the switch: the new one to the leader look, the old one back to
    /// unselected.
    /// </summary>
    public override void OnOneSlotClick(string _id) {
        if (_id == nowLeaderId)
            return;
        var tempId = nowLeaderId;
        nowLeaderId = _id;
        
        UpdateSelectStatus(_id);
        UpdateSelectStatus(tempId);
        
        partyList [ 0 ] = int.Parse(nowLeaderId);
        view.UpdatePartyList(partyList);
    }

    public override void OnClick(GameObject _btn) {
        var se = _btn == view.close_btn ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);

        if (_btn == view.close_btn) {
            CheckIsHaveUpdate();
        }
    }
    #endregion

    #region IReset implementation

    /// <summary>
    /// Only releases the view reference; nowLeaderId is left as it is.
    /// </summary>
    public override void Reset() {
        view = null;
    }

    #endregion
}
