/*
 * Represents one furniture piece. SetInfo records its IDs and flags, Move and Rotate change its
 * anchor tile and facing, and Place and Remove bind or release the tiles it covers. RoomManager
 * drives the sequence: it rotates and moves a piece, validates the tiles from GetArea, then calls
 * Place with those tiles and an optional parent to stack on. RefreshResource re-reads the piece's
 * server record and shows the reward bubble when a reward is available. DisableBubble hides it and
 * clears the ready flag so a later refresh can show it again.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;

namespace Room
{
	/// <summary>
	/// 房間的家具: 家具ID、方向與疊放在其上的父家具ID (擺放時送到伺服器)
	/// </summary>
	public class Furniture : BaseUnit
	{
		/// <summary>
		/// 上一次擺放的位置與方向 (復原用)
		/// </summary>
		public class Previous
		{
			public Tile tile;

			public CharacterDirection direction;

			public Previous(Tile tile, CharacterDirection direction)
			{
				this.tile = tile;
				this.direction = direction;
			}
		}

		/// <summary>
		/// 家具所佔的格子種類
		/// </summary>
		public TileType tileType = TileType.Floor;

		/// <summary>
		/// 所佔格子的寬與深 (朝右時)
		/// </summary>
		public int width = 1;

		public int length = 1;

		/// <summary>
		/// 角色互動時站的位置
		/// </summary>
		public Transform actionAnchorTransform;

		/// <summary>
		/// 疊放在上面的家具的父物件 (沒有則不能疊放)
		/// </summary>
		public Transform childRootTransform;

		public GameObject bubbleObj;

		/// <summary>
		/// Overwritten on every Place with the origin and direction at that moment.
		/// </summary>
		public Previous previous;

		private string m_ID;

		private string m_ItemID;

		private CharacterDirection m_CurrentDirection = CharacterDirection.Right;

		private string m_ParentID;

		private bool m_IsBed;

		private bool m_HasReward;

		private string m_InteractAction;

		private bool m_IsOccupied;

		private bool m_IsResourceReady;

		/// <summary>
		/// The tiles from the last Place; Remove empties it, and it stays empty for a piece never
		/// placed.
		/// </summary>
		private List<Tile> m_Area = new List<Tile>();

		/// <summary>
		/// Filled only in the player's own house; it stays null in a friend's room.
		/// </summary>
		private APIClass.House.Furniture m_ItemData;

		public string ID
		{
			get { return m_ID; }
		}

		/// <summary>
		/// 家具的MasterData ID
		/// </summary>
		public string ItemID
		{
			get { return m_ItemID; }
		}

		public CharacterDirection CurrentDirection
		{
			get { return m_CurrentDirection; }
		}

		public string ParentID
		{
			get { return m_ParentID; }
		}

		public bool IsBed
		{
			get { return m_IsBed; }
		}

		public bool IsOnTile
		{
			get { return origin != null; }
		}

		public string InteractAction
		{
			get { return m_InteractAction; }
		}

		public bool IsInteractive
		{
			get { return !string.IsNullOrEmpty(m_InteractAction); }
		}

		public bool IsOccupied
		{
			get { return m_IsOccupied; }
		}

		public void SetInfo(string id, string itemID, bool isBed, bool isNew, bool hasReward, string actionID)
		{
			m_ID = id;
			m_ItemID = itemID;
			m_IsBed = isBed;
			m_IsNew = isNew;
			m_HasReward = hasReward;
			m_InteractAction = actionID;
			// For example, item "1001" with id "7" is named "1001_7".
			gameObject.name = itemID + "_" + id;
			RefreshData();
		}

		public void SetOccupyState(bool isOccupied)
		{
			m_IsOccupied = isOccupied;
		}

		/// <summary>
		/// 所佔的格子們 (朝左時寬深互換)
		/// </summary>
		public List<Tile> GetArea()
		{
			// Any direction other than Right swaps the arguments, so Top and Down behave like
			// Left. A piece with width 2 and length 3 passes (2,3) facing Right and (3,2)
			// otherwise.
			bool isRight = m_CurrentDirection == CharacterDirection.Right;
			return MonoBehaviourSingleton<TileManager>.Instance.GetArea(origin, isRight ? width : length, isRight ? length : width, tileType);
		}

		public void Move(Tile tile)
		{
			// A null tile leaves both the position and origin unchanged.
			if (tile == null)
			{
				return;
			}

			transform.position = tile.transform.position;
			origin = tile;
		}

		public void Move(Vector3 position)
		{
			// Free positioning clears origin, so IsOnTile turns false and RoomManager.OnInvalid
			// rejects the piece. The z coordinate is flattened to 0.
			origin = null;
			transform.position = new Vector3(position.x, position.y, 0f);
		}

		public void Rotate()
		{
			// Toggles only between Right and Left; from Top or Down it goes to Right.
			Rotate(m_CurrentDirection == CharacterDirection.Right ? CharacterDirection.Left : CharacterDirection.Right);
		}

		/// <summary>
		/// 轉向 (牆上的家具轉向時換到另一面牆)
		/// </summary>
		public void Rotate(CharacterDirection direction)
		{
			m_CurrentDirection = direction;

			// Only wall pieces change tile type: facing Right uses LeftWall, and any other
			// direction uses RightWall.
			if (tileType == TileType.LeftWall || tileType == TileType.RightWall)
			{
				tileType = (direction == CharacterDirection.Right) ? TileType.LeftWall : TileType.RightWall;
			}

			Vector3 scale = transform.localScale;
			// The sign comes from the direction and the magnitude is kept. A scale.x of 1.5
			// becomes -1.5 facing Left, and rotating to Left twice still gives -1.5.
			scale.x = Mathf.Abs(scale.x) * ((direction == CharacterDirection.Left) ? -1f : 1f);
			transform.localScale = scale;
		}

		/// <summary>
		/// 擺到格子上 (parent為下面的家具, 沒有則佔住格子)
		/// </summary>
		public void Place(List<Tile> area, Furniture parent, Transform parentTransform)
		{
			m_Area = area;
			m_ParentID = (parent != null) ? parent.ID : null;

			// Stacked pieces claim no tiles. The tiles keep pointing at the parent, which is what
			// RoomManager.GetParentFurniture checks.
			if (parent == null)
			{
				foreach (Tile tile in m_Area)
				{
					tile.SetFurniture(this);
				}
			}

			transform.SetParent(parentTransform);
			// Captured after a successful placement, so it holds the last accepted tile and
			// facing.
			previous = new Previous(origin, m_CurrentDirection);
		}

		/// <summary>
		/// 從格子上拿起
		/// </summary>
		public void Remove()
		{
			foreach (Tile tile in m_Area)
			{
				// Only tiles still pointing at this piece are cleared, so removing a stacked child
				// leaves its parent's claims in place.
				if (tile.CurrentFurniture == this)
				{
					tile.SetFurniture(null);
				}
			}

			m_Area.Clear();
			m_ParentID = null;
		}

		public void RefreshResource()
		{
			// Clearing first means a piece with no record found, such as one in a friend's room,
			// does not keep stale data before CheckResource runs.
			m_ItemData = null;
			RefreshData();
			CheckResource();
		}

		public void DisableBubble()
		{
			if (bubbleObj != null)
			{
				bubbleObj.SetActive(false);
			}

			m_IsResourceReady = false;
		}

		private void RefreshData()
		{
			// Friend rooms and pieces without an ID skip the lookup.
			if (!MonoBehaviourSingleton<RoomManager>.Instance.IsPlayer || string.IsNullOrEmpty(m_ID))
			{
				return;
			}

			Dictionary<string, APIClass.House> houseDict = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data;

			// Searches every floor, and the first floor holding this ID wins.
			foreach (APIClass.House house in houseDict.Values)
			{
				if (house.items != null && house.items.ContainsKey(m_ID))
				{
					m_ItemData = house.items[m_ID];
					break;
				}
			}
		}

		private void CheckResource()
		{
			RoomManager roomManager = MonoBehaviourSingleton<RoomManager>.Instance;

			// No bubble appears while the room is processing, editing characters or furniture, or
			// in the shop.
			if (roomManager.IsProcessing || roomManager.IsEditChar || roomManager.IsEditFurniture || roomManager.IsInShop)
			{
				return;
			}

			// A piece already marked ready is not rechecked until DisableBubble resets the flag.
			if (!m_HasReward || m_IsResourceReady)
			{
				return;
			}

			// 朋友的房間: 今天還能領取時顯示
			if (!roomManager.IsPlayer)
			{
				if (MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Player_House().can_receive)
				{
					ShowBubble();
				}
				return;
			}

			if (m_ItemData == null)
			{
				return;
			}

			// Ready when rewards remain, or when a nonzero surplus timestamp has passed. For
			// example, reward_times 0 with surplus 1000 and a current timestamp of 1200 shows the
			// bubble, while a surplus of 0 never triggers it alone.
			if (m_ItemData.reward_times > 0 || (m_ItemData.reward_times_surplus_timestamp > 0 && m_ItemData.reward_times_surplus_timestamp <= Utility.GetUtcTimestamp()))
			{
				ShowBubble();
			}
		}

		private void ShowBubble()
		{
			m_IsResourceReady = true;

			if (bubbleObj != null)
			{
				bubbleObj.SetActive(true);
			}
		}
	}
}
