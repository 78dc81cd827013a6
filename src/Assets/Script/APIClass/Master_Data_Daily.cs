/*
 * Holds four string-keyed tables: giftbox rewards, stages, stage drops and items, each mapping to
 * a nested record class. The types have no behaviour, and their fields stay null or zero until
 * filled from outside. Records refer to one another only through plain strings and string arrays,
 * which nothing here validates.
 */
using System.Collections.Generic;

namespace APIClass
{
	public class Master_Data_Daily
	{
		public Dictionary<string, Master_Data_Daily.Reward_Data> giftbox_reward_data;

		public Dictionary<string, Master_Data_Daily.Stage_Data> stage_data;

		public Dictionary<string, Master_Data_Daily.Stage_Drop_Data> stage_drop_data;

		public Dictionary<string, Master_Data_Daily.Item_Data> item_data;

		/// <summary>
		/// reward_list is an array of entries with type, item_id, count and lv, while pickup is one
		/// int for the whole record.
		/// </summary>
		public class Reward_Data
		{
			public Master_Data_Daily.Reward_Data.Reward_List_Data[] reward_list;

			public int pickup;

			public class Reward_List_Data
			{
				public int type;

				public string item_id;

				public int count;

				public int lv;
			}
		}

		public class Stage_Data
		{
			public int type;

			public string name;

			public int boss_fram;

			public string boss_tag_img;

			public int sequence;

			public string sub_title;

			public string whisper;

			public string drama_info;

			public string stage_info;

			public string stage_model;

			/// <summary>
			/// This nested object is null when absent, so reading conditions.user_lv or
			/// conditions.stage_clear needs a null check first, or it throws
			/// NullReferenceException.
			/// </summary>
			public Master_Data_Daily.Stage_Data.Conditions conditions;

			public int time_limit;

			public int waves;

			/// <summary>
			/// ene_group, primary_item and next_stage are string arrays with no fixed length; waves
			/// is a separate int.
			/// </summary>
			public string[] ene_group;

			public int ap_cost;

			public int gold;

			public int exp;

			public string[] primary_item;

			public Master_Data_Daily.SSS_Reward sss_reward;

			public string drama_start;

			public string drama_boss;

			public string drama_win;

			public string drama_fail;

			public string boss_info;

			public string[] next_stage;

			public string stage_buff;

			public int team_exp;

			public string boss_img;

			public int stage_model_amount;

			public string battle_bg_1;

			public string battle_bg_2;

			public string battle_bg_3;

			public class Conditions
			{
				public string[] stage_clear;

				public int user_lv;
			}
		}

		/// <summary>
		/// Drop_List and SSS_Reward share the shape type, id and count, but Drop_List names its id
		/// field item_id while SSS_Reward names it id.
		/// </summary>
		public class Drop_List
		{
			public int type;

			public string item_id;

			public int count;
		}

		public class SSS_Reward
		{
			public int type;

			public string id;

			public int count;
		}

		public class Stage_Drop_Data
		{
			/// <summary>
			/// stage_id is stored besides the dictionary key, and the type does not require them to
			/// be equal.
			/// </summary>
			public string stage_id;

			public Master_Data_Daily.Drop_List[] drop_list;

			public int pickup;
		}

		public class Item_Data
		{
			public string name;

			public int type;

			public int quality;

			public string icon_resource;

			public string plus_img;

			public string function_resource;

			public int abandon;

			public int sale_price;

			public int exp;

			/// <summary>
			/// get_way and stages each map a string key to a string array.
			/// </summary>
			public Dictionary<string, string[]> get_way;

			public string description_1;

			public string description_2;

			/// <summary>
			/// The six buy_ fields are separate int prices; an unset one reads as zero.
			/// </summary>
			public int buy_gold;

			public int buy_quartz;

			public int buy_honor_gold;

			public int buy_honor_silver;

			public int buy_guild_gold;

			public int buy_equip_frag_gold;

			public int commom_type;

			public int common_value;

			public int priority;

			public int frag_ex_rate;

			public Dictionary<string, string[]> stages;
		}
	}
}
