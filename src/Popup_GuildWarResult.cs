/*
 * Shows the animated result popup for a guild war, revealing the attack result, the defence
 * result, or both, one slot at a time. SetInfo stores the mode and an optional close callback, In
 * resets state and fills the headline and summary texts, and OnIn starts the reveal coroutines.
 * ShowAtkResult and ShowDefResult spawn pooled slots, one per step, with the shared index and
 * waitSecond fields driving each step. They end by unlocking scrolling and playing win or lose
 * effects. OnClickFunction handles closing, speeding up the reveal, and sliding between the attack
 * page and the defence page.
 */
using ElneRo;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using ENUM;
using MasterClass;
using Spine.Unity;

public class Popup_GuildWarResult : GamePanel
{
	/// <summary>
	/// Maps a city_id to the localization key of its castle name. SetWinLose indexes this map
	/// directly, so a city_id that is not one of these four keys throws KeyNotFoundException.
	/// </summary>
	Dictionary<string, string> castleName_Dic = new Dictionary<string, string> 
	{
		{"castle_01", "024000395"},
		{"castle_02", "024000396"},
		{"castle_03", "024000397"},
		{"castle_04", "024000398"}
	};

	/// <summary>
	/// Each array holds two hex strings: [0] is the gradient top colour and [1] is the bottom
	/// colour, both applied to the win/lose headline by SetWinLose.
	/// </summary>
	readonly string[] winColor = new string[2] { "fef22b", "fff5ce" };
	readonly string[] loseColor = new string[2] { "a0a0a0", "ffffff"};

	//Offensive
	public GameObject wholeAtk_Obj;

	//Defensive
	public GameObject wholeDef_Obj;

	//baseInfo
	public ScrollRect whoeScroll;
	public GameObject mask_btn;
	public ParticleSystem lose_Particle;
	public ParticleSystem winLight_Particle;
	public Text topCounting_Text;
	public Text topWinLose_Text;
	public GameObject close_Btn;
	public Text mainTitle_Text;
	public SkeletonGraphic leftChar_Spine;
	public SkeletonGraphic rightChar_Spine;
    //Offensive
    public GameObject offensive_Obj;
	public Text offensiveAtk_Text;
	public Image offensiveAtkGuild_Image;
	public Text offensiveAtkScoreTitle_Text;
	public Text offensiveAtkScore_Text;
	public Image offensiveDefGuild_Image;
	public Text offensiveDef_Text;
	public Text offensiveDefScoreTitle_Text;
	public Text offensiveDefScore_Text;
	/// <summary>
	/// Running totals summed from each attack slot's winScore as ShowAtkResult reveals it; Reset
	/// sets both back to 0.
	/// </summary>
	int offensiveAtkScore = 0;
	int offensiveDefScore = 0;

	//Defensive
	public GameObject defensive_Obj;
	public ScrollRect resultScroll;
	/// <summary>
	/// Pooled attack slot objects; resultlist names their pool, and OnOut despawns the whole list.
	/// </summary>
	List<GameObject> result_List = new List<GameObject>();
	string resultlist = "atkResult";
	public GameObject oriResult_Obj;
	public GameObject botCounting_Obj;
	public Text botCounting_Text;
	public GameObject botResult_Obj;
	public Text botResultTop_Text;
	public Text botBot1_Text;
	public Text botBot2_Text;
	public Text botCoin_Text;
	public GameObject arrow_Obj;

	public ParticleSystem Deflose_Particle;
	public ParticleSystem DefwinLight_Particle;
	public Text DeftopCounting_Text;
	public Text DeftopWinLose_Text;
	public GameObject Defclose_Btn;
	public Text DefmainTitle_Text;
	public SkeletonGraphic DefleftChar_Spine;
	public SkeletonGraphic DefrightChar_Spine;
	public ScrollRect defresultScroll;
	List<GameObject> defResult_List = new List<GameObject>();
	string defResultlist = "defResult";
	public GameObject DeforiResult_Obj;
	public GameObject DefbotCounting_Obj;
	public Text DefbotCounting_Text;
	public GameObject DefbotResult_Obj;
	public Text DefbotResultTop_Text;
	public Text DefbotBot1_Text;
	public Text DefbotBot2_Text;
	public Text DefbotCoin_Text;
	public GameObject defarrow_Obj;

