/*
 * Holds a count and a string-keyed map of records, each with string id and item_id plus int lv,
 * lng_using, unit_id and space.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Get_Lng_List {
		public int lng_number  {get; set;}
		public Dictionary<string, Lng_Data> lng_data  {get; set;}
		public class Lng_Data {
			public string id  {get; set;}
			public string item_id  {get; set;}
			public int lv  {get; set;}
			public int lng_using  {get; set;}
			public int unit_id  {get; set;}
			public int space  {get; set;}
		}
	}
}
