/*
 * Runs the lobby screen of an event PvP mode. In() loads the background and four master tables,
 * queues four server requests and runs them with Execute. The callback on the ranking request
 * fills the texts, player info, missions, team, event countdown and energy, then enters the panel
 * through base.In(). OnIn loads the lead character's Spine loop and builds the ranking list, and
 * OnFocus re-reads energy and missions. Two one-second DOTween chains keep the event and energy
 * countdowns ticking until Dispose kills them and releases the master data; Dispose runs from both
 * OnOut and OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using MasterClass;
using APIClass;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

/// <summary>
/// イベントPvPメイン．
/// </summary>
public class EventPvp_Main : GamePanel
{
	#region Consts
	/// <summary>
	/// オブジェクト名
	/// </summary>
	private const string OBJ_NAME = "EventPvp_Main_Obj";
	/// <summary>
	/// 終了時間保存キー
	/// </summary>
	private const string SAVE_END_TIME_KEY = "EventPvp_Main_EndTime";
	/// <summary>
	/// ランク保存キー
	/// </summary>
	public const string SAVE_RANK_KEY = "EventPvp_Main_Rank";
	/// <summary>
	/// スコア保存キー
	/// </summary>
	public const string SAVE_SCORE_KEY = "EventPvp_Main_Score";
	/// <summary>
	/// リフレッシュキー
	/// </summary>
	private const string SAVE_REFRESH_KEY = "EventPvp_Main_Refresh";
	#endregion

	#region Serialize Variables
	/// <summary>
	/// 背景画像
	/// </summary>
	[SerializeField]
	public RawImage backgroundRawImage = default;
	/// <summary>
	/// シーズンランクオブジェクト
	/// </summary>
	[SerializeField]
	public GameObject seasonRankObj = default;
	/// <summary>
	/// プレイヤー情報オブジェクト
	/// </summary>
	[SerializeField]
	public GameObject playerInfoObj = default;
	/// <summary>
	/// スパイン
	/// </summary>
	[SerializeField]
	public SkeletonGraphic skeleton = default;
	/// <summary>
	/// ミッションボタン
	/// </summary>
	[SerializeField]
	public GameObject missionBtn = default;
	/// <summary>
	/// キャラクターフレーム
	/// </summary>
	[SerializeField]
	public CharacterFrame[] characterFrames = default;
	/// <summary>
	/// ユニットランクボタン
	/// </summary>
	[SerializeField]
	public GameObject unitRankBtn = default;
	/// <summary>
	/// ユニットボタン
	/// </summary>
	[SerializeField]
	public GameObject unitBtn = default;
	/// <summary>
	/// スタートボタン
	/// </summary>
	[SerializeField]
	public GameObject startBtn = default;
	/// <summary>
	/// ランクオブジェクト
	/// </summary>
	[SerializeField]
	public GameObject rankObj = default;
	/// <summary>
	/// ヘルプボタン
	/// </summary>
	[SerializeField]
	public GameObject helpBtn = default;
	/// <summary>
	/// スクロールレクト
	/// </summary>
	[SerializeField]
	public ScrollRect scrollRect = default;
	/// <summary>
	/// ランクなしのテキスト
	/// </summary>
	[SerializeField]
	public Text noRankingText = default;
	/// <summary>
	/// イベントのタイマーテキスト
	/// </summary>
	[SerializeField]
	public Text eventTimerText = default;
	/// <summary>
	/// イベントのタイマーのタイトルテキスト
	/// </summary>
	[SerializeField]
	public Text eventTimerTitleText = default;
	/// <summary>
	/// イベント終了テキスト
	/// </summary>
	[SerializeField]
	public Text eventFinishedText = default;
	/// <summary>
	/// エネルギータイマーテキスト
	/// </summary>
	[SerializeField]
	public Text energyTimerText = default;
	/// <summary>
	/// エネルギーテキスト
	/// </summary>
	[SerializeField]
	public Text energyText = default;
	/// <summary>
	/// ミッションのタイトルテキスト
	/// </summary>
	[SerializeField]
	public Text missionTitleText = default;
	/// <summary>
	/// シーズンランクのタイトルテキスト
	/// </summary>
	[SerializeField]
	public Text seasonRankTitleText = default;
	/// <summary>
	/// ランクのタイトルテキスト
	/// </summary>
	[SerializeField]
	public Text rankTitleText = default;
	/// <summary>
	/// スコアのタイトルテキスト
	/// </summary>
	[SerializeField]
	public Text scoreTitleText = default;
	/// <summary>
	/// ユニットランクテキスト
	/// </summary>
	[SerializeField]
	public Text unitRankText = default;
	/// <summary>
	/// ユニットテキスト
	/// </summary>
	[SerializeField]
	public Text unitText = default;
	/// <summary>
	/// エネルギー説明テキスト
	/// </summary>
	[SerializeField]
	public Text energyTipText = default;
	/// <summary>
	/// スタートテキスト
	/// </summary>
	[SerializeField]
	public Text startText = default;
	#endregion

	#region Private Variables
	/// <summary>
	/// スキルデータリスト
	/// </summary>
	private Dictionary<string, Skill_Data> m_SkillData = null;
	/// <summary>
	/// ステージデータリスト
	/// </summary>
	private Dictionary<string, Stage_Data> m_StageData = null;
	/// <summary>
	/// イベントPvpクラスデータリスト
	/// </summary>
	private Dictionary<string, Event_Pvp_Class_Data> m_EventPvpClassData = null;
	/// <summary>
	/// 共通報酬データリスト
	/// </summary>
	private Dictionary<string, Cmn_Reward_Data> m_CmnRewardData = null;
	/// <summary>
	/// リセットリスト
	/// </summary>
	private List<MasterData> m_ResetList = new List<MasterData>();
	/// <summary>
	/// ランクオブジェクトリスト
	/// </summary>
	private List<GameObject> m_RankObjList = new List<GameObject>();
	/// <summary>
	/// イベントが終了しているかどうか
	/// </summary>
	private bool m_IsEventFinished = false;
	/// <summary>
	/// キャラクターシーケンス
	/// </summary>
	private Sequence m_CharacterSequence = null;
	/// <summary>
	/// エネルギーシーケンス
	/// </summary>
	private Sequence m_EnergySequence = null;
	/// <summary>
	/// イベントタイマーシーケンス
	/// </summary>
	private Sequence m_EventTimerSequence = null;
	#endregion

	#region Main Functions
	/// <summary>
	/// Start()
	/// </summary>
	private void Start()
	{
		// Every button shares OnClick, which branches on the clicked object; assigning with =
		// replaces any handler already on that listener.
		EventListener.Get( missionBtn ).onClick = OnClick;
		EventListener.Get( unitRankBtn ).onClick = OnClick;
		EventListener.Get( unitBtn ).onClick = OnClick;
		EventListener.Get( seasonRankObj ).onClick = OnClick;
		EventListener.Get( helpBtn ).onClick = OnClick;
		EventListener.Get( startBtn ).onClick = OnClick;
		foreach ( var frame in characterFrames )
		{
			// Removing before adding leaves exactly one OnCharacterClick subscription on each
			// frame's listener, even if one was already attached.
			EventListener.Get( frame.gameObject ).onClick -= OnCharacterClick;
			EventListener.Get( frame.gameObject ).onClick += OnCharacterClick;
		}
	}

	/// <summary>
	/// In()
	/// </summary>
	public override void In()
	{
		// The background keeps the zero alpha that Dispose sets until the texture arrives; the
		// callback then makes it opaque white.
		AssetBundleManager.Instance.LoadBackground( "event_pvp_lobby_bg", backgroundRawImage, new UnityEngine.Events.UnityAction(() =>
		{
			backgroundRawImage.color = Color.white;
		}) );

		// m_ResetList goes to each fetch and later to ResetMasterData in Dispose, which ties these
		// tables' lifetime to this panel.
		m_SkillData = MasterDataManager.Instance.GetMaster_Data< Dictionary< string, Skill_Data > >( MasterData.skill_data, m_ResetList );
		m_StageData = MasterDataManager.Instance.GetMaster_Data< Dictionary< string, Stage_Data > >( MasterData.stage_data, m_ResetList );
		m_EventPvpClassData = MasterDataManager.Instance.GetMaster_Data< Dictionary< string, Event_Pvp_Class_Data > >( MasterData.event_pvp_class_data, m_ResetList );
		m_CmnRewardData = MasterDataManager.Instance.GetMaster_Data< Dictionary< string, Cmn_Reward_Data > >( MasterData.cmn_reward_data, m_ResetList );

		GameAPI gameAPI = GameAPI.Instance;
		// SetStart and Execute enclose the four requests. Only the last request has a callback,
		// and that success path reads the data of all four responses through the GameAPI getters.
		gameAPI.SetStart();

		gameAPI.Event_Pvp_Info( null, true, null );
		gameAPI.Event_Pvp_Mission_List( null, true, null );
		gameAPI.Event_Pvp_Unit_Ranking( null, true, null );
		// The same value 8 is used as the party_data key in LoadSpine and RefreshTeamInfo and in
		// Player_User_Teaminfo.
		gameAPI.Player_Ranking_List( 8, 1, 50, delegate( bool isSuccess, int errorCode, object userData )
		{
			// On failure nothing is refreshed and base.In() is never called, so the panel does not
			// enter.
			if ( isSuccess )
			{
				AudioManager.Instance.PlayBGMSmooth( "event_pvp_lobby_bgm", true );
				// RefreshPlayerInfo must run inside this callback because it reads
				// refresh_complete_time from the ranking response; base.In() comes last so the
				// panel appears already filled.
				LanguageCheck();
				RefreshPlayerInfo();
				RefreshMission();
				RefreshTeamInfo();
				RefreshEventTime();
				EnergyTimer();
				RefreshEnergy();
				base.In();
			}
		} );
		gameAPI.Execute();
	}

	/// <summary>
	/// イン状態に切り替わった際に呼ばれる
	/// </summary>
	protected override void OnIn()
	{
		// LoadSpine is a coroutine because it waits for the skeleton's AnimationState;
		// PopulateRankList runs at once and does not wait for it.
		StartCoroutine( LoadSpine() );
		PopulateRankList();

		// A value of 1 scrolls to the top, so the first ranks are visible.
		scrollRect.verticalNormalizedPosition = 1.0f;
	}

	/// <summary>
	/// フォーカス状態に切り替わった際に呼ばれる
	/// </summary>
	public override void OnFocus()
	{
		// On regaining focus only energy and the mission badge are re-read; player info, team and
		// ranking stay as they were.
		EnergyTimer();
		RefreshEnergy();
		RefreshMission();
	}

	/// <summary>
	/// アウト状態に切り替わった際に呼ばれる
	/// </summary>
	protected override void OnOut()
	{
		// Dispose can run twice, from leaving and from being disabled, because each sequence is
		// nulled after Kill and checked before the next Kill.
		Dispose();
	}
	#endregion

	#region Main Functions
	/// <summary>
	/// オブジェクト非アクティブ時に呼ばれる
	/// </summary>
	private void OnDisable()
	{
		Dispose();
	}

	/// <summary>
	/// パーティ情報セット
	/// </summary>
	public void SetPartyInfo()
	{
		// Reloads the lead character's Spine and the frames from party_data["8"] after the party
		// changes.
		StartCoroutine( LoadSpine() );
		RefreshTeamInfo();
	}

	/// <summary>
	/// 破棄
	/// </summary>
	private void Dispose()
	{
		// Clearing the texture and setting alpha to 0 hides the old background until the next In
		// loads it again.
		backgroundRawImage.texture = null;
		backgroundRawImage.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );

		// Killing the sequences breaks the one-second chains; otherwise their callbacks would keep
		// updating the UI after the panel leaves.
		if ( m_CharacterSequence != null )
		{
			m_CharacterSequence.Kill();
			m_CharacterSequence = null;
		}
		if ( m_EnergySequence != null )
		{
			m_EnergySequence.Kill();
			m_EnergySequence = null;
		}
		if ( m_EventTimerSequence != null )
		{
			m_EventTimerSequence.Kill();
			m_EventTimerSequence = null;
		}

		MasterDataManager.Instance.ResetMasterData( m_ResetList );
	}

	/// <summary>
	/// 言語別チェック
	/// </summary>
	private void LanguageCheck()
	{
		// Each argument is a localization key, so the labels follow the current language.
		missionTitleText.text = Localization.GetString( "041000258" );
		seasonRankTitleText.text = Localization.GetString( "041000245" );
		rankTitleText.text = Localization.GetString( "041000246" );
		scoreTitleText.text = Localization.GetString( "041000248" );
		unitRankText.text = Localization.GetString( "041000259" );
		unitText.text = Localization.GetString( "041000265" );
		energyTipText.text = Localization.GetString( "041000263" );
		noRankingText.text = Localization.GetString( "041000264" );
		eventFinishedText.text = Localization.GetString( "041000261" );
		eventTimerTitleText.text = Localization.GetString( "041000260" );
	}

	/// <summary>
	/// 戦闘クラスID取得
	/// </summary>
	private int GetClass( int score, int rank )
	{
		// Picks a class in the enumeration order of class_info, which assumes ascending score_min.
		// Every entry whose score_min is met overwrites classID, but only if it has no rank window
		// (either bound is 0) or rank falls within rank_top..rank_bottom, so the last qualifying
		// entry wins. The loop stops at the first threshold above the score. Example: A(min 0),
		// B(min 100, ranks 1–10), C(min 200). Score 150 with rank 20 gives A, and with rank 5
		// gives B.
		Event_Pvp_Info eventPvpInfo = GameAPI.Instance.GetEvent_Pvp_Info();
		Event_Pvp_Class_Data masterEventPvpClassData = m_EventPvpClassData[eventPvpInfo.pvp_data.group_id];
		string classID = string.Empty;
		foreach ( var key in masterEventPvpClassData.class_info.Keys )
		{
			var classInfo = masterEventPvpClassData.class_info[key];
			if ( score >= classInfo.score_min )
			{
				if ( classInfo.rank_bottom > 0 && classInfo.rank_top > 0 )
				{
					if ( rank <= classInfo.rank_bottom && rank >= classInfo.rank_top )
					{
						classID = key;
					}
				}
				else
				{
					classID = key;
				}
			}

			// Checking after the match lets an entry qualify before the break; all later entries
			// are assumed to need an even higher score.
			if ( score < classInfo.score_min )
			{
				break;
			}
		}

		return Utility.LoadInt( classID );
	}

	/// <summary>
	/// プレイヤー情報更新
	/// </summary>
	private void RefreshPlayerInfo()
	{
		Event_Pvp_Info eventPvpInfo = GameAPI.Instance.GetEvent_Pvp_Info();
		
		string stageID = eventPvpInfo.pvp_data.stage_id;

		// end_time identifies the season. When it differs from the stored value, the stored rank,
		// score and refresh time belong to an old season and are deleted, so no rank-up popup can
		// fire on the first visit of a season.
		int savedEndTime = ObscuredPrefs.GetInt( SAVE_END_TIME_KEY, 0 );
		if ( savedEndTime != eventPvpInfo.pvp_data.end_time )
		{
			ObscuredPrefs.SetInt( SAVE_END_TIME_KEY, eventPvpInfo.pvp_data.end_time );
			ObscuredPrefs.DeleteKey( SAVE_RANK_KEY );
			ObscuredPrefs.DeleteKey( SAVE_SCORE_KEY );
			ObscuredPrefs.DeleteKey( SAVE_REFRESH_KEY );
		}
		else
		{
			// A stored value of 0 means no refresh time has been saved yet, and the check below
			// then skips the comparison.
			int nextRefreshTime = ObscuredPrefs.GetInt( SAVE_REFRESH_KEY, 0 );
			int reaminTime = nextRefreshTime - (int)Utility.GetUtcTimestamp();

			int newRankValue = eventPvpInfo.pvp_data.rank;
			int newScoreValue = eventPvpInfo.pvp_data.score;

			// Old and new values are compared only once the saved refresh time has passed, so the
			// popup can appear at most once per ranking refresh window.
			if ( reaminTime <= 0 && nextRefreshTime > 0 )
			{
				int oldRankValue = ObscuredPrefs.GetInt( SAVE_RANK_KEY );
				int oldScoreValue = ObscuredPrefs.GetInt( SAVE_SCORE_KEY );

				// A smaller rank number is better. The popup needs a move up into the top 50, a
				// new class of at least 17, and a class strictly above the old one. Example: old
				// rank 60 and new rank 30, with classes 16 and 18, show the popup with both pairs.
				if ( newRankValue < oldRankValue && newRankValue <= 50 )
				{
					int newClassID = GetClass( newScoreValue, newRankValue );
					int oldClassID = GetClass( oldScoreValue, oldRankValue );
					if ( newClassID >= 17 && oldClassID < newClassID )
					{
						// 昇格演出
						PanelManager.Instance.SetPopPanelInfo( PopPanelType.EventPvpRankUp, oldRankValue, newRankValue, oldScoreValue, newScoreValue );
						PanelManager.Instance.ShowPopPanel( PopPanelType.EventPvpRankUp );
					}
				}
			}

			Player_Ranking_List playerRankingList = GameAPI.Instance.GetPlayer_Ranking_List();
			// The next comparison is due 3600 seconds after the ranking's refresh_complete_time.
			// The current rank and score become its baseline and are written on every visit within
			// the season, whether or not the popup showed.
			ObscuredPrefs.SetInt( SAVE_REFRESH_KEY, (int)playerRankingList.refresh_complete_time + 3600 );
			ObscuredPrefs.SetInt( SAVE_RANK_KEY, newRankValue );
			ObscuredPrefs.SetInt( SAVE_SCORE_KEY, newScoreValue );
		}

		// An empty stage_buff falls back to a default key; either key is localized and inserted
		// into the "041000255" template.
		string buffKey = m_StageData[stageID].stage_buff;
		string buffValue = "041000256";
		if ( !string.IsNullOrEmpty( buffKey ) )
		{
			buffValue = buffKey;
		}

		Text buffText = Utility.GetComponent<Text>( playerInfoObj, "Buff_Text" );
		buffText.text = Localization.GetString( "041000255", Localization.GetString( buffValue ) );

		// 順番にループ，目標スコア以上だったらクラスを更新
		Event_Pvp_Class_Data masterEventPvpClassData = m_EventPvpClassData[eventPvpInfo.pvp_data.group_id];
		// The int class is turned back into a string to index class_info and to build the icon
		// name, for example class 18 gives "event_pvp_class_icon_18".
		string classID = GetClass( eventPvpInfo.pvp_data.score, eventPvpInfo.pvp_data.rank ).ToString();
		// シーズンランク
		Text seasonRankText = Utility.GetComponent<Text>( playerInfoObj, "SeasonRank_Text" );
		seasonRankText.text = Localization.GetString( masterEventPvpClassData.class_info[classID].class_name );
		// シーズンランク画像
		Image seasonRankImage = Utility.GetComponent<Image>( seasonRankObj, "SeasonRank_Image" );
		seasonRankImage.sprite = SpriteManager.Instance.LoadSprite( "event_pvp_class_icon_" + classID );
		seasonRankImage.SetNativeSize();

		// 順位
		Text rankText = Utility.GetComponent<Text>( playerInfoObj, "Rank_Text" );
		// A rank of 0 or less counts as unranked and shows the alternative string instead of a
		// number.
		rankText.text = eventPvpInfo.pvp_data.rank > 0 ? Localization.GetString( "041000300", eventPvpInfo.pvp_data.rank.ToString() ) : Localization.GetString( "041000247" );

		// スコア
		Text scoreText = Utility.GetComponent<Text>( playerInfoObj, "Score_Text" );
		scoreText.text = eventPvpInfo.pvp_data.score.ToString();

		Event_Lobby_Icon_List eventLobbyList = GameAPI.Instance.GetEvent_Lobby_Icon_List();
		// lobby_icons must contain "event_pvp"; its icon_text is localized and put into the start
		// label.
		startText.text = Localization.GetString( "041000266", Localization.GetString( eventLobbyList.lobby_icons["event_pvp"].icon_text ) );
	}

	/// <summary>
	/// スパインを読み込む
	/// </summary>
	private IEnumerator LoadSpine()
	{
		// An older loop that is still playing is killed first, so a reload through SetPartyInfo
		// does not drive the skeleton with two sequences.
		if ( m_CharacterSequence != null && m_CharacterSequence.IsPlaying() )
		{
			m_CharacterSequence.Kill();
		}

		Player_Party playerParty = GameAPI.Instance.GetPlayer_Party();
		// Only the first member of party "8" is shown as the animated character.
		string id = playerParty.party_data["8"][0].ToString();
		AssetBundleManager.Instance.LoadCharacterSpine( id, skeleton, delegate ()
		{
			skeleton.Initialize( true );
		} );

		// Polls each frame until the load callback's Initialize has produced an AnimationState;
		// only then can animations be set.
		yield return new WaitUntil( () => skeleton.AnimationState != null );

		// After activation, a looping sequence runs idle, walk and attack for 2 seconds each, 6
		// seconds per cycle; SetLoops(-1) repeats it until killed.
		skeleton.gameObject.SetActive( true );

		// アニメーション
		m_CharacterSequence = DOTween.Sequence()
			.PrependCallback( () => { skeleton.AnimationState.SetAnimation( 0, "idle", true ); } )
			.AppendInterval( 2.0f )
			.AppendCallback( () => { skeleton.AnimationState.SetAnimation( 0, "walk", true ); } )
			.AppendInterval( 2.0f )
			.AppendCallback( () => { skeleton.AnimationState.SetAnimation( 0, "attack", true ); } )
			.AppendInterval( 2.0f )
			.SetLoops( -1 );
	}

	/// <summary>
	/// ミッション更新
	/// </summary>
	private void RefreshMission()
	{
		// A null mission list hides the button; the early return also keeps the null list from
		// being read.
		Event_Pvp_Mission_List eventPvpMissionList = GameAPI.Instance.GetEvent_Pvp_Mission_List();
		missionBtn.SetActive( eventPvpMissionList != null );

		if ( !missionBtn.activeSelf )
		{
			return;
		}

		// The red dot shows when any mission in any refresh type has status 1. isInFinished
		// carries the inner break out, so both loops stop at the first hit.
		bool isFinished = false;
		var refreshTypes = eventPvpMissionList.refresh_type;
		foreach ( var refreshTypeKey in refreshTypes.Keys )
		{
			bool isInFinished = false;
			var missionDatas = refreshTypes[refreshTypeKey].mission_data;
			foreach ( var missionKey in missionDatas.Keys )
			{
				if ( missionDatas[missionKey].status == 1 )
				{
					isFinished = true;
					isInFinished = true;
					break;
				}
			}
			
			if ( isInFinished )
			{
				break;
			}
		}

		GameObject redPoint = Utility.GetGameObject( missionBtn, "RedPoint_Image" );
		redPoint.SetActive( isFinished );
	}

	/// <summary>
	/// チーム情報更新
	/// </summary>
	private void RefreshTeamInfo()
	{
		Player_Party playerParty = GameAPI.Instance.GetPlayer_Party();
		// Frames past the party length get an empty ID, which OnCharacterClick treats as an empty
		// slot. With three frames and party [101, 205], the IDs are "101", "205" and "".
		int[] partyId_list = playerParty.party_data["8"];
		for ( int i = 0; i < characterFrames.Length; i++ )
		{
			string charID = i < partyId_list.Length ? partyId_list[i].ToString() : string.Empty;
			characterFrames[i].SetInfo( charID );
		}
	}

	/// <summary>
	/// イベント時間更新
	/// </summary>
	private void RefreshEventTime()
	{
		Event_Pvp_Info eventInfo = GameAPI.Instance.GetEvent_Pvp_Info();

		// The number of seconds left until the event ends; 0 or less takes the finished branch.
		int time = ( eventInfo.pvp_data.end_time - ( int ) Utility.GetUtcTimestamp() );

		if ( time > 0 )
		{
			// Each toggle is guarded by activeSelf, so SetActive is called only when the state
			// actually changes.
			if ( eventFinishedText.gameObject.activeSelf )
			{
				eventFinishedText.gameObject.SetActive( false );
			}

			if ( !eventTimerTitleText.gameObject.activeSelf )
			{
				eventTimerTitleText.gameObject.SetActive( true );
			}

			if ( !eventTimerText.gameObject.activeSelf )
			{
				eventTimerText.gameObject.SetActive( true );
			}
				

			TimeSpan t = TimeSpan.FromSeconds( time );
			string day = Localization.GetString( "001000044", t.Days.ToString( "00" ) );
			string hour = Localization.GetString( "001000045", t.Hours.ToString( "00" ) );
			string minutes = Localization.GetString( "001000046", t.Minutes.ToString( "00" ) );
			string seconds = Localization.GetString( "001000047", t.Seconds.ToString( "00" ) );
			// With a day or more left it shows days, hours and minutes; otherwise hours, minutes
			// and seconds. For example 93784 s shows 01, 02, 03 and 3725 s shows 01, 02, 05.
			string timeText = t.Days > 0 ? day + " " + hour + " " + minutes : hour + " " + minutes + " " + seconds;

			eventTimerText.text = timeText;
			// m_IsEventFinished makes OnClick ignore the start button, and the grey tint marks it
			// as unavailable.
			m_IsEventFinished = false;
			Utility.SetColor( startBtn.transform, UnityEngine.Color.white );
		}
		else
		{
			if ( eventTimerTitleText.gameObject.activeSelf )
			{
				eventTimerTitleText.gameObject.SetActive( false );
			}

			if ( eventTimerText.gameObject.activeSelf )
			{
				eventTimerText.gameObject.SetActive( false );
			}

			if ( !eventFinishedText.gameObject.activeSelf )
			{
				eventFinishedText.gameObject.SetActive( true );
			}

			m_IsEventFinished = true;
			Utility.SetColor( startBtn.transform, UnityEngine.Color.grey );
		}

		// Each call schedules the next one after 1 second, even after the event has finished. The
		// field holds only the latest link, which Dispose kills to stop the chain.
		m_EventTimerSequence = DOTween.Sequence()
			.AppendInterval( 1.0f )
			.AppendCallback( () => { RefreshEventTime(); } );
	}

	/// <summary>
	/// ランクリストを生成する
	/// </summary>
	private void PopulateRankList()
	{
		// Earlier slots go back to the pool before new ones are spawned, so repeated calls do not
		// stack entries.
		PoolManager.Instance.DespawnList( OBJ_NAME, m_RankObjList );

		Player_Ranking_List playerRankingList = GameAPI.Instance.GetPlayer_Ranking_List();
		// The text shows when the list is null, its array is null or the array is empty; the
		// return then leaves the list with no slots.
		noRankingText.gameObject.SetActive( playerRankingList == null || ( playerRankingList != null && ( playerRankingList.rank_list_data == null || !( playerRankingList.rank_list_data.Length > 0 ) ) ) );
		if ( noRankingText.gameObject.activeSelf )
		{
			return;
		}

		// One pooled slot per entry, in the order the server sent.
		for ( int i = 0; i < playerRankingList.rank_list_data.Length; i++ )
		{
			var eachData = playerRankingList.rank_list_data[i];
			GameObject newObj = PoolManager.Instance.SpawnInList( OBJ_NAME, rankObj, m_RankObjList );
			EventPvp_OneSlot oneSlot = newObj.GetComponent<EventPvp_OneSlot>();
			oneSlot.SetInfo( eachData );
			newObj.SetActive( true );
		}
	}

	/// <summary>
	/// エネルギータイマー
	/// </summary>
	private void EnergyTimer()
	{
		Event_Pvp_Info eventInfo = GameAPI.Instance.GetEvent_Pvp_Info();
		// At or above the maximum the countdown hides and no next tick is scheduled; the timer
		// resumes only when In or OnFocus calls EnergyTimer again.
		if ( eventInfo.pvp_data.fight_times >= eventInfo.pvp_data.fight_times_max )
		{
			energyTimerText.gameObject.SetActive( false );
			return;
		}

		// Seconds until the next fight is restored.
		int reaminTime = eventInfo.pvp_data.fight_times_surplus_timestamp - (int)Utility.GetUtcTimestamp();
		float time = 0;
		if ( reaminTime > 0 )
		{
			time = reaminTime;
		}
		else
		{
			// When the restore time has passed, the local data is advanced without a server call:
			// one fight is added, capped at the maximum, and the next restore is set
			// fight_times_restore_seconds from now. For example 2 of 5 with 600 s becomes 3 of 5,
			// with the next restore in 600 s.
			if ( eventInfo.pvp_data.fight_times < eventInfo.pvp_data.fight_times_max )
			{
				eventInfo.pvp_data.fight_times_surplus_timestamp = (int)Utility.GetUtcTimestamp() + eventInfo.pvp_data.fight_times_restore_seconds;
				eventInfo.pvp_data.fight_times = eventInfo.pvp_data.fight_times + 1 <= eventInfo.pvp_data.fight_times_max ? eventInfo.pvp_data.fight_times + 1 : eventInfo.pvp_data.fight_times;
			}
			else
			{
				eventInfo.pvp_data.fight_times_surplus_timestamp = 0;
			}

			RefreshEnergy();
		}

		// time stays 0 in the restore branch, so the text hides for that tick and the next tick
		// shows the new countdown. For example 125 s shows minute 02 and second 05.
		if ( time > 0.0f )
		{
			int minute = ( int ) ( time / 60.0f );
			int second = ( int ) ( time % 60.0f );
			if ( !energyTimerText.gameObject.activeSelf )
			{
				energyTimerText.gameObject.SetActive( true );
			}
			energyTimerText.text = Localization.GetString( "041000262", minute.ToString( "00" ), second.ToString( "00" ) );
		}
		else
		{
			energyTimerText.gameObject.SetActive( false );
		}

		// Same self-rescheduling chain as the event timer; m_EnergySequence holds the latest link
		// for Dispose.
		m_EnergySequence = DOTween.Sequence()
			.AppendInterval( 1.0f )
			.AppendCallback( () => { EnergyTimer(); } );
	}

	/// <summary>
	/// エネルギー更新
	/// </summary>
	private void RefreshEnergy()
	{
		Event_Pvp_Info eventInfo = GameAPI.Instance.GetEvent_Pvp_Info();
		// Shows fights left against the maximum, for example "3 / 5".
		string displayText = "{0} / {1}";
		energyText.text = string.Format( displayText, eventInfo.pvp_data.fight_times, eventInfo.pvp_data.fight_times_max );
	}

	#endregion

	#region Callback Functions
	/// <summary>
	/// キャラクタークリック
	/// </summary>
	/// <param name="obj"></param>
	private void OnCharacterClick( GameObject obj )
	{
		CharacterFrame frame = obj.GetComponent<CharacterFrame>();
		// An empty ID or "0" marks an empty slot, which opens unit selection; clicking a filled
		// frame does nothing.
		if ( string.IsNullOrEmpty( frame.ID ) || frame.ID.Equals( "0" ) )
		{
			AudioManager.Instance.PlayEffect( "sys_ui_con02" );
			PanelManager.Instance.SetPopPanelInfo( PopPanelType.SelectUnit, SelectType.EventPvp );
			PanelManager.Instance.ShowPopPanel( PopPanelType.SelectUnit );
		}
	}

	/// <summary>
	/// フィールド遷移
	/// </summary>
	private void StartFight()
	{
		// Two chained requests: fight start returns the opponent's target_uid, then that player's
		// team for 8 is fetched, and OnFightStart runs on its result.
		GameAPI.Instance.Event_Pvp_Fight_Start( delegate ( bool isSuccess, int errorCode, object userData )
		{
			if ( isSuccess )
			{
				Event_Pvp_Fight_Start eventPvpFightStart = GameAPI.Instance.GetEvent_Pvp_Fight_Start();
				string uid = eventPvpFightStart.pvp_data.target_uid;
				GameAPI.Instance.Player_User_Teaminfo( uid, 8, OnFightStart );
			}
		} );
	}

	/// <summary>
	/// フィールド開始
	/// </summary>
	private void OnFightStart( bool isSuccess, int errorCode, object userData )
	{
		if ( isSuccess )
		{
			Event_Pvp_Info eventPvpInfo = GameAPI.Instance.GetEvent_Pvp_Info();
			string stageID = eventPvpInfo.pvp_data.stage_id;
			// The stage comes from the event info. EventPvp is passed to SetSceneAction before the
			// Gameplay scene loads.
			DataManager.Instance.SetStageID( stageID );
			GameManager.Instance.SetSceneAction( null, GamePanelType.EventPvp );
			GameManager.Instance.LoadScenes( "Gameplay" );
		}
	}

	/// <summary>
	/// クリック時
	/// </summary>
	/// <param name="obj">オブジェクト</param>
	private void OnClick( GameObject obj )
	{
		// The help button plays its own sound; every other object plays the confirm sound.
		if ( obj == helpBtn )
		{
			AudioManager.Instance.PlayEffect( "sys_ui_clo" );
		}
		else
		{
			AudioManager.Instance.PlayEffect( "sys_ui_con02" );
		}

		if ( obj == missionBtn )
		{
			PanelManager.Instance.ShowPopPanel( PopPanelType.EventPvpMission );
		}
		else if ( obj == unitBtn )
		{
			PanelManager.Instance.SetPopPanelInfo( PopPanelType.SelectUnit, SelectType.EventPvp );
			PanelManager.Instance.ShowPopPanel( PopPanelType.SelectUnit );
		}
		else if ( obj == unitRankBtn )
		{
			Event_Pvp_Unit_Ranking eventPvpUnitRanking = GameAPI.Instance.GetEvent_Pvp_Unit_Ranking();
			if ( eventPvpUnitRanking == null )
			{
				PanelManager.Instance.ShowToastMessage( Localization.GetString( "041000306" ), 1.0f );
				return;
			}

			var rankListDatas = eventPvpUnitRanking.rank_list_data;
			if ( rankListDatas == null || rankListDatas.Length <= 0 )
			{
				PanelManager.Instance.ShowToastMessage( Localization.GetString( "041000306" ), 1.0f );
				return;
			}

			// Fewer than 9 entries gives the same toast as a null or empty list, and the ranking
			// popup does not open.
			const int minCount = 9;
			if ( rankListDatas.Length < minCount )
			{
				PanelManager.Instance.ShowToastMessage( Localization.GetString( "041000306" ), 1.0f );
				return;
			}

			PanelManager.Instance.ShowPopPanel( PopPanelType.EventPvpUnitRanking );
		}
		else if ( obj == seasonRankObj )
		{
			PanelManager.Instance.ShowPopPanel( PopPanelType.EventPvpRank );
		}
		else if ( obj == startBtn )
		{
			// Once the countdown has reached zero, the start button does nothing.
			if ( m_IsEventFinished )
			{
				return;
			}

			Event_Pvp_Info eventPvpInfo = GameAPI.Instance.GetEvent_Pvp_Info();
			// With fights left a fight begins; with none, the energy purchase popup opens.
			if ( eventPvpInfo.pvp_data.fight_times > 0 )
			{
				StartFight();
			}
			else
			{
				PanelManager.Instance.ShowPopPanel( PopPanelType.BuyEventPvpEnergy );
			}
		}
		else if ( obj == helpBtn )
		{
			PanelManager.Instance.SetPopPanelInfo( PopPanelType.Tutorials, GamePanelType.EventPvp );
			PanelManager.Instance.ShowPopPanel( PopPanelType.Tutorials );
		}
	}
	#endregion
}