	/// <summary>
	/// Mode from SetInfo: 0 shows defence only, 1 attack only, 2 attack then defence, 3 shows no
	/// result content.
	/// </summary>
	int resultStatus;
	/// <summary>
	/// Delay between slot reveals. A mask tap sets it to 0 to hurry the reveal; it is restored to 1
	/// when a sequence ends and in Reset.
	/// </summary>
	float waitSecond = 1f;
	/// <summary>
	/// Next result entry to reveal, shared by both coroutines; reset to 0 when a sequence ends so
	/// the other side starts at its first entry.
	/// </summary>
	int index;
	/// <summary>
	/// True while a reveal or page slide is running. While true, clicks play no sound, close and
	/// arrow buttons are ignored, and the mask tap speeds up the reveal.
	/// </summary>
	bool isShow;
	/// <summary>
	/// [0] is set once the attack reveal has finished and [1] once the defence reveal has finished,
	/// so moving between pages in mode 2 never replays a side.
	/// </summary>
	bool[] everyShow = new bool[2];
	UnityAction closeAction;
	/// <summary>
	/// True only in mode 2 when both results are wins; it makes the defence summary name the
	/// castle's NPC guild.
	/// </summary>
	bool isWinAtk=false;
	Dictionary<string, Guild_Castle_Data> master_Castle;
	List<MasterData> resetList = new List<MasterData>();

	// Use this for initialization
	void Start () {
		SetLocalization ();
		// All five buttons share one handler, which tells them apart by the sender object.
		EventListener.Get(close_Btn).onClick = OnClickFunction;
		EventListener.Get(Defclose_Btn).onClick = OnClickFunction;
		EventListener.Get(mask_btn).onClick = OnClickFunction;
		EventListener.Get(arrow_Obj).onClick = OnClickFunction;
		EventListener.Get(defarrow_Obj).onClick = OnClickFunction;
	}

	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// _data[0] becomes resultStatus through Utility.LoadInt. The optional _data[1] is cast to
	/// UnityAction, so any other non-null type throws InvalidCastException.
	/// </summary>
	public override void SetInfo(params object[] _data)
	{
		resultStatus = Utility.LoadInt(_data[0], 0);
		if (_data.Length > 1) {
			closeAction = (UnityAction)_data [1];
		}
	}

	public override void In()
	{
		// Loaded before SetDefInfo runs, because SetWinLose reads NPC_guild from this table by
		// city_id.
		master_Castle = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Guild_Castle_Data>>(
			MasterData.guild_castle_data, resetList);
		// Clears scores, flags, arrows and pages left over from an earlier opening before this
		// mode is set up.
		Reset ();
		switch (resultStatus) {
		case 0:
			wholeDef_Obj.SetActive(true);
			SetDefInfo();
			// Spine loads complete asynchronously. Each callback initializes its graphic and loops
			// idle, with the attacker id on the left and the defender id on the right.
			AssetBundleManager.Instance.LoadCharacterSpine (GameAPI.Instance.GetSystem_Corps_War_Def_Result().atk_char_id, DefleftChar_Spine, () => 
				{
					DefleftChar_Spine.Initialize (true);
					DefleftChar_Spine.AnimationState.SetAnimation (0, "idle", true);
				});
			AssetBundleManager.Instance.LoadCharacterSpine (GameAPI.Instance.GetSystem_Corps_War_Def_Result().def_char_id, DefrightChar_Spine, () => 
				{
					DefrightChar_Spine.Initialize (true);
					DefrightChar_Spine.AnimationState.SetAnimation (0, "idle", true);
				});
			break;
		case 1:
			SetAtkInfo ();
			SetAtkLocalization ();
			AssetBundleManager.Instance.LoadCharacterSpine (GameAPI.Instance.GetSystem_Corps_War_Atk_Result().atk_char_id, leftChar_Spine, () => 
				{
					leftChar_Spine.Initialize (true);
					leftChar_Spine.AnimationState.SetAnimation (0, "idle", true);
				});
			AssetBundleManager.Instance.LoadCharacterSpine (GameAPI.Instance.GetSystem_Corps_War_Atk_Result().def_char_id, rightChar_Spine, () => 
				{
					rightChar_Spine.Initialize (true);
					rightChar_Spine.AnimationState.SetAnimation (0, "idle", true);
				});
			break;
		case 2:
			// Must be set before SetDefInfo reads it. Attack win plus defence win gives true;
			// attack win plus defence loss gives false.
			isWinAtk = GameAPI.Instance.GetSystem_Corps_War_Atk_Result ().is_win && GameAPI.Instance.GetSystem_Corps_War_Def_Result ().is_win;
			// In mode 2 the defence page is filled here but wholeDef_Obj stays inactive; it is
			// shown only when the close button or arrow slides over to it.
			SetDefInfo();
			SetAtkInfo ();
			SetAtkLocalization ();
			AssetBundleManager.Instance.LoadCharacterSpine (GameAPI.Instance.GetSystem_Corps_War_Def_Result().atk_char_id, DefleftChar_Spine, () => 
				{
					DefleftChar_Spine.Initialize (true);
					DefleftChar_Spine.AnimationState.SetAnimation (0, "idle", true);
				});
			AssetBundleManager.Instance.LoadCharacterSpine (GameAPI.Instance.GetSystem_Corps_War_Def_Result().def_char_id, DefrightChar_Spine, () => 
				{
					DefrightChar_Spine.Initialize (true);
					DefrightChar_Spine.AnimationState.SetAnimation (0, "idle", true);
				});
			AssetBundleManager.Instance.LoadCharacterSpine (GameAPI.Instance.GetSystem_Corps_War_Atk_Result().atk_char_id, leftChar_Spine, () => 
				{
					leftChar_Spine.Initialize (true);
					leftChar_Spine.AnimationState.SetAnimation (0, "idle", true);
				});
			AssetBundleManager.Instance.LoadCharacterSpine (GameAPI.Instance.GetSystem_Corps_War_Atk_Result().def_char_id, rightChar_Spine, () => 
				{
					rightChar_Spine.Initialize (true);
					rightChar_Spine.AnimationState.SetAnimation (0, "idle", true);
				});
			break;
		case 3:
			SetNothing();
			break;

		default:
			break;
		}

		// Manual scrolling of the page container is locked. Only the click tweens move it, where 0
		// is the attack page and 1 is the defence page.
		whoeScroll.horizontal = false;
		whoeScroll.vertical = false;
		whoeScroll.horizontalNormalizedPosition = 0;
		base.In ();
	}

