/*
 * Holds a first-top-up flag and an int total_diamond.
 */
namespace APIClass
{
	public class Player_Buy_Quartz_Result {
		public bool is_first_topup  {get; set;}
		public int total_diamond  {get; set;}
	}
}
