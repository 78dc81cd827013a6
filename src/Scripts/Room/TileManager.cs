/*
 * Indexes the room's Tile children by type, then x, then y, and converts between grid coordinates
 * and isometric local positions. The index is built lazily on the first lookup from every Tile
 * under this object, inactive ones included. It is never rebuilt afterwards, so tiles added later
 * are not found. Area lookups, visibility toggles and colour resets all read through that one
 * index.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;

namespace Room
{
	/// <summary>
	/// 房間的格子們: 以種類與座標找格子、座標與位置的換算、編輯時顯示可擺放的格子
	/// </summary>
	public class TileManager : MonoBehaviourSingleton<TileManager>
	{
		/// <summary>
		/// 一格在場景中的大小
		/// </summary>
		public const float TILE_SIZE = 0.35f;

		/// <summary>
		/// The nesting is type, then x, then y, then tile. A type that is asked for but has no
		/// tiles gets an empty inner dictionary instead of staying absent.
		/// </summary>
		private Dictionary<TileType, Dictionary<int, Dictionary<int, Tile>>> m_TileDict;

		/// <summary>
		/// 座標(x, y)的等角位置 (以格為單位)
		/// </summary>
		public static Vector3 GetPosition(int x, int y)
		{
			// Example: (1,2) maps to (1, 1.5, 0). Raising x moves one unit left and half a unit
			// up, and raising y moves one unit right and half a unit up.
			return new Vector3(y - x, (x + y) * 0.5f, 0f);
		}

		/// <summary>
		/// localPosition所在的格子座標 (GetPosition * TILE_SIZE的反算)
		/// </summary>
		public Vector2 GetCoordinateByPosition(Vector2 position)
		{
			float px = position.x / TILE_SIZE;
			float py = position.y / TILE_SIZE;
			// Inverts GetPosition: with px = y - x and py = (x + y) / 2, py - px/2 gives x and py
			// + px/2 gives y. Example: (0.35, 0.525) gives px 1 and py 1.5, so (1, 2). Rounding
			// snaps in-between positions to the nearest coordinate, and the result is not checked
			// against existing tiles.
			return new Vector2(Mathf.RoundToInt(py - px * 0.5f), Mathf.RoundToInt(py + px * 0.5f));
		}

		public Tile GetTileByCoordinate(int x, int y, TileType type)
		{
			Dictionary<int, Dictionary<int, Tile>> typeDict = GetTileDict(type);
			Dictionary<int, Tile> rowDict;
			Tile tile;

			// Returns null when either the x row or the y entry is missing. The type dictionary
			// itself always exists, because GetTileDict creates it.
			if (typeDict.TryGetValue(x, out rowDict) && rowDict.TryGetValue(y, out tile))
			{
				return tile;
			}

			return null;
		}

		/// <summary>
		/// 以origin為起點、寬width深length的格子們 (超出房間的格子不列入)
		/// </summary>
		public List<Tile> GetArea(Tile origin, int width, int length, TileType type)
		{
			List<Tile> area = new List<Tile>();

			if (origin == null)
			{
				return area;
			}

			// Width runs along x and length along y from origin. Missing coordinates are skipped,
			// so the list can be shorter than width*length, and a zero or negative size yields an
			// empty list.
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < length; j++)
				{
					Tile tile = GetTileByCoordinate(origin.x + i, origin.y + j, type);

					if (tile != null)
					{
						area.Add(tile);
					}
				}
			}

			return area;
		}

		/// <summary>
		/// 只顯示該種類的格子 (編輯中)
		/// </summary>
		public void SetActive(TileType type)
		{
			// Activates tiles of the given type and deactivates every other type; reading the keys
			// also builds the index if needed.
			foreach (TileType key in GetAllTiles().Keys)
			{
				foreach (Tile tile in GetAllTiles(key))
				{
					tile.gameObject.SetActive(key == type);
				}
			}
		}

		/// <summary>
		/// 該種類的格子回到可擺放的顏色
		/// </summary>
		public void ResetState(TileType type)
		{
			foreach (Tile tile in GetAllTiles(type))
			{
				tile.SetState(true);
			}
		}

		/// <summary>
		/// 隱藏所有格子 (編輯結束)
		/// </summary>
		public void Reset()
		{
			foreach (TileType key in GetAllTiles().Keys)
			{
				foreach (Tile tile in GetAllTiles(key))
				{
					tile.SetState(true);
					tile.gameObject.SetActive(false);
				}
			}
		}

		public List<Tile> GetAllTiles(TileType type)
		{
			List<Tile> tiles = new List<Tile>();

			foreach (Dictionary<int, Tile> rowDict in GetTileDict(type).Values)
			{
				tiles.AddRange(rowDict.Values);
			}

			return tiles;
		}

		private Dictionary<TileType, Dictionary<int, Dictionary<int, Tile>>> GetAllTiles()
		{
			if (m_TileDict == null)
			{
				m_TileDict = new Dictionary<TileType, Dictionary<int, Dictionary<int, Tile>>>();

				// Inactive tiles are included so hidden ones are indexed. A later tile with the
				// same type and coordinates replaces an earlier one.
				foreach (Tile tile in GetComponentsInChildren<Tile>(true))
				{
					Dictionary<int, Dictionary<int, Tile>> typeDict = GetTileDict(tile.tileType);

					if (!typeDict.ContainsKey(tile.x))
					{
						typeDict.Add(tile.x, new Dictionary<int, Tile>());
					}

					typeDict[tile.x][tile.y] = tile;
				}
			}

			return m_TileDict;
		}

		private Dictionary<int, Dictionary<int, Tile>> GetTileDict(TileType type)
		{
			// Builds the index on first use. An unknown type gets an empty entry added, so lookups
			// on it return nothing rather than throwing.
			Dictionary<TileType, Dictionary<int, Dictionary<int, Tile>>> allDict = m_TileDict ?? GetAllTiles();

			if (!allDict.ContainsKey(type))
			{
				allDict.Add(type, new Dictionary<int, Dictionary<int, Tile>>());
			}

			return allDict[type];
		}
	}
}
