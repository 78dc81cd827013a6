/*
 * Shows a purchase popup for one shop entry and sends the buy request. SetInfo fills the name,
 * descriptions, item icon and price, then shows either the buy button or the sold-out label
 * depending on stock. On buy, the player's balance in the item's currency is checked locally
 * before the server call. On success the item is added to local inventory, the opening slot's
 * stock is lowered, and the shop's currency display is refreshed. The popup closes after close,
 * after a failed balance check, and when the request callback returns.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ENUM;
using MasterClass;
using APIClass;
using CLASS;

public class Popup_ShopBuy : GamePanel {
    #region Member
    public GameObject closeBtn;
    public GameObject buyBtn;
    public GameObject itemObj;

    public Text itemNameText;
    public Text soldOutText;
    public Text costTitleText;
    public Image costImage;
    public Text costValueText;
    public Text desc1Text;
    public Text desc2Text;

    public Player_Shop_Info.Item_List shopItemInfo = new Player_Shop_Info.Item_List();
    #endregion

    #region Private Member

    private Item_Data itemDetailInfo;
    private ShopItem_OneSlot targetShopItemScript;
    #endregion

    private bool isEventItem;
    private int itemIndex;

    private ENUM.SHOP_STORE_TYPE shopStoreType;

    /// <summary>
    /// Button handlers and fixed labels are set up once here, before any SetInfo call.
    /// </summary>
    private void Awake() {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel() {
        soldOutText.text = Localization.GetString("001000005");
        costTitleText.text = Localization.GetString("001000055");
    }

    /// <summary>
    /// Arguments are positional and must number at least six, in this order: shop entry, item
    /// detail, opening slot, event flag, index, store type; a wrong type at any position makes its
    /// cast throw.
    /// </summary>
    public override void SetInfo(params object[] _data) {
        shopItemInfo = (Player_Shop_Info.Item_List)_data[0];
        itemDetailInfo = (Item_Data)_data[1];
        targetShopItemScript = (ShopItem_OneSlot)_data[2];
        isEventItem = Utility.LoadBool(_data[3]);
        itemIndex = Utility.LoadInt(_data[4]);
        shopStoreType = (ENUM.SHOP_STORE_TYPE)_data[5];
        SetItem();
        SetCost();

        CheckSoldOut();
    }

    private void SetCost() {
        // The integer currency type is cast to Currency and used as a dictionary key, so a type
        // missing from the map throws.
        costImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.currencySpriteMapDic[(Currency)shopItemInfo.currency_type]);
        costValueText.text = shopItemInfo.price.ToString();
    }

    private void CheckSoldOut() {
        // Exactly one of the two is visible; a stock of zero or less counts as sold out.
        buyBtn.SetActive(shopItemInfo.item_stock > 0);
        soldOutText.gameObject.SetActive(shopItemInfo.item_stock <= 0);
    }

    private void SetItem() {
        desc1Text.text = Localization.GetString(itemDetailInfo.description_1);
        desc2Text.text = Localization.GetString(itemDetailInfo.description_2);
        itemNameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetItemName(shopItemInfo.item_id);
        itemObj.GetComponent<Item_OneSlot>().SetInfo(shopItemInfo.item_id, shopItemInfo.item_count, ItemOneSlotType.Item);
    }

    private void RegisterBtnEvent() {
        EventListener.Get(closeBtn).onClick = OnClickFunction;
        EventListener.Get(buyBtn).onClick = OnClickFunction;
    }

    private void OnClickFunction(GameObject go) {
        string audioString = (go == closeBtn) ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(audioString);

        if (go == closeBtn) {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.ShopBuy);
        } else if (go == buyBtn) {
            int currencyCount;
            int shopPrice = shopItemInfo.price;
            // The store's refresh time is sent with the request.
            int shopRefreshTime = MonoBehaviourSingleton<DataManager>.Instance.GetPlayer_Shop_Infos()[shopStoreType].refresh_time;

            // Currency type 7 takes its balance from GetPlayerTotalQuartz; any other type reads
            // the user_data member whose name matches the Currency enum name.
            currencyCount = shopItemInfo.currency_type == 7 ? MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() : Utility.GetValue<int>(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data, ((Currency)shopItemInfo.currency_type).ToString());
            // For example, with a price of 300 and a balance of 250, a toast naming the currency
            // is shown and the popup closes without sending a request.
            if (currencyCount < shopPrice) {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(string.Format(Localization.GetString("023000030"), MonoBehaviourSingleton<DataManager>.Instance.GetCurrencyName(shopItemInfo.currency_type)), 1f);
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.ShopBuy);
                return;
            }

            MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Shop_Item((int)shopStoreType, itemIndex, isEventItem, shopRefreshTime, (isSuccess, errorCode, userData) => {
                if (isSuccess) {
                    MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(shopItemInfo.item_id, shopItemInfo.item_count);    
                    // The stock is decremented on the slot that opened this popup, and that slot
                    // re-checks its own sold-out state.
                    targetShopItemScript.shopItemInfo.item_stock--;
                    targetShopItemScript.CheckSoldOut();

                    // The currency display is refreshed only while the shop is the current panel.
                    if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type == GamePanelType.Shop) {
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Shop_Main>(GamePanelType.Shop, PanelType.Main).RefreshCurrency();
                    }
                }
                // This runs whether or not the purchase succeeded.
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.ShopBuy);
            });
        }
    }
}
