/*
 * Describes an array of gacha series. Each series carries start and end times, daily limit and
 * free counters, display strings and images, and a gachas array of individual options with cost,
 * style, frequency and state. Each series also carries its own reward_list. The nested Reward_List
 * differs from the top-level APIClass.Reward_List: it uses type, id and lv, and adds sequence.
 */
namespace APIClass {
	public class Gacha_List {
		public class Gacha_List_Data {
			public int start_time;
			public int end_time;
			public int allow_10_draw_cost;
			public int is_bg_fix_at_next_draw;
			public bool could_use_reception_item;
			public string reception_item_id;
			public int reception_amount;
			public int daily_limit_last_count;
			public int daily_limit_count;
			public int daily_free_last_count;
			public int daily_free_count;
			public int sequence;
			public string gacha_series_id;
			public string title;
			public string title_color_1;
			public string title_color_2;
			public int consumption;
			public int price;
			public string promote_text;
			public string cover_img;
			public string inner_bn;
			public string additional_text;
			public Gacha_List.Gacha[] gachas;
			/// <summary>
			/// Qualified as Gacha_List.Reward_List, so it names the nested type rather than the
			/// top-level one.
			/// </summary>
			public Gacha_List.Reward_List[] reward_list;
			public int machine_type;
		}

		public class Gacha {
			public string gacha_id;
			public string text;
			public string promote_text;
			public int cost;
			public int style;
			public int frequency;
			public int state;
		}

		public class Reward_List {
			public int sequence;
			public int type;
			public string id;
			public int quantity;
			public int lv;
		}

		public Gacha_List.Gacha_List_Data[] gacha_list;
	}
}
