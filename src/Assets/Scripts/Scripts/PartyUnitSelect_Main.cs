/*
 * Drives the party-member picker: a horizontal scroll list with a Collected tab of owned
 * characters and an Uncollected tab of unowned ones, plus a pop-up detail frame with actions for
 * the selected character. In loads master tables and the background, then OnIn fills the Collected
 * tab; each tab's id list and pooled frame list grow together in PopulateCharacter, and a recorded
 * count decides whether a tab is rebuilt or only refreshed through ResetInfo. checkNormalRedPoint
 * turns player, unit and master data into three notice flags shared by the frames and the detail
 * frame. Out releases every table recorded in resetList, and OnOut returns all frames to the pool.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using System.Linq;

public class PartyUnitSelect_Main : GamePanel
{
    public enum TabType
    {
        Collected,
        Uncollected
    }

    public GameObject character_Obj;
    public GameObject collected_Obj;
    public GameObject uncollected_Obj;
    public GameObject collection_Btn;
    public ScrollRect mSrollRect;

    /// <summary>
    /// Slot index read from _data[0] in SetInfo when the panel opens over the Party panel; it is
    /// handed to every frame through SetFromPanel.
    /// </summary>
    private int unit_index;

    /// <summary>
    /// Party or GameLobby, as chosen in SetInfo; passed to each frame together with unit_index.
    /// </summary>
    private ENUM.GamePanelType fromPanel;

    /// <summary>
    /// Pool key shared by every character frame in both tabs, so spawn and despawn calls must use
    /// the same key.
    /// </summary>
    private readonly string CHAROBJ = "PartyUnitSelect_Main_CharObj";

    /// <summary>
    /// Frames for the Collected tab, including blank padding frames; it is not kept in step
    /// one-to-one with m_IDList, because blank frames add no id.
    /// </summary>
    private List<GameObject> m_CharObjList = new List<GameObject>();
    private List<GameObject> m_unCollectCharObjList = new List<GameObject>();

    private List<string> m_IDList = new List<string>();
    /// <summary>
    /// Value of m_IDList.Count after the last Collected build. It starts at -1 so the first build
    /// always runs; if the count equals it, the tab is only refreshed.
    /// </summary>
    private int IdListCount = -1;

    private List<string> m_unCollectList = new List<string>();
    /// <summary>
    /// Same role as IdListCount, but for m_unCollectList and the Uncollected tab.
    /// </summary>
    private int unCollectListCount = -1;

    /// <summary>
    /// Every GetMaster_Data call is given this list, and Out passes it to ResetMasterData. The
    /// Contains checks before loads use it to skip a table already recorded here.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

    /// <summary>
    /// Scratch lists used only inside SetUnCollectedInfo and cleared at the end of each build.
    /// </summary>
    private List<string> collectlist = new List<string>();
    private List<string> uncollectlist = new List<string>();

    /// <summary>
    /// Tab currently shown; PopulateCharacter reads it to decide which list a new frame joins.
    /// </summary>
    public TabType nowType;

    public GameObject detailFrame_Obj;
    /// <summary>
    /// Toggled by ShowDetailFrame, so a second call with the flag set closes the frame again.
    /// </summary>
    public bool isShowDetail = false;

    public GameObject use_Btn;
    public GameObject detail_Btn;
    public GameObject enchance_Btn;
    public GameObject redPointEnchance_Obj;
    public GameObject equip_Btn;
    public GameObject redPointEquip_Obj;
    public GameObject relationship_Btn;
    public GameObject redPointRelationship_Obj;

    public RawImage background_rawImage;

    /// <summary>
    /// Cleared by turnToGetPage once the new-unit popup is shown.
    /// </summary>
    public bool isShowing;

    /// <summary>
    /// Button handlers and button text are set once for the panel's lifetime, not on every In.
    /// </summary>
    void Awake()
    {
        RegisterBtnEvent();
        SetLocalization();
    }

    void RegisterBtnEvent()
    {
        EventListener.Get(collected_Obj).onClick = OnClicked;
        EventListener.Get(uncollected_Obj).onClick = OnClicked;
        EventListener.Get(use_Btn).onClick = OnClicked;
        EventListener.Get(detail_Btn).onClick = OnClicked;
        EventListener.Get(enchance_Btn).onClick = OnClicked;
        EventListener.Get(equip_Btn).onClick = OnClicked;
        EventListener.Get(relationship_Btn).onClick = OnClicked;
        // Dragging the scroll view only closes an open detail frame; see OnDrag.
        EventListener.Get(mSrollRect.gameObject).onDrag = OnDrag;
        EventListener.Get(collection_Btn).onClick = OnClicked;
    }

    void SetLocalization()
    {
        Utility.GetComponent<Text>(collection_Btn, "Btn_Text").text = Localization.GetString("041000105");
        Utility.GetComponent<Text>(collected_Obj, "Btn_Text").text = Localization.GetString("036000108");
        Utility.GetComponent<Text>(uncollected_Obj, "Btn_Text").text = Localization.GetString("036000109");
        Utility.GetComponent<Text>(detail_Btn, "Title_Text").text = Localization.GetString("036000110");
        Utility.GetComponent<Text>(enchance_Btn, "Title_Text").text = Localization.GetString("036000111");
        Utility.GetComponent<Text>(equip_Btn, "Title_Text").text = Localization.GetString("036000112");
        Utility.GetComponent<Text>(relationship_Btn, "Title_Text").text = Localization.GetString("036000113");
    }

    public Dictionary<string, MasterClass.Character_Data> master_Character;
    public MasterClass.Game_Settings_Table_Data master_GameSettingTable;
    public Dictionary<string, MasterClass.Char_Rarity_Data> master_CharRarity;
    public Dictionary<string, MasterClass.Char_Quality_Data> master_CharQuality;
    public Dictionary<string, MasterClass.UI_Activate_Data> master_UIActivate;
    public Dictionary<string, MasterClass.Skill_Level_Data> master_SkillLevel;
    public Dictionary<string, MasterClass.Equip_Quality_Data> master_EquipQuality;
    public Dictionary<string, MasterClass.Equip_Level_Data> master_EquipLevel;
    public Dictionary<string, MasterClass.Equip_Data> master_Equip;
    public Dictionary<string, MasterClass.Equip_Rarity_Data> master_EquipRarity;
    public Dictionary<string, MasterClass.Char_Intimacy_Data> master_CharInitmacy;
    public MasterClass.Event_Data master_Event;
	
	/// <summary>
	/// Only these three tables are loaded up front; the others are loaded on demand just before
	/// each use.
	/// </summary>
	private void SetMasterData()
	{
		master_Character = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, resetList);
        master_GameSettingTable = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);
        master_UIActivate = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data, resetList);
	}

    /// <summary>
    /// Order matters: CheckBtnState and CheckCollectionRed read tables that SetMasterData has just
    /// loaded. base.In runs only in the background callback, after the loading popup is closed, so
    /// the panel opens with its background already set.
    /// </summary>
    public override void In()
    {
        SetMasterData();

        CheckBtnState();
        collection_Btn.transform.Find("RedPoint").gameObject.SetActive(CheckCollectionRed());

        MonoBehaviourSingleton<AssetBundleManager>.Instance
            .LoadBackground("member_background2", background_rawImage, () =>
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Loading);
                base.In();
            });
    }

    /// <summary>
    /// changeTab runs first so that frames left from an earlier visit are shown or hidden for the
    /// Collected tab before SetInfoTab rebuilds or refreshes it.
    /// </summary>
    protected override void OnIn()
    {
        mSrollRect.horizontalNormalizedPosition = 0f;
        changeTab(TabType.Collected);
        SetInfoTab(TabType.Collected);
        
        Dictionary<string, MasterClass.Fate_Data> master_Fate = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Fate_Data>>(ENUM.MasterData.fate_data, resetList);
        Dictionary<string, MasterClass.Char_Fate_Data> master_CharFate = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Fate_Data>>(ENUM.MasterData.char_fate_data, resetList);
    }

    /// <summary>
    /// Closes an open detail frame first; ShowDetailFrame toggles, so the call hides it. It then
    /// despawns all frames and drops the background texture.
    /// </summary>
    protected override void OnOut()
    {
        if (isShowDetail)
            ShowDetailFrame(0, nowChar);

        resetAllInfo();

        background_rawImage.texture = null;
    }
    /// <summary>
    /// Master data is released before base.Out, so nothing that runs after this point may read the
    /// master_ fields or tables listed in resetList.
    /// </summary>
    public override void Out(UnityAction action)
    {
        CharacterStatManager.Instance.ResetMasterData();
        MasterDataManager.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    /// <summary>
    /// When focus returns, the collection notice dot and the per-frame notice flags are recomputed,
    /// because the player's items or units may have changed on another panel. Blank padding frames
    /// have an empty CharacterID and are skipped.
    /// </summary>
    public override void OnFocus()
    {
        collection_Btn.transform.Find("RedPoint").gameObject.SetActive(CheckCollectionRed());

        if (nowType == TabType.Collected)
        {
            foreach (GameObject charObj in m_CharObjList)
            {
                if (charObj.GetComponent<PartyFrame>().CharacterID != string.Empty)
                {
                    bool hasRedPoint = false;
                    // The frame's single flag is true when any of the three flags from
                    // checkNormalRedPoint is true.
                    bool[] hasNormalRedPoint = checkNormalRedPoint(charObj.GetComponent<PartyFrame>().CharacterID);
                    foreach (bool isRed in hasNormalRedPoint)
                    {
                        if (isRed)
                        {
                            hasRedPoint = true;
                            break;
                        }
                    }
                    charObj.GetComponent<PartyFrame>().UpdataPower(hasRedPoint);
                }
            }
        }
    }

    /// <summary>
    /// Decides the mode from the panel that is current when this panel is set up. In Party mode
    /// _data[0] must be present, and the Uncollected tab is hidden, so only owned units can be
    /// chosen.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type == ENUM.GamePanelType.Party)
        {
            unit_index = Utility.LoadInt(_data[0], 0);
            uncollected_Obj.SetActive(false);

            fromPanel = ENUM.GamePanelType.Party;
        }
        else
        {
            uncollected_Obj.SetActive(true);
            fromPanel = ENUM.GamePanelType.GameLobby;
        }
    }

    /// <summary>
    /// The collection button is grayed while the player's level is below act_lv of the "36" entry;
    /// OnClicked applies the same level test before opening the Collection panel.
    /// </summary>
    void CheckBtnState()
    {
        Utility.GetComponent<Image>(collection_Btn, "Bg_Image").color = master_UIActivate["36"].act_lv <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level ? Color.white : Color.gray;
        Utility.GetComponent<Text>(collection_Btn, "Btn_Text").color = master_UIActivate["36"].act_lv <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level ? Color.white : Color.gray;
    }

    /// <summary>
    /// Styles both tab buttons and then fills the chosen tab. The active tab gets the "on" sprite
    /// and text color and is made non-interactable, so clicking it again does nothing.
    /// </summary>
    public void SetInfoTab(TabType type)
    {
        if (!resetList.Contains(ENUM.MasterData.quality_disp_data))
        {
            Dictionary<string, MasterClass.Quality_Disp_Data> master_QualityDisp = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, resetList);
        }

        nowType = type;
        Utility.GetComponent<Image>(collected_Obj, "Btn_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(type == TabType.Collected ? CONST.TAB_V_ON_SPRITE_NAME : CONST.TAB_V_OFF_SPRITE_NAME);
        Utility.GetComponent<Image>(uncollected_Obj, "Btn_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(type != TabType.Collected ? CONST.TAB_V_ON_SPRITE_NAME : CONST.TAB_V_OFF_SPRITE_NAME);
        Color textColorOff = Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
        Color textColorOn = Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR);
        Utility.GetComponent<Text>(collected_Obj, "Btn_Text").color = (type == TabType.Collected) ? textColorOn : textColorOff;
        Utility.GetComponent<Text>(uncollected_Obj, "Btn_Text").color = (type == TabType.Uncollected) ? textColorOn : textColorOff;
        collected_Obj.GetComponent<Button>().interactable = !(type == TabType.Collected);
        uncollected_Obj.GetComponent<Button>().interactable = !(type == TabType.Uncollected);

        // Sibling index 2 puts the active tab after the other one, which sits at 0, so it is drawn
        // on top.
        collected_Obj.transform.SetSiblingIndex((type == TabType.Collected) ? 2 : 0);
        uncollected_Obj.transform.SetSiblingIndex((type == TabType.Uncollected) ? 2 : 0);
        switch (type)
        {
            case TabType.Collected:

                SetCollectedInfo();
                break;
            case TabType.Uncollected:

                SetUnCollectedInfo();
                break;
        }
        mSrollRect.horizontalNormalizedPosition = 0f;
    }

    /// <summary>
    /// The list is rebuilt only if its size differs from the size recorded after the last build;
    /// otherwise existing frames are refreshed through ResetInfo. Characterindex restarts at 0 so
    /// frame names count from "0" for this tab.
    /// </summary>
    private void SetUnCollectedInfo()
    {
        Characterindex = 0;
        if (m_unCollectList.Count != unCollectListCount)
        {
            foreach (string id in master_Character.Keys)
            {
                // Only master ids that are not owned and whose numeric value is below 1000 are
                // considered; of those, only char_open == 1 entries are listed at all.
                if (!DataManager.Instance.HasCharacter(id) && Utility.LoadInt(id, 0) < 1000)
                {
                    int frag = DataManager.Instance.GetCharacterFrag(id);
                    int frag_replace = DataManager.Instance.GetCharacterData(id).frag_replace;
                    // Characters whose fragment count reaches frag_replace go into collectlist,
                    // the rest into uncollectlist. For example, 40 fragments against frag_replace
                    // 40 count as ready.
                    if (frag >= frag_replace
                        && master_Character[id].char_open == 1)
                    {
                        collectlist.Add(id);
                    }
                    else if (master_Character[id].char_open == 1)
                    {
                        uncollectlist.Add(id);
                    }
                }
            }
            // Ready characters come first, each group in SortCharListByTalent order; the Contains
            // checks keep an id that is already listed from getting a second frame.
            foreach (string id in DataManager.Instance.SortCharListByTalent(collectlist))
            {
                if (!m_unCollectList.Contains(id))
                {
                    PopulateCharacter(id);
                }
            }

            foreach (string id in DataManager.Instance.SortCharListByTalent(uncollectlist))
            {
                if (!m_unCollectList.Contains(id))
                {
                    PopulateCharacter(id);
                }
            }
            unCollectListCount = m_unCollectList.Count;
            collectlist.Clear();
            uncollectlist.Clear();
        }
        else ResetInfo();
    }
    /// <summary>
    /// Pads the Collected tab to at least five frames with blank entries. Blank frames do not add
    /// to m_IDList, so the loop bound stays fixed; with 3 ids, 5 - 3 = 2 blanks are added.
    /// </summary>
    void CheckCount()
    {
        if (m_IDList.Count < 5)
        {
            for (int i = 0; i < 5 - m_IDList.Count; i++)
            {
                PopulateCharacter();
            }
        }
    }

    /// <summary>
    /// The Collected order is built in three passes: the character named by a running story step,
    /// then the active party in slot order, then everything from SortUnitByType. Each pass skips
    /// ids already in m_IDList, so a party member is never listed twice.
    /// </summary>
    private void SetCollectedInfo()
    {
        if (!resetList.Contains(ENUM.MasterData.char_skill_data) || !resetList.Contains(ENUM.MasterData.char_equip_data))
        {
            Dictionary<string, MasterClass.Char_Skill_Data> master_CharSkill = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Skill_Data>>(ENUM.MasterData.char_skill_data, resetList);
            Dictionary<string, MasterClass.Char_Equip_Data> master_CharEquip = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Equip_Data>>(ENUM.MasterData.char_equip_data, resetList);
        }
        Characterindex = 0;

        if (IdListCount != m_IDList.Count)
        {
            // If a story event is playing, its current step targets this panel, and the player
            // owns the unit named in the step's text, that unit is put first.
            if (MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
            {
                string q = MonoBehaviourSingleton<EventManager>.Instance.CurrentScriptID;
                if (MonoBehaviourSingleton<EventManager>.Instance.GetSingleStoryScriptData(q).text != null && MonoBehaviourSingleton<EventManager>.Instance.GetSingleStoryScriptData(q).touch_target.IndexOf("PartyUnitSelect_Main") != -1
                    && MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(MonoBehaviourSingleton<EventManager>.Instance.GetSingleStoryScriptData(q).text))
                {
                    PopulateCharacter(MonoBehaviourSingleton<EventManager>.Instance.GetSingleStoryScriptData(q).text);
                }
            }
            // Party slots hold unit ids, and 0 marks an empty slot; empty slots are skipped.
            int[] originParty = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()];
            for (int i = 0; i < originParty.Length; ++i)
            {
                if (originParty[i] != 0 && !m_IDList.Contains(originParty[i].ToString()))
                {
                    PopulateCharacter(Utility.LoadString(originParty[i], string.Empty));
                }
            }
            List<string> hasCharList = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.Keys.ToList();
            List<string> partyList = MonoBehaviourSingleton<DataManager>.Instance.SortUnitByType(2, "1", null);

            foreach (string id in partyList)
            {
                if (!m_IDList.Contains(id))
                {
                    PopulateCharacter(id);
                }
            }
            // The count is recorded before the blank padding is added; padding does not change
            // m_IDList.Count, so the value matches the list.
            IdListCount = m_IDList.Count;
            CheckCount();
        }
        else ResetInfo();
    }
    /// <summary>
    /// Refreshes every existing frame in place instead of respawning it. Collected frames recompute
    /// their combined notice flag, uncollected frames recompute whether enough fragments are held,
    /// and frames with no id are reset to blank.
    /// </summary>
    void ResetInfo()
    {
        foreach (GameObject charObj in m_CharObjList)
        {
            PartyFrame charObj_Frame = charObj.GetComponent<PartyFrame>();
            if (!string.IsNullOrEmpty(charObj_Frame.CharacterID))
            {
                bool hasRedPoint = false;
                bool[] hasNormalRedPoint = checkNormalRedPoint(charObj_Frame.CharacterID);
                foreach (bool isRed in hasNormalRedPoint)
                {
                    if (isRed)
                    {
                        hasRedPoint = true;
                        break;
                    }
                }
                charObj_Frame.SetFromPanel(fromPanel, unit_index);
                charObj_Frame.SetUnitInfo(charObj_Frame.CharacterID, true, hasRedPoint);
            }
            else charObj_Frame.SetEmpty();
        }

        foreach (GameObject charObj in m_unCollectCharObjList)
        {
            PartyFrame charObj_Frame = charObj.GetComponent<PartyFrame>();
            if (!string.IsNullOrEmpty(charObj_Frame.CharacterID))
            {
                bool enoughFrag = checkEnoughFrag(charObj_Frame.CharacterID);
                charObj_Frame.SetFromPanel(fromPanel, unit_index);
                charObj_Frame.SetUnitInfo(charObj_Frame.CharacterID, false, enoughFrag);
            }
            else charObj_Frame.SetEmpty();
        }
    }

    /// <summary>
    /// Despawns every frame in both tabs and clears both id lists. The recorded counts are kept, so
    /// the next SetInfoTab rebuilds a tab when its recorded count differs from the now-empty list.
    /// </summary>
    public void resetAllInfo()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHAROBJ, m_CharObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHAROBJ, m_unCollectCharObjList);
        m_IDList.Clear();
        m_unCollectList.Clear();
    }
    /// <summary>
    /// Same as resetAllInfo, but for the Collected tab only.
    /// </summary>
    public void ResetCharObj()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHAROBJ, m_CharObjList);
        m_IDList.Clear();
    }
    /// <summary>
    /// Running frame number, used only as the spawned GameObject's name; each tab fill resets it to
    /// 0.
    /// </summary>
    int Characterindex = 0;
    /// <summary>
    /// With no id, a blank frame is always spawned into the Collected list, whatever the current
    /// tab, and nothing is added to m_IDList. With an id, the frame goes into the current tab's
    /// list, and the id is recorded so later passes can skip it.
    /// </summary>
    void PopulateCharacter(string id = null)
    {
        if (string.IsNullOrEmpty(id))
        {
            GameObject characterObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHAROBJ, character_Obj, m_CharObjList);
            characterObj.SetActive(true);
            characterObj.GetComponent<PartyFrame>().SetEmpty();
        }
        else
        {
            switch (nowType)
            {
                case TabType.Collected:
                    GameObject hadObj = null;
                    bool hasRedPoint = false;
                    // checkNormalRedPoint reads the player's unit data for this id, so this branch
                    // expects an owned unit.
                    bool[] hasNormalRedPoint = checkNormalRedPoint(id);
                    foreach (bool isRed in hasNormalRedPoint)
                    {
                        if (isRed)
                        {
                            hasRedPoint = true;
                            break;
                        }
                    }

                    hadObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHAROBJ, character_Obj, m_CharObjList);
                    PartyFrame hasCharacter = hadObj.GetComponent<PartyFrame>();
                    hasCharacter.SetFromPanel(fromPanel, unit_index);
                    hasCharacter.SetUnitInfo(id, true, hasRedPoint);
                    hadObj.name = Characterindex.ToString();
                    Characterindex++;
                    hadObj.SetActive(true);             
                    m_IDList.Add(id);
                    break;
                case TabType.Uncollected:
                    // For uncollected characters the frame's flag means that the fragments held
                    // reach the amount needed.
                    bool enough = checkEnoughFrag(id);

                    GameObject notyetObj = null;
                    notyetObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHAROBJ, character_Obj, m_unCollectCharObjList);
                    PartyFrame noCharacter = notyetObj.GetComponent<PartyFrame>();
                    noCharacter.SetFromPanel(fromPanel, unit_index);
                    noCharacter.SetUnitInfo(id, false, enough);
                    notyetObj.name = Characterindex.ToString();
                    Characterindex++;
                    notyetObj.SetActive(true);
                    m_unCollectList.Add(id);
                    break;
            }
        }
    }
    /// <summary>
    /// Compares the "frag_" + id item count with frag_replace in the master table; equal counts as
    /// enough, so 30 against 30 returns true. The id must exist in master_Character.
    /// </summary>
    public bool checkEnoughFrag(string unit_ID)
    {
        bool isEnough = false;
        int hasFrag = DataManager.Instance.GetPlayerItem("frag_" + unit_ID);
        int needFrag = master_Character[unit_ID].frag_replace;
        if (hasFrag >= needFrag)
        {
            isEnough = true;
        }
        return isEnough;
    }
    /// <summary>
    /// Returns three flags for an owned unit. Index 0 covers level, quality, rarity and skill
    /// upgrades; index 1 covers the six equipment slots; index 2 covers the relationship materials.
    /// A flag only turns on and is never cleared, so any single passing check sets it. unit_ID must
    /// be present in the player's unit_data.
    /// </summary>
    public bool[] checkNormalRedPoint(string unit_ID)
    {
        int unit_lv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].lv;
        int qualityLevel = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].quality_lv;
        int rarityLevel = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].star_lv;

        bool[] hasRedPoint = new bool[3] { false, false, false};

        //強化
        if (unit_lv < master_GameSettingTable.char_level_max && unit_lv < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
        {
            // The level check needs the unit below both the global level cap and the player's own
            // level, and at least one of the six exp_water items held.
            if ((DataManager.Instance.GetPlayerItem("exp_water_01") > 0
                || DataManager.Instance.GetPlayerItem("exp_water_02") > 0
                || DataManager.Instance.GetPlayerItem("exp_water_03") > 0
                || DataManager.Instance.GetPlayerItem("exp_water_04") > 0
                || DataManager.Instance.GetPlayerItem("exp_water_05") > 0
                || DataManager.Instance.GetPlayerItem("exp_water_06") > 0))
            {
                hasRedPoint[0] = true;
            }
        }

        //進化
        if (!resetList.Contains(ENUM.MasterData.char_quality_data))
        {
        	master_CharQuality = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Quality_Data>>(ENUM.MasterData.char_quality_data, resetList);
        }
        // The next quality row is looked up with the key clamped to the maximum, so at the cap the
        // lookup still finds a row. For example, with level 5 and max 5 the key stays "5", and the
        // qualityLevel < max test below then rejects it.
        MasterClass.Char_Quality_Data qualityData = master_CharQuality[Mathf.Min(qualityLevel + 1, master_GameSettingTable.char_quality_max).ToString()];
        // Only the first three keys of the material map are copied, and all three are tested
        // below, so the map is expected to hold exactly three entries.
        string[] materialKeys = new string[3];
        int i = 0;
        foreach (string rKey in qualityData.material.Keys)
        {
            materialKeys[i] = rKey;
            i++;
        }
        if (qualityLevel < master_GameSettingTable.char_quality_max
            && unit_lv >= qualityData.lv_limit
            && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= qualityData.gold_cost
            && DataManager.Instance.GetPlayerItem("breath") >= qualityData.breath_cost
            && DataManager.Instance.GetPlayerItem(materialKeys[0]) >= qualityData.material[materialKeys[0]]
            && DataManager.Instance.GetPlayerItem(materialKeys[1]) >= qualityData.material[materialKeys[1]]
            && DataManager.Instance.GetPlayerItem(materialKeys[2]) >= qualityData.material[materialKeys[2]])
        {
            hasRedPoint[0] = true;
        }

        //突破
        if (!resetList.Contains(ENUM.MasterData.char_rarity_data))
        {
        	master_CharRarity = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Rarity_Data>>(ENUM.MasterData.char_rarity_data, resetList);
        }
        // Same clamping as for quality: the lookup stays in range, and the rarityLevel < max test
        // decides. The fragment cost is checked against the same "frag_" + id item used by
        // checkEnoughFrag.
        MasterClass.Char_Rarity_Data rarityData = master_CharRarity[Mathf.Min(rarityLevel + 1, master_GameSettingTable.char_rarity_max).ToString()];
        if (rarityLevel < master_GameSettingTable.char_rarity_max
            && qualityLevel >= rarityData.quality_limit
            && DataManager.Instance.GetPlayerItem("frag_" + unit_ID) >= rarityData.frag_cost
            && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= rarityData.gold_cost)
        {
            hasRedPoint[0] = true;
        }

        if (!resetList.Contains(ENUM.MasterData.skill_level_data))
        {
        	master_SkillLevel = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Skill_Level_Data>>(ENUM.MasterData.skill_level_data, resetList);
        }
        // Skills are checked only while the player has skill points. Each skill index picks its
        // own gold column, gold_cost_sk0 to gold_cost_sk4, from the next-level row.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point > 0)
        {
            for (int i2 = 0; i2 < DataManager.Instance.GetCharacterSkill(unit_ID).Length; i2++)
            {
                int skillCost = 0;
                // The next skill level is clamped with char_level_max both here and in the test
                // below, so skill levels share the character level cap.
                MasterClass.Skill_Level_Data skillData = master_SkillLevel[Mathf.Min(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i2] + 1, master_GameSettingTable.char_level_max).ToString()];
                switch (i2)
                {
                    case 0:
                        skillCost = skillData.gold_cost_sk0;
                        break;
                    case 1:
                        skillCost = skillData.gold_cost_sk1;
                        break;
                    case 2:
                        skillCost = skillData.gold_cost_sk2;
                        break;
                    case 3:
                        skillCost = skillData.gold_cost_sk3;
                        break;
                    case 4:
                        skillCost = skillData.gold_cost_sk4;
                        break;
                }

                // A skill qualifies when its level is nonzero, below the cap, below the unit's
                // level, and its gold cost can be paid.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i2] < master_GameSettingTable.char_level_max
                    && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i2] != 0
                    && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].skill_info[i2] < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].lv
                    && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= skillCost)
                {
                    hasRedPoint[0] = true;
                }
            }
        }


        if (!resetList.Contains(ENUM.MasterData.equip_quality_data))
        {
        	master_EquipQuality = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Quality_Data>>(ENUM.MasterData.equip_quality_data, resetList);
        }
        if (!resetList.Contains(ENUM.MasterData.equip_level_data))
        {
            master_EquipLevel = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Level_Data>>(ENUM.MasterData.equip_level_data, resetList);
        }
        // Each of the six slots holds [level, quality, rarity], as read by the checks below.
        int[][] equipdata = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unit_ID].equip_info;
        for (int i3 = 0; i3 < 6; i3++)
        {
            if (equipdata[i3][0] < master_GameSettingTable.equip_level_max)
            {
                // A slot's level limit grows by 5 per quality step above 1: quality 1 gives 10,
                // and quality 3 gives 10 + 2 * 5 = 20. The level must also stay below that
                // quality's max_lv.
                int newLimit = 10 + (equipdata[i3][1] - 1) * 5;

                if (equipdata[i3][0] < newLimit
                    && equipdata[i3][0] < master_EquipQuality[equipdata[i3][1].ToString()].max_lv)
                {

                    // Slots 0 to 3 need only gold for the current level's cost. Slots 4 and 5 each
                    // need the player level to reach their own act_lv entry, "10" or "11", plus
                    // any of four level items.
                    if (i3 < 4)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= master_EquipLevel[equipdata[i3][0].ToString()].gold_cost)
                        {
                            hasRedPoint[1] = true;
                        }
                    }
                    else if (i3 == 4)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["10"].act_lv)
                        {
                            if (DataManager.Instance.GetPlayerItem("token_exp_01") > 0
                                || DataManager.Instance.GetPlayerItem("token_exp_02") > 0
                                || DataManager.Instance.GetPlayerItem("token_exp_03") > 0
                                || DataManager.Instance.GetPlayerItem("token_exp_04") > 0)
                            {
                                hasRedPoint[1] = true;
                            }
                        }
                    }
                    else if (i3 == 5)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= master_UIActivate["11"].act_lv)
                        {
                            if (DataManager.Instance.GetPlayerItem("seal_exp_01") > 0
                                || DataManager.Instance.GetPlayerItem("seal_exp_02") > 0
                                || DataManager.Instance.GetPlayerItem("seal_exp_03") > 0
                                || DataManager.Instance.GetPlayerItem("seal_exp_04") > 0)
                            {
                                hasRedPoint[1] = true;
                            }
                        }
                    }
                }
            }

            // The next quality row is clamped to the maximum for the lookup. The test below
            // requires quality + 1 < max, strictly, and copies only two material keys, so the
            // materials map is expected to have two entries.
            MasterClass.Equip_Quality_Data equipQualityData = master_EquipQuality[Mathf.Min(equipdata[i3][1] + 1, master_GameSettingTable.equip_quality_max).ToString()];
            string[] equipMaterialKeys = new string[2];
            int ii = 0;
            foreach (string rKey in equipQualityData.materials.Keys)
            {
                equipMaterialKeys[ii] = rKey;
                ii++;
            }

            if (equipdata[i3][1] + 1 < master_GameSettingTable.equip_quality_max)
            {
                if (unit_lv >= master_EquipQuality[(equipdata[i3][1] + 1).ToString()].max_lv
                    && DataManager.Instance.GetPlayerItem(equipMaterialKeys[0]) >= equipQualityData.materials[equipMaterialKeys[0]]
                    && DataManager.Instance.GetPlayerItem(equipMaterialKeys[1]) >= equipQualityData.materials[equipMaterialKeys[1]])
                {
                    // Slot 4 also needs honor_gold against the row's honor_gold, and slot 5
                    // honor_gold against honor_silver; both also need gold_consumpt. Slots 0 to 3
                    // need gold only.
                    if (i3 >= 4)
                    {
                        if (i3 == 4)
                        {
                            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold >= equipQualityData.honor_gold
                            && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= equipQualityData.gold_consumpt)
                            {
                                hasRedPoint[1] = true;
                            }
                        }
                        else if (i3 == 5)
                        {
                            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold >= equipQualityData.honor_silver
                            && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= equipQualityData.gold_consumpt)
                            {
                                hasRedPoint[1] = true;
                            }
                        }

                    }
                    else if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= equipQualityData.gold_consumpt)
                    {
                        hasRedPoint[1] = true;
                    }
                }
            }


            if (!resetList.Contains(ENUM.MasterData.equip_rarity_data))
            {
            	master_EquipRarity = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Rarity_Data>>(ENUM.MasterData.equip_rarity_data, resetList);
            }
            if (!resetList.Contains(ENUM.MasterData.equip_data))
            {
            	master_Equip = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Data>>(ENUM.MasterData.equip_data, resetList);
            }
            MasterClass.Equip_Rarity_Data equipRarityData = master_EquipRarity[Mathf.Min(equipdata[i3][2] + 1, master_GameSettingTable.equip_rarity_max).ToString()];
            // The equipment row is found by the name GetEquipName gives for this unit, slot type
            // and current rarity; the slot index is cast directly to ENUM.EquipType.
            MasterClass.Equip_Data equipData = master_Equip[DataManager.Instance.GetEquipName(unit_ID, (ENUM.EquipType)i3, equipdata[i3][2])];
            // Every slot needs enough rarity_stone. Slot 0 adds w_material_cost of its
            // rarity_material, slots 4 and 5 add ts_material_cost, and slots 1 to 3 need nothing
            // more.
            if (equipdata[i3][2] < master_GameSettingTable.equip_rarity_max
                && DataManager.Instance.GetPlayerItem("rarity_stone") >= equipRarityData.stone_cost)
            {
                if (i3 == 0)
                {
                    if (DataManager.Instance.GetPlayerItem(equipData.rarity_material) >= equipRarityData.w_material_cost)
                    {
                        hasRedPoint[1] = true;
                    }
                }
                else if (i3 == 4)
                {
                    if (DataManager.Instance.GetPlayerItem(equipData.rarity_material) >= equipRarityData.ts_material_cost)
                    {
                        hasRedPoint[1] = true;
                    }
                }
                else if (i3 == 5)
                {
                    if (DataManager.Instance.GetPlayerItem(equipData.rarity_material) >= equipRarityData.ts_material_cost)
                    {
                        hasRedPoint[1] = true;
                    }
                }
                else
                {
                    hasRedPoint[1] = true;
                }
            }
        }


        if (!resetList.Contains(ENUM.MasterData.char_intimacy_data))
        {
        	master_CharInitmacy = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Intimacy_Data>>(ENUM.MasterData.char_intimacy_data, resetList);
        }
        // The relationship flag turns on when any of the first three listed materials is held and
        // the player level reaches act_lv of entry "21", the same gate OnClicked uses for the
        // relationship button.
        MasterClass.Char_Intimacy_Data intimacyData = master_CharInitmacy[unit_ID];
        if (DataManager.Instance.GetPlayerItem(intimacyData.material_list[0]) > 0
                || DataManager.Instance.GetPlayerItem(intimacyData.material_list[1]) > 0
                || DataManager.Instance.GetPlayerItem(intimacyData.material_list[2]) > 0)
        {
            if (master_UIActivate["21"].act_lv <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
            {
                hasRedPoint[2] = true;
            }
        }
        return hasRedPoint;
    }

    /// <summary>
    /// True when some illustration event is not yet in the received-reward list and DataManager
    /// reports its unit_array as complete. If the received list is null, no event is checked and
    /// the result is false.
    /// </summary>
    bool CheckCollectionRed()
    {
        if (!resetList.Contains(ENUM.MasterData.event_data))
        {
            master_Event = MasterDataManager.Instance.GetMaster_Data<MasterClass.Event_Data>(ENUM.MasterData.event_data, resetList);
        }

        bool hasRedPoint = false;
        List<string> rewardReceive = new List<string>();
        if (MonoBehaviourSingleton<GameAPI>.Instance.Get_System_Collect_Info().collect_reward_receive != null)
        {
            foreach (string receive in MonoBehaviourSingleton<GameAPI>.Instance.Get_System_Collect_Info().collect_reward_receive)
            {
                rewardReceive.Add(receive);
            }

            foreach (string eventID in master_Event.illustration.Keys)
            {
                if (!rewardReceive.Contains(eventID)
                    && MonoBehaviourSingleton<DataManager>.Instance.CheckCollectionComplete(master_Event.illustration[eventID].unit_array))
                {
                    hasRedPoint = true;
                }
            }
        }
        return hasRedPoint;
    }

    void OnDrag(GameObject go, Vector2 delta)
    {
        if (isShowDetail)
        {
            ShowDetailFrame(0f, nowChar);
        }
    }

    /// <summary>
    /// Shows only the frames of the chosen tab; the other tab's frames stay spawned but hidden, so
    /// switching back can reuse them.
    /// </summary>
    void changeTab(TabType mtab)
    {
        foreach (GameObject charObj in m_CharObjList)
        {
            charObj.SetActive(mtab == TabType.Collected);
        }
        foreach (GameObject charObj in m_unCollectCharObjList)
        {
            charObj.SetActive(mtab == TabType.Uncollected);
        }
    }
    /// <summary>
    /// Id of the character whose detail frame was opened last; every detail-frame action acts on
    /// it.
    /// </summary>
    string nowChar;
    /// <summary>
    /// Plays the tab sound for tab buttons and the common sound otherwise, then dispatches by
    /// button. At the end, an open detail frame is closed, so any click here also closes it.
    /// </summary>
    void OnClicked(GameObject go)
    {
        string SEName = string.Empty;
        if (go == collected_Obj || go == uncollected_Obj)
        {
            SEName = CONST.SE_Tab;
        }
        else
        {
            SEName = CONST.SE_Common;
        }
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(SEName);

        if (go == collected_Obj)
        {
            SetInfoTab(TabType.Collected);
            changeTab(TabType.Collected);
        }
        else if (go == uncollected_Obj)
        {
            SetInfoTab(TabType.Uncollected);
            changeTab(TabType.Uncollected);
        }
        else if (go == detail_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main, nowChar);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Loading);
        }
        else if (go == enchance_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.Forging, ENUM.PanelType.Main, nowChar, ENUM.GamePanelType.PartyUnitSelect);
            // The Forging panel is given this panel's type, and the character id is also passed to
            // the Member_Bot script of the Equip bottom panel.
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Equip, ENUM.PanelType.Bottom).SetCharacteID(nowChar);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Forging);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Loading);
        }
        else if (go == equip_Btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).nowCharId = nowChar;
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Equip);
        }
        else if (go == relationship_Btn)
        {
            if (master_UIActivate["21"].act_lv <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Relationship, nowChar, 1);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Relationship);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059", master_UIActivate["21"].act_lv), 1f);
            }
        }
        else if (go == collection_Btn)
        {
            if (master_UIActivate["36"].act_lv <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Collection);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059", master_UIActivate["36"].act_lv), 1f);
            }
        }
        else if (go == use_Btn)
        {
            // combatNum becomes the 1-based position of the last filled slot, and isUsed the slot
            // holding nowChar. For example, with [11, 22, 0, 0, 0], combatNum is 2.
            bool isInParty = false;
            int isUsed = -1;
            int combatNum = 0;
            int[] party = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()];
            for (int i = 0; i < party.Length; i++)
            {
                if (party[i] != 0)
                {
                    combatNum = i + 1;
                }
                if (nowChar == party[i].ToString())
                {
                    isInParty = true;
                    isUsed = i;
                }
            }

            if (isInParty)
            {
                // A unit is not removed when it is in the party and combatNum is 1 or less.
                if (combatNum <= 1)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("025000037"), 1f);
                }
                else
                {
                    // After a removal, the loop moves each following unit one slot left. For
                    // example, removing 22 from [11, 22, 33, 0, 0] gives [11, 0, 33, 0, 0] and
                    // then [11, 33, 0, 0, 0], so filled slots stay together at the front.
                    party[isUsed] = 0;
                    for (int u = isUsed; u < party.Length - 1; u++)
                    {
                        if (party[u] == 0)
                        {
                            party[u] = party[u + 1];
                            party[u + 1] = 0;
                        }
                    }
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Set_Party(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party, party, delegate (bool isSuccess, int errorCode, object userData)
                    {
                        if (isSuccess)
                        {
                            // The local party data is set to the new array only after the server
                            // reports success, then frames are refreshed and re-sorted.
                            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()] = party;
                            ResetInfo();
                            CharSort();
                        }
                    }, true,null);
                }
            }
            else if (combatNum >= party.Length)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("031000014", 5), 1f);
            }
            else
            {
                // The unit goes into the first empty slot; nowChar must parse as an integer.
                for (int i = 0; i < party.Length; i++)
                {
                    if (party[i] == 0)
                    {
                        party[i] = int.Parse(nowChar);
                        break;
                    }
                }

                MonoBehaviourSingleton<GameAPI>.Instance.Player_Set_Party(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party, party, delegate (bool isSuccess, int errorCode, object userData)
                {
                    if (isSuccess)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()] = party;
                        ResetInfo();
                        CharSort();
                        mSrollRect.horizontalNormalizedPosition = 0f;
                    }
                }, true, null);
            }
        }
        if (isShowDetail)
        {
            ShowDetailFrame(0f, nowChar);
        }
    }

    /// <summary>
    /// Toggles the frame, so a call while it is open closes it whatever the arguments. When
    /// opening, it sets the three action notice dots and puts the frame to one side of xposition.
    /// Left of -0.6 it opens to the right, xposition + 0.6 with the background flipped; for
    /// example, -1.0 gives -0.4. Otherwise it opens to the left, so 0.2 gives -0.4.
    /// </summary>
    public void ShowDetailFrame(float xposition, string charId)
    {
        nowChar = charId;
        isShowDetail = !isShowDetail;

        if (isShowDetail)
        {
            bool[] hasNormalRedPoint = checkNormalRedPoint(charId);
            redPointEnchance_Obj.SetActive(hasNormalRedPoint[0]);
            redPointEquip_Obj.SetActive(hasNormalRedPoint[1]);
            redPointRelationship_Obj.SetActive(hasNormalRedPoint[2]);

            if (xposition < -0.6f)
            {
                detailFrame_Obj.transform.position = new Vector3(xposition + 0.6f, detailFrame_Obj.transform.position.y, 100);
                detailFrame_Obj.transform.Find("BgFrame_Image").transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0,-180,90);
                detailFrame_Obj.transform.Find("ButtonRect").transform.localPosition = new Vector2(-88, 133);
            }
            else
            {
                detailFrame_Obj.transform.position = new Vector3(xposition - 0.6f, detailFrame_Obj.transform.position.y, 100);
                detailFrame_Obj.transform.Find("BgFrame_Image").transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 90);
                detailFrame_Obj.transform.Find("ButtonRect").transform.localPosition = new Vector2(-88, 133);
            }
        }

        // Both directions first overshoot to 1.1 over 0.1 s; opening then settles to 1, and
        // closing shrinks to 0.
        Sequence showFrameSequence = DOTween.Sequence();
        Tweener scaleTweener = null;
        Tweener endTweener = null;
        if (isShowDetail)
        {
            scaleTweener = detailFrame_Obj.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f);
            endTweener = detailFrame_Obj.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.1f);
        }
        else
        {
            scaleTweener = detailFrame_Obj.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f);
            endTweener = detailFrame_Obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.1f);
        }
        showFrameSequence.Append(scaleTweener);
        showFrameSequence.Append(endTweener);
    }

    public Image white_Image;

    /// <summary>
    /// Fades the white overlay to opaque over 1 s. At full white it asks for fresh unit data, shows
    /// the new-unit popup for unit_ID and clears isShowing, then fades the overlay out over 0.5 s.
    /// </summary>
    public void turnToGetPage(string unit_ID)
    {
        Sequence fadeOutInSequence = DOTween.Sequence();
        fadeOutInSequence.Append(white_Image.DOColor(new Color(1f, 1f, 1f, 1f), 1f)).AppendCallback(() =>
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit(OnPlayer_UnitShowEnd, true, null);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GetNewUnit, unit_ID);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GetNewUnit);
            isShowing = false;
        }).Append(white_Image.DOColor(new Color(1f, 1f, 1f, 0f), 0.5f));
    }

    /// <summary>
    /// After the unit data has been fetched, the Collected tab is rebuilt from nothing, so the new
    /// unit gets its own frame.
    /// </summary>
    void OnPlayer_UnitShowEnd(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            resetAllInfo();
            SetInfoTab(TabType.Collected);
            changeTab(TabType.Collected);
        }
        else
        {
            Debug.Log("errorCode : " + errorCode);
        }
    }

    /// <summary>
    /// Picks one of two localized strings for the use button's title from the flag.
    /// </summary>
    public void ChangeUseBtnState(bool is_used)
    {
        string str_s = "";
        if (is_used)
        {
            str_s = "026000045";
        }
        else
        {
            str_s = "026000046";
        }
        Utility.GetComponent<Text>(use_Btn, "Title_Text").text = Localization.GetString(str_s);
    }

    /// <summary>
    /// Reorders Collected frames by sibling index: frames whose CrewStamp_Image is active come
    /// first, then the rest, and each group keeps its list order. A single counter runs across both
    /// passes, so the second group starts right after the first.
    /// </summary>
    void CharSort()
    {
        int i = 0;
        foreach (GameObject gameObj in m_CharObjList)
        {
            if (Utility.GetComponent<Image>(gameObj, "HaveChar/GotPage/CrewStamp_Image").IsActive())
            {
                if (gameObj.transform.GetSiblingIndex() != i)
                {
                    gameObj.transform.SetSiblingIndex(i);
                }
                i++;
            }
        }
        foreach (GameObject gameObj in m_CharObjList)
        {
            if (!Utility.GetComponent<Image>(gameObj, "HaveChar/GotPage/CrewStamp_Image").IsActive())
            {
                if (gameObj.transform.GetSiblingIndex() != i)
                {
                    gameObj.transform.SetSiblingIndex(i);
                }
                i++;
            }
        }
    }
}
