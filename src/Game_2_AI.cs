/*
 * Drives one pooled target in a hole. NewAI resets it with HP, score and fever set by its type,
 * and Ready plays a tween that moves it to local Y -150, waits the delay, moves it back and
 * despawns it. Damage lowers HP and, at zero, adds fever and score through MiniGameManager. Spine
 * completion events end the hurt and attack animations, and a defeated target despawns after its
 * hurt animation.
 */
using DG.Tweening;
using MiniGame;
using ElneRo;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Game_2_AI : MonoBehaviour
{
    public HoleType Type => m_Type;
    public int Score => m_Score;
    public int HP => m_HP;

    private SkeletonGraphic m_Skeleton;

    private string m_Name;
    private int m_HP;
    private int m_Score;
    private float m_Delay;
    private float m_YPos;

    private Sequence m_Sequence;
    private Transform m_Parent;

    private float m_fever;

    private HoleType m_Type;

    [SerializeField] private Transform rootTrans;

    private void Awake()
    {
        if (m_Skeleton == null)
        {
            m_Skeleton = GetComponent<SkeletonGraphic>();
        }
        Game_2_Main game = new Game_2_Main();
    }

    public void NewAI(string name, float delay, HoleType type, Transform parent)
    {
        m_Sequence.Kill();
        m_Parent = parent;
        // Removing the handler before adding it keeps exactly one subscription when a pooled
        // object is reused, so completions are not handled twice.
        m_Skeleton.AnimationState.Complete -= OnAnimationComplete;
        m_Skeleton.AnimationState.Complete += OnAnimationComplete;
        m_Skeleton.AnimationState.SetAnimation(0, "idle", true);

        m_Type = type;
        m_Name = name;
        m_Delay = delay;
        // The current local Y is stored as the rest position that Ready's tween returns to.
        m_YPos = transform.localPosition.y;

        switch (type)
        {
            case HoleType.Fire:
                m_HP = 1;
                m_Score = 1;
                m_fever = 20;
                break;
            // 金幣
            case HoleType.Gold:
                m_HP = 1;
                m_Score = 10;
                m_fever = 20;
                break;
            // 鬼
            case HoleType.Ghost:
                m_HP = 1;
                m_Score = -3;
                break;
        }
    }

    public void Pause(bool isPause)
    {
        // A time scale of 0 freezes both the tween and the Spine animation, and 1 resumes them.
        m_Sequence.timeScale = isPause ? 0 : 1;
        m_Skeleton.timeScale = isPause ? 0 : 1;
    }

    public void Ready()
    {
        m_Sequence = DOTween.Sequence();

        m_Sequence
            .Append(transform.DOLocalMoveY(-150, 0.25f))
            .AppendCallback(() =>
            {
                if (m_Type == HoleType.Ghost)
                {
                    m_Skeleton.AnimationState.SetAnimation(0, "attack", false);
                }
            })
            .AppendInterval(m_Delay)
            .Append(transform.DOLocalMoveY(m_YPos, 0.25f))
            .AppendCallback(() =>
            {
                Destroy();
            });
    }

    /// <summary>
    /// Returns the HP left after the hit. A target already at 0 or below returns 0 and awards
    /// nothing again. Example: HP 1 hit by 1 drops to 0, so the tween is killed and fever and score
    /// are added.
    /// </summary>
    public int Damage(int damage)
    {
        if (m_HP <= 0)
        {
            return 0;
        }

        m_HP -= damage;

        if (m_HP <= 0)
        {
            m_Sequence.Kill();
            MiniGameManager.Instance.AddFever(m_fever);
            MiniGameManager.Instance.AddScore(m_Score);
        }

        m_Skeleton.AnimationState.SetAnimation(0, "hurt", false);
        return m_HP;
    }

    public void Destroy()
    {
        if (m_Sequence.IsPlaying())
        {
            m_Sequence.Kill();
        }

        // The target goes back under the parent given in NewAI before it is handed to the pool
        // under its name.
        transform.SetParent(m_Parent);
        PoolManager.Instance.Despawn(m_Name, gameObject);
    }

    private void OnAnimationComplete(TrackEntry entry)
    {
        switch (entry.Animation.Name)
        {
            case "hurt":
                // A defeated target despawns only once its hurt animation has finished; otherwise
                // it returns to the looping idle animation.
                if (m_HP <= 0)
                {
                    Destroy();
                }
                else
                {
                    m_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                }
                break;
            case "attack":
                m_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                break;
        }
    }
}
