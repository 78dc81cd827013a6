/*
 * Toast popup that closes itself after a delay. SetInfo takes the message and a duration in
 * seconds, and OnIn starts Showing, which waits that long and then asks PanelManager to close the
 * ToastMessage pop panel.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// Toast訊息提示視窗
/// CreateDate 2018/12/10
/// </summary>
public class Popup_ToastMessage : GamePanel 
{
    #region Field

    public Text message_Text;      // 訊息內容
    private float m_duration;                // 訊息顯示時間
     
    #endregion

    #region Public Function
    // 設定訊息面板資訊
    public override void SetInfo(params object[] data)
    {
        // Stops an earlier toast's pending Showing so that it cannot close this new message early.
        StopAllCoroutines();
        string content = Utility.LoadString(data[0], string.Empty);
        m_duration = Utility.LoadFloat(data[1], 0);
        message_Text.text = content;
    }
    #endregion

    #region Protected Function
    protected override void OnIn()
    {
        StartCoroutine(Showing());
    }
    #endregion

    #region Private Function
    private System.Collections.IEnumerator Showing()
    {
        yield return new WaitForSeconds(m_duration);
        Close();
    }

    // 關閉訊息面板
    private void Close()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ToastMessage);
    }
    #endregion
}
