/*
 * Carries a now_time integer and a nested record with a single start_event flag.
 */
namespace APIClass {
	public class Event_Lobby_Event_List {
		public int now_time;
		public Event_Lobby_Event_List.Event_Return event_return;

		public class Event_Return {
			public bool start_event;
		}
	}
}
