/*
 * Builds a scrollable furniture inventory split into tabs, and reports a long press on a slot to
 * an action supplied by the caller. UpdateData merges idle furniture with furniture placed in the
 * house. It looks each id up in the master furniture table and files the entry into per-type lists
 * sorted by priority. PopulateInventory then fills pooled slot objects for the current tab, plus
 * one trailing shop slot. Init wires the slider, the scroll view and the tabs. Activate stores the
 * action, refreshes the data and redraws. The Add and Subtract methods of a slot keep its id list
 * in step with the idle furniture data.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class Room_Inventory : MonoBehaviour
{
    #region Inspector Property
    /// <summary>
    /// Template slot; pooled copies are spawned from it and parented under its parent, so they land
    /// in the same layout.
    /// </summary>
    public GameObject inventoryObj;
    public GameObject[] tabObjs;
    public ScrollRect scrollRect;
    public Slider slider;
    #endregion Inspector Property

    #region Constant

    private const string OBJ_NAME = "Room_Inventory_Obj";

    #endregion Constant

    #region Reference

    /// <summary>
    /// Slots spawned for the current tab, in display order; they go back to the pool before each
    /// repopulation.
    /// </summary>
    private List<GameObject> m_InventoryObjList = new List<GameObject>();
    /// <summary>
    /// Slot last touched by OnPress; Update passes it to the action once a hold completes.
    /// </summary>
    private Room_Inventory_One_Slot m_CurrentOneSlot;

    #endregion Reference

    #region Properties

    /// <summary>
    /// Kept across calls, so Activate reopens on the last selected tab.
    /// </summary>
    private Room.FurnitureType m_CurrentTab = Room.FurnitureType.All;
    private bool m_IsPressed = false;
    private bool m_IsReady = false;
    private float m_Timer = 0;
    private UnityAction<Room_Inventory_One_Slot> m_Action;
    /// <summary>
    /// Per item id, the instance ids of that furniture that are held in the inventory.
    /// </summary>
    private Dictionary<string, string[]> m_IdleDict = new Dictionary<string, string[]>();
    /// <summary>
    /// The same Inventory object may sit in All, Resource and one type list at once, so a count
    /// change shows in every tab.
    /// </summary>
    private Dictionary<Room.FurnitureType, List<Inventory>> m_InventoryDataDict = new Dictionary<Room.FurnitureType, List<Inventory>>();

    #endregion Properties

    #region Unity Method

    /* ◇──◇──◇──◇──◇──◇──◇──◇
     * 		UNITY METHOD
     * ◇──◇──◇──◇──◇──◇──◇──◇
     */

    public void Init()
    {
        // Slider and scroll view mirror each other's normalized horizontal position, so dragging
        // either one moves the other.
        slider.onValueChanged.AddListener((value) =>
        {
            scrollRect.horizontalNormalizedPosition = slider.normalizedValue;
        });

        scrollRect.onValueChanged.AddListener((value) =>
        {
            slider.normalizedValue = scrollRect.horizontalNormalizedPosition;
        });

        // 탭 처리.
        for (int i = 0; i < tabObjs.Length; i++)
            EventListener.Get(tabObjs[i]).onClick = OnTabClick;

        // Only builds data; no slots are spawned until Activate or a tab click.
        UpdateData();
    }

    /// <summary>
    /// Refreshes the data and the tab visuals, then fills the current tab; finishedAction may be
    /// null.
    /// </summary>
    public void Activate(UnityAction<Room_Inventory_One_Slot> action, UnityAction finishedAction)
    {
        m_Action = action;
        UpdateData();
        UpdateAllTabState();
        PopulateInventory(m_CurrentTab);

        finishedAction?.Invoke();
    }

    /// <summary>
    /// Every spawned slot is offered the id, but only the slot whose ID equals itemID takes it; the
    /// shop slot has a null ID and ignores it.
    /// </summary>
    public void ReturnToInventory(string itemID, string id)
        {
            foreach (var item in m_InventoryObjList)
            {
                var slot = item.GetComponent<Room_Inventory_One_Slot>();
                slot.Add(itemID, id);
            }
        }
    #endregion Unity Method

    #region Private Method

    /* ◇──◇──◇──◇──◇──◇──◇──◇
     * 		PRIVATE METHOD
     * ◇──◇──◇──◇──◇──◇──◇──◇
     */

    #region Update Data Method

    private void UpdateData()
    {
        // Rebuilt from scratch on each call, so entries from earlier data do not linger.
        m_InventoryDataDict.Clear();

        // 마스터 데이터.
        var masterDict = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Furniture_Data>>(ENUM.MasterData.furniture_data, null);

        // 인벤토리 데이터.
        m_IdleDict = GameAPI.Instance.GetHouse_Get_Idle_Furniture().furnitures;

        // 마이하우스 데이터.
        var roomDataDict = GameAPI.Instance.GetHouse_Get_Me_House().house_data;
        foreach (var room_key in roomDataDict.Keys) // 방[0 ~ 1]
        {
            var itemDict = roomDataDict[room_key].items;
            foreach (var item_key in itemDict.Keys) // 가구[각 가구id]
            {
                var sID = itemDict[item_key].item_id;
                // Placed furniture missing from the idle data gets an empty array, so it still
                // shows in the inventory with a count of 0.
                if (!m_IdleDict.ContainsKey(sID))
                    m_IdleDict.Add(sID, new string[] { });
                // 인벤토리에는 없고, 배치되어 있는 가구라면 0개를 더해준다.
            }
        }

        // 초기화.
        {
            // Every type except None gets a list up front, so PopulateInventory can index any tab
            // even when no furniture falls into it.
            foreach (Room.FurnitureType key in System.Enum.GetValues(typeof(Room.FurnitureType)))
            {
                if (key == Room.FurnitureType.None)
                    continue;

                if (!m_InventoryDataDict.ContainsKey(key))
                    m_InventoryDataDict.Add(key, new List<Inventory>());
            }
        }

        foreach (var item_key in m_IdleDict.Keys)
        {
            // Every id in the idle data must exist in the master table, or the Dictionary indexer
            // throws.
            var mData = masterDict[item_key];
            // The id array is copied into a new list, so later changes to the list leave the
            // source array as it was.
            var data = new Inventory(item_key, mData, new List<string>(m_IdleDict[item_key]));

            // 전체.
            AddInventoryData(Room.FurnitureType.All, data);

            // 자원생산.
            if (mData.f_reward_bool)
                AddInventoryData(Room.FurnitureType.Resource, data);

            // Besides All, and Resource when rewards are on, each furniture lands in one of Floor,
            // Wall, Cute or Style; any f_type not matched by a case goes to Style.
            switch (mData.f_type)
            {
                // 바닥.
                case (int)Room.FurnitureType.Floor:
                    AddInventoryData(Room.FurnitureType.Floor, data);
                    break;

                // 벽.
                case (int)Room.FurnitureType.Wall:
                    AddInventoryData(Room.FurnitureType.Wall, data);
                    break;

                // 귀여운
                case 3:
                    AddInventoryData(Room.FurnitureType.Cute, data);
                    break;

                // 스타일.
                default:
                    AddInventoryData(Room.FurnitureType.Style, data);
                    break;
            }
        }

        SortInventoryDataByPriority();
    }

    private void SortInventoryDataByPriority()
    {
        foreach (var key in m_InventoryDataDict.Keys)
            m_InventoryDataDict[key].Sort((a, b) => a.data.f_priority.CompareTo(b.data.f_priority));
    }

    private void AddInventoryData(Room.FurnitureType type, Inventory data)
    {
        if (!m_InventoryDataDict.ContainsKey(type))
            m_InventoryDataDict.Add(type, new List<Inventory>());
        m_InventoryDataDict[type].Add(data);
    }

    #endregion Update Data Method

    #region UI Method

    private void UpdateAllTabState()
    {
        for (int i = 0; i < tabObjs.Length; i++)
            UpdateTabState(tabObjs[i], i);
    }

    private void UpdateTabState(GameObject obj, int index)
    {
        // Tab position i maps to enum value i + 1, the same mapping OnTabClick uses; for example,
        // the first tab object (i = 0) stands for value 1.
        index++;

        var key = (Room.FurnitureType)index;
        var image = Utility.GetComponent<Image>(obj, "Image");
        var text = Utility.GetComponent<Text>(obj, "Text");
        image.sprite = m_CurrentTab == (Room.FurnitureType)index ?
                            SpriteManager.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME) :
                                SpriteManager.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
        text.color = m_CurrentTab == (Room.FurnitureType)index ?
                            new Color(0.98039216f, 0.972549f, 0.8509804f) :
                                new Color(0.84705883f, 0.67058825f, 0.5803922f);
        // Every type a tab maps to needs a key in LocalizationDict, or this lookup throws.
        var lKey = RoomManager.Instance.LocalizationDict[key];
        text.text = Localization.GetString(lKey);
    }

    private void PopulateInventory(Room.FurnitureType type)
    {
        // Pooled objects may come back reused, which is why the handlers below are both set and
        // removed rather than only added.
        PoolManager.Instance.DespawnList(OBJ_NAME, m_InventoryObjList);

        var dataList = m_InventoryDataDict[type];
        // One extra pass adds the shop slot: with 3 items, indices 0–2 show furniture and index 3
        // links to the shop.
        for (int i = 0; i < dataList.Count + 1; i++)
        {
            var obj = PoolManager.Instance.SpawnInList(OBJ_NAME, inventoryObj, m_InventoryObjList);
            obj.transform.SetParent(inventoryObj.transform.parent);

            var oneSlot = obj.GetComponent<Room_Inventory_One_Slot>();
            var listener = EventListenerScroll.Get(obj);

            // 표시 끝.
            // 상점 이동.
            if (i >= dataList.Count)
            {
                oneSlot.SetGoToInfo();
                listener.onClick = OnClick;
                // A reused slot may still carry the other role's handler, so the shop slot drops
                // OnPress and item slots drop OnClick.
                listener.onPress -= OnPress;
            }
            else
            {
                var data = dataList[i];
                oneSlot.SetInfo(data);
                listener.onPress = OnPress;
                listener.onClick -= OnClick;
            }
            obj.SetActive(true);
        }
    }

    #endregion UI Method

    #region Delegate

    /// <summary>
    /// While a press lasts, time accumulates. At 0.5 seconds the action fires once with the pressed
    /// slot, and then the press state resets, so holding on does not fire again.
    /// </summary>
    private void Update()
    {
        if (m_IsPressed == true && m_IsReady == false)
        {
            m_Timer += Time.deltaTime;
            if (m_Timer >= 0.5f)
            {
                m_Timer = 0;
                m_IsReady = true;
                if (m_Action != null)
                {
                    m_Action.Invoke(m_CurrentOneSlot);
                    m_IsPressed = false;
                    m_IsReady = false;
                }
            }
        }
    }

    private void OnPress(GameObject obj, bool isPressed)
    {
        m_CurrentOneSlot = obj.GetComponent<Room_Inventory_One_Slot>();

        // 남은 개수가 0이하라면, 길게 누르고 있더라도 처리하지 않도록 한다.
        if (m_CurrentOneSlot.Count > 0)
            m_IsPressed = isPressed;

        // Releasing resets the timer, so the 0.5 seconds must be one continuous hold.
        if (isPressed == false)
            m_Timer = 0;
    }

    private void OnClick(GameObject obj)
    {
        m_Action?.Invoke(null); // 상점으로 이동.
    }

    private void OnTabClick(GameObject obj)
    {
        for (int i = 0; i < tabObjs.Length; ++i)
        {
            if (obj == tabObjs[i])
            {
                AudioManager.Instance.PlayEffect("sys_ui_bo");
                // Uses the same i + 1 mapping as UpdateTabState, so the highlighted tab and the
                // listed contents agree.
                m_CurrentTab = (Room.FurnitureType)(i + 1);
                UpdateAllTabState();
                PopulateInventory(m_CurrentTab);
                break;
            }
        }
    }

    #endregion Delegate

    #endregion Private Method
}

