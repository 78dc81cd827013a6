/*
 * Runs the per-frame battle loop for GameplayManager. Each Update first counts down the last-hit
 * slow motion. Then, only while the state is Start, it advances the battle timer by the scaled
 * DeltaTime, ends the battle as a loss when the stage's time limit runs out, and brings in the
 * next wave once a wave is marked cleared. Casting and FinishCasting keep the list of casters that
 * IsCasting reads, so a wave change waits until every skill has finished. SlowMoCheck decides
 * whether a hit is the final blow of the final wave, and SlowMo then lowers TimeScale until its
 * timer runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

/// <summary>
/// 戰鬥的管理: 施放技能中的角色, 能量的消耗, 最後一擊的慢動作, 波數的推進 (與BasicAI一起編譯)
/// </summary>
public partial class GameplayManager
{
    // 施放技能中的角色
    private List<BasicAI> m_CastingList = new List<BasicAI>();

    // 下一波敵人進場的起始位置
    [SerializeField] private float m_EnemyStartingX;

    /// <summary>
    /// 有角色正在施放技能
    /// </summary>
    public bool IsCasting
    {
        // True while at least one caster has not yet called FinishCasting.
        get { return m_CastingList.Count > 0; }
    }

    private void Update()
    {
        if (m_IsSlowMo)
        {
            // Uses unscaled Time.deltaTime, so the slow motion lasts SLOW_MO_TIME real seconds
            // even though battle time runs at a fifth of the speed.
            m_SlowMoTimer -= Time.deltaTime;
            if (m_SlowMoTimer <= 0f)
            {
                m_IsSlowMo = false;
                // Listeners get the restored speed, because TimeScale no longer applies
                // SLOW_MO_SCALE once m_IsSlowMo is false.
                if (onSpeed != null)
                {
                    onSpeed(TimeScale);
                }
            }
        }

        // The slow-motion countdown above sits before this return, so it still finishes after the
        // state has left Start.
        if (m_GameState != State.Start)
        {
            return;
        }

        // Scaled time, so the timer stops while paused and runs at 0.2 speed during slow motion.
        m_GameTimer += DeltaTime;

        // 關卡時間用盡: 失敗
        if (StageData.time_limit > 0 && m_GameTimer >= StageData.time_limit)
        {
            // A time_limit of 0 or less disables this check; EndGame ignores any call after the
            // first result.
            EndGame(false);
            return;
        }

        // The flag comes from SetNextWave; NextWave clears it, so a wave advances once even if
        // casting or pause delays it for several frames.
        if (m_IsNextWave && !IsCasting && !m_IsPause)
        {
            NextWave();
            // After the wave number rises, AIManager's SortPartyPos coroutine places the enemy
            // party from m_EnemyStartingX.
            StartCoroutine(MonoBehaviourSingleton<AIManager>.Instance.SortPartyPos(ENUM.PlayerType.Enemy, m_EnemyStartingX));
        }
    }

    /// <summary>
    /// 角色開始施放技能
    /// </summary>
    public void Casting(BasicAI ai)
    {
        // Keeps one entry per caster, so a single FinishCasting call removes it.
        if (!m_CastingList.Contains(ai))
        {
            m_CastingList.Add(ai);
        }
        SetMask(true);
    }

    /// <summary>
    /// 角色的技能施放結束
    /// </summary>
    public void FinishCasting(BasicAI ai)
    {
        m_CastingList.Remove(ai);
    }

    /// <summary>
    /// 我方角色施放大招消耗能量
    /// </summary>
    public void UseEnergy(int value, BasicAI ai)
    {
        m_Energy = Mathf.Max(m_Energy - value, 0f);
    }

    /// <summary>
    /// 競技場敵方角色施放大招消耗能量
    /// </summary>
    public void UseArenaEnergy(int value, BasicAI ai)
    {
        m_ArenaEnergy = Mathf.Max(m_ArenaEnergy - value, 0f);
    }

    /// <summary>
    /// 這次傷害是最後一波最後一個敵人的最後一擊
    /// </summary>
    public bool SlowMoCheck(BasicAI targetAI, int damage)
    {
        // For example, HP 120.7 is truncated to 120 before the comparison, so 120 damage counts as
        // lethal and 119 does not.
        if (m_IsSlowMo || m_GameState != State.Start || targetAI.IsPlayer || !IsFinalWave || damage < (int)targetAI.HP)
        {
            return false;
        }

        // Any other enemy still alive means this hit is not the last one.
        foreach (BasicAI ai in MonoBehaviourSingleton<AIManager>.Instance.EnemyAI_List)
        {
            if (ai != targetAI && !ai.IsDead)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 最後一擊的慢動作
    /// </summary>
    public void SlowMo(BasicAI targetAI)
    {
        m_IsSlowMo = true;
        m_SlowMoTimer = SLOW_MO_TIME;
        if (onSpeed != null)
        {
            onSpeed(TimeScale);
        }
    }
}
