/*
 * Nests two string-keyed dictionaries: refresh_type maps to groups, and each group's mission_data
 * maps to a mission_value and status pair.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class Event_Pvp_Mission_List {
		public class Refresh_Type {
			public Dictionary<string, Event_Pvp_Mission_List.Mission_Data> mission_data;
		}

		public class Mission_Data {
			public int mission_value;
			public int status;
		}

		public Dictionary<string, Event_Pvp_Mission_List.Refresh_Type> refresh_type;
	}
}
