/*
 * Holds a paged ranking: refresh time, page count, the top guild name, the page of the player's
 * own row, the top and own rows, and the array of rows. Ranking_List_Data, Ranking_Data and
 * Nickname are declared at namespace level rather than nested. Any class with its own nested
 * Nickname still sees that nested one inside its body.
 */
namespace APIClass
{
	public class Player_Ranking_List {
		public long refresh_complete_time  {get; set;}
		public int max_page_count  {get; set;}
		public string top_one_guild_name  {get; set;}
		/// <summary>
		/// An int page number that tells which page of rank_list_data would contain self_rank_data.
		/// </summary>
		public int self_rank_data_page  {get; set;}
		public Ranking_Data top_one_rank_data  {get; set;}
		public Ranking_Data self_rank_data  {get; set;}
		public Ranking_List_Data[] rank_list_data  {get; set;}
	}
	/// <summary>
	/// Has the same members as Ranking_Data but is a distinct type, so a row from rank_list_data
	/// cannot be assigned to top_one_rank_data or self_rank_data without copying.
	/// </summary>
	public class Ranking_List_Data {
		public string uid  {get; set;}
		public Nickname nickname  {get; set;}
		public int level  {get; set;}
		public string unit_id  {get; set;}
		public int unit_lv  {get; set;}
		public int unit_quality_lv  {get; set;}
		public int unit_star_lv  {get; set;}
		public int rank  {get; set;}
		/// <summary>
		/// ulong, so scores cannot be negative; subtracting a larger score from a smaller one wraps
		/// around unless it runs in a checked context.
		/// </summary>
		public ulong score  {get; set;}
		public int additional_info  {get; set;}
	}
	/// <summary>
	/// Namespace-level Nickname. Inside any class that declares its own nested Nickname, such as
	/// Player_Me, the nested one takes priority.
	/// </summary>
	public class Nickname {
		public bool is_default  {get; set;}
		public string str  {get; set;}
		public string sn_id  {get; set;}
	}

	public class Ranking_Data {
		public string uid  {get; set;}
		public Nickname nickname  {get; set;}
		public int level  {get; set;}
		public string unit_id  {get; set;}
		public int unit_lv  {get; set;}
		public int unit_quality_lv  {get; set;}
		public int unit_star_lv  {get; set;}
		public int rank  {get; set;}
		public ulong score  {get; set;}
		public int additional_info  {get; set;}
	}
}
