/*
 * Runs the room scene. ChangeFloor tears down the current floor and loads the new floor's
 * furniture asynchronously. It then spawns characters, sorts rendering and snapshots the furniture
 * and characters for later comparison. OnInvalid validates a piece by computing and colouring its
 * tiles, allowing blocked tiles only when all of them belong to one stackable parent.
 * PlaceFurniture then binds the tiles and reroutes characters. When editing ends,
 * UpdateFurnitureAndCharacter sends removals, then placements, then the character list to GameAPI,
 * each only when it differs from the snapshot, and writes the results back into the cached house
 * data.
 */
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using Room;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// 房間(房子)的管理: 樓層的擺設、家具的擺放/拿起/檢查、編輯狀態、與伺服器同步擺設、資源的領取顯示
/// </summary>
public class RoomManager : MonoBehaviourSingleton<RoomManager>
{
	public delegate void VoidDelegate();

	/// <summary>
	/// 幸福度改變時
	/// </summary>
	public VoidDelegate onHappyRefresh;

	/// <summary>
	/// 朋友房間的場景名稱
	/// </summary>
	private const string FRIEND_SCENE_NAME = "RoomFriend";

	/// <summary>
	/// 家具分頁的多國語言key (依分頁順序)
	/// </summary>
	private const int LOCALIZATION_KEY_START = 805020272;

	/// <summary>
	/// Built lazily on the first read of LocalizationDict.
	/// </summary>
	private Dictionary<FurnitureType, string> m_LocalizationDict;

	private RoomReference m_RoomReference;

	/// <summary>
	/// Used both as an int and as its string form, which is the key into house_data.
	/// </summary>
	private int m_CurrentFloor = 1;

	/// <summary>
	/// False in a friend's room. It selects which house data is read, and false skips saved
	/// character positions and server updates.
	/// </summary>
	private bool m_IsPlayer = true;

	private bool m_IsEditChar;

	private bool m_IsEditFurniture;

	private bool m_IsInShop;

	/// <summary>
	/// Set true for the whole server chain in UpdateFurnitureAndCharacter; Furniture suppresses
	/// reward bubbles while it is true.
	/// </summary>
	private bool m_IsProcessing;

	/// <summary>
	/// 當前樓層的家具們 (家具ID為key)
	/// </summary>
	private Dictionary<string, Furniture> m_FurnitureDict = new Dictionary<string, Furniture>();

	/// <summary>
	/// 編輯前的家具擺設 (家具ID為key)
	/// </summary>
	private Dictionary<string, APIClass.House.Furniture> m_CachedFurnitureDict = new Dictionary<string, APIClass.House.Furniture>();

	public Dictionary<FurnitureType, string> LocalizationDict
	{
		get
		{
			if (m_LocalizationDict == null)
			{
				m_LocalizationDict = new Dictionary<FurnitureType, string>();

				// Each type's key is the start value plus its enum ordinal: All maps to the start
				// value and Wall to start plus 2. None gets no key.
				foreach (FurnitureType type in System.Enum.GetValues(typeof(FurnitureType)))
				{
					if (type != FurnitureType.None)
					{
						m_LocalizationDict.Add(type, (LOCALIZATION_KEY_START + (int)type).ToString());
					}
				}
			}

			return m_LocalizationDict;
		}
	}

	public RoomReference Reference
	{
		get
		{
			if (m_RoomReference == null)
			{
				// Found once by object name and cached for later calls.
				m_RoomReference = GameObject.Find("Room").GetComponent<RoomReference>();
			}

			return m_RoomReference;
		}
	}

	public int CurrentFloor
	{
		get { return m_CurrentFloor; }
	}

	public bool IsPlayer
	{
		get { return m_IsPlayer; }
	}

	public bool IsEditChar
	{
		get { return m_IsEditChar; }
	}

	public bool IsEditFurniture
	{
		get { return m_IsEditFurniture; }
	}

	public bool IsInShop
	{
		get { return m_IsInShop; }
	}

	public bool IsProcessing
	{
		get { return m_IsProcessing; }
	}

	void Start()
	{
		// Always starts on floor 1; the scene name decides whether the player's house or a
		// friend's house is loaded.
		ChangeFloor(1, SceneManager.GetActiveScene().name != FRIEND_SCENE_NAME);
	}

