/*
 * Maps string keys to small records that hold only a product_id string.
 */
namespace APIClass {
	using System.Collections.Generic;

	public class House_Get_Furniture_Purchase_Items {
		public class ProductID {
			public string product_id;
		}

		public Dictionary<string, House_Get_Furniture_Purchase_Items.ProductID> furnitures;
	}
}
