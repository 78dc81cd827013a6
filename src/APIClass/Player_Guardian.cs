/*
 * Maps string keys to guardian records made of four ints: level, using, unlock and can_unlock.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Guardian {
		public Dictionary<string, Guardian_Data> guardian_data  {get; set;}
		public class Guardian_Data {
			public int guardian_lv  {get; set;}
			public int guardian_using  {get; set;}
			public int guardian_unlock  {get; set;}
			public int guardian_can_unlock  {get; set;}
		}

	}
}
