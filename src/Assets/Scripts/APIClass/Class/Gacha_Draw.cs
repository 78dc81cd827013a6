/*
 * Holds the drawn entries, whose amount field is named reward_qty rather than quantity, plus
 * is_wards and is_get_unit flags.
 */
namespace APIClass {
	public class Gacha_Draw {
		public class Draw_List {
			public int reward_type;
			public string reward_id;
			public int reward_qty;
			public int reward_lv;
		}

		public Gacha_Draw.Draw_List[] draw_list;
		public bool is_wards;
		public bool is_get_unit;
	}
}
