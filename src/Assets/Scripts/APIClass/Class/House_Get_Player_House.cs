/*
 * Holds can_like and can_receive flags, a like count, level and happy, and house_data mapping
 * string keys to Friend_House records.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class House_Get_Player_House {
		public bool can_like;
		public bool can_receive;
		public int pressed_like_count;
		public Dictionary<string, Friend_House> house_data;
		public int level;
		public int happy;
	}
}
