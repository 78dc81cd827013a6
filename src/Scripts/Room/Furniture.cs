using UnityEngine;

namespace Room
{
	/// <summary>
	/// 房間的家具: 家具ID、方向與疊放在其上的父家具ID (擺放時送到伺服器)
	/// </summary>
	public class Furniture : BaseUnit
	{
		private string m_ID;

		private CharacterDirection m_CurrentDirection = CharacterDirection.Right;

		private string m_ParentID;

		public string ID
		{
			get { return m_ID; }
		}

		public CharacterDirection CurrentDirection
		{
			get { return m_CurrentDirection; }
		}

		public string ParentID
		{
			get { return m_ParentID; }
		}
	}
}
