/*
 * Holds today and finished counts plus stage results under two string keys. Each result adds a
 * today_finished flag to the fields Player_Stage uses.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Unit_Stage {
		public Dictionary<string, Stage_Data> stage_data  {get; set;}
		public int today_count  {get; set;}
		public int finish_count  {get; set;}
		public class Stage_Data {
			public Dictionary<string, Stage> stage  {get; set;}
			public class Stage {
				public bool is_finished  {get; set;}
				public int[] evaluate  {get; set;}
				public int max_score  {get; set;}
				public bool sss_reward  {get; set;}
				public int sweep_count  {get; set;}
				public int charge_sweep_count  {get; set;}
				public bool today_finished  {get; set;}
			}

		}

	}
}
