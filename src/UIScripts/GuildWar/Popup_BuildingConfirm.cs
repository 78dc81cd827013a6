/*
 * Confirms a defensive build-up of a guild-war building, showing its cost, the next HP and the
 * bonus change before sending the request. SetInfo stores the total building level, city, building
 * and name key. In reads the city's defence value from guild_castle_data and the building's level
 * and HP from the cached defence city info. On confirm, the player's quartz is checked against
 * that defence value, which leads either to the quartz purchase message or to
 * System_Corps_War_Defense_Jobs. On success the GuildWar main panel is refreshed, this popup
 * closes and Popup_BuildingSuccess opens.
 */
using System.Collections.Generic;
using MasterClass;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_BuildingConfirm : GamePanel
{
    public Text title_Text;
    public Text message_Text;
    public Text message2_Text;
    public Text before_Text;
    public Text beforeDes_Text;
    public Text after_Text;
    public Text afterDes_Text;
    public GameObject cancel_Btn;
    public Text cancel_Text;
    public GameObject confirm_Btn;
    public Text confirm_Text;

    public Text rewardtitle_text;
    public Text reward_text;

    /// <summary>
    /// Sum of building levels supplied by the opener. It only drives the before and after bonus
    /// texts.
    /// </summary>
    private int totalBuildingLv;
    private string cityID;
    private string buildingID;
    private string buildingNameKey;

    private void Start()
    {
        EventListener.Get(cancel_Btn).onClick = OnClickFunction;
        EventListener.Get(confirm_Btn).onClick = OnClickFunction;

        cancel_Text.text = Localization.GetString("016000006");
        confirm_Text.text = Localization.GetString("016000005");
    }

    public override void SetInfo(params object[] _data)
    {
        totalBuildingLv = Utility.LoadInt(_data[0], 0);
        cityID = Utility.LoadString(_data[1], string.Empty);
        buildingID = Utility.LoadString(_data[2], string.Empty);
        buildingNameKey = Utility.LoadString(_data[3], string.Empty);
    }

    public override void In()
    {
        title_Text.text = Localization.GetString("024000194");
        // The city's defence value serves three purposes: it is shown here, multiplied into the
        // reward and compared with quartz on confirm.
        message_Text.text = Localization.GetString("024000195", MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Guild_Castle_Data>>(ENUM.MasterData.guild_castle_data)[cityID].defence);

        int buildingLv = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingID].lv;
        long buildingHp = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingID].hp;
        // hpRate is the percentage by which current HP exceeds this level's base curve of
        // lv*2,000,000 plus 5,000,000*(lv+1). For example, lv 1 with hp 13,000,000 gives
        // (13,000,000-2,000,000)/10,000,000*100-100 = 10.
        float hpRate = (buildingHp - buildingLv * 2000000f) / (5000000f * (buildingLv + 1f)) * 100f - 100f;
        // Applies the same percentage to the next level's curve. With lv 1 and hpRate 10 this
        // gives 2*2,000,000 + 3*5,000,000*110/100 = 20,500,000. The arithmetic runs in float
        // before the cast to long.
        long nextHp = (long)((buildingLv + 1) * 2000000f + (buildingLv + 2) * 5000000f * (100f + hpRate) / 100f);
        message2_Text.text = Localization.GetString("024000437", nextHp.ToString("N0"));

        // The bonus is a third of a percent per level, shown with two decimals. A total of 4 shows
        // +1.33％ and the next level shows +1.67％.
        before_Text.text = "+" + (totalBuildingLv / 3f).ToString("f2") + "％";
        after_Text.text = "+" + ((totalBuildingLv + 1) / 3f).ToString("f2") + "％";
        beforeDes_Text.text = Localization.GetString("024000196");
        afterDes_Text.text = Localization.GetString("024000196");

        rewardtitle_text.text = Localization.GetString("024000436");
        // The reward count is the defence value multiplied by guild_war_reward_plus.
        reward_text.text = "X" + MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Guild_Castle_Data>>(ENUM.MasterData.guild_castle_data)[cityID].defence * MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data).guild_war_reward_plus;

        base.In();
    }

    private void OnClickFunction(GameObject btn)
    {
        string se = (btn == cancel_Btn) ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);

        if (btn == confirm_Btn)
        {
            // Quartz must be at least the defence value. When it is lower, no request is sent and
            // a GotoBuyQuartz message is shown instead.
            if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() < MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Guild_Castle_Data>>(ENUM.MasterData.guild_castle_data)[cityID].defence)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012")
                    , Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
            }
            else
            {
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_War_Defense_Jobs(cityID, buildingID, OnDefJob, true);
            }
        }
        else if (btn == cancel_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.BuildingConfirm);
        }

    }

    /// <param name="isSuccess"></param>
    /// <param name="errorCode"></param>
    /// <param name="mobj"></param>
    private void OnDefJob(bool isSuccess, int errorCode, object mobj)
    {
        // Failure leaves the popup open with nothing changed.
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GuildWar_Main>(ENUM.GamePanelType.GuildWar, ENUM.PanelType.Main).RefreshCityInfo();
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GuildWar_Main>(ENUM.GamePanelType.GuildWar, ENUM.PanelType.Main).SetBotInfo();
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.BuildingConfirm);

            // Arguments follow the order Popup_BuildingSuccess.SetInfo reads them: building key,
            // name key, city.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.BuildingSuccess, buildingID, buildingNameKey, cityID);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuildingSuccess);
        }
    }
}
