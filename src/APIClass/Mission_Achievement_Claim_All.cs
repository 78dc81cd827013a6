/*
 * Holds an array of reward entries, each with a type code, id, quantity and level; the array is
 * null until set.
 */
namespace APIClass
{
	public class Mission_Achievement_Claim_All {
		public Receive_List[] receive_list  {get; set;}
		public class Receive_List {
			public int reward_type  {get; set;}
			public string reward_id  {get; set;}
			public int quantity  {get; set;}
			public int reward_lv  {get; set;}
		}

	}
}
