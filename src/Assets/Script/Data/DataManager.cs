/*
 * Acts as a scene-persistent hub that UI and battle code query for lookups and calculations, by
 * string or int ids. Read-only game tables come from MasterDataManager.Instance.GetMaster_Data and
 * player state comes from the GameAPI.Instance getters. Most methods index straight into those
 * dictionaries, so an unknown id throws KeyNotFoundException unless a ContainsKey guard is shown.
 * Several methods write into the objects the GameAPI getters return, changing item counts, soul
 * and soul weapon lists, guardian levels, practice levels and friend flags without sending any
 * request. Per-unit soul slot arrays, guardian stats, relationship grade bounds and shop infos are
 * cached in fields on first use and reused, so later changes reach them only through the matching
 * Set or rebuild method. OtherBonus ties most of the stat getters together by summing their
 * per-stat bonuses for one unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using ElneRo;

public class DataManager : MonoBehaviourSingleton<DataManager>
{
    /// <summary>
    /// Holds the arena opponent snapshot that is handed to SetLastArenaEnemy and read back through
    /// GetLastAreanEnemy.
    /// </summary>
    public class EnemyInfo
    {
        public int power;
        public string rank;
        /// <summary>
        /// Starts as a fresh Nickname instance, so the field is non-null on a newly built
        /// EnemyInfo.
        /// </summary>
        public APIClass.Nickname nickname = new APIClass.Nickname();
        public string char_id;
        public int char_lv;
        public int char_quality_lv;
        public int char_star_lv;
    }

    /// <summary>
    /// Starts true and is cleared only by SetFirstIn; nothing in this class sets it back to true.
    /// </summary>
    private bool m_FirstIn = true;
    private string m_NowLoginServerId = string.Empty;

    /// <summary>
    /// Null until SetLastEnteredStageInfo runs; each call replaces it with a new StageInfo.
    /// </summary>
    private CLASS.StageInfo lastEnteredStageInfo;
    /// <summary>
    /// Stored as given by SaveBigBannerData and returned unchanged by GetBigBannerData.
    /// </summary>
    private APIClass.System_Get_Banner bigBannerData;
    /// <summary>
    /// Written by SetCaveFloor and exposed read-only through CaveFloor.
    /// </summary>
    private int m_CaveFloor;

    /// <summary>
    /// Read together with showTravelShopHint by CheckShowTravelShopHint, which shows the toast only
    /// while both are true.
    /// </summary>
    public bool shouldGetTravelShopDataInGameLobby = false;
    /// <summary>
    /// One-shot flag: CheckShowTravelShopHint resets it to false on its first run, whether or not
    /// the toast appeared.
    /// </summary>
    public bool showTravelShopHint = false;

    public CLASS.ItemInfo[] commonObtainItemInfoArray;

    /// <summary>
    /// Holds the latest shop info per shop type. The Player_Shop_Info callback upserts entries on
    /// success, and GetPlayer_Shop_Infos returns the dictionary by reference. Entries are never
    /// removed here.
    /// </summary>
    private Dictionary<ENUM.SHOP_STORE_TYPE, APIClass.Player_Shop_Info.Shop_Type> playerShopInfosDic = new Dictionary<ENUM.SHOP_STORE_TYPE, APIClass.Player_Shop_Info.Shop_Type>();
    /// <summary>
    /// Banner ids to show today, rebuilt by CheckSaveBigBannerId. After some branches this field is
    /// the very list the caller passed in, so the Clear at the start of the next check empties that
    /// caller's list as well.
    /// </summary>
    private List<string> todayNeedToShowbigBannerIdList = new List<string>();

    /// <summary>
    /// Maps guardian id to stat type to summed level bonus. SetGuardianStat replaces the whole
    /// dictionary, and both guardian stat getters rebuild it whenever it is empty.
    /// </summary>
    private Dictionary<string, Dictionary<ENUM.StatType, float>> m_GuardianStatDict = new Dictionary<string, Dictionary<ENUM.StatType, float>>();
    public Dictionary<string, Dictionary<ENUM.StatType, float>> GuardianStatDict { get { return m_GuardianStatDict; } }

    /// <summary>
    /// Maps intimacy grade to the highest level of that grade. CalculateRelationGradeOfMaxLevel
    /// fills it once, the first time a caller finds it empty.
    /// </summary>
    public Dictionary<int, int> RelationshipGradeOfMaxLevel_Dic = new Dictionary<int, int>();
    /// <summary>
    /// Map grade to its first and last intimacy level. CountRelationshipGradeMinAndMaxLevel clears
    /// and refills both on every SetRelationshipStateValue call.
    /// </summary>
    public Dictionary<int, int> grade_min_level_dic = new Dictionary<int, int>();
    public Dictionary<int, int> grade_max_level_dic = new Dictionary<int, int>();
    /// <summary>
    /// Maps stat type, kept as the float read from the degree table, to the relationship bonus of
    /// the unit last passed to SetRelationshipStateValue. It is cleared on each call, so it only
    /// ever describes one unit.
    /// </summary>
    public Dictionary<float, float> state_dic = new Dictionary<float, float>();

    /// <summary>
    /// Maps area id to a stored star count. When an area has an entry, GetBoxOpenType uses it
    /// instead of recounting the area's stars.
    /// </summary>
    public Dictionary<string, int> oldAreaStarDic = new Dictionary<string, int>();

    /// <summary>
    /// Set by SetStageID and read through CurrentStageID.
    /// </summary>
    private string m_CurrentStageID;
    public string CurrentStageID { get { return m_CurrentStageID; } }

    /// <summary>
    /// Set by SetEventBossDifficulty and read through EventBossDifficulty.
    /// </summary>
    private int m_EventBossDifficulty;
    public int EventBossDifficulty { get { return m_EventBossDifficulty; } }

    public int CaveFloor { get { return m_CaveFloor; } }
    /// <summary>
    /// Backing field for LastEventStageType, whose public setter lets any caller change it.
    /// </summary>
    private string lastEventStageType;
    public string LastEventStageType { get { return lastEventStageType; } set { lastEventStageType = value; } }

    #region Public ->> Lobby
    public string last_charstage_focus_id;
    // 標示 角色培養介面 回遊的panel是否從角色詳細面板脫離
    public bool charstageback;
    public bool firstInLobby = true;

    #endregion

    #region Public ->> Guild
    public bool[] guildWarShow = new bool[6];

    #endregion

    #region Data : For DamageCalculator

    /// <summary>
    /// Scratch values for level-up power display; this class only stores them and never reads them
    /// itself.
    /// </summary>
    private int m_PowerBeforeLvUp;
    public int TmpPowerBeforeLvUp { get { return m_PowerBeforeLvUp; } set { m_PowerBeforeLvUp = value; } }

    private int m_PowerAfterLvUp;
    public int TmpPowerAfterLvUp { get { return m_PowerAfterLvUp; } set { m_PowerAfterLvUp = value; } }

    #endregion

    #region Data : For CheckLostPower

    /// <summary>
    /// Consumed by CheckSetRecheckCharacterPower, which acts only while the flag is true and then
    /// resets it.
    /// </summary>
    private bool m_ShouldRecheckCharacterPower;
    public bool ShouldRecheckCharacterPower { get { return m_ShouldRecheckCharacterPower; } set { m_ShouldRecheckCharacterPower = value; } }

    #endregion

    /// <summary>
    /// Holds whatever reference SetLastArenaEnemy received; null until the first call.
    /// </summary>
    private EnemyInfo mLastArenaEnemy;
    /// <summary>
    /// Counter appended to the keys that SetFakeSoultoUnit creates. It starts at 0 and is
    /// incremented after each insert, so new keys stay distinct within the session: item soul_a
    /// gets soul_a_0, then soul_a_1.
    /// </summary>
    private int fakeSoulID;
    /// <summary>
    /// Plays the same role as fakeSoulID for keys created by SetFakeSoulWeapontoUnit; the two
    /// counters advance independently.
    /// </summary>
    private int fakeid;
    public bool FirstIn { get { return m_FirstIn; } }
    public string NowLoginServerId { get { return m_NowLoginServerId; } set { m_NowLoginServerId = value; } }

    protected override void OnAwake()
    {
        // Keeps this object, and every cache it holds, alive across scene loads. Without it, the
        // lazily built soul, guardian and relationship data would be lost on each scene change.
        DontDestroyOnLoad(gameObject);
    }

    public void SetCaveFloor(int floor)
    {
        m_CaveFloor = floor;
    }

    public void SetFirstIn()
    {
        m_FirstIn = false;
    }

    public void SetStageID(string id)
    {
        m_CurrentStageID = id;
    }

    /// <summary>
    /// The item_data name field is a localization key and is translated here. An id missing from
    /// item_data throws KeyNotFoundException from the dictionary indexer, as do the other plain
    /// master lookups below.
    /// </summary>
    public string GetItemName(string itemId)
    {
        string name = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data)[itemId].name;
        return Localization.GetString(name.ToString());
    }

    public MasterClass.Attributes_Data GetAttribute(string id)
    {
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Attributes_Data>>(ENUM.MasterData.attributes_data)[id];
    }

    /// <summary>
    /// Looks up an owned unit by its id. An unowned id throws, so callers that may pass one should
    /// check HasCharacter or CheckHaveUnit first.
    /// </summary>
    public APIClass.Player_Unit.Unit_Data GetUnitData(string id)
    {
        return GameAPI.Instance.GetPlayer_Unit().unit_data[id];
    }

    public MasterClass.Character_Data GetCharacterData(string id)
    {
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data)[id];
    }

    /// <summary>
    /// Falls back to talent R instead of throwing. Any exception from the lookup, such as a missing
    /// character id, is logged and swallowed, so callers like SortUnitByType type 3 keep running
    /// over bad ids.
    /// </summary>
    public ENUM.CharacterTalent GetCharacterTalent(string id)
    {
        ENUM.CharacterTalent charTalent = ENUM.CharacterTalent.R;
        try
        {
            charTalent = (ENUM.CharacterTalent)GetCharacterData(id).talent;
        }
        catch (Exception ex)
        {
            // Replaces the literal word key in the exception message with the actual id, so the
            // log names the missing character.
            string error = ex.Message.Replace("key", id);
            Debug.LogError(error);
        }
        return charTalent;
    }

    public MasterClass.Char_Equip_Data GetCharacterEquipData(string id)
    {
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Equip_Data>>(ENUM.MasterData.char_equip_data)[id];
    }

    /// <summary>
    /// Picks the equip_data entry that applies from the character's current equip star level,
    /// through GetEquipDataKey. The same slot can therefore return either the base or the awakened
    /// equip.
    /// </summary>
    public MasterClass.Equip_Data GetCharacterEquipData(string id, ENUM.EquipType type)
    {
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Data>>(ENUM.MasterData.equip_data)[GetEquipDataKey(id, type)];
    }

    public MasterClass.Equip_Data GetEquipData(string id)
    {
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Data>>(ENUM.MasterData.equip_data)[id];
    }

    public MasterClass.Quality_Disp_Data GetQualityDispData(int lv)
    {
        // Quality levels are keyed by their decimal string, so level 3 reads key 3; the rarity and
        // quality tables below use the same scheme.
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data)[lv.ToString()];
    }

    public MasterClass.Equip_Rarity_Data GetEquipRarityData(int lv)
    {
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Rarity_Data>>(ENUM.MasterData.equip_rarity_data)[lv.ToString()];
    }

    public MasterClass.Equip_Quality_Data GetEquipQualityData(int lv)
    {
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Quality_Data>>(ENUM.MasterData.equip_quality_data)[lv.ToString()];
    }

    public int GetCharacterFrag(string id)
    {
        // Fragments are ordinary items whose id is frag_ plus the character id, so character 1001
        // uses item frag_1001. A missing entry reads as 0 through GetPlayerItem.
        string key = "frag_" + id;
        return GetPlayerItem(key);
    }

    public void DeductCharacterFrag(string id, int count)
    {
        string key = "frag_" + id;
        // Goes through DeductPlayerItem, so asking for more fragments than are held only logs an
        // error and leaves the count unchanged.
        DeductPlayerItem(key, count);
    }

    /// <summary>
    /// Returns unit ids ordered by the chosen criterion. Type 1 keeps party order; types 2 to 6
    /// rank owned units by power, talent, level, star_lv or quality_lv, highest first. Any other
    /// type value falls through every case and returns an empty list.
    /// </summary>
    public List<string> SortUnitByType(int type, string index = "1", int[] other_party = null)
    {
        Dictionary<string, int> pow = new Dictionary<string, int>();
        List<string> returnlist = new List<string>();

        // type 1 編隊順序排列
        // type 2 戰力高低排列(歷戰王)
        // type 3 天才度高低排列
        // type 4 等級高低排列
        // type 5 突破高低排列
        // type 6 昇華高低排列
        switch (type)
        {
            case 1:
                // When other_party is given it replaces the stored party and index is ignored;
                // otherwise a party key absent from party_data throws.
                int[] member_array = other_party == null ? GameAPI.Instance.GetPlayer_Party().party_data[index] : other_party;

                // 舊版
                for (int i = 0; i < member_array.Length; ++i)
                {
                    // A 0 marks an empty party slot and is left out.
                    if (member_array[i] == 0)
                        continue;

                    // Party slots are added first, in slot order; a uid that appears twice keeps
                    // only its first position.
                    if (!returnlist.Contains(member_array[i].ToString()))
                    {
                        returnlist.Add(member_array[i].ToString());
                    }
                }

                // 新版
                foreach (string uid in GameAPI.Instance.GetPlayer_Unit().unit_data.Keys)
                {
                    // After the party members, every other owned unit is appended in unit_data key
                    // enumeration order. The result therefore covers all owned units, with the
                    // party at the front.
                    if (!returnlist.Contains(uid))
                    {
                        returnlist.Add(uid);
                    }
                }

                break;
            case 2:
                foreach (string key in GameAPI.Instance.GetPlayer_Unit().unit_data.Keys)
                {
                    // pow maps unit id to the sort value; every key comes from unit_data, so Add
                    // cannot meet a duplicate.
                    pow.Add(key, GameAPI.Instance.GetPlayer_Unit().unit_data[key].power);
                }

                break;
            case 3:
                foreach (string key in GameAPI.Instance.GetPlayer_Unit().unit_data.Keys)
                {
                    // Talent comes from master data through GetCharacterTalent, so a unit missing
                    // there is ranked as talent R rather than stopping the sort.
                    pow.Add(key, (int)GetCharacterTalent(key));
                }

                break;
            case 4:
                foreach (string key in GameAPI.Instance.GetPlayer_Unit().unit_data.Keys)
                {
                    pow.Add(key, GameAPI.Instance.GetPlayer_Unit().unit_data[key].lv);
                }

                break;
            case 5:
                foreach (string key in GameAPI.Instance.GetPlayer_Unit().unit_data.Keys)
                {
                    pow.Add(key, GameAPI.Instance.GetPlayer_Unit().unit_data[key].star_lv);
                }

                break;
            case 6:
                foreach (string key in GameAPI.Instance.GetPlayer_Unit().unit_data.Keys)
                {
                    pow.Add(key, GameAPI.Instance.GetPlayer_Unit().unit_data[key].quality_lv);
                }

                break;
        }

        // The descending orderby is stable, so ties keep unit_data enumeration order; powers
        // a=500, b=800, c=500 give b, a, c.
        if (type != 1)
        {
            // 依據power排序
            var powSort = from pair in pow
                          orderby pair.Value descending
                          select pair;

            foreach (KeyValuePair<string, int> kvp in powSort)
            {
                returnlist.Add(kvp.Key);
            }
        }
        return returnlist;
    }

    /// <summary>
    /// Ranks the given ids by master talent, highest first, with ties kept in input order. A
    /// duplicate id in the input makes Dictionary.Add throw ArgumentException.
    /// </summary>
    public List<string> SortCharListByTalent(List<string> m_char_list)
    {
        Dictionary<string, int> pow = new Dictionary<string, int>();
        List<string> returnlist = new List<string>();
        foreach (string key in m_char_list)
        {
            pow.Add(key, (int)GetCharacterTalent(key));
        }
        // 依據power排序
        var powSort = from pair in pow
                      orderby pair.Value descending
                      select pair;

        foreach (KeyValuePair<string, int> kvp in powSort)
        {
            returnlist.Add(kvp.Key);
        }

        return returnlist;
    }

    /// <summary>
    /// 用ID去取得角色名字
    /// </summary>
    /// <returns>The character name.</returns>
    /// <param name="id">Identifier.</param>
    public string GetCharacterName(object _charId)
    {
        // The id arrives as object and is turned into the character_data key with
        // Utility.LoadString before the lookup.
        string charId = Utility.LoadString(_charId);

        // name is a localization key; the translated text is returned.
        string key = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data)[charId].name;
        string retVal = Localization.GetString(key);

        return retVal;
    }

    /// <summary>
    /// 該角色ID是否在該編隊中
    /// </summary>
    /// <returns><c>true</c>, if in party was ised, <c>false</c> otherwise.</returns>
    /// <param name="party">Party.</param>
    /// <param name="id">Identifier.</param>
    public bool IsCharacterInParty(string party, string id)
    {
        // An unknown party key returns false instead of throwing.
        if (!GameAPI.Instance.GetPlayer_Party().party_data.ContainsKey(party))
        {
            return false;
        }

        int[] characters = GameAPI.Instance.GetPlayer_Party().party_data[party];

        for (int i = 0; i < characters.Length; i++)
        {
            // Party slots hold integer uids, so the string id is converted through Utility.LoadInt
            // for each comparison; 0 entries only match an id that converts to 0.
            if (Utility.LoadInt(id) == characters[i])
                return true;
        }

        return false;
    }

    public bool HasCharacter(string id)
    {
        return GameAPI.Instance.GetPlayer_Unit().unit_data.ContainsKey(id);
    }

    /// <summary>
    /// 依角色ID 取對應的範圍攻擊數
    /// </summary>
    /// <param name="charId">char id</param>
    /// <returns>1 or above</returns>
    public int GetCharacterRange(string charID)
    {
        // Reads range from character_data as stored, with no clamping.
        return GetCharacterData(charID).range;
    }

    /// <summary>
    /// 依該角色ID  回傳 CharCareerType （輸入Hero id  return Warrior or Magican）
    /// </summary>
    /// <returns>CharCareerType (看是哪個sheet)</returns>
    /// <param name="id">Identifier.</param>
    /// 
    public ENUM.CharCareerType GetCharCareerType(string charId)
    {
        // career for Warrior section is from 0 ~ 4
        return GetCharacterData(charId).career > CONST.MAGIC_CAREER_END_INDEX ? ENUM.CharCareerType.Magician : ENUM.CharCareerType.Warrior;
    }

    /// <summary>
    /// 打包裝備的key值， 如果nextlv有值則使用nxetlv的值
    /// </summary>
    /// <returns>The equip key.</returns>
    /// <param name="charId">Char identifier.</param>
    /// <param name="type">Type.</param>
    public string GetEquipDataKey(string charId, ENUM.EquipType type, int nextlv = 0)
    {
        // Builds the equip_data key for one equip slot. The character's char_equip_data row
        // supplies a base id and an awakened id per slot, and the star level picks between them.
        MasterClass.Char_Equip_Data data = GetCharacterEquipData(charId);

        // nextlv 0 means use the current star level; any other value previews that level instead.
        // An unowned character reads star level 0 and so gets the base id.
        int starLv = nextlv != 0 ? nextlv : this.GetEquipStarLevel(charId, type);

        // A star level at or below CONST.EQUIP_AWAKE_INDEX picks the base id, and anything higher
        // picks the awake id. An EquipType outside the six cases returns an empty string, which
        // GetCharacterEquipData(id, type) then fails to find.
        switch (type)
        {
            case ENUM.EquipType.Weapon:
                return starLv <= CONST.EQUIP_AWAKE_INDEX ? data.weapon : data.weapon_awake;
            case ENUM.EquipType.Cloth:
                return starLv <= CONST.EQUIP_AWAKE_INDEX ? data.clothes : data.clothes_awake;
            case ENUM.EquipType.Artifact_A:
                return starLv <= CONST.EQUIP_AWAKE_INDEX ? data.artifact_a : data.artifact_a_awake;
            case ENUM.EquipType.Artifact_B:
                return starLv <= CONST.EQUIP_AWAKE_INDEX ? data.artifact_b : data.artifact_b_awake;
            case ENUM.EquipType.Medal:
                return starLv <= CONST.EQUIP_AWAKE_INDEX ? data.medal : data.medal_awake;
            case ENUM.EquipType.Seal:

                return starLv <= CONST.EQUIP_AWAKE_INDEX ? data.seal : data.seal_awake;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Makes the same base-or-awake choice as GetEquipDataKey, but takes the star level as a
    /// parameter and does no player lookup, so it also works for characters the player does not
    /// own. The result is the key string from char_equip_data, not localized text.
    /// </summary>
    public string GetEquipName(string charId, ENUM.EquipType type, int starLV)
    {
        MasterClass.Char_Equip_Data data = GetCharacterEquipData(charId);

        switch (type)
        {
            case ENUM.EquipType.Weapon:
                return starLV <= CONST.EQUIP_AWAKE_INDEX ? data.weapon : data.weapon_awake;
            case ENUM.EquipType.Cloth:
                return starLV <= CONST.EQUIP_AWAKE_INDEX ? data.clothes : data.clothes_awake;
            case ENUM.EquipType.Artifact_A:
                return starLV <= CONST.EQUIP_AWAKE_INDEX ? data.artifact_a : data.artifact_a_awake;
            case ENUM.EquipType.Artifact_B:
                return starLV <= CONST.EQUIP_AWAKE_INDEX ? data.artifact_b : data.artifact_b_awake;
            case ENUM.EquipType.Medal:
                return starLV <= CONST.EQUIP_AWAKE_INDEX ? data.medal : data.medal_awake;
            case ENUM.EquipType.Seal:

                return starLV <= CONST.EQUIP_AWAKE_INDEX ? data.seal : data.seal_awake;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// equip_info is indexed by the EquipType value, and each entry is an int array. As the getters
    /// here read it, slot 0 is the level, 1 the quality level, 2 the star level and 3 the exp.
    /// </summary>
    public int GetEquipStarLevel(string charId, ENUM.EquipType type)
    {
        APIClass.Player_Unit.Unit_Data playerData = HasCharacter(charId) ? GetUnitData(charId) : null;

        // Unowned characters report star level 0 here; CheckFateOpen and GetEquipDataKey both
        // treat 0 as not awakened.
        return playerData == null ? 0 : playerData.equip_info[(int)type][2];
    }

    public int GetEquipLevel(string charId, ENUM.EquipType type)
    {
        // Unlike GetEquipStarLevel there is no null fallback, so this getter and the quality and
        // exp getters need an owned character id. Otherwise playerData is null and the access
        // throws.
        APIClass.Player_Unit.Unit_Data playerData = HasCharacter(charId) ? GetUnitData(charId) : null;

        return playerData.equip_info[(int)type][0];
    }

    public string GetPicName(string EquipDataKey)
    {
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Equip_Data>>(ENUM.MasterData.equip_data)[EquipDataKey].icon_resource;
    }

    public int GetEquipQualityLevel(string charId, ENUM.EquipType type)
    {
        APIClass.Player_Unit.Unit_Data playerData = HasCharacter(charId) ? GetUnitData(charId) : null;

        return playerData.equip_info[(int)type][1];
    }

    public int GetEquipExp(string charId, ENUM.EquipType type)
    {
        APIClass.Player_Unit.Unit_Data playerData = HasCharacter(charId) ? GetUnitData(charId) : null;

        return playerData.equip_info[(int)type][3];
    }

    public int GetEquipUpgradeCost(string charId, ENUM.EquipType type)
    {
        return 0;
    }

    public MasterClass.Skill_Data GetSkillData(string id)
    {
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Skill_Data>>(ENUM.MasterData.skill_data)[id];
    }

    /// <summary>
    /// Returns skill ids from char_skill_data in skill_list enumeration order. For an owned
    /// character, the seven-slot array is trimmed to five, and if its type 2 fate is open, slot 6
    /// replaces slot 2 first. An unowned character gets all seven slots unchanged, with null in any
    /// slot the list did not fill.
    /// </summary>
    public string[] GetCharacterSkill(string id)
    {
     
       MasterClass.Char_Skill_Data data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Skill_Data>>(ENUM.MasterData.char_skill_data)[id];
       MasterClass.Char_Fate_Data fdata = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Fate_Data>>(ENUM.MasterData.char_fate_data)[id];
       Dictionary<string, MasterClass.Fate_Data> ft_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Fate_Data>>(ENUM.MasterData.fate_data);
       // Seven slots is the array size; a skill_list with more entries would overflow it and throw
       // IndexOutOfRangeException.
       string[] skillArray = new string[7];
        int pos = 0;
        foreach(string key in data.skill_list.Keys){
            skillArray[pos] = data.skill_list[key].skill_id;
            pos++;
        }
        bool hasChar = GameAPI.Instance.GetPlayer_Unit().unit_data.ContainsKey(id);

        string fateId = string.Empty;
        if (hasChar)
        {
            foreach (string fate in fdata.fates)
            {
                // When several fates have type 2, the loop keeps the last one.
                if (ft_data[fate].type == 2)
                {
                	fateId = fate;
                }
            }

            // For a type 2 fate, CheckFateOpen means the weapon star level is above 0.
            if (CheckFateOpen(id, fateId))
            {
                // Slot 6 overwrites slot 2 before trimming, which is the only way slot 6 reaches
                // the five-slot result.
                skillArray[2] = skillArray[6]; // 極致技
            }

            string[] finalSkillArray = new string[5];
            for (int i = 0; i < finalSkillArray.Length; ++i)
            {
                finalSkillArray[i] = skillArray[i];
            }
            return finalSkillArray;
        }
        return skillArray;
    }
    /// <summary>
    /// Finds the character's type 2 fate the same way as GetCharacterSkill and reports whether it
    /// is open. An unowned character has weapon star level 0, so the result is false.
    /// </summary>
    public bool IsCharacterSkillAwake(string id)
    {
        MasterClass.Char_Fate_Data fdata = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Fate_Data>>(ENUM.MasterData.char_fate_data)[id];
        Dictionary<string, MasterClass.Fate_Data> ft_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Fate_Data>>(ENUM.MasterData.fate_data);
        string fateId = string.Empty;
        foreach (string fate in fdata.fates)
        {
            if (ft_data[fate].type == 2)
            {
                fateId = fate;
            }
        }

        if (CheckFateOpen(id, fateId))
        {
            return true;
        }
        return false;
    }
    public int GetCharacterSkillLevel(string id, int index)
    {
        // skill_info is indexed by skill position; the unit must be owned.
        return GameAPI.Instance.GetPlayer_Unit().unit_data[id].skill_info[index];
    }

    public MasterClass.Item_Data GetItemData(string id)
    {
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data)[id];
    }

    public int GetItemType(string id)
    {
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data)[id].type;
    }

    public int GetPlayerPaidQuartz()
    {
        // Paid quartz is the paidBalance entry. A missing entry throws, unlike the free and total
        // helpers, which return 0 for a null or empty response.
        return GameAPI.Instance.GetPlayer_Query_Quartz().quartz_data["paidBalance"];
    }

    public int GetPlayerFreeQuartz()
    {
        // Free quartz is every balance except paidBalance; paidBalance 100 with two other entries
        // of 30 and 20 gives 50.
        APIClass.Player_Query_Quartz queryQuartz = GameAPI.Instance.GetPlayer_Query_Quartz();
        int actualQuartzAmount = 0;

        if (queryQuartz != null && queryQuartz.quartz_data.Count > 0)
        {
            foreach (string key in queryQuartz.quartz_data.Keys)
            {
                if (key != "paidBalance")
                {
                    actualQuartzAmount += queryQuartz.quartz_data[key];
                }
            }
        }

        return actualQuartzAmount;
    }

    public int GetPlayerTotalQuartz()
    {
        // Sums every balance, paid included, so the example above gives 150; a null or empty
        // response gives 0.
        APIClass.Player_Query_Quartz queryQuartz = GameAPI.Instance.GetPlayer_Query_Quartz();
        int actualQuartzAmount = 0;

        if (queryQuartz != null && queryQuartz.quartz_data.Count > 0)
        {
            foreach (string key in queryQuartz.quartz_data.Keys)
            {
                actualQuartzAmount += queryQuartz.quartz_data[key];
            }
        }

        return actualQuartzAmount;
    }

    public bool HasEnoughQuartz(int target)
    {
        // Compares against the total, so paid and free quartz both count toward the target.
        return GetPlayerTotalQuartz() >= target;
    }

    public int GetPlayerItem(string itemId)
    {
        int count = 0;

        // An id rejected by Utility.StringCheck counts as 0 held, without touching player data.
        if (!Utility.StringCheck(itemId))
        {
            return count;
        }

        APIClass.Player_Item itemData = GameAPI.Instance.GetPlayer_Item();

        // A null response, a null item map, an empty map or a missing key all read as 0.
        if (itemData != null && itemData.item_data != null && itemData.item_data.Count > 0)
        {
            if (itemData.item_data.ContainsKey(itemId))
            {
                count = itemData.item_data[itemId];
            }
        }

        return count;
    }

    /// <summary>
    /// Changes the item map in place without sending a request. If more than count is held, the
    /// entry drops by count; if exactly count is held, the key is removed so lookups read 0; if
    /// fewer are held, an error is logged and nothing changes. With 5 held, deducting 3 leaves 2,
    /// deducting 5 removes the key, and deducting 6 leaves 5.
    /// </summary>
    public void DeductPlayerItem(string itemId, int count)
    {
        Dictionary<string, int> itemData = GameAPI.Instance.GetPlayer_Item().item_data;

        // Empty ids and counts below 1 are ignored.
        if (string.IsNullOrEmpty(itemId) || count < 1)
        {
            return;
        }

        if (itemData != null && itemData.Count > 0)
        {
            if (itemData.ContainsKey(itemId))
            {
                if (itemData[itemId] > count)
                {
                    itemData[itemId] -= count;
                }
                else if (itemData[itemId] == count)
                {
                    itemData.Remove(itemId);
                }
                else
                {
                    Debug.LogError("嘗試刪除的數量，超過玩家身上最大的數量");
                }
            }
            else
            {
                // 後端為擁有的道具作了防呆，但前端最好也做防呆，以防單機遊戲或是沒有接後端時的DEBUG工作
                Debug.LogError("嘗試刪除玩家未擁有的道具, itemid = " + itemId);
            }
        }
    }

    /// <summary>
    /// Raises the count in place, creating the key when it is absent. Counts below 1 and empty ids
    /// are ignored, so this cannot be used to subtract.
    /// </summary>
    public void AddPlayerItem(string itemId, int count)
    {
        Dictionary<string, int> itemData = GameAPI.Instance.GetPlayer_Item().item_data;

        if (string.IsNullOrEmpty(itemId) || count < 1)
        {
            return;
        }

        if (itemData != null)
        {
            if (itemData.ContainsKey(itemId))
            {
                itemData[itemId] += count;
            }
            else
            {
                itemData.Add(itemId, count);
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any held item is flagged is_ap_item in item_data with a count above
    /// 0. Every held item id must exist in item_data, or the indexer throws.
    /// </summary>
    public bool CheckPlayerHaveAPItem()
    {
        Dictionary<string, int> itemData = GameAPI.Instance.GetPlayer_Item().item_data;
        Dictionary<string, MasterClass.Item_Data> itemMasterData =
            MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data);

        foreach (string key in itemData.Keys)
        {
            if (itemMasterData[key].is_ap_item && GetPlayerItem(key) > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Needs both the is_ap_item flag and at least one held, so an AP item the player has run out
    /// of returns false.
    /// </summary>
    public bool CheckItemIsAPItem(string key)
    {
        Dictionary<string, MasterClass.Item_Data> itemMasterData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data);

        if(itemMasterData[key].is_ap_item && GetPlayerItem(key) > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Updates the friend list after AP has been received from the given friends. Each friend is
    /// marked as no longer receivable today, the remaining daily count drops by the number of
    /// friends, and reaching 0 or below sets is_receive_max_today. The mail panel is refreshed only
    /// after these writes, so it shows the new state, and then a confirm message is shown.
    /// </summary>
    public void SuccessReceiveApFromFriendPage(string[] friendUidArray)
    {
        foreach(string friendUid in friendUidArray)
        {
            GameAPI.Instance.GetFriend_List().friend_list_data[friendUid].is_can_ap_receive_today = false;
        }

        // Decrements by the array length, so 5 remaining minus 3 friends leaves 2; the flag below
        // trips once this reaches 0 or goes negative.
        GameAPI.Instance.GetFriend_List().receive_last_count_today -= friendUidArray.Length;

        if(GameAPI.Instance.GetFriend_List().receive_last_count_today <= 0)
        {
            GameAPI.Instance.GetFriend_List().is_receive_max_today = true;;
        }

        // Expects the mail main panel script to be available from PanelManager, since it is used
        // directly.
        Mail_Main script = PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main);
        script.RefreshFriendList();
        script.RefreshFriendInfoTitleLabels();

        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000014"), 
                                                MessageType.Confirm);
    }

    public List<string> GetCommonPartyCharIdList()
    {
        List<string> charIdList = new List<string>();
        APIClass.Player_Party partyData = GameAPI.Instance.GetPlayer_Party();
        // Always reads party key 1, whatever party is in use; empty slots (0) are dropped and uids
        // are returned as strings.
        int[] charIdArray = partyData.party_data[1.ToString()];
    
        foreach (int id in charIdArray)
        {
            if (id != 0)
            {
                charIdList.Add(id.ToString());
            }
        }

        return charIdList;
    }

    public void SetLastEnteredStageInfo(string stageId, ENUM.StageType mtype)
    {
        // Stores a fresh StageInfo built from the id and type, replacing any earlier one.
        this.lastEnteredStageInfo = new CLASS.StageInfo(stageId, mtype);
    }

    public CLASS.StageInfo GetLastEnteredStageInfo()
    {
        return this.lastEnteredStageInfo;
    }


    public void SetLastArenaEnemy(DataManager.EnemyInfo minfo)
    {
        mLastArenaEnemy = new DataManager.EnemyInfo();
        // Keeps the caller's object itself, so later changes to it show up through
        // GetLastAreanEnemy.
        mLastArenaEnemy = minfo;
    }

    public DataManager.EnemyInfo GetLastAreanEnemy()
    {
        return mLastArenaEnemy;
    }

    public string GetStageName(string stageId)
    {
        // The stage_data name is a localization key; the translated text is returned.
        string stageNameSerialId = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data)[stageId].name;
        return Localization.GetString(stageNameSerialId);
    }

    /// <summary>
    /// 由關卡Id取得關卡副標題的多國語系文字
    /// </summary>
    /// <returns>
    /// 關卡副標題文字, 多國語系文字已於本函數翻譯完畢
    /// </returns>
    /// <param name="stageId">關卡ID</param>
    public string GetStageSubTitle(string stageId)
    {
        // Database的stage_sub_title在多國語表格的Key
        string stageSubTitleSerialId = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data)[stageId].sub_title;

        // 本函數已默認回傳翻譯多國語系文字後的結果
        return Localization.GetString(stageSubTitleSerialId);
    }

    /// <summary>
    /// 取得關卡評價等第，依最高分數划分
    /// </summary>
    /// <param name="_stageKey">關卡id</param>
    /// <returns>關卡評價等第</returns>
    public ENUM.StageRank GetStageRank(string _stageKey)
    {
        // Rank c is the result when the stage is not found in player progress.
        ENUM.StageRank rank = ENUM.StageRank.c;
        // GameManager decides which progress table holds the stage: event stages are searched in
        // event stage data, and all others in normal stage data.
        bool isEventStage = GameManager.Instance.IsEventStage(_stageKey);

        if (!isEventStage)
        {
            APIClass.Player_Stage playerStage = GameAPI.Instance.GetPlayer_Stage();

            foreach (string areaLv in playerStage.stage_data.Keys)
            {
                // The first area group that contains the stage supplies max_score, and the search
                // stops there.
                if (playerStage.stage_data[areaLv].stage.ContainsKey(_stageKey))
                {
                    int stageScore = playerStage.stage_data[areaLv].stage[_stageKey].max_score;
                    rank = CalculateRanKByStageScore(stageScore);
                    break;
                }
            }
        }
        else
        {
            APIClass.Player_Event_Stage playerEventStage = GameAPI.Instance.GetPlayer_Event_Stage();

            foreach (string areaId in playerEventStage.stage_data.Keys)
            {
                if (playerEventStage.stage_data[areaId].stage.ContainsKey(_stageKey))
                {
                    int stageScore = playerEventStage.stage_data[areaId].stage[_stageKey].max_score;
                    rank = CalculateRanKByStageScore(stageScore);
                    break;
                }
            }
        }

        return rank;
    }

    /// <summary>
    /// 由關卡分數計算關卡評價等第
    /// </summary>
    /// <returns>關卡評價等第，如s、ss...</returns>
    /// <param name="stageScore">關卡分數</param>
    public ENUM.StageRank CalculateRanKByStageScore(int stageScore)
    {
        // Maps the stored score to bands: 70 and up is sss, 60 is ss, 50 is s, 40 is a, 30 is b,
        // and below 30 is c. A score of 65 gives ss, and any negative score gives c.
        ENUM.StageRank rank = ENUM.StageRank.c;

        if (stageScore >= 70)
        {
            rank = ENUM.StageRank.sss;
        }
        else if (stageScore >= 60)
        {
            rank = ENUM.StageRank.ss;
        }
        else if (stageScore >= 50)
        {
            rank = ENUM.StageRank.s;
        }
        else if (stageScore >= 40)
        {
            rank = ENUM.StageRank.a;
        }
        else if (stageScore >= 30)
        {
            rank = ENUM.StageRank.b;
        }
        else
        {
            rank = ENUM.StageRank.c;
        }

        return rank;
    }

    /// <summary>
    /// Each condition flagged 1 adds CONST.STAGE_EACH_STAR_WORTH_SCORE, and the condition at index
    /// 1 also adds 60 minus clearStageTime. Flags {1,1,0} with a clear time of 45 give two star
    /// scores plus 15.
    /// </summary>
    public int CalculateStageScore(int[] threeStarConditionReachedArray, int clearStageTime)
    {
        int stageScore = 0;

        for(int i = 0; i < threeStarConditionReachedArray.Length; i++)
        {
            if (threeStarConditionReachedArray[i] == 1)
            {
                stageScore += CONST.STAGE_EACH_STAR_WORTH_SCORE;

                if (i == 1)
                {
                    // This term is negative once clearStageTime exceeds 60, so it can lower the
                    // score.
                    stageScore += 60 - clearStageTime;
                }
            }
        }

        // Caps the score at 100, with no lower bound.
        stageScore = stageScore > 100 ? 100 : stageScore;
        
        return stageScore;
    }

    public ENUM.AreaType GetAreaTypeByAreaId(string areaId)
    {
        // The area's group number is cast to AreaType. The same group number is also the key of
        // the player's stage_data used by GetPlayerStageData.
        return (ENUM.AreaType)MasterDataManager.Instance.GetMaster_Data<MasterClass.Area_Data>(ENUM.MasterData.area_data).area[areaId].group;
    }

    /// <summary>
    /// 取得該關卡的類型
    /// </summary>
    /// <returns>關卡類型 - ENUM.AreaType</returns>
    /// <param name="_stageId">關卡id</param>
    public ENUM.AreaType GetStageAreaType(string _stageId)
    {
        // The stage's type number is cast straight to AreaType.
        return (ENUM.AreaType)MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data)[_stageId].type;
    }

    public int GetStageMaxSweepCount(string _stageId)
    {
        // Normal and Elite have their own caps; every other area type, events included, uses the
        // event cap.
        switch (GetStageAreaType(_stageId))
        {
            case ENUM.AreaType.Normal:

                return CONST.MAX_NORMAL_STAGE_SWEEP_COUNT;

            case ENUM.AreaType.Elite:

                return CONST.MAX_ELITE_STAGE_SWEEP_COUNT;

            default:

                return CONST.MAX_EVENT_STAGE_SWEEP_COUNT;
        }
    }

    public int GetStageApCost(string _stageId)
    {
        MasterClass.Stage_Data stage_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data)[_stageId];
        return stage_data.ap_cost;
    }

    public int GetStageAreadySweepTimes(string _stageId)
    {
        APIClass.Player_Stage playerStage = GameAPI.Instance.GetPlayer_Stage();
        ENUM.AreaType areaType = GetStageAreaType(_stageId);
        // Player stage progress is keyed by the AreaType number as a string, so a stage whose
        // AreaType value is 2 reads stage_data key 2. A stage without progress throws.
        int playerAreadySweepTimes = playerStage.stage_data[((int)areaType).ToString()].stage[_stageId].sweep_count;

        return playerAreadySweepTimes;
    }

    /// <summary>
    /// Reports whether the stage's sss reward has been claimed, searching event or normal progress
    /// as GameManager.IsEventStage decides. A stage with no progress record returns false.
    /// </summary>
    public bool SSSRewardGot(string stageId)
    {
        bool sssRewardGot = false;
        bool isEventStage = GameManager.Instance.IsEventStage(stageId);

        if (!isEventStage)
        {
            APIClass.Player_Stage playerStage = GameAPI.Instance.GetPlayer_Stage();

            foreach (string areaLv in playerStage.stage_data.Keys)
            {
                if (playerStage.stage_data[areaLv].stage.ContainsKey(stageId) && playerStage.stage_data[areaLv].stage[stageId].sss_reward)
                {
                    sssRewardGot = true;
                    break;
                }
            }
        }
        else
        {
            APIClass.Player_Event_Stage playerEventStage = GameAPI.Instance.GetPlayer_Event_Stage();

            foreach (string areaId in playerEventStage.stage_data.Keys)
            {
                APIClass.Player_Event_Stage.Stage_Data stageData = playerEventStage.stage_data[areaId];

                if (stageData.stage.ContainsKey(stageId))
                {
                    APIClass.Player_Event_Stage.Stage_Data.Stage stage = stageData.stage[stageId];

                    if (stage.sss_reward)
                    {
                        sssRewardGot = true;
                        break;
                    }
                }
            }
        }

        return sssRewardGot;
    }

    /// <summary>
    /// Players the shop_ info.
    /// </summary>
    /// <param name="shopType">Shop type.</param>
    /// <param name="callback">Callback.</param>
    public void Player_Shop_Info(int[] shopType, GameAPI.OnCallback callback = null)
    {
        // Requests shop info for the given types. The local callback below runs when the request
        // finishes and captures callback from this call.
        GameAPI.Instance.Player_Shop_Info(shopType, OnPlayer_Shop_InfoCallback, true, null);

        void OnPlayer_Shop_InfoCallback(bool isSuccess, int errorCode, object userData)
        {
            // On success, every shop type in the response is processed, not only the requested
            // ones. Each key is parsed to SHOP_STORE_TYPE; the five listed stores with non-null
            // data register a red point timed by refresh_time, and every type is upserted into
            // playerShopInfosDic.
            if (isSuccess)
            {
                foreach (string shopTypeKey in GameAPI.Instance.GetPlayer_Shop_Info().shop_type.Keys)
                {
                    ENUM.SHOP_STORE_TYPE type = (ENUM.SHOP_STORE_TYPE)Utility.LoadInt(shopTypeKey);

                    if (type == ENUM.SHOP_STORE_TYPE.Normal ||
                        type == ENUM.SHOP_STORE_TYPE.HonorGold ||
                        type == ENUM.SHOP_STORE_TYPE.HonorSilver ||
                        type == ENUM.SHOP_STORE_TYPE.Guild ||
                        type == ENUM.SHOP_STORE_TYPE.Equip)
                    {
                        if (GameAPI.Instance.GetPlayer_Shop_Info().shop_type[shopTypeKey] != null)
                        {
                            GameManager.Instance.RegisterOpenShopStoreRedPoint(GameAPI.Instance.GetPlayer_Shop_Info().shop_type[shopTypeKey].refresh_time);
                        }
                    }

                    if (playerShopInfosDic.ContainsKey(type))
                    {
                        playerShopInfosDic[type] = GameAPI.Instance.GetPlayer_Shop_Info().shop_type[shopTypeKey];
                    }
                    else
                    {
                        playerShopInfosDic.Add(type, GameAPI.Instance.GetPlayer_Shop_Info().shop_type[shopTypeKey]);
                    }
                }
            }

            // The caller's callback runs after the cache update, and also on failure, with the
            // same success flag, error code and user data.
            if (callback != null)
            {
                callback(isSuccess, errorCode, userData);
            }

            return;
        }
    }

    public Dictionary<ENUM.SHOP_STORE_TYPE, APIClass.Player_Shop_Info.Shop_Type> GetPlayer_Shop_Infos()
    {
        // Returns the cache itself, so changes made by the caller write through to it.
        return playerShopInfosDic;
    }

    public MasterClass.Vip_Data GetVip_Data(int level)
    {
        // vip_data is keyed by the level, converted to a string with Utility.LoadString.
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Vip_Data>>(ENUM.MasterData.vip_data)[Utility.LoadString(level)];
    }

    /// <summary>
    /// Adds up every evaluate entry for the stage across each unit stage area that contains it, so
    /// evaluate {1,0,1} gives 2; an unknown stage gives 0.
    /// </summary>
    public int GetCharStageCount(string stage_id)
    {
        int stagenum = 0;
        APIClass.Player_Unit_Stage unitstg = GameAPI.Instance.GetPlayer_Unit_Stage();
        foreach (string b in unitstg.stage_data.Keys)
        {
            APIClass.Player_Unit_Stage.Stage_Data stgdata = unitstg.stage_data[b];
            if (stgdata.stage.ContainsKey(stage_id))
            {
                APIClass.Player_Unit_Stage.Stage_Data.Stage stagedata = stgdata.stage[stage_id];
                foreach (int i in stagedata.evaluate)
                {
                    stagenum += i;
                }
            }
        }
        return stagenum;
    }

    /// <summary>
    /// Stars are the sum of the stage's evaluate entries, read from event or normal progress as
    /// GameManager.IsEventStage decides. Every area that holds the stage is added, with no early
    /// exit, and a stage without progress gives 0.
    /// </summary>
    public int GetStageStarCount(string stageId)
    {
        int retVal = 0;
        bool isEventStage = GameManager.Instance.IsEventStage(stageId);

        if (isEventStage)
        {
            APIClass.Player_Event_Stage eventStage = GameAPI.Instance.GetPlayer_Event_Stage();

            foreach (string areaId in eventStage.stage_data.Keys)
            {
                APIClass.Player_Event_Stage.Stage_Data stageData = eventStage.stage_data[areaId];

                if (stageData.stage.ContainsKey(stageId))
                {
                    APIClass.Player_Event_Stage.Stage_Data.Stage stage = stageData.stage[stageId];

                    for (int i = 0; i < stage.evaluate.Length; i++)
                    {
                        retVal += stage.evaluate[i];
                    }
                }
            }
        }
        else
        {
            APIClass.Player_Stage playerStage = GameAPI.Instance.GetPlayer_Stage();

            foreach (string areaId in playerStage.stage_data.Keys)
            {
                APIClass.Player_Stage.Stage_Data stageData = playerStage.stage_data[areaId];

                if (stageData.stage.ContainsKey(stageId))
                {
                    APIClass.Player_Stage.Stage_Data.Stage stage = stageData.stage[stageId];

                    for (int i = 0; i < stage.evaluate.Length; i++)
                    {
                        retVal += stage.evaluate[i];
                    }
                }
            }
        }
  
        return retVal;
    }

    /// <summary>
    /// 取得SP關卡多拿的三顆星
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public int GetSPStageStarCount(string stageId)
    {
        // Scans the dungeon list for an entry whose stage_id matches and returns its got_star. The
        // first match wins, and no match gives 0.
        APIClass.Dungeon_List spDungeonList = GameAPI.Instance.GetDungeon_List();

        foreach(string key in spDungeonList.stage_list.Keys)
        {
            if(spDungeonList.stage_list[key].stage_id == stageId)
            {
                return spDungeonList.stage_list[key].got_star;
            }
        }

        return 0;
    }

    public int GetAreaStarCount(string areaId)
    {
        // Sums GetStageStarCount over every stage listed for the area in area_data.
        MasterClass.Area areaData = MasterDataManager.Instance.GetMaster_Data<MasterClass.Area_Data>(ENUM.MasterData.area_data).area[areaId];
        int starCount = 0;

        foreach (string stageId in areaData.stages.Keys)
        {
            starCount += GetStageStarCount(stageId);
        }

        return starCount;
    }

    /// <summary>
    /// Decides whether a treasure box is already opened, can be opened, or not yet. Boxes found in
    /// the player's treasure_data are Opened before any other check. Star boxes compare the area
    /// star count with star_cost; any other key is treated as an area box, whose conditions field
    /// names a stage that must be finished.
    /// </summary>
    public ENUM.BoxOpenType GetBoxOpenType(string boxKey)
    {
        Dictionary<string, MasterClass.Star_Box_Data> starBoxMasterData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Star_Box_Data>>(ENUM.MasterData.star_box_data);
        Dictionary<string, MasterClass.Area_Box_Data> areaBoxMasterData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Area_Box_Data>>(ENUM.MasterData.area_box_data);
        APIClass.Player_Stage playerStage = GameAPI.Instance.GetPlayer_Stage();
        APIClass.Player_Event_Stage playerEventStage = GameAPI.Instance.GetPlayer_Event_Stage();
        APIClass.Player_Stage_Treasure_Info playerStageTreasureInfo = GameAPI.Instance.GetPlayer_Stage_Treasure_Info();

        // treasure_data lists the keys of boxes already opened; IndexOf returns -1 when the key is
        // absent.
        if (System.Array.IndexOf(playerStageTreasureInfo.treasure_data, boxKey) > -1)
        {
            return ENUM.BoxOpenType.Opened;
        }

        ENUM.BoxOpenType returnType = ENUM.BoxOpenType.CanNotOpen;

        if (starBoxMasterData.ContainsKey(boxKey))
        {
            string areaId = starBoxMasterData[boxKey].area_id;
            int areaStarCount = 0;
            
            if(!GameManager.Instance.IsEventArea(areaId))
            {
                // For normal areas, a stored count in oldAreaStarDic takes priority over a live
                // recount; event areas always use GameManager's event star total.
                areaStarCount = oldAreaStarDic.ContainsKey(areaId) ? oldAreaStarDic[areaId] : GetAreaStarCount(areaId);
            }
            else
            {
                areaStarCount = GameManager.Instance.GetEventStageTotalStarCount(areaId);
            }

            // Reaching star_cost exactly is enough, so 15 stars against a cost of 15 gives
            // CanOpen.
            if (areaStarCount >= starBoxMasterData[boxKey].star_cost)
            {
                returnType = ENUM.BoxOpenType.CanOpen;
            }
        }
        else
        {
            // A key found in neither box table throws here, at the area box lookup.
            string stageId = areaBoxMasterData[boxKey].conditions;

            // The current panel picks which progress to search: the Stage and DailyStage panels
            // use normal stage progress, and any other panel uses event stage progress.
            if(GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Stage ||
               GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.DailyStage)
            {
                foreach(string areaId in playerStage.stage_data.Keys)
                {
                    if (playerStage.stage_data[areaId].stage.ContainsKey(stageId) && playerStage.stage_data[areaId].stage[stageId].is_finished)
                    {
                        returnType = ENUM.BoxOpenType.CanOpen;
                        break;
                    }
                }
            }
            else
            {
                foreach (string areaId in playerEventStage.stage_data.Keys)
                {
                    if (playerEventStage.stage_data[areaId].stage.ContainsKey(stageId) && playerEventStage.stage_data[areaId].stage[stageId].is_finished)
                    {
                        returnType = ENUM.BoxOpenType.CanOpen;
                        break;
                    }
                }
            }
        }

        return returnType;
    }

    public ENUM.TreasureBoxType GetTreasureBoxType(string boxKey)
    {
        // Any key not in star_box_data is reported as an Area box, without checking area_box_data.
        ENUM.TreasureBoxType type;
        Dictionary<string, MasterClass.Star_Box_Data> starBoxMasterData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Star_Box_Data>>(ENUM.MasterData.star_box_data);

        if (starBoxMasterData.ContainsKey(boxKey))
        {
            type = ENUM.TreasureBoxType.Star;
        }
        else
        {
            type = ENUM.TreasureBoxType.Area;
        }

        return type;
    }

    /// <summary>
    /// Collapses the three attack stat types to the one that matches the character's career: a
    /// career above 4 gives M_Attack, and 4 or below gives P_Attack. Other stat types pass through
    /// unchanged.
    /// </summary>
    private ENUM.CharacterStatType CheckStatType(APIClass.Master_Data_Char.Character_Data data, ENUM.CharacterStatType type)
    {
        switch (type)
        {
            case ENUM.CharacterStatType.Attack:
            case ENUM.CharacterStatType.P_Attack:
            case ENUM.CharacterStatType.M_Attack:
                return data.career > 4 ? ENUM.CharacterStatType.M_Attack : ENUM.CharacterStatType.P_Attack;
        }
        return type;
    }

    public string GetPlayerNickname()
    {
        // Formats the logged-in player's nickname through GetNickName.
        return GetNickName(GameAPI.Instance.GetPlayer_Me().user_data.nickname);
    }

    /// <summary>
    /// Reads sn_id, str and is_default from the nickname object through Utility.GetValue. For a
    /// default nickname, str is a localization key whose text is formatted with sn_id, so a
    /// template Player{0} with sn_id 123 gives Player123. A chosen nickname returns str as stored.
    /// </summary>
    public string GetNickName(object nickNameClassData)
    {
        string nickName = string.Empty;
        string sn_id = Utility.GetValue<string>(nickNameClassData, "sn_id");
        string str = Utility.GetValue<string>(nickNameClassData, "str");
        bool isDefault = Utility.GetValue<bool>(nickNameClassData, "is_default");
        nickName = isDefault ? string.Format(Localization.GetString(str), sn_id) : str;

        return nickName;
    }


    public void SetTodayNeedToShowbigBannerIdList(List<string> bannerIdList)
    {
        // Replaces the list by reference rather than copying it.
        todayNeedToShowbigBannerIdList = bannerIdList;
    }

    public List<string> GetTodayNeedToShowbigBannerIdList()
    {
        return todayNeedToShowbigBannerIdList;
    }

    /// <summary>
    /// Works out which big banners still need showing today for the current player. Prefs keys
    /// combine a CONST key with CONST.Player_Uid, so each player has their own skip day and saved
    /// id list. A skip recorded on today's day number limits the list to ids not yet saved. A
    /// record from another day is deleted and all banners show, and with no record all banners
    /// show.
    /// </summary>
    public void CheckSaveBigBannerId(List<string> allBigBannerIdList)
    {
        List<string> savedBigBannerIdList = new List<string>();
        // Cleared first, so the list stays empty when every banner was already saved today or
        // allBigBannerIdList is empty.
        todayNeedToShowbigBannerIdList.Clear();

        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_SkipBigBanner + CONST.Player_Uid))
        {
            int oldSkipedDay = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_SkipBigBanner + CONST.Player_Uid);

            // Only the day of the month is compared, so a record made on the 5th matches the 5th
            // of any later month.
            if (oldSkipedDay == DateTime.Now.Day)
            {
                // The saved ids are stored as one comma-joined string.
                savedBigBannerIdList = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(
                    CONST.Player_Perfs_Key_BigBannerIds + CONST.Player_Uid
                ).Split(',').ToList();

                // Except yields the distinct ids in allBigBannerIdList that were not saved, so all
                // {a,b,c} with saved {a} leaves {b,c}.
                if (allBigBannerIdList.Except(savedBigBannerIdList).Count() > 0)
                {
                    todayNeedToShowbigBannerIdList = allBigBannerIdList.Except(savedBigBannerIdList).ToList();
                }
            }
            else
            {
                // 跨天后先刪除跳過的記錄
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey(CONST.Player_Perfs_Key_SkipBigBanner + CONST.Player_Uid);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey(CONST.Player_Perfs_Key_BigBannerIds + CONST.Player_Uid);

                if (allBigBannerIdList.Count > 0)
                {
                    todayNeedToShowbigBannerIdList = allBigBannerIdList;
                }
            }
        }
        else if (allBigBannerIdList.Count > 0)
        {
            todayNeedToShowbigBannerIdList = allBigBannerIdList;
        }
    }

    public void SaveBigBannerData(APIClass.System_Get_Banner _bigBannerData)
    {
        this.bigBannerData = _bigBannerData;
    }
    public APIClass.System_Get_Banner GetBigBannerData()
    {
        return this.bigBannerData;
    }



    public APIClass.Player_Stage.Stage_Data.Stage GetPlayerStageData(string stageId)
    {
        MasterClass.Area_Data areaMasterData = MasterDataManager.Instance.GetMaster_Data<MasterClass.Area_Data>(ENUM.MasterData.area_data);
        APIClass.Player_Stage playerStage = GameAPI.Instance.GetPlayer_Stage();
        // Maps the stage to its area through area_of_stage, then uses the area's group as the
        // stage_data key. A stage with no player record throws.
        string areaId = areaMasterData.area_of_stage[stageId];
        int areaLv = areaMasterData.area[areaId].group;
        
        return playerStage.stage_data[areaLv.ToString()].stage[stageId];
    }

    /// <summary>
    /// Returns how many sweeps the player may run now, or -1 after showing why it is refused. The
    /// stage must have full stars and enough AP for one run, and elite stages are also bounded by
    /// the sweeps left today. A trySweepCount of 1 asks for a single sweep; any other value asks
    /// for as many as AP and the cap allow.
    /// </summary>
    public int GetPlayerCouldSweepCount(string stageId, int trySweepCount)
    {
        APIClass.Player_Me.User_Data playerMeData = GameAPI.Instance.GetPlayer_Me().user_data;
        int sweepCount = 0;
        int chargeSweepCount = 0;

        // Event stages skip the per-stage record, so their sweep and charge counts stay 0.
        if (!GameManager.Instance.IsEventStage(stageId))
        {
            APIClass.Player_Stage.Stage_Data.Stage stageData = GetPlayerStageData(stageId);
            sweepCount = stageData.sweep_count;
            chargeSweepCount = stageData.charge_sweep_count;
        }

        Dictionary<string, MasterClass.Vip_Data> vipData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Vip_Data>>(ENUM.MasterData.vip_data);
        ENUM.AreaType type = GetStageAreaType(stageId);
        // -1 is the refusal value returned from every early exit.
        int canSweepCount = -1;
        int apCost = GetStageApCost(stageId);
        int starCount = GetStageStarCount(stageId);
        int ap = playerMeData.ap;
        // elite_refresh_count is read for the player's VIP level and only decides which refusal
        // toast appears.
        int elite_refresh_count = vipData[playerMeData.vip_level.ToString()].elite_refresh_count;
        int max_sweep_count = GetStageMaxSweepCount(stageId);

        // Sweeping requires every star on the stage, meaning exactly CONST.MAX_STAGE_STAR_COUNT.
        if (starCount != CONST.MAX_STAGE_STAR_COUNT)
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("010000060"), MessageType.Confirm);
            return canSweepCount;
        }

        // Without AP for even one run, the stamina recovery panel opens if the player holds a
        // usable AP item; otherwise the AP purchase panel opens.
        if (ap < GetStageApCost(stageId))
        {
            if (CheckPlayerHaveAPItem())
            {
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.RecoverStamina);
            }
            else
            {
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BuyAp);
            }

            return canSweepCount;
        }

        if (type == ENUM.AreaType.Elite)
        {
            // An elite stage at its daily cap is refused. The toast differs depending on whether
            // chargeSweepCount has reached the VIP level's elite_refresh_count.
            if (sweepCount >= max_sweep_count)
            {
                if (chargeSweepCount >= elite_refresh_count)
                {
                    PanelManager.Instance.ShowToastMessage(Localization.GetString("015000066"), 1f);

                    return canSweepCount;
                }
                else
                {
                    PanelManager.Instance.ShowToastMessage(Localization.GetString("015000067"), 1f);

                    return canSweepCount;
                }
            }
            else
            {
                if (trySweepCount == 1)
                {
                    canSweepCount = 1;
                }
                else if (ap < (max_sweep_count - sweepCount) * apCost)
                {
                    // When AP falls short of the remaining runs, integer division sets the count:
                    // cap 3 with 1 used, apCost 12 and ap 20 gives 20 / 12 = 1.
                    canSweepCount = ap / apCost;
                }
                else
                {
                    // Otherwise the count is the remaining daily runs, so cap 3 with 1 used gives
                    // 2.
                    canSweepCount = max_sweep_count - sweepCount;
                }
            }
        }
        else
        {
            if (trySweepCount == 1)
            {
                canSweepCount = 1;
            }
            else if (ap < max_sweep_count * apCost)
            {
                // Non-elite stages ignore sweeps already used and take the full cap unless AP runs
                // short; cap 10, apCost 6 and ap 40 give 6.
                canSweepCount = ap / apCost;
            }
            else
            {
                canSweepCount = max_sweep_count;
            }
        }

        return canSweepCount;
    }

    #region SOUL

    /// <summary>
    /// Maps unit id to a six-slot soul array indexed by space minus 1. GetUnitSoulData builds it
    /// once per unit; later edits to the soul list do not rebuild it, and only SetUnitSoulData
    /// writes into it.
    /// </summary>
    private Dictionary<int, APIClass.Player_Get_Soul_List.Soul_Data[]> m_UnitSoulDataDic = new Dictionary<int, APIClass.Player_Get_Soul_List.Soul_Data[]>();

    /// <summary>
    /// Sums every soul bonus for one unit into a stat type to Soul_Data map. It adds the star bonus
    /// of each equipped soul, its element bonus when soul_elc_data lists the item for this unit,
    /// and, for each quench group, a count bonus and a star-threshold bonus. Matching stat types
    /// are added onto the entry stored first, and the result is returned in ascending stat type
    /// order.
    /// </summary>
    public Dictionary<int, MasterClass.Soul_Data> GetUnitSoulValueData(int unitID)
    {
        Dictionary<int, MasterClass.Soul_Data> unitValueArray = new Dictionary<int, MasterClass.Soul_Data>();
        // Slots come from the cached array, so the result follows whatever SetUnitSoulData last
        // wrote there.
        APIClass.Player_Get_Soul_List.Soul_Data[] soulDataArray = GetUnitSoulData(unitID);
        if (GameAPI.Instance.GetPlayer_Get_Soul_List() != null)
        {
            foreach (APIClass.Player_Get_Soul_List.Soul_Data sData in soulDataArray)
            {
                if (sData != null)
                {
                    // Each equipped soul is looked up again in the soul list by its id to find its
                    // item's soul_star_data row.
                    foreach (string key in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Star_Data>>(ENUM.MasterData.soul_star_data)[GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[sData.id].item_id].star_value.Keys)
                    {
                        MasterClass.Soul_Data soulste_Data = new MasterClass.Soul_Data();
                        soulste_Data.value_type = Utility.LoadInt(key);
                        // Index star - 1 selects the value for the soul's star level, so a 1-star
                        // soul reads element 0.
                        soulste_Data.value_addition = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Star_Data>>(ENUM.MasterData.soul_star_data)[GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[sData.id].item_id].star_value[key][GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[sData.id].star - 1];
                        // A repeated stat type accumulates into the entry already stored rather
                        // than replacing it.
                        if (unitValueArray.ContainsKey(soulste_Data.value_type))
                        {
                            float value = unitValueArray[soulste_Data.value_type].value_addition;
                            unitValueArray[soulste_Data.value_type].value_addition = value + soulste_Data.value_addition;
                        }
                        else
                        {
                            unitValueArray.Add(soulste_Data.value_type, soulste_Data);
                        }
                    }

                    // The element bonus applies only to items listed in this unit's soul_elc_data
                    // row.
                    if (MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Elc_Data>>(ENUM.MasterData.soul_elc_data)[unitID.ToString()].soul_data.ContainsKey(GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[sData.id].item_id))
                    {
                        MasterClass.Soul_Data soulele_Data = new MasterClass.Soul_Data();
                        soulele_Data.value_type = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Elc_Data>>(ENUM.MasterData.soul_elc_data)[unitID.ToString()].soul_data[GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[sData.id].item_id].value_type;
                        soulele_Data.value_addition = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Elc_Data>>(ENUM.MasterData.soul_elc_data)[unitID.ToString()].soul_data[GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[sData.id].item_id].value_addition;
                        if (unitValueArray.ContainsKey(soulele_Data.value_type))
                        {
                            float value = unitValueArray[soulele_Data.value_type].value_addition;
                            unitValueArray[soulele_Data.value_type].value_addition = value + soulele_Data.value_addition;
                        }
                        else
                        {
                            unitValueArray.Add(soulele_Data.value_type, soulele_Data);
                        }
                    }
                }
            }
            Dictionary<string, int[]> unit_Effect = new Dictionary<string, int[]>();
            // Each quench group lists qualifying soul items in eng_quench. count1 counts the
            // equipped souls that match them and quench_star sums their stars, so item A at 3
            // stars and item B at 4 stars give count1 2 and quench_star 7.
            foreach (string key in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list.Keys)
            {
                int count1 = 0;
                int quench_star = 0;
                foreach (string qualify in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].eng_quench)
                {
                    foreach (APIClass.Player_Get_Soul_List.Soul_Data sData in soulDataArray)
                    {
                        if (sData != null && sData.item_id == qualify)
                        {
                            count1++;
                            quench_star += sData.star;
                        }
                    }
                }
                unit_Effect.Add(key, new int[] { count1, quench_star });
                // The count bonus needs an entry keyed by the exact match count, so with entries
                // only for 2 and 3, a count of 1 adds nothing.
                if (MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].value_addition.ContainsKey(count1.ToString()))
                {
                    MasterClass.Soul_Data soulque_Data = new MasterClass.Soul_Data();
                    soulque_Data.value_type = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].value_type;
                    soulque_Data.value_addition = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].value_addition[count1.ToString()];
                    if (unitValueArray.ContainsKey(soulque_Data.value_type))
                    {
                        float value = unitValueArray[soulque_Data.value_type].value_addition;
                        unitValueArray[soulque_Data.value_type].value_addition = value + soulque_Data.value_addition;
                    }
                    else
                    {
                        unitValueArray.Add(soulque_Data.value_type, soulque_Data);
                    }
                }
                MasterClass.Soul_Data soulques_Data = new MasterClass.Soul_Data();
                // Each threshold key strictly below quench_star overwrites the pending star bonus,
                // so the last qualifying key in enumeration order wins. With thresholds 5 and 10
                // and quench_star 7, only the 5 entry applies; a quench_star of 5 qualifies for
                // neither.
                foreach (string key1 in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].star_value_addition.Keys)
                {
                    if (quench_star > Utility.LoadInt(key1))
                    {
                        soulques_Data.value_type = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].star_value_type;
                        soulques_Data.value_addition = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].star_value_addition[key1];
                    }
                }
                // A value_type of 0 means no threshold matched, so nothing is added.
                if (soulques_Data.value_type != 0)
                {
                    if (unitValueArray.ContainsKey(soulques_Data.value_type))
                    {
                        float value = unitValueArray[soulques_Data.value_type].value_addition;
                        unitValueArray[soulques_Data.value_type].value_addition = value + soulques_Data.value_addition;
                    }
                    else
                    {
                        unitValueArray.Add(soulques_Data.value_type, soulques_Data);
                    }
                }

            }
        }
        // Rebuilt with keys in ascending order for callers that enumerate the result.
        unitValueArray = unitValueArray.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);
        return unitValueArray;
    }

    /// <summary>
    /// Writes a soul straight into the soul list for one slot, with space counted from 1. An empty
    /// itemId removes the slot's soul. A new itemId adds an entry under itemId_counter for an empty
    /// slot, or replaces the occupied slot's entry under its existing id. The per-unit array in
    /// m_UnitSoulDataDic is left as it was.
    /// </summary>
    public void SetFakeSoultoUnit(string unitID, string itemId, int lv, int space)
    {
        APIClass.Player_Get_Soul_List.Soul_Data[] soulDataArray = GetUnitSoulData(Utility.LoadInt(unitID));
        if (itemId == string.Empty && soulDataArray[space - 1] != null)
        {
            GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.Remove(soulDataArray[space - 1].id);
        }
        else if (itemId != string.Empty)
        {
            if (soulDataArray[space - 1] == null)
            {
                APIClass.Player_Get_Soul_List.Soul_Data soulData = new APIClass.Player_Get_Soul_List.Soul_Data();
                soulData.item_id = itemId;
                soulData.soul_using = 1;
                soulData.space = space;
                soulData.star = lv;
                soulData.unit_id = Utility.LoadInt(unitID);

                // Keys look like itemId plus an underscore plus fakeSoulID, such as soul_a_0; the
                // counter then moves on so the next insert gets a new key.
                GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.Add(itemId + "_" + fakeSoulID, soulData);
                fakeSoulID++;
            }
            else
            {
                APIClass.Player_Get_Soul_List.Soul_Data soulData = new APIClass.Player_Get_Soul_List.Soul_Data();
                soulData.item_id = itemId;
                soulData.soul_using = 1;
                soulData.space = space;
                soulData.star = lv;
                soulData.unit_id = Utility.LoadInt(unitID);

                // A new object takes over the existing key, so the old soul entry is replaced
                // rather than edited.
                GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[soulDataArray[space - 1].id] = soulData;
            }
        }
    }

    public float GetSoulStatValue(string unitID, ENUM.StatType type)
    {
        // Rebuilds the full soul aggregation on each call and returns the value for one stat type,
        // or 0 when the unit has no such bonus.
        Dictionary<int, MasterClass.Soul_Data> unitValueArray = GetUnitSoulValueData(Utility.LoadInt(unitID));
        foreach (int key in unitValueArray.Keys)
        {
            if ((int)type == key)
            {
                return unitValueArray[key].value_addition;
            }
        }
        return 0;
    }

    /// <summary>
    /// Picks the quench group at position targetint in data_list enumeration order, counting from
    /// 0, and returns one Soul_Data per value_addition entry, all with the group's value_type. The
    /// array has three slots: unused slots stay null, a targetint past the end gives three nulls,
    /// and more than three entries overflow it.
    /// </summary>
    public MasterClass.Soul_Data[] GetQuench_Data(int unitID, int targetint)
    {
        MasterClass.Soul_Data[] soulque_DataArray = new MasterClass.Soul_Data[3];
        int count1 = 0;
        foreach (string key in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list.Keys)
        {
            if (count1 == targetint)
            {
                int count2 = 0;
                foreach (string key1 in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].value_addition.Keys)
                {
                    soulque_DataArray[count2] = new MasterClass.Soul_Data();
                    soulque_DataArray[count2].value_type = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].value_type;
                    soulque_DataArray[count2].value_addition = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].value_addition[key1];
                    count2++;
                }
            }
            count1++;
        }
        return soulque_DataArray;
    }

    /// <summary>
    /// Uses the same selection as GetQuench_Data, but returns the star-threshold bonuses from
    /// star_value_addition with star_value_type.
    /// </summary>
    public MasterClass.Soul_Data[] GetStar_Data(int unitID, int targetint)
    {
        MasterClass.Soul_Data[] soulque_DataArray = new MasterClass.Soul_Data[3];
        int count1 = 0;
        foreach (string key in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list.Keys)
        {
            if (count1 == targetint)
            {
                int count2 = 0;
                foreach (string key1 in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].star_value_addition.Keys)
                {
                    soulque_DataArray[count2] = new MasterClass.Soul_Data();
                    soulque_DataArray[count2].value_type = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].star_value_type;
                    soulque_DataArray[count2].value_addition = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].star_value_addition[key1];
                    count2++;
                }
            }
            count1++;
        }
        return soulque_DataArray;
    }

    /// <summary>
    /// Orders soul list keys. Type 1 keeps dictionary enumeration order; type 2 ranks by star and
    /// type 3 by the GetItemTalent value of the soul's item, both highest first with ties in
    /// enumeration order. Other types give an empty list.
    /// </summary>
    public List<string> SortSoulByType(int type)
    {
        Dictionary<string, int> pow = new Dictionary<string, int>();
        List<string> returnlist = new List<string>();

        switch (type)
        {
            case 1:
                foreach (string key in GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
                {
                    if (returnlist.Contains(key))
                    {
                        continue;
                    }

                    returnlist.Add(key);
                }

                break;
            case 2:
                foreach (string key in GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
                {
                    pow.Add(key, GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[key].star);
                }

                break;
            case 3:
                foreach (string key in GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
                {
                    pow.Add(key, GetItemTalent(GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[key].item_id));
                }

                break;
        }

        if (type != 1)
        {
            var powSort = from pair in pow
                          orderby pair.Value descending
                          select pair;
            foreach (KeyValuePair<string, int> kvp in powSort)
            {
                returnlist.Add(kvp.Key);
            }
        }
        return returnlist;
    }
    #endregion
    #region SoulWeapon
    /// <summary>
    /// The soul weapon counterpart of m_UnitSoulDataDic, with the same six-slot, space minus 1
    /// layout and the same build-once behavior.
    /// </summary>
    private Dictionary<int, APIClass.Player_Get_Lng_List.Lng_Data[]> m_UnitSoulWeaponDataDic = new Dictionary<int, APIClass.Player_Get_Lng_List.Lng_Data[]>();
    /// <summary>
    /// Orders soul weapon keys: type 1 keeps enumeration order, and type 2 ranks by lv, highest
    /// first. Other types give an empty list.
    /// </summary>
    public List<string> SortSoulWeaponByType(int type)
    {
        Dictionary<string, int> pow = new Dictionary<string, int>();
        List<string> returnlist = new List<string>();

        switch (type)
        {
            // 編隊順序排列
            case 1:
                foreach (string key in GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.Keys)
                {
                    if (returnlist.Contains(key))
                    {
                        continue;
                    }

                    returnlist.Add(key);
                }
                break;

            // 技能等級
            case 2:
                foreach (string key in GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.Keys)
                {
                    pow.Add(key, GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[key].lv);
                }
                break;
        }

        if (type != 1)
        {
            // 依據power排序
            var powSort = from pair in pow
                          orderby pair.Value descending
                          select pair;
            foreach (KeyValuePair<string, int> kvp in powSort)
            {
                returnlist.Add(kvp.Key);
            }
        }
        return returnlist;
    }
    /// <summary>
    /// Returns the threshold keys of the targetint-th quench group, parsed to ints, in the same
    /// order as GetStar_Data so the two arrays line up slot by slot. Unfilled slots stay 0.
    /// </summary>
    public int[] GetStar_DataKey(int unitID, int targetint)
    {
        int[] soulque_DataKeyArray = new int[3];
        int count1 = 0;
        foreach (string key in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list.Keys)
        {
            if (count1 == targetint)
            {
                int count2 = 0;
                foreach (string key1 in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].star_value_addition.Keys)
                {
                    soulque_DataKeyArray[count2] = Utility.LoadInt(key1);
                    count2++;
                }
            }
            count1++;
        }
        return soulque_DataKeyArray;
    }

    /// <summary>
    /// Counts the equipped souls whose item is in the targetInt-th quench group's eng_quench list,
    /// which is the same count1 that GetUnitSoulValueData uses for the count bonus. A soul is
    /// counted once per matching list entry.
    /// </summary>
    public int GetQuenchPowerCount(int unitID, int targetInt)
    {
        int count1 = 0;
        int count2 = 0;
        int count3 = 0;
        APIClass.Player_Get_Soul_List.Soul_Data[] soulDataArray = GetUnitSoulData(Utility.LoadInt(unitID));
        foreach (string key in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list.Keys)
        {
            if (count3 == targetInt)
            {
                foreach (string qualify in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].eng_quench)
                {
                    foreach (APIClass.Player_Get_Soul_List.Soul_Data sData in soulDataArray)
                    {
                        if (sData != null && sData.item_id == qualify)
                        {
                            count1++;
                            count2 += sData.star;
                        }
                    }
                }
            }
            count3++;
        }
        return count1;
    }

    /// <summary>
    /// Sums the stars of the same matching souls; this is the quench_star that GetUnitSoulValueData
    /// compares with the star thresholds.
    /// </summary>
    public int GetQuenchStarCount(int unitID, int targetInt)
    {
        int count1 = 0;
        int count2 = 0;
        int count3 = 0;
        APIClass.Player_Get_Soul_List.Soul_Data[] soulDataArray = GetUnitSoulData(Utility.LoadInt(unitID));
        foreach (string key in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list.Keys)
        {
            if (count3 == targetInt)
            {
                foreach (string qualify in MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Quench_Data>>(ENUM.MasterData.soul_quench_data)[unitID.ToString()].data_list[key].eng_quench)
                {
                    foreach (APIClass.Player_Get_Soul_List.Soul_Data sData in soulDataArray)
                    {
                        if (sData != null && sData.item_id == qualify)
                        {
                            count1++;
                            count2 += sData.star;
                        }
                    }
                }
            }
            count3++;
        }
        return count2;
    }

    /// <summary>
    /// Writes one slot of the cached array, building the array first if needed. space runs from 1
    /// to 6, and the soul list itself is not touched.
    /// </summary>
    public void SetUnitSoulData(int unitID, APIClass.Player_Get_Soul_List.Soul_Data msouldata, int space)
    {
        if (!m_UnitSoulDataDic.ContainsKey(unitID))
        {
            m_UnitSoulDataDic[unitID] = GetUnitSoulData(unitID);
        }
        m_UnitSoulDataDic[unitID][space - 1] = msouldata;
    }

    /// <summary>
    /// Builds the unit's six slots on first request. Each soul whose unit_id matches goes into slot
    /// space minus 1 and has its id field set to its soul list key. When two souls claim the same
    /// space, the later one in enumeration order wins. A null soul list gives six empty slots, and
    /// the array is cached either way.
    /// </summary>
    public APIClass.Player_Get_Soul_List.Soul_Data[] GetUnitSoulData(int unitID)
    {
        if (!m_UnitSoulDataDic.ContainsKey(unitID))
        {
            APIClass.Player_Get_Soul_List.Soul_Data[] unitSoulData = new APIClass.Player_Get_Soul_List.Soul_Data[6];
            if (GameAPI.Instance.GetPlayer_Get_Soul_List() != null)
            {
                foreach (string key in GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
                {
                    if (GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[key].unit_id == unitID)
                    {
                        unitSoulData[GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[key].space - 1] = GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[key];
                        // Writing id onto the soul object lets slot lookups find the list key
                        // again; SetFakeSoultoUnit and GetUnitSoulValueData both rely on it.
                        unitSoulData[GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[key].space - 1].id = key;
                    }
                }
            }
            m_UnitSoulDataDic[unitID] = unitSoulData;
            return unitSoulData;
        }

        return m_UnitSoulDataDic[unitID];
    }

    /// <summary>
    /// Returns true when another slot holds the same item. space names the slot being replaced so
    /// it does not count against itself; the default 0 matches no slot, so every equipped copy
    /// counts.
    /// </summary>
    public bool CheckSameSoul(int unitID, string itemId, int space = 0)
    {
        APIClass.Player_Get_Soul_List.Soul_Data[] soulDataArray = GetUnitSoulData(Utility.LoadInt(unitID));
        foreach (APIClass.Player_Get_Soul_List.Soul_Data sData in soulDataArray)
        {

            if (sData != null)
            {
                if (sData.item_id == itemId && sData.space != space)
                {
                    return true;
                }
            }

        }
        return false;
    }

    /// <summary>
    /// Returns true when any empty slot lies within the unlocked count, soul_number. With
    /// soul_number 4, slots 1 to 4 filled and slots 5 to 6 empty, the result is false.
    /// </summary>
    public bool isSoulEmptySpace(int unitID)
    {
        APIClass.Player_Get_Soul_List.Soul_Data[] soulDataArray = GetUnitSoulData(Utility.LoadInt(unitID));
        bool isEmpty = false;
        for (int j = 0; j < soulDataArray.Length; j++)
        {
            if (soulDataArray[j] == null && j + 1 <= GameAPI.Instance.GetPlayer_Get_Soul_List().soul_number)
            {
                isEmpty = true;
            }
        }
        return isEmpty;
    }

    /// <summary>
    /// Returns the first empty unlocked slot, counted from 1, or 0 when every unlocked slot is
    /// filled.
    /// </summary>
    public int GetSoulEmptySpace(int unitID)
    {
        APIClass.Player_Get_Soul_List.Soul_Data[] soulDataArray = GetUnitSoulData(Utility.LoadInt(unitID));
        int k = 0;
        for (int j = 0; j < soulDataArray.Length; j++)
        {
            if (soulDataArray[j] == null && j + 1 <= GameAPI.Instance.GetPlayer_Get_Soul_List().soul_number)
            {
                return j + 1;
            }
        }
        return k;
    }

    /// <summary>
    /// Counts souls of one item at one star level whose unit_id is 0.
    /// </summary>
    public int GetSoulCount(string item_id, int star)
    {
        int count = 0;
        foreach (string key in GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.Keys)
        {
            if (GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[key].item_id == item_id && GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[key].star == star && GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[key].unit_id == 0)
            {
                count++;
            }
        }
        return count;
    }

    public MasterClass.Soul_Data GetSoulElc(int unitID, string itemId)
    {
        // Reads the element bonus for one item from the unit's soul_elc_data row. It throws when
        // the item is not listed, unlike the ContainsKey-guarded use in GetUnitSoulValueData.
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Elc_Data>>(ENUM.MasterData.soul_elc_data)[unitID.ToString()].soul_data[itemId];
    }
    #endregion

    #region SoulWeapon

    /// <summary>
    /// The soul weapon version of SetUnitSoulData: it builds the cache if needed, then overwrites
    /// slot space minus 1 without touching the lng list.
    /// </summary>
    public void SetUnitSoulWeaponData(int unitID, APIClass.Player_Get_Lng_List.Lng_Data msoulweapondata, int space)
    {
        if (!m_UnitSoulWeaponDataDic.ContainsKey(unitID))
        {
            m_UnitSoulWeaponDataDic[unitID] = GetUnitSoulWeaponData(unitID);
        }
        m_UnitSoulWeaponDataDic[unitID][space - 1] = msoulweapondata;
    }

    /// <summary>
    /// The soul weapon version of GetUnitSoulData, reading lng_data entries whose unit_id matches
    /// and stamping each with its list key.
    /// </summary>
    public APIClass.Player_Get_Lng_List.Lng_Data[] GetUnitSoulWeaponData(int unitID)
    {
        if (!m_UnitSoulWeaponDataDic.ContainsKey(unitID))
        {
            APIClass.Player_Get_Lng_List.Lng_Data[] unitSoulWeaponData = new APIClass.Player_Get_Lng_List.Lng_Data[6];
            if (GameAPI.Instance.GetPlayer_Get_Lng_List() != null)
            {
                foreach (string key in GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.Keys)
                {
                    if (GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[key].unit_id == unitID)
                    {
                        unitSoulWeaponData[GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[key].space - 1] = GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[key];
                        unitSoulWeaponData[GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[key].space - 1].id = key;
                    }
                }
            }
            m_UnitSoulWeaponDataDic[unitID] = unitSoulWeaponData;
            return unitSoulWeaponData;
        }

        return m_UnitSoulWeaponDataDic[unitID];
    }

    /// <summary>
    /// Returns true when an empty slot lies within the lng_number unlocked slots.
    /// </summary>
    public bool isSoulWeaponEmptySpace(int unitID)
    {
        APIClass.Player_Get_Lng_List.Lng_Data[] soulWeaponDataArray = GetUnitSoulWeaponData(unitID);
        bool isEmpty = false;
        for (int j = 0; j < soulWeaponDataArray.Length; j++)
        {
            if (soulWeaponDataArray[j] == null && j + 1 <= GameAPI.Instance.GetPlayer_Get_Lng_List().lng_number)
            {
                isEmpty = true;
            }
        }
        return isEmpty;
    }

    /// <summary>
    /// Returns the first empty unlocked slot, counted from 1, or 0 when there is none.
    /// </summary>
    public int GetSoulWeaponEmptySpace(int unitID)
    {
        APIClass.Player_Get_Lng_List.Lng_Data[] soulWeaponDataArray = GetUnitSoulWeaponData(unitID);
        int k = 0;
        for (int j = 0; j < soulWeaponDataArray.Length; j++)
        {
            if (soulWeaponDataArray[j] == null && j + 1 <= GameAPI.Instance.GetPlayer_Get_Lng_List().lng_number)
            {
                return j + 1;
            }
        }
        return k;
    }

    /// <summary>
    /// Blocks equipping when another slot already holds the same item, or holds a weapon whose
    /// soul_weapon_data value_type equals valueType. One unit therefore cannot stack two weapons of
    /// the same stat type.
    /// </summary>
    public bool CheckSameSoulWeapon(int unitID, string soulweapon_itemid, int space, int valueType)
    {
        APIClass.Player_Get_Lng_List.Lng_Data[] soulWepDataArray = GetUnitSoulWeaponData(unitID);
        foreach (APIClass.Player_Get_Lng_List.Lng_Data sData in soulWepDataArray)
        {
            if (sData != null)
            {
                if (sData.item_id == soulweapon_itemid && sData.space != space)
                {
                    return true;
                }
                if (MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Weapon_Data>>(ENUM.MasterData.soul_weapon_data)[sData.item_id].value_type == valueType && sData.space != space)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts weapons of one item at one level whose unit_id is 0.
    /// </summary>
    public int GetSoulWeaponCount(string item_id, int lv)
    {
        int count = 0;
        foreach (string key in GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.Keys)
        {
            if (GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[key].item_id == item_id && GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[key].lv == lv && GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[key].unit_id == 0)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Sums soul weapon bonuses by stat type. Each equipped weapon's value_addition is read with
    /// its level as a string key, so lv 3 reads entry 3, and repeats of a stat type are added onto
    /// the first entry. Keys are returned in ascending order.
    /// </summary>
    public Dictionary<int, APIClass.Master_Data_Char.Soul_Data> GetUnitSoulWeaponValueData(int unitID)
    {
        APIClass.Player_Get_Lng_List.Lng_Data[] unitValueDataArray = GetUnitSoulWeaponData(unitID);
        Dictionary<int, APIClass.Master_Data_Char.Soul_Data> unitValueArray = new Dictionary<int, APIClass.Master_Data_Char.Soul_Data>();
        for (int i = 0; i < unitValueDataArray.Length; i++)
        {
            if (unitValueDataArray[i] != null)
            {
                APIClass.Master_Data_Char.Soul_Data soul_Data = new APIClass.Master_Data_Char.Soul_Data();
                soul_Data.value_type = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Weapon_Data>>(ENUM.MasterData.soul_weapon_data)[unitValueDataArray[i].item_id].value_type;
                soul_Data.value_addition = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Weapon_Data>>(ENUM.MasterData.soul_weapon_data)[unitValueDataArray[i].item_id].value_addition[unitValueDataArray[i].lv.ToString()];
                if (unitValueArray.ContainsKey(soul_Data.value_type))
                {
                    float value = unitValueArray[soul_Data.value_type].value_addition;
                    unitValueArray[soul_Data.value_type].value_addition = value + soul_Data.value_addition;
                }
                else
                {
                    unitValueArray.Add(soul_Data.value_type, soul_Data);
                }
            }
        }
        unitValueArray = unitValueArray.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);
        return unitValueArray;
    }

    /// <summary>
    /// The soul weapon version of SetFakeSoultoUnit: it edits lng_data using keys of the form
    /// itemId_fakeid, and leaves the cached per-unit array as it was.
    /// </summary>
    public void SetFakeSoulWeapontoUnit(string unitID, string itemId, int lv, int space)
    {
        APIClass.Player_Get_Lng_List.Lng_Data[] soulWepDataArray = GetUnitSoulWeaponData(Utility.LoadInt(unitID));
        if (itemId == string.Empty && soulWepDataArray[space - 1] != null)
        {
            GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.Remove(soulWepDataArray[space - 1].id);
        }
        else if (itemId != string.Empty)
        {
            if (soulWepDataArray[space - 1] == null)
            {
                APIClass.Player_Get_Lng_List.Lng_Data soulData = new APIClass.Player_Get_Lng_List.Lng_Data();
                soulData.item_id = itemId;
                soulData.lng_using = 1;
                soulData.space = space;
                soulData.lv = lv;
                soulData.unit_id = Utility.LoadInt(unitID);

                GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.Add(itemId + "_" + fakeid, soulData);
                fakeid++;
            }
            else
            {
                APIClass.Player_Get_Lng_List.Lng_Data soulData = new APIClass.Player_Get_Lng_List.Lng_Data();
                soulData.item_id = itemId;
                soulData.lng_using = 1;
                soulData.space = space;
                soulData.lv = lv;
                soulData.unit_id = Utility.LoadInt(unitID);

                GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data[soulWepDataArray[space - 1].id] = soulData;
            }
        }
    }
    public float GetSoulWeaponStatValue(string unitID, ENUM.StatType type)
    {
        // Rebuilds the soul weapon totals on each call and returns one stat, or 0 when it is
        // absent.
        Dictionary<int, APIClass.Master_Data_Char.Soul_Data> unitValueArray = GetUnitSoulWeaponValueData(Utility.LoadInt(unitID));
        foreach (int key in unitValueArray.Keys)
        {
            if ((int)type == key)
            {
                return unitValueArray[key].value_addition;
            }
        }
        return 0;
    }

    #endregion

    /// <summary>
    /// Builds a localization key from the stat type number: 37000000 plus type, prefixed with 0, so
    /// type 5 gives key 037000005.
    /// </summary>
    public string GetValueTypeString(int type)
    {
        int idBasicLength = 37000000;
        int totalLength = idBasicLength + type;
        return Localization.GetString("0" + totalLength);
    }

    /// <summary>
    /// Flat stats (the attack variants, HP, BP and the three listed crit values) print as the plain
    /// number; every other type gets a percent sign. With roundToTwo the value is formatted to two
    /// decimals, so 12.5 gives 12.50% instead of 12.5%.
    /// </summary>
    public string GetValueString(int type, float value, bool roundToTwo = false)
    {
        string retVal = value.ToString();

        if (type == (int)ENUM.StatType.Attack ||
            type == (int)ENUM.StatType.P_Attack ||
            type == (int)ENUM.StatType.M_Attack ||
            type == (int)ENUM.StatType.HP ||
            type == (int)ENUM.StatType.BP ||
            type == (int)ENUM.StatType.Burst_Critical_Rate ||
            type == (int)ENUM.StatType.Critical_Point ||
            type == (int)ENUM.StatType.Critical_Resistance)
        {
            return retVal;
        }

        if (roundToTwo)
        {
            // value * 100 / 100f leaves the value as it was apart from float rounding, so only the
            // 0.00 format changes the output.
            retVal = ((value * 100 / 100f).ToString("0.00") + "%");
        }
        else
        {
            retVal += "%";
        }

        return retVal;
    }
    public bool CheckisStatValue(int type)
    {
        // Uses the same flat-stat list as GetValueString; keep the two in step, since this one
        // reports the category that GetValueString formats by.
        if (type == (int)ENUM.StatType.Attack ||
            type == (int)ENUM.StatType.P_Attack ||
            type == (int)ENUM.StatType.M_Attack ||
            type == (int)ENUM.StatType.HP ||
            type == (int)ENUM.StatType.BP ||
            type == (int)ENUM.StatType.Burst_Critical_Rate ||
            type == (int)ENUM.StatType.Critical_Point ||
            type == (int)ENUM.StatType.Critical_Resistance)
        {
            return true;
        }
        return false;
    }
    public string GetCurrencyIconKey(int value)
    {
        // Enum.Parse accepts the number as a string and returns it even when Currency defines no
        // such value. Such values, and any currency without a case, fall through to the empty
        // string.
        ENUM.Currency type = (ENUM.Currency)Enum.Parse(typeof(ENUM.Currency), Utility.LoadString(value));
        switch(type)
        {
            case ENUM.Currency.gold:
                return "[gold]";
            case ENUM.Currency.honor_gold:
                return "[honor_gold]";
            case ENUM.Currency.honor_silver:
                return "[honor_silver]";
            case ENUM.Currency.ordeal_gold:
                // ordeal_gold has no icon tag and returns empty, the same as unknown values.
                return string.Empty;
            case ENUM.Currency.guild_gold:
                return "[guild_gold]";
            case ENUM.Currency.equip_frag_gold:
                return "[equip_frag_gold]";
            case ENUM.Currency.quartz:
                return "[quartz]";
            case ENUM.Currency.friend_point:
                return "[friend_point]";
            default:
                return string.Empty;
        }
    }

    public string GetCurrencyName(int value)
    {
        // Parses the value the same way as GetCurrencyIconKey and returns names from localization
        // keys. wood_point and stone_point have names here even though they have no icon tag
        // above.
        ENUM.Currency type = (ENUM.Currency)Enum.Parse(typeof(ENUM.Currency), Utility.LoadString(value));
        switch(type)
        {
            case ENUM.Currency.gold:
                return Localization.GetString("016000021");
            case ENUM.Currency.honor_gold:
                return Localization.GetString("016000022");
            case ENUM.Currency.honor_silver:
                return Localization.GetString("016000023");
            case ENUM.Currency.ordeal_gold:
                return string.Empty; 
            case ENUM.Currency.guild_gold:
                return Localization.GetString("016000024");
            case ENUM.Currency.equip_frag_gold:
                return Localization.GetString("016000025");
            case ENUM.Currency.quartz:
                return Localization.GetString("016000026");
            case ENUM.Currency.friend_point:
                return Localization.GetString("016000027");
            case ENUM.Currency.wood_point:
                return Localization.GetString("805020317");
            case ENUM.Currency.stone_point:
                return Localization.GetString("805020316");
            default:
                return string.Empty;
        }
    }

    public MasterClass.Guardian_Lv_Data GetGuardian_Lv_Data(int lv)
    {
        // guardian_lv_data is keyed by level as a string.
        return MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guardian_Lv_Data>>(ENUM.MasterData.guardian_lv_data)[lv.ToString()];
    }

    /// <summary>
    /// Rebuilds m_GuardianStatDict from player guardian data; a null guardian response leaves the
    /// previous dictionary in place. Each unlocked guardian gets its four prop stats at 0. Then
    /// every level from 1 to guardian_lv adds to one of them in rotation, reading the
    /// guardian_lv_data field named after that stat.
    /// </summary>
    public void SetGuardianStat()
    {
        APIClass.Player_Guardian playerGuardian = GameAPI.Instance.GetPlayer_Guardian();
        if (playerGuardian == null)
        {
            return;
        }

        m_GuardianStatDict = new Dictionary<string, Dictionary<ENUM.StatType, float>>();
        Dictionary<string, MasterClass.Guardian_Data> guardian_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guardian_Data>>(ENUM.MasterData.guardian_data);
        Dictionary<string, MasterClass.Guardian_Lv_Data> guardian_lv_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guardian_Lv_Data>>(ENUM.MasterData.guardian_lv_data);

        foreach (string gId in playerGuardian.guardian_data.Keys)
        {
            APIClass.Player_Guardian.Guardian_Data gData = playerGuardian.guardian_data[gId];
            if (gData.guardian_unlock == 1)
            {
                MasterClass.Guardian_Data mData = guardian_data[gId];

                m_GuardianStatDict.Add(gId, new Dictionary<ENUM.StatType, float>());
                // The four props must be distinct stat types, since Dictionary.Add throws on a
                // repeat.
                m_GuardianStatDict[gId].Add((ENUM.StatType)mData.prop_1, 0f);
                m_GuardianStatDict[gId].Add((ENUM.StatType)mData.prop_2, 0f);
                m_GuardianStatDict[gId].Add((ENUM.StatType)mData.prop_3, 0f);
                m_GuardianStatDict[gId].Add((ENUM.StatType)mData.prop_4, 0f);

                for (int i = 1; i <= gData.guardian_lv; i++)
                {
                    string iStr = i.ToString();
                    // Level i feeds prop i mod 4, with remainder 0 mapping to prop_4. A level 6
                    // guardian adds levels 1 and 5 to prop_1, 2 and 6 to prop_2, 3 to prop_3 and 4
                    // to prop_4.
                    int divided = i % 4;
                    ENUM.StatType type = divided == 0 ? (ENUM.StatType)mData.prop_4 : (ENUM.StatType)Utility.GetValue<int>(mData, "prop_" + divided);
                    // The level row's field is chosen by the stat type's enum name, so a stat
                    // named HP reads the HP field of that level.
                    m_GuardianStatDict[gId][type] += Utility.GetValue<float>(guardian_lv_data[iStr], type.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Totals one stat over all unlocked guardians.
    /// </summary>
    public float GetAllGuardianStat(ENUM.StatType type)
    {
        float tmpStat = 0f;

        // An empty dictionary triggers a rebuild. With no unlocked guardians it stays empty, so
        // every call rebuilds again. Level changes are picked up only after SetGuardianStat runs.
        if (m_GuardianStatDict.Count <= 0)
        {
            SetGuardianStat();
        }
        foreach (string key in m_GuardianStatDict.Keys)
        {
            if (m_GuardianStatDict[key].ContainsKey(type))
            {
                tmpStat += m_GuardianStatDict[key][type];
            }
        }

        return tmpStat;
    }

    /// <summary>
    /// Returns one guardian's contribution to one stat, or 0 when the guardian is locked, unknown
    /// or lacks that stat.
    /// </summary>
    public float GetGuardianStat(string id, ENUM.StatType type)
    {
        if (m_GuardianStatDict.Count <= 0)
        {
            SetGuardianStat();
        }
        if (m_GuardianStatDict.ContainsKey(id) && m_GuardianStatDict[id].ContainsKey(type))
        {
            return m_GuardianStatDict[id][type];
        }

        return 0f;
    }

    /// <summary>
    /// Writes practice levels straight into the practice query data; characters without a
    /// practice_data master row are ignored. If the character already has levels, only stat keys it
    /// already holds are overwritten, and unknown keys are logged. Otherwise, keys the master row
    /// does not define are dropped and the rest become the character's levels.
    /// </summary>
    public void SetFakePracticeData(string charId, Dictionary<string, int> _statTypeLvDic)
    {
        Dictionary<string, MasterClass.Practice_Data> practiceMasterData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Practice_Data>>(ENUM.MasterData.practice_data);

        if (!practiceMasterData.ContainsKey(charId))
        {
            return;
        }

        // Copies the input, so the stored dictionary is separate from the caller's and the key
        // removal below does not alter the caller's.
        Dictionary<string, int> statTypeLvDic = new Dictionary<string, int>();

        foreach(string key in _statTypeLvDic.Keys)
        {
            statTypeLvDic.Add(key, _statTypeLvDic[key]);
        }

        if(GameAPI.Instance.GetPlayer_Practice_Query().practice_data.ContainsKey(charId))
        {
            foreach (string key in statTypeLvDic.Keys)
            {
                if (GameAPI.Instance.GetPlayer_Practice_Query().practice_data[charId].ContainsKey(key))
                {
                    GameAPI.Instance.GetPlayer_Practice_Query().practice_data[charId][key] = statTypeLvDic[key];
                }
                else
                {
                    Debug.LogError("角色(" + charId + ")沒有該屬性:" + ((ENUM.StatType)Utility.LoadInt(key)).ToString());
                }
            }
        }
        else
        {
            List<string> removeKeyList = new List<string>();
            foreach (string key in statTypeLvDic.Keys)
            {
                if (!practiceMasterData[charId].value_type.ContainsKey(key))
                {
                    removeKeyList.Add(key);
                }
            }

            foreach (string rmKey in removeKeyList)
            {
                statTypeLvDic.Remove(rmKey);
            }

            GameAPI.Instance.GetPlayer_Practice_Query().practice_data.Add(charId, statTypeLvDic);
        }
    }

    /// <summary>
    /// Sums one stat over every unlocked beast. A beast's first addition_ability entry for the stat
    /// contributes GameManager.GetAttributeValue at the beast's lv and quality_lv. Each of its
    /// fates whose first value is the stat adds the second value when the beast named by the fate
    /// key is owned and unlocked.
    /// </summary>
    public float GetAllMythMonsterStat(ENUM.StatType type)
    {
        APIClass.Player_Beast_List.Beast_Data bData;
        MasterClass.M_Creature_Data mData;
        int statType;
        float stat = 0;

        foreach (string id in GameAPI.Instance.GetPlayer_Beast_List().beast_data.Keys)
        {
            bData = GameAPI.Instance.GetPlayer_Beast_List().beast_data[id];
            if (bData.is_unlock)
            {
                mData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.M_Creature_Data>>(ENUM.MasterData.m_creature_data)[id];

                for (int i = 0; i < mData.addition_ability.Length; i++)
                {
                    statType = Utility.LoadInt(mData.addition_ability[i][0]);
                    if (statType != (int)type)
                    {
                        continue;
                    }

                    stat += GameManager.Instance.GetAttributeValue(mData.addition_ability[i][1], bData.lv, bData.quality_lv);
                    // Only the first addition_ability entry for the stat counts.
                    break;
                }

                foreach (string fateId in mData.fate.Keys)
                {
                    statType = (int)mData.fate[fateId].fate_addition_ability[0];
                    if (statType == (int)type && GameAPI.Instance.GetPlayer_Beast_List().beast_data.ContainsKey(fateId) && GameAPI.Instance.GetPlayer_Beast_List().beast_data[fateId].is_unlock)
                    {
                        stat += mData.fate[fateId].fate_addition_ability[1];
                    }
                }
            }
        }

        return stat;
    }

    /// <summary>
    /// The practice bonus is the per-level value times the practiced level, so 0.5 per level at
    /// level 8 gives 4. A missing master row, stat, character record or level gives 0.
    /// </summary>
    public float GetPracticeStat(string chadId, ENUM.StatType statType)
    {
        Dictionary<string, MasterClass.Practice_Data> practiceMasterData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Practice_Data>>(ENUM.MasterData.practice_data);
        string statTypeStr = ((int)statType).ToString();

        if (!practiceMasterData.ContainsKey(chadId))
        {
            return 0f;
        }

        if (!practiceMasterData[chadId].value_type.ContainsKey(statTypeStr))
        {
            return 0f;
        }

        if (!GameAPI.Instance.GetPlayer_Practice_Query().practice_data.ContainsKey(chadId))
        {
            return 0f;
        }

        if (!GameAPI.Instance.GetPlayer_Practice_Query().practice_data[chadId].ContainsKey(statTypeStr))
        {
            return 0f;
        }

        float tmpStat;
        float onceLvStat = practiceMasterData[chadId].value_type[statTypeStr].lv_value_addition;
        int lv = GameAPI.Instance.GetPlayer_Practice_Query().practice_data[chadId][statTypeStr];

        tmpStat = onceLvStat * lv;

        return tmpStat;
    }

    /// <summary>
    /// Checks the next guardian level against guardian_level_max, then gold against cost_gold, then
    /// items glv_improver_1 to glv_improver_3 against material_1 to material_3 of that level's row.
    /// The first shortfall returns false.
    /// </summary>
    public bool GuardianCanLevel(string id)
    {
        MasterClass.Game_Settings_Table_Data gameSettingsTableData = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data);
        APIClass.Player_Guardian guardianData = GameAPI.Instance.GetPlayer_Guardian();
        // The guardian id must exist in player guardian data.
        int nextLvIndex = guardianData.guardian_data[id].guardian_lv + 1;

        if (nextLvIndex > gameSettingsTableData.guardian_level_max)
        {
            return false;
        }

        for (int j = 0; j < 4; j++)
        {
            if (j == 0)
            {
                // Goal is grade coin
                if (GameAPI.Instance.GetPlayer_Me().user_data.gold < GetGuardian_Lv_Data(nextLvIndex).cost_gold)
                {
                    return false;
                }
            }
            else
            {
                // Goal is the material such as glv_improver_1
                string key = "glv_improver_" + j;
                // The needed amount is read from the field named material_ plus j, so j 2 compares
                // material_2 with the held glv_improver_2.
                int needCount = Utility.GetValue<int>(GetGuardian_Lv_Data(nextLvIndex), "material_" + j);
                int count = GetPlayerItem(key);

                if (count < needCount)
                {
                    return false;

                }
            }
        }

        return true;
    }

    public int GetItemTalent(string id)
    {
        // plus_img is parsed to an int and used as the item's talent value, for example by
        // SortSoulByType type 3.
        return Utility.LoadInt(MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data)[id].plus_img);
    }

    public ENUM.GACHA_STATE GetGahaState(int value)
    {
        // Enum.Parse on the decimal string returns the enum for that number, whether or not it is
        // defined.
        return (ENUM.GACHA_STATE)Enum.Parse(typeof(ENUM.GACHA_STATE), Utility.LoadString(value));
    }

    public ENUM.GACHA_REWARD_TYPE GetRewardType(int value)
    {
        return (ENUM.GACHA_REWARD_TYPE)Enum.Parse(typeof(ENUM.GACHA_REWARD_TYPE), Utility.LoadString(value));
    }

    /// <summary>
    /// Shows the travel shop toast only when both flags are set, and consumes showTravelShopHint
    /// either way.
    /// </summary>
    public void CheckShowTravelShopHint()
    {
        if (showTravelShopHint)
        {
            if (shouldGetTravelShopDataInGameLobby)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("001000059"), 1f);    
            }
            showTravelShopHint = false;
        }
    }

    /// <summary>
    /// Returns the first guardian whose guardian_using is 1, or an empty string when there is none
    /// or the response is null.
    /// </summary>
    public string GetUsingGuardian()
    {
        APIClass.Player_Guardian playerGuardian = GameAPI.Instance.GetPlayer_Guardian();
        if(playerGuardian != null)
        {
            foreach (string key in playerGuardian.guardian_data.Keys)
            {
                if (playerGuardian.guardian_data[key].guardian_using == 1)
                {
                    return key;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Sets the guardian level and derives unlock from it: a level above 0 unlocks, and 0 or less
    /// locks. m_GuardianStatDict is not refreshed until SetGuardianStat runs.
    /// </summary>
    public void SetFakeGuardianLevel(string guardian_id, int guardian_lv)
    {
        GameAPI.Instance.GetPlayer_Guardian().guardian_data[guardian_id].guardian_lv = guardian_lv;
        GameAPI.Instance.GetPlayer_Guardian().guardian_data[guardian_id].guardian_unlock = guardian_lv > 0 ? 1 : 0;
    }

    /// <summary>
    /// Clears guardian_using on every guardian before marking the given one, so at most one stays
    /// in use.
    /// </summary>
    public void SetFakeGuardianUsing(string guardian_id)
    {
        foreach (string key in GameAPI.Instance.GetPlayer_Guardian().guardian_data.Keys)
        {
            GameAPI.Instance.GetPlayer_Guardian().guardian_data[key].guardian_using = 0;
        }
        GameAPI.Instance.GetPlayer_Guardian().guardian_data[guardian_id].guardian_using = 1;
    }

    /// <summary>
    /// Gets the unit Fate value list.
    /// </summary>
    /// <returns>The unit fate value.</returns>
    /// <param name="unit_id">Unit identifier.</param>
    public Dictionary<int, MasterClass.Soul_Data> GetUnitFateValue(string unit_id)
    {
        Dictionary<int, MasterClass.Soul_Data> unitValueArray = new Dictionary<int, MasterClass.Soul_Data>();

        Dictionary<string, MasterClass.Char_Fate_Data> char_fate_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Fate_Data>>(ENUM.MasterData.char_fate_data);

        Dictionary<string, MasterClass.Fate_Data> fate_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Fate_Data>>(ENUM.MasterData.fate_data);
        foreach (string fateid in char_fate_data[unit_id].fates)
        {
            if (fate_data[fateid].type == 1 || fate_data[fateid].type == 3)
            {
                if(CheckFateOpen(unit_id, fateid))
                {
                    MasterClass.Soul_Data soul_Data = new MasterClass.Soul_Data();
                    soul_Data.value_type = fate_data[fateid].property;
                    soul_Data.value_addition = fate_data[fateid].prop_value;

                    unitValueArray.Add(soul_Data.value_type, soul_Data);
                }
            }
        }
        return unitValueArray;
    }

    /// <summary>
    /// Returns one stat from the open fate bonuses, or 0.
    /// </summary>
    public float GetFateStatValue(string unitID, ENUM.StatType type)
    {
        Dictionary<int, MasterClass.Soul_Data> unitValueArray = GetUnitFateValue(unitID);
        if (unitValueArray.ContainsKey((int)type))
        {
            return unitValueArray[(int)type].value_addition;
        }
        return 0;
    }

    /// <summary>
    /// Decides whether a fate is active. Type 1 needs every non-0 character id in para_list to be
    /// owned; type 2 needs a weapon star level above 0; type 3 needs a star level above 0 in the
    /// equip slot named by para_list[0]. Any other type is closed.
    /// </summary>
    public bool CheckFateOpen(string unit_id, string fateId)
    {
        Dictionary<string, MasterClass.Fate_Data> fate_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Fate_Data>>(ENUM.MasterData.fate_data);
        bool isOpen = false;
        if (fate_data[fateId].type == 1)
        {
            int all = 0;
            int check = 0;
            // For type 1, owned unit ids are counted against para_list entries and unit_id plays
            // no part. With para_list {1001,1002,0}, 2 matches are needed, so owning both opens
            // the fate.
            foreach (string unitId in GameAPI.Instance.GetPlayer_Unit().unit_data.Keys)
            {
                for (int i = 0; i < fate_data[fateId].para_list.Length; i++)
                {
                    if (unitId == fate_data[fateId].para_list[i])
                    {
                        check++;
                    }
                }
            }
            foreach (string parm in fate_data[fateId].para_list)
            {
                // 0 entries in para_list are padding and are not required.
                if (parm != "0")
                {
                    all++;
                }
            }

            if (check == all)
            {
                isOpen = true;
            }
            else
            {
                isOpen = false;
            }
        }
        else if (fate_data[fateId].type == 2)
        {
            if(GetEquipStarLevel(unit_id, ENUM.EquipType.Weapon) > 0)
            {
                isOpen = true;
            }
            else
            {
                isOpen = false;
            }
        }
        else if (fate_data[fateId].type == 3)
        {
            // para_list[0] holds the EquipType number of the slot to check.
            if(GetEquipStarLevel(unit_id, (ENUM.EquipType)Utility.LoadInt(fate_data[fateId].para_list[0])) > 0)
            {
                isOpen = true;
            }
            else
            {
                isOpen = false;
            }
        }

        return isOpen;
    }

    /// <summary>
    /// Maps unit id to one flag per fate, aligned by position with that unit's char_fate_data fates
    /// list.
    /// </summary>
    Dictionary<string, bool[]> FateFakeOpenDic = new Dictionary<string, bool[]>();
    /// <summary>
    /// Stores the caller's array by reference, replacing any earlier flags for the unit.
    /// </summary>
    public void SetFakeFate(string unit_id, bool[] isOpenArray)
    {
        if (FateFakeOpenDic.ContainsKey(unit_id))
        {
            FateFakeOpenDic[unit_id] = isOpenArray;
        }
        else
        {
            FateFakeOpenDic.Add(unit_id, isOpenArray);
        }
    }

    /// <summary>
    /// Gets the unit Fate value list.
    /// </summary>
    /// <returns>The unit fate value.</returns>
    /// <param name="unit_id">Unit identifier.</param>
    public Dictionary<int, MasterClass.Soul_Data> GetFakeUnitFateValue(string unit_id)
    {
        Dictionary<int, MasterClass.Soul_Data> unitValueArray = new Dictionary<int, MasterClass.Soul_Data>();

        Dictionary<string, MasterClass.Char_Fate_Data> char_fate_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Fate_Data>>(ENUM.MasterData.char_fate_data);
        Dictionary<string, MasterClass.Fate_Data> fate_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Fate_Data>>(ENUM.MasterData.fate_data);
        int j = 0;
        foreach (string fateid in char_fate_data[unit_id].fates)
        {
            // The flag is read only for type 1 or 3 fates, and j still advances for every fate so
            // positions stay aligned. A unit without stored flags, or with fewer flags than fates,
            // throws here.
            if ((fate_data[fateid].type == 1 || fate_data[fateid].type == 3) && FateFakeOpenDic[unit_id][j])
            {
                MasterClass.Soul_Data soul_Data = new MasterClass.Soul_Data();
                soul_Data.value_type = fate_data[fateid].property;
                soul_Data.value_addition = fate_data[fateid].prop_value;

                unitValueArray.Add(soul_Data.value_type, soul_Data);
            }
            j++;
        }
        return unitValueArray;
    }



    public float GetFakeFateStatValue(string unitID, ENUM.StatType type)
    {
        // Returns one stat from the flag-driven fate bonuses, or 0.
        Dictionary<int, MasterClass.Soul_Data> unitValueArray = GetFakeUnitFateValue(unitID);
        foreach (int key in unitValueArray.Keys)
        {
            if ((int)type == key)
            {
                return unitValueArray[key].value_addition;
            }
        }
        return 0;
    }

    public APIClass.Dungeon_List.DungeonList_Data GetDungeonData(string key)
    {
        return GameAPI.Instance.GetDungeon_List().stage_list[key];
    }
    public bool CheckHaveUnit(string id)
    {
        // Performs the same check as HasCharacter.
        return GameAPI.Instance.GetPlayer_Unit().unit_data.ContainsKey(id);
    }

    /// <summary>
    /// Computes the relationship bonus for one stat from intimacy level. A favorite_lv of -99 reads
    /// the unit's current level, 0 returns 0, and any other value previews that level. At grade 1
    /// the bonus is level times the grade 1 value. At higher grades, each finished grade pays its
    /// value times the levels it spans, and the current grade pays only for levels reached in it.
    /// With grade ends 10, 20 and 30 and value 2 in every grade, level 25 gives 2*10 + 2*10 + 2*5 =
    /// 50.
    /// </summary>
    public float GetCharRelationshipStat(string unit_id, ENUM.StatType type, int favorite_lv = -99)
    {
        if(favorite_lv == 0)
        {
            return 0f;
        }

        MasterClass.Role_Ambiguous_Value_Data role_Ambiguous_Value_Data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Role_Ambiguous_Value_Data>>(ENUM.MasterData.role_ambiguous_value_data)[unit_id];

        if (favorite_lv == -99)
        {
            favorite_lv = GetUnitData(unit_id).favorite_lv;
        }
        
        // intimacy_lv_data is keyed by level string, so a preview level outside the table throws.
        MasterClass.Intimacy_Lv_Data intimacy_Lv_Data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Intimacy_Lv_Data>>(ENUM.MasterData.intimacy_lv_data)[favorite_lv.ToString()];

        // Fills the grade end levels on first use.
        if (RelationshipGradeOfMaxLevel_Dic.Count <= 0)
        {
            CalculateRelationGradeOfMaxLevel();
        }

        // grade : stat
        Dictionary<int, Dictionary<ENUM.StatType, float>> role_statTypeValue_dic = new Dictionary<int, Dictionary<ENUM.StatType, float>>();

        // Collects the stat values of grades 1 up to the current grade from the unit's degree
        // table, where each row is a stat type and a per-level value.
        for (int i = 1; i <= intimacy_Lv_Data.grade; i++)
        {
            Dictionary<ENUM.StatType, float> statValue_dic = new Dictionary<ENUM.StatType, float>();

            for (int j = 0; j < role_Ambiguous_Value_Data.degree[i.ToString()].Length; j++)
            {
                // A degree row that repeats a stat within one grade would make Add throw.
                statValue_dic.Add((ENUM.StatType)(int)role_Ambiguous_Value_Data.degree[i.ToString()][j][0], role_Ambiguous_Value_Data.degree[i.ToString()][j][1]);
            }

            role_statTypeValue_dic.Add(i, statValue_dic);
        }

        bool isExistStatType = false;
        foreach (int typeKey in role_statTypeValue_dic.Keys)
        {
            foreach (ENUM.StatType statTypeKey in role_statTypeValue_dic[typeKey].Keys)
            {
                if (statTypeKey == type)
                {
                    isExistStatType = true;
                    break;
                }
            }
        }

        // A stat missing from every reached grade gives 0 without running the sum.
        if (!isExistStatType)
        {
            return 0f;
        }

        float tmpStatValue = 0;
        if (intimacy_Lv_Data.grade == 1)
        {
            tmpStatValue = favorite_lv * role_statTypeValue_dic[1][type];
        }
        else
        {
            for (int i = 1; i <= intimacy_Lv_Data.grade; i++)
            {
                if (!role_statTypeValue_dic[i].ContainsKey(type))
                {
                    tmpStatValue = tmpStatValue;
                }
                else if (i < intimacy_Lv_Data.grade && role_statTypeValue_dic[i].ContainsKey(type))
                {
                    if (i == 1)
                    {
                        // Grade 1 spans levels 1 to its end level.
                        tmpStatValue += role_statTypeValue_dic[i][type] * RelationshipGradeOfMaxLevel_Dic[i];
                    }
                    else
                    {
                        // A middle grade spans the levels between the previous grade's end and its
                        // own end.
                        tmpStatValue += role_statTypeValue_dic[i][type] * (RelationshipGradeOfMaxLevel_Dic[i] - RelationshipGradeOfMaxLevel_Dic[i - 1]);
                    }

                }
                else
                {
                    // The current grade pays only for the levels reached past the previous grade's
                    // end.
                    tmpStatValue += ((favorite_lv - RelationshipGradeOfMaxLevel_Dic[i - 1]) * role_statTypeValue_dic[i][type]);
                }
            }
        }
        return tmpStatValue;
    }

    /// <summary>
    /// Walks intimacy levels 1 to the table size and records each grade's end level wherever the
    /// next level has a different grade, plus the last level. Grades 1,1,1,2,2,2 for levels 1 to 6
    /// give {1:3, 2:6}. Levels must be keyed 1 to Count with no gaps, and calling again while the
    /// dictionary is filled makes Add throw, so callers here call it only when it is empty.
    /// </summary>
    public void CalculateRelationGradeOfMaxLevel()
    {
        Dictionary<string, MasterClass.Intimacy_Lv_Data> intimacy_Lv_Data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Intimacy_Lv_Data>>(ENUM.MasterData.intimacy_lv_data);
        for (int i = 1; i <= intimacy_Lv_Data.Count; i++)
        {
            if (i + 1 <= intimacy_Lv_Data.Count)
            {
                if (intimacy_Lv_Data[i.ToString()].grade != intimacy_Lv_Data[(i + 1).ToString()].grade)
                {
                    RelationshipGradeOfMaxLevel_Dic.Add(intimacy_Lv_Data[i.ToString()].grade, i);
                }
            }
            else //最後一個
            {
                RelationshipGradeOfMaxLevel_Dic.Add(intimacy_Lv_Data[i.ToString()].grade, i);
            }
        }
    }

    /// <summary>
    /// Returns the exp needed for the next intimacy level, scaled by talent: 11 gives x1, 12 x2, 13
    /// x3 and 14 x4, and other talents throw. At the top level the current level's exp is used, and
    /// the product is rounded up, so exp 150 at talent 13 gives 450.
    /// </summary>
    public int CharNextFavoriteExp(string unit_Id)
    {
        Dictionary<string, MasterClass.Intimacy_Lv_Data> intimacy_Lv_Data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Intimacy_Lv_Data>>(ENUM.MasterData.intimacy_lv_data);
        Dictionary<int, float> characterCardRate = new Dictionary<int, float>()
        {
            {11, 1 },
            {12, 2 },
            {13, 3 },
            {14, 4 }
        };

        if (RelationshipGradeOfMaxLevel_Dic.Count <= 0)
        {
            CalculateRelationGradeOfMaxLevel();
        }

        int myCharFavoriteLv = GetUnitData(unit_Id).favorite_lv;
        // The highest grade is taken to be numbered like the dictionary size, so its end level is
        // the overall cap.
        int maxLv = RelationshipGradeOfMaxLevel_Dic[RelationshipGradeOfMaxLevel_Dic.Count];
        int nextLv = (myCharFavoriteLv + 1) > maxLv ? myCharFavoriteLv : myCharFavoriteLv + 1;
        float nextExp = intimacy_Lv_Data[nextLv.ToString()].exp * characterCardRate[GetCharacterData(unit_Id).talent];

        return Utility.LoadInt(Mathf.Ceil(nextExp));
    }

    /// <summary>
    /// Sums eight bonus sources for one unit over stat types 0 to 35, keyed by the stat enum's
    /// name; an undefined number would be keyed by its digits. Unit id 0 returns an empty
    /// dictionary. Each source rebuilds its data per stat, so one call repeats the soul, fate and
    /// relationship work 36 times.
    /// </summary>
    public Dictionary<string, float> OtherBonus(string id, int favorite_lv = -99)
    {
        Dictionary<string, float> bonus = new Dictionary<string, float>();

        if (id == "0")
        {
            return bonus;
        }

        for (int i = 0; i < 36; i++)
        {
            ENUM.StatType type = (ENUM.StatType)i;

            if (!bonus.ContainsKey(type.ToString()))
            {
                bonus.Add(type.ToString(), 0f);
            }

            bonus[type.ToString()] += GetAllMythMonsterStat(type);
            bonus[type.ToString()] += GetAllGuardianStat(type);
            bonus[type.ToString()] += GetFateStatValue(id, type);
            bonus[type.ToString()] += GetSoulStatValue(id, type);
            bonus[type.ToString()] += GetSoulWeaponStatValue(id, type);
            bonus[type.ToString()] += GetPracticeStat(id, type);
            bonus[type.ToString()] += GetGuildBuildingStat(type);
            // The relationship source indexes unit_data directly, so id must be an owned unit.
            bonus[type.ToString()] += GetRelationshipStateValue(id, type);
        }

        return bonus;
    }

    /// <summary>
    /// Only units flagged is_in_house contribute; each exceed skill's power comes from
    /// CharacterStatManager at its stored level.
    /// </summary>
    public int GetTotalPowerOfExceedSkill(string id)
    {
        int total = 0;
        APIClass.Player_Unit.Unit_Data unitData = GetUnitData(id);

        if (unitData.is_in_house)
        {
            foreach(string exceedSkillKey in unitData.exceed_info.Keys)
            {
                total += CharacterStatManager.Instance.GetUnitExceedSkillPower(exceedSkillKey, unitData.exceed_info[exceedSkillKey]);
            }
        }

        return total;
    }

    /// <summary>
    /// 取得使用中的編隊表的總戰鬥力
    /// </summary>
    /// <returns>總戰鬥力</returns>
    public int GetTotalPowerOfUsingParty()
    {
        // Uses use_party and sums CharacterStatManager.GetPower for each non-empty slot, whereas
        // GetPartyPower reads the stored unit power instead.
        int total = 0;
        int usingPartyIdx = GameAPI.Instance.GetPlayer_Party().use_party;
        foreach (int playerCharUid in GameAPI.Instance.GetPlayer_Party().party_data[usingPartyIdx.ToString()])
        {
            if (playerCharUid != 0)
            {
                total += CharacterStatManager.Instance.GetPower(playerCharUid.ToString());
            }
        }

        return total;
    }

    /// <summary>
    /// 計算傳入partyIndex編隊的戰力
    /// </summary>
    /// <returns>總戰鬥力</returns>
    /// <param name="partyIndex">PartyIndex</param>
    public int GetPartyPower(string partyIndex = null)
    {
        int ret = 0;

        // 沒給partyIndex 就顯示目前 party 戰力
        if(partyIndex == null)
        {
            partyIndex = string.Empty;
        }

        int[] UnitUidArray;
        if(partyIndex == string.Empty && !GameAPI.Instance.GetPlayer_Party().party_data.ContainsKey(partyIndex))
        {
            string key = GameAPI.Instance.GetPlayer_Party().use_party.ToString();
            UnitUidArray = GameAPI.Instance.GetPlayer_Party().party_data[key];
        }
        else
        {
            UnitUidArray = GameAPI.Instance.GetPlayer_Party().party_data[partyIndex];
        }

        for (int i = 0; i < UnitUidArray.Length; i++)
        {
            if(UnitUidArray[i] != 0)
            {
                ret += GameAPI.Instance.GetPlayer_Unit().unit_data[UnitUidArray[i].ToString()].power;
            }
        }

        return ret;

    }

    /// <summary>
    /// 取得該編隊有幾隻角色
    /// </summary>
    /// <returns>Party 角色數量</returns>
    /// <param name="partyIndex">Party index</param>
    public int GetPartyUnitCount(string partyIndex)
    {
        int ret = 0;

        // Counts non-zero slots; the party index must exist.
        for (int i = 0; i < GameAPI.Instance.GetPlayer_Party().party_data[partyIndex].Length; i++)
        {
            if (GameAPI.Instance.GetPlayer_Party().party_data[partyIndex][i] != 0)
            {
                ret++;
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns 0 for unowned units, and otherwise the computed power from CharacterStatManager.
    /// </summary>
    public int GetUnitPower(string id)
    {
        int ret = 0;

        if (CheckHaveUnit(id))
        {
            ret = CharacterStatManager.Instance.GetPower(id);
        }

        return  ret;
    }

    /// <summary>
    /// Returns true when every unit id in the array is owned, including for an empty array, and
    /// stops at the first unowned one.
    /// </summary>
    public bool CheckCollectionComplete(int[] unitarray)
    {
        bool isCompleted = true;
        foreach (int i in unitarray)
        {
            if (!(CheckHaveUnit(i.ToString())))
            {
                return false;
            }
        }
        return isCompleted;
    }

    /// <summary>
    /// Returns true when a gacha item reward of item type 3, with frag_ removed from its id, names
    /// a character the player already owns and whose frag_replace equals the reward quantity.
    /// </summary>
    public bool CheckRePlaceFrag(APIClass.Gacha_Draw.Draw_List reward)
    {
        string key = reward.reward_id;
        if (GetRewardType(reward.reward_type) == ENUM.GACHA_REWARD_TYPE.Item && GetItemData(key).type == 3)
        {
            string charID = key.Replace("frag_", string.Empty);
            if (CheckHaveUnit(charID) && reward.reward_qty == GetCharacterData(charID).frag_replace)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Computes a guild building's bonus without storing it: building_state_value times level
    /// cubed, divided by 1000, rounded to value_round decimals with halves away from zero. Value 2
    /// at level 5 gives 0.25, which rounds to 0.3 at one decimal.
    /// </summary>
    public float SetGuildBuildingStat(string _building_name)
    {
        CLASS.GuildBuildingInfo gbInfo = new CLASS.GuildBuildingInfo(_building_name);
        float temp_stat = gbInfo.building_state_value * Mathf.Pow(GameAPI.Instance.GetSystem_Corps_Building_List().corps_building_list[_building_name].level, 3) / 1000f;
        temp_stat = (float)System.Math.Round(temp_stat, gbInfo.value_round, MidpointRounding.AwayFromZero);

        return temp_stat;
    }

    public float GetGuildBuildingStat(ENUM.StatType type)
    {
        float returnValue = 0f;

        // A player with an empty guild_name gets no building bonus.
        if (GameAPI.Instance.GetPlayer_Me().user_data.guild_name == string.Empty)
        {
            return 0;
        }

        foreach (string key in GameAPI.Instance.GetSystem_Corps_Building_List().corps_building_list.Keys)
        {
            CLASS.GuildBuildingInfo gbInfo = new CLASS.GuildBuildingInfo(key);
            // Only buildings whose state type matches the stat are summed.
            if (gbInfo.building_state_type == (int)type)
            {
                returnValue += SetGuildBuildingStat(key);
            }
        }

        return returnValue;
    }

    /// <summary>
    /// When the recheck flag is set, asks CharacterStatManager to recheck every owned unit, then
    /// clears the flag so the pass runs once per request.
    /// </summary>
    public void CheckSetRecheckCharacterPower()
    {
        if(this.ShouldRecheckCharacterPower)
        {
            foreach(string playerDataMaintainKey in GameAPI.Instance.GetPlayer_Unit().unit_data.Keys)
            {
                CharacterStatManager.Instance.ShouldCheckPower(playerDataMaintainKey);
            }

            this.ShouldRecheckCharacterPower = false;
        }
    }

    /// <summary>
    /// Rebuilds state_dic for the unit, then returns the value for the stat, or 0 when that stat
    /// has no relationship bonus.
    /// </summary>
    public float GetRelationshipStateValue(string _unit_id, ENUM.StatType type)
    {
        float returnValue = 0;

        SetRelationshipStateValue(_unit_id);
        int _type;

        foreach(float state_key in state_dic.Keys)
        {
            // state_dic keys are floats from the degree table; they are cast to int for the
            // comparison, and the int converts back to the same float key for the lookup.
            _type = (int)state_key;
            if(_type == (int)type)
            {
                returnValue = state_dic[_type];
                break;
            }
        }

        return returnValue;
    }
    /// <summary>
    /// Builds state_dic for one unit from its intimacy level. For each grade up to the current one,
    /// the first grade-number rows of that grade's degree entry contribute. A finished grade pays
    /// each row's value times all levels in the grade, and the current grade pays for the levels
    /// reached so far; grade 2 spanning levels 11 to 20 pays 5 levels at level 15.
    /// </summary>
    public void SetRelationshipStateValue(string unit_id)
    {
        APIClass.Player_Unit.Unit_Data data = GameAPI.Instance.GetPlayer_Unit().unit_data[unit_id];
        Dictionary<string, MasterClass.Intimacy_Lv_Data> intimacy_Data =
            MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Intimacy_Lv_Data>>(ENUM.MasterData.intimacy_lv_data);
        Dictionary<string, MasterClass.Role_Ambiguous_Value_Data> guild_char_available_data = 
            MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Role_Ambiguous_Value_Data>>(ENUM.MasterData.role_ambiguous_value_data);
        int nowGrade = intimacy_Data[data.favorite_lv.ToString()].grade;

        // Grade bounds are recomputed on every call, before state_dic is rebuilt.
        CountRelationshipGradeMinAndMaxLevel();

        state_dic.Clear();

        for (int grade = 1; grade <= nowGrade; grade++)
        {
            // Grade g reads exactly g rows, so degree[g] must have at least g rows.
            for (int j = 0; j < grade; j++)
            {
                float num;
                if (data.favorite_lv > grade_max_level_dic[grade])
                {
                    num = guild_char_available_data[unit_id].degree[grade.ToString()][j][1] * (grade_max_level_dic[grade] - (grade_min_level_dic[grade] - 1));
                }
                else
                {
                    num = guild_char_available_data[unit_id].degree[grade.ToString()][j][1] * (data.favorite_lv - (grade_min_level_dic[grade] - 1));
                }

                if (!state_dic.ContainsKey(guild_char_available_data[unit_id].degree[grade.ToString()][j][0]))
                {
                    state_dic.Add(guild_char_available_data[unit_id].degree[grade.ToString()][j][0], num);
                }
                else
                {
                    state_dic[guild_char_available_data[unit_id].degree[grade.ToString()][j][0]] += num;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds each grade's first and last intimacy level, walking from level 1 up to
    /// role_level_max. A grade change at level i closes the previous grade at the last level walked
    /// and opens the new grade at i. Once the walk reaches the grade of role_level_max, that grade
    /// ends at role_level_max and the loop stops. Grade 1 for levels 1 to 10 and grade 2 for 11 to
    /// 20, with cap 20, give min {1:1, 2:11} and max {1:10, 2:20}.
    /// </summary>
    public void CountRelationshipGradeMinAndMaxLevel()
    {
        Dictionary<string, MasterClass.Intimacy_Lv_Data> intimacy_Data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Intimacy_Lv_Data>>(ENUM.MasterData.intimacy_lv_data);
        MasterClass.Game_Settings_Table_Data gameSettingsTableData = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data);

        grade_min_level_dic.Clear();
        grade_max_level_dic.Clear();

        int compareKey = 1;
        grade_min_level_dic.Add(intimacy_Data[compareKey.ToString()].grade, compareKey);

        for (int i = 1; i <= gameSettingsTableData.role_level_max; i++)
        {
            if (intimacy_Data[i.ToString()].grade != intimacy_Data[compareKey.ToString()].grade)
            {
                grade_max_level_dic.Add(intimacy_Data[compareKey.ToString()].grade, compareKey);
                grade_min_level_dic.Add(intimacy_Data[i.ToString()].grade, i);
            }
            compareKey = i;
            if (intimacy_Data[compareKey.ToString()].grade == intimacy_Data[gameSettingsTableData.role_level_max.ToString()].grade)
            {
                grade_max_level_dic.Add(intimacy_Data[gameSettingsTableData.role_level_max.ToString()].grade, gameSettingsTableData.role_level_max);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the item amount for the next exceed level. lv is exceed_lv plus 1, but stays at
    /// exceed_lv once exceed_lv plus 1 would reach 10. The amount is itemCount times lv squared,
    /// integer-divided by needCount. exceed_lv 2 gives lv 3, so index 0 yields 90 / 2 = 45 and
    /// index 1 yields 54 / 3 = 18; only indexes 0 to 2 exist.
    /// </summary>
    public int GetItemAmount(string id, int index)
    {
        int[] itemCount = new int[] { 10, 6, 10 };
        int[] needCount = new int[] { 2, 3, 2 };
        int lv = GetUnitData(id).exceed_lv + 1 >= 10 ? GetUnitData(id).exceed_lv : GetUnitData(id).exceed_lv + 1;
        int val = (int)(itemCount[index] * Math.Pow(lv, 2)) / needCount[index];

        return val;
    }

    public void SetEventBossDifficulty(int difficulty)
    {
        m_EventBossDifficulty = difficulty;
    }

    /// <summary>
    /// Orders ints ascending; the result is the same as x.CompareTo(y).
    /// </summary>
    public class Unit_DataComp : IComparer<int>
    {
        public int Compare(int x, int y)
        {
            if (x.CompareTo(y) != 0)
            {
                return x.CompareTo(y);
            }
            return 0;
        }
    }
}
