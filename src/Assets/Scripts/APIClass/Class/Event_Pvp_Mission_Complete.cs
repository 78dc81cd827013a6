/*
 * Holds a receive_list array of reward entries, each with a type, an id string, a quantity and a
 * level.
 */
namespace APIClass {
	public class Event_Pvp_Mission_Complete {
		public class Reward_List {
			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;
		}

		public Event_Pvp_Mission_Complete.Reward_List[] receive_list;
	}
}
