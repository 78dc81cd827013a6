/*
 * Shows one owned unit in the selection list: its name, power and icon, plus a button whose look a
 * selection state sets through SetButtonUI. SetOneSlotInfo stores the unit id and fills the
 * labels, and clicks (hooked up in Start) pass that id to the stored action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
public class SelectUnit_OneSlot : MonoBehaviour, IReset {
    public GameObject select_btn;
    public CharacterFrame unitIcon;
    public Image bonusEffect_image;
    public Image btn_image;
    public Text btn_text;
    public Text name_text;
    public Text power_text;
    public BetterOutline btnText_outLine;

    private Action<string> btnAction;
    private string unitId;
    #region Privte Properties

    /// <summary>
    /// Looked up in GameAPI on each access, so the power shown reflects the unit data at the time
    /// SetUI runs.
    /// </summary>
    private APIClass.Player_Unit.Unit_Data unitData => MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unitId];

    #endregion
    
    #region Unity lifecycle

    private void Start() {
        RegisterBtnEvent();
    }

    #endregion

    #region Public Method

    private void RegisterBtnEvent() {
        EventListenerScroll.Get(select_btn).onClick = OnClickFunction;
    }
    
    /// <summary>
    /// A null _action keeps whatever action was stored before, so rebinding a slot without one
    /// leaves its click handler in place.
    /// </summary>
    public void SetOneSlotInfo(string _unitId, Action<string> _action = null) {
        this.unitId   = _unitId;
        if (_action != null) {
            this.btnAction = _action;
        }
        SetUI();
    }
    
    private void SetUI() {
        name_text.text = Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitId).name.ToString());
        power_text.text = Localization.GetString("010000062") + unitData.power;
        unitIcon.SetInfo(unitId);
    }

    public void SetButtonUI(string _btnBg, string _btnText, string _outLineColor, string _textColor = "FFFFFFFF",
        Material _btnMat = null) {
        btn_image.material   = _btnMat;
        btn_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(_btnBg);
        btn_text.text        = _btnText;
        btn_text.color = Utility.HexToColor(_textColor);
        btnText_outLine.effectColor = Utility.HexToColor(_outLineColor);
    }

    #endregion
    
    #region Button Action

    private void OnClickFunction(GameObject _btn) {
        this.btnAction?.Invoke(unitId);
    }

    #endregion

    #region IReset implementation

    /// <summary>
    /// Clears the button material, such as the grey one given to exploring units, before the slot
    /// is reused.
    /// </summary>
    public void Reset() {
        btn_image.material = null;
        unitIcon.Reset();
    }

    #endregion
}
