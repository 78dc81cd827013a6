/*
 * Shows one AP item in a single slot with its localized name, its description and a use button.
 * SetAPItemInfo stores the item id and use mode, then fills the UI from the item master data and
 * the player's owned count. Pressing the button does one of three things: it spends one item
 * through the server, opens the item-use pop panel for batch use, or opens the AP purchase panel
 * when none are owned.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

/// <summary>
/// ap道具單獨處理(階建要求)
/// </summary>
public class APItem_OneSlot : MonoBehaviour, IReset
{
    /// <summary>
    /// 道具使用類別
    /// </summary>
    enum useingType
    {
        Single,//單一使用
        Batch//批次使用
    }
    public GameObject use_btn;//使用鈕
    public Item_OneSlot item_oneSlot;//道具
    public Text itemName_text, info_text;//道具名字、說明
    private useingType use_type;
    private string itemID;//id

    private void Awake()
    {
        // Binds to whatever use_btn holds at the moment Awake runs, so the button reference must
        // already be set by then.
        RegisterBtnEvent();
        SetLocalization();
    }

    /// <summary>
    /// 註冊按鈕事件
    /// </summary>
    private void RegisterBtnEvent()
    {
        EventListenerScroll.Get(use_btn).onClick = OnClickFunction;
    }
    /// <summary>
    /// 設置Label
    /// </summary>
    private void SetLocalization()
    {
        Utility.GetComponent<Text>(use_btn, "Btn_Text").text = Localization.GetString("020000016");
    }
    /// <summary>
    /// 設置ap道具的訊息
    /// </summary>
    /// <param name="item_id">道具ID</param>
    /// <param name="type">道具類別</param>
    public void SetAPItemInfo(string item_id, int type = 0)
    {
        itemID = item_id;
        // The int maps by position, where 0 is Single and 1 is Batch, so a call that leaves the
        // default 0 is single-use.
        use_type = (useingType)type;

        SetUI();
    }

    /// <summary>
    /// 設置道具UI
    /// </summary>
    private void SetUI()
    {
        // itemID must be a key of the item master table, because the dictionary indexer throws for
        // a missing key.
        Dictionary<string, MasterClass.Item_Data> item_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data);
        itemName_text.text = Localization.GetString(item_data[itemID].name);
        info_text.text = Localization.GetString(item_data[itemID].description_2);
        item_oneSlot.SetInfo(itemID, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(itemID), ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();
    }

    /// <summary>
    /// 按鈕事件
    /// </summary>
    /// <param name="btn"></param>
    private void OnClickFunction(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (btn == use_btn)     //使用按鈕
        {
            // The owned count is read from DataManager when the button is clicked, and a count of
            // 0 sends the player to the AP purchase panel instead.
            if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(itemID) > 0)
            {
                switch (use_type)
                {
                    case useingType.Single://單一使用
                        {
                            Use_Item();
                            break;
                        }

                    case useingType.Batch://批次使用
                        {
                            // For batch use, only the item id is handed to the ItemUse pop panel,
                            // and its info is set before the panel is shown.
                            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemUse, new object[] { itemID });
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemUse);
                            break;
                        }
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyAp);
            }
        }
    }

    /// <summary>
    /// 使用道具
    /// </summary>
    private void Use_Item()
    {
        // Asks the server to use exactly one item. Local data and the slot display change only in
        // the success callback, so a failed request leaves the shown count as it was.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Item_Use(itemID, "0", 1, delegate (bool isSuccess, int errorCode, object userData)
         {
             if (isSuccess)
             {
                 MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(itemID, 1);
                 item_oneSlot.UpdateItemCount(itemID);
                 // Re-reads the count after the deduction so the text matches DataManager, for
                 // example 5 owned becomes 4.
                 item_oneSlot.UpdateCountText(MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(itemID), true);
             }
         });
    }
    public void Initialize()
    {
        // Resolves the child references by object name under this panel.
        use_btn = Utility.GetGameObject(this.gameObject, "Use_Button");
        itemName_text = Utility.GetComponent<Text>(this.gameObject, "Name_Text");
        info_text = Utility.GetComponent<Text>(this.gameObject, "Info_Text");
        item_oneSlot = Utility.GetComponent<Item_OneSlot>(this.gameObject, "Item_Obj");   
    }

    public void Reset()
    {
        item_oneSlot.Reset();
    }
}
