/*
 * Holds reward entries plus receive_mail_id, an int array; both arrays start null.
 */
namespace APIClass {
	public class Mail_Receive {
		public class Receive_List {
			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;
		}

		public Mail_Receive.Receive_List[] receive_list;
		public int[] receive_mail_id;
	}
}
