/*
 * Maps each string key to an array of strings; the dictionary starts null.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class House_Get_Idle_Furniture {
		public Dictionary<string, string[]> furnitures;
	}
}
