/*
 * Carries is_need_confirm, an order_info record with gameorder, product_id and server_number
 * strings, and the buy_ids string array.
 */
namespace APIClass {
	public class House_Buy_Furniture {
		public class Order_Info {
			public string gameorder;
			public string product_id;
			public string server_number;
		}

		public bool is_need_confirm;
		public House_Buy_Furniture.Order_Info order_info;
		public string[] buy_ids;
	}
}
