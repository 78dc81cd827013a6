/*
 * Maps string keys to int quartz values.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Query_Quartz {
		public Dictionary<string, int> quartz_data  {get; set;}
	}
}
