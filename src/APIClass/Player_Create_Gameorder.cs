/*
 * Has the same three order strings as Player_Buy_Quartz_Order, but its nested Buy_Quartz_Order is
 * a separate type.
 */
namespace APIClass
{
	public class Player_Create_Gameorder {
		public Buy_Quartz_Order buy_quartz_order  {get; set;}
		public class Buy_Quartz_Order {
			public string gameorder  {get; set;}
			public string product_id  {get; set;}
			public string server_number  {get; set;}
		}

	}
}
