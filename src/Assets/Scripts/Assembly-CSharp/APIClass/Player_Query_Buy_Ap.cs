/*
 * Wraps one nested record with an int vip_level and an int buy_ap_count.
 */
namespace APIClass
{
	public class Player_Query_Buy_Ap {
		public Buy_Ap_Count buy_ap_count  {get; set;}
		public class Buy_Ap_Count {
			public int vip_level  {get; set;}
			public int buy_ap_count  {get; set;}
		}

	}
}
