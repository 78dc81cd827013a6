using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_BattleLose : GamePanel
{
    public Text hintText;
    public GameObject gachaBtnObj;
    public Text gachaBtnText;
    public GameObject charStrengtheningBtnObj;
    public Text charStrengtheningBtnText;
    public GameObject equipStrengtheningBtnObj;
    public Text equipStrengtheningBtnText;
    public GameObject continueObj;
    
    /// <summary>
    /// Shared gate for OnClickFunction and OnBack. In clears it before calling base.In, and OnIn
    /// sets it, so input is ignored until OnIn has run.
    /// </summary>
    private bool couldClickContinue = false;

    #region 主要流程

    /// <summary>
    /// Button wiring and localized labels are set once per object here, not on every In.
    /// </summary>
    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    public override void In()
    {
        // While this popup is shown, the game manager's back action is routed to OnBack.
        MonoBehaviourSingleton<GameManager>.Instance.onBack = OnBack;
        couldClickContinue = false;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lose_bgm_Loop", true, false);
        base.In();
    }

    protected override void OnIn()
    {
        couldClickContinue = true;
    }

    #endregion

    void RegisterBtnsEvent()
    {
        // All four buttons share one handler, which tells them apart by comparing the clicked
        // object against each field.
        EventListener.Get(gachaBtnObj).onClick = OnClickFunction;
        EventListener.Get(charStrengtheningBtnObj).onClick = OnClickFunction;
        EventListener.Get(equipStrengtheningBtnObj).onClick = OnClickFunction;
        EventListener.Get(continueObj).onClick = OnClickFunction;
    }

    void SetUILocalizationLabel()
    {
        hintText.text = Localization.GetString("025000042");
        gachaBtnText.text = Localization.GetString("009000023");
        charStrengtheningBtnText.text = Localization.GetString("009000021");
        equipStrengtheningBtnText.text = Localization.GetString("009000022");
    }

    /// <summary>
    /// Used as the scene action for the character button. It takes the first character ID of the
    /// party in use, sets up the Forging main panel with that ID and Gameplay, and passes the same
    /// ID to the Member_Bot script of the Equip bottom panel.
    /// </summary>
    void ReturnToMenu()
    {
        string charID = MonoBehaviourSingleton<GameManager>.Instance.GetFirstCharIdInUseParty();
        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.Forging, ENUM.PanelType.Main, charID, ENUM.GamePanelType.Gameplay);
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Equip, ENUM.PanelType.Bottom).SetCharacteID(charID);
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        // Until OnIn has run, clicks do nothing, including the close below.
        if (!couldClickContinue)
            return;
        if (clickedObj == gachaBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The gacha and equip branches pass no callback, only a target panel type, before
            // loading the Menu scene.
            MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(null, ENUM.GamePanelType.GachaInfo);
            StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
        }
        else if (clickedObj == charStrengtheningBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(ReturnToMenu, ENUM.GamePanelType.Forging);
            StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
        }
        else if (clickedObj == equipStrengtheningBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(null, ENUM.GamePanelType.Equip);
            StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
        }
        else if (clickedObj == continueObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Continue loads Menu without setting any scene action here.
            StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
        }
        // This close runs for any click once the gate is open, even when the object matches none
        // of the four buttons.
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.BattleLose);
    }

    /// <summary>
    /// Behaves like Continue but without the click sound, and is reached through
    /// GameManager.onBack.
    /// </summary>
    void OnBack()
    {
        if (!couldClickContinue)
            return;
        StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.BattleLose);
    }
}
