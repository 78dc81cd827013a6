/*
 * Returns two things together: a receive_list array of reward entries, and a string-keyed
 * mission_data dictionary. Each mission_data entry carries condition, mission_value and status
 * integers.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class Event_Unit_Mission_Receive {
		public class Reward_List_Data {
			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;
		}

		public class Event_Mission_Data {
			public int condition;
			public int mission_value;
			public int status;
		}

		public Event_Unit_Mission_Receive.Reward_List_Data[] receive_list;
		public Dictionary<string, Event_Unit_Mission_Receive.Event_Mission_Data> mission_data;
	}
}
