/*
 * Holds a receive_list array of reward entries, each with a type, an id string, a quantity and a
 * level.
 */
namespace APIClass {
	public class Event_Single_Cost_Receive {
		public class Receive_List {
			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;
		}

		public Event_Single_Cost_Receive.Receive_List[] receive_list;
	}
}
