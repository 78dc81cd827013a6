/*
 * Holds an array of ranking rows, each with a rank, a unit_id string and a score.
 */
namespace APIClass {
	public class Event_Pvp_Unit_Ranking {
		public class Rank_List_Data {
			public int rank;
			public string unit_id;
			public int score;
		}

		public Event_Pvp_Unit_Ranking.Rank_List_Data[] rank_list_data;
	}
}
