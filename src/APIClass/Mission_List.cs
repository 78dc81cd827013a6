/*
 * Holds mission progress under two string keys, refresh_type first and then mission_data; each
 * entry at the bottom is an int value and an int status.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Mission_List {
		public Dictionary<string, Refresh_Type> refresh_type  {get; set;}
		public class Refresh_Type {
			public Dictionary<string, Mission_Data> mission_data  {get; set;}
			public class Mission_Data {
				public int mission_value  {get; set;}
				public int status  {get; set;}
			}

		}

	}
}
