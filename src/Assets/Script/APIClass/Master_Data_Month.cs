/*
 * Holds story, area, box, enemy group, creature and furniture tables. All but area_data are
 * string-keyed dictionaries. area_data is one Area_Data object that itself holds two dictionaries.
 * There is no behaviour, so every field is null, zero or false until assigned from outside.
 */
using System.Collections.Generic;

namespace APIClass
{
	public class Master_Data_Month
	{
		public Dictionary<string, Master_Data_Month.Story_Script_Data> story_script_data;

		public Dictionary<string, Master_Data_Month.Story_Data> story_data;

		/// <summary>
		/// Not a dictionary: one object whose area_of_stage maps strings to strings and whose area
		/// maps strings to Area records.
		/// </summary>
		public Master_Data_Month.Area_Data area_data;

		public Dictionary<string, Master_Data_Month.Area_Box_Data> area_box_data;

		public Dictionary<string, Master_Data_Month.Star_Box_Data> star_box_data;

		public Dictionary<string, Master_Data_Month.Enemy_Group_Data> enemy_group_data;

		public Dictionary<string, Master_Data_Month.M_Creature_Data> m_creature_data;

		public Dictionary<string, Master_Data_Month.Furniture_Data> furniture_data;

		public class M_Creature_Data
		{
			public string name;

			public string name_pic;

			public int rarity;

			public string story;

			public string unlock_item;

			/// <summary>
			/// addition_ability is a jagged int array, so each inner array may differ in length.
			/// </summary>
			public int[][] addition_ability;

			public Dictionary<string, Master_Data_Month.M_Creature_Data.Fate> fate;

			public class Fate
			{
				public string fate_name;

				public int[] fate_addition_ability;
			}
		}

		public class Story_Script_Data
		{
			public int script_type;

			public string bgm;

			public string sound;

			public string story_bg_filename;

			public string text;

			public int text_show_type;

			public string text_bg_filename;

			public int char_enter_type;

			public int char_start_moving;

			public int char_end_moving;

			public string model_id_left;

			public string model_id_right;

			public string model_id_mid;

			public int model_mid_mirroring;

			public int speaker_type;

			public string speaker_name;

			public string particle_name;

			public int mood_spine_type;

			public string touch_target;

			public int touch_indicator_position;

			public int transition;

			public string video_filename;
		}

		public class Story_Data
		{
			/// <summary>
			/// Each Story carries its own story_id besides the key. script is a string array whose
			/// order is the only sequence information held here.
			/// </summary>
			public Dictionary<string, Master_Data_Month.Story_Data.Story> story;

			public class Story
			{
				public string story_id;

				public string type_para_1;

				public string type_para_2;

				public int priority;

				public string[] script;

				public string story_reward;
			}
		}

		public class Area_Data
		{
			public Dictionary<string, string> area_of_stage;

			public Dictionary<string, Master_Data_Month.Area> area;
		}

		public class Area
		{
			public string name;

			public string area_img;

			/// <summary>
			/// area_box and stages are two-level maps, so area_box[a][b] yields an int. The outer
			/// and inner lookups each throw KeyNotFoundException on a missing key.
			/// </summary>
			public Dictionary<string, Dictionary<string, int>> area_box;

			public string[] star_box;

			public Dictionary<string, string[]> conditions;

			public Dictionary<string, Dictionary<string, int>> stages;

			public int group;

			public int chapter;
		}

		public class Area_Box_Data
		{
			public string drop_id;

			public string conditions;
		}

		public class Star_Box_Data
		{
			public string area_id;

			public int sequence;

			public string drop_id;

			public int star_cost;
		}

		public class Enemy_Group_Data
		{
			/// <summary>
			/// enemy_list is an array of entries, each with an id, ints for lv, position, skill_lv
			/// and type, and an adjustment map from string to float.
			/// </summary>
			public Master_Data_Month.Enemy_Group_Data.Enemy_List[] enemy_list;

			public int battle_value;

			public class Enemy_List
			{
				public string id;

				public int lv;

				public int position;

				public int skill_lv;

				public int type;

				public Dictionary<string, float> adjustment;
			}
		}

		public class Furniture_Data
		{
			public string f_name;

			public int f_type;

			/// <summary>
			/// f_reward_bool and furn_open are bools that default to false; the other codes in this
			/// record are ints.
			/// </summary>
			public bool f_reward_bool;

			public int f_quality;

			public string f_icon;

			public string f_image;

			public int f_level;

			public int buy_limit;

			public int f_source_type;

			public int f_source_value;

			public int f_char_1;

			public int f_char_2;

			public int f_char_3;

			public Dictionary<string, string[]> get_way;

			public int f_priority;

			public bool furn_open;
		}
	}
}
