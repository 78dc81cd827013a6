/*
 * Shows a power gain as a counter that rolls from the before value to the after value, then hides
 * itself and runs a callback. The values are stored first, through PresetPower or the int
 * overload. The bool overload then builds a DOTween sequence from them: one second of rolling, one
 * second of holding, then hide and callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 戰力提升顯示: 戰力由升級前滾動到升級後並顯示增加量, isTeamPower 時標題為隊伍總戰力, 播完隱藏
/// </summary>
public class PowerUpShow : MonoBehaviour
{
    public Text power_Text;
    public Text plus_Text;
    public GameObject teamTitle_Obj;
    public GameObject charTitle_Obj;

    private const float ROLL_TIME = 1.0f;
    private const float STAY_TIME = 1.0f;

    private int m_BeforePower;
    private int m_AfterPower;
    private Sequence m_Sequence;

    /// <summary>
    /// 先記下升級前後戰力, 之後再以 ShowPower(isTeamPower, action) 播放
    /// </summary>
    public void PresetPower(int before, int after)
    {
        m_BeforePower = before;
        m_AfterPower = after;
    }

    public void ShowPower(int before, int plusvalue, bool isTeamPower = false, UnityAction action = null)
    {
        PresetPower(before, before + plusvalue);
        ShowPower(isTeamPower, action);
    }

    public void ShowPower(bool isTeamPower, UnityAction action)
    {
        if (m_Sequence != null)
        {
            // Killing without completing drops the earlier sequence's hide and callback, so a new
            // show is not hidden halfway through and the old action does not run.
            m_Sequence.Kill();
        }

        int power = m_BeforePower;
        int plusvalue = m_AfterPower - m_BeforePower;
        teamTitle_Obj.SetActive(isTeamPower);
        charTitle_Obj.SetActive(!isTeamPower);
        power_Text.text = power.ToString();
        // Negative gains get their minus sign from ToString: 1200 to 1500 shows "+300", and 1500
        // to 1200 shows "-300".
        plus_Text.text = (plusvalue >= 0 ? "+" : "") + plusvalue.ToString();
        gameObject.SetActive(true);

        m_Sequence = DOTween.Sequence();
        m_Sequence.Append(DOTween.To(() => power, x =>
        {
            power = x;
            power_Text.text = power.ToString();
        }, m_AfterPower, ROLL_TIME))
        .AppendInterval(STAY_TIME)
        .AppendCallback(() =>
        {
            gameObject.SetActive(false);
            if (action != null)
            {
                action();
            }
        });
    }
}
