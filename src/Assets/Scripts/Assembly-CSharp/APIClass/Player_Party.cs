/*
 * Maps string keys to int arrays, with an int use_party next to the map.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Party {
		public Dictionary<string, int[]> party_data  {get; set;}
		public int use_party  {get; set;}
	}
}
