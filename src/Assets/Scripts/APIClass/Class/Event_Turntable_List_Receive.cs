/*
 * Holds a receive_list array of Receive_List_Data entries, each with a reward type, an id string,
 * a quantity and a level.
 */
namespace APIClass {
	public class Event_Turntable_List_Receive {
		public class Receive_List_Data {
			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;
		}

		public Event_Turntable_List_Receive.Receive_List_Data[] receive_list;
	}
}
