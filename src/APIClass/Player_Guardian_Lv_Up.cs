/*
 * Holds only an int power_after.
 */
namespace APIClass
{
	public class Player_Guardian_Lv_Up {
		public int power_after  {get; set;}
	}
}
