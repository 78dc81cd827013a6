/*
 * Maps string keys to int counts. A missing key throws KeyNotFoundException on indexing, so
 * lookups use TryGetValue or ContainsKey.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Item {
		public Dictionary<string, int> item_data  {get; set;}
	}
}
