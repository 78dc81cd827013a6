/*
 * Applies damage or healing to a living target and shows the amount as floating combat text above
 * it, skipping everything once gameplay is in the Clear or End state. Damage may first trigger the
 * gameplay slow-motion effect; heals show in a fixed green.
 */
using UnityEngine;
using ElneRo;

public class HPManager : MonoBehaviourSingleton<HPManager>
{
    /// <summary>
    /// A new offset on each read: x in 50–99 and y in 200–349, because the integer Random.Range
    /// excludes its maximum.
    /// </summary>
    private Vector3 m_RandomPos { get { return new Vector3(Random.Range(50, 100), Random.Range(200, 350), 0f); } }

    public void Damage(BasicAI targetAI, int damage, Color color, bool isCrit = false, bool isDot = false)
    {
        if (GameplayManager.Instance.GameState == GameplayManager.State.Clear || GameplayManager.Instance.GameState == GameplayManager.State.End) { return; }

        if (targetAI != null && !targetAI.IsDead)
        {
            // Checked before the damage is applied, so the test sees the target's health before
            // this hit.
            if (GameplayManager.Instance.SlowMoCheck(targetAI, damage)) { GameplayManager.Instance.SlowMo(targetAI); }

            targetAI.Damage(damage, isDot);
            int fontSize = isCrit ? 80 : 60;
            SCTManager.Instance.CombatText(targetAI.transform, damage.ToString("N0"), fontSize, m_RandomPos, color, targetAI.SortingOrder + 2);
        }
    }

    public void Heal(BasicAI targetAI, int heal)
    {
        // Zero or negative heals are ignored, so no empty "0" text is shown.
        if (GameplayManager.Instance.GameState == GameplayManager.State.Clear || heal <= 0 || GameplayManager.Instance.GameState == GameplayManager.State.End) { return; }

        if (targetAI != null && !targetAI.IsDead)
        {
            targetAI.Heal(heal);

            Color color = new Color32(187, 255, 42, 255);
            SCTManager.Instance.CombatText(targetAI.transform, heal.ToString("N0"), 60, m_RandomPos, color, targetAI.SortingOrder + 2);
        }
    }
}
