/*
 * Runs a tap-to-chop mini-game. A column of pooled wood objects stacks up, and the player strikes
 * from the left or right side of the screen or with the A and D keys. Loading runs In, then OnIn,
 * then the LoadSpine coroutine, which shows the rule and a pulsing touch prompt. Tapping the
 * prompt hands the countdown to MiniGameManager, with which this panel registers itself. Striking
 * while the current wood's direction matches the chosen side ends the run. Felled woods are
 * scored, recorded by type, and replaced by a new one on top. The run ends with a death animation
 * or a time-up banner, then a result pop-up. Most intro, countdown, wood and time-up tweens share
 * m_Sequence, so whichever is stored last is the one Pause and later kills act on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Game_1_Main : GamePanel, IMiniGame
{
    /// <summary>
    /// Right must stay at value 0, because Attack places the character by comparing the integer
    /// value with 0.
    /// </summary>
    public enum Direction
    {
        Right,
        Middle,
        Left
    }

    public enum WoodType
    {
        Black, Blue, Red
    }

    /// <summary>
    /// Pairs a spawned wood object with its side, its type and the hp and score that its type sets.
    /// </summary>
    public class Wood
    {
        public string name;
        public GameObject gameObject;
        public Direction direction;
        public WoodType woodType;

        public int hp;
        public int score;

        public Wood(string _name, GameObject _gameObject, Direction _direction, WoodType _woodType)
        {
            name = _name;
            gameObject = _gameObject;
            direction = _direction;
            woodType = _woodType;

            // Every type starts at 1 hp, so one hit of m_Damage fells any wood; only the score
            // differs by type.
            switch (woodType)
            {
                case WoodType.Black:
                    hp = 1;
                    score = 1;
                    break;
                case WoodType.Blue:
                    hp = 1;
                    score = 30;
                    break;
                case WoodType.Red:
                    hp = 1;
                    score = 200;
                    break;
            }
        }

        /// <summary>
        /// Takes the hp after the hit has been subtracted, and shakes horizontally away from the
        /// side the hit came from.
        /// </summary>
        public void Damage(Direction fromDir)
        {
            if (hp > 0)
            {
                Transform trans = gameObject.transform;

                // Killing tweens on the transform first stops a new shake from stacking on an
                // unfinished one.
                DOTween.Kill(trans);
                Vector3 shake = Vector3.zero;
                // Lower remaining hp gives a stronger shake; for example, hp 2 gives 25 and hp 1
                // or less gives 30.
                int power = hp > 3 ? 10 : hp == 3 ? 20 : hp == 2 ? 25 : 30;
                shake.x = fromDir == Direction.Right ? -power : power;
                trans.DOShakePosition(0.25f, shake, 30, 50, false, false);
            }
        }

        /// <summary>
        /// Throws the wood off-screen with a speed trail attached, then returns both objects to the
        /// pool once the jump finishes.
        /// </summary>
        public void Destroy(Direction fromDir, string speedName, GameObject speedObj)
        {
            int nowDir = (int)direction;

            Transform trans = gameObject.transform;
            DOTween.Kill(trans);



            // The target x is half the display width, negated when the hit came from the Right, so
            // the wood flies away from the hitter.
            Vector3 tweenPos = new Vector3(Screen.currentResolution.width / 2f, 0f, 0);
            Vector3 angle = new Vector3(0f, 0f, 360f);
            tweenPos.x = fromDir == Direction.Right ? tweenPos.x * -1 : tweenPos.x;
            angle.z = fromDir == Direction.Right ? angle.z * -1 : angle.z;

            Game_1_AI ai = gameObject.GetComponent<Game_1_AI>();
            Transform anchorTrans = ai.speedAnchorTransform;

            GameObject gameObj = null;

            int anchorDir = fromDir == Direction.Left ? 1 : -1;

            // The trail is spawned in a prepended callback, so it is already under the wood's
            // anchor when the 0.5 s jump begins.
            Sequence seq = DOTween.Sequence();
            seq
            .PrependCallback
            (
                () =>
                {
                    gameObj = MonoBehaviourSingleton<PoolManager>.Instance.Spawn(speedName, speedObj);
                    gameObj.transform.SetParent(anchorTrans);

                    // Scales the trail by the aspect ratio relative to 16:9; on a 2340x1080
                    // display the ratio is about 1.22, giving x of about -48.8 and scale of about
                    // (7.3, 3.7, 3.7).
                    float ratio = Screen.currentResolution.width / (float)Screen.currentResolution.height / (1920f / 1080f);
                    gameObj.transform.localPosition = new Vector3(-40 * ratio, 0f, 0f);
                    gameObj.transform.localScale = new Vector3(6 * ratio, 3 * ratio, 3 * ratio);


                    gameObj.SetActive(true);
                }
            )
            .Append(trans.DOLocalJump(tweenPos, 10f, 1, 0.5f, false))
            .AppendCallback
            (
                () =>
                {
                    // Resets rotation immediately so the pooled object comes back upright when it
                    // is reused.
                    trans.DORotate(Vector3.zero, 0f);

                    MonoBehaviourSingleton<PoolManager>.Instance.Despawn(name, gameObject, true);
                    MonoBehaviourSingleton<PoolManager>.Instance.Despawn(SPEED_OBJ_NAME, gameObj, true);
                }
            );
        }
    }

    /// <summary>
    /// Pool keys; each Spawn and its matching Despawn must use the same key.
    /// </summary>
    private const string OBJ_NAME = "Wood_Obj";
    private const string SPEED_OBJ_NAME = "Wood_ObjSpeed_Obj";
    private const string HIT_OBJ_NAME = "Wood_ObjHit_Obj";

    public RawImage background_rawImage;
    public GameObject touchObj;
    public Text touchText;
    public Image countDownImage;
    public Text timerText;
    public GameObject directionTouchObj;
    public GameObject leftTouchObj;
    public GameObject rightTouchObj;
    public SkeletonGraphic skeleton;
    public SkeletonGraphic deathSkeleton;

    public GameObject woodObj;
    public GameObject shadowObj;
    public GameObject timerObj;
    public GameObject countDownObj;
    public GameObject leftObj;
    public GameObject timeUpObj;
    public GameObject tipObj;
    public Text tipText;

    public Text topScoreText;
    public Text scoreText;
    public Text rewardText;
    public Text topScoreTitleText;
    public Text scoreTitleText;
    public Text rewardTitleText;

    public GameObject pauseObj;
    public Text pauseText;
    public GameObject ruleObj;
    public Text ruleText;

    public Transform hitRootTransform;

    private string[] m_DirectionName = new string[] { "Wood_ObjRight", "Wood_ObjMiddle", "Wood_ObjLeft" };

    /// <summary>
    /// The side the character last struck from; StartGame resets it to Left.
    /// </summary>
    private Direction m_CharacterDir;
    /// <summary>
    /// Direction and type that the next generated wood will use; m_PreviousWoodDir keeps only the
    /// last side other than Middle.
    /// </summary>
    private Direction m_NextWoodDir;
    private Direction m_PreviousWoodDir;
    private WoodType m_NextWoodType;

    /// <summary>
    /// The bottom wood, which is the one hit; it is kept equal to m_WoodList[0].
    /// </summary>
    private Wood m_CurrentWood;

    private List<Wood> m_WoodList = new List<Wood>();
    /// <summary>
    /// Maps each felled wood type to the scores earned, one entry per wood, and is passed to the
    /// result pop-up.
    /// </summary>
    private Dictionary<WoodType, List<int>> m_FinalWoodDict = new Dictionary<WoodType, List<int>>();

    private Sequence m_Sequence;
    private Sequence m_TipSequence;

    /// <summary>
    /// Subtracted from the current wood's hp on each valid strike.
    /// </summary>
    private int m_Damage = 1;

    /// <summary>
    /// Templates loaded in OnIn and cloned through the pool; hit clones share the template's
    /// parent.
    /// </summary>
    private GameObject m_SpeedParticleObj;
    private GameObject m_HitParticleObj;

    public MiniGame.GameType Type
    {
        get
        {
            return MiniGame.GameType.Game_1;
        }
    }

    public override void In()
    {
        // Starts the background load before the base panel transition runs.
        PreLoadResources();
        base.In();
    }

    private void PreLoadResources()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background", background_rawImage, () =>
        {
            // The background is only made opaque and the music only started once the asset has
            // arrived.
            Utility.SetAlpha(background_rawImage.transform, 1f);
            MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("MiniGame_BGM");
        });
    }

    protected override void OnIn()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadParticleEffectByPath("minigame/minigame_1/minigame_1_effect_02", (GameObject obj) =>
        {
            m_SpeedParticleObj = obj;
            m_SpeedParticleObj.transform.localScale = new Vector3(3f, 3f, 3f);
            m_SpeedParticleObj.SetActive(false);
        });

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadParticleEffectByPath("minigame/minigame_1/minigame_1_effect_01", (GameObject obj) =>
        {
            m_HitParticleObj = obj;
            m_HitParticleObj.transform.SetParent(hitRootTransform);
            m_HitParticleObj.transform.localScale = new Vector3(3f, 3f, 3f);
            m_HitParticleObj.SetActive(false);
        });

        // Each side touch area covers half the screen width and the full height, so a tap anywhere
        // picks a side.
        RectTransform leftRect = leftTouchObj.GetComponent<RectTransform>();
        leftRect.sizeDelta = new Vector2(Screen.width / 2f, Screen.height);

        RectTransform rightRect = rightTouchObj.GetComponent<RectTransform>();
        rightRect.sizeDelta = new Vector2(Screen.width / 2f, Screen.height);

        // All five buttons route to OnClick, which tells them apart by the sender object.
        EventListener.Get(touchObj).onClick += OnClick;
        EventListener.Get(leftTouchObj).onClick += OnClick;
        EventListener.Get(rightTouchObj).onClick += OnClick;
        EventListener.Get(pauseObj).onClick += OnClick;
        EventListener.Get(ruleObj).onClick += OnClick;

        MonoBehaviourSingleton<MiniGameManager>.Instance.Init(this);

        topScoreTitleText.text = Localization.GetString("805020291");
        scoreTitleText.text = Localization.GetString("805020292");
        rewardTitleText.text = Localization.GetString("805020293");
        scoreText.text = "0";
        rewardText.text = "0";
        tipText.text = Localization.GetString("805020349");
        topScoreText.text = MonoBehaviourSingleton<MiniGameManager>.Instance.TopScore.ToString();

        StartCoroutine(LoadSpine());
    }

    /// <summary>
    /// Hides the character until both Spine assets are loaded, then starts the intro.
    /// </summary>
    IEnumerator LoadSpine()
    {
        skeleton.gameObject.SetActive(false);

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine("118", skeleton, () =>
        {
            skeleton.Initialize(true);
        });

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadSpineEffect("battle_death_0", deathSkeleton, () =>
        {
            deathSkeleton.Initialize(true);
        });

        // AnimationState is only available after Initialize runs in the load callbacks, so waiting
        // on both keeps the Complete hooks and SetAnimation from touching a null state.
        yield return new WaitUntil(() => { return deathSkeleton.AnimationState != null && skeleton.AnimationState != null; });

        deathSkeleton.AnimationState.Complete += OnAnimationComplete;
        skeleton.AnimationState.Complete += OnAnimationComplete;
        skeleton.AnimationState.SetAnimation(0, "idle", true);

        skeleton.gameObject.SetActive(true);
        deathSkeleton.gameObject.SetActive(false);

        ShowRule();
        StartAnimation();
    }

    /// <summary>
    /// Handles completions from both skeletons, so animation names decide the branch; the looping
    /// "idle" matches no case and is ignored.
    /// </summary>
    private void OnAnimationComplete(TrackEntry entry)
    {
        switch (entry.Animation.Name)
        {
            case "hurt":
                // On "hurt", the character is frozen and swapped for the death effect at the same
                // position; that effect's "start" completion opens the result.
                skeleton.freeze = true;

                skeleton.gameObject.SetActive(false);
                deathSkeleton.transform.position = skeleton.transform.position;
                deathSkeleton.gameObject.SetActive(true);
                deathSkeleton.AnimationState.SetAnimation(0, "start", false);
                break;
            case "attack":
                // Strikes play "attack" at ten times speed, so normal speed is restored before
                // returning to idle.
                skeleton.timeScale = 1f;
                skeleton.AnimationState.SetAnimation(0, "idle", true);
                break;
            case "start":
                deathSkeleton.gameObject.SetActive(false);
                ShowResult();
                break;
        }

    }

    /// <summary>
    /// Waits 0.25 s, shows the touch banner, grows its background, then sets the prompt text and
    /// starts the endless pulse.
    /// </summary>
    private void StartAnimation()
    {
        Transform rect = Utility.GetComponent<Transform>(touchObj, "Background");

        m_Sequence = DOTween.Sequence();
        m_Sequence.AppendInterval(0.25f).AppendCallback(() =>
        {
            touchObj.SetActive(true);
            touchText.text = string.Empty;
        })
        .Append(rect.DOScale(new Vector3(30, 6, 0), 0.25f).SetEase(Ease.OutBack))
        .AppendCallback(() =>
        {
            TouchAnimation();
            touchText.text = Localization.GetString("805020286");
        });
    }

    /// <summary>
    /// Slides and fades the time-up image in, holds it for 2 s, slides it out to the right, and
    /// then opens the result.
    /// </summary>
    private void TimeUpAnimation()
    {
        Transform rect = Utility.GetComponent<Transform>(timeUpObj, "Background");
        Image timeUpImage = Utility.GetComponent<Image>(timeUpObj, "TimeUp_Image");

        m_Sequence = DOTween.Sequence();
        m_Sequence.AppendCallback(() =>
        {
            timeUpObj.SetActive(true);
        })
        .Append(rect.DOScale(new Vector3(30, 6, 0), 0.25f).SetEase(Ease.OutBack))
        .Join(timeUpImage.transform.DOLocalMoveX(0, 0.25f).SetEase(Ease.OutBack))
        .Join(timeUpImage.DOFade(1, 0.25f))
        .AppendInterval(2f)
        .Append(timeUpImage.transform.DOLocalMoveX(1400, 0.25f).SetEase(Ease.InBack))
        .Join(timeUpImage.DOFade(0, 0.25f))
        .AppendCallback(() =>
        {
            // Moves the image back to the left instantly so the next entrance slides in from the
            // same side.
            timeUpImage.transform.DOLocalMoveX(-1400, 0f);
            timeUpObj.SetActive(false);

            ShowResult();
        });
    }

    /// <summary>
    /// Each pass fades out over 0.25 s, waits 0.25 s, fades in over 0.25 s and waits 1 s, then
    /// calls itself again; the loop only stops when m_Sequence is killed on touch.
    /// </summary>
    private void TouchAnimation()
    {
        m_Sequence = DOTween.Sequence();
        m_Sequence.PrependCallback(() =>
        {
            touchObj.SetActive(true);
        })
        .Append(touchText.DOFade(0, 0.25f))
        .AppendInterval(0.25f)
        .Append(touchText.DOFade(1, 0.25f))
        .AppendInterval(1f)
        .AppendCallback(() =>
        {
            TouchAnimation();
        });
    }

    /// <summary>
    /// Builds the opening stack and shows the play UI; the first hint appears after 3 s unless a
    /// strike kills it first.
    /// </summary>
    public void StartGame()
    {
        m_CharacterDir = Direction.Left;
        countDownObj.SetActive(false);
        // The integer Range excludes 2, so the first wood is Right or Middle, never Left, where
        // the character starts.
        m_NextWoodDir = (Direction)UnityEngine.Random.Range(0, 2);
        m_PreviousWoodDir = m_NextWoodDir;

        // Opening woods are spawned ten times higher than their slots; WoodAnimation then drops
        // each to index*85. For example, index 4 starts at 3400 and lands at 340.
        for (int i = 0; i < 9; ++i)
        {
            WoodGenerator(true);
        }

        directionTouchObj.SetActive(true);
        timerObj.SetActive(true);
        leftObj.SetActive(true);

        Score(0);
        pauseObj.SetActive(true);

        WoodAnimation();

        m_TipSequence = DOTween.Sequence();
        m_TipSequence.AppendInterval(3)
        .AppendCallback(() =>
        {
            tipObj.SetActive(true);
        })
        .Append(tipObj.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack));
    }

    public void EndGame()
    {
        directionTouchObj.SetActive(false);

        // Resets the speed that a strike may have left at 10 so "hurt" plays at normal pace.
        skeleton.timeScale = 1f;
        skeleton.AnimationState.SetAnimation(0, "hurt", false);
    }

    public void TimeUp()
    {
        directionTouchObj.SetActive(false);
        TimeUpAnimation();
    }

    /// <summary>
    /// Shows one countdown step in about 1 s; count 4 shows the ready icon and any other value
    /// shows the matching number sprite, such as "game_number_3".
    /// </summary>
    public void CountDown(int count)
    {
        // Kills whatever m_Sequence holds, such as the previous step, so steps never overlap.
        if (m_Sequence != null && m_Sequence.IsPlaying())
        {
            m_Sequence.Kill();
        }

        Transform rect = Utility.GetComponent<Transform>(countDownObj, "Background");

        m_Sequence = DOTween.Sequence();
        m_Sequence
        .PrependCallback(() =>
        {
            string spriteName = count == 4 ? "battle_icon_ready" : ("game_number_" + count);
            countDownImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);

            // Starting transparent lets the fade-in run from zero; SetNativeSize fits the image to
            // the new sprite.
            countDownImage.color = new Color(1, 1, 1, 0);
            countDownImage.SetNativeSize();
        })
        .Append(rect.DOScale(new Vector3(30f, 4f, 0f), 0.25f))
        .Join(countDownImage.transform.DOLocalMoveX(0f, 0.25f).SetEase(Ease.OutBack))

        .Join(countDownImage.DOFade(1f, 0.25f))
        .AppendInterval(0.25f)
        .Append(countDownImage.transform.DOLocalMoveX(1400f, 0.25f).SetEase(Ease.InBack))
        .Join(countDownImage.DOFade(0f, 0.25f))
        .AppendCallback(() =>
        {
            // Parks the image at -1400 so the next step enters from the left again.
            countDownImage.transform.DOLocalMoveX(-1400, 0f);
        });
    }

    public void Score(int score)
    {
        scoreText.text = score.ToString();

        // Reward tiers: 100 or less gives 1, 101 to 400 gives 2, anything higher gives 3; for
        // example, 250 shows "2".
        if (score <= 100)
        {
            rewardText.text = "1";
        }
        else if (score > 100 && score <= 400)
        {
            rewardText.text = "2";
        }
        else
        {
            rewardText.text = "3";
        }
    }

    public void Timer(float timer)
    {
        TimeSpan t = TimeSpan.FromSeconds(timer);
        // Shows minutes and seconds only, with seconds truncated; for example, 75.4 shows "01:15".
        timerText.text = string.Format("{0}:{1}", t.Minutes.ToString("00"), t.Seconds.ToString("00"));
    }

    public void Fever(float value)
    {

    }

    public void StartFever()
    {

    }

    public void EndFever()
    {

    }

    public void Pause(bool isPaused)
    {
        // Only the sequence currently stored in m_Sequence is slowed or resumed; other running
        // tweens keep going.
        m_Sequence.timeScale = isPaused ? 0f : 1f;
    }

    private void ShowResult()
    {
        pauseObj.SetActive(false);
        // The result receives the game type and the per-type score lists.
        object[] param = { MiniGame.GameType.Game_1, m_FinalWoodDict, true };
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.MiniGameResult, param);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.MiniGameResult);
    }

    /// <summary>
    /// Replaces m_Sequence with a 0.1 s drop of every wood to its slot at index*85, has the bottom
    /// wood's AI play its attack, and shows the shadow when the drop ends.
    /// </summary>
    private void WoodAnimation()
    {
        if (m_Sequence != null && m_Sequence.IsPlaying())
        {
            m_Sequence.Kill();
        }

        m_Sequence = DOTween.Sequence();
        for (int i = 0; i < m_WoodList.Count; ++i)
        {
            if (i == 0)
            {
                Wood wood = m_WoodList[i];
                Game_1_AI ai = wood.gameObject.GetComponent<Game_1_AI>();

                ai.AttackAnimation();
            }

            m_Sequence.Join(m_WoodList[i].gameObject.transform.DOLocalMoveY(i * 85, 0.1f));
        }

        m_Sequence.AppendCallback(() => { shadowObj.SetActive(true); });
    }

    /// <summary>
    /// Any strike hides the hint, even before the game has started; the rest is ignored until
    /// MiniGameManager reports HasStarted.
    /// </summary>
    private void Attack(Direction direction)
    {
        if (m_TipSequence != null && m_TipSequence.IsPlaying())
        {
            m_TipSequence.Kill();
        }

        if (tipObj.activeSelf)
        {
            tipObj.SetActive(false);
        }

        if (!MonoBehaviourSingleton<MiniGameManager>.Instance.HasStarted)
        {
            return;
        }

        m_CharacterDir = direction;
        Transform trans = skeleton.gameObject.GetComponent<Transform>();

        Vector3 localScale = trans.localScale;
        skeleton.Skeleton.FlipX = direction == Direction.Right;
        trans.localScale = localScale;

        Vector3 localPosition = trans.localPosition;
        // Right (value 0) puts the character at x 230 and the other sides at -230.
        localPosition.x = (int)direction == 0 ? 230 : -230;
        trans.localPosition = localPosition;

        // Striking from the same side as the current wood ends the run before any damage is dealt.
        if (m_CurrentWood.direction == direction)
        {
            MonoBehaviourSingleton<MiniGameManager>.Instance.EndGame();
            return;
        }
        else
        {
            skeleton.timeScale = 10f;
            skeleton.AnimationState.SetAnimation(0, "attack", false);
            SpawnHitEffect(direction);

            // Damage needs the hp after this subtraction to pick the shake strength.
            m_CurrentWood.hp -= m_Damage;
            m_CurrentWood.Damage(m_CharacterDir);

            // At 0 hp the wood is scored, recorded, thrown, removed, and replaced by a new wood on
            // top.
            if (m_CurrentWood.hp <= 0)
            {
                MonoBehaviourSingleton<MiniGameManager>.Instance.AddScore(m_CurrentWood.score);

                if (!m_FinalWoodDict.ContainsKey(m_CurrentWood.woodType))
                {
                    m_FinalWoodDict.Add(m_CurrentWood.woodType, new List<int>());
                }

                m_FinalWoodDict[m_CurrentWood.woodType].Add(m_CurrentWood.score);

                m_CurrentWood.Destroy(m_CharacterDir, SPEED_OBJ_NAME, m_SpeedParticleObj);
                shadowObj.SetActive(false);

                m_WoodList.Remove(m_CurrentWood);

                WoodGenerator();

                // After the removal, the next wood is at index 0; if it faces the character's
                // side, the run ends at once.
                m_CurrentWood = m_WoodList[0];

                if (m_CurrentWood.direction == direction)
                {
                    MonoBehaviourSingleton<MiniGameManager>.Instance.EndGame();
                }

                WoodAnimation();
            }
        }
    }


    private void SpawnHitEffect(Direction direction)
    {
        // Range uses an exclusive upper bound for integers, so a Left hit lands at x -120 to -91
        // and a Right hit at 90 to 119, with y from -30 to 59.
        int x = direction == Direction.Left ? UnityEngine.Random.Range(-120, -90) : UnityEngine.Random.Range(90, 120);
        int y = UnityEngine.Random.Range(-30, 60);
        float value = UnityEngine.Random.Range(1.5f, 3f);
        // A negative x scale mirrors the effect for Right hits.
        float xValue = direction == Direction.Left ? value : -value;

        GameObject gameObj = MonoBehaviourSingleton<PoolManager>.Instance.Spawn(HIT_OBJ_NAME, m_HitParticleObj);
        gameObj.transform.SetParent(m_HitParticleObj.transform.parent);
        gameObj.transform.localScale = new Vector3(xValue, value, value);
        gameObj.transform.localPosition = new Vector3(x, y, 0);
        gameObj.SetActive(true);

        // Each hit clone goes back to the pool after 1.5 s.
        Sequence seq = DOTween.Sequence();
        seq
        .AppendInterval(1.5f)
        .AppendCallback(() =>
        {
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(HIT_OBJ_NAME, gameObj, true);
        });
    }

    /// <summary>
    /// The A and D keys strike like the touch halves; the sound plays even when Attack returns
    /// early.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            Attack(Direction.Left);

            PlayHitSound();
        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
            Attack(Direction.Right);
            PlayHitSound();
        }
    }

    private void PlayHitSound()
    {
        // The integer Range gives 1 to 8, choosing one of eight hit sounds.
        int random = UnityEngine.Random.Range(1, 9);
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("Game_1_Hit_" + random);
    }

    private void OnClick(GameObject obj)
    {
        if (obj == pauseObj || obj == ruleObj || obj == touchObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
        }
        else
        {
            PlayHitSound();
        }

        if (obj == touchObj)
        {
            // Unsubscribing and hiding the prompt means the countdown can only be started once.
            EventListener.Get(touchObj).onClick -= OnClick;
            obj.SetActive(false);

            // Stops the touch pulse loop before the countdown begins.
            if (m_Sequence != null && m_Sequence.IsPlaying())
            {
                m_Sequence.Kill();
            }

            countDownObj.SetActive(true);
            ruleObj.SetActive(false);

            MonoBehaviourSingleton<MiniGameManager>.Instance.StartCountDown();
        }
        else if (obj == leftTouchObj)
        {
            Attack(Direction.Left);
        }
        else if (obj == rightTouchObj)
        {
            Attack(Direction.Right);
        }
        else if (obj == pauseObj)
        {
            // Pause is forwarded only once the game has started.
            if (MonoBehaviourSingleton<MiniGameManager>.Instance.HasStarted)
            {
                MonoBehaviourSingleton<MiniGameManager>.Instance.Pause();
            }
        }
        else if (obj == ruleObj)
        {
            ShowRule();
        }
    }

    private void ShowRule()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.MiniGameRule, new object[] { MiniGame.GameType.Game_1 });
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.MiniGameRule);
    }

    /// <summary>
    /// Spawns a pooled wood using the pending direction and type, places it at the top of the
    /// stack, then rolls the pending values for the next wood.
    /// </summary>
    private void WoodGenerator(bool isFirst = false)
    {
        GameObject clone = MonoBehaviourSingleton<PoolManager>.Instance.Spawn(OBJ_NAME, woodObj);
        clone.transform.SetParent(woodObj.transform.parent);
        Game_1_AI ai = clone.GetComponent<Game_1_AI>();
        ai.SetInfo(m_NextWoodType, m_NextWoodDir);
        Wood wood = new Wood(name, clone, m_NextWoodDir, m_NextWoodType);
        // For example, after a felled wood leaves 8 in the list, the new one is placed at 680,
        // which is already its slot, so the following drop leaves it there.
        int y = isFirst ? 10 : 1;
        clone.transform.localPosition = new Vector3(0, m_WoodList.Count * 85 * y, 0);
        clone.SetActive(true);

        m_WoodList.Add(wood);

        // Only the first wood of a run becomes current here; later replacements are set in Attack.
        if (m_WoodList.Count == 1)
        {
            m_CurrentWood = wood;
        }

        // The last side other than Middle is remembered so that GetNextDirection can repeat or
        // switch it after a Middle.
        m_NextWoodDir = GetNextDirection(m_NextWoodDir);
        if (m_NextWoodDir != Direction.Middle)
        {
            m_PreviousWoodDir = m_NextWoodDir;
        }

        m_NextWoodType = GetNextWoodType();
    }

    /// <summary>
    /// After a side wood, the next is always Middle, so two side woods are never adjacent. After a
    /// Middle, the next stays Middle with odds of 40, 30 or 10 percent by difficulty; otherwise it
    /// switches from the last side with odds of 60, 70 or 90 percent, or repeats it. On Normal:
    /// Middle 30%, switch 49%, repeat 21%.
    /// </summary>
    private Direction GetNextDirection(Direction previousDir)
    {
        if (previousDir == Direction.Middle)
        {
            MiniGame.Difficulty diff = MonoBehaviourSingleton<MiniGameManager>.Instance.CurrentDifficulty;

            int odds = diff == MiniGame.Difficulty.Easy ? 40 : diff == MiniGame.Difficulty.Normal ? 30 : 10;
            int random = UnityEngine.Random.Range(0, 100);

            if (random < odds)
            {
                return Direction.Middle;
            }
            else
            {
                odds = diff == MiniGame.Difficulty.Easy ? 60 : diff == MiniGame.Difficulty.Normal ? 70 : 90;
                random = UnityEngine.Random.Range(0, 100);

                if (random < odds)
                {
                    // When no side has been remembered yet, any value other than Right switches to
                    // Right.
                    return m_PreviousWoodDir == Direction.Right ? Direction.Left : Direction.Right;
                }
                else
                {
                    return m_PreviousWoodDir;
                }
            }
        }
        else
        {
            return Direction.Middle;
        }
    }

    /// <summary>
    /// Rolls 0 to 99: below 10 is Red (10%), 10 to 29 is Blue (20%), and the rest is Black (70%).
    /// </summary>
    private WoodType GetNextWoodType()
    {
        int random = UnityEngine.Random.Range(0, 100);

        if (random < 10)
        {
            return WoodType.Red;
        }
        else if (random >= 10 && random < 30)
        {
            return WoodType.Blue;
        }
        else
        {
            return WoodType.Black;
        }
    }
}
