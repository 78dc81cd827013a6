/*
 * Runs a hammer mini game in which characters rise out of seven holes and are tapped to score.
 * Entering the panel loads the background layers, music, hit effects and three character
 * skeletons, and lays out the holes. Once every skeleton is ready it shows the rule popup and a
 * blinking touch prompt. Tapping the prompt hands control to MiniGameManager, which calls back
 * into the countdown, timer, score, fever and time-up methods here. While playing, a
 * self-rescheduling DOTween sequence spawns pooled characters into empty holes. Clicks on a
 * character apply damage, record each defeated character's type and score, and spawn a pooled
 * hammer and hit effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;

using DG.Tweening;
using DG.Tweening.Core;

// 華麗戰鎚
public class Game_2_Main : GamePanel, IMiniGame {

	public RawImage backgroundSky_rawImage;
	public RawImage backgroundFarland_rawImage;
	public RawImage backgroundLand_rawImage;

	public SkeletonGraphic skeleton_1;
	public SkeletonGraphic skeleton_2;
	public SkeletonGraphic skeleton_3;

	public GameObject[] feverEffectObjs;

	public GameObject hammerObj;

	public GameObject tipObj;
	public GameObject touchObj;
	public Text touchText;

	public Text timerText;
	public GameObject timeUpObj;

	public GameObject holes;
	public GameObject holeObj;
	public Transform rootAITransform;

	public GameObject leftObj;

	public GameObject countDownObj;
	public Image countDownImage;

	public GameObject timerObj;

	public Text highScoreText;
	public Text scoreText;
	public Text rewardText;

	public Text highScoreTitleText;
	public Text scoreTitleText;
	public Text rewardTitleText;

	public Text tipText;

	public GameObject ruleObj;
	public Text ruleText;

	public GameObject pauseObj;
	public Text pauseText;

	private const string HOLE_OBJ_NAME = "Game_2_Main_Hole";
	private const string CHARACTER_1_NAME = "Game_2_Main_Character_1";
	private const string CHARACTER_2_NAME = "Game_2_Main_Character_2";
    private const string CHARACTER_3_NAME = "Game_2_Main_Character_3";
	private const string HAMMER_OBJ_NAME = "Game_2_Main_Hammer";

	/// <summary>
	/// Holds the most recently built main-flow animation: touch prompt, countdown, fever-bar fade,
	/// spawn step or time-up. Each builder overwrites it, so Pause, TimeUp and EndGame act only on
	/// whichever is current.
	/// </summary>
	private Sequence m_Sequence;
	private Sequence m_TipSequence;
	private Sequence m_FeverSequence;
	private Sequence m_EffectSequence;

	public Image feverBar;
	public Image feverBarEmpty;
	public GameObject feverBarObj;

	/// <summary>
	/// Lists the scores of defeated characters for each hole type. OnClick appends to it and
	/// ShowResult passes it to the result popup.
	/// </summary>
	private Dictionary<MiniGame.HoleType, List<int>> m_FinalHoleDict = new Dictionary<MiniGame.HoleType, List<int>> ();

	/// <summary>
	/// The same value is passed both to the character's Damage call and to the hammer's Hit call.
	/// </summary>
	private int m_Damage = 1;

	private List<Transform> m_HoleTransList = new List<Transform> ();
	/// <summary>
	/// Local positions for the seven holes, read by index in HoleGenerator, whose loop runs exactly
	/// seven times.
	/// </summary>
	private Vector3[] m_HoleTransArray = new Vector3[] {
		new Vector3 (90f, 15f, 0f),
		new Vector3 (610f, 160f, 0f),
		new Vector3 (-650f, 65f, 0f),
		new Vector3 (680f, -80f, 0f),
		new Vector3 (190f, -215f, 0f),
		new Vector3 (-340f, -150f, 0f),
		new Vector3 (-700f, -350f, 0f),
	};

	/// <summary>
	/// One pool key shared by the normal and fever hit-effect templates.
	/// </summary>
	private const string m_EffectName = "HIT_EFFECT";

	private GameObject m_NormalHitEffect;
	private GameObject m_FeverHitEffect;

	/// <summary>
	/// Characters that can still be paused; each is removed once a click defeats it.
	/// </summary>
	private List<Game_2_AI> m_AIList = new List<Game_2_AI> ();

	public MiniGame.GameType Type {
		get {
			return MiniGame.GameType.Game_2;
		}
	}

    public override void In() {
		// Backgrounds and music start loading before the base panel's In runs.
		PreLoadResources ();
		base.In ();
	}

	private void PreLoadResources() {
		// Each layer is made visible and placed only inside its own load callback, so the three
		// layers appear independently as their assets arrive.
		AssetBundleManager.Instance.LoadBackground ("combat_bg00901_3", this.backgroundSky_rawImage,()=>{
			Utility.SetAlpha(backgroundSky_rawImage.transform,1,null);
			this.backgroundSky_rawImage.transform.localPosition = new Vector3(-10,400,0);
			this.backgroundSky_rawImage.transform.localScale = new Vector3(2,2,1);
		});

		AssetBundleManager.Instance.LoadBackground ("combat_bg00901_2", this.backgroundFarland_rawImage,()=>{
			Utility.SetAlpha(backgroundFarland_rawImage.transform,1,null);
			this.backgroundFarland_rawImage.transform.localPosition = new Vector3(-10,209,0);
			this.backgroundFarland_rawImage.transform.localScale = new Vector3(2,2,1);
		});

		AssetBundleManager.Instance.LoadBackground ("combat_bg00901_1", this.backgroundLand_rawImage,()=>{
			Utility.SetAlpha(backgroundLand_rawImage.transform,1,null);
			this.backgroundLand_rawImage.transform.localPosition = new Vector3(-10,-135,0);
			this.backgroundLand_rawImage.transform.localScale = new Vector3(2,2,1);
		});

		AudioManager.Instance.PlayBGMSmooth("MiniGame_BGM", true);
	}

    protected override void OnIn() {
		// Both hit-effect templates arrive asynchronously and are kept inactive; HitEffect later
		// spawns pooled copies from whichever template matches the fever state.
		AssetBundleManager.Instance.LoadParticleEffectByPath ("minigame/minigame_2/minigame_hammer_hit_effect", (GameObject obj) => {
			m_NormalHitEffect = obj;
			m_NormalHitEffect.transform.localScale = Vector3.one;
			m_NormalHitEffect.SetActive(false);
		});

		AssetBundleManager.Instance.LoadParticleEffectByPath ("minigame/minigame_2/minigame_hammer_hit_big_effect", (GameObject obj) => {
			m_FeverHitEffect = obj;
			m_FeverHitEffect.transform.localScale = Vector3.one;
			m_FeverHitEffect.SetActive(false);
		});

		// One OnClick handler serves the touch prompt, the rule button and the pause button;
		// spawned characters are routed to it as well.
		EventListener.Get (touchObj).onClick += OnClick;
		EventListener.Get (ruleObj).onClick += OnClick;
		EventListener.Get (pauseObj).onClick += OnClick;


		MiniGameManager.Instance.Init(this);

		highScoreTitleText.text = Localization.GetString("805020291");
		scoreTitleText.text = Localization.GetString("805020292");
		rewardTitleText.text = Localization.GetString("805020293");

		tipText.text = Localization.GetString("805020350");

		scoreText.text = "0";
		rewardText.text = "0";

		highScoreText.text = MiniGameManager.Instance.TopScore.ToString();

		holes.SetActive (true);
		// Must run before any spawning, because AIGenerator chooses its parent from the hole list
		// filled here.
		this.HoleGenerator ();

		StartCoroutine (LoadSpine ());
	}

	/// <summary>
	/// After 3 seconds the tip appears and scales to 1 with an overshoot. The sequence is kept
	/// separately so the first character click can cancel it.
	/// </summary>
	private void TipAnimation() {
		m_TipSequence = DOTween.Sequence ();
		m_TipSequence.AppendInterval (3f).AppendCallback (() => {
			tipObj.SetActive(true);
		}).Append(tipObj.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack));
	}

	/// <summary>
	/// After 0.25 s the banner appears with empty text and its background stretches to (30, 6).
	/// Only then is the prompt text set and the blink loop started.
	/// </summary>
	private void StartAnimation() {
		Transform background = Utility.GetComponent<Transform> (touchObj, "Background");

		m_Sequence = DOTween.Sequence ();
		m_Sequence.AppendInterval (0.25f).AppendCallback (() => {
			touchObj.SetActive(true);
			touchText.text = string.Empty;
		}).Append(background.DOScale(new Vector3(30f, 6f, 0f), 0.25f).SetEase(Ease.OutBack)).AppendCallback(() => {
			this.TouchAnimation();
			touchText.text = Localization.GetString("805020286");
		});
	}

	/// <summary>
	/// All three loads start at once. The coroutine then checks every frame until each skeleton has
	/// an AnimationState, which exists only after its Initialize callback, and only then shows the
	/// rule and the prompt.
	/// </summary>
	private IEnumerator LoadSpine() {
		AssetBundleManager.Instance.LoadCharacterSpine ("117", skeleton_1, ()=>{
			skeleton_1.Initialize(true);
		});

		AssetBundleManager.Instance.LoadCharacterSpine ("157", skeleton_2, ()=>{
			skeleton_2.Initialize(true);
		});

        AssetBundleManager.Instance.LoadCharacterSpine("117_Gold", skeleton_3, () => {
            skeleton_3.Initialize(true);
        });

        yield return new WaitUntil (() => {
			return skeleton_1.AnimationState != null && skeleton_2.AnimationState != null && skeleton_3.AnimationState != null;
		});

		ShowRule ();
		StartAnimation ();
	}

	/// <summary>
	/// Fades out for 0.25 s, holds 0.25 s, fades in for 0.25 s and holds 1 s, then rebuilds itself.
	/// This 1.75 s blink repeats until m_Sequence is killed, which the touch click does.
	/// </summary>
	private void TouchAnimation() {
		m_Sequence = DOTween.Sequence ();
		m_Sequence.Append (touchText.DOFade (0f, 0.25f)).AppendInterval (0.25f).Append (touchText.DOFade (1f, 0.25f)).AppendInterval (1f).AppendCallback (()=>{
			this.TouchAnimation();
		});
	}

	private void InFeverbarAnimation() {
		feverBarObj.SetActive (true);

		m_Sequence = DOTween.Sequence ();
		m_Sequence.Append (feverBarEmpty.DOFade (1f, 0.25f));
	}

	/// <summary>
	/// Each pooled clone becomes a sibling of the holeObj template. Its "Image" child is recorded
	/// because characters are parented under it.
	/// </summary>
	private void HoleGenerator() {
		for (int i = 0; i < 7; i++) {
			GameObject holeObject = PoolManager.Instance.Spawn (HOLE_OBJ_NAME, this.holeObj);
			holeObject.transform.SetParent (holeObj.transform.parent);
			holeObject.transform.localPosition = m_HoleTransArray [i];
			holeObject.transform.localScale = Vector3.one;
			holeObject.SetActive (true);

			m_HoleTransList.Add (holeObject.transform.Find ("Image"));
		}
	}

	private void AIGenerator(float aiDelay) {
		List<Transform> availableTransList = new List<Transform> ();
		foreach (Transform trans in m_HoleTransList) {
			// A hole counts as free when its Image has no children, so at most one character
			// occupies each hole.
			if (trans.childCount == 0) {
				availableTransList.Add (trans);
			}
		}

		if (availableTransList.Count == 0) {
			return;
		}

		Transform rootTrans = availableTransList [UnityEngine.Random.Range (0, availableTransList.Count)];

		MiniGame.Difficulty difficulty = MiniGameManager.Instance.CurrentDifficulty;
		// Random.Range(0, 100) yields 0 to 99. On Easy only 81 to 99 (19 of 100) leave Fire, on
		// Normal 71 to 99 and on Hard 61 to 99. A non-Fire roll then picks type value 1 or 2.
		int minValue = difficulty == MiniGame.Difficulty.Easy ? 80 : (difficulty == MiniGame.Difficulty.Normal ? 70 : 60);
		MiniGame.HoleType type = MiniGame.HoleType.Fire;
		if (UnityEngine.Random.Range (0, 100) > minValue) {
			type = (MiniGame.HoleType)UnityEngine.Random.Range (1, 3);
		}

		// During fever every spawn is Gold, whatever the roll.
		if (MiniGameManager.Instance.IsFever) {
			type = MiniGame.HoleType.Gold;
		}

		// Ghost maps to character 2, Gold to character 3 and any other type to character 1. The
		// pool key and the template skeleton are chosen in step.
		string path = type == MiniGame.HoleType.Ghost ? CHARACTER_2_NAME : (type == MiniGame.HoleType.Gold ? CHARACTER_3_NAME : CHARACTER_1_NAME); 
		GameObject go = type == MiniGame.HoleType.Ghost ? skeleton_2.gameObject : (type == MiniGame.HoleType.Gold ? skeleton_3.gameObject : skeleton_1.gameObject);
		GameObject aiObj = PoolManager.Instance.Spawn (path, go);
		aiObj.transform.SetParent (rootTrans);
		aiObj.transform.localScale = Vector3.one;
		aiObj.transform.localPosition = new Vector3 (0f, -415f, 0f);
		aiObj.SetActive(true);

		// Plain assignment replaces any earlier handler, so a pooled object that is reused never
		// carries stacked click handlers.
		EventListener.Get (aiObj).onClick = OnClick;

		Game_2_AI ai = aiObj.GetComponent<Game_2_AI> ();
		ai.NewAI (path, aiDelay, type, rootAITransform);
		m_AIList.Add (ai);
		ai.Ready ();
	}

	/// <summary>
	/// Each run waits for delay, spawns one character and schedules the next run. With integer
	/// arguments Easy waits 1 or 2 s and Normal 0 or 1 s, while Hard waits a float between 0 and 1.
	/// Fever replaces the wait with 0 to 1 s and the character delay with 1 s. Any difficulty
	/// outside the three cases ends the chain.
	/// </summary>
	private void StartSpawn(float delay, float aiDelay = 2f) {
		if (MiniGameManager.Instance.IsFever) {
			delay = UnityEngine.Random.Range (0f, 1f);
			aiDelay = 1f;
		}

		MiniGame.Difficulty difficulty = MiniGameManager.Instance.CurrentDifficulty;
		m_Sequence = DOTween.Sequence();
		m_Sequence.AppendInterval (delay).AppendCallback (() => {
			this.AIGenerator(aiDelay);

			switch (difficulty) {
			case MiniGame.Difficulty.Easy:
				this.StartSpawn(UnityEngine.Random.Range(1, 3), 2f);
				break;
			case MiniGame.Difficulty.Normal:
				this.StartSpawn(UnityEngine.Random.Range(0, 2), 1f);
				break;
			case MiniGame.Difficulty.Hard:
				this.StartSpawn(UnityEngine.Random.Range(0f, 1f), 0.75f);
				break;
			}
		});
	}

    public void StartGame() {
		countDownObj.SetActive (false);
		timerObj.SetActive (true);

		// The spawn chain starts immediately. InFeverbarAnimation below then overwrites m_Sequence
		// with the fever-bar fade until the first spawn step reassigns it.
		this.StartSpawn (0,2);
		Fever (0f);

		this.InFeverbarAnimation ();

		pauseObj.SetActive (true);
		leftObj.SetActive (true);

		this.TipAnimation ();
	}

	/// <summary>
	/// A count of 4 shows the ready icon; any other count shows the matching number sprite. The
	/// image slides to x 0 while fading in over 0.25 s, holds 0.25 s, exits to x 1400 while fading
	/// out, then snaps to -1400 so the next count enters from the left.
	/// </summary>
	public void CountDown(int count) {
		if (m_Sequence != null && m_Sequence.IsPlaying ()) {
			m_Sequence.Kill ();
		}

		Transform background = Utility.GetComponent<Transform>(countDownObj, "Background");

		m_Sequence = DOTween.Sequence ();
		m_Sequence.PrependCallback (() => {
			string fileName = count == 4 ? "battle_icon_ready" : "game_number_" + count;
			countDownImage.sprite = SpriteManager.Instance.LoadSprite (fileName);
			countDownImage.color = new Color (1f, 1f, 1f, 0f);
			countDownImage.SetNativeSize ();
		}).Join(background.DOScale(new Vector3(30f, 4f, 0f), 0.25f)).Join(countDownImage.transform.DOLocalMoveX(0f, 0.25f).SetEase(Ease.OutBack)).Join(countDownImage.DOFade(1f, 0.25f)).AppendInterval(0.25f).Append(countDownImage.transform.DOLocalMoveX(1400f, 0.25f).SetEase(Ease.InBack)).Join(countDownImage.DOFade(0f, 0.25f)).AppendCallback(() => {
			countDownImage.transform.DOLocalMoveX(-1400f, 0f);
		});
	}

	/// <summary>
	/// The image stays for 2 seconds, and the result popup opens only after the exit slide
	/// finishes.
	/// </summary>
	private void TimeUpAnimation() {
		Transform background = Utility.GetComponent<Transform>(timeUpObj, "Background");
		Image timeUpImage = Utility.GetComponent<Image> (timeUpObj, "TimeUp_Image");

		m_Sequence = DOTween.Sequence ();
		m_Sequence.AppendCallback (() => {
			timeUpObj.SetActive(true);
		}).Append(background.DOScale(new Vector3(30f, 6f, 0f), 0.25f).SetEase(Ease.OutBack)).Join(timeUpImage.transform.DOLocalMoveX(0f, 0.25f).SetEase(Ease.OutBack)).Join(timeUpImage.DOFade(1f, 0.25f)).AppendInterval(2f).Append(timeUpImage.transform.DOLocalMoveX(1400f, 0.25f).SetEase(Ease.InBack)).Join(timeUpImage.DOFade(0f, 0.25f)).AppendCallback(() => {
			timeUpImage.transform.DOLocalMoveX(-1400f, 0f);
			timeUpObj.SetActive(false);

			this.ShowResult();
		});
	}

	public void EndGame() {
		m_Sequence.Kill ();
	}

	private void ShowResult() {
		pauseObj.SetActive (false);

		// The result popup receives the game type, the defeated-score dictionary and a true flag.
		object[] args = new object[] {
			MiniGame.GameType.Game_2,
			m_FinalHoleDict,
			true
		};

		PanelManager.Instance.SetPopPanelInfo (ENUM.PopPanelType.MiniGameResult, args);
		PanelManager.Instance.ShowPopPanel (ENUM.PopPanelType.MiniGameResult);
	}

	public void TimeUp() {
		// Killing the current spawn step before building the time-up animation stops any further
		// characters from spawning.
		m_Sequence.Kill ();
		this.TimeUpAnimation ();
	}

	/// <summary>
	/// A timeScale of 0 freezes sequences without killing them, so resuming continues where they
	/// stopped. If nothing in m_Sequence is playing on resume, one character is spawned at once
	/// with a zero delay.
	/// </summary>
	public void Pause(bool isPaused) {
		m_Sequence.timeScale = isPaused ? 0 : 1;

		if (m_FeverSequence != null) {
			m_FeverSequence.timeScale = isPaused ? 0 : 1;
		}

		foreach (Game_2_AI ai in m_AIList) {
			ai.Pause (isPaused);
		}

		if (!isPaused && !m_Sequence.IsPlaying ()) {
			this.AIGenerator (0);
		}
	}

	public void Timer(float timer) {
		// Only the minutes and seconds parts are shown; for example, 75.4 becomes "01:15", and
		// hours are dropped.
		TimeSpan ts = TimeSpan.FromSeconds (timer);

		timerText.text = string.Format ("{0}:{1}", ts.Minutes.ToString ("00"), ts.Seconds.ToString ("00"));
	}

	public void Score(int score) {
		scoreText.text = score.ToString ();

		// Reward tiers: up to 100 gives 1, 101 to 400 gives 2 and above 400 gives 3. For example,
		// 250 shows "2".
		if (score <= 100) {
			rewardText.text = "1";
		} else if (score > 100 && score <= 400) {
			rewardText.text = "2";
		} else {
			rewardText.text = "3";
		}
	}

	public void Fever(float value) {
		// The value is on a 0 to 100 scale; 50 fills half the bar.
		feverBar.fillAmount = value / 100f;
	}

	/// <summary>
	/// Enables the first fever effect, then over 0.1 s raises blur to 0.1 and lerp to 2 around
	/// (0.45, 0.6), replaying the explosion sound on every update. After 0.1 s it plays the fire
	/// sound and enables the second effect. After 0.4 s it returns blur and lerp to 0 with the
	/// centre reset, then enables the third effect. All effects stay on until EndFever.
	/// </summary>
	public void StartFever() {
		m_FeverSequence = DOTween.Sequence ();

		RadialBlurEffect2 radiaBlurEffect2 = Camera.main.GetComponent<RadialBlurEffect2>();
		float blurFactorValue = 0f;
		float lerpFactorValue = 0f;

		m_FeverSequence.PrependCallback (() => {
			feverEffectObjs[0].SetActive(true);
		}).Append (DOTween.To (() => blurFactorValue, x => blurFactorValue = x, 0.1f, 0.1f).OnUpdate(() => {
			AudioManager.Instance.PlayEffect("msfx_explosion_3_heat");

			radiaBlurEffect2.blurFactor = blurFactorValue;
			radiaBlurEffect2.blurCenter = new Vector2(0.45f, 0.6f);
		})).Join (DOTween.To (() => lerpFactorValue, x => lerpFactorValue = x, 2f, 0.1f).OnUpdate(() => {
			radiaBlurEffect2.lerpFactor = lerpFactorValue;
		})).AppendInterval(0.1f).AppendCallback(() => {
			AudioManager.Instance.PlayEffect("F_Light_fire");

			feverEffectObjs[1].SetActive(true);
		}).AppendInterval(0.4f).Append (DOTween.To (() => lerpFactorValue, x => lerpFactorValue = x, 0f, 0.1f).OnUpdate(() => {
			radiaBlurEffect2.lerpFactor = lerpFactorValue;
			radiaBlurEffect2.blurCenter = new Vector2(0.5f, 0.5f);
		})).Join (DOTween.To (() => blurFactorValue, x => blurFactorValue = x, 0f, 0.1f).OnUpdate(() => {
			radiaBlurEffect2.blurFactor = blurFactorValue;
		})).AppendCallback(() => {
			feverEffectObjs[2].SetActive(true);
		});
	}

	public void EndFever() {
		m_FeverSequence.Kill ();

		// Turns off every fever effect object regardless of how far the fever sequence got.
		for (int i = 0; i < feverEffectObjs.Length; i++) {
			feverEffectObjs [i].SetActive (false);
		}
	}

	private void ShowRule() {
		object[] args = new object[] {
			MiniGame.GameType.Game_2
		};

		PanelManager.Instance.SetPopPanelInfo (ENUM.PopPanelType.MiniGameRule, args);
		PanelManager.Instance.ShowPopPanel (ENUM.PopPanelType.MiniGameRule);
	}

	private void HitEffect(Transform rootTrans) {
		// Integer ranges exclude the maximum, so the offset is x -40 to 39 and y 0 to 49. The
		// template depends on the fever state at the moment of the hit.
		int x = UnityEngine.Random.Range (-40, 40);
		int y = UnityEngine.Random.Range (0, 50);

		GameObject effectObj = MiniGameManager.Instance.IsFever ? m_FeverHitEffect : m_NormalHitEffect;
		GameObject CarrotBeamEffect = PoolManager.Instance.Spawn (m_EffectName, effectObj);
		CarrotBeamEffect.transform.SetParent (rootTrans);
		CarrotBeamEffect.transform.localScale = Vector3.one;
		CarrotBeamEffect.transform.localPosition = new Vector3 (x, y, 0f);
		CarrotBeamEffect.SetActive (true);

		//特效播完後還原
		if (m_EffectSequence != null && m_EffectSequence.IsPlaying ()) {
			// Complete(true) runs the pending despawn right away, so the earlier effect is
			// returned to the pool before its timer reference is replaced. Each effect therefore
			// lives for 1 s or until the next hit.
			m_EffectSequence.Complete (true);
		}

		m_EffectSequence = DOTween.Sequence ();

		m_EffectSequence.AppendInterval (1f).AppendCallback (() => {
			PoolManager.Instance.Despawn (m_EffectName, CarrotBeamEffect, true);
		});
	}

	private void OnClick(GameObject obj) {
		// Buttons play one sound and characters another; everything else is dispatched below by
		// object identity, and characters are recognised by their component.
		if (obj == this.pauseObj || obj == ruleObj || obj == touchObj) {
			AudioManager.Instance.PlayEffect ("sys_ui_clo");
		} else {
			AudioManager.Instance.PlayEffect ("sys_ui_con02");
		}

		// Hides the prompt, stops its blink loop, shows the countdown and hides the rule button
		// before the manager starts counting.
		if (obj == touchObj) {
			obj.SetActive (false);

			if (m_Sequence != null && m_Sequence.IsPlaying ()) {
				m_Sequence.Kill ();
			}

			countDownObj.SetActive (true);

			ruleObj.SetActive (false);

			MiniGameManager.Instance.StartCountDown ();
		} else if (obj == ruleObj) {
			this.ShowRule ();
		} else if (obj == pauseObj) {
			if (MiniGameManager.Instance.HasStarted) {
				MiniGameManager.Instance.Pause ();
			}
		} else if (obj.GetComponent<Game_2_AI> () != null) {
			// The first character click dismisses the tip, whether it is still waiting or already
			// shown, even before the game starts.
			if (m_TipSequence != null && m_TipSequence.IsPlaying ()) {
				tipObj.SetActive (false);
				m_TipSequence.Kill ();
			}

			if (tipObj.activeSelf) {
				tipObj.SetActive (false);
			}

			// Clicks before the start, or on an already defeated character, only dismiss the tip.
			if (!MiniGameManager.Instance.HasStarted) return;
			Game_2_AI gameAI = obj.GetComponent<Game_2_AI> ();
			if (gameAI.HP <= 0) return;

			AudioManager.Instance.PlayEffect ("bat_ph_bu02");

			int hitReact = gameAI.Damage (m_Damage);
			// A remaining value of zero or less counts as a defeat, so the character's type and
			// score are recorded and it leaves the pause list.
			if (hitReact <= 0) {
				if (!m_FinalHoleDict.ContainsKey (gameAI.Type)) {
					m_FinalHoleDict.Add (gameAI.Type, new List<int> ());
				}
				m_FinalHoleDict[gameAI.Type].Add (gameAI.Score);

				if (m_AIList.Contains (gameAI)) {
					m_AIList.Remove (gameAI);
				}
			}

			// The anchor lives on the hole two levels up from the character, which hangs under the
			// hole's Image.
			this.HitEffect (obj.transform.parent.parent.Find("EffectAnchor"));

			GameObject hammer = PoolManager.Instance.Spawn (HAMMER_OBJ_NAME, this.hammerObj);
			hammer.transform.SetParent (hammerObj.transform.parent);
			hammer.transform.localScale = Vector3.one;

			// The hammer is offset (255, 160) from the hole and rotated -90 degrees; a hole at
			// (90, 15) puts it at (345, 175).
			Vector3 pos = obj.transform.parent.parent.localPosition;
			float x = pos.x + 255f;
			float y = pos.y + 160f;
			hammer.transform.localPosition = new Vector3 (x, y, 0f);
			hammer.transform.localRotation = Quaternion.Euler (0, 0, -90f);

			Game_2_Hammer hammerHit = hammer.GetComponent<Game_2_Hammer> ();
			hammerHit.Hit (HAMMER_OBJ_NAME, m_Damage);
		}
	}
}
