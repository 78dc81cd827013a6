/*
 * Holds an array of award entries, each pairing a server_number string with a nested nickname
 * record.
 */
namespace APIClass {
	public class Event_List_Of_Awards {
		public class Awards_List {
			public class Nickname {
				public bool is_default;
				public string str;
				public string sn_id;
			}

			public string server_number;
			public Event_List_Of_Awards.Awards_List.Nickname nickname;
		}

		public Event_List_Of_Awards.Awards_List[] awards_list;

		/// <summary>
		/// Starts awards_list as an empty array, so a fresh instance can be looped over without a
		/// null check.
		/// </summary>
		public Event_List_Of_Awards() {
			this.awards_list = new Event_List_Of_Awards.Awards_List[0];
		}
	}
}
