/*
 * A pooled, sortable strip of character frames that serves the Equip, Forging, Practice, Soul and
 * SoulWeapon panels, picking its behaviour each time from GamePanelManager's current panel type.
 * In and OnUpdated load the master tables that panel needs, passing resetList along so Out can
 * hand the same list to ResetMasterData. OnIn rebuilds the strip through SetSortPopulate with the
 * sort type kept in GameManager, then marks red points through checkRedPoint. A frame click
 * forwards the id to the current panel's main script and moves the selection highlight. A
 * sort-button click despawns the frames and rebuilds them in the new order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ElneRo;

// 角色BTN
public class Member_Bot : GamePanel
{
    /// <summary>
    /// Prefab handed to PoolManager.SpawnInList for each character frame.
    /// </summary>
    public GameObject character_Obj;
    /// <summary>
    /// Lays out m_CharacterList; it is cleared before a re-sort and filled again by Populate in
    /// SetSortPopulate.
    /// </summary>
    public FoldScroll fold_Scroll;
    /// <summary>
    /// sort_Obj and sortMask_Obj both call OnClickSort, so either one toggles the sort list.
    /// </summary>
    public GameObject sort_Obj;
    public GameObject sortMask_Obj;
    public GameObject party_Btn;
    public GameObject power_Btn;
    public GameObject rarity_Btn;
    public GameObject level_Btn;
    public GameObject star_Btn;
    public GameObject quality_Btn;
    /// <summary>
    /// Open state of the sort list, flipped by OnClickSort; OnOut sets it to false and shrinks
    /// sortlist_obj to scale zero without animating.
    /// </summary>
    bool isOpenSort;
    public GameObject sortlist_obj;
    /// <summary>
    /// Pool key used for both spawning and despawning frames; the two calls must use the same key
    /// so frames go back to the pool they came from.
    /// </summary>
    private readonly string CHARACTER_OBJ = "Member_Bottom";
    /// <summary>
    /// Frames currently spawned, in sort order; selection, red-point and reset loops walk only this
    /// list.
    /// </summary>
    private List<GameObject> m_CharacterList = new List<GameObject>();
    /// <summary>
    /// Selected character id, set by OnClick and SetCharacteID; SetSortPopulate compares against it
    /// to keep the highlight after a rebuild.
    /// </summary>
    string m_id;

    //master
    public MasterClass.Game_Settings_Table_Data master_GameSettingTable;
    /// <summary>
    /// These string-keyed tables are loaded only for the panel that needs them; tables for other
    /// panels keep whatever they last held.
    /// </summary>
    public Dictionary<string, MasterClass.Char_Rarity_Data> master_CharRarity;
    public Dictionary<string, MasterClass.Char_Quality_Data> master_CharQuality;
    public Dictionary<string, MasterClass.UI_Activate_Data> master_UIActivate;
    public Dictionary<string, MasterClass.Skill_Level_Data> master_SkillLevel;
    public Dictionary<string, MasterClass.Equip_Quality_Data> master_EquipQuality;
    public Dictionary<string, MasterClass.Equip_Level_Data> master_EquipLevel;
    public Dictionary<string, MasterClass.Equip_Data> master_Equip;
    public Dictionary<string, MasterClass.Equip_Rarity_Data> master_EquipRarity;
    public Dictionary<string, MasterClass.Practice_Data> master_Practice;
    public Dictionary<string, MasterClass.Soul_Elc_Data> master_Soulelc;
    public Dictionary<string, MasterClass.Soul_Quench_Data> master_SoulQuench;
    public Dictionary<string, MasterClass.Char_Fate_Data> master_CharFate;
    public Dictionary<string, MasterClass.Fate_Data> master_Fate;
    public Dictionary<string, MasterClass.Char_Skill_Data> master_CharSkill;

    /// <summary>
    /// Passed to every GetMaster_Data call and later to ResetMasterData in Out, so loading and
    /// releasing work on the same list.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

    /// <summary>
    /// Binds the six sort buttons and the two sort-toggle objects, then sets the button labels from
    /// localization keys.
    /// </summary>
    void Awake()
    {
        // The method group binds to the OnClick(GameObject) overload, which tells buttons apart by
        // reference. The (string, GameObject) overload goes onto character frames in Listener.
        EventListener.Get(party_Btn).onClick = OnClick;
        EventListener.Get(power_Btn).onClick = OnClick;
        EventListener.Get(rarity_Btn).onClick = OnClick;
        EventListener.Get(level_Btn).onClick = OnClick;
        EventListener.Get(star_Btn).onClick = OnClick;
        EventListener.Get(quality_Btn).onClick = OnClick;
        EventListener.Get(sort_Obj).onClick = OnClickSort;
        EventListener.Get(sortMask_Obj).onClick = OnClickSort;

        //語系
        party_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000042"); //隊長
        power_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000043"); //戰力
        rarity_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000044"); //稀有度
        level_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000045"); //等級
        star_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000046"); //星數
        quality_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000047");
    }
    /// <summary>
    /// Always loads the game settings table, then loads one group of tables chosen by the current
    /// panel type. SoulWeapon and any other type get only the settings table, and their
    /// checkRedPoint branch reads nothing else.
    /// </summary>
    private void SetMasterData()
    {
        master_GameSettingTable = MasterDataManager.Instance
            .GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);

        // 個別MasterData四種重複引用：
        // 1.裝備面板
        if(GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Equip)
        {
            master_UIActivate = MasterDataManager.Instance.
            GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data, resetList);
            master_EquipLevel = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Equip_Level_Data>>(ENUM.MasterData.equip_level_data, resetList);
            master_EquipQuality = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Equip_Quality_Data>>(ENUM.MasterData.equip_quality_data, resetList);
            master_EquipRarity = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Equip_Rarity_Data>>(ENUM.MasterData.equip_rarity_data, resetList);
            master_Equip = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Equip_Data>>(ENUM.MasterData.equip_data, resetList);

        }
        // 2.鍛造面板
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Forging)
        {
            master_CharQuality = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Char_Quality_Data>>(ENUM.MasterData.char_quality_data, resetList);
            master_SkillLevel = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Skill_Level_Data>>(ENUM.MasterData.skill_level_data, resetList);
            master_CharRarity = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Char_Rarity_Data>>(ENUM.MasterData.char_rarity_data, resetList);
            master_CharFate = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Char_Fate_Data>>(ENUM.MasterData.char_fate_data, resetList);
            master_Fate = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Fate_Data>>(ENUM.MasterData.fate_data, resetList);
            master_CharSkill = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Char_Skill_Data>>(ENUM.MasterData.char_skill_data, resetList);
        }
        // 3.修合面板
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Practice)
        {
            master_Practice = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Practice_Data>>(ENUM.MasterData.practice_data, resetList);
        }
        // 4.魂匣面板
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Soul)
        {
            master_Soulelc = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Soul_Elc_Data>>(ENUM.MasterData.soul_elc_data, resetList);
            master_SoulQuench = MasterDataManager.Instance.
                GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data, resetList);

        }
    }
    public override void In()
    {
        // Tables load before base.In so that the red-point checks run on entry can read them.
        SetMasterData();

        base.In();
    }
    public override void OnUpdated()
    {
        // Reloads the tables and recomputes red points on the frames already spawned, without
        // rebuilding or re-sorting the strip.
        SetMasterData();
        RefreshAllCharsRedPoint();
    }
    protected override void OnIn()
    {
        //重新開啟界面，紀錄當前選用之session cache，主動維持
        SetSortPopulate(GameManager.Instance.SortType);

        //如有升等或升品，要顯示小紅點
        RefreshAllCharsRedPoint();
    }
    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Releases the tables registered in resetList before the base class runs its exit, with
        // the given callback.
        MasterDataManager.Instance.ResetMasterData(resetList);

        base.Out(action);

    }
    protected override void OnOut()
    {
        // Closes the sort list at once (scale zero) rather than through the CommonOut animation.
        isOpenSort = false;
        sortlist_obj.transform.localScale = Vector3.zero;
        foreach (GameObject chara in m_CharacterList)
        {
            // Each frame's unit data is cleared before it goes back to the pool, so a reused frame
            // starts empty.
            chara.GetComponent<CharacterFrame>().ClearUnitData();
        }
        PoolManager.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);
    }

    //資料更新
    public void ResetUnitData(string id)
    {
        // After one unit changes, red points are recomputed for every frame, but only frames whose
        // ID equals id get SetInfo again.
        RefreshAllCharsRedPoint();
        foreach (GameObject chara in m_CharacterList)
        {
            if (chara.GetComponent<CharacterFrame>().ID == id)
                chara.GetComponent<CharacterFrame>().SetInfo(id);
        }
    }
    public void SetCharacteID(string id)
    {
        // Only records the id; no highlight changes until the next SetSortPopulate or frame click.
        m_id = id;
    }
    //===================================================================================
    //角色點擊事件
    private void OnClick(string id, GameObject obj)
    {
        //裝備面板
        if(GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Equip)
        {
            // Equip panel: Equip_Main shows the clicked character's equipment.
            Equip_Main EqMain = PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main);
            EqMain.ShowCharEquipInfo(id);
        }
        //鍛造面板
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Forging)
        {
            // SetCharactertInfo runs first so the refresh calls after it read the newly chosen
            // character. SetPageType(nowPage) redraws the page already open instead of switching
            // pages.
            Forging_Main FgMain = PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main);
            FgMain.SetCharactertInfo(id);
            FgMain.charInfo.SetCharInfo();
            FgMain.RefreshStarUpTab();
            FgMain.charInfo.SetExp();
            FgMain.SetCharacterTexture();
            FgMain.SetPageType(FgMain.nowPage);
        }
        //修煉面板
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Practice)
        {
            // Practice goes through the generic SetPanelInfo route, with the id as the payload.
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.Practice, ENUM.PanelType.Main, id);
        }
        //魂匣面板 (注意:此處字串型id已轉為數值型)
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Soul)
        {
            // Soul_Main takes a numeric id, so the string id is converted with Utility.LoadInt.
            PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).
                SetMainCharacterInfo(Utility.LoadInt(id));
        }
        //魂器面板
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.SoulWeapon)
        {
            // SoulWeapon refreshes only when the clicked character differs from nowFocusCharacter;
            // clicking the focused one again does nothing here.
            if (PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter != Utility.LoadInt(id))
            {
                PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).RefreshInfo(Utility.LoadInt(id));
                // After the refresh, a weapon focus that still exists is selected again, so the
                // weapon view follows the new character.
                if (PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData != null)
                {
                    PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main)
                        .WeaponSelect(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData);
                }
            }
        }
        // Runs for every panel type: the frame whose ID equals id shows Select_Image and all
        // others hide it.
        foreach (GameObject chara in m_CharacterList)
        {
            chara.transform.Find("Select_Image").gameObject.SetActive(chara.GetComponent<CharacterFrame>().ID == id);
        }
        // Stored so a later re-sort brings the highlight back on this character.
        m_id = id;
    }
    //===================================================================================
    //排序
    private void Listener(GameObject go, int index)
    {
        // Callback for fold_Scroll.Populate; attaches the character-click overload of OnClick to
        // each frame it lays out.
        go.GetComponent<CharacterFrame>().onClick = OnClick;
    }
    private void OnClick(GameObject btn)
    {
        // Old frames are cleared and despawned, and the scroll emptied, before new ones are
        // spawned, so the strip never shows both orders.
        foreach (GameObject chara in m_CharacterList)
        {
            chara.GetComponent<CharacterFrame>().ClearUnitData();
        }
        PoolManager.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);

        fold_Scroll.Clear();
        // Stays None when btn is none of the six buttons. SetSortPopulate then stores None and
        // showTabFrame lights no tab.
        ENUM.SORT_TYPE type = ENUM.SORT_TYPE.None;
        //=================================================================
        //按鍵事件
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        if (party_Btn == btn)
            type = ENUM.SORT_TYPE.Party;
        else if (power_Btn == btn)
            type = ENUM.SORT_TYPE.Power;
        else if (rarity_Btn == btn)
            type = ENUM.SORT_TYPE.Rarity;
        else if (level_Btn == btn)
            type = ENUM.SORT_TYPE.Level;
        else if (star_Btn == btn)
            type = ENUM.SORT_TYPE.Starlevel;
        else if (quality_Btn == btn)
            type = ENUM.SORT_TYPE.Quality;

        SetSortPopulate(type);

    }
    /// <summary>
    /// Turns off the highlight on all six tabs, then lights only the one for type. None or any
    /// value not in the switch leaves every tab dark.
    /// </summary>
    private void showTabFrame(ENUM.SORT_TYPE type)
    {
        //==============================底框切換================================
        //Btn
        party_Btn.transform.Find("Light_Image").gameObject.SetActive(false);
        power_Btn.transform.Find("Light_Image").gameObject.SetActive(false);
        rarity_Btn.transform.Find("Light_Image").gameObject.SetActive(false);
        level_Btn.transform.Find("Light_Image").gameObject.SetActive(false);
        star_Btn.transform.Find("Light_Image").gameObject.SetActive(false);
        quality_Btn.transform.Find("Light_Image").gameObject.SetActive(false);
        switch (type)
        {
            case ENUM.SORT_TYPE.Party:
                party_Btn.transform.Find("Light_Image").gameObject.SetActive(true);
                break;
            case ENUM.SORT_TYPE.Power:
                power_Btn.transform.Find("Light_Image").gameObject.SetActive(true);
                break;
            case ENUM.SORT_TYPE.Rarity:
                rarity_Btn.transform.Find("Light_Image").gameObject.SetActive(true);
                break;
            case ENUM.SORT_TYPE.Level:
                level_Btn.transform.Find("Light_Image").gameObject.SetActive(true);
                break;
            case ENUM.SORT_TYPE.Starlevel:
                star_Btn.transform.Find("Light_Image").gameObject.SetActive(true);
                break;
            case ENUM.SORT_TYPE.Quality:
                quality_Btn.transform.Find("Light_Image").gameObject.SetActive(true);
                break;
        }
        //======================================================================
    }
    // sort偏好存進GameManager
    private void SetSortPopulate(ENUM.SORT_TYPE type)
    {
        // Saved in GameManager so OnIn reopens the strip in the same order.
        GameManager.Instance.SortType = type;

        showTabFrame(type);
        //==================================================
        //角色點擊生成到Table
        string party = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString();

        List<string> ids = DataManager.Instance.SortUnitByType((int)type, party);
        //custom unit
        foreach (string id in ids)
        {
            // Frames are spawned in the order of ids, so m_CharacterList and the scroll keep the
            // sorted order. The GameObject is named after its id.
            GameObject go = PoolManager.Instance.SpawnInList(CHARACTER_OBJ, character_Obj, m_CharacterList);
            go.name = id;
            go.GetComponent<CharacterFrame>().SetInfo(id);
            // Restores the highlight on the character selected before the rebuild.
            if (id == m_id)
            {
                go.transform.Find("Select_Image").gameObject.SetActive(true);
            }
            else
            {
                go.transform.Find("Select_Image").gameObject.SetActive(false);
            }
        }
        // Lays out the frames and calls Listener for each one so it receives click handling.
        fold_Scroll.Populate(m_CharacterList, Listener);
    }
    //排序箭頭
    private void OnClickSort(GameObject btn)
    {
        // Each call flips the state and plays CommonIn or CommonOut to match. Tapping sort_Obj or
        // sortMask_Obj behaves the same way.
        isOpenSort = !isOpenSort;
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        if (isOpenSort)
        {
            sortlist_obj.GetComponent<Animation>().Play("CommonIn");
        }
        else
        {
            sortlist_obj.GetComponent<Animation>().Play("CommonOut");
        }
    }

    ///<summary>
    /// 依據當前角色數值紅點比對來做判斷
    ///</summary>
    public void RefreshAllCharsRedPoint()
    {
        // Sets each spawned frame's RedPoint child from checkRedPoint on that frame's ID.
        // Characters not currently spawned are skipped.
        foreach (GameObject chara in m_CharacterList)
        {
            chara.transform.Find("RedPoint").gameObject.SetActive(checkRedPoint(chara.GetComponent<CharacterFrame>().ID));
        }
    }
    //如升品或升等可以出牌，要顯示小紅點(key值不符會無法判斷 and error) in 角色選單面板
    private bool checkRedPoint(string unit_ID)
    {
        // Starts false; any branch condition that holds sets it true, and nothing sets it back.
        // The unit_ID lookups into unit_data expect the unit to exist in the player's unit data.
        bool bRedPointFlag = false;

        // The unit's level; it caps tier upgrades in the Equip branch and skill levels in the
        // Forging branch.
        int nMainLv     = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].lv;

        // 1.裝備面板
        if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Equip)
        {
            // Judging by the tables they key into, each slot's [0] is its level
            // (master_EquipLevel), [1] its quality tier (master_EquipQuality) and [2] its rarity
            // (master_EquipRarity). The loop checks slots 0 to 5.
            int[][] current_equips = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].equip_info;
            for (int i = 0; i < 6; i++)
            {
                if (current_equips[i][0] < master_GameSettingTable.equip_level_max)//装备等级是否等於MaxLv
                {
                    int equip_now_max;//該階等級限制

                    // The level limit grows by 5 per tier from 10. For example, tier 1 gives 10
                    // and tier 3 gives 10 + 2 × 5 = 20.
                    equip_now_max = 10 + (current_equips[i][1] - 1) * 5;   //目前階數各自限制等級

                    // Also requires the level to be below max_lv of the current tier's
                    // master_EquipQuality entry, keyed by the tier as a string.
                    if (current_equips[i][1] < equip_now_max && current_equips[i][0] < master_EquipQuality[current_equips[i%6][1].ToString()].max_lv)
                    {
                        // Slots 0 to 3 only need gold at least equal to gold_cost of the entry
                        // keyed by the current level.
                        if (i < 4)//武器4
                        {
                            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= master_EquipLevel[current_equips[i][0].ToString()].gold_cost)  //金錢判斷
                            {
                                bRedPointFlag = true;
                                // Leaves the slot loop entirely, so the tier and rarity checks for
                                // this and later slots are skipped; the result is already true.
                                break;
                            }
                        }
                        else if (i == 4)//猙skill, treasure
                        {
                            //判斷百鍊解鎖
                            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["10"].act_lv)
                            {
                                if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_01") > 0 || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_02") > 0 ||
                                  MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_03") > 0 || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_04") > 0)
                                {
                                    bRedPointFlag = true;
                                    break;
                                }
                            }
                        }
                        else if (i == 5)//护skill, treasure
                        {
                            //判斷百鍊解鎖
                            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["11"].act_lv)
                            {
                                if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_01") > 0 || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_02") > 0 ||
                                   MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_03") > 0 || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_04") > 0)
                                {
                                    bRedPointFlag = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                MasterClass.Equip_Quality_Data NextEquipQuality;
                // The next tier's entry supplies material keys and costs. When there is no next
                // tier, NextEquipQuality stays null and keys stay null.
                bool hasNextQuality = this.master_EquipQuality.TryGetValue((current_equips[i][1] + 1).ToString(), out NextEquipQuality);
                // Expects each quality entry to list exactly two materials; a third key would run
                // past this array.
                string[] keys = new string[2];
                int index = 0;
                if (hasNextQuality)
                {
                    foreach (string key in NextEquipQuality.materials.Keys)
                    {
                        keys[index] = key;
                        index++;
                    }
                }

                //判斷素材階等是否達到上限
                if (current_equips[i][1] + 1 < master_GameSettingTable.equip_quality_max)
                {
                    //升階: 黄金＋石F
                    if (nMainLv >= master_EquipQuality[(current_equips[i][1] + 1).ToString()].max_lv &&
                        MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(keys[0]) >= NextEquipQuality.materials[keys[0]] &&
                        MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(keys[1]) >= NextEquipQuality.materials[keys[1]])
                    {
                        if (i >= 4)//猙skill, treasure
                        {
                            if (i == 4)//猙
                            {
                                //每一次判斷都是抓取目前dictionary內容來判斷
                                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold >= NextEquipQuality.honor_gold &&
                                   MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= NextEquipQuality.gold_consumpt)
                                {
                                    // Unlike the level check, these branches do not break, so
                                    // later slots are still evaluated.
                                    bRedPointFlag = true;
                                }
                            }
                            else if (i == 5)//护
                            {
                                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold >= NextEquipQuality.honor_silver &&
                                   MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= NextEquipQuality.gold_consumpt)
                                {
                                    bRedPointFlag = true;
                                }
                            }
                        }
                        else//武器
                        {
                            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= NextEquipQuality.gold_consumpt)
                            {
                                bRedPointFlag = true;
                            }
                        }
                    }
                }

                //進化: 轉蛋幣，判斷是否達到上限。如韌-5, 猙-0, 護-0
                MasterClass.Equip_Rarity_Data Equip_Rarity_Data;
                // Reads the next rarity's costs. The slot's equipment entry is found by the name
                // GetEquipName returns for the unit, the slot cast to EquipType, and the current
                // rarity.
                master_EquipRarity.TryGetValue((current_equips[i][2] + 1).ToString(), out Equip_Rarity_Data);
                MasterClass.Equip_Data Equip_Data = master_Equip[MonoBehaviourSingleton<DataManager>.Instance.GetEquipName(unit_ID, (ENUM.EquipType)i, current_equips[i][2])];
                // Evolution needs rarity below equip_rarity_max and enough rarity_stone. Slot 0
                // then checks w_material_cost of its rarity_material, slots 4 and 5 check
                // ts_material_cost, and slots 1 to 3 pass on the stone alone.
                if (current_equips[i][2] < master_GameSettingTable.equip_rarity_max &&
                      MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("rarity_stone") >= Equip_Rarity_Data.stone_cost)
                {
                    if (i == 0)//武器
                    {
                        if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(Equip_Data.rarity_material) >= Equip_Rarity_Data.w_material_cost)
                        {
                            bRedPointFlag = true;
                        }
                    }
                    else if (i == 4)//猙skill, treasure
                    {
                        if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(Equip_Data.rarity_material) >= Equip_Rarity_Data.ts_material_cost)
                        {
                            bRedPointFlag = true;
                        }
                    }
                    else if (i == 5)//护skill, treasure
                    {
                        if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(Equip_Data.rarity_material) >= Equip_Rarity_Data.ts_material_cost)
                        {
                            bRedPointFlag = true;
                        }
                    }
                    else
                    {
                        bRedPointFlag = true;
                    }
                }
            }
        }
        //2. 鍛造面板
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Forging)
        {
            // Current quality and star level, each used with +1 as the key of the next entry.
            int curr_quality         = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].quality_lv;
            int curr_rarity          = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].star_lv;

            //升等
            if (nMainLv < master_GameSettingTable.char_level_max && nMainLv < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_01") > 0 || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_02") > 0 ||
                    MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_03") > 0 || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_04") > 0 ||
                    MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_05") > 0 || MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_06") > 0)
                {
                    bRedPointFlag = true;
                }
            }

            //升品
            MasterClass.Char_Quality_Data NextCharQuality;
            // The next quality entry lists its materials; the three-slot array below expects
            // exactly three.
            bool hasNextCharQuality = master_CharQuality.TryGetValue((curr_quality + 1).ToString(), out NextCharQuality);
            string[] keys = new string[3];
            int index = 0;
            if (hasNextCharQuality)
            {
                foreach (string key in NextCharQuality.material.Keys)
                {
                    keys[index] = key;
                    index++;
                }
            }

            // Quality-up needs quality below char_quality_max, the unit level at least lv_limit,
            // and enough gold, breath and all three materials.
            if (curr_quality < master_GameSettingTable.char_quality_max &&
                nMainLv >= NextCharQuality.lv_limit &&
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= NextCharQuality.gold_cost &&
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("breath") >= NextCharQuality.breath_cost &&
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(keys[0]) >= NextCharQuality.material[keys[0]] &&
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(keys[1]) >= NextCharQuality.material[keys[1]] &&
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(keys[2]) >= NextCharQuality.material[keys[2]])
            {
                bRedPointFlag = true;
            }

            //升星
            MasterClass.Char_Rarity_Data NextCharRarity;
            // Star-up uses the unit's own fragment item. For example, unit "1001" checks the item
            // "frag_1001" against frag_cost, plus quality_limit and gold_cost.
            master_CharRarity.TryGetValue((curr_rarity + 1).ToString(), out NextCharRarity);
            if (curr_rarity < master_GameSettingTable.char_rarity_max && curr_quality >= NextCharRarity.quality_limit &&
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("frag_" + unit_ID) >= NextCharRarity.frag_cost &&
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= NextCharRarity.gold_cost)
            {
                bRedPointFlag = true;
            }

            //突破
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point > 0)
            {
                for (int i = 0; i < MonoBehaviourSingleton<DataManager>.Instance.GetCharacterSkill(unit_ID).Length; i++)
                {
                    int skill_cost = 0;
                    bool hasNextSkillLevel = master_SkillLevel.ContainsKey((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1).ToString());

                    // The switch picks gold_cost_sk0 to gold_cost_sk4 by skill index. When there
                    // is no next level, -1 matches no case, and an index above 4 also leaves
                    // skill_cost at 0.
                    switch (hasNextSkillLevel ? i : -1)
                    {
                        case 0:
                            skill_cost = master_SkillLevel[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1).ToString()].gold_cost_sk0;
                            break;
                        case 1:
                            skill_cost = master_SkillLevel[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1).ToString()].gold_cost_sk1;
                            break;
                        case 2:
                            skill_cost = master_SkillLevel[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1).ToString()].gold_cost_sk2;
                            break;
                        case 3:
                            skill_cost = master_SkillLevel[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1).ToString()].gold_cost_sk3;
                            break;
                        case 4:
                            skill_cost = master_SkillLevel[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] + 1).ToString()].gold_cost_sk4;
                            break;
                    }
                    // Level 0 skills are excluded, and a skill must stay below the unit level. For
                    // example, a skill at level 3 on a level 10 unit reads the cost column under
                    // key "4".
                    if (hasNextSkillLevel &&
                        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] < master_GameSettingTable.char_level_max &&
                        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] != 0 &&
                        (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i] < nMainLv) &&
                        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= skill_cost)
                    {
                        bRedPointFlag = true;
                    }
                }
            }
        }
        //3. 修煉面板
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Practice)
        {
            // Practice cost for the next level is (current + 1) × lingling_consumption. For
            // example, level 4 with a consumption of 20 needs 100 of the item counted in
            // nPlayerBag.
            int nMaxLv = master_GameSettingTable.practice_level_max;
            int nPlayerBag = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(CONST.SOUL_MINE_ITME_KEY);

            // 有素材才來跑判斷。
            if (nPlayerBag > 0 && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data.ContainsKey(unit_ID))
            {
                foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data[unit_ID].Keys)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data.ContainsKey(unit_ID))
                    {
                        int nCurrLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data[unit_ID][key];
                        MasterClass.Practice_Data.Value_Type data = master_Practice[unit_ID].value_type[key];
                        if (nCurrLv < nMaxLv && nPlayerBag >= (nCurrLv+1) * data.lingling_consumption)
                        {
                            bRedPointFlag = true;
                            break;
                        }
                    }
                }
            }
        }
        //4. 魂匣面板
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Soul)
        {
            // Collects the item ids of souls the unit already holds. The outer loop repeats the
            // same additions once per master key, and the list is only read by Contains, so
            // repeated entries do not change the result.
            List<string> curent_soul = new List<string>();
            foreach (string item_id in master_Soulelc[unit_ID].soul_data.Keys)
            {
                // int.Parse expects unit_ID to be numeric.
                foreach (APIClass.Player_Get_Soul_List.Soul_Data data in MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulData(int.Parse(unit_ID)))
                {
                    if (data != null)
                    {
                        curent_soul.Add(data.item_id);
                    }
                }
            }

            // Flags a soul the player owns that is unassigned (unit_id 0), is listed for this unit
            // in master_Soulelc, and whose item the unit does not already hold. The break leaves
            // only the inner loop.
            foreach(string soul_key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
            {
                foreach (string item_id in master_Soulelc[unit_ID].soul_data.Keys)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[soul_key].item_id == item_id)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[soul_key].unit_id == 0 && !curent_soul.Contains(item_id))
                        {
                            bRedPointFlag = true;
                            break;
                        }
                    }
                }
            }

            // Same test, run against each age's eng_quench list in master_SoulQuench.
            foreach (string soul_key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
            {
                foreach (string age in master_SoulQuench[unit_ID].data_list.Keys)
                {
                    foreach (string item_id in master_SoulQuench[unit_ID].data_list[age].eng_quench)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[soul_key].item_id == item_id)
                        {
                            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[soul_key].unit_id == 0 && !curent_soul.Contains(item_id))
                            {
                                bRedPointFlag = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
        //5. 魂器面板
        else if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.SoulWeapon)
        {
        }

        // The SoulWeapon branch and any other panel type add nothing, so they return false.
        return bRedPointFlag;
    }
}