public class Room_Inventory_One_Slot : MonoBehaviour
{
    #region Inspector Property

    public Text nameText;
    public Text countText;
    public Image frameImage;
    public RawImage iconRawImage;
    public GameObject iconImageObj;
    public GameObject newObj;

    #endregion Inspector Property

    #region Reference



    #endregion Reference

    #region Properties c

    /// <summary>
    /// Item id shown by this slot; it is null for the shop slot.
    /// </summary>
    private string m_ID;
    private string m_ResourceID;
    private int m_MaxCount;
    private Room_Inventory.Inventory m_Inventory;

    #endregion Properties

    #region Getter / Setter

    public string ID { get { return m_ID; } }
    public string ResourceID { get { return m_ResourceID; } }
    /// <summary>
    /// Reads the shared list, so SetInfo must have run first, and the value follows Add and
    /// Subtract.
    /// </summary>
    public int Count { get { return m_Inventory.idList.Count; } }
    public bool IsBed { get { return m_Inventory.data.is_bed; } }
    public Room_Inventory.Inventory Inventory { get { return m_Inventory; } }

    #endregion Getter / Setter

    #region Unity Method

    /* ◇──◇──◇──◇──◇──◇──◇──◇
     * 		UNITY METHOD
     * ◇──◇──◇──◇──◇──◇──◇──◇
     */

