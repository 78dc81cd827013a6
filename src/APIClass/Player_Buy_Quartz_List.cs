/*
 * Maps string keys to purchase offers, each with text fields, a product_id, image, quartz amounts
 * and two end times.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Player_Buy_Quartz_List {
		public Dictionary<string, Buy_Quartz_List> buy_quartz_list  {get; set;}
		public class Buy_Quartz_List {
			public int type  {get; set;}
			public string name  {get; set;}
			public string description  {get; set;}
			public string mission_id  {get; set;}
			/// <summary>
			/// end_time and use_end_time are long, while every other number in the offer is an int.
			/// </summary>
			public long end_time  {get; set;}
			public string image  {get; set;}
			public string product_id  {get; set;}
			public long use_end_time  {get; set;}
			public int quartz  {get; set;}
			public int quartz_bonus  {get; set;}
		}

	}
}
