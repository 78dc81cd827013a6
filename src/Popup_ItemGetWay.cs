/*
 * Shows where an item can be obtained: stage entries for normal and elite areas and one entry per
 * other source type. SetInfo stores the item id and hides the icon. In loads three master tables,
 * then chains Player_Stage and Gacha_List requests only for data not yet cached, and finally calls
 * SetGetWayUI. SetGetWayUI fills the icon, title, name, count and source lists, spawns one pooled
 * GetWay_OneSlot per entry and calls base.In, so the panel opens only once data is ready. Out
 * despawns, clears both lists and releases the master data.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using System.Collections.Generic;

public class Popup_ItemGetWay : GamePanel
{
	public GameObject getWay_obj;
	public GameObject name_obj;
	public GameObject amount_obj;
	public GameObject close_btn;
	public Text title_text;
	public Text tip_text;

	public Item_OneSlot itemIcon_oneSlot;

	private MasterClass.Item_Data item_Data;
	private APIClass.Player_Stage playerStageList;

	private string m_ItemId;
	private bool isHaveItem;

	private Dictionary<string, MasterClass.Item_Data> m_ItemData;
	private Dictionary<string, MasterClass.Stage_Data> m_StageData;
	private Dictionary<string, MasterClass.UI_Activate_Data> ui_activate_data;

	private readonly string GETWAY_ITEM_TAG = "GetWayItem";

	private List<GameObject> m_getWayList = new List<GameObject>();
	private CLASS.ItemInfo itemInfo = new CLASS.ItemInfo();

	/// <summary>
	/// Keys are the integer values of ENUM.AreaType (stageList) or ENUM.GetWayType (otherList). Add
	/// throws on a repeated key, so Out must clear both before the next open.
	/// </summary>
	private Dictionary<int, List<string>> stageList = new Dictionary<int, List<string>>();
	private Dictionary<int, List<string>> otherList = new Dictionary<int, List<string>>();

	private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

	void Start ()
	{
		EventListener.Get(close_btn).onClick = OnClickFunction;
	}

	public override void Out (UnityEngine.Events.UnityAction action = null)
	{
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(GETWAY_ITEM_TAG, m_getWayList);
		stageList.Clear();
		otherList.Clear();
		itemIcon_oneSlot.Reset();
		itemIcon_oneSlot.gameObject.SetActive(false);
		MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
		base.Out(action);
	}

	public override void In ()
	{
		m_StageData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, m_ResetList);
		m_ItemData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, m_ResetList);
		ui_activate_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data, m_ResetList);

		// Requests only what is missing from GameAPI's cache. A failed stage request ends the
		// chain without showing the popup, and a failed gacha request closes it.
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage() == null) {
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage(OnPlayerStage);
		} else if (MonoBehaviourSingleton<GameAPI>.Instance.GetGacha_List() == null) {
			MonoBehaviourSingleton<GameAPI>.Instance.Gacha_List(OnGachaList);
		} else {
			SetGetWayUI();
		}
	}

	public override void SetInfo (params object[] _data)
	{
		m_ItemId = Utility.LoadString(_data[0]);

		itemIcon_oneSlot.gameObject.SetActive(false);
	}

	private void SetGetWayUI ()
	{
		itemInfo.id = m_ItemId;
		itemInfo.lv = 0;
		itemInfo.count = 0;

		// Ids absent from item_data are treated as currency. The whole item block below is then
		// skipped, so only the icon is shown.
		if (m_ItemData.ContainsKey(m_ItemId)) {
			itemInfo.type = ENUM.ItemOneSlotType.Item;
			itemInfo.count = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(m_ItemId);
			item_Data = m_ItemData[m_ItemId];
		} else {
			itemInfo.type = ENUM.ItemOneSlotType.Currency;
		}

		if (itemInfo.type == ENUM.ItemOneSlotType.Item) {
			Item_OneSlot item_OneSlot = itemIcon_oneSlot.GetComponent<Item_OneSlot>();

			if (itemInfo.type == ENUM.ItemOneSlotType.Item) {
				// Character and equipment types use the overload that also takes a level (0 here).
				if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(itemInfo.id) == (int)ItemType.Character || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(itemInfo.id) == (int)ItemType.Equitment) {
					item_OneSlot.SetInfo(itemInfo.id, itemInfo.count, itemInfo.lv, itemInfo.type).EnableLongPressShowItemDetail();
				} else {
					item_OneSlot.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type).EnableLongPressShowItemDetail();
				}
			} else if (itemInfo.type == ENUM.ItemOneSlotType.Currency) {
				item_OneSlot.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type);
			} else if (itemInfo.type == ENUM.ItemOneSlotType.Exp) {
				item_OneSlot.SetInfo(itemInfo.id, itemInfo.count, itemInfo.type);
			}

			// Any nonzero owned count counts as owned, and the title picks one of two strings.
			isHaveItem = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(m_ItemId) == 0 ? false : true;
			playerStageList = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();
			itemIcon_oneSlot.SetInfo(m_ItemId, 0, ENUM.ItemOneSlotType.Item).HideCountText();

			int count = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(m_ItemId);

			title_text.text = (isHaveItem == true ? Localization.GetString("016000047") : Localization.GetString("016000048"));
			MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(name_obj, Localization.GetString(item_Data.name.ToString()), Localization.GetString(item_Data.description_1));

			MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(amount_obj, Localization.GetString("016000050"), count.ToString());
			tip_text.text = Localization.GetString("016000049");

			SetGetWayList();
			CreateList();
		}

		itemIcon_oneSlot.gameObject.SetActive(true);

		// The panel is opened from here, after the data has arrived, not from In.
		base.In();
	}

	private void GetStageList (ENUM.AreaType type, string areaID)
	{
		// Adds nothing unless the item lists stages for this area. If the player has stage records
		// there, GetLastStage chooses the stage; otherwise it uses the item's first listed stage.
		if (item_Data.stages.ContainsKey(areaID)) {
			if (playerStageList.stage_data.ContainsKey(areaID)) {
				stageList.Add((int)type, GetLastStage(areaID));
			} else {
				stageList.Add((int)type, new List<string>(){ item_Data.stages[areaID][0] });
			}
		}
	}

	private void GetOtherList (ENUM.GetWayType type, string id)
	{
		// One list per source type that the item's get_way contains.
		if (item_Data.get_way.ContainsKey(id)) {
			otherList.Add((int)type, GetOtherList(id));
		}
	}

	private void OnPlayerStage (bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess) {
			MonoBehaviourSingleton<GameAPI>.Instance.Gacha_List(OnGachaList);
		}
	}

	private void OnGachaList (bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess) {
			SetGetWayUI();
		} else {
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ItemGetWay);
		}
	}

	private void SetGetWayList ()
	{
		if (item_Data.stages != null) {
			GetStageList(ENUM.AreaType.Normal, "1");
			GetStageList(ENUM.AreaType.Elite, "2");
		}

		if (item_Data.get_way != null) {
			GetOtherList(ENUM.GetWayType.Shop, "2");
			GetOtherList(ENUM.GetWayType.Gacha, "3");
			GetOtherList(ENUM.GetWayType.Challenge, "4");
			GetOtherList(ENUM.GetWayType.Event, "5");
		}
	}

	/// <summary>
	/// Scans the item's stages from last to first and keeps the first one found that the player has
	/// a record of, that OpenStageConfirm reports open (empty string), and that has 3 stars. Count
	/// &lt; 1 caps the result at one stage. For stages [a, b, c] where only a and b qualify, the
	/// result is [b]. If none qualify, the area's first stage is used.
	/// </summary>
	private List<string> GetLastStage (string area)
	{
		List<string> stageList = new List<string>();

		for (int i = item_Data.stages[area].Length - 1; i >= 0; i--) {
			var stageID = item_Data.stages[area][i];
			if (playerStageList.stage_data[area].stage.ContainsKey(stageID)
			    && MonoBehaviourSingleton<GameManager>.Instance.OpenStageConfirm(stageID) == string.Empty
			    && MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(stageID) == 3
			    && stageList.Count < 1
			    && ! stageList.Contains(stageID)) {
				stageList.Add(stageID);
			}
		}

		if (stageList.Count > 0) {
			return stageList;
		} else {
			stageList.Add(item_Data.stages[area][0]);
			return stageList;
		}
	}

	/// <summary>
	/// Copies every id listed for this source.
	/// </summary>
	private List<string> GetOtherList (string fromID)
	{
		List<string> List = new List<string>();

		for (int i = 0; i < item_Data.get_way[fromID].Length; i++) {
			List.Add(item_Data.get_way[fromID][i]);
		}

		return List;
	}

	private void CreateList ()
	{
		foreach (int key in stageList.Keys) {
			for (int j = 0; j < stageList[key].Count; j++) {
				GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(GETWAY_ITEM_TAG, getWay_obj, m_getWayList);
				// The area type integer is passed as the slot's key alongside the Stage type.
				item.GetComponent<GetWay_OneSlot>().SetGetWayInfo(stageList[key][j], ENUM.GetWayType.Stage, key);
				item.SetActive(true);
			}
		}

		// Only the first id of each source type gets a slot.
		foreach (int key in otherList.Keys) {
			GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(GETWAY_ITEM_TAG, getWay_obj, m_getWayList);
			item.GetComponent<GetWay_OneSlot>().SetGetWayInfo(otherList[key][0], (ENUM.GetWayType)key, key);
			item.SetActive(true);
		}
	}

	private void OnClickFunction (GameObject btn)
	{
		if (btn == close_btn) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
			// Closing goes through GamePanelManager.ClosePopup, and Out then runs the cleanup.
			MonoBehaviourSingleton<GamePanelManager>.Instance.ClosePopup(ENUM.PopPanelType.ItemGetWay);
		}
	}
}