	/// <summary>
	/// Starts the reveal for the current mode. Mode 2 starts only the attack side; the defence side
	/// waits for a click.
	/// </summary>
	protected override void OnIn()
	{
		whoeScroll.horizontalNormalizedPosition = 0;
		int max = 0;
		switch (resultStatus) {
		case 0:
			DeftopCounting_Text.gameObject.SetActive (true);
			max = GameAPI.Instance.GetSystem_Corps_War_Def_Result().list.Length;
			isShow = true;
			StartCoroutine (ShowDefResult());
			defresultScroll.vertical = false;
			break;
		case 1:
			topCounting_Text.gameObject.SetActive (true);
			max = GameAPI.Instance.GetSystem_Corps_War_Atk_Result().list.Length;
			StartCoroutine (ShowAtkResult());
			isShow = true;
			resultScroll.vertical = false;
			break;
		case 2:
			topCounting_Text.gameObject.SetActive (true);
			DeftopCounting_Text.gameObject.SetActive (true);
			max = GameAPI.Instance.GetSystem_Corps_War_Atk_Result().list.Length;
			StartCoroutine (ShowAtkResult ());
			resultScroll.vertical = false;
			defresultScroll.vertical = false;
			isShow = true;
			// Applies the same both-won rule as In.
			if (GameAPI.Instance.GetSystem_Corps_War_Atk_Result ().is_win && GameAPI.Instance.GetSystem_Corps_War_Def_Result ().is_win) {
				isWinAtk = true;
			}
			break;
		case 3:
			break;

		default:
			break;
		}
	}

	protected override void OnOut()
	{
		// Returns every spawned slot to its pool so the next opening starts with empty lists.
		PoolManager.Instance.DespawnList (resultlist, result_List);
		PoolManager.Instance.DespawnList (defResultlist, defResult_List);
	}

