/*
 * floors is a two-level dictionary from string key to string key to House.Unit, kept alongside a
 * total_happy integer.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class House_Place_Unit {
		public Dictionary<string, Dictionary<string, House.Unit>> floors;
		public int total_happy;
	}
}
