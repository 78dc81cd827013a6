/*
 * Holds one mail's id, sender fields, type, subject and content, state, and four _at time
 * integers. It also holds an attachment array of rewards and the subject_param and content_param
 * string arrays.
 */
namespace APIClass {
	public class Mail_Detail {
		public class Attachment {
			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;
		}

		public int mail_id;
		public string sender;
		public string sender_nickname;
		public int mail_type;
		public string subject;
		public string content;
		public int state;
		public int vaild_at;
		public int expired_at;
		public int updated_at;
		public int created_at;
		public Mail_Detail.Attachment[] attachment;
		public string[] subject_param;
		public string[] content_param;
	}
}
