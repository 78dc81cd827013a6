/*
 * Drives one battle character drawn by a Spine SkeletonGraphic on its own world-space Canvas.
 * Awake finds or adds the skeleton and canvas, then a coroutine waits until LoadSpine marks the
 * skeleton ready before it subscribes to Spine animation events. Outside managers set stats
 * through the setters, hand in target arrays, and call the movement, attack and skill methods.
 * Results go back out through the public delegate fields. Timed work runs on DOTween sequences
 * collected in m_SequenceList so SetSpeed can rescale them together, and the cooldown ticks down
 * inside one of those sequences. The canvas sorting order follows the vertical anchored position
 * and is raised by 3000 while casting.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;
using CodeStage.AntiCheat.ObscuredTypes;
using Event = Spine.Event;


public class BasicAI : MonoBehaviour
{
	/// <summary>
	/// Signatures for the public hook fields below; every raise site in this class checks the hook
	/// for null first, so an unset hook is silently skipped.
	/// </summary>
	public delegate void EventDelegate(BasicAI ai, string eventName);
	public delegate void StateDelegate(BasicAI ai, State state);
	public delegate void AnimationDelegate(BasicAI ai, string animationName);
    public delegate void CDDelegate();
    public delegate void DeathDelegate(BasicAI ai);
    public delegate void SpeedDelegate(float speed);
    public delegate void HPDelegate(float hp, float maxHP);
    public delegate void StatusDelegate(string id, bool isRemoved);



    /// <summary>
    /// m_State changes only through ChangeState; Hurt can start only from Idle, and Stop and
    /// EventBossStop leave the character in None.
    /// </summary>
    public enum State
	{
		None,
		Idle,
		Walk,
		Attack,
		Skill_1,
        Skill_2,
        Hurt,
        Debuff,
	}


    #region====================設定====================
    /// <summary>
    /// Raised with the Spine event name once RegisterEvent has subscribed to the skeleton's
    /// animation state.
    /// </summary>
    public EventDelegate onEvent;
    public StateDelegate onStateChange;
    public AnimationDelegate onAnimationComplete;
    /// <summary>
    /// onCD fires on every cooldown tick in StartCD and once from SetMaxCD; onSetCD fires only from
    /// SetMaxCD.
    /// </summary>
    public CDDelegate onCD;
    public CDDelegate onSetCD;
    public DeathDelegate onDeath;
    public SpeedDelegate onSpeed;
    public HPDelegate onHP;
    public StatusDelegate onStatus;

    /// <summary>
    /// PlayAnimation compares these names with the text of the current track-0 entry, so they must
    /// match the animation names in the Spine data.
    /// </summary>
    private const string WALK_ANIMATION = "walk";
    private const string IDLE_ANIMATION = "idle";
    private const string ATTACK_ANIMATION = "attack";
    private const string SKILL_1_ANIMATION = "skill_1";
    private const string SKILL_2_ANIMATION = "skill_2";
    private const string HURT_ANIMATION = "hurt";

    // Parameters
    private const float WALKPEED = 300f;

    private SkeletonGraphic m_Skeleton;
	private RectTransform m_SelfRect;
	private Canvas m_SelfCanvas;
    private State m_State;
    /// <summary>
    /// Set by LoadSpine once the skeleton is initialized; RegisterEvent waits on this flag before
    /// touching AnimationState.
    /// </summary>
    private bool m_IsSpawnReady = false;
    private bool m_IsReady = false;
    private bool m_IsPlayer = false;
    private bool m_IsDead = false;
    private bool m_IsSearching = false;
    private bool m_IsCasting = false;
    private bool m_IsRepel = false;
    /// <summary>
    /// Cleared when the hurt animation starts and set again by a 5-second sequence, so hurt
    /// reactions play at most once per window.
    /// </summary>
    private bool m_CanHurt = true;
    private float m_OffsetX = 0f;
    private Vector2 m_OffsetY = Vector2.zero;
    /// <summary>
    /// Obscured ints hold their values in memory in masked form and convert implicitly to and from
    /// int, hence the many (int) casts below.
    /// </summary>
    private ObscuredInt m_Order;
    /// <summary>
    /// Holds the base sorting order while not casting and the base plus 3000 while casting; see
    /// SetIsCasting.
    /// </summary>
    private ObscuredInt m_SortingOrder;
    private ObscuredInt m_LV;
    private ObscuredInt m_StarLV;
    private ObscuredInt m_QualityLV;            // 強化
    private ObscuredInt m_FavoriteLV;           // 好感度
    private ObscuredInt m_HP;
    private ObscuredInt m_MaxHP;
    private ObscuredInt m_Cost;
    private string m_ID;
    /// <summary>
    /// Attack timer created by StartAttack; Skill2 and CheckTargetDistance kill it to cancel a
    /// pending CheckStatus.
    /// </summary>
    private Sequence m_Sequence;
    /// <summary>
    /// Cooldown countdown sequence; it is recreated by StartCD and killed when m_CD reaches zero,
    /// when the game ends, or on death.
    /// </summary>
    private Sequence m_CDSequence;
    private Color m_Color;
    private string m_SkillID;
    private int m_LastAtk;
    /// <summary>
    /// m_CD counts down from m_MaxCD to 0 inside the m_CDSequence update callback.
    /// </summary>
    private float m_CD;
    private float m_MaxCD;
    /// <summary>
    /// m_TimeScale is the current speed, including 0 while paused; m_OldTimeScale keeps the last
    /// nonzero speed so Pause can restore it.
    /// </summary>
    private float m_TimeScale;
    private float m_OldTimeScale;
    private int[] m_SkillLevel;
    private int[][] m_EquipInfo;
    private Dictionary<string, int> m_ExceedSkillLevel = new Dictionary<string, int>();
    /// <summary>
    /// Targets already struck by the current skill cast, filled by CanCastEffectOnTarget and
    /// emptied by ClearSkillAIList.
    /// </summary>
    private List<BasicAI> m_SkillAIList = new List<BasicAI>();
    private bool m_IsSkill_2 = false;
    /// <summary>
    /// Only read back through IsLocked; nothing in this class blocks movement on it.
    /// </summary>
    private bool m_Lock = false;
    private bool m_IsArena = false;
    private bool m_IsEventBoss = false;
    private bool m_IsStopPhase = false;
    private string m_StoryID;
    /// <summary>
    /// Sequences whose timeScale SetSpeed overwrites; tweens not added here, such as those in
    /// PowerUp and CheckDeath, keep running at their own speed.
    /// </summary>
    private List<Sequence> m_SequenceList = new List<Sequence>();

    // Adjustment
    private Dictionary<string, float> m_Adjustment = new Dictionary<string, float>();

    // Other
    private Dictionary<string, float> m_Other = new Dictionary<string, float>();
    /// <summary>
    /// Looping power-up particle effect created by CastPowerupEffect and removed by
    /// DestroyPowerUpEffect.
    /// </summary>
    private Effect m_Effect;
    #endregion

    #region====================Properties====================
    // Self_Rect
    public RectTransform Self_Rect { get { return m_SelfRect; } }

    // IsSpawnReady
    public bool IsSpawnReady { get { return m_IsSpawnReady; } }

    // IsReady
    public bool IsReady { get { return m_IsReady; } }

    // IsPlayer
    public bool IsPlayer { get { return m_IsPlayer; } }

    // IsEventBoss
    public bool IsEventBoss { get { return m_IsEventBoss; } }

    // IsStopPhase
    public bool IsStopPhase { get { return m_IsStopPhase; } }

    // IsDead
    public bool IsDead { get { return m_IsDead; } }

    // IsSearching
    public bool IsSearching { get { return m_IsSearching; } }

    // IsCasting
    public bool IsCasting { get { return m_IsCasting; } }

    // IsSkill_2
    public bool IsSkill_2 { get { return m_IsSkill_2; } }

    // IsRepel
    public bool IsRepel { get { return m_IsRepel; } }

    // OffsetX
    public float OffsetX { get { return m_OffsetX; } }

    // OffsetY
    public Vector2 OffsetY { get { return m_OffsetY; } }

    // Order
    public int Order { get { return m_Order; } }

    // SortingOrder
    public int SortingOrder { get { return m_SortingOrder; } }

    // LV
    public ObscuredInt LV { get { return m_LV; } }

    // StarLV
    public ObscuredInt StarLV { get { return m_StarLV; } }

    // QualityLV
    public ObscuredInt QualityLV { get { return m_QualityLV; } }

    // FavoriteLV
    public ObscuredInt FavoriteLV { get { return m_FavoriteLV; } }

    // HP
    public ObscuredInt HP { get { return m_HP; } }

    // MaxHP
    public ObscuredInt MaxHP { get { return m_MaxHP; } }

    // HPPct
    public float HPPct { get { return (int)m_HP / (float)(int)m_MaxHP; } }

    // Cost
    public ObscuredInt Cost { get { return m_Cost; } }

    // ID
    public string ID { get { return m_ID; } }

    // Position
    public Vector2 Position { get { return m_SelfRect.anchoredPosition; } }

    // CurrentState
    public State CurrentState { get { return m_State; } }

    // TargetAIs
    private BasicAI[] m_TargetAIs;
    /// <summary>
    /// Callers in this class read only index 0 as the primary target; null means there is no
    /// target, and Repel, SetIsSearching and CheckTargetDistance reset it to null.
    /// </summary>
    public BasicAI[] TargetAIs { get { return m_TargetAIs; } }

    // CurrentTargetAIs
    private BasicAI[] m_CurrentTargetAIs;
    /// <summary>
    /// Kept separately from m_TargetAIs and only stored and returned here.
    /// </summary>
    public BasicAI[] CurrentTargetAIs { get { return m_CurrentTargetAIs; } }

    // LastAttackerAI
    private BasicAI m_LastAttackerAI;
    /// <summary>
    /// Only stored and returned here; damage code elsewhere fills it.
    /// </summary>
    public BasicAI LastAttackerAI { get { return m_LastAttackerAI; } }

    // SpineColor
    public Color SpineColor { get { return m_Skeleton.color; } }

    // SpineAlpha
    public float SpineAlpha { get { return m_Skeleton.color.a; } }

    // SkillID
    public string SkillID { get { return m_SkillID; } }

    // LastAtk
    public ObscuredInt LastAtk { get { return m_LastAtk; } }

    // CD
    public float CD { get { return m_CD; } }

    // MaxCD
    public float MaxCD { get { return m_MaxCD; } }

    // DeltaTime
    public float DeltaTime { get { return m_TimeScale * Time.deltaTime; } }

    // TimeScale
    public float TimeScale { get { return m_TimeScale; } }

    // SkillLevel
    public int[] SkillLevel { get { return m_SkillLevel; } }

    // EquipInfo
    public int[][] EquipInfo { get { return m_EquipInfo; } }

    // ExceedSkillLevel
    public Dictionary<string, int> ExceedSkillLevel { get { return m_ExceedSkillLevel; } }

    // SkillAIList
    public List<BasicAI> SkillAIList { get { return m_SkillAIList; } }

    // Adjustment
    public Dictionary<string, float> Adjustment { get { return m_Adjustment; } }

    // Other
    public Dictionary<string, float> Other { get { return m_Other; } }

    // Skeleton
    public SkeletonGraphic Skeleton { get { return m_Skeleton; } }

    // Type
    private int m_Type;
    public int Type { get { return m_Type; } }

    // IsLocked
    public bool IsLocked { get { return m_Lock; } }
    #endregion

    #region====================LifeCycle====================
    /// <summary>
    /// 繼承抽換
    /// 時機 : Awake
    /// </summary>
    protected virtual void OnAwake() { }

    /// <summary>
    /// Runs after Awake, so hurt reactions are enabled when the first frame starts.
    /// </summary>
    void Start()
    {
        m_CanHurt = true;
    }
    #endregion

    #region====================Public Functions====================
    /// <summary>
    /// Returns the BasicAI already on the object, or adds one, so repeated calls never stack
    /// components.
    /// </summary>
    public static BasicAI Add(GameObject go)
    {
		BasicAI c = go.GetComponent<BasicAI>();
		if (c == null)
		{
			c = go.AddComponent<BasicAI>();
		}
		return c;
	}

    /// <summary>
    /// 清除SpineState事件
    /// </summary>
    public void ResetDelegate()
    {
        // Every hook except onAnimationComplete is dropped; the Spine event subscriptions made in
        // RegisterEvent stay in place.
        onEvent = null;
        onStateChange = null;
        onCD = null;
        onSetCD = null;
        onDeath = null;
        onSpeed = null;
        onHP = null;
        onStatus = null;

        // Only the skeleton's own speed is reset; m_TimeScale and the sequences keep their values
        // until the next SetSpeed.
        m_Skeleton.timeScale = 1f;
        PlayAnimation(0, IDLE_ANIMATION, false);
    }

    /// <summary>
    /// 設置角色無法移動
    /// </summary>
    public void SetLock(bool isLocked)
    {
        m_Lock = isLocked;
    }

    /// <summary>
    /// 停止戰鬥
    /// </summary>
    public void Stop()
    {
        // Only player or arena characters get the casting teardown: the cast is released through
        // GameplayManager, the skill-2 flag is cleared, and SetIsCasting(false) starts the
        // cooldown and lowers the sorting order.
        if (m_IsPlayer || m_IsArena)
        {
            if (m_IsCasting)
            {
                GameplayManager.Instance.FinishCasting(this);
                SetSkill_2();
                SetIsCasting(false);
            }
        }

        // Idle plays the idle loop and reports Idle; the state is then overwritten with None, so
        // onStateChange listeners receive two calls in a row.
        Idle();
        ChangeState(State.None);
    }

    /// <summary>
    /// 是否為競技場角色
    /// </summary>
    public void SetIsArena(bool isArena)
    {
        m_IsArena = isArena;
    }

    /// <summary>
    /// 設置目標
    /// </summary>
    public void SetTargetAI(BasicAI[] ai)
    {
        m_TargetAIs = ai;
    }

    /// <summary>
    /// 設置目標
    /// </summary>
    public void SetCurrentTargetAI(BasicAI[] ai)
    {
        m_CurrentTargetAIs = ai;
    }

    /// <summary>
    /// 設置最後攻擊者
    /// </summary>
    public void SetLastAttackerAI(BasicAI ai)
    {
        m_LastAttackerAI = ai;
    }

    /// <summary>
    /// 設置顏色
    /// </summary>
    public void SetColor(Color color)
    {
        m_Skeleton.color = color;
    }

    /// <summary>
    /// 設置已下場
    /// </summary>
    public void SetIsSpanwReady()
    {
        m_IsSpawnReady = true;
    }

    /// <summary>
    /// 設置Alpha
    /// </summary>
    public void SetAlpha(float value)
    {
        Color color = m_Skeleton.color;
        color.a = value;

        m_Skeleton.color = color;
    }

    /// <summary>
    /// 設置層級
    /// </summary>
    public void SetSortingOrder()
    {
        // Depth follows the vertical position, for example y = -123.6 rounds to -124, giving order
        // 124; an event boss is fixed at 0.
        if (!IsCasting)
        {
            int x = m_IsEventBoss ? 0 : Mathf.RoundToInt(m_SelfRect.anchoredPosition.y);
            m_SelfCanvas.sortingOrder = Mathf.Abs(x);
            m_SortingOrder = m_SelfCanvas.sortingOrder;
        }
        else
        {
            // While casting, the canvas gets the stored order plus 3000 and m_SortingOrder is left
            // unchanged.
            m_SelfCanvas.sortingOrder = (int)m_SortingOrder + 3000;
        }
    }

    /// <summary>
    /// 設置層級
    /// </summary>
    public void SetSortingOrder(int order)
    {
        // Only stores the value; the canvas keeps its current order until SetSortingOrder() or
        // SetIsCasting applies one.
        m_SortingOrder = order;
    }

    /// <summary>
    /// 設置戰場位置
    /// </summary>
    public void SetOrder(int order)
    {
        m_Order = order;
    }

    /// <summary>
    /// 設置偏移X
    /// </summary>
    public void SetOffsetX(float offsetX)
    {
        m_OffsetX = offsetX;
    }

    /// <summary>
    /// 設置偏移Y
    /// </summary>
    public void SetOffsetY(Vector2 offsetY)
    {
        m_OffsetY = offsetY;
    }

    /// <summary>
    /// 設置是否為玩家
    /// </summary>
    public void SetIsPlayer(bool isPlayer)
    {
        m_IsPlayer = isPlayer;
    }

    /// <summary>
    /// 是否為EventBoss
    /// </summary>
    public void SetIsEventBoss(bool isEventBoss)
    {
        m_IsEventBoss = isEventBoss;
    }

    /// <summary>
    /// BOSS是否在準備階段
    /// </summary>
    public void SetIsStopPhase(bool isStopPhase)
    {
        m_IsStopPhase = isStopPhase;
    }

    /// <summary>
    /// 設置是否為搜索狀態
    /// </summary>
    public void SetIsSearching(bool isSearching)
    {
        // Entering search mode drops the current targets, so a new target array must be handed in
        // before MoveToward will walk again.
        m_IsSearching = isSearching;
        if (m_IsSearching)
        {
            m_TargetAIs = null;
        }
    }

    /// <summary>
    /// 設置ID
    /// </summary>
    public void SetID(string id)
    {
        m_ID = id;
    }

    /// <summary>
    /// 設置資訊
    /// </summary>
    public void SetAdjustment(Dictionary<string, float> adjustment)
    {
        // Stores the caller's dictionary instance, not a copy, so later edits by either side are
        // shared.
        m_Adjustment = adjustment;
    }

    /// <summary>
    /// 設置超解等級
    /// </summary>
    public void SetExceedSkillLevel(Dictionary<string, int> exceedSkillLevel)
    {
        m_ExceedSkillLevel = exceedSkillLevel;
    }

    /// <summary>
    /// 設置技能等級
    /// </summary>
    public void SetSkillLevel(int[] skillLevel)
    {
        m_SkillLevel = skillLevel;
    }


    /// <summary>
    /// 設置裝備等級
    /// </summary>
    public void SetEquipInfo(int[][] equipInfo)
    {
        m_EquipInfo = equipInfo;
    }

    /// <summary>
    /// 設置所需COST
    /// </summary>
    public void SetCost(int value)
    {
        m_Cost = value;
    }

    /// <summary>
    /// 設置血量
    /// </summary>
    public void SetHP(int hp)
    {
        m_HP = hp;
    }

    /// <summary>
    /// 設置最大血量
    /// </summary>
    public void SetMaxHP(int hp)
    {
        // When the maximum grows, HP keeps its percentage; for example, HP 50 of 100 raised to 200
        // gives 0.5 × 200 = 100. On the first call, while m_MaxHP is still 0, no scaling happens.
        if (m_MaxHP > 0 && hp > m_MaxHP)
        {
            float pct = (int)m_HP / (float)(int)m_MaxHP;
            m_HP = Mathf.RoundToInt(hp * pct);
        }

        m_MaxHP = hp;
        // A lowered maximum does not rescale HP, it only clamps it; for example, HP 80 with a new
        // max of 60 becomes 60.
        m_HP = Mathf.Clamp((int)m_HP, 0, m_MaxHP);
    }

    /// <summary>
    /// 設置類型(近戰/遠集)
    /// </summary>
    public void SetType(int type)
    {
        m_Type = type;
    }

    /// <summary>
    /// 設置等級
    /// </summary>
    public void SetLevel(int lv)
    {
        m_LV = lv;
    }

    /// <summary>
    /// 設置星等
    /// </summary>
    public void SetStarLevel(int lv)
    {
        m_StarLV = lv;
    }

    /// <summary>
    /// 設置強化
    /// </summary>
    public void SetQualityLevel(int lv)
    {
        m_QualityLV = lv;
    }

    /// <summary>
    /// 設置好感度
    /// </summary>
    public void SetFavoriteLevel(int lv)
    {
        m_FavoriteLV = lv;
    }

    /// <summary>
    /// 設置技能
    /// </summary>
    public void SetSkillID(string id)
    {
        m_SkillID = id;
    }

    /// <summary>
    /// 設置LastAtk
    /// </summary>
    public void SetLastAtk(int value)
    {
        m_LastAtk = value;
    }

    /// <summary>
    /// 設置MaxCD
    /// </summary>
    /// <param name="cd">Cd.</param>
    public void SetMaxCD(float cd)
    {
        // Refills the current cooldown to the new maximum, fires onSetCD, then onCD so displays
        // redraw from full; it does not start the countdown.
        m_CD = cd;
        m_MaxCD = cd;

        if (onSetCD != null)
        {
            onSetCD();
        }

        if (onCD != null)
        {
            onCD();
        }
    }

    /// <summary>
    /// 設定其他資料
    /// </summary>
    public void SetOther(Dictionary<string, float> other)
    {
        m_Other = other;
    }

    /// <summary>
    /// 設置施放技能
    /// </summary>
    public void SetIsCasting(bool isCasting)
    {
        // Dead or inactive characters ignore the call, so their flags, cooldown and sorting order
        // stay as they were.
        if (IsDead || !gameObject.activeSelf)
        {
            return;
        }

        m_IsCasting = isCasting;
        if (!isCasting)
        {
            StartCD();
        }
        else
        {
            // 準備時間無倒數CD狀態
            SetMaxCD(SkillManager.Instance.GetSkill2CD(this));
        }

        // Each true must be matched by a false; for example, base 124 becomes 3124 when casting
        // starts and 124 again when it ends.
        m_SortingOrder = m_IsCasting ? 3000 + (int)m_SortingOrder : (int)m_SortingOrder - 3000;
        // The canvas order is applied at end of frame through Delay rather than immediately.
        StartCoroutine(Delay(m_SortingOrder));
    }

    /// <summary>
    /// 是否可施放法術在目標身上
    /// </summary>
    public bool CanCastEffectOnTarget(BasicAI targetAI)
    {
        // The first call for a target records it and returns true; later calls return false until
        // ClearSkillAIList, so one cast affects each target once.
        if (m_SkillAIList.Contains(targetAI))
        {
            return false;
        }

        m_SkillAIList.Add(targetAI);
        return true;
    }

    /// <summary>
    /// 清空技能施放對象
    /// </summary>
    public void ClearSkillAIList()
    {
        m_SkillAIList.Clear();
    }

    /// <summary>
    /// Delay
    /// </summary>
    private IEnumerator Delay(int order)
    {
        // Waiting for end of frame makes this assignment land after everything else that ran in
        // the same frame.
        yield return new WaitForEndOfFrame();
        m_SelfCanvas.sortingOrder = order; 
    }

    /// <summary>
    /// 跟速度有關的方法
    /// </summary>
    public void OnSpeed(float speed)
    {
        SetSpeed(speed);
    }

    /// <summary>
    /// 設置速度
    /// </summary>
    public void SetSpeed(float speed)
    {
        // Speed 0 pauses this character; only nonzero speeds are remembered for Pause to restore.
        m_TimeScale = speed;
        if (m_TimeScale != 0f)
        {
            m_OldTimeScale = m_TimeScale;
        }

        for (int i = 0; i < m_SequenceList.Count; i++)
        {
            if (m_SequenceList[i] != null)
            {
                m_SequenceList[i].timeScale = speed;
            }
        }

        // Restarts the countdown when time remains but the cooldown sequence exists and is not
        // playing; StartCD then kills it and builds a new one.
        if (m_CD > 0f && m_CDSequence != null && !m_CDSequence.IsPlaying() && !m_IsDead)
        {
            StartCD();
        }

        // Spine playback speed follows the same value, so 0 freezes the animation too.
        m_Skeleton.timeScale = speed;

        if (onSpeed != null)
        {
            onSpeed(speed);
        }
    }

    /// <summary>
    /// 設置是否為超解階段，超解後才可使用超解技能
    /// </summary>
    public void SetSkill_2()
    {
        m_IsSkill_2 = false;
    }

    /// <summary>
    /// 暫停/開始
    /// </summary>
    public void Pause(bool isPause)
    {
        // Unpausing restores m_OldTimeScale only while casting or in a stop phase; in every other
        // case the speed is set to 0 here and another SetSpeed call must raise it.
        SetSpeed(isPause ? 0f : (m_IsCasting || m_IsStopPhase ? m_OldTimeScale : 0f));
    }

    /// <summary>
    /// 啟動CD
    /// </summary>
    public void StartCD()
    {
        // A running countdown is not restarted; only its speed is resynced to the global time
        // scale.
        if(m_CDSequence != null && m_CDSequence.IsPlaying())
        {
            m_CDSequence.timeScale = GameplayManager.Instance.TimeScale;
            return;
        }

        if (m_CDSequence != null)
        {
            m_CDSequence.Kill();
        }

        m_CDSequence = DOTween.Sequence();
        m_SequenceList.Add(m_CDSequence);

        // The interval only bounds the sequence's lifetime; the countdown really ends when m_CD
        // reaches 0 in OnUpdate. For example, m_MaxCD 10 gives an 11-second interval.
        m_CDSequence.AppendInterval(m_MaxCD + 1f)
            .OnUpdate(() => {
                m_CDSequence.timeScale = GameplayManager.Instance.TimeScale;
                // The global time scale is reapplied on every update, so this sequence ignores the
                // per-character speed SetSpeed gives it.
                if (GameplayManager.Instance.GameState == GameplayManager.State.End)
                {
                    m_CDSequence.Kill();
                    return;
                }

                // The decrement uses GameplayManager's delta time rather than this character's
                // DeltaTime.
                m_CD -= GameplayManager.Instance.DeltaTime;
                if (onCD != null)
                {
                    onCD();
                }

                if (m_CD <= 0f)
                {
                    m_CD = 0f;
                    // The finished sequence leaves m_SequenceList so SetSpeed stops touching it,
                    // and it is then killed.
                    if (m_SequenceList.Contains(m_CDSequence))
                    {
                        m_SequenceList.Remove(m_CDSequence);
                    }
                    m_CDSequence.Kill();
                }
            });
    }

    /// <summary>
    /// 取得骨骼
    /// </summary>
    public Bone GetBone(string name)
    {
        // Looks a bone up by name in the live skeleton, so LoadSpine must have initialized it
        // first.
        return m_Skeleton.Skeleton.FindBone(name);
    }
    
    /// <summary>
    /// 讀取動畫
    /// </summary>
    public void LoadSpine(string id, UnityAction action = null)
    {
        // A cached skeleton asset is applied at once; otherwise it is loaded from an asset bundle
        // and added to the cache. Both paths then flip enemies horizontally, reinitialize, show
        // the skeleton and run the callback. SetIsPlayer must be called before this so the flip is
        // right.
        if (AIManager.Instance.HasAsset(id))
        {
            m_Skeleton.skeletonDataAsset = AIManager.Instance.GetAsset(id);
            m_Skeleton.initialFlipX = !m_IsPlayer;
            m_Skeleton.Initialize(true);

            // Setting this releases RegisterEvent, which then subscribes to the new
            // AnimationState.
            m_IsReady = true;
            SetAlpha(1f);

            if (action != null)
            {
                action();
            }
        }
        else
        {
            AssetBundleManager.Instance.LoadCharacterSpine(id, m_Skeleton, () => {
                // The asset loaded into this skeleton is cached so later characters with the same
                // id take the immediate path.
                AIManager.Instance.AddAsset(id, m_Skeleton.skeletonDataAsset);
                m_Skeleton.initialFlipX = !m_IsPlayer;
                m_Skeleton.Initialize(true);

                m_IsReady = true;
                SetAlpha(1f);

                if (action != null)
                {
                    action();
                }
            });
        }
    }

    /// <summary>
    /// 往前走
    /// </summary>
    public void MoveForward()
    {
        Walk();
        Vector2 pos = m_SelfRect.anchoredPosition;
        // Always moves toward +x; the distant goal point only sets direction, and each step is at
        // most 300 × DeltaTime, for example 300 × 0.016 = 4.8 units at speed 1.
        m_SelfRect.anchoredPosition = Vector2.MoveTowards(m_SelfRect.anchoredPosition, new Vector2(pos.x + 500f, pos.y), WALKPEED * DeltaTime);
    }

    /// <summary>
    /// 往前走
    /// </summary>
    public void MoveToward(Vector2 targetPos, float speed = -99f)
    {
        // 判斷目標是否存在
        if (m_TargetAIs != null)
        {
            // Assumes a non-null target array has at least one entry; a dead or inactive target is
            // dropped here only while being pushed back.
            if (m_TargetAIs[0].IsDead || !m_TargetAIs[0].gameObject.activeSelf)
            {
                if (m_IsRepel)
                {
                    m_TargetAIs = null;
                    ChangeState(State.Idle);
                    return;
                }
            }
        }

        if (m_TargetAIs == null)
        {
            ChangeState(State.Idle);
            return;
        }

        // 速度
        float _Speed = speed == -99f ? WALKPEED : speed;

        // 判斷目標是否已在攻擊範圍內
        int scale = m_IsPlayer ? -1 : 1;
        targetPos.x += (scale * Range());

        if (!m_IsEventBoss)
        {
            // Keeps the character on its own row height unless it is an event boss.
            targetPos.y = m_OffsetY.y;
        }

        // Positions are compared in tenths of a unit; for example, 123.456 becomes 1234, so
        // sub-0.1 drift does not flip the in-range test.
        int selfX = Mathf.FloorToInt(m_SelfRect.anchoredPosition.x * 10f);
        int targetX = Mathf.FloorToInt(targetPos.x * 10f);

        if (m_IsPlayer && selfX >= targetX)
        {
            SetIsSearching(false);
            Idle();
        }
        else if (!m_IsPlayer && selfX <= targetX)
        {
            SetIsSearching(false);
            Idle();
        }
        else if (!m_IsRepel)
        {
            Walk();
            // Aims 5 units past the stop point so the step reaches or crosses it and the next
            // call's range test switches to Idle.
            float tempX = m_IsPlayer ? targetPos.x + 5f : targetPos.x - 5f;
            m_SelfRect.anchoredPosition = Vector2.MoveTowards(m_SelfRect.anchoredPosition, new Vector2(tempX, targetPos.y), _Speed * DeltaTime);
        }
    }

    /// <summary>
    /// 檢查目標距離
    /// </summary>
    public void CheckTargetDistance(bool isForce = false)
    {
        // Runs only when there is a living first target that is not searching and this character
        // is neither searching nor being pushed back.
        if (!m_IsSearching && m_TargetAIs != null && m_TargetAIs.Length > 0 && !m_TargetAIs[0].IsDead && !m_IsRepel && !m_TargetAIs[0].IsSearching)
        {
            // An event boss that is not in its stop phase keeps its attacker's target even when it
            // drifts out of range.
            if (m_TargetAIs[0].IsEventBoss && !m_TargetAIs[0].IsStopPhase)
            {
                return;
            }

            // 判斷目標是否已在攻擊範圍內
            Vector2 targetPos = m_TargetAIs[0].Position;
            int scale = m_IsPlayer ? -1 : 1;
            targetPos.x += (scale * Range());

            int selfX = Mathf.FloorToInt(m_SelfRect.anchoredPosition.x * 10f);
            int targetX = Mathf.FloorToInt(targetPos.x * 10f);

            // The attacker is now short of its stop point, meaning out of range, so the target is
            // dropped and the pending attack timer is cancelled.
            if (m_IsPlayer && selfX < targetX)
            {
                m_TargetAIs = null;
                ChangeState(State.Idle);
                m_Sequence.Kill();
            }
            else if (!m_IsPlayer && selfX > targetX)
            {
                m_TargetAIs = null;
                ChangeState(State.Idle);
                m_Sequence.Kill();
            }

            // A forced check clears the target whenever this character is idle, whatever the
            // distance.
            if (isForce && m_State == State.Idle)
            {
                m_TargetAIs = null;
                ChangeState(State.Idle);
                m_Sequence.Kill();
            }

            // A target cleared above, or a first target that died, also resets to Idle and cancels
            // the attack timer.
            if (m_TargetAIs == null || (m_TargetAIs.Length > 0 && m_TargetAIs[0].IsDead))
            {
                m_TargetAIs = null;
                ChangeState(State.Idle);
                m_Sequence.Kill();
            }
        }
    }

    /// <summary>
    /// Idle
    /// </summary>
    public void Idle()
    {
        // PlayAnimation skips the call when idle is already playing, so this can run every frame
        // without restarting the loop.
        PlayAnimation(0, IDLE_ANIMATION, true);
        ChangeState(State.Idle);
    }

    /// <summary>
    /// Walk
    /// </summary>
    public void Walk()
    {
        PlayAnimation(0, WALK_ANIMATION, true);
        ChangeState(State.Walk);
    }

    /// <summary>
    /// 角色死亡
    /// </summary>
    public void Death()
    {
        // 目前取消死亡動畫，直接停用
        gameObject.SetActive(false);

        // Enemies also clear their skeleton after being hidden; player characters keep their
        // skeleton data.
        if (!m_IsPlayer && m_Skeleton.skeletonDataAsset != null)
        {
            m_Skeleton.Clear();
        }
    }

    /// <summary>
    /// Power Up
    /// </summary>
    public void PowerUp(int phase, string effectID, string[] loopEffects)
    {
        // Enters the stop phase and plays power_up; pos feeds only the particle effect, 250 above
        // the current local position, while the transform itself is tweened from wherever it is.
        m_IsStopPhase = true;
        PlayAnimation(0, "power_up", false);

        // 移動回起始位置
        Vector3 pos = transform.localPosition;
        pos.y = 250f;
        SetSortingOrder();
        AudioManager.Instance.PlayEffect("power_up_sound");
        EffectManager.Instance.CastParticleEffectWithPos(effectID, this, pos);

        // 移動至原位
        Sequence sequence0 = DOTween.Sequence();
        // These sequences are not in m_SequenceList, so SetSpeed and Pause do not slow them.
        sequence0.Append(transform.DOLocalMoveY(0f, 1.2f))
                 .AppendCallback(() =>
                 {
                     // Phase 2 hands over to AIManager.ChangeEventBoss and skips the effect, idle
                     // and drop steps below.
                     if (phase == 2)
                     {
                         AIManager.Instance.ChangeEventBoss(loopEffects);
                         return;
                     }

                     CastPowerupEffect(phase, loopEffects);
                     Idle();

                     Sequence sequence2 = DOTween.Sequence();
                     sequence2.Append(this.transform.DOLocalMoveY(-150f, 0.5f))
                              .AppendCallback(() =>
                              {
                                  // 技能能量條初次計時啟動
                                  if (phase == 0)
                                  {
                                      // Only phase 0 starts the skill cooldown timer; later phases
                                      // leave it running.
                                      SkillManager.Instance.StartSkillCD(this);
                                  }

                                  SetIsStopPhase(false);

                                  // 解除攻擊鎖定
                                  AIManager.Instance.ResetAllAIState();
                              });
                 });
    }

    /// <summary>
    /// Cast Power Up Effect
    /// </summary>
    public void CastPowerupEffect(int phase, string[] loopEffects)
    {
        // Phase 0 shows no loop effect; phase p uses loopEffects[p - 1], so phase 1 uses
        // loopEffects[0], after removing any previous loop effect.
        if (phase > 0)
        {
            Vector3 pos = Vector3.zero;
            pos.y = 250f;

            DestroyPowerUpEffect();
            m_Effect = EffectManager.Instance.CastParticleEffectWithOffset(loopEffects[phase - 1], this, pos, true, null, null);
        }
    }

    /// <summary>
    /// Destroy Power Up Effect
    /// </summary>
    public void DestroyPowerUpEffect()
    {
        if (m_Effect != null)
        {
            m_Effect.DestroyImmediate();
        }
    }

    /// <summary>
    /// Event Boss停止動畫
    /// </summary>
    public void EventBossStop()
    {
        // The same casting teardown as Stop, but without the player or arena check.
        if (m_IsCasting)
        {
            GameplayManager.Instance.FinishCasting(this);
            SetSkill_2();
            SetIsCasting(false);
        }

        ChangeState(State.None);
        // The "sad" animation goes on track 1, while PlayAnimation compares against track 0, so it
        // is set unless track 0 is already playing "sad".
        PlayAnimation(1, "sad", true);
    }

    /// <summary>
    /// 受到多少血量
    /// </summary>
    public void Damage(int damage, bool isDot = false)
    {
        // Event boss damage is reported before HP changes; HP may fall below zero here and is
        // checked only by CheckDeath.
        if (m_IsEventBoss)
        {
            GameplayManager.Instance.SetEventBossDamage((ulong)damage);
        }

        m_HP -= damage;

        // A one-off story hook: it fires for a player character on wave 2 while a support story is
        // set, the tutorial is unfinished and a support character exists. It pauses the game,
        // opens the story, then calls FinishTutorial.
        if (!string.IsNullOrEmpty(GameplayManager.Instance.SupportStoryID) && !GameplayManager.Instance.HasFinishedTutorial && GameplayManager.Instance.Wave == 2 && m_IsPlayer)
        {
            bool isExist = AIManager.Instance.Support_AI != null;
            if (isExist)
            {
                // =========================
                // 觸發教學劇情
                // =========================
                // 暫停
                string storyID = GameplayManager.Instance.SupportStoryID;
                GameplayManager.Instance.Pause(true);

                EventManager.Instance.CheckEvent(EventManager.StoryType.GameplayForce, storyID);
                GameplayManager.Instance.FinishTutorial();
            }
        }

        if (onHP != null)
        {
            onHP(m_HP, m_MaxHP);
        }

        // Damage over time skips the hurt reaction.
        if (!isDot)
        {
            // 檢查受擊動畫
            Hurt();
        }
    }

    /// <summary>
    /// 檢查死亡
    /// </summary>
    public void CheckDeath()
    {
        // m_IsDead guards against repeated death handling; the cooldown is killed only when an
        // onDeath listener exists.
        if (m_HP <= 0 && !m_IsDead)
        {
            m_IsDead = true;
            if (onDeath != null)
            {
                if (m_CDSequence != null && m_CDSequence.IsPlaying())
                {
                    m_CDSequence.Kill();
                    m_CD = 0f;
                }
                onDeath(this);
            }

            // 一秒後仍未停用則重新檢查死亡
            Sequence sequence = DOTween.Sequence();
            // If the object is still active one second later, m_IsDead is reset and the check runs
            // again, so onDeath can fire again; "this != null" uses Unity's destroyed-object test.
            sequence.AppendInterval(1f)
                .AppendCallback(() =>
                {
                    if (this != null && m_IsDead && gameObject.activeSelf)
                    {
                        m_IsDead = false;
                        CheckDeath();
                    }
                });
        }
    }

    /// <summary>
    /// 回血
    /// </summary>
    public void Heal(int heal)
    {
        // Caps at MaxHP; for example, 90 + 25 with max 100 gives 100. A negative heal lowers HP
        // with no lower limit.
        m_HP = ((int)m_HP + heal >= m_MaxHP) ? (int)m_MaxHP : (int)m_HP + heal;

        if (onHP != null)
        {
            onHP(m_HP, m_MaxHP);
        }
    }

    /// <summary>
    /// 放大招
    /// </summary>
    public void Skill2()
    {
        // Marks skill 2 active, which blocks CheckAttack and CheckStatus until SetSkill_2 clears
        // it. It also cancels the attack timer and starts casting, which raises the sorting order
        // and refills the cooldown.
        if (IsDead || !gameObject.activeSelf)
        {
            return;
        }

        m_IsSkill_2 = true;
        m_Sequence.Kill();
        SetIsCasting(true);

        ChangeState(State.Skill_2);
    }

    /// <summary>
    /// 開始使用技能
    /// </summary>
    public void StartAttack()
    {
        // Replaces any pending attack timer with one that calls CheckStatus after 1 second at this
        // character's time scale.
        m_Sequence.Kill();
        m_Sequence = DOTween.Sequence();

        if(!m_SequenceList.Contains(m_Sequence))
        {
            m_SequenceList.Add(m_Sequence);
        }

        m_Sequence.timeScale = m_TimeScale;
         m_Sequence.AppendInterval(1f)
                   .AppendCallback(() => {
                       CheckStatus();
                   });
    }

    /// <summary>
    /// 檢查使用何種技能
    /// </summary>
    public void CheckAttack()
    {
        // While skill 2 is active, SkillManager is not asked to choose an attack.
        if (m_IsSkill_2)
        {
            return;
        }

        SkillManager.Instance.CheckAttack(this);
    }

    /// <summary>
    /// 檢查狀態
    /// </summary>
    public void CheckStatus()
    {
        // 如果跳Skill_2要make sure狀態正確
        if (m_IsSkill_2)
        {
            return;
        }
        CheckAttack();
    }

    /// <summary>
    /// 攻擊
    /// </summary>
    public void Attack()
    {
        ChangeState(State.Attack);
        PlayAnimation(0, ATTACK_ANIMATION, false);
    }

    /// <summary>
    /// 放技
    /// </summary>
    public void Skill_1()
    {
        ChangeState(State.Skill_1);
        PlayAnimation(0, SKILL_1_ANIMATION, false);
    }

    /// <summary>
    /// 受到攻擊
    /// </summary>
    public void Hurt()
    {
        // Effectively requires the Idle state and an open hurt window; attacks, skills and walking
        // are never interrupted by a hurt animation.
        if (m_State == State.Idle && m_State != State.Skill_2 && m_State != State.Hurt && m_CanHurt)
        {
            m_CanHurt = false;

            ChangeState(State.Hurt);
            PlayAnimation(0, HURT_ANIMATION, false);

            Sequence tempSequence = DOTween.Sequence();
            m_SequenceList.Add(tempSequence);

            // The 5-second lockout joins m_SequenceList, so later SetSpeed calls rescale it, and
            // speed 0 holds it.
            tempSequence.AppendInterval(5f)
                .AppendCallback(() =>
                {
                    if (m_SequenceList.Contains(tempSequence))
                    {
                        m_SequenceList.Remove(tempSequence);
                    }

                    m_CanHurt = true;
                });
        }
    }

    /// <summary>
    /// 消滅
    /// </summary>
    public void Destroy()
    {
        // Hides the object one second later, scaled by this character's speed because the timer
        // joins m_SequenceList.
        Sequence tempSequence = DOTween.Sequence();
        m_SequenceList.Add(tempSequence);

        tempSequence.AppendInterval(1f)
            .AppendCallback(() =>
            {
                if (m_SequenceList.Contains(tempSequence))
                {
                    m_SequenceList.Remove(tempSequence);
                }

                gameObject.SetActive(false);
            });
    }

    /// <summary>
    /// For Transform
    /// </summary>
    private void Awake()
    {
        // Skeleton Graphic
        m_Skeleton = gameObject.GetComponent<SkeletonGraphic>();
        // A newly added skeleton starts fully transparent until LoadSpine sets alpha to 1.
        if (m_Skeleton == null)
        {
            m_Skeleton = gameObject.AddComponent<SkeletonGraphic>();
            SetAlpha(0f);
        }

        // Canvas
        m_SelfCanvas = gameObject.GetComponent<Canvas>();
        if (m_SelfCanvas == null)
        {
            m_SelfCanvas = gameObject.AddComponent<Canvas>();
        }
        // World-space render mode is set every time, including on a canvas that already existed.
        m_SelfCanvas.renderMode = RenderMode.WorldSpace;
        
        // Runs until its first yield and then waits for m_IsReady, so setting m_SelfRect
        // afterwards is still ready before any event handler runs.
        StartCoroutine(RegisterEvent());
        
        m_SelfRect = gameObject.GetComponent<RectTransform>();
        OnAwake();
    }

    /// <summary>
    /// Change State
    /// </summary>
    public void ChangeState(State state)
    {
        // Listeners are notified even when the new state equals the old one.
        m_State = state;
        if (onStateChange != null)
        {
            onStateChange(this, m_State);
        }
    }

    /// <summary>
    /// 解除Debuff或Hurt
    /// </summary>
    public void ResetState()
    {
        // Only the Debuff and Hurt states fall back to Idle; any other state is left alone.
        if (m_State == State.Debuff || m_State == State.Hurt)
        {
            Idle();
        }
    }

    /// <summary>
    /// 擊退
    /// </summary>
    public void Repel(int distance)
    {
        // Plays the hurt animation and sets Hurt regardless of m_CanHurt; m_IsRepel stops
        // MoveToward and CheckTargetDistance until the push ends.
        m_IsRepel = true;
        PlayAnimation(0, HURT_ANIMATION, false);
        ChangeState(State.Hurt);

        Sequence Sequence = DOTween.Sequence();
        Sequence.timeScale = m_TimeScale;

        if (!m_SequenceList.Contains(Sequence))
        {
            m_SequenceList.Add(Sequence);
        }

        // Players are pushed toward -x and enemies toward +x at 500 units per second; for example,
        // 250 gives a 0.5-second slide.
        float toX = (m_IsPlayer ? -1 : 1) * distance;
        float endX = m_SelfRect.anchoredPosition.x + toX;
        float time = distance / 500f;

        // As the push starts, every character's target is cleared after a short delay so all
        // re-search from the new positions.
        Sequence.PrependCallback(() =>
        {
            StartCoroutine(ResetAllTarget());
        })
        .Append(m_SelfRect.DOAnchorPosX(endX, time))
        .AppendCallback(() =>
        {
            m_IsRepel = false;
        });
    }

    IEnumerator ResetAllTarget()
    {
        // WaitForSeconds follows Unity's scaled time, not this character's time scale.
        yield return new WaitForSeconds(0.1f);
        foreach (var item in AIManager.Instance.PlayerAI_List)
        {
            item.SetTargetAI(null);
        }

        foreach (var item in AIManager.Instance.EnemyAI_List)
        {
            item.SetTargetAI(null);
        }
    }

    /// <summary>
    /// 監聽動畫事件
    /// </summary>
    IEnumerator RegisterEvent()
    {
        // Blocks until LoadSpine has initialized the skeleton, because AnimationState is only
        // usable after that.
        yield return new WaitUntil(() => {
            bool temp = true;
            return m_IsReady == temp;
        });

        // Subscribes once per coroutine run; the handlers forward to onAnimationComplete and
        // onEvent.
        m_Skeleton.AnimationState.Complete += OnAnimationComplete;
        m_Skeleton.AnimationState.Event += OnAnimationEvent;

        m_SelfCanvas.overrideSorting = true;

        // Enemies outside the arena are hidden as soon as they have loaded and stay inactive until
        // something activates them.
        if (!m_IsPlayer && !m_IsArena)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// On Animation Event
    /// </summary>
    void OnAnimationEvent(Spine.TrackEntry entry, Event e)
    {
        if (onEvent != null)
        {
            // Forwards only the Spine event's name.
            onEvent(this, e.Data.Name);
        }
    }

    /// <summary>
    /// On Animation Complete
    /// </summary>
    void OnAnimationComplete(Spine.TrackEntry entry)
    {
        if (onAnimationComplete != null)
        {
            // Forwards only the name of the animation that completed.
            onAnimationComplete(this, entry.Animation.Name);
        }
    }

    /// <summary>
    /// 播放動作
    /// </summary>
    public void PlayAnimation(int layer, string name, bool isLoop)
    {
        // Compares the requested name with the current track-0 entry whatever layer is asked for;
        // a match skips SetAnimation, so a playing loop is not restarted.
        if (m_Skeleton.AnimationState.GetCurrent(0) == null || m_Skeleton.AnimationState.GetCurrent(0).ToString() != name)
        {
            m_Skeleton.AnimationState.SetAnimation(layer, name, isLoop);
        }
    }

    /// <summary>
    /// Clamp
    /// </summary>
    Vector2 ClampPosition(Vector2 targetPos)
    {
        // Shifts x by m_OffsetX toward this character's own side, subtracting for players and
        // adding for enemies.
        float x = targetPos.x;
        float y = targetPos.y;

        if (m_IsPlayer)
        {
            x -= m_OffsetX;
        }
        else
        {
            x += m_OffsetX;
        }


        // Spreads rows by order: 1 is +50, 2 is -50, 4 is +25 and 5 is -25; any other order, such
        // as 3, keeps y.
        switch ((int)m_Order)
        {
            case 1:
                y += 50f;
                break;
            case 2:
                y -= 50f;
                break;
            case 4:
                y += 25f;
                break;
            case 5:
                y -= 25f;
                break;
        }

        return new Vector2(x, y);
    }

    /// <summary>
    /// Range
    /// </summary>
    int Range()
    {
        // Base reach by character range type: 1 gives 200, 2 gives 350, 3 gives 550, and any other
        // type gives 0.
        int range = 0;
        // 取出range
        switch (DataManager.Instance.GetCharacterRange(m_ID))
        {
            case 1:
                range = 200;
                break;
            case 2:
                range = 350;
                break;
            case 3:
                range = 550;
                break;
        }

        // 陣列加權
        int num = 0;
        // Adds a formation bonus by order: 2 adds 250, 3 adds 150, 4 adds 100 and 5 adds 200,
        // while order 1 adds 0. For example, type 2 at order 3 gives 350 + 150 = 500.
        switch ((int)m_Order)
        {
            case 2:
                num = 250;
                break;
            case 3:
                num = 150;
                break;
            case 4:
                num = 100;
                break;
            case 5:
                num = 200;
                break;
        }
        range += num;

        // MoveToward and CheckTargetDistance call this on each use, so a change in order or range
        // type takes effect at the next call.
        return range;
    }
    #endregion
}
