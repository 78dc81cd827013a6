/*
 * Maps string keys to mail summaries. subject_param here is a single string, while Mail_Detail
 * holds it as a string array.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class Mail_List {
		public class Mail_List_Data {
			public int mail_type;
			public string sender;
			public string subject;
			public string subject_param;
			public int state;
			public bool is_attach;
			public int expired_at;
			public int created_at;
		}

		public Dictionary<string, Mail_List.Mail_List_Data> mail_list_data;
	}
}