	public void SetIsEditChar(bool isEdit)
	{
		m_IsEditChar = isEdit;
	}

	public void SetIsEditFurniture(bool isEdit)
	{
		m_IsEditFurniture = isEdit;
	}

	public void SetIsInShop(bool isInShop)
	{
		m_IsInShop = isInShop;
	}

	public void SetIsProcessing(bool isProcessing)
	{
		m_IsProcessing = isProcessing;
	}

	public MasterClass.Furniture_Data GetFurnitureData(string id)
	{
		Dictionary<string, MasterClass.Furniture_Data> furnitureDict = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Furniture_Data>>(ENUM.MasterData.furniture_data);

		// Returns null when the table is missing, the id is empty or the id is unknown.
		if (furnitureDict == null || string.IsNullOrEmpty(id) || !furnitureDict.ContainsKey(id))
		{
			return null;
		}

		return furnitureDict[id];
	}

	/// <summary>
	/// 全房子的床數 (當前樓層以場上為準)
	/// </summary>
	public int GetBedCount()
	{
		// For example, 1 bed placed on the current floor plus 2 bed items in server floor "2"
		// gives 3. Items whose master data is not found are not counted.
		int count = m_FurnitureDict.Values.Count(furniture => furniture.IsBed);
		string currentFloor = m_CurrentFloor.ToString();

		foreach (KeyValuePair<string, APIClass.House> pair in MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data)
		{
			if (pair.Key == currentFloor || pair.Value.items == null)
			{
				continue;
			}

			foreach (APIClass.House.Furniture item in pair.Value.items.Values)
			{
				MasterClass.Furniture_Data data = GetFurnitureData(item.item_id);

				if (data != null && data.is_bed)
				{
					count++;
				}
			}
		}

		return count;
	}

	public bool IsMaxBed()
	{
		// Reaching the cap exactly already counts as max.
		return GetBedCount() >= MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().max_bed;
	}

	/// <summary>
	/// 換樓層: 清掉當前樓層, 擺上該樓層的家具與角色
	/// </summary>
	public void ChangeFloor(int floor, bool isPlayer = true)
	{
		m_IsPlayer = isPlayer;
		m_CurrentFloor = floor;

		// Each piece is released from its tiles before its object is destroyed. The dictionary is
		// cleared after the loop because it cannot change while being enumerated.
		foreach (Furniture furniture in m_FurnitureDict.Values)
		{
			furniture.Remove();
			Destroy(furniture.gameObject);
		}

		m_FurnitureDict.Clear();
		MonoBehaviourSingleton<Room.AIManager>.Instance.DespawnAll();

		Dictionary<string, APIClass.House.Furniture> items = null;
		string[] units = null;

		if (isPlayer)
		{
			Dictionary<string, APIClass.House> houseDict = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data;

			if (houseDict.ContainsKey(floor.ToString()))
			{
				items = houseDict[floor.ToString()].items;
				// The player's house keys units by character ID, while a friend's house stores an
				// array; both are reduced to an ID array. A missing floor leaves both null, and
				// empty collections replace them below.
				units = houseDict[floor.ToString()].units != null ? houseDict[floor.ToString()].units.Keys.ToArray() : null;
			}
		}
		else
		{
			Dictionary<string, APIClass.Friend_House> friendDict = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Player_House().house_data;

			if (friendDict.ContainsKey(floor.ToString()))
			{
				items = friendDict[floor.ToString()].items;
				units = friendDict[floor.ToString()].units;
			}
		}

		// The callback runs only after every piece has loaded and been placed. This ensures
		// SpawnCharacters sees the final blocked tiles and the snapshots match the loaded layout.
		LoadFurniture(items ?? new Dictionary<string, APIClass.House.Furniture>(), delegate ()
		{
			SpawnCharacters(units ?? new string[0]);
			Reference.sorter.SortAll();
			CacheFurnitureDict();
			MonoBehaviourSingleton<Room.AIManager>.Instance.CacheCharacter();
		});
	}

