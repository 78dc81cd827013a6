/*
 * Holds reward entries with a type, an id string and a quantity. Unlike most reward records here,
 * these have no reward_lv.
 */
namespace APIClass {
	public class Explore_Explore_Receive_Award {
		public class Receive_List {
			public int reward_type;
			public string reward_id;
			public int quantity;
		}

		public Explore_Explore_Receive_Award.Receive_List[] receive_list;
	}
}
