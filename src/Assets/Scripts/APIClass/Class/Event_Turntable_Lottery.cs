/*
 * Holds only lottery_list, an integer array that stays null until it is assigned.
 */
namespace APIClass {
	public class Event_Turntable_Lottery {
		public int[] lottery_list;
	}
}
