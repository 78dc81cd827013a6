/*
 * Redeem-code panel. It caches the text committed in the input field and, on a button press, sends
 * that text to GameAPI.Player_Redeem_Code or shows a toast when it is empty. A confirmation
 * message follows when the redemption succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class ExchangeCode : MonoBehaviour
{

    public GameObject change_btn;
    public Text msg_text;
    public InputField code_input;

    private string inputCode;

    /// <summary>
    /// Clearing both the field and the cached code means the panel starts blank each time it is
    /// shown again.
    /// </summary>
    private void OnDisable()
    {
        code_input.text = string.Empty;
        inputCode = string.Empty;
    }

    // Use this for initialization
    void Start()
    {
        msg_text.text = Localization.GetString("032000013");
        Utility.GetComponent<Text>(change_btn, "Text").text = Localization.GetString("016000064");
        EventListener.Get(change_btn).onClick = OnClickFunction;
        // inputCode changes only when editing ends, so the click handler reads the last committed
        // text, not keystrokes still in progress.
        code_input.onEndEdit.AddListener(delegate (string a) { UpdateInput(code_input); });
    }

    public void UpdateInput(InputField target)
    {
        inputCode = target.text;
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == change_btn)//兌換碼兌換
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            if (Utility.StringCheck(inputCode))
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Redeem_Code(inputCode, OnPlayer_Redeem_Code, true, null);
            }
            else
            {
                // Empty input never reaches the server; the toast is shown with a duration
                // argument of 1f.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("032000018"), 1f);
            }
        }
    }

    private void OnPlayer_Redeem_Code(bool isSuccess, int errorCode, object userData)
    {
        // Only success shows a message in this handler.
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("041000007"), MessageType.Confirm);
        }
    }
}