    public void SetInfo(Room_Inventory.Inventory inventory)
    {
        m_ID = inventory.id;
        m_ResourceID = inventory.data.f_image;

        nameText.text = Localization.GetString(inventory.data.f_name);
        // The frame sprite name is built from the quality; for example, quality 3 gives
        // "frame_item3".
        string frameImageName = "frame_item" + inventory.data.f_quality;
        frameImage.sprite = SpriteManager.Instance.LoadSprite(frameImageName);
        // The placeholder icon is hidden, and the raw image appears only when the load callback
        // runs.
        iconImageObj.SetActive(false);
        AssetBundleManager.Instance.LoadUI(inventory.data.f_icon, iconRawImage,
            () =>
            {
                iconRawImage.gameObject.SetActive(true);
            });
        m_Inventory = inventory;
        // The count text shows the buy_limit as its maximum; for example, 2 ids with a limit of 5
        // reads "2 / 5".
        m_MaxCount = inventory.data.buy_limit;
        UpdateCount();
    }

    public void SetGoToInfo()
    {
        // A null ID makes Add skip this slot.
        m_ID = null;
        nameText.text = Localization.GetString("805020347");
        frameImage.sprite = SpriteManager.Instance.LoadSprite("frame_item1");
        iconImageObj.SetActive(true);
        iconRawImage.gameObject.SetActive(false);
        countText.text = string.Empty;
        newObj.SetActive(false);
    }

