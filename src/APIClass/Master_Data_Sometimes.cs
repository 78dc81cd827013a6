/*
 * Holds a set of game configuration tables. The outer class has one property per table: most are
 * string-keyed dictionaries whose values are nested record classes, and two are single objects
 * (event_data and game_settings_table_data). The nested classes only have settable properties and
 * no behaviour, so each table is filled by assigning these properties and read back by key.
 * Nothing here initialises anything, so every dictionary and object starts as null and every
 * number or flag starts at zero or false.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Master_Data_Sometimes {
		/// <summary>
		/// Each key maps to one reward bundle, and a bundle's reward_list is an array, so one key
		/// can stand for several reward entries.
		/// </summary>
		public Dictionary<string, Cmn_Reward_Data> cmn_reward_data  {get; set;}
		/// <summary>
		/// Values use the Mission_Data nested in this class. It is a different type from the
		/// Mission_Data classes nested in Mission_List and Player_Arena_Mission_List, so values
		/// cannot be assigned from one to the other.
		/// </summary>
		public Dictionary<string, Mission_Data> mission_data  {get; set;}
		/// <summary>
		/// Each value holds a second dictionary, day, so reaching one Day takes two string lookups:
		/// first the key here, then the day key.
		/// </summary>
		public Dictionary<string, Daily_Reward_Data> daily_reward_data  {get; set;}
		public Dictionary<string, Guardian_Data> guardian_data  {get; set;}
		public Dictionary<string, Stage_Type_Data> stage_type_data  {get; set;}
		/// <summary>
		/// Unlike the tables around it, this is one object rather than a dictionary; the keyed
		/// entries sit inside it, in its illustration property.
		/// </summary>
		public Event_Data event_data  {get; set;}
		/// <summary>
		/// A single object made only of int fields; if it is never assigned it stays null, so any
		/// field read needs a null check first.
		/// </summary>
		public Game_Settings_Table_Data game_settings_table_data  {get; set;}
		public Dictionary<string, User_Level_Data> user_level_data  {get; set;}
		public Dictionary<string, UI_Activate_Data> ui_activate_data  {get; set;}
		public Dictionary<string, Guild_Castle_Data> guild_castle_data  {get; set;}
		/// <summary>
		/// For each of four war_ families (main, sub, door and tower) it holds an image string and
		/// an x/y int pair. Sub, door and tower each add a separate _e string, which main does not
		/// have.
		/// </summary>
		public class Guild_Castle_Data {
			public string intran_pic  {get; set;}
			public string ntran_badge  {get; set;}
			public string intran_nameword  {get; set;}
			public string war_main  {get; set;}
			public int war_main_x  {get; set;}
			public int war_main_y  {get; set;}
			public string war_sub  {get; set;}
			public int war_sub_x  {get; set;}
			public int war_sub_y  {get; set;}
			public string war_sub_e  {get; set;}
			public string war_door  {get; set;}
			public int war_door_x  {get; set;}
			public int war_door_y  {get; set;}
			public string war_door_e  {get; set;}
			public string war_tower  {get; set;}
			public int war_tower_x  {get; set;}
			public int war_tower_y  {get; set;}
			public string war_tower_e  {get; set;}
			public int offence  {get; set;}
			public int defence  {get; set;}
		}

		public class Cmn_Reward_Data {
			/// <summary>
			/// No constructor creates this array, so it is null until assigned, and a loop over it
			/// must check for null first.
			/// </summary>
			public Reward_List_Data[] reward_list  {get; set;}
			/// <summary>
			/// Each entry combines an int type code with an item_id string, a count and a lv.
			/// </summary>
			public class Reward_List_Data {
				public int type  {get; set;}
				public string item_id  {get; set;}
				public int count  {get; set;}
				public int lv  {get; set;}
			}

		}

		public class Mission_Data {
			public string name  {get; set;}
			public int refresh_type  {get; set;}
			public int order  {get; set;}
			public bool show_volume  {get; set;}
			public int threshold  {get; set;}
			public string link_to  {get; set;}
			public string reward_id  {get; set;}
		}

		public class Daily_Reward_Data {
			public Dictionary<string, Day> day  {get; set;}
			public class Day {
				public string reward_id  {get; set;}
				public int vip_lv  {get; set;}
				public int vip_add  {get; set;}
				public bool show_reward_effect  {get; set;}
				public string model_id  {get; set;}
				public string char_text  {get; set;}
			}

		}

		/// <summary>
		/// The text and audio fields come in matching name pairs: login_word with login_voice,
		/// touch_word_1 to 3 with touch_voice_1 to 3, and idle_word with idle_voice. prop_1 to
		/// prop_4 are four separate ints, not an array.
		/// </summary>
		public class Guardian_Data {
			public string char_id  {get; set;}
			public string guardian_skill_id  {get; set;}
			public int prop_1  {get; set;}
			public int prop_2  {get; set;}
			public int prop_3  {get; set;}
			public int prop_4  {get; set;}
			public string guardian_voice  {get; set;}
			public string lock_item  {get; set;}
			public string login_word  {get; set;}
			public string touch_word_1  {get; set;}
			public string touch_word_2  {get; set;}
			public string touch_word_3  {get; set;}
			public string idle_word  {get; set;}
			public int guardian_lock  {get; set;}
			public string login_voice  {get; set;}
			public string touch_voice_1  {get; set;}
			public string touch_voice_2  {get; set;}
			public string touch_voice_3  {get; set;}
			public string idle_voice  {get; set;}
		}

		/// <summary>
		/// Nine independent flags with no combined state; any flag never set reads as false.
		/// </summary>
		public class Stage_Type_Data {
			public bool helper  {get; set;}
			public bool time_prompt  {get; set;}
			public bool gold_loot  {get; set;}
			public bool item_loot  {get; set;}
			public bool lock_auto  {get; set;}
			public bool lock_guardian  {get; set;}
			public bool skip_prompt  {get; set;}
			public bool accelerator  {get; set;}
			public bool star_ui  {get; set;}
		}

		public class Event_Data {
			/// <summary>
			/// Keyed by string. Each Illustration stores its two pattern and background colour
			/// pairs as plain strings.
			/// </summary>
			public Dictionary<string, Illustration> illustration  {get; set;}
			public class Illustration {
				public string cmn_reward_id  {get; set;}
				public string PatternColor1  {get; set;}
				public string BackgroundColor1  {get; set;}
				public string PatternColor2  {get; set;}
				public string BackgroundColor2  {get; set;}
				/// <summary>
				/// unit_array and string_array are each null until assigned, and nothing ties their
				/// lengths to each other.
				/// </summary>
				public int[] unit_array  {get; set;}
				public string[] string_array  {get; set;}
			}

		}

		/// <summary>
		/// Every member is an int, so no limit or cost here can be fractional. bonus_map_type_min
		/// and bonus_map_type_max are the only min/max pair.
		/// </summary>
		public class Game_Settings_Table_Data {
			public int gold_coin_max  {get; set;}
			public int honorgold_coin_max  {get; set;}
			public int honorsilver_coin_max  {get; set;}
			public int family_coin_max  {get; set;}
			public int equipfrag_coin_max  {get; set;}
			public int quartz_coin_max  {get; set;}
			public int friend_coin_max  {get; set;}
			public int item_amount_max  {get; set;}
			public int user_level_max  {get; set;}
			public int char_level_max  {get; set;}
			public int char_quality_max  {get; set;}
			public int char_rarity_max  {get; set;}
			public int equip_level_max  {get; set;}
			public int equip_quality_max  {get; set;}
			public int equip_rarity_max  {get; set;}
			public int vip_level_max  {get; set;}
			public int practice_level_max  {get; set;}
			public int guardian_level_max  {get; set;}
			public int role_level_max  {get; set;}
			public int ranking_max  {get; set;}
			public int tower_floor_max  {get; set;}
			public int cave_floor_max  {get; set;}
			public int corps_people_max  {get; set;}
			public int shop_refresh_cost  {get; set;}
			public int pk_times_max  {get; set;}
			public int pk_team_number  {get; set;}
			public int corps_level_create_init  {get; set;}
			public int corps_create_cost  {get; set;}
			public int corps_name_change_cost  {get; set;}
			public int corps_set_level_max  {get; set;}
			public int cave_restart_max  {get; set;}
			public int cave_stage_fight_max  {get; set;}
			public int cave_comestage_fight_max  {get; set;}
			public int cave_comestage_fight_time  {get; set;}
			public int cave_restart_cost  {get; set;}
			public int challenge_count  {get; set;}
			public int soul_weapon_lv_max  {get; set;}
			public int soul_weapon_coin_cost  {get; set;}
			public int soul_elc_coin_cost  {get; set;}
			public int soul_elc_lv_max  {get; set;}
			public int char_lv_btn  {get; set;}
			public int bonus_map_type_min  {get; set;}
			public int bonus_map_type_max  {get; set;}
		}

		public class User_Level_Data {
			public int exp  {get; set;}
			public int ap_max  {get; set;}
			public int ap_gift  {get; set;}
			/// <summary>
			/// Uses Features_List, which is declared next to this class rather than inside it, so
			/// other code reaches it as Master_Data_Sometimes.Features_List.
			/// </summary>
			public Features_List[] features_list  {get; set;}
			public string reward_item_id  {get; set;}
			/// <summary>
			/// This and Features_List.icon_scale are the only float members in this file's records;
			/// every other number is an int.
			/// </summary>
			public float reward_icon_scale  {get; set;}
			public string reward_name  {get; set;}
			public string reward_description  {get; set;}
		}

		public class Features_List {
			public string icon  {get; set;}
			public float icon_scale  {get; set;}
			public string name  {get; set;}
			public string description  {get; set;}
		}

		public class UI_Activate_Data {
			public string text  {get; set;}
			public int type  {get; set;}
			public int act_lv  {get; set;}
		}

	}
}
