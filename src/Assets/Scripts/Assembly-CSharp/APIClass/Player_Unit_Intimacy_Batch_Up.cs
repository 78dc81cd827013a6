/*
 * Holds favorite_lv and favorite_exp as ints.
 */
namespace APIClass
{
	public class Player_Unit_Intimacy_Batch_Up {
		public int favorite_lv  {get; set;}
		public int favorite_exp  {get; set;}
	}
}