        /// <summary>
        /// Appends the id to the shared list and to this item's array in the idle data, then
        /// refreshes the count; the idle data must already hold an entry for m_ID.
        /// </summary>
        public void Add(string itemID, string id)
        {
            if (!itemID.Equals(m_ID))
                return;

            m_Inventory.idList.Add(id);

            var simpleIdleDict = GameAPI.Instance.GetHouse_Get_Idle_Furniture().furnitures;

            var tempList = new List<string>(simpleIdleDict[m_ID]);
            tempList.Add(id);
            // Arrays cannot grow, so the entry is copied into a list, extended and replaced.
            simpleIdleDict[m_ID] = tempList.ToArray();

            GameAPI.Instance.GetHouse_Get_Idle_Furniture().furnitures = simpleIdleDict;

            UpdateCount();
        }

        /// <summary>
        /// Removes and returns the first instance id; the list must not be empty, or the indexer
        /// throws.
        /// </summary>
        public string Subtract()
        {
            var id = m_Inventory.idList[0];

            m_Inventory.idList.Remove(id);

            var simpleIdleDict = GameAPI.Instance.GetHouse_Get_Idle_Furniture().furnitures;
            // The idle data entry is replaced with the ids that remain, so both stores agree.
            simpleIdleDict[m_ID] = m_Inventory.idList.ToArray();

            GameAPI.Instance.GetHouse_Get_Idle_Furniture().furnitures = simpleIdleDict;

            UpdateCount();

            return id;
        }
    #endregion Unity Method

    #region Private Method

    /* ◇──◇──◇──◇──◇──◇──◇──◇
     * 		PRIVATE METHOD
     * ◇──◇──◇──◇──◇──◇──◇──◇
     */

    #region UI Method

    private void UpdateCount()
    {
        countText.text = string.Format("{0} / {1}", m_Inventory.idList.Count, m_MaxCount);
    }

    #endregion UI Method

    #endregion Private Method
}
