using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 儲值面板 (GamePanelType.IAP): 開啟時顯示的頁面由SetPanelInfo的Type決定 (儲值 / VIP)
/// </summary>
public class IAP_Main : GamePanel
{
    public enum Type
    {
        IAP,
        Vip
    }

    /// <summary>
    /// 看板角色說話的時機
    /// </summary>
    public enum State
    {
        BuyVipSuccess
    }

    public GameObject iapPage_Obj;
    public GameObject vipPage_Obj;
    public Text talk_Text;

    private readonly Dictionary<State, string> TALK_KEY_DICT = new Dictionary<State, string>
    {
        { State.BuyVipSuccess, "015000053" },
    };

    private Type m_Type = Type.IAP;

    public override void SetInfo(params object[] _data)
    {
        m_Type = (Type)_data[0];
        ShowPage();
    }

    /// <summary>
    /// 儲值頁與VIP頁互換
    /// </summary>
    public void ChangePage()
    {
        m_Type = m_Type == Type.IAP ? Type.Vip : Type.IAP;
        ShowPage();
    }

    public void CharTalk(State state)
    {
        talk_Text.text = Localization.GetString(TALK_KEY_DICT[state]);
    }

    private void ShowPage()
    {
        iapPage_Obj.SetActive(m_Type == Type.IAP);
        vipPage_Obj.SetActive(m_Type == Type.Vip);
    }
}
