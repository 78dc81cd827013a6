/*
 * Holds a receive_list array of reward entries, each with a type, an id string, a quantity and a
 * level.
 */
namespace APIClass {
	public class House_Get_Player_Resource {
		public class Reward_List {
			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;
		}

		public House_Get_Player_Resource.Reward_List[] receive_list;
	}
}
