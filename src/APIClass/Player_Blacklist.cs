/*
 * Maps string keys to entries, each holding a nickname, leader unit string, level and last_login
 * int.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Blacklist {
		/// <summary>
		/// Inside this class the name List means the nested class below, not
		/// System.Collections.Generic.List&lt;T&gt;, because that one needs a type argument.
		/// </summary>
		public Dictionary<string, List> list  {get; set;}
		public class List {
			public Nickname nickname  {get; set;}
			public string leader_unit  {get; set;}
			public int level  {get; set;}
			public int last_login  {get; set;}
			public class Nickname {
				public bool is_default  {get; set;}
				public string str  {get; set;}
				public string sn_id  {get; set;}
			}

		}

	}
}
