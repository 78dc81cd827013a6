/*
 * Runs the equipment upgrade panel, which has two tabs: one raises an item's level or breaks its
 * level cap, and one raises or lowers its star rarity. SetEquipInfo is the one refresh entry
 * point. It reads the shared m_EquipInfo and the master tables held by Equip_Main, then rebuilds
 * whichever tab mTabType selects. The button handlers check costs locally and send a GameAPI
 * request; the matching callback deducts items, edits the cached unit_data arrays, recomputes
 * power and calls SetEquipInfo again. Medal and Seal items instead level by eating experience
 * items, one per click or in a timed loop while a slot is held, and the counts eaten during a hold
 * are sent when the press ends. checkRedPoint separately scans six equipment slots of a unit to
 * decide the two tab badges.
 */
using APIClass;
using ENUM;
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;

/// <summary>
/// SetEquipInfo has to run before any member that reads mEquip_Main or m_EquipInfo. Both fields
/// start unset and are filled only there, and nearly every cost, stat and name lookup goes through
/// the master dictionaries on mEquip_Main.
/// </summary>
public class Equip_Upgrade : MonoBehaviourExtend
{
    /// <summary>
    /// Fetched again from PanelManager on every SetEquipInfo call. Its master_* dictionaries, keyed
    /// by strings such as a level, quality or star number converted with ToString, supply every
    /// table row read in this class.
    /// </summary>
    private Equip_Main mEquip_Main;
    public GameObject enchantTab_Obj;
    public GameObject enchanRed_obj;
    public GameObject upgradeTab_Obj;
    public GameObject upgradeRed_obj;
    public GameObject expNode;

    /// <summary>
    /// Selects the tab that SetEquipInfo draws. It starts on Enchant, and only OnClicked changes it
    /// before asking for a redraw.
    /// </summary>
    private EquipTabType mTabType = EquipTabType.Enchant;
    /// <summary>
    /// The item being edited. Handlers change its level, exp, quality_level and star_level in
    /// place, and SyncEquipInfo then writes those four values back into the cached unit data.
    /// </summary>
    private CLASS.EquipInfo m_EquipInfo;
    private MasterClass.Equip_Data m_EquipData;
    public GameObject NeedCost_obj;
    /// <summary>
    /// Seconds of holding needed before the next automatic eat. It starts at 1, shrinks by
    /// speedTime after each tick, and OnPressedSpecial restores it to 1 when the press ends.
    /// </summary>
    private float press_startTime = 1f;
    /// <summary>
    /// press_time counts seconds held since the last tick. speedTime is both the amount the
    /// interval shrinks per tick and the bound below which it stops shrinking.
    /// </summary>
    private float press_time = 0f, speedTime = 0.15f;
    private bool isPressing = false;
    /// <summary>
    /// Item id of the held slot. It is read from the slot GameObject's name, which SetEnchantInfo
    /// sets to the item id.
    /// </summary>
    private string onPressMaterialName;
    /// <summary>
    /// Counts eaten during one hold, keyed by item id. They are sent in a single strengthen request
    /// when the press ends and then cleared.
    /// </summary>
    private Dictionary<string, int> tempLoopEatMaterialDict = new Dictionary<string, int>();

    private readonly string STAR_OBJ_NAME = "Equip_Upgrade_TopStar";
    private readonly string COIN_NAME = "[gold]";
    private readonly string HONOR_GOLD_SPRITE_NAME = "[honor_gold]";
    private readonly string TOKEN = "token";
    private readonly string SEAL = "seal";
    private readonly string RARITY_STONE = "rarity_stone";

    public GameObject enhance_Obj;
    public GameObject enhanceNormal_Obj;
    public GameObject enhanceSpecial_Obj;
    public GameObject enhanceLimitBreak_Obj;
    public GameObject starUp_Obj;

    public EquipControl enhanceEquipControl;
    public Text enhanceEquipName_Text;
    public GameObject enhanceEquipLv_Obj;
    public GameObject enhanceEquipEffect_Obj;
    public EquipControl starUpBeforeEquipControl;
    public EquipControl starUpAfterEquipControl;

    public GameObject enhance_Btn;
    public GameObject oneKeyEnhance_Btn;
    public GameObject enhanceCost_Obj;
    public GameObject enhanceSpecialItem;
    public const string SPECIALITEM = "enhanceSpecialItem";
    /// <summary>
    /// The four experience-item slots for Medal and Seal. Their list order matches the item
    /// suffixes 01 to 04, which the count-refresh loops rely on when they rebuild the id from the
    /// index.
    /// </summary>
    private List<GameObject> specialitemlist = new List<GameObject>();
    public GameObject levelBreak_Btn;
    public GameObject enhanceLevelBreakItem;
    public const string LEVELBREAK = "enhanceLevelBreakItem";
    /// <summary>
    /// Pooled material slots for the level-cap break preview, despawned and respawned on each
    /// refresh that shows the cap state.
    /// </summary>
    private List<GameObject> levelbreakitemlist = new List<GameObject>();
    public GameObject levelbreakCost_Obj;

    public GameObject starUpEffectBefore_Obj;
    public GameObject starUpEffectAfter_Obj;
    public GameObject starUpItem1;
    public GameObject starUpItem2;
    public GameObject starUp_Btn;
    public GameObject starDown_Btn;

    public GameObject notMaxRarity_Obj;
    public GameObject MaxRarity_Obj;
    public Text starUpbeforeName, starUpafterName;

    public Text topTip_Text;
    public Text maxRarity_Text;

    private List<GameObject> m_StarObjList = new List<GameObject>();

    public ParticleSystem levleUpN_Particle;
    public ParticleSystem eatExp_Particle;

    /// <summary>
    /// Returns the live instance this panel mutates, so callers see later level and star changes.
    /// </summary>
    public CLASS.EquipInfo UpgradeEquip()
    {
        return m_EquipInfo;
    }

    enum GET_POWER_TYPE
    {
        LVUP,       //強化
        LIMITBREAK, //突破
        STARUP      //升星
    }

    /// <summary>
    /// Listeners are registered once here. Every label gets its text from Localization by key.
    /// </summary>
    void Start()
    {
        RegisterButtonEvent();

        topTip_Text.text = Localization.GetString("036000079");
        maxRarity_Text.text = Localization.GetString("015000036");
        // Tab文字
        enchantTab_Obj.GetComponent<Text>("Tab_Text").text = Localization.GetString("036000081");
        upgradeTab_Obj.GetComponent<Text>("Tab_Text").text = Localization.GetString("036000080");
        // Btn文字
        oneKeyEnhance_Btn.GetComponent<Text>("Text").text = Localization.GetString("036000082");
        enhance_Btn.GetComponent<Text>("Text").text = Localization.GetString("036000081");
        levelBreak_Btn.GetComponent<Text>("Text").text = Localization.GetString("036000049");
        starUp_Btn.GetComponent<Text>("Text").text = Localization.GetString("036000080");
        starDown_Btn.GetComponent<Text>("Text").text = Localization.GetString("036000088");
    }

