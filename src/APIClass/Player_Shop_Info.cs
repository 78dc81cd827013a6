/*
 * Holds a string-keyed map of shops plus a mystic shop expiry as both an int countdown and a ulong
 * timestamp. Each shop has an opening level, refresh state, and two item arrays: regular items and
 * event items.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Shop_Info {
		public Dictionary<string, Shop_Type> shop_type  {get; set;}
		public int shop_mystic_expired_countdown  {get; set;}
		/// <summary>
		/// ulong, unlike the int countdown above, so the two values cannot be compared or assigned
		/// directly without a cast.
		/// </summary>
		public ulong shop_mystic_expired_at  {get; set;}
		public class Shop_Type {
			public string name  {get; set;}
			public int open_lv  {get; set;}
			/// <summary>
			/// Regular and event items live in separate arrays of different types, so code that
			/// handles both has to read them separately.
			/// </summary>
			public Item_List[] item_list  {get; set;}
			public int refresh_time  {get; set;}
			public int refresh_count  {get; set;}
			public bool refresh_free  {get; set;}
			public Event_Item_List[] event_item_list  {get; set;}
			public int event_update_at  {get; set;}
			public int event_end_time  {get; set;}
		}

		public class Item_List {
			public string item_id  {get; set;}
			public int item_count  {get; set;}
			public int currency_type  {get; set;}
			public int discount  {get; set;}
			public int price  {get; set;}
			public int item_stock  {get; set;}
		}

		/// <summary>
		/// Compared with Item_List it has no discount but adds day_limit and event_limit.
		/// </summary>
		public class Event_Item_List {
			public string item_id  {get; set;}
			public int item_count  {get; set;}
			public int currency_type  {get; set;}
			public int price  {get; set;}
			public int item_stock  {get; set;}
			public int day_limit  {get; set;}
			public int event_limit  {get; set;}
		}

	}
}
