/*
 * Maps string keys to fate records, each with a string type, an int property, a float value and a
 * string-to-int fate_list.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Query_Fate {
		public Dictionary<string, Fate_Data> fate_data  {get; set;}
		public class Fate_Data {
			public string type  {get; set;}
			public int property  {get; set;}
			public float prop_value  {get; set;}
			public Dictionary<string, int> fate_list  {get; set;}
		}

	}
}
