/*
 * Holds soul_number and a string-keyed map of soul records, each with string ids, a star int, and
 * int soul_using, unit_id and space.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Get_Soul_List {
		public int soul_number  {get; set;}
		public Dictionary<string, Soul_Data> soul_data  {get; set;}
		public class Soul_Data {
			public string id  {get; set;}
			public string item_id  {get; set;}
			public int star  {get; set;}
			public int soul_using  {get; set;}
			public int unit_id  {get; set;}
			public int space  {get; set;}
		}
	}
}
