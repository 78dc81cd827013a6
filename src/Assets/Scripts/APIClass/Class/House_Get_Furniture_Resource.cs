/*
 * Holds exp and level-up data, the remaining reward_times with its surplus timestamp, and reward
 * entries of type, id string, quantity and level.
 */
namespace APIClass {
	public class House_Get_Furniture_Resource {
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
		public int reward_times;
		public int reward_times_surplus_timestamp;
		public House_Get_Furniture_Resource.Reward_List[] receive_list;
	}
}
