/*
 * Tracks the characters on the current floor by ID. It creates each one from a Resources prefab
 * under the room's unplaced transform and destroys them on despawn. Each character's tile is saved
 * to PlayerPrefs as "floor,x,y" and read back when a floor loads. Character totals add the live
 * dictionary for the current floor to the server house data for every other floor, and the bed
 * checks compare these totals with RoomManager's bed count. CacheCharacter snapshots the ID list
 * so RoomManager can tell whether the roster changed before sending it to the server.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;

namespace Room
{
	/// <summary>
	/// 房間內的角色(小人)們: 生成/移除、編輯前的名單、角色站的位置存在本機(伺服器只存各樓層的角色名單)
	/// </summary>
	public class AIManager : MonoBehaviourSingleton<AIManager>
	{
		/// <summary>
		/// 角色物件的Resources路徑
		/// </summary>
		private const string CHARACTER_PATH = "Room/Character";

		/// <summary>
		/// 角色位置存檔的key (後接角色ID), 值為"樓層,x,y"
		/// </summary>
		private const string SAVE_KEY = "Room_Character_";

		/// <summary>
		/// Holds only the current floor's characters; RoomManager empties it through DespawnAll
		/// whenever the floor changes.
		/// </summary>
		private Dictionary<string, Character> m_CharacterDict = new Dictionary<string, Character>();

		/// <summary>
		/// Replaced rather than mutated by CacheCharacter; RoomManager.UpdateCharacter compares it
		/// with the dictionary keys to decide whether a server call is needed.
		/// </summary>
		private List<string> m_CachedCharacterList = new List<string>();

		/// <summary>
		/// 當前樓層的角色們 (ID為key)
		/// </summary>
		public Dictionary<string, Character> CharacterDict
		{
			get { return m_CharacterDict; }
		}

		/// <summary>
		/// 編輯前的角色名單
		/// </summary>
		public List<string> CachedCharacterList
		{
			get { return m_CachedCharacterList; }
		}

		/// <summary>
		/// 離開房間場景: 角色們的動作不再繼續
		/// </summary>
		protected override void OnDestroy()
		{
			// Characters are disposed here, but their GameObjects are not destroyed by this
			// method.
			foreach (Character character in m_CharacterDict.Values)
			{
				character.Dispose();
			}

			base.OnDestroy();
		}

		public Character Spawn(string id, Vector3 position)
		{
			// Despawning first means spawning an ID that is already present replaces the old
			// character, so one ID never maps to two objects.
			Despawn(id);

			RoomReference roomReference = MonoBehaviourSingleton<RoomManager>.Instance.Reference;
			// The character starts under unplacedTransform; RoomManager.PlaceCharacter later
			// reparents it to placedTransform. Local scale is then forced to one whatever the
			// prefab holds.
			GameObject obj = Instantiate(Resources.Load<GameObject>(CHARACTER_PATH), roomReference.unplacedTransform);
			obj.name = id;
			obj.transform.localScale = Vector3.one;

			Character character = obj.GetComponent<Character>();
			// The caller in RoomManager.SpawnCharacters follows this with Move(tile) and
			// PlaceCharacter, so the position given here is only the starting point.
			character.Move(position);
			character.SetCharacter(id);
			m_CharacterDict[id] = character;
			return character;
		}

		public void Despawn(string id)
		{
			Character character;

			// Unknown IDs return without effect, which lets Spawn call this unconditionally.
			if (!m_CharacterDict.TryGetValue(id, out character))
			{
				return;
			}

			m_CharacterDict.Remove(id);

			// The entry is removed even when the Unity object is already destroyed, because
			// Unity's overloaded null check skips Dispose and Destroy for it.
			if (character != null)
			{
				character.Dispose();
				Destroy(character.gameObject);
			}
		}

		public void DespawnAll()
		{
			// The keys are copied first because Despawn removes entries, and changing a Dictionary
			// while enumerating its keys throws.
			foreach (string id in new List<string>(m_CharacterDict.Keys))
			{
				Despawn(id);
			}
		}

		public void CacheCharacter()
		{
			m_CachedCharacterList = new List<string>(m_CharacterDict.Keys);
		}

		/// <summary>
		/// 存下當前樓層角色所站的格子
		/// </summary>
		public void SaveCharacterPosition()
		{
			// The floor is written first so GetSavedTile can reject a position saved on another
			// floor.
			int floor = MonoBehaviourSingleton<RoomManager>.Instance.CurrentFloor;

			foreach (KeyValuePair<string, Character> pair in m_CharacterDict)
			{
				// Characters without an origin tile keep whatever was saved before. For example,
				// character "A" standing on tile (3,5) on floor 2 is stored under the key prefix
				// plus "A" as "2,3,5".
				if (pair.Value != null && pair.Value.origin != null)
				{
					PlayerPrefs.SetString(SAVE_KEY + pair.Key, string.Format("{0},{1},{2}", floor, pair.Value.origin.x, pair.Value.origin.y));
				}
			}

			// Flushes to disk once, after all keys are written.
			PlayerPrefs.Save();
		}

		public void RemoveCharacterSave(string id)
		{
			PlayerPrefs.DeleteKey(SAVE_KEY + id);
		}

		/// <summary>
		/// 角色存下的格子 (不在該樓層則為null)
		/// </summary>
		public Tile GetSavedTile(string id, int floor)
		{
			// An unsaved ID, or a value without exactly three comma-separated parts, fails the
			// length check and returns null.
			string[] values = PlayerPrefs.GetString(SAVE_KEY + id, string.Empty).Split(',');

			// With "2,3,5" saved, asking for floor 2 looks up the floor tile at (3,5), while
			// asking for floor 1 returns null. The caller still checks the result for null and
			// IsBlock.
			if (values.Length != 3 || Utility.LoadInt(values[0], 0) != floor)
			{
				return null;
			}

			return MonoBehaviourSingleton<TileManager>.Instance.GetTileByCoordinate(Utility.LoadInt(values[1], 0), Utility.LoadInt(values[2], 0), TileType.Floor);
		}

		public void RefreshCharacterResource()
		{
			foreach (Character character in m_CharacterDict.Values)
			{
				character.RefreshResource();
			}
		}

		/// <summary>
		/// The current floor's server entry is skipped because the live dictionary stands in for
		/// it, so an unsaved removal on this floor already counts as absent.
		/// </summary>
		public bool IsCharacterIn(string id)
		{
			if (m_CharacterDict.ContainsKey(id))
			{
				return true;
			}

			string currentFloor = MonoBehaviourSingleton<RoomManager>.Instance.CurrentFloor.ToString();
			Dictionary<string, APIClass.House> houseDict = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data;

			foreach (KeyValuePair<string, APIClass.House> pair in houseDict)
			{
				if (pair.Key != currentFloor && pair.Value.units != null && pair.Value.units.ContainsKey(id))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 角色比床多 (每個角色要一張床)
		/// </summary>
		public bool IsMaxCharacter()
		{
			// The comparison is strict: 3 characters with 3 beds gives false, and 4 with 3 gives
			// true.
			return GetCharacterCount() > MonoBehaviourSingleton<RoomManager>.Instance.GetBedCount();
		}

		/// <summary>
		/// 角色比床多, 且床已到上限(無法再放床)
		/// </summary>
		public bool IsMaxCharacterAndBed()
		{
			return IsMaxCharacter() && MonoBehaviourSingleton<RoomManager>.Instance.IsMaxBed();
		}

		/// <summary>
		/// 收起床(已從房間拿起)後, 床是否仍夠角色睡
		/// </summary>
		public bool CanMoveBed()
		{
			// Uses >=, unlike IsMaxCharacter. With 3 characters, 3 remaining beds give true and 2
			// give false.
			return MonoBehaviourSingleton<RoomManager>.Instance.GetBedCount() >= GetCharacterCount();
		}

		/// <summary>
		/// 全房子的角色數 (當前樓層以場上為準)
		/// </summary>
		private int GetCharacterCount()
		{
			// For example, 2 characters live on floor 1 plus a server entry "2" with 3 units gives
			// 5. Keys are compared as strings because house_data is keyed by floor number text.
			int count = m_CharacterDict.Count;
			string currentFloor = MonoBehaviourSingleton<RoomManager>.Instance.CurrentFloor.ToString();
			Dictionary<string, APIClass.House> houseDict = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data;

			foreach (KeyValuePair<string, APIClass.House> pair in houseDict)
			{
				if (pair.Key != currentFloor && pair.Value.units != null)
				{
					count += pair.Value.units.Count;
				}
			}

			return count;
		}
	}
}
