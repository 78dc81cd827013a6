/*
 * Holds many rarely changing tables: formulas, rewards, VIP, rarity, quality, level, equipment,
 * soul, cave, explore and power data. Most are string-keyed dictionaries of the nested records
 * below. shop_discount_data, energy_charge_data and explore_timereward_data map directly to
 * strings or ints. The class has no behaviour. Each field is null, zero or false until set from
 * outside. Keys and id strings are not checked against one another.
 */
using System.Collections.Generic;

namespace APIClass
{
	public class Master_Data_Seldom
	{
		public Dictionary<string, Master_Data_Seldom.Formula_Table_Data> formula_table_data;

		public Dictionary<string, Master_Data_Seldom.Pk_Reward_Data> pk_reward_data;

		public Dictionary<string, Master_Data_Seldom.Char_Voice_Info_Data> char_voice_info_data;

		public Dictionary<string, Master_Data_Seldom.Intimacy_Lv_Data> intimacy_lv_data;

		public Dictionary<string, Master_Data_Seldom.Quality_Disp_Data> quality_disp_data;

		public Dictionary<string, Master_Data_Seldom.Map_Reward_Data> map_reward_data;

		public Dictionary<string, Master_Data_Seldom.Vip_Pack_Data> vip_pack_data;

		public Dictionary<string, Master_Data_Seldom.Vip_Info_Data> vip_info_data;

		public Dictionary<string, Master_Data_Seldom.Vip_Data> vip_data;

		public Dictionary<string, Master_Data_Seldom.Char_Rarity_Data> char_rarity_data;

		public Dictionary<string, Master_Data_Seldom.Char_Quality_Data> char_quality_data;

		public Dictionary<string, Master_Data_Seldom.Char_Level_Data> char_level_data;

		public Dictionary<string, Master_Data_Seldom.Status_Data> status_data;

		public Dictionary<string, Master_Data_Seldom.Skill_Level_Data> skill_level_data;

		public Dictionary<string, Master_Data_Seldom.Equip_Rarity_Data> equip_rarity_data;

		public Dictionary<string, Master_Data_Seldom.Equip_Quality_Data> equip_quality_data;

		public Dictionary<string, Master_Data_Seldom.Equip_Level_Data> equip_level_data;

		public Dictionary<string, Master_Data_Seldom.Equip_Data> equip_data;

		public Dictionary<string, Master_Data_Seldom.Guardian_Lv_Data> guardian_lv_data;

		public Dictionary<string, Master_Data_Seldom.Soul_Weapon_Data> soul_weapon_data;

		/// <summary>
		/// This field and soul_number_data share the Soul_Number_Data type, but they are two
		/// independent dictionaries.
		/// </summary>
		public Dictionary<string, Master_Data_Seldom.Soul_Number_Data> soul_weapon_number_data;

		public Dictionary<string, Master_Data_Seldom.Soul_Number_Data> soul_number_data;

		public Dictionary<string, Master_Data_Seldom.Attributes_Data> attributes_data;

		public Dictionary<string, Master_Data_Seldom.Power_Table_Data> power_table_data;

		public Dictionary<string, Master_Data_Seldom.Skill_Power_Table_Data> skill_power_table_data;

		public Dictionary<string, Master_Data_Seldom.Cave_Data> cave_data;

		public Dictionary<string, Master_Data_Seldom.Cave_Buff_Data> cave_buff_data;

		/// <summary>
		/// Values are strings here, not numbers, so any arithmetic use needs parsing.
		/// </summary>
		public Dictionary<string, string> shop_discount_data;

		public Dictionary<string, Master_Data_Seldom.Money_Charge_Data> money_charge_data;

		public Dictionary<string, int> energy_charge_data;

		public Dictionary<string, Master_Data_Seldom.Explore_Data> explore_data;

		public Dictionary<string, Master_Data_Seldom.Explore_Level_Data> explore_level_data;

		public Dictionary<string, int> explore_timereward_data;

		public Dictionary<string, Master_Data_Seldom.Practice_Star_Data> practice_star_data;

		public class Formula_Table_Data
		{
			public float formula_value;
		}

		public class Pk_Reward_Data
		{
			public Dictionary<string, Master_Data_Seldom.Pk_Reward_Data.Rank_Data> rank_data;

			/// <summary>
			/// rank_max and rank_min are independent ints; nothing here orders them or checks
			/// ranges for overlap between entries.
			/// </summary>
			public class Rank_Data
			{
				public string reward_id;

				public int rank_max;

				public int rank_min;
			}
		}

		public class Char_Voice_Info_Data
		{
			public Dictionary<string, Master_Data_Seldom.Char_Voice_Info_Data.Voice_Data> voice_data;

