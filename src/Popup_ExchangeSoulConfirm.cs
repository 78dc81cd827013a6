/*
 * Shows a confirmation popup for converting items into a soul item. Start wires the buttons and
 * sets the fixed labels once. SetInfo loads item_data into m_ResetList and reads five parameters:
 * source id, result id, count spent, count received and target star. In shows the source and
 * result slots. Confirm sends Player_Soul_Frag_Mixing. On success it closes and refetches items,
 * then resets the SoulExchange popup and refreshes SoulCombine through a soul list request. Out
 * releases the master data.
 */
using UnityEngine;
using ElneRo;
using System.Collections.Generic;
using MasterClass;
using UnityEngine.UI;

public class Popup_ExchangeSoulConfirm : GamePanel
{
    public GameObject forExchangeItem_Obj;
    public GameObject getSoulItem_Obj;
    public GameObject confirm_Btn;
    public GameObject cancel_Btn;

    int exchangeCount;
    int exchangeNum;
    string ItemId;
    string afterItemId;
    /// <summary>
    /// Star value sent with the mixing request.
    /// </summary>
    int targetStar;

    public Text title_Text;
    public Text exchangeTitle_Text;
    public Text getTitle_Text;
    public Text confirm_Text;

    Dictionary<string, MasterClass.Item_Data> m_ItemData;
    List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

    void Start()
    {
        // Start runs once per instance, so these labels are not reapplied on later opens.
        EventListener.Get(confirm_Btn).onClick = OnClickFunction;
        EventListener.Get(cancel_Btn).onClick = OnClickFunction;

        title_Text.text = Localization.GetString("016000012");
        getTitle_Text.text = Localization.GetString("020000020");
        exchangeTitle_Text.text = Localization.GetString("020000027");
        confirm_Text.text = Localization.GetString("020000028");

        Utility.GetComponent<Text>(cancel_Btn, "Text").text = Localization.GetString("016000006");
        Utility.GetComponent<Text>(confirm_Btn, "Text").text = Localization.GetString("016000005");
    }

    public override void SetInfo(params object[] _data)
    {
        m_ItemData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, m_ResetList);

        ItemId = Utility.LoadString(_data[0]);
        afterItemId = Utility.LoadString(_data[1]);
        exchangeCount = Utility.LoadInt(_data[2]);
        exchangeNum = Utility.LoadInt(_data[3]);
        targetStar = Utility.LoadInt(_data[4]);
    }

    public override void In()
    {
        forExchangeItem_Obj.GetComponent<Item_OneSlot>().SetInfo(ItemId, exchangeCount, ENUM.ItemOneSlotType.Item);
        getSoulItem_Obj.GetComponent<Item_OneSlot>().SetInfo(afterItemId, exchangeNum, 1, ENUM.ItemOneSlotType.Item);
        base.In();
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Releases the item_data loaded in SetInfo before closing.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
        base.Out(action);
    }

    void OnClickFunction(GameObject btn)
    {
        string se_str = (btn == cancel_Btn) ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se_str);

        if(btn == confirm_Btn)
        {
            // Sends the result id, the count spent and the target star.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Frag_Mixing(afterItemId, exchangeCount, targetStar, OnExchange);
        }
        else if(btn == cancel_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ExchangeSoulConfirm);
        }
    }

    void OnExchange(bool isSuccess, int errorCode, object mobj)
    {
        // On failure the popup stays open.
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ExchangeSoulConfirm);
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Item(OnPlayerItem);
        }
    }

    // 交換後重新取得碎片與靈魂: 兌換與合成視窗顯示新的數量
    void OnPlayerItem(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            // The exchange popup resets first; the combine popup redraws when the soul list
            // request returns.
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SoulExchange>(ENUM.PopPanelType.SoulExchange).ResetInfo();
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Soul_List(MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SoulCombine>(ENUM.PopPanelType.SoulCombine).OnRefresh);
        }
    }
}
