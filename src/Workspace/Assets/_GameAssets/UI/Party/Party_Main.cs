/*
 * Drives the party screen's detail view of one character: its name tinted by quality, a portrait
 * or Spine model, a star count, equipment slots and a fate list. In loads the background first,
 * and only inside that callback fills the equipment, the middle and left info and calls base.In,
 * so the panel opens already filled. SetAllInfo refreshes the same parts when another character is
 * picked. Master tables are fetched on demand through MasterDataManager with resetList, and Out
 * hands that list back to ResetMasterData. Fate labels are filled from a server query, and
 * clicking one pops a tweened detail box that the next click anywhere closes.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using CLASS;
using MasterClass;
using Spine.Unity;

public class Party_Main : GamePanel {

    public Text name_Text;
    public Image rare_Sprite;
    public RawImage char_Texture;
    public RawImage background_rawImage;
    public GameObject charInfo_btn;
    public GameObject changeChar_btn;
    public GameObject charForging_btn;
    public Party_CharInfo charInfo;

    public int char_id;
    public int nowUseParty;
    public int selectindex;

    public GameObject equip_Obj;

    public RawImage charName_Texture;

    public GameObject changeSD_btn;
    public Text[] fate_Text;
    public SkeletonGraphic spine_Skeleton;

    public Text Fate_Title_Text;
    public GameObject fateDetail_obj;
    public Text fateName_Text;
    public Text fateDescription_Text;
    public Text fateEffect_Text;
    /// <summary>
    /// True only from the end of the open tween to the end of the close tween; Update and
    /// OnClickFate read it to decide whether a click closes the box or may open it.
    /// </summary>
    bool isShowfateDetail;

    public StarControl mStarControl;

    #region Master data

    Dictionary<string, Equip_Data> master_Equip;
    Dictionary<string, Character_Data> master_Character;
    Dictionary<string, Quality_Disp_Data> master_QualityDisp;
    Dictionary<string, UI_Activate_Data> master_UIActivate;
    Dictionary<string, Fate_Data> master_Fate;

    #endregion


    /// <summary>
    /// Pool key shared by every spawn and despawn of equipment slot objects.
    /// </summary>
    readonly string EQUIP_OBJ_NAME = "Party_Main";
    /// <summary>
    /// Spawned equipment slots; handed back to the pool before each repopulation and in OnOut.
    /// </summary>
    List<GameObject> m_EquipObjList = new List<GameObject>();

    /// <summary>
    /// Local position the portrait is reset to on every SetCharInfo call.
    /// </summary>
    Vector2 defaultPosi = new Vector2(-27f, 11f);

    /// <summary>
    /// One entry per fate slot: 1 when every condition in that fate's fate_list is nonzero, 0
    /// otherwise; sized for six fates, as is key_string in SetCharFate.
    /// </summary>
    int[] fateOpen = new int[6];

    /// <summary>
    /// Handed to every GetMaster_Data call and later to ResetMasterData in Out; the Contains checks
    /// skip a load whose table is already in this list.
    /// </summary>
    List<MasterData> resetList = new List<MasterData>();

    void Start() {

        RegisterBtnsEvent();

        SetUILocalizationLabel();
    }

    void RegisterBtnsEvent() {

        EventListener.Get(charInfo_btn).onClick = OnClickFunction;
        EventListener.Get(changeChar_btn).onClick = OnClickFunction;
        EventListener.Get(charForging_btn).onClick = OnClickFunction;
        EventListener.Get(changeSD_btn).onClick = OnClickFunction;

        // Tapping the Spine model plays a short reaction.
        EventListener.Get(spine_Skeleton.gameObject).onClick = OnSDUnitAction;

        for(int i = 0; i < fate_Text.Length; i++) {
            // All fate labels share one handler; OnClickFate tells them apart by comparing the
            // clicked GameObject.
            EventListener.Get(fate_Text[i].gameObject).onClick += OnClickFate;
        }
    }

    void OnSDUnitAction(GameObject obj) {

        // Plays happy once on track 0, then queues a looping idle with no delay, so the model
        // returns to idle after the reaction.
        spine_Skeleton.AnimationState.SetAnimation(0, "happy", false);
        spine_Skeleton.AnimationState.AddAnimation(0, "idle", true, 0f);
    }


    void SetUILocalizationLabel() {

        Fate_Title_Text.text = Localization.GetString("036000115");
        Utility.GetComponent<Text>(changeChar_btn, "Btn_Text").text = Localization.GetString("036000117");
        Utility.GetComponent<Text>(charForging_btn, "Btn_Text").text = Localization.GetString("036000118");
    }

    void Update() {

        // Any left press closes an open fate box; because the flag turns true only after the open
        // tween, the press that opened the box does not also close it.
        if (Input.GetMouseButtonDown(0)) {

            if (isShowfateDetail) {
                HideFateDetail();
            }
        }
    }

    /// <summary>
    /// True while the flat portrait is shown, false while the Spine model is; OnOut sets it back to
    /// true, so each visit starts on the portrait.
    /// </summary>
    bool isRawImage = true;
    public override void In() {

        SetMasterData();

        // A zero id means no character was passed in, so the first member of the party named by
        // use_party is shown.
        if (char_id == 0) {

            char_id = GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()][0];
        }

        isShowfateDetail = false;
        // Scale zero hides the detail box while it stays active, so ShowFateDetail can tween it
        // from 0 to 1.
        fateDetail_obj.transform.localScale = new Vector3(0f, 0f, 0f);

        char_Texture.gameObject.SetActive(false);
        // Portrait and name image stay transparent until their loaders' callbacks in SetCharInfo
        // set alpha to 1.
        Utility.SetAlpha(char_Texture.transform, 0f);

        Utility.SetAlpha(charName_Texture.transform, 0f);

        // Filling the panel and base.In both wait for the background to load.
        AssetBundleManager.Instance.LoadBackground("member_background2", background_rawImage, () => {
            Utility.SetAlpha(background_rawImage.transform, 1f);

            spine_Skeleton.gameObject.SetActive(false);

            PopulateEquipInfo(char_id.ToString());
            SetMiddleCharInfo();
            SetLeftCharInfo();

            base.In();
        });
    }

    void SetMasterData() {

        // Runs on every In without a Contains check, unlike the other table loads.
        master_UIActivate = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, UI_Activate_Data>>(MasterData.ui_activate_data, resetList);
    }

    protected override void OnIn() {

        PanelManager.Instance.AddPastPanel(GamePanelType.GameLobby);
    }

    protected override void OnOut() {
        // Drops sprite and texture references and hides the images so the next character does not
        // flash the old one.
        rare_Sprite.sprite = null;
        char_Texture.texture = null;
        Utility.SetAlpha(char_Texture.transform, 0f);

        charName_Texture.texture = null;
        Utility.SetAlpha(charName_Texture.transform, 0f);

        background_rawImage.texture = null;

        spine_Skeleton.Clear();

        isRawImage = true;

        //清除角色裝備欄的裝備
        PoolManager.Instance.DespawnList(EQUIP_OBJ_NAME, m_EquipObjList);
    }

    public override void Out(UnityEngine.Events.UnityAction action) {

        // Releases the tables gathered in resetList before the panel goes out; the Contains checks
        // then fail, so the next visit reloads them.
        MasterDataManager.Instance.ResetMasterData(resetList);
        CharacterStatManager.Instance.ResetMasterData();

        base.Out(action);
    }

    public override void SetInfo(params object[] _data) {

        // Expects at least two entries: the character id, then the party number.
        char_id = Utility.LoadInt(_data[0]); //char id
        nowUseParty = Utility.LoadInt(_data[1], 0);
    }

    /// <summary>
    /// Called when another party member is picked; mindex is the slot the change button later sends
    /// to PartyUnitSelect.
    /// </summary>
    public void SetAllInfo(string mid, int mindex) {
        char_id = int.Parse(mid);
        selectindex = mindex;

        PopulateEquipInfo(char_id.ToString());
        SetMiddleCharInfo();

        spine_Skeleton.gameObject.SetActive(false);
    }

    void SetMiddleCharInfo() {
        SetCharInfo();
        SetLeftCharInfo();
        // The callback loads the fate table once, then SetCharFate reads the cached query result;
        // on failure the labels keep their previous text.
        GameAPI.Instance.Player_Query_Fate(char_id, (isSuccess, errorCode, userData) => {

                if(isSuccess) {
                    if (!resetList.Contains(MasterData.fate_data)) {
                        master_Fate = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Fate_Data>>(MasterData.fate_data, resetList);
                    }

                    SetCharFate();
                }
            }, true, null);
    }

    void SetCharFate() {
        string[] key_string = new string[6];
        int i = 0;

        // Walks fate_data in its enumeration order; the i-th key goes to slot i.
        foreach (string key in GameAPI.Instance.GetPlayer_Query_Fate().fate_data.Keys) {

            key_string[i] = key;

            // A fate counts as open only if every fate_list value is nonzero; the first zero marks
            // it 0 and stops. Example: {A:1, B:0} gives 0, {A:1, B:2} gives 1.
            foreach (string key2 in GameAPI.Instance.GetPlayer_Query_Fate().fate_data[key].fate_list.Keys) {

                if (GameAPI.Instance.GetPlayer_Query_Fate().fate_data[key].fate_list[key2] == 0) {

                    fateOpen[i] = 0;
                    break;
                } else fateOpen[i] = 1;
            }

            i++;
        }

        for (int j = 0; j < fate_Text.Length; j++) {

            // The fate key is stored as the object name so OnClickFate can hand it to
            // SetFateDetail.
            fate_Text[j].gameObject.name = key_string[j];
            fate_Text[j].text = Localization.GetString(master_Fate[key_string[j]].name);

            fate_Text[j].color = fateOpen[j] == 1 ? Color.white : Color.gray;
        }
    }

    void SetLeftCharInfo() {

        if (!resetList.Contains(MasterData.char_fate_data)) {
            var master_CharFate = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Fate_Data>>(MasterData.char_fate_data, resetList);
        }

        charInfo.SetChar(char_id.ToString());
    }

    public void SetCharInfo() {

        if (!resetList.Contains(MasterData.quality_disp_data)) {
            master_QualityDisp = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(MasterData.quality_disp_data, resetList);
        }

        if (!resetList.Contains(MasterData.character_data)) {
            master_Character = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(MasterData.character_data, resetList);
        }

        int unitQuality = GameAPI.Instance.GetPlayer_Unit().unit_data[char_id.ToString()].quality_lv;
        int unitStar = GameAPI.Instance.GetPlayer_Unit().unit_data[char_id.ToString()].star_lv;

        // The table stores the hex color without '#', which Unity's HTML color parser needs.
        string color = "#" + master_QualityDisp[unitQuality.ToString()].color;

        if (ColorUtility.TryParseHtmlString(color, out Color _color)) {
            name_Text.color = _color;
        }
        else {
            Debug.LogWarning("色碼錯誤");
        }


        int quality_rank = master_QualityDisp[unitQuality.ToString()].quality_star;
        // A positive quality_star is appended to the name; quality_star 2 gives "Name + 2", and 0
        // adds nothing.
        string _rank = quality_rank > 0 ? " + " + quality_rank.ToString() : string.Empty;
        name_Text.text = Localization.GetString(master_Character[char_id.ToString()].name.ToString()) + _rank;

        rare_Sprite.sprite = SpriteManager.Instance.GetTalentImage(char_id.ToString()); //rare

        AssetBundleManager.Instance.LoadCharacter(char_id.ToString(), char_Texture, () => {
            Utility.SetAlpha(char_Texture.transform, 1f);
        });

        AssetBundleManager.Instance.LoadCharacterName(char_id.ToString(), charName_Texture, () => {
            // Resizes the name image to its loaded texture before revealing it.
            charName_Texture.SetNativeSize();
            Utility.SetAlpha(charName_Texture.transform, 1f);
        });

        char_Texture.transform.localPosition = defaultPosi;

        GameManager.Instance.SetCharTexture(CharDisplayType.wide, char_id.ToString(), char_Texture);

        char_Texture.gameObject.SetActive(true);

        CreateStar(unitStar);
    }

    private void PopulateEquipInfo(string charID) {

        if (!resetList.Contains(MasterData.char_equip_data)) {
            var master_CharEquip = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Equip_Data>>(MasterData.char_equip_data, resetList);
        }

        var unitData = GameAPI.Instance.GetPlayer_Unit().unit_data[charID];

        // Returns the previous character's slots to the pool so switching characters does not
        // stack them.
        PoolManager.Instance.DespawnList(EQUIP_OBJ_NAME, m_EquipObjList);

        // One slot per equip_info entry; the loop index doubles as the EquipType value.
        for(int i = 0; i < unitData.equip_info.Length; i++) {
            GameObject obj = PoolManager.Instance.SpawnInList(EQUIP_OBJ_NAME, equip_Obj, m_EquipObjList);

            // OnClickEquip reads this index back from the name.
            obj.name = i.ToString();//序號

            EquipControl equip = obj.GetComponent<EquipControl>();
            var _equipinfo = new EquipInfo(charID, (EquipType)i);

            equip.SetEquip(_equipinfo);
            // Assigning rather than adding keeps a reused pooled object from collecting several
            // handlers.
            EventListener.Get(obj).onClick = OnClickEquip;
            obj.SetActive(true);
        }
    }

    public void OnClickEquip(GameObject go) {

        // Rebuilds the slot's EquipInfo from its name; a slot named "3" becomes (EquipType)3.
        EquipInfo _equipinfo = new EquipInfo(char_id.ToString(), (EquipType)Utility.LoadInt(go.name));

        // Locked slots ignore clicks.
        if (!_equipinfo.isLock) {

            // The Equip panel's main and bottom parts are given the slot and character before
            // ShowPanel.
            PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).SetFocusEquipIndex(Utility.LoadInt(go.name), char_id.ToString());


            PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Equip, ENUM.PanelType.Bottom).SetCharacteID(char_id.ToString());

            PanelManager.Instance.SetPanelInfo(GamePanelType.Equip, PanelType.Bottom, char_id);

            PanelManager.Instance.ShowPanel(GamePanelType.Equip);

        }
    }

    void CreateStar(int star_lv) {
        // Negative star levels leave the star display as it was.
        if (star_lv < 0) {
            return;
        }

        mStarControl.SetAmount(star_lv);
    }

    void OnClickFate(GameObject btn) {

        for (int i = 0; i < fate_Text.Length; i++) {

            // While a box is shown, label clicks open nothing; the same press is closing it
            // through Update.
            if (btn == fate_Text[i].gameObject && !isShowfateDetail) {

                SetFateDetail(btn.name);
                ShowFateDetail(fate_Text[i].transform.position);
            }
        }
    }

    void ShowFateDetail(Vector3 posi) {
        // The box appears at the clicked label's world position.
        fateDetail_obj.transform.position = posi;

        Sequence seq = DOTween.Sequence();
        // The flag is set only after the 0.25 s grow finishes.
        seq.Append(fateDetail_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f)).SetEase(Ease.OutBack).AppendCallback(() => {
            isShowfateDetail = true;
            //這裡主要讓外面的畫面可以關閉fateDetail用
        });
    }

    void HideFateDetail() {

        Sequence seq = DOTween.Sequence();
        // The flag stays true until the shrink finishes, so label clicks during the shrink are
        // ignored.
        seq.Append(fateDetail_obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.25f)).SetEase(Ease.OutBack).AppendCallback(() => {
            isShowfateDetail = false;
        });
    }

    void SetFateDetail(string fate_ID) {

        // master_Fate is filled in the fate query callback in SetMiddleCharInfo.
        Fate_Data data = master_Fate[fate_ID];

        fateName_Text.text = Localization.GetString(data.name);

        //set parameter
        string[] parameter = new string[data.para_list.Length];

        if (!resetList.Contains(MasterData.equip_data)) {
            master_Equip = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Equip_Data>>(MasterData.equip_data, resetList);
        }

        //Detail
        switch (data.type) {
            // para_list holds character ids; "0" marks an empty entry whose parameter stays null.
            case 1: //fate1 type
                bool isAllUnit = true;

                for (int i = 0; i < data.para_list.Length; i++) {
                    if (data.para_list[i] != "0") {
                        parameter[i] = Localization.GetString(master_Character[data.para_list[i]].name);

                        // A partner name is cyan when the player owns that unit, gray otherwise.
                        parameter[i] = SetStringColor(parameter[i], GameAPI.Instance.GetPlayer_Unit().unit_data.ContainsKey(data.para_list[i]), "60FDFB");

                        if (!GameAPI.Instance.GetPlayer_Unit().unit_data.ContainsKey(data.para_list[i])) {
                            isAllUnit = false;
                        }
                    }
                }

                // The bonus is lit green only when every listed partner is owned.
                fateEffect_Text.text = SetStringColor(DataManager.Instance.GetValueTypeString(data.property) + " ＋ " + DataManager.Instance.GetValueString(data.property, data.prop_value),
                    isAllUnit, "60FD5F");
                break;
            case 2: //fate2 type
                bool haveEquip = false;

                // para_list[0] is an equipment slot index; the third element of that slot's
                // equip_info is passed to GetEquipName to pick the Equip_Data entry.
                Equip_Data data2 = master_Equip[DataManager.Instance.GetEquipName(char_id.ToString(), (EquipType)int.Parse(data.para_list[0]), GameAPI.Instance.GetPlayer_Unit().unit_data[char_id.ToString()].equip_info[int.Parse(data.para_list[0])][2])];

                parameter[0] = Localization.GetString(data2.name);

                // The equipment name is lit when that third element is at least 1.
                parameter[0] = SetStringColor(parameter[0], GameAPI.Instance.GetPlayer_Unit().unit_data[char_id.ToString()].equip_info[int.Parse(data.para_list[0])][2] >= 1, "60FDFB");

                fateEffect_Text.text = Localization.GetString("013000081");

                if (GameAPI.Instance.GetPlayer_Unit().unit_data[char_id.ToString()].equip_info[int.Parse(data.para_list[0])][2] >= 1) {
                    haveEquip = true;
                }

                // Type 2 shows a fixed localized effect text instead of a stat bonus.
                fateEffect_Text.text = SetStringColor(Localization.GetString("013000081"), haveEquip, "60FD5F");
                break;
            case 3: //fate3 type
                bool haveEquip2 = false;

                // Same equipment lookup as type 2, but the effect is a stat bonus.
                Equip_Data data3 = master_Equip[DataManager.Instance.GetEquipName(char_id.ToString(), (EquipType)int.Parse(data.para_list[0]), GameAPI.Instance.GetPlayer_Unit().unit_data[char_id.ToString()].equip_info[int.Parse(data.para_list[0])][2])];

                parameter[0] = Localization.GetString(data3.name);

                parameter[0] = SetStringColor(parameter[0], GameAPI.Instance.GetPlayer_Unit().unit_data[char_id.ToString()].equip_info[int.Parse(data.para_list[0])][2] >= 1, "60FDFB");

                if (GameAPI.Instance.GetPlayer_Unit().unit_data[char_id.ToString()].equip_info[int.Parse(data.para_list[0])][2] >= 1) {
                    haveEquip2 = true;
                }

                fateEffect_Text.text = SetStringColor(DataManager.Instance.GetValueTypeString(data.property) + " ＋ " +
                    DataManager.Instance.GetValueString(data.property, data.prop_value), haveEquip2, "60FD5F");
                break;
        }

        fateDescription_Text.text = Localization.GetString(data.description, parameter);

        // A fourth partner is appended after the formatted text; with para_list
        // {"101","102","103","104"} the description is followed by "、" and the name of 104.
        if (data.type == 1 && parameter.Length >= 4 && data.para_list[3] != "0") {
            fateDescription_Text.text += "、" + parameter[3];
        }
    }

    /// <summary>
    /// Wraps text in a rich-text color tag; SetStringColor("A", true, "60FDFB") gives
    /// "&lt;color=#60FDFB&gt;A&lt;/color&gt;", and false uses gray 808080.
    /// </summary>
    string SetStringColor(string m_text, bool light, string lightColor) {
        string setString = string.Empty;

        if (light) {
            setString = "<color=#" + lightColor + ">" + m_text + "</color>";
        }
        else {
            setString = "<color=#808080>" + m_text + "</color>";
        }

        return setString;
    }

    public void OnClickFunction(GameObject btn) {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        if (btn == charInfo_btn) {
            // Opens unit info for this character.
            PanelManager.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, char_id.ToString());
            PanelManager.Instance.ShowPanel(GamePanelType.PartyUnitInfo);

        } else if (btn == changeChar_btn) {

            // Unit select gets the slot index, not the character id.
            PanelManager.Instance.SetPanelInfo(GamePanelType.PartyUnitSelect, PanelType.Main, selectindex);
            PanelManager.Instance.ShowPanel(GamePanelType.PartyUnitSelect);
        }
        else if(btn == charForging_btn) {
            // Forging main gets the character id followed by this party panel's type; its bottom
            // part gets the id as well.
            PanelManager.Instance.SetPanelInfo(GamePanelType.Forging, PanelType.Main, char_id, GamePanelType.Party);
            PanelManager.Instance.SetPanelInfo(GamePanelType.Forging, PanelType.Bottom, char_id);

            PanelManager.Instance.GetPanelScript<Member_Bot>(GamePanelType.Forging, PanelType.Bottom).SetCharacteID(char_id.ToString());

            PanelManager.Instance.ShowPanel(GamePanelType.Forging);
        }
        else if(btn == changeSD_btn) {
            // Each press switches between portrait and Spine model.
            isRawImage = !isRawImage;

            if (isRawImage) {
                char_Texture.gameObject.SetActive(true);

                spine_Skeleton.gameObject.SetActive(false);
            } else {
                char_Texture.gameObject.SetActive(false);

                // The Spine model is loaded on every switch to it and shown only once loading
                // finishes, after Initialize and a looping idle.
                AssetBundleManager.Instance.LoadCharacterSpine(char_id.ToString(), spine_Skeleton, () => {
                    char_Texture.gameObject.SetActive(false);
                    spine_Skeleton.Initialize(true);
                    spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                    spine_Skeleton.gameObject.SetActive(true);
                });
            }
        }
    }

}
