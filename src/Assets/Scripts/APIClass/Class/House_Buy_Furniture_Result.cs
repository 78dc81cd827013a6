/*
 * Holds only buy_ids, a string array that stays null until it is assigned.
 */
namespace APIClass {
	public class House_Buy_Furniture_Result {
		public string[] buy_ids;
	}
}
