/*
 * Holds a battle outcome: two reward arrays, the target player's nickname, power and leader unit,
 * and two int ranks.
 */
namespace APIClass
{
	public class Player_Ranking_Realtime_Challengeresult {
		public Reward_List[] reward_list  {get; set;}
		public Reward_Drop_List[] reward_drop_list  {get; set;}
		public Target_Player_Data target_player_data  {get; set;}
		public int target_rank  {get; set;}
		public int arena_rank  {get; set;}
		public class Target_Player_Data {
			public Nickname nickname  {get; set;}
			public int team_power  {get; set;}
			public Leader_Unit leader_unit  {get; set;}
			/// <summary>
			/// Nested inside Target_Player_Data, so this Leader_Unit and the Nickname below differ
			/// from the same-named types in other ranking classes.
			/// </summary>
			public class Leader_Unit {
				public int lv  {get; set;}
				public int quality_lv  {get; set;}
				public int star_lv  {get; set;}
				public string unit_id  {get; set;}
			}

			public class Nickname {
				public bool is_default  {get; set;}
				public string str  {get; set;}
				public string sn_id  {get; set;}
			}

		}

		/// <summary>
		/// reward_list and reward_drop_list use two identically shaped but separate types, so
		/// entries cannot be moved between the arrays without copying.
		/// </summary>
		public class Reward_List {
			public int reward_type  {get; set;}
			public string reward_id  {get; set;}
			public int quantity  {get; set;}
			public int reward_lv  {get; set;}
		}

		public class Reward_Drop_List {
			public int reward_type  {get; set;}
			public string reward_id  {get; set;}
			public int quantity  {get; set;}
			public int reward_lv  {get; set;}
		}

	}
}
