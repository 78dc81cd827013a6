/*
 * Keeps an editable test party for combat-value testing in one shared instance, stored as JSON in
 * PlayerPrefs under "party". Load, or any setter on first use, reads that string or builds a fresh
 * five-slot party. Each setter edits one slot, some push matching fake values into DataManager,
 * and all but SetOther rewrite the whole party through SaveParty. On load, the stored soul
 * weapons, souls, practice levels and fate of each filled slot are replayed into DataManager, so
 * its fake data matches storage. A separate callback chain fetches editor data through GameAPI
 * while buttons are locked, then unlocks them and runs the caller's action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using APIClass;

/// <summary>
/// 戰鬥數值測試用管理器
/// </summary>
public class GameplayTestManager : ElneRo.MonoBehaviourSingleton<GameplayTestManager>
{
    /// <summary>
    /// 隊伍測試資料
    /// </summary>
    private PartyTest m_PartyTest = null;

    #region Property

    /// <summary>隊伍資料</summary>
    public PartyTest Party => m_PartyTest;

    #endregion Property

    #region Public

    /// <summary>
    /// 初始化功能
    /// </summary>
    public void Load()
    {
        //讀取隊伍資訊
        m_PartyTest = LoadPartyData();
    }

    /// <summary>
    /// 設定隊伍內容
    /// </summary>
    /// <param name="index"></param>
    /// <param name="id"></param>
    public void SetParty(string index, string id, int level, int star_lv, int quality_lv)
    {
        //確認資料是否存在
        if (m_PartyTest == null)
            Load();

        //設定資料
        m_PartyTest.character[index].id = id;
        m_PartyTest.character[index].level = level;
        m_PartyTest.character[index].star_lv = star_lv;
        m_PartyTest.character[index].quality_lv = quality_lv;
        // id "0" is the value GetNewCharacter gives an empty slot, so fate is pushed to
        // DataManager only for a real character. The fate array sent is the slot's existing one,
        // which is kept when the character changes.
        if (id != "0")
            DataManager.Instance.SetFakeFate(m_PartyTest.character[index].id, m_PartyTest.character[index].fate);
        // Recomputes the slot's other bonus from the new id and its current favorite_lv. SetOther
        // doesn't save by itself, so SaveParty follows.
        SetOther(index);
        //儲存資料
        SaveParty();
    }

    /// <summary>
    /// 設定隊伍好感度
    /// </summary>
    /// <param name="index"></param>
    /// <param name="favorite_lv"></param>
    public void SetFavoriteLV(string index, int favorite_lv)
    {
        //確認資料是否存在
        if (m_PartyTest == null)
            Load();

        //設定資料
        m_PartyTest.character[index].favorite_lv = favorite_lv;
        // The other bonus depends on favorite_lv, so it is rebuilt after the change. No other
        // DataManager value is touched here.
        SetOther(index);
        //儲存資料
        SaveParty();
    }

    /// <summary>
    /// 設定魂具
    /// </summary>
    /// <param name="index"></param>
    /// <param name="id"></param>
    /// <param name="level"></param>
    public void SetSoulWeapon(string index, string id, int level, int space)
    {
        //確認資料是否存在
        if (m_PartyTest == null)
            Load();
        // When id fails StringCheck, the method returns before any change or save, so the slot
        // keeps its old soul weapon. LoadPartyData also passes stored ids through here, so entries
        // whose id fails the check are skipped during its replay.
        if (!ElneRo.Utility.StringCheck(id))
            return;
        // space is 1-based while the dictionary keys are 0-based strings: space 3 is stored under
        // key "2". The party is built and saved with keys "0" to "5", so only space 1 to 6 finds
        // an entry, and any other value throws KeyNotFoundException.
        int spaceIndex = space - 1;
        //設定資料
        m_PartyTest.character[index].soulWeapon[spaceIndex.ToString()].id = id;
        m_PartyTest.character[index].soulWeapon[spaceIndex.ToString()].lv = level;
        m_PartyTest.character[index].soulWeapon[spaceIndex.ToString()].space = space;
        // DataManager is given the character id held by the slot, not the slot key, so the soul
        // weapon is attached to whichever character currently occupies that slot.
        DataManager.Instance.SetFakeSoulWeapontoUnit(m_PartyTest.character[index].id, id, level, space);
        //儲存資料
        SaveParty();
    }

    /// <summary>
    /// 設定魂石
    /// </summary>
    /// <param name="index"></param>
    /// <param name="id"></param>
    /// <param name="level"></param>
    public void SetSoul(string index, string id, int level, int space)
    {
        //確認資料是否存在
        if (m_PartyTest == null)
            Load();

        // Same early return as SetSoulWeapon: a failing id leaves the slot unchanged and unsaved.
        if (!ElneRo.Utility.StringCheck(id))
            return;
        // Same mapping as for soul weapons: space 1 goes to key "0", and only 1 to 6 match an
        // existing key.
        int spaceIndex = space - 1;
        //設定資料
        m_PartyTest.character[index].soul[spaceIndex.ToString()].id = id;
        m_PartyTest.character[index].soul[spaceIndex.ToString()].lv = level;
        m_PartyTest.character[index].soul[spaceIndex.ToString()].space = space;
        // The soul is attached in DataManager to the slot's current character id, with the 1-based
        // space.
        DataManager.Instance.SetFakeSoultoUnit(m_PartyTest.character[index].id, id, level, space);
        //儲存資料
        SaveParty();
    }

    /// <summary>
    /// 設定其他資訊
    /// </summary>
    public void SetOther(string index)
    {
        //確認資料是否存在
        if (m_PartyTest == null)
            Load();
        // The result replaces other entirely. SaveParty doesn't write other, so it lives only in
        // memory, and LoadPartyData rebuilds it for each filled slot.
        m_PartyTest.character[index].other = DataManager.Instance.OtherBonus(m_PartyTest.character[index].id, m_PartyTest.character[index].favorite_lv);
    }

    /// <summary>
    /// 設定命運
    /// </summary>
    /// <param name="index"></param>
    /// <param name="fateIndex"></param>
    /// <param name="isOn"></param>
    public void SetFate(string index, int fateIndex, bool isOn)
    {
        //確認資料是否存在
        if (m_PartyTest == null)
            Load();
        // A missing or short fate array is replaced by six false flags, which drops any flags a
        // shorter array held. A longer array is kept as is.
        if (m_PartyTest.character[index].fate == null || m_PartyTest.character[index].fate.Length < 6)
            m_PartyTest.character[index].fate = new bool[6];

        // fateIndex must fall within the array, 0 to 5 for a fresh one, or an
        // IndexOutOfRangeException is thrown before anything is saved.
        m_PartyTest.character[index].fate[fateIndex] = isOn;
        // The whole flag array is pushed even when the slot id is "0", unlike in SetParty.
        DataManager.Instance.SetFakeFate( m_PartyTest.character[index].id, m_PartyTest.character[index].fate);
        //儲存資料
        SaveParty();
    }

    /// <summary>
    /// 設定裝備
    /// </summary>
    /// <param name="charIndex"></param>
    /// <param name="index"></param>
    /// <param name="level"></param>
    /// <param name="star_lv"></param>
    /// <param name="quality_lv"></param>
    public void SetEquipment(string charIndex, string index, int level, int star_lv, int quality_lv)
    {
        //確認資料是否存在
        if (m_PartyTest == null)
            Load();
        //設定資料
        m_PartyTest.character[charIndex].equipment[index].level = level;
        // Only stored values change here; nothing goes to DataManager. charIndex picks the slot,
        // and index picks the equipment key "0" to "5".
        m_PartyTest.character[charIndex].equipment[index].star_lv = star_lv;
        m_PartyTest.character[charIndex].equipment[index].quality_lv = quality_lv;
        //儲存資料
        SaveParty();
    }

    /// <summary>
    /// 設定修行等級
    /// </summary>
    /// <param name="index"></param>
    /// <param name="level"></param>
    public void SetPracticeLevel(string index, int practiceIndex, int level, Dictionary<string, int> practiceDict)
    {
        //確認資料是否存在
        if (m_PartyTest == null)
            Load();
        //設定資料
        m_PartyTest.character[index].practice_lvs[practiceIndex] = level;
        // practiceDict is sent to DataManager as given and isn't checked against practice_lvs, so
        // the caller keeps the two consistent. After a reload, LoadPartyData rebuilds the dict
        // from practice_lvs instead.
        DataManager.Instance.SetFakePracticeData(m_PartyTest.character[index].id, practiceDict);
        //儲存資料
        SaveParty();
    }

    /// <summary>
    /// 設定技能等級
    /// </summary>
    /// <param name="index"></param>
    /// <param name="level"></param>
    public void SetSkillLevel(string index, int skillIndex, int level)
    {
        //確認資料是否存在
        if (m_PartyTest == null)
            Load();
        //設定資料
        m_PartyTest.character[index].skill_lvs[skillIndex] = level;
        //儲存資料
        SaveParty();
    }

    /// <summary>
    /// 取得Master_Data
    /// </summary>
    public void GetMasterData(UnityEngine.Events.UnityAction action = null)
    {
        // Buttons stay locked through Convert_Editor_Data, OnConvert, Editor_Data and
        // OnMaster_Data, and are released only in ReplaceMasterData. If a step reports failure,
        // the chain stops and nothing in this class releases the lock.
        GameManager.Instance.SetButtonLock(true);
        //轉換Editor_Data
        GameAPI.Instance.Convert_Editor_Data(OnConvert, true, action);
    }

    /// <summary>
    /// 取得Editor_Data
    /// </summary>
    public void GetEditorData(UnityEngine.Events.UnityAction action = null)
    {
        // Skips the conversion step and enters the chain at Editor_Data. action is carried on to
        // ReplaceMasterData the same way.
        GameManager.Instance.SetButtonLock(true);
        //取得Editor_Data
        GameAPI.Instance.Editor_Data(OnMaster_Data, true, action);
    }

    /// <summary>
    /// 接收Convert_Editor_Data
    /// </summary>
    private void OnConvert(bool isSuccess, int errorCode, object userData)
    {
        //成功
        if (isSuccess)
        {
            // userData is cast back to UnityAction, so it must carry the action given to
            // Convert_Editor_Data or be null. The same action is handed on to Editor_Data.
            UnityEngine.Events.UnityAction action = (UnityEngine.Events.UnityAction)userData;
            //取得Editor_Data
            GameAPI.Instance.Editor_Data(OnMaster_Data, true, action);
        }
    }

    #endregion Public

    #region Private

    /// <summary>
    /// 儲存隊伍資料
    /// </summary>
    public void SaveParty()
    {
        // Rebuilds the whole party as nested Hashtables, keyed like the stored fields, and writes
        // it as one JSON string that replaces the previous save. It reads m_PartyTest directly, so
        // it runs only after the party has been loaded or built.
        Hashtable content = new Hashtable();

        //內容設定
        foreach (var key in m_PartyTest.character.Keys)
        {
            Hashtable equipmentDict = new Hashtable();
            // Exactly keys "0" to "5" are read from each slot's equipment, soulWeapon and soul
            // dictionaries. A missing key throws KeyNotFoundException before anything is written,
            // and any extra key is dropped from the save.
            for (int i = 0; i < 6; i++)
            {
                equipmentDict.Add(i.ToString(),new Hashtable()
                {
                    { "level", m_PartyTest.character[key].equipment[i.ToString()].level },
                    { "star_lv",m_PartyTest.character[key].equipment[i.ToString()].star_lv },
                    { "quality_lv",m_PartyTest.character[key].equipment[i.ToString()].quality_lv }
                });
            }

            // Soul weapons are saved with their stored space, so the replay in LoadPartyData can
            // pass each one back to SetSoulWeapon.
            Hashtable soulWeaponDict = new Hashtable();
            for (int i = 0; i < 6; i++)
            {
                soulWeaponDict.Add(i.ToString(), new Hashtable()
                {
                    { "lv", m_PartyTest.character[key].soulWeapon[i.ToString()].lv},
                    { "id",m_PartyTest.character[key].soulWeapon[i.ToString()].id },
                    { "space",m_PartyTest.character[key].soulWeapon[i.ToString()].space }
                });
            }

            // Souls follow the same layout as soul weapons.
            Hashtable soulDict = new Hashtable();
            for (int i = 0; i < 6; i++)
            {
                soulDict.Add(i.ToString(), new Hashtable()
                {
                    { "lv", m_PartyTest.character[key].soul[i.ToString()].lv},
                    { "id",m_PartyTest.character[key].soul[i.ToString()].id },
                    { "space",m_PartyTest.character[key].soul[i.ToString()].space }
                });
            }

            //角色資訊
            content.Add(key, new Hashtable()
            {
                { "id",m_PartyTest.character[key].id },
                { "level",m_PartyTest.character[key].level },
                { "star_lv", m_PartyTest.character[key].star_lv },
                { "quality_lv",m_PartyTest.character[key].quality_lv },
                { "favorite_lv",m_PartyTest.character[key].favorite_lv },
                { "equipment", equipmentDict },
                { "skill_lvs", ConvertToIntArray(  m_PartyTest.character[key].skill_lvs) },
                { "practice_lvs",ConvertToIntArray(m_PartyTest.character[key].practice_lvs) },
                { "fate",m_PartyTest.character[key].fate },
                { "soulWeapon",soulWeaponDict },
                { "soul",soulDict }
            });
        }

        // Slot keys such as "2" become the keys under "character". The other bonus is left out and
        // must be recomputed after loading.
        Hashtable party = new Hashtable()
        {
            {"character",content }
        };
        // The party is encoded twice, once for the log and once for storage.
        Debug.Log("SaveTable : " + MiniJSON.jsonEncode(party));
        PlayerPrefs.SetString("party", MiniJSON.jsonEncode(party));
    }

    private void Update()
    {
        // F1 is checked on key release each frame. The popup is toggled only when it exists and
        // its object is active, so F1 never opens a popup that isn't already shown.
        if (Input.GetKeyUp(KeyCode.F1))
        {
            Popup_EditorTest popScript = PanelManager.Instance.GetPopPanelScript<Popup_EditorTest>(ENUM.PopPanelType.EditorTest);
            //有效且有正在顯示
            if (popScript != null && popScript.gameObject.activeSelf)
            {
                //隱藏
                if (popScript.IsHide)
                    PanelManager.Instance.GetPopPanelScript<Popup_EditorTest>(ENUM.PopPanelType.EditorTest).Show();
                else
                    PanelManager.Instance.GetPopPanelScript<Popup_EditorTest>(ENUM.PopPanelType.EditorTest).Hide();
            }
        }
    }

    /// <summary>
    /// 取得自定義Master_Data
    /// </summary>
    private void GetCustomMasterData(UnityEngine.Events.UnityAction action = null)
    {
        //替換Master_Data
        ReplaceMasterData(action);
    }

    /// <summary>
    /// 接收Master_Data
    /// </summary>
    private void OnMaster_Data(bool isSuccess, int errorCode, object userData)
    {
        //成功
        if (isSuccess)
        {
            // Same cast as in OnConvert: the action arrives as userData and goes on to the final
            // step.
            UnityEngine.Events.UnityAction action = (UnityEngine.Events.UnityAction)userData;
            //取得自定義Master_Data
            GetCustomMasterData(action);
        }
    }

    /// <summary>
    /// 替換Master_Data
    /// </summary>
    private void ReplaceMasterData(UnityEngine.Events.UnityAction action = null)
    {
        // End of both fetch chains: buttons are unlocked before the caller's action runs, and a
        // null action is skipped.
        GameManager.Instance.SetButtonLock(false);
        action?.Invoke();
    }

    /// <summary>
    /// 轉換int陣列
    /// </summary>
    /// <param name="target"></param>
    private int[] ConvertToIntArray(int[] target)
    {
        // Returns a new array with the same values, so the Hashtable given to MiniJSON holds its
        // own copy. A null target throws.
        int[] result = new int[target.Length];
        for(int i = 0;i < target.Length; i++)
        {
            result[i] = target[i];
        }
        return result;
    }

    /// <summary>
    /// 讀取隊伍資料
    /// </summary>
    private PartyTest LoadPartyData()
    {
        //讀取資料
        string data = PlayerPrefs.GetString("party", string.Empty);

        //有讀到資料
        if (ElneRo.Utility.StringCheck(data))
        {
            // m_PartyTest is assigned here, before the replay below, so the setters called during
            // the replay see a loaded party and don't call Load again.
            m_PartyTest = ElneRo.ApiGenerator.Instance.JSONPopulate<PartyTest>(data, typeof(PartyTest)) as PartyTest;
            foreach (var key in m_PartyTest.character.Keys)
            {
                // Slots with id "0" are empty and send nothing to DataManager.
                if (m_PartyTest.character[key].id != "0")
                {
                    string unit_id = m_PartyTest.character[key].id;
                    // Each stored soul weapon goes back through SetSoulWeapon, which sends it to
                    // DataManager and saves again. Only fields of class values change, so the
                    // enumeration of Keys isn't disturbed.
                    foreach (var spaceKey in m_PartyTest.character[key].soulWeapon.Keys)
                    {
                        SetSoulWeapon(key, m_PartyTest.character[key].soulWeapon[spaceKey].id,
                            m_PartyTest.character[key].soulWeapon[spaceKey].lv, m_PartyTest.character[key].soulWeapon[spaceKey].space);
                    }
                    foreach (var spaceKey in m_PartyTest.character[key].soul.Keys)
                    {
                        SetSoul(key, m_PartyTest.character[key].soul[spaceKey].id,
                            m_PartyTest.character[key].soul[spaceKey].lv, m_PartyTest.character[key].soul[spaceKey].space);
                    }
                    // Practice data is rebuilt only for characters that have an entry in the
                    // master practice data.
                    Dictionary<string, APIClass.Master_Data_Char.Practice_Data> practice_data = GameAPI.Instance.GetMaster_Data_Char().practice_data;
                    if (practice_data.ContainsKey(unit_id))
                    {
                        Dictionary<string, int> practiceDict = new Dictionary<string, int>();
                        int index = 0;
                        // Levels are paired with value_type keys by position. With three keys A, B
                        // and C, the dict becomes A to practice_lvs[0], B to [1] and C to [2].
                        // More keys than practice_lvs entries (four in a fresh slot) throws
                        // IndexOutOfRangeException.
                        foreach (var key2 in practice_data[unit_id].value_type.Keys)
                        {
                            practiceDict.Add(key2, m_PartyTest.character[key].practice_lvs[index]);
                            index++;
                        }
                        DataManager.Instance.SetFakePracticeData(unit_id, practiceDict);
                    }
                    // Fate is pushed as stored. SetOther then rebuilds the unsaved other bonus.
                    DataManager.Instance.SetFakeFate(unit_id, m_PartyTest.character[key].fate);
                    SetOther(key);
                }
            }
        }
        //沒有讀到資料則做初始化
        else
        {
            // With no saved string, five empty slots are built with keys "0" to "4", each holding
            // six equipment, soul weapon and soul entries, which is the shape SaveParty expects.
            m_PartyTest = new PartyTest();
            m_PartyTest.character = new Dictionary<string, PartyTest.Character>();

            m_PartyTest.character = new Dictionary<string, PartyTest.Character>();
            m_PartyTest.character.Add("0", GetNewCharacter());
            m_PartyTest.character.Add("1", GetNewCharacter());
            m_PartyTest.character.Add("2", GetNewCharacter());
            m_PartyTest.character.Add("3", GetNewCharacter());
            m_PartyTest.character.Add("4", GetNewCharacter());
            foreach (var key in m_PartyTest.character.Keys)
            {
                // Post-increment counters give the entry under key "n" space n, so fresh entries
                // hold space 0 to 5.
                int soulWeaponSpace = 0;
                int soulSpace = 0;
                //初始化equipment
                m_PartyTest.character[key].equipment = new Dictionary<string, PartyTest.Equipment>();

                m_PartyTest.character[key].equipment = new Dictionary<string, PartyTest.Equipment>();
                m_PartyTest.character[key].equipment.Add("0", GetNewEquipment());
                m_PartyTest.character[key].equipment.Add("1", GetNewEquipment());
                m_PartyTest.character[key].equipment.Add("2", GetNewEquipment());
                m_PartyTest.character[key].equipment.Add("3", GetNewEquipment());
                m_PartyTest.character[key].equipment.Add("4", GetNewEquipment());
                m_PartyTest.character[key].equipment.Add("5", GetNewEquipment());
                //初始化soulWeapon
                m_PartyTest.character[key].soulWeapon = new Dictionary<string, PartyTest.SoulWeapon>();

                m_PartyTest.character[key].soulWeapon = new Dictionary<string, PartyTest.SoulWeapon>();
                m_PartyTest.character[key].soulWeapon.Add("0", GetNewSoulWeapon(soulWeaponSpace++));
                m_PartyTest.character[key].soulWeapon.Add("1", GetNewSoulWeapon(soulWeaponSpace++));
                m_PartyTest.character[key].soulWeapon.Add("2", GetNewSoulWeapon(soulWeaponSpace++));
                m_PartyTest.character[key].soulWeapon.Add("3", GetNewSoulWeapon(soulWeaponSpace++));
                m_PartyTest.character[key].soulWeapon.Add("4", GetNewSoulWeapon(soulWeaponSpace++));
                m_PartyTest.character[key].soulWeapon.Add("5", GetNewSoulWeapon(soulWeaponSpace++));
                //初始化soul
                m_PartyTest.character[key].soul = new Dictionary<string, PartyTest.Soul>();

                m_PartyTest.character[key].soul = new Dictionary<string, PartyTest.Soul>();
                m_PartyTest.character[key].soul.Add("0", GetNewSoul(soulSpace++));
                m_PartyTest.character[key].soul.Add("1", GetNewSoul(soulSpace++));
                m_PartyTest.character[key].soul.Add("2", GetNewSoul(soulSpace++));
                m_PartyTest.character[key].soul.Add("3", GetNewSoul(soulSpace++));
                m_PartyTest.character[key].soul.Add("4", GetNewSoul(soulSpace++));
                m_PartyTest.character[key].soul.Add("5", GetNewSoul(soulSpace++));
            }
        }
        //儲存初始內容
        SaveParty();
        // The save just before this line runs in both branches, so a freshly built party is
        // written at once.
        return m_PartyTest;
    }

    /// <summary>
    /// 取得空白角色資料
    /// </summary>
    private PartyTest.Character GetNewCharacter()
    {
        // An empty slot has id "0", level values of 1, seven skill levels with the last at 0, four
        // practice levels at 0 and six fate flags off. other stays null until SetOther runs.
        return new PartyTest.Character()
        {
            id = "0",
            level = 1,
            star_lv = 1,
            quality_lv = 1,
            favorite_lv = 1,
            skill_lvs = new int[] { 1,1,1,1,1,1,0 },
            practice_lvs = new int[4],
            fate = new bool[6]
        };
    }

    /// <summary>
    /// 取得空白裝備資料
    /// </summary>
    private PartyTest.Equipment GetNewEquipment()
    {
        // Star level starts at 0, while level and quality start at 1.
        return new PartyTest.Equipment()
        {
            level = 1,
            star_lv = 0,
            quality_lv = 1
        };
    }

    /// <summary>
    /// 取得空白魂具資料
    /// </summary>
    private PartyTest.SoulWeapon GetNewSoulWeapon(int space)
    {
        // An empty id and level 0 mark an unused soul weapon entry.
        return new PartyTest.SoulWeapon()
        {
            id = string.Empty,
            lv = 0,
            space = space,
        };
    }

    /// <summary>
    /// 取得空白魂石資料
    /// </summary>
    private PartyTest.Soul GetNewSoul(int space)
    {
        // A fresh soul starts at level 1, unlike a soul weapon's 0, and has an empty id.
        return new PartyTest.Soul()
        {
            id = string.Empty,
            lv = 1,
            space = space,
        };
    }
    #endregion Private
    #region 生命週期

    /// <summary>
    /// 生成時設定
    /// </summary>
    protected override void OnAwake()
    {
        //設為 DontDestroyOnLoad
        DontDestroyOnLoad(gameObject);
    }

    #endregion 生命週期
    #region PartyTest

    /// <summary>
    /// 隊伍測試用資料
    /// </summary>
    public class PartyTest
    {
        /// <summary>
        /// 每個格子的資料
        /// </summary>
        public Dictionary<string, Character> character;

        /// <summary>
        /// One party slot. SaveParty writes each field under a key spelled like the field, except
        /// other, which exists only in memory.
        /// </summary>
        public class Character
        {
            /// <summary>角色ID</summary>
            public string id;
            /// <summary>等級</summary>
            public int level;
            /// <summary>星數</summary>
            public int star_lv;
            /// <summary>品質</summary>
            public int quality_lv;
            /// <summary>好感度</summary>
            public int favorite_lv;
            /// <summary>裝備</summary>
            public Dictionary<string, Equipment> equipment;
            /// <summary>魂具</summary>
            public Dictionary<string, SoulWeapon> soulWeapon;
            /// <summary>魂石</summary>
            public Dictionary<string, Soul> soul;
            /// <summary>技能等級</summary>
            public int[] skill_lvs;
            /// <summary>修行</summary>
            public int[] practice_lvs;
            /// <summary>命運</summary>
            public bool[] fate;
            /// <summary>其他加成</summary>
            public Dictionary<string, float> other;
        }

        /// <summary>
        /// One equipment entry, stored under keys "0" to "5" of a slot. Only SetEquipment changes
        /// it.
        /// </summary>
        public class Equipment
        {
            /// <summary>等級</summary>
            public int level;
            /// <summary>星數</summary>
            public int star_lv;
            /// <summary>品質</summary>
            public int quality_lv;
        }

        /// <summary>
        /// SetSoulWeapon stores the given 1-based space in the entry keyed by space minus one.
        /// Freshly built entries hold spaces 0 to 5.
        /// </summary>
        public class SoulWeapon
        {
            /// <summary>ID</summary>
            public string id;
            /// <summary>等級</summary>
            public int lv;
            /// <summary>位置</summary>
            public int space;
        }

        /// <summary>
        /// Same shape as SoulWeapon, and handled the same way by SetSoul and SaveParty.
        /// </summary>
        public class Soul
        {
            /// <summary>ID</summary>
            public string id;
            /// <summary>等級</summary>
            public int lv;
            /// <summary>位置</summary>
            public int space;
        }
    }

    #endregion PartyTest
}
