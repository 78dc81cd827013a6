/*
 * Displays one shop product. SetInfo stores the product record and looks up its master item data.
 * For stores other than Normal and Travel it recomputes the price from the master buy field for
 * the product's currency and clears the discount. It then draws the item, the cost and the
 * sold-out state, in that order. A click on the slot or on the inner item opens the ShopBuy pop
 * panel and passes this component along, so the public CheckSoldOut can be run again from there.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem_OneSlot : MonoBehaviourExtend, IReset
{
    #region UI
    public GameObject itemObj;
    public GameObject costObj;
    public GameObject newObj;
    public GameObject fanObj;
    public GameObject soldOutObj;
    public Material grayMaterial;

    public Text itemNameText;
    #endregion
    public APIClass.Player_Shop_Info.Item_List shopItemInfo = new APIClass.Player_Shop_Info.Item_List();
    private MasterClass.Item_Data itemDetailInfo;
    private ENUM.SHOP_STORE_TYPE shopStoreType;
    private int itemIndex;
    private bool isEventItem;
    #region Cycle
    /// <summary>
    /// 重置腳本物件
    /// </summary>
    public void Reset()
    {
        costObj.GetComponent<Image>("Image").sprite = null;
        itemObj.GetComponent<Item_OneSlot>().Reset();
    }
    #endregion
    #region UI Action
    private void Awake()
    {
        // Uses EventListenerScroll for the slot's click handler.
        EventListenerScroll.Get(gameObject).onClick = OnClick;
    }

    private void OnClick(GameObject go)
    {
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ShopBuy, shopItemInfo, itemDetailInfo, GetComponent<ShopItem_OneSlot>(), isEventItem, itemIndex, shopStoreType);
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ShopBuy);
    }
    #endregion
    #region Set
    public void SetInfo(APIClass.Player_Shop_Info.Item_List itemInfo, bool _isEventItem, int index, ENUM.SHOP_STORE_TYPE _shopStoreType)
    {
        shopItemInfo = itemInfo;
        Dictionary<string, MasterClass.Item_Data> item_Data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, null);
        // item_id must exist in item_data, otherwise KeyNotFoundException.
        itemDetailInfo = item_Data[shopItemInfo.item_id];

        isEventItem = _isEventItem;
        itemIndex = index;
        shopStoreType = _shopStoreType;

        if (shopStoreType != ENUM.SHOP_STORE_TYPE.Normal && shopStoreType != ENUM.SHOP_STORE_TYPE.Travel)
        {
            ENUM.Currency currentCurrency = (ENUM.Currency)shopItemInfo.currency_type;
            // Price is the master buy value for the currency times the item count; for example, 50
            // × 3 = 150. The discount is zeroed, so no discount badge shows.
            shopItemInfo.price = Utility.GetValue<int>(itemDetailInfo, "buy_" + currentCurrency.ToString()) * shopItemInfo.item_count;
            shopItemInfo.discount = 0;
        }

        SetItem();
        SetCost();
        CheckSoldOut();
    }

    public void CheckSoldOut()
    {
        // A stock of zero or below counts as sold out and greys out the item images.
        bool isSoldOut = shopItemInfo.item_stock <= 0;
        Text soldOutText = soldOutObj.GetComponent<Text>("Text");
        itemObj.GetComponent<RawImage>("Item_RawImage").material = isSoldOut ? grayMaterial : null;
        itemObj.GetComponent<Image>("Frame_Image").material = isSoldOut ? grayMaterial : null;
        itemObj.GetComponent<Image>("Currency_Image").material = isSoldOut ? grayMaterial : null;
        fanObj.SetActive(!isSoldOut && shopItemInfo.discount > 0);
        // When not sold out, the discount is looked up as a string key in shop_discount_data, even
        // when it is 0, so that key must exist.
        fanObj.GetComponent<Text>("Text").text = isSoldOut ? string.Empty : Localization.GetString(MasterDataManager.Instance.GetMaster_Data<Dictionary<string, string>>(ENUM.MasterData.shop_discount_data, null)[shopItemInfo.discount.ToString()]);
        soldOutObj.SetActive(isSoldOut);
        soldOutText.text = isSoldOut ? Localization.GetString("001000005") : string.Empty;
    }

    private void SetCost()
    {
        costObj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(CONST.currencySpriteMapDic[(ENUM.Currency)shopItemInfo.currency_type]);
        // N0 formats with group separators and no decimals in the current culture; for example,
        // 12500 becomes "12,500".
        costObj.GetComponent<Text>("Value_Text").text = shopItemInfo.price.ToString("N0");
    }

    private void SetItem()
    {
        // Renames the slot object to the product's item id.
        gameObject.name = shopItemInfo.item_id;
        itemNameText.text = DataManager.Instance.GetItemName(shopItemInfo.item_id);

        // Clicking the inner item opens the same buy panel; a long press shows item details.
        itemObj.GetComponent<Item_OneSlot>().SetInfo(shopItemInfo.item_id, shopItemInfo.item_count, ENUM.ItemOneSlotType.Item, () => { OnClick(gameObject); }).EnableLongPressShowItemDetail();
    }
    #endregion
}
