/*
 * Drives the panel shown while visiting another player's house. SetInfo stores the visited
 * player's name and UID, and OnIn then fills in the level, a row of hearts, the like count and the
 * floor buttons from the house data that GetHouse_Get_Player_House returns. SetFloorButton caches
 * each floor's state in m_FloorStateDict, and OnClick reads it back, so RefreshFloorButton must
 * run before floor clicks arrive. Each left mouse press raycasts for a resource bubble; if one is
 * hit and RoomManager is not busy, the code requests that player's resource and shows the rewards.
 * Liking and collecting both set RoomManager's processing flag around their server calls and clear
 * it in the callback.
 */
using System;
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class RoomFriend_Main : GamePanel
{
	public Text levelTitleText;
	public Text levelText;
	public Text nameText;
	public Text leaveText;
	public Text likeText;
	public GameObject[] floorButtons;
	public GameObject backButton;
	public GameObject leaveButton;
	public GameObject likeButton;
	public GameObject heartObj;
	public Image starImage;

	/// <summary>
	/// Heart icons spawned from the pool are kept here so they can be returned before each redraw
	/// and when the panel is disabled.
	/// </summary>
	private List<GameObject> m_HeartObjList = new List<GameObject>();

	private Dictionary<int, Room.FloorState> m_FloorStateDict = new Dictionary<int, Room.FloorState>();

	private int m_CurrentFloor;

	/// <summary>
	/// These are static, so the values outlive the instance; SetInfo must set them before OnIn
	/// reads them.
	/// </summary>
	private static string m_UID;
	private static string m_Name;

	/// <summary>
	/// OBJ_NAME + HEART_NAME forms the pool key "Room_Main_Heart", which spawning and despawning
	/// must share.
	/// </summary>
	private const string OBJ_NAME = "Room_Main_";
	private const string HEART_NAME = "Heart";

	void Start()
	{
		foreach (var obj in floorButtons)
		{
			EventListener.Get(obj).onClick = OnClick;
		}

		EventListener.Get(backButton).onClick = OnClick;
		EventListener.Get(leaveButton).onClick = OnClick;
		EventListener.Get(likeButton).onClick = OnClick;
	}

	public override void SetInfo(params object[] data)
	{
		// The order is fixed: data[0] is the display name and data[1] is the UID used for the
		// server calls.
		m_Name = Utility.LoadString(data[0], string.Empty);
		m_UID = Utility.LoadString(data[1], string.Empty);
	}

	protected override void OnIn()
	{
		nameText.text = m_Name;
		// Each visit starts on floor 1, so clicking the floor 1 button is ignored until another
		// floor has been chosen.
		m_CurrentFloor = 1;

		LanguageCheck();
		RefreshLevel();
		RefreshHeart();
		RefreshLike();
		RefreshFloorButton();
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			// SelectGameObject checks for the mouse press again, so CheckResource does nothing
			// when it is called at any other time.
			CheckResource();
		}
	}

	void OnDisable()
	{
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME + HEART_NAME, m_HeartObjList);
	}

	private void LanguageCheck()
	{
		levelTitleText.text = Localization.GetString("001000026");
		leaveText.text = Localization.GetString("805020311");
	}

	private void RefreshLevel()
	{
		var playerHouse = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Player_House();
		levelText.text = playerHouse.level.ToString();
	}

	private void RefreshHeart()
	{
		var playerHouse = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Player_House();
		// The previous hearts are returned first so that repeated refreshes do not pile up icons.
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME + HEART_NAME, m_HeartObjList);
		// Shows one heart for each started 20 points of happiness. For example, happy 45 gives
		// 2.25, which rounds up to 3 hearts; 40 gives 2 and 0 gives none.
		var num = Mathf.CeilToInt(playerHouse.happy / 20f);

		for (int i = 0; i < num; i++)
		{
			var obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME + HEART_NAME, heartObj, m_HeartObjList);
			// Each heart is parented beside the template so it lays out in the same container, and
			// its scale is reset after reparenting.
			obj.transform.SetParent(heartObj.transform.parent);
			obj.transform.localScale = Vector3.one;
			obj.SetActive(true);
		}
	}

	private void RefreshLike()
	{
		var playerHouse = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Player_House();
		likeText.text = playerHouse.pressed_like_count.ToString();
		// The "02" star is shown while a like can still be given and the "01" star once it cannot.
		var imageName = playerHouse.can_like ? "story_icon_starpoint02" : "story_icon_starpoint01";
		starImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(imageName);
	}

	private void RefreshFloorButton()
	{
		var playerHouse = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Player_House();
		var friendDict = playerHouse.house_data;

		for (int i = 0; i < floorButtons.Length; i++)
		{
			// Floors are 1-based, so button index 0 is floor 1. A floor counts as unlocked when
			// house_data has that number as a string key, such as "2".
			var floor = i + 1;

			Room.FloorState state;
			if (friendDict.ContainsKey(floor.ToString()))
				state = Room.FloorState.Unlocked;
			else
				state = Room.FloorState.Locked;

			SetFloorButton(floor, floorButtons[i], state);
		}
	}

	private void CheckResource()
	{
		var obj = SelectGameObject(delegate(GameObject selectedObj)
		{
			// Accepts only a hit named "Bubble_2" whose grandparent carries a Character or
			// Furniture component.
			return (selectedObj.transform.parent.parent.GetComponent<Room.Character>() != null || selectedObj.transform.parent.parent.GetComponent<Room.Furniture>() != null) && selectedObj.name == "Bubble_2";
		});

		// The IsProcessing check stops a second request from starting while one is still pending.
		if (obj == null || MonoBehaviourSingleton<RoomManager>.Instance.IsProcessing)
			return;

		MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(true);
		// Uses the visited player's UID. The processing flag is cleared after both success and
		// failure.
		MonoBehaviourSingleton<GameAPI>.Instance.House_Get_Player_Resource(m_UID, delegate (bool isSuccess, int errorCode, object userData)
		{
			if (isSuccess)
			{
				var getResource = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Player_Resource();
				var getList = getResource.receive_list;
				// Each receive_list entry becomes an ItemInfo in the same order, with reward_type
				// cast to the slot type enum.
				var list = new CLASS.ItemInfo[getList.Length];

				for (int i = 0; i < list.Length; i++)
				{
					list[i] = new CLASS.ItemInfo(getList[i].reward_id, (ENUM.ItemOneSlotType)getList[i].reward_type, getList[i].quantity, getList[i].reward_lv);
				}

				MonoBehaviourSingleton<RoomManager>.Instance.ShowReward(ENUM.RoomReward.House, list, null);

				MonoBehaviourSingleton<Room.AIManager>.Instance.RefreshCharacterResource();
				MonoBehaviourSingleton<RoomManager>.Instance.RefreshFurnitureResource();

				var playerHouse = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Player_House();
				// Only the cached house data is changed here; it is not fetched again.
				playerHouse.can_receive = false;
			}

			MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(false);
		}, true, null);
	}

	private GameObject SelectGameObject(Predicate<GameObject> condition)
	{
		// Returns null unless the left button went down this frame.
		if (!Input.GetMouseButtonDown(0))
			return null;

		var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// Returns the first hit, in array order, that satisfies condition. RaycastAll does not
		// sort hits by distance, so this is not always the nearest one.
		var hitList = Physics.RaycastAll(ray, Mathf.Infinity);

		foreach (var hit in hitList)
		{
			if (condition(hit.transform.gameObject))
				return hit.transform.gameObject;
		}

		return null;
	}

	private void SetFloorButton(int floor, GameObject obj, Room.FloorState state)
	{
		var lockObj = Utility.GetGameObject(obj, "LockImage");
		lockObj.SetActive(state == Room.FloorState.Locked);

		var backgroundImg = Utility.GetComponent<Image>(obj, "Info/Background");
		var backgroundImgName = (state == Room.FloorState.Unlocked) ? "house_ui_button_s_5_3" : "common_button_s_4_3";
		backgroundImg.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(backgroundImgName);

		var iconImg = Utility.GetComponent<Image>(obj, "Info/IconImage");
		iconImg.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("house_ui_icon_house");
		
		var text = Utility.GetComponent<Text>(obj, "Info/FloorText");
		// Floors 1 and 2 have their own label keys; every other floor number uses the third key.
		var localize = (floor == 1 ? "805020251" : (floor == 2 ? "805020252" : "805020253"));
		text.text = Localization.GetString(localize);

		// Records the state so that OnClick can reject locked floors.
		m_FloorStateDict[floor] = state;
	}

	private void OnClick(GameObject obj)
	{
		// Back and leave both show the same confirmation. Its first button reloads the "Room"
		// scene and its second has no action.
		if (obj == backButton || obj == leaveButton)
		{
			UnityEngine.Events.UnityAction okAction = delegate { MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Room"); };

			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
				Localization.GetString("016000012"),
				Localization.GetString("805020338"),
				new UnityEngine.Events.UnityAction[] { okAction, null });
		}
		else if (obj == likeButton)
		{
			var houseData = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Player_House();

			// Nothing happens once can_like is false, which is the state the star sprite shows.
			if (!houseData.can_like)
				return;

			MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(true);
			MonoBehaviourSingleton<GameAPI>.Instance.House_Give_Like(m_UID, delegate(bool isSuccess, int errorCode, object userData)
			{
				if (isSuccess)
				{
					// On success the cached count and flag are updated locally and only the like
					// display is redrawn.
					houseData.pressed_like_count++;
					houseData.can_like = false;
					RefreshLike();
				}

				MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(false);
			}, true, null);
		}
		else
		{
			for (int i = 0; i < floorButtons.Length; i++)
			{
				if (obj == floorButtons[i])
				{
					var floor = i + 1;

					if (m_CurrentFloor == floor)
						return;

					var state = m_FloorStateDict[floor];
					// A floor that is not unlocked leaves the loop without changing floors.
					if (state != Room.FloorState.Unlocked)
						break;

					m_CurrentFloor = floor;

					MonoBehaviourSingleton<RoomManager>.Instance.ChangeFloor(floor, false);
					break;
				}
			}
		}
	}
}
