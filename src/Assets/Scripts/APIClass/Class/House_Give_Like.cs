/*
 * Holds gain_exp, a level_up flag, and house_level and house_exp integers.
 */
namespace APIClass {
	public class House_Give_Like {
		public int gain_exp;
		public bool level_up;
		public int house_level;
		public int house_exp;
	}
}
