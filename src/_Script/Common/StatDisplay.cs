///============================================================================
/// StatDisplay
/// 限定存放至 .cs 檔案
/// 功  能：用於顯示角色資訊的腳本
///============================================================================
using ElneRo;
using UnityEngine;

/// <summary>
/// Keeps a live snapshot of one character's combat figures in public fields. Each frame Update
/// looks for a BasicAI on the same GameObject and, once CharacterStatManager has turned it into a
/// Data record, calls UpdateStat. UpdateStat recomputes everything from that record. While the game
/// state is Start it also turns running totals into per-second or per-tick averages and reads the
/// shield amount. Every frame it rereads HP, adds base stats to buff amounts, clamps crit, hit and
/// dodge rates to limits from the formula table, and rebuilds the array of active statuses held by
/// StatusManager.
/// </summary>
public class StatDisplay : MonoBehaviour
{
    //=============================================================
    //=       Declare Part
    //=============================================================
    public float allDamage;
	/// <summary>
	/// These averages are derived from the running totals in the fields just above or below them.
	/// This class only reads the totals and never adds to them, so an average changes only when its
	/// total is above zero.
	/// </summary>
	public float averageDPS;
	public float allCritDamage;
	public float averageCritDPS;
	public float allDamageSustain;
	public float averageSustain;
	public float critSustain;
	public float averageCritSustain;
	public float allDOTDamage;
	public float averageDOTDamage;
	/// <summary>
	/// This is the divisor for averageDOTDamage, so the tick count has to grow alongside
	/// allDOTDamage.
	/// </summary>
	public float allDOTTick;
	public float allDOTWDDamage;
	public float averageDOTWDDamage;
	public float allDOTWDTick;
	public float allHeal;
	public float allHealed;
	public float allVampiric;
	public float allPctHealed;
	public float allReflect;
	public float allReflectSustain;

	/// <summary>
	/// This value is refreshed only while the game state is Start, so at any other time it keeps
	/// its last value.
	/// </summary>
	public float shieldValue;
	/// <summary>
	/// HP and maxHP hold whole numbers truncated from the AI's values, and HPPct is a 0–100
	/// percentage of them.
	/// </summary>
	public float HP;
	public float maxHP;
	public float HPPct;
	/// <summary>
	/// Flat stats are the base stat plus the buff amount.
	/// </summary>
	public float patk;
	public float matk;
	public float hp;
	public float pdef;
	public float mdef;
	/// <summary>
	/// These four rates are clamped to ranges read from the formula table.
	/// </summary>
	public float crit_rate;
	public float crit_resist_rate;
	public float hit_rate;
	public float dodge_rate;
	/// <summary>
	/// The remaining rates come from SkillRate, except penetration, pm_atk and pm_def, which come
	/// from SkillValue.
	/// </summary>
	public float patk_rate;
	public float matk_rate;
	public float pm_atk_rate;
	public float pdef_rate;
	public float mdef_rate;
	public float pm_def_rate;
	public float pdmg_reduction_rate;
	public float mdmg_reduction_rate;
	public float all_dmg_reduction_rate;
	public float heal_rate;
	public float healed_rate;
	public float crit_dmg_rate;
	public float crit_dmg_reduction_rate;
	public float shield_rate;
	public float penetration;
	public float cd_reduction_rate;
	public float hp_rate;
	public float energy_regen_rate;
	public float reflect_dmg_reduction_rate;
	public float all_dmg_rate;
	public float pm_atk;
	public float pm_def;
	public float max_hp_regen_rate;
	public float pdmg_rate;
	public float mdmg_rate;


	/// <summary>
	/// A new array replaces this one on every UpdateStat call, with one entry per status id on the
	/// character.
	/// </summary>
	public Status[] status;

	//============================================================
	//=       private Reference
	//============================================================
	private CharacterStatManager.Data m_Data;

	/// <summary>
	/// Holds one row of the status snapshot for one status id on the character.
	/// </summary>
	[System.Serializable]
	public class Status
	{
		public string id;
		/// <summary>
		/// This is the number of entries stored under the id in StatusManager's list.
		/// </summary>
		public int count;
		public float value;
		public float rate;
		public float buffStat;
		/// <summary>
		/// This is the name of the StatusType enum value taken from the first entry under the id.
		/// </summary>
		public string type;
	}

	//=============================================================
	//=       Public Function
	//=============================================================
	void Update()
    {
		// m_Data is resolved only once. After that this branch is skipped even if the BasicAI is
		// later removed.
		if (GetComponent<BasicAI>() != null && m_Data == null)
		{
			BasicAI basicAI = GetComponent<BasicAI>();
			m_Data = CharacterStatManager.Instance.ConvertToData(basicAI);
		}
		else if (m_Data != null)
		{
			// UpdateStat is not called in the frame where m_Data is first set, so the fields first
			// fill on the next frame.
			UpdateStat();
		}
	}

