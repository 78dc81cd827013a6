/*
 * Holds uid, session, server and version strings and a system_guard flag.
 */
namespace APIClass {
	public class Login {
		public string uid;
		public string session;
		public string merged_server_id;
		public string master_version;
		public string trans_version;
		public bool system_guard;
	}
}