	/// <summary>
	/// 蓋好新樓層 (伺服器已扣資源)
	/// </summary>
	public void AddFloor(int floor)
	{
		APIClass.House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
		Dictionary<string, MasterClass.House_Data> houseMaster = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.House_Data>>(ENUM.MasterData.house_data);
		// Only the local copy changes. For example, 500 wood with an f_resource_A of 200 leaves
		// 300, and the new empty floor entry lets ChangeFloor load the floor.
		MasterClass.House_Data houseData = houseMaster[floor.ToString()];

		houseInfo.wood_point -= houseData.f_resource_A;
		houseInfo.stone_point -= houseData.f_resource_B;
		houseInfo.house_data[floor.ToString()] = new APIClass.House
		{
			items = new Dictionary<string, APIClass.House.Furniture>(),
			units = new Dictionary<string, APIClass.House.Unit>()
		};

		if (MonoBehaviourSingleton<GameManager>.Instance.onRoomRefresh != null)
		{
			MonoBehaviourSingleton<GameManager>.Instance.onRoomRefresh();
		}
	}

	/// <summary>
	/// 把家具擺到它所在的格子上, 不能擺則回傳false
	/// </summary>
	public bool PlaceFurniture(Furniture furniture)
	{
		List<Tile> area;

		// OnInvalid also fills area, and it returns true when the piece cannot be placed.
		if (furniture == null || OnInvalid(furniture, out area))
		{
			return false;
		}

		Furniture parent = GetParentFurniture(furniture, area);
		// A stacked piece goes under its parent's childRootTransform, and any other piece goes
		// under placedTransform.
		furniture.Place(area, parent, parent != null ? parent.childRootTransform : Reference.placedTransform);
		m_FurnitureDict[furniture.ID] = furniture;

		// Clears the validity colouring that OnInvalid left on the tiles.
		MonoBehaviourSingleton<TileManager>.Instance.ResetState(furniture.tileType);
		MonoBehaviourSingleton<TileManager>.Instance.Reset();

		foreach (Character character in MonoBehaviourSingleton<Room.AIManager>.Instance.CharacterDict.Values)
		{
			// Each character receives the newly covered tiles so it can route around them.
			character.Reroute(area);
		}

		return true;
	}

	/// <summary>
	/// 從格子上拿起家具
	/// </summary>
	public void RemoveFurniture(Furniture furniture)
	{
		// Neither destroys the object nor resets tile colouring; the caller handles both.
		furniture.Remove();
		m_FurnitureDict.Remove(furniture.ID);
	}

	public void PlaceCharacter(Character character)
	{
		// Characters move from the unplaced to the placed container before Character.Place runs.
		character.transform.SetParent(Reference.placedTransform);
		character.Place();
	}

	/// <summary>
	/// 檢查物件能否擺在當前的格子上, 並標示所佔格子的顏色; 不能擺則回傳true
	/// </summary>
	public bool OnInvalid(BaseUnit unit, out List<Tile> area)
	{
		Furniture furniture = unit as Furniture;
		TileType type = (furniture != null) ? furniture.tileType : TileType.Floor;
		bool isInvalid;

		if (furniture != null)
		{
			area = furniture.GetArea();
			// A piece is invalid without an origin, or when fewer tiles come back than it needs.
			// For example, a 2x3 piece that gets only 4 tiles near the grid edge is rejected.
			isInvalid = unit.origin == null || area.Count < furniture.width * furniture.length;

			// Blocked tiles are accepted only for stacking. A small piece whose tiles all belong
			// to a table with a childRootTransform is valid.
			if (!isInvalid && area.Any(tile => tile.IsBlock))
			{
				isInvalid = GetParentFurniture(furniture, area) == null;
			}
		}
		else
		{
			area = new List<Tile>();

			if (unit.origin != null)
			{
				area.Add(unit.origin);
			}

			// A character covers just its origin tile, and that tile must not be blocked.
			isInvalid = unit.origin == null || unit.origin.IsBlock;
		}

		// Colours for this tile type are reset first. Covered tiles then get SetState(true) when
		// the placement is valid and SetState(false) otherwise.
		MonoBehaviourSingleton<TileManager>.Instance.ResetState(type);

		foreach (Tile tile in area)
		{
			tile.SetState(!isInvalid);
		}

		return isInvalid;
	}

	/// <summary>
	/// 家具所佔的格子都在同一個可疊放的家具上時, 回傳該家具
	/// </summary>
	private Furniture GetParentFurniture(Furniture furniture, List<Tile> area)
	{
		// A piece that can hold children cannot itself be stacked, and an empty area has no
		// parent.
		if (area.Count == 0 || furniture.childRootTransform != null)
		{
			return null;
		}

		Furniture parent = area[0].CurrentFurniture;

		// The candidate comes from the first tile, and every tile must share it. Excluding the
		// piece itself matters when a placed piece is re-validated while its tiles still point at
		// it.
		if (parent == null || parent == furniture || parent.childRootTransform == null || !area.All(tile => tile.CurrentFurniture == parent))
		{
			return null;
		}

		return parent;
	}

