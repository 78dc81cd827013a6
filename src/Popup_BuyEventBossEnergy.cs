/*
 * Popup that sells extra event-boss fights for quartz. In reads the price and the fight count from
 * the game settings master data and displays them. The buy button checks the local quartz balance,
 * calls the purchase API, and on success adds the count to the cached boss info's remaining daily
 * fights before closing. With too little quartz a message is shown and no request is sent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using MasterClass;

public class Popup_BuyEventBossEnergy : GamePanel 
{
    public Text titleText;
    public Text msgText;
    public Text buyText;
    public Text quartzText;
    public Text eventBossEnergyText;

    public GameObject closeBtn;
    public GameObject buyBtn;

    private int m_QuartzCost;
    private int m_EventBossEnergyCount;

    private Game_Settings_Table_Data m_SettingTableData;

    private List<MasterData> resetList = new List<MasterData>();

    /// <summary>
    /// Both buttons are bound once in Start to the same OnClick, which tells them apart by the
    /// sender.
    /// </summary>
    private void Start()
    {
        EventListener eventListener = EventListener.Get(closeBtn);
        eventListener.onClick = OnClick;

        eventListener = EventListener.Get(buyBtn);
        eventListener.onClick = OnClick;
    }

    public override void In()
    {
        m_SettingTableData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(MasterData.game_settings_table_data, resetList);

        titleText.text = Localization.GetString("041000269");
        msgText.text = Localization.GetString("041000270");
        buyText.text = Localization.GetString("016000007");

        // Cost and count are cached here so the purchase uses the same numbers the popup shows.
        m_QuartzCost = m_SettingTableData.event_boss_quartz_cost;
        m_EventBossEnergyCount = m_SettingTableData.event_boss_get_count;

        quartzText.text = m_QuartzCost.ToString();
        eventBossEnergyText.text = m_EventBossEnergyCount.ToString();

        base.In();
    }

    private void OnClick(GameObject obj)
    {
        if(obj == closeBtn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyEventBossEnergy);
        }
        else if(obj == buyBtn)
        {
            // The balance is checked on the client before any request is made.
            if(MonoBehaviourSingleton<DataManager>.Instance.HasEnoughQuartz(m_QuartzCost))
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Event_Buy_Boss_Fight((isSuccess, errorCode, userData) =>
                {
                    if(isSuccess)
                    {
                        APIClass.Event_Boss_Info eventBossInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Info();
                        // The cached info is updated locally instead of being refetched; for
                        // example, 0 fights left with a count of 5 becomes 5. If the request
                        // fails, the popup stays open.
                        eventBossInfo.boss_data.daily_last_fight_count += m_EventBossEnergyCount;

                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyEventBossEnergy);
                    }
                });
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000030"), MessageType.Confirm);
            }
        }
    }
}
