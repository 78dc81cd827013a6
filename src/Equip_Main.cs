/*
 * Runs an equipment screen for one player unit. In loads master-data tables, recording them in
 * resetList so Out can release them, and gathers the unit ids used in the player's parties. It
 * then shows the stored unit, or the first owned unit. ShowCharEquipInfo is the central refresh:
 * it sets nowCharId, shows either a wide portrait or a looping Spine idle animation, sets the name
 * text and colour, fills the slot objects and passes the focused slot to equipUpgrade. Slot clicks
 * move focusEquipIndex and the highlight. The change button toggles the portrait mode, and the
 * other button opens the Forging panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using UnityEngine.UI;
using APIClass;
using MasterClass;
using ElneRo;
using ENUM;
using CLASS;
using Spine.Unity;

public class Equip_Main : GamePanel
{
    /// <summary>
    /// Indexed by EquipType value, and each entry needs an EquipControl. PopulateEquipInfo indexes
    /// it up to m_Info.equip_info.Length, so it must hold at least that many entries.
    /// </summary>
    public GameObject[] Equip_obj = new GameObject[6];
    public Player_Unit.Unit_Data m_Info;
    public Equip_Upgrade equipUpgrade;
    public RawImage charRawImage;
    public RawImage background_rawImage;
    public Text CharName_Text;
    public GameObject Go_Obj;
    /// <summary>
    /// Selected slot, cast to EquipType wherever it is used. It is set by SetFocusEquipIndex or by
    /// clicking an unlocked slot, and it is kept across re-entry.
    /// </summary>
    private int focusEquipIndex;
    /// <summary>
    /// Local position the portrait image is reset to before each new character texture load.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-226f, 9f);

    /// <summary>
    /// When this is empty on In, the first key of the player's unit_data is shown instead.
    /// </summary>
    public string nowCharId;

    public SkeletonGraphic spine_Skeleton;
    public GameObject change_Btn;
    /// <summary>
    /// True shows the static portrait and false shows the Spine animation. OnOut sets it back to
    /// true, so each entry starts in portrait mode.
    /// </summary>
    public bool isRawImage = true;
    /// <summary>
    /// Filled by the GetMaster_Data calls in In and handed to ResetMasterData in Out.
    /// </summary>
    private List<MasterData> resetList = new List<MasterData>();
    /// <summary>
    /// Distinct nonzero unit ids from all parties. ShowCharEquipInfo uses it to decide whether
    /// Go_Obj is visible.
    /// </summary>
    private List<int> party_char = new List<int>();
    public Dictionary<string, Equip_Data> master_Equip;
    public Dictionary<string, Char_Equip_Data> master_CharEquip;
    public Dictionary<string, Quality_Disp_Data> master_QualityDisp;
    public Dictionary<string, Character_Data> master_Character;
    public Dictionary<string, UI_Activate_Data> master_UIActivate;
    public Dictionary<string, Equip_Level_Data> master_EquipLevel;
    public Dictionary<string, Equip_Quality_Data> master_EquipQuality;
    public Dictionary<string, Equip_Rarity_Data> master_EquipRarity;
    public Dictionary<string, Item_Data> master_Item;
    public Game_Settings_Table_Data master_GameSettingTable;
    public GameObject powerShow_Obj;
    public GameObject toChar_Btn;
    public GamePanelType frompanel;

    void Awake()
    {
        // Both buttons share one handler, which tells them apart by comparing the clicked object.
        EventListener.Get(change_Btn).onClick = OnClickFunction;
        EventListener.Get(toChar_Btn).onClick = OnClickFunction;
        Utility.GetComponent<Text>(toChar_Btn, "Text").text = Localization.GetString("033000016");
    }

    public override void SetInfo(params object[] _data)
    {
        // The first argument is read as the panel this one was opened from. With no arguments,
        // frompanel keeps its previous value.
        if (_data.Length > 0)
            frompanel = (GamePanelType)_data[0];
    }

    protected override void OnOut()
    {
        isRawImage = true;
        equipUpgrade.Reset();
        charRawImage.texture = null;
        background_rawImage.texture = null;
        spine_Skeleton.Clear();
    }

    public override void Out(UnityAction action)
    {
        // Releases the tables this panel loaded and the stat manager's data before the base exit
        // runs.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(this.resetList);
        MonoBehaviourSingleton<CharacterStatManager>.Instance.ResetMasterData();
        base.Out(action);
    }

    public override void In()
    {
        // マスターデータの取り出し
        master_Equip = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Equip_Data>>(MasterData.equip_data, resetList);
        master_CharEquip = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Equip_Data>>(MasterData.char_equip_data, resetList);
        master_QualityDisp = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(MasterData.quality_disp_data, resetList);
        master_Character = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(MasterData.character_data, resetList);
        master_UIActivate = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, UI_Activate_Data>>(MasterData.ui_activate_data, resetList);
        master_EquipLevel = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Equip_Level_Data>>(MasterData.equip_level_data, resetList);
        master_EquipQuality = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Equip_Quality_Data>>(MasterData.equip_quality_data, resetList);
        master_EquipRarity = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Equip_Rarity_Data>>(MasterData.equip_rarity_data, resetList);
        master_Item = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data, resetList);
        master_GameSettingTable = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(MasterData.game_settings_table_data, resetList);

        // プレイヤーユニット情報の受け取り
        party_char.Clear();
        // A zero id counts as an empty slot and is skipped, and repeated ids are added once. For
        // example, parties [3,0,5] and [5,7,0] yield [3,5,7].
        foreach (string json in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data.Keys)
            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[json].Length; ++i)
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[json][i] != 0 && !party_char.Contains(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[json][i]))
                    party_char.Add(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[json][i]);

        // 初期化
        if (string.IsNullOrEmpty(nowCharId))
            ShowCharEquipInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ElementAt(0).Key);
        else
            ShowCharEquipInfo(nowCharId);

        // Both character views are hidden here, after ShowCharEquipInfo has started its loads.
        // OnIn requests the portrait texture again.
        charRawImage.gameObject.SetActive(false);
        spine_Skeleton.gameObject.SetActive(false);
        
        // base.In is deferred through animation_finish until the background has loaded and the
        // lobby BGM has started.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background3", background_rawImage, () =>
        {
            // Bgm再生
            MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop", true, false);
            this.animation_finish();
        });
    }

    private void animation_finish()
    {
        base.In();
    }

    public override void OnFocus()
    {
        // Rebuilds the upgrade view from the current nowCharId and focusEquipIndex.
        equipUpgrade.SetEquipInfo(new EquipInfo(nowCharId, (EquipType)focusEquipIndex));
    }

    protected override void OnIn()
    {
        // Forging is opened from this panel with Equip as its origin, so when Forging is the
        // source, RemovePastPanel is called for it.
        if (frompanel == GamePanelType.Forging)
            MonoBehaviourSingleton<GamePanelManager>.Instance.RemovePastPanel(GamePanelType.Forging);

        charRawImage.transform.localPosition = defaultPosi;
        // The portrait is loaded here regardless of isRawImage.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(nowCharId, charRawImage, () =>
        {
            MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.wide, nowCharId, charRawImage);
        });
    }

    /// <summary>
    /// Only stores the values; they take effect on the next In. Because nowCharId is already set,
    /// ShowCharEquipInfo then sees no change of unit and skips the portrait load, which OnIn
    /// performs.
    /// </summary>
    public void SetFocusEquipIndex(int equipIndex, string unit_ID)
    {
        focusEquipIndex = equipIndex;
        nowCharId = unit_ID;
    }


    public void ShowCharEquipInfo(string charId)
    {
        // Kept so portrait mode reloads the texture only when the unit actually changes.
        string oldCharId = nowCharId;
        nowCharId = charId;

        // Party ids are ints compared as strings, so 1001 matches "1001".
        Go_Obj.SetActive(party_char.Exists(id => id.ToString() == charId));
        if (isRawImage)
        {
            if (oldCharId != nowCharId)
            {
                charRawImage.transform.localPosition = defaultPosi;
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(charId, charRawImage, () =>
                {
                    MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.wide, nowCharId, charRawImage);
                });
            }
        }
        else
        {
            // In Spine mode the skeleton is reloaded on every call, even for the same unit. The
            // portrait is hidden only once loading finishes.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(nowCharId, spine_Skeleton, () =>
            {
                charRawImage.gameObject.SetActive(false);
                spine_Skeleton.Initialize(true);
                spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                spine_Skeleton.gameObject.SetActive(true);
            });
        }
        // The unit's quality_lv, as a string key, selects the display row. charId must exist in
        // unit_data, master_QualityDisp and master_Character, or these lookups throw.
        string character_tag = master_QualityDisp[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[charId].quality_lv.ToString()].quality_tag;
        CharName_Text.text = Localization.GetString(master_Character[charId].name.ToString())
                                    + ((Utility.StringCheck(character_tag)) ? character_tag : string.Empty);
        // The same quality row's equip_frame, cast to CharacterQuality, picks the name colour.
        CharName_Text.color = CONST.characterQualityDic[(CharacterQuality)master_QualityDisp[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[charId].quality_lv.ToString()].equip_frame];

        PopulateEquipInfo(charId);

        equipUpgrade.SetEquipInfo(new EquipInfo(charId, (EquipType)focusEquipIndex));
        // Marks the focused slot as selected. Other slots' selection state is not changed here.
        this.Equip_obj[focusEquipIndex].GetComponent<EquipControl>().SetSelect(true);
    }

    private void PopulateEquipInfo(string charID)
    {
        // Stores the displayed unit's data. Its equip_info length sets how many slots are filled.
        m_Info = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(charID) ? MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[charID] : null;
        for (var i = 0; i < m_Info.equip_info.Length; i++)
        {
            EquipInfo eqInfo = new EquipInfo(charID, (EquipType)i);
            Equip_obj[i].GetComponent<EquipControl>().SetEquip(eqInfo);
            Equip_obj[i].SetActive(true);
            // Assigning the handler replaces any earlier one, so repeated refreshes do not stack
            // click handlers.
            EventListener.Get(Equip_obj[i]).onClick = OnClicked;
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        //SE再生
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (btn == this.change_Btn)
        {
            // Each press flips the mode and immediately loads the other view for nowCharId.
            isRawImage = !isRawImage;
            if (isRawImage)
            {
                charRawImage.transform.localPosition = defaultPosi;
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(nowCharId, charRawImage, () =>
                {
                    MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.wide, nowCharId, charRawImage);
                });
                // The skeleton is hidden at once, while the portrait texture is applied in the
                // load callback.
                this.spine_Skeleton.gameObject.SetActive(false);
            }
            else
            {
                // The portrait is hidden at once. The skeleton appears only after its load
                // finishes and the idle animation is set on track 0 with looping.
                this.charRawImage.gameObject.SetActive(false);
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(nowCharId, this.spine_Skeleton, () =>
                {
                    charRawImage.gameObject.SetActive(false);
                    this.spine_Skeleton.Initialize(true);
                    this.spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                    this.spine_Skeleton.gameObject.SetActive(true);
                });
            }
        }
        else if (btn == this.toChar_Btn)
        {
            // Passes the current unit id and this panel's type to Forging before showing it.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.Forging, PanelType.Main, nowCharId, GamePanelType.Equip);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Forging);
        }
    }

    private void OnClicked(GameObject go)
    {
        
        // Clicks on locked slots never change the selection; they only show a toast.
        if (!go.GetComponent<EquipControl>().mEquipInfo.isLock)
        {
            focusEquipIndex = (int)go.GetComponent<EquipControl>().mEquipInfo.type;

            // The upgrade view is rebuilt only when the clicked slot type differs from the one it
            // currently shows.
            if (go.GetComponent<EquipControl>().mEquipInfo.type != equipUpgrade.UpgradeEquip().type)
                equipUpgrade.SetEquipInfo(new EquipInfo(nowCharId, (EquipType)focusEquipIndex));

            // Exactly the clicked object is highlighted and every other slot is cleared.
            foreach (GameObject eq in Equip_obj)
            {
                if (eq == go)
                    eq.GetComponent<EquipControl>().SetSelect(true);
                else
                    eq.GetComponent<EquipControl>().SetSelect(false);
            }
        }
        else if (go.GetComponent<EquipControl>().mEquipInfo.type == EquipType.Medal)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(string.Format(Localization.GetString("016000052"), master_UIActivate[((int)UIActivateFuncType.UI_EQUIP_MEDAL).ToString()].act_lv), 1f);
        else if (go.GetComponent<EquipControl>().mEquipInfo.type == EquipType.Seal)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(string.Format(Localization.GetString("016000052"), master_UIActivate[((int)UIActivateFuncType.UI_EQUIP_SEAL).ToString()].act_lv), 1f);
        else
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("036000058"), 1f);
    }

    private void OnClickReturn(GameObject go)
    {
        // Switches to the GameLobby panel.
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.GameLobby);
    }

    public void ShowPowerUpShow(int before, int plusvalue)
    {
        // Forwards the previous value and the increase to the PowerUpShow component on
        // powerShow_Obj, with false as the third argument.
        powerShow_Obj.GetComponent<PowerUpShow>().ShowPower(before, plusvalue, false);
    }
}
