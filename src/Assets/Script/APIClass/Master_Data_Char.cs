/*
 * Holds character master tables as public fields. Most of them are string-keyed dictionaries whose
 * values are the nested record classes below. No member has any behaviour, so every value is
 * assigned from outside; until then each dictionary and array field is null and each number is
 * zero. Any link between records is carried only by string fields and keys, and these types check
 * none of them. Reading an absent key through a dictionary indexer throws KeyNotFoundException, so
 * use TryGetValue or ContainsKey where a key may be missing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace APIClass
{
	public class Master_Data_Char
	{
		/// <summary>
		/// The dictionary key is the only identifier a Character_Data record has, since the class
		/// holds no id field of its own.
		/// </summary>
		public Dictionary<string, Master_Data_Char.Character_Data> character_data;

		public Dictionary<string, Master_Data_Char.Char_Intimacy_Data> char_intimacy_data;

		public Dictionary<string, Master_Data_Char.Char_Info_Data> char_info_data;

		public Dictionary<string, Master_Data_Char.Char_Skill_Data> char_skill_data;

		public Dictionary<string, Master_Data_Char.Char_Equip_Data> char_equip_data;

		public Dictionary<string, Master_Data_Char.Skill_Data> skill_data;

		public Dictionary<string, Master_Data_Char.Effect_Data> effect_data;

		public Dictionary<string, Master_Data_Char.Fate_Data> fate_data;

		public Dictionary<string, Master_Data_Char.Char_Fate_Data> char_fate_data;

		public Dictionary<string, Master_Data_Char.Role_Ambiguous_Value_Data> role_ambiguous_value_data;

		public Dictionary<string, Master_Data_Char.Practice_Data> practice_data;

		public Dictionary<string, Master_Data_Char.Soul_Elc_Data> soul_elc_data;

		public Dictionary<string, Master_Data_Char.Soul_Star_Data> soul_star_data;

		public Dictionary<string, Master_Data_Char.Soul_Quench_Data> soul_quench_data;

		/// <summary>
		/// Flat record. hp, p_atk, p_def, m_atk and m_def each have a base float, a _grow float and
		/// a _grow_star float. crit_rate, crit_resist_rate, hit_rate and dodge_rate have only a
		/// base and a _grow field, with no _grow_star. Code-like values such as career, range,
		/// rarity and attribute_type are plain ints with no range check here.
		/// </summary>
		public class Character_Data
		{
			public string name;

			public int career;

			public int range;

			public string frag;

			public int talent;

			public int rarity;

			public int frag_replace;

			public float hp;

			public float p_atk;

			public float p_def;

			public float m_atk;

			public float m_def;

			public float crit_rate;

			public float crit_resist_rate;

			public float hit_rate;

			public float dodge_rate;

			public string motto;

			public string intro;

			public float hp_grow;

			public float p_atk_grow;

			public float p_def_grow;

			public float m_atk_grow;

			public float m_def_grow;

			public float call_frag;

			public float crit_rate_grow;

			public float crit_resist_rate_grow;

			public float hit_rate_grow;

			public float dodge_rate_grow;

			public float hp_grow_star;

			public float p_atk_grow_star;

			public float p_def_grow_star;

			public float m_atk_grow_star;

			public float m_def_grow_star;

			public int attribute_type;

			public string battle_voice_1;

			public string battle_voice_2;

			public string battle_voice_3;

			public string model_id;

			public string battle_voice_4;

			public float class_rate;

			public float picture_big_x;

			public float picture_big_y;

			public float picture_small_x;

			public float picture_small_y;

			public float picture_big_scale_xy;

			public float picture_small_scale_xy;

			public float picture_rotation;

			public int char_open;

			public float adjustment_rate;

			public float collect_x;

			public float collect_y;

			public float collect_size_x;

			public float collect_size_y;

			public float collect_rotaion;
		}

		/// <summary>
		/// Word and voice fields come in numbered string pairs such as gift_word_1 with
		/// gift_voice_1, while quality_1 to quality_4 and quality_voice_1 to quality_voice_4 are
		/// string arrays. Nothing in the type ties the length of a quality array to its voice
		/// array.
		/// </summary>
		public class Char_Intimacy_Data
		{
			public string[] material_list;

			public string gift_word_1;

			public string gift_voice_1;

			public string gift_word_2;

			public string gift_voice_2;

			public string gift_word_3;

			public string gift_voice_3;

			public string[] quality_1;

			public string[] quality_voice_1;

			public string[] quality_2;

			public string[] quality_voice_2;

			public string[] quality_3;

			public string[] quality_voice_3;

			public string[] quality_4;

			public string[] quality_voice_4;

			public string motto_word_1;

			public string motto_voice_1;

			public string motto_word_2;

			public string motto_voice_2;

			public string battle_word_1;

			public string battle_voice_1;

			public string battle_word_2;

			public string battle_voice_2;

			public string battle_word_3;

			public string battle_voice_3;
		}

		/// <summary>
		/// Every field is a string, including height, weight and age, so any numeric use needs
		/// parsing by the caller.
		/// </summary>
		public class Char_Info_Data
		{
			public string height;

			public string weight;

			public string bwh;

			public string age;

			public string disposition;

			public string position;

			public string cv;

			public string info_1;

			public string info_2;

			public string[] whisper;
		}

		/// <summary>
		/// Lookup takes two string keys. The outer table key picks a Char_Skill_Data, then a
		/// skill_list key picks a Skill_List. That record's bone_name, spine_name, attack_particle
		/// and attack_sound fields are again string-keyed dictionaries of small file records, so
		/// each level can be null or lack a key.
		/// </summary>
		public class Char_Skill_Data
		{
			public Dictionary<string, Master_Data_Char.Char_Skill_Data.Skill_List> skill_list;

			public class Skill_List
			{
				public string skill_id;

				public string action;

				public string[] event_name;

				public Dictionary<string, Master_Data_Char.Char_Skill_Data.Bone_Name> bone_name;

				public Dictionary<string, Master_Data_Char.Char_Skill_Data.Spine_Name> spine_name;

				public Dictionary<string, Master_Data_Char.Char_Skill_Data.Attack_Particle> attack_particle;

				public Dictionary<string, Master_Data_Char.Char_Skill_Data.Attack_Sound> attack_sound;

				public string hit_particle;

				public string hit_sound;
			}

			/// <summary>
			/// Unlike Bone_Name and Attack_Sound, which hold only a filename, this record also
			/// carries speed and projectile_type.
			/// </summary>
			public class Spine_Name
			{
				public string filename;

				public float speed;

				public int projectile_type;
			}

			public class Bone_Name
			{
				public string filename;
			}

			/// <summary>
			/// hit and sequence are float arrays whose length the type does not fix; they are null
			/// when not assigned.
			/// </summary>
			public class Attack_Particle
			{
				public string filename;

				public int projectile_type;

				public float[] hit;

				public float[] sequence;
			}

			public class Attack_Sound
			{
				public string filename;
			}
		}

		/// <summary>
		/// Six slots (weapon, clothes, artifact_a, artifact_b, medal, seal), each stored as a base
		/// string and an _awake string, for twelve plain strings in all.
		/// </summary>
		public class Char_Equip_Data
		{
			public string weapon;

			public string weapon_awake;

			public string clothes;

			public string clothes_awake;

			public string artifact_a;

			public string artifact_a_awake;

			public string artifact_b;

			public string artifact_b_awake;

			public string medal;

			public string medal_awake;

			public string seal;

			public string seal_awake;
		}

		/// <summary>
		/// Has its own skill_id besides the dictionary key, and nothing here requires the two to
		/// match. Conditions come in four groups (skill_, effect_, passive_, add_passive_), each
		/// with an int condition, a status-id string array and an effect-id string array.
		/// skill_value is a single int, while the other three groups hold their values in int
		/// arrays.
		/// </summary>
		public class Skill_Data
		{
			public string skill_id;

			public string name;

			public int skill_type;

			public string skill_icon;

			public string description_1;

			public string description_2;

			public int run_index;

			public int skill_condition;

			public string[] skill_status_id;

			public int skill_value;

			public string[] skill_effect_id;

			public int effect_condition;

			public string[] effect_status_id;

			public int[] effect_value;

			public string[] effect_id;

			public int effect_timing;

			public int passive_condition;

			public string[] passive_status_id;

			public int[] passive_value;

			public string[] passive_effect_id;

			public string target_type_text;

			public string target_count_text;

			public int add_passive_condition;

			public string[] add_passive_status_id;

			public int[] add_passive_value;

			public string[] add_passive_effect_id;

			/// <summary>
			/// The skill_desc_effectid_ fields are int arrays, whereas the other id lists in this
			/// class are string arrays.
			/// </summary>
			public int[] skill_desc_type_1;

			public int[] skill_desc_effectid_1;

			public int[] skill_desc_type_2;

			public int[] skill_desc_effectid_2;
		}

		/// <summary>
		/// parameter_a through parameter_g are untyped float slots, so their meaning depends
		/// entirely on the code that reads them. status and status_target are separate string
		/// arrays.
		/// </summary>
		public class Effect_Data
		{
			public string effect_resource;

			public int skill_type;

			public int skill_atttribute_type;

			public int target_faction;

			public int target_type;

			public int target_value_type;

			public int value_sorting;

			public int target_count;

			public int skill_cd;

			public int cost_type;

			public float skill_cost;

			public float parameter_a;

			public float parameter_b;

			public float parameter_c;

			public float parameter_d;

			public float parameter_e;

			public int strike_count;

			public int repel_distance;

			public string[] status;

			public string[] status_target;

			public float parameter_f;

			public float parameter_g;

			public int move_type;

			public int value_type;
		}

		public class Fate_Data
		{
			public int type;

			public string name;

			public string description;

			public int property;

			public float prop_value;

			public string[] para_list;
		}

		/// <summary>
		/// fates holds only strings, and this type does not resolve an entry to a Fate_Data.
		/// </summary>
		public class Char_Fate_Data
		{
			public string name;

			public string[] fates;
		}

		/// <summary>
		/// degree maps each key to a jagged float array, so every inner array may have its own
		/// length. For example, reading degree[key][1][0] gets the first value of the second row
		/// and throws IndexOutOfRangeException if that row is empty.
		/// </summary>
		public class Role_Ambiguous_Value_Data
		{
			public Dictionary<string, float[][]> degree;
		}

		public class Practice_Data
		{
			public Dictionary<string, Master_Data_Char.Practice_Data.Value_Type> value_type;

			public class Value_Type
			{
				public float lv_value_addition;

				public int lingling_consumption;
			}
		}

		/// <summary>
		/// Soul_Data is declared at the outer level rather than inside Soul_Elc_Data, so it is
		/// reached as Master_Data_Char.Soul_Data.
		/// </summary>
		public class Soul_Elc_Data
		{
			public Dictionary<string, Master_Data_Char.Soul_Data> soul_data;
		}

		public class Soul_Data
		{
			public int value_type;

			public float value_addition;
		}

		public class Soul_Star_Data
		{
			public Dictionary<string, float[]> star_value;
		}

		public class Soul_Quench_Data
		{
			public Dictionary<string, Master_Data_Char.Data_List> data_list;
		}

		/// <summary>
		/// value_addition and star_value_addition are string-keyed float dictionaries, each paired
		/// with its own int code (value_type and star_value_type). eng_quench is a separate string
		/// array.
		/// </summary>
		public class Data_List
		{
			public string[] eng_quench;

			public int value_type;

			public Dictionary<string, float> value_addition;

			public int star_value_type;

			public Dictionary<string, float> star_value_addition;
		}
	}
}
