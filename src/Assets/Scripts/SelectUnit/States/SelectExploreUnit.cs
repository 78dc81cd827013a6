/*
 * Drives the unit-selection popup when picking up to five units for an explore party, with 0
 * marking an empty slot. The constructor copies the incoming party into defaultParty and a working
 * partyList. Slot clicks edit partyList and restyle that slot through the shared SelectUnitView.
 * On close, the two arrays are compared to decide whether to send the new party to the stage
 * bottom panel before the popup closes.
 */
using System;
using UnityEngine;
using ElneRo;

public class SelectExploreUnit : ISelectUnitType {
    #region Privte Valiable

    private SelectUnitView view = null;
    private Material default_mat = null;
    /// <summary>
    /// Outline colour per slot state: index 0 for a party member, 1 for a unit outside the party, 2
    /// for an exploring unit.
    /// </summary>
    private string[] outLine_colors = { "1F4C74FF", "6D2319FF", "000000FF" };
    /// <summary>
    /// Party as it was when the popup opened, kept for the comparison in CheckIsHaveUpdate.
    /// </summary>
    private int[] defaultParty = new int[5];
    private int[] partyList    = new int[5];
    #endregion
    /// <summary>
    /// Array.Copy takes exactly five entries, so _list must hold at least five or it throws.
    /// </summary>
    public SelectExploreUnit(SelectUnitView _view, int[] _list, bool _isShowParty) {
        this.view         = _view;
        isShowParty       = _isShowParty;
        default_mat       = Resources.Load("Materials/Gray") as Material;
        Array.Copy(_list, defaultParty, 5);
        Array.Copy(_list, partyList, 5);
        view.SetTitle(Localization.GetString("026000053"));
        RegisterBtnEvent();
    }

    #region Privte Properties
    /// <summary>
    /// Read from GameAPI on every access, so exploring status follows the current explore list;
    /// these ids are strings, unlike the int party ids.
    /// </summary>
    private string[] exploreParty {
        get {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().unit_id_list;
        }
    }
    #endregion

    #region Public Method

    public override void RegisterBtnEvent() {
        EventListener.Get(view.close_btn).onClick = OnClick;
    }

    /// <summary>
    /// Slot GameObjects are named after unit ids by SelectUnitView.CreateUnitList, so this must run
    /// after the list is built.
    /// </summary>
    public override void SetBtnDefaultStatus() {
        for (int i = 0; i < view.unitOneSlot_class.m_oneSlot_list.Count; i++) {
            var nowId = view.unitOneSlot_class.GetOneSlotGameObject(i).name;
            UpdateSelectStatus(nowId);
        }

        view.UpdatePartyList(partyList);
        view.SetTargetObjList();
    }

    /// <summary>
    /// Exploring is checked first, so an exploring unit gets the grey material and a hidden use
    /// icon even if its id is in partyList.
    /// </summary>
    public override void UpdateSelectStatus(string _id) {
        var isInParty  = CheckIsInParty(int.Parse(_id));
        var isExploring = CheckIsExploring(_id);

        if (isExploring) {
            view.UpdateOneSlotUI(_id, CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("034000018"), outLine_colors[2], "b4fc07", default_mat);
            view.UpdateOneSlotStatus(_id, "Use_Image", new Vector3(0.75f, 0.75f, 1), false);
            return;
        }

        if (isInParty) {
            view.UpdateOneSlotUI(_id, CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("026000045"), outLine_colors[0], "FFFFFFFF");
            view.UpdateOneSlotStatus(_id, "Use_Image", new Vector3(0.75f, 0.75f, 1), true);
        }
        else {
            view.UpdateOneSlotUI(_id, CONST.COMMON_BUTTON_RED_TYPE_TWO, Localization.GetString("026000046"), outLine_colors[1]);
            view.UpdateOneSlotStatus(_id, "Use_Image", new Vector3(0.75f, 0.75f, 1), false);
        }
    }

    private bool CheckIsInParty(int _id) {
        return Array.IndexOf(partyList, _id) > -1;
    }

    private bool CheckIsExploring(string _id) {
        return Array.IndexOf(exploreParty, _id) > -1;
    }
    /// <summary>
    /// Replaces the first entry equal to _targetId, or changes nothing if none matches. Passing 0
    /// as _targetId fills the first empty slot; passing 0 as _id clears. E.g. {3,0,0,0,0} with
    /// EditParty(0,7) becomes {3,7,0,0,0}, then EditParty(3,0) gives {0,7,0,0,0}.
    /// </summary>
    private void EditParty(int _targetId, int _id) {
        for (int i = 0; i < partyList.Length; i++) {
            if (partyList[i] == _targetId) {
                partyList[i] = _id;
                break;
            }
        }
    }

    public override void CheckIsHaveUpdate() {
        var isNeedUpdate = false;
        // Sorting then reversing puts both arrays in descending order, so slot position does not
        // matter: {0,7,3,0,0} and {3,7,0,0,0} both become {7,3,0,0,0}. partyList is reordered in
        // place, so UpdateParty gets filled ids first.
        Array.Sort(partyList);
        Array.Sort(defaultParty);
        Array.Reverse(partyList);
        Array.Reverse(defaultParty);

        for (int i = 0 ; i < 5 ; i++) {
            if (partyList[i] == defaultParty[i])
                continue;
            isNeedUpdate = true;
        }
        if (!isNeedUpdate) {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.NewSelectUnit);
            return;
        }

        var stagePanel = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SPStage_Bottom>(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom);
        stagePanel.UpdateParty(0, partyList);
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.NewSelectUnit);
    }

    #endregion

    #region Button Action

    /// <summary>
    /// Clicks on exploring units are ignored. A party member is removed; any other unit fills the
    /// first empty slot unless five are already used, which shows a toast and changes nothing.
    /// </summary>
    public override void OnOneSlotClick(string _id) {
           if (CheckIsExploring(_id)) {
            return;
           }
           var idNumber = int.Parse(_id);

           if (CheckIsInParty(idNumber)) {
               EditParty(idNumber, 0);
               view.UpdateUseingUnitCount(true, GetUseCount(partyList));
           }
           else {
               if (GetUseCount(partyList) >= 5) {
                   MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("024000051"));
                   return;
               }
               EditParty(0, idNumber);
               view.UpdateUseingUnitCount(true, GetUseCount(partyList));
           }
           UpdateSelectStatus(_id);
    }

    public override void OnClick(GameObject _btn) {
        var se = _btn == view.close_btn ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);

        if (_btn == view.close_btn) {
            CheckIsHaveUpdate();
        }
    }
    #endregion

    /// <summary>
    /// Only drops the material reference; both party arrays are kept.
    /// </summary>
    public override void Reset() {
        default_mat = null;
    }
}
