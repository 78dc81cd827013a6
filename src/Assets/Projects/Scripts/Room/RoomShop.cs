/*
 * Builds the furniture shop. Init sorts each open furniture record into tab lists: Hot if new,
 * All, Resource if it gives rewards, plus one of Floor, Wall, Cute or Style. It then sorts every
 * list by priority and maps furniture keys to store product IDs, querying store prices first if
 * there are any, before calling the caller's action. Activate draws the tab buttons and the
 * current tab's slots. Clicking a slot opens the FurnitureInfo popup with the item's data and
 * three callbacks: one steps through the tab's list, one redraws the shop while keeping the scroll
 * position, and one is the purchase action. Init binds the slider and the ScrollRect so that
 * moving either one moves the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Room_Shop : MonoBehaviour
{
	public GameObject furnitureObj;
	public GameObject[] tabObjs;
	public ScrollRect scrollRect;
	public Slider slider;

	private const string OBJ_NAME = "Room_Shop_Obj";

	private List<GameObject> m_FurnitureObjList = new List<GameObject>();
	/// <summary>
	/// One record can appear in several tabs at once, for example Hot, All and Floor.
	/// </summary>
	private Dictionary<Room.FurnitureType, List<MasterClass.Furniture_Data>> m_FurnitureDataDict = new Dictionary<Room.FurnitureType, List<MasterClass.Furniture_Data>>();
	/// <summary>
	/// Reverse lookup from a record object to its master-data key, used to find the item's ID for
	/// slots and popups.
	/// </summary>
	private Dictionary<MasterClass.Furniture_Data, string> m_FurnitureIDDict = new Dictionary<MasterClass.Furniture_Data, string>();
	/// <summary>
	/// Maps a furniture key to its store product ID. Several furniture keys may share the same
	/// product ID.
	/// </summary>
	private Dictionary<string, string> m_ProductIDDict = new Dictionary<string, string>();
	/// <summary>
	/// Maps a product ID to its store info. Entries start as null and stay null if the query fails
	/// or does not return that ID.
	/// </summary>
	private Dictionary<string, API.Product> m_ProductInfoDict = new Dictionary<string, API.Product>();
	private UnityAction m_PurchaseAction;
	private Room.FurnitureType m_CurrentTab;
	/// <summary>
	/// Position, within the current tab's list, of the item shown in the popup.
	/// </summary>
	private int m_CurrentIndex;
	/// <summary>
	/// Scroll position to restore after a redraw. A tab change resets it to 0.
	/// </summary>
	private float m_CurrentScrollValue;

	public void Init(UnityAction action, UnityAction purchaseAction)
	{
		m_PurchaseAction = delegate { purchaseAction(); };
		slider.onValueChanged.AddListener(delegate(float a) { scrollRect.horizontalNormalizedPosition = slider.normalizedValue; });
		scrollRect.onValueChanged.AddListener(delegate(Vector2 a) { slider.normalizedValue = scrollRect.horizontalNormalizedPosition; });
		foreach (var obj in tabObjs)
		{
			EventListener.Get(obj).onClick = OnTabClick;
		}

		var furnitureDict = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Furniture_Data>>(ENUM.MasterData.furniture_data);

		foreach (var key in furnitureDict.Keys)
		{
			var data = furnitureDict[key];
			// Records with furn_open false are left out of every tab and out of m_FurnitureIDDict.
			if (!data.furn_open)
				continue;

			m_FurnitureIDDict.Add(data, key);

			if (data.is_new)
				AddFurnitureData(Room.FurnitureType.Hot, data);

			AddFurnitureData(Room.FurnitureType.All, data);

			if (data.f_reward_bool)
				AddFurnitureData(Room.FurnitureType.Resource, data);

			// f_type 1 goes to Floor, 2 to Wall and 3 to Cute; any other value goes to Style.
			switch (data.f_type)
			{
				case 1:
					AddFurnitureData(Room.FurnitureType.Floor, data);
					break;
				case 2:
					AddFurnitureData(Room.FurnitureType.Wall, data);
					break;
				case 3:
					AddFurnitureData(Room.FurnitureType.Cute, data);
					break;
				default:
					AddFurnitureData(Room.FurnitureType.Style, data);
					break;
			}
		}

		SortFurnitureDataByPriority();

		// When there is no purchase-items data, no store prices are loaded and action runs at
		// once.
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Furniture_Purchase_Items() == null ||
			MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Furniture_Purchase_Items().furnitures == null)
		{
			if (action != null)
				action();

			return;
		}

		var productDict = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Furniture_Purchase_Items().furnitures;

		foreach (var key in productDict.Keys)
		{
			var productID = productDict[key].product_id;
			m_ProductIDDict.Add(key, productID);

			// A shared product ID is added only once, so it is queried only once.
			if (!m_ProductInfoDict.ContainsKey(productID))
				m_ProductInfoDict.Add(productID, null);
		}

		// action runs exactly once on each path: after the query callback, or directly when there
		// is nothing to query.
		if (m_ProductInfoDict.Count > 0)
			QueryProduct(action);
		else if (action != null)
			action();
	}

	private void QueryProduct(UnityAction action)
	{
		// The callback runs action even on failure, so slots are then drawn with null products and
		// fall back to master-data prices.
		MonoBehaviourSingleton<API>.Instance.QueryProductInfo(m_ProductInfoDict.Keys.ToArray(), MonoBehaviourSingleton<GameAPI>.Instance.PUBLICKEY, delegate (bool isSuccess, object userData)
		{
			if (isSuccess)
			{
				var productArray = MonoBehaviourSingleton<API>.Instance.GetProductInfo().products;
				foreach (var product in productArray)
				{
					if (m_ProductInfoDict.ContainsKey(product.id))
						m_ProductInfoDict[product.id] = product;
				}
			}

			if (action != null)
				action();
		}, null);
	}

	public void Dispose()
	{

	}

	public void Activate(UnityAction finishedAction)
	{
		UpdateAllTabState();

		PopulateFurniture(m_CurrentTab);

		if (finishedAction != null)
			finishedAction();
	}

	private void SortFurnitureDataByPriority()
	{
		foreach (var key in m_FurnitureDataDict.Keys)
		{
			// Sorts ascending by f_priority. List.Sort is not stable, so items with equal priority
			// may come out in any order.
			m_FurnitureDataDict[key].Sort(delegate(MasterClass.Furniture_Data a, MasterClass.Furniture_Data b) { return a.f_priority.CompareTo(b.f_priority); });
		}
	}

	private void AddFurnitureData(Room.FurnitureType type, MasterClass.Furniture_Data data)
	{
		if (!m_FurnitureDataDict.ContainsKey(type))
			m_FurnitureDataDict.Add(type, new List<MasterClass.Furniture_Data>());

		m_FurnitureDataDict[type].Add(data);
	}

	private void UpdateAllTabState()
	{
		for (int i = 0; i < tabObjs.Length; i++)
		{
			UpdateTabState(tabObjs[i], i);
		}
	}

	private void UpdateTabState(GameObject obj, int index)
	{
		// Each tab's array index is cast to FurnitureType, so the order of tabObjs must match the
		// enum values.
		var type = (Room.FurnitureType)index;

		// Tabs with no items are hidden.
		if (!m_FurnitureDataDict.ContainsKey(type) || m_FurnitureDataDict[type].Count <= 0)
		{
			obj.SetActive(false);
			return;
		}

		obj.SetActive(true);

		var image = Utility.GetComponent<Image>(obj, "Image");
		image.sprite = (m_CurrentTab == (Room.FurnitureType)index) ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);

		var text = Utility.GetComponent<Text>(obj, "Text");
		text.color = (m_CurrentTab == (Room.FurnitureType)index) ? new Color(250f / 255f, 248f / 255f, 217f / 255f) : new Color(216f / 255f, 171f / 255f, 148f / 255f);

		var localize = MonoBehaviourSingleton<RoomManager>.Instance.LocalizationDict[type];
		text.text = Localization.GetString(localize);
	}

	private void PopulateFurniture(Room.FurnitureType type)
	{
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_FurnitureObjList);

		// The current tab must have a list here; a type with no entries is not a key in the
		// dictionary.
		var dataList = m_FurnitureDataDict[type];

		for (int i = 0; i < dataList.Count; i++)
		{
			var data = dataList[i];

			var obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, furnitureObj, m_FurnitureObjList);
			// Slots are named by position, and only the first slot gets a ReadyCheck component.
			obj.name = i.ToString();
			if (i == 0)
			{
				obj.AddComponent<ReadyCheck>();
			}
			obj.transform.SetParent(furnitureObj.transform.parent);

			var id = m_FurnitureIDDict[data];
			var script = obj.GetComponent<Room_Shop_One_Slot>();
			// product is null for items that are not store-priced and for IDs the query did not
			// return.
			var product = m_ProductIDDict.ContainsKey(id) ? m_ProductInfoDict[m_ProductIDDict[id]] : null;
			script.SetInfo(i, id, data, m_CurrentTab, product);

			EventListenerScroll.Get(obj).onClick = delegate (GameObject slot) {OnClick(slot);};

			obj.SetActive(true);
		}

		scrollRect.Rebuild(CanvasUpdate.LatePreRender);
		// Setting the slider also moves the ScrollRect through the listener added in Init.
		slider.normalizedValue = m_CurrentScrollValue;
	}

	private void OnDirection(int direction)
	{
		var dataList = m_FurnitureDataDict[m_CurrentTab];

		if (direction > 0)
		{
			// Wraps around at both ends. With 5 items, next from index 4 goes to 0 and previous
			// from 0 goes to 4.
			m_CurrentIndex = m_CurrentIndex + 1 <= dataList.Count - 1 ? m_CurrentIndex + 1 : 0;
		}
		else
		{
			m_CurrentIndex = m_CurrentIndex - 1 >= 0 ? m_CurrentIndex - 1 : dataList.Count - 1;
		}

		var data = dataList[m_CurrentIndex];
		var id = m_FurnitureIDDict[data];
		var info = m_ProductIDDict.ContainsKey(id) ? m_ProductInfoDict[m_ProductIDDict[id]] : null;
		object[] datum = { id, data, m_CurrentTab, info };
		// Sends only four entries, without the callbacks that OnClick passes.
		MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.FurnitureInfo, datum);
	}

	private void OnTabClick(GameObject obj)
	{
		for (int i = 0; i < tabObjs.Length; i++)
		{
			if (obj == tabObjs[i])
			{
				MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
				// The tab is set before UpdateAllTabState so the highlight follows the new
				// selection.
				m_CurrentTab = (Room.FurnitureType)i;
				UpdateAllTabState();
				m_CurrentScrollValue = 0;
				PopulateFurniture(m_CurrentTab);
				break;
			}
		}
	}

	private void OnClick(GameObject obj)
	{
		var script = obj.GetComponent<Room_Shop_One_Slot>();
		m_CurrentIndex = script.Index;

		var dataList = m_FurnitureDataDict[m_CurrentTab];
		var data = dataList[m_CurrentIndex];

		UnityAction action = delegate 
		{
			// Saves the scroll position before the redraw so the list comes back at the same
			// place.
			m_CurrentScrollValue = scrollRect.horizontalNormalizedPosition;
			PopulateFurniture(m_CurrentTab);
		};

		var id = m_FurnitureIDDict[data];
		var info = m_ProductIDDict.ContainsKey(id) ? m_ProductInfoDict[m_ProductIDDict[id]] : null;
		object[] datum = { id, data, m_CurrentTab, info, new UnityAction<int>(OnDirection), action, m_PurchaseAction };
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
		MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.FurnitureInfo, datum);
		MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.FurnitureInfo);
	}
}
