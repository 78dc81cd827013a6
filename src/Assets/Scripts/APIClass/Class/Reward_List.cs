/*
 * Shared reward record with a type, an id string, a quantity, a level and reward_sp; the offers in
 * Event_Iap_List use it.
 */
namespace APIClass {
	public class Reward_List {
		public int reward_type;
		public string reward_id;
		public int quantity;
		public int reward_lv;
		public bool reward_sp;
	}
}
