/*
 * Holds one string-keyed table whose records give an int start_pos and end_pos.
 */
using System.Collections.Generic;

namespace APIClass
{
	public class Master_Data_Idle
	{
		public Dictionary<string, Master_Data_Idle.Gacha_Charpos_Data> gacha_charpos_data;

		public class Gacha_Charpos_Data
		{
			public int start_pos;

			public int end_pos;
		}
	}
}
