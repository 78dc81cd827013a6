/*
 * Shows rules text inside a scrollable popup. SetInfo loads the body from a localization key
 * passed in data[0] and hides the title. OnIn scrolls back to the top and fades the title in. The
 * close button plays the close sound and closes this popup.
 */
using DG.Tweening;
using UnityEngine;
using ElneRo;

public class Popup_Rule : GamePanel
{
    #region field
    public UnityEngine.UI.Text titleText;
    public UnityEngine.UI.Text contentText;
    public GameObject closeBtn;
    public UnityEngine.UI.ScrollRect scrollRect;
    #endregion

    #region mono
    void Start ()
    {
        EventListener.Get(closeBtn).onClick = OnClick;
	}
	#endregion

	#region delegate

	#endregion

	#region function
    protected override void OnIn()
    {
        // A vertical normalized position of 1 is the top, so each opening starts at the beginning
        // of the text, whatever the last scroll was.
        scrollRect.verticalNormalizedPosition = 1;
        titleText.DOFade(1, 0.25f);
    }

    public override void SetInfo(params object[] data)
    {
        // If data[0] cannot be read as a string, the key falls back to an empty string.
        var key = ElneRo.Utility.LoadString(data[0], string.Empty);
        contentText.text = Localization.GetString(key);

        titleText.text = Localization.GetString("805020312");
        // The title is made transparent at once so OnIn can fade it in over 0.25s.
        titleText.DOFade(0, 0.0f);
    }

    private void OnClick(GameObject obj)
    {
        if (obj == closeBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Rule);
        }
    }
    #endregion
}
