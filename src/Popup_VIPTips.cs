/*
 * Shows a tip popup about VIP limits whose title and optional close callback are supplied through
 * SetInfo before In runs; confirming opens the IAP panel and then runs the callback.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ENUM;
using MasterClass;
using APIClass;
using CLASS;

public class Popup_VIPTips : GamePanel
{
    #region Member

    public GameObject closeBtn;
    public GameObject confirmBtn;

    public Text titleText;

    public Text UpText;
    public Text BotText;
    #endregion

    #region Private Member

    private UnityAction close_PopupPanel;
    private string title_text;
    #endregion

    private void Awake()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
        UpText.text = Localization.GetString("015000001");
        BotText.text = Localization.GetString("015000002");

        Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("016000011");
    }

    /// <summary>
    /// Expects a string title first and, optionally, a UnityAction second; a later call with only a
    /// title leaves the earlier callback in place.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        title_text = (string)_data[0];
        if (_data.Length > 1)
        {
            close_PopupPanel = (UnityAction)_data[1];
        }
    }

    public override void In()
    {
        // Falls back to the default title when the supplied one fails Utility.StringCheck.
        if(!Utility.StringCheck(title_text))
        {
            titleText.text = Localization.GetString("018000004");
        }
        else
        {
            titleText.text = title_text;
        }

        base.In();
    }

    private void RegisterBtnEvent()
    {
        EventListener.Get(closeBtn).onClick = OnClickFunction;
        EventListener.Get(confirmBtn).onClick = OnClickFunction;
    }

    private void OnClickFunction(GameObject go)
    {
        string audioString = (go == closeBtn) ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(audioString);

        // The close button skips the callback, so the popup that opened this one stays open.
        if (go == closeBtn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.VIPTips);
        }
        else if (go == confirmBtn)
        {
            // Opens the IAP main panel with argument 1 and closes this popup, then runs the
            // callback, which the AP and gold popups use to close themselves too.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, new object[] { 1 });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.IAP);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.VIPTips);
            
            close_PopupPanel?.Invoke();
        }
    }
}
