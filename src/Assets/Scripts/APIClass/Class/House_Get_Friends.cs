/*
 * Maps string keys to friend records with a nested nickname, level, leader-unit values, a
 * pressed_like_count and an is_liked_today flag. NickName is nested here and is its own type.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class House_Get_Friends {
		public class Friend_Data {
			public House_Get_Friends.NickName nickname;
			public int level;
			public string leader_unit;
			public int leader_unit_lv;
			public int leader_unit_quality_lv;
			public int leader_unit_star_lv;
			public int pressed_like_count;
			public bool is_liked_today;
		}

		public class NickName {
			public bool is_default;
			public string str;
			public string sn_id;
		}

		public Dictionary<string, House_Get_Friends.Friend_Data> friends;
	}
}
