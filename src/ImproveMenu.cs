/*
 * Builds a hub panel whose buttons open other game panels (stage challenges, exploration, arena,
 * cave, daily stage, character stage), with red-dot badges and a button order that depends on
 * unlock state. In() loads the UI-activation master data, sends an asynchronous spot-list request,
 * reorders the buttons, and then waits for the background texture before filling the button labels
 * and calling base.In(). The server callback turns badges on, OnOut turns them all off and drops
 * the background texture, and Out releases the panel's master data before the base close.
 * OnClickFunction is passed to CheckUIActive for every button and branches on the button it
 * receives.
 */
using UnityEngine;
using ElneRo;
using MasterClass;
using ENUM;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

public class ImproveMenu : GamePanel
{
    /*========================================  擊破挑戰  ========================================*/
    public GameObject gold_challenge_btn;
    /// <summary>
    /// Every red-point field is switched with SetActive in DisableAllRedPoints without a null
    /// check, so each one must be assigned despite the null default.
    /// </summary>
    public GameObject gold_challenge_red_point_obj = null;
    public GameObject exp_challenge_btn;
    public GameObject exp_challenge_red_point_obj = null;
    public GameObject frag_challenge_btn;
    public GameObject frag_challenge_red_point_obj = null;

    /*========================================  其他  ========================================*/
    public GameObject explore_btn;
    public GameObject explore_red_point_obj = null;
    public GameObject arena_btn;
    public GameObject arena_red_point_obj = null;
    public GameObject cave_btn;
    public GameObject cave_red_point_obj = null;
    public GameObject endless_abyss_btn;
    public GameObject endless_abyss_red_point_obj = null;
    public GameObject charStage_btn;
    public GameObject charStage_red_point_obj = null;
    
    public RawImage background_rawImage;
    public Text tip_text;

    /// <summary>
    /// The same list goes to GetMaster_Data in SetMasterData and to ResetMasterData in Out, so one
    /// list spans the panel's whole open-to-close lifetime.
    /// </summary>
    private List<MasterData> masterDataList = new List<MasterData>();
    private Dictionary<string, UI_Activate_Data> ui_activate_data;

    private void SetMasterData()
    {
        ui_activate_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, UI_Activate_Data>>(MasterData.ui_activate_data, masterDataList);
    }

