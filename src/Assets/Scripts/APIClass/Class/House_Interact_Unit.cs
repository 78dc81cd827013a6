/*
 * Holds reward entries that, unlike most reward records here, carry a reward_sp flag alongside
 * type, id, quantity and level.
 */
namespace APIClass {
	public class House_Interact_Unit {
		public class Received_reward {
			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;
			public bool reward_sp;
		}

		public House_Interact_Unit.Received_reward[] received_reward;
	}
}
