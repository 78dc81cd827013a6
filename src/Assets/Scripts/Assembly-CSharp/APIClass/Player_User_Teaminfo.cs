/*
 * Holds an array of team unit records. Each record carries its own unit_id string together with
 * the same level, power, fate, skill, equipment and exceed fields as Player_Unit, plus an
 * addition_ability_info float map.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_User_Teaminfo {
		public Teaminfo_Data[] teaminfo_data  {get; set;}
		public class Teaminfo_Data {
			public int lv  {get; set;}
			public int exp  {get; set;}
			public int power  {get; set;}
			public int quality_lv  {get; set;}
			public int star_lv  {get; set;}
			public int favorite_lv  {get; set;}
			public int favorite_exp  {get; set;}
			public string[] fate  {get; set;}
			public int[] skill_info  {get; set;}
			public int[][] equip_info  {get; set;}
			public string soul_info  {get; set;}
			public string specific_ability_info  {get; set;}
			/// <summary>
			/// The using directive at the top of the file is needed for this Dictionary and for
			/// exceed_info.
			/// </summary>
			public Dictionary<string, float> addition_ability_info  {get; set;}
			public string unit_id  {get; set;}
			public bool is_in_house  {get; set;}
			public int exceed_point  {get; set;}
			public int exceed_lv  {get; set;}
			public Dictionary<string, int> exceed_info  {get; set;}
		}

	}
}
