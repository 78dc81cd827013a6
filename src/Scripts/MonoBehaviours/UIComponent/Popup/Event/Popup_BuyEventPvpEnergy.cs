/*
 * Asks the player to confirm spending quartz for more PvP event fights. In reads the cost and the
 * fight count from the game settings table and shows them. A buy tap checks the quartz locally,
 * calls the server, and on success adds the fights to the cached event info and closes.
 */
using System.Collections.Generic;
using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.UI;

public class Popup_BuyEventPvpEnergy : GamePanel
{
    public Text titleText;
    public Text msgText;
    public Text buyText;
    public Text quartzText;
    public Text eventPvpEnergyText;

    public GameObject closeBtn;
    public GameObject buyBtn;

    /// <summary>
    /// In sets both values and OnClick uses them, so a buy tap spends the cost that was shown.
    /// </summary>
    private int m_QuartzCost;
    private int m_EventPvpEnergyCount;
    private MasterClass.Game_Settings_Table_Data m_SettingTableData;

    private List<MasterData> resetList = new List<MasterData>();

    private void Start()
    {
        EventListener.Get(closeBtn).onClick = OnClick;
        EventListener.Get(buyBtn).onClick = OnClick;
    }

    public override void In()
    {
        // The settings are re-read on every In, so the shown numbers match the ones OnClick uses.
        m_SettingTableData = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(MasterData.game_settings_table_data, resetList);

        titleText.text = Localization.GetString("041000269");
        msgText.text = Localization.GetString("041000270");
        buyText.text = Localization.GetString("016000007");

        m_QuartzCost = m_SettingTableData.event_pvp_quartz_cost;
        m_EventPvpEnergyCount = m_SettingTableData.event_pvp_get_count;

        quartzText.text = m_QuartzCost.ToString();
        eventPvpEnergyText.text = m_EventPvpEnergyCount.ToString();

        base.In();
    }

    private void OnClick(GameObject obj)
    {
        if (obj == closeBtn)
        {
            PanelManager.Instance.ClosePopPanel(PopPanelType.BuyEventPvpEnergy);
        }
        else if (obj == buyBtn)
        {
            // With too little quartz no request is sent, and a confirm message is shown instead.
            if (DataManager.Instance.HasEnoughQuartz(m_QuartzCost) == true)
            {
                GameAPI.Instance.Event_Buy_Pvp_Fight((isSuccess, errorCode, userData) =>
                {
                    if (isSuccess == true)
                    {
                        APIClass.Event_Pvp_Info eventPvpInfo = GameAPI.Instance.GetEvent_Pvp_Info();
                        // The cached fight count is updated in place rather than fetched again. On
                        // failure nothing changes and the popup stays open.
                        eventPvpInfo.pvp_data.fight_times += m_EventPvpEnergyCount;
                        PanelManager.Instance.ClosePopPanel(PopPanelType.BuyEventPvpEnergy);
                    }
                });
            }
            else
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"),
                                                        Localization.GetString("001000030"),
                                                        MessageType.Confirm);
            }
        }
    }
}
