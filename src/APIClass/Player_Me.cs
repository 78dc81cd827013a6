/*
 * Wraps one user record with a nested nickname and flat int fields for currencies, action points,
 * skill points, VIP progress and friend points, plus string signature, server_time and guild_name.
 * Every field is a settable property with no defaults of its own, so numbers read zero and strings
 * and the nickname read null until assigned.
 */
namespace APIClass
{
	public class Player_Me {
		public User_Data user_data  {get; set;}
		public class User_Data {
			public Nickname nickname  {get; set;}
			public int nickname_free  {get; set;}
			public string signature  {get; set;}
			/// <summary>
			/// leader_unit is an int here, while Player_User_Info and Player_Stage_Support store
			/// leader_unit as a string.
			/// </summary>
			public int leader_unit  {get; set;}
			public int level  {get; set;}
			public int exp  {get; set;}
			public int next_exp  {get; set;}
			public int gold  {get; set;}
			public int honor_gold  {get; set;}
			public int honor_silver  {get; set;}
			public int ordeal_gold  {get; set;}
			public int guild_gold  {get; set;}
			public int equip_frag_gold  {get; set;}
			public int ap  {get; set;}
			public int ap_max  {get; set;}
			public int ap_countdown  {get; set;}
			public int ap_full_timestamp  {get; set;}
			public int ap_surplus_timestamp  {get; set;}
			public int ap_restore_sec  {get; set;}
			public int skill_point  {get; set;}
			public int skill_point_countdown  {get; set;}
			public int vip_level  {get; set;}
			public int vip_exp  {get; set;}
			public int purchase_jewel  {get; set;}
			public bool first_deposit_gift_status  {get; set;}
			/// <summary>
			/// server_time is a string, unlike the int timestamp fields around it.
			/// </summary>
			public string server_time  {get; set;}
			public int friend_point  {get; set;}
			public string guild_name  {get; set;}
		}

		public class Nickname {
			public bool is_default  {get; set;}
			public string str  {get; set;}
			public string sn_id  {get; set;}
		}

	}
}
