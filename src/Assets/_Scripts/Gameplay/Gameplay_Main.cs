using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 戰鬥畫面: 掉落的金幣與寶箱飛往的位置, 金幣數, 最後一波Boss出現時的警告
/// </summary>
public class Gameplay_Main : GamePanel
{
    // 金幣與寶箱的圖示 (掉落物飛往的位置)
    [SerializeField] private Transform m_Coin;
    [SerializeField] private Transform m_Chest;
    [SerializeField] private Text m_MaxCoinText;

    // Boss出現時的警告
    [SerializeField] private GameObject m_Warning;
    [SerializeField] private Text m_WarningPowerText;

    public Vector3 CoinPosition { get { return m_Coin.position; } }

    public Vector3 ChestPosition { get { return m_Chest.position; } }

    /// <summary>
    /// 這場戰鬥可掉落的金幣總數
    /// </summary>
    public void SetMaxCoinCount(int count)
    {
        m_MaxCoinText.text = count.ToString("N0");
    }

    /// <summary>
    /// 顯示Boss出現的警告與Boss的戰力
    /// </summary>
    public void Warning(string id, int power)
    {
        m_WarningPowerText.text = power.ToString("N0");
        m_Warning.SetActive(true);
    }
}