	/// <summary>
	/// Reveals one attack entry per call, then starts a fresh coroutine for the next entry instead
	/// of looping.
	/// </summary>
	IEnumerator ShowAtkResult()
	{
		GameObject newobj = PoolManager.Instance.SpawnInList(resultlist, oriResult_Obj,result_List);
		// Moving the new slot to sibling index 0 puts the newest entry at the top of the list.
		newobj.transform.SetSiblingIndex(0);
		newobj.GetComponent<Result_OneSlot>().SetResult(index);
		newobj.SetActive(true);
		// Example: slots with winScore {1,0} then {0,1} give totals of 1 and 1.
		offensiveAtkScore += newobj.GetComponent<Result_OneSlot> ().winScore [0];
		offensiveDefScore += newobj.GetComponent<Result_OneSlot> ().winScore [1];
		index++;
		// The wait was created with the current waitSecond, so a mask tap only shortens the waits
		// that follow. The score texts update only after this wait.
		yield return new UnityEngine.WaitForSeconds(waitSecond);
		offensiveAtkScore_Text.text = offensiveAtkScore.ToString ();
		offensiveDefScore_Text.text = offensiveDefScore.ToString ();
		// With 3 entries, indices 0, 1 and 2 are spawned; after the third, index is 3 and the
		// finishing branch runs.
		if (index < GameAPI.Instance.GetSystem_Corps_War_Atk_Result().list.Length)
		{
			StartCoroutine(ShowAtkResult());
		}
		else
		{
			waitSecond = 1f;
			index = 0;
			isShow = false;
			resultScroll.vertical = true;
			botResult_Obj.SetActive (true);
			// The arrow to the defence page exists only in mode 2.
			if(resultStatus == 2) arrow_Obj.SetActive (true);

			topCounting_Text.gameObject.SetActive (false);
			topWinLose_Text.gameObject.SetActive (true);
			everyShow [0] = true;
			// On an attack win the left attacker strikes and the right side is hurt; on a loss the
			// roles swap.
			if (GameAPI.Instance.GetSystem_Corps_War_Atk_Result ().is_win) {
				winLight_Particle.Play ();
				leftChar_Spine.AnimationState.SetAnimation (0, "attack", false);
				// Idle is queued with a 2f delay behind the one-shot animation so the character
				// settles back into its loop.
				leftChar_Spine.AnimationState.AddAnimation (0, "idle", true, 2f);
				rightChar_Spine.AnimationState.SetAnimation (0, "hurt", false);
				rightChar_Spine.AnimationState.AddAnimation (0, "idle", true, 2f);
			} else {
				lose_Particle.Play ();
				leftChar_Spine.AnimationState.SetAnimation (0, "hurt", false);
				leftChar_Spine.AnimationState.AddAnimation (0, "idle", true, 2f);
				rightChar_Spine.AnimationState.SetAnimation (0, "attack", false);
				rightChar_Spine.AnimationState.AddAnimation (0, "idle", true, 2f);
			}
		}
	}

	/// <summary>
	/// Mirrors ShowAtkResult for the defence list, using ResultGuild_OneSlot and keeping no score
	/// totals.
	/// </summary>
	IEnumerator ShowDefResult()
	{
		GameObject newobj = PoolManager.Instance.SpawnInList(defResultlist, DeforiResult_Obj,defResult_List);
		newobj.transform.SetSiblingIndex(0);
		newobj.GetComponent<ResultGuild_OneSlot>().SetResult(index);
		newobj.SetActive(true);
		index++;
		yield return new UnityEngine.WaitForSeconds(waitSecond);
		if (index < GameAPI.Instance.GetSystem_Corps_War_Def_Result().list.Length)
		{
			StartCoroutine(ShowDefResult());
		}
		else
		{
			waitSecond = 1f;
			index = 0;
			isShow = false;
			defresultScroll.vertical = true;
			DefbotResult_Obj.SetActive (true);

			DeftopCounting_Text.gameObject.SetActive (false);
			DeftopWinLose_Text.gameObject.SetActive (true);
			everyShow [1] = true;
			if (resultStatus == 2) defarrow_Obj.SetActive (true);
			// On the defence page a win means the right-hand defender strikes and the left
			// attacker is hurt, the reverse of the attack page.
			if (GameAPI.Instance.GetSystem_Corps_War_Def_Result ().is_win) {
				DefwinLight_Particle.Play ();
				DefleftChar_Spine.AnimationState.SetAnimation (0, "hurt", false);
				DefleftChar_Spine.AnimationState.AddAnimation (0, "idle", true, 2f);
				DefrightChar_Spine.AnimationState.SetAnimation (0, "attack", false);
				DefrightChar_Spine.AnimationState.AddAnimation (0, "idle", true, 2f);
			} else {
				Deflose_Particle.Play ();
				DefleftChar_Spine.AnimationState.SetAnimation (0, "attack", false);
				DefleftChar_Spine.AnimationState.AddAnimation (0, "idle", true, 2f);
				DefrightChar_Spine.AnimationState.SetAnimation (0, "hurt", false);
				DefrightChar_Spine.AnimationState.AddAnimation (0, "idle", true, 2f);
			}
		}
	}

