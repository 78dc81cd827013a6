/*
 * Prompts the player toward the VIP page of the IAP panel. SetInfo stores a camp value, and In
 * uses it to choose between two messages. Confirm hides the GuildWar building menu, opens the IAP
 * panel and closes this popup. The close button only closes the popup.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_FixVipConfirm : GamePanel
{
    public Text message1_Text;
    public Text message2_Text;
    public GameObject confirm_Btn;
    public Text confirm_Text;
    public GameObject close_Btn;

    private int m_Camp;
    private void Start()
    {
        EventListener.Get(confirm_Btn).onClick = OnClickFunction;
        EventListener.Get(close_Btn).onClick = OnClickFunction;

        message2_Text.text = Localization.GetString("024000391");
        confirm_Text.text = Localization.GetString("024000392");
    }

    /// <param name="_data"></param>
    public override void SetInfo(params object[] _data)
    {
        m_Camp = Utility.LoadInt(_data[0], 0);
    }

    public override void In()
    {
        // Camp 0 picks the first message, and any other value picks the second.
        message1_Text.text = m_Camp == 0 ? Localization.GetString("024000185") : Localization.GetString("024000218");

        base.In();
    }

    /// <param name="btn"></param>
    private void OnClickFunction(GameObject btn)
    {
        string se = (btn == close_Btn) ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);

        if (btn == confirm_Btn)
        {
            // Hides the building menu, then gives the IAP panel its Vip type before ShowPanel so
            // it opens on that page, and finally closes this popup.
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GuildWar_Main>(ENUM.GamePanelType.GuildWar, ENUM.PanelType.Main).ShowBuildingMenu(false);

            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.Vip);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);

            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.FixVipConfirm);
        }
        else if (btn == close_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.FixVipConfirm);
        }

    }
}
