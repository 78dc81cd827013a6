/*
 * Holds loot as a jagged array of type, id and quantity entries plus a mystic shop flag.
 */
namespace APIClass
{
	public class Player_Stage_Sweep {
		public Player_Stage_Sweep(){
			// Creates an empty outer array only; each inner array exists only after assignment, so
			// an inner slot may still be null.
			stage_loot = new Stage_Loot[0][];
		}
		public Stage_Loot[][] stage_loot  {get; set;}
		public class Stage_Loot {
			public int reward_type  {get; set;}
			public string reward_id  {get; set;}
			public int quantity  {get; set;}
		}

		public bool shop_mystic_is_active  {get; set;}
	}
}
