/*
 * Holds an array of realtime ranking entries, each with uid, rank, battle result and time, a
 * nickname, team power and a leader unit id. The constructor makes the array empty so it can be
 * looped over before it is assigned.
 */
namespace APIClass
{
	public class Player_Ranking_Realtime_Dojo {
		public Player_Ranking_Realtime_Dojo(){
			// Starting empty means Length is 0 and a foreach runs zero times, instead of failing
			// on null.
			dojo_list_data = new Dojo_List_Data[0];
		}
		public Dojo_List_Data[] dojo_list_data  {get; set;}
		public class Dojo_List_Data {
			public string uid  {get; set;}
			public int rank  {get; set;}
			public int battle_result  {get; set;}
			public int battle_at  {get; set;}
			public Nickname nickname  {get; set;}
			public int team_power  {get; set;}
			public Leader_Unit leader_unit  {get; set;}
		}

		public class Nickname {
			public bool is_default  {get; set;}
			public string str  {get; set;}
			public string sn_id  {get; set;}
		}

		public class Leader_Unit {
			public string unit_id  {get; set;}
		}

	}
}