	/// <summary>
	/// 記下編輯前的家具擺設
	/// </summary>
	public void CacheFurnitureDict()
	{
		// Built with GetFurnitureInfo so UpdateFurniture compares records in the same format.
		m_CachedFurnitureDict.Clear();

		foreach (Furniture furniture in m_FurnitureDict.Values)
		{
			m_CachedFurnitureDict.Add(furniture.ID, GetFurnitureInfo(furniture));
		}
	}

	/// <summary>
	/// 編輯完成: 家具與角色有改變時送到伺服器
	/// </summary>
	public void UpdateFurnitureAndCharacter(UnityAction action)
	{
		// Friend rooms skip the server and run the callback directly.
		if (!m_IsPlayer)
		{
			if (action != null)
			{
				action();
			}
			return;
		}

		// The flag stays set until both steps finish. Each step moves on even when its server call
		// fails, so the flag is always cleared.
		SetIsProcessing(true);
		UpdateFurniture(delegate ()
		{
			UpdateCharacter(delegate ()
			{
				SetIsProcessing(false);

				if (action != null)
				{
					action();
				}
			});
		});
	}

	public void RefreshFurnitureResource()
	{
		foreach (Furniture furniture in m_FurnitureDict.Values)
		{
			furniture.RefreshResource();
		}
	}

	public void DisableAllResource()
	{
		foreach (Furniture furniture in m_FurnitureDict.Values)
		{
			furniture.DisableBubble();
		}

		foreach (Character character in MonoBehaviourSingleton<Room.AIManager>.Instance.CharacterDict.Values)
		{
			character.DisableBubble();
		}
	}

	/// <summary>
	/// 顯示領到的資源 (經驗由房間等級條顯示)
	/// </summary>
	public void ShowReward(int exp, CLASS.ItemInfo[] items, UnityAction action)
	{
		// Wood and stone are added locally before the obtain popup appears.
		AddResource(items);
		MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(items, false, action);
	}

	/// <summary>
	/// 顯示在朋友房間領到的資源
	/// </summary>
	public void ShowReward(ENUM.RoomReward type, CLASS.ItemInfo[] items, UnityAction action)
	{
		AddResource(items);
		MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(items, false, action);
	}

	/// <summary>
	/// 領到的木頭、石頭加到房子的資源
	/// </summary>
	private void AddResource(CLASS.ItemInfo[] items)
	{
		APIClass.House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();

		foreach (CLASS.ItemInfo item in items)
		{
			// Only currency items count, and their id is compared with the enum's numeric value as
			// text.
			if (item.type != ENUM.ItemOneSlotType.Currency)
			{
				continue;
			}

			if (item.id == ((int)ENUM.Currency.wood_point).ToString())
			{
				houseInfo.wood_point += item.count;
			}
			else if (item.id == ((int)ENUM.Currency.stone_point).ToString())
			{
				houseInfo.stone_point += item.count;
			}
		}

		// Fires once after all items, even when none matched.
		if (MonoBehaviourSingleton<GameManager>.Instance.onRoomRefresh != null)
		{
			MonoBehaviourSingleton<GameManager>.Instance.onRoomRefresh();
		}
	}

	private APIClass.House.Furniture GetFurnitureInfo(Furniture furniture)
	{
		APIClass.House.Furniture info = new APIClass.House.Furniture();
		info.item_id = furniture.ItemID;
		// A piece without an origin is recorded at 0,0, and a missing parent is written as "0",
		// the same value PlaceLoadedFurniture treats as no parent.
		info.x = furniture.origin != null ? furniture.origin.x : 0;
		info.y = furniture.origin != null ? furniture.origin.y : 0;
		info.direction = (int)furniture.CurrentDirection;
		info.parent_id = string.IsNullOrEmpty(furniture.ParentID) ? "0" : furniture.ParentID;
		return info;
	}

