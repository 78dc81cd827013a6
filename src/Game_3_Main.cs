/*
 * Runs the archery mini game: a press on the screen fires a pooled arrow from the archer toward
 * that point, while pooled enemies spawn on a repeating timer. In loads the background and music,
 * and OnIn wires the three buttons and registers this panel with MiniGameManager. OnIn then starts
 * LoadSpine, which shows the rules and the touch prompt only after both skeletons are ready.
 * Tapping the prompt starts the manager's countdown, and the public IMiniGame members (StartGame,
 * CountDown, Timer, Score, Pause, TimeUp, EndGame) carry the game from there. Each enemy death
 * adds its score to m_FinalAIDict, which the result popup receives after TimeUp's two-second
 * banner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game_3 射箭: 點擊處為目標, 弓手 (Game_3_CharacterControl) 射出箭 (Game_3_Arrow), 射中由下往上飛過的敵人 (Game_3_AI) 得分;
/// 由MiniGameManager控制流程 (倒數, 計時, 暫停, 時間到)
/// </summary>
public class Game_3_Main : GamePanel, IMiniGame
{
	/// <summary>
	/// Pool keys. The same key is passed to the pooled Game_3_AI or Game_3_Arrow so that each can
	/// return itself to the pool under that name.
	/// </summary>
	private const string AI_OBJ_NAME = "Game_3_Main_AI";
	private const string ARROW_OBJ_NAME = "Game_3_Main_Arrow";

	public RawImage background_rawImage;
	public Game_3_CharacterControl characterControl;
	/// <summary>
	/// Template cloned by PoolManager for every enemy. Spawning can only start after the touch
	/// prompt appears, and LoadSpine shows that prompt only after this skeleton has loaded.
	/// </summary>
	public SkeletonGraphic aiSkeleton;
	public GameObject arrowObj;

	public GameObject touchObj;
	public Text touchText;
	public GameObject countDownObj;
	public Image countDownImage;
	public GameObject timerObj;
	public Text timerText;
	public GameObject timeUpObj;
	public GameObject leftObj;
	public GameObject tipObj;
	public Text tipText;

	public Text topScoreText;
	public Text scoreText;
	public Text rewardText;
	public Text topScoreTitleText;
	public Text scoreTitleText;
	public Text rewardTitleText;

	public GameObject pauseObj;
	public GameObject ruleObj;

	/// <summary>
	/// Holds whichever timed sequence is current: first the self-rescheduling spawn loop, then
	/// after TimeUp the time-up banner. Pause, TimeUp and EndGame all act on the one stored here.
	/// </summary>
	private Sequence m_Sequence;
	/// <summary>
	/// Shows the tip three seconds after StartGame; the first shot kills it if it is still pending.
	/// </summary>
	private Sequence m_TipSequence;

	/// <summary>
	/// Damage passed to every arrow in Shoot.
	/// </summary>
	private int m_Damage = 1;

	/// <summary>
	/// Every distinct enemy instance spawned so far, kept so that Pause reaches all of them. The
	/// pool hands back reused components, hence the Contains check before Add.
	/// </summary>
	private List<Game_3_AI> m_AIList = new List<Game_3_AI>();
	/// <summary>
	/// Enemy type mapped to the score of each enemy of that type that died, in order of death. This
	/// same dictionary object is passed to the result popup.
	/// </summary>
	private Dictionary<MiniGame.AIType, List<int>> m_FinalAIDict = new Dictionary<MiniGame.AIType, List<int>>();

	public MiniGame.GameType Type
	{
		get
		{
			return MiniGame.GameType.Game_3;
		}
	}

	public override void In()
	{
		// The background alpha and the music change only in the load's completion callback, not
		// when In returns.
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background", background_rawImage, () =>
		{
			Utility.SetAlpha(background_rawImage.transform, 1f);
			MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("MiniGame_BGM");
		});
		base.In();
	}

	protected override void OnIn()
	{
		// All three buttons share OnClick, which branches on the clicked object.
		EventListener.Get(touchObj).onClick += OnClick;
		EventListener.Get(pauseObj).onClick += OnClick;
		EventListener.Get(ruleObj).onClick += OnClick;

		MonoBehaviourSingleton<MiniGameManager>.Instance.Init(this);

		topScoreTitleText.text = Localization.GetString("805020291");
		scoreTitleText.text = Localization.GetString("805020292");
		rewardTitleText.text = Localization.GetString("805020293");
		scoreText.text = "0";
		rewardText.text = "0";
		tipText.text = Localization.GetString("805020351");
		topScoreText.text = MonoBehaviourSingleton<MiniGameManager>.Instance.TopScore.ToString();

		StartCoroutine(LoadSpine());
	}

	IEnumerator LoadSpine()
	{
		SkeletonGraphic skeleton = characterControl.m_Skeleton;
		// Both loads start before the wait. Each callback calls Initialize(true), which builds
		// that skeleton's AnimationState, and the WaitUntil polls every frame until both exist, so
		// the two loads may finish in either order.
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine("118", skeleton, () =>
		{
			skeleton.Initialize(true);
		});

		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine("117", aiSkeleton, () =>
		{
			aiSkeleton.Initialize(true);
		});

		yield return new WaitUntil(() => { return skeleton.AnimationState != null && aiSkeleton.AnimationState != null; });

		skeleton.AnimationState.SetAnimation(0, "idle", true);
		characterControl.SetBone();

		// The rule popup and the touch prompt appear only here, so the player cannot start a game
		// before both skeletons can animate.
		ShowRule();
		touchObj.SetActive(true);
		touchText.text = Localization.GetString("805020286");
	}

	public void StartGame()
	{
		countDownObj.SetActive(false);
		timerObj.SetActive(true);
		leftObj.SetActive(true);
		pauseObj.SetActive(true);

		// Resets the score and reward display to 0 and spawns the first enemy with no delay.
		Score(0);
		StartSpawn(0f);

		m_TipSequence = DOTween.Sequence();
		m_TipSequence.AppendInterval(3f).AppendCallback(() =>
		{
			tipObj.SetActive(true);
		});
	}

	private void StartSpawn(float delay)
	{
		// Each callback spawns one enemy and then calls StartSpawn again, which replaces
		// m_Sequence with a fresh sequence. Difficulty is read again every time: Easy waits a
		// random 2–3 s, Normal 1–2 s, and any other difficulty 0.5–1 s. A difficulty change
		// therefore applies from the next gap.
		m_Sequence = DOTween.Sequence();
		m_Sequence.AppendInterval(delay).AppendCallback(() =>
		{
			AIGenerator();

			MiniGame.Difficulty difficulty = MonoBehaviourSingleton<MiniGameManager>.Instance.CurrentDifficulty;
			StartSpawn(difficulty == MiniGame.Difficulty.Easy ? UnityEngine.Random.Range(2f, 3f) : difficulty == MiniGame.Difficulty.Normal ? UnityEngine.Random.Range(1f, 2f) : UnityEngine.Random.Range(0.5f, 1f));
		});
	}

	private void AIGenerator()
	{
		GameObject aiObj = MonoBehaviourSingleton<PoolManager>.Instance.Spawn(AI_OBJ_NAME, aiSkeleton.gameObject);
		aiObj.SetActive(true);

		MiniGame.Difficulty difficulty = MonoBehaviourSingleton<MiniGameManager>.Instance.CurrentDifficulty;
		// Random.Range(0, 100) returns 0–99, and a roll must exceed minValue to change the type.
		// Easy (80) gives rolls 81–99, so 19 in 100 enemies are not Small; Normal gives 29 and any
		// other difficulty 39. The integer Random.Range(1, 3) excludes its upper bound, so the
		// cast gets only the values 1 or 2.
		int minValue = difficulty == MiniGame.Difficulty.Easy ? 80 : (difficulty == MiniGame.Difficulty.Normal ? 70 : 60);
		MiniGame.AIType type = MiniGame.AIType.Small;
		if (UnityEngine.Random.Range(0, 100) > minValue)
		{
			type = (MiniGame.AIType)UnityEngine.Random.Range(1, 3);
		}

		Game_3_AI ai = aiObj.GetComponent<Game_3_AI>().NewAI(AI_OBJ_NAME, type, OnAIDeath);
		if (!m_AIList.Contains(ai))
		{
			m_AIList.Add(ai);
		}
		ai.Ready();
	}

	/// <summary>
	/// The list for a type is created at that type's first death. Equal scores are all kept, so two
	/// deaths scoring 10 give [10, 10].
	/// </summary>
	private void OnAIDeath(Game_3_AI ai)
	{
		if (!m_FinalAIDict.ContainsKey(ai.Type))
		{
			m_FinalAIDict.Add(ai.Type, new List<int>());
		}
		m_FinalAIDict[ai.Type].Add(ai.Score);
	}

	/// <summary>
	/// 從弓手射向點擊處 (箭沿自己的上方飛行)
	/// </summary>
	private void Shoot(Vector3 targetPos)
	{
		GameObject arrow = MonoBehaviourSingleton<PoolManager>.Instance.Spawn(ARROW_OBJ_NAME, arrowObj);
		// Copying the arrow's z keeps the direction in the XY plane. LookRotation with
		// Vector3.forward as forward then turns the arrow's local up toward the target.
		targetPos.z = arrow.transform.position.z;
		arrow.transform.rotation = Quaternion.LookRotation(Vector3.forward, targetPos - arrow.transform.position);
		arrow.GetComponent<Game_3_Arrow>().Shoot(targetPos, ARROW_OBJ_NAME, m_Damage);
	}

	private void Update()
	{
		// Presses are ignored until the manager reports the game has started. GetMouseButtonDown
		// fires once per press, so one press fires one arrow.
		if (!MonoBehaviourSingleton<MiniGameManager>.Instance.HasStarted || !Input.GetMouseButtonDown(0))
		{
			return;
		}

		if (m_TipSequence != null && m_TipSequence.IsPlaying())
		{
			m_TipSequence.Kill();
		}
		tipObj.SetActive(false);

		// The world z from ScreenToWorldPoint does not matter, because Shoot replaces it with the
		// arrow's z.
		Shoot(Camera.main.ScreenToWorldPoint(Input.mousePosition));
	}

	public void CountDown(int count)
	{
		// 4 selects the ready sprite and any other count selects a numbered sprite, so 3 loads
		// "game_number_3". SetNativeSize resizes the image to each sprite.
		string spriteName = count == 4 ? "battle_icon_ready" : ("game_number_" + count);
		countDownImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
		countDownImage.SetNativeSize();
	}

	public void Timer(float timer)
	{
		// Only the minute and second components are shown, each with two digits, and fractions are
		// dropped: 75.6 shows "01:15". The hours component is dropped too, so 3725 shows "02:05".
		TimeSpan t = TimeSpan.FromSeconds(timer);
		timerText.text = string.Format("{0}:{1}", t.Minutes.ToString("00"), t.Seconds.ToString("00"));
	}

	public void Score(int score)
	{
		scoreText.text = score.ToString();
		// Reward tier: up to 100 gives 1, 101–400 gives 2, and above 400 gives 3. For example 250
		// gives 2; zero and negative scores give 1.
		rewardText.text = (score <= 100 ? 1 : score <= 400 ? 2 : 3).ToString();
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
		// A time scale of 0 freezes the pending spawn delay without losing the time already
		// elapsed. Every enemy ever spawned is then paused or resumed.
		m_Sequence.timeScale = isPaused ? 0f : 1f;

		foreach (Game_3_AI ai in m_AIList)
		{
			ai.Pause(isPaused);
		}
	}

	public void TimeUp()
	{
		// Killing the spawn loop stops further enemies. m_Sequence is then reused for the banner:
		// show, wait 2 s, hide, show the result.
		m_Sequence.Kill();

		m_Sequence = DOTween.Sequence();
		m_Sequence.AppendCallback(() =>
		{
			timeUpObj.SetActive(true);
		})
		.AppendInterval(2f)
		.AppendCallback(() =>
		{
			timeUpObj.SetActive(false);
			ShowResult();
		});
	}

	public void EndGame()
	{
		m_Sequence.Kill();
	}

	private void ShowResult()
	{
		pauseObj.SetActive(false);
		// m_FinalAIDict goes in by reference, together with the game type and a true flag.
		object[] param = { MiniGame.GameType.Game_3, m_FinalAIDict, true };
		MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.MiniGameResult, param);
		MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.MiniGameResult);
	}

	private void ShowRule()
	{
		MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.MiniGameRule, new object[] { MiniGame.GameType.Game_3 });
		MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.MiniGameRule);
	}

	private void OnClick(GameObject obj)
	{
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");

		if (obj == touchObj)
		{
			// Unsubscribing and hiding the prompt stop a second tap from starting the countdown
			// again. The rule button is hidden once the countdown begins.
			EventListener.Get(touchObj).onClick -= OnClick;
			obj.SetActive(false);
			countDownObj.SetActive(true);
			ruleObj.SetActive(false);

			MonoBehaviourSingleton<MiniGameManager>.Instance.StartCountDown();
		}
		else if (obj == pauseObj)
		{
			// Pause requests before the game has started are ignored.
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
}
