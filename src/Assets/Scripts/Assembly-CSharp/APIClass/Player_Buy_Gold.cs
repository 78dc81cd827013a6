/*
 * Wraps one nested record of three ints: CriticalStrike2, CriticalStrike3 and cost.
 */
namespace APIClass
{
	public class Player_Buy_Gold {
		public Buy_Gold buy_gold  {get; set;}
		public class Buy_Gold {
			public int CriticalStrike2  {get; set;}
			public int CriticalStrike3  {get; set;}
			public int cost  {get; set;}
		}

	}
}
