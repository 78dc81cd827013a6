/*
 * Holds happy, total_interactive_times, and items mapping string keys to House.Furniture records.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class House_Place_Furniture {
		public int happy;
		public int total_interactive_times;
		public Dictionary<string, House.Furniture> items;
	}
}
