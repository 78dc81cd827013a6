/*
 * Holds the loot list and an optional support unit for a stage entry. The loot is a plain array of
 * type, id and quantity, and the constructor creates it empty. The support unit uses
 * Support_Unit_Data, declared at namespace level, so other code can name it without the outer
 * class.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Enter_Stage {
		public Player_Enter_Stage(){
			// Starting with an empty array lets readers loop over stage_loot or read its Length
			// before any loot is set. Assigning null later would bring the null case back.
			stage_loot = new Stage_Loot[0];
		}
		public Stage_Loot[] stage_loot  {get; set;}
		public class Stage_Loot {
			public int reward_type  {get; set;}
			public string reward_id  {get; set;}
			public int quantity  {get; set;}
		}

		/// <summary>
		/// Not initialised, so it stays null when no support unit is assigned.
		/// </summary>
		public Support_Unit_Data support_unit_data  {get; set;}
	}

	/// <summary>
	/// Declared at namespace level rather than nested, so other code refers to it as
	/// APIClass.Support_Unit_Data.
	/// </summary>
	public class Support_Unit_Data {
		public string unit_id  {get; set;}
		public int lv  {get; set;}
		public int exp  {get; set;}
		public int power  {get; set;}
		public int quality_lv  {get; set;}
		public int star_lv  {get; set;}
		public int favorite_lv  {get; set;}
		public int favorite_exp  {get; set;}
		public string[] fate  {get; set;}
		public int[] skill_info  {get; set;}
		/// <summary>
		/// Jagged array: each inner int array can have its own length.
		/// </summary>
		public int[][] equip_info  {get; set;}
		public string soul_info  {get; set;}
		public string specific_ability_info  {get; set;}
		public Dictionary<string, float> addition_ability_info  {get; set;}
		public int share  {get; set;}
	}
}
