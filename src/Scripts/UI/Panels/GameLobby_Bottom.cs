/*
 * Drives the lobby's bottom button bar. Clicks on any of its nine buttons open panels, pop panels
 * or the Room scene, with some gated on player level against UI activation master data. The bar
 * also shows red dots for the member, guardian, bag, practice and house buttons, collapses and
 * expands the menu strip, and plays a reveal animation when a level-gated button is newly
 * unlocked. Awake wires clicks and labels once. In loads master data before any step that reads
 * master_UIActivate, then sets up buttons, the mail bird and the dots. Out resets the tables
 * collected in resetList. The last unlock level already shown is stored per player in PlayerPrefs,
 * so each unlock is animated only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;


/// <summary>
/// A GamePanel subclass. Its click handlers and dot checks read master_UIActivate and
/// master_GameSettingTable, so In must have run before the player can interact with it.
/// </summary>
public class GameLobby_Bottom : GamePanel
{
    Sequence test_sequence;
    /// <summary>
    /// Holds the tween built by the latest OpenMenu call and is replaced on every call.
    /// </summary>
    Sequence open_menu_sequence;
    public GameObject path_obj;
    public GameObject show_btn_light_obj;
    public Image show_btn_light_image;
    public Image mask_image;
    public GameObject menu_layout_obj;
    public Image menu_screen_image;
    /// <summary>
    /// Width of the menu layout, measured one frame after layout changes in ChangeButtonScreen and
    /// SetShowBtn. OpenMenu and ShowOpenBtn add 100 (and 160 for a new button) to it for the
    /// background width.
    /// </summary>
    private float content_size;
    /// <summary>
    /// Local position of the menu layout captured in ChangeButtonScreen; OpenMenu slides the layout
    /// back to this x when expanding and away from it when collapsing.
    /// </summary>
    Vector2 origin_vector;

    public GameObject menu_btn;
    public GameObject guild_btn;
    public GameObject house_btn;
    public GameObject houseRed_obj;
    public GameObject practice_btn;
    public GameObject practiceRed_obj;
    public GameObject box_btn;
    public GameObject member_btn;
    public GameObject memberRed_obj;
    public GameObject party_btn;
    public GameObject patronsaint_btn;
    public GameObject patronsaintRed_obj;
    public GameObject email_btn;

    public Animation email_bird_animation;

    private int char_id;
    /// <summary>
    /// Pool tag under which the temporary reveal clones are spawned and despawned.
    /// </summary>
    private readonly string M_SHOW_BTN_OBJ_TAG = "m_show_btn_obj_tag";
    /// <summary>
    /// Clones spawned for the reveal animation; SetShowBtn returns any previous ones to the pool
    /// before spawning a new one.
    /// </summary>
    private List<GameObject> m_show_btn_obj_list = new List<GameObject>();
    /// <summary>
    /// Starts true, so the strip is considered expanded at start; OnOut re-expands it if it was
    /// left collapsed.
    /// </summary>
    private bool is_now_open = true;
    /// <summary>
    /// Reset to false by SetOpenBtnInfo and set true only by a CheckLobbyButton pass that settles
    /// every gated button without starting a reveal.
    /// </summary>
    private bool is_bottom_btn_checked;
    /// <summary>
    /// Every master table fetched here except ui_activate_data is requested with this list, and Out
    /// hands it to ResetMasterData.
    /// </summary>
    List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

    /// <summary>
    /// Keyed by string ids such as "1", "2", "4", "10", "11", "19", "21" and "40"; act_lv is the
    /// player level that id requires.
    /// </summary>
    public Dictionary<string, MasterClass.UI_Activate_Data> master_UIActivate;
    public MasterClass.Game_Settings_Table_Data master_GameSettingTable;

    /// <summary>
    /// Delayed tween that turns the house dot on when the earliest house reward timer is due;
    /// created by CheckReceivalAllState and killed in OnOut while still playing.
    /// </summary>
    Sequence houseRedDotSequence;

    /// <summary>
    /// Maps each level-gated button to its unlock level; rebuilt by SetOpenBtnInfo and read by
    /// CheckLobbyButton and ShowOpenBtn.
    /// </summary>
    private Dictionary<GameObject, int> m_open_btn_dic = new Dictionary<GameObject, int>();

    /// <summary>
    /// Handlers and labels are set once when the component wakes, before any In call.
    /// </summary>
    void Awake()
    {
        RegisterBtnEvent();
        SetLocalization();
    }

    /// <summary>
    /// All nine buttons share OnClickFunction, which tells them apart by the GameObject it
    /// receives.
    /// </summary>
    private void RegisterBtnEvent()
    {
        EventListener.Get(menu_btn).onClick = OnClickFunction;
        EventListener.Get(box_btn).onClick = OnClickFunction;
        EventListener.Get(member_btn).onClick = OnClickFunction;
        EventListener.Get(party_btn).onClick = OnClickFunction;
        EventListener.Get(email_btn).onClick = OnClickFunction;
        EventListener.Get(guild_btn).onClick = OnClickFunction;
        EventListener.Get(patronsaint_btn).onClick = OnClickFunction;
        EventListener.Get(practice_btn).onClick = OnClickFunction;
        EventListener.Get(house_btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// Writes the child "Btn_Text" of each labelled button; menu_btn gets no label. SetShowBtn
    /// copies these texts onto its clone, so they must be set first.
    /// </summary>
    private void SetLocalization()
    {
        Utility.GetComponent<Text>(guild_btn, "Btn_Text").text = Localization.GetString("024000048");
        Utility.GetComponent<Text>(practice_btn, "Btn_Text").text = Localization.GetString("028000001");
        Utility.GetComponent<Text>(box_btn, "Btn_Text").text = Localization.GetString("016000059");
        Utility.GetComponent<Text>(member_btn, "Btn_Text").text = Localization.GetString("024000014");
        Utility.GetComponent<Text>(party_btn, "Btn_Text").text = Localization.GetString("025000006");
        Utility.GetComponent<Text>(patronsaint_btn, "Btn_Text").text = Localization.GetString("016000060");
        Utility.GetComponent<Text>(house_btn, "Btn_Text").text = Localization.GetString("805020313");
        Utility.GetComponent<Text>(email_btn, "Btn_Text").text = Localization.GetString("016000061");
    }

    /// <summary>
    /// ui_activate_data is requested without resetList, so Out's reset does not cover it; the
    /// settings table is included.
    /// </summary>
    private void SetMasterData()
    {
        master_UIActivate = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data, null);
        master_GameSettingTable = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);
    }

    /// <summary>
    /// SetMasterData must come first because SetOpenBtnInfo, SetHouseBtnRedPoint and later clicks
    /// index master_UIActivate by key.
    /// </summary>
    public override void In()
    {
        SetMasterData();

        SetOpenBtnInfo();
        CheckEmailBirdAnimation();
        CheckBagRedPoint();
        SetHouseBtnRedPoint();

        base.In();
    }

    /// <summary>
    /// Leaves the panel in a known state for the next entry: re-expands a collapsed strip, hides
    /// the practice dot and stops a pending house-dot timer.
    /// </summary>
    protected override void OnOut()
    {
        if (!is_now_open)
        {
            // is_now_open is false here, so this is OpenMenu(true).
            OpenMenu(!is_now_open);
        }

        practiceRed_obj.SetActive(false);

        if (houseRedDotSequence != null && houseRedDotSequence.IsPlaying())
        {
            houseRedDotSequence.Kill();
        }
    }

    /// <summary>
    /// Master tables requested with resetList are reset before the base class runs the exit with
    /// the given action.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action)
    {
        MasterDataManager.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    /// <summary>
    /// Guardian and member dots are recomputed here, and the member and bag dots again in OnFocus.
    /// </summary>
    protected override void OnIn()
    {
        patronsaintRed_obj.SetActive(checkGuardian());
        SetMemberBtnRedPoint(checkAllUnitRed());
    }

    public override void OnFocus()
    {
        SetMemberBtnRedPoint(checkAllUnitRed());
        CheckBagRedPoint();
    }

    /// <summary>
    /// Returns true once the player meets the level of UI id "2" and at least one guardian is
    /// either unlockable or, once unlocked, affordable to level up with the three improver items
    /// and gold. It stops at the first match; below the level it returns false without reading
    /// guardian data.
    /// </summary>
    private bool checkGuardian()
    {
        bool check = false;
        if (GameAPI.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["2"].act_lv)
        {
            var guardian_lv_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guardian_Lv_Data>>(ENUM.MasterData.guardian_lv_data, resetList);
            foreach (var key in GameAPI.Instance.GetPlayer_Guardian().guardian_data.Keys)
            {
                var next_level_data = new MasterClass.Guardian_Lv_Data();
                // The row for the next level is used unless it would pass guardian_level_max, in
                // which case the current level's row is used. For example, with a max of 50, level
                // 49 reads row "50" and level 50 also reads row "50".
                if (GameAPI.Instance.GetPlayer_Guardian().guardian_data[key].guardian_lv + 1 > master_GameSettingTable.guardian_level_max)
                {
                    next_level_data = guardian_lv_data[GameAPI.Instance.GetPlayer_Guardian().guardian_data[key].guardian_lv.ToString()];
                }
                else
                {
                    next_level_data = guardian_lv_data[(GameAPI.Instance.GetPlayer_Guardian().guardian_data[key].guardian_lv + 1).ToString()];
                }
                // Locked but flagged as unlockable counts as an available action.
                if (GameAPI.Instance.GetPlayer_Guardian().guardian_data[key].guardian_unlock == 0 && GameAPI.Instance.GetPlayer_Guardian().guardian_data[key].guardian_can_unlock == 1)
                {
                    check = true;
                    break;
                }
                else if (GameAPI.Instance.GetPlayer_Guardian().guardian_data[key].guardian_unlock == 1
                          && DataManager.Instance.GetPlayerItem("glv_improver_1") >= next_level_data.material_1
                          && DataManager.Instance.GetPlayerItem("glv_improver_2") >= next_level_data.material_2
                          && DataManager.Instance.GetPlayerItem("glv_improver_3") >= next_level_data.material_3
                          && GameAPI.Instance.GetPlayer_Me().user_data.gold >= next_level_data.cost_gold)
                {
                    check = true;
                    break;
                }
            }
        }
        return check;
    }

    /// <summary>
    /// The email button gets its own sound, the menu button the tab sound and every other button
    /// the common sound.
    /// </summary>
    private void PlayButtonSE(GameObject btn)
    {
        string targetSE = string.Empty;
        if (btn == email_btn)
        {
            targetSE = "sys_ui_bi";
        }
        else if (btn == menu_btn)
        {
            targetSE = CONST.SE_Tab;
        }
        else
        {
            targetSE = CONST.SE_Common;
        }

        if (targetSE != string.Empty)
        {
            AudioManager.Instance.PlayEffect(targetSE);
        }
    }


    /// <summary>
    /// Dispatches on the clicked button after playing its sound. Level-gated buttons that are still
    /// locked show a toast with the required act_lv in place of opening anything.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        PlayButtonSE(btn);

        if (btn == menu_btn)
        {
            OpenMenu(!is_now_open);
        }
        else if (btn == guild_btn)
        {
            if (GameAPI.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["1"].act_lv)
            {
                // An empty guild name opens the guild list pop panel; otherwise the player's guild
                // island panel opens.
                if (GameAPI.Instance.GetPlayer_Me().user_data.guild_name == string.Empty)
                {
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ALLGuildList);
                }
                else
                {
                    PanelManager.Instance.ShowPanel(ENUM.GamePanelType.GuildIsland, 0f);
                }
            }
            else
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000059", new object[] { master_UIActivate["1"].act_lv }), 1f);
            }
        }
        else if (btn == practice_btn)
        {
            if (GameAPI.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["4"].act_lv)
            {
                PanelManager.Instance.ShowPanel(ENUM.GamePanelType.PracticeMenu, 0f);
            }
            else
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000059", new object[] { master_UIActivate["4"].act_lv }), 1f);
            }
        }
        else if (btn == box_btn)
        {
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.NewBag, 0f);
        }
        else if (btn == member_btn)
        {
            // char_id is only assigned by a party-button click, so before one it is still the
            // default 0.
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main, new object[] { char_id.ToString() });
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitSelect, 0f);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Loading);
        }
        else if (btn == party_btn)
        {
            var master_char_fate = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Fate_Data>>(ENUM.MasterData.char_fate_data, resetList);
            var master_fate_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Fate_Data>>(ENUM.MasterData.fate_data, resetList);

            var party_data = GameAPI.Instance.GetPlayer_Party();
            // Takes the first member of the party whose key is use_party as a string; party_data
            // and use_party are both passed on to the Party panel.
            char_id = party_data.party_data[party_data.use_party.ToString()][0];

            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.Party, ENUM.PanelType.Main, new object[] { char_id, party_data.use_party });
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Party, 0f);
        }
        else if (btn == patronsaint_btn)
        {
            if (GameAPI.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["2"].act_lv)
            {
                PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Guardian, 0f);
            }
            else
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000059", new object[] { master_UIActivate["2"].act_lv }), 1f);
            }
        }
        else if (btn == house_btn)
        {
            // Leaves the lobby by loading the "Room" scene and does not open a panel.
            GameManager.Instance.LoadScenes("Room");
        }
        else if (btn == email_btn)
        {
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Mail, 0f);
        }
    }

    private void CheckLevelButtonStatus(string key, GameObject btn)
    {
        if (GameAPI.Instance.GetPlayer_Me().user_data.level >= master_UIActivate[key].act_lv)
        {
            btn.transform.SetColor(Color.white);
        }
        else
        {
            btn.transform.SetColor(Color.gray);
        }
    }

    /// <summary>
    /// Requests the mail list asynchronously. On success, the bird plays the fly clip if any mail
    /// has state 0, or the sleep clip otherwise. On failure the animation is left unchanged.
    /// </summary>
    private void CheckEmailBirdAnimation()
    {
        GameAPI.Instance.Mail_List((isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                foreach (string key in GameAPI.Instance.GetMail_List().mail_list_data.Keys)
                {
                    var one_mail = GameAPI.Instance.GetMail_List().mail_list_data[key];
                    if (one_mail.state == 0)
                    {
                        email_bird_animation.Play("GameLobbyBird_Fly");
                        return;
                    }
                }
                email_bird_animation.Play("GameLobbyBird_sleep");
            }
        });
    }

    /// <summary>
    /// Acts only when the player meets UI id "40", the dot is not already shown and no timer is
    /// running. It fetches the house data if none is cached, or otherwise re-runs the timer check
    /// on the cached data, in which case the returned value is not applied to the dot.
    /// </summary>
    private void SetHouseBtnRedPoint()
    {
        if (GameAPI.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["40"].act_lv && !houseRed_obj.activeSelf)
        {
            if (houseRedDotSequence == null || !houseRedDotSequence.IsPlaying())
            {
                if (GameAPI.Instance.GetHouse_Get_Me_House() == null)
                {
                    GameAPI.Instance.House_Get_Me_House(OnHouse_Get_Me_House);
                }
                else
                {
                    CheckReceivalAllState();
                }
            }
        }
    }

    /// <summary>
    /// When the LobbyPractice UI level is not reached, the dot is forced off regardless of the
    /// argument.
    /// </summary>
    public void SetPracticeBtnRedPoint(bool showRedPoint)
    {
        if (GameManager.Instance.UIAchieveActiveLv(ENUM.UI_ACTIVE_TYPE.LobbyPractice))
        {
            practiceRed_obj.SetActive(showRedPoint);
        }
        else
        {
            practiceRed_obj.SetActive(false);
        }
    }

    public void SetMemberBtnRedPoint(bool showRedPoint)
    {
        memberRed_obj.SetActive(showRedPoint);
    }


    /// <summary>
    /// True as soon as any owned unit has an available upgrade according to checkNormalRedPoint;
    /// false when the player has no units.
    /// </summary>
    private bool checkAllUnitRed()
    {
        var unitInfos = GameAPI.Instance.GetPlayer_Unit().unit_data;
        foreach (var unitId in unitInfos.Keys)
        {
            if (checkNormalRedPoint(unitId))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks items "exp_water_01" to "exp_water_06"; owning any of them is enough.
    /// </summary>
    private bool CheckPlayItemCount()
    {
        for (int i = 1; i <= 6; ++i)
        {
            if (DataManager.Instance.GetPlayerItem("exp_water_0" + i) > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Tests upgrade paths in order (level, quality, rarity, skill, equipment, intimacy,
    /// illustration) and returns true at the first one available. If the unit is below both the
    /// level cap and the player's level, the answer depends only on owning experience items and
    /// every later path is skipped.
    /// </summary>
    private bool checkNormalRedPoint(string unit_ID)
    {
        var unit_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].lv;
        var unit_quality_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].quality_lv;
        var unit_star_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].star_lv;

        // lv up
        if (unit_lv < master_GameSettingTable.char_level_max && unit_lv < GameAPI.Instance.GetPlayer_Me().user_data.level)
        {
            return CheckPlayItemCount();
        }

        var master_char_quality = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Quality_Data>>(ENUM.MasterData.char_quality_data, resetList);
        // The next quality row is clamped to the max. For example, quality 3 with a max of 10
        // reads row "4", and quality 10 reads row "10".
        var master_current_quality = master_char_quality[Mathf.Min(unit_quality_lv + 1, master_GameSettingTable.char_quality_max).ToString()];
        // The material keys are copied into a fixed array of three; a row with more than three
        // materials would overflow it, and one with fewer leaves null keys.
        var collect_quality_data = new string[3];
        var temp_int = 0;
        foreach (string key in master_current_quality.material.Keys)
        {
            collect_quality_data[temp_int] = key;
            temp_int++;
        }

        // quality up
        if (unit_quality_lv < master_GameSettingTable.char_quality_max)
        {
            if // 角色等級滿足突破所需等級
            (unit_lv >= master_current_quality.lv_limit
                && GameAPI.Instance.GetPlayer_Me().user_data.gold >= master_current_quality.gold_cost
                && DataManager.Instance.GetPlayerItem("breath") >= master_current_quality.breath_cost
                && DataManager.Instance.GetPlayerItem(collect_quality_data[0]) >= master_current_quality.material[collect_quality_data[0]]
                && DataManager.Instance.GetPlayerItem(collect_quality_data[1]) >= master_current_quality.material[collect_quality_data[1]]
                && DataManager.Instance.GetPlayerItem(collect_quality_data[2]) >= master_current_quality.material[collect_quality_data[2]])
            {
                return true;
            }
        }

        var master_char_rarity = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Rarity_Data>>(ENUM.MasterData.char_rarity_data, resetList);
        // The next rarity row is clamped the same way as quality: star level 2 reads row "3", and
        // a unit already at char_rarity_max reads the max row.
        var master_current_rarity = master_char_rarity[Mathf.Min(unit_star_lv + 1, master_GameSettingTable.char_rarity_max).ToString()];

        // rarity up
        if (unit_star_lv < master_GameSettingTable.char_rarity_max)
        {
            if // 角色突破次數滿足稀有度提升所需突破次數
                (unit_quality_lv >= master_current_rarity.quality_limit
                    && DataManager.Instance.GetPlayerItem("frag_" + unit_ID) >= master_current_rarity.frag_cost
                    && GameAPI.Instance.GetPlayer_Me().user_data.gold >= master_current_rarity.gold_cost
                    )
            {
                return true;
            }
        }
        var master_char_skill = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Skill_Data>>(ENUM.MasterData.char_skill_data, resetList);
        var master_skill = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Skill_Data>>(ENUM.MasterData.skill_data, resetList);

        // Skill up
        if (GameAPI.Instance.GetPlayer_Me().user_data.skill_point > 0)
        {
            var master_skill_level = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Skill_Level_Data>>(ENUM.MasterData.skill_level_data, resetList);
            for (int i = 0; i < DataManager.Instance.GetCharacterSkill(unit_ID).Length; i++)
            {
                var skill_level = 0;
                // The next skill-level row is clamped by char_level_max, and the gold cost column
                // is chosen by skill index 0 to 4. Any index above 4 keeps a cost of 0.
                var skill_levelup_data = master_skill_level[Mathf.Min(GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1, master_GameSettingTable.char_level_max).ToString()];
                switch (i)
                {
                    case 0:
                        skill_level = skill_levelup_data.gold_cost_sk0;
                        break;
                    case 1:
                        skill_level = skill_levelup_data.gold_cost_sk1;
                        break;
                    case 2:
                        skill_level = skill_levelup_data.gold_cost_sk2;
                        break;
                    case 3:
                        skill_level = skill_levelup_data.gold_cost_sk3;
                        break;
                    case 4:
                        skill_level = skill_levelup_data.gold_cost_sk4;
                        break;
                }

                // A skill counts as upgradable if it is unlocked (non-zero), below char_level_max,
                // below the unit's level and its next cost is affordable.
                if (GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] < master_GameSettingTable.char_level_max
                && GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] != 0
                && GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] < GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].lv
                && GameAPI.Instance.GetPlayer_Me().user_data.gold >= skill_level)
                {
                    return true;
                }
            }
        }

        // Equip up
        var equipInfo = GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].equip_info;
        var master_equip_quality = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Quality_Data>>(ENUM.MasterData.equip_quality_data, resetList);
        var master_equip_level = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Level_Data>>(ENUM.MasterData.equip_level_data, resetList);

        // equipInfo[i] is read as level, quality and rarity at indices 0, 1 and 2, for six slots
        // whose index is cast to ENUM.EquipType.
        for (int i = 0; i < 6; i++)
        {
            if (equipInfo[i][0] < master_GameSettingTable.equip_level_max)
            {
                // level up
                var breakthrough_need_lv = 10 + (equipInfo[i][1] - 1) * 5;
                if (equipInfo[i][0] < breakthrough_need_lv && equipInfo[i][0] < master_equip_quality[equipInfo[i][1].ToString()].max_lv)
                {
                    // Slots 0 to 3 level up with gold. Slot 4 needs UI id "10" and any "token_exp"
                    // item, and slot 5 needs UI id "11" and any "seal_exp" item.
                    if (i < 4)
                    {
                        if (GameAPI.Instance.GetPlayer_Me().user_data.gold >= master_equip_level[equipInfo[i][0].ToString()].gold_cost)
                        {
                            return true;
                        }
                    }
                    else if (i == 4 && GameAPI.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["10"].act_lv)
                    {
                        if (DataManager.Instance.GetPlayerItem("token_exp_01") > 0
                        || DataManager.Instance.GetPlayerItem("token_exp_02") > 0
                        || DataManager.Instance.GetPlayerItem("token_exp_03") > 0
                        || DataManager.Instance.GetPlayerItem("token_exp_04") > 0)
                        {
                            return true;
                        }
                    }
                    else if (i == 5 && GameAPI.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["11"].act_lv)
                    {
                        if (DataManager.Instance.GetPlayerItem("seal_exp_01") > 0
                        || DataManager.Instance.GetPlayerItem("seal_exp_02") > 0
                        || DataManager.Instance.GetPlayerItem("seal_exp_03") > 0
                        || DataManager.Instance.GetPlayerItem("seal_exp_04") > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            // quality up
            var master_equip_quality_data = master_equip_quality[Mathf.Min(equipInfo[i][1] + 1, master_GameSettingTable.equip_quality_max).ToString()];
            var collect_quality_items = new string[2];
            var temp_i = 0;

            foreach (string key in master_equip_quality_data.materials.Keys)
            {
                collect_quality_items[temp_i] = key;
                temp_i++;
            }

            // The comparison is strict, so with equip_quality_max 5 a slot at quality 3 is checked
            // and one at quality 4 is not.
            if (equipInfo[i][1] + 1 < master_GameSettingTable.equip_quality_max)
            {
                if // 角色等級滿足武器突破所需等級
                    (unit_lv >= master_equip_quality[(equipInfo[i][1] + 1).ToString()].max_lv
                        && DataManager.Instance.GetPlayerItem(collect_quality_items[0]) >= master_equip_quality_data.materials[collect_quality_items[0]]
                        && DataManager.Instance.GetPlayerItem(collect_quality_items[1]) >= master_equip_quality_data.materials[collect_quality_items[1]])
                {
                    // Slot 4 pays honor_gold from the row and slot 5 pays honor_silver, both
                    // compared with the player's honor_gold and both also needing gold_consumpt.
                    // Other slots need gold only.
                    if (i >= 4)
                    {
                        if (i == 4 && GameAPI.Instance.GetPlayer_Me().user_data.honor_gold >= master_equip_quality_data.honor_gold
                            && GameAPI.Instance.GetPlayer_Me().user_data.gold >= master_equip_quality_data.gold_consumpt)
                        {
                            return true;
                        }
                        else if (i == 5 && GameAPI.Instance.GetPlayer_Me().user_data.honor_gold >= master_equip_quality_data.honor_silver
                        && GameAPI.Instance.GetPlayer_Me().user_data.gold >= master_equip_quality_data.gold_consumpt)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (GameAPI.Instance.GetPlayer_Me().user_data.gold >= master_equip_quality_data.gold_consumpt)
                        {
                            return true;
                        }
                    }
                }
            }

            // rarity up
            var master_equip_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Data>>(ENUM.MasterData.equip_data, resetList);
            var master_equip_rarity = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Rarity_Data>>(ENUM.MasterData.equip_rarity_data, resetList);
            // The next rarity row is clamped to equip_rarity_max; the equipment record is looked
            // up by the name GetEquipName builds from unit, slot and current rarity.
            var master_equip_rarity_data = master_equip_rarity[Mathf.Min(equipInfo[i][2] + 1, master_GameSettingTable.equip_rarity_max).ToString()];
            var equip_data = master_equip_data[DataManager.Instance.GetEquipName(unit_ID, (ENUM.EquipType)i, equipInfo[i][2])];
            // Every rarity step needs enough "rarity_stone". Slot 0 also needs w_material_cost of
            // its rarity material, slots 4 and 5 need ts_material_cost, and slots 1 to 3 need
            // nothing more.
            if (equipInfo[i][2] < master_GameSettingTable.equip_rarity_max && DataManager.Instance.GetPlayerItem("rarity_stone") >= master_equip_rarity_data.stone_cost)
            {
                if (i == 0)
                {
                    if (DataManager.Instance.GetPlayerItem(equip_data.rarity_material) >= master_equip_rarity_data.w_material_cost)
                    {
                        return true;
                    }
                }
                else if (i == 4)
                {
                    if (DataManager.Instance.GetPlayerItem(equip_data.rarity_material) >= master_equip_rarity_data.ts_material_cost)
                    {
                        return true;
                    }
                }
                else if (i == 5)
                {
                    if (DataManager.Instance.GetPlayerItem(equip_data.rarity_material) >= master_equip_rarity_data.ts_material_cost)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

        }

        // Intimacy
        var master_char_intimacy = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Intimacy_Data>>(ENUM.MasterData.char_intimacy_data, resetList);
        var intimacy_data = master_char_intimacy[unit_ID];
        // Owning any of the first three intimacy materials counts only once the player meets UI id
        // "21".
        if (DataManager.Instance.GetPlayerItem(intimacy_data.material_list[0]) > 0
                || DataManager.Instance.GetPlayerItem(intimacy_data.material_list[1]) > 0
                || DataManager.Instance.GetPlayerItem(intimacy_data.material_list[2]) > 0
            )
        {
            if (master_UIActivate["21"].act_lv <= GameAPI.Instance.GetPlayer_Me().user_data.level)
            {
                return true;
            }
        }


        // Image
        var master_event = MasterDataManager.Instance.GetMaster_Data<MasterClass.Event_Data>(ENUM.MasterData.event_data, resetList);
        var collect_key = new List<string>();

        var collectionInfos = GameAPI.Instance.Get_System_Collect_Info();
        // If the claimed-reward list is null, the illustration check is skipped entirely.
        // Otherwise any unclaimed illustration whose unit_array is complete lights the dot.
        if (collectionInfos.collect_reward_receive != null)
        {
            foreach (string key in collectionInfos.collect_reward_receive)
            {
                collect_key.Add(key);
            }

            foreach (string key in master_event.illustration.Keys)
            {
                if (!collect_key.Contains(key))
                {
                    if (DataManager.Instance.CheckCollectionComplete(master_event.illustration[key].unit_array))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The dot is the "RedPoint" child of the bag button, shown whenever the player has an item
    /// that can be used.
    /// </summary>
    private void CheckBagRedPoint()
    {
        box_btn.transform.Find("RedPoint").gameObject.SetActive(GameManager.Instance.PlayerHaveItemCouldUse());
    }

    /// <summary>
    /// Callback for the house fetch; on failure the dot is left as it was.
    /// </summary>
    private void OnHouse_Get_Me_House(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            houseRed_obj.SetActive(CheckReceivalAllState());
        }
    }

    /// <summary>
    /// Returns true at once if any furniture or unit in any house has reward_times above 0, without
    /// scheduling anything. Otherwise it keeps the smallest positive reward_times_surplus_timestamp
    /// and schedules houseRedDotSequence to show the dot when that time arrives, then returns
    /// false. If no positive timestamp exists, int.MaxValue is used.
    /// </summary>
    private bool CheckReceivalAllState()
    {
        if (GameAPI.Instance.GetHouse_Get_Me_House() == null)
        {
            return false;
        }

        var UserHouseInfo = GameAPI.Instance.GetHouse_Get_Me_House().house_data;
        int recordTimestamp = int.MaxValue;
        foreach (string houseID in UserHouseInfo.Keys)
        {
            var furnitureInfo = UserHouseInfo[houseID].items;
            foreach (string furnitureID in furnitureInfo.Keys)
            {
                if (furnitureInfo[furnitureID].reward_times > 0)
                {
                    return true;
                }
                else
                {
                    int syncTimestamp = furnitureInfo[furnitureID].reward_times_surplus_timestamp;
                    if (syncTimestamp > 0 && syncTimestamp < recordTimestamp)
                    {
                        recordTimestamp = syncTimestamp;
                    }
                }
            }

            var unitInfo = UserHouseInfo[houseID].units;
            foreach (string unitID in unitInfo.Keys)
            {
                if (unitInfo[unitID].reward_times > 0)
                {
                    return true;
                }
                else
                {
                    int syncTimestamp = unitInfo[unitID].reward_times_surplus_timestamp;
                    if (syncTimestamp > 0 && syncTimestamp < recordTimestamp)
                    {
                        recordTimestamp = syncTimestamp;
                    }
                }
            }
        }

        DateTime currentTime = Utility.GetUtcDateTime();
        DateTime resetTime = Utility.ReturnUtcTimestamp(recordTimestamp);
        // The delay is the gap from now to the earliest timestamp: if that time lies 90 seconds
        // ahead, the interval is 90 seconds.
        TimeSpan syncTimeSpan = resetTime.Subtract(currentTime);
        float syncSecondsTime = (float)syncTimeSpan.TotalSeconds;

        // A new sequence replaces the field on every call that reaches this point.
        houseRedDotSequence = DOTween.Sequence();
        houseRedDotSequence.AppendInterval(syncSecondsTime).
        AppendCallback(() =>
        {
            houseRed_obj.SetActive(true);
        });

        return false;

    }

    /// <summary>
    /// Rebuilds the gated-button map from UI ids "2", "40", "1" and "19" and collapses those
    /// buttons to zero width. A coroutine re-measures the strip one frame later, and
    /// CheckLobbyButton then decides which buttons show, stay hidden or get revealed.
    /// </summary>
    private void SetOpenBtnInfo()
    {
        is_bottom_btn_checked = false;

        m_open_btn_dic.Clear();
        m_open_btn_dic.Add(patronsaint_btn, master_UIActivate["2"].act_lv);
        m_open_btn_dic.Add(house_btn, master_UIActivate["40"].act_lv);
        m_open_btn_dic.Add(guild_btn, master_UIActivate["1"].act_lv);
        m_open_btn_dic.Add(practice_btn, master_UIActivate["19"].act_lv);

        StartCoroutine(ChangeButtonScreen());

        foreach (var source in m_open_btn_dic.Keys)
        {
            source.SetActive(false);
            source.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 160f);
        }

        // The PlayerPrefs key combines the new-system key with the player uid. On first run it is
        // seeded with the current level, so buttons already unlocked by then appear without the
        // reveal animation.
        if (!PlayerPrefs.HasKey(CONST.Player_Perfs_Keys_Open_New_System + CONST.Player_Uid))
        {
            PlayerPrefs.SetInt(CONST.Player_Perfs_Keys_Open_New_System + CONST.Player_Uid, GameAPI.Instance.GetPlayer_Me().user_data.level);
        }

        CheckLobbyButton();

    }

    /// <summary>
    /// For each gated button: a reached level with a stored level below the unlock level starts the
    /// reveal and stops the loop; a reached level already seen is shown at once; otherwise the
    /// button stays hidden. For example, with stored level 10, player level 15 and one button at
    /// 12, the reveal runs and stores 12, and the next pass shows the button directly.
    /// </summary>
    private void CheckLobbyButton()
    {
        int m_finish_count = 0;
        foreach (var source in m_open_btn_dic.Keys)
        {
            if (GameAPI.Instance.GetPlayer_Me().user_data.level >= m_open_btn_dic[source])
            {
                if (PlayerPrefs.GetInt(CONST.Player_Perfs_Keys_Open_New_System + CONST.Player_Uid) < m_open_btn_dic[source])
                {
                    StartCoroutine(SetShowBtn(source));
                    break;
                }
                else
                {
                    RefreshBtn(source);
                    m_finish_count++;
                }
            }
            else
            {
                source.SetActive(false);
                m_finish_count++;
            }
        }
        // The finished flag is set only if no reveal was started in this pass; ShowOpenBtn calls
        // this again when its reveal ends.
        if (m_finish_count == m_open_btn_dic.Count) { is_bottom_btn_checked = true; };
    }

    /// <summary>
    /// Waits one frame so the layout width reflects newly shown or resized buttons. It then sizes
    /// the background to that width plus 100 and records the layout position used by OpenMenu.
    /// </summary>
    IEnumerator ChangeButtonScreen()
    {
        yield return null;
        content_size = menu_layout_obj.GetComponent<RectTransform>().sizeDelta.x;
        Vector2 fitter_size = new Vector2(content_size + 100f, menu_screen_image.rectTransform.sizeDelta.y);

        menu_screen_image.GetComponent<RectTransform>().sizeDelta = fitter_size;
        origin_vector = menu_layout_obj.transform.localPosition;
    }

    /// <summary>
    /// Expanded, the background is content_size + 100 wide and the layout sits at origin_vector.x.
    /// Collapsed, the background is 100 wide and the layout moves right by content_size + 100. For
    /// example, with content_size 480, the open width is 580 and collapsing shifts x by 580. The
    /// menu button is mirrored (x scale -1) while open.
    /// </summary>
    private void OpenMenu(bool should_open)
    {
        is_now_open = should_open;

        float end_width = should_open ? content_size + 100 : 100f;
        float end_positon = should_open ? origin_vector.x : origin_vector.x + content_size + 100;
        int end_scale = should_open ? -1 : 1;

        menu_btn.GetComponent<RectTransform>().localScale = new Vector3(end_scale, 1, 1);

        open_menu_sequence = DOTween.Sequence();

        open_menu_sequence.Append(menu_screen_image.rectTransform.DOSizeDelta(new Vector2(end_width, menu_screen_image.rectTransform.sizeDelta.y), 0.2f).SetEase(Ease.OutBack)).
                            Join(menu_layout_obj.transform.DOLocalMoveX(end_positon, 0.2f).SetEase(Ease.OutBack));
    }

    /// <summary>
    /// Shows the mask and spawns a pooled clone of the target under the light container, centred,
    /// with the target's sprite and label. The real button is flattened to zero height. Two frame
    /// waits let the clone settle and the layout width be re-measured before ShowOpenBtn starts.
    /// </summary>
    private IEnumerator SetShowBtn(GameObject target_obj)
    {
        mask_image.gameObject.SetActive(true);

        PoolManager.Instance.DespawnList(M_SHOW_BTN_OBJ_TAG, m_show_btn_obj_list);

        var obj = PoolManager.Instance.SpawnInList(M_SHOW_BTN_OBJ_TAG, target_obj, m_show_btn_obj_list);
        obj.transform.SetParent(show_btn_light_obj.transform);

        obj.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
        obj.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);

        Utility.GetComponent<Image>(obj, "Btn_Image").sprite = Utility.GetComponent<Image>(target_obj, "Btn_Image").sprite;
        Utility.GetComponent<Text>(obj, "Btn_Text").text = Utility.GetComponent<Text>(target_obj, "Btn_Text").text;
        target_obj.transform.localScale = new Vector3(1, 0, 1);

        yield return null;
        obj.transform.localPosition = new Vector3(0, 0, 0);
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        obj.SetActive(true);
        content_size = menu_layout_obj.GetComponent<RectTransform>().sizeDelta.x;

        yield return null;

        ShowOpenBtn(target_obj, obj);
    }

    /// <summary>
    /// Plays the reveal in order. The target grows to 160x160 while the background widens by one
    /// button; the mask darkens and the light spins in around the clone. The light then moves under
    /// path_obj as the clone shrinks, and spins to the path origin before vanishing. Finally the
    /// real button regains its height and the mask fades out.
    /// </summary>
    private void ShowOpenBtn(GameObject target_obj, GameObject obj)
    {
        var open_sequence = DOTween.Sequence();

        open_sequence = DOTween.Sequence();

        open_sequence.AppendCallback(() =>
            {
                target_obj.SetActive(true);
                open_sequence.Append(target_obj.GetComponent<RectTransform>().DOSizeDelta(new Vector2(160f, 160f), 0.8f).SetEase(Ease.OutBack)).
                              Join(menu_screen_image.rectTransform.DOSizeDelta(new Vector2(content_size + 100f + 160f, menu_screen_image.rectTransform.sizeDelta.y), 0.8f).SetEase(Ease.OutBack));
            }).
        AppendInterval(0.8f).
        Append(mask_image.DOFade(0.7f, 0.3f)).
        Append(show_btn_light_obj.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack)).
        Join(show_btn_light_image.DOFade(1, 0.3f)).
        Join(show_btn_light_image.transform.DORotate(new Vector3(0f, 0f, 720f), 2f, RotateMode.FastBeyond360).SetEase(Ease.Linear)).
        AppendInterval(0.1f).
        AppendCallback(() =>
            {
                show_btn_light_image.transform.SetParent(path_obj.transform);
            }).
        Append(obj.transform.DOScale(new Vector3(0f, 0f, 1f), 0.5f)).
        Join(show_btn_light_image.transform.DOScale(new Vector3(0.5f, 0.5f, 1f), 0.5f)).
        AppendInterval(0.1f).
        Append(show_btn_light_image.transform.DOLocalMove(new Vector3(0, 0, 0), 2f)).
        Join(show_btn_light_image.transform.DORotate(new Vector3(0f, 0f, 1080f), 2f, RotateMode.FastBeyond360)).
        Append(show_btn_light_image.transform.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.OutBack)).
        AppendInterval(0.2f).
        Append(target_obj.transform.DOScaleY(1, 0.3f).SetEase(Ease.OutBack)).
        Append(mask_image.DOFade(0f, 0.3f)).
        AppendCallback(() =>
        {
            // Once the animation ends the light and mask are restored and the unlock level is
            // stored so this button is not revealed again. The clone goes back to the pool, and
            // CheckLobbyButton runs again to reveal any further unlocked button.
            RefreshBtn(target_obj);
            show_btn_light_obj.transform.localScale = new Vector3(0, 0, 1f);

            show_btn_light_image.transform.SetParent(show_btn_light_obj.transform);
            show_btn_light_image.transform.localPosition = new Vector3(0, 0, 0);
            show_btn_light_image.transform.localScale = new Vector3(1f, 1f, 1f);
            mask_image.gameObject.SetActive(false);

            PlayerPrefs.SetInt(CONST.Player_Perfs_Keys_Open_New_System + CONST.Player_Uid, m_open_btn_dic[target_obj]);
            obj.name = m_open_btn_dic[target_obj].ToString();
            PoolManager.Instance.Despawn(M_SHOW_BTN_OBJ_TAG, obj, true);
            CheckLobbyButton();
        });
    }

    /// <summary>
    /// Restores a button to full size and visibility. Its name is trimmed to the text before the
    /// first '-', so "A-1" becomes "A". Each call starts another ChangeButtonScreen so the strip is
    /// re-measured a frame later.
    /// </summary>
    private void RefreshBtn(GameObject obj)
    {
        obj.SetActive(true);
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        obj.GetComponent<RectTransform>().sizeDelta = new Vector2(160f, 160f);
        obj.AddComponent<ButtonScale>();

        string[] obj_name = obj.name.Split('-');
        obj.name = obj_name[0];

        StartCoroutine(ChangeButtonScreen());
    }

    /// <summary>
    /// False from each SetOpenBtnInfo until a CheckLobbyButton pass settles all gated buttons with
    /// no reveal pending.
    /// </summary>
    public bool IsBottomBtnCheckFinish()
    {
        return is_bottom_btn_checked;
    }
}