	/// <summary>
	/// Returns the popup to its pre-reveal state, with both pages hidden and the win/lose and
	/// summary elements off until a reveal finishes.
	/// </summary>
	void Reset()
	{
		arrow_Obj.SetActive (false);
		defarrow_Obj.SetActive (false);
		everyShow [0] = false;
		everyShow [1] = false;
		offensiveAtkScore = 0;
		offensiveDefScore = 0;
		offensiveAtkScore_Text.text = offensiveAtkScore.ToString ();
		offensiveDefScore_Text.text = offensiveDefScore.ToString ();
		isShow = false;
		waitSecond = 1f;
		index = 0;
		wholeAtk_Obj.SetActive (false);
		wholeDef_Obj.SetActive (false);
		topWinLose_Text.gameObject.SetActive (false);
		DeftopWinLose_Text.gameObject.SetActive (false);
		botResult_Obj.SetActive (false);
		DefbotResult_Obj.SetActive (false);
	}

	/// <summary>
	/// Camp 1 selects the attack texts in SetWinLose; the attack page is shown at once.
	/// </summary>
	void SetAtkInfo()//Offesnive
	{
		wholeAtk_Obj.SetActive (true);
		SetWinLose (GameAPI.Instance.GetSystem_Corps_War_Atk_Result ().is_win,1);
	}

	/// <summary>
	/// Camp 0 selects the defence texts; the defence page is not activated here.
	/// </summary>
	void SetDefInfo()
	{
		SetWinLose (GameAPI.Instance.GetSystem_Corps_War_Def_Result ().is_win, 0);
	}

	void SetNothing()
	{
		
	}

	/// <summary>
	/// Sets the headline text, gradient colours, summary message and guild_integral coin text for
	/// one camp, where 0 is defence and 1 is attack.
	/// </summary>
	void SetWinLose(bool iswin,int camp)
	{
		if (iswin) {
			if (camp == 0) {
				DeftopWinLose_Text.text = Localization.GetString ("025000011");
				DeftopWinLose_Text.gameObject.GetComponent<TextGradient> ().topColor = Utility.HexToColor (winColor [0]);
				DeftopWinLose_Text.gameObject.GetComponent<TextGradient> ().bottomColor = Utility.HexToColor (winColor [1]);
				if (isWinAtk) {
					// The master castle table is also indexed by city_id, so a missing id throws
					// here as well.
					DefbotResultTop_Text.text = Localization.GetString ("024000401", Localization.GetString (master_Castle[GameAPI.Instance.GetSystem_Corps_War_Def_Result().city_id].NPC_guild));
				} else {
					DefbotResultTop_Text.text = Localization.GetString ("024000203", Localization.GetString (castleName_Dic [GameAPI.Instance.GetSystem_Corps_War_Def_Result().city_id]));
				}

				DefbotCoin_Text.text = GameAPI.Instance.GetSystem_Corps_War_Def_Result().guild_integral.ToString();
			} else {
				topWinLose_Text.text = Localization.GetString ("025000011");
				topWinLose_Text.gameObject.GetComponent<TextGradient> ().topColor = Utility.HexToColor (winColor [0]);
				topWinLose_Text.gameObject.GetComponent<TextGradient> ().bottomColor = Utility.HexToColor (winColor [1]);
				// If the player's own guild name equals occupied_name, one message is built from
				// the castle and the occupier. Otherwise a different key is filled with the
				// occupier, the castle and the occupier again.
				if (GameAPI.Instance.GetPlayer_Me ().user_data.guild_name == GameAPI.Instance.GetSystem_Corps_War_Atk_Result ().occupied_name) {
					botResultTop_Text.text = Localization.GetString ("024000214", Localization.GetString (castleName_Dic [GameAPI.Instance.GetSystem_Corps_War_Atk_Result ().city_id]),Localization.GetString(GameAPI.Instance.GetSystem_Corps_War_Atk_Result().occupied_name));
				} else {
					botResultTop_Text.text = Localization.GetString ("024000413", GameAPI.Instance.GetSystem_Corps_War_Atk_Result ().occupied_name, Localization.GetString (castleName_Dic [GameAPI.Instance.GetSystem_Corps_War_Atk_Result ().city_id]),GameAPI.Instance.GetSystem_Corps_War_Atk_Result().occupied_name);
				}
				botCoin_Text.text = GameAPI.Instance.GetSystem_Corps_War_Atk_Result().guild_integral.ToString();
			}
		} else {
			if (camp == 0) {
				DeftopWinLose_Text.text = Localization.GetString ("025000010");
				DeftopWinLose_Text.gameObject.GetComponent<TextGradient> ().topColor = Utility.HexToColor (loseColor [0]);
				DeftopWinLose_Text.gameObject.GetComponent<TextGradient> ().bottomColor = Utility.HexToColor (loseColor [1]);
				DefbotResultTop_Text.text = Localization.GetString ("024000201", Localization.GetString (castleName_Dic [GameAPI.Instance.GetSystem_Corps_War_Def_Result().city_id]), Localization.GetString (GameAPI.Instance.GetSystem_Corps_War_Def_Result().occupied_name));
				DefbotCoin_Text.text = GameAPI.Instance.GetSystem_Corps_War_Def_Result().guild_integral.ToString();
			} else {
				topWinLose_Text.text = Localization.GetString ("025000010");
				topWinLose_Text.gameObject.GetComponent<TextGradient> ().topColor = Utility.HexToColor (loseColor [0]);
				topWinLose_Text.gameObject.GetComponent<TextGradient> ().bottomColor = Utility.HexToColor (loseColor [1]);
				botResultTop_Text.text = Localization.GetString ("024000207", Localization.GetString (castleName_Dic [GameAPI.Instance.GetSystem_Corps_War_Atk_Result().city_id]), Localization.GetString (GameAPI.Instance.GetSystem_Corps_War_Atk_Result().occupied_name));
				botCoin_Text.text = GameAPI.Instance.GetSystem_Corps_War_Atk_Result().guild_integral.ToString();
			}
		}
	}

