/*
 * Reuses House.Furniture for its string-keyed items dictionary, and lists units as a plain string
 * array.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class Friend_House {
		public Dictionary<string, House.Furniture> items;
		public string[] units;
	}
}
