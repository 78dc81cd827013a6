/*
 * Holds exp and level-up data, reward entries, and house_data, a string-keyed dictionary of whole
 * House records with their furniture and units.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class House_Get_All_Resource {
		public class Reward_List {
			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;
		}

		public int gain_exp;
		public bool level_up;
		public int house_level;
		public int house_exp;
		public House_Get_All_Resource.Reward_List[] receive_list;
		public Dictionary<string, House> house_data;
	}
}
