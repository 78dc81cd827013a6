/*
 * Defines the furniture, unit and reward-times record shapes used by the other house classes, and
 * itself holds string-keyed dictionaries of furniture and units. Furniture carries x and y,
 * direction, item and parent ids, and reward counters.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class House {
		public class Furniture {
			public int x;
			public int y;
			public int direction;
			public string item_id;
			public string parent_id;
			public int reward_times;
			public int reward_times_surplus_timestamp;
		}

		public class Unit {
			public bool is_interactive;
			public int reward_times;
			public int reward_times_surplus_timestamp;
		}

		public class Reward_Times_Info {
			public int reward_times;
			public int reward_times_full_timestamp;
			public int reward_times_surplus_timestamp;
		}

		public Dictionary<string, House.Furniture> items;
		public Dictionary<string, House.Unit> units;
	}
}
