/*
 * Fills the unit information page for one character: name, level, power, stars, eight stat rows,
 * position, talent, five skill slots and the fate slots. SetInfo is the only entry point. For an
 * owned unit it reads the player's unit data; otherwise it falls back to the master dictionaries
 * held by the PartyUnitInfo_Main panel, so that panel must have loaded them first. Skill slots are
 * pooled under one tag into skillList, are despawned before each refresh and in Reset, and open a
 * skill popup when their Collider child is clicked.
 */
using DG.Tweening;
using MasterClass;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PartyUnitInfo_Info : MonoBehaviour
{
	public GameObject skillOneSlot_obj;

	public GameObject position_obj;

	public GameObject talent_obj;

	public GameObject[] fates_obj;

	public GameObject page_obj;

	public Text name_text;

	public Text lv_text;

	public Text power_text;

	public Text[] states_text;

	public Text skillTitle_text;

	public Text fateTitle_text;

	public Image[] type_Image;

	private PartyUnitInfo_Main mPartyInfo_Main;

	private readonly string SKILL_ITEM_TAG = "SKILL_ITEM";

	private APIClass.Player_Unit.Unit_Data unitData;

	private string unitID = string.Empty;

	private bool isHaveUnit;

	private List<GameObject> skillList = new List<GameObject>();

	public StarControl mStarControl;

	/// <summary>
	/// Rebuilds every section for the given ID. Level stays 1 and power 0 when the unit is not
	/// owned, and the star control is then left untouched.
	/// </summary>
	public void SetInfo(string id)
	{
		// Fetched on each call because SetState and the position row read this panel's master
		// dictionaries by unitID.
		mPartyInfo_Main = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitInfo_Main>(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main);
		unitID = id;
		int lv = 1;
		int num = 0;
		isHaveUnit = MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id);
		if (isHaveUnit)
		{
			unitData = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID);
			lv = unitData.lv;
			// Power comes from the player unit dictionary keyed by unitID, not from unitData.
			num = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unitID].power;
			SetStar();
		}
		name_text.text = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(unitID);
		lv_text.text = Localization.GetString("033000004") + lv;
		power_text.text = Localization.GetString("036000033") + num;
		// The "View3" child of the page is shown only for owned units.
		Utility.GetGameObject(page_obj, "View3").SetActive(MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id));
		SetState();
		MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(position_obj, Localization.GetString("036000102"), Localization.GetString(mPartyInfo_Main.master_CharInfo[unitID].position));
		MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(talent_obj, Localization.GetString("013000079"), MonoBehaviourSingleton<DataManager>.Instance.GetCharacterTalent(unitID).ToString());
		skillTitle_text.text = Localization.GetString("013000080");
		SetSkill();
		fateTitle_text.text = Localization.GetString("036000107");
		SetFate();
		page_obj.SetActive(true);
	}

	private void SetStar()
	{
		mStarControl.SetAmount(unitData.star_lv);
	}

	private void SetState()
	{
		// A career type of 0 selects the physical attack key, and any other value selects the
		// magical one; State and the attack value below use the same test.
		string atkTitle = (MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(unitID) != 0) ? "036000035" : "036000034";
		int atk = 0;
		if (MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(unitID))
		{
			// The stat manager is initialised before each conversion of the owned unit's data into
			// a stat record.
			MonoBehaviourSingleton<CharacterStatManager>.Instance.Init();
			CharacterStatManager.Data data = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(unitID, unitData);
			atk = ((MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(unitID) != 0) ? MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalAtk(data) : MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalAtk(data));
			State(atkTitle, atk, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(data, ENUM.StatType.hp), MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalDef(data), MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalDef(data), MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(data, 0f, ENUM.StatType.crit_rate), MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(data, 0f, ENUM.StatType.crit_resist_rate), MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(data, 0f, ENUM.StatType.hit_rate), MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(data, 0f, ENUM.StatType.dodge_rate));
		}
		else
		{
			// Unowned units show base master values, and the casts truncate floats, so an hp of
			// 120.9 displays as 120.
			Character_Data character_Data = mPartyInfo_Main.master_Character[unitID];
			atk = ((MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(unitID) != 0) ? ((int)character_Data.m_atk) : ((int)character_Data.p_atk));
			State(atkTitle, atk, (int)character_Data.hp, (int)character_Data.p_def, (int)character_Data.m_def, character_Data.crit_rate, character_Data.crit_resist_rate, character_Data.hit_rate, character_Data.dodge_rate);
		}
	}

	/// <summary>
	/// Writes eight rows in a fixed layout: even indices hold hp, attack, physical defense and
	/// magical defense, and odd indices hold the four rates with a "%" suffix. states_text and
	/// type_Image need at least eight entries.
	/// </summary>
	private void State(string atkTitle, int atk, int hp, int pDef, int mDef, float crit, float critDef, float hit, float dodge)
	{
		ENUM.StatType type = (MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(unitID) != 0) ? ENUM.StatType.m_atk : ENUM.StatType.p_atk;
		SetState(0, ENUM.StatType.hp, "036000036", hp.ToString());
		// Rates use default float-to-string formatting, so 12.5 shows as "12.5%".
		SetState(1, ENUM.StatType.crit_rate, "036000039", crit + "%");
		SetState(2, type, atkTitle, atk.ToString());
		SetState(3, ENUM.StatType.crit_resist_rate, "036000153", critDef + "%");
		SetState(4, ENUM.StatType.p_def, "036000037", pDef.ToString());
		SetState(5, ENUM.StatType.hit_rate, "036000041", hit + "%");
		SetState(6, ENUM.StatType.m_def, "036000038", mDef.ToString());
		SetState(7, ENUM.StatType.dodge_rate, "036000040", dodge + "%");
	}

	private void SetState(int index, ENUM.StatType type, string stringKey, string value)
	{
		states_text[index].text = Localization.GetString(stringKey) + value;
		// The icon sprite name is the constant prefix followed by the stat type's integer value.
		type_Image[index].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + (int)type);
	}

	/// <summary>
	/// Despawning first keeps repeated SetInfo calls from piling up slots. Exactly five slots are
	/// spawned, and each one receives its index from 0 to 4.
	/// </summary>
	private void SetSkill()
	{
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SKILL_ITEM_TAG, skillList);
		int num = 5;
		for (int i = 0; i < num; i++)
		{
			GameObject gameObject = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SKILL_ITEM_TAG, skillOneSlot_obj, skillList);
			gameObject.GetComponent<PartyUnitSkill_Slot>().SetInfo(unitID, i);
			// The handler is bound to the slot's "Collider" child, which is why OnClick compares
			// against that child.
			EventListenerScroll.Get(Utility.GetGameObject(gameObject, "Collider")).onClick = OnClick;
			gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Every entry in fates_obj gets the unit ID and its array index, so the array length sets the
	/// number of fate slots.
	/// </summary>
	private void SetFate()
	{
		for (int i = 0; i < fates_obj.Length; i++)
		{
			fates_obj[i].GetComponent<PartyFate_Slot>().SetInfo(unitID, i);
		}
	}

	/// <summary>
	/// Returns the pooled skill slots. The main panel calls this from its own Reset when it goes
	/// out.
	/// </summary>
	public void Reset()
	{
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SKILL_ITEM_TAG, skillList);
	}

	/// <summary>
	/// Scans skillList for the slot whose Collider was clicked and passes its skill level, skill
	/// data and the unit ID to the skill info popup.
	/// </summary>
	private void OnClick(GameObject obj)
	{
		for (int i = 0; i < skillList.Count; i++)
		{
			if (obj == Utility.GetGameObject(skillList[i], "Collider"))
			{
				MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SkillInfo, skillList[i].GetComponent<PartyUnitSkill_Slot>().GetSkillLv(), skillList[i].GetComponent<PartyUnitSkill_Slot>().GetSkillData(), unitID);
				MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SkillInfo);
			}
		}
	}
}
