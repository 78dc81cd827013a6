/*
 * Shows one skill of a unit in the party skill popup: the skill icon, name and level, with a lock
 * for owned units whose skill is still at level 0. SetInfo stores the skill id and level that
 * GetSkillLv and GetSkillData later return, so it must run first.
 */
using ENUM;
using UnityEngine;
using UnityEngine.UI;

public class PartyUnitSkill_Slot : MonoBehaviour
{
    public GameObject lock_obj;
    public Image skillIcon_Image;
    public Text lv_text;
    public Text name_text;

    private int skillLv;
    private string skill;

    public void SetInfo(string id, int index)
    {
        var skillData = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<System.Collections.Generic.Dictionary<string, MasterClass.Skill_Data>>(MasterData.skill_data, null);

        skill = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCharacterSkill(id)[index];
        var skillName = string.Empty;

        // Units the player does not have count as level 0.
        var level = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id) ?
            ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCharacterSkillLevel(id, index) : 0;
        bool isLock = level == 0 ? true : false;

        skillName = ElneRo.Localization.GetString(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetSkillData(skill).name);
        skillLv = level;
        // Grey tint and lock only for an owned unit at level 0; an unowned unit shows a white
        // icon, no lock and no level text. For example an owned unit at level 3 shows white,
        // unlocked, with level 3.
        skillIcon_Image.color = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id) && isLock ? new Color(0.5f, 0.5f, 0.5f, 1) : Color.white;
        skillIcon_Image.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(skillData[skill].skill_icon);
        lv_text.text = ElneRo.Localization.GetString("033000004") + skillLv;
        name_text.text = skillName;
        lock_obj.SetActive(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id) && isLock);
        lv_text.gameObject.SetActive(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id));
    }

    public int GetSkillLv()
    {
        return skillLv;
    }

    public MasterClass.Skill_Data GetSkillData()
    {
        var skillData = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<System.Collections.Generic.Dictionary<string, MasterClass.Skill_Data>>(MasterData.skill_data, null);
        // Looks up the skill id stored by SetInfo in the skill master dictionary.
        return skillData[skill];
    }
}
