using UnityEngine;

namespace Room
{
	/// <summary>
	/// 房間內放在格子上的物件 (角色、家具): origin為所在的格子
	/// </summary>
	public class BaseUnit : MonoBehaviour
	{
		public Tile origin;
	}
}
