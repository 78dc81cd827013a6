/*
 * Holds now_timestamp next to a string-keyed map of beast records, each with level, experience,
 * quality, unlock flags and an int end timestamp.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Beast_List {
		public int now_timestamp  {get; set;}
		public Dictionary<string, Beast_Data> beast_data  {get; set;}
		public class Beast_Data {
			public int lv  {get; set;}
			public int exp  {get; set;}
			public int quality_lv  {get; set;}
			/// <summary>
			/// A two-level map, string to string to float. An outer key that is absent has no inner
			/// dictionary to read.
			/// </summary>
			public Dictionary<string, Dictionary<string, float>> addition_ability_info  {get; set;}
			public bool is_unlock  {get; set;}
			public bool can_unlock  {get; set;}
			public int saturation_end_timestamp  {get; set;}
		}
	}
}
