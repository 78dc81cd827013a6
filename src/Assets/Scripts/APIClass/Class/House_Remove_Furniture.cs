/*
 * Holds just the happy and total_interactive_times integers.
 */
namespace APIClass {
	public class House_Remove_Furniture {
		public int happy;
		public int total_interactive_times;
	}
}