	/// <summary>
	/// 載入家具並擺上格子 (先擺下面的家具, 再擺疊在上面的)
	/// </summary>
	private void LoadFurniture(Dictionary<string, APIClass.House.Furniture> items, UnityAction finishedAction)
	{
		Dictionary<string, Furniture> loadedDict = new Dictionary<string, Furniture>();
		// loadCount counts skipped and loaded items alike, and whichever callback brings it to
		// items.Count finishes the load. With 3 items, one unknown in master data, the skip makes
		// it 1, and the two load callbacks bring it to 3, so placement runs once.
		int loadCount = 0;

		// With no items the loop would never reach the count, so the finish runs immediately.
		if (items.Count == 0)
		{
			finishedAction();
			return;
		}

		foreach (KeyValuePair<string, APIClass.House.Furniture> pair in items)
		{
			string id = pair.Key;
			MasterClass.Furniture_Data data = GetFurnitureData(pair.Value.item_id);

			if (data == null)
			{
				if (++loadCount == items.Count)
				{
					PlaceLoadedFurniture(items, loadedDict);
					finishedAction();
				}
				continue;
			}

			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadFurniture(data.f_image, delegate (GameObject obj)
			{
				Furniture furniture = (obj != null) ? obj.GetComponent<Furniture>() : null;

				// A failed load, whether a null object or one without a Furniture component, still
				// counts but is never placed.
				if (furniture != null)
				{
					obj.transform.SetParent(Reference.unplacedTransform);
					obj.transform.localScale = Vector3.one;
					furniture.SetInfo(id, items[id].item_id, data.is_bed, false, data.f_reward_bool, data.action_id);
					loadedDict[id] = furniture;
				}

				if (++loadCount == items.Count)
				{
					PlaceLoadedFurniture(items, loadedDict);
					finishedAction();
				}
			});
		}
	}

	private void PlaceLoadedFurniture(Dictionary<string, APIClass.House.Furniture> items, Dictionary<string, Furniture> loadedDict)
	{
		// Pieces without a parent sort first (key 0) and stacked ones after (key 1), so parents
		// claim their tiles before children are validated. OrderBy keeps the original order within
		// each group.
		IEnumerable<string> order = loadedDict.Keys.OrderBy(id => Utility.StringCheck(items[id].parent_id) && items[id].parent_id != "0" ? 1 : 0).ToList();

		foreach (string id in order)
		{
			Furniture furniture = loadedDict[id];
			APIClass.House.Furniture info = items[id];

			furniture.Rotate((CharacterDirection)info.direction);
			furniture.Move(MonoBehaviourSingleton<TileManager>.Instance.GetTileByCoordinate(info.x, info.y, furniture.tileType));

			// Pieces that no longer fit are destroyed and never enter m_FurnitureDict, so the
			// snapshot leaves them out.
			if (!PlaceFurniture(furniture))
			{
				Destroy(furniture.gameObject);
				continue;
			}

			furniture.RefreshResource();
		}

		// Clears the colouring left on the tiles by the last placement check.
		MonoBehaviourSingleton<TileManager>.Instance.Reset();
	}

	/// <summary>
	/// 擺上角色: 站在存下的格子, 沒有則隨機一個空的地板格
	/// </summary>
	private void SpawnCharacters(string[] units)
	{
		Room.AIManager aiManager = MonoBehaviourSingleton<Room.AIManager>.Instance;
		// The list is computed once and not shrunk as characters are placed, so two characters can
		// draw the same tile.
		List<Tile> freeTiles = MonoBehaviourSingleton<TileManager>.Instance.GetAllTiles(TileType.Floor).FindAll(tile => !tile.IsBlock);

		foreach (string id in units)
		{
			// Friend rooms ignore saved positions and always pick a random free tile.
			Tile tile = m_IsPlayer ? aiManager.GetSavedTile(id, m_CurrentFloor) : null;

			if (tile == null || tile.IsBlock)
			{
				// A character is skipped entirely when no free tile exists.
				if (freeTiles.Count == 0)
				{
					continue;
				}

				tile = freeTiles[Random.Range(0, freeTiles.Count)];
			}

			Character character = aiManager.Spawn(id, tile.transform.position);
			character.Move(tile);
			PlaceCharacter(character);
		}
	}

