/*
 * Holds the battle state of the GameplayManager singleton: a Ready, Start, then Clear or End state
 * machine, the wave counter, player and arena energy, the saved speed, and counters for the event
 * boss and the tutorial. State and speed changes are pushed to the onState and onSpeed listeners.
 * TimeScale combines pause, slow motion and the saved speed. DeltaTime scales Unity's frame time
 * by TimeScale, so anything timed with it stops while paused. Stage data is looked up again on
 * each read, from MasterDataManager, using DataManager's current stage id.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

/// <summary>
/// 戰鬥的管理: 戰鬥狀態、波數、戰鬥速度 (暫停時為0, 戰鬥中的物件以TimeScale/DeltaTime計時),
/// 活動Boss受到的傷害, 戰鬥中教學的完成. 用到戰鬥角色(BasicAI)的部分在GameplayManager.Battle.cs
/// </summary>
public partial class GameplayManager : MonoBehaviourSingleton<GameplayManager>
{
    public delegate void SpeedDelegate(float speed);

    public delegate void StateDelegate(State state);

    /// <summary>
    /// 戰鬥的狀態: 準備中, 戰鬥中, 過關, 結束
    /// </summary>
    public enum State
    {
        Ready,
        Start,
        Clear,
        End
    }

    // 戰鬥速度變動時通知 (暫停時為0)
    public SpeedDelegate onSpeed;

    // 戰鬥狀態變動時通知
    public StateDelegate onState;

    // 能量(施放大招用)的上限
    private const float MAX_ENERGY = 10f;

    // 慢動作的時間(秒)與速度
    private const float SLOW_MO_TIME = 1f;
    /// <summary>
    /// Multiplies the saved speed: a speed of 1 becomes 0.2, and a speed of 2 becomes 0.4.
    /// </summary>
    private const float SLOW_MO_SCALE = 0.2f;

    // 戰鬥場景的物件
    [SerializeField] private RectTransform m_CameraRect;
    [SerializeField] private Transform m_EnemyTransform;
    [SerializeField] private Transform m_BackgroundTransform;
    [SerializeField] private GameObject m_Mask;

    /// <summary>
    /// StartGame moves this to Start; EndGame moves it to Clear or End.
    /// </summary>
    private State m_GameState = State.Ready;

    /// <summary>
    /// The saved battle speed. Pause and slow motion are applied on top of it only in TimeScale.
    /// </summary>
    private float m_TimeScale = 1f;

    private bool m_IsPause;

    private bool m_HasFinishedTutorial;

    /// <summary>
    /// Starts at 1; only NextWave increments it.
    /// </summary>
    private int m_Wave = 1;

    // 這一波的敵人已清除, 等待進入下一波
    private bool m_IsNextWave;

    private bool m_IsBossWave;

    private bool m_IsWin;

    private float m_Energy;

    // 競技場敵方的能量
    private float m_ArenaEnergy;

    private bool m_IsSlowMo;

    private float m_SlowMoTimer;

    private bool m_IsAuto;

    private bool m_ShouldChangePhase;

    private int m_TutorialCount;

    // 戰鬥經過的時間
    private float m_GameTimer;

    private string m_SupportStoryID;

    // 活動Boss受到的總傷害
    private ulong m_EventBossDamage;

    public State GameState
    {
        get { return m_GameState; }
    }

    /// <summary>
    /// 戰鬥速度 (暫停時為0)
    /// </summary>
    public float TimeScale
    {
        // Pause takes priority: a paused game returns 0 even during slow motion. Otherwise a saved
        // speed of 1 gives 0.2 in slow motion and 1 outside it.
        get { return m_IsPause ? 0f : (m_IsSlowMo ? m_TimeScale * SLOW_MO_SCALE : m_TimeScale); }
    }

    /// <summary>
    /// 這一幀經過的戰鬥時間
    /// </summary>
    public float DeltaTime
    {
        // For example, a 0.016 s frame during slow motion at speed 1 yields 0.0032 s of battle
        // time.
        get { return Time.deltaTime * TimeScale; }
    }

    public bool IsPause
    {
        get { return m_IsPause; }
    }

    /// <summary>
    /// 目前的波數 (從1開始)
    /// </summary>
    public int Wave
    {
        get { return m_Wave; }
    }

    /// <summary>
    /// 最後一波 (從1開始)
    /// </summary>
    public int MaxWave
    {
        get { return StageData.waves; }
    }

    public bool IsFinalWave
    {
        // Uses >=, so a stage whose waves value is 0 or 1 is on its final wave from the start.
        get { return m_Wave >= MaxWave; }
    }

    public bool IsBossWave
    {
        get { return m_IsBossWave; }
    }

    /// <summary>
    /// 過關(true)或失敗(false), 戰鬥結束後有效
    /// </summary>
    public bool IsWin
    {
        get { return m_IsWin; }
    }

    /// <summary>
    /// 進入的關卡ID
    /// </summary>
    public string StageID
    {
        get { return MonoBehaviourSingleton<DataManager>.Instance.CurrentStageID; }
    }

    /// <summary>
    /// 進入的關卡的資料 (stage_data)
    /// </summary>
    public MasterClass.Stage_Data StageData
    {
        // Each read repeats the dictionary lookup; a StageID missing from stage_data makes the
        // indexer throw KeyNotFoundException.
        get { return MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data)[StageID]; }
    }

    /// <summary>
    /// 進入的關卡類型的設定 (stage_type_data)
    /// </summary>
    public MasterClass.Stage_Type_Data StageTypeData
    {
        // The key is the stage's numeric type turned into a string, so stage_type_data must be
        // keyed by those numbers.
        get { return MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Type_Data>>(ENUM.MasterData.stage_type_data)[StageData.type.ToString()]; }
    }

    public float Energy
    {
        get { return m_Energy; }
    }

    public float ArenaEnergy
    {
        get { return m_ArenaEnergy; }
    }

    public bool IsSlowMo
    {
        get { return m_IsSlowMo; }
    }

    public bool IsAuto
    {
        get { return m_IsAuto; }
    }

    /// <summary>
    /// 活動Boss該進入下一階段
    /// </summary>
    public bool ShouldChangePhase
    {
        get { return m_ShouldChangePhase; }
    }

    /// <summary>
    /// 戰鬥中教學施放大招的次數
    /// </summary>
    public int TutorialCount
    {
        get { return m_TutorialCount; }
    }

    /// <summary>
    /// 戰鬥經過的時間(秒)
    /// </summary>
    public float GameTimer
    {
        get { return m_GameTimer; }
    }

    /// <summary>
    /// 關卡的支援角色教學劇情ID
    /// </summary>
    public string SupportStoryID
    {
        get { return m_SupportStoryID; }
    }

    /// <summary>
    /// 戰鬥中的教學 (支援角色的劇情) 已完成
    /// </summary>
    public bool HasFinishedTutorial
    {
        get { return m_HasFinishedTutorial; }
    }

    /// <summary>
    /// 暫停(true)或繼續(false)戰鬥
    /// </summary>
    public void Pause(bool isPause)
    {
        // Only the flag changes. Listeners then receive 0 on pause, or the current speed, slowed
        // if slow motion is running, on resume.
        m_IsPause = isPause;
        if (onSpeed != null)
        {
            onSpeed(TimeScale);
        }
    }

    /// <summary>
    /// 儲存的戰鬥速度 (不受暫停影響)
    /// </summary>
    public float GetSaveSpeed()
    {
        // Returns m_TimeScale without the pause or slow-motion adjustment.
        return m_TimeScale;
    }

    public RectTransform GetCameraRect()
    {
        return m_CameraRect;
    }

    public Transform GetEnemyTransform()
    {
        return m_EnemyTransform;
    }

    public Transform GetBackgroundTransform()
    {
        return m_BackgroundTransform;
    }

    /// <summary>
    /// 施放大招時的遮罩
    /// </summary>
    public void SetMask(bool isActive)
    {
        // When the scene has no mask assigned, the call does nothing.
        if (m_Mask != null)
        {
            m_Mask.SetActive(isActive);
        }
    }

    private void SetState(State state)
    {
        // The field is set before notifying, so listeners that read GameState see the new state.
        m_GameState = state;
        if (onState != null)
        {
            onState(state);
        }
    }

    /// <summary>
    /// 雙方進場完成, 戰鬥開始
    /// </summary>
    public void StartGame()
    {
        // 活動Boss: 開戰時進入第一階段
        m_ShouldChangePhase = (ENUM.StageType)StageData.type == ENUM.StageType.EventBoss;
        // True only for EventBoss stages, and it stays true until ResetShouldChangePhase is
        // called.
        SetState(State.Start);
    }

    /// <summary>
    /// 戰鬥結束: 過關(true)或失敗(false)
    /// </summary>
    public void EndGame(bool isWin)
    {
        // The first result wins. For example, a time-out arriving after Clear does not turn a win
        // into a loss.
        if (m_GameState == State.Clear || m_GameState == State.End)
        {
            return;
        }

        m_IsWin = isWin;
        // Clearing the flag keeps a pending wave from being counted once the battle has ended.
        m_IsNextWave = false;
        SetState(isWin ? State.Clear : State.End);
    }

    /// <summary>
    /// 進入下一波
    /// </summary>
    public void NextWave()
    {
        m_IsNextWave = false;
        // No MaxWave check is made here; SetNextWave keeps the counter from passing the final
        // wave.
        m_Wave++;
    }

    /// <summary>
    /// 這一波的敵人已清除, 最後一波之前下一波的敵人隨後進場
    /// </summary>
    public void SetNextWave()
    {
        // With MaxWave 3, clearing waves 1 and 2 sets the flag, while clearing wave 3 leaves it
        // false.
        if (!IsFinalWave)
        {
            m_IsNextWave = true;
        }
    }

    public void SetIsBossWave(bool isBossWave)
    {
        m_IsBossWave = isBossWave;
    }

    public void AddEnergy(float value)
    {
        // Clamped to between 0 and MAX_ENERGY: 9.5 + 1 gives 10, and a negative value can't push
        // energy below 0.
        m_Energy = Mathf.Clamp(m_Energy + value, 0f, MAX_ENERGY);
    }

    public void AddArenaEnergy(float value)
    {
        // Same clamp as AddEnergy, applied to the arena enemy's pool.
        m_ArenaEnergy = Mathf.Clamp(m_ArenaEnergy + value, 0f, MAX_ENERGY);
    }

    public void SetNotAuto()
    {
        m_IsAuto = false;
    }

    public void ResetShouldChangePhase()
    {
        m_ShouldChangePhase = false;
    }

    public void TutorialCastCount()
    {
        m_TutorialCount++;
    }

    /// <summary>
    /// 累計活動Boss受到的傷害
    /// </summary>
    public void SetEventBossDamage(ulong damage)
    {
        // The total accumulates across calls; in C#'s default unchecked context, an overflowing
        // sum wraps around.
        m_EventBossDamage += damage;
    }

    /// <summary>
    /// 活動Boss受到的總傷害
    /// </summary>
    public ulong EventBossDamage
    {
        get { return m_EventBossDamage; }
    }

    public void FinishTutorial()
    {
        m_HasFinishedTutorial = true;
    }
}
