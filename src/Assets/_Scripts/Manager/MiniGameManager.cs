/*
 * Runs a 60-second mini-game round and reports countdown, time, score and fever meter to the
 * current IMiniGame. Init must come before StartCountDown, because every step calls m_CurrentGame.
 * CountDown chains one-second DOTween sequences and then starts the round. Update ticks the timer,
 * picks a difficulty band and drains the fever meter quickly during fever. Outside fever, a
 * repeating two-second sequence drains it slowly. When time runs out or EndGame is called, the
 * score goes to GameAPI, and the game is notified only when the call succeeds.
 */
using DG.Tweening;
using ENUM;
using ElneRo;
using System;
using UnityEngine;
using UnityEngine.Events;

public class MiniGameManager : MonoBehaviourSingleton<MiniGameManager>
{
    /// <summary>
    /// Static, so shared by all instances and kept between rounds. It is sent as the first argument
    /// of House_Game_Result.
    /// </summary>
    public static string ID;

    #region Props
    public MiniGame.Difficulty CurrentDifficulty
    {
        get
        {
            return m_Difficulty;
        }
    }

    public bool HasStarted
    {
        get
        {
            return m_HasStarted;
        }
    }

    public bool IsFever
    {
        get
        {
            return m_IsFever;
        }
    }

    public int Score
    {
        get
        {
            return m_Score;
        }
    }

    public int TopScore
    {
        get
        {
            return m_TopScore;
        }
    }
    #endregion

    #region Member
    private int m_Score;
    private int m_TopScore;

    /// <summary>
    /// The fever meter runs from 0 to 100.
    /// </summary>
    private float m_Fever;
    /// <summary>
    /// Seconds left in the round, reset to 60 by StartCountDown.
    /// </summary>
    private float m_Timer = 60;

    private bool m_HasStarted;
    private bool m_IsCountingDown;
    private bool m_IsFever;

    private MiniGame.Difficulty m_Difficulty;
    private IMiniGame m_CurrentGame;
    /// <summary>
    /// Holds only the latest link of the self-renewing fever chain. Killing it stops the pending
    /// link and, with it, the chain.
    /// </summary>
    private Sequence m_FeverSequence;
    #endregion

    #region Pubic Method
    public void Init(IMiniGame miniGame)
    {
        m_CurrentGame = miniGame;
        // The top score comes from GameAPI's game-start data, or 0 when that data is null.
        m_TopScore = GameAPI.Instance.GetHouse_Game_Start() != null ? GameAPI.Instance.GetHouse_Game_Start().top_score : 0;
    }

    public void StartCountDown()
    {
        // Only the timer is reset here; m_Score and m_Fever keep their current values.
        m_Timer = 60;
        CountDown();
    }

