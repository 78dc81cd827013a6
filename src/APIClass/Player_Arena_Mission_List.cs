/*
 * Has arena int counters (arena_rank, arena_max_rank, remaining and bought counts) next to mission
 * progress under two string keys. It has the same shape as Mission_List, but its nested types are
 * its own.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Arena_Mission_List {
		public Dictionary<string, Refresh_Type> refresh_type  {get; set;}
		public int arena_rank  {get; set;}
		public int arena_max_rank  {get; set;}
		public int arena_remaining_count  {get; set;}
		public int buy_arena_count  {get; set;}
		public class Refresh_Type {
			public Dictionary<string, Mission_Data> mission_data  {get; set;}
			public class Mission_Data {
				public int mission_value  {get; set;}
				public int status  {get; set;}
			}

		}

	}
}
