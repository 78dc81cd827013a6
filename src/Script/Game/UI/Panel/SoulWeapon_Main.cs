/*
 * Drives a Unity panel where the player views one character's soul weapon slots and their combined
 * bonuses, browses every owned soul weapon in a pooled grid, and equips, removes or combines the
 * selected weapon. In loads the master tables, then the background, then the server list, and
 * OnGetLngList fills the character side before the base entry runs. Selecting a weapon stores it
 * in mFocusData, and CheckStatus turns its owner and the slot space into focusStatus, which
 * SetButtonStatus and OnClickFunction both read. Equip and remove requests go to GameAPI, and
 * their callbacks write the result into the local list and slot data before redrawing the boards,
 * the grid and the selection.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoulWeapon_Main : GamePanel {

    public RawImage bg_RawImage;
    public RawImage character_RawImage;
    public Text characterName_Text;
    /// <summary>
    /// Unit id of the character whose slots are shown; 0 means none is chosen yet, and OnGetLngList
    /// then falls back to the first character of the party in use.
    /// </summary>
    public int nowFocusCharacter = 0;
    public GameObject alphaMask_Image;
    public GameObject soulWeaponList_Obj;

    /// <summary>
    /// Grid items spawned from the pool under SOULWEAPONLISTOBJ; each item keeps its own data key
    /// and list index, which PopulateWeapon(false) reuses to refresh it in place.
    /// </summary>
    private List<GameObject> soulWeaponList = new List<GameObject>();
    public const string SOULWEAPONLISTOBJ = "soulWeaponList_Obj";
    public GameObject RootMove;
    public GameObject[] soulWeaponBoard_Obj = new GameObject[6];
    public LayoutGroup mLayout;
    public GameObject remove_Btn;
    public GameObject equip_Btn;
    public GameObject combine_Btn;
    /// <summary>
    /// Weapon selected in the grid, or null when nothing is selected; CheckStatus, the click
    /// handlers and all equip callbacks read its id, unit_id, space, item_id and lv.
    /// </summary>
    public APIClass.Player_Get_Lng_List.Lng_Data mFocusData = null;
    public Text weaponName_Text;
    public GameObject nowEquipOn_Obj;
    public GameObject plusValue_Obj;
    /// <summary>
    /// Button mode for the selection: -1 nothing selected, 0 unequipped with a free slot, 1
    /// unequipped with no free slot, 2 on the shown character, 3 on another character with a free
    /// slot here, 4 on another character with no free slot here.
    /// </summary>
    public int focusStatus = -1;
    /// <summary>
    /// Set while the alpha mask covers the panel after ReplaceMove, and cleared by RefreshInfo and
    /// CloseReplaceMove.
    /// </summary>
    public bool inReplace = false;
    /// <summary>
    /// Number of entries in the server list after the last full grid rebuild.
    /// </summary>
    public int maxCount = 0;
    public Text infoTitle_Text;
    public GameObject totalPlusValue_Obj;
    List<GameObject> totalPlusValueList = new List<GameObject>();
    private const string TOTALPLUSVALUEOBJ = "totalPlusValue_Obj";
    /// <summary>
    /// Anchored position the character image is reset to each time a character is shown.
    /// </summary>
    Vector2 defaultPosi = new Vector2(-140, -34);

    public GameObject sort_Btn;
    public GameObject sortMask_Obj;
    bool isOpenSort = false;
    public GameObject sortlist_obj;
    public GameObject allSort_Btn;
    public GameObject lvSort_Btn;
    public GameObject helpBtnObj;

    Dictionary<string, MasterClass.Soul_Weapon_Data> m_SoulWeaponData;
    Dictionary<string, MasterClass.Item_Data> m_ItemData;
    Dictionary<string, MasterClass.Quality_Disp_Data> m_QualityDispData;
    Dictionary<string, MasterClass.Character_Data> m_CharacterData;
    Dictionary<string, MasterClass.Soul_Number_Data> m_SoulWeaponNumberData;
    Dictionary<string, MasterClass.Rule_Description_Setting_Data> rule_description_setting;
    MasterClass.Game_Settings_Table_Data m_GameSettingsTableData;

    /// <summary>
    /// Every master table loaded in In is recorded here so that Out can release the same set.
    /// </summary>
    List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();
    public GameObject powerShow_Obj;

    /// <summary>
    /// Wires every button, the alpha mask and the sort controls once, and sets their labels. The
    /// sort button and the sort mask share OnClickSort, so clicking either one toggles the list.
    /// </summary>
    private void Start() {
        EventListener.Get(remove_Btn).onClick = OnClickFunction;
        Utility.GetComponent<Text>(remove_Btn, "Title_Text").text = Localization.GetString("030000007");
        EventListener.Get(equip_Btn).onClick = OnClickFunction;
        Utility.GetComponent<Text>(equip_Btn, "Title_Text").text = Localization.GetString("030000006");
        EventListener.Get(combine_Btn).onClick = OnClickFunction;
        Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");

        infoTitle_Text.text = Localization.GetString("030000025");

        Utility.GetComponent<Text>(allSort_Btn, "Btn_Text").text = Localization.GetString("020000001");   //全部
        Utility.GetComponent<Text>(lvSort_Btn, "Btn_Text").text = Localization.GetString("036000045");   //等級

        EventListener.Get(alphaMask_Image).onClick = OnClickFunction;
        EventListener.Get(sort_Btn).onClick = OnClickSort;
        EventListener.Get(sortMask_Obj).onClick = OnClickSort;
        EventListener.Get(allSort_Btn).onClick = OnClickSortBtn;
        EventListener.Get(lvSort_Btn).onClick = OnClickSortBtn;

        EventListener.Get(helpBtnObj).onClick = OnClickFunction;

    }

    /// <summary>
    /// Fetches the master tables first, because SetMainCharacterInfo and WeaponSelect index them as
    /// soon as data arrives. The server list request waits for the background load, and the
    /// selection and buttons are cleared at the same point so the panel never opens with stale
    /// focus.
    /// </summary>
    public override void In() {
        m_SoulWeaponData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Weapon_Data>>(ENUM.MasterData.soul_weapon_data, m_ResetList);
        m_ItemData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, m_ResetList);
        m_QualityDispData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, m_ResetList);
        m_CharacterData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, m_ResetList);
        m_SoulWeaponNumberData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Number_Data>>(ENUM.MasterData.soul_weapon_number_data, m_ResetList);
        m_GameSettingsTableData = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, m_ResetList);
        rule_description_setting = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, m_ResetList);
        AssetBundleManager.Instance.LoadBackground("gacha_bg", bg_RawImage, () => {
            GameAPI.Instance.Player_Get_Lng_List(this.OnGetLngList, true, null);
            weaponName_Text.text = string.Empty;
            nowEquipOn_Obj.SetActive(false);
            plusValue_Obj.SetActive(false);
            focusStatus = -1;
            SetButtonStatus();
        });
    }

    /// <summary>
    /// Runs when the server list arrives; base.In is called only on success, so a failed request
    /// leaves the panel unopened.
    /// </summary>
    void OnGetLngList(bool isSuccess, int errorCode, object mobj) {
        if (isSuccess) {
            if (nowFocusCharacter == 0) {
                nowFocusCharacter = Utility.LoadInt(GameManager.Instance.GetFirstCharIdInUseParty(), 0);
            }
            SetMainCharacterInfo(nowFocusCharacter);
            base.In();
        }
    }

    /// <summary>
    /// Drops the textures and returns both pooled lists, so the next In starts from empty lists and
    /// a closed sort menu.
    /// </summary>
    protected override void OnOut() {
        isOpenSort = false;
        character_RawImage.texture = null;
        bg_RawImage.texture = null;
        PoolManager.Instance.DespawnList(SOULWEAPONLISTOBJ, soulWeaponList);
        PoolManager.Instance.DespawnList(TOTALPLUSVALUEOBJ, totalPlusValueList);
    }

    /// <summary>
    /// Releases exactly the master tables that In registered in m_ResetList before the base class
    /// handles the transition.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action) {
        MasterDataManager.Instance.ResetMasterData(m_ResetList);
        CharacterStatManager.Instance.ResetMasterData();
        base.Out(action);
    }

    /// <summary>
    /// Builds the full grid from the server list and scrolls back to the first row.
    /// </summary>
    protected override void OnIn() {
        PopulateWeapon(true);
        SetScorll(0);
    }

    /// <summary>
    /// Called before In to choose which character to show; a value that does not load as an int
    /// gives 0, which later falls back to the party's first character.
    /// </summary>
    public override void SetInfo(params object[] _data) {
        nowFocusCharacter = Utility.LoadInt(_data[0], 0);
    }

    /// <summary>
    /// Redraws the character image, the name and the six slot boards, then rebuilds the total bonus
    /// list. The name text gets the quality tag suffix only when that tag passes StringCheck, and
    /// its color comes from the quality row's equip_frame cast to a character quality.
    /// </summary>
    public void SetMainCharacterInfo(int unit_id) {
        APIClass.Player_Get_Lng_List.Lng_Data[] user_SoulWeapon_Datas = DataManager.Instance.GetUnitSoulWeaponData(nowFocusCharacter);

        character_RawImage.gameObject.SetActive(false);
        nowFocusCharacter = unit_id;
        AssetBundleManager.Instance.LoadCharacter(Utility.LoadString(nowFocusCharacter, string.Empty), character_RawImage, () => {
             character_RawImage.gameObject.SetActive(true);
        });
        character_RawImage.GetComponent<RectTransform>().anchoredPosition = defaultPosi;          
        GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.wide, nowFocusCharacter.ToString(), character_RawImage);
        string name = Localization.GetString(m_CharacterData[Utility.LoadString(nowFocusCharacter, string.Empty)].name.ToString());
        string qualityTag = m_QualityDispData[GameAPI.Instance.GetPlayer_Unit().unit_data[Utility.LoadString(nowFocusCharacter, string.Empty)].quality_lv.ToString()].quality_tag;
        characterName_Text.text = name + (Utility.StringCheck(qualityTag) ? qualityTag : string.Empty);
        characterName_Text.color = CONST.characterQualityDic[(ENUM.CharacterQuality)m_QualityDispData[GameAPI.Instance.GetPlayer_Unit().unit_data[Utility.LoadString(nowFocusCharacter, string.Empty)].quality_lv.ToString()].equip_frame];

        // One pass per slot: a filled slot shows its weapon, an empty slot below lng_number shows
        // as open, and any later slot shows as locked with the user level from the number table
        // keyed by the 1-based slot number. With lng_number 3, index 4 empty is locked and shows
        // the level in row "5". Each index needs a board in soulWeaponBoard_Obj.
        for (int i = 0; i < user_SoulWeapon_Datas.Length; i++) {
            if (user_SoulWeapon_Datas[i] != null) {
                soulWeaponBoard_Obj[i].GetComponent<SoulWeaponBoard>().SetInfo(true, 0, i + 1, user_SoulWeapon_Datas[i]);
            } else {
                if (i < GameAPI.Instance.GetPlayer_Get_Lng_List().lng_number) {
                    soulWeaponBoard_Obj[i].GetComponent<SoulWeaponBoard>().SetInfo(true, 0, i + 1, null);
                } else {
                    soulWeaponBoard_Obj[i].GetComponent<SoulWeaponBoard>().SetInfo(false, m_SoulWeaponNumberData[(i + 1).ToString()].user_lv, i + 1, null);
                }
            }
        }

        // Old bonus rows are returned first so they do not pile up, and then one row is spawned
        // for each value key of the character's combined soul weapon bonuses.
        PoolManager.Instance.DespawnList(TOTALPLUSVALUEOBJ, totalPlusValueList);
        foreach (int valueKey in DataManager.Instance.GetUnitSoulWeaponValueData(nowFocusCharacter).Keys) {
            GameObject plus = PoolManager.Instance.SpawnInList(TOTALPLUSVALUEOBJ, totalPlusValue_Obj, totalPlusValueList);
            plus.GetComponent<PlusvalueControl>().SetPlusValue(DataManager.Instance.GetUnitSoulWeaponValueData(nowFocusCharacter)[valueKey].value_type,
                                                DataManager.Instance.GetUnitSoulWeaponValueData(nowFocusCharacter)[valueKey].value_addition, 0f, true, false);
            plus.SetActive(true);
        }
    }

    /// <summary>
    /// With needSpawn true the grid is rebuilt in the key order of the server list and each item
    /// gets its running index. With false the existing items are refreshed in place with their own
    /// key and index, which keeps any sorted order after an equip or remove. The selection frame
    /// then follows mFocusData.
    /// </summary>
    public void PopulateWeapon(bool needSpawn) {
        if (needSpawn) {
            PoolManager.Instance.DespawnList(SOULWEAPONLISTOBJ, soulWeaponList);
            int dataIndex = 0;
            foreach (string dataKey in GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.Keys) {
                GameObject weaponList = PoolManager.Instance.SpawnInList(SOULWEAPONLISTOBJ, soulWeaponList_Obj, soulWeaponList);
                weaponList.GetComponent<SoulWeaponListObj>().SetInfo(GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[dataKey], dataIndex, dataKey);
                weaponList.SetActive(true);
                dataIndex += 1;
            }
            maxCount = GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.Count;
        } else {
            foreach (GameObject d in soulWeaponList) {
                string data_key = d.GetComponent<SoulWeaponListObj>().datakey;
                int index = d.GetComponent<SoulWeaponListObj>().listindex;
                d.GetComponent<SoulWeaponListObj>().SetInfo(GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[data_key], index, data_key);
            }
        }
        // Only the item whose weapon id matches the selection keeps its frame, and the grid
        // scrolls to that item's row.
        if (mFocusData != null) {
            foreach (GameObject d in soulWeaponList) {
                d.GetComponent<SoulWeaponListObj>().selectFrame_Obj.SetActive(false);
                if (d.GetComponent<SoulWeaponListObj>().mfocusdata.id == mFocusData.id) {
                    d.GetComponent<SoulWeaponListObj>().selectFrame_Obj.SetActive(true);
                    int temp = d.GetComponent<SoulWeaponListObj>().listindex;
                    SetScorll(temp);
                }
            }
        } else {
            foreach (GameObject d in soulWeaponList) {
                d.GetComponent<SoulWeaponListObj>().selectFrame_Obj.SetActive(false);
                SetScorll(0);
            }
        }
    }

    /// <summary>
    /// Redraws the slot boards for the given character and leaves replace mode, because a finished
    /// equip or remove ends any pending replace.
    /// </summary>
    public void RefreshInfo(int unitID) {
        nowFocusCharacter = unitID;
        SetMainCharacterInfo(nowFocusCharacter);
        alphaMask_Image.SetActive(false);
        inReplace = false;
    }

    /// <summary>
    /// Enters replace mode: the alpha mask covers the panel and a click on it leaves the mode
    /// through CloseReplaceMove. The confirm dialog is closed here because case 4 reaches this
    /// method from that dialog's confirm action.
    /// </summary>
    public void ReplaceMove() {
        alphaMask_Image.SetActive(true);
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        inReplace = true;
    }

    public void CloseReplaceMove() {
        alphaMask_Image.SetActive(false);
        inReplace = false;

    }

    /// <summary>
    /// With a weapon, highlights its grid item, fills the name, the owner and the bonus at its
    /// current level, then sets focusStatus through CheckStatus; with null it clears all of these
    /// and hides the buttons. The scroll row is 0 when no grid item matches the id.
    /// </summary>
    public void WeaponSelect(APIClass.Player_Get_Lng_List.Lng_Data mdata = null, bool setScroll = false) {
        if (mdata != null) {
            int temp = 0;
            foreach (GameObject d in soulWeaponList) {
                d.GetComponent<SoulWeaponListObj>().selectFrame_Obj.SetActive(false);
                if (d.GetComponent<SoulWeaponListObj>().mfocusdata.id == mdata.id) {
                    d.GetComponent<SoulWeaponListObj>().selectFrame_Obj.SetActive(true);
                    temp = d.GetComponent<SoulWeaponListObj>().listindex;
                }
            }
            mFocusData = mdata;
            weaponName_Text.text = Localization.GetString(m_ItemData[mdata.item_id].name);

            // A unit_id of 0 means the weapon is not equipped, so the owner block is hidden;
            // otherwise it shows the owner's name in that owner's quality color.
            if (mdata.unit_id == 0) {
                nowEquipOn_Obj.SetActive(false);
            } else {
                nowEquipOn_Obj.SetActive(true);
                Utility.GetComponent<Text>(nowEquipOn_Obj, "Title_Text").text = Localization.GetString("030000011");
                Utility.GetComponent<Text>(nowEquipOn_Obj, "Value_Text").text = Localization.GetString(m_CharacterData[mdata.unit_id.ToString()].name);
                Utility.GetComponent<Text>(nowEquipOn_Obj, "Value_Text").color = CONST.characterQualityDic[(ENUM.CharacterQuality)m_QualityDispData[GameAPI.Instance.GetPlayer_Unit().unit_data[Utility.LoadString(mdata.unit_id, string.Empty)].quality_lv.ToString()].equip_frame];
            }

            plusValue_Obj.SetActive(true);
            // The bonus is read from the weapon's value_addition row keyed by its level as text,
            // so a weapon at level 3 shows value_addition["3"].
            plusValue_Obj.GetComponent<PlusvalueControl>().SetPlusValue(m_SoulWeaponData[mdata.item_id].value_type, m_SoulWeaponData[mdata.item_id].value_addition[mdata.lv.ToString()], 0f, true, false);
            CheckStatus();
            if (setScroll) {
                SetScorll(temp);
            }
        } else {
            mFocusData = mdata;
            weaponName_Text.text = string.Empty;
            nowEquipOn_Obj.SetActive(false);
            plusValue_Obj.SetActive(false);
            focusStatus = -1;
            SetButtonStatus();
        }
    }

    /// <summary>
    /// Treats the grid as rows of four and shifts RootMove by 140 per row once the target is past
    /// the second row. Index 13 gives row 13 / 4 + 1 = 4, so y = 140 * (4 - 2) = 280; indexes 0 to
    /// 7 give rows 1 and 2 and keep y at 0.
    /// </summary>
    void SetScorll(int listindex) {
        int typeLine = (listindex / 4) + 1;
        if (typeLine < 3) {
            RootMove.transform.localPosition = new Vector2(RootMove.transform.localPosition.x, 0f);
        } else {
            RootMove.transform.localPosition = new Vector2(RootMove.transform.localPosition.x, 140f * (typeLine - 2));
        }
    }

    /// <summary>
    /// Needs mFocusData set. It sorts the selection by owner (none, the shown character, another
    /// character) and, where it matters, by whether the shown character has a free slot, then
    /// refreshes the buttons.
    /// </summary>
    void CheckStatus() {
        if (mFocusData.unit_id == 0) {
            if (DataManager.Instance.isSoulWeaponEmptySpace(nowFocusCharacter)) {
                focusStatus = 0;
            } else {
                focusStatus = 1;
            }
        } else if (mFocusData.unit_id == nowFocusCharacter) {
            focusStatus = 2;
        } else {
            if (DataManager.Instance.isSoulWeaponEmptySpace(nowFocusCharacter)) {
                focusStatus = 3;
            } else {
                focusStatus = 4;
            }
        }
        SetButtonStatus();
    }

    /// <summary>
    /// Shows, labels and colors the three buttons for each focusStatus. Modes 1 and 4 give the
    /// equip button another label and the yellow sprite because it leads to replace mode rather
    /// than a direct equip. The layout rebuild runs afterwards so the row closes the gaps left by
    /// hidden buttons.
    /// </summary>
    void SetButtonStatus() {
        switch (focusStatus) {
            case -1:
                remove_Btn.SetActive(false);
                equip_Btn.SetActive(false);
                combine_Btn.SetActive(false);
                break;
            case 0:
                remove_Btn.SetActive(false);
                equip_Btn.SetActive(true);
                combine_Btn.SetActive(true);
                Utility.GetComponent<Text>(equip_Btn, "Title_Text").text = Localization.GetString("030000006");
                Utility.GetComponent<Image>(equip_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
                Utility.GetComponent<Image>(combine_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
                break;
            case 1:
                remove_Btn.SetActive(false);
                equip_Btn.SetActive(true);
                combine_Btn.SetActive(true);
                Utility.GetComponent<Text>(equip_Btn, "Title_Text").text = Localization.GetString("030000026");
                Utility.GetComponent<Image>(equip_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
                Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
                Utility.GetComponent<Image>(combine_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
                break;
            case 2:
                remove_Btn.SetActive(true);
                equip_Btn.SetActive(false);
                combine_Btn.SetActive(true);
                Utility.GetComponent<Text>(remove_Btn, "Title_Text").text = Localization.GetString("030000007");
                Utility.GetComponent<Image>(remove_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
                Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
                Utility.GetComponent<Image>(combine_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
                break;
            case 3:
                remove_Btn.SetActive(true);
                equip_Btn.SetActive(true);
                combine_Btn.SetActive(true);
                Utility.GetComponent<Text>(remove_Btn, "Title_Text").text = Localization.GetString("030000007");
                Utility.GetComponent<Image>(remove_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
                Utility.GetComponent<Text>(equip_Btn, "Title_Text").text = Localization.GetString("030000006");
                Utility.GetComponent<Image>(equip_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
                Utility.GetComponent<Image>(combine_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
                break;
            case 4:
                remove_Btn.SetActive(true);
                equip_Btn.SetActive(true);
                combine_Btn.SetActive(true);
                Utility.GetComponent<Text>(remove_Btn, "Title_Text").text = Localization.GetString("030000007");
                Utility.GetComponent<Image>(remove_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
                Utility.GetComponent<Text>(equip_Btn, "Title_Text").text = Localization.GetString("030000026");
                Utility.GetComponent<Image>(equip_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
                Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
                Utility.GetComponent<Image>(combine_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
                break;
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(mLayout.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Every click plays the common sound except the alpha mask. The remove and equip branches act
    /// by focusStatus, so they assume a weapon is selected; the combine branch opens the combine
    /// panel only while the weapon's level is below the maximum in the game settings, and shows a
    /// toast otherwise.
    /// </summary>
    private void OnClickFunction(GameObject btn) {
        if (btn != alphaMask_Image) {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
        }
        if (btn == remove_Btn) {
            switch (focusStatus) {
                case 2:
                    // Remove sends mode 2 with the weapon's stored slot space. The last argument
                    // is the unit id that OnEquipRemove reads back from mobj to clear that unit's
                    // slot.
                    GameAPI.Instance.Player_Lng_Equipped(nowFocusCharacter, mFocusData.id, 2, mFocusData.space, OnEquipRemove, true, nowFocusCharacter);
                    CharacterStatManager.Instance.ShouldCheckPower(nowFocusCharacter.ToString());
                    break;
                case 3:
                    // In modes 3 and 4 the weapon sits on another character, so the request and
                    // the power recheck go to that owner rather than to the shown character.
                    GameAPI.Instance.Player_Lng_Equipped(mFocusData.unit_id, mFocusData.id, 2, mFocusData.space, OnEquipRemove, true, mFocusData.unit_id);
                    CharacterStatManager.Instance.ShouldCheckPower(mFocusData.unit_id.ToString());
                    break;
                case 4:
                    GameAPI.Instance.Player_Lng_Equipped(mFocusData.unit_id, mFocusData.id, 2, mFocusData.space, OnEquipRemove, true, mFocusData.unit_id);
                    CharacterStatManager.Instance.ShouldCheckPower(mFocusData.unit_id.ToString());
                    break;
                default:
                    break;
            }
        } else if (btn == equip_Btn) {
            switch (focusStatus) {
                case 0:
                    // Equipping is refused with a toast when CheckSameSoulWeapon reports a match
                    // for this item and value type on the shown character.
                    if (DataManager.Instance.CheckSameSoulWeapon(nowFocusCharacter, mFocusData.item_id, 0, m_SoulWeaponData[mFocusData.item_id].value_type)) {
                        PanelManager.Instance.ShowToastMessage(Localization.GetString("015000009"), 1f);
                        return;
                    }
                    // Mode 1 equip asks for the first free slot of the shown character, and
                    // OnNormalEquip records the same slot once the server accepts it.
                    GameAPI.Instance.Player_Lng_Equipped(nowFocusCharacter, mFocusData.id, 1, DataManager.Instance.GetSoulWeaponEmptySpace(nowFocusCharacter), OnNormalEquip, true, null);
                    CharacterStatManager.Instance.ShouldCheckPower(nowFocusCharacter.ToString());
                    break;
                case 1:
                    ReplaceMove();
                    break;
                case 3:
                    // Asks for confirmation before moving a weapon from its owner; on confirm,
                    // mode 3 moves it straight into a free slot through ConfirmEquip.
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("030000006"), Localization.GetString("030000028", Localization.GetString(m_CharacterData[mFocusData.unit_id.ToString()].name.ToString()), Localization.GetString(m_ItemData[mFocusData.item_id].name)),
                        ConfirmEquip, () => { PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage); });
                    break;
                case 4:
                    // Mode 4 uses the same dialog, but since the shown character has no free slot,
                    // confirming enters replace mode instead.
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("030000006"), Localization.GetString("030000028", Localization.GetString(m_CharacterData[mFocusData.unit_id.ToString()].name.ToString()), Localization.GetString(m_ItemData[mFocusData.item_id].name)),
                        ReplaceMove, () => { PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage); });
                    break;
                default:
                    break;
            }
        } else if (btn == combine_Btn) {
            if (mFocusData.lv < m_GameSettingsTableData.soul_weapon_lv_max) {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SoulWeaponCombine, mFocusData);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SoulWeaponCombine);
            } else {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("030000102"), 1f);
            }
        } else if (btn == alphaMask_Image) {
            CloseReplaceMove();
        } else if (btn == helpBtnObj) {
            // Uses the tutorial pop-up when the rule description table has a row for this panel
            // type, and the plain information pop-up otherwise.
            if (rule_description_setting.ContainsKey(ENUM.GamePanelType.SoulWeapon.ToString())) {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Tutorials, ENUM.GamePanelType.SoulWeapon);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Tutorials);
            } else {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "030000024");
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
    }

    /// <summary>
    /// Flips the open state and plays the matching in or out animation on the sort list.
    /// </summary>
    void OnClickSort(GameObject btn) {
        isOpenSort = !isOpenSort;
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        if (isOpenSort) {
            sortlist_obj.GetComponent<Animation>().Play("CommonIn");
        } else {
            sortlist_obj.GetComponent<Animation>().Play("CommonOut");
        }
    }

    /// <summary>
    /// Moves a weapon from another character to the shown one in two requests: a remove from the
    /// owner here, then an equip in OnEquipRemoveAndEquip. Buttons stay locked across both requests
    /// and are unlocked in OnNormalEquip or on a failed remove, so no second action can start in
    /// between.
    /// </summary>
    void ConfirmEquip() {
        if (DataManager.Instance.CheckSameSoulWeapon(nowFocusCharacter, mFocusData.item_id, 0, m_SoulWeaponData[mFocusData.item_id].value_type)) {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000009"), 1f);
            return;
        }
        GameManager.Instance.SetButtonLock(true);
        GameAPI.Instance.Player_Lng_Equipped(mFocusData.unit_id
                        , mFocusData.id, 2, mFocusData.space, OnEquipRemoveAndEquip, true, mFocusData.unit_id);
        CharacterStatManager.Instance.ShouldCheckPower(mFocusData.unit_id.ToString());
    }

    /// <summary>
    /// Applies a successful remove locally: the owner's slot at the weapon's space is cleared, the
    /// weapon's unit_id is set to 0, and then the boards, the grid items and the selection are
    /// redrawn. WeaponSelect comes last so focusStatus sees the new owner.
    /// </summary>
    void OnEquipRemove(bool isSuccess, int errorCode, object mobj) {
        if (isSuccess) {
            int unit_Id = Utility.LoadInt(mobj, 0);
            DataManager.Instance.SetUnitSoulWeaponData(unit_Id, null, GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[mFocusData.id].space);
            GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[mFocusData.id].unit_id = 0;
            RefreshInfo(nowFocusCharacter);
            PopulateWeapon(false);
            WeaponSelect(mFocusData);
        }
    }

    /// <summary>
    /// Applies a successful equip to the shown character. The power is read before ShouldCheckPower
    /// so the gain can be shown afterwards; the free slot is read before SetUnitSoulWeaponData
    /// fills it, since reading it after would give a different slot or none. Buttons are unlocked
    /// on success and on failure.
    /// </summary>
    void OnNormalEquip(bool isSuccess, int errorCode, object mobj) {
        if (isSuccess) {
            int before = CharacterStatManager.Instance.GetPower(nowFocusCharacter.ToString());
            CharacterStatManager.Instance.ShouldCheckPower(nowFocusCharacter.ToString());
            GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[mFocusData.id].space = DataManager.Instance.GetSoulWeaponEmptySpace(nowFocusCharacter);
            GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[mFocusData.id].unit_id = nowFocusCharacter;
            DataManager.Instance.SetUnitSoulWeaponData(nowFocusCharacter, GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[mFocusData.id]
                            , GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[mFocusData.id].space);
            RefreshInfo(nowFocusCharacter);
            PopulateWeapon(false);
            WeaponSelect(mFocusData);
            GameManager.Instance.SetButtonLock(false);
            // Shows the power before the equip and the difference, such as 1200 and 1350 - 1200 =
            // 150.
            PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).ShowPowerUpShow(before, CharacterStatManager.Instance.GetPower(nowFocusCharacter.ToString()) - before);
        } else {
            GameManager.Instance.SetButtonLock(false);
        }
    }

    /// <summary>
    /// After the weapon leaves its previous owner, clears that owner's slot, marks the weapon as
    /// unequipped and sends the equip request for the shown character's first free slot. The lock
    /// set in ConfirmEquip stays on until OnNormalEquip runs.
    /// </summary>
    void OnEquipRemoveAndEquip(bool isSuccess, int errorCode, object mobj) {
        if (isSuccess) {
            int unit_Id = Utility.LoadInt(mobj, 0);
            DataManager.Instance.SetUnitSoulWeaponData(unit_Id, null, GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[mFocusData.id].space);
            GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[mFocusData.id].unit_id = 0;
            GameAPI.Instance.Player_Lng_Equipped(nowFocusCharacter, mFocusData.id, 1, DataManager.Instance.GetSoulWeaponEmptySpace(nowFocusCharacter), OnNormalEquip, true, null);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        } else {
            GameManager.Instance.SetButtonLock(false);
        }
    }

    /// <summary>
    /// Rebuilds the whole grid in the key order returned by SortSoulWeaponByType: type 1 for the
    /// all button, 2 for the level button, and 0 for any other sender. Items get fresh indexes in
    /// that order, so later scrolls follow the sorted positions.
    /// </summary>
    void OnClickSortBtn(GameObject btn) {
        PoolManager.Instance.DespawnList(SOULWEAPONLISTOBJ, soulWeaponList);
        int type = 0;
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        if (btn == allSort_Btn) {
            type = 1;
        } else if (btn == lvSort_Btn) {
            type = 2;
        }

        int dataIndex = 0;
        List<string> list = DataManager.Instance.SortSoulWeaponByType(type);

        foreach (string dataKey in list) {
            GameObject itemObj = PoolManager.Instance.SpawnInList(SOULWEAPONLISTOBJ, soulWeaponList_Obj, soulWeaponList);
            itemObj.GetComponent<SoulWeaponListObj>().SetInfo(GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[dataKey], dataIndex, dataKey);
            itemObj.SetActive(true);
            dataIndex += 1;
        }
        maxCount = GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.Count;
    }

    /// <summary>
    /// Passes the power before the change and the gain to the power display, which OnNormalEquip
    /// reaches through the panel manager.
    /// </summary>
    public void ShowPowerUpShow(int before, int plusvalue) {
        powerShow_Obj.GetComponent<PowerUpShow>().ShowPower(before, plusvalue, false, null);
    }
}