    /// <summary>
    /// Clears both tab backgrounds; SetEquipInfo assigns them again. Unity also calls a method with
    /// this name in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        enchantTab_Obj.GetComponent<Image>("TabBg_Image").sprite = null;
        upgradeTab_Obj.GetComponent<Image>("TabBg_Image").sprite = null;
    }

    #region 暫時性
    /// <summary>
    /// The Medal/Seal type the special slots were last built for. SetEnchantInfo compares against
    /// it to choose between rebuilding the slots and only refreshing their counts.
    /// </summary>
    private ENUM.EquipType tempType;
    /// <summary>
    /// The slot currently held, kept so the loop can end the press itself once the level cap is
    /// reached.
    /// </summary>
    GameObject pressbtn;
    #endregion

    /// <summary>
    /// Runs each frame so the long-press timer advances even though no press callback fires between
    /// the down and up events.
    /// </summary>
    void Update()
    {
        ProcessLongPressMaterial();
    }

    #region Button Event
    /// <summary>
    /// Tabs share OnClicked, the three enhance buttons share OnClickFunction, and the star buttons
    /// share OnClickStarUp. Each handler tells its senders apart by comparing GameObject
    /// references.
    /// </summary>
    void RegisterButtonEvent()
    {
        EventListener.Get(enchantTab_Obj).onClick = OnClicked;
        EventListener.Get(upgradeTab_Obj).onClick = OnClicked;
        EventListener.Get(enhance_Btn).onClick = OnClickFunction;
        EventListener.Get(oneKeyEnhance_Btn).onClick = OnClickFunction;
        EventListener.Get(levelBreak_Btn).onClick = OnClickFunction;
        EventListener.Get(starUp_Btn).onClick = OnClickStarUp;
        EventListener.Get(starDown_Btn).onClick = OnClickStarUp;
    }
    #endregion

    #region 長按機制
    /// <summary>
    /// Fires the first eat after one second of holding, then at shorter intervals. The interval
    /// steps through 1.0, 0.85, 0.70, 0.55, 0.40, 0.25 and stops at about 0.10, because 0.10 is no
    /// longer above speedTime.
    /// </summary>
    void ProcessLongPressMaterial()
    {
        //長按機制
        if (isPressing)
        {
            press_time += Time.deltaTime;
        }

        // Reset on each tick rather than subtracting the interval, so any overshoot is dropped.
        // press_time is zeroed on release, so it only grows while isPressing is true.
        if (press_time > press_startTime)
        {
            press_time = 0;
            if (press_startTime > speedTime)
                press_startTime -= speedTime;

            SpecialEquipStrengthenLoop();
        }
    }

    /// <summary>
    /// One tick of the hold loop: eats one of the held item and adds the count to the pending
    /// dictionary. Nothing is sent here; the request goes out when the press ends.
    /// </summary>
    void SpecialEquipStrengthenLoop()
    {
        // The tick does nothing at the level cap or once the held item runs out, but the press
        // stays active until the finger lifts.
        if (!IsMaxLevel() && DataManager.Instance.GetPlayerItem(onPressMaterialName) > 0)
        {
            if (tempLoopEatMaterialDict.ContainsKey(onPressMaterialName))
            {
                // EatMaterialExp with a count of 1 returns 1 if an item was consumed or 0 if not,
                // so this adds the number actually eaten.
                tempLoopEatMaterialDict[onPressMaterialName] += EatMaterialExp(onPressMaterialName, 1);
            }
            else
            {
                tempLoopEatMaterialDict.Add(onPressMaterialName, EatMaterialExp(onPressMaterialName, 1));
            }

            string itemString = string.Empty;
            // The prefix plus the slot index rebuilds each slot's item id; for example, index 0
            // with a Medal gives "token_exp_01".
            if (m_EquipInfo.type == EquipType.Medal)
            {
                itemString = "token_exp_0";
            }
            else
            {
                itemString = "seal_exp_0";
            }
            //素材數量更新
            for (int i = 0; i < specialitemlist.Count; i++)
            {
                specialitemlist[i].GetComponent<Item_OneSlot>().UpdateCountText(DataManager.Instance.GetPlayerItem(itemString + (i + 1)));
            }
            //經驗更新
            RefreshSpecialEquipExpUI();
            // Redraws the level text and the stat preview so each tick shows the new values.
            SetEquipInfo(m_EquipInfo);
            // Reaching the cap ends the press here. That path submits the accumulated counts
            // exactly as a real release would.
            if (IsMaxLevel())
                OnPressedSpecial(pressbtn, false);
        }
    }

    /// <summary>
    /// Fill is current exp over the exp needed for the next level; for example, 30 of 120 gives
    /// 0.25. The label shows the same pair as "30/120".
    /// </summary>
    private void RefreshSpecialEquipExpUI()
    {
        expNode.GetComponent<Image>("ExpBar_Sprite").fillAmount = ((float)m_EquipInfo.exp /(float)LevelUpCost());
        expNode.GetComponent<Text>("ExpValue_Text").text = m_EquipInfo.exp + "/" + LevelUpCost();
    }

    #endregion

    #region 紅點
    private void resetRed() {
        enchanRed_obj.SetActive(false);
        upgradeRed_obj.SetActive(false);
    }

    /// <summary>
    /// checkRedPoint evaluates the whole unit, not just this item. Index 0 drives the enhance tab
    /// badge and index 1 the star tab badge.
    /// </summary>
    private void setRed() {
        bool[] tempRed = checkRedPoint(m_EquipInfo.charID);
        enchanRed_obj.SetActive(tempRed[0]);
        upgradeRed_obj.SetActive(tempRed[1]);
    }
    #endregion

    /// <summary>
    /// Entry point for every redraw, whether from outside callers or after a local change. It fixes
    /// up badges, tab visuals and then the active tab's content.
    /// </summary>
    public void SetEquipInfo(CLASS.EquipInfo info)
    {
        mEquip_Main = PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main);
        // Badges are cleared and pooled star objects returned before m_EquipInfo changes. setRed
        // must come after the assignment because it reads the new charID.
        resetRed();
        PoolManager.Instance.DespawnList(STAR_OBJ_NAME, m_StarObjList);
        m_EquipInfo = info;
        setRed();
        // Master row for the item's name, used later for its rarity material.
        m_EquipData = mEquip_Main.master_Equip[m_EquipInfo.name];

        // Exactly one of the two content roots is shown, matching mTabType.
        enhance_Obj.SetActive(mTabType == EquipTabType.Enchant);
        starUp_Obj.SetActive(mTabType == EquipTabType.Upgrade);

        // The exp bar is refreshed here for every item type and tab.
        RefreshSpecialEquipExpUI();
        //tab顯示
        switch (mTabType)
        {
            case EquipTabType.Enchant:
                // Later siblings draw over earlier ones in a Unity UI hierarchy, so index 2 brings
                // the selected tab in front of the other.
                enchantTab_Obj.transform.SetSiblingIndex(2);    //Tab深度排序
                upgradeTab_Obj.transform.SetSiblingIndex(0);
                enchantTab_Obj.GetComponent<Image>("TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME);
                enchantTab_Obj.GetComponent<Text>("Tab_Text").color = Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR);
                upgradeTab_Obj.GetComponent<Image>("TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME);
                upgradeTab_Obj.GetComponent<Text>("Tab_Text").color = Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
                break;
            case EquipTabType.Upgrade:
                enchantTab_Obj.transform.SetSiblingIndex(0);    //Tab深度排序
                upgradeTab_Obj.transform.SetSiblingIndex(2);
                enchantTab_Obj.GetComponent<Image>("TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME);
                enchantTab_Obj.GetComponent<Text>("Tab_Text").color = Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
                upgradeTab_Obj.GetComponent<Image>("TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME);
                upgradeTab_Obj.GetComponent<Text>("Tab_Text").color = Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR);
                break;
        }

        // 強化一般/Sp裝備
        if (mTabType == EquipTabType.Enchant)
        {
            SetEnchantInfo();
        }
        // 突破/升星
        else
        {
            SetStarUpInfo();
        }
    }

    // 強化
    void SetEnchantInfo()
    {
        // Fills the enchant tab. It chooses among three sub-panels: cap break when the level has
        // reached its cap, gold levelling for ordinary types, or eating experience items for Medal
        // and Seal.
        enhanceEquipControl.SetEquip(m_EquipInfo);
        // The quality tag from the quality display row is appended only when Utility.StringCheck
        // accepts it; the name color comes from the same row.
        enhanceEquipName_Text.text = Localization.GetString(mEquip_Main.master_Equip[m_EquipInfo.name].name) + (Utility.StringCheck(mEquip_Main.master_QualityDisp[m_EquipInfo.quality_level.ToString()].quality_tag) ? mEquip_Main.master_QualityDisp[m_EquipInfo.quality_level.ToString()].quality_tag : string.Empty);
        enhanceEquipName_Text.color = Utility.HexToColor(mEquip_Main.master_QualityDisp[m_EquipInfo.quality_level.ToString()].color);

        enhanceEquipLv_Obj.GetComponent<Text>("EquipLevelTitle_Text").text = Localization.GetString("036000083");
        // Shows level over cap; for example, quality 3 gives "12 / 20".
        enhanceEquipLv_Obj.GetComponent<Text>("EquipLevel_Text").text = m_EquipInfo.level + " / " + GetEquipLevelLimit();

        // EquipStat
        string tempID = GetEquipId();
        enhanceEquipEffect_Obj.GetComponent<Text>("EquipEffectTitle_Text").text = DataManager.Instance.GetValueTypeString(mEquip_Main.master_Equip[tempID].value_type);

        // All three sub-panels are hidden first so that only the branch below switches one back
        // on.
        enhanceLimitBreak_Obj.SetActive(false);
        enhanceNormal_Obj.SetActive(false);
        enhanceSpecial_Obj.SetActive(false);
        // 等級破限
        if (m_EquipInfo.level >= GetEquipLevelLimit())
        {
            enhanceLimitBreak_Obj.SetActive(true);
            // Type values below 4 use StatValue floored to an int; values of 4 and above pass
            // MSStatValue through unchanged.
            if ((int)m_EquipInfo.type < 4)
            {
                enhanceEquipEffect_Obj.GetComponent<Text>("EquipEffectBefore_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(tempID, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level)));
                enhanceEquipEffect_Obj.GetComponent<Text>("EquipEffectAfter_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(tempID, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level + 1)));
            }
            else
            {
                enhanceEquipEffect_Obj.GetComponent<Text>("EquipEffectBefore_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, EquipStatManager.Instance.MSStatValue(tempID, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level));
                enhanceEquipEffect_Obj.GetComponent<Text>("EquipEffectAfter_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, EquipStatManager.Instance.MSStatValue(tempID, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level + 1));
            }

            PoolManager.Instance.DespawnList(LEVELBREAK, levelbreakitemlist);
            // Materials come from the master quality row for the next quality. Each slot is named
            // after its item key so OnClickMaterial can open the acquisition popup for it.
            foreach (string key in mEquip_Main.master_EquipQuality[(m_EquipInfo.quality_level + 1).ToString()].materials.Keys)
            {
                GameObject go = PoolManager.Instance.SpawnInList(LEVELBREAK, enhanceLevelBreakItem, levelbreakitemlist);
                go.name = key;
                go.GetComponent<Item_OneSlot>().SetInfo(key, DataManager.Instance.GetPlayerItem(key), mEquip_Main.master_EquipQuality[(m_EquipInfo.quality_level + 1).ToString()].materials[key], null);
                EventListener.Get(go).onClick = OnClickMaterial;
                go.SetActive(true);
            }

            // Medal and Seal also pay honor gold for the cap break, so they get one extra slot
            // showing the player's balance against QualityUpGoldCost with getGoldCost false.
            switch (m_EquipInfo.type)
            {
                case EquipType.Medal:
                    GameObject tempArrow1 = PoolManager.Instance.SpawnInList(LEVELBREAK, enhanceLevelBreakItem, levelbreakitemlist);
                    // Named with the sprite tag rather than an item id. OnClickMaterial opens a
                    // popup for this slot only if master_Item holds that exact key.
                    tempArrow1.name = HONOR_GOLD_SPRITE_NAME;
                    tempArrow1.GetComponent<Item_OneSlot>().SetInfo(2.ToString(), ItemOneSlotType.Currency, GameAPI.Instance.GetPlayer_Me().user_data.honor_gold, QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false));
                    EventListener.Get(tempArrow1).onClick = OnClickMaterial;
                    tempArrow1.SetActive(true);
                    break;
                case EquipType.Seal:
                    GameObject tempArrow2 = PoolManager.Instance.SpawnInList(LEVELBREAK, enhanceLevelBreakItem, levelbreakitemlist);
                    tempArrow2.name = HONOR_GOLD_SPRITE_NAME;
                    tempArrow2.GetComponent<Item_OneSlot>().SetInfo(2.ToString(), ItemOneSlotType.Currency, GameAPI.Instance.GetPlayer_Me().user_data.honor_gold, QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false));
                    EventListener.Get(tempArrow2).onClick = OnClickMaterial;
                    tempArrow2.SetActive(true);
                    break;
            }

            // The gold cost text for the next quality is shown for every type, including Medal and
            // Seal.
            levelbreakCost_Obj.GetComponent<TextPic>().text = COIN_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1).ToString("N0");
        }
        else
        {
            // EquipStat
            if ((int)m_EquipInfo.type < 4)
            {
                enhanceEquipEffect_Obj.GetComponent<Text>("EquipEffectBefore_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(tempID, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level)));
                enhanceEquipEffect_Obj.GetComponent<Text>("EquipEffectAfter_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(tempID, m_EquipInfo.level + 1, m_EquipInfo.star_level, m_EquipInfo.quality_level)));
            }
            else
            {
                enhanceEquipEffect_Obj.GetComponent<Text>("EquipEffectBefore_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, EquipStatManager.Instance.MSStatValue(tempID, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level));
                enhanceEquipEffect_Obj.GetComponent<Text>("EquipEffectAfter_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, EquipStatManager.Instance.MSStatValue(tempID, m_EquipInfo.level + 1, m_EquipInfo.star_level, m_EquipInfo.quality_level));
            }

            //等級強化
            if (m_EquipInfo.type != EquipType.Medal && m_EquipInfo.type != EquipType.Seal)
            {
                enhanceNormal_Obj.SetActive(true);
                enhanceCost_Obj.GetComponent<TextPic>().text = COIN_NAME + " " + LevelUpCost();
            }
            else
            {
                enhanceSpecial_Obj.SetActive(true);
                // Slots are rebuilt only when the type differs from the one they were last built
                // for. Switching between two Medals keeps the existing slots and takes the else
                // branch.
                if (tempType != m_EquipInfo.type)
                {
                    tempType = m_EquipInfo.type;
                    //MedalSealLevelUpMaterialLoop
                    string itemString = string.Empty;
                    if (m_EquipInfo.type == EquipType.Medal)
                    {
                        itemString = "token_exp_0";
                    }
                    else
                    {
                        itemString = "seal_exp_0";
                    }
                    PoolManager.Instance.DespawnList(SPECIALITEM, specialitemlist);
                    // Builds four slots with ids suffixed 01 to 04. A click eats one item
                    // immediately; a press starts the timed loop driven by Update.
                    for (int i = 0; i < 4; i++)
                    {
                        GameObject go = PoolManager.Instance.SpawnInList(SPECIALITEM, enhanceSpecialItem, specialitemlist);
                        go.GetComponent<Item_OneSlot>().SetInfo(itemString + (i + 1), DataManager.Instance.GetPlayerItem(itemString + (i + 1)));
                        go.name = itemString + (i + 1);
                        EventListener.Get(go).onClick = OnClickSpecial;
                        EventListener.Get(go).onPress = OnPressedSpecial;
                        go.SetActive(true);
                    }
                }
                else
                {
                    //MedalSealLevelUpMaterialLoop
                    string itemString = string.Empty;
                    if (m_EquipInfo.type == EquipType.Medal)
                    {
                        itemString = "token_exp_0";
                    }
                    else
                    {
                        itemString = "seal_exp_0";
                    }
                    //素材數量更新
                    for (int i = 0; i < specialitemlist.Count; i++)
                    {
                        specialitemlist[i].GetComponent<Item_OneSlot>().UpdateCountText(DataManager.Instance.GetPlayerItem(itemString + (i + 1)));
                    }
                }

            }
        }
    }

    /// <summary>
    /// 取得equip_id[強化/升星要用]
    /// </summary>
    /// <returns></returns>
    string GetEquipId()
    {
        string id = string.Empty;
        switch (m_EquipInfo.type)
        {
            case EquipType.Weapon:
                if (m_EquipInfo.star_level > 0)
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].weapon_awake;
                }
                else
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].weapon;
                }
                break;
            case EquipType.Cloth:
                if (m_EquipInfo.star_level > 0)
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].clothes_awake;
                }
                else
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].clothes;
                }
                break;
            case EquipType.Artifact_A:
                if (m_EquipInfo.star_level > 0)
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].artifact_a_awake;
                }
                else
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].artifact_a;
                }
                break;
            case EquipType.Artifact_B:
                if (m_EquipInfo.star_level > 0)
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].artifact_b_awake;
                }
                else
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].artifact_b;
                }
                break;
            case EquipType.Medal:
                if (m_EquipInfo.star_level > 0)
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].medal_awake;
                }
                else
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].medal;
                }
                break;
            case EquipType.Seal:
                if (m_EquipInfo.star_level > 0)
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].seal_awake;
                }
                else
                {
                    id = mEquip_Main.master_CharEquip[m_EquipInfo.charID].seal;
                }
                break;
        }
        return id;
    }

    /// <summary>
    /// 突破/升星
    /// </summary>
    void SetStarUpInfo()
    {
        MaxRarity_Obj.SetActive(IsMaxRarity());
        notMaxRarity_Obj.SetActive(!IsMaxRarity());
        m_EquipData = mEquip_Main.master_Equip[m_EquipInfo.name];

        //模擬目前升星裝備
        CLASS.EquipInfo currentEquipInfo = new CLASS.EquipInfo(m_EquipInfo.charID, m_EquipInfo.type, m_EquipInfo.name, m_EquipInfo.level, m_EquipInfo.quality_level, m_EquipInfo.star_level, m_EquipInfo.exp, m_EquipInfo.pic_name);
        //模擬升星後裝備
        CLASS.EquipInfo upStarEquipInfo = new CLASS.EquipInfo(m_EquipInfo.charID, m_EquipInfo.type, m_EquipInfo.name, m_EquipInfo.level, m_EquipInfo.quality_level, GetRarityUpLevel(m_EquipInfo.star_level), m_EquipInfo.exp, m_EquipInfo.pic_name);

        starUpBeforeEquipControl.SetEquip(currentEquipInfo);
        starUpAfterEquipControl.SetEquip(upStarEquipInfo);

        // EquipStat
        string tempID = GetEquipId();
        // Same split as the enchant tab: type values below 4 show floored StatValue, the rest show
        // MSStatValue. The after value uses the raised star level.
        if ((int)m_EquipInfo.type < 4)
        {
            starUpEffectBefore_Obj.GetComponent<Text>("EquipEffectTitle_Text").text = DataManager.Instance.GetValueTypeString(mEquip_Main.master_Equip[tempID].value_type);
            starUpEffectAfter_Obj.GetComponent<Text>("EquipEffectTitle_Text").text = DataManager.Instance.GetValueTypeString(mEquip_Main.master_Equip[tempID].value_type);
            starUpEffectBefore_Obj.GetComponent<Text>("EquipEffect_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(tempID, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level)));
            starUpEffectAfter_Obj.GetComponent<Text>("EquipEffect_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(tempID, m_EquipInfo.level, GetRarityUpLevel(m_EquipInfo.star_level), m_EquipInfo.quality_level)));
        }
        else
        {
            starUpEffectBefore_Obj.GetComponent<Text>("EquipEffectTitle_Text").text = DataManager.Instance.GetValueTypeString(mEquip_Main.master_Equip[tempID].value_type);
            starUpEffectBefore_Obj.GetComponent<Text>("EquipEffect_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, EquipStatManager.Instance.MSStatValue(tempID, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level));
            starUpEffectAfter_Obj.GetComponent<Text>("EquipEffectTitle_Text").text = DataManager.Instance.GetValueTypeString(mEquip_Main.master_Equip[tempID].value_type);
            starUpEffectAfter_Obj.GetComponent<Text>("EquipEffect_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(tempID).value_type, EquipStatManager.Instance.MSStatValue(tempID, m_EquipInfo.level, GetRarityUpLevel(m_EquipInfo.star_level), m_EquipInfo.quality_level));
        }
        // 狀態為武器、勳章、印記時，顯示特殊材料
        if (m_EquipInfo.type == EquipType.Weapon || m_EquipInfo.type == EquipType.Seal || m_EquipInfo.type == EquipType.Medal)
        {
            starUpItem1.GetComponent<Item_OneSlot>().SetInfo(m_EquipData.rarity_material, DataManager.Instance.GetPlayerItem(m_EquipData.rarity_material), GetRarityUpCost(m_EquipInfo.type, GetRarityUpLevel(m_EquipInfo.star_level)));
            EventListener.Get(starUpItem1).onClick = OnClickMaterial;
            starUpItem1.SetActive(true);
        }
        else
        {
            starUpItem1.SetActive(false);
        }

        starUpbeforeName.text = Localization.GetString(mEquip_Main.master_Equip[currentEquipInfo.name].name);
        starUpafterName.text = Localization.GetString(mEquip_Main.master_Equip[upStarEquipInfo.name].name);
        // Passing EquipType.Count sends GetRarityUpCost to its default branch, which returns the
        // stone_cost column for the target star.
        starUpItem2.GetComponent<Item_OneSlot>().SetInfo(RARITY_STONE, DataManager.Instance.GetPlayerItem(RARITY_STONE), GetRarityUpCost(EquipType.Count, GetRarityUpLevel(m_EquipInfo.star_level)));
        EventListener.Get(starUpItem2).onClick = OnClickMaterial;
    }

    #region 等級/稀有度上限、材料
    // 等級限制
    int GetEquipLevelLimit() { return 10 + (m_EquipInfo.quality_level - 1) * 5; }

    // 勳章或印記字串
    string GetMedalOrSealName() { return m_EquipInfo.type == EquipType.Medal ? TOKEN : SEAL; }

    // 升級後的稀星度
    int GetRarityUpLevel(int level)
    {
        int _level = 0;
        if ((level + 1) >= mEquip_Main.master_GameSettingTable.equip_rarity_max)
        {
            _level = mEquip_Main.master_GameSettingTable.equip_rarity_max;
        }
        else
        {
            _level = level + 1;
        }
        return _level;
    }

    // 是否有特殊材料
    bool HasSpecialMaterial(string name) { return !string.IsNullOrEmpty(name) && name != "null"; }

    /// <summary>
    /// 升星材料數量
    /// </summary>
    /// <param name="type"></param>
    /// <param name="starLevel"></param>
    /// <returns></returns>
    int GetRarityUpCost(EquipType type, int starLevel)
    {
        switch (type)
        {
            default: return mEquip_Main.master_EquipRarity[starLevel.ToString()].stone_cost;
            case EquipType.Weapon: return mEquip_Main.master_EquipRarity[starLevel.ToString()].w_material_cost;
            case EquipType.Medal:
            case EquipType.Seal: return mEquip_Main.master_EquipRarity[starLevel.ToString()].ts_material_cost;
        }
    }

    // 突破所需材料數量
    int GetQualityUpCost(int level, string name)
    {
        return mEquip_Main.master_EquipQuality[level.ToString()].materials[name];
    }

    // 設定素材需求數量
    void SetMaterialCost(GameObject go, string name, int requiredAmount, bool isLevelUp = false)
    {
        string ownNum = DataManager.Instance.GetPlayerItem(name).ToString("N0");
        string countStr = isLevelUp ? ownNum : ownNum + '/' + requiredAmount.ToString("N0");
        string expStr = isLevelUp ? mEquip_Main.master_Item[name].exp.ToString("N0") : string.Empty;

        bool lackOfMaterial = isLevelUp ? DataManager.Instance.GetPlayerItem(name) == 0 : DataManager.Instance.GetPlayerItem(name) < requiredAmount;

        if (lackOfMaterial)
        {
            countStr = "<color=red>" + countStr + "</color>";
            go.GetComponent<Image>("ItemFrame_Image").color = UnityEngine.Color.gray;
            go.GetComponent<RawImage>("ItemIcon_Image").color = UnityEngine.Color.gray;
        }
        else
        {
            go.GetComponent<Image>("ItemFrame_Image").color = UnityEngine.Color.white;
            go.GetComponent<RawImage>("ItemIcon_Image").color = UnityEngine.Color.white;
        }

        if (isLevelUp)
        {
            go.transform.Find("Normal").gameObject.SetActive(false);
            go.transform.Find("Special").gameObject.SetActive(true);
            go.GetComponent<Text>("Special/Count_Text").text = countStr;
            go.GetComponent<Text>("Special/Exp_Text").text = "+" + expStr;
        }
        else
        {
            go.transform.Find("Normal").gameObject.SetActive(true);
            go.transform.Find("Special").gameObject.SetActive(false);
            go.GetComponent<Text>("Normal/Count_Text").text = countStr;
            go.GetComponent<Text>("Normal/Exp_Text").text = expStr;
        }

        go.SetActive(true);
    }

    /// <summary>
    /// Medal and Seal show the honor gold cost for the next quality with the honor gold tag; every
    /// other type shows the gold cost with the coin tag.
    /// </summary>
    void SetHonorGold()
    {
        // 特殊處理
        switch (m_EquipInfo.type)
        {
            case EquipType.Medal:
                NeedCost_obj.GetComponent<TextPic>().text = HONOR_GOLD_SPRITE_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false).ToString("N0");
                break;
            case EquipType.Seal:
                NeedCost_obj.GetComponent<TextPic>().text = HONOR_GOLD_SPRITE_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false).ToString("N0");
                break;
            default: NeedCost_obj.GetComponent<TextPic>().text = COIN_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1).ToString("N0");
                break;
        }
    }
    #endregion

    /// <summary>
    /// Consumes the named item one at a time while any remain and the level is below its cap,
    /// adding its exp through CheckMedalSealLevel. With the default eatCount of -1 it runs until
    /// the item or the cap is exhausted; a positive eatCount stops after that many. It returns the
    /// number of items consumed.
    /// </summary>
    int EatMaterialExp(string name, int eatCount = -1)
    {
        int exp = mEquip_Main.master_Item[name].exp;
        // Power and level are sampled before eating so that the popup can show the gain
        // afterwards.
        int myBoforePower = CharacterStatManager.Instance.GetPower(m_EquipInfo.charID);
        int eatCountBefore = m_EquipInfo.level;
        int count = 0;
        //粒子
        eatExp_Particle.Play();
        while (DataManager.Instance.GetPlayerItem(name) > 0 && m_EquipInfo.level < GetEquipLevelLimit())
        {
            //消耗一個素材
            DataManager.Instance.DeductPlayerItem(name, 1);
            count++;
            // CheckMedalSealLevel only returns the number of levels gained; the level itself is
            // changed here.
            m_EquipInfo.level += CheckMedalSealLevel(exp);
            if (eatCount > 0 && count == eatCount)
            {
                break;
            }
        }
        int eatCountAfter = m_EquipInfo.level;
        // The power-up popup appears only when the level rose and the character's power actually
        // increased.
        if (eatCountAfter > eatCountBefore)
        {
            if (CharacterStatManager.Instance.GetPower(m_EquipInfo.charID) - myBoforePower > 0)
            {
                PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).ShowPowerUpShow(myBoforePower, CharacterStatManager.Instance.GetPower(m_EquipInfo.charID) - myBoforePower);
            }
        }

        return count;
    }

    /// <summary>
    /// Bound to the slots' press event: true on press down, false on release. On release it submits
    /// the hold's accumulated counts and restores the timer so the next hold starts at a one-second
    /// delay again.
    /// </summary>
    void OnPressedSpecial(GameObject go, bool state)
    {
        pressbtn = go;
        isPressing = state;
        onPressMaterialName = go.name;
        if (!state)
        {
            if (tempLoopEatMaterialDict.ContainsKey(onPressMaterialName))
            {
                // Sent only when the held item has a positive accumulated count, so a quick press
                // with no tick sends nothing.
                if (tempLoopEatMaterialDict.Count > 0 && tempLoopEatMaterialDict[onPressMaterialName] > 0)
                {
                    // The callback is null because local state was already updated tick by tick;
                    // SyncEquipInfo then copies it into the cached unit data.
                    GameAPI.Instance.Player_Special_Equip_Strengthen(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, tempLoopEatMaterialDict, null);
                    SyncEquipInfo();
                    PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
                }
            }
            press_time = 0;
            press_startTime = 1f;
            // Cleared on every release, whether or not a request went out.
            tempLoopEatMaterialDict.Clear();
        }
    }

    /// <summary>
    /// Single click on a Medal/Seal slot: eats one item and sends a one-entry request at once,
    /// unlike the hold loop, which batches.
    /// </summary>
    void OnClickSpecial(GameObject btn)
    {
        //連點一次效果
        Dictionary<string, int> materialList = new Dictionary<string, int>();

        //經驗值計算
        var oriPower = CharacterStatManager.Instance.GetPower(m_EquipInfo.charID);
        int nextLevel = m_EquipInfo.level;

        string name = btn.name;
        if (DataManager.Instance.GetPlayerItem(name) > 0)
        {
            AudioManager.Instance.PlayEffect("sys_ui_su01");
            materialList[name] = EatMaterialExp(name, 1);
            RefreshSpecialEquipExpUI();
            GameAPI.Instance.Player_Special_Equip_Strengthen(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, materialList, null);
            if (m_EquipInfo.level > nextLevel)
            {
                // Index 0 of the cached equip_info array holds the level, matching the layout
                // SyncEquipInfo writes.
                GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].equip_info[(int)m_EquipInfo.type][0] = m_EquipInfo.level;
                CharacterStatManager.Instance.ShouldCheckPower(m_EquipInfo.charID);
                PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).ShowPowerUpShow(oriPower, CharacterStatManager.Instance.GetPower(m_EquipInfo.charID) - oriPower);
                // Redrawn only when a level was gained; otherwise only the exp bar changed.
                SetEquipInfo(m_EquipInfo);
            }
        }
        else
        {
            // Toast when none of the item is owned.
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000043"));
        }
        // Runs whether or not anything was eaten, so the cached unit data and the character view
        // always match m_EquipInfo.
        SyncEquipInfo();
        PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
    }

    /// <summary>
    /// Adds exp to the item, then spends exp on as many levels as it covers below the cap, playing
    /// the particle and pulse once per level. It works on a local level counter and returns the
    /// gain without setting the level. For example: level 3 with exp 40 gains 100, giving 140; the
    /// next level needs 120, so level 4 with exp 20 remains; the next needs 150, so it returns 1.
    /// </summary>
    int CheckMedalSealLevel(int exp)
    {
        int level = m_EquipInfo.level;
        m_EquipInfo.exp += exp;
        int needExp = LevelUpCost(m_EquipInfo.type, level, level + 1);
        // The cap check reads quality_level from m_EquipInfo. Exp beyond the cap stays banked in
        // exp, and DoneForQualityUpShow later converts it once the cap rises.
        while (m_EquipInfo.exp >= needExp && level < GetEquipLevelLimit())
        {
            CharacterStatManager.Instance.ShouldCheckPower(m_EquipInfo.charID);
            m_EquipInfo.exp -= needExp;
            level++;
            //粒子
            levleUpN_Particle.Play();
            OnSpecialLevelUp();
            needExp = LevelUpCost(m_EquipInfo.type, level, level + 1);
        }
        return level - m_EquipInfo.level;
    }

    /// <summary>
    /// 等級破限金幣花費
    /// </summary>
    /// <param name="type"></param>
    /// <param name="level"></param>
    /// <param name="getGoldCost">true:金幣 false:榮譽</param>
    /// <returns></returns>
    int QualityUpGoldCost(EquipType type, int level, bool getGoldCost = true)
    {
        return getGoldCost ? mEquip_Main.master_EquipQuality[level.ToString()].gold_consumpt : type == EquipType.Medal ? mEquip_Main.master_EquipQuality[level.ToString()].honor_gold : type == EquipType.Seal ? mEquip_Main.master_EquipQuality[level.ToString()].honor_gold : 0;
    }

    /// <summary>
    /// 強化等級上限
    /// </summary>
    /// <param name="type"></param>
    /// <param name="limitAmount">比對值</param>
    /// <returns></returns>
    int LevelUpLimit(EquipType type, int limitAmount)
    {
        int level = m_EquipInfo.level;
        int cost = LevelUpCost(type, level, level + 1);
        bool run = true;
        while (run)
        {
            if (limitAmount >= cost)
            {
                level++;
                cost += LevelUpCost(type, level, level + 1);
                // Reaching the cap ends the loop and pins the result to the cap even if more could
                // be afforded.
                if (level >= GetEquipLevelLimit())
                {
                    run = false;
                    level = GetEquipLevelLimit();
                }
            }
            else
            {
                run = false;
            }
        }
        // A summed cost of zero or less forces the result to 0.
        if (cost <= 0)
        {
            level = 0;
        }
        return level;
    }

    /// <summary>
    /// Cost for the single next level of the current item.
    /// </summary>
    int LevelUpCost()
    {
        return LevelUpCost(m_EquipInfo.type, m_EquipInfo.level, m_EquipInfo.level + 1);
    }

    /// <summary>
    /// Sums the per-level cost for levels from + 1 through targetLevel. For example, from 3 to 5
    /// adds rows "4" and "5". Medal and Seal use their exp columns. Type value 0 pays gold_cost in
    /// full; other types pay half of it, converted by Utility.LoadInt.
    /// </summary>
    int LevelUpCost(EquipType type, int from, int targetLevel)
    {
        int cost = 0;
        for (int i = from + 1; i < targetLevel + 1; i++)
        {
            switch (type)
            {
                case EquipType.Medal: cost += mEquip_Main.master_EquipLevel[i.ToString()].medal_exp; break;
                case EquipType.Seal: cost += mEquip_Main.master_EquipLevel[i.ToString()].seal_exp; break;
                default: cost += (int)type == 0 ? mEquip_Main.master_EquipLevel[i.ToString()].gold_cost : Utility.LoadInt(mEquip_Main.master_EquipLevel[i.ToString()].gold_cost * 0.5f); break;
            }
        }
        return cost;
    }

    bool IsMaxLevel()
    {
        return m_EquipInfo.level >= GetEquipLevelLimit();
    }

    /// <summary>
    /// True once star_level reaches equip_rarity_max; GetRarityUpLevel clamps to the same value.
    /// </summary>
    bool IsMaxRarity()
    {
        return m_EquipInfo.star_level >= mEquip_Main.master_GameSettingTable.equip_rarity_max;
    }

    /// <summary>
    /// Sums every entry in the player's quartz data and sends the star-down request only when the
    /// total is strictly above the quartz_cost of the current star level's rarity row. Otherwise it
    /// shows a toast.
    /// </summary>
    public void AcceptDownGrade()
    {
        int quartzCost = mEquip_Main.master_EquipRarity[m_EquipInfo.star_level.ToString()].quartz_cost;
        Player_Query_Quartz query_Quartz = GameAPI.Instance.GetPlayer_Query_Quartz();
        int playerQuartz = 0;
        foreach (string key in query_Quartz.quartz_data.Keys)
        {
            playerQuartz += query_Quartz.quartz_data[key];
        }

        if (playerQuartz > quartzCost)
        {
            GameAPI.Instance.Player_Equip_Star_Down(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, new GameAPI.OnCallback(OnPlayerEquipStarDown), true);
        }
        else
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("1007"));
        }
    }

    /// <summary>
    /// On success the star is lowered locally and written to index 2 of the cached equip array. The
    /// panel is then redrawn and synced, and the character's stored power is refreshed after
    /// CharacterStatManager.Init.
    /// </summary>
    public void OnPlayerEquipStarDown(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            m_EquipInfo.star_level--;
            GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].equip_info[(int)m_EquipInfo.type][2] = m_EquipInfo.star_level;
            SetEquipInfo(m_EquipInfo);
            SyncEquipInfo();
            CharacterStatManager.Instance.ShouldCheckPower(m_EquipInfo.charID);
            PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
            CharacterStatManager.Instance.Init();
            GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].power = CharacterStatManager.Instance.GetPower(m_EquipInfo.charID);
        }
    }

    /// <summary>
    /// Star up checks rarity stones and, if the item has one, its special material against the
    /// target star's costs, then sends the request. Star down only opens a confirmation popup.
    /// </summary>
    void OnClickStarUp(GameObject btn)
    {
        //===========================================
        //升星
        //===========================================
        if (btn == starUp_Btn)
        {
            if (!IsMaxRarity())
            {
                int starLevel = GetRarityUpLevel(m_EquipInfo.star_level);

                string sMaterial = m_EquipData.rarity_material;
                int rarity_cost = GetRarityUpCost(EquipType.Count, starLevel);
                int special_cost = 0;
                if (HasSpecialMaterial(sMaterial)) // 有特殊材料
                    special_cost = GetRarityUpCost(m_EquipInfo.type, starLevel);

                // special_cost stays 0 when there is no special material, so the second test
                // compares the owned count against 0.
                bool isExchange = DataManager.Instance.GetPlayerItem(RARITY_STONE) >= rarity_cost && DataManager.Instance.GetPlayerItem(sMaterial) >= special_cost;

                // Passed as user data and read back by OnEquipStarUp as stone count, material name
                // and material count, in that order.
                string[] mobj = new string[] { rarity_cost.ToString(), sMaterial, special_cost.ToString() };
                if (isExchange)
                {
                    GameAPI.Instance.Player_Equip_Star_Up(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, new GameAPI.OnCallback(OnEquipStarUp), true, mobj);
                }
                else
                {
                    PanelManager.Instance.ShowToastMessage(Localization.GetString("015000043"));
                }
            }
            else
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("1514"));
            }
        }
        //===========================================
        //降星
        //===========================================
        else if (btn == starDown_Btn)
        {
            // Star 0 cannot be lowered; a toast is shown instead.
            if (m_EquipInfo.star_level < 1)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("1515"));
                return;
            }
            string rarity_material = m_EquipData.rarity_material;
            // Costs for lowering are read from the current star level's rarity row, the row whose
            // costs apply when raising to this star.
            int rarity_cost = GetRarityUpCost(EquipType.Count, m_EquipInfo.star_level);
            int special_cost = 0;
            if (HasSpecialMaterial(rarity_material)) // 有特殊材料
                special_cost = GetRarityUpCost(m_EquipInfo.type, m_EquipInfo.star_level);
            PanelManager.Instance.ShowPopPanel(PopPanelType.EquipDowngradeConfirm);
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.EquipDowngradeConfirm, new object[] { mEquip_Main.master_EquipRarity[(m_EquipInfo.star_level -1).ToString()].quartz_cost, RARITY_STONE, rarity_cost, rarity_material, special_cost, m_EquipInfo.star_level - 1 });
        }
    }

    /// <summary>
    /// Dispatches the three enchant buttons. Single enhance and one-key enhance are gated by the
    /// player level in master_UIActivate row "35". Level break is gated by the unit's level against
    /// the next quality row's max_lv.
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        if (btn == enhance_Btn)
        {
            if (GameAPI.Instance.GetPlayer_Me().user_data.level >= mEquip_Main.master_UIActivate["35"].act_lv)
            {
                // Medal, Seal and capped items fall through silently here; they level through the
                // eat slots or need a cap break instead.
                if (m_EquipInfo.type != EquipType.Medal && m_EquipInfo.type != EquipType.Seal && !IsMaxLevel())
                {
                    bool canLevelUp = GameAPI.Instance.GetPlayer_Me().user_data.gold >= LevelUpCost();
                    if (canLevelUp)
                    {
                        // Maps the character to a four-slot array with a 1 in the slot matching
                        // the type value; for example, type 2 sends {0, 0, 1, 0}.
                        Dictionary<string, int[]> mobj = new Dictionary<string, int[]> { {
                        m_EquipInfo.charID,
                        new int[]
                        {
                            (int)m_EquipInfo.type == 0 ? 1 : 0,
                            (int)m_EquipInfo.type == 1 ? 1 : 0,
                            (int)m_EquipInfo.type == 2 ? 1 : 0,
                            (int)m_EquipInfo.type == 3 ? 1 : 0
                        }
                    } };
                        GameAPI.Instance.Player_Equip_Strengthen(mobj, new GameAPI.OnCallback(OnEquipStrengthen));
                    }
                    else { PanelManager.Instance.ShowToastMessage(Localization.GetString("1009")); }
                }
            }
            else
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000080"));
            }

        }
        else if (btn == oneKeyEnhance_Btn)
        {
            if (GameAPI.Instance.GetPlayer_Me().user_data.level >= mEquip_Main.master_UIActivate["35"].act_lv)
            {
                // The target level is computed from the player's current gold; the request carries
                // only the difference.
                int lv = LevelUpLimit(m_EquipInfo.type, GameAPI.Instance.GetPlayer_Me().user_data.gold);
                if (lv > m_EquipInfo.level)
                {
                    // Each slot holds the number of levels to add. For example, type 0 going from
                    // level 5 to 7 sends {2, 0, 0, 0}.
                    Dictionary<string, int[]> mobj = new Dictionary<string, int[]> { {
                        m_EquipInfo.charID,
                        new int[]
                        {
                            (int)m_EquipInfo.type == 0 ? lv - m_EquipInfo.level : 0,
                            (int)m_EquipInfo.type == 1 ? lv - m_EquipInfo.level : 0,
                            (int)m_EquipInfo.type == 2 ? lv - m_EquipInfo.level : 0,
                            (int)m_EquipInfo.type == 3 ? lv - m_EquipInfo.level : 0
                        }
                    } };
                    GameAPI.Instance.Player_Equip_Strengthen(mobj, new GameAPI.OnCallback(OnEquipStrengthenOneKey));
                }
                else
                {
                    PanelManager.Instance.ShowToastMessage(Localization.GetString("1009"));
                }
            }
            else
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000080"));
            }
        }
        else if (btn == levelBreak_Btn)
        {
            // 突破處理
            int qualityLv = m_EquipInfo.quality_level + 1;

            if (GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].lv >= mEquip_Main.master_EquipQuality[qualityLv.ToString()].max_lv)
            {
                // 檢查材料是否足夠
                bool canBreak = false;
                Dictionary<string, int> materials = new Dictionary<string, int>();
                foreach (string key in mEquip_Main.master_EquipQuality[qualityLv.ToString()].materials.Keys)
                {
                    canBreak = DataManager.Instance.GetPlayerItem(key) >= GetQualityUpCost(qualityLv, key);
                    materials.Add(key, GetQualityUpCost(qualityLv, key));
                    if (!canBreak) { break; }
                }

                // 金幣、榮譽金檢查
                if (m_EquipInfo.type == EquipType.Medal)
                    canBreak = canBreak ? GameAPI.Instance.GetPlayer_Me().user_data.honor_gold >= QualityUpGoldCost(m_EquipInfo.type, qualityLv, false) : false;
                else if (m_EquipInfo.type == EquipType.Seal)
                    canBreak = canBreak ? GameAPI.Instance.GetPlayer_Me().user_data.honor_gold >= QualityUpGoldCost(m_EquipInfo.type, qualityLv, false) : false;
                else
                    canBreak = canBreak ? GameAPI.Instance.GetPlayer_Me().user_data.gold >= QualityUpGoldCost(m_EquipInfo.type, qualityLv) : false;

                if (canBreak)
                {
                    // Type values of 4 and above use the special quality-up call; lower values use
                    // the four-slot array form. Both pass the materials dictionary, which
                    // OnEquipQualityUp deducts on success.
                    if ((int)m_EquipInfo.type >= 4)
                        GameAPI.Instance.Player_Special_Equip_Quality_Up(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, new GameAPI.OnCallback(OnEquipQualityUp), true, materials);
                    else
                        GameAPI.Instance.Player_Equip_Quality_Up(Utility.LoadInt(m_EquipInfo.charID), new int[] { (int)m_EquipInfo.type == 0 ? 1 : 0, (int)m_EquipInfo.type == 1 ? 1 : 0, (int)m_EquipInfo.type == 2 ? 1 : 0, (int)m_EquipInfo.type == 3 ? 1 : 0 }, new GameAPI.OnCallback(OnEquipQualityUp), true, materials);
                }
            }

            // 檢查跳出原因
            if (GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].lv < mEquip_Main.master_EquipQuality[qualityLv.ToString()].max_lv)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000032", new object[] { mEquip_Main.master_EquipQuality[qualityLv.ToString()].max_lv }));
            }
            else if (m_EquipInfo.type == EquipType.Medal && GameAPI.Instance.GetPlayer_Me().user_data.honor_gold < QualityUpGoldCost(m_EquipInfo.type, qualityLv, false))
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000034"));
            }
            else if (m_EquipInfo.type == EquipType.Seal && GameAPI.Instance.GetPlayer_Me().user_data.honor_gold < QualityUpGoldCost(m_EquipInfo.type, qualityLv, false))
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000035"));
            }
            else if ((int)m_EquipInfo.type < 4 && GameAPI.Instance.GetPlayer_Me().user_data.gold < QualityUpGoldCost(m_EquipInfo.type, qualityLv))
            {
                // A gold shortfall opens a message box of type GotoBuyGold instead of a toast.
                PanelManager.Instance.ShowCommonMessage(Localization.GetString(string.Empty), Localization.GetString("810000001"), MessageType.GotoBuyGold);
            }
            else if (mEquip_Main.master_GameSettingTable.equip_quality_max <= m_EquipInfo.quality_level)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000033"));
            }
            else
            {
                // 顯示素材不足道具途徑
                foreach (string key in mEquip_Main.master_EquipQuality[qualityLv.ToString()].materials.Keys)
                {
                    // Only the first short material opens its acquisition popup, and only if
                    // master_Item knows the key.
                    if (DataManager.Instance.GetPlayerItem(key) < GetQualityUpCost(qualityLv, key))
                    {
                        if (mEquip_Main.master_Item.ContainsKey(key))
                        {
                            PanelManager.Instance.SetPopPanelInfo(PopPanelType.ItemGetWay, new object[] { key });
                            PanelManager.Instance.ShowPopPanel(PopPanelType.ItemGetWay);
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Slot names are item ids, so the name is the lookup key. Slots whose names are not in
    /// master_Item, such as the honor-gold slot, do nothing on click.
    /// </summary>
    void OnClickMaterial(GameObject btn)
    {
        if (mEquip_Main.master_Item.ContainsKey(btn.name))
        {
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.ItemGetWay, new object[] { btn.name });
            PanelManager.Instance.ShowPopPanel(PopPanelType.ItemGetWay);
        }
    }

    /// <summary>
    /// Switches the tab and redraws. The same item stays selected.
    /// </summary>
    void OnClicked(GameObject go)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Tab);
        if (go == enchantTab_Obj){
            mTabType = EquipTabType.Enchant;
            SetEquipInfo(m_EquipInfo);
        }else if (go == upgradeTab_Obj){
            mTabType = EquipTabType.Upgrade;
            SetEquipInfo(m_EquipInfo);
        }
    }

    /// <summary>
    /// Writes the cached equip array for this slot in the fixed layout [level, quality, star, exp],
    /// then refreshes every character's badge in the bottom member panel. It does nothing when the
    /// character is missing from unit_data.
    /// </summary>
    void SyncEquipInfo()
    {
        if (GameAPI.Instance.GetPlayer_Unit().unit_data.ContainsKey(m_EquipInfo.charID))
        {
            int[] tempArr = new int[4] { m_EquipInfo.level, m_EquipInfo.quality_level, m_EquipInfo.star_level, m_EquipInfo.exp };
            GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].equip_info[(int)m_EquipInfo.type] = tempArr;

            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(GamePanelType.Equip, PanelType.Bottom).RefreshAllCharsRedPoint();
        }
    }

    /// <summary>
    /// Passes the character id, LevelUpType, item and power strings to the limit-break success
    /// popup, then shows it.
    /// </summary>
    void ShowSuccessAnimation(LevelUpType type, string[] power)
    {
        PanelManager.Instance.SetPopPanelInfo(PopPanelType.LimitBreakSuccess, new object[] { m_EquipInfo.charID, type, m_EquipInfo, power });
        PanelManager.Instance.ShowPopPanel(PopPanelType.LimitBreakSuccess);
    }

    #region API Callback
    /// <summary>
    /// Buttons stay locked from here until the last callback of NormalLevelUpShow unlocks them, so
    /// a second enhance cannot start mid-animation.
    /// </summary>
    void OnEquipStrengthen(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            GameManager.Instance.SetButtonLock(true);
            NormalLevelUpShow();
        }
    }

    void OnEquipStrengthenOneKey(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            GameManager.Instance.SetButtonLock(true);
            OneKeyNormalLevelUpShow();
        }
    }

    /// <summary>
    /// Deducts the stones and, if a material name was sent, the special material, using the payload
    /// built in OnClickStarUp. It then raises the star, recomputes power and opens the star-up
    /// popup with the power from before the change.
    /// </summary>
    void OnEquipStarUp(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            string[] materialObj = (string[])mobj;

            DataManager.Instance.DeductPlayerItem(RARITY_STONE, Utility.LoadInt(materialObj[0]));
            // The material deduction is skipped when the name fails Utility.StringCheck.
            if (Utility.StringCheck(Utility.LoadString(materialObj[1])))
            {
                DataManager.Instance.DeductPlayerItem(Utility.LoadString(materialObj[1]), Utility.LoadInt(materialObj[2]));
            }

            // Power is captured before the star change so the popup can show the difference.
            var tempOriPower = CharacterStatManager.Instance.GetPower(m_EquipInfo.charID);
            m_EquipInfo.star_level++;

            GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].equip_info[(int)m_EquipInfo.type][2] = m_EquipInfo.star_level;

            CharacterStatManager.Instance.ShouldCheckPower(m_EquipInfo.charID);
            CharacterStatManager.Instance.Init();
            GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].power = CharacterStatManager.Instance.GetPower(m_EquipInfo.charID);
            SyncEquipInfo();
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.EquipStarUp, new object[] { m_EquipInfo.charID, m_EquipInfo, tempOriPower });
            PanelManager.Instance.ShowPopPanel(PopPanelType.EquipStarUp);
        }
    }
    #endregion

    #region Animator

    /// <summary>
    /// Timeline: the particle starts at time 0, the level text scales to 1.2 over 0.25 s, and at
    /// 0.1 s the data update runs. The text then scales back over 0.25 s, and at 0.5 s the color is
    /// restored and buttons unlock.
    /// </summary>
    void NormalLevelUpShow()
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence.PrependCallback(delegate ()
        {
            levleUpN_Particle.Play();
        });
        mySequence.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1.2f, 1.2f, 1.0f), 0.25f).SetEase(Ease.Linear));
        // The single enhance raises the level by exactly 1 here. Power is read before and after
        // ShouldCheckPower, and the difference feeds the power-up popup.
        mySequence.InsertCallback(0.1f, delegate () {
            CharacterStatManager.Instance.Init();
            enhanceEquipLv_Obj.GetComponent<Text>("EquipLevel_Text").color = new Color(36f / 255f, 207f / 255f, 97f / 255f);
            m_EquipInfo.level++;
            int oriPower = CharacterStatManager.Instance.GetPower(m_EquipInfo.charID);
            CharacterStatManager.Instance.ShouldCheckPower(m_EquipInfo.charID);
            GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].equip_info[(int)m_EquipInfo.type][0] = m_EquipInfo.level;
            SetEquipInfo(m_EquipInfo);
            SyncEquipInfo();
            PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).ShowPowerUpShow(oriPower, CharacterStatManager.Instance.GetPower(m_EquipInfo.charID) - oriPower);
            GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].power = CharacterStatManager.Instance.GetPower(m_EquipInfo.charID);
            PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
        });
        mySequence.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1f, 1f, 1.0f), 0.25f).SetEase(Ease.Linear));
        mySequence.AppendCallback(delegate () {
            enhanceEquipLv_Obj.GetComponent<Text>("EquipLevel_Text").color = new Color(37f / 255f, 87f / 255f, 56f / 255f);
            GameManager.Instance.SetButtonLock(false);
        });
    }
    /// <summary>
    /// Same timeline as NormalLevelUpShow, but the new level is computed again from the player's
    /// gold when the callback runs, using the same LevelUpLimit call as the request.
    /// </summary>
    void OneKeyNormalLevelUpShow()
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence.PrependCallback(delegate ()
        {
            levleUpN_Particle.Play();
        });
        mySequence.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1.2f, 1.2f, 1.0f), 0.25f).SetEase(Ease.Linear));
        mySequence.InsertCallback(0.1f, delegate () {
            enhanceEquipLv_Obj.GetComponent<Text>("EquipLevel_Text").color = new Color(36f / 255f, 207f / 255f, 97f / 255f);
            var lv = LevelUpLimit(m_EquipInfo.type, GameAPI.Instance.GetPlayer_Me().user_data.gold);
            m_EquipInfo.level = lv;
            CharacterStatManager.Instance.Init();
            int oriPower = CharacterStatManager.Instance.GetPower(m_EquipInfo.charID);
            CharacterStatManager.Instance.ShouldCheckPower(m_EquipInfo.charID);
            GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].equip_info[(int)m_EquipInfo.type][0] = m_EquipInfo.level;
            SetEquipInfo(m_EquipInfo);
            SyncEquipInfo();
            GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].power = CharacterStatManager.Instance.GetPower(m_EquipInfo.charID);
            PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).ShowPowerUpShow(oriPower, CharacterStatManager.Instance.GetPower(m_EquipInfo.charID) - oriPower);
            PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
        });
        mySequence.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1f, 1f, 1.0f), 0.25f).SetEase(Ease.Linear));
        mySequence.AppendCallback(delegate () {
            enhanceEquipLv_Obj.GetComponent<Text>("EquipLevel_Text").color = new Color(37f / 255f, 87f / 255f, 56f / 255f);
            GameManager.Instance.SetButtonLock(false);
        });
    }

    /// <summary>
    /// Visual pulse only, run once per level gained while eating. It neither locks buttons nor
    /// changes data.
    /// </summary>
    void OnSpecialLevelUp()
    {
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1.2f, 1.2f, 1.0f), 0.25f).SetEase(Ease.Linear));
        mySequence.InsertCallback(0.1f, delegate () {
            enhanceEquipLv_Obj.GetComponent<Text>("EquipLevel_Text").color = new Color(36f / 255f, 207f / 255f, 97f / 255f);
        });
        mySequence.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1f, 1f, 1.0f), 0.25f).SetEase(Ease.Linear));
        mySequence.AppendCallback(delegate () {
            enhanceEquipLv_Obj.GetComponent<Text>("EquipLevel_Text").color = new Color(37f / 255f, 87f / 255f, 56f / 255f);
        });
    }


    /// <summary>
    /// Redraws the panel and the character view after the star-up popup.
    /// </summary>
    public void DoneForStarUpShow()
    {
        SetEquipInfo(m_EquipInfo);
        PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
    }

    /// <summary>
    /// Deducts the materials dictionary passed as user data, raises quality and writes it to index
    /// 1 of the cached equip array. It then recomputes power and opens the quality-up popup.
    /// </summary>
    void OnEquipQualityUp(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            Dictionary<string, int> materialObj = (Dictionary<string, int>)mobj;
            foreach (string key in materialObj.Keys)
            {
                DataManager.Instance.DeductPlayerItem(key, materialObj[key]);
            }
            m_EquipInfo.quality_level++;
            // Captured after the quality change but before ShouldCheckPower and Init.
            var tempOriPower = CharacterStatManager.Instance.GetPower(m_EquipInfo.charID);
            GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].equip_info[(int)m_EquipInfo.type][1] = m_EquipInfo.quality_level;
            CharacterStatManager.Instance.ShouldCheckPower(m_EquipInfo.charID);
            CharacterStatManager.Instance.Init();
            GameAPI.Instance.GetPlayer_Unit().unit_data[m_EquipInfo.charID].power = CharacterStatManager.Instance.GetPower(m_EquipInfo.charID);
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.EquipQualityUp, new object[] { m_EquipInfo.charID, m_EquipInfo, tempOriPower });
            PanelManager.Instance.ShowPopPanel(PopPanelType.EquipQualityUp);
        }
    }
    /// <summary>
    /// After a cap break, converts banked exp into levels under the raised cap. For example: level
    /// 10 with cap now 15, exp 300, next level needs 120, so level 11 with exp 180; then 150, so
    /// level 12 with exp 30; then it stops. It then redraws and syncs.
    /// </summary>
    public void DoneForQualityUpShow()
    {
        if ((int)m_EquipInfo.type >= 0)
        {
            int needExp = LevelUpCost(m_EquipInfo.type, m_EquipInfo.level, m_EquipInfo.level + 1);
            while (m_EquipInfo.exp >= needExp && m_EquipInfo.level < GetEquipLevelLimit())
            {
                m_EquipInfo.exp -= needExp;
                m_EquipInfo.level++;
                needExp = LevelUpCost(m_EquipInfo.type, m_EquipInfo.level, m_EquipInfo.level + 1);
            }
        }

        SetEquipInfo(m_EquipInfo);
        SyncEquipInfo();
        PanelManager.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
    }

    #endregion
    /// <summary>
    /// Returns two flags for a unit: index 0 is set by any slot that can level or break its cap,
    /// index 1 by any slot that can gain a star. A slot is read through its cached [level, quality,
    /// star, exp] array.
    /// </summary>
    public bool[] checkRedPoint(string unit_ID) {
        int unitLevel = GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].lv;
        bool[] redPointArr = new bool[2]; //[強化, 升星]
        // == Unit_Equip(index) ==
        // 0 == Weapon
        // 1 == Clothes
        // 2 == Artifact_A
        // 3 == Artifact_B
        // 4 == Medal
        // 5 == Seal
        int[][] tempCharEquipInfo = GameAPI.Instance.GetPlayer_Unit().unit_data[unit_ID].equip_info;
        // Checks six slots; any one slot can set a flag, and nothing clears a flag once set.
        for (var i = 0; i < 6; i++) {
            // 強化
            if (tempCharEquipInfo[i][0] < mEquip_Main.master_GameSettingTable.equip_level_max) {
                var tempMaxLevel = 10 + (tempCharEquipInfo[i][1] - 1) * 5; // 裝備等級上限
                if (tempCharEquipInfo[i][1] < tempMaxLevel) {
                    if (tempCharEquipInfo[i][0] < mEquip_Main.master_EquipQuality[tempCharEquipInfo[i][1].ToString()].max_lv) {
                        if (i < 4) {
                            // Slots 0 to 3 compare gold with gold_cost of the level row for the
                            // current level. Slots 4 and 5 need their UI unlock level and any one
                            // of the four experience items.
                            if (GameAPI.Instance.GetPlayer_Me().user_data.gold >= mEquip_Main.master_EquipLevel[(tempCharEquipInfo[i][0]).ToString()].gold_cost) {
                                redPointArr[0] = true;
                            }
                        }
                        else if (i == 4 && GameAPI.Instance.GetPlayer_Me().user_data.level >= mEquip_Main.master_UIActivate["10"].act_lv) {
                            if (DataManager.Instance.GetPlayerItem("token_exp_01") > 0 || DataManager.Instance.GetPlayerItem("token_exp_02") > 0 || DataManager.Instance.GetPlayerItem("token_exp_03") > 0 || DataManager.Instance.GetPlayerItem("token_exp_04") > 0) {
                                redPointArr[0] = true;
                            }
                        }
                        else if (i == 5 && GameAPI.Instance.GetPlayer_Me().user_data.level >= mEquip_Main.master_UIActivate["11"].act_lv) {
                            if (DataManager.Instance.GetPlayerItem("seal_exp_01") > 0 || DataManager.Instance.GetPlayerItem("seal_exp_02") > 0 || DataManager.Instance.GetPlayerItem("seal_exp_03") > 0 || DataManager.Instance.GetPlayerItem("seal_exp_04") > 0) {
                                redPointArr[0] = true;
                            }
                        }

                    }
                }
            }
            // 突破
            MasterClass.Equip_Quality_Data tempQualityData = mEquip_Main.master_EquipQuality[Mathf.Min(tempCharEquipInfo[i][1] + 1, mEquip_Main.master_GameSettingTable.equip_quality_max).ToString()];
            // Holds the first two material keys of the quality row. The test below compares
            // exactly two materials, so each row must list two.
            string[] mobjString = new string[2];
            int j = 0;
            foreach (string key in tempQualityData.materials.Keys) {
                mobjString[j] = key;
                j++;
            }
            // Cap break also sets flag 0, not flag 1. Slots 4 and 5 need both honor gold and gold;
            // the others need gold only.
            if (tempCharEquipInfo[i][1] < mEquip_Main.master_GameSettingTable.equip_quality_max && unitLevel >= mEquip_Main.master_EquipQuality[tempCharEquipInfo[i][1].ToString()].max_lv && DataManager.Instance.GetPlayerItem(mobjString[0]) >= tempQualityData.materials[mobjString[0]] && DataManager.Instance.GetPlayerItem(mobjString[1]) >= tempQualityData.materials[mobjString[1]]) {
                if (i >= 4) {
                    if (i == 4) {
                        if (GameAPI.Instance.GetPlayer_Me().user_data.honor_gold >= tempQualityData.honor_gold && GameAPI.Instance.GetPlayer_Me().user_data.gold >= tempQualityData.gold_consumpt) {
                            redPointArr[0] = true;
                        }
                    }
                    else if (i == 5 && GameAPI.Instance.GetPlayer_Me().user_data.honor_gold >= tempQualityData.honor_gold && GameAPI.Instance.GetPlayer_Me().user_data.gold >= tempQualityData.gold_consumpt) {
                        redPointArr[0] = true;
                    }
                }
                else if (GameAPI.Instance.GetPlayer_Me().user_data.gold >= tempQualityData.gold_consumpt) {
                    redPointArr[0] = true;
                }

            }

            // 升星
            // 升星所需石頭數量
            MasterClass.Equip_Rarity_Data tempRarityData = mEquip_Main.master_EquipRarity[(tempCharEquipInfo[i][2] + 1).ToString()];
            // 檢查所持有的boss石頭數量是否足夠
            MasterClass.Equip_Data tempEquipData = mEquip_Main.master_Equip[DataManager.Instance.GetEquipName(unit_ID, (ENUM.EquipType)i, tempCharEquipInfo[i][2])];
            // Every slot needs enough rarity stones. Slot 0 also needs the weapon material, and
            // slots 4 and 5 the token/seal material, read from the item's rarity_material.
            if (tempCharEquipInfo[i][2] < mEquip_Main.master_GameSettingTable.equip_rarity_max && DataManager.Instance.GetPlayerItem("rarity_stone") >= tempRarityData.stone_cost) {
                // 檢查[武器][印記][勳章][特殊材料]是否足夠
                if (i == 0) {
                    if (DataManager.Instance.GetPlayerItem(tempEquipData.rarity_material) >= tempRarityData.w_material_cost) {
                        redPointArr[1] = true;
                    }
                }
                else if (i == 4) {
                    if (DataManager.Instance.GetPlayerItem(tempEquipData.rarity_material) >= tempRarityData.ts_material_cost) {
                        redPointArr[1] = true;
                    }
                }
                else if (i == 5) {
                    if (DataManager.Instance.GetPlayerItem(tempEquipData.rarity_material) >= tempRarityData.ts_material_cost) {
                        redPointArr[1] = true;
                    }
                }
                else {
                    // Slots 1 to 3 need only the stones.
                    redPointArr[1] = true;
                }
            }
        }
        return redPointArr;
    }
}
