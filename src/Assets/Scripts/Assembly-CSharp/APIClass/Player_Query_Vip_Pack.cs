/*
 * Maps string keys to bool values, so a missing key differs from a false entry.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Query_Vip_Pack {
		public Dictionary<string, bool> query_vip_pack  {get; set;}
	}
}