	private void UpdateFurniture(UnityAction action)
	{
		// Removal alone does not set isChanged; only a new piece or a changed x, y, direction or
		// parent does. Moving one piece from (2,3) to (4,3) sets isChanged while removedList stays
		// empty.
		List<string> removedList = m_CachedFurnitureDict.Keys.Where(id => !m_FurnitureDict.ContainsKey(id)).ToList();
		bool isChanged = m_FurnitureDict.Values.Any(furniture => !m_CachedFurnitureDict.ContainsKey(furniture.ID) || !IsSameInfo(m_CachedFurnitureDict[furniture.ID], GetFurnitureInfo(furniture)));
		// Requires an entry for the current floor in the player's house data.
		APIClass.House house = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data[m_CurrentFloor.ToString()];

		UnityAction placeAction = delegate ()
		{
			if (!isChanged)
			{
				CacheFurnitureDict();
				action();
				return;
			}

			// Sends every piece now on the floor, not only the changed ones.
			MonoBehaviourSingleton<GameAPI>.Instance.House_Place_Furniture(m_CurrentFloor, m_FurnitureDict.Values.ToArray(), delegate (bool isSuccess, int errorCode, object userData)
			{
				if (isSuccess)
				{
					APIClass.House_Place_Furniture result = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Place_Furniture();

					if (result.items != null)
					{
						// When the server returns a list, it replaces the floor's items.
						house.items = result.items;
					}

					SetHappy(result.happy, result.total_interactive_times);
					CacheFurnitureDict();
				}

				// Runs on failure too. The snapshot is then not refreshed, so the next edit is
				// compared with the older layout.
				action();
			});
		};

		if (removedList.Count == 0)
		{
			placeAction();
			return;
		}

		// Removals go to the server first, and placement follows through placeAction whatever the
		// result.
		MonoBehaviourSingleton<GameAPI>.Instance.House_Remove_Furniture(removedList.ToArray(), m_CurrentFloor.ToString(), delegate (bool isSuccess, int errorCode, object userData)
		{
			if (isSuccess)
			{
				foreach (string id in removedList)
				{
					// Removed from the local house data only on success.
					house.items.Remove(id);
				}

				APIClass.House_Remove_Furniture result = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Remove_Furniture();
				SetHappy(result.happy, result.total_interactive_times);
			}

			placeAction();
		});
	}

	private void UpdateCharacter(UnityAction action)
	{
		Room.AIManager aiManager = MonoBehaviourSingleton<Room.AIManager>.Instance;
		List<string> unitList = aiManager.CharacterDict.Keys.ToList();

		// Compared as sets of IDs, so [A,B] against a cached [B,A] makes no call.
		if (unitList.Count == aiManager.CachedCharacterList.Count && unitList.All(id => aiManager.CachedCharacterList.Contains(id)))
		{
			action();
			return;
		}

		// Sends the full character list for the current floor.
		MonoBehaviourSingleton<GameAPI>.Instance.House_Place_Unit(unitList.ToArray(), m_CurrentFloor, delegate (bool isSuccess, int errorCode, object userData)
		{
			if (isSuccess)
			{
				APIClass.House_Place_Unit result = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Place_Unit();
				APIClass.House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();

				if (result.floors != null)
				{
					// Only floors already present in the local house data are updated from the
					// result.
					foreach (KeyValuePair<string, Dictionary<string, APIClass.House.Unit>> pair in result.floors)
					{
						if (houseInfo.house_data.ContainsKey(pair.Key))
						{
							houseInfo.house_data[pair.Key].units = pair.Value;
						}
					}
				}

				// The interactive count is taken from the local house info, so it stays unchanged.
				SetHappy(result.total_happy, houseInfo.total_interactive_times);
				aiManager.CacheCharacter();
				aiManager.RefreshCharacterResource();
			}

			action();
		});
	}

	private bool IsSameInfo(APIClass.House.Furniture a, APIClass.House.Furniture b)
	{
		// Only x, y, direction and parent are compared; item_id is not.
		return a.x == b.x && a.y == b.y && a.direction == b.direction && a.parent_id == b.parent_id;
	}

	private void SetHappy(int happy, int totalInteractiveTimes)
	{
		APIClass.House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
		// Writes into the shared house object, then notifies onHappyRefresh subscribers.
		houseInfo.happy = happy;
		houseInfo.total_interactive_times = totalInteractiveTimes;

		if (onHappyRefresh != null)
		{
			onHappyRefresh();
		}
	}
}
