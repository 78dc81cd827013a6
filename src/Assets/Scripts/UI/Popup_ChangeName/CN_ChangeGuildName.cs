/*
 * Drives the name-change popup when it edits the guild name. SetUI reads the rename cost from the
 * game settings master data and the current name from the first entry of the cached guild query,
 * then fills the shared view. The confirm button validates the text from the view and closes
 * without a request if the name is unchanged. Otherwise it either asks the player to confirm
 * spending the cost or offers the quartz shop. Confirming runs SendName, whose success callback
 * writes the new name back through the view and closes the popup, and Reset hands the collected
 * master data list back when the popup closes.
 */
using System.Collections.Generic;
using System.Linq;
using ENUM;
using UnityEngine;

public class ChangeGuildName : IChangeNameType
{
    /// <summary>
    /// Guild name as loaded in SetUI; it is compared with the entered name so that an unchanged
    /// name closes the popup without a request or a charge.
    /// </summary>
    private string tmp_guildName;
    /// <summary>
    /// Filled by GetMaster_Data in SetUI and passed to ResetMasterData in Reset, so both calls must
    /// use this same list instance.
    /// </summary>
    private List<MasterData> reset_list = new List<MasterData>();

    public ChangeGuildName(ChangeNameView _view, int _maxCount, bool _isFirst) : base(_view, _maxCount, _isFirst)
    {
        RegisterBtnEvent();
        m_view.SetLocalization();
    }

    public override void RegisterBtnEvent()
    {
        // btns
        EventListener.Get(m_view.confrim_btn).onClick = OnClick;
        EventListener.Get(m_view.cancel_btn).onClick = OnClick;
    }

    public override void SetUI()
    {
        var data = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(MasterData.game_settings_table_data, reset_list);

        // Takes the key of the first entry in the query dictionary; the next line looks that key
        // up again to get the guild's record.
        var corpsId = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.ElementAt(0).Key;
        var myCorps = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data[corpsId];

        quartzAmount = data.corps_name_change_cost;
        tmp_guildName = myCorps.corps_name;
        m_view.SetUIByChangeGuildName(myCorps.corps_name, quartzAmount);
    }

    public override void SendName()
    {
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        // Validates again because it is reached through the confirmation dialog after OnClick
        // already checked; a failed check shows its own message and sends nothing.
        if (CheckText(nameStr))
        {
            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Edit(nameStr, (bool isSuccess, int errorCode, object userData) =>
            {
                // On failure nothing is shown or closed here, so the popup stays open with the
                // typed name.
                if (!isSuccess)
                    return;
                ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"),
				ElneRo.Localization.GetString("024000070"), ElneRo.MessageType.Confirm);
                m_view.UpdateGuildName();
                ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.ChangeName);
            }, true, null);
        }
    }

    public override void Reset()
    {
        ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(reset_list);
    }

    // btn method ------------------
    public override void OnClick(GameObject btn)
    {
        var audio = (btn == m_view.cancel_btn) ? CONST.SE_Close : CONST.SE_Common;
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(audio);

        //close btn
        if (btn == m_view.cancel_btn)
        {
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.ChangeName);
        }
        // confirm btn
        else if (btn == m_view.confrim_btn)
        {
            nameStr = m_view.nowName;
            if (CheckText(nameStr))
            {
                if (nameStr == tmp_guildName)
                {
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.ChangeName);
                    return;
                }

                // The player can pay when the total equals the cost, e.g. 300 quartz against a
                // cost of 300 still opens the confirmation that leads to SendName.
                if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() >= quartzAmount)
                {
                    var msg = ElneRo.Localization.GetString("021000020", quartzAmount);
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), msg, SendName, null);
                }
                else
                {
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"),
                        ElneRo.Localization.GetString("810000002"), ElneRo.MessageType.GotoBuyQuartz);
                }
            }
        }
    }
}
