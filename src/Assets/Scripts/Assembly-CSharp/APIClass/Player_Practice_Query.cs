/*
 * A two-level map, string to string to int, which is null until set.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Practice_Query {
		public Dictionary<string, Dictionary<string, int>> practice_data  {get; set;}
	}
}
