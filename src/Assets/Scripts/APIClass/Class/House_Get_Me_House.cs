/*
 * Holds the house's level, exp, happy and point totals, like count, now_time and max_bed, and its
 * interaction data. It also holds restore times and maximums for unit and item rewards, and a
 * string-keyed dictionary of House records.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class House_Get_Me_House {
		public int level;
		public int exp;
		public int happy;
		public int stone_point;
		public int wood_point;
		public int pressed_like_count;
		public int now_time;
		public int max_bed;
		public string[] interacted_units;
		public int total_interactive_times;
		public int unit_reward_times_restore_time;
		public int unit_reward_times_max;
		public int item_reward_times_restore_time;
		public int item_reward_times_max;
		public Dictionary<string, House> house_data;
	}
}
