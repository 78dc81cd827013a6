/*
 * Groups purchase offers into named lists kept in a string-keyed dictionary. Each list carries
 * is_spot, name and banner fields and an array of offers. Each offer holds ids, limit and
 * purchased counts, price and currency integers, and its rewards.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class Event_Iap_List {
		public class IAP_List_Data {
			public bool is_spot;
			public string name;
			public string banner;
			public Event_Iap_List.IAP_Data[] list;
		}

		public class IAP_Data {
			public string iap_id;
			public int vip_level;
			public int end_at;
			public string title;
			public string product_id;
			public string order_id;
			public int limit_purchase_count;
			public int purchased_count;
			public int client_price;
			public int currency_type;
			public int value;
			/// <summary>
			/// Unqualified Reward_List resolves to the top-level APIClass.Reward_List, since this
			/// class nests no type of that name.
			/// </summary>
			public Reward_List[] reward;
		}

		public Dictionary<string, Event_Iap_List.IAP_List_Data> iap_list;
	}
}
