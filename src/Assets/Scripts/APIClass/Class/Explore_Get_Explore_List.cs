/*
 * Maps string keys to exploration records and also keeps a top-level unit_id_list. Both string
 * arrays start empty through the constructors, while the explore_data dictionary starts null.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class Explore_Get_Explore_List {
		public class Explore_Data {
			public int map_unlock;
			public int map_lv;
			public int difficulty_type;
			public int end_at;
			public string[] unit_id_list;

			public Explore_Data() {
				this.unit_id_list = new string[0];
			}
		}

		public Dictionary<string, Explore_Get_Explore_List.Explore_Data> explore_data;
		public string[] unit_id_list;

		public Explore_Get_Explore_List() {
			this.unit_id_list = new string[0];
		}
	}
}
