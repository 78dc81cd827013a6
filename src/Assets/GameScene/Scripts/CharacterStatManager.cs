/*
 * Computes unit combat numbers: a cached power rating per unit id, base and derived stats, and the
 * per-effect values used in battle (damage, heals, shields, buffs, debuffs, damage over time,
 * energy and cooldowns). Init loads twenty-six master-data tables into dictionaries, and every
 * calculation reads them, so Init must run before anything else. The ConvertToData overloads turn
 * each kind of unit record into one Data object, which is what every stat method takes. Values
 * build up in layers: BaseValue and passive skills feed StatValue, StatValue feeds attack and
 * defence, and those feed SkillDamage and the attack formulas. Live battle modifiers come from
 * StatusManager through Data.ai, and GetFormulaValue picks a calculation by formula id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using ElneRo;
using MasterClass;
using APIClass;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A singleton MonoBehaviour. Every table field stays null until Init assigns it, so calling a stat
/// method before Init throws a NullReferenceException. GetPower and GetUnitExceedSkillPower call
/// Init themselves before they read any table.
/// </summary>
public class CharacterStatManager : MonoBehaviourSingleton<CharacterStatManager>
{
    /// <summary>
    /// Formula constants looked up by literal keys such as "atk_mtp", "hit_max" or "ard_rate_" plus
    /// a talent. A key with no row throws KeyNotFoundException when it is looked up.
    /// </summary>
    private Dictionary<string, Formula_Table_Data> m_FormulaTableData;
    /// <summary>
    /// Power loops over every key of this table and parses each key as an index into
    /// Data.skillLevel, so each key must be a valid skill-slot number.
    /// </summary>
    private Dictionary<string, Skill_Power_Table_Data> m_SkillPowerTableData;
    /// <summary>
    /// Looked up by StatType name (statType.ToString()), so Power needs a row for every non-empty
    /// StatType from 0 to 35.
    /// </summary>
    private Dictionary<string, Power_Table_Data> m_PowerTableData;
    /// <summary>
    /// Character rows keyed by unit id. BaseValue and RateValue read stat columns from them by name
    /// through Utility.GetValue.
    /// </summary>
    private Dictionary<string, Character_Data> m_CharacterData;
    /// <summary>
    /// Effect rows keyed by effect id. Their parameter_a through parameter_g feed the level-scaled
    /// formulas: a + (lv-1)*b is a rate, f + (lv-1)*g is a flat amount, c with e is a duration, and
    /// d is a tick or a stat selector.
    /// </summary>
    private Dictionary<string, Effect_Data> m_EffectData;
    /// <summary>
    /// Each character's skill list. PassiveValue and PassiveRate walk it in dictionary order, and
    /// that order sets which skillLevel slot each skill reads.
    /// </summary>
    private Dictionary<string, Char_Skill_Data> m_CharSkillData;
    private Dictionary<string, Skill_Data> m_SkillData;
    /// <summary>
    /// Keyed by star level as a string, and BaseValue looks it up with data.starLV.ToString(). The
    /// quality table below works the same way with qualityLV.
    /// </summary>
    private Dictionary<string, Char_Rarity_Data> m_CharRarityData;
    private Dictionary<string, Char_Quality_Data> m_CharQualityData;
    private Dictionary<string, Exceed_Skill_Data> m_ExceedSkillData;
    private Dictionary<string, Char_Equip_Data> m_CharEquipData;
    private Dictionary<string, Equip_Data> m_EquipData;
    private Dictionary<string, Equip_Rarity_Data> m_EquipRarityData;
    private Dictionary<string, Equip_Quality_Data> m_EquipQualityData;
    private Dictionary<string, Attributes_Data> m_AttributeData;
    private Dictionary<string, Guardian_Lv_Data> m_GuardianLvData;
    private Dictionary<string, Soul_Quench_Data> m_SoulQuenchData;
    private Dictionary<string, Practice_Data> m_PracticeData;
    private Dictionary<string, Intimacy_Lv_Data> m_IntimacyLvData;
    private Dictionary<string, Role_Ambiguous_Value_Data> m_RoleAmbiguousValueData;
    private Dictionary<string, Soul_Weapon_Data> m_SoulWeaponData;
    private Dictionary<string, Guardian_Data> m_GuardianData;
    private Dictionary<string, Char_Fate_Data> m_CharFateData;
    private Dictionary<string, Fate_Data> m_FateData;
    private Dictionary<string, Soul_Star_Data> m_SoulStarData;
    private Dictionary<string, Soul_Elc_Data> m_SoulElcData;
    /// <summary>
    /// Filled through the GetMaster_Data calls in Init. The same list is later handed back to
    /// MasterDataManager.ResetMasterData.
    /// </summary>
    private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

    /// <summary>
    /// Power cache keyed by unit id, holding at most one entry per id. Power and SetPower replace
    /// the entry, ShouldCheckPower marks it stale, and GetPower only answers for ids that are
    /// already present.
    /// </summary>
    private Dictionary<string, PowerInfo> m_PowerInfoDict = new Dictionary<string, PowerInfo>();

    /// <summary>
    /// One cached power total. While shouldCheck is true, both GetPower and Power ignore the stored
    /// number and recompute it.
    /// </summary>
    public class PowerInfo {
        public string id;
        public int power;
        public bool shouldCheck;

        public PowerInfo(string _id, int _power) {
            id = _id;
            power = _power;
            shouldCheck = false;
        }
    }

    /// <summary>
    /// The common input shape for every calculation, whatever the unit's source. All the stat
    /// methods read its fields directly, so skillLevel, equipInfo and other must not be null.
    /// </summary>
    public class Data
    {
        public string id;
        public ObscuredInt level;
        public ObscuredInt starLV;
        public ObscuredInt qualityLV;
        public ObscuredInt favoriteLV;
        /// <summary>
        /// Indexed by skill slot. GetSkillLevel, Power and PassiveValue read it by position, and
        /// Power treats slots 2 and 6 specially based on IsSkillAwaken.
        /// </summary>
        public int[] skillLevel;
        /// <summary>
        /// One row per equipment slot, with the row index cast to ENUM.EquipType. The stat methods
        /// read [0] as level, [1] as quality level and [2] as star level.
        /// </summary>
        public int[][] equipInfo;
        /// <summary>
        /// Used by GetSkillLevel whenever an exceed skill id is given. A missing id throws.
        /// </summary>
        public Dictionary<string, int> exceedSkillLevel;
        /// <summary>
        /// Percentage multipliers keyed by stat name plus "_rate" (for example "p_atk_rate").
        /// BaseValue treats a missing key or a null map as 100, meaning no scaling.
        /// </summary>
        public Dictionary<string, float> adjustment;
        /// <summary>
        /// Extra bonuses keyed by stat name, added as flat values, and by stat name plus "_rate",
        /// added as percentages, in StatValue, RateValue, SkillRate and SkillValue.
        /// </summary>
        public Dictionary<string, float> other;
        /// <summary>
        /// The live battle actor. Every StatusManager query receives it, and DotDamageWithoutDef,
        /// VampiricRegen and HPHeal dereference it, so those three need it to be non-null.
        /// </summary>
        public BasicAI ai = null;
    }

    /// <summary>
    /// Hands the table list back to MasterDataManager when this object is destroyed, except while
    /// the game is quitting.
    /// </summary>
    protected override void OnDestroy()
    {
        if (!GameManager.IsQuitting)
        {
            MasterDataManager.Instance.ResetMasterData(m_ResetList);
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Lets callers release the tables without destroying the object. Init must run again before
    /// the next calculation.
    /// </summary>
    public void ResetMasterData()
    {
        MasterDataManager.Instance.ResetMasterData(m_ResetList);
    }

    /// <summary>
    /// Reloads every table from MasterDataManager. It is safe to call repeatedly, and GetPower and
    /// GetUnitExceedSkillPower do call it again on each use.
    /// </summary>
    public void Init()
    {
        m_FormulaTableData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Formula_Table_Data>>(ENUM.MasterData.formula_table_data, m_ResetList);
        m_SkillPowerTableData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Skill_Power_Table_Data>>(ENUM.MasterData.skill_power_table_data, m_ResetList);
        m_PowerTableData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Power_Table_Data>>(ENUM.MasterData.power_table_data, m_ResetList);
        m_CharacterData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(ENUM.MasterData.character_data, m_ResetList);
        m_EffectData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Effect_Data>>(ENUM.MasterData.effect_data, m_ResetList);
        m_CharSkillData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Skill_Data>>(ENUM.MasterData.char_skill_data, m_ResetList);
        m_SkillData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Skill_Data>>(ENUM.MasterData.skill_data, m_ResetList);
        m_CharRarityData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Rarity_Data>>(ENUM.MasterData.char_rarity_data, m_ResetList);
        m_CharQualityData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Quality_Data>>(ENUM.MasterData.char_quality_data, m_ResetList);
        m_CharEquipData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Equip_Data>>(ENUM.MasterData.char_equip_data, m_ResetList);
        m_EquipData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Equip_Data>>(ENUM.MasterData.equip_data, m_ResetList);
        m_EquipRarityData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Equip_Rarity_Data>>(ENUM.MasterData.equip_rarity_data, m_ResetList);
        m_EquipQualityData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Equip_Quality_Data>>(ENUM.MasterData.equip_quality_data, m_ResetList);
        m_AttributeData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Attributes_Data>>(ENUM.MasterData.attributes_data, m_ResetList);
        m_GuardianLvData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Guardian_Lv_Data>>(ENUM.MasterData.guardian_lv_data, m_ResetList);
        m_GuardianData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Guardian_Data>>(ENUM.MasterData.guardian_data, m_ResetList);
        m_SoulQuenchData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data, m_ResetList);
        m_PracticeData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Practice_Data>>(ENUM.MasterData.practice_data, m_ResetList);
        m_IntimacyLvData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Intimacy_Lv_Data>>(ENUM.MasterData.intimacy_lv_data, m_ResetList);
        m_RoleAmbiguousValueData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Role_Ambiguous_Value_Data>>(ENUM.MasterData.role_ambiguous_value_data, m_ResetList);
        m_SoulWeaponData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Soul_Weapon_Data>>(ENUM.MasterData.soul_weapon_data, m_ResetList);
        m_CharFateData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Fate_Data>>(ENUM.MasterData.char_fate_data, m_ResetList);
        m_FateData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Fate_Data>>(ENUM.MasterData.fate_data, m_ResetList);
        m_SoulStarData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Soul_Star_Data>>(ENUM.MasterData.soul_star_data, m_ResetList);
        m_SoulElcData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Soul_Elc_Data>>(ENUM.MasterData.soul_elc_data, m_ResetList);
        m_ExceedSkillData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Exceed_Skill_Data>>(ENUM.MasterData.exceed_skill_data, m_ResetList);
    }

    protected override void OnAwake()
    {

    }

    /// <summary>
    /// Builds a fixed showcase profile for an id: level 99, 5 stars, quality 16, every skill at
    /// level 1, and five equipment slots at [1,1,1], with no exceed skills, adjustments or bonuses.
    /// </summary>
    public Data ConvertToData(string id)
    {
        Data data = new Data();
        data.id = id;
        data.level = 99;
        data.starLV = 5;
        data.qualityLV = 16;
        data.favoriteLV = 0;
        data.skillLevel = new int[7] { 1, 1, 1, 1, 1, 1, 1 };
        int[] equip = new int[3] { 1, 1, 1 };
        // All five slots point to the same array, so writing to one row through equipInfo[i]
        // changes every slot.
        data.equipInfo = new int[5][] { equip, equip, equip, equip, equip };
        data.exceedSkillLevel = new Dictionary<string, int>();
        data.adjustment = new Dictionary<string, float>();
        data.other = new Dictionary<string, float>();
        data.ai = null;

        return data;
    }

    /// <summary>
    /// Copies the live actor's levels and collections by reference and keeps the actor in ai, so
    /// status effects apply to calculations on this Data.
    /// </summary>
    public Data ConvertToData(BasicAI ai)
    {        
        return new Data() {
            id = ai.ID,
            level = ai.LV,
            starLV = ai.StarLV,
            qualityLV = ai.QualityLV,
            favoriteLV = ai.FavoriteLV,
            skillLevel = ai.SkillLevel,
            equipInfo = ai.EquipInfo,
            exceedSkillLevel = ai.ExceedSkillLevel,
            adjustment = ai.Adjustment,
            other = ai.Other,
            ai = ai
        };
    }
    
    /// <summary>
    /// Converts a player unit record. Exceed skill levels are kept only when is_in_house is true
    /// and are empty otherwise. Bonuses come from DataManager.OtherBonus for the unit's favourite
    /// level.
    /// </summary>
    public Data ConvertToData(string id, Player_Unit.Unit_Data data)
    {
        return new Data() {
            id = id,
            level = data.lv,
            starLV = data.star_lv,
            qualityLV = data.quality_lv,
            favoriteLV = data.favorite_lv,
            skillLevel = data.skill_info,
            equipInfo = data.equip_info,
            exceedSkillLevel = data.is_in_house ? data.exceed_info : new Dictionary<string, int>(),
            adjustment = new Dictionary<string, float>(),
            other = DataManager.Instance.OtherBonus(id, data.favorite_lv),
            ai = null
        };
    }
    
    /// <summary>
    /// Converts a test-party character. Equipment comes from a dictionary keyed by slot number as a
    /// string ("0", "1", ...), and the number of entries sets how many slots there are.
    /// </summary>
    public Data ConvertToData(GameplayTestManager.PartyTest.Character character)
    {
        Data data = new Data();
        data.id = character.id;
        data.level = character.level;
        data.starLV = character.star_lv;
        data.qualityLV = character.quality_lv;
        data.favoriteLV = character.favorite_lv;
        data.skillLevel = character.skill_lvs;
        data.equipInfo = new int[character.equipment.Count][];
        for (int i = 0; i < data.equipInfo.Length; i++) {
            data.equipInfo[i] = new int[3];
            // Each slot reads its key i.ToString(), so with three entries the keys must be exactly
            // "0", "1" and "2". A gap in the numbering throws KeyNotFoundException.
            data.equipInfo[i][0] = character.equipment[i.ToString()].level;
            data.equipInfo[i][1] = character.equipment[i.ToString()].quality_lv;
            data.equipInfo[i][2] = character.equipment[i.ToString()].star_lv;
        }
        data.exceedSkillLevel = new Dictionary<string, int>();
        data.adjustment = new Dictionary<string, float>();
        data.other = character.other;
        data.ai = null;
        
        return data;
    }

    /// <summary>
    /// Converts an enemy list entry. Star and quality are 1, there is no equipment, all seven skill
    /// slots use the enemy's single skill_lv, and the enemy's adjustment map scales its base stats
    /// in BaseValue.
    /// </summary>
    public Data ConvertToData(Enemy_Group_Data.Enemy_List enemy)
    {
        return new Data() {
            id = enemy.id,
            level = enemy.lv,
            starLV = 1,
            qualityLV = 1,
            favoriteLV = 0,
            skillLevel = new int[7] { enemy.skill_lv, enemy.skill_lv, enemy.skill_lv, enemy.skill_lv, enemy.skill_lv, enemy.skill_lv, enemy.skill_lv },
            equipInfo = new int[0][],
            exceedSkillLevel = new Dictionary<string, int>(),
            adjustment = enemy.adjustment,
            other = new Dictionary<string, float>(),
            ai = null
        };
    }

    /// <summary>
    /// Converts a support unit. The favourite level is 0 and there are no exceed skills, but
    /// equipment and extra bonuses are taken from the record.
    /// </summary>
    public Data ConvertToData(Support_Unit_Data support)
    {
        return new Data() {
            id = support.unit_id,
            level = support.lv,
            starLV = support.star_lv,
            qualityLV = support.quality_lv,
            favoriteLV = 0,
            skillLevel = support.skill_info,
            equipInfo = support.equip_info,
            exceedSkillLevel = new Dictionary<string, int>(),
            adjustment = new Dictionary<string, float>(),
            other = support.addition_ability_info,
            ai = null
        };
    }

    /// <summary>
    /// Converts an arena team member. It follows the player-unit rule: exceed levels only when
    /// is_in_house is true, otherwise empty.
    /// </summary>
    public Data ConvertToData(Player_User_Teaminfo.Teaminfo_Data arena)
    {
        return new Data() {
            id = arena.unit_id,
            level = arena.lv,
            starLV = arena.star_lv,
            qualityLV = arena.quality_lv,
            favoriteLV = 0,
            skillLevel = arena.skill_info,
            equipInfo = arena.equip_info,
            exceedSkillLevel = arena.is_in_house ? arena.exceed_info : new Dictionary<string, int>(),
            adjustment = new Dictionary<string, float>(),
            other = arena.addition_ability_info,
            ai = null
        };
    }

    /// <summary>
    /// Uses the fixed id "999" at level 1. All seven skill slots take guardian_lv, so effect
    /// formulas scale with that level.
    /// </summary>
    public Data ConvertToData(Player_Guardian.Guardian_Data guardian)
    {
        return new Data() {
            id = "999",
            level = 1,
            starLV = 0,
            qualityLV = 1,
            favoriteLV = 0,
            skillLevel = new int[7] { guardian.guardian_lv, guardian.guardian_lv, guardian.guardian_lv, guardian.guardian_lv, guardian.guardian_lv, guardian.guardian_lv, guardian.guardian_lv },
            equipInfo = new int[0][],
            exceedSkillLevel = new Dictionary<string, int>(),
            adjustment = new Dictionary<string, float>(),
            other = new Dictionary<string, float>(),
            ai = null
        };
    }

    /// <summary>
    /// Builds a minimal Data with the same "999" id and only one skill slot at level 1. Any skill
    /// index other than 0 would fall outside skillLevel.
    /// </summary>
    public Data StageData()
    {
        return new Data() {
            id = "999",
            level = 1,
            starLV = 0,
            qualityLV = 1,
            favoriteLV = 0,
            skillLevel = new int[1] { 1 },
            equipInfo = new int[0][],
            exceedSkillLevel = new Dictionary<string, int>(),
            adjustment = new Dictionary<string, float>(),
            other = new Dictionary<string, float>(),
            ai = null
        };
    }

    // formula
    public T GetFormulaValue <T> (string type, Data fromData, Data targetData, string effectID, int skillIndex, string exceedSkillID, bool isCrit = false)
    {
        // Picks a calculation by formula id and returns it unboxed as T. Single-value formulas box
        // an int or float, so T must match that exact type. Multi-value formulas return object[],
        // so T must be object[]. Any id not listed returns boxed int 0. A wrong T throws
        // InvalidCastException at the return.
        object obj = null;
        switch (type) {
            case ENUM.Formula20.formula_20_1:
                obj = PhysicalSkillATK(fromData, targetData, effectID, skillIndex, isCrit, exceedSkillID);
                break;
            case ENUM.Formula21.formula_21_1:
                obj = MagicalSkillATK(fromData, targetData, effectID, skillIndex, isCrit, exceedSkillID);
                break;
            case ENUM.Formula22.formula_22_1:
                obj = HealValue(fromData, targetData, effectID, skillIndex, exceedSkillID);
                break;
            case ENUM.Formula22.formula_22_2:
                // Returns [heal amount, tick interval from parameter_d, duration], a heal spread
                // over time.
                obj = new object[] { HealValue(fromData, targetData, effectID, skillIndex, exceedSkillID), DotTick(fromData, effectID, skillIndex), StatusDuration(fromData, effectID, skillIndex, exceedSkillID) };
                break;
            case ENUM.Formula23.formula_23_1:
                obj = SkillEnergyRegen(fromData, effectID, skillIndex, exceedSkillID);
                break;
            case ENUM.Formula29.formula_29_1:
                // Returns a four-slot array [rate, flat value, stat-scaled value, duration]. The
                // debuff formula and RepelDistance's status payload use the same order.
                obj = new object[] { BuffRate(fromData, effectID, skillIndex, exceedSkillID), BuffValue(fromData, effectID, skillIndex, exceedSkillID), BuffStatValue(fromData, effectID, skillIndex, exceedSkillID), StatusDuration(fromData, effectID, skillIndex, exceedSkillID) };
                break;
            case ENUM.Formula28.formula_28_1:
                // Keeps the four-slot shape, but the first three slots are fixed at -99 and only
                // the duration is computed.
                obj = new object[] { -99, -99, -99, StatusDuration(fromData, effectID, skillIndex, exceedSkillID) };
                break;
            case ENUM.Formula30.formula_30_1:
                obj = new object[] { DebuffRate(fromData, effectID, skillIndex, exceedSkillID), DebuffValue(fromData, effectID, skillIndex, exceedSkillID), DebuffStatValue(fromData, effectID, skillIndex, exceedSkillID), StatusDuration(fromData, effectID, skillIndex, exceedSkillID) };
                break;
            case ENUM.Formula31.formula_31_1:
                // Returns [damage per tick, tick interval, duration, 1]. The trailing 1 marks the
                // defence-based damage formula, while formula_31_2 puts 2 there for the max-HP
                // formula.
                obj = new object[] { DotDamage(fromData, targetData, effectID, skillIndex, exceedSkillID), DotTick(fromData, effectID, skillIndex), StatusDuration(fromData, effectID, skillIndex, exceedSkillID), 1 };
                break;
            case ENUM.Formula31.formula_31_2:
                obj = new object[] { DotDamageWithoutDef(fromData, targetData, effectID, skillIndex, exceedSkillID), DotTick(fromData, effectID, skillIndex), StatusDuration(fromData, effectID, skillIndex, exceedSkillID), 2 };
                break;
            case ENUM.Formula32.formula_32_1:
                obj = VampiricRegen(fromData, effectID, skillIndex, exceedSkillID);
                break;
            case ENUM.Formula34.formula_34_1:
                obj = new object[] { RemoveStatusRate(fromData, effectID, skillIndex, exceedSkillID), RemoveStatusCount(fromData, effectID, skillIndex, exceedSkillID), StatusDuration(fromData, effectID, skillIndex, exceedSkillID) };
                break;
            case ENUM.Formula41.formula_41_1:
                obj = HPHeal(fromData, targetData, effectID, skillIndex, exceedSkillID);
                break;
            case ENUM.Formula45.formula_45_1:
                // Keeps the four-slot layout with only the second slot filled, holding the shield
                // amount.
                obj = new object[] { 0, ShieldValue(fromData, targetData, effectID, skillIndex, exceedSkillID), 0, 0 };
                break;
            case ENUM.Formula46.formula_46_1:
                obj = ReflectDamage(fromData, targetData, effectID, skillIndex, exceedSkillID);
                break;
            case ENUM.Formula50.formula_50_1:
                obj = RepelDistance(fromData, targetData, effectID, skillIndex);
                break;
            // Unknown ids box an int 0, so a caller asking for any T other than int or object gets
            // an exception here.
            default:
                obj = 0;
                break;
        }
        return (T)obj;
    }

    // power
    public bool IsSkillAwaken(Data data)
    {
        // Treats a unit as awakened when the first equipment slot has a star level above 0. With
        // no equipment (enemies, guardians, stage), it always returns false.
        if (data.equipInfo != null && data.equipInfo.Length > 0) {
            return data.equipInfo[0][2] > 0;
        }
        return false;
    }

    /// <summary>
    /// Returns the cached power for an id, or 0 if the id was never cached. When the entry is
    /// flagged stale, it reloads the tables, rebuilds Data from DataManager's unit record,
    /// recomputes the power and writes it into the player's unit data.
    /// </summary>
    public int GetPower(string id)
    {
        if (m_PowerInfoDict.ContainsKey(id)) {
            if (m_PowerInfoDict[id].shouldCheck) {
                Init();

                // Power skips the cache because shouldCheck is true. It then stores a fresh
                // PowerInfo whose shouldCheck is false, which clears the stale flag for later
                // calls.
                var power = Power(ConvertToData(id, DataManager.Instance.GetUnitData(id)));
                var playerUnit = GameAPI.Instance.GetPlayer_Unit();
                // Indexes the player's unit_data by this id, so the id must exist there as well as
                // in the cache.
                playerUnit.unit_data[id].power = power;
                return power;
            } else {
                return m_PowerInfoDict[id].power;
            }
        }

        return 0;
    }

    /// <summary>
    /// Ids that have no cache entry are ignored, so a unit that never got a power stays at 0 in
    /// GetPower.
    /// </summary>
    public void ShouldCheckPower(string id) {
        if (m_PowerInfoDict.ContainsKey(id)) {
            m_PowerInfoDict[id].shouldCheck = true;
        }
    }

    /// <summary>
    /// Overwrites any existing entry and resets shouldCheck to false.
    /// </summary>
    public void SetPower(string id, int power)
    {
        var powerInfo = new PowerInfo(id, power);
        m_PowerInfoDict[id] = powerInfo;
    }

    /// <summary>
    /// Gives a linear power value for an exceed skill: powerbase + lv * power. For example,
    /// powerbase 100 and power 20 at level 3 give 160.
    /// </summary>
    public int GetUnitExceedSkillPower(string skill_id, int lv)
    {
        Init();

        var powerBase = m_ExceedSkillData[skill_id].powerbase;
        var power = m_ExceedSkillData[skill_id].power;

        return powerBase + lv * power;
    }

    /// <summary>
    /// The total power is the sum of stat power, other power and skill power. Each stat term is
    /// round(value * value_power * power). The cached value is returned unless force is true or the
    /// entry is stale.
    /// </summary>
    public int Power(Data data, bool force = false)
    {
        if (m_PowerInfoDict.ContainsKey(data.id) && !force && (!m_PowerInfoDict[data.id].shouldCheck)) {
            return m_PowerInfoDict[data.id].power;
        }

        int allStatPower = 0, otherPower = 0;
        // Treats enum values 0 through 35 as the stat types to rate and skips empty. A value with
        // no case below adds nothing, but it still needs a power table row because the lookup
        // happens first.
        for (int i = 0; i < 36; i++) {
            ENUM.StatType statType = (ENUM.StatType)i;
            if (statType == ENUM.StatType.empty) continue;

            Power_Table_Data data_power = m_PowerTableData[statType.ToString()];
            ENUM.CharCareerType charCareerType = DataManager.Instance.GetCharCareerType(data.id);
            
            switch (statType) {
                case ENUM.StatType.p_def:
                    allStatPower += Mathf.RoundToInt(PhysicalDef(data) * data_power.value_power * data_power.power);
                    break;
                case ENUM.StatType.m_def:
                    allStatPower += Mathf.RoundToInt(MagicalDef(data) * data_power.value_power * data_power.power);
                    break;
                case ENUM.StatType.p_atk:
                    // Attack counts only for the matching career: Physical units add physical
                    // attack, Magical units add magical attack, and the other side adds 0. The
                    // p_dmg_rate and m_dmg_rate cases below follow the same rule.
                    allStatPower += (charCareerType == ENUM.CharCareerType.Physical) ? Mathf.RoundToInt(PhysicalAtk(data) * data_power.value_power * data_power.power) : 0;
                    break;
                case ENUM.StatType.m_atk:
                    allStatPower += (charCareerType == ENUM.CharCareerType.Magical) ? Mathf.RoundToInt(MagicalAtk(data) * data_power.value_power * data_power.power) : 0;
                    break;
                case ENUM.StatType.hp:
                    allStatPower += Mathf.RoundToInt(StatValue(data, statType) * data_power.value_power * data_power.power);
                    break;
                case ENUM.StatType.penetration:
                    allStatPower += Mathf.RoundToInt(SkillValue(data, 0f, statType) * data_power.value_power * data_power.power);
                    break;
                case ENUM.StatType.crit_rate:
                    // Critical rate is rated after multiplying by cri_mtp and clamping to
                    // 0..cri_max, just as Critical does for a real roll, only without status
                    // modifiers.
                    float cri_mtp = m_FormulaTableData["cri_mtp"].formula_value;
                    int cri_max =  Utility.LoadInt(m_FormulaTableData["cri_max"].formula_value);
                    float critValue = Mathf.Clamp(cri_mtp * CharacterStatManager.Instance.RateValue(data, 0, ENUM.StatType.crit_rate), 0, cri_max);
                    otherPower += Mathf.RoundToInt(critValue * data_power.value_power * data_power.power);
                    break;
                case ENUM.StatType.crit_resist_rate:
                    int defcri_max = Utility.LoadInt(m_FormulaTableData["defcri_max"].formula_value);
                    float defcritValue = Mathf.Clamp(CharacterStatManager.Instance.RateValue(data, 0, ENUM.StatType.crit_resist_rate), 0, defcri_max);
                    otherPower += Mathf.RoundToInt(defcritValue * data_power.value_power * data_power.power);
                    break;
                case ENUM.StatType.hit_rate:
                    int hit_max = Utility.LoadInt(m_FormulaTableData["hit_max"].formula_value);
                    float hitValue = Mathf.Clamp(CharacterStatManager.Instance.RateValue(data, 0, ENUM.StatType.hit_rate), 0, hit_max);
                    otherPower += Mathf.RoundToInt(hitValue * data_power.value_power * data_power.power);
                    break;
                case ENUM.StatType.dodge_rate:
                    int dodge_max = Utility.LoadInt(m_FormulaTableData["dodge_max"].formula_value);
                    float dodgeValue = Mathf.Clamp(CharacterStatManager.Instance.RateValue(data, 0, ENUM.StatType.dodge_rate), 0, dodge_max);
                    otherPower += Mathf.RoundToInt(dodgeValue * data_power.value_power * data_power.power);
                    break;
                // Damage-rate stats go into otherPower, not allStatPower. The two totals are only
                // summed at the end, so the split only matters for reading the code.
                case ENUM.StatType.p_dmg_rate:
                    otherPower += (charCareerType == ENUM.CharCareerType.Physical) ? Mathf.RoundToInt(SkillRate(data, 0f, statType) * data_power.value_power * data_power.power) : 0;
                    break;
                case ENUM.StatType.m_dmg_rate:
                    otherPower += (charCareerType == ENUM.CharCareerType.Magical) ? Mathf.RoundToInt(SkillRate(data, 0f, statType) * data_power.value_power * data_power.power) : 0;
                    break;
                // These rate stats count for every career. Each one is the plain SkillRate sum
                // from passives, equipment and bonuses.
                case ENUM.StatType.p_dmg_reduction_rate:
                case ENUM.StatType.m_dmg_reduction_rate:
                case ENUM.StatType.all_dmg_reduction_rate:
                case ENUM.StatType.heal_rate:
                case ENUM.StatType.healed_rate:
                case ENUM.StatType.crit_dmg_rate:
                case ENUM.StatType.crit_dmg_reduction_rate:
                case ENUM.StatType.shield_rate:
                case ENUM.StatType.cd_reduction_rate:
                case ENUM.StatType.reflect_dmg_reduction_rate:
                case ENUM.StatType.all_dmg_rate:
                case ENUM.StatType.max_hp_regen_rate:
                case ENUM.StatType.penetration_rate:
                    otherPower += Mathf.RoundToInt(SkillRate(data, 0f, statType) * data_power.value_power * data_power.power);
                    break;
            }
        }

        // For each skill power row, a skill with level above 0 adds skill_power + lv * power. For
        // example, skill_power 50 and power 10 at level 3 add 80.
        int skillPower = 0;
        foreach (string key in m_SkillPowerTableData.Keys) {
            int index = Utility.LoadInt(key);
            int lv = data.skillLevel[index];
            if (lv > 0) {
                // Slots 2 and 6 are exclusive: slot 2 counts only while the unit is not awakened,
                // and slot 6 only once it is, so only one of them contributes at a time.
                if (index != 2 && index != 6) {
                    skillPower += m_SkillPowerTableData[key].skill_power + (lv * m_SkillPowerTableData[key].power);
                }
                else if ((index == 2) && !IsSkillAwaken(data)) {
                    skillPower += m_SkillPowerTableData[key].skill_power + (lv * m_SkillPowerTableData[key].power);
                }
                else if ((index == 6) && IsSkillAwaken(data)) {
                    skillPower += m_SkillPowerTableData[key].skill_power + (lv * m_SkillPowerTableData[key].power);
                }
            }
        }

        // Each term was rounded separately, so this total can differ slightly from rounding the
        // unrounded sum once.
        int totalPower = (allStatPower + otherPower + skillPower);

        var powerInfo = new PowerInfo(data.id, totalPower);
        if (!force) m_PowerInfoDict[data.id] = powerInfo; // a forced power (a battle's enemy, whose id may be a player unit's) is not kept

        return totalPower;
    }

    /// <summary>
    /// The same value * value_power * power rounding that Power writes inline for each stat.
    /// </summary>
    private int PowerFormula(float value, float value_power, float power)
    {
        // 戰鬥力 = 數值 * 數值參數 * 戰鬥力參數
        return Mathf.RoundToInt(value * value_power * power);
    }

    // stat
    public float PassiveValue(Data data, ENUM.StatType type)
    {
        // Adds up flat bonuses from always-on passives (passive_condition 0) whose effect is a
        // stat effect (skill_type 0) of the requested stat. Each effect is scaled through
        // BuffValue with the skill's own level.
        float value = 0;
        Dictionary<string, Char_Skill_Data.Skill_List> skill_lists = m_CharSkillData[data.id].skill_list;
        foreach (string key in skill_lists.Keys) {
            Char_Skill_Data.Skill_List list = skill_lists[key];
            Skill_Data data_skill = m_SkillData[list.skill_id];

            // count is the key's position in the dictionary's enumeration order, and it becomes
            // the skillLevel index. The skill list order must therefore match the Data.skillLevel
            // layout. For keys in order "1", "2", "3", key "2" reads skillLevel[1].
            int count = -99;
            for (int i = 0; i < skill_lists.Count; i++) {
                if (skill_lists.ElementAt(i).Key.Equals(key)) {
                    count = i;
                }
            }
            
            // passive condition 0 常態
            if (data_skill.passive_condition == 0) {
                for (int i = 0; i < data_skill.passive_effect_id.Length; i++) {
                    string effectID = data_skill.passive_effect_id[i];
                    Effect_Data data_effect = m_EffectData[effectID];
                    // Effects of any other skill type, and stat effects of a different value_type,
                    // add nothing here.
                    if (data_effect.skill_type == 0) {
                        ENUM.StatType valueType = (ENUM.StatType)data_effect.value_type;
                        if (valueType == type) {
                            value += BuffValue(data, effectID, count, string.Empty);
                        }
                    }
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Does the same walk as PassiveValue but adds BuffRate (a + (lv-1)*b) instead of the flat
    /// amount. The result is in percentage points, not a fraction.
    /// </summary>
    public float PassiveRate(Data data, ENUM.StatType type)
    {
        float value = 0;
        Dictionary<string, Char_Skill_Data.Skill_List> skill_lists = m_CharSkillData[data.id].skill_list;
        foreach (string key in skill_lists.Keys) {
            Char_Skill_Data.Skill_List list = skill_lists[key];
            Skill_Data data_skill = m_SkillData[list.skill_id];

            int count = -99;
            for (int i = 0; i < skill_lists.Count; i++) {
                if (skill_lists.ElementAt(i).Key.Equals(key)) {
                    count = i;
                }
            }
            
            // passive condition 0 常態
            if (data_skill.passive_condition == 0) {
                for (int i = 0; i < data_skill.passive_effect_id.Length; i++) {
                    string effectID = data_skill.passive_effect_id[i];
                    Effect_Data data_effect = m_EffectData[effectID];
                    if (data_effect.skill_type == 0) {
                        ENUM.StatType valueType = (ENUM.StatType)data_effect.value_type;
                        if (valueType == type) {
                            value += BuffRate(data, effectID, count, string.Empty);
                        }
                    }
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Computes a character's raw stat from level, stars, quality, class and adjustment. Column
    /// names are built from the stat name: "x", "x_grow" and "x_grow_star" on the character row,
    /// and "x_grow" on the rarity and quality rows.
    /// </summary>
    public int BaseValue(Data data, ENUM.StatType type)
    {
        Character_Data data_char = m_CharacterData[data.id];
        Char_Rarity_Data data_rarity = m_CharRarityData[data.starLV.ToString()];
        Char_Quality_Data data_quality = m_CharQualityData[data.qualityLV.ToString()];

        string dataType = type.ToString();
        string grow = "_grow"; // 角色等級上升常數在乘上等級
        string star = "_star"; // 角色星數上升常數在乘上等級
        
        float base_value = Utility.GetValue<float>(data_char, dataType);
        float lv_value = Utility.GetValue<float>(data_char, dataType + grow);
        float star_value = Utility.GetValue<float>(data_rarity, dataType + grow);
        float star_value_2 = Utility.GetValue<float>(data_char, dataType + grow + star);
        float quality_value = Utility.GetValue<float>(data_quality, dataType + grow);
        float class_rate = data_char.class_rate;

        // rate adjust
        string rateType = type.ToString() + "_rate";
        // A missing entry or a null map gives 100, which leaves the stat unscaled. An enemy
        // adjustment of 150 would scale the stat by 1.5.
        float rateAdjust = data.adjustment != null && data.adjustment.ContainsKey(rateType) ? data.adjustment[rateType] : 100f;

        // The stat is (grow*(lv-1) + (stars-1)*starGrow*(lv-1) + base*rarity%) * (1+quality%) *
        // class_rate * adjust%. For example, base 200, grow 10, level 11, 1 star, rarity 100,
        // quality 0, class 1 and adjust 100 give 100 + 0 + 200 = 300.
        float result = ((lv_value * ((int)data.level - 1)) + ((((int)data.starLV - 1) * star_value_2) * ((int)data.level - 1))
            + (base_value * (star_value * 0.01f))) * (1f + (quality_value * 0.01f)) * class_rate * (rateAdjust * 0.01f);
        return Mathf.RoundToInt(result);
    }

    /// <summary>
    /// Computes the final flat stat: base plus passives plus equipment plus flat bonus, multiplied
    /// by one plus the summed percentage bonuses.
    /// </summary>
    public int StatValue(Data data, ENUM.StatType type)
    {
        // The empty type short-circuits to 1. ShieldValue and the buff-stat methods can resolve
        // parameter_d to an arbitrary StatType and reach this path.
        if (type == ENUM.StatType.empty) return 1;

        string rateType = type.ToString() + "_rate";
        // Needs an enum member named type plus "_rate". Enum.Parse throws ArgumentException for a
        // stat with no such partner.
        ENUM.StatType rateStatType = (ENUM.StatType)System.Enum.Parse(typeof(ENUM.StatType), Utility.LoadString(rateType));
        int base_value = BaseValue(data, type);
        float passive = PassiveValue(data, type);
        float passiveRate = PassiveRate(data, rateStatType) * 0.01f;
        float equipValue = 0, equipRate = 0;
        // Weapon, cloth and both artifact slots add flat values. Medal and seal slots add
        // percentages for the rate type. A slot whose index matches none of these cases adds
        // nothing.
        for (int i = 0; i < data.equipInfo.Length; i++) {
            ENUM.EquipType equipType = (ENUM.EquipType)i;
            int lv = data.equipInfo[i][0];
            int starLV = data.equipInfo[i][2];
            int qualityLV = data.equipInfo[i][1];
            string equipName = DataManager.Instance.GetEquipName(data.id, equipType, starLV);
            switch (equipType) {
                case ENUM.EquipType.Weapon:
                case ENUM.EquipType.Cloth:
                case ENUM.EquipType.Artifact_A:
                case ENUM.EquipType.Artifact_B:
                    float value = EquipStatManager.Instance.StatValue(equipName, lv, starLV, qualityLV, type);
                    equipValue += value;
                    break;
                case ENUM.EquipType.Medal:
                case ENUM.EquipType.Seal:
                    float equipMealSealValue = EquipStatManager.Instance.MSStatValue(equipName, lv, starLV, qualityLV, rateStatType);
                    equipRate += equipMealSealValue;
                    break;
            }
        }

        // other bonus
        float equipType_Value = (data.other.ContainsKey(type.ToString()) ? data.other[type.ToString()] : 0);
        float equipType_Rate = (data.other.ContainsKey(rateType) ? data.other[rateType] : 0);

        // For example, base 300, passive 20, equipment 80 and no flat bonus give 400. With
        // equipment rate 10, bonus rate 5 and passive rate 0, the result is 400 * 1.15 = 460.
        // passiveRate was already converted to a fraction above, while the other two rates are
        // converted here.
        float value_result = (base_value + passive + equipValue + equipType_Value) * (1f + (equipType_Rate * 0.01f) + (equipRate * 0.01f) + passiveRate);
        return Mathf.RoundToInt(value_result);
    }

    /// <summary>
    /// Computes a percentage-style stat (hit, dodge, crit and so on) as a plain sum: the
    /// character's base plus per-level growth, passive rate, the caller's extra statValue, all
    /// equipment rates and the flat bonus. Nothing is clamped or rounded here.
    /// </summary>
    public float RateValue(Data data, float statValue, ENUM.StatType type)
    {
        Character_Data data_char = m_CharacterData[data.id];

        string dataType = type.ToString();
            string grow = "_grow"; // 角色等級上升常數在乘上等級
        
        float passive = PassiveRate(data, type);
        float equipValue = 0, equipRate = 0;
        for (int i = 0; i < data.equipInfo.Length; i++) {
            ENUM.EquipType equipType = (ENUM.EquipType)i;
            int lv = data.equipInfo[i][0];
            int starLV = data.equipInfo[i][2];
            int qualityLV = data.equipInfo[i][1];
            string equipName = DataManager.Instance.GetEquipName(data.id, equipType, starLV);
            switch (equipType) {
                case ENUM.EquipType.Weapon:
                case ENUM.EquipType.Cloth:
                case ENUM.EquipType.Artifact_A:
                case ENUM.EquipType.Artifact_B:
                    equipValue += EquipStatManager.Instance.RateValue(equipName, lv, starLV, qualityLV, type);
                    break;
                case ENUM.EquipType.Medal:
                case ENUM.EquipType.Seal:
                    equipRate += EquipStatManager.Instance.RateValue(equipName, lv, starLV, qualityLV, type);
                    break;
            }
        }

        // Reads columns "x" and "x_grow" from the character row. For example, base 5 with growth
        // 0.1 at level 11 gives 6.
        float base_value = Utility.GetValue<float>(data_char, dataType);
        float lv_value = Utility.GetValue<float>(data_char, dataType + grow);
        float value = base_value + (((int)data.level - 1) * lv_value);

        // other bonus
        float equipType_Power = (data.other.ContainsKey(type.ToString()) ? data.other[type.ToString()] : 0);

        // statValue is how callers add live status modifiers, such as net hit-status rates in Hit.
        float value_result = value + passive + statValue + equipValue + equipRate + equipType_Power;
        return value_result;
    }

    /// <summary>
    /// Like RateValue without a character base: the sum of passive rate, statValue, every equipment
    /// slot's rate and the flat bonus, left unrounded. Most damage, heal and reduction rates come
    /// from here.
    /// </summary>
    public float SkillRate(Data data, float statValue, ENUM.StatType type)
    {
        float passive = PassiveRate(data, type);
        float equipValue = 0, equipRate = 0;
        for (int i = 0; i < data.equipInfo.Length; i++) {
            ENUM.EquipType equipType = (ENUM.EquipType)i;
            int lv = data.equipInfo[i][0];
            int starLV = data.equipInfo[i][2];
            int qualityLV = data.equipInfo[i][1];
            string equipName = DataManager.Instance.GetEquipName(data.id, equipType, starLV);
            switch (equipType) {
                case ENUM.EquipType.Weapon:
                case ENUM.EquipType.Cloth:
                case ENUM.EquipType.Artifact_A:
                case ENUM.EquipType.Artifact_B:
                    equipValue += EquipStatManager.Instance.RateValue(equipName, lv, starLV, qualityLV, type);
                    break;
                case ENUM.EquipType.Medal:
                case ENUM.EquipType.Seal:
                    equipRate += EquipStatManager.Instance.RateValue(equipName, lv, starLV, qualityLV, type);
                    break;
            }
        }

        // other bonus
        float equipType_Power = (data.other.ContainsKey(type.ToString()) ? data.other[type.ToString()] : 0);

        // Damage-reduction stats can come out negative. The attack formulas clamp them, but
        // DotDamage and ReflectDamage use the value as returned.
        float value_result = passive + statValue + equipValue + equipRate + equipType_Power;
        return value_result;
    }

    // other
    public int SkillValue(Data data, float statValue, ENUM.StatType type)
    {
        // Mirrors SkillRate but uses passive flat values (PassiveValue) instead of passive rates,
        // and rounds the sum to an int.
        float passive = PassiveValue(data, type);
        float equipValue = 0, equipRate = 0;
        for (int i = 0; i < data.equipInfo.Length; i++) {
            ENUM.EquipType equipType = (ENUM.EquipType)i;
            int lv = data.equipInfo[i][0];
            int starLV = data.equipInfo[i][2];
            int qualityLV = data.equipInfo[i][1];
            string equipName = DataManager.Instance.GetEquipName(data.id, equipType, starLV);
            switch (equipType) {
                case ENUM.EquipType.Weapon:
                case ENUM.EquipType.Cloth:
                case ENUM.EquipType.Artifact_A:
                case ENUM.EquipType.Artifact_B:
                    equipValue += EquipStatManager.Instance.RateValue(equipName, lv, starLV, qualityLV, type);
                    break;
                case ENUM.EquipType.Medal:
                case ENUM.EquipType.Seal:
                    equipRate += EquipStatManager.Instance.RateValue(equipName, lv, starLV, qualityLV, type);
                    break;
            }
        }

        // other bonus
        float equipType_Power = (data.other.ContainsKey(type.ToString()) ? data.other[type.ToString()] : 0);

        float value_result = passive + statValue + equipValue + equipRate + equipType_Power;
        return Mathf.RoundToInt(value_result);
    }

    /// <summary>
    /// Physical attack is (StatValue(p_atk) + shared flat attack) * atk_mtp * (100 + shared attack
    /// rate)%. For example, 460 + 40 with multiplier 1 and rate 20 gives 600.
    /// </summary>
    public int PhysicalAtk(Data data)
    {
        float statValue = StatValue(data, ENUM.StatType.p_atk);
        float skillValue = SkillValue(data, 0f, ENUM.StatType.pm_atk);
        float formula_number = m_FormulaTableData["atk_mtp"].formula_value;
        float skillRate = SkillRate(data, 0f, ENUM.StatType.pm_atk_rate);
        return Mathf.RoundToInt((statValue + skillValue) * formula_number * ((100 + skillRate) * 0.01f));
    }

    public int MagicalAtk(Data data)
    {
        float statValue = StatValue(data, ENUM.StatType.m_atk);
        float skillValue = SkillValue(data, 0f, ENUM.StatType.pm_atk);
        float formula_number = m_FormulaTableData["matk_mtp"].formula_value;
        float skillRate = SkillRate(data, 0f, ENUM.StatType.pm_atk_rate);
        return Mathf.RoundToInt((statValue + skillValue) * formula_number * ((100 + skillRate) * 0.01f));
    }

    /// <summary>
    /// Defence works like attack, using the shared pm_def value and rate with ad_mtp for physical
    /// defence and md_mtp for magical defence.
    /// </summary>
    public int PhysicalDef(Data data)
    {
        float statValue = StatValue(data, ENUM.StatType.p_def);
        float skillValue = SkillValue(data, 0f, ENUM.StatType.pm_def);
        float formula_number = m_FormulaTableData["ad_mtp"].formula_value;
        float skillRate = SkillRate(data, 0f, ENUM.StatType.pm_def_rate);
        return Mathf.RoundToInt((statValue + skillValue) * formula_number * ((100 + skillRate) * 0.01f));
    }

    public int MagicalDef(Data data)
    {
        float statValue = StatValue(data, ENUM.StatType.m_def);
        float skillValue = SkillValue(data, 0f, ENUM.StatType.pm_def);
        float formula_number = m_FormulaTableData["md_mtp"].formula_value;
        float skillRate = SkillRate(data, 0f, ENUM.StatType.pm_def_rate);
        return Mathf.RoundToInt((statValue + skillValue) * formula_number * ((100 + skillRate) * 0.01f));
    }

    /// <summary>
    /// Rolls a hit: the attacker's hit chance minus the target's dodge chance, each in percent and
    /// clamped to its table maximum, gives the threshold for a roll from 1 to 9999.
    /// </summary>
    public bool Hit(Data fromData, Data targetData)
    {
        int hit_base = Utility.LoadInt(m_FormulaTableData["hit_base"].formula_value);
        int hit_max = Utility.LoadInt(m_FormulaTableData["hit_max"].formula_value);
        float fromHitValue = StatusManager.Instance.StatusRate("213", fromData.ai, true) - StatusManager.Instance.StatusRate("214", fromData.ai, true);
        float hit = Mathf.Clamp(hit_base + RateValue(fromData, fromHitValue, ENUM.StatType.hit_rate), 0, hit_max);
        int dodge_base = Utility.LoadInt(m_FormulaTableData["dodge_base"].formula_value);
        int dodge_max = Utility.LoadInt(m_FormulaTableData["dodge_max"].formula_value);
        float dodgeValue = StatusManager.Instance.StatusRate("216", targetData.ai, true) - StatusManager.Instance.StatusRate("215", targetData.ai, true);
        float dodge = Mathf.Clamp(dodge_base + RateValue(targetData, dodgeValue, ENUM.StatType.dodge_rate), 0, dodge_max);

        // The percentage difference is rounded and multiplied by 100 to put it on the roll's
        // scale. For example, hit 95 and dodge 10 give 8500, so rolls 2 through 8500 succeed. A
        // roll of exactly 1 never succeeds, and a non-positive difference always misses.
        int value = Mathf.RoundToInt(hit - dodge) * 100;
        int random = UnityEngine.Random.Range(1, 10000);
        return random > 1 && random <= value;
    }

    public bool Critical(Data fromData, Data targetData)
    {
        float cri_mtp = m_FormulaTableData["cri_mtp"].formula_value;
        int cri_max = Utility.LoadInt(m_FormulaTableData["cri_max"].formula_value);
        float fromCritValue = StatusManager.Instance.StatusRate("209", fromData.ai, true) - StatusManager.Instance.StatusRate("210", fromData.ai, true);
        // The crit chance is cri_mtp times the attacker's crit rate, clamped to 0..cri_max and
        // rounded. It then competes against the target's clamped crit resistance in the same
        // 1..9999 roll as Hit.
        float crit = Mathf.RoundToInt(Mathf.Clamp(cri_mtp * RateValue(fromData, fromCritValue, ENUM.StatType.crit_rate), 0, cri_max));
        int defcri_max = Utility.LoadInt(m_FormulaTableData["defcri_max"].formula_value);
        float targetCritValue = StatusManager.Instance.StatusRate("211", targetData.ai, true) - StatusManager.Instance.StatusRate("212", targetData.ai, true);
        float def_crit = Mathf.Clamp(RateValue(targetData, targetCritValue, ENUM.StatType.crit_resist_rate), 0, defcri_max);

        int value = Mathf.RoundToInt(crit - def_crit) * 100;
        int random = UnityEngine.Random.Range(1, 10000);
        return random > 1 && random <= value;
    }

    /// <summary>
    /// Returns the extra crit damage in percentage points: the attacker's crit damage rate clamped
    /// to 0..cri_damage_max, plus the base cri_damage, never below 0. The attack formulas add it
    /// into the damage multiplier.
    /// </summary>
    public float CritDamage(Data fromData, Data targetData)
    {
        float cri_damage = m_FormulaTableData["cri_damage"].formula_value;
        float cri_damage_max = m_FormulaTableData["cri_damage_max"].formula_value;
        float fromCritDmgValue = StatusManager.Instance.StatusRate("252", fromData.ai, true) - StatusManager.Instance.StatusRate("253", fromData.ai, true);
        float crit_damage = Mathf.Clamp(SkillRate(fromData, fromCritDmgValue, ENUM.StatType.crit_dmg_rate), 0, cri_damage_max);

        // For example, a clamped rate of 20 plus a base of 50 gives 70, which makes the
        // multiplier's numerator 170 before other bonuses.
        float result = crit_damage + cri_damage;
        result = result <= 0 ? 0 : result;
        return result;
    }

    /// <summary>
    /// Gives the bonus percentage when the effect's element beats the given unit's element. The
    /// attack formulas pass the defender here, so the bonus depends on the target's attribute type.
    /// </summary>
    public int AttributeDamage(Data data, string effectID)
    {
        Effect_Data data_effect = m_EffectData[effectID];

        float attribute = data_effect.skill_atttribute_type;
        float charAttribute = DataManager.Instance.GetCharacterData(data.id).attribute_type;

        Attributes_Data data_attr = DataManager.Instance.GetAttribute(attribute.ToString());

        // Any attribute pair without a match returns 0. The table's bonus_value is rounded to an
        // int.
        float result = 0;
        // 被屬性剋傷害
        if (data_attr.target_attribute == charAttribute) {
            result = data_attr.bonus_value;
        }

        return Mathf.RoundToInt(result);
    }

    // skill_damage
    private int GetSkillLevel(Data data, int skillIndex, string exceedSkillID)
    {
        // An empty exceed id reads the normal skill slot. Any other id must exist in
        // exceedSkillLevel, or the lookup throws.
        int skillLevel = string.IsNullOrEmpty(exceedSkillID) ? data.skillLevel[skillIndex] : data.exceedSkillLevel[exceedSkillID];
        return skillLevel;
    }

    /// <summary>
    /// Computes a skill's raw output before defence: career attack times the level-scaled skill
    /// rate, adjusted by status rates, plus several flat status terms and the skill's flat amount.
    /// HealValue uses the same number as its heal base.
    /// </summary>
    public float SkillDamage(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        ENUM.CharCareerType charCareerType = DataManager.Instance.GetCharCareerType(data.id);
        float atk = 0;

        atk = (charCareerType == ENUM.CharCareerType.Physical) ? PhysicalAtk(data) : MagicalAtk(data);

        float parameter_a = data_effect.parameter_a;
        float parameter_b = data_effect.parameter_b;
        float parameter_f = data_effect.parameter_f;
        float parameter_g = data_effect.parameter_g;

        // some 'target' skill does not need skill level
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        // Level 0 means the slot is not learned, so it deals no damage. The attack value above has
        // already been computed but is discarded.
        if (skillLevel <= 0) return 0;

        // The rate is (a + (lv-1)*b)% and the flat amount is f + (lv-1)*g, floored at 0. For
        // example, a=150, b=10 at level 3 gives a rate of 1.7, and f=50, g=5 gives 60.
        float skillParameter = (parameter_a + (((int)skillLevel - 1) * parameter_b)) * 0.01f;
        float skillPound = (parameter_f + (((int)skillLevel - 1) * parameter_g));
        skillPound = (skillPound < 0) ? 0 : skillPound;

        // Physical and magical units read different status pairs. In each pair, the second status
        // is subtracted as the reduction.
        float statusDmgValue =  charCareerType == ENUM.CharCareerType.Physical ? StatusManager.Instance.StatusRate("201", data.ai, false) : StatusManager.Instance.StatusRate("203", data.ai, false);
        float statusReduceDmgValue =  charCareerType == ENUM.CharCareerType.Physical ? StatusManager.Instance.StatusRate("202", data.ai, false) : StatusManager.Instance.StatusRate("204", data.ai, false);
        float statusDmgPoundValue =  charCareerType == ENUM.CharCareerType.Physical ? StatusManager.Instance.StatusValue("201", data.ai, false) : StatusManager.Instance.StatusValue("203", data.ai, false);
        float statusReduceDmgPoundValue =  charCareerType == ENUM.CharCareerType.Physical ? StatusManager.Instance.StatusValue("202", data.ai, false) : StatusManager.Instance.StatusValue("204", data.ai, false);

        float dmgBonusSkillBoosts = StatusManager.Instance.StatusRate("241", data.ai, false);
        float dmgBonusSkillDropBoosts = StatusManager.Instance.StatusRate("242", data.ai, false);
        float dmgBonusSkillBoostsPound = StatusManager.Instance.StatusValue("241", data.ai, true);
        float dmgBonusSkillDropBoostsPound = StatusManager.Instance.StatusValue("242", data.ai, true);
        float statusBuffStatValue = (charCareerType == ENUM.CharCareerType.Physical) ? StatusManager.Instance.StatusBuffStat("201", data.ai, true) : StatusManager.Instance.StatusBuffStat("203", data.ai, true);

        // Continuing the example with attack 600 and no statuses: 600 * 1.7 * 1 + 60 = 1080.
        // Status rates scale only the attack term, while the flat status terms are added after it.
        float skillResult = atk * skillParameter * ((100 + (statusDmgValue - statusReduceDmgValue) + (dmgBonusSkillBoosts - dmgBonusSkillDropBoosts)) * 0.01f) + (statusDmgPoundValue - statusReduceDmgPoundValue) 
            + (dmgBonusSkillBoostsPound - dmgBonusSkillDropBoostsPound) + skillPound + statusBuffStatValue;

        return skillResult;
    }

    /// <summary>
    /// Rolls extra damage from 1 up to, but not including, a level-based bound: ard_base +
    /// level*ard_rate*ard_mtp + level*0.1*career multiplier. The rate key is "ard_rate_" plus the
    /// character's talent, so each talent value needs its own row.
    /// </summary>
    public int RandomDamage(Data data)
    {
        ENUM.CharCareerType charCareerType = DataManager.Instance.GetCharCareerType(data.id);
        float formula_number = (charCareerType == ENUM.CharCareerType.Physical) ? m_FormulaTableData["atk_mtp"].formula_value : m_FormulaTableData["matk_mtp"].formula_value;
        float ard_base = m_FormulaTableData["ard_base"].formula_value;
        string talent = DataManager.Instance.GetCharacterData(data.id).talent.ToString();
        float ard_rate = m_FormulaTableData["ard_rate_" + talent].formula_value;
        float ard_mtp = m_FormulaTableData["ard_mtp"].formula_value;
        int random = Mathf.RoundToInt(ard_base + (int)data.level * ard_rate * ard_mtp + (int)data.level * 0.1f * formula_number);

        return UnityEngine.Random.Range(1, random);
    }

    /// <summary>
    /// Computes final physical hit damage. It takes skill damage minus the target's defence, splits
    /// it across strikes, adds the random roll, applies the bonus and reduction multipliers,
    /// subtracts the target's flat status reduction, and then adds penetration.
    /// </summary>
    public int PhysicalSkillATK(Data fromData, Data targetData, string effectID, int skillIndex, bool isCrit, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        float skillDamage = SkillDamage(fromData, effectID, skillIndex, exceedSkillID);
        float skillDefValue = SkillDefValue(fromData, targetData);
        float randomDamage = RandomDamage(fromData);
        float critDamage = isCrit ? CritDamage(fromData, targetData) : 0;
        float attributeDamage = AttributeDamage(targetData, effectID);
        float pDmgRate = DamageRate(fromData, ENUM.StatType.p_dmg_rate);
        float alltDmgRate = DamageRate(fromData, ENUM.StatType.all_dmg_rate);
        float pDmgReductionRateMax = m_FormulaTableData["p_dmg_reduction_rate_max"].formula_value;
        // Reductions are clamped to the range -75..table max, so a heavily debuffed target takes
        // at most 1.75 times damage from each reduction term.
        float pDmgReductionRate = Mathf.Clamp(DamageReductionRate(targetData, ENUM.StatType.p_dmg_reduction_rate), -75, pDmgReductionRateMax);
        float allDmgReductionRateMax = m_FormulaTableData["all_dmg_reduction_rate_max"].formula_value;
        float allDmgReductionRate = Mathf.Clamp(DamageReductionRate(targetData, ENUM.StatType.all_dmg_reduction_rate), -75, allDmgReductionRateMax);
        float critReductionMax = m_FormulaTableData["cri_reduction_max"].formula_value;
        float critDmgReductionRate = Mathf.Clamp(DamageReductionRate(targetData, ENUM.StatType.crit_dmg_reduction_rate), -75, critReductionMax);
        float targetStatusVale = StatusManager.Instance.StatusValue("221", targetData.ai, false);
        float fromStatusValue =  StatusManager.Instance.StatusValue("224", fromData.ai, false) - StatusManager.Instance.StatusValue("254", fromData.ai, false);
        float fromStatusRate =  StatusManager.Instance.StatusRate("224", fromData.ai, true) - StatusManager.Instance.StatusRate("254", fromData.ai, true);
        float penetration = SkillValue(fromData, fromStatusValue, ENUM.StatType.penetration);
        float penetrationRate = SkillRate(fromData, fromStatusRate, ENUM.StatType.penetration_rate);//(benetration * (100 + pnetrate_bonus) / 100)
        float penetrationValue = penetration * (100f + penetrationRate) * 0.01f;
        // On a crit, the target's crit damage reduction scales the whole hit. Without a crit, the
        // factor is 1.
        float crit = isCrit ? (100 - critDmgReductionRate) * 0.01f : 1f;
        
        // Damage is at least 1 before splitting across strikes and at least 1 after. For example,
        // 1080 - 280 = 800 split over 2 strikes gives 400. Damage that defence fully blocks still
        // yields 1 per strike.
        float hpDamage = (skillDamage - skillDefValue);
        hpDamage = hpDamage <= 0 ? 1f : hpDamage;
        hpDamage /= data_effect.strike_count;
        hpDamage = hpDamage <= 1 ? 1 : hpDamage;
        // For example, (400 + 50 random) * (100 + 50 crit + 10 physical)% = 720, then with 20%
        // physical reduction 720 * 0.8 = 576, and no other reductions.
        int returnDmg = Mathf.RoundToInt((hpDamage + randomDamage) * ((100 + critDamage + attributeDamage + pDmgRate + alltDmgRate) * 0.01f) 
            * ((100 - pDmgReductionRate) * 0.01f) * ((100 - allDmgReductionRate) * 0.01f) * crit);
            
        // StatusManager receives the damage before the flat status reduction below is subtracted.
        StatusManager.Instance.CheckStatus("221", targetData.ai, returnDmg);
        // The target's flat status value is subtracted and the result floored at 0. In the
        // example, 576 - 100 = 476.
        returnDmg = returnDmg - targetStatusVale > 0 ? Mathf.RoundToInt(returnDmg - targetStatusVale) : 0;
        // Penetration is added after the floor, so it reaches the target even when the reduction
        // absorbs everything. In the example, 476 + 30 = 506.
        float returnFinalDmg = returnDmg + penetrationValue;

        return Mathf.RoundToInt(returnFinalDmg);
    } 
    
    /// <summary>
    /// Follows the physical formula with the magical damage rate and magical reduction. After
    /// splitting across strikes, the quotient is used as is.
    /// </summary>
    public int MagicalSkillATK(Data fromData, Data targetData, string effectID, int skillIndex, bool isCrit, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        float skillDamage = SkillDamage(fromData, effectID, skillIndex, exceedSkillID);
        float skillDefValue = SkillDefValue(fromData, targetData);
        float randomDamage = RandomDamage(fromData);
        float critDamage = isCrit ? CritDamage(fromData, targetData) : 0;
        float attributeDamage = AttributeDamage(targetData, effectID);
        float mDmgRate = DamageRate(fromData, ENUM.StatType.m_dmg_rate);
        float alltDmgRate = DamageRate(fromData, ENUM.StatType.all_dmg_rate);
        float mDmgReductionRateMax = m_FormulaTableData["m_dmg_reduction_rate_max"].formula_value;
        float mDmgReductionRate = Mathf.Clamp(DamageReductionRate(targetData, ENUM.StatType.m_dmg_reduction_rate), -75, mDmgReductionRateMax);
        float allDmgReductionRateMax = m_FormulaTableData["all_dmg_reduction_rate_max"].formula_value;
        float allDmgReductionRate = Mathf.Clamp(DamageReductionRate(targetData, ENUM.StatType.all_dmg_reduction_rate), -75, allDmgReductionRateMax);
        float critReductionMax = m_FormulaTableData["cri_reduction_max"].formula_value;
        float critDmgReductionRate = Mathf.Clamp(DamageReductionRate(targetData, ENUM.StatType.crit_dmg_reduction_rate), -75, critReductionMax);
        float targetStatusVale = StatusManager.Instance.StatusValue("221", targetData.ai, true);
        float fromStatusValue =  StatusManager.Instance.StatusValue("224", fromData.ai, false) - StatusManager.Instance.StatusValue("254", fromData.ai, false);
        float fromStatusRate =  StatusManager.Instance.StatusRate("224", fromData.ai, true) - StatusManager.Instance.StatusRate("254", fromData.ai, true);
        float penetration = SkillValue(fromData, fromStatusValue, ENUM.StatType.penetration);
        float penetrationRate = SkillRate(fromData, fromStatusRate, ENUM.StatType.penetration_rate);//(benetration * (100 + pnetrate_bonus) / 100)
        float penetrationValue = penetration * (100f + penetrationRate) * 0.01f;
        float crit = isCrit ? (100 - critDmgReductionRate) * 0.01f : 1f;
        
        float hpDamage = (skillDamage - skillDefValue);
        hpDamage = hpDamage <= 0 ? 1f : hpDamage;
        hpDamage /= data_effect.strike_count;

        int returnDmg = Mathf.RoundToInt((hpDamage + randomDamage) * ((100 + critDamage + attributeDamage + mDmgRate + alltDmgRate) * 0.01f) 
            * ((100 - mDmgReductionRate) * 0.01f) * ((100 - allDmgReductionRate) * 0.01f) * crit);

        StatusManager.Instance.CheckStatus("221", targetData.ai, returnDmg);
        returnDmg = returnDmg - targetStatusVale > 0 ? Mathf.RoundToInt(returnDmg - targetStatusVale) : 0;
        float returnFinalDmg = returnDmg + penetrationValue;

        return Mathf.RoundToInt(returnFinalDmg);
    }

    /// <summary>
    /// The heal amount is the caster's skill damage scaled by the caster's heal rate and the
    /// target's healed rate, plus a random roll added after scaling.
    /// </summary>
    public int HealValue(Data fromData, Data targetData, string effectID, int skillIndex, string exceedSkillID)
    {
        float skillDamage = SkillDamage(fromData, effectID, skillIndex, exceedSkillID);
        float randomDamage = RandomDamage(fromData);

        float healRate = SkillHealRate(fromData);
        float healedRate = SkillHealedRate(targetData);

        // For example, skill damage 1000 with heal rate 10 and healed rate 5 gives 1150, plus the
        // roll.
        float healHpValue = skillDamage * ((100 + healRate + healedRate) * 0.01f) + randomDamage;
        return Mathf.RoundToInt(healHpValue);
    }

    /// <summary>
    /// Returns f + (lv-1)*g from the effect. Unlike most level formulas it has no level-0 guard, so
    /// level 0 gives f - g.
    /// </summary>
    public float SkillEnergyRegen(Data fromData, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        float effectValue_f = data_effect.parameter_f;
        float effectValue_g = data_effect.parameter_g;
        int skillLevel = GetSkillLevel(fromData, skillIndex, exceedSkillID);
        float effectValue = effectValue_f + ((skillLevel - 1) * effectValue_g);

        return effectValue;
    }

    /// <summary>
    /// Returns a random energy gain. A 1..9999 roll at or below at_random triggers it, and the
    /// amount is at_add_base plus a multiplier chosen by the team's remaining health. A failed roll
    /// gives 0.
    /// </summary>
    public float EnergyRegen(float teamHealth, float maxTeamHealth)
    {
        float at_rate = m_FormulaTableData["at_random"].formula_value;
        bool activateATRandom = UnityEngine.Random.Range(1, 10000) <= at_rate;
        float atRegenValue = 0;
        if (activateATRandom) {
            string atRateMath = string.Empty;
            // The team's health is taken as a rounded percentage and bucketed at 75, 50 and 25 to
            // choose an "at_mtp" key. For example, 600 of 1000 is 60, which selects "at_mtp75".
            int teamHealAverage = Mathf.RoundToInt(100 * (teamHealth / maxTeamHealth));
            if (teamHealAverage >= 75) {
                atRateMath = "100";
            } else if (teamHealAverage >= 50 && teamHealAverage < 75) {
                atRateMath = "75";
            } else if (teamHealAverage >= 25 && teamHealAverage < 50) {
                atRateMath = "50";
            } else {
                atRateMath = "25";
            }
            float at_add_base = m_FormulaTableData["at_add_base"].formula_value;
            float at_mtp = m_FormulaTableData["at_mtp" + atRateMath].formula_value;
            atRegenValue = at_add_base + at_mtp;
        }
        
        return atRegenValue;
    }

    /// <summary>
    /// Gets a damage reduction rate. Physical, magical and crit reductions each read their own
    /// status pair, and any other type falls back to the last pair. The net status is passed to
    /// SkillRate as its extra value.
    /// </summary>
    public float DamageReductionRate(Data data, ENUM.StatType type)
    {
        float statusDmgRate = type == ENUM.StatType.p_dmg_reduction_rate ? StatusManager.Instance.StatusRate("219", data.ai, true) : type == ENUM.StatType.m_dmg_reduction_rate ? 
            StatusManager.Instance.StatusRate("220", data.ai, true) : type == ENUM.StatType.crit_dmg_reduction_rate ? StatusManager.Instance.StatusRate("229", data.ai, true) : StatusManager.Instance.StatusRate("228", data.ai, true);
        float statusReduceDmgRate = type == ENUM.StatType.p_dmg_reduction_rate ? StatusManager.Instance.StatusRate("247", data.ai, true) : type == ENUM.StatType.m_dmg_reduction_rate ? 
            StatusManager.Instance.StatusRate("248", data.ai, true) : type == ENUM.StatType.crit_dmg_reduction_rate ? StatusManager.Instance.StatusRate("251", data.ai, true) : StatusManager.Instance.StatusRate("246", data.ai, true);
        return SkillRate(data, statusDmgRate - statusReduceDmgRate, type);
    }

    /// <summary>
    /// Gets a damage bonus rate. Physical and magical bonus rates read their own status pair, and
    /// any other type, including all_dmg_rate, uses the fallback pair. The result is rounded.
    /// </summary>
    public int DamageRate(Data data, ENUM.StatType type)
    {
        float statusDmgRate = type == ENUM.StatType.p_dmg_rate ? StatusManager.Instance.StatusRate("223", data.ai, true) : type == ENUM.StatType.m_dmg_rate ? StatusManager.Instance.StatusRate("236", data.ai, true) : StatusManager.Instance.StatusRate("227", data.ai, true);
        float statusReduceDmgRate = type == ENUM.StatType.p_dmg_rate ? StatusManager.Instance.StatusRate("249", data.ai, true) : type == ENUM.StatType.m_dmg_rate ? StatusManager.Instance.StatusRate("250", data.ai, true) : StatusManager.Instance.StatusRate("245", data.ai, true);
        return Mathf.RoundToInt(SkillRate(data, statusDmgRate - statusReduceDmgRate, type));
    }

    /// <summary>
    /// Returns the net flat penetration from statuses alone, with no equipment or passives
    /// included.
    /// </summary>
    public int Penetration(Data data)
    {
        float statusValue =  StatusManager.Instance.StatusValue("224", data.ai, true);
        float statusReduceValue = StatusManager.Instance.StatusValue("254", data.ai, true);

        return Mathf.RoundToInt(statusValue - statusReduceValue);
    }

    /// <summary>
    /// Returns the shield scaling as a fraction, (a + (lv-1)*b)/100. ShieldValue multiplies a stat
    /// by it directly.
    /// </summary>
    public float SkillShieldRate(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        float parameter_a = data_effect.parameter_a;
        float parameter_b = data_effect.parameter_b;
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float skillBuffParameter = (parameter_a + (((int)skillLevel - 1) * parameter_b)) * 0.01f;

        return skillBuffParameter;
    }
    
    /// <summary>
    /// Returns the flat shield amount f + (lv-1)*g, or 0 when the skill level is 0.
    /// </summary>
    public float SkillShieldValue(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float parameter_f = data_effect.parameter_f;
        float parameter_g = data_effect.parameter_g;
        float skillBuffPound = (parameter_f + (((int)skillLevel - 1) * parameter_g));

        return skillBuffPound;
    }
    
    public float StatusDuration(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        float parameter_c = data_effect.parameter_c; // 持續時間
        float parameter_e = data_effect.parameter_e; // 持續時間成長

        // Only a positive base duration grows with level, as c + (lv-1)*e. For example, c=5 and
        // e=0.5 at level 3 give 6. A zero or negative c is returned as is, without reading any
        // skill level.
        float statusDuration = parameter_c;
        // -1 means attack state and not need level and not continue duration
        statusDuration = statusDuration > 0 ? parameter_c + ((GetSkillLevel(data, skillIndex, exceedSkillID) - 1) * parameter_e) : statusDuration;
        
        return statusDuration;
    }

    /// <summary>
    /// Returns the effect's status id list as stored in the table.
    /// </summary>
    public string[] Status(Data data, string effectID, int skillIndex)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        return data_effect.status;
    }

    // Buff param
    public float BuffRate(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        // Returns the level-scaled rate in percentage points, not a fraction. For example, a=10
        // and b=2 at level 4 give 16. Level 0 returns 0.
        Effect_Data data_effect = m_EffectData[effectID];
        float parameter_a = data_effect.parameter_a;
        float parameter_b = data_effect.parameter_b;
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float skillBuffParameter = (parameter_a + (((int)skillLevel - 1) * parameter_b));

        return skillBuffParameter;
    }

    /// <summary>
    /// Returns the level-scaled flat amount f + (lv-1)*g. PassiveValue adds this for always-on stat
    /// passives.
    /// </summary>
    public float BuffValue(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float parameter_f = data_effect.parameter_f;
        float parameter_g = data_effect.parameter_g;
        float skillBuffPound = (parameter_f + (((int)skillLevel - 1) * parameter_g));

        return skillBuffPound;
    }

    // Debuff param
    public float DebuffRate(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        // Same formula as BuffRate, used for the debuff array in GetFormulaValue.
        Effect_Data data_effect = m_EffectData[effectID];
        float parameter_a = data_effect.parameter_a;
        float parameter_b = data_effect.parameter_b;
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;

        float debuffParameter = parameter_a + (((int)skillLevel - 1) * parameter_b);

        return debuffParameter;
    }

    /// <summary>
    /// Same as BuffValue but rounded to an int.
    /// </summary>
    public int DebuffValue(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float parameter_f = data_effect.parameter_f;
        float parameter_g = data_effect.parameter_g;
        float debuffPound = (parameter_f + (((int)skillLevel - 1) * parameter_g));

        return Mathf.RoundToInt(debuffPound);
    }

    /// <summary>
    /// Returns parameter_d rounded. For stat effects, this is the field that names the affected
    /// stat.
    /// </summary>
    public int CharacterStat(Data data, string effectID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        return Mathf.RoundToInt(data_effect.parameter_d);
    }

    /// <summary>
    /// Returns the damage-over-time rate (a + (lv-1)*b) in percentage points. DotDamageWithoutDef
    /// applies it to the target's max HP.
    /// </summary>
    public float DotRate(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        float parameter_a = data_effect.parameter_a;
        float parameter_b = data_effect.parameter_b;
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float skillDotParameter = (parameter_a + (((int)skillLevel - 1) * parameter_b));

        return skillDotParameter;
    }

    /// <summary>
    /// Returns the flat damage-over-time amount (f + (lv-1)*g), rounded, or 0 at skill level 0.
    /// </summary>
    public int DotValue(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float parameter_f = data_effect.parameter_f;
        float parameter_g = data_effect.parameter_g;
        float skillDotValue = (parameter_f + (((int)skillLevel - 1) * parameter_g));
 
        return Mathf.RoundToInt(skillDotValue);
    }

    /// <summary>
    /// Computes damage per tick from skill damage, with no defence subtraction, random roll or
    /// strike split. It is scaled by the caster's all-damage rate and the target's all-damage
    /// reduction.
    /// </summary>
    public int DotDamage(Data fromData, Data targetData, string effectID, int skillIndex, string exceedSkillID)
    {
        float critDamage = 0; // 致命
        float skillDamage = SkillDamage(fromData, effectID, skillIndex, exceedSkillID);
        int dmgRate = DamageRate(fromData, ENUM.StatType.all_dmg_rate);
        float def = DamageReductionRate(targetData, ENUM.StatType.all_dmg_reduction_rate);
        // The reduction is used unclamped here. For example, skill damage 1000, damage rate 10 and
        // reduction 20 give 1.1 * 1000 * 0.8 = 880.
        float result = ((100 + critDamage + dmgRate) * 0.01f * skillDamage * ((100 - def) * 0.01f)) + 0;

        return Mathf.RoundToInt(result);
    }

    /// <summary>
    /// Computes damage per tick as a percentage of the target's max HP plus a flat amount. For
    /// example, a rate of 5 on 4000 HP plus 20 gives 220. The target's ai must be non-null.
    /// </summary>
    public int DotDamageWithoutDef(Data fromData, Data targetData, string effectID, int skillIndex, string exceedSkillID)
    {
        // 角色最大血量x成數
        int targetMaxHPValue = (int)targetData.ai.MaxHP; // 目標最大血量
        float dotRate = DotRate(fromData, effectID, skillIndex, exceedSkillID); // 成數
        int dotValue = DotValue(fromData, effectID, skillIndex, exceedSkillID); // 打底
        // The rate and flat amount both come from the caster's skill level, while MaxHP comes from
        // the target actor.
        float result = (dotRate * 0.01f * targetMaxHPValue) + dotValue;

        return Mathf.RoundToInt(result);
    }

    /// <summary>
    /// Returns parameter_d as the tick interval for damage or healing over time.
    /// </summary>
    public float DotTick(Data data, string effectID, int skillIndex)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        float parameter_d = data_effect.parameter_d;
        return parameter_d;
    }

    /// <summary>
    /// Returns the lifesteal rate (a + (lv-1)*b) in percentage points, or 0 at skill level 0.
    /// </summary>
    public float VampiricRate(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        float parameter_a = data_effect.parameter_a;
        float parameter_b = data_effect.parameter_b;
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float skillDotParameter = (parameter_a + (((int)skillLevel - 1) * parameter_b));

        return skillDotParameter;
    }
    
    public int VampiricValue(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float parameter_f = data_effect.parameter_f;
        float parameter_g = data_effect.parameter_g;
        float skillDotValue = (parameter_f + (((int)skillLevel - 1) * parameter_g));

        return Mathf.RoundToInt(skillDotValue);
    }

    /// <summary>
    /// Heals the caster based on its last recorded attack: that damage times the summed status,
    /// healed and skill rates, plus the skill's flat amount and the net flat status.
    /// </summary>
    public int VampiricRegen(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        int lastAtk = (int)data.ai.LastAtk; // 紀錄最後一次攻擊造成傷害
        float rate = StatusManager.Instance.StatusRate("234", data.ai, false) - StatusManager.Instance.StatusRate("235", data.ai, false);
        float pound = StatusManager.Instance.StatusValue("234", data.ai, true) - StatusManager.Instance.StatusValue("235", data.ai, true);
        float vampiricRate = VampiricRate(data, effectID, skillIndex, exceedSkillID); // 目標技能增幅百分比
        int vampiricValue = VampiricValue(data, effectID, skillIndex, exceedSkillID); // 目標技能增幅打底
        int healedBonus = SkillHealedRate(data); // 被治療加成
        // For example, last attack 500 with rates 0 + 10 + 20 gives 150, plus flat amounts 10 and
        // 0, for 160.
        float healPound = lastAtk * ((rate + healedBonus + vampiricRate) * 0.01f) + vampiricValue + pound;

        return Mathf.RoundToInt(healPound);
    }

    /// <summary>
    /// Computes reflect damage from the caster's own defence of its career type: defence * (a +
    /// (lv-1)*b)% + f + (lv-1)*g. At skill level 0 the result is 0.
    /// </summary>
    public int SkillReflectDmg(Data data, string effectID, int skillIndex, string exceedSkillID) {
        Effect_Data data_effect = m_EffectData[effectID];
        ENUM.CharCareerType charCareerType = DataManager.Instance.GetCharCareerType(data.id);
        int def = (charCareerType == ENUM.CharCareerType.Physical) ? PhysicalDef(data) : MagicalDef(data);
        float parameter_a = data_effect.parameter_a;
        float parameter_b = data_effect.parameter_b;
        float parameter_f = data_effect.parameter_f;
        float parameter_g = data_effect.parameter_g;

        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float skillParameter = (parameter_a + (((int)skillLevel - 1) * parameter_b)) * 0.01f;
        float skillPound = (parameter_f + (((int)skillLevel - 1) * parameter_g));
        
        // For example, defence 400 with a rate of 0.25 and a flat amount of 30 gives 130.
        float result = (def * skillParameter) + skillPound;

        return Mathf.RoundToInt(result);
    }

    /// <summary>
    /// Returns the chance to remove a status, (a + (lv-1)*b) in percentage points, or 0 at skill
    /// level 0.
    /// </summary>
    public float RemoveStatusRate(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float parameter_a = data_effect.parameter_a;
        float parameter_b = data_effect.parameter_b;
        float skillBuffParameter = (parameter_a + (((int)skillLevel - 1) * parameter_b));

        return skillBuffParameter;
    }

    /// <summary>
    /// Returns how many statuses are removed, f + (lv-1)*g rounded. For example, f=1 and g=0.5 at
    /// level 3 give 2.
    /// </summary>
    public int RemoveStatusCount(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float parameter_f = data_effect.parameter_f;
        float parameter_g = data_effect.parameter_g;
        float skillBuffPound = (parameter_f + (((int)skillLevel - 1) * parameter_g));

        return Mathf.RoundToInt(skillBuffPound);
    }

    /// <summary>
    /// Returns the list of status ids that removal effects target, as stored in the table.
    /// </summary>
    public string[] RemoveStatusTarget(Data data, string effectID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        return data_effect.status_target;
    }

    /// <summary>
    /// Returns the cooldown reduction percentage from net status rates plus passives, equipment and
    /// bonuses. shouldCheck is passed straight to StatusManager.
    /// </summary>
    public float CDReductionRate(Data data, bool shouldCheck = true)
    {
        float statusCdReductionRate = StatusManager.Instance.StatusRate("222", data.ai, shouldCheck);
        float statusReduceCdReductionRate = StatusManager.Instance.StatusRate("255", data.ai, shouldCheck);
        
        return SkillRate(data, statusCdReductionRate - statusReduceCdReductionRate, ENUM.StatType.cd_reduction_rate);
    }
    
    /// <summary>
    /// Returns the net flat cooldown change from statuses only. It is added to the cooldown, not
    /// subtracted.
    /// </summary>
    public float CDReductionValue(Data data, bool shouldCheck = true)
    {
        float statusCdReductionValue = StatusManager.Instance.StatusValue("222", data.ai, shouldCheck);
        float statusReduceCdReductionValue = StatusManager.Instance.StatusValue("255", data.ai, shouldCheck);

        return statusCdReductionValue - statusReduceCdReductionValue;
    }

    /// <summary>
    /// Returns the effective cooldown. It reads the rate with shouldCheck false and the flat value
    /// with true before combining them.
    /// </summary>
    public float CDReductionTime(Data data, string effectID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        float parameter_c = data_effect.skill_cd;
        float damageRateValue = CDReductionRate(data, false);
        float damagePoundValue = CDReductionValue(data, true);
        // For example, skill_cd 10 with a 20% reduction and a flat change of 0 gives 8. A
        // reduction above 100% makes the scaled cooldown negative before the flat term is added.
        float result = (parameter_c * (100 - damageRateValue) * 0.01f) + damagePoundValue;

        return result;
    }

    /// <summary>
    /// Returns the effect's parameter_a rounded, with no level scaling.
    /// </summary>
    public int OtherStatValue(string effectID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        float parameter_a = data_effect.parameter_a;

        return Mathf.RoundToInt(parameter_a);
    }

    /// <summary>
    /// Returns the target-side healing bonus in percentage points: the net status rate plus
    /// healed_rate from passives, equipment and bonuses, rounded.
    /// </summary>
    public int SkillHealedRate(Data data)
    {
        float statusHealedRate = StatusManager.Instance.StatusRate("230", data.ai, true);
        float statusReduceHealedRate = StatusManager.Instance.StatusRate("231", data.ai, true);

        return Mathf.RoundToInt(SkillRate(data, statusHealedRate - statusReduceHealedRate, ENUM.StatType.healed_rate));
    }

    /// <summary>
    /// Returns the caster-side healing bonus in percentage points, computed the same way from the
    /// heal_rate stat and its own status pair.
    /// </summary>
    public int SkillHealRate(Data data)
    {
        float statusHealRate = StatusManager.Instance.StatusRate("217", data.ai, true);
        float statusReduceHealRate = StatusManager.Instance.StatusRate("218", data.ai, true);

        return Mathf.RoundToInt(SkillRate(data, statusHealRate - statusReduceHealRate, ENUM.StatType.heal_rate));
    }

    /// <summary>
    /// Heals a percentage of the target's max HP plus a flat amount, then raises the result by the
    /// caster's and target's heal bonuses. A target with status "120" gets 0.
    /// </summary>
    public int HPHeal(Data fromData, Data targetData, string effectID, int skillIndex, string exceedSkillID)
    {
        bool hasHealBuff = StatusManager.Instance.HasStatus("120", targetData.ai);
        if (!hasHealBuff) {
            Effect_Data data_effect = m_EffectData[effectID];

            float parameter_a = data_effect.parameter_a;
            float parameter_b = data_effect.parameter_b;
            float parameter_f = data_effect.parameter_f;
            float parameter_g = data_effect.parameter_g;
            int skillLevel = GetSkillLevel(fromData, skillIndex, exceedSkillID);
            
            float targetMaxHPValue = (int)targetData.ai.MaxHP; // 目標最大血量
            float healRateBuff = StatusManager.Instance.StatusRate("232", targetData.ai, false) - StatusManager.Instance.StatusRate("233", targetData.ai, false);
            // The rate and flat amount come from the caster's skill level but are passed through
            // the target's SkillRate and SkillValue for max_hp_regen_rate. There is no level-0
            // guard, so level 0 gives a - b and f - g.
            float healRate = healRateBuff + (parameter_a + ((skillLevel - 1) * parameter_b));
            float healRateBonus = SkillRate(targetData, healRate, ENUM.StatType.max_hp_regen_rate);


            float healPoundBuff = StatusManager.Instance.StatusValue("232", targetData.ai, true) - StatusManager.Instance.StatusValue("233", targetData.ai, true);
            float healPoundParameter = healPoundBuff + (parameter_f + ((skillLevel - 1) * parameter_g));
            float healPoundParameterBonus = SkillValue(targetData, healPoundParameter, ENUM.StatType.max_hp_regen_rate);
            
            // A caster whose actor is the guardian AI contributes no heal bonus. The target's
            // healed bonus always applies. Both integer percentages are divided by 100 here.
            float healBounus = (UnityEngine.Object)fromData.ai != MonoBehaviourSingleton<AIManager>.Instance.Guardian_AI ? (float)SkillHealRate(fromData) / 100 : 0; // 技能加成
            float healedBonus = (float)SkillHealedRate(targetData) / 100; // 被治療加成
            // For example, max HP 1000 with a rate of 20 gives 200, plus a flat 50 for 250, and a
            // caster bonus of 0.2 raises it to 300.
            float result = ((targetMaxHPValue * healRateBonus * 0.01f) + healPoundParameterBonus) * (1 + healBounus + healedBonus);

            return Mathf.RoundToInt(result);
        } else {
            return 0;
        }
    }

    /// <summary>
    /// The shield scales with one of the target's stats, chosen by parameter_d (negative values
    /// become 0), times the caster's shield fraction, plus the flat amount. The target's net shield
    /// status rate then raises the total.
    /// </summary>
    public int ShieldValue(Data fromData, Data targetData, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        float rate = StatusManager.Instance.StatusRate("237", targetData.ai, true) - StatusManager.Instance.StatusRate("238", targetData.ai, true);
        float skillShieldRate = SkillShieldRate(fromData, effectID, skillIndex, exceedSkillID);
        float skillShieldValue = SkillShieldValue(fromData, effectID, skillIndex, exceedSkillID);
        float parameterD = data_effect.parameter_d < 0 ? 0 : data_effect.parameter_d;
        ENUM.StatType valueType = (ENUM.StatType)Utility.LoadInt(parameterD);
        int valueTypeLevel = StatValue(targetData, valueType);
        // For example, a fraction of 0.3 times a stat of 1000 gives 300, plus a flat 100 for 400,
        // and a 10% status rate raises it to 440.
        float result = ((skillShieldRate * valueTypeLevel) + skillShieldValue) * ((100 + (rate)) * 0.01f);
        return Mathf.RoundToInt(result);
    }

    /// <summary>
    /// Scales the caster's reflect damage down by the target's reflect_dmg_reduction_rate,
    /// including the target's net status rate. For example, 130 with a 20% reduction gives 104.
    /// </summary>
    public int ReflectDamage(Data fromData, Data targetData, string effectID, int skillIndex, string exceedSkillID)
    {
        float skillReflectDmg = SkillReflectDmg(fromData, effectID, skillIndex, exceedSkillID);
        float rate = StatusManager.Instance.StatusRate("239", targetData.ai, true) - StatusManager.Instance.StatusRate("240", targetData.ai, true);
        float value = SkillRate(targetData, rate, ENUM.StatType.reflect_dmg_reduction_rate);
        float result = (skillReflectDmg * ((100 - value) * 0.01f));
        
        return Mathf.RoundToInt(result);
    }
    
    /// <summary>
    /// Computes the target's effective defence against this attacker. The attacker's career decides
    /// whether physical or magical defence, and which status rates, apply. Rate bonuses multiply
    /// the base, and flat status terms are added after.
    /// </summary>
    public int SkillDefValue(Data fromData, Data targetData)
    {
        ENUM.CharCareerType charCareerType = DataManager.Instance.GetCharCareerType(fromData.id);
        float baseValue = (charCareerType == ENUM.CharCareerType.Physical) ? PhysicalDef(targetData) : MagicalDef(targetData);
        float physicalDefRateValue = ((charCareerType == ENUM.CharCareerType.Physical) ? StatusManager.Instance.StatusRate("205", targetData.ai, false) - StatusManager.Instance.StatusRate("206", targetData.ai, false) : 
            (StatusManager.Instance.StatusRate("207", targetData.ai, false) - StatusManager.Instance.StatusRate("208", targetData.ai, false)));
        float defRate = SkillRate(targetData, physicalDefRateValue, (charCareerType == ENUM.CharCareerType.Physical) ? ENUM.StatType.p_def_rate : ENUM.StatType.m_def_rate);
        float defSkillValue = StatusManager.Instance.StatusRate("243", targetData.ai, false) - StatusManager.Instance.StatusRate("244", targetData.ai, false);
        float defSkillPoundValue = StatusManager.Instance.StatusValue("243", targetData.ai, true) - StatusManager.Instance.StatusValue("244", targetData.ai, true);

        float defSkillRate = SkillRate(targetData, defSkillValue, ENUM.StatType.pm_def_rate);
        float defSkillPoundBonus = SkillValue(targetData, defSkillPoundValue, ENUM.StatType.pm_def);

        float statusBuffStat = (charCareerType == ENUM.CharCareerType.Physical) ? StatusManager.Instance.StatusBuffStat("205", targetData.ai, true) - StatusManager.Instance.StatusBuffStat("206", targetData.ai, true) : 
            (StatusManager.Instance.StatusBuffStat("207", targetData.ai, true) - StatusManager.Instance.StatusBuffStat("208", targetData.ai, true));
        // For example, base defence 250 with a rate of 10 and skill rate 2 gives 280, before any
        // flat terms.
        float result = baseValue * ((100 + defRate + defSkillRate) * 0.01f) + defSkillPoundBonus + statusBuffStat;

        return Mathf.RoundToInt(result);
    }
    
    /// <summary>
    /// Computes live max HP: the hp stat scaled by the net status rate, plus the net buff stat
    /// amount. For example, 5000 at +10% plus 200 gives 5700.
    /// </summary>
    public int MaxHP(Data data)
    {
        float statValue = StatValue(data, ENUM.StatType.hp);
        float rateValue_A = StatusManager.Instance.StatusRate("256", data.ai, false) - StatusManager.Instance.StatusRate("257", data.ai, false);
        float rateValue_B = StatusManager.Instance.StatusBuffStat("256", data.ai, true) - StatusManager.Instance.StatusBuffStat("257", data.ai, true);

        float result = statValue * ((100 + rateValue_A) * 0.01f) + rateValue_B;
        
        return Mathf.RoundToInt(result);
    }
    
    /// <summary>
    /// The buff amount is a percentage of the stat chosen by parameter_d plus a flat amount. Both
    /// the stat and the skill level come from the same data.
    /// </summary>
    public int BuffStatValue(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float parameter_a = data_effect.parameter_a;
        float parameter_b = data_effect.parameter_b;
        float parameter_f = data_effect.parameter_f;
        float parameter_g = data_effect.parameter_g;
        float parameterD = data_effect.parameter_d < 0 ? 0 : data_effect.parameter_d;
        ENUM.StatType valueType = (ENUM.StatType)Utility.LoadInt(parameterD);
        // The stat type is parameter_d rounded, so a table value not defined in StatType flows
        // into StatValue as is.
        int valueTypeLevel = StatValue(data, valueType);
        float skillBuff = (parameter_a + (((int)skillLevel - 1) * parameter_b));
        float skillBuffPound = (parameter_f + (((int)skillLevel - 1) * parameter_g));
        // For example, a stat of 800 with a=10 and b=2 at level 2 (12%) gives 96, plus a flat 20
        // for 116.
        float result = (valueTypeLevel * (skillBuff * 0.01f)) + skillBuffPound;

        return Mathf.RoundToInt(result);
    }

    /// <summary>
    /// Uses the same stat-percentage formula as BuffStatValue, with the debuff parameters.
    /// </summary>
    public int DebuffStatValue(Data data, string effectID, int skillIndex, string exceedSkillID)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        int skillLevel = GetSkillLevel(data, skillIndex, exceedSkillID);
        if (skillLevel <= 0) return 0;
        float parameter_a = data_effect.parameter_a;
        float parameter_b = data_effect.parameter_b;
        float parameter_f = data_effect.parameter_f;
        float parameter_g = data_effect.parameter_g;
        float parameterD = data_effect.parameter_d < 0 ? 0 : data_effect.parameter_d;
        ENUM.StatType valueType = (ENUM.StatType)Utility.LoadInt(parameterD); 
        int valueTypeLevel = StatValue(data, valueType);
        float skillDebuff = (parameter_a + (((int)skillLevel - 1) * parameter_b));
        float skillDebuffPound = (parameter_f + (((int)skillLevel - 1) * parameter_g));
        float result = (valueTypeLevel * (skillDebuff * 0.01f)) + skillDebuffPound;

        return Mathf.RoundToInt(result);
    }

    /// <summary>
    /// Returns parameter_a rounded as the push distance. It also applies status "117" to the target
    /// as a side effect, so every call adds that status.
    /// </summary>
    public int RepelDistance(Data fromData, Data targetData, string effectID, int skillIndex)
    {
        Effect_Data data_effect = m_EffectData[effectID];
        int result = Mathf.RoundToInt(data_effect.parameter_a);
        float status_duration = data_effect.parameter_c;
        // The payload follows the four-slot buff layout with only the last slot set, holding
        // parameter_c as the duration without level scaling.
        StatusManager.Instance.AddBuffStatus("117", data_effect, fromData.ai, targetData.ai, new object[] { 0, 0, 0, status_duration }, SkillManager.SkillCastType.None);
        return result;
    }
}
