/*
 * Holds one pvp_data record with a score, win and loss counts and a winning_streak.
 */
namespace APIClass {
	public class Event_Pvp_Fight_End {
		public class Pvp_Data {
			public int score;
			public int win_count;
			public int lose_coount;
			public int winning_streak;
		}

		public Event_Pvp_Fight_End.Pvp_Data pvp_data;
	}
}
