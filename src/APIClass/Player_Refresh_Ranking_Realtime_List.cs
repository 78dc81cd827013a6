/*
 * Has exactly the same members as Player_Ranking_Realtime_List: a string-keyed arena map plus five
 * int counters. All its nested types are separate classes, though, so values from one cannot be
 * assigned to the other without copying.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Refresh_Ranking_Realtime_List {
		public Dictionary<string, Arena_List_Data> arena_list_data  {get; set;}
		public int arena_close_time  {get; set;}
		public int arena_rank  {get; set;}
		public int arena_max_rank  {get; set;}
		public int arena_remaining_count  {get; set;}
		public int buy_arena_count  {get; set;}
		public class Arena_List_Data {
			public Nickname nickname  {get; set;}
			public int team_power  {get; set;}
			public Leader_Unit leader_unit  {get; set;}
			/// <summary>
			/// rank is a string here too, so text order applies: "10" comes before "9".
			/// </summary>
			public string rank  {get; set;}
			public int level  {get; set;}
		}

		public class Leader_Unit {
			public string unit_id  {get; set;}
			public int lv  {get; set;}
			public int quality_lv  {get; set;}
			public int star_lv  {get; set;}
		}

		public class Nickname {
			public bool is_default  {get; set;}
			public string str  {get; set;}
			public string sn_id  {get; set;}
		}

	}
}
