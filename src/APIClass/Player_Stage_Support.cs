/*
 * Holds a string-keyed map of support candidates plus current and max support friend points. Each
 * candidate has a nickname, a level, a leader unit string with flat unit_ stats, and three
 * relation flags.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Stage_Support {
		public Dictionary<string, Support_Data> support_data  {get; set;}
		public int support_friend_point  {get; set;}
		public int max_support_friend_point  {get; set;}
		public class Support_Data {
			public Nickname nickname  {get; set;}
			public int lv  {get; set;}
			/// <summary>
			/// The leader unit is a string id, and its level, power, quality and star are stored as
			/// flat unit_ fields next to it rather than in a nested object.
			/// </summary>
			public string leader_unit  {get; set;}
			public int unit_lv  {get; set;}
			public int unit_power  {get; set;}
			public int unit_quality_lv  {get; set;}
			public int unit_star_lv  {get; set;}
			public bool is_today_used  {get; set;}
			public bool is_friend  {get; set;}
			public bool is_friend_applied  {get; set;}
		}

		public class Nickname {
			public bool is_default  {get; set;}
			public string str  {get; set;}
			public string sn_id  {get; set;}
		}

	}
}
