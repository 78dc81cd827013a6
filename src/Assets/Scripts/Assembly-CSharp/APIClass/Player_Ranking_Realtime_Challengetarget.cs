/*
 * Holds one int, drop_count.
 */
namespace APIClass
{
	public class Player_Ranking_Realtime_Challengetarget {
		public int drop_count  {get; set;}
	}
}