    public override void In()
    {
        SetMasterData();
        // The reply arrives later through OnSystem_Spot_List, so the badges can change after the
        // rest of In has finished.
        MonoBehaviourSingleton<GameAPI>.Instance.System_Spot_List(OnSystem_Spot_List);
         
        // The buttons are reordered before the background load starts, so their order is already
        // final by the time base.In runs.
        SetButtonStatus();

        // base.In is reached only inside this callback, so the labels, the tip text and the base
        // entry all wait until the "explore_bg" background has been assigned; if the callback
        // never runs, none of them happen.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("explore_bg", background_rawImage, () =>
        {
            SetButton();
            tip_text.text = Localization.GetString("016000051");               
            base.In();
        });        
    }

    /// <summary>
    /// Clearing the badges here means a reopened panel shows none until a new successful spot-list
    /// reply switches them back on.
    /// </summary>
    protected override void OnOut()
    {
        DisableAllRedPoints();
        background_rawImage.texture = null;
    }

    /// <summary>
    /// The master data is reset before base.Out so it is released whatever the close action passed
    /// in does afterwards.
    /// </summary>
    public override void Out(UnityAction action)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    private void DisableAllRedPoints()
    {
        gold_challenge_red_point_obj.SetActive(false);
        exp_challenge_red_point_obj.SetActive(false);
        frag_challenge_red_point_obj.SetActive(false);
        explore_red_point_obj.SetActive(false);
        arena_red_point_obj.SetActive(false);
        cave_red_point_obj.SetActive(false);
        endless_abyss_red_point_obj.SetActive(false);
        charStage_red_point_obj.SetActive(false);
    }

    /*========================================  伺服器監聽  ========================================*/
    #region

    private void OnSystem_Spot_List(bool isSuccess, int errorCode, System.Object userData)
    {
        // On failure nothing changes, so the badges stay as OnOut left them. Each challenge or
        // mode badge needs both the server flag and the unlock level; for example, dungeon_coin
        // true while Gold_Challenge is still locked leaves the gold badge off. The endless abyss
        // badge depends only on the GameManager check.
        if (isSuccess)
        {
            gold_challenge_red_point_obj.SetActive(
                MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.dungeon_coin && 
                MonoBehaviourSingleton<GameManager>.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.Gold_Challenge));

            exp_challenge_red_point_obj.SetActive(
                MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.dungeon_exp &&
                MonoBehaviourSingleton<GameManager>.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.Exp_Challenge));

            frag_challenge_red_point_obj.SetActive(
                MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.dungeon_frag &&
                MonoBehaviourSingleton<GameManager>.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.Frag_Challenge));

            explore_red_point_obj.SetActive(
               MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.explore &&
               MonoBehaviourSingleton<GameManager>.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.Explore));

            arena_red_point_obj.SetActive(
              MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.arena &&
              MonoBehaviourSingleton<GameManager>.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.Arena));

            cave_red_point_obj.SetActive(
              MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.cave &&
              MonoBehaviourSingleton<GameManager>.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.Cave));

            endless_abyss_red_point_obj.SetActive(
                MonoBehaviourSingleton<GameManager>.Instance.EndlessAbyssHouseHasRedPoint());
        }
    }

    private void SetButtonStatus()
    {
        // Maps each button's transform to the int returned by CheckUIActive. All eight calls share
        // the same localization key and the same click handler.
        Dictionary<Transform, int> dic = new Dictionary<Transform, int>()
        {
            {explore_btn.transform,             MonoBehaviourSingleton<GameManager>.Instance.CheckUIActive(explore_btn,             OnClickFunction, UI_ACTIVE_TYPE.Explore,            "016000076")},
            {cave_btn.transform,                MonoBehaviourSingleton<GameManager>.Instance.CheckUIActive(cave_btn,                OnClickFunction, UI_ACTIVE_TYPE.Cave,               "016000076")},
            {gold_challenge_btn.transform,      MonoBehaviourSingleton<GameManager>.Instance.CheckUIActive(gold_challenge_btn,      OnClickFunction, UI_ACTIVE_TYPE.Gold_Challenge,     "016000076")},
            {exp_challenge_btn.transform,       MonoBehaviourSingleton<GameManager>.Instance.CheckUIActive(exp_challenge_btn,       OnClickFunction, UI_ACTIVE_TYPE.Exp_Challenge,      "016000076")},
            {frag_challenge_btn.transform,      MonoBehaviourSingleton<GameManager>.Instance.CheckUIActive(frag_challenge_btn,      OnClickFunction, UI_ACTIVE_TYPE.Frag_Challenge,     "016000076")},
            {arena_btn.transform,               MonoBehaviourSingleton<GameManager>.Instance.CheckUIActive(arena_btn,               OnClickFunction, UI_ACTIVE_TYPE.Arena,              "016000076")},
            {endless_abyss_btn.transform,       MonoBehaviourSingleton<GameManager>.Instance.CheckUIActive(endless_abyss_btn,       OnClickFunction, UI_ACTIVE_TYPE.Endless_Abyss,      "016000076")},
            {charStage_btn.transform,           MonoBehaviourSingleton<GameManager>.Instance.CheckUIActive(charStage_btn,           OnClickFunction, UI_ACTIVE_TYPE.CharStage,          "016000076")}
        };

        int siblingIndex = 0;
        // OrderBy sorts ascending by the CheckUIActive value, and sibling indices 0 upward are
        // then assigned in that order; for example, if cave returns 0 and explore returns 5, cave
        // is placed before explore. OrderBy is stable, so ties keep the dictionary's enumeration
        // order.
        foreach (var key in dic.OrderBy(key => key.Value))
        {
            // Sibling indices count among the button's parent's children, so with a shared parent
            // the eight buttons take its first eight slots.
            key.Key.SetSiblingIndex(siblingIndex);
            siblingIndex++;
        }
    }

    #endregion

    private void SetButton()
    {
        // These are child paths under each button: the main label sits under a "main" child, and
        // the tip label is a direct child.
        string mainText = "main/Btn_Text";
        string tipText = "BtnTip_Text";

        /*======== 擊破挑戰 ========*/
        Utility.GetComponent<Text>(gold_challenge_btn, mainText).text = Localization.GetString("027000005");
        Utility.GetComponent<Text>(exp_challenge_btn, mainText).text = Localization.GetString("027000007");
        Utility.GetComponent<Text>(frag_challenge_btn, mainText).text = Localization.GetString("027000001");

        /*======== 其他 ========*/
        Utility.GetComponent<Text>(explore_btn, mainText).text = Localization.GetString("034000011");
        Utility.GetComponent<Text>(arena_btn, mainText).text = Localization.GetString("025000001");
        Utility.GetComponent<Text>(cave_btn, mainText).text = Localization.GetString("031000027");
        Utility.GetComponent<Text>(endless_abyss_btn, mainText).text = Localization.GetString("016000136");
        Utility.GetComponent<Text>(charStage_btn, mainText).text = Localization.GetString("027000048");

        /*======== 擊破挑戰 ========*/
        Utility.GetComponent<Text>(gold_challenge_btn, tipText).text = Localization.GetString("027000006");
        Utility.GetComponent<Text>(exp_challenge_btn, tipText).text = Localization.GetString("027000008");
        Utility.GetComponent<Text>(frag_challenge_btn, tipText).text = Localization.GetString("027000002");

        /*======== 其他 ========*/
        Utility.GetComponent<Text>(explore_btn, tipText).text = Localization.GetString("034000012");
        Utility.GetComponent<Text>(arena_btn, tipText).text = Localization.GetString("025000002");
        Utility.GetComponent<Text>(cave_btn, tipText).text = Localization.GetString("031000028");
        Utility.GetComponent<Text>(endless_abyss_btn, tipText).text = Localization.GetString("016000137");
        Utility.GetComponent<Text>(charStage_btn, tipText).text = Localization.GetString("027000049");
    }

    /// <summary>
    /// Compares the clicked object by reference against each button field; an object matching none
    /// of them only plays the sound.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

        if (btn == gold_challenge_btn)
        {
            // SetPanelInfo for the SPStage panel's Main and Bottom parts runs before ShowPanel, so
            // the stage type and party-select mode are in place when the panel opens. The three
            // challenge branches differ only in the StageType they pass.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.SPStage, PanelType.Main, StageType.Coin);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.SPStage, PanelType.Bottom, SelectType.SPParty);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.SPStage);
        }
        else if (btn == exp_challenge_btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.SPStage, PanelType.Main, StageType.Exp);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.SPStage, PanelType.Bottom, SelectType.SPParty);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.SPStage);
        }
        else if (btn == frag_challenge_btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.SPStage, PanelType.Main, StageType.Challenge);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.SPStage, PanelType.Bottom, SelectType.SPParty);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.SPStage);
        }
        else if (btn == explore_btn)
        {
            // Explore writes a Bottom setting for SPStage but then opens FieldExploration.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.SPStage, PanelType.Bottom, SelectType.Explore);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.FieldExploration);
        }
        else if (btn == arena_btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Arena);
        }
        else if (btn == cave_btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Cave);
        }
        else if (btn == endless_abyss_btn)
        {
            // SetLastTimeInDailyStage runs before the DailyStage panel is shown.
            MonoBehaviourSingleton<GameManager>.Instance.SetLastTimeInDailyStage();
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.DailyStage);
        }
        else if (btn == charStage_btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.CharStage);
        }
    }
}
