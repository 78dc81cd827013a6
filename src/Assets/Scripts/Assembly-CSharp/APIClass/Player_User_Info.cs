/*
 * Wraps one profile record with a nested nickname, a leader unit string id with its level, quality
 * and star as separate ints, an int unit_list array, total power, team and stage strings, rename
 * cost, arena rank and guild name.
 */
namespace APIClass
{
	public class Player_User_Info {
		public UserInfo_Data userinfo_data  {get; set;}
		public class UserInfo_Data {
			public Nickname nickname  {get; set;}
			public string signature  {get; set;}
			public int level  {get; set;}
			public int exp  {get; set;}
			/// <summary>
			/// A string id here, while Player_Me.User_Data.leader_unit is an int, so comparing or
			/// assigning between them needs a conversion.
			/// </summary>
			public string leader_unit  {get; set;}
			public int leader_unit_lv  {get; set;}
			public int leader_unit_quality_lv  {get; set;}
			public int leader_unit_star_lv  {get; set;}
			public int login_days  {get; set;}
			public int[] unit_list  {get; set;}
			public int unit_total_power  {get; set;}
			public string used_team_id  {get; set;}
			public string main_stage  {get; set;}
			public int rename_cost  {get; set;}
			public int arena_rank  {get; set;}
			public string guild_name  {get; set;}
		}

		public class Nickname {
			public bool is_default  {get; set;}
			public string str  {get; set;}
			public string sn_id  {get; set;}
		}

	}
}
