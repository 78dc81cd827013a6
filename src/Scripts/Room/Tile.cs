using UnityEngine;

namespace Room
{
	/// <summary>
	/// 房間地板的格子, x/y為格子的座標
	/// </summary>
	public class Tile : MonoBehaviour
	{
		public int x;

		public int y;
	}
}
