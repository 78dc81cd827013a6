/*
 * Holds a single pvp_data record with score, rank, win and loss counts and winning_streak. It also
 * holds the fight_times counters with their timestamps, maximum and restore seconds, and the
 * start, end and close times.
 */
namespace APIClass {
	public class Event_Pvp_Info {
		public class Pvp_Data {
			public int score;
			public int rank;
			public int win_count;
			public int lose_count;
			public int winning_streak;
			public int fight_times;
			public int fight_times_surplus_timestamp;
			public int fight_times_full_timestamp;
			public int fight_times_max;
			public int fight_times_restore_seconds;
			public string group_id;
			public int start_time;
			public int end_time;
			public int close_time;
			public string stage_id;
		}

		public Event_Pvp_Info.Pvp_Data pvp_data;
	}
}
