/*
 * Shows one unit's affection level and lets the player feed gift items to raise it, plus tabs for
 * raising its exceed grade, spending exceed skill points, and browsing unlocked voice lines.
 * SetInfo must run before In, which loads the master tables, builds the list of units the arrow
 * buttons cycle through, collects grade names, fills the requested tab and only then calls base.In
 * once the character art has loaded. Gift feeding changes the shared unit data and item counts
 * locally first, then sends one batch request and overwrites level and exp with the server's
 * values on success. Pooled slot objects are tracked in five lists that are emptied on every tab
 * switch and on close, and the master tables are released again in Out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ElneRo;

/// <summary>
/// Gets its lifecycle from GamePanel through the SetInfo, In, OnOut and Out overrides; Update also
/// closes the popup by itself once none of its three possible host panels is open.
/// </summary>
public class Popup_Relationship : GamePanel
{
    public RawImage character_image;
    public GameObject character;
    public GameObject relation_tab;
    public GameObject sound_tab;
    public GameObject exceed_levelup_tab;
    public GameObject exceed_tab;
    public GameObject relationship_panel;
    public GameObject sound_panel;
    public GameObject exceed_level_up_panel;
    public GameObject exceed_panel;
    public GameObject relationship;
    public GameObject exceed_relationship;
    public GameObject noData_obj;
    public GameObject[] relationship_obj;
    public GameObject[] exceed_levelup_item_obj;
    public GameObject one_click_obj;
    public Image bar_image;
    public Image exceedGradeBar_image;
    public GameObject sound_obj;
    public GameObject group_obj;
    public GameObject bar_obj;
    public GameObject talking_obj;
    public GameObject exceedBarTexts_obj;
    public GameObject exceedGradeUp_btn;
    public GameObject close_btn;
    public GameObject power_show_obj;
    public Text add_value_title;
    public Text add_value_text;
    public Text exceed_add_value_title;
    public Text exceed_add_value_text;
    public Text level_text;
    public Text exceedGrade_text;
    public Text title_text;
    public Text name_text;
    public Text bar_now_exp_text;
    public Text bar_max_exp_text;
    public Text bar_now_grade_text;
    public Text bar_max_grade_text;
    public Text exceed_skill_tip_text;
    public Text unit_exceed_point_text;
    public GameObject feed_effect;
    public ParticleSystem level_up_particle;
    public GameObject right_char_btn;
    public GameObject left_char_btn;
    public GameObject reset_point_btn;
    public GameObject exceed_skill_info_btn;
    public CharacterTalk talk;
    /// <summary>
    /// Holds the last speech-bubble tween started by Show_Message. Callers kill it with complete
    /// set to true before a new message if the bubble is fully shown, so the old tween jumps to its
    /// end scale of zero instead of fighting the new one.
    /// </summary>
    Sequence talk_sequence;
    /// <summary>
    /// Start position restored on every load of the character art, in In and in ChangeUnit.
    /// </summary>
    Vector2 character_position = new Vector2(-620, -150);
    /// <summary>
    /// Looked up again on every access by the current unit_id, so after ChangeUnit every read and
    /// write goes to the new unit. Writes here change the player's shared unit data, not a copy
    /// held by this popup.
    /// </summary>
    private APIClass.Player_Unit.Unit_Data unit_data { get { return GameAPI.Instance.GetPlayer_Unit().unit_data[unit_id]; } }
    /// <summary>
    /// Each list records the pooled objects spawned under the matching key below; the same key and
    /// list must be passed to DespawnList so they return to the right pool.
    /// </summary>
    List<GameObject> m_Feed_Particle_List = new List<GameObject>();
    List<GameObject> m_Sound_Obj_List = new List<GameObject>();
    List<GameObject> m_ExceedGroup_Obj_List = new List<GameObject>();
    List<GameObject> m_ExceedLayer_Obj_List = new List<GameObject>();
    List<GameObject> m_ExceedSkill_Obj_List = new List<GameObject>();

    readonly string FEED_PARTICLE = "Feed_Effect";
    readonly string SOUND_OBJ = "Sound_Obj";
    readonly string EXCEEDGROUP_OBJ = "ExceedGroup_Obj";
    readonly string EXCEEDLAYER_OBJ = "ExceedLayer_Obj";
    readonly string EXCEEDSKILL_OBJ = "ExceedSkill_Obj";

    string unit_id;
    /// <summary>
    /// Level and leftover exp planned by OneClickGiveGifts, handed to the one-click confirmation
    /// popup.
    /// </summary>
    int tmp_oneclick_favorite_lv;
    float tmp_oneclick_favorite_exp;
    /// <summary>
    /// Exp per gift slot used only by the one-click planner, indexed like material_list; single and
    /// held feeding read item_data[item].exp instead.
    /// </summary>
    public int[] gift_exp;
    /// <summary>
    /// Filled by GetGradeName in grade order and indexed by grade minus one in the voice tab.
    /// </summary>
    string[] grade_name;
    /// <summary>
    /// Parallel arrays of stat names and values built by SetStateValueText and passed to the
    /// grade-up popups.
    /// </summary>
    string[] type_name;
    string[] type_name_value;
    /// <summary>
    /// Planned count of each gift slot for the one-click feed; OneClickCheckLv deducts exactly
    /// these counts.
    /// </summary>
    int[] give_gifts_num;
    /// <summary>
    /// Exp needed to leave the current affection level after the talent multiplier. Set by
    /// SetCharInfo, which must run before any feeding because every level-up check compares against
    /// it.
    /// </summary>
    int favorite_nextExp;
    int totalExceedSkillCount;
    /// <summary>
    /// Highest exceed grade; the upgrade bar fills as exceed_lv divided by this value.
    /// </summary>
    int exceed_max_grade_lv = 10;
    /// <summary>
    /// Set once any affection level is gained while open and cleared in In; on close it makes the
    /// popup recompute and store the unit's power.
    /// </summary>
    bool is_level_up;
    /// <summary>
    /// Set and cleared by press and release on a gift slot; Update grows press_time only while it
    /// is true, and 0.5 seconds separates a tap from a hold.
    /// </summary>
    bool isPressed;
    bool isCanGradeUpExceedLv;
    float press_time;
    /// <summary>
    /// 1 relationship, 2 exceed upgrade, 3 exceed skills, 4 voices, as used by SwitchTab and the
    /// tab buttons.
    /// </summary>
    public int tab_type = 1;
    int now_unit_index = 0;
    int now_exceed_point;

    /// <summary>
    /// Indexed by the exceed grade being reached: grades 1 to 5 grant one skill point and grades 6
    /// to 10 grant two. Index 0 holds 0 and there are 11 entries, so the index must stay within 0
    /// to 10.
    /// </summary>
    List<int> exceedPoint_list = new List<int>()
    {
        0,
        1,
        1,
        1,
        1,
        1,
        2,
        2,
        2,
        2,
        2,
    };
    /// <summary>
    /// Minimum affection level needed to reach the exceed grade at that index. For example, going
    /// from grade 2 to 3 needs favorite_lv 60, and every grade from 5 to 10 needs 100.
    /// </summary>
    List<int> exceedLevel_list = new List<int>()
    {
        0,
        20,
        40,
        60,
        80,
        100,
        100,
        100,
        100,
        100,
        100
    };

    /// <summary>
    /// Unit ids the arrow buttons cycle through, built by GetAllUnitList with now_unit_index
    /// pointing at the shown unit.
    /// </summary>
    List<string> SelectUnit_List = new List<string>();
    Dictionary<string, MasterClass.Char_Intimacy_Data> char_intimacy_data;
    Dictionary<string, MasterClass.Character_Data> character_data;
    Dictionary<string, MasterClass.Item_Data> item_data;
    Dictionary<string, MasterClass.Intimacy_Lv_Data> intimacy_lv_data;
    Dictionary<string, MasterClass.Char_Voice_Info_Data> char_voice_info_data;
    MasterClass.Game_Settings_Table_Data game_settings_table_data;
    /// <summary>
    /// Nested as unit id, then group, then layer, then skill, then an inner key mapped to an int,
    /// as walked by CreateExceedObjAndSetInfo and CheckSameSkill.
    /// </summary>
    Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, int>>>>> exceed_table_data;
    /// <summary>
    /// Each GetMaster_Data call below registers its table here, and Out hands the list back to
    /// ResetMasterData.
    /// </summary>
    List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    /// <summary>
    /// Indexed by intimacy grade minus one, so grades must run from 1 to 5.
    /// </summary>
    readonly List<string> RELATIONSHIP_BG = new List<string>()
    {
        "member_button_feeling1",
        "member_button_feeling2",
        "member_button_feeling3",
        "member_button_feeling4",
        "member_button_feeling5"
    };
    /// <summary>
    /// One label per exceed group, filled in the order the groups were added to
    /// skill_totalCountList.
    /// </summary>
    public List<Text> exceed_group_type_List = new List<Text>();
    /// <summary>
    /// Skill points spent per group, summed from the unit's exceed_info while the skill tree is
    /// built.
    /// </summary>
    Dictionary<string, int> skill_totalCountList = new Dictionary<string, int>();
    /// <summary>
    /// Maps each skill key to its group and layer; the first occurrence wins if a key repeats.
    /// Passed to the skill list popup.
    /// </summary>
    Dictionary<string, string[]> skill_groupList = new Dictionary<string, string[]>();
    /// <summary>
    /// Maps a character's talent value to a multiplier on per-level exp: talent 11 to 14 give 1 to
    /// 4. A level listing 500 exp needs 1500 at talent 13. Any other talent value has no entry, and
    /// the Dictionary indexer throws KeyNotFoundException.
    /// </summary>
    readonly Dictionary<int, int> TALENTOFMAGNIFICATION = new Dictionary<int, int>()
    {
        {11,1},
        {12,2},
        {13,3},
        {14,4},
    };

    /// <summary>
    /// Runs once per object, so listeners and fixed labels are set up a single time and not on
    /// every open.
    /// </summary>
    private void Awake()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    /// <summary>
    /// _data[0] is the unit id and _data[1] the starting tab; In reads both, so this must come
    /// first.
    /// </summary>
    public override void SetInfo(params System.Object[] _data)
    {
        unit_id = Utility.LoadString(_data[0]);
        tab_type = Utility.LoadInt(_data[1]);
    }

    /// <summary>
    /// CheckUnitExceedPoint returns the unspent points, so a result equal to exceed_point means
    /// none are spent and the reset button is greyed. The click handler uses the same comparison to
    /// decide whether the reset popup opens.
    /// </summary>
    public void UpdateResetButton()
    {
        if (CheckUnitExceedPoint() == unit_data.exceed_point)
        {
            Utility.SetColor(reset_point_btn.transform, Color.gray);
        }
        else
        {
            Utility.SetColor(reset_point_btn.transform, Color.white);
        }
    }

    public override void In()
    {
        // Master tables come first because GetGradeName, SwitchTab and the upgrade panel all index
        // into them.
        SetMasterDate();
        GetAllUnitList();
        GetGradeName();
        is_level_up = false;

        SwitchTab(tab_type);
        // Refreshed whatever the starting tab, so the upgrade panel's labels and material counts
        // are current before the popup is shown.
        RefreshExceedUpgradePanel();

        // The unit-switch arrows only appear when the popup was opened over the party unit
        // selection panel.
        right_char_btn.SetActive(GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.PartyUnitSelect);
        left_char_btn.SetActive(GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.PartyUnitSelect);

        character.transform.localPosition = character_position;
        character_image.transform.localPosition = new Vector2(0, 0);
        // base.In is held back until the character art is loaded, so the panel is never shown
        // without the portrait.
        AssetBundleManager.Instance.LoadCharacter(unit_id, character_image, () =>
        {
            GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, unit_id, character_image);
            base.In();
        });
    }

    protected override void OnOut()
    {
        // Called when the panel has gone out, returning every pooled object and clearing the
        // portrait texture.
        Reset();
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Cached tables are released before base.Out runs the closing action.
        MasterDataManager.Instance.ResetMasterData(resetList);
        CharacterStatManager.Instance.ResetMasterData();
        base.Out(action);
    }

    /// <summary>
    /// Leaves the relationship panel active and the voice panel hidden for the next open, then
    /// returns all five pools.
    /// </summary>
    private void Reset()
    {
        relationship_panel.SetActive(true);
        sound_panel.SetActive(false);
        character_image.texture = null;
        PoolManager.Instance.DespawnList(SOUND_OBJ, m_Sound_Obj_List);
        PoolManager.Instance.DespawnList(FEED_PARTICLE, m_Feed_Particle_List);
        PoolManager.Instance.DespawnList(EXCEEDSKILL_OBJ, m_ExceedSkill_Obj_List);
        PoolManager.Instance.DespawnList(EXCEEDLAYER_OBJ, m_ExceedLayer_Obj_List);
        PoolManager.Instance.DespawnList(EXCEEDGROUP_OBJ, m_ExceedGroup_Obj_List);
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(relation_tab, "Tab_Text").text = Localization.GetString("035000010");
        Utility.GetComponent<Text>(exceed_levelup_tab, "Tab_Text").text = Localization.GetString("805020223");
        Utility.GetComponent<Text>(exceed_tab, "Tab_Text").text = Localization.GetString("805020224");
        Utility.GetComponent<Text>(sound_tab, "Tab_Text").text = Localization.GetString("035000011");
        exceed_skill_tip_text.text = Localization.GetString("805020225");
        Utility.GetComponent<Text>(exceed_skill_info_btn, "Btn_Text").text = Localization.GetString("805020226");
        Utility.GetComponent<Text>(reset_point_btn, "Btn_Text").text = Localization.GetString("805020227");
        Utility.GetComponent<Text>(bar_obj, "Text").text = Localization.GetString("035000008");
        Utility.GetComponent<Text>(bar_obj, "Tips_Text").text = Localization.GetString("035000009");
        Utility.GetComponent<Text>(one_click_obj, "Text").text = Localization.GetString("036000155");
        add_value_title.text = Localization.GetString("035000007");
        exceed_add_value_title.text = Localization.GetString("035000007");
        Utility.GetComponent<Text>(exceedGradeUp_btn, "Btn_Text").text = Localization.GetString("805020223");
        Utility.GetComponent<Text>(noData_obj, "Text").text = Localization.GetString("016000077");
    }

    /// <summary>
    /// All buttons share one handler that tells them apart by reference. Gift slots use onPress so
    /// they are told about both press and release, which the hold-to-feed logic needs.
    /// </summary>
    private void RegisterBtnEvent()
    {
        EventListener.Get(close_btn).onClick = OnClickFunction;
        EventListener.Get(relation_tab).onClick = OnClickFunction;
        EventListener.Get(sound_tab).onClick = OnClickFunction;
        EventListener.Get(exceed_levelup_tab).onClick = OnClickFunction;
        EventListener.Get(exceed_tab).onClick = OnClickFunction;
        EventListener.Get(character).onClick = OnClickFunction;
        EventListener.Get(one_click_obj).onClick = OnClickFunction;
        EventListener.Get(right_char_btn).onClick = OnClickFunction;
        EventListener.Get(left_char_btn).onClick = OnClickFunction;
        EventListener.Get(reset_point_btn).onClick = OnClickFunction;
        EventListener.Get(exceed_skill_info_btn).onClick = OnClickFunction;
        EventListener.Get(exceedGradeUp_btn).onClick = OnClickFunction;

        for (int i = 0; i < relationship_obj.Length; i++)
        {
            EventListener.Get(relationship_obj[i]).onPress = OnPressedFunction;
        }
    }

    private void SetMasterDate()
    {
        char_intimacy_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Intimacy_Data>>(ENUM.MasterData.char_intimacy_data, resetList);
        character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, resetList);
        item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, resetList);
        intimacy_lv_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Intimacy_Lv_Data>>(ENUM.MasterData.intimacy_lv_data, resetList);
        char_voice_info_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Voice_Info_Data>>(ENUM.MasterData.char_voice_info_data, resetList);
        game_settings_table_data = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);
        exceed_table_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, int>>>>>>(ENUM.MasterData.exceed_table_data, resetList);
    }

    /// <summary>
    /// press_time counts seconds of an unbroken hold and drops to zero on the first frame after
    /// release.
    /// </summary>
    void Update()
    {
        if (isPressed)
        {
            press_time += Time.deltaTime;
        }
        else
        {
            press_time = 0;
        }

        // Closes this popup once none of the party unit select, room or unit info panels remains.
        if (!PanelManager.Instance.HasPanel(ENUM.GamePanelType.PartyUnitSelect) &&
           !PanelManager.Instance.HasPanel(ENUM.GamePanelType.Room) &&
           !PanelManager.Instance.HasPanel(ENUM.GamePanelType.PartyUnitInfo))
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.Relationship);
        }
    }

    /// <summary>
    /// index selects the exceed material whose item-source popup is shown.
    /// </summary>
    private void CheckShowGetWay(int index)
    {
        string itemID = char_intimacy_data[unit_id].exceed_list[index];
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, itemID);
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
    }

    /// <summary>
    /// Only the first three material slots are matched; any other object does nothing.
    /// </summary>
    private void OnClickGetWay(GameObject obj)
    {
        if (obj == exceed_levelup_item_obj[0])
        {
            CheckShowGetWay(0);
        }
        else if (obj == exceed_levelup_item_obj[1])
        {
            CheckShowGetWay(1);
        }
        else if (obj == exceed_levelup_item_obj[2])
        {
            CheckShowGetWay(2);
        }
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == close_btn)
        {
            // Resets to the relationship tab and rebuilds it before closing, after returning the
            // voice slots.
            tab_type = 1;
            PoolManager.Instance.DespawnList(SOUND_OBJ, m_Sound_Obj_List);

            AudioManager.Instance.PlayEffect(CONST.SE_Close);

            // If any affection level was gained, tells the unit info panel its stats changed and
            // stores the newly computed power on the unit.
            if (is_level_up)
            {
                if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.PartyUnitInfo)
                    PanelManager.Instance.GetPanelScript<PartyUnitInfo_Main>(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main).SetChangeStat(true);
                CharacterStatManager.Instance.ShouldCheckPower(unit_id);
                unit_data.power = CharacterStatManager.Instance.GetPower(unit_id);
                CharacterStatManager.Instance.ResetMasterData();
            }
            SwitchTab(tab_type);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.Relationship);
        }
        else if (clickedObj == relation_tab)
        {
            tab_type = 1;
            AudioManager.Instance.PlayEffect(CONST.SE_Tab);
            SwitchTab(tab_type);
        }
        else if (clickedObj == exceed_levelup_tab)
        {
            tab_type = 2;
            AudioManager.Instance.PlayEffect(CONST.SE_Tab);
            SwitchTab(tab_type);
        }
        else if (clickedObj == exceed_tab)
        {
            tab_type = 3;
            AudioManager.Instance.PlayEffect(CONST.SE_Tab);
            SwitchTab(tab_type);
        }
        else if (clickedObj == sound_tab)
        {
            tab_type = 4;
            AudioManager.Instance.PlayEffect(CONST.SE_Tab);
            SwitchTab(tab_type);
        }
        else if (clickedObj == character)
        {
            // Completes a fully shown speech bubble so it hides before the character's own talk
            // begins.
            if (talking_obj.transform.localScale.x == 1)
                talk_sequence.Kill(true);
            talk.SetTalkInfo(unit_id);
        }
        else if (clickedObj == one_click_obj)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            // Counts how many gift kinds the player owns at least one of, not how many items.
            int item_count = 0;
            for (int i = 0; i < char_intimacy_data[unit_id].material_list.Length; i++)
            {
                if (DataManager.Instance.GetPlayerItem(char_intimacy_data[unit_id].material_list[i]) > 0)
                {
                    item_count++;
                }
            }
            // Below max level with some gifts owned, plans the feed and opens the confirmation
            // popup with unit, current level, planned level, leftover exp and per-slot counts.
            // With no gifts the empty toast shows even at max level, since that branch is tested
            // first.
            if (unit_data.favorite_lv < game_settings_table_data.role_level_max && item_count > 0)
            {
                OneClickGiveGifts();
                object[] param = new object[]
                {
                    unit_id, unit_data.favorite_lv, tmp_oneclick_favorite_lv, tmp_oneclick_favorite_exp, give_gifts_num
                };

                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.RelationOneClick, param);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.RelationOneClick);
            }
            else if (item_count == 0)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("016000048"), 1f);
            }
            else if (unit_data.favorite_lv >= game_settings_table_data.role_level_max)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("035000033"), 1f);
            }
        }
        else if (clickedObj == right_char_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            // Wraps from the last unit to the first; the left arrow below wraps from the first to
            // the last.
            if (now_unit_index == SelectUnit_List.Count - 1)
                now_unit_index = 0;
            else
                now_unit_index++;

            ChangeUnit(SelectUnit_List[now_unit_index]);
        }
        else if (clickedObj == left_char_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            if (now_unit_index == 0)
                now_unit_index = SelectUnit_List.Count - 1;
            else
                now_unit_index--;

            ChangeUnit(SelectUnit_List[now_unit_index]);
        }
        else if (clickedObj == reset_point_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            // The reset popup only opens once some points are spent, matching the greyed state
            // from UpdateResetButton.
            if (CheckUnitExceedPoint() != unit_data.exceed_point)
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ExceedSkill_Reset, unit_id);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ExceedSkill_Reset);
            }
        }
        else if (clickedObj == exceed_skill_info_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ExceedSkill_List, unit_id, skill_groupList, totalExceedSkillCount);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ExceedSkill_List);
        }
        else if (clickedObj == exceedGradeUp_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            // Refuses at max grade, then needs favorite_lv at least exceedLevel_list for the next
            // grade. For example, at exceed_lv 5 the next grade 6 needs 100.
            if (unit_data.exceed_lv == exceed_max_grade_lv)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("805020248"), 1f);
                return;
            }
            int level = (unit_data.exceed_lv + 1);
            if (unit_data.favorite_lv < exceedLevel_list[level])
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("805020249"), 1f);
                return;
            }
            // Passes the unit, its three exceed materials and the points the next grade grants to
            // the grade-up popup.
            isCanGradeUpExceedLv = true;
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ExceedGradeUp, unit_id, char_intimacy_data[unit_id].exceed_list, GetNewPoint());
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ExceedGradeUp);
        }
    }

    public void SetUIActive(bool isShow)
    {
        exceedBarTexts_obj.SetActive(isShow);
    }

    /// <summary>
    /// Reads the unit through DataManager rather than the unit_data property. Only valid below max
    /// grade: exceed_lv 5 reads index 6 and returns 2, while exceed_lv 10 would read past the 11
    /// entries.
    /// </summary>
    int GetNewPoint()
    {
        var unit_data = DataManager.Instance.GetUnitData(unit_id);

        int grade_lv = exceedPoint_list[unit_data.exceed_lv + 1];
        return grade_lv;
    }

    /// <summary>
    /// Plays the voice, sets the bubble text, then scales the bubble in over 0.3 seconds, holds 5
    /// seconds and scales it out over 0.3 seconds. Callers test scale x equal to 1 to know the
    /// bubble is fully shown.
    /// </summary>
    void Show_Message(string voice_field, string word_field)
    {
        AudioManager.Instance.PlayVoice(voice_field);
        Utility.GetComponent<Text>(talking_obj, "Talking_Image/Talk_Text").text = Localization.GetString(word_field);
        talk_sequence = DOTween.Sequence().
            Append(talking_obj.transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.InOutQuart)).
            AppendInterval(5f).
            Append(talking_obj.transform.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InOutQuart));
    }

    /// <summary>
    /// Each tab gets the on sprite and colour only when it matches type. Pooled objects are
    /// returned first so every tab rebuilds from empty, and a type outside 1 to 4 leaves all panels
    /// hidden with an empty title.
    /// </summary>
    void SwitchTab(int type)
    {
        tab_type = type;

        string bg1_name = type == 1 ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME;
        string color_1 = type == 1 ? CONST.TAB_ON_TEXT_COLOR : CONST.TAB_OFF_TEXT_COLOR;
        string bg2_name = type == 2 ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME;
        string color_2 = type == 2 ? CONST.TAB_ON_TEXT_COLOR : CONST.TAB_OFF_TEXT_COLOR;
        string bg3_name = type == 3 ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME;
        string color_3 = type == 3 ? CONST.TAB_ON_TEXT_COLOR : CONST.TAB_OFF_TEXT_COLOR;
        string bg4_name = type == 4 ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME;
        string color_4 = type == 4 ? CONST.TAB_ON_TEXT_COLOR : CONST.TAB_OFF_TEXT_COLOR;

        PoolManager.Instance.DespawnList(SOUND_OBJ, m_Sound_Obj_List);
        PoolManager.Instance.DespawnList(FEED_PARTICLE, m_Feed_Particle_List);
        PoolManager.Instance.DespawnList(EXCEEDSKILL_OBJ, m_ExceedSkill_Obj_List);
        PoolManager.Instance.DespawnList(EXCEEDLAYER_OBJ, m_ExceedLayer_Obj_List);
        PoolManager.Instance.DespawnList(EXCEEDGROUP_OBJ, m_ExceedGroup_Obj_List);
        relationship_panel.SetActive(type == 1);
        exceed_level_up_panel.SetActive(type == 2);
        exceed_panel.SetActive(type == 3);
        sound_panel.SetActive(type == 4);
        string title = string.Empty;
        if (type == 1)
        {
            title = Localization.GetString("035000006");
            // SetCharInfo must come before SetRelationshipPanel, which shows favorite_nextExp.
            SetCharInfo();
            SetGiftBtnInfo();
            SetStateValueText();
            SetRelationshipPanel();

        }
        else if (type == 2)
        {
            RefreshExceedUpgradePanel();
            title = Localization.GetString("805020233");
        }
        else if (type == 3)
        {
            // Builds the skill tree before SetNowExceedPoint and UpdateResetButton refresh the
            // point display and reset button.
            CreateExceedObjAndSetInfo();
            title = Localization.GetString("805020228");
            SetNowExceedPoint();
            UpdateResetButton();
        }
        else if (type == 4)
        {
            CreatSoundObjButtonAndSetInfo();
            title = Localization.GetString("035000031");
        }
        title_text.text = title;
        Utility.GetComponent<Image>(relation_tab, "Tab_Image").sprite
  = SpriteManager.Instance.LoadSprite(bg1_name);
        Utility.GetComponent<Text>(relation_tab,"Tab_Text").color = Utility.HexToColor(color_1);

        Utility.GetComponent<Image>(exceed_levelup_tab, "Tab_Image").sprite
          = SpriteManager.Instance.LoadSprite(bg2_name);
        Utility.GetComponent<Text>(exceed_levelup_tab, "Tab_Text").color = Utility.HexToColor(color_2);

        Utility.GetComponent<Image>(exceed_tab, "Tab_Image").sprite
          = SpriteManager.Instance.LoadSprite(bg3_name);
        Utility.GetComponent<Text>(exceed_tab, "Tab_Text").color = Utility.HexToColor(color_3);

        Utility.GetComponent<Image>(sound_tab, "Tab_Image").sprite
          = SpriteManager.Instance.LoadSprite(bg4_name);
        Utility.GetComponent<Text>(sound_tab, "Tab_Text").color = Utility.HexToColor(color_4);
    }

    /// <summary>
    /// Walks levels 1 to max minus 2, comparing each with the next, and records the name of the
    /// last level of every grade, then appends the max level's name. With grade changes after
    /// levels 20 and 40, levels 20 and 40 supply the first two names, giving one name per grade in
    /// order.
    /// </summary>
    void GetGradeName()
    {
        List<string> grade_name_list = new List<string>();
        for (int i = 1; i < game_settings_table_data.role_level_max - 1; i++)
        {
            if (intimacy_lv_data[i.ToString()].grade != intimacy_lv_data[(i + 1).ToString()].grade)
            {
                grade_name_list.Add(intimacy_lv_data[i.ToString()].grade_name);
            }
        }
        grade_name_list.Add(intimacy_lv_data[game_settings_table_data.role_level_max.ToString()].grade_name);
        grade_name = grade_name_list.ToArray();
    }

    /// <summary>
    /// Reads power before and after a recompute and only shows the popup when it rose, passing the
    /// old value and the gain.
    /// </summary>
    public void ShowPowerUp()
    {
        int ori = CharacterStatManager.Instance.GetPower(unit_id);

        CharacterStatManager.Instance.ShouldCheckPower(unit_id);

        int power = CharacterStatManager.Instance.GetPower(unit_id);

        if (power > ori)
        {
            power_show_obj.GetComponent<PowerUpShow>().ShowPower(ori, power - ori);
        }
    }

    /// <summary>
    /// Active party members come first in slot order, skipping empty slots marked 0 and repeats,
    /// then every other owned unit in dictionary order; the index of the current unit is recorded
    /// for the arrows.
    /// </summary>
    void GetAllUnitList()
    {
        SelectUnit_List.Clear();
        var party_data = GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()];
        for (int i = 0; i < party_data.Length; i++)
        {
            if (party_data[i] != 0 && !SelectUnit_List.Contains(party_data[i].ToString()))
            {
                SelectUnit_List.Add(party_data[i].ToString());
            }
        }
        foreach (var data in GameAPI.Instance.GetPlayer_Unit().unit_data)
        {
            if (!SelectUnit_List.Contains(data.Key))
            {
                SelectUnit_List.Add(data.Key);
            }
        }
        now_unit_index = SelectUnit_List.IndexOf(unit_id);
    }

    /// <summary>
    /// Swaps the unit and rebuilds the current tab for it; unlike In it does not reload master data
    /// or call base.In.
    /// </summary>
    void ChangeUnit(string _unit_id)
    {
        unit_id = _unit_id;
        name_text.text = Localization.GetString(character_data[unit_id].name);
        SwitchTab(tab_type);

        character.transform.localPosition = character_position;
        character_image.transform.localPosition = new Vector2(0, 0);
        AssetBundleManager.Instance.LoadCharacter(unit_id, character_image, () =>
        {
            GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, unit_id, character_image);
        });
    }

    void SetCharInfo()
    {
        name_text.text = Localization.GetString(character_data[unit_id].name);
        int talent_mag = TALENTOFMAGNIFICATION[character_data[unit_id].talent];
        // At max level the current level's exp is used, since there is no next level. Example:
        // favorite_lv 9, level 10 needs 200, talent 12 gives 400; with 100 exp the bar fills to
        // 0.25.
        int tmp_intimacy_lv = unit_data.favorite_lv >= game_settings_table_data.role_level_max
            ? intimacy_lv_data[(unit_data.favorite_lv).ToString()].exp
            : intimacy_lv_data[(unit_data.favorite_lv + 1).ToString()].exp;
        favorite_nextExp = tmp_intimacy_lv * talent_mag;
        bar_image.fillAmount = Utility.LoadFloat(unit_data.favorite_exp) / Utility.LoadFloat(favorite_nextExp);
    }

    /// <summary>
    /// Both the relationship and exceed panels show the same grade name and grade background.
    /// </summary>
    void SetRelationshipPanel()
    {
        level_text.text = unit_data.favorite_lv.ToString();
        bar_now_exp_text.text = unit_data.favorite_exp.ToString();
        bar_max_exp_text.text = favorite_nextExp.ToString();
        Utility.GetComponent<Text>(exceed_relationship, "Relationship_Text").text
            = Localization.GetString(intimacy_lv_data[unit_data.favorite_lv.ToString()].grade_name);
        Utility.GetComponent<Image>(exceed_relationship, "Relationship_Image").sprite
            = SpriteManager.Instance.LoadSprite(RELATIONSHIP_BG[intimacy_lv_data[unit_data.favorite_lv.ToString()].grade - 1]);
        Utility.GetComponent<Text>(relationship, "Relationship_Text").text
            = Localization.GetString(intimacy_lv_data[unit_data.favorite_lv.ToString()].grade_name);
        Utility.GetComponent<Image>(relationship, "Relationship_Image").sprite
            = SpriteManager.Instance.LoadSprite(RELATIONSHIP_BG[intimacy_lv_data[unit_data.favorite_lv.ToString()].grade - 1]);
    }

    /// <summary>
    /// Renames each slot to its item id; the press handler reads the item id back from
    /// gift_obj.name, so this must run before feeding.
    /// </summary>
    void SetGiftBtnInfo()
    {
        for (int i = 0; i < relationship_obj.Length; i++)
        {
            string itemID = char_intimacy_data[unit_id].material_list[i];
            relationship_obj[i].GetComponent<Item_OneSlot>().SetInfo(itemID, DataManager.Instance.GetPlayerItem(itemID), ENUM.ItemOneSlotType.Item);
            relationship_obj[i].name = itemID;
        }
    }

    /// <summary>
    /// Called on press and again on release. Guards act only on press; release under 0.5 seconds
    /// feeds one gift, while a press starts the coroutine that feeds while held. press_time is read
    /// here before the next Update zeroes it.
    /// </summary>
    void OnPressedFunction(GameObject gift_obj, bool is_pressed)
    {
        isPressed = is_pressed;
        int index = Array.IndexOf(relationship_obj, gift_obj);

        int tmp_favorite_level = unit_data.favorite_lv;
        int tmp_grade_level = intimacy_lv_data[unit_data.favorite_lv.ToString()].grade;
        // Per-slot gift counts for the batch request; three entries match the three gift slots.
        int[] treat_data = new int[3];

        if (unit_data.favorite_lv >= game_settings_table_data.role_level_max)
        {
            if (is_pressed)
                PanelManager.Instance.ShowToastMessage(Localization.GetString("035000033"), 1f);

            return;
        }
        else if (DataManager.Instance.GetPlayerItem(gift_obj.name) <= 0)
        {
            if (is_pressed)
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, gift_obj.name);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
            }

            return;
        }

        // Voice and line fields are numbered from 1, so slot 0 uses the fields ending in 1.
        string gift_voice_field = "gift_voice_" + (index + 1).ToString();
        string gift_word_field = "gift_word_" + (index + 1).ToString();
        string voice_field_name = Utility.GetValue<string>(char_intimacy_data[unit_id], gift_voice_field);
        string word_field_text = Utility.GetValue<string>(char_intimacy_data[unit_id], gift_word_field);

        if (talking_obj.transform.localScale.x == 1)
            talk_sequence.Kill(true);

        if (talk.transform.localScale.x == 1)
            talk.StopTalk();

        // The gift line plays on both press and release, so a tap shows it twice in a row.
        Show_Message(voice_field_name, word_field_text);

        if (!isPressed)
        {
            if (press_time < 0.5f)
            {
                treat_data[index]++;

                DataManager.Instance.DeductPlayerItem(gift_obj.name, treat_data[index]);
                gift_obj.GetComponent<Item_OneSlot>().SetInfo(gift_obj.name, DataManager.Instance.GetPlayerItem(gift_obj.name), ENUM.ItemOneSlotType.Item);

                // Below the requirement the exp is added; otherwise the surplus carries into the
                // next level. Example: 350 exp plus 100 against 400 gives level plus one with 50
                // exp. Only one level is gained per gift.
                if (unit_data.favorite_exp + item_data[gift_obj.name].exp < favorite_nextExp)
                {
                    unit_data.favorite_exp = unit_data.favorite_exp + item_data[gift_obj.name].exp;
                }
                else
                {
                    unit_data.favorite_exp = unit_data.favorite_lv != game_settings_table_data.role_level_max ?
                        unit_data.favorite_exp + item_data[gift_obj.name].exp - favorite_nextExp : 0;
                    unit_data.favorite_lv += 1;
                    is_level_up = true;
                    // Crossing into a new grade opens the grade-up popup instead of the level-up
                    // animation.
                    if (tmp_grade_level != intimacy_lv_data[unit_data.favorite_lv.ToString()].grade)
                    {
                        ShowGradeUp();
                    }
                    else
                    {
                        ShowLevelUp();
                    }
                }

                SetCharInfo();
                SetRelationshipPanel();
                feed_effect.GetComponent<ParticleSystem>().Play();

                // The local change is shown first; on success level and exp are overwritten by the
                // server's values, and on failure the local deduction and exp stay.
                GameAPI.Instance.Player_Unit_Intimacy_Batch_Up(Utility.LoadInt(unit_id), treat_data, (bool isSuccess, int errorCode, System.Object userData) =>
                {
                    if (isSuccess)
                    {
                        unit_data.favorite_exp = GameAPI.Instance.GetPlayer_Unit_Intimacy_Batch_Up().favorite_exp;
                        unit_data.favorite_lv = GameAPI.Instance.GetPlayer_Unit_Intimacy_Batch_Up().favorite_lv;
                        SetCharInfo();
                        SetRelationshipPanel();
                    }
                });
            }
        }
        else
        {
            StartCoroutine(PressGiveGift(gift_obj, treat_data, tmp_favorite_level));
        }
    }

    /// <summary>
    /// Waits 0.5 seconds and only continues if the hold is still going. It feeds one gift per step,
    /// up to the count owned when the hold began, pausing 0.1 seconds for the first 16 steps and
    /// 0.02 seconds after. The local is_level_up hides the field, which is set through this.
    /// </summary>
    IEnumerator PressGiveGift(GameObject gift_obj, int[] use_item, int tmp_favorite_level)
    {
        bool is_level_up = false;
        bool is_grade_up = false;
        int index = Array.IndexOf(relationship_obj, gift_obj);
        yield return new WaitForSeconds(0.5f);
        if (press_time >= 0.5f)
        {
            int gift_number = DataManager.Instance.GetPlayerItem(gift_obj.name);
            for (int i = 0; i < gift_number; i++)
            {
                if (i <= 15)
                    yield return new WaitForSeconds(0.1f);
                else
                    yield return new WaitForSeconds(0.02f);

                // Stops on release, at max level, or when the previous step crossed a grade; that
                // step shows the grade-up popup and feeds nothing.
                if (!isPressed || unit_data.favorite_lv >= game_settings_table_data.role_level_max || is_grade_up)
                {
                    if (is_grade_up)
                    {
                        power_show_obj.SetActive(false);
                        ShowGradeUp();
                    }
                    break;
                }
                use_item[index]++;

                DataManager.Instance.DeductPlayerItem(gift_obj.name, 1);
                gift_obj.GetComponent<Item_OneSlot>().SetInfo(gift_obj.name, DataManager.Instance.GetPlayerItem(gift_obj.name), ENUM.ItemOneSlotType.Item);
                // Each held feed spawns its own pooled particle so several can play together.
                GameObject feed_effect_obj = PoolManager.Instance.SpawnInList(FEED_PARTICLE, feed_effect, m_Feed_Particle_List);
                feed_effect_obj.SetActive(true);
                feed_effect_obj.GetComponent<ParticleSystem>().Play();

                if (unit_data.favorite_exp + item_data[gift_obj.name].exp < favorite_nextExp)
                {
                    unit_data.favorite_exp = unit_data.favorite_exp + item_data[gift_obj.name].exp;
                }
                else
                {
                    unit_data.favorite_exp = unit_data.favorite_lv != game_settings_table_data.role_level_max ?
                        unit_data.favorite_exp + item_data[gift_obj.name].exp - favorite_nextExp : 0;
                    unit_data.favorite_lv += 1;
                }

                SetCharInfo();
                SetRelationshipPanel();
                // Compared with the level before this step, since tmp_favorite_level is updated
                // each step, so each level gained plays the level-up animation once.
                is_level_up = tmp_favorite_level != unit_data.favorite_lv ? true : false;
                if (is_level_up)
                    this.is_level_up = true;
                is_grade_up = intimacy_lv_data[tmp_favorite_level.ToString()].grade != intimacy_lv_data[unit_data.favorite_lv.ToString()].grade ? true : false;
                tmp_favorite_level = unit_data.favorite_lv;

                if (is_level_up && !is_grade_up)
                {
                    ShowLevelUp();
                    is_level_up = false;
                }
            }

            // One batch request carries every gift fed during the hold; none is sent if nothing
            // was fed.
            if (use_item[index] > 0)
            {
                GameAPI.Instance.Player_Unit_Intimacy_Batch_Up(Utility.LoadInt(unit_id), use_item, (bool isSuccess, int errorCode, System.Object userData) =>
                {
                    if (isSuccess)
                    {
                        unit_data.favorite_exp = GameAPI.Instance.GetPlayer_Unit_Intimacy_Batch_Up().favorite_exp;
                        unit_data.favorite_lv = GameAPI.Instance.GetPlayer_Unit_Intimacy_Batch_Up().favorite_lv;
                        SetCharInfo();
                        SetRelationshipPanel();
                    }
                });
            }
        }
    }

    void ShowLevelUp()
    {
        // Shows power gain, plays the particle, refreshes the stat text in green and enlarges text
        // over 0.5 seconds, waits 0.5 seconds, then turns the text yellow and scales it back over
        // 0.5 and 1 second.
        Sequence mySequence = DOTween.Sequence()
          .AppendCallback(() =>
          {
              ShowPowerUp();
              level_up_particle.Play();
              SetStateValueText();
              add_value_text.color = new Color(148f / 255f, 242f / 255f, 66f / 255f);
          }).
          Join(add_value_text.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).SetEase(Ease.Linear)).
          Join(level_text.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.5f).SetEase(Ease.InQuad)).
          AppendInterval(0.5f).
          AppendCallback(() => { add_value_text.color = new Color(255f / 255f, 248f / 255f, 23f / 255f); }).
          Join(add_value_text.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.Linear)).
          Join(level_text.transform.DOScale(new Vector3(1f, 1f, 1f), 1f).SetEase(Ease.OutSine));
    }

    void ShowGradeUp()
    {
        // Clears the feed particles and refreshes the stat arrays before they go into the popup
        // parameters.
        PoolManager.Instance.DespawnList(FEED_PARTICLE, m_Feed_Particle_List);
        level_up_particle.Stop();
        SetStateValueText();
        object[] param = new object[] { unit_id, unit_data.favorite_lv,
            RELATIONSHIP_BG[intimacy_lv_data[unit_data.favorite_lv.ToString()].grade - 1],
            type_name, type_name_value
            };
        // The higher grade-up popup is used when the new grade equals the grade of the max level.
        if (intimacy_lv_data[unit_data.favorite_lv.ToString()].grade == intimacy_lv_data[game_settings_table_data.role_level_max.ToString()].grade)
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.RelationshipHigherGradeUp, param);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.RelationshipHigherGradeUp);
        }
        else
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.RelationshipGradeUp, param);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.RelationshipGradeUp);
        }
    }

    void OneClickGiveGifts()
    {
        // diff is the exp from the start of the current level up to max level: the sum of each
        // later level's exp times the talent multiplier. exp starts from the unit's current exp.
        int diff = 0;
        int item_exp = 0;
        int exp = unit_data.favorite_exp;
        int newLevelAmount = 0;

        int[] tmp_items = new int[char_intimacy_data[unit_id].material_list.Length];

        for (int i = unit_data.favorite_lv + 1; i <= game_settings_table_data.role_level_max; i++)
        {
            diff += intimacy_lv_data[i.ToString()].exp * TALENTOFMAGNIFICATION[character_data[unit_id].talent];
        }

        for (int i = 0; i < char_intimacy_data[unit_id].material_list.Length; i++)
        {
            item_exp += DataManager.Instance.GetPlayerItem(char_intimacy_data[unit_id].material_list[i]) * gift_exp[i];
        }

        // If current exp plus every owned gift cannot overshoot max level, all gifts are used.
        if (exp + item_exp <= diff)//full item_exp 
        {
            for (int i = 0; i < char_intimacy_data[unit_id].material_list.Length; i++)
            {
                tmp_items[i] = DataManager.Instance.GetPlayerItem(char_intimacy_data[unit_id].material_list[i]);
            }
            exp += item_exp;
        }
        else // exp + item_exp > diff
        {
            // Otherwise adds whole gifts from the last slot down while they fit under diff.
            // Example: diff 200, exp 50, gift_exp 10, 50 and 100 with five of each: one 100 gives
            // 150, one 50 gives 200, then it stops.
            for (int j = relationship_obj.Length - 1; j >= 0; j--)
            {
                for (int n = 1; n <= DataManager.Instance.GetPlayerItem(char_intimacy_data[unit_id].material_list[j]); n++)
                {
                    if (exp + gift_exp[j] <= diff)
                    {
                        exp += gift_exp[j];
                        tmp_items[j]++;
                    }
                    else
                    {
                        break;
                    }
                }
                if (exp >= diff)
                {
                    break;
                }
            }

            // If still short of diff, adds one more of each lower slot the player still has, so
            // the final total can reach or pass max level.
            if (exp < diff)
            {
                for (int k = 0; k < char_intimacy_data[unit_id].material_list.Length - 1; k++)
                {
                    if (tmp_items[k] < DataManager.Instance.GetPlayerItem(char_intimacy_data[unit_id].material_list[k]))
                    {
                        tmp_items[k]++;
                        exp += gift_exp[k];
                        if (exp + gift_exp[k] >= diff) //last item may lead lv full or not
                        {
                            break;
                        }
                    }
                }
            }
        }

        // Turns planned exp into levels, subtracting each next level's multiplied exp until it no
        // longer fits or max level is reached. Continuing the example from level 98 with 100 per
        // level: 200 becomes level 100 with 0 left.
        for (int j = 0; j < (game_settings_table_data.role_level_max - unit_data.favorite_lv); j++)
        {
            if (unit_data.favorite_lv + newLevelAmount >= game_settings_table_data.role_level_max)
            {
                break;
            }

            if (exp < Mathf.Ceil(intimacy_lv_data[(unit_data.favorite_lv + newLevelAmount + 1).ToString()].exp * TALENTOFMAGNIFICATION[character_data[unit_id].talent]))
            {
                break;
            }
            else
            {
                exp = exp - intimacy_lv_data[(unit_data.favorite_lv + newLevelAmount + 1).ToString()].exp * TALENTOFMAGNIFICATION[character_data[unit_id].talent];
                ++newLevelAmount;
            }
        }
        give_gifts_num = tmp_items;
        tmp_oneclick_favorite_exp = exp;
        tmp_oneclick_favorite_lv = unit_data.favorite_lv + newLevelAmount;
    }

    /// <summary>
    /// for popup_relation one click 'yes' check.
    /// </summary>
    public void OneClickCheckLv(int before_favorite_lv, int after_favorite_lv)
    {
        // use item.
        int audio_count = 1;
        // Walking down from the last slot, each slot still owned overwrites audio_count, so it
        // ends as the 1-based number of the lowest owned slot, checked before that slot is
        // deducted, or 1 if none is owned. Counts from give_gifts_num are then deducted, so
        // OneClickGiveGifts must have planned for this unit.
        for (int i = char_intimacy_data[unit_id].material_list.Length - 1; i >= 0; i--)
        {
            if (DataManager.Instance.GetPlayerItem(char_intimacy_data[unit_id].material_list[i]) != 0)
            {
                audio_count = i + 1;
            }
            DataManager.Instance.DeductPlayerItem(char_intimacy_data[unit_id].material_list[i], give_gifts_num[i]);
            relationship_obj[i].GetComponent<Item_OneSlot>().SetInfo(char_intimacy_data[unit_id].material_list[i], DataManager.Instance.GetPlayerItem(char_intimacy_data[unit_id].material_list[i]), ENUM.ItemOneSlotType.Item);
        }

        // The voice line chosen matches the gift slot found above.
        string gift_voice_field = "gift_voice_" + audio_count.ToString();
        string gift_word_field = "gift_word_" + audio_count.ToString();
        string voice_field_name = Utility.GetValue<string>(char_intimacy_data[unit_id], gift_voice_field);
        string word_field_text = Utility.GetValue<string>(char_intimacy_data[unit_id], gift_word_field);
        Show_Message(voice_field_name, word_field_text);

        // update lv and exp.
        if (before_favorite_lv != after_favorite_lv)
            is_level_up = true;
        // Reads level and exp from unit_data, not from the parameters; the parameters only pick
        // the effect played.
        SetCharInfo();
        SetRelationshipPanel();

        // grade up ? : level up?
        if (intimacy_lv_data[before_favorite_lv.ToString()].grade != intimacy_lv_data[after_favorite_lv.ToString()].grade)
        {
            // A grade change takes priority, so a grade-up shows only the popup and not the
            // level-up animation.
            ShowGradeUp(); // show grade.
        }
        else if (before_favorite_lv != after_favorite_lv)
        {
            ShowLevelUp();
        }
    }

    /// <summary>
    /// 更新狀態文句：攻防文字
    /// </summary>
    void SetStateValueText()
    {
        // DataManager recomputes state_dic for this unit first. Each entry becomes a type name, a
        // plus sign and a value followed by a space, the same text is copied to the exceed panel,
        // and names and values are kept as parallel arrays.
        add_value_text.text = null;
        DataManager.Instance.SetRelationshipStateValue(unit_id);
        List<string> valuetype_list = new List<string>();
        List<string> value_list = new List<string>();
        foreach (float key in DataManager.Instance.state_dic.Keys)
        {
            add_value_text.text += DataManager.Instance.GetValueTypeString((int)key) + "+" + DataManager.Instance.GetValueString((int)key, DataManager.Instance.state_dic[key]) + " ";
            value_list.Add(DataManager.Instance.GetValueString((int)key, DataManager.Instance.state_dic[key]));
            valuetype_list.Add(DataManager.Instance.GetValueTypeString((int)key));
        }
        exceed_add_value_text.text = add_value_text.text;
        type_name_value = value_list.ToArray();
        type_name = valuetype_list.ToArray();
    }

    /// <summary>
    /// Spawns a pooled voice slot and routes its click to onSoundClick.
    /// </summary>
    void CreatSoundOneSlot(string _key, string _voice_title, string _grade, string _set_grade_name, string _voice_field_name, string _word_field_text)
    {
        var sound_one_slot = PoolManager.Instance.SpawnInList(SOUND_OBJ, sound_obj, m_Sound_Obj_List);
        Sound_OneSlot2 script = sound_one_slot.GetComponent<Sound_OneSlot2>();
        script.SetInfo(_key, _voice_title, _grade, _set_grade_name, _voice_field_name, _word_field_text);
        script.OnSoundClick = onSoundClick;
        sound_one_slot.SetActive(true);
    }

    /// <summary>
    /// Same interruption as gift feeding: the old bubble is completed and the character talk
    /// stopped before the new line plays.
    /// </summary>
    void onSoundClick(string slot_voice_name, string slot_word_name)
    {
        if (talking_obj.transform.localScale.x == 1)
            talk_sequence.Kill(true);

        if (talk.transform.localScale.x == 1)
            talk.StopTalk();

        Show_Message(slot_voice_name, slot_word_name);
    }

    /// <summary>
    /// Voice table keys are grade numbers; a line is unlocked once the unit's current grade reaches
    /// that number, and locked slots get null voice and text.
    /// </summary>
    void CreatSoundObjButtonAndSetInfo()
    {
        int specialCount = 0;
        foreach (string grade in char_voice_info_data.Keys)
        {
            foreach (string char_key in char_voice_info_data[grade].voice_data.Keys)
            {
                string voice_title = char_voice_info_data[grade].voice_data[char_key].text_id;
                string set_grade_name;
                string voice_field_name = char_voice_info_data[grade].voice_data[char_key].target_voice_field;
                string word_field_text = char_voice_info_data[grade].voice_data[char_key].target_word_field;
                if (intimacy_lv_data[unit_data.favorite_lv.ToString()].grade >= Int32.Parse(grade))
                {
                    set_grade_name = grade_name[Int32.Parse(grade) - 1];
                    string tmp1, tmp2;
                    // Plain fields name single strings on the intimacy data. Fields containing
                    // quality name arrays, taken in turn through specialCount, which is shared
                    // across all such lines and wraps after the last element; with three entries
                    // successive lines get 0, 1, 2, 0.
                    if (!voice_field_name.Contains("quality"))
                    {
                        tmp1 = Utility.GetValue<string>(char_intimacy_data[unit_id], voice_field_name);
                        tmp2 = Utility.GetValue<string>(char_intimacy_data[unit_id], word_field_text);
                    }
                    else
                    {
                        string[] tmpvoice = Utility.GetValue<string[]>(char_intimacy_data[unit_id], voice_field_name);
                        string[] tmpword = Utility.GetValue<string[]>(char_intimacy_data[unit_id], word_field_text);
                        tmp1 = tmpvoice[specialCount];
                        tmp2 = tmpword[specialCount];
                        if (specialCount == tmpvoice.Length - 1)
                        {
                            specialCount = 0;
                        }
                        else
                        {
                            specialCount++;
                        }
                    }
                    CreatSoundOneSlot(char_key, voice_title, grade, set_grade_name, tmp1, tmp2);
                }
                else
                {
                    set_grade_name = grade_name[Int32.Parse(grade) - 1];
                    CreatSoundOneSlot(char_key, voice_title, grade, set_grade_name, null, null);
                }
            }
        }
    }

    #region ExceedSkillPanel
    /// <summary>
    /// The bar fills as exceed_lv over 10, so grade 4 gives 0.4; the large label reads MAX at grade
    /// 10.
    /// </summary>
    public void RefreshExceedUpgradePanel()
    {
        var unitData = DataManager.Instance.GetUnitData(unit_id);
        string now_grade = unitData.exceed_lv.ToString();
        string max_grade = exceed_max_grade_lv.ToString();
        bar_now_grade_text.text = now_grade;
        bar_max_grade_text.text = max_grade;
        exceedGrade_text.text = unitData.exceed_lv == exceed_max_grade_lv ? "MAX" : now_grade;
        float nowGrade = (float)(DataManager.Instance.GetUnitData(unit_id).exceed_lv);
        exceedGradeBar_image.fillAmount = nowGrade / (float)(exceed_max_grade_lv);
        exceedBarTexts_obj.SetActive(true);

        SetExceedItemBtnInfo();
    }

    /// <summary>
    /// Each material's owned count is shown red when short of the amount needed for this unit and
    /// green otherwise. The grade-up flag is true only when exactly three materials are satisfied,
    /// and click handlers are bound again on every refresh.
    /// </summary>
    void SetExceedItemBtnInfo()
    {
        int tmpindex = 0;
        for (int i = 0; i < char_intimacy_data[unit_id].exceed_list.Length; i++)
        {
            string materialID = char_intimacy_data[unit_id].exceed_list[i];
            int _amount = DataManager.Instance.GetPlayerItem(materialID);
            string text_col = string.Empty;
            text_col = _amount < DataManager.Instance.GetItemAmount(unit_id, i) ? "#E94726FF" : "#85FA95FF";
            if (_amount >= DataManager.Instance.GetItemAmount(unit_id, i))
            {
                tmpindex++;
            }
            exceed_levelup_item_obj[i].GetComponent<Item_OneSlot>().SetInfo(materialID, _amount, ENUM.ItemOneSlotType.Item).HideCountText();
            Utility.GetComponent<Text>(exceed_levelup_item_obj[i], "Item_Amount_Text").text = "<color=" + text_col + ">" + _amount + "</color>" + "/" + DataManager.Instance.GetItemAmount(unit_id, i);
            EventListener.Get(exceed_levelup_item_obj[i]).onClick = OnClickGetWay;
        }
        isCanGradeUpExceedLv = tmpindex == 3 ? true : false;
    }

    /// <summary>
    /// Public refresh that returns the skill pools before rebuilding, so slots from the last build
    /// are not left behind.
    /// </summary>
    public void RefreshExceedUI()
    {
        PoolManager.Instance.DespawnList(EXCEEDSKILL_OBJ, m_ExceedSkill_Obj_List);
        PoolManager.Instance.DespawnList(EXCEEDLAYER_OBJ, m_ExceedLayer_Obj_List);
        PoolManager.Instance.DespawnList(EXCEEDGROUP_OBJ, m_ExceedGroup_Obj_List);
        SetNowExceedPoint();
        CreateExceedObjAndSetInfo();
        UpdateResetButton();
    }

    /// <summary>
    /// Unspent points are the granted total minus the sum spent over all skills in exceed_info.
    /// Example: 5 granted with 2 and 1 spent leaves 2.
    /// </summary>
    public int CheckUnitExceedPoint()
    {
        int tmpTotalPoint = 0;
        foreach (var item in unit_data.exceed_info.Keys)
        {
            tmpTotalPoint += unit_data.exceed_info[item];
        }
        return unit_data.exceed_point - tmpTotalPoint;
    }

    void SetNowExceedPoint()
    {
        now_exceed_point = unit_data.exceed_point;
        foreach (var item in unit_data.exceed_info.Keys)
        {
            now_exceed_point -= unit_data.exceed_info[item];
        }
        string tmp_color = string.Empty;
        // Red when no points remain; the localized prefix takes the colour, and the number and
        // closing colour tag are appended.
        tmp_color = now_exceed_point < 1 ? "#E94726FF" : "#FCFE99FF";
        unit_exceed_point_text.text = Localization.GetString("805020229", tmp_color) + now_exceed_point + "</color>";
    }

    void CreateExceedObjAndSetInfo()
    {
        int keyPos = 1;
        int tmpPos = 0;
        totalExceedSkillCount = 0;
        bool isSamekillcount = false;
        List<string> keyList = new List<string>();
        skill_totalCountList.Clear();
        skill_groupList.Clear();
        // A unit with no exceed table entry shows the empty notice and builds no tree.
        noData_obj.SetActive(!exceed_table_data.ContainsKey(unit_id));
        if (exceed_table_data.ContainsKey(unit_id))
        {
            foreach (var group in exceed_table_data[unit_id].Keys)
            {
                GameObject GroupObj = PoolManager.Instance.SpawnInList(EXCEEDGROUP_OBJ, group_obj, m_ExceedGroup_Obj_List);
                GroupObj.name = group;
                skill_totalCountList.Add(group, 0);
                GroupObj.SetActive(true);
                foreach (var layer in exceed_table_data[unit_id][group].Keys)
                {
                    tmpPos = 0;
                    isSamekillcount = false;
                    GameObject layerObj = PoolManager.Instance.SpawnInList(EXCEEDLAYER_OBJ, GroupObj.transform.Find("Layout").gameObject, m_ExceedLayer_Obj_List);
                    layerObj.name = layer;
                    layerObj.SetActive(true);
                    // Each layer is moved to first sibling, so layers appear in reverse of their
                    // table order.
                    layerObj.transform.SetAsFirstSibling();
                    isSamekillcount = CheckSameSkill(unit_id, group, layer);
                    foreach (var skill in exceed_table_data[unit_id][group][layer].Keys)
                    {
                        GameObject skillObj = PoolManager.Instance.SpawnInList(EXCEEDSKILL_OBJ, layerObj.transform.Find("Skill").gameObject, m_ExceedSkill_Obj_List);
                        skillObj.name = skill;

                        if (DataManager.Instance.GetUnitData(unit_id).exceed_info.ContainsKey(skill))
                        {
                            skill_totalCountList[group] += DataManager.Instance.GetUnitData(unit_id).exceed_info[skill];
                        }

                        if (!skill_groupList.ContainsKey(skill))
                        {
                            skill_groupList.Add(skill, new string[] { group, layer });
                        }


                        // Collects the inner keys of every skill; a skill slot whose name is not
                        // among them gets its dot image opened below.
                        keyList.AddRange(exceed_table_data[unit_id][group][layer][skill].Keys);
                        skillObj.GetComponent<Exceed_OneSlot>().SetExceedInfo(unit_id, skill, tmpPos, skill_groupList[skill], isSamekillcount);
                        tmpPos++;
                        totalExceedSkillCount++;
                        skillObj.SetActive(true);
                    }
                    keyPos++;
                }
            }
            foreach (var unActiveSkill in m_ExceedSkill_Obj_List)
            {
                if (!keyList.Contains(unActiveSkill.name))
                {
                    unActiveSkill.GetComponent<Exceed_OneSlot>().OpenDotImage();
                }
            }
        }

        // set each group know how much skill point.
        int count = 0;
        // Labels are filled in the order groups were added, each as the group label followed by
        // points spent.
        foreach (var groupkey in skill_totalCountList.Keys)
        {
            exceed_group_type_List[count].text = GetGroupTypeText(groupkey) + skill_totalCountList[groupkey];
            count++;
        }
    }

    /// <summary>
    /// 檢查skill_1與skill_2是否為相同技能
    /// </summary>
    bool CheckSameSkill(string uid, string group, string layer)
    {
        // Returns false unless the layer is not layer_1 and has at least two skills, since the
        // default names differ. Otherwise it compares the first inner key of the first two skills
        // in the dictionary's enumeration order.
        string skill1_name = "skill_1";
        string skill2_name = "skill_2";
        if (exceed_table_data[uid][group][layer].Keys.Count >= 2 && layer != "layer_1")
        {
            var skillList = exceed_table_data[uid][group][layer].Keys.ToList<string>();
            skill1_name = exceed_table_data[uid][group][layer][skillList[0]].ElementAt(0).Key;
            skill2_name = exceed_table_data[uid][group][layer][skillList[1]].ElementAt(0).Key;
        }

        return skill1_name == skill2_name;
    }

    string GetGroupTypeText(string key)
    {
        // Groups 1 to 3 get localized labels; any other key falls back to the fixed literal.
        if (key == "group_1")
        {
            return Localization.GetString("805020230");
        }
        else if (key == "group_2")
        {
            return Localization.GetString("805020231");
        }
        else if (key == "group_3")
        {
            return Localization.GetString("805020232");
        }
        return "無類別：";
    }
    #endregion
}
