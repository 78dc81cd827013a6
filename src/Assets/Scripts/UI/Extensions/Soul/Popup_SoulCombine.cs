/*
 * Runs a popup that raises souls of one item and star to the next star. SetInfo stores the entry,
 * In sets labels before base.In, and OnIn calls SetSoulInfo. SetSoulInfo loads master tables into
 * m_ResetList for release in Out, fills slots at star and star+1, and spawns one pooled stat row
 * per star_value key. Plus and minus cycle the count of combines and update the need and coin
 * texts; combine sends changeNum*rateNum souls, and on success the soul list is refetched before
 * OnRefresh redraws this popup and SoulSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System.Collections.Generic;
public class Popup_SoulCombine : GamePanel
{
    private APIClass.Player_Get_Soul_List.Soul_Data mData;
    public Text soulName_Text;
    public GameObject leftBeforeSoul_Obj,leftAfterSoul_Obj,topBeforeSoul_Obj,botAfterSoul_Obj;
    public Text ownCount_Text,needCount_Text, topTitle_Text, tipTitle_Text, combine_Text, infoTitle_Text, needCountTitle_Text;
    public Text needCoin_Text;
    public GameObject close_Btn, plus_Btn, dec_Btn;
    public Text changeNum_Text;
    public GameObject combine_Btn, universal_Btn;

    /// <summary>
    /// changeNum counts the combines chosen, each using rateNum souls; maxNum is ownNum / rateNum.
    /// </summary>
    private int needNumber,changeNum,maxNum,ownNum;

    public GameObject plusValue;

    public const string PLUSCOMBINEVALUE = "plusValueCombine";

    /// <summary>
    /// Scales maxNum, the shown need count and the amount sent by the combine button.
    /// </summary>
    private int rateNum = 2;//合成轉化率

    /// <summary>
    /// Rows from the PLUSCOMBINEVALUE pool; returned on each rebuild and in OnOut.
    /// </summary>
    List<GameObject> plusCombineObjList = new List<GameObject>();

    private Dictionary<string, MasterClass.Item_Data> m_ItemData;

    private Dictionary<string, MasterClass.Soul_Star_Data> m_SoulStarData;

    private MasterClass.Game_Settings_Table_Data m_GameSettingsTableData;

    /// <summary>
    /// Filled by the GetMaster_Data calls in SetSoulInfo and handed to ResetMasterData in Out.
    /// </summary>
    private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();
    private void Start()
    {
        EventListener.Get(close_Btn).onClick = OnClickFunction;
        EventListener.Get(plus_Btn).onClick = OnClickFunction;
        EventListener.Get(dec_Btn).onClick = OnClickFunction;
        EventListener.Get(combine_Btn).onClick = OnClickFunction;
        EventListener.Get(universal_Btn).onClick = OnClickFunction;
        infoTitle_Text.text = Localization.GetString("030000013");
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] must be a Soul_Data, or the cast throws InvalidCastException.
        mData = (APIClass.Player_Get_Soul_List.Soul_Data)_data[0];
    }

    public override void In()
    {
        Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
        Utility.GetComponent<Text>(universal_Btn, "Title_Text").text = Localization.GetString("030000018");

        topTitle_Text.text = Localization.GetString("030000014");
        tipTitle_Text.text = Localization.GetString("030000015");
        combine_Text.text = Localization.GetString("030000016");
        needCountTitle_Text.text = Localization.GetString("030000017");

        base.In();
    }
    protected override void OnIn()
    {
        SetSoulInfo(mData);
    }
    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLUSCOMBINEVALUE, plusCombineObjList);
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Releases the tables listed by SetSoulInfo before the base Out runs.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);

        base.Out(action);
    }
    public void SetSoulInfo(APIClass.Player_Get_Soul_List.Soul_Data newData)
    {
        m_ItemData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, m_ResetList);
        m_SoulStarData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Star_Data>>(ENUM.MasterData.soul_star_data, m_ResetList);
        m_GameSettingsTableData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, m_ResetList);

        mData = newData;
        soulName_Text.text = Localization.GetString(m_ItemData[mData.item_id].name);


        leftBeforeSoul_Obj.GetComponent<Item_OneSlot>().SetInfo(mData.item_id, 0, mData.star, ENUM.ItemOneSlotType.Item);
        topBeforeSoul_Obj.GetComponent<Item_OneSlot>().SetInfo(mData.item_id, 0, mData.star, ENUM.ItemOneSlotType.Item);

        leftAfterSoul_Obj.GetComponent<Item_OneSlot>().SetInfo(mData.item_id, 0, mData.star + 1, ENUM.ItemOneSlotType.Item);
        botAfterSoul_Obj.GetComponent<Item_OneSlot>().SetInfo(mData.item_id, 0, mData.star + 1, ENUM.ItemOneSlotType.Item);

        ownCount_Text.text = Localization.GetString("030000033", MonoBehaviourSingleton<DataManager>.Instance.GetSoulCount(mData.item_id, mData.star));

        ownNum = MonoBehaviourSingleton<DataManager>.Instance.GetSoulCount(mData.item_id, mData.star);

        changeNum = 1;
        // Integer division: 5 owned with rateNum 2 gives maxNum 2; 1 owned gives 0 while changeNum
        // still starts at 1.
        maxNum = ownNum / rateNum;
        needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
        changeNum_Text.text = changeNum.ToString();

        // (1 + star - 1) equals star, so the cost is plus_img parsed as an int times star times
        // soul_elc_coin_cost, e.g. 3 * 2 * 100 = 600; changeNum is 1 here, so it is left out.
        needCoin_Text.text = (Utility.LoadInt(m_ItemData[mData.item_id].plus_img) * (1 + mData.star - 1) * m_GameSettingsTableData.soul_elc_coin_cost).ToString();

        // Old rows go back to the pool first, so a rebuild from OnRefresh does not stack
        // duplicates.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLUSCOMBINEVALUE, plusCombineObjList);
        foreach(string key in m_SoulStarData[newData.item_id].star_value.Keys)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PLUSCOMBINEVALUE, plusValue, plusCombineObjList);
            // Reads star_value at indexes star-1 and star, so star must be at least 1 and each
            // list long enough; isNew false keeps the after part shown and the before color
            // default.
            obj.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(key), m_SoulStarData[newData.item_id].star_value[key][newData.star -1], m_SoulStarData[newData.item_id].star_value[key][newData.star], false, true);
            obj.SetActive(true);
        }
    }
    private void OnClickFunction(GameObject btn)
    {
        string se = (btn == close_Btn)?(CONST.SE_Close): (CONST.SE_Common);
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);
        if (btn == close_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SoulCombine);
        }
        else if (btn == plus_Btn)
        {
            // Wraps past maxNum to 1: with maxNum 2, 2 becomes 1; with maxNum 0 it stays 1.
            changeNum = (changeNum + 1) <= maxNum ? (changeNum + 1) : 1;
            needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
            changeNum_Text.text = changeNum.ToString();

            needCoin_Text.text = (Utility.LoadInt(m_ItemData[mData.item_id].plus_img) * (1 + mData.star - 1) * m_GameSettingsTableData.soul_elc_coin_cost * changeNum).ToString();
        }
        else if (btn == dec_Btn)
        {
            // Wraps below 1 to maxNum: with maxNum 2, 1 becomes 2; with maxNum 0 the count becomes
            // 0, so need and cost show 0.
            changeNum = (changeNum - 1) <= 0 ? maxNum : (changeNum - 1);

            needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
            changeNum_Text.text = changeNum.ToString();
            needCoin_Text.text = (Utility.LoadInt(m_ItemData[mData.item_id].plus_img) * (1 + mData.star - 1) * m_GameSettingsTableData.soul_elc_coin_cost * changeNum).ToString();
        }
        else if (btn == combine_Btn)
        {
            // Sends the soul total rather than the combine count: changeNum 3 sends 6.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Star_Up(mData.item_id, changeNum * rateNum, mData.star, OnPlayerSoulStarUp);
        }
        else if (btn == universal_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SoulExchange, mData.item_id, mData.star);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SoulExchange);
        }
    }
    private void OnPlayerSoulStarUp(bool isSucess, int errorCode, object mobj)
    {
        if (isSucess)
        {
            // Only a successful combine refetches the list; on failure nothing changes.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Soul_List(OnRefresh);
        }

    }

    public void  OnRefresh(bool isSucess, int errorCode, object mobj)
    {
        if(isSucess)
        {
            // Rebuilds from the stored entry, so counts, maxNum and rows are recomputed and
            // changeNum resets to 1.
            SetSoulInfo(mData);

            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SoulSelect>(ENUM.PopPanelType.SoulSelect).PopulateSoul();
        }

    }
}