	/// <summary>
	/// Sets the fixed labels once in Start; the result-dependent texts are set later in SetWinLose
	/// and SetAtkLocalization.
	/// </summary>
	void SetLocalization()
	{
		topCounting_Text.text = Localization.GetString ("024000204");
		DeftopCounting_Text.text = Localization.GetString ("024000204");

		mainTitle_Text.text = Localization.GetString ("024000400");
		DefmainTitle_Text.text = Localization.GetString ("024000400");

		botBot1_Text.text = Localization.GetString ("024000208");
		botBot2_Text.text = Localization.GetString ("024000399");

		DefbotBot1_Text.text = Localization.GetString ("024000202");
		DefbotBot2_Text.text = Localization.GetString ("024000399");

		offensiveAtkScoreTitle_Text.text = Localization.GetString ("024000215");
		offensiveDefScoreTitle_Text.text = Localization.GetString ("024000215");

		botCounting_Text.text = Localization.GetString ("024000205");
		DefbotCounting_Text.text = Localization.GetString ("024000205");
	}

	void SetAtkLocalization()
	{
		// Concatenates a label, a separator string and the raw level number, with no format
		// placeholders.
		offensiveAtk_Text.text = Localization.GetString ("024000211") +Localization.GetString("033000004")+GameAPI.Instance.GetSystem_Corps_War_Atk_Result().excitation_lv;
		offensiveDef_Text.text = Localization.GetString ("024000210") +Localization.GetString("033000004")+GameAPI.Instance.GetSystem_Corps_War_Atk_Result().def_lv;
	}

