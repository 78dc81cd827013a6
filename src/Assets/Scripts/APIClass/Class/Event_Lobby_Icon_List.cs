/*
 * Maps string keys to icon display records, and separately maps string keys to bool flags in
 * popup_list. Neither dictionary is created here, so both start null.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class Event_Lobby_Icon_List {
		public class Icon_Data {
			public bool is_active;
			public bool is_spot_on;
			public string icon_image;
			public string icon_text;
			public int end_at;
		}

		public Dictionary<string, Event_Lobby_Icon_List.Icon_Data> lobby_icons;
		public Dictionary<string, bool> popup_list;
	}
}
