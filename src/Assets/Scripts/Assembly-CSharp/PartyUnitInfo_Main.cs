/*
 * Drives the panel for one character: the portrait, name art, voice line, intimacy button, and two
 * tabs that host PartyUnitInfo_Info and PartyUnitInfo_Wiki. SetInfo must store the unit ID before
 * In. In loads the master tables. For an owned unit it waits for the fate query callback before
 * filling the pages and calling base.In. For an unowned unit it fills the pages at once, shows the
 * not-obtained marker and grays the portrait. Out fades the portrait, releases the tables listed
 * in resetList and stops talk, and OnOut clears textures and pooled children. SetChangeStat and
 * UpdateCharDataFrom_PopupRelationship let other screens trigger refreshes.
 */
using DG.Tweening;
using DG.Tweening.Core;
using MasterClass;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PartyUnitInfo_Main : GamePanel
{
	/// <summary>
	/// SetTabState maps INFOMATION to tabs_obj[0] and STORY to tabs_obj[1].
	/// </summary>
	private enum tab_type
	{
		INFOMATION,
		STORY
	}

	public GameObject[] tabs_obj;

	public GameObject noGet_obj;

	public GameObject intimate_btn;

	public GameObject cv_btn;

	public RawImage unit_image;

	public RawImage name_rawImage;

	public RawImage background_rawImage;

	public Image intimateEXP_image;

	public Image talent_image;

	public Image nameBG_image;

	public Text nameEN_text;

	public Text cv_text;

	public Text intimateLv_text;

	public PartyUnitInfo_Info unitInfo;

	public PartyUnitInfo_Wiki unitWiki;

	public CharacterTalk talk;

	/// <summary>
	/// Set through SetChangeStat and consumed once by OnFocus, which re-runs the info page.
	/// </summary>
	private bool isChangeStat;

	private tab_type page;

	private Intimacy_Lv_Data intimacyLv_data;

	private string unitID = string.Empty;

	private bool isHaveUnit;

	/// <summary>
	/// The portrait's local position is reset to this value on every SetUnit.
	/// </summary>
	private Vector2 defaultPosi = new Vector2(-398f, -82f);

	/// <summary>
	/// Collects the master data entries requested in SetMasterData; Out passes it to
	/// ResetMasterData.
	/// </summary>
	private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

	/// <summary>
	/// Public because PartyUnitInfo_Info reads master_Character and master_CharInfo from this
	/// panel.
	/// </summary>
	public Dictionary<string, Character_Data> master_Character;

	public Dictionary<string, Char_Intimacy_Data> master_CharIntimacy;

	public Dictionary<string, Char_Info_Data> master_CharInfo;

	public Dictionary<string, Intimacy_Lv_Data> master_IntimacyLv;

	public Dictionary<string, UI_Activate_Data> master_UIActivate;

	public Dictionary<string, Char_Fate_Data> master_CharFate;

	public Dictionary<string, Fate_Data> master_Fate;

	public Dictionary<string, Equip_Data> master_Equip;

	public Dictionary<string, Skill_Data> master_Skill;

	public Dictionary<string, Char_Skill_Data> master_CharSkill;

	private Dictionary<string, Item_Data> master_Item;

	private Dictionary<string, Char_Equip_Data> master_CharEquip;

	private Dictionary<string, Effect_Data> master_Effect;

	/// <summary>
	/// Indexed by intimacy grade minus one, so grade 1 picks the first icon, and the grade must be
	/// between 1 and 5.
	/// </summary>
	private readonly List<string> ICON_IMAGE = new List<string>
	{
		"member_button_feeling1",
		"member_button_feeling2",
		"member_button_feeling3",
		"member_button_feeling4",
		"member_button_feeling5"
	};

	private void Awake()
	{
		RegisterBtnEvent();
		SetUILocalizationLabel();
	}

	/// <summary>
	/// Acts only while the panel is in. It refreshes the info page when flagged, then restarts talk
	/// with a 5f argument for owned units.
	/// </summary>
	public override void OnFocus()
	{
		if (IsIn)
		{
			if (isChangeStat)
			{
				unitInfo.SetInfo(unitID);
				isChangeStat = false;
			}
			if (isHaveUnit)
			{
				talk.PlayTalk(5f);
			}
		}
	}

	public void SetChangeStat(bool isChange)
	{
		isChangeStat = isChange;
	}

	private void SetMasterData()
	{
		master_Character = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(ENUM.MasterData.character_data, resetList);
		master_CharIntimacy = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Intimacy_Data>>(ENUM.MasterData.char_intimacy_data, resetList);
		master_CharInfo = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Info_Data>>(ENUM.MasterData.char_info_data, resetList);
		master_IntimacyLv = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Intimacy_Lv_Data>>(ENUM.MasterData.intimacy_lv_data, resetList);
		master_UIActivate = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, UI_Activate_Data>>(ENUM.MasterData.ui_activate_data, resetList);
		master_Skill = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Skill_Data>>(ENUM.MasterData.skill_data, resetList);
		master_CharSkill = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Skill_Data>>(ENUM.MasterData.char_skill_data, resetList);
		master_CharFate = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Fate_Data>>(ENUM.MasterData.char_fate_data, resetList);
		master_Fate = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Fate_Data>>(ENUM.MasterData.fate_data, resetList);
		master_Equip = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Equip_Data>>(ENUM.MasterData.equip_data, resetList);
		master_Item = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(ENUM.MasterData.item_data, resetList);
		master_CharEquip = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Equip_Data>>(ENUM.MasterData.char_equip_data, resetList);
		master_Effect = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Effect_Data>>(ENUM.MasterData.effect_data, resetList);
	}

	/// <summary>
	/// All five buttons share OnClickFunction, which branches on the sender.
	/// </summary>
	private void RegisterBtnEvent()
	{
		EventListener.Get(cv_btn).onClick = OnClickFunction;
		EventListener.Get(tabs_obj[0]).onClick = OnClickFunction;
		EventListener.Get(tabs_obj[1]).onClick = OnClickFunction;
		EventListener.Get(intimate_btn).onClick = OnClickFunction;
		EventListener.Get(unit_image.gameObject).onClick = OnClickFunction;
	}

	private void SetUILocalizationLabel()
	{
		for (int i = 0; i < tabs_obj.Length; i++)
		{
			// Builds keys such as "036000092" for i = 0 and "036000093" for i = 1. The leading "0"
			// supplies the zero that an integer would drop.
			string key = "0" + (36000092 + i);
			Utility.GetComponent<Text>(tabs_obj[i], "Tab_Text").text = Localization.GetString(key);
		}
		Utility.GetComponent<Text>(noGet_obj, "Text").text = Localization.GetString("036000094");
	}

	/// <summary>
	/// Depends on SetInfo having set unitID. The loading popup is closed in both branches, even
	/// before the fate query returns.
	/// </summary>
	public override void In()
	{
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background2", background_rawImage);
		SetMasterData();
		isHaveUnit = MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(unitID);
		if (isHaveUnit)
		{
			// int.Parse requires a numeric unit ID. The page filling and base.In happen in
			// OnPlayer_Query_Fate.
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Fate(int.Parse(unitID), OnPlayer_Query_Fate, lockButton: true);
		}
		else
		{
			noGet_obj.SetActive(value: true);
			intimate_btn.SetActive(value: false);
			// In this branch the layout is rebuilt before the pages are filled; the owned branch
			// rebuilds afterwards.
			LayoutRebuilder.ForceRebuildLayoutImmediate(unitInfo.GetComponent<RectTransform>());
			SetUnit();
			unitInfo.SetInfo(unitID);
			unitWiki.SetInfo(unitID);
			unitInfo.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
			ChangePage(tab_type.INFOMATION);
			MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");
			// For unowned units base.In runs here, only after all content is set.
			base.In();
		}
		MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Loading);
	}

	/// <summary>
	/// Fades the portrait in from alpha 0 to 1 and starts talk, passing whether the unit is owned.
	/// </summary>
	protected override void OnIn()
	{
		UnitRawImageFadeIn(0f, 1f);
		talk.SetTalkInfo(unitID, isHaveUnit);
	}

	public override void Out(UnityAction action = null)
	{
		// Fades the portrait out from alpha 1 to 0.
		UnitRawImageFadeIn(1f, 0f);
		MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
		talk.StopTalk();
		talk.Reset();
		unit_image.material = null;
		unit_image.gameObject.SetActive(value: false);
		noGet_obj.SetActive(value: false);
		base.Out(action);
	}

	protected override void OnOut()
	{
		Reset();
	}

	/// <summary>
	/// _data[0] is the unit ID used by every later call.
	/// </summary>
	public override void SetInfo(params object[] _data)
	{
		unitID = Utility.LoadString(_data[0]);
	}

	/// <summary>
	/// Tweens the captured startAlpha toward endAlpha over 0.25 s, and each update copies the
	/// current value to the portrait's alpha.
	/// </summary>
	private void UnitRawImageFadeIn(float startAlpha, float endAlpha)
	{
		Sequence obj = DOTween.Sequence();
		TweenSettingsExtensions.Append(obj, TweenSettingsExtensions.OnUpdate(DOTween.To((DOGetter<float>)(() => startAlpha), (DOSetter<float>)delegate(float x)
		{
			startAlpha = x;
		}, endAlpha, 0.25f), delegate
		{
			Utility.SetAlpha(unit_image.transform, startAlpha);
		}));
	}

	/// <summary>
	/// An unowned unit reports level 1, so the intimacy lookup then uses key "1".
	/// </summary>
	private int GetFavoriteLv()
	{
		if (isHaveUnit)
		{
			return MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID).favorite_lv;
		}
		return 1;
	}

	/// <summary>
	/// Reads owned unit data, so it runs only for owned units after intimacyLv_data is set. The
	/// fill is current exp over next-level exp, so 30 of 120 gives 0.25.
	/// </summary>
	private void SetIntimate()
	{
		intimateEXP_image.fillAmount = (float)MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID).favorite_exp / (float)MonoBehaviourSingleton<DataManager>.Instance.CharNextFavoriteExp(unitID);
		intimateLv_text.text = Localization.GetString("033000004") + GetFavoriteLv();
		Utility.GetComponent<Text>(intimate_btn, "Title_Text").text = Localization.GetString(intimacyLv_data.grade_name);
		Utility.GetComponent<Image>(intimate_btn, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(ICON_IMAGE[intimacyLv_data.grade - 1]);
	}

	private void SetUnit()
	{
		talent_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(unitID);
		// The load callback activates the portrait and applies the Gray material only when the
		// unit is not owned; null clears any earlier material.
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unitID, unit_image, delegate
		{
			unit_image.gameObject.SetActive(value: true);
			unit_image.material = ((!isHaveUnit) ? (Resources.Load("Materials/Gray") as Material) : null);
		});
		unit_image.transform.localPosition = defaultPosi;
		MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.wide, unitID, unit_image);
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(unitID, name_rawImage, delegate
		{
			name_rawImage.SetNativeSize();
			// Sizes the name background to the name image's native height plus 194, keeping its
			// width.
			nameBG_image.GetComponent<RectTransform>().sizeDelta = new Vector2(nameBG_image.GetComponent<RectTransform>().sizeDelta.x, name_rawImage.GetComponent<RectTransform>().sizeDelta.y + 194f);
		});
		nameEN_text.text = string.Empty;
		cv_text.text = Localization.GetString("036000091") + Localization.GetString(master_CharInfo[unitID].cv);
		// The intimacy button is visible only for owned units.
		intimate_btn.SetActive(isHaveUnit);
	}

	/// <summary>
	/// Sets page before refreshing, because both the tab art and the page visibility read it.
	/// </summary>
	private void ChangePage(tab_type type)
	{
		page = type;
		SetTabState();
		SetPageState();
	}

	private void SetTabState()
	{
		SetTabSprite(tabs_obj[0], tab_type.INFOMATION);
		SetTabSprite(tabs_obj[1], tab_type.STORY);
	}

	/// <summary>
	/// The tab matching the current page gets the on sprite and text color, and the other gets the
	/// off versions.
	/// </summary>
	private void SetTabSprite(GameObject tab_btn, tab_type targetPage)
	{
		Utility.GetComponent<Image>(tab_btn, "Tab_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite((page == targetPage) ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
		Utility.GetComponent<Text>(tab_btn, "Tab_Text").color = Utility.HexToColor((page == targetPage) ? CONST.TAB_ON_TEXT_COLOR : CONST.TAB_OFF_TEXT_COLOR);
	}

	private void SetPageState()
	{
		unitInfo.gameObject.SetActive(page == tab_type.INFOMATION);
		unitWiki.gameObject.SetActive(page == tab_type.STORY);
	}

	/// <summary>
	/// On failure nothing is filled and base.In is not called from here.
	/// </summary>
	private void OnPlayer_Query_Fate(bool isSuccess, int errorCode, object user_data)
	{
		if (isSuccess)
		{
			// The favorite level, as a string, is the key into master_IntimacyLv.
			intimacyLv_data = master_IntimacyLv[GetFavoriteLv().ToString()];
			unitInfo.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
			ChangePage(tab_type.INFOMATION);
			noGet_obj.SetActive(value: false);
			SetUnit();
			MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");
			unitInfo.SetInfo(unitID);
			unitWiki.SetInfo(unitID);
			SetIntimate();
			LayoutRebuilder.ForceRebuildLayoutImmediate(unitInfo.GetComponent<RectTransform>());
			base.In();
		}
	}

	private void Reset()
	{
		unitInfo.Reset();
		unitWiki.Reset();
		unit_image.material = null;
		Utility.SetAlpha(unit_image.transform, 0f);
		name_rawImage.texture = null;
		background_rawImage.texture = null;
		noGet_obj.SetActive(value: false);
	}

	/// <summary>
	/// Only the intimacy button and the two tabs play a sound; the voice button and the portrait
	/// are silent.
	/// </summary>
	private void PlayBtnSE(GameObject btn)
	{
		string sEName = string.Empty;
		if (btn == intimate_btn)
		{
			sEName = CONST.SE_Common;
		}
		else if (btn == tabs_obj[0] || btn == tabs_obj[1])
		{
			sEName = CONST.SE_Tab;
		}
		if (sEName != string.Empty)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(sEName);
		}
	}

	private void OnClickFunction(GameObject btn)
	{
		PlayBtnSE(btn);
		if (btn == tabs_obj[0])
		{
			// Each tab scrolls its page back to the top before switching.
			unitInfo.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
			ChangePage(tab_type.INFOMATION);
		}
		else if (btn == tabs_obj[1])
		{
			unitWiki.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
			ChangePage(tab_type.STORY);
		}
		else if (btn == cv_btn)
		{
			talk.SetTalkInfo(unitID, false);
		}
		else if (btn == intimate_btn)
		{
			// Gated by UI activate entry "21": with act_lv 10 and player level 9, a toast shows
			// the required level instead of the popup.
			if (master_UIActivate["21"].act_lv <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
			{
				// Talk is paused while the relationship popup is open.
				talk.PauseTalk(true);
				MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Relationship, unitID, 1);
				MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Relationship);
			}
			else
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059", master_UIActivate["21"].act_lv), 1f);
			}
		}
		else if (btn == unit_image.gameObject)
		{
			talk.SetTalkInfo(unitID, false);
		}
	}

	/// <summary>
	/// Re-reads the intimacy level entry for the current favorite level, then redraws the gauge,
	/// level text and grade icon.
	/// </summary>
	public void UpdateCharDataFrom_PopupRelationship()
	{
		intimacyLv_data = master_IntimacyLv[GetFavoriteLv().ToString()];
		SetIntimate();
	}
}
