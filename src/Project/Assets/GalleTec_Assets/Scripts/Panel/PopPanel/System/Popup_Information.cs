/*
 * Announcement popup: SetInfo treats its first argument as a localization key and shows the
 * translated text. OnIn scrolls to the top and disables the ScrollRect, and DelayActive re-enables
 * it one frame later. OnOut scrolls back to the top and clears the text.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 公告面板
/// CreateDate : 2019/1/9
/// </summary>
public class Popup_Information : GamePanel
{
    public Text text;
    public GameObject closeBtnObj;
    public ScrollRect scroll_rect;

    private void Awake()
    {
        EventListener.Get(closeBtnObj).onClick = delegate (GameObject go) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Information);
        };
    }


    public override void SetInfo(params object[] _data)
    {
        // _data[0] is a key, not display text; it goes through Localization.GetString before it is
        // shown.
        text.text = Localization.GetString(Utility.LoadString(_data[0], string.Empty));
    }

    protected override void OnOut()
    {
        scroll_rect.verticalNormalizedPosition = 1;
        scroll_rect.enabled = false;
        text.text = string.Empty;
    }

    protected override void OnIn()
    {        
        scroll_rect.verticalNormalizedPosition = 1;
        scroll_rect.enabled = false;

        StartCoroutine(DelayActive());
    }

    System.Collections.IEnumerator DelayActive()
    {
        // 適用scroll
        yield return null;
        scroll_rect.enabled = true;
    }
}
