/*
 * Wraps one record of six int counters and maximums for purchases, skill points and elite stage
 * buys.
 */
namespace APIClass
{
	public class Player_Vip_Status {
		public Vip_Status vip_status  {get; set;}
		public class Vip_Status {
			public int buy_ap_count  {get; set;}
			public int buy_gold_count  {get; set;}
			public int buy_sp_count  {get; set;}
			public int buy_elite_stage_count  {get; set;}
			public int max_skill_point  {get; set;}
			public int max_buy_elite_stage_count  {get; set;}
		}

	}
}