			/// <summary>
			/// target_word_field and target_voice_field are plain strings; this type does not
			/// resolve them to anything.
			/// </summary>
			public class Voice_Data
			{
				public string text_id;

				public string target_word_field;

				public string target_voice_field;
			}
		}

		public class Intimacy_Lv_Data
		{
			public int exp;

			public int grade;

			public string grade_name;
		}

		public class Quality_Disp_Data
		{
			public string quality_tag;

			public string color;

			public int equip_frame;

			public int quality_star;
		}

		public class Map_Reward_Data
		{
			public string area_id;

			public string model_id;

			public string lobby_word;

			public string title_word;

			public string content_word;

			public int reward_star;

			public int reward_level;

			public int reward_quality;

			public string reward_btn;

			public string previous_area;
		}

		/// <summary>
		/// o_price and price are separate ints. vip_pack lists type, id and quantity entries, and
		/// v_func_id is a string array.
		/// </summary>
		public class Vip_Pack_Data
		{
			public int o_price;

			public int price;

			public Master_Data_Seldom.Vip_Pack_Data.Vip_Pack[] vip_pack;

			public string[] v_func_id;

			public class Vip_Pack
			{
				public int type;

				public string id;

				public int quantity;
			}
		}

		public class Vip_Info_Data
		{
			public string id;

			public string text;

			public string param_id;
		}

		/// <summary>
		/// Mixes int counts and limits with bool switches (stage_sweep_10, elite_sweep_3,
		/// arena_skip_battle, char_lv_btn). An unset bool reads as false and an unset count as
		/// zero.
		/// </summary>
		public class Vip_Data
		{
			public string promote_text;

			public int next_exp;

			public int vip_package_count;

			public int ap_buy_count;

			public int gold_buy_count;

			public int shop_refresh_count;

			public int friend_count;

			public int sp_cd_time;

			public int sp_buy_count;

			public int sp_max;

			public bool stage_sweep_10;

			public int elite_refresh_count;

			public bool elite_sweep_3;

			public int gold_stage_count;

			public int arena_point_guaranteed;

			public int arena_cd_time;

			public int arena_challenge_count;

			public bool arena_skip_battle;

			public int tower_point_bonus;

			public int mine_bonus;

			public int cave_count;

			public bool char_lv_btn;
		}

		/// <summary>
		/// Char_Rarity_Data and Char_Quality_Data carry the same five float fields: hp_grow,
		/// p_atk_grow, p_def_grow, m_atk_grow and m_def_grow. Char_Quality_Data also adds a
		/// string-to-int material map.
		/// </summary>
		public class Char_Rarity_Data
		{
			public int frag_cost;

			public int gold_cost;

			public int quality_limit;

			public float hp_grow;

			public float p_atk_grow;

			public float p_def_grow;

			public float m_atk_grow;

			public float m_def_grow;
		}

		public class Char_Quality_Data
		{
			public int gold_cost;

			public int breath_cost;

			public Dictionary<string, int> material;

			public int lv_limit;

			public float hp_grow;

			public float p_atk_grow;

			public float p_def_grow;

			public float m_atk_grow;

			public float m_def_grow;
		}

		/// <summary>
		/// talent_11 to talent_14 are four separate int columns beside house_exp.
		/// </summary>
		public class Char_Level_Data
		{
			public int talent_11;

			public int talent_12;

			public int talent_13;

			public int talent_14;

			public int house_exp;
		}

		public class Status_Data
		{
			public string status_name;

			public int status_type;

			public string status_effect;

			public string status_icon;

			public string buff_tip;

			public string status_change;

			public string status_effect_ere;

			public int status_count;

			public string gradient_top;

			public string gradient_bot;
		}

		/// <summary>
		/// Five int fields, gold_cost_sk0 to gold_cost_sk4, one per numbered suffix.
		/// </summary>
		public class Skill_Level_Data
		{
			public int gold_cost_sk0;

			public int gold_cost_sk1;

			public int gold_cost_sk2;

			public int gold_cost_sk3;

			public int gold_cost_sk4;
		}

		/// <summary>
		/// Equip_Rarity_Data, Equip_Quality_Data and Equip_Data each carry the same eight float
		/// fields: p_atk_grow, m_atk_grow, hp_grow, p_def_grow, m_def_grow, p_atk_rate_grow,
		/// m_atk_rate_grow and hp_rate_grow.
		/// </summary>
		public class Equip_Rarity_Data
		{
			public int stone_cost;

			public int w_material_cost;

			public int ts_material_cost;

			public int quartz_cost;

			public float cmn_coef;

			public float token_coef;

			public float seal_coef;

			public float p_atk_grow;

			public float m_atk_grow;

			public float hp_grow;

			public float p_def_grow;

			public float m_def_grow;

			public float p_atk_rate_grow;

