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

		public TileType tileType = TileType.Floor;

		private Furniture m_CurrentFurniture;

		/// <summary>
		/// 放在這格上的家具 (疊放時為最底下的家具)
		/// </summary>
		public Furniture CurrentFurniture
		{
			get { return m_CurrentFurniture; }
		}

		/// <summary>
		/// 這格是否被家具擋住
		/// </summary>
		public bool IsBlock
		{
			get { return m_CurrentFurniture != null; }
		}

		/// <summary>
		/// 格子在等角網格上的位置 (以格為單位, 乘上TileManager.TILE_SIZE為localPosition)
		/// </summary>
		public Vector3 Position
		{
			get { return TileManager.GetPosition(x, y); }
		}

		public void SetFurniture(Furniture furniture)
		{
			m_CurrentFurniture = furniture;
		}

		/// <summary>
		/// 擺放時的提示顏色 (可放: 白, 不可放: 紅)
		/// </summary>
		public void SetState(bool isValid)
		{
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

			if (spriteRenderer != null)
			{
				spriteRenderer.color = isValid ? Color.white : Color.red;
			}
		}
	}
}
