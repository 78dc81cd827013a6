/*
 * Shows a confirmation popup for resetting a unit's exceed skills. SetInfo stores only the unit
 * id. Confirm sends the reset, and on success refetches the unit before refreshing
 * Popup_Relationship's exceed UI and closing. A failed reset leaves the popup open, and cancel
 * just closes it.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 界限突破技能重置確認 (Popup_Relationship): 確認後取回已投入的點數並刷新界限突破頁
/// </summary>
public class Popup_ExceedSkill_Reset : GamePanel
{
    public GameObject confirm_btn;
    public GameObject cancel_btn;
    public Text title_text;
    public Text message_text;

    string unit_id;

    private void Awake()
    {
        EventListener.Get(confirm_btn).onClick = OnClickFunction;
        EventListener.Get(cancel_btn).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
        unit_id = Utility.LoadString(_data[0]);
    }

    public override void In()
    {
        title_text.text = Localization.GetString("016000012");
        message_text.text = Localization.GetString("805020227");
        Utility.GetComponent<Text>(confirm_btn, "Text").text = Localization.GetString("016000005");
        Utility.GetComponent<Text>(cancel_btn, "Text").text = Localization.GetString("016000006");
        base.In();
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == cancel_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Close);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExceedSkill_Reset);
        }
        else if (clickedObj == confirm_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            GameAPI.Instance.Player_Unit_Exceed_Skill_Reset(Utility.LoadInt(unit_id), (isSuccess, errorCode, userData) =>
            {
                if (!isSuccess)
                    return;
                // The refresh and close run in this callback whatever the unit request returns.
                GameAPI.Instance.Player_Unit((isUnitSuccess, unitErrorCode, unitUserData) =>
                {
                    PanelManager.Instance.GetPopPanelScript<Popup_Relationship>(ENUM.PopPanelType.Relationship).RefreshExceedUI();
                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExceedSkill_Reset);
                });
            });
        }
    }
}