	private void OnClickFunction(GameObject btn)//左攻擊 右防守
	{
		if (!isShow) {
			// The close buttons play the close sound and every other button plays the common
			// sound, but only when no reveal is running.
			string se = btn == close_Btn || btn == Defclose_Btn ? CONST.SE_Close : CONST.SE_Common;
			AudioManager.Instance.PlayEffect(se);
		}

		if (btn == close_Btn) 
		{
			if (!isShow) {
				if (resultStatus == 1) 
				{
					PanelManager.Instance.ClosePopPanel (PopPanelType.GuildWarResult);
					// After closing, the previous panel is shown if the current panel is the guild
					// war panel; otherwise closeAction runs, if one was given.
					if(GamePanelManager.Instance.CurrentPanel.type == GamePanelType.GuildWar) PanelManager.Instance.ShowPreviousPanel ();
					else if (closeAction != null) closeAction ();
				}
				else if(resultStatus == 2&&!everyShow[1])
				{
					// isShow is set before the slide, so clicks during the tween and the reveal
					// are ignored and mask taps speed up the reveal.
					isShow = true;
					wholeDef_Obj.SetActive (true);
					float wait = .25f;
					float percent = 0;
					// Tweens a local percent from 0 to 1 over 0.25s and writes it to the scroll
					// position on each update, sliding to the defence page.
					whoeScroll.horizontalNormalizedPosition = 0;
					Sequence seq = DOTween.Sequence();
					seq.Append(DOTween.To(() => percent, x => percent = x, 1, wait).OnUpdate(() => {
						whoeScroll.horizontalNormalizedPosition = percent;
					}));
					seq.AppendCallback(() =>
						{
							// The defence reveal starts only after the slide completes.
							StartCoroutine (ShowDefResult());
						});
				}
				else
				{
					// Reached in mode 0, in mode 3, and in mode 2 once the defence side has been
					// shown.
					PanelManager.Instance.ClosePopPanel (PopPanelType.GuildWarResult);
					if(GamePanelManager.Instance.CurrentPanel.type == GamePanelType.GuildWar) PanelManager.Instance.ShowPreviousPanel ();
					else if(closeAction!=null) closeAction();
				}
			}
		} 
		else if(btn == mask_btn)
		{
			if(isShow) 
			{
				// Zeroes the delay for later steps; waitSecond returns to 1 when the sequence
				// ends.
				waitSecond = 0;
			}
		}
		else if (btn == arrow_Obj) 
		{
			if (!isShow) {
				if (resultStatus == 2) {
					// Unlike the close button path, isShow stays false during this slide and is
					// set only in the callback.
					wholeDef_Obj.SetActive (true);
					float wait = .25f;
					float percent = 0;
					Sequence seq = DOTween.Sequence ();
					seq.Append (DOTween.To (() => percent, x => percent = x, 1, wait).OnUpdate (() => {
						whoeScroll.horizontalNormalizedPosition = percent;
					}));
					seq.AppendCallback (() => {
						// Swaps the attack page particles for the defence result's particle once
						// the slide ends.
						winLight_Particle.Stop ();
						lose_Particle.Stop ();
						if (GameAPI.Instance.GetSystem_Corps_War_Def_Result ().is_win) {
							DefwinLight_Particle.Play ();
						} else {
							
							Deflose_Particle.Play ();
						}
						// Starts the defence reveal only the first time; afterwards the arrow just
						// switches pages.
						if (!everyShow [1]) {
							isShow=true;
							StartCoroutine (ShowDefResult ());
						}
					});
				}
			}
		}
		else if (btn == defarrow_Obj) 
		{
			if (!isShow) {
				if (resultStatus == 2) {
					// The return slide goes from 1 back to 0 over 0.5s, twice as long as the
					// forward slide.
					float wait = .5f;
					float percent = 1;
					Sequence seq = DOTween.Sequence ();
					seq.Append (DOTween.To (() => percent, x => percent = x, 0, wait).OnUpdate (() => {
						whoeScroll.horizontalNormalizedPosition = percent;
					}));
					seq.AppendCallback (() => {
						DefwinLight_Particle.Stop ();
						Deflose_Particle.Stop ();
						if (GameAPI.Instance.GetSystem_Corps_War_Atk_Result ().is_win) {
							winLight_Particle.Play ();
						} else {

							lose_Particle.Play ();
						}
						// Starts the attack reveal only if it has not finished yet; otherwise the
						// arrow only switches pages back.
						if (!everyShow [0]) {
							isShow=true;
							StartCoroutine (ShowAtkResult ());
						}
					});
				}
			}
		}
		else if (btn == Defclose_Btn) 
		{
			if (!isShow) {
				// Closes in any mode once no reveal is running, with the same return logic as the
				// close button.
				PanelManager.Instance.ClosePopPanel (PopPanelType.GuildWarResult);
				if(GamePanelManager.Instance.CurrentPanel.type == GamePanelType.GuildWar) PanelManager.Instance.ShowPreviousPanel ();
				else if(closeAction!=null) closeAction();
			}
		}
	}
}
