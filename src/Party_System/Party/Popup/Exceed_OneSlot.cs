/*
 * Shows one cell of a unit's exceed skill tree: the skill icon, the points invested, and a lock.
 * SetExceedInfo reads the icon from exceed_skill_data and the points from the unit's exceed_info.
 * It reads the prerequisites from exceed_table_data indexed by unit, group, layer and skill, and
 * locks the cell while any of them falls short. A click on an unlocked cell, when
 * Popup_Relationship reports at least one point, asks the server to raise the skill. It then
 * refetches the unit and has the popup redraw. Reset clears the icon and dot for pool reuse.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 界限突破技能格 (Popup_Relationship): 技能圖示、已投入點數, 前置技能點數未達時上鎖;
/// 不是任何技能前置的格子 (最上層) 顯示端點圖; 點擊未上鎖的技能時投入一點
/// </summary>
public class Exceed_OneSlot : MonoBehaviour, IReset
{
    public Image icon_Image;
    public Text point_Text;
    public GameObject lock_Obj;
    public GameObject dot_Obj;

    private string m_UnitID;
    private string m_SkillID;
    /// <summary>
    /// Two elements: group at [0] and layer at [1].
    /// </summary>
    private string[] m_GroupLayer;

    private void Awake()
    {
        // Assignment rather than +=, so one handler per cell.
        EventListener.Get(gameObject).onClick = OnClickSkill;
    }

    public void Reset()
    {
        icon_Image.sprite = null;
        dot_Obj.SetActive(false);
    }

    /// <param name="groupLayer">{ group, layer }: exceed_table_data 中此技能的位置</param>
    /// <param name="pos">此技能在該層的順序</param>
    /// <param name="isSameSkillCount">此層的技能共用同一個前置技能</param>
    public void SetExceedInfo(string unitID, string skillID, int pos, string[] groupLayer, bool isSameSkillCount)
    {
        m_UnitID = unitID;
        m_SkillID = skillID;
        m_GroupLayer = groupLayer;

        // Throws if the skill id is missing from exceed_skill_data.
        MasterClass.Exceed_Skill_Data skillData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Exceed_Skill_Data>>(ENUM.MasterData.exceed_skill_data)[m_SkillID];
        icon_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(skillData.skill_icon);

        Dictionary<string, int> exceedInfo = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(m_UnitID).exceed_info;
        // A skill never invested in shows 0.
        point_Text.text = (exceedInfo.ContainsKey(m_SkillID) ? exceedInfo[m_SkillID] : 0).ToString();

        // 前置技能: 技能 -> 所需點數
        Dictionary<string, int> requireList = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, int>>>>>>(ENUM.MasterData.exceed_table_data)[m_UnitID][m_GroupLayer[0]][m_GroupLayer[1]][m_SkillID];
        // With no prerequisites the cell stays unlocked. Every requirement is checked and any one
        // short of its count locks the cell: requiring {A: 3} with A at 2 locks it.
        bool isUnlock = true;
        foreach (KeyValuePair<string, int> require in requireList)
        {
            if (!exceedInfo.ContainsKey(require.Key) || exceedInfo[require.Key] < require.Value)
            {
                isUnlock = false;
            }
        }
        lock_Obj.SetActive(!isUnlock);
        // The dot is always hidden here; only OpenDotImage turns it on.
        dot_Obj.SetActive(false);
    }

    private void OnClickSkill(GameObject clickedObj)
    {
        // Ignored when locked or when the unit has no spare point.
        if (lock_Obj.activeSelf || MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_Relationship>(ENUM.PopPanelType.Relationship).CheckUnitExceedPoint() < 1)
        {
            return;
        }
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Exceed_Skill_Up(Utility.LoadInt(m_UnitID), m_SkillID, OnExceedSkillUp);
    }

    private void OnExceedSkillUp(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
            return;
        // The popup is refreshed after the unit refetch whatever that request's result.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit((isUnitSuccess, unitErrorCode, unitUserData) =>
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_Relationship>(ENUM.PopPanelType.Relationship).RefreshExceedUI();
        });
    }

    public void OpenDotImage()
    {
        dot_Obj.SetActive(true);
    }
}
