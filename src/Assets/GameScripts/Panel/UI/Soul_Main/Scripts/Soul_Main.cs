/*
 * Drives the soul screen for one focused character. It loads master tables and requests the
 * player's soul list; once that list returns, it renders the character portrait, name, soul slots,
 * summed bonus rows and the active right-hand tab. Tab 1 fills the exclusive cards from
 * m_SoulElcData and tab 2 fills pooled quench entries from m_SoulQuenchData. For each item id,
 * both pick one owned soul to show and a status code from 0 to 5, which goes to the item
 * components and which SetQuenchActionBtn maps to button looks. Shared fields such as
 * nowFocusCharacter, tabType, nowQuenchGroup and StatusReplace carry state between calls, and Out
 * releases the master data gathered in m_ResetList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using MasterClass;
using APIClass;
using DG.Tweening;
public class Soul_Main : GamePanel
{
    public RawImage Bg_RawImage;

    /// <summary>
    /// Unit id of the character being shown; 0 means none was passed in, and OnGetSoulList then
    /// replaces it with the first character of the party in use.
    /// </summary>
    public int nowFocusCharacter = 0;

    public RawImage character_RawImage;

    public Text characterName_Text;

    public Text soulPlus_Text;

    /// <summary>
    /// One board per soul slot, indexed the same way as the array returned by GetUnitSoulData, with
    /// slot number idx + 1 passed to each board.
    /// </summary>
    public GameObject[] SoulBoard_Obj = new GameObject[6];

    /// <summary>
    /// Pooled bonus rows currently spawned under PLUSVALUEOBJ, kept so they can be despawned before
    /// a refresh and when the panel goes out.
    /// </summary>
    private List<GameObject> plusValueList = new List<GameObject>();

    private const string PLUSVALUEOBJ = "plusValue_Obj";
    public GameObject plusValue_Obj;

    /// <summary>
    /// 1 shows the exclusive tab and 2 shows the quench tab; SetMainCharacterInfo reapplies
    /// whichever value is stored here.
    /// </summary>
    public int tabType = 1;

    public GameObject rightTab1_Obj;

    public GameObject rightTab2_Obj;

    public GameObject exclusiveTab_Obj;

    public GameObject exclusiveRed_obj;

    public GameObject exclusiveMain_Obj;

    public GameObject[] exclusive_Obj = new GameObject[3];

    public GameObject quenchTab_Obj;

    public GameObject quenchRed_obj;

    public GameObject quenchMain_Obj;

    public GameObject quenchGrid_Obj;

    public GameObject alphaMask_Image;

    public ScrollRect mQuenchScroll;

    public GameObject quenchSoul_Obj;

    /// <summary>
    /// Pooled quench entries spawned by SpawnQuench, despawned at the start of SetQuench and in
    /// OnOut, and walked by CloseAllQuenchSelect.
    /// </summary>
    public List<GameObject> quenchSoulobjList;

    public const string QUENCHSOUL = "quenchSoul_Obj";

    /// <summary>
    /// Parent containers for the quench entries, one per rank group in the order SetQuench
    /// enumerates data_list keys.
    /// </summary>
    public GameObject[] quenchSoulList = new GameObject[3];

    public GameObject quenchTab1_Obj;

    public GameObject quenchTab2_Obj;

    /// <summary>
    /// 1 shows the quench power texts and 2 shows the star power texts.
    /// </summary>
    public int quenchTabType = 1;

    /// <summary>
    /// Group whose power texts are currently shown; -1 means none has been chosen yet, so both
    /// power setters leave their texts untouched until SetQuenchPosition picks a group.
    /// </summary>
    public int nowQuenchGroup = -1;

    public GameObject quenchPower_Obj;

    public Text[] quenchPower_Text = new Text[3];

    public GameObject starPower_Obj;

    public Text[] starPower_Text = new Text[3];

    /// <summary>
    /// Group chosen by the most recent snap in SetQuenchPosition: 0, 1 or 2 from bottom stop to top
    /// stop.
    /// </summary>
    public int quenchGroup = 0;

    public GameObject action_Btn;

    /// <summary>
    /// Entry that the action button acts on; OnClickFunction calls ActionMove on its QuenchObj, so
    /// it has to be set through SetSelectSoul before that button is pressed.
    /// </summary>
    public GameObject SelectSoul;

    /// <summary>
    /// Set by StatusToReplace and cleared by both tab switches, so any tab change drops a pending
    /// replace.
    /// </summary>
    public bool StatusReplace = false;
    private int replaceItem;
    private string replaceItemID;

    public GameObject helpBtnObj;

    public GameObject powerShow_Obj;

    Dictionary<string, Rule_Description_Setting_Data> rule_description_setting;
    Dictionary<string, Quality_Disp_Data> m_QualityDispData;
    Dictionary<string, Soul_Number_Data> m_SoulNumberData;
    Dictionary<string, Soul_Quench_Data> m_SoulQuenchData;
    Dictionary<string, Soul_Elc_Data> m_SoulElcData;
    Dictionary<string, Character_Data> m_CharacterData;
    Dictionary<string, Soul_Star_Data> m_SoulStarData;
    Dictionary<string, Item_Data> m_ItemData;

    /// <summary>
    /// Anchored position that the portrait is reset to each time the focused character changes.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-140, -34);
    /// <summary>
    /// Collects the master data entries requested in In so that Out can hand the same list to
    /// ResetMasterData.
    /// </summary>
    List<MasterData> m_ResetList = new List<MasterData>();

    private int changeSpace = 0;
    public int originUnit_id;
    /// <summary>
    /// Set together with originUnit_id by StatusToReplace: the soul picked for replacing and the
    /// unit it came from.
    /// </summary>
    public string change_soul_id;

    /// <summary>
    /// Every button routes to the one handler, which tells them apart by reference.
    /// </summary>
    private void Start()
    {
        EventListener.Get(rightTab1_Obj).onClick = OnClickFunction;
        EventListener.Get(rightTab2_Obj).onClick = OnClickFunction;
        EventListener.Get(action_Btn).onClick = OnClickFunction;
        EventListener.Get(quenchTab1_Obj).onClick = OnClickFunction;
        EventListener.Get(quenchTab2_Obj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// Only the first argument is read, as the unit id to focus; LoadInt falls back to 0, which
    /// OnGetSoulList treats as "pick the first party member".
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        nowFocusCharacter = Utility.LoadInt(_data[0], 0);
    }

    /// <summary>
    /// Tables are fetched before the soul list request, because OnGetSoulList and everything it
    /// calls index these dictionaries; base.In is deferred until the list and background have both
    /// arrived.
    /// </summary>
    public override void In()
    {
        rule_description_setting = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Rule_Description_Setting_Data>>(MasterData.rule_description_setting_data, m_ResetList);
        m_QualityDispData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(MasterData.quality_disp_data, m_ResetList);
        m_SoulNumberData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Soul_Number_Data>>(MasterData.soul_number_data, m_ResetList);
        m_SoulQuenchData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Soul_Quench_Data>>(MasterData.soul_quench_data, m_ResetList);
        m_SoulElcData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Soul_Elc_Data>>(MasterData.soul_elc_data, m_ResetList);
        m_SoulStarData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Soul_Star_Data>>(MasterData.soul_star_data, m_ResetList);
        m_CharacterData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(MasterData.character_data, m_ResetList);
        m_ItemData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data, m_ResetList);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Soul_List(OnGetSoulList, true, null);

        // Each entry restarts on the exclusive tab; the actual tab content is drawn later through
        // SetMainCharacterInfo.
        tabType = 1;
        Utility.GetComponent<Text>(rightTab1_Obj, "Tab_Text").text = Localization.GetString("030000004");
        Utility.GetComponent<Text>(rightTab2_Obj, "Tab_Text").text = Localization.GetString("030000005");
        Utility.GetComponent<Text>(quenchTab1_Obj, "Tab_Text").text = Localization.GetString("030000019");
        Utility.GetComponent<Text>(quenchTab2_Obj, "Tab_Text").text = Localization.GetString("030000020");

    }
    /// <summary>
    /// Called when the soul list request finishes; it builds the whole view, then loads the
    /// background and only then runs base.In, so the panel opens with content already filled.
    /// </summary>
    private void OnGetSoulList(bool isSuccess, int errorCode, object mobj)
    {
        if (nowFocusCharacter == 0)
        {
            nowFocusCharacter = Utility.LoadInt(MonoBehaviourSingleton<GameManager>.Instance.GetFirstCharIdInUseParty(), 0);
        }
        SetMainCharacterInfo(nowFocusCharacter);

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("gacha_bg", Bg_RawImage, delegate {
            base.In();
        });
    }

    /// <summary>
    /// Clears textures and returns pooled rows and quench entries to their pools before the panel
    /// is hidden.
    /// </summary>
    protected override void OnOut()
    {
        Bg_RawImage.texture = null;
        character_RawImage.texture = null;

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLUSVALUEOBJ, plusValueList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(QUENCHSOUL, quenchSoulobjList);

        // Sprites on the bonus rows are also cleared so that pooled objects do not keep icon
        // references.
        foreach(GameObject obj in plusValueList)
        {
            Utility.GetComponent<Image>(obj, "TypeIcon_Image").sprite = null;
        }
    }

    /// <summary>
    /// Releases the master tables gathered in In and the stat manager's data before handing control
    /// to the base class.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
        MonoBehaviourSingleton<CharacterStatManager>.Instance.ResetMasterData();
        base.Out(action);
    }

    /// <summary>
    /// Sets the two tab red dots from CheckRed for the focused character: index 0 drives the
    /// exclusive tab and index 1 drives the quench tab.
    /// </summary>
    public void checkTabRedPoint()
    {
        exclusiveRed_obj.SetActive(CheckRed(nowFocusCharacter.ToString())[0]);

        quenchRed_obj.SetActive(CheckRed(nowFocusCharacter.ToString())[1]);
    }

    #region --SetMainCharacter--
    /// <summary>
    /// Rebuilds everything that depends on the focused character: replace mask, red dots, portrait,
    /// name, soul slots, bonus rows and the current tab. Both tabs and CheckRed index dictionaries
    /// by this id, so it must exist in the character, soul elc and soul quench tables.
    /// </summary>
    public void SetMainCharacterInfo(int unit_id)
    {
        // Hiding the mask here ends any replace state set up by StatusToReplace for the previous
        // character.
        alphaMask_Image.SetActive(false);

        // The portrait stays hidden until LoadCharacter's callback reports that its texture is
        // ready, so a stale image is not shown while the new one loads.
        character_RawImage.gameObject.SetActive(false);

        nowFocusCharacter = unit_id;
        checkTabRedPoint();
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(GamePanelType.Soul, PanelType.Bottom).RefreshAllCharsRedPoint();

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(Utility.LoadString(nowFocusCharacter, string.Empty), character_RawImage, delegate
        {
            character_RawImage.gameObject.SetActive(true);
        });
        character_RawImage.GetComponent<RectTransform>().anchoredPosition = defaultPosi;
        MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.wide, unit_id.ToString(), character_RawImage);
        // Name is the localized character name plus the quality tag for the unit's quality level,
        // and the tag is appended only when Utility.StringCheck accepts it.
        string tempName = Localization.GetString(m_CharacterData[Utility.LoadString(nowFocusCharacter, string.Empty)].name.ToString());
        string qualityTag = m_QualityDispData[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[Utility.LoadString(nowFocusCharacter, string.Empty)].quality_lv.ToString()].quality_tag;
        characterName_Text.text = tempName + (Utility.StringCheck(qualityTag) == true ?  qualityTag : string.Empty);
        // Text color comes from the same quality row: its equip_frame is cast to CharacterQuality
        // and looked up in CONST.characterQualityDic.
        characterName_Text.color = CONST.characterQualityDic[(CharacterQuality)m_QualityDispData[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[Utility.LoadString(nowFocusCharacter, string.Empty)].quality_lv.ToString()].equip_frame];
        soulPlus_Text.text = Localization.GetString("030000013");

        // Each slot takes one of three looks. A filled slot shows its soul. An empty slot below
        // the player's soul_number is open. An empty slot at or past that index is locked and
        // shows the user level from m_SoulNumberData keyed by slot number; for example, with
        // soul_number 3, empty index 4 is locked and reads key "5".
        for (int idx = 0; idx < MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulData(nowFocusCharacter).Length; idx++)
        {
            if (MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulData(nowFocusCharacter)[idx] != null)
            {
                SoulBoard_Obj[idx].GetComponent<SoulBoardObj>().SetInfo(true, MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulData(nowFocusCharacter)[idx], 0, idx + 1);
            }
            else
            {
                if (idx < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_number)
                {
                    SoulBoard_Obj[idx].GetComponent<SoulBoardObj>().SetInfo(true, null, 0, idx + 1);
                }
                else
                {
                    SoulBoard_Obj[idx].GetComponent<SoulBoardObj>().SetInfo(false, null, m_SoulNumberData[(idx + 1).ToString()].user_lv, idx + 1);
                }
            }
        }

        PopulateAddValue();

        // Reapplying the stored tab redraws its exclusive or quench content for the new character.
        SwitchTabType(tabType);
    }
    #endregion

    #region --AddValue--
    /// <summary>
    /// Replaces the bonus rows with one per entry of the unit's summed soul values. Each row gets
    /// the type name, an icon whose sprite name is CONST.FIGHTING_ICON_DEFAULT_NAME followed by the
    /// value type, and the formatted value prefixed with "+".
    /// </summary>
    void PopulateAddValue()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLUSVALUEOBJ, plusValueList);
        foreach (int key in MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulValueData(nowFocusCharacter).Keys)
        {
            GameObject tempObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PLUSVALUEOBJ, plusValue_Obj, plusValueList);
            Utility.GetComponent<Text>(tempObj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulValueData(nowFocusCharacter)[key].value_type);
            Utility.GetComponent<Image>(tempObj, "TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulValueData(nowFocusCharacter)[key].value_type);
            Utility.GetComponent<Text>(tempObj, "Value_Text").text = ("+" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulValueData(nowFocusCharacter)[key].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulValueData(nowFocusCharacter)[key].value_addition, false));
            tempObj.SetActive(true);
        }
    }
    #endregion
    #region --Quench--
    /// <summary>
    /// Fills the quench grid for the focused character. For each item id in each rank group it
    /// picks one owned soul to show. A soul equipped on this character gets status 5. Failing that,
    /// the highest-star unequipped copy gets 1 if a slot is free or 3 if not. Failing that, the
    /// highest-star copy on any unit gets 2 or 4. With no copy owned, a star-0 placeholder with
    /// status 0 is shown.
    /// </summary>
    void SetQuench()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(QUENCHSOUL, quenchSoulobjList);

        int count = 0;
        // count advances once per rank group rather than once per soul, so every soul of a group
        // is parented under the same quenchSoulList container.
        foreach (string rankKey/*Eng || normal*/ in m_SoulQuenchData[nowFocusCharacter.ToString()].data_list.Keys)
        {
            foreach (string soul_item_id in m_SoulQuenchData[nowFocusCharacter.ToString()].data_list[rankKey].eng_quench)
            {
                Player_Get_Soul_List.Soul_Data tempData = new Player_Get_Soul_List.Soul_Data();
                int tempStatus = 0;
                int replaceStarCount = -1;
                // If several matching souls sit on this character, the last one enumerated is
                // kept.
                foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].item_id == soul_item_id && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].unit_id == nowFocusCharacter)
                    {
                        tempData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key];
                        tempStatus = 5;
                    }
                }

                // Reached only when no soul on this character matched, judged by tempData still
                // lacking an item_id that StringCheck accepts.
                if (Utility.StringCheck(tempData.item_id) == false)
                {
                    foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
                    {
                        // The strict star comparison keeps the first copy met among those with the
                        // highest star; for example, unequipped copies of 2 and 4 stars end with
                        // the 4-star copy and replaceStarCount 4.
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].item_id == soul_item_id && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].unit_id == 0 && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].star > replaceStarCount)
                        {
                            //soul could be replace & higher star than before
                            tempData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key];
                            replaceStarCount = tempData.star;
                            if (DataManager.Instance.isSoulEmptySpace(nowFocusCharacter))
                            {   //space exist
                                tempStatus = 1;
                            }
                            else
                            {   // no space
                                tempStatus = 3;
                            }
                        }
                    }
                }

                // Only reached when neither pass above found a copy, so replaceStarCount is still
                // -1 here and the highest-star copy among all owners wins.
                if (Utility.StringCheck(tempData.item_id) == false)
                {
                    foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].item_id == soul_item_id)
                        {
                            //soul could be replace & higher star than before
                            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].star <= replaceStarCount)
                            {
                                continue;
                            }

                            tempData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key];
                            replaceStarCount = tempData.star;
                            if (DataManager.Instance.isSoulEmptySpace(nowFocusCharacter))
                            {   //space exist
                                tempStatus = 2;
                            }
                            else
                            {   // no space
                                tempStatus = 4;
                            }
                        }
                    }
                }

                // No copy is owned, so a placeholder carrying only the master item id is shown
                // with star 0 and status 0.
                if (Utility.StringCheck(tempData.item_id) == false)
                {
                    tempData.item_id = soul_item_id;
                    tempData.star = 0;
                    tempStatus = 0;
                }
                SpawnQuench(tempStatus, tempData, count);
            }
            count++;
        }

        // After spawning, the sub tab and both power panels are redrawn for the kept group, and
        // the scroll view returns to its top.
        SwitchQuenchTabType(quenchTabType);
        SetQuenchPower(nowQuenchGroup);
        SetStarPower(nowQuenchGroup);
        mQuenchScroll.verticalNormalizedPosition = 1.0f;
    }

    /// <summary>
    /// Fills the three quench power texts for a group, labelled with tiers 2, 3 and 4, and
    /// brightens only the tier equal to GetQuenchPowerCount. For example, a count of 3 makes the
    /// second text white and the others gray; any count outside 2 to 4 grays all three. -1 leaves
    /// the texts as they were.
    /// </summary>
    public void SetQuenchPower(int quenchGrouptype)
    {
        if (quenchGrouptype != -1)
        {
            //update power by group type
            quenchPower_Text[0].text = Localization.GetString("030000021", new object[] { 2 }) + MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[0].value_type) +
                                                MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[0].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[0].value_addition, false);
            quenchPower_Text[1].text = Localization.GetString("030000021", new object[] { 3 }) + MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[1].value_type) +
                                                MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[1].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[1].value_addition, false);
            quenchPower_Text[2].text = Localization.GetString("030000021", new object[] { 4 }) + MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[2].value_type) +
                                                MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[2].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[2].value_addition, false);

            //update bright for power type
            switch (MonoBehaviourSingleton<DataManager>.Instance.GetQuenchPowerCount(nowFocusCharacter, quenchGrouptype))
            {
                case 2:
                    quenchPower_Text[0].color = Color.white;
                    quenchPower_Text[1].color = Color.gray;
                    quenchPower_Text[2].color = Color.gray;
                    break;
                case 3:
                    quenchPower_Text[0].color = Color.gray;
                    quenchPower_Text[1].color = Color.white;
                    quenchPower_Text[2].color = Color.gray;
                    break;
                case 4:
                    quenchPower_Text[0].color = Color.gray;
                    quenchPower_Text[1].color = Color.gray;
                    quenchPower_Text[2].color = Color.white;
                    break;
                default:
                    quenchPower_Text[0].color = Color.gray;
                    quenchPower_Text[1].color = Color.gray;
                    quenchPower_Text[2].color = Color.gray;
                    break;
            }
        }
    }

    /// <summary>
    /// Fills the three star power texts using the thresholds from GetStar_DataKey, then brightens
    /// the tier that the group's star count falls in. With thresholds 5, 10 and 15, a star count of
    /// 12 is at least 10 and below 15, so the second text is white; a count below 5 grays all
    /// three. -1 leaves the texts as they were.
    /// </summary>
    public void SetStarPower(int quenchGrouptype)
    {
        if (quenchGrouptype != -1)
        {
            // Thresholds are read in ascending order by the range checks below, and at least three
            // are needed because indices 0 to 2 are used.
            int[] tempKeyInt = MonoBehaviourSingleton<DataManager>.Instance.GetStar_DataKey(nowFocusCharacter, quenchGrouptype);
            //update power by group type
            starPower_Text[0].text = Localization.GetString("030000022", new object[] { tempKeyInt[0] }) +
                                                MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[0].value_type) +
                                                MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[0].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[0].value_addition, false);
            starPower_Text[1].text = Localization.GetString("030000022", new object[] { tempKeyInt[1] }) +
                                                MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[1].value_type) +
                                                MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[1].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[1].value_addition, false);
            starPower_Text[2].text = Localization.GetString("030000022", new object[] { tempKeyInt[2] }) +
                                                MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[2].value_type) +
                                                MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[2].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[2].value_addition, false);

            //update bright for star type
            if (MonoBehaviourSingleton<DataManager>.Instance.GetQuenchStarCount(nowFocusCharacter, quenchGrouptype) >= tempKeyInt[0] && MonoBehaviourSingleton<DataManager>.Instance.GetQuenchStarCount(nowFocusCharacter, quenchGrouptype) < tempKeyInt[1])
            {
                starPower_Text[0].color = Color.white;
                starPower_Text[1].color = Color.gray;
                starPower_Text[2].color = Color.gray;
            }
            else if (MonoBehaviourSingleton<DataManager>.Instance.GetQuenchStarCount(nowFocusCharacter, quenchGrouptype) >= tempKeyInt[1] && MonoBehaviourSingleton<DataManager>.Instance.GetQuenchStarCount(nowFocusCharacter, quenchGrouptype) < tempKeyInt[2])
            {
                starPower_Text[0].color = Color.gray;
                starPower_Text[1].color = Color.white;
                starPower_Text[2].color = Color.gray;
            }
            else if (MonoBehaviourSingleton<DataManager>.Instance.GetQuenchStarCount(nowFocusCharacter, quenchGrouptype) >= tempKeyInt[2])
            {
                starPower_Text[0].color = Color.gray;
                starPower_Text[1].color = Color.gray;
                starPower_Text[2].color = Color.white;
            }
            else
            {
                starPower_Text[0].color = Color.gray;
                starPower_Text[1].color = Color.gray;
                starPower_Text[2].color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Takes a pooled entry, moves it under its rank group container and names it after the item
    /// id. It passes the chosen soul and status to the entry's QuenchObj, then invokes that entry's
    /// OnClick right after the info is set.
    /// </summary>
    void SpawnQuench(int status, Player_Get_Soul_List.Soul_Data soul_item, int index)
    {
        GameObject tempObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(QUENCHSOUL, quenchSoul_Obj, quenchSoulobjList);
        tempObj.transform.SetParent(quenchSoulList[index].transform);
        tempObj.name = soul_item.item_id;
        tempObj.GetComponent<QuenchObj>().SetQuenchInfo(soul_item, status);
        tempObj.GetComponent<QuenchObj>().OnClick();
        tempObj.SetActive(true);
    }

    /// <summary>
    /// Deselects every spawned quench entry.
    /// </summary>
    public void CloseAllQuenchSelect()
    {
        foreach (GameObject quenchObj in quenchSoulobjList)
        {
            quenchObj.GetComponent<QuenchObj>().SetSelect(false);
        }
    }

    public void SetSelectSoul(GameObject mselectobj)
    {
        SelectSoul = mselectobj;
    }
    #endregion

    #region --Exclusive--
    /// <summary>
    /// Fills the exclusive cards using the same selection rules and status codes as SetQuench, but
    /// over the item ids of m_SoulElcData for the focused character. Each item goes to the next
    /// card in exclusive_Obj, so the cards are matched by enumeration order.
    /// </summary>
    void SetExclusive()
    {
        int count = 0;
        foreach (string soul_item_id in m_SoulElcData[nowFocusCharacter.ToString()].soul_data.Keys)
        {
            Player_Get_Soul_List.Soul_Data tempData = new Player_Get_Soul_List.Soul_Data();
            int tempStatus = 0;
            int replaceStarCount = -1;
            foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].item_id == soul_item_id && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].unit_id == nowFocusCharacter)
                {
                    tempData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key];
                    tempStatus = 5;
                }
            }

            if (Utility.StringCheck(tempData.item_id) == false)
            {
                foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].item_id == soul_item_id && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].unit_id == 0 && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].star > replaceStarCount)
                    {
                        //soul could be replace & higher star than before
                        tempData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key];
                        // Strict comparison keeps the first copy met among the highest-star
                        // unequipped copies.
                        replaceStarCount =  tempData.star;
                        if (DataManager.Instance.isSoulEmptySpace(nowFocusCharacter))
                        {   //space exist
                            tempStatus = 1;
                        }
                        else
                        {   // no space
                            tempStatus = 3;
                        }
                    }
                }
            }

            if (Utility.StringCheck(tempData.item_id) == false)
            {
                // replaceStarCount is still -1 when this pass runs, so the highest-star copy held
                // by any unit is chosen.
                foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].item_id == soul_item_id)
                    {
                        //soul could be replace & higher star than before
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].star <= replaceStarCount)
                        {
                            continue;
                        }

                        tempData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key];
                        replaceStarCount = tempData.star;
                        if (DataManager.Instance.isSoulEmptySpace(nowFocusCharacter))
                        {   //space exist
                            tempStatus = 2;
                        }
                        else
                        {   // no space
                            tempStatus = 4;
                        }
                    }
                }
            }

            if (Utility.StringCheck(tempData.item_id) == false)
            {
                tempData.item_id = soul_item_id;
                tempData.star = 0;
                tempStatus = 0;
            }

            exclusive_Obj[count].GetComponent<ExclusiveObj>().SetInfo(nowFocusCharacter, tempData, tempStatus);
            count++;
        }
    }
    #endregion

    #region --SwitchTab--
    /// <summary>
    /// Stores the tab, drops any pending replace and shows only the chosen tab's header and body.
    /// Sibling index 2 for the active tab and 0 for the other puts the active one later in draw
    /// order, so it renders above. It then rebuilds that tab's content; values other than 1 or 2
    /// only hide both tabs.
    /// </summary>
    void SwitchTabType(int type)
    {
        tabType = type;
        StatusReplace = false;
        exclusiveTab_Obj.SetActive(type == 1);
        exclusiveMain_Obj.SetActive(type == 1);
        quenchTab_Obj.SetActive(type == 2);
        quenchMain_Obj.SetActive(type == 2);

        switch (type)
        {
            case 1:
                Utility.GetComponent<Image>(rightTab1_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME);
                Utility.GetComponent<Image>(rightTab2_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
                rightTab1_Obj.transform.SetSiblingIndex(2);
                rightTab2_Obj.transform.SetSiblingIndex(0);
                SetExclusive();
                break;
            case 2:
                Utility.GetComponent<Image>(rightTab1_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
                Utility.GetComponent<Image>(rightTab2_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME);
                rightTab1_Obj.transform.SetSiblingIndex(0);
                rightTab2_Obj.transform.SetSiblingIndex(2);
                SetQuench();
                break;
        }
    }

    /// <summary>
    /// Switches between quench power (1) and star power (2) panels and drops any pending replace.
    /// Only the tab look changes here; the texts themselves come from SetQuenchPower and
    /// SetStarPower.
    /// </summary>
    void SwitchQuenchTabType(int type)
    {
        quenchTabType = type;
        StatusReplace = false;
        quenchPower_Obj.SetActive(type == 1);
        starPower_Obj.SetActive(type == 2);
        switch (type)
        {
            case 1:
                Utility.GetComponent<Image>(quenchTab1_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME);
                Utility.GetComponent<Image>(quenchTab2_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
                quenchTab1_Obj.transform.SetSiblingIndex(2);
                quenchTab2_Obj.transform.SetSiblingIndex(0);
                break;
            case 2:
                Utility.GetComponent<Image>(quenchTab1_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
                Utility.GetComponent<Image>(quenchTab2_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME);
                quenchTab1_Obj.transform.SetSiblingIndex(0);
                quenchTab2_Obj.transform.SetSiblingIndex(2);
                break;
        }
    }
    #endregion

    #region --Button--
    /// <summary>
    /// Enters replace state for a soul held by another unit and shows the alpha mask. The state
    /// lasts until a tab switch clears the flag or SetMainCharacterInfo hides the mask.
    /// </summary>
    public void StatusToReplace(int origin_unit_id, string soul_id)
    {
        originUnit_id = origin_unit_id;
        change_soul_id = soul_id;
        StatusReplace = true;

        alphaMask_Image.SetActive(true);
    }

    private void OnClickFunction(GameObject btn)
    {
        // Action and help buttons play the common sound; all tab buttons play the tab sound.
        string se_id = btn == action_Btn || btn == helpBtnObj ? CONST.SE_Common : CONST.SE_Tab;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se_id);

        if (btn == rightTab1_Obj)
        {
            SwitchTabType(1);
        }
        else if (btn == rightTab2_Obj)
        {
            SwitchTabType(2);
        }
        else if (btn == action_Btn)
        {
            SelectSoul.GetComponent<QuenchObj>().ActionMove();
        }
        else if (btn == quenchTab1_Obj)
        {
            SwitchQuenchTabType(1);
        }
        else if (btn == quenchTab2_Obj)
        {
            SwitchQuenchTabType(2);
        }else if (btn == helpBtnObj)
        {
            // The tutorial popup is used when rule descriptions exist under the soul panel's enum
            // name; otherwise an information popup with a fixed text key is shown.
            if (rule_description_setting.ContainsKey(GamePanelType.Soul.ToString()))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Tutorials, GamePanelType.Soul);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Tutorials);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, "030000023");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
            }
            
        }
    }

    /// <summary>
    /// Maps the status codes chosen in SetQuench and SetExclusive to the action button's label,
    /// background sprite and tint. Statuses 1 and 2 share the blue look, and 3 and 4 share the
    /// yellow one with a different label. Status 0 only grays the button with the status 1 label,
    /// keeping its previous sprite. Other values change nothing.
    /// </summary>
    public void SetQuenchActionBtn(int status)
    {
        switch (status)
        {
            case 0:
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000006");
                Utility.SetColor(action_Btn.transform, Color.gray, null);
                break;
            case 1:
            case 2:
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000006");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                Utility.SetColor(action_Btn.transform, Color.white, null);
                break;
            case 3:
            case 4:
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000026");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
                Utility.SetColor(action_Btn.transform, Color.white, null);
                break;
            case 5:
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000007");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
                Utility.SetColor(action_Btn.transform, Color.white, null);
                break;
        }
    }

    /// <summary>
    /// Snaps the scrolled grid to the nearest of three stops and records which group is centered.
    /// Above -70 it snaps to -30 as group 2, below -155 to -199 as group 0, and otherwise to -115
    /// as group 1; for example, y of -100 becomes -115 and group 1. Power texts are only rebuilt
    /// when the group changes, and because nowQuenchGroup starts at -1 the first snap always
    /// rebuilds them.
    /// </summary>
    public void SetQuenchPosition()
    {
        if (quenchGrid_Obj.transform.localPosition.y > -70)
        {
            quenchGrid_Obj.transform.localPosition = new Vector3(quenchGrid_Obj.transform.localPosition.x, -30, quenchGrid_Obj.transform.localPosition.z);
            quenchGroup = 2;
        }
        else if (quenchGrid_Obj.transform.localPosition.y < -155)
        {
            quenchGrid_Obj.transform.localPosition = new Vector3(quenchGrid_Obj.transform.localPosition.x, -199, quenchGrid_Obj.transform.localPosition.z);
            quenchGroup = 0;
        }
        else
        {
            quenchGrid_Obj.transform.localPosition = new Vector3(quenchGrid_Obj.transform.localPosition.x, -115, quenchGrid_Obj.transform.localPosition.z);
            quenchGroup = 1;
        }
        if (quenchGroup != nowQuenchGroup)
        {
            nowQuenchGroup = quenchGroup;
            SetQuenchPower(nowQuenchGroup);
            SetStarPower(nowQuenchGroup);
        }
    }

    /// <summary>
    /// Returns two red-dot flags for a unit; unitID must parse as an int and be a key in both soul
    /// tables. First it lists the item ids already equipped on that unit. Index 0 is then true when
    /// the player holds an unequipped soul whose id is in the unit's exclusive list but not yet
    /// equipped on it, and index 1 applies the same test to every id across the unit's quench rank
    /// groups.
    /// </summary>
    public bool[] CheckRed(string unitID)
    {
        bool[] redArray = new bool[2];
        List<string> tempQuenchExStatusList = new List<string>();
        foreach (string soul_item_id in m_SoulElcData[unitID].soul_data.Keys)
        {
            foreach(Player_Get_Soul_List.Soul_Data key in MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulData(int.Parse(unitID)))
            {
                if (key != null)
                {
                    tempQuenchExStatusList.Add(key.item_id);
                }
            }
        }
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
        {
            foreach (string soul_item_id in m_SoulElcData[unitID].soul_data.Keys)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].item_id == soul_item_id && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].unit_id == 0 && !tempQuenchExStatusList.Contains(soul_item_id))
                {
                    redArray[0] = true;
                    break;
                }
            }
        }

        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
        {
            foreach (string rankKey/*Eng || normal*/ in m_SoulQuenchData[unitID].data_list.Keys)
            {
                foreach (string soul_item_id in m_SoulQuenchData[unitID].data_list[rankKey].eng_quench)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].item_id == soul_item_id && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[key].unit_id == 0 && !tempQuenchExStatusList.Contains(soul_item_id))
                    {
                        redArray[1] = true;
                        break;
                    }
                }
            }
        }

        return redArray;
    }
    #endregion

    /// <summary>
    /// Forwards the previous value and the increase to the power-up display with its remaining
    /// options off.
    /// </summary>
    public void ShowPowerUpShow(int before,int plusvalue)
    {
        powerShow_Obj.GetComponent<PowerUpShow>().ShowPower(before, plusvalue,false, null);
    }
}
