/*
 * Holds a string-keyed dictionary of friend records carrying a nested nickname, level, vip_level,
 * last_login, an is_new flag, and leader-unit level, quality and star values.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class Friend_Recommend_List {
		public class Friend_List_Data {
			public Friend_Recommend_List.Nickname nickname;
			public int level;
			public int vip_level;
			public int last_login;
			public bool is_new;
			public string leader_unit;
			public int leader_unit_lv;
			public int leader_unit_quality_lv;
			public int leader_unit_star_lv;
		}

		public class Nickname {
			public bool is_default;
			public string str;
			public string sn_id;
		}

		public Dictionary<string, Friend_Recommend_List.Friend_List_Data> friend_list_data;
	}
}
