/*
 * Holds store URLs, a system_guard flag, and a data version record. That record maps string keys
 * to version, size and download_url entries under one master_version string.
 */
namespace APIClass
{
	using System.Collections.Generic;
	public class Master_Version_V2 {
		public Data_Version data_version  {get; set;}
		public string apple_store_url  {get; set;}
		public string google_store_url  {get; set;}
		public bool system_guard  {get; set;}
		public class Data_Version {
			public string master_version  {get; set;}
			public Dictionary<string, Master_Data> master_data  {get; set;}
		}

		public class Master_Data {
			public string version  {get; set;}
			/// <summary>
			/// A double, so the size can be fractional, unlike the int fields used elsewhere.
			/// </summary>
			public double size  {get; set;}
			public string download_url  {get; set;}
		}

	}
}
