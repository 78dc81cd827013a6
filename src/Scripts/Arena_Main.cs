/*
 * Drives the arena lobby panel, which lists opponents to challenge or a hall-of-fame ranking and
 * lets the player spend or buy challenge attempts. Each time the panel is entered, In loads master
 * tables, requests the realtime ranking list and then rebuilds the title, opponent rows and bottom
 * bar from the cached server data. The background image loads before the base panel entry runs.
 * Opponent rows come from a shared pool and are reused in both modes. The lockBtn flag blocks
 * clicks while a server request is in flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.SceneManagement;
using ENUM;
using APIClass;
using MasterClass;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;

public class Arena_Main : GamePanel
{
	/// <summary>
	/// Pool tag under which opponent rows are spawned and despawned, so both list modes share one
	/// set of pooled objects.
	/// </summary>
	private readonly string ENEMY_CHARACTER_OBJ_TAG = "ENEMY_CHARACTER_OBJ_TAG";

	public GameObject titleRankObj;
	public GameObject titlePowerObj;

	public GameObject hallOfFameBtnObj;
	public GameObject shopBtnObj;
	public GameObject rewarBtnObj;
	public GameObject arenaReportObj;

	public GameObject challengeTimesObj;
	public Text challengeTimesCostText;
	public GameObject enemyCharObj;
	public GameObject changeBatchBtnObj;

	public GameObject teamBtnObj;
	public GameObject defenseTeamBtnObj;
	public GameObject bottomNodeObj;
	public RawImage background_rawImage;

	public GameObject helpBtnObj;

	/// <summary>
	/// Rows currently spawned from the pool; each list rebuild despawns them first, and Reset walks
	/// them to clear images and handlers.
	/// </summary>
	List<GameObject> m_EnemyCharObjList = new List<GameObject>();

	/// <summary>
	/// Set while a server request runs so that repeated clicks can't start overlapping requests;
	/// cleared in each response callback and by Reset.
	/// </summary>
	bool lockBtn;
	/// <summary>
	/// True while the challenge list is shown and false in hall-of-fame mode; it drives the toggle
	/// button label and whether the bottom bar is visible.
	/// </summary>
	bool isChallengePlayer = true;

	/// <summary>
	/// Portrait anchor that each row is reset to, because pooled rows keep whatever position they
	/// had when last used.
	/// </summary>
	Vector2 defaultPosi = new Vector2(-60f, 192.5f);

	/// <summary>
	/// The list handed to every GetMaster_Data call in SetMasterData, and later passed to
	/// ResetMasterData in Out.
	/// </summary>
	List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();
	Dictionary<string, MasterClass.Rule_Description_Setting_Data> rule_description_setting = new Dictionary<string, MasterClass.Rule_Description_Setting_Data>();
	/// <summary>
	/// Opponent details keyed by the same player key used as the row name, so a challenge can look
	/// up the enemy it is launching against.
	/// </summary>
	Dictionary<string, DataManager.EnemyInfo> mEnemyInfo = new Dictionary<string, DataManager.EnemyInfo>();

	Dictionary<string, MasterClass.Vip_Data> vip_data;
	Dictionary<string, MasterClass.Quality_Disp_Data> quality_disp_data;
	MasterClass.Game_Settings_Table_Data game_settings_table_data;
	Dictionary<string, MasterClass.Character_Data> character_data;
	Dictionary<string, MasterClass.Item_Data> item_data;


	/// <summary>
	/// Runs once for the object: button handlers and static labels only need setting up once, while
	/// In repeats on every entry.
	/// </summary>
	void Start()
	{
		RegisterBtnEvent();
		SetUILocalizationLabel();
	}

	/// <summary>
	/// Master data is loaded before the request so the rebuild in the callback can read the VIP,
	/// quality and settings tables. The lock is released even on failure, but RefreshArenaMainUI
	/// and PreloadResources run only on success, so a failed request leaves the base panel entry
	/// undone.
	/// </summary>
	public override void In()
	{
		SetMasterData();

		AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop", true, false);
		lockBtn = true;
		GameAPI.Instance.Player_Ranking_Realtime_List(delegate (bool isSuccess, int errorCode, object userData)
		{
			if (isSuccess)
			{
				RefreshArenaMainUI();
				PreloadResources();
			}
			lockBtn = false;
		});
	}

	void SetMasterData()
	{
		rule_description_setting = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, masterDataList);
		vip_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Vip_Data>>(ENUM.MasterData.vip_data, masterDataList);
		quality_disp_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, masterDataList);
		game_settings_table_data = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, masterDataList);
		character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, masterDataList);
		item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, masterDataList);
	}

	protected override void OnOut()
	{
		Reset();
	}

	/// <summary>
	/// base.In runs only after the background finishes loading, and the image's alpha is restored
	/// first; Reset sets that alpha back to 0.
	/// </summary>
	void PreloadResources()
	{
		AssetBundleManager.Instance.LoadBackground("explore_bg", background_rawImage, delegate ()
		{
			Utility.SetAlpha(background_rawImage.transform, 1.0f);
			base.In();
		});
	}

	/// <summary>
	/// All eight buttons share OnClickFunction, which tells them apart by comparing the clicked
	/// object against these fields.
	/// </summary>
	void RegisterBtnEvent()
	{
		EventListener.Get(hallOfFameBtnObj).onClick = OnClickFunction;
		EventListener.Get(shopBtnObj).onClick = OnClickFunction;
		EventListener.Get(rewarBtnObj).onClick = OnClickFunction;
		EventListener.Get(arenaReportObj).onClick = OnClickFunction;
		EventListener.Get(helpBtnObj).onClick = OnClickFunction;
		EventListener.Get(changeBatchBtnObj).onClick = OnClickFunction;
		EventListener.Get(teamBtnObj).onClick = OnClickFunction;
		EventListener.Get(defenseTeamBtnObj).onClick = OnClickFunction;
	}

	void SetUILocalizationLabel()
	{
		Utility.GetComponent<Text>(shopBtnObj, $"Text").text = Localization.GetString("026000033");
		Utility.GetComponent<Text>(rewarBtnObj, $"Text").text = Localization.GetString("026000034");
		Utility.GetComponent<Text>(arenaReportObj, $"Text").text = Localization.GetString("025000008");

		Utility.GetComponent<Text>(titlePowerObj, "Title_Text").text = Localization.GetString("036000033");
		Utility.GetComponent<Text>(titleRankObj, "Title_Text").text = Localization.GetString("025000033");
		Utility.GetComponent<Text>(challengeTimesObj, "Title_Text").text = Localization.GetString("025000017");

		Utility.GetComponent<Text>(enemyCharObj, "TextRank/Title_Text").text = Localization.GetString("025000033");
		Utility.GetComponent<Text>(enemyCharObj, "Power/Title_Text").text = Localization.GetString("036000033");
		Utility.GetComponent<Text>(enemyCharObj, "Challenge_Btn/Text").text = Localization.GetString("025000003");

		Utility.GetComponent<Text>(teamBtnObj, $"Text").text = Localization.GetString("025000006");
		Utility.GetComponent<Text>(defenseTeamBtnObj, $"Text").text = Localization.GetString("025000007");
	}

	/// <summary>
	/// Ignored while lockBtn is set. Every accepted click plays the common sound before the branch
	/// for the clicked button runs.
	/// </summary>
	public void OnClickFunction(GameObject clickedObj)
	{
		if (lockBtn)
			return;

		AudioManager.Instance.PlayEffect(CONST.SE_Common);
		// Toggles between the challenge list and the hall of fame. Going back to challenge mode
		// rebuilds rows from the cached realtime list without a request, while hall-of-fame mode
		// fetches its ranking list first and holds the lock until it returns.
		if (clickedObj == hallOfFameBtnObj)
		{
			isChallengePlayer = !isChallengePlayer;
			SetHallOfFameBtnText();
			bottomNodeObj.SetActive(isChallengePlayer);
			if (isChallengePlayer)
				CreateEnemyCharAndSetInfo();
			else
			{
				lockBtn = true;
				GameAPI.Instance.Player_Arena_Ranking_List(delegate (bool isSuccess, int errorCode, object userData)
				{
					if (isSuccess)
					{
						CreateHallOfFameCharObjAndSetInfo();
					}
					lockBtn = false;
				});
			}

		}
		else if (clickedObj == shopBtnObj)
		{
			PanelManager.Instance.SetPanelInfo(GamePanelType.Shop, PanelType.Main, SHOP_STORE_TYPE.HonorGold);
			PanelManager.Instance.ShowPanel(GamePanelType.Shop);
		}

		else if (clickedObj == rewarBtnObj)
		{
			PanelManager.Instance.ShowPopPanel(PopPanelType.ArenaChallengeReward);
		}
		else if (clickedObj == arenaReportObj)
		{
			PanelManager.Instance.ShowPopPanel(PopPanelType.ArenaReport);
		}
		else if (clickedObj == changeBatchBtnObj)
		{
			int remianTimes = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_remaining_count;
			if (remianTimes <= 0)
				OnClickChallenge();
			else
			{
				GameAPI.Instance.Player_Refresh_Ranking_Realtime_List(delegate (bool isSuccess, int errorCode, object userData)
				{
					if (isSuccess)
					{
						GameAPI.Instance.Player_Ranking_Realtime_List(delegate (bool isSuccess2, int errorCode2, object userData2)
						{
							if (isSuccess2)
							{
								RefreshArenaMainUI();
							}
						});
					}
				});
			}
		}
		else if (clickedObj == teamBtnObj)
		{
			PanelManager.Instance.SetPopPanelInfo(PopPanelType.SelectUnit, SelectType.PvP);
			PanelManager.Instance.ShowPopPanel(PopPanelType.SelectUnit);
		}
		else if (clickedObj == defenseTeamBtnObj)
		{
			PanelManager.Instance.SetPopPanelInfo(PopPanelType.SelectUnit, SelectType.PvPDef);
			PanelManager.Instance.ShowPopPanel(PopPanelType.SelectUnit);
		}
		else if (clickedObj == helpBtnObj)
		{
			// When an Arena entry exists in the rule table the tutorial popup opens; otherwise a
			// plain information popup opens with a fixed text key.
			if (rule_description_setting.ContainsKey(GamePanelType.Arena.ToString()))
			{
				PanelManager.Instance.SetPopPanelInfo(PopPanelType.Tutorials, GamePanelType.Arena);
				PanelManager.Instance.ShowPopPanel(PopPanelType.Tutorials);
			}
			else
			{
				PanelManager.Instance.SetPopPanelInfo(PopPanelType.Information, "025000023");
				PanelManager.Instance.ShowPopPanel(PopPanelType.Information);
			}
		}
	}

	/// <summary>
	/// Hall-of-fame rows and their buttons both route here. A click on Challenge_Btn takes the
	/// player key from the parent row's name, and a click on the row takes its own name. The key is
	/// also passed as user data so OnPlayerUserInfo can read it back.
	/// </summary>
	void OnShowPlayerInfo(GameObject clickedObj = null)
	{
		AudioManager.Instance.PlayEffect(CONST.SE_Common);
		string playerID = clickedObj.name == "Challenge_Btn" ? clickedObj.transform.parent.name : clickedObj.name;
		GameAPI.Instance.Player_User_Info(playerID, OnPlayerUserInfo, true, playerID);
	}

	void OnPlayerUserInfo(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			string playerID = Utility.LoadString(mobj, string.Empty);
			PanelManager.Instance.SetPopPanelInfo(PopPanelType.LeaderboardPlayerInfo, 1, playerID);
			PanelManager.Instance.ShowPopPanel(PopPanelType.LeaderboardPlayerInfo);
		}
	}

	/// <summary>
	/// Picks one of four outcomes in order: challenge while attempts remain, VIP tips once
	/// purchases reach the VIP cap, a purchase prompt if quartz covers the cost, otherwise the IAP
	/// shop. The cost grows by 15 per purchase already made; for example, buyTimes 2 gives 15 + 2 *
	/// 15 = 45.
	/// </summary>
	void OnClickChallenge(GameObject clickedObj = null)
	{
		if (lockBtn)
			return;

		AudioManager.Instance.PlayEffect(CONST.SE_Common);
		int remainTimes = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_remaining_count;
		int vipLevel = GameAPI.Instance.GetPlayer_Me().user_data.vip_level;
		// The VIP table is keyed by the level as a string, and its arena_challenge_count is used
		// as the cap on bought attempts.
		int maxBuyTimes = vip_data[vipLevel.ToString()].arena_challenge_count;
		int buyTimes = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().buy_arena_count;
		int cost = 15 + buyTimes * 15;
		int totalQuartz = DataManager.Instance.GetPlayerTotalQuartz();

		if (remainTimes > 0)
		{
			// The lock stays set on full success because the scene is about to change; only the
			// failure branches clear it.
			lockBtn = true;
			string tempID = clickedObj.name == "Challenge_Btn" ? clickedObj.transform.parent.name : clickedObj.name;
			GameAPI.Instance.Player_Ranking_Realtime_Challengetarget(tempID, delegate (bool isSuccess, int errorCode, object userData)
			{
				if (isSuccess)
				{
					// The opponent's team is fetched only after the server accepts the target,
					// using the team number from game settings.
					GameAPI.Instance.Player_User_Teaminfo(tempID, game_settings_table_data.pk_team_number, delegate (bool isSuccess2, int errorCode2, object userData2)
					{
						if (isSuccess2)
						{
							// The enemy record comes from mEnemyInfo, which
							// CreateEnemyCharAndSetInfo filled under the same key that named the
							// row.
							DataManager.Instance.SetLastArenaEnemy(mEnemyInfo[tempID]);
							DataManager.Instance.SetStageID("pk_001");
							GameManager.Instance.SetSceneAction(null, GamePanelType.Arena);
							StartCoroutine(LoadScene());
						}
						else
						{
							lockBtn = false;
						}
					});
				}
				else
				{
					lockBtn = false;
				}
			});
		}
		else if (buyTimes >= maxBuyTimes)
		{
			PanelManager.Instance.SetPopPanelInfo(PopPanelType.VIPTips, Localization.GetString("025000047"));
			PanelManager.Instance.ShowPopPanel(PopPanelType.VIPTips);
		}
		else if (totalQuartz >= cost)
		{
			UnityEngine.Events.UnityAction closeAction = delegate ()
			{
				PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
			};
			UnityEngine.Events.UnityAction buyAction = delegate ()
			{
				GameAPI.Instance.Player_Ranking_Realtime_Challengebuy(delegate (bool isSuccess, int errorCode, object userData)
				{
					if (isSuccess)
					{
						// On a successful purchase, the remaining and bought counts from the
						// purchase response are copied into the cached realtime list. SetBottomUI
						// reads that list, so the counter and cost update without another list
						// request.
						GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_remaining_count = GameAPI.Instance.GetPlayer_Ranking_Realtime_Challengebuy().arena_remaining_count;
						GameAPI.Instance.GetPlayer_Ranking_Realtime_List().buy_arena_count = GameAPI.Instance.GetPlayer_Ranking_Realtime_Challengebuy().buy_arena_count;
						SetBottomUI();
					}
				});
			};
			// The message shows the cost and the purchases still allowed. For example, a VIP cap
			// of 3 with 1 bought shows a cost of 30 and 2 purchases left. Buy and close are given
			// to the popup in that order.
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), string.Format(Localization.GetString("025000041"), cost, maxBuyTimes - buyTimes), new UnityEngine.Events.UnityAction[] { buyAction, closeAction });
		}
		else
		{
			PanelManager.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.IAP);
			PanelManager.Instance.ShowPanel(GamePanelType.IAP);
		}
	}

	/// <summary>
	/// Runs as a coroutine and waits frame by frame until the async load of the Gameplay scene
	/// completes.
	/// </summary>
	IEnumerator LoadScene()
	{
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Gameplay");
		while (!asyncLoad.isDone)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Full rebuild after the realtime list arrives. It always rebuilds the challenge rows,
	/// whatever the current mode.
	/// </summary>
	public void RefreshArenaMainUI()
	{
		SetTitleUI();
		SetHallOfFameBtnText();
		CreateEnemyCharAndSetInfo();
		SetBottomUI();
	}

	void SetBottomUI()
	{
		SetChallengeTimes();
		SetBuyChallengeTimesCost();
		CheckIsSetDefenseTeam();
	}

	void SetTitleUI()
	{
		SetPower();
		SetRank();
	}

	void SetHallOfFameBtnText()
	{
		Utility.GetComponent<Text>(hallOfFameBtnObj, "Text").text = isChallengePlayer ? Localization.GetString("025000004") : Localization.GetString("025000040");
	}

	/// <summary>
	/// Skips entries with zero team power, so those never get a row. Each row is named by its
	/// player key, which OnClickChallenge reads back to find the target. The rank shows as text
	/// here; hall-of-fame rows use the rank texture instead.
	/// </summary>
	void CreateEnemyCharAndSetInfo()
	{
		PoolManager.Instance.DespawnList(ENEMY_CHARACTER_OBJ_TAG, m_EnemyCharObjList);
		foreach (string key in GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_list_data.Keys)
		{
			Player_Ranking_Realtime_List.Arena_List_Data data = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_list_data[key];
			if (data.team_power == 0)
				continue;

			GameObject newObj = PoolManager.Instance.SpawnInList(ENEMY_CHARACTER_OBJ_TAG, enemyCharObj, m_EnemyCharObjList);
			// Both the row and its button start a challenge; OnClickChallenge handles clicks from
			// either.
			EventListenerScroll.Get(newObj).onClick = OnClickChallenge;
			EventListenerScroll.Get(newObj.transform.Find("Challenge_Btn").gameObject).onClick = OnClickChallenge;
			newObj.name = key;
			Utility.GetComponent<Text>(newObj, "PlayerName_Text").text = DataManager.Instance.GetNickName(data.nickname);
			Utility.GetComponent<Text>(newObj, "TextRank/Value_Text").text = data.rank;
			Utility.GetComponent<Text>(newObj, "Power/Value_Text").text = data.team_power.ToString();
			AssetBundleManager.Instance.LoadCharacter(data.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Mask/Character_RawImage"), null);
			AssetBundleManager.Instance.LoadCharacterName(data.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Name_RawImage"), delegate ()
			{
				Utility.GetComponent<RawImage>(newObj, "Name_RawImage").SetNativeSize();
			});
			// The leader's quality level, as a string key, selects a display entry whose
			// equip_frame is cast to CharacterQuality. That picks a pair of gradient colors, index
			// 0 for the first vertex and 1 for the second.
			newObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex1 = CONST.characterQualityGradientDic[(CharacterQuality)quality_disp_data[data.leader_unit.quality_lv.ToString()].equip_frame][0];
			newObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex2 = CONST.characterQualityGradientDic[(CharacterQuality)quality_disp_data[data.leader_unit.quality_lv.ToString()].equip_frame][1];
			newObj.transform.Find("TextRank").gameObject.SetActive(true);
			newObj.transform.Find("TextureRank").gameObject.SetActive(false);
			Utility.GetComponent<Text>(newObj, "Challenge_Btn/Text").text = Localization.GetString("025000003");
			newObj.SetActive(true);
			// The anchor is reset before the texture is set, because a pooled row may carry an
			// offset from earlier use.
			newObj.transform.Find("Mask/Character_RawImage").GetComponent<RectTransform>().anchoredPosition = defaultPosi;
			GameManager.Instance.SetCharTexture(CharDisplayType.narrow, data.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Mask/Character_RawImage"));

			DataManager.EnemyInfo enemyInfo = new DataManager.EnemyInfo();
			enemyInfo.nickname.is_default = data.nickname.is_default;
			enemyInfo.nickname.sn_id = data.nickname.sn_id;
			enemyInfo.nickname.str = data.nickname.str;
			enemyInfo.char_id = data.leader_unit.unit_id;
			enemyInfo.char_lv = data.leader_unit.lv;
			enemyInfo.char_quality_lv = data.leader_unit.quality_lv;
			enemyInfo.power = data.team_power;
			enemyInfo.rank = data.rank;
			enemyInfo.char_star_lv = data.leader_unit.star_lv;
			// Only the first record for a key is stored. If a later refresh returns changed data
			// for a key already present, mEnemyInfo keeps the earlier values.
			if (!mEnemyInfo.ContainsKey(key))
				mEnemyInfo.Add(key, enemyInfo);
		}
	}

	/// <summary>
	/// Builds the same row layout from the hall-of-fame list, but clicks open player info instead
	/// of a challenge. The rank shows as a texture badge, and no enemy records are stored.
	/// </summary>
	void CreateHallOfFameCharObjAndSetInfo()
	{
		PoolManager.Instance.DespawnList(ENEMY_CHARACTER_OBJ_TAG, m_EnemyCharObjList);
		foreach (string key in GameAPI.Instance.GetPlayer_Arena_Ranking_List().arena_list_data.Keys)
		{
			Player_Arena_Ranking_List.Arena_List_Data data = GameAPI.Instance.GetPlayer_Arena_Ranking_List().arena_list_data[key];
			if (data.team_power == 0)
				continue;

			GameObject newObj = PoolManager.Instance.SpawnInList(ENEMY_CHARACTER_OBJ_TAG, enemyCharObj, m_EnemyCharObjList);
			EventListenerScroll.Get(newObj).onClick = OnShowPlayerInfo;
			EventListenerScroll.Get(newObj.transform.Find("Challenge_Btn").gameObject).onClick = OnShowPlayerInfo;
			newObj.name = key;
			Utility.GetComponent<Text>(newObj, "PlayerName_Text").text = DataManager.Instance.GetNickName(data.nickname);
			Utility.GetComponent<Text>(newObj, "TextRank/Value_Text").text = data.rank;
			Utility.GetComponent<Text>(newObj, "Power/Value_Text").text = data.team_power.ToString();
			AssetBundleManager.Instance.LoadCharacter(data.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Mask/Character_RawImage"), null);
			AssetBundleManager.Instance.LoadCharacterName(data.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Name_RawImage"), delegate ()
			{
				Utility.GetComponent<RawImage>(newObj, "Name_RawImage").SetNativeSize();
			});
			newObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex1 = CONST.characterQualityGradientDic[(CharacterQuality)quality_disp_data[data.leader_unit.quality_lv.ToString()].equip_frame][0];
			newObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex2 = CONST.characterQualityGradientDic[(CharacterQuality)quality_disp_data[data.leader_unit.quality_lv.ToString()].equip_frame][1];
			newObj.transform.Find("TextRank").gameObject.SetActive(false);
			newObj.transform.Find("TextureRank").gameObject.SetActive(true);
			Utility.GetComponent<Text>(newObj, "Challenge_Btn/Text").text = Localization.GetString("033000005");
			// The rank arrives as a string; if it doesn't parse, LoadInt's default of 0 is used,
			// which falls into the default badge style.
			SetTextureRank(newObj.transform.Find("TextureRank").gameObject, Utility.LoadInt(data.rank, 0));
			newObj.SetActive(true);
			newObj.transform.Find("Mask/Character_RawImage").GetComponent<RectTransform>().anchoredPosition = defaultPosi;
			GameManager.Instance.SetCharTexture(CharDisplayType.narrow, data.leader_unit.unit_id, Utility.GetComponent<RawImage>(newObj, "Mask/Character_RawImage"));
		}
	}

	/// <summary>
	/// Ranks 1, 2 and 3 get their own sprite suffixes (4, 3 and 2) and text colors; every other
	/// rank, including 0, uses suffix 1. The label is always "No." followed by the number.
	/// </summary>
	void SetTextureRank(GameObject textureRankObj, int rank)
	{
		Image rankImage = Utility.GetComponent<Image>(textureRankObj, "Image");
		GameObject rankTextObj = textureRankObj.transform.Find("Text").gameObject;
		switch (rank)
		{
			case 1:
				rankImage.sprite = SpriteManager.Instance.LoadSprite(CONST.RANK_TAG_SPRITE_NAME + "4");
				rankTextObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("ff9727ff");
				rankTextObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("ffe854ff");
				rankTextObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("652204ff");
				break;
			case 2:
				rankImage.sprite = SpriteManager.Instance.LoadSprite(CONST.RANK_TAG_SPRITE_NAME + "3");
				rankTextObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("b7b6b4ff");
				rankTextObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("ffffffff");
				rankTextObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("393939ff");
				break;
			case 3:
				rankImage.sprite = SpriteManager.Instance.LoadSprite(CONST.RANK_TAG_SPRITE_NAME + "2");
				rankTextObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("de8955ff");
				rankTextObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("fadba0");
				rankTextObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("5a1a07ff");
				break;
			default:
				rankImage.sprite = SpriteManager.Instance.LoadSprite(CONST.RANK_TAG_SPRITE_NAME + "1");
				rankTextObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("eed5acff");
				rankTextObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("eed5acff");
				rankTextObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("492613ff");
				break;
		}
		rankTextObj.GetComponent<Text>().text = "No." + rank;
	}

	/// <summary>
	/// Shows remaining over maximum attempts as rich text. For example, 0 remaining with a maximum
	/// of 5 gives "0 / 5" in red; any positive count is white.
	/// </summary>
	void SetChallengeTimes()
	{
		string colorRed = "<color=#FF3000FF>";
		string colorWhite = "<color=white>";
		string colorEnd = "</color>";
		string color = string.Empty;
		int maxTimes = game_settings_table_data.pk_times_max;
		int remainTimes = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_remaining_count;
		color = remainTimes <= 0 ? colorRed : colorWhite;
		Utility.GetComponent<Text>(challengeTimesObj, "Value_Text").text = color + remainTimes + " / " + maxTimes + colorEnd;
	}

	/// <summary>
	/// The cost display is shown only when no attempts remain, using the same 15-per-purchase
	/// formula as OnClickChallenge. The batch button's label switches at the same point, matching
	/// how OnClickFunction routes that button.
	/// </summary>
	void SetBuyChallengeTimesCost()
	{
		int remainTimes = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_remaining_count;
		int buyTimes = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().buy_arena_count;
		int cost = 15 + buyTimes * 15;
		challengeTimesCostText.transform.parent.gameObject.SetActive(remainTimes <= 0);
		if (remainTimes <= 0)
		{
			challengeTimesCostText.text = cost.ToString();
			Utility.GetComponent<Text>(changeBatchBtnObj, "Text").text = Localization.GetString("025000009");
		}
		else
		{
			Utility.GetComponent<Text>(changeBatchBtnObj, "Text").text = Localization.GetString("025000005");
		}
	}

	/// <summary>
	/// The red dot shows until a prefs key, built from the defense-team flag key plus the player
	/// uid, exists.
	/// </summary>
	public void CheckIsSetDefenseTeam()
	{
		Utility.GetComponent<Image>(defenseTeamBtnObj, "RedPoint_Image").gameObject.SetActive(!ObscuredPrefs.HasKey(CONST.Player_Perfs_Keys_Is_PvP_Defense_Team_Setted + CONST.Player_Uid));
	}

	/// <summary>
	/// Adds up the power of each unit in the active party, skipping empty slots marked with uid 0.
	/// For example, a party of 12, 0 and 7 with powers 100 and 250 shows 350.
	/// </summary>
	void SetPower()
	{

		int useParty = GameAPI.Instance.GetPlayer_Party().use_party;
		int power = 0;
		foreach (int uid in GameAPI.Instance.GetPlayer_Party().party_data[useParty.ToString()])
		{
			if (uid == 0)
				continue;

			power += GameAPI.Instance.GetPlayer_Unit().unit_data[uid.ToString()].power;
		}
		Utility.GetComponent<Text>(titlePowerObj, "Value_Text").text = power.ToString();
	}

	void SetRank()
	{
		Utility.GetComponent<Text>(titleRankObj, "Value_Text").text = GameAPI.Instance.GetPlayer_Ranking_Realtime_List().arena_rank.ToString();
	}

	/// <summary>
	/// Clears the background and row images and returns to challenge mode with the lock released,
	/// so the next In starts from a hidden background and a fresh state.
	/// </summary>
	public void Reset()
	{
		background_rawImage.texture = null;
		Utility.SetAlpha(background_rawImage.transform, 0.0f);
		lockBtn = false;
		isChallengePlayer = true;
		bottomNodeObj.SetActive(isChallengePlayer);

		foreach (GameObject obj in m_EnemyCharObjList)
		{
			Utility.GetComponent<RawImage>(obj, $"Mask/Character_RawImage").texture = null;
			Utility.GetComponent<RawImage>(obj, "Name_RawImage").texture = null;
			// Only the row's own handler is cleared here; the button handler is set again whenever
			// a row is rebuilt.
			EventListenerScroll.Get(obj).onClick = null;
		}
	}

	/// <summary>
	/// Master data is released before the base panel exit runs.
	/// </summary>
	public override void Out(UnityEngine.Events.UnityAction action = null)
	{
		MasterDataManager.Instance.ResetMasterData(masterDataList);
		base.Out(action);
	}
}
