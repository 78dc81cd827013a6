/*
 * Holds the remaining and bought arena challenge counts as ints.
 */
namespace APIClass
{
	public class Player_Ranking_Realtime_Challengebuy {
		public int arena_remaining_count  {get; set;}
		public int buy_arena_count  {get; set;}
	}
}
