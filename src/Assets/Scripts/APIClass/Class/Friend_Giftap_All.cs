/*
 * Holds only success_uid_list, a string array that stays null until it is assigned.
 */
namespace APIClass {
	public class Friend_Giftap_All {
		public string[] success_uid_list;
	}
}
