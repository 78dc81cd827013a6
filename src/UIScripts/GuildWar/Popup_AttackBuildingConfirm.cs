/*
 * Confirms an attack on a guild-war building and, once the server accepts it, switches to the
 * battle scene. SetInfo stores the city, building key, name key and camp passed by the opener.
 * Start fills the fixed texts and wires both buttons, and In fills the attempt count, the VIP
 * battle AP and the assist reward from GameAPI and master data. The confirm button sends
 * System_Attack_Building. Its callback builds a stage ID, records it in DataManager, registers a
 * GuildWar panel setup with GameManager and loads the Gameplay scene asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using MasterClass;
using ElneRo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Popup_AttackBuildingConfirm : GamePanel
{
    public Text title_Text;
    public Text message1_Text;
    public Text message2_Text;
    public Text rewardtitle_Text;
    public Text reward_Text;
    public GameObject confirm_Btn;
    public GameObject cancel_Btn;
    public Text confirm_Text;
    public Text cancel_Text;

    private string cityID;
    private string buildingNameKey;
    private string buildingKey;
    /// <summary>
    /// Camp value from SetInfo, passed on unchanged to the GuildWar main panel after a successful
    /// attack.
    /// </summary>
    private int m_camp;

    private void Start()
    {
        title_Text.text = Localization.GetString("024000386");
        // Reads buildingNameKey here, so SetInfo has to run before this component's first Start
        // for the building name to appear.
        message1_Text.text = Localization.GetString("024000221") + Localization.GetString(buildingNameKey);
        confirm_Text.text = Localization.GetString("024000386");
        cancel_Text.text = Localization.GetString("016000006");

        EventListener.Get(confirm_Btn).onClick = OnClickFunction;
        EventListener.Get(cancel_Btn).onClick = OnClickFunction;
    }

    private void Update()
    {

    }

    public override void SetInfo(params object[] _data)
    {
        cityID = Utility.LoadString(_data[0], string.Empty);
        buildingKey = Utility.LoadString(_data[1], string.Empty);
        buildingNameKey = Utility.LoadString(_data[2], string.Empty);
        m_camp = Utility.LoadInt(_data[3], 0);
    }

    public override void In()
    {
        // Battle AP for the player's VIP level. The level is turned into a string key for the
        // vip_data dictionary, so a level with no entry makes this lookup throw.
        int vipBattleAP = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Vip_Data>>(ENUM.MasterData.vip_data)[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()].battle_ap;

        message2_Text.text = Localization.GetString("024000222", MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Atk_City_Info().remaining_count, vipBattleAP);
        rewardtitle_Text.text = Localization.GetString("024000433");
        reward_Text.text = "X" + MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data).guild_war_assist_reward;

        base.In();
    }

    private void OnClickFunction(GameObject btn)
    {
        string se = (btn == cancel_Btn) ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);

        if (btn == confirm_Btn)
        {
            // Only sends the request. The scene change waits for OnAttackBuilding.
            MonoBehaviourSingleton<GameAPI>.Instance.System_Attack_Building(cityID, buildingKey, OnAttackBuilding, true);
        }
        else if (btn == cancel_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.AttackBuildingConfirm);
        }
    }

    /// <summary>
    /// Attack request finished: set up the stage and load the battle scene
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="errorCode"></param>
    /// <param name="mobj"></param>
    private void OnAttackBuilding(bool isSuccess, int errorCode, object mobj)
    {
        // On failure nothing happens and the popup stays open. errorCode and mobj are not read.
        if (isSuccess)
        {
            string[] cityStr = cityID.Split('_');
            string[] buildingKeyStr = buildingKey.Split('_');
            // The stage ID joins the first part of cityID, the second part of buildingKey and the
            // second part of cityID. For example, cityID "c_3" and buildingKey "b_2" give "c_2_3".
            // Each key needs at least one underscore, or the [1] index throws.
            string stageID = cityStr[0] + "_" + buildingKeyStr[1] + "_" + cityStr[1];

            MonoBehaviourSingleton<DataManager>.Instance.SetStageID(stageID);
            MonoBehaviourSingleton<DataManager>.Instance.SetLastEnteredStageInfo(stageID, ENUM.StageType.GuildWar);

            // The registered action sets up the GuildWar main panel with the city, the camp,
            // atk_hp from the attack-building response and the building key.
            MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(() =>
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.GuildWar, ENUM.PanelType.Main
                    , cityID, m_camp, MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Attack_Building().atk_hp, buildingKey);
            }, ENUM.GamePanelType.GuildWar);

            StartCoroutine(LoadScene());
        }
    }

    private IEnumerator LoadScene()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Gameplay");

        // Yields one frame at a time until Unity reports the load complete.
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }
}
