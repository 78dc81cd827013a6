/*
 * Confirms repairing a guild-war building. SetInfo stores the city, building key and name key. In
 * shows the repair reward, the remaining attempt count with the VIP battle AP, and the building's
 * current HP from the cached defence city info. Confirm calls System_Mend_Building. On success the
 * cached remaining count drops by one, the popup closes and the GuildWar main panel refreshes its
 * city and bottom info.
 */
using System.Collections.Generic;
using MasterClass;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_BuildingFixConfirm : GamePanel
{
    public Text title_Text;
    public Text message1_Text;
    public Text message2_Text;
    public Text message3_Text;
    public GameObject confirm_Btn;
    public Text confirm_Text;
    public GameObject cancel_Btn;
    public Text cancel_Text;
    private string cityID;
    private string buildingNameKey;
    private string buildingKey;

    public Text getrewardTitle_text;
    public Text getreward_text;

    private void Start()
    {
        title_Text.text = Localization.GetString("024000188");
        getrewardTitle_text.text = Localization.GetString("024000440");
        confirm_Text.text = Localization.GetString("024000189");
        cancel_Text.text = Localization.GetString("016000006");

        EventListener.Get(confirm_Btn).onClick = OnClickFunction;
        EventListener.Get(cancel_Btn).onClick = OnClickFunction;
    }

    /// <param name="_data"></param>
    public override void SetInfo(params object[] _data)
    {
        cityID = Utility.LoadString(_data[0], string.Empty);
        buildingKey = Utility.LoadString(_data[1], string.Empty);
        buildingNameKey = Utility.LoadString(_data[2], string.Empty);
    }

    public override void In()
    {
        // Integer product of the city's offence value and guild_war_reward_plus. For example,
        // offence 5 and reward_plus 20 show X100.
        int reward=MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Guild_Castle_Data>>(ENUM.MasterData.guild_castle_data)[cityID].offence *
            MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data).guild_war_reward_plus;
        getreward_text.text = "X" + reward;

        // Uses the same VIP battle AP lookup as the attack popup, keyed by the VIP level as a
        // string.
        int vipBattleAP = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Vip_Data>>(ENUM.MasterData.vip_data)[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()].battle_ap;

        message1_Text.text = Localization.GetString("024000186",Localization.GetString(buildingNameKey));
        message2_Text.text = Localization.GetString("024000187",MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().remaining_count,vipBattleAP);
        // buildingKey must be a key of city_info, or this lookup throws.
        message3_Text.text = Localization.GetString("024000441", MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingKey].hp);

        base.In();
    }

    private void OnClickFunction(GameObject btn)
    {
        string se = (btn == cancel_Btn) ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);

        if (btn == confirm_Btn)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.System_Mend_Building(cityID, buildingKey, OnBuildingMend, true);
        }
        else if (btn == cancel_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.BuildingFixConfirm);
        }
    }

    /// <param name="isSuccess"></param>
    /// <param name="errorCode"></param>
    /// <param name="mobj"></param>
    private void OnBuildingMend(bool isSuccess, int errorCode, object mobj)
    {
        // Failure leaves the popup open and the count untouched.
        if (isSuccess)
        {
            // Lowers the cached count before the refresh calls below, so the main panel and the
            // next In show this attempt as used.
            MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().remaining_count--;

            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.BuildingFixConfirm);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GuildWar_Main>(ENUM.GamePanelType.GuildWar, ENUM.PanelType.Main).RefreshCityInfo();
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GuildWar_Main>(ENUM.GamePanelType.GuildWar, ENUM.PanelType.Main).SetBotInfo();
        }
    }
}
