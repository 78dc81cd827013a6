using UnityEngine;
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

    private Type m_Type = Type.IAP;

    public override void SetInfo(params object[] _data)
    {
        m_Type = (Type)_data[0];
    }
}
