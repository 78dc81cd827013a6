/*
 * Holds an icon name and a map of event stage groups. Each group has rule, banner, end time and
 * item fields, plus its own map of stage results.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Event_Stage {
		public string lobby_event_stage_icon_name  {get; set;}
		public Dictionary<string, Stage_Data> stage_data  {get; set;}
		public class Stage_Data {
			public string rule_trans_key  {get; set;}
			public string banner_img_url  {get; set;}
			public int end_at  {get; set;}
			public string activity_id  {get; set;}
			public string[] items  {get; set;}
			/// <summary>
			/// A stage result sits two keys deep: the stage_data key first, then the stage key.
			/// </summary>
			public Dictionary<string, Stage> stage  {get; set;}
			public class Stage {
				public bool is_finished  {get; set;}
				public int[] evaluate  {get; set;}
				public int max_score  {get; set;}
				public bool sss_reward  {get; set;}
			}

		}

	}
}
