/*
 * Lists every exceed skill of a unit with its localized name, description and "points/limit".
 * SetInfo receives the unit id, a dictionary whose keys are the skill ids, and the total shown in
 * count_text. In despawns old rows and spawns one pooled row per skill id, and OnOut despawns them
 * again. The close button closes the popup.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 界限突破技能一覽 (Popup_Relationship): 角色每個界限突破技能的名稱, 說明與已投入點數
/// </summary>
public class Popup_ExceedSkill_List : GamePanel
{
    public GameObject skill_obj;
    public GameObject close_btn;
    public Text title_text;
    public Text count_text;

    string unit_id;
    /// <summary>
    /// Only the keys are read; the string[] values are not used here.
    /// </summary>
    Dictionary<string, string[]> skill_groupList;
    int total_count;

    List<GameObject> m_Skill_Obj_List = new List<GameObject>();
    readonly string SKILL_OBJ = "ExceedSkillList_Obj";

    private void Awake()
    {
        EventListener.Get(close_btn).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
        unit_id = Utility.LoadString(_data[0]);
        skill_groupList = (Dictionary<string, string[]>)_data[1];
        total_count = Utility.LoadInt(_data[2]);
    }

    public override void In()
    {
        Dictionary<string, MasterClass.Exceed_Skill_Data> exceed_skill_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Exceed_Skill_Data>>(ENUM.MasterData.exceed_skill_data);
        Dictionary<string, int> exceed_info = DataManager.Instance.GetUnitData(unit_id).exceed_info;
        title_text.text = Localization.GetString("805020226");
        count_text.text = total_count.ToString();
        // Clearing first avoids duplicate rows if In runs again before OnOut.
        PoolManager.Instance.DespawnList(SKILL_OBJ, m_Skill_Obj_List);
        foreach (string skill in skill_groupList.Keys)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(SKILL_OBJ, skill_obj, m_Skill_Obj_List);
            obj.name = skill;
            // A skill id missing from exceed_skill_data throws here.
            Utility.GetComponent<Text>(obj, "Name_Text").text = Localization.GetString(exceed_skill_data[skill].name);
            Utility.GetComponent<Text>(obj, "Description_Text").text = Localization.GetString(exceed_skill_data[skill].description_1);
            // Skills never invested in show 0, e.g. "0/5".
            Utility.GetComponent<Text>(obj, "Point_Text").text = (exceed_info.ContainsKey(skill) ? exceed_info[skill] : 0) + "/" + exceed_skill_data[skill].level_limit;
            obj.SetActive(true);
        }
        base.In();
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(SKILL_OBJ, m_Skill_Obj_List);
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Close);
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExceedSkill_List);
    }
}
