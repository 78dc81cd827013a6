/*
 * Shows the result of a successful defensive build-up and closes on confirm. Popup_BuildingConfirm
 * passes the building key, name key and city through SetInfo. In shows the assist reward from game
 * settings and the building's level read from the cached defence city info under buildingKey.
 */
using MasterClass;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_BuildingSuccess : GamePanel
{
    public Text title_Text;
    public Text message1_Text;
    public Text message2_Text;
    public GameObject confirm_Btn;
    public Text confirm_Text;

    private string city_id;
    public string buildingNameKey;
    public string buildingKey;

    public Text rewardtitle_Text;
    public Text reward_text;

    private void Start()
    {
        confirm_Text.text = Localization.GetString("016000005");
        title_Text.text = Localization.GetString("024000192");
        message1_Text.text = Localization.GetString("024000193");

        EventListener.Get(confirm_Btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// SetInfo
    /// </summary>
    /// <param name="_data"></param>
    public override void SetInfo(params object[] _data)
    {
        buildingKey = Utility.LoadString(_data[0], string.Empty);
        buildingNameKey = Utility.LoadString(_data[1], string.Empty);
        city_id = Utility.LoadString(_data[2], string.Empty);
    }

    public override void In()
    {
        rewardtitle_Text.text = Localization.GetString("016000019");
        reward_text.text = "X" + MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data).guild_war_assist_reward;

        // The level comes from the cached defence city info as it stands when In runs.
        message2_Text.text = Localization.GetString("024000387", Localization.GetString(buildingNameKey),
            MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Def_City_Info().city_info[buildingKey].lv);
        base.In();
    }

    private void OnClickFunction(GameObject btn)
    {
        // Only the confirm button is wired. It plays the common sound and closes this popup.
        if (btn == confirm_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.BuildingSuccess);
        }
    }
}
