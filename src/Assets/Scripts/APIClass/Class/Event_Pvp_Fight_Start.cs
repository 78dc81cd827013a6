/*
 * Describes one opponent in pvp_data: the target's uid, score, rank, win and loss record and team
 * power. It links through Player_Info, which holds level and unit values, to a NickName record.
 */
namespace APIClass {
	public class Event_Pvp_Fight_Start {
		public class Pvp_Data {
			public string target_uid;
			public int target_score;
			public int target_rank;
			public int target_win_count;
			public int target_lose_count;
			public int target_winning_streak;
			public int target_team_power;
			public Event_Pvp_Fight_Start.Player_Info target_player_info;
		}

		public class Player_Info {
			public Event_Pvp_Fight_Start.NickName nickname;
			public int level;
			public string unit_id;
			public int unit_lv;
			public int unit_quality_lv;
			public int unit_star_lv;
		}

		/// <summary>
		/// NickName is nested here, so it is a distinct type from the same-shaped nickname classes
		/// in other files and cannot be assigned across them.
		/// </summary>
		public class NickName {
			public bool is_default;
			public string str;
			public string sn_id;
		}

		public Event_Pvp_Fight_Start.Pvp_Data pvp_data;
	}
}
