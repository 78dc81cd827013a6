/*
 * Wraps buy counts; vip_level here is a string, whereas Player_Query_Buy_Ap stores vip_level as an
 * int.
 */
namespace APIClass
{
	public class Player_Query_Buy_Gold {
		public Buy_Gold_Count buy_gold_count  {get; set;}
		public class Buy_Gold_Count {
			public string vip_level  {get; set;}
			public int buy_gold_count  {get; set;}
			public int first_buy_free  {get; set;}
		}

	}
}
