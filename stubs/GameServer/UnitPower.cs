// Stand-in of the game server's unit power (not rebuilt): the power the client's formula (CharacterStatManager.Power
// over DataManager.OtherBonus) gives a unit the player holds, from the master tables the client reads: its stats of
// character_data grown by its level, char_rarity_data (stars) and char_quality_data, its equipment (equip_data,
// equip_rarity_data, equip_quality_data), its skills' passives (char_skill_data, skill_data, effect_data), its fates
// opened (char_fate_data, fate_data), its relationship level (intimacy_lv_data, role_ambiguous_value_data) and the
// player's unlocked guardians (guardian_data, guardian_lv_data), weighed by power_table_data, formula_table_data and
// skill_power_table_data. A new unit has no soul, soul weapon or practice yet; myth monsters and guild buildings are
// left out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class UnitPower
    {
        // ENUM.StatType, by value
        static readonly string[] STAT_TYPES = { "empty", "hp", "p_atk", "m_atk", "pm_atk", "p_def", "m_def", "pm_def", "penetration",
            "hit_rate", "dodge_rate", "crit_rate", "crit_resist_rate", "crit_dmg_rate", "crit_dmg_reduction_rate", "p_dmg_rate", "m_dmg_rate",
            "all_dmg_rate", "p_dmg_reduction_rate", "m_dmg_reduction_rate", "all_dmg_reduction_rate", "reflect_dmg_reduction_rate",
            "heal_rate", "healed_rate", "max_hp_regen_rate", "energy_regen_rate", "cd_reduction_rate", "shield_rate", "hp_rate",
            "p_atk_rate", "m_atk_rate", "pm_atk_rate", "p_def_rate", "m_def_rate", "pm_def_rate", "penetration_rate" };
        // ENUM.EquipType order: the four that add a stat, then medal and seal that add its rate
        static readonly string[] EQUIP_SLOTS = { "weapon", "clothes", "artifact_a", "artifact_b", "medal", "seal" };
        // the other rates the power counts as they are (crit, hit and dodge are capped; p/m_dmg_rate by career)
        static readonly string[] RATE_POWERS = { "p_dmg_reduction_rate", "m_dmg_reduction_rate", "all_dmg_reduction_rate", "heal_rate",
            "healed_rate", "crit_dmg_rate", "crit_dmg_reduction_rate", "shield_rate", "cd_reduction_rate", "reflect_dmg_reduction_rate",
            "all_dmg_rate", "max_hp_regen_rate", "penetration_rate" };
        const int MAGIC_CAREER_END_INDEX = 4;
        const int EQUIP_AWAKE_INDEX = 5;

        class Unit
        {
            public string Id;
            public JObject Data;
            public JToken Character;
            public Dictionary<string, float> Other = new Dictionary<string, float>();
            readonly Dictionary<string, JObject> m_Tables = new Dictionary<string, JObject>();
            public int Level { get { return (int)Data["lv"]; } }
            public int Skill(int index) { return (int)Data["skill_info"][index]; }

            // a master table, read once for the unit
            public JObject Table(string name)
            {
                if (!m_Tables.ContainsKey(name))
                    m_Tables[name] = (JObject)Server.ReadData(Path.Combine(MasterData.FOLDER, name + ".json"));
                return m_Tables[name];
            }
        }

        static float Value(JToken row, string field)
        {
            return row == null ? 0f : (float?)row[field] ?? 0f;
        }

        static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }

        // The power of the player's unit id, as the client computes it.
        internal static int Of(Player player, string id)
        {
            Unit unit = new Unit { Id = id, Data = (JObject)player.State["player/unit"]["unit_data"][id] };
            unit.Character = unit.Table("character_data")[id];
            foreach (string type in STAT_TYPES)
                unit.Other[type] = Guardians(player, unit, type) + Fate(player, unit, type) + Relationship(unit, type);
            bool magical = (int)unit.Character["career"] > MAGIC_CAREER_END_INDEX;
            JObject formula = unit.Table("formula_table_data");
            JObject weights = unit.Table("power_table_data");

            int statPower = 0, otherPower = 0;
            Func<string, float, int> weigh = (type, value) => RoundToInt(value * Value(weights[type], "value_power") * Value(weights[type], "power"));
            statPower += weigh("p_def", Defence(unit, "p_def", Value(formula["ad_mtp"], "formula_value")));
            statPower += weigh("m_def", Defence(unit, "m_def", Value(formula["md_mtp"], "formula_value")));
            statPower += magical ? 0 : weigh("p_atk", Attack(unit, "p_atk", Value(formula["atk_mtp"], "formula_value")));
            statPower += magical ? weigh("m_atk", Attack(unit, "m_atk", Value(formula["matk_mtp"], "formula_value"))) : 0;
            statPower += weigh("hp", StatValue(unit, "hp"));
            statPower += weigh("penetration", SkillValue(unit, "penetration"));
            float crit = Math.Clamp(Value(formula["cri_mtp"], "formula_value") * RateValue(unit, "crit_rate"), 0, (int)Value(formula["cri_max"], "formula_value"));
            otherPower += weigh("crit_rate", crit);
            otherPower += weigh("crit_resist_rate", Math.Clamp(RateValue(unit, "crit_resist_rate"), 0, (int)Value(formula["defcri_max"], "formula_value")));
            otherPower += weigh("hit_rate", Math.Clamp(RateValue(unit, "hit_rate"), 0, (int)Value(formula["hit_max"], "formula_value")));
            otherPower += weigh("dodge_rate", Math.Clamp(RateValue(unit, "dodge_rate"), 0, (int)Value(formula["dodge_max"], "formula_value")));
            otherPower += magical ? 0 : weigh("p_dmg_rate", SkillRate(unit, "p_dmg_rate"));
            otherPower += magical ? weigh("m_dmg_rate", SkillRate(unit, "m_dmg_rate")) : 0;
            foreach (string type in RATE_POWERS)
                otherPower += weigh(type, SkillRate(unit, type));

            // the third skill counts until the weapon awakens, the seventh after
            bool awaken = (int)unit.Data["equip_info"][0][2] > 0;
            int skillPower = 0;
            foreach (JProperty row in unit.Table("skill_power_table_data").Properties())
            {
                int index = int.Parse(row.Name);
                int lv = unit.Skill(index);
                if (lv > 0 && (index == 2 ? !awaken : index != 6 || awaken))
                    skillPower += (int)row.Value["skill_power"] + lv * (int)row.Value["power"];
            }
            return statPower + otherPower + skillPower;
        }

        // CharacterStatManager.BaseValue: the character's stat grown by its level, stars and quality.
        static int BaseValue(Unit unit, string type)
        {
            JToken rarity = unit.Table("char_rarity_data")[unit.Data["star_lv"].ToString()];
            JToken quality = unit.Table("char_quality_data")[unit.Data["quality_lv"].ToString()];
            int level = unit.Level, star = (int)unit.Data["star_lv"];
            float result = ((Value(unit.Character, type + "_grow") * (level - 1)) + (((star - 1) * Value(unit.Character, type + "_grow_star")) * (level - 1))
                + (Value(unit.Character, type) * (Value(rarity, type + "_grow") * 0.01f))) * (1f + (Value(quality, type + "_grow") * 0.01f))
                * Value(unit.Character, "class_rate");
            return RoundToInt(result);
        }

        // CharacterStatManager.StatValue: base, passives, the four equipments and the bonuses, raised by their rates.
        static float StatValue(Unit unit, string type)
        {
            string rateType = type + "_rate";
            float equipValue = 0, equipRate = 0;
            for (int i = 0; i < EQUIP_SLOTS.Length; i++)
            {
                if (i < 4)
                    equipValue += Equip(unit, i, type, true);
                else
                    equipRate += Equip(unit, i, rateType, false);
            }
            float result = (BaseValue(unit, type) + Passive(unit, type, false) + equipValue + unit.Other[type])
                * (1f + (unit.Other[rateType] * 0.01f) + (equipRate * 0.01f) + Passive(unit, rateType, true) * 0.01f);
            return RoundToInt(result);
        }

        // CharacterStatManager.PhysicalAtk/MagicalAtk and PhysicalDef/MagicalDef
        static float Attack(Unit unit, string type, float multiplier)
        {
            return RoundToInt((StatValue(unit, type) + SkillValue(unit, "pm_atk")) * multiplier * ((100 + SkillRate(unit, "pm_atk_rate")) * 0.01f));
        }

        static float Defence(Unit unit, string type, float multiplier)
        {
            return RoundToInt((StatValue(unit, type) + SkillValue(unit, "pm_def")) * multiplier * ((100 + SkillRate(unit, "pm_def_rate")) * 0.01f));
        }

        // CharacterStatManager.RateValue: the character's rate grown by its level, with SkillRate's terms.
        static float RateValue(Unit unit, string type)
        {
            float value = Value(unit.Character, type) + ((unit.Level - 1) * Value(unit.Character, type + "_grow"));
            return value + SkillRate(unit, type);
        }

        // CharacterStatManager.SkillRate and SkillValue: passives, every equipment of the type and the bonuses.
        static float SkillRate(Unit unit, string type)
        {
            return Passive(unit, type, true) + EveryEquip(unit, type) + unit.Other[type];
        }

        static float SkillValue(Unit unit, string type)
        {
            return RoundToInt(Passive(unit, type, false) + EveryEquip(unit, type) + unit.Other[type]);
        }

        static float EveryEquip(Unit unit, string type)
        {
            float equip = 0;
            for (int i = 0; i < EQUIP_SLOTS.Length; i++)
                equip += Equip(unit, i, type, false);
            return equip;
        }

        // EquipStatManager.StatValue (quality as a rate) or RateValue/MSStatValue (quality added): the unit's equipment of the
        // slot at its level, quality and stars, when it adds the type.
        static float Equip(Unit unit, int slot, string type, bool qualityRate)
        {
            JToken info = unit.Data["equip_info"][slot];
            int lv = (int)info[0], qualityLv = (int)info[1], starLv = (int)info[2];
            JToken names = unit.Table("char_equip_data")[unit.Id];
            JToken equip = unit.Table("equip_data")[(string)names[EQUIP_SLOTS[slot] + (starLv <= EQUIP_AWAKE_INDEX ? "" : "_awake")]];
            if (equip == null || STAT_TYPES[(int)equip["value_type"]] != type)
                return 0;
            float grow = Value(equip, type + "_grow"), rarity = Value(unit.Table("equip_rarity_data")[starLv.ToString()], type + "_grow");
            float quality = Value(unit.Table("equip_quality_data")[qualityLv.ToString()], type + "_grow");
            float value = Value(equip, "default_value") + ((lv - 1) * grow) + rarity;
            return qualityRate ? value * (1 + (quality * .01f)) : value + quality;
        }

        // CharacterStatManager.PassiveValue/PassiveRate: the always-on effects of the unit's skills at their levels.
        static float Passive(Unit unit, string type, bool rate)
        {
            JObject skills = unit.Table("skill_data"), effects = unit.Table("effect_data");
            float value = 0;
            int index = 0;
            foreach (JProperty list in ((JObject)unit.Table("char_skill_data")[unit.Id]["skill_list"]).Properties())
            {
                JToken skill = skills[(string)list.Value["skill_id"]];
                int lv = unit.Skill(index++);
                if ((int)skill["passive_condition"] != 0 || lv <= 0)
                    continue;
                foreach (JToken effect in skill["passive_effect_id"].Select(e => effects[(string)e]))
                {
                    if ((int)effect["skill_type"] == 0 && STAT_TYPES[(int)effect["value_type"]] == type)
                        value += rate ? Value(effect, "parameter_a") + ((lv - 1) * Value(effect, "parameter_b")) : Value(effect, "parameter_f") + ((lv - 1) * Value(effect, "parameter_g"));
                }
            }
            return value;
        }

        // DataManager.GetAllGuardianStat: each unlocked guardian adds its props in turn, a level each.
        static float Guardians(Player player, Unit unit, string type)
        {
            JObject guardians = unit.Table("guardian_data"), levels = unit.Table("guardian_lv_data");
            float value = 0;
            foreach (JProperty guardian in ((JObject)player.State["player/guardian"]["guardian_data"]).Properties().Where(g => (int)g.Value["guardian_unlock"] == 1))
            {
                for (int i = 1; i <= (int)guardian.Value["guardian_lv"]; i++)
                {
                    if (STAT_TYPES[(int)guardians[guardian.Name]["prop_" + (i % 4 == 0 ? 4 : i % 4)]] == type)
                        value += Value(levels[i.ToString()], type);
                }
            }
            return value;
        }

        // DataManager.GetFateStatValue: the unit's fates opened, by the units held (type 1) or an equipment's stars (type 3).
        static float Fate(Player player, Unit unit, string type)
        {
            JObject fates = unit.Table("fate_data");
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            foreach (JToken fate in unit.Table("char_fate_data")[unit.Id]["fates"].Select(f => fates[(string)f]))
            {
                bool open = (int)fate["type"] == 1 ? fate["para_list"].All(p => (string)p == "0" || units[(string)p] != null)
                    : (int)fate["type"] == 3 && (int)unit.Data["equip_info"][int.Parse((string)fate["para_list"][0])][2] > 0;
                if (open && STAT_TYPES[(int)fate["property"]] == type)
                    return Value(fate, "prop_value");
            }
            return 0;
        }

        // DataManager.GetRelationshipStateValue: each relationship grade reached adds its degrees for each level in it.
        static float Relationship(Unit unit, string type)
        {
            JObject levels = unit.Table("intimacy_lv_data");
            JToken degrees = unit.Table("role_ambiguous_value_data")[unit.Id];
            int favoriteLv = (int)unit.Data["favorite_lv"];
            int maxLv = (int)unit.Table("game_settings_table_data")["role_level_max"];
            List<int> grades = Enumerable.Range(1, maxLv).Select(lv => (int)levels[lv.ToString()]["grade"]).ToList();
            float value = 0;
            for (int grade = 1; degrees != null && grade <= grades[favoriteLv - 1]; grade++)
            {
                int reached = Math.Min(favoriteLv, grades.LastIndexOf(grade) + 1) - grades.IndexOf(grade);
                foreach (JToken degree in degrees["degree"][grade.ToString()].Take(grade).Where(d => STAT_TYPES[(int)d[0]] == type))
                    value += (float)degree[1] * reached;
            }
            return value;
        }
    }
}
