/*
 * Holds only one int, power_after; it has no other members.
 */
namespace APIClass
{
	public class Player_Beast_Quality_Up {
		public int power_after  {get; set;}
	}
}
