/*
 * One step of a route: the tile to reach, the position to move to, and the facing for that step.
 */
using UnityEngine;

namespace Room
{
	/// <summary>
	/// 角色行走路徑的一步: 目標格子、位置與方向
	/// </summary>
	public class Path
	{
		public Tile tile;

		public Vector3 position;

		public CharacterDirection direction;

		public Path(Tile tile, Vector3 position, CharacterDirection direction)
		{
			this.tile = tile;
			this.position = position;
			this.direction = direction;
		}
	}
}
