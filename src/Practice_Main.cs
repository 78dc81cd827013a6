/*
 * Lists each practice stat of one character with its level, bonus and soul-mine cost, and raises
 * one stat a level at a time through Player_Practice_Lv_Up. In loads the practice and
 * game-settings master data, falls back to the first member of party "1" when no id is set, then
 * refreshes; SetInfo switches the character and redraws only while the panel is shown. Rows are
 * instantiated once per stat type, named after it and reused, so the level-up button finds its
 * type from its parent's name. On success the cached practice data and soul-mine stock are patched
 * locally before redrawing and telling Member_Bot.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 修煉面板 (Member_Bot點擊角色: id): 角色各修煉屬性的等級, 以魂礦升級 (Player_Practice_Lv_Up)
/// </summary>
public class Practice_Main : GamePanel
{
    // 修煉屬性的模板 (依master practice_data的屬性複製, 以屬性type命名)
    public GameObject practice_Obj;

    private string m_ID;
    /// <summary>
    /// Rows are instantiated, not pooled, and kept for the panel's lifetime; rows the current
    /// character lacks are hidden.
    /// </summary>
    private Dictionary<string, GameObject> m_PracticeObjDict = new Dictionary<string, GameObject>();
    /// <summary>
    /// Keyed by character id; each entry's value_type is keyed by stat type string.
    /// </summary>
    private Dictionary<string, MasterClass.Practice_Data> m_PracticeData;
    private MasterClass.Game_Settings_Table_Data m_GameSettingsTableData;
    private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

    public override void SetInfo(params object[] _data)
    {
        m_ID = Utility.LoadString(_data[0]);

        // Before In the master data may not be loaded, so the redraw waits for In.
        if (IsIn)
        {
            RefreshPractice();
        }
    }

    public override void In()
    {
        m_PracticeData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Practice_Data>>(ENUM.MasterData.practice_data, m_ResetList);
        m_GameSettingsTableData = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, m_ResetList);

        //未指定角色時, 顯示隊長
        if (!Utility.StringCheck(m_ID))
        {
            m_ID = GameAPI.Instance.GetPlayer_Party().party_data["1"][0].ToString();
        }

        base.In();
        RefreshPractice();
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        MasterDataManager.Instance.ResetMasterData(m_ResetList);
        base.Out(action);
    }

    private int GetPracticeLv(string id, string type)
    {
        // A missing character or stat counts as level 0.
        Dictionary<string, Dictionary<string, int>> practiceData = GameAPI.Instance.GetPlayer_Practice_Query().practice_data;

        if (!practiceData.ContainsKey(id) || !practiceData[id].ContainsKey(type))
        {
            return 0;
        }

        return practiceData[id][type];
    }

    //下一級所需魂礦
    private int GetCost(string id, string type)
    {
        // Example: at level 2 with lingling_consumption 50, the next level costs (2 + 1) * 50 =
        // 150.
        return (GetPracticeLv(id, type) + 1) * m_PracticeData[id].value_type[type].lingling_consumption;
    }

    private void RefreshPractice()
    {
        // Hiding every row first means a character with fewer stats leaves no stale rows.
        foreach (GameObject obj in m_PracticeObjDict.Values)
        {
            obj.SetActive(false);
        }

        // A character with no practice entry shows no rows at all.
        if (!m_PracticeData.ContainsKey(m_ID))
        {
            return;
        }

        foreach (string type in m_PracticeData[m_ID].value_type.Keys)
        {
            if (!m_PracticeObjDict.ContainsKey(type))
            {
                GameObject go = Instantiate(practice_Obj, practice_Obj.transform.parent);
                go.name = type;
                // The listener is attached once, when the row is created.
                EventListener.Get(go.transform.Find("lvUp_Btn").gameObject).onClick = OnClickLvUp;
                m_PracticeObjDict.Add(type, go);
            }

            SetPractice(type, m_PracticeObjDict[type]);
        }
    }

    private void SetPractice(string type, GameObject target)
    {
        int lv = GetPracticeLv(m_ID, type);
        // The type key is parsed to an int and used as the stat type.
        int statType = Utility.LoadInt(type);

        target.SetActive(true);
        Utility.GetComponent<Text>(target, "Title_Text").text = DM.GetValueTypeString(statType);
        Utility.GetComponent<Text>(target, "Lv_Text").text = "Lv." + lv + " / " + m_GameSettingsTableData.practice_level_max;
        Utility.GetComponent<Text>(target, "Value_Text").text = "+" + DM.GetValueString(statType, DM.GetPracticeStat(m_ID, (ENUM.StatType)statType));
        // At max level the cost text is blank; otherwise it shows held over needed, such as "120 /
        // 150".
        Utility.GetComponent<Text>(target, "Cost_Text").text = lv < m_GameSettingsTableData.practice_level_max ?
            DM.GetPlayerItem(CONST.SOUL_MINE_ITME_KEY) + " / " + GetCost(m_ID, type) : string.Empty;
    }

    private void OnClickLvUp(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);

        // Captured so the callback updates the character that was clicked even if m_ID changes
        // before the reply.
        string id = m_ID;
        // The row is named after its stat type and the button is its direct child.
        string type = btn.transform.parent.name;
        // Computed before the request, so the later deduction matches the pre-upgrade level.
        int cost = GetCost(id, type);

        // The level cap is checked before stock, so a capped stat always shows the max-level
        // message.
        if (GetPracticeLv(id, type) >= m_GameSettingsTableData.practice_level_max)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("038000059"), 1.0f);
            return;
        }

        if (DM.GetPlayerItem(CONST.SOUL_MINE_ITME_KEY) < cost)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000062"), 1.0f);
            return;
        }

        GameAPI.Instance.Player_Practice_Lv_Up(Utility.LoadInt(id), Utility.LoadInt(type), delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                Dictionary<string, Dictionary<string, int>> practiceData = GameAPI.Instance.GetPlayer_Practice_Query().practice_data;

                // The cached query result is patched instead of fetched again; a character's first
                // upgrade creates its entry.
                if (!practiceData.ContainsKey(id))
                {
                    practiceData.Add(id, new Dictionary<string, int>());
                }

                practiceData[id][type] = GetPracticeLv(id, type) + 1;
                DM.DeductPlayerItem(CONST.SOUL_MINE_ITME_KEY, cost);
                DM.ShouldRecheckCharacterPower = true;

                // A destroyed Unity object compares equal to null; the data changes above are
                // kept, and only the UI work is skipped.
                if (this == null)
                {
                    return;
                }

                RefreshPractice();
                // Member_Bot is looked up under the Practice panel type in the bottom layer and
                // told to reset this character's data.
                PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Practice, ENUM.PanelType.Bottom).ResetUnitData(id);
            }
        });
    }
}
