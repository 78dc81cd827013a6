/*
 * Shows a confirmation popup for trading a count of one item for another, and sends the matching
 * server request when the player confirms. SetInfo takes the spent item id and count and the
 * received item id and count, loads item master data, and reads the spent item's abandon value to
 * pick a mode. That mode decides the labels, the slot type of the received item and the request
 * that confirm sends. Sell and Decompose reduce the item in the bag panel and in local player data
 * on success, while None turns the received count into fragments for the character on the forging
 * panel. Master data loaded in SetInfo is released in Out.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Popup_ExchangeConfirm : GamePanel
{
    #region UI Object
    [Header("Title")]
    public Text titleText;
    
    [Header("Exchange")]
    public Item_OneSlot exchangeObjItemOneSlotScript;
    public Text exchangeTitleText;
    
    [Header("Get")]
    public Item_OneSlot getObjItemOneSlotScript;
    public Text getTitleText;
    
    public Text confirmTitleText;

    [Header("Cancel Btn")]
    public GameObject cancelBtnObj;
    public Text cancelBtnText;
    
    [Header("Confirm Btn")]
    public GameObject confirmBtnObj;
    public Text confirmBtnText;
    #endregion

    #region Private Variable
    private string exchangeItemId;
    private int exchangeItemCount;
    
    private string getItemId;
    private int getItemCount;

    /// <summary>
    /// Set once per SetInfo from the spent item's master entry; every mode-dependent branch in this
    /// class reads it.
    /// </summary>
    private ENUM.ITEM_ABANDON_TYPE itemAbandonType;
    #endregion
    
    #region MasterData
    private Dictionary<string, MasterClass.Item_Data> item_data;
    /// <summary>
    /// Collects the master data keys requested through GetMaster_Data, so Out can pass the same
    /// list to ResetMasterData.
    /// </summary>
    private List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();
    
    private void SetMasterData()
    {
        item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, masterDataList);
    }
    #endregion
    
    /// <summary>
    /// Only labels that do not depend on the mode are set here; the mode-dependent ones are set in
    /// SetInfo, which runs later.
    /// </summary>
    private void Awake()
    {
        SetUILocalizationLabel();
        
        RegisterBtnEvent();
    }

    public override void Out(UnityAction action)
    {
        // Releases the master data loaded in SetInfo before the base close runs.
        MasterDataManager.Instance.ResetMasterData(masterDataList);
        
        base.Out(action);
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("016000012"); //Confirmed兌換CONFIRM EXCHANGE
        getTitleText.text = Localization.GetString("020000026"); //GetMaterial
        cancelBtnText.text = Localization.GetString("016000006"); //Do not兌換DO NOT EXCHANGE
        confirmBtnText.text = Localization.GetString("016000005"); //Confirmed兌換EXCHANGE
    }
    
    private void RegisterBtnEvent()
    {
        // Both buttons share one handler, which tells them apart by comparing the clicked object.
        EventListener.Get(cancelBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// _data must hold at least four entries in the order spent id, spent count, received id,
    /// received count. SetMasterData has to run before the item_data lookup below, and a spent id
    /// missing from item_data throws there.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        SetMasterData();
        
        exchangeItemId = Utility.LoadString(_data[0]);
        exchangeItemCount = Utility.LoadInt(_data[1]);
        
        getItemId = Utility.LoadString(_data[2]);
        getItemCount = Utility.LoadInt(_data[3]);
       
        // Abandon values other than Sell, Decompose and None leave the mode labels unchanged, and
        // confirm then does nothing.
        itemAbandonType = (ENUM.ITEM_ABANDON_TYPE)item_data[exchangeItemId].abandon;

        SetExchangeInfo();
        
        UpdateUILocalizationLabelByItemAbandonType();
    }

    /// <summary>
    /// 依據 ITEM_ABANDON_TYPE 分別設置不同 Label 
    /// </summary>
    private void UpdateUILocalizationLabelByItemAbandonType()
    {
        if (itemAbandonType == ENUM.ITEM_ABANDON_TYPE.Sell)
        {
            exchangeTitleText.text = Localization.GetString("020000025"); //消耗Material
            confirmTitleText.text = Localization.GetString("020000026"); //CONFIRM EXCHANGE
        }
        else if (itemAbandonType == ENUM.ITEM_ABANDON_TYPE.Decompose || itemAbandonType == ENUM.ITEM_ABANDON_TYPE.None)
        {
            exchangeTitleText.text = Localization.GetString("020000027"); //消耗Fragment
            confirmTitleText.text = Localization.GetString("020000028"); //CONFIRM USE
        }
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        // The cancel button gets the close sound; every other click gets the common one.
        var audioName = (clickedObj == cancelBtnObj) ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(audioName);
        
        if (clickedObj == cancelBtnObj)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExchangeConfirm);
        }
        else if (clickedObj == confirmBtnObj)
        {
            if (itemAbandonType == ENUM.ITEM_ABANDON_TYPE.Sell)
            {
                // On success the bag panel display and the local DataManager count are both
                // reduced by the spent count, and both this popup and the ItemExchange popup
                // close. On failure only ItemExchange is closed.
                GameAPI.Instance.Player_Item_Sell(exchangeItemId, exchangeItemCount, delegate(bool isSuccess, int errorCode, object userData)
                {
                    if (isSuccess)
                    {
                        PanelManager.Instance.GetPanelScript<NewBag_Main>(ENUM.GamePanelType.NewBag).UpdateItemCount(exchangeItemId, -exchangeItemCount);
                        DataManager.Instance.DeductPlayerItem(exchangeItemId, exchangeItemCount);

                        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExchangeConfirm);
                        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemExchange);
                    }
                    else
                    {
                        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemExchange);
                    }
                });
            }
            else if (itemAbandonType == ENUM.ITEM_ABANDON_TYPE.Decompose)
            {
                // Same flow as Sell, but the request goes through Player_Item_Frag.
                GameAPI.Instance.Player_Item_Frag(exchangeItemId, exchangeItemCount, delegate(bool isSuccess, int errorCode, object userData)
                {
                    if (isSuccess)
                    {
                        PanelManager.Instance.GetPanelScript<NewBag_Main>(ENUM.GamePanelType.NewBag).UpdateItemCount(exchangeItemId, -exchangeItemCount);
                        DataManager.Instance.DeductPlayerItem(exchangeItemId, exchangeItemCount);

                        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExchangeConfirm);
                        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemExchange);
                    }
                    else
                    {
                        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemExchange);
                    }
                });
            }
            else if (itemAbandonType == ENUM.ITEM_ABANDON_TYPE.None)
            {
                //將萬用碎片數量變換碎片             
                var id_list = new Dictionary<string, int>();
                // The target character comes from the forging panel, so that panel must be loaded.
                // The dictionary holds one entry mapping that id to the received count, e.g. a
                // received count of 10 gives { char_id: 10 }.
                var affinity_id = PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging).char_id;
                id_list.Add(affinity_id, getItemCount);
                GameAPI.Instance.Player_Universal_Fragment(id_list, OnPlayerUniversalFragment);
            }
        }
    }

    /// <summary>
    /// On success this closes both popups, shows a toast, deducts the spent item locally, then
    /// re-requests the player's items. The forging panel is refreshed only after that second
    /// response arrives.
    /// </summary>
    private void OnPlayerUniversalFragment(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExchangeConfirm);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemExchange);
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000065"), 1.0f);
            DataManager.Instance.DeductPlayerItem(exchangeItemId, exchangeItemCount);
            GameAPI.Instance.Player_Item(OnPlayer_Item);
        }
        else
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemExchange);
        }
    }

    private void OnPlayer_Item(bool isSuccess, int errorCode, object mobj)
    {
        // Refreshes the forging panel's fragment display whatever isSuccess is.
        PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging).charStarUp.SetFragmentInfo();
    }

    private void SetExchangeInfo()
    {
        // None shows the received item in an Item slot; every other mode shows it as Currency.
        exchangeObjItemOneSlotScript.SetInfo(exchangeItemId, exchangeItemCount, ENUM.ItemOneSlotType.Item, null);

        //材料 → 無材料綁定綠貂
        if (itemAbandonType == ENUM.ITEM_ABANDON_TYPE.None)
        {
            getObjItemOneSlotScript.SetInfo(getItemId, getItemCount, ENUM.ItemOneSlotType.Item, null);
        }
        else
        {
            getObjItemOneSlotScript.SetInfo(getItemId, getItemCount, ENUM.ItemOneSlotType.Currency, null);
        }
    }
}
