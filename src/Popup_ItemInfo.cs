/*
 * Shows the name, description and held count of one bag item, with a use button only for AP items
 * and a sell or dismantle button only when the item's abandon type is not None. SetInfo expects
 * item data, count and key in that order and redraws at once. Using sends a request for one unit;
 * on success the open bag panel and the local stock each drop by one, any AP reward is added to
 * the cached player AP, and the popup refreshes or closes by the new count. Exchange closes this
 * popup and hands the same three values to the ItemExchange popup.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 背包道具訊息 (NewBag_Main點擊道具: itemData, count, itemKey)
/// </summary>
public class Popup_ItemInfo : GamePanel
{
    #region UI Object
    [Header("Close Btn")]
    public GameObject closeBtnObj;

    [Header("Item")]
    public Text nameText;
    public Text descriptionText;
    public Text countText;

    [Header("Use Btn")]
    public GameObject useBtnObj;

    [Header("Exchange Btn")]
    public GameObject exchangeBtnObj;
    #endregion

    #region Private Variable
    /// <summary>
    /// Its abandon value decides whether the exchange button shows and which label it carries.
    /// </summary>
    private MasterClass.Item_Data itemData;
    /// <summary>
    /// After a use this is read back from DataManager rather than decremented here.
    /// </summary>
    private int itemCount;
    private string itemKey;
    #endregion

    private void Awake()
    {
        SetUILocalizationLabel();

        RegisterBtnEvent();
    }

    private void SetUILocalizationLabel()
    {
        // Only the use label is fixed; the exchange label depends on each item and is set in
        // SetItemInfo.
        Utility.GetComponent<Text>(useBtnObj, "Btn_Text").text = Localization.GetString("020000016"); //使用
    }

    private void RegisterBtnEvent()
    {
        // All three buttons share one handler, which branches on the clicked object.
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(useBtnObj).onClick = OnClickFunction;
        EventListener.Get(exchangeBtnObj).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
        // The cast throws if the first element is not an Item_Data.
        itemData = (MasterClass.Item_Data)_data[0];
        itemCount = Utility.LoadInt(_data[1]);
        itemKey = Utility.LoadString(_data[2]);

        SetItemInfo();
    }

    private void SetItemInfo()
    {
        nameText.text = Localization.GetString(itemData.name);
        descriptionText.text = Localization.GetString(itemData.description_1);
        countText.text = itemCount.ToString();

        //可單一使用的道具(AP道具)才有使用鈕
        useBtnObj.SetActive(DataManager.Instance.CheckItemIsAPItem(itemKey));

        //可出售或分解的道具才有出售/分解鈕
        var abandonType = (ENUM.ITEM_ABANDON_TYPE)itemData.abandon;
        exchangeBtnObj.SetActive(abandonType != ENUM.ITEM_ABANDON_TYPE.None);
        // Sell picks the first key; every other type picks the second, including None, whose
        // button is hidden anyway.
        Utility.GetComponent<Text>(exchangeBtnObj, "Btn_Text").text = Localization.GetString(abandonType == ENUM.ITEM_ABANDON_TYPE.Sell ? "020000017" : "020000018"); //出售/分解
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        var audioName = (clickedObj == closeBtnObj) ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(audioName);

        if (clickedObj == closeBtnObj)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemInfo);
        }
        else if (clickedObj == useBtnObj)
        {
            Use_Item();
        }
        else if (clickedObj == exchangeBtnObj)
        {
            //選擇數量後出售/分解, 背包數量於ExchangeConfirm更新
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemInfo);
            // The count passed is the one shown at this popup's last refresh.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemExchange, new object[] { itemData, itemCount, itemKey });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemExchange);
        }
    }

    /// <summary>
    /// 使用道具
    /// </summary>
    private void Use_Item()
    {
        // Always uses exactly one unit.
        GameAPI.Instance.Player_Item_Use(itemKey, "0", 1, delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                //更新新背包資訊
                PanelManager.Instance.GetPanelScript<NewBag_Main>(ENUM.GamePanelType.NewBag).UpdateItemCount(itemKey, -1);
                DataManager.Instance.DeductPlayerItem(itemKey, 1);

                //獲得的AP
                foreach (APIClass.Player_Item_Use.Receive_List receive in GameAPI.Instance.GetPlayer_Item_Use().receive_list)
                {
                    if (receive.reward_type == (int)ENUM.ItemOneSlotType.Ap)
                    {
                        GameAPI.Instance.GetPlayer_Me().user_data.ap += receive.quantity;
                    }
                }

                // Example: 3 held becomes 2 and the texts refresh; 1 held becomes 0 and the popup
                // closes.
                itemCount = DataManager.Instance.GetPlayerItem(itemKey);
                if (itemCount > 0)
                {
                    SetItemInfo();
                }
                else
                {
                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemInfo);
                }
            }
        });
    }
}
