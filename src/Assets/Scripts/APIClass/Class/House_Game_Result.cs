/*
 * Holds gain_exp and level_up, house level and exp, the interacted unit ids and a total
 * interaction count. Its reward entries add a reward_sp flag.
 */
namespace APIClass {
	public class House_Game_Result {
		public class Received_Reward {
			public int reward_type;
			public string reward_id;
			public int quantity;
			public int reward_lv;
			public bool reward_sp;
		}

		public int gain_exp;
		public bool level_up;
		public int house_level;
		public int house_exp;
		public string[] interacted_units;
		public int total_interactive_times;
		public House_Game_Result.Received_Reward[] received_reward;
	}
}
