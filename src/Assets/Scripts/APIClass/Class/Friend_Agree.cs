/*
 * Holds a string-keyed dictionary of friend records, each with a nested nickname, level and login
 * values, leader-unit details and two daily ap flags. The top level adds daily gift and receive
 * limits and counts, plus friend_max_count and friend_count.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class Friend_Agree {
		public class Friend_List_Data {
			public Friend_Agree.Nickname nickname;
			public int level;
			public int vip_level;
			public int last_login;
			public bool is_can_ap_gift_today;
			public bool is_can_ap_receive_today;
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

		public Dictionary<string, Friend_Agree.Friend_List_Data> friend_list_data;
		public bool is_gift_max_today;
		public bool is_receive_max_today;
		public int gift_last_count_today;
		public int receive_last_count_today;
		public int friend_max_count;
		public int friend_count;
	}
}
