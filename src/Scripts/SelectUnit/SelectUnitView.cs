/*
 * Holds the widgets of the unit-selection popup and the operations that selection states such as
 * SelectExploreUnit and SelectLeader call on it. SetUI must run first, because it creates the slot
 * container unitOneSlot_class and sizes the scroll view. CreateUnitList then builds one slot per
 * owned unit and names each slot GameObject after its unit id. UpdateOneSlotUI and
 * UpdateOneSlotStatus rely on that name to find a slot under unitRoot_obj. Reset releases the
 * master data loaded for the list and destroys the slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using DG.Tweening;
using System;

public class SelectUnitView : MonoBehaviour
{
    public GameObject        close_btn;
    public GameObject        unitRoot_obj;
    public GameObject        unitOneSlot_obj;
    public RectTransform     scrollRect_rectTrans;
    public ScrollRect        scroll_scrollRect;
    public Text               useingTitle_text;
    public Text              title_text;
    public Text              useingUnitCount_text;
    public SortList          unitSort;
    
    public IOne_Slot unitOneSlot_class;

    private BetterOutline        useingText_outLine;
    /// <summary>
    /// Passed to GetMaster_Data when the list is built and handed back to ResetMasterData in Reset,
    /// tying the loaded master data to this view.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    private ENUM.SelectType nowSelectType;
    /// <summary>
    /// Last sequence started by ShowStatusIconAnimation; this one field is shared by every slot, so
    /// hiding completes whichever sequence was started most recently.
    /// </summary>
    private Sequence         useSequence;
    private int              partyIndex;

    public void SetUI(ENUM.SelectType _type, bool _isShowParty) {
        unitOneSlot_class = new IOne_Slot("PARTYUNIT_ITEM_TAG", unitOneSlot_obj);
        nowSelectType     = _type;
        SetScrollviewSize(_isShowParty);
    }

    public void SetTitle(string _title) {
        title_text.text = _title;
    }

    /// <summary>
    /// The counter reads like "3 / 5"; at exactly 5 the text and outline colours swap to mark a
    /// full party.
    /// </summary>
    public void UpdateUseingUnitCount(bool _isShow, int _count = 0) {
        if (useingText_outLine == null) {
            useingText_outLine = useingUnitCount_text.GetComponent<BetterOutline>();
        }
        useingUnitCount_text.gameObject.SetActive(_isShow);
        useingTitle_text.gameObject.SetActive(_isShow);
        useingTitle_text.text = Localization.GetString("026000048");
        useingUnitCount_text.text = $"{_count} / 5";
        useingUnitCount_text.color = Utility.HexToColor(_count == 5 ? "A81717FF" : "FFD9CDFF");
        useingText_outLine.effectColor = Utility.HexToColor(_count == 5 ? "FFD9CDFF" : "000000FF");
    }
    
    #region Private Method

    /// <summary>
    /// Only the height changes: 537 when _isShowParty is true, otherwise 716.
    /// </summary>
    private void SetScrollviewSize(bool _isShowParty) {
        var size = scrollRect_rectTrans.sizeDelta;
        size.y                    = _isShowParty ? 537 : 716;
        scrollRect_rectTrans.sizeDelta = size;
    }

    private void SetOneSlotLocalization() {
        Utility.GetComponent<Text>(unitOneSlot_obj, "Tip_Text").text = Localization.GetString("015000129");
    }
    #endregion

    #region Public Method

    /// <summary>
    /// Destroys any previous slots first, so a second call rebuilds the list instead of appending.
    /// Each owned unit key gets one slot, and the creation callback names the slot at tempIndex
    /// after that key and passes the key and _btnAction to its SelectUnit_OneSlot.
    /// </summary>
    public void CreateUnitList(Action<string> _btnAction = null) {
        var masterData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, resetList);
        unitOneSlot_class.OnDestroy();
        var tempIndex = 0;
        SetOneSlotLocalization();

        foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.Keys) {
            unitOneSlot_class.OnCreate(true, () => {
                unitOneSlot_class.GetOneSlotGameObject(tempIndex).name = key;
                unitOneSlot_class.GetOneSlotComponent<SelectUnit_OneSlot>(tempIndex).SetOneSlotInfo(key, _btnAction);
            });
            tempIndex += 1;
        }
        // In Unity, a normalized vertical position of 1 is the top of the list.
        scroll_scrollRect.verticalNormalizedPosition = 1;
    }
    
    public void SetTargetObjList() {
        unitSort.SetTargetObjList(unitOneSlot_class.m_oneSlot_list);
    }

    public void UpdatePartyList(int[] _list) {
        unitSort.UpdatePartyList(_list);
    }

    /// <summary>
    /// _id must match a slot name under unitRoot_obj, and _targetObjName must name a child of that
    /// slot.
    /// </summary>
    public void UpdateOneSlotStatus(string _id, string _targetObjName, Vector3 _scale, bool _isShow) {
        var needParent      = unitRoot_obj;
        var oneSLotObj = Utility.GetGameObject(needParent, _id);
        var targetObj  = Utility.GetGameObject(oneSLotObj, _targetObjName);
        targetObj.SetActive(_isShow);
        ShowStatusIconAnimation(Utility.GetGameObject(oneSLotObj, _targetObjName), _scale, _isShow);
    }

    /// <summary>
    /// Hiding completes the running sequence and snaps the icon to scale 1.5 and alpha 0. Showing
    /// starts from that same state and, over 0.5 seconds with InExpo easing, scales to _scale while
    /// fading alpha to 1.
    /// </summary>
    private void ShowStatusIconAnimation(GameObject _target, Vector3 _scale, bool _isShow) {
        if (!_isShow) {
            useSequence.Complete();
            _target.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            _target.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        }
        else {
            useSequence     = DOTween.Sequence();
            useSequence.PrependCallback(() => {
                _target.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                 _target.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            })
            .Append(_target.GetComponent<RectTransform>().DOScale(_scale, 0.5f).SetEase(Ease.InExpo))
            .Join(_target.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 1f), 0.5f).SetEase(Ease.InExpo));
        }
    }

    public void UpdateOneSlotUI(string _id, string _btnBg, string _btnText, string _outLineColor, string _textColor = "FFFFFFFF", Material _btnMat = null) {
        var needParent = unitRoot_obj;
        var target = Utility.GetComponent<SelectUnit_OneSlot>(needParent, _id);
        target.SetButtonUI(_btnBg, _btnText, _outLineColor, _textColor, _btnMat);
    }

    #endregion
    
    #region IReset implementation

    /// <summary>
    /// unitOneSlot_class is null afterwards, so SetUI has to run again before the list can be
    /// rebuilt.
    /// </summary>
    public void Reset() {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        unitOneSlot_class.OnDestroy();
        unitOneSlot_class = null;
    }
    #endregion

}
