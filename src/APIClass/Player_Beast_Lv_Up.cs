/*
 * Holds a single int, power_after, and nothing else.
 */
namespace APIClass
{
	public class Player_Beast_Lv_Up {
		public int power_after  {get; set;}
	}
}