	//============================================================
	//=       private function
	//============================================================

	//============================================================
	//=       private function b : Self-Use
	//============================================================
	private void UpdateStat()
    {
		// The time-based averages and the shield value are computed only while the game is in its
		// Start state.
		if (GameplayManager.Instance.GameState == GameplayManager.State.Start)
        {
			if (allDamage > 0f)
            {
				// The average is the damage per unit of GameTimer. For example, allDamage 900 with
				// GameTimer 30 gives averageDPS 30.
				averageDPS = allDamage / GameplayManager.Instance.GameTimer;
			}

			if (allCritDamage > 0f)
			{
				averageCritDPS = allCritDamage / GameplayManager.Instance.GameTimer;
			}

			if (allDamageSustain > 0f)
			{
				averageSustain = allDamageSustain / GameplayManager.Instance.GameTimer;
			}

			if (critSustain > 0f)
			{
				averageCritSustain = critSustain / GameplayManager.Instance.GameTimer;
			}

			// DOT averages are per tick, not per second, and both the total and the tick count
			// must be positive before the division runs.
			if (allDOTDamage > 0f && allDOTTick > 0f)
			{
				averageDOTDamage = allDOTDamage / allDOTTick;
			}

			if (allDOTWDDamage > 0f && allDOTWDTick > 0f)
			{
				averageDOTWDDamage = allDOTWDDamage / allDOTWDTick;
			}

			// The status id is passed as a string key. The final true argument differs from the
			// false used in the status loop below.
			shieldValue = StatusManager.Instance.StatusValue("221", m_Data.ai, true);

		}
		// The (int) cast truncates toward zero, so 37.8 becomes 37.
		HP = (int)(m_Data.ai.HP);
		maxHP = (int)(m_Data.ai.MaxHP);
		// Both values are already whole numbers, so HP 37 with maxHP 120 gives HPPct ≈ 30.83.
		HPPct = ((float)HP / (float)maxHP) * 100f;


		// Each flat stat is the value from CharacterStatManager for m_Data plus the buff amount
		// StatusManager holds for the same AI.
		patk = CharacterStatManager.Instance.StatValue(m_Data, ENUM.StatType.p_atk) + StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.p_atk);
		matk = CharacterStatManager.Instance.StatValue(m_Data, ENUM.StatType.m_atk) + StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.m_atk);
		hp = CharacterStatManager.Instance.StatValue(m_Data, ENUM.StatType.hp) + StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.hp);
		pdef = CharacterStatManager.Instance.StatValue(m_Data, ENUM.StatType.p_def) + StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.p_def);
		mdef = CharacterStatManager.Instance.StatValue(m_Data, ENUM.StatType.m_def) + StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.m_def);

		// cri_gap scales the crit rate, and cri_limit caps it. Both are read from the formula
		// table on every call.
		float cri_gap = GameAPI.Instance.GetMaster_Data_Seldom().formula_table_data["cri_mtp"].formula_value;
		int cri_limit = Utility.LoadInt(GameAPI.Instance.GetMaster_Data_Seldom().formula_table_data["cri_max"].formula_value);
		float getBuffRate_1 = (float)(StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_rate));
		// Example: cri_gap 0.5 and a RateValue of 40 give 20. That result is then held between 0
		// and cri_limit, so a negative product becomes 0.
		crit_rate = Mathf.Clamp(cri_gap * CharacterStatManager.Instance.RateValue(m_Data, getBuffRate_1, ENUM.StatType.crit_rate)
			, 0, (float)cri_limit);

		int def_cri_limit = Utility.LoadInt(GameAPI.Instance.GetMaster_Data_Seldom().formula_table_data["defcri_max"].formula_value);
		float getBuffRate_2 = (float)(StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_resist_rate));
		// Crit resist has no multiplier. It is only clamped between 0 and defcri_max.
		crit_resist_rate = Mathf.Clamp(CharacterStatManager.Instance.RateValue(m_Data, getBuffRate_2, ENUM.StatType.crit_resist_rate)
		, 0, (float)def_cri_limit);

		// Hit rate is hit_base added to the character's rate and then clamped. With hit_base 80
		// and a RateValue of 30, the sum 110 is cut down to hit_max if hit_max is lower.
		int hit_base = Utility.LoadInt(GameAPI.Instance.GetMaster_Data_Seldom().formula_table_data["hit_base"].formula_value);
		int hit_limit = Utility.LoadInt(GameAPI.Instance.GetMaster_Data_Seldom().formula_table_data["hit_max"].formula_value);
		float getBuffRate_3 = (float)(StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.hit_rate));
		hit_rate = Mathf.Clamp(hit_base + CharacterStatManager.Instance.RateValue(m_Data, getBuffRate_3, ENUM.StatType.hit_rate)
		, 0, (float)hit_limit);
		
		int dodge_base = Utility.LoadInt(GameAPI.Instance.GetMaster_Data_Seldom().formula_table_data["dodge_base"].formula_value);
		int dodge_limit = Utility.LoadInt(GameAPI.Instance.GetMaster_Data_Seldom().formula_table_data["dodge_max"].formula_value);
		float getBuffRate_4 = (float)(StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.dodge_rate));
		// Dodge follows the same base-plus-rate-then-clamp pattern as hit.
		dodge_rate = Mathf.Clamp(dodge_base + CharacterStatManager.Instance.RateValue(m_Data, getBuffRate_4, ENUM.StatType.dodge_rate)
		, 0, (float)dodge_limit);

		// Each percentage stat passes the buff rate for its StatType into SkillRate along with the
		// same StatType. These rates are not clamped here.
		patk_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_atk_rate), ENUM.StatType.p_atk_rate);
		matk_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_atk_rate), ENUM.StatType.m_atk_rate);
		pm_atk_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.pm_atk_rate), ENUM.StatType.pm_atk_rate);
		pdef_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_def_rate), ENUM.StatType.p_def_rate);
		mdef_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_def_rate), ENUM.StatType.m_def_rate);
		pm_def_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.pm_def_rate), ENUM.StatType.pm_def_rate);
		pdmg_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_dmg_reduction_rate), ENUM.StatType.p_dmg_reduction_rate);
		mdmg_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_dmg_reduction_rate), ENUM.StatType.m_dmg_reduction_rate);
		heal_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.heal_rate), ENUM.StatType.heal_rate);
		healed_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.healed_rate), ENUM.StatType.healed_rate);
		crit_dmg_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_dmg_rate), ENUM.StatType.crit_dmg_rate);
		crit_dmg_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_dmg_reduction_rate), ENUM.StatType.crit_dmg_reduction_rate);
		shield_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.shield_rate), ENUM.StatType.shield_rate);
		all_dmg_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.all_dmg_reduction_rate), ENUM.StatType.all_dmg_reduction_rate);
		// Penetration is a flat amount, so it combines GetBuffValue with SkillValue instead of
		// using the rate pair.
		penetration = CharacterStatManager.Instance.SkillValue(m_Data, StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.penetration), ENUM.StatType.penetration);
		cd_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.cd_reduction_rate), ENUM.StatType.cd_reduction_rate);
		hp_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.hp_rate), ENUM.StatType.hp_rate);
		energy_regen_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.energy_regen_rate), ENUM.StatType.energy_regen_rate);
		reflect_dmg_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.reflect_dmg_reduction_rate), ENUM.StatType.reflect_dmg_reduction_rate);
		all_dmg_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.all_dmg_rate), ENUM.StatType.all_dmg_rate);

		// pm_atk and pm_def are flat amounts handled in the same way as penetration.
		pm_atk = CharacterStatManager.Instance.SkillValue(m_Data, StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.pm_atk), ENUM.StatType.pm_atk);
		pm_def = CharacterStatManager.Instance.SkillValue(m_Data, StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.pm_def), ENUM.StatType.pm_def);
		max_hp_regen_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.max_hp_regen_rate), ENUM.StatType.max_hp_regen_rate);

		pdmg_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_dmg_rate), ENUM.StatType.p_dmg_rate);
		mdmg_rate = CharacterStatManager.Instance.SkillRate(m_Data, StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_dmg_rate), ENUM.StatType.m_dmg_rate);


		// Characters with no entry in StatusList get an empty array, not null, so readers can loop
		// over it without a check.
		if (StatusManager.Instance.StatusList.ContainsKey(m_Data.ai))
		{
			// The array is sized to the number of status ids, and i advances once per key, so
			// every slot is filled.
			status = new Status[StatusManager.Instance.StatusList[m_Data.ai].Count];
			int i = 0;
			foreach (string key in StatusManager.Instance.StatusList[m_Data.ai].Keys)
			{
				status[i] = new Status();
				status[i].id = key;
				status[i].count = StatusManager.Instance.StatusList[m_Data.ai][key].Count;
				// Index 0 requires each key's list to have at least one entry, and only that first
				// entry's type is shown.
				status[i].type = ((StatusManager.StatusType)StatusManager.Instance.StatusList[m_Data.ai][key][0].type).ToString();
				// The false argument here differs from the shield lookup above, which passes true.
				status[i].value = StatusManager.Instance.StatusValue(key, m_Data.ai, false);
				status[i].buffStat = StatusManager.Instance.StatusBuffStat(key, m_Data.ai, false);
				i++;
			}
		}
		else
		{
			// This clears out any entries left from an earlier frame when the character no longer
			// has statuses.
			status = new Status[0];
		}
	}

}
