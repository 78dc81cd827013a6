/*
 * Shows the event boss result popup: it loads the boss image and a particle effect, then plays the
 * entrance, counts up the score lines and may show a high score badge. SetInfo must run before In;
 * In reads the fight end and party data, and only after both asset loads have finished does it
 * call base.In, whose OnIn starts End. Every animation step is a DOTween sequence made through
 * NewSequence, so Skip can finish all registered sequences at once. The close button loads the
 * Menu scene, and OnOut or OnDisable puts the master data in m_ResetList back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class Popup_EventBossFinish : GamePanel
{
    #region 参照付け

    public RawImage charRawImage;        //ボス画像
    public Image frameImage;    //枠
    public Image highScoreImage;    //ハイスコア

    public GameObject closeBtn;     //閉じるボタン
    public GameObject skipObj;      //スキップ

    public Text continueText;  //閉じる
    public Text scoreTitleText;    //件名：獲得スコア

    public Text basicScore;  //基準となるスコア
    public Text liveTimeReward;  //生存時間報酬
    public Text scoreBonus;  //スコアボーナス
    public Text basicScoreText;  //基準となるスコア
    public Text liveTimeText;  //生存時間報酬
    public Text scoreBonusText;  //スコアボーナス
    public Text finalScoreText;  //獲得したスコア

    public Transform closeTransform;
    public Transform particleAnchor;    // パーティクルがアタッチされた位置
    public Transform endImageTrans;
    public Transform loseTransform;
    public Transform anchorTransform;   // ボスのルート階層 現状はBGM再生用

    public GameObject scoreObj;

    #endregion

    #region 変数宣言

    /// <summary>
    /// Particle shown behind the high score badge; it is created in In, kept hidden until
    /// PopupHighScoreImage, and destroyed in OnOut.
    /// </summary>
    private GameObject m_Particle = null;

    private List<GameObject> m_FanObjList = new List<GameObject>();
    private List<GameObject> m_LightObjList = new List<GameObject>();
    private List<Transform> m_FlowerTransList = new List<Transform>();

    private bool m_IsWin;
    private int m_FightTime;

    private int m_BasicScore;
    private int m_FightTimeBonus;
    private int m_ScoreBonus;
    private ulong m_FinalScore;

    private Sequence m_Sequence;
    private bool m_IsSkip;
    /// <summary>
    /// Sequences made while not skipping, so that Skip can complete them together.
    /// </summary>
    private List<Sequence> m_SequenceList = new List<Sequence>();

    private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();
    #endregion

    #region メソッド

    //============================================================
    // unity上でのスタート
    //============================================================
    void Start()
    {
        EventListener.Get(skipObj).onClick = OnClick;
        EventListener.Get(closeBtn).onClick = OnClick;
    }

    /// <summary>
    /// Expects at least two entries: data[0] as the win flag and data[1] as the fight time; fewer
    /// entries throw on indexing.
    /// </summary>
    public override void SetInfo(params object[] data)
    {
        m_IsWin = Utility.LoadBool(data[0]);
        m_FightTime = Utility.LoadInt(data[1]);
    }

    public override void In()
    {
        // Score values are taken here, before any animation runs, so ScoreAnimation counts toward
        // values that stay fixed.
        RefreshInfo();
        LanguageCheck();

        frameImage.DOFade(0.5f, 0.25f);

        APIClass.Player_Party api = GameAPI.Instance.GetPlayer_Party();
        // The first element under key "9" of the party data is used as the character id passed to
        // LoadCharacter.
        string bossID = api.party_data["9"][0].ToString();

        AssetBundleManager.Instance.LoadCharacter(bossID, charRawImage, ()=> {
            charRawImage.SetNativeSize();
            
            // パーティクル読み込み
            AssetBundleManager.Instance.LoadParticleEffectByPath("event_boss_score_up/event_boss_score_up", (GameObject obj) =>
            {
                m_Particle = obj;
                // Attaching under particleAnchor with zero local position and unit scale puts the
                // effect at the anchor whatever transform the prefab carried.
                m_Particle.transform.SetParent(particleAnchor);
                m_Particle.transform.localPosition = Vector3.zero;

                m_Particle.transform.localScale = Vector3.one;
                
                m_Particle.SetActive(false);

                // sortingOrderの調整
                string sortingLayerName = gameObject.GetComponent<Canvas>().sortingLayerName;

                // Particle本体
                Renderer mainRenderer = m_Particle.GetComponent<Renderer>();
                mainRenderer.sortingLayerName = sortingLayerName;
                mainRenderer.sortingOrder += Depth;

                // レイヤーもUIに変更
                obj.layer = LayerMask.NameToLayer("UI");
                Renderer[] childObjs = obj.GetComponentsInChildren<Renderer>();

                foreach (Renderer childObj in childObjs)
                {
                    childObj.gameObject.layer = LayerMask.NameToLayer("UI");

                    childObj.sortingLayerName = sortingLayerName;
                    childObj.sortingOrder += Depth;
                }

                // base.In sits inside both load callbacks, so the popup opens, and OnIn starts
                // End, only once the boss image and the particle exist; PopupHighScoreImage
                // depends on m_Particle being set.
                base.In();
            });
        });
    }

    protected override void OnIn()
    {
        End();
    }

    protected override void OnOut()
    {
        if (m_Particle != null)
        {
            Destroy(m_Particle);
            m_Particle = null;
        }
        Dispose();
    }

    private void OnDisable()
    {
        Dispose();
    }

    private void Dispose()
    {
        // Restores the master data listed in m_ResetList; it runs from End, OnOut and OnDisable,
        // so it may be called more than once.
        MasterDataManager.Instance.ResetMasterData(m_ResetList);
    }

    //============================================================
    // 多言語化処理チェック
    //============================================================
    void LanguageCheck()
    {
        basicScore.text = Localization.GetString("041000363");    // 基準となるスコア
        liveTimeReward.text = Localization.GetString("041000364");     // 生存時間報酬
        scoreBonus.text = Localization.GetString("041000365");      // スコアボーナス
        continueText.text = Localization.GetString("009000028");    // 閉じる
        scoreTitleText.text = Localization.GetString("041000366");     // 件名：獲得スコア
    }

    /// <summary>
    /// 情報書き換え
    /// </summary>
    private void RefreshInfo()
    {
        // 戦利品情報
        APIClass.Event_Boss_Fight_End api = GameAPI.Instance.GetEvent_Boss_Fight_End();
        m_BasicScore = api.boss_data.score_base;
        m_FightTimeBonus = api.boss_data.score_time_bonus;
        m_ScoreBonus = api.boss_data.score_difficult_bonus;
        m_FinalScore = api.boss_data.score;
    }

    /// <summary>
    /// 終了したときの演出
    /// </summary>
    private void End()
    {
        // 勝利BGMの開始
        AudioManager.Instance.PlayBGMSmooth("win_bgm_Loop", true, false);
        Dispose();

        // After a 0.5 second pause the skip button appears and the result and entry animations
        // start together as two independent sequences.
        m_Sequence = DOTween.Sequence();
        m_Sequence.AppendInterval(0.5f)
             .AppendCallback(() =>
             {
                 skipObj.SetActive(true);

                 // メインアニメーション開始音
                 AudioManager.Instance.PlayEffect("sys_ui_re");

                 MainAnimation();
                 EntryAnimation();
             });
    }

    /// <summary>
    /// メインアニメーション
    /// 勝敗を表示
    /// </summary>
    private void MainAnimation()
    {
        endImageTrans.gameObject.SetActive(true);
        Sequence sequence = NewSequence();
        // Stretches only X, 0.8 → 1.5 → 0.8 → 1, over 0.1 + 0.2 + 0.2 + 0.15 = 0.65 seconds, a
        // squash and bounce that settles at normal size.
        sequence.Append(endImageTrans.DOScale(new Vector3(0.8f, 1f, 1f), 0.1f))
                .Append(endImageTrans.DOScale(new Vector3(1.5f, 1f, 1f), 0.2f))
                .Append(endImageTrans.DOScale(new Vector3(0.8f, 1f, 1f), 0.2f))
                .Append(endImageTrans.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.OutCubic));


        CheckSequence(sequence);
    }

    private void EntryAnimation()
    {
        Sequence sequence = NewSequence();

        // The boss image, the score block and the close area slide in one after another, 0.25
        // seconds each, so the score count starts 0.75 seconds after this sequence begins.
        sequence.Append(charRawImage.transform.DOLocalMoveX(450, 0.25f).SetEase(Ease.OutCubic));
        sequence.Append(scoreObj.transform.DOLocalMoveX(-1694, 0.25f).SetEase(Ease.OutCubic));
        sequence.Append(closeTransform.DOLocalMoveX(-1590, 0.25f).SetEase(Ease.OutCubic));

        // ハイスコア演出開始
        sequence.AppendCallback(() =>
        {
            ScoreAnimation();
        });

        CheckSequence(sequence);
    }
    
    /// <summary>
    /// ハイスコアイメージを出す
    /// </summary>
    private void PopupHighScoreImage()
    {
        Sequence sequence = NewSequence();

        // The particle plays at once; the sound follows 0.3 seconds later and the badge appears
        // after another 1.4 seconds, fading in over 0.25 seconds before the loop begins.
        m_Particle.SetActive(true);
        sequence.AppendInterval(0.3f)
                .AppendCallback(() => AudioManager.Instance.PlayEffect("sys_sh_stu01"))
                .AppendInterval(1.4f)
                .AppendCallback(() =>
                {
                    highScoreImage.gameObject.SetActive(true);
                })
                .Append(highScoreImage.DOFade(1, 0.25f))
                .AppendCallback(()=> LoopHighScoreImage());

    }

    /// <summary>
    /// ハイスコア画像のループ
    /// </summary>
    private void LoopHighScoreImage()
    {
        Sequence sequence = NewSequence();

        // Each pass dims to 0.7 alpha and back to 1 in 0.5 + 0.1 + 0.5 = 1.1 seconds, then calls
        // itself again, so the pulse never ends on its own and a new sequence is made every cycle.
        sequence.Append(highScoreImage.DOFade(0.7f, 0.5f))
                .AppendInterval(0.1f)
                .Append(highScoreImage.DOFade(1, 0.5f))
                .AppendCallback(() => LoopHighScoreImage());
    }

    /// <summary>
    /// スコア演出
    /// </summary>
    private void ScoreAnimation()
    {
        APIClass.Event_Boss_Info api = GameAPI.Instance.GetEvent_Boss_Info();
        // The stored best score from the event info is compared with the new final score once the
        // count-up ends.
        ulong highScore = api.boss_data.max_score;

        int basicScore = 0;
        int liveTime = 0;
        int scoreBonus = 0;
        ulong currentScore = 0;

        Sequence sequence = NewSequence();
        // Four counters run one after another, 0.5 seconds each, tweening local variables from
        // zero to the stored values and writing each step to its text; the bonus shows a percent
        // sign, for example m_ScoreBonus 20 ends as "20%".
        sequence.Append(DOTween.To(() => { return basicScore; }, x => { basicScore = x; }, m_BasicScore, 0.5f)
                                .OnUpdate(() => { this.basicScoreText.text = basicScore.ToString(); }))
                                .Append(DOTween.To(() => { return liveTime; }, x => { liveTime = x; }, m_FightTimeBonus, 0.5f)
                                .OnUpdate(() => { this.liveTimeText.text = liveTime.ToString(); }))
                                .Append(DOTween.To(() => { return scoreBonus; }, x => { scoreBonus = x; }, m_ScoreBonus, 0.5f)
                                .OnUpdate(() => { this.scoreBonusText.text = scoreBonus.ToString() + "%"; }))
                                .Append(DOTween.To(() => { return currentScore; }, x => { currentScore = x; }, m_FinalScore, 0.5f)
                                .OnUpdate(() => { this.finalScoreText.text = currentScore.ToString(); }))
                                .AppendCallback(() =>
                                {
                                    // ハイスコアを超えているとき
                                    if (m_FinalScore > highScore)
                                    {
                                        // ハイスコア表示演出
                                        PopupHighScoreImage();
                                    }

                                    // The close button appears only once the count-up has
                                    // finished, whether or not a new high score was reached.
                                    closeBtn.SetActive(true);
                                });
    }

    /// <summary>
    /// 新しいシーケンス生成
    /// </summary>
    /// <returns></returns>
    private Sequence NewSequence()
    {
        Sequence newSequence = DOTween.Sequence();
        // While m_IsSkip is set the sequence is left out of the list, so callbacks fired while
        // CompleteSequence is iterating do not add to the list during the foreach.
        if (!m_SequenceList.Contains(newSequence) && !m_IsSkip)
        {
            m_SequenceList.Add(newSequence);
        }
        return newSequence;
    }
    /// <summary>
    /// シーケンス終わらせる
    /// </summary>
    private void CompleteSequence()
    {
        foreach (Sequence oldSequence in m_SequenceList)
        {
            if (oldSequence != null && oldSequence.IsPlaying())
            {
                // Complete(true) also fires the remaining callbacks, so completed sequences still
                // start the steps that their callbacks trigger.
                oldSequence.Complete(true);
            }
        }

        m_SequenceList.Clear();
    }
    /// <summary>
    /// 直前のシーケンスがまだ残っていたらComplete
    /// </summary>
    private void CheckSequence(Sequence targetSequence)
    {
        // Acts only while m_IsSkip is true, that is, for a sequence built from a callback fired
        // during Skip; that sequence is completed at once.
        if (m_IsSkip)
        {
            if (targetSequence.IsPlaying())
            {
                targetSequence.Complete(true);
            }
        }
    }

    private void Skip()
    {
        // The flag is held only for the duration of CompleteSequence, so sequences made after the
        // skip register normally again.
        m_IsSkip = true;
        CompleteSequence();
        m_IsSkip = false;
    }

    private void OnClick(GameObject obj)
    {
        if (obj == skipObj)
        {
            // The skip button is hidden before skipping, so it can be used only once per showing.
            skipObj.SetActive(false);
            Skip();
        }
        else if (obj == closeBtn)
        {
            closeBtn.SetActive(false);
            GameManager.Instance.LoadScenes("Menu");
        }
    }
}
#endregion
