/*
 * Same shape as Mail_Receive, but the constructor starts receive_list as an empty array, while
 * receive_mail_id still starts null.
 */
namespace APIClass {
	public class Mail_Receiveall {
		public class Receive_List {
			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;
		}

		public Mail_Receiveall.Receive_List[] receive_list;
		public int[] receive_mail_id;

		public Mail_Receiveall() {
			this.receive_list = new Mail_Receiveall.Receive_List[0];
		}
	}
}
