/*
 * Drives a menu panel whose four buttons open the practice, soul weapon, soul and myth monster
 * panels. On In it loads master data, asks the server for the spot list that drives the red-point
 * badges, sets the button labels and orders the buttons by activation state. base.In runs only
 * after the background texture has loaded. On leaving, the badges and background are cleared, and
 * the loaded master data is released in both Out and OnDisable.
 */
using DG.Tweening;
using ENUM;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System.Linq;

public class PracticeMenu_Main : GamePanel
{
    public GameObject practice_btn;
    public GameObject practice_red_point_obj;
    public GameObject soul_weapon_btn;
    public GameObject soul_btn;
    public GameObject soul_red_point_obj;
    public GameObject myth_monster_btn;
    public GameObject myth_monster_red_point_obj;
    public RawImage bg_RawImage;

    private Dictionary<string, MasterClass.UI_Activate_Data> ui_activate_data;
    /// <summary>
    /// Loading and releasing go through this same list, so ResetMasterData frees exactly what
    /// SetMasterData registered.
    /// </summary>
    List<MasterData> masterDataList = new List<MasterData>();

    void SetMasterData()
    {
        ui_activate_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(MasterData.ui_activate_data, masterDataList);
    }

    void OnSystem_Spot_List(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Unity's overloaded equality makes this true once the panel is destroyed, so a late
            // server reply touches no destroyed objects.
            if (this == null)
                return;

            // A badge shows only when the server flags that feature and the feature is unlocked
            // for the player.
            practice_red_point_obj.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.practice && GameManager.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.Practice));
            soul_red_point_obj.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.soul && GameManager.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.Soul));
            myth_monster_red_point_obj.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.beast && GameManager.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.Myth_Monster));
        }
    }

    protected override void OnOut()
    {
        // Hides the badges so a later In shows none until the new spot list arrives.
        DisableAllRedPoints();
        bg_RawImage.texture = null;
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Released before the base transition runs; OnDisable releases it again if the object is
        // disabled.
        MasterDataManager.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    void OnDisable()
    {
        MasterDataManager.Instance.ResetMasterData(masterDataList);
    }

    void DisableAllRedPoints()
    {
        practice_red_point_obj.SetActive(false);
        soul_red_point_obj.SetActive(false);
        myth_monster_red_point_obj.SetActive(false);
    }

    public override void In()
    {
        SetMasterData();
        // The reply is asynchronous, so the badges update after the rest of In has finished.
        GameAPI.Instance.System_Spot_List(OnSystem_Spot_List, true);
        TempSetBtnText();
        SetButtonStatus();

        // base.In is deferred to the load callback, so the panel only appears once its background
        // is set.
        AssetBundleManager.Instance.LoadBackground( "practice_bg", bg_RawImage, () =>
        {
            base.In();
        });
    }

    void SetButtonStatus()
    {
        Dictionary<Transform, int> btns = new Dictionary<Transform, int>();

        // CheckUIActive wires OnClick to the button and returns an int used here as the sort key.
        btns.Add(practice_btn.transform, GameManager.Instance.CheckUIActive(practice_btn, OnClick, UI_ACTIVE_TYPE.Practice, "016000076"));
        btns.Add(soul_btn.transform, GameManager.Instance.CheckUIActive(soul_btn, OnClick, UI_ACTIVE_TYPE.Soul, "016000076"));
        btns.Add(soul_weapon_btn.transform, GameManager.Instance.CheckUIActive(soul_weapon_btn, OnClick, UI_ACTIVE_TYPE.Soul_Weapon, "016000076"));
        btns.Add(myth_monster_btn.transform, GameManager.Instance.CheckUIActive(myth_monster_btn, OnClick, UI_ACTIVE_TYPE.Myth_Monster, "016000076"));

        int i = 0;
        // Sorting is ascending and stable, so with values practice 2, soul 0, soul weapon 1 and
        // myth monster 0, the order becomes soul, myth monster, soul weapon, practice.
        foreach (KeyValuePair<Transform, int> key in btns.OrderBy(key => key.Value))
        {
            key.Key.SetSiblingIndex(i);
            i++;
        }

        int level = GameAPI.Instance.GetPlayer_Me().user_data.level;
    }

    void TempSetBtnText()
    {
        // Each button needs children at "main/Btn_Text" and "BtnTip_Text" for these lookups.
        Utility.GetComponent<Text>(practice_btn, "main/Btn_Text").text = Localization.GetString("028000001");
        Utility.GetComponent<Text>(practice_btn, "BtnTip_Text").text = Localization.GetString("028000002");
        Utility.GetComponent<Text>(soul_weapon_btn, "main/Btn_Text").text = Localization.GetString("030000099");
        Utility.GetComponent<Text>(soul_weapon_btn, "BtnTip_Text").text = Localization.GetString("030000101");
        Utility.GetComponent<Text>(soul_btn, "main/Btn_Text").text = Localization.GetString("030000098");
        Utility.GetComponent<Text>(soul_btn, "BtnTip_Text").text = Localization.GetString("030000100");
        Utility.GetComponent<Text>(myth_monster_btn, "main/Btn_Text").text = Localization.GetString("038000079");
        Utility.GetComponent<Text>(myth_monster_btn, "BtnTip_Text").text = Localization.GetString("038000080");
    }

    void OnClick(GameObject btn)
    {
        // The click sound plays for any button, before the branch that matches it.
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        if (btn == practice_btn)
        {
            PanelManager.Instance.ShowPanel(GamePanelType.Practice, 0);
        }
        else if (btn == soul_weapon_btn)
        {
            // The first entry of party "1" is stored as the panel info before the panel is shown,
            // so the soul weapon panel opens on that character.
            PanelManager.Instance.SetPanelInfo(GamePanelType.SoulWeapon, PanelType.Main, GameAPI.Instance.GetPlayer_Party().party_data["1"][0]);
            PanelManager.Instance.ShowPanel(GamePanelType.SoulWeapon, 0);
        }
        else if (btn == soul_btn)
        {
            PanelManager.Instance.SetPanelInfo(GamePanelType.Soul, PanelType.Main, GameAPI.Instance.GetPlayer_Party().party_data["1"][0]);
            PanelManager.Instance.ShowPanel(GamePanelType.Soul, 0);
        }
        else if (btn == myth_monster_btn)
        {
            PanelManager.Instance.ShowPanel(GamePanelType.MythMonster, 0);
        }
    }
}
