/*
 * Shows the party bar of the SP stage. SetInfo picks the selection type. In loads master data and
 * chooses the party: index 0 (an empty team) for Explore, otherwise the player's active party. It
 * then fills five character frames and the power text. The change button opens the unit picker
 * with the type and current list. UpdateParty takes back a local selection without touching the
 * server, redraws only the changed frames and recomputes power. Out resets stat and master data.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SPStage_Bottom : GamePanel
{
    /// <summary>
    /// SetParty walks this array and writes partyList[i] for each entry, so partyList must be at
    /// least as long.
    /// </summary>
    public GameObject[] party = new GameObject[5]; //編隊

    public GameObject change_btn;                  //戰隊變更按鈕

    public Text tip_text;                          //提示文字

    public Text power_text;                        //戰力

    ENUM.SelectType partyType = ENUM.SelectType.SPParty; //由什麼class進入

    int[] partyList = new int[5];            //目前選擇的編隊清單

    /// <summary>
    /// 0 means the explore team, whose slots SetParty fills with 0.
    /// </summary>
    int nowPartyIndex = 1;                         //目前選擇的編隊索引

    Dictionary<string, MasterClass.Quality_Disp_Data> master_QualityDisp; //角色Quality_Disp_Data master

    List<ENUM.MasterData> resetList = new List<ENUM.MasterData>(); //master reset list

    private void Start()
    {
        EventListener.Get(change_btn).onClick = OnClickFunction;
        SetUILocalizationLabel();
    }

    void SetUILocalizationLabel() {
        //提示
        tip_text.text = Localization.GetString("026000050");

        //戰隊變更
        Utility.GetComponent<Text>(change_btn, "Btn_Text").text = Localization.GetString("036000117");


    }

    public override void In()
    {
        //下載玩家編隊資訊
        master_QualityDisp = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, resetList);

        //如果是劇情副本進來的編隊為探索隊
        nowPartyIndex = partyType == ENUM.SelectType.Explore ? 0 : GameAPI.Instance.GetPlayer_Party().use_party;

        //設定編隊
        SetParty();

        //設定編隊戰力
        SetPartyPower();

        base.In();
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        CharacterStatManager.Instance.ResetMasterData();

        MasterDataManager.Instance.ResetMasterData(resetList);

        base.Out(action);
    }

    public override void SetInfo(params object[] _data)
    {
        partyType = (ENUM.SelectType)_data[0];
    }

    //設定編隊
    void SetParty()
    {
        for (int i = 0; i < party.Length; i++)
        {
            // Index 0 gives unit 0 in every slot; other indexes read slot i of that party from the
            // player's party_data.
            int unit = nowPartyIndex == 0 ? 0 : GameAPI.Instance.GetPlayer_Party().party_data[nowPartyIndex.ToString()][i];

            partyList[i] = unit;
            //unit不為0其中ID為編隊的ID
            party[i].GetComponent<CharacterFrame>().SetInfo(unit.ToString());
        }
    }

    //設定編隊戰力
    void SetPartyPower()
    {
        int power = 0;
        // Explore adds the power of each non-zero unit, so [12,0,34,0,0] sums units "12" and "34".
        // Other types use the saved party power for nowPartyIndex.
        if (partyType == ENUM.SelectType.Explore)
        {
            for (int i = 0; i < GetNowParty().Length; i++)
            {
                if (GetNowParty()[i] != 0)
                {
                    power += CharacterStatManager.Instance.GetPower(GetNowParty()[i].ToString());
                }
            }
        }
        else
        {
            power = DataManager.Instance.GetPartyPower(nowPartyIndex.ToString());
        }

        //設定文字
        power_text.text = Localization.GetString("021000017") + power;
    }

    //此update不是變動伺服端
    public void UpdateParty(int partyIndex, int[] nowParty)
    {
        //決定目前編隊
        nowPartyIndex = partyIndex;


        // Keeps the caller's array rather than a copy, so later edits to it by the caller appear
        // here too.
        partyList = nowParty;

        for (int i = 0; i < partyList.Length; i++)
        {
            //編隊不相同則刷新編隊
            if (partyList[i].ToString() != party[i].GetComponent<CharacterFrame>().ID)
            {
                party[i].GetComponent<CharacterFrame>().SetInfo(GetPartyUnitID(i));
            }
        }

        //設定編隊戰力
        SetPartyPower();




    }

    //取得選擇編隊list
    public int[] GetNowParty()
    {
        return partyList;
    }

    //取得選擇編隊單位
    string GetPartyUnitID(int index)
    {
        // A 0 slot becomes an empty ID; any other unit becomes its number as a string.
        string unit_id = partyList[index] != 0 ? partyList[index].ToString() : string.Empty;

        return unit_id;
    }

    //功能
    void OnClickFunction(GameObject btn)
    {
        //音效
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        //開啟選擇編隊
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, new object[] { partyType, partyList });
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
    }
}