			public float m_atk_rate_grow;

			public float hp_rate_grow;
		}

		public class Equip_Quality_Data
		{
			public int max_lv;

			public int gold_consumpt;

			public int honor_gold;

			public int honor_silver;

			/// <summary>
			/// materials maps a string key to an int, read through the indexer or TryGetValue.
			/// </summary>
			public Dictionary<string, int> materials;

			public float p_atk_grow;

			public float m_atk_grow;

			public float hp_grow;

			public float p_def_grow;

			public float m_def_grow;

			public float p_atk_rate_grow;

			public float m_atk_rate_grow;

			public float hp_rate_grow;
		}

		public class Equip_Level_Data
		{
			public int gold_cost;

			public int medal_exp;

			public int seal_exp;
		}

		public class Equip_Data
		{
			public string name;

			public string icon_resource;

			public int equip_type;

			public int value_type;

			public float default_value;

			public string rarity_material;

			public float p_atk_grow;

			public float m_atk_grow;

			public float hp_grow;

			public float p_def_grow;

			public float m_def_grow;

			public float p_atk_rate_grow;

			public float m_atk_rate_grow;

			public float hp_rate_grow;
		}

		/// <summary>
		/// hp, p_atk, m_atk, p_def and m_def are ints here, unlike the float fields of the same
		/// names in Master_Data_Char.Character_Data. Every rate field is a float.
		/// </summary>
		public class Guardian_Lv_Data
		{
			public int cost_gold;

			public int material_1;

			public int material_2;

			public int material_3;

			public int hp;

			public int p_atk;

			public int m_atk;

			public int p_def;

			public int m_def;

			public float crit_rate;

			public float crit_resist_rate;

			public float hit_rate;

			public float dodge_rate;

			public float heal_rate;

			public float healed_rate;

			public float p_dmg_reduction_rate;

			public float m_dmg_reduction_rate;

			public float all_dmg_reduction_rate;

			public float crit_dmg_rate;

			public float crit_dmg_reduction_rate;

			public float shield_rate;

			public float penetration;

			public float cd_reduction_rate;

			public float energy_regen_rate;

			public float reflect_dmg_reduction_rate;

			public float hp_rate;

			public float max_hp_regen_rate;

			public float p_atk_rate;

			public float m_atk_rate;

			public float p_def_rate;

			public float m_def_rate;

			public float pm_atk_rate;

			public float pm_def_rate;

			public float pm_atk;

			public float pm_def;

			public float all_dmg_rate;

			public float p_dmg_rate;

			public float m_dmg_rate;
		}

		/// <summary>
		/// value_type is one int code for the whole record, and value_addition maps strings to
		/// floats.
		/// </summary>
		public class Soul_Weapon_Data
		{
			public int value_type;

			public Dictionary<string, float> value_addition;
		}

		public class Soul_Number_Data
		{
			public int user_lv;

			public int paid_quartz;
		}

		public class Attributes_Data
		{
			public int target_attribute;

			public int bonus_value;
		}

		public class Skill_Power_Table_Data
		{
			public int power;

			public int skill_power;
		}

		/// <summary>
		/// role_type pairs with role_value1 and role_value2, and condition_type with
		/// condition_value; role_info and condition_info are separate strings.
		/// </summary>
		public class Cave_Data
		{
			public string stage_id;

			public string reward_id;

			public string special_reward_id;

			public int role_type;

			public int role_value1;

			public int role_value2;

			public int condition_type;

			public int condition_value;

			public string role_info;

			public string condition_info;
		}

		public class Cave_Buff_Data
		{
			public string buff_name;

			public string buff_info;

			public string status_icon;
		}

		public class Money_Charge_Data
		{
			public int cost_dia;

			public int money;
		}

		/// <summary>
		/// place_img appears both on the record and on each Difficulty_Type, and the two are stored
		/// independently.
		/// </summary>
		public class Explore_Data
		{
			public string name;

			public string blessing_name;

			public string blessing_img;

			public int act_lv;

			public int act_quartz_cost;

			public string place_img;

			public Dictionary<string, Master_Data_Seldom.Explore_Data.Difficulty_Type> difficulty_type;

			public class Difficulty_Type
			{
				public int power_limit;

				public string place_img;

				public string reward_id;
			}
		}

		public class Explore_Level_Data
		{
			public int item_cost;

			public int quartz_cost;

			public int addition_value;
		}

		public class Practice_Star_Data
		{
			public int practice_stars;

			public int value_type;

			public float value_addition;
		}

		/// <summary>
		/// power is a float here, while value_power is an int and Skill_Power_Table_Data stores its
		/// power as an int.
		/// </summary>
		public class Power_Table_Data
		{
			public int value_type;

			public int value_power;

			public float power;
		}
	}
}
