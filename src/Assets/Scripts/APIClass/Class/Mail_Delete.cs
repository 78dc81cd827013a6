/*
 * Reward entries here use an int reward_id, unlike the string ids elsewhere, and receive_mail_id
 * is an int array.
 */
namespace APIClass {
	public class Mail_Delete {
		public class Receive_List {
			public int reward_type;
			public int reward_id;
			public int quantity;
		}

		public Mail_Delete.Receive_List[] receive_list;
		public int[] receive_mail_id;
	}
}
