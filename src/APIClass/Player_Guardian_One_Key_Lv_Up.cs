/*
 * Holds the final guardian level and power_after, both ints.
 */
namespace APIClass
{
	public class Player_Guardian_One_Key_Lv_Up {
		public int final_guardian_lv  {get; set;}
		public int power_after  {get; set;}
	}
}
