/*
 * Bag panel that lists the player's items as pooled slots under a scroll rect, filtered by four
 * tabs. In loads the item and character master data, despawns old slots and requests the player's
 * items from the server. OnGetPlayerItems then builds the slots, selects the All tab and calls
 * base.In only once the weather-based background has loaded. Each tab change hides, sorts and pads
 * the slots with empty placeholders. The UpdateItemCount overloads patch counts in place or add
 * and remove slots, and Out releases the master data registered in masterDataList.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Bag_Main : GamePanel
{
    /// <summary>
    /// 物品OBJ的tag
    /// </summary>
    readonly string ITEM_OBJ_TAG = "ITEM_OBJ";
    /// <summary>
    /// EMPTY OBJ的tag
    /// </summary>
    readonly string EMPTY_OBJ_TAG = "EMPTY_OBJ";
    /// <summary>
    /// 分頁按鈕
    /// </summary>
    public GameObject[] tabs;
    /// <summary>
    /// 道具
    /// </summary>
    public GameObject itemObj;
    /// <summary>
    /// 空白OBJ
    /// </summary>
    public GameObject emptyObj;
    /// <summary>
    /// 道具列表
    /// </summary>
    public ScrollRect itemScrollRect;
    public Slider slider;
    /// <summary>
    /// 背景
    /// </summary>
    public RawImage background_rawImage;
    /// <summary>
    /// 玩家的道具列表
    /// </summary>
    private Dictionary<string, int> playerItems;
    /// <summary>
    /// 記錄用的道具列表
    /// </summary>
    private List<GameObject> m_ItemObjList = new List<GameObject>();
    /// <summary>
    /// Pooled placeholder slots that are despawned and spawned again each time the padding is
    /// recomputed.
    /// </summary>
    private List<GameObject> m_EmptyObjList = new List<GameObject>();
    /// <summary>
    /// 目前選擇的tab
    /// </summary>
    private ENUM.BAG_TAB_TYPE nowTab = ENUM.BAG_TAB_TYPE.All;
    private Dictionary<string, MasterClass.Item_Data> item_data;
    private Dictionary<string, MasterClass.Character_Data> character_data;
    /// <summary>
    /// Collects the master tables requested in SetMasterData so that Out can release exactly those.
    /// </summary>
    List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();
    

    private void SetMasterData()
    {
        item_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, masterDataList);
        character_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, masterDataList);
    }

    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
        // The slider runs opposite to the scroll position: scroll at the top (1) puts the slider
        // at 0, and scroll at 0.25 puts it at 0.75.
        itemScrollRect.onValueChanged.AddListener((Vector2 a) =>
        {
            ChangeScrollPos();
        });
        slider.onValueChanged.AddListener((float a) =>
        {
            ChangeSliderPos();
        });
    }

    public void ChangeScrollPos(){
        slider.value = 1f - itemScrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos(){
        itemScrollRect.verticalNormalizedPosition = 1f - slider.value;
    }

    public override void In()
    {
        SetMasterData();
        // Despawns any slots left from a previous visit before asking the server, so the list is
        // rebuilt from fresh data.
        Reset();

        GetPlayerItems();
    }

    public override void OnFocus()
    {
        CheckTabRedPoint();
    }

    /// <summary>
    /// 取得玩家道具
    /// </summary>
    private void GetPlayerItems()
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Item(OnGetPlayerItems);
    }

    /// <summary>
    /// 返回，要做的事
    /// </summary>
    protected override void OnOut()
    {
        // Clears and hides the background; OnGetPlayerItems makes it visible again once a new
        // texture has loaded.
        background_rawImage.texture = null;
        Utility.SetAlpha(background_rawImage.transform, 0f);
        //移除背包道具
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
    }

    public override void Out(UnityAction action = null)
    {
        // Releases the master tables registered in SetMasterData before the base class leaves.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    /// <summary>
    /// 取得玩家道具的callBack
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="errorCode"></param>
    /// <param name="userData"></param>
    private void OnGetPlayerItems(bool isSuccess, int errorCode, object userData)
    {
        // The cached item table is read even when the request failed. In that case no slots are
        // built and the tab is not reset, but the background still loads.
        playerItems = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data;
        if (isSuccess)
        {
            //道具數量為0
            if (playerItems == null || playerItems.Count == 0)
            {
                // With no items, CreateEmptySlot(0) shows 20 empty placeholders.
                CreateEmptySlot(0);
                itemScrollRect.verticalNormalizedPosition = 1;
            }
            else
            {
                CreateItemsAndSetInfo();
            }
            ChangeTab(ENUM.BAG_TAB_TYPE.All);
        }
        CheckTabRedPoint();
        string bgName = MonoBehaviourSingleton<WeatherManager>.Instance.GetBgNameByWeather("lobby_bg");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(bgName, background_rawImage, () =>
        {
            Utility.SetAlpha(background_rawImage.transform, 1f);
            // Base In runs only after the background texture arrives, so the panel opens with its
            // background already visible.
            base.In();
        });
    }

    /// <summary>
    /// 檢查分頁紅點
    /// </summary>
    private void CheckTabRedPoint()
    {
        // Only the second tab carries a red point. It follows GameManager's usable-item check and
        // is refreshed again in OnFocus.
        tabs[1].transform.Find("RedPoint_Image").gameObject.SetActive(MonoBehaviourSingleton<GameManager>.Instance.PlayerHaveItemCouldUse());
    }

    /// <summary>
    /// 切換分頁
    /// </summary>
    /// <param name="bagTabType"></param>
    private void ChangeTab(ENUM.BAG_TAB_TYPE bagTabType)
    {
        // The previous tab is switched off before nowTab is overwritten, so the old tab loses the
        // selected look.
        ChangeTabImage(nowTab, false);
        nowTab = bagTabType;
        ChangeTabImage(nowTab, true);
        OpenItemsWithTargetTab(nowTab);
    }

    /// <summary>
    /// 修改分頁貼圖
    /// </summary>
    /// <param name="bagTabType"></param>
    /// <param name="turnOn">true是開啟貼圖，false是關閉貼圖</param>
    private void ChangeTabImage(ENUM.BAG_TAB_TYPE bagTabType, bool turnOn = false)
    {
        // The tab enum value doubles as the index into tabs, so tabs must follow the enum's order.
        Utility.GetComponent<Image>(tabs[(int)bagTabType], "Image").sprite = turnOn ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
        Utility.GetComponent<Image>(tabs[(int)bagTabType], "Image").SetNativeSize();
        Utility.GetComponent<Text>(tabs[(int)bagTabType], "Text").color = turnOn ? new Color(250f / 255f, 248f / 255f, 217f / 255f) : new Color(216f / 255f, 171f / 255f, 148f / 255f);
    }

    /// <summary>
    /// 開啟目標分頁的道具
    /// </summary>
    /// <param name="tabType"></param>
    private void OpenItemsWithTargetTab(ENUM.BAG_TAB_TYPE tabType)
    {
        List<Item_OneSlot> itemList = new List<Item_OneSlot>();
        //開啟道具，若是目標分頁的道具則開啟，非目標分頁則關閉
        foreach (GameObject temp in m_ItemObjList)
        {
            Item_OneSlot component = temp.GetComponent<Item_OneSlot>();
            // The master-data type decides the tab, and tab 0 (All) shows every item whose type is
            // 3 or less.
            int tabTypeForItemTable = component.itemData.type;
            //type = Part ==  4 和 Package == 5 都不顯示
            if (tabTypeForItemTable > 3)
            {
                temp.SetActive(false);
                continue;
            }
            if (tabTypeForItemTable == (int)tabType || (int)tabType == 0)
            {
                temp.SetActive(true);
                itemList.Add(component);
            }
            else
                temp.SetActive(false);
        }
        //排序
        ReSortBagItem(itemList);
        // Padding is based only on the items visible in this tab.
        CreateEmptySlot(itemList.Count);
        // Forces the layout to settle now so that resetting the scroll to the top uses the new
        // content height.
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemScrollRect.GetComponent<RectTransform>());
        itemScrollRect.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// 道具排序
    /// </summary>
    /// <param name="itemList"></param>
    private void ReSortBagItem(List<Item_OneSlot> itemList)
    {
        itemList.Sort((Item_OneSlot frontObj, Item_OneSlot secondObj) =>
        {
            // The combined key type*10000 + priority keeps types grouped as long as priority stays
            // under 10000. After Reverse the order is descending, so type 2 with priority 5
            // (20005) comes before type 1 with priority 900 (10900).
            return (frontObj.itemData.type * 10000 + frontObj.itemData.priority).CompareTo(secondObj.itemData.type * 10000 + secondObj.itemData.priority);
        });
        itemList.Reverse();
        int index = 0;
        foreach (Item_OneSlot temp in itemList)
        {
            // Visible slots take sibling indexes from 0 in sorted order, which places them ahead
            // of hidden slots in the layout.
            temp.transform.SetSiblingIndex(index);
            ++index;
        }
    }

    /// <summary>
    /// 建立道具與設定內容
    /// </summary>
    private void CreateItemsAndSetInfo()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);

        foreach (string key in playerItems.Keys)
        {
            // Entries with a count of 0 or less get no slot.
            if (playerItems[key] <= 0)
                continue;
            CreateItem(key);
        }
    }

    private void CreateItem(string itemKey)
    {
        MasterClass.Item_Data itemData = item_data[itemKey];
        GameObject itemTemp = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
        // The red point is shown only for items whose abandon value is 3.
        itemTemp.transform.Find("RedPoint_Image").gameObject.SetActive(itemData.abandon == 3);
        UnityAction action = () =>
        {
            //顯示道具訊息
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemInfo);
            // The count is read from playerItems when the slot is clicked, not when the slot was
            // created.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemInfo, new object[] { itemData, playerItems[itemKey], itemKey });
        };
        itemTemp.GetComponent<Item_OneSlot>().SetInfo(itemKey, playerItems[itemKey], ENUM.ItemOneSlotType.Item, action);
        itemTemp.SetActive(true);
    }

    private void CreateEmptySlot(int count)
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EMPTY_OBJ_TAG, m_EmptyObjList);
        // Pads the grid. Up to 10 items get 20 - count empties (3 items give 17), making 20 cells
        // in all. Above 10 items, a count divisible by 5 gets 5 more cells and any other count
        // gets 10 - count%5 more, for example 13 items give 7, 15 give 5 and 17 give 8.
        int emptySlot = count <= 10 ? 20 - count : count % 5;
        if (emptySlot < 10)
            emptySlot = emptySlot == 0 ? 5 : 10 - emptySlot;
        for (int i = 0; i < emptySlot; i++)
        {
            GameObject emptyTemp = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EMPTY_OBJ_TAG, emptyObj, m_EmptyObjList);
            emptyTemp.SetActive(true);
        }
    }

    /// <summary>
    /// 重置目前已經建立的道具
    /// </summary>
    private void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
    }
    #region 按鈕相關(按鈕註冊、按鈕方法、按鈕檢查、按鈕設定、按鈕無法使用)

    /// <summary>
    /// 註冊按鈕
    /// </summary>
    private void RegisterBtnsEvent()
    {

        foreach (GameObject t in tabs)
        {
            EventListener.Get(t).onClick = OnClickFunction;
        }
    }

    /// <summary>
    /// 設定UI顯示文字
    /// </summary>
    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(tabs[0], "Text").text = Localization.GetString("020000001");
        Utility.GetComponent<Text>(tabs[1], "Text").text = Localization.GetString("020000002");
        Utility.GetComponent<Text>(tabs[2], "Text").text = Localization.GetString("020000003");
        Utility.GetComponent<Text>(tabs[3], "Text").text = Localization.GetString("020000004");
    }

    /// <summary>
    /// 按鈕方法
    /// </summary>
    /// <param name="obj"></param>
    public void OnClickFunction(GameObject obj)
    {
        // Only objects parented under Tabs are handled, and enum values of 4 or more are skipped
        // so only the first four tabs are indexed.
        if (obj.transform.parent.name == "Tabs")
            foreach (ENUM.BAG_TAB_TYPE tabType in System.Enum.GetValues(typeof(ENUM.BAG_TAB_TYPE)))
            {
                if ((int)tabType < 4)
                    if (obj == tabs[(int)tabType])
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Tab);
                        ChangeTab(tabType);
                    }
            }
    }
    #endregion

    /// <summary>
    /// 更新物品數量
    /// </summary>
    /// <param name="addItemArray"></param>
    public void UpdateItemCount(CLASS.ItemInfo[] addItemArray)
    {
        //更新背包道具數量
        for (int i = 0; i < addItemArray.Length; i++)
        {
            if (addItemArray[i].type == ENUM.ItemOneSlotType.Item)
            {
                // Relies on each slot being a child of Item_List named with its item id. Slots
                // found this way only gain positive counts.
                if (itemScrollRect.gameObject.transform.Find("Item_List/" + addItemArray[i].id) != null)
                {
                    int getCount = addItemArray[i].count;
                    if (getCount > 0)
                    {
                        GameObject item = itemScrollRect.transform.Find("Item_List/" + addItemArray[i].id).gameObject;
                        item.GetComponent<Item_OneSlot>().count += getCount;
                        item.GetComponent<Item_OneSlot>().SetCountAndCostAndExpText();

                    }
                    else
                    {
                        Debug.LogError("禮包開啟後贈送的道具(" + addItemArray[i].id + ")的數量是負數的");
                    }
                }
                else
                {
                    if (item_data.ContainsKey(addItemArray[i].id))
                    {
                        // New ids become slots only when their master type is 3 or less; ids
                        // missing from item_data are logged.
                        if (item_data[addItemArray[i].id].type <= 3)
                            CreateItem(addItemArray[i].id);
                    }
                    else
                    {
                        Debug.LogError(addItemArray[i].id + " 不在 Item_Data 中");
                    }
                }
            }
        }
        // Re-filtering after the loop also re-sorts and re-pads the list, so new slots land in
        // order.
        OpenItemsWithTargetTab(nowTab);
    }

    public void UpdateItemCount(string id, int count)
    {
        if (itemScrollRect.gameObject.transform.Find("Item_List/" + id) != null)
        {
            GameObject item = itemScrollRect.transform.Find("Item_List/" + id).gameObject;
            // A delta that brings the count to 0 or below despawns the slot and drops it from
            // m_ItemObjList, so later filtering skips it.
            if (item.GetComponent<Item_OneSlot>().count + count <= 0)
            {
                MonoBehaviourSingleton<PoolManager>.Instance.Despawn(ITEM_OBJ_TAG, item, true);
                m_ItemObjList.Remove(item);
            }
            else
            {
                item.GetComponent<Item_OneSlot>().count += count;
                item.GetComponent<Item_OneSlot>().SetCountAndCostAndExpText();
            }
        }
        else if (id == CONST.EQUIP_FRAGMENT_KEY)
        {
            MasterClass.Item_Data itemData = item_data[CONST.EQUIP_FRAGMENT_KEY];
            GameObject fragmentTemp = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
            UnityAction action = () =>
            {
                //顯示道具訊息
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemInfo);
                // The info panel shows the count passed to this call, which the closure captures.
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemInfo, new object[] { itemData, count, CONST.EQUIP_FRAGMENT_KEY });
            };
            fragmentTemp.GetComponent<Item_OneSlot>().SetInfo(CONST.EQUIP_FRAGMENT_KEY, count, ENUM.ItemOneSlotType.Item, action);
            // The slot is shown only on the All tab or on the tab matching the fragment's type.
            if ((int)nowTab == 0 || (int)nowTab == item_data[CONST.EQUIP_FRAGMENT_KEY].type)
                fragmentTemp.SetActive(true);
            else
                fragmentTemp.SetActive(false);
        }
        else
        {
            // Unknown ids other than the equip fragment only raise a toast.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000055") + id, 1f);
        }

        // The list is not re-sorted or re-padded here; the layout is only rebuilt and scrolled
        // back to the top.
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemScrollRect.GetComponent<RectTransform>());
        itemScrollRect.verticalNormalizedPosition = 1f;
    }
}
