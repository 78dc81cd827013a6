/*
 * Base for objects placed on room tiles: it holds the origin tile, a new-object flag that
 * subclasses set, and a character flag set only through SetType.
 */
using UnityEngine;

namespace Room
{
	/// <summary>
	/// 房間內放在格子上的物件 (角色、家具): origin為所在的格子
	/// </summary>
	public class BaseUnit : MonoBehaviour
	{
		public Tile origin;

		/// <summary>
		/// 是否為新放入房間、尚未存到伺服器的物件
		/// </summary>
		protected bool m_IsNew;

		private bool m_IsCharacter;

		public bool IsNew
		{
			get { return m_IsNew; }
		}

		public bool IsCharacter
		{
			get { return m_IsCharacter; }
		}

		protected void SetType(bool isCharacter)
		{
			m_IsCharacter = isCharacter;
		}
	}
}
