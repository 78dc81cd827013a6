/*
 * Holds a single top_score integer, which is zero until it is assigned.
 */
namespace APIClass {
	public class House_Game_Start {
		public int top_score;
	}
}
