/*
 * Runs a bag screen. SetUI sets up the tab labels, the tab sprites, the two slot pools and the red
 * point, then loads a weather-based background and calls the caller's callback once that load
 * finishes. CreateItemList reads item master data and the player's item counts and makes one slot
 * per item with a positive count. It then filters the slots by tab, sorts them and pads the list
 * with empty slots. The slider and the scroll view mirror each other through inverted positions.
 * ResetUI destroys both pools, so SetUI must run again before any item method is used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System.Collections.Generic;
using ElneRo;

public class BagView : MonoBehaviour {

    public List<GameObject> tab_objs;
    /// <summary>
    /// Text colours for the selected and unselected tab, written as 0–255 channel values divided by
    /// 255.
    /// </summary>
    private Color tabLight_color = new Color(250f / 255f, 248f / 255f, 217f / 255f);
    private Color tabDark_color = new Color(216f / 255f, 171f / 255f, 148f / 255f);
    public GameObject itemRedPoint_obj;
    public GameObject itemOneSlot_obj;
    public GameObject emptyOneSlot_obj;
    public ScrollRect itemScrollRect;
    public Slider slider;
    public RawImage background_rawImage;

    private Sprite tabOn_sprite;
    private Sprite tabOff_sprite;

    private IOne_Slot itemOneSlot_class;
    private IOne_Slot emptyOneSlot_class;

    private Dictionary<string, MasterClass.Item_Data> item_data;
    /// <summary>
    /// Passed to every GetMaster_Data call here and later handed to ResetMasterData in ResetUI.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

    public List<string> m_inBagItemList = new List<string>();

    //======================================================================================================================

    private Dictionary<string, int> playerItemList { get { return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data; } }

    public void SetUI(UnityAction _action) {

        SetLocalization();
        TabSprite_Init();

        itemOneSlot_class = new IOne_Slot("BAG_ITEM_TAG", itemOneSlot_obj);
        emptyOneSlot_class = new IOne_Slot("BAG_EMPTYITEM_TAG", emptyOneSlot_obj);
        // The first tab starts out shown as selected.
        UpdateTabSprite(0, true);
        UpdateRedPoint();

        // background
        string localizationKey = MonoBehaviourSingleton<WeatherManager>.Instance.GetBgNameByWeather("lobby_bg");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(localizationKey, background_rawImage, () => {
            Utility.SetAlpha(background_rawImage.transform, alpha: 1f); // background show
            Dictionary<string, MasterClass.Character_Data> characterData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>( // call to load character icon localization first
                ENUM.MasterData.character_data, resetList);

            // Runs only inside the load callback, so the caller continues after the background is
            // ready.
            _action?.Invoke();
        });
    }

    //Localize the string
    public void SetLocalization() {
        int num = 1;
        foreach (GameObject obj in tab_objs) {
            // Each key is built by appending the tab's 1-based index, giving "020000001" for the
            // first tab and "020000002" for the second.
            Utility.GetComponent<Text>(obj, "Btn_Text").text = Localization.GetString("02000000" + num);
            ++num;
        }
    }

    private void TabSprite_Init() {
        tabOn_sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME);
        tabOff_sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
    }

    //Get all items in player's bag and create to scroll list
    public void CreateItemList() {
        item_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, resetList);
        // An empty bag still gets a grid of padding; CreateEmptySlot(0) makes 20 empty slots.
        if (playerItemList == null || playerItemList.Count == 0) {
            CreateEmptySlot(0);
            itemScrollRect.verticalNormalizedPosition = 1f;
        }
        else {
            // Counts only the slots actually created, so indices stay contiguous even when
            // zero-count items are skipped.
            int i = 0;
            // loop the bag data
            foreach (string itemKey in playerItemList.Keys) {

                // If there is no consumable gift in bag, no need to create the icon in bag
                if (playerItemList[itemKey] <= 0) {
                    continue;
                }
                CreateItem(itemKey, i++);
            }
        }
        OpenItemsWithTargetTab(ENUM.BAG_TAB_TYPE.All);
    }

    public void CreateItem(string _itemKey, int _index) {

        // The indexer throws if the player holds a key that is missing from the item master data.
        MasterClass.Item_Data itemData = item_data[_itemKey];

        itemOneSlot_class.OnCreate(true, () => {
            // The slot is looked up by _index, which relies on slots being created in the same
            // order as the indices.
            GameObject itemOneSlot_obj = itemOneSlot_class.GetOneSlotGameObject(_index);
            Utility.GetGameObject(itemOneSlot_obj, "RedPoint_Image").SetActive(itemData.abandon == (int)ENUM.ITEM_ABANDON.CAN_USE);

            UnityAction action = () => {
                // The count is read when the slot is clicked, not when it is created.
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemInfo, new object[]{ itemData, playerItemList[_itemKey], _itemKey});
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemInfo);
            };

            itemOneSlot_class.GetOneSlotComponent<Item_OneSlot>(_index).SetInfo(_itemKey, playerItemList[_itemKey], ENUM.ItemOneSlotType.Item, action);
            m_inBagItemList.Add(_itemKey);
        });
    }

    //Remove the item from bag
    public void RemoveItem(GameObject _target) {
        itemOneSlot_class.RemoveItem(_target);
    }

    public int GetItemListCount() {
        return itemOneSlot_class.m_oneSlot_list.Count;
    }

    public GameObject FindItem(string _objName) {
        // Transform.Find returns null for a missing child, and .gameObject then throws.
        return itemScrollRect.transform.Find("Item_List/" + _objName).gameObject;
    }

    public void ChangeScrollPos() {
        // The slider runs opposite to the scroll position: a scroll position of 0.25 gives a
        // slider value of 0.75.
        slider.value = 1f - itemScrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos() {
        itemScrollRect.verticalNormalizedPosition = 1f - slider.value;
    }

    public void Update_ScrollRect() {
        // The layout is rebuilt first so that resetting to the top applies to the current content
        // height.
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemScrollRect.GetComponent<RectTransform>());
        itemScrollRect.verticalNormalizedPosition = 1f;
    }

    public void OpenItemsWithTargetTab(ENUM.BAG_TAB_TYPE tabType) {

        List<Item_OneSlot> itemList = new List<Item_OneSlot>();
        foreach (GameObject itemOneSlot_obj in itemOneSlot_class.m_oneSlot_list) {
            Item_OneSlot oneSlot_class = itemOneSlot_obj.GetComponent<Item_OneSlot>();
            int itemType = oneSlot_class.itemData.type;
            // Slots whose type is above Other keep their current active state and are not counted
            // for padding.
            if (itemType > (int)ENUM.BAG_TAB_TYPE.Other) { continue; }
            if (itemType == (int)tabType || tabType == ENUM.BAG_TAB_TYPE.All) {
                itemOneSlot_obj.SetActive(true);
                itemList.Add(oneSlot_class);
            }
            else {
                itemOneSlot_obj.SetActive(false);
            }
        }
        ReSortBagItem(itemList);
        CreateEmptySlot(itemList.Count);
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemScrollRect.GetComponent<RectTransform>());
        itemScrollRect.verticalNormalizedPosition = 1f;
    }

    private void ReSortBagItem(List<Item_OneSlot> itemList) {
        itemList.Sort((Item_OneSlot frontObj, Item_OneSlot secondObj) => {
            // The sort key is type*10000+priority. Type 2 with priority 5 gives 20005, which ranks
            // above type 1 with priority 9999 at 19999, provided priorities stay below 10000.
            return ((frontObj.itemData.type * 10000) + frontObj.itemData.priority).CompareTo((secondObj.itemData.type * 10000) + secondObj.itemData.priority);
        });
        // Reversing the ascending order puts the higher type and priority first.
        itemList.Reverse();

        int i = 0;

        foreach (Item_OneSlot oneSlot in itemList) {
            // Moving each visible slot to sibling index i puts the layout in sorted order.
            oneSlot.transform.SetSiblingIndex(i);
            ++i;
        }
    }

    private void CreateEmptySlot(int count) {
        // Earlier empty slots are destroyed first, so repeated calls do not stack padding.
        emptyOneSlot_class.OnDestroy();
        // For up to 10 items the total comes to 20: 3 items get 17 empties. Above 10, 11 items
        // give 11%5=1, so 9 empties and 20 in total. 15 items give 5 empties, and 23 items give 7.
        int mod = (count <= 10) ? 20 - count : count % 5;
        if (mod < 10) {
            mod = (mod == 0) ? 5 : 10 - mod;
        }

        for (int i = 0; i < mod; i++) {
            emptyOneSlot_class.OnCreate(true, null);
        }
    }

    public void UpdateRedPoint() {
        itemRedPoint_obj.SetActive(MonoBehaviourSingleton<GameManager>.Instance.PlayerHaveItemCouldUse());
    }

    public void UpdateTabSprite(int _tab, bool _isTurnOn) {
        Utility.GetComponent<Image>(tab_objs[_tab], "Btn_Image").sprite = _isTurnOn ? tabOn_sprite : tabOff_sprite;
        // The image is resized to the new sprite's native size after each swap.
        Utility.GetComponent<Image>(tab_objs[_tab], "Btn_Image").SetNativeSize();
        Utility.GetComponent<Text>(tab_objs[_tab], "Btn_Text").color = _isTurnOn ? tabLight_color : tabDark_color;
    }

    public void ResetUI() {
        itemOneSlot_class.OnDestroy();
        emptyOneSlot_class.OnDestroy();

        // After this, CreateItem and OpenItemsWithTargetTab would fail until SetUI creates the
        // pools again.
        itemOneSlot_class = null;
        emptyOneSlot_class = null;
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);

        for (int i = 0; i < tab_objs.Count; i++) {
            UpdateTabSprite(i, false);
        }
        tabOn_sprite = null;
        tabOff_sprite = null;
    }
}