    public void EndGame()
    {
        m_HasStarted = false;
        DG.Tweening.TweenExtensions.Kill(m_FeverSequence);
        // The comparison is strict, so tying the top score does not count. m_TopScore itself is
        // not updated.
        bool isTopScore = m_Score > m_TopScore;
        GameAPI.Instance.House_Game_Result(ID, (int)m_CurrentGame.Type, m_Score, isTopScore, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
                m_CurrentGame.EndGame();
        });
           
    }

    /// <summary>
    /// Update calls this once the timer reaches 0. Clearing m_HasStarted stops Update, so the
    /// result is sent once per round.
    /// </summary>
    void TimeUp()
    {
        m_HasStarted = false;
        DG.Tweening.TweenExtensions.Kill(m_FeverSequence);
        bool isTopScore = m_Score > m_TopScore;
        GameAPI.Instance.House_Game_Result(ID, (int)m_CurrentGame.Type, m_Score, isTopScore, (isSuccess, errorCode,userData) =>
        {
            if (isSuccess)
                m_CurrentGame.TimeUp();
        });
    }

    public void AddFever(float value)
    {
        // Gains are ignored while fever is active.
        if (m_IsFever) return;

        m_Fever += value;
        // The meter must exceed 100. Example: 95 + 10 = 105 is clamped to 100 and starts fever.
        // Update then drains 20 per second, so fever lasts about 5 seconds.
        if (m_Fever > 100)
        {
            m_Fever = 100;
            DG.Tweening.TweenExtensions.Kill(m_FeverSequence);
            m_IsFever = true;
            m_CurrentGame.StartFever();
        }

        m_CurrentGame.Fever(m_Fever);
    }

    public void AddScore(int value)
    {
        m_Score += value;
        m_CurrentGame.Score(m_Score);
    }

    public void Pause()
    {
        m_HasStarted = false;
        DG.Tweening.TweenExtensions.Kill(m_FeverSequence);
        m_CurrentGame.Pause(true);
        // One callback leaves for the Room scene. The other resumes the round: ticking, the slow
        // drain when not in fever, and the game itself.
        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("805020294"), () =>
        {
            GameManager.Instance.LoadScenes("Room");
        }, () =>
        {
            m_HasStarted = true;
            if (!m_IsFever)
                Fever();
            m_CurrentGame.Pause(false);
        });
    }
    #endregion

    #region Life Cycle
    private void Update()
    {
        if (m_HasStarted)
        {
            if (m_Timer > 0)
            {
                m_Timer -= Time.deltaTime;
                m_CurrentGame.Timer(m_Timer);

                // Bands: above 40 s is Easy, above 20 s up to 40 s is Normal, otherwise Hard. For
                // example, 45 is Easy, 30 is Normal and 10 is Hard.
                if (m_Timer > 40)
                {
                    m_Difficulty = MiniGame.Difficulty.Easy;
                }
                else if (m_Timer > 20 && m_Timer <= 40)
                {
                    m_Difficulty = MiniGame.Difficulty.Normal;
                }
                else
                {
                    m_Difficulty = MiniGame.Difficulty.Hard;
                }

                if (m_IsFever)
                {
                    // During fever the meter drains 20 per second, scaled by frame time, and fever
                    // ends when it reaches 0.
                    m_Fever -= Time.deltaTime * 20;
                    if (m_Fever <= 0)
                    {
                        m_IsFever = false;
                        m_Fever = 0;
                        m_CurrentGame.EndFever();
                    }
                    m_CurrentGame.Fever(m_Fever);
                }
            }
            else
            {
                TimeUp();
            }
        }
    }
    #endregion

    #region Private Method
    /// <summary>
    /// Each call shows count, waits one second, then calls itself with count - 1. The default shows
    /// 4, 3, 2, 1 over four seconds and then starts the round.
    /// </summary>
    private void CountDown(int count = 4)
    {
        DG.Tweening.Sequence mSequence = DG.Tweening.DOTween.Sequence();

        mSequence.PrependCallback(() =>
        {
            m_CurrentGame.CountDown(count);
        }).AppendInterval(1f).AppendCallback(() =>
        {
            count--;
            if (count > 0)
            {
                CountDown(count);
            }
            else
            {
                m_CurrentGame.StartGame();
                Fever();
                // The flag is set last, so Update starts ticking only after the game has started
                // and the slow drain is running.
                m_HasStarted = true;
            }
        });
    }

    /// <summary>
    /// Every 2 seconds the meter drops by 1, clamped at 0, and the method schedules itself again
    /// until it is killed. For example, 30 reaches 0 after 60 seconds.
    /// </summary>
    private void Fever()
    {
        m_FeverSequence = DG.Tweening.DOTween.Sequence();
        m_FeverSequence.AppendInterval(2f).AppendCallback(() =>
        {
            m_Fever--;
            if (m_Fever <= 0)
            {
                m_Fever = 0;
            }
            m_CurrentGame.Fever(m_Fever);
            Fever();
        });
    }
    #endregion
}
