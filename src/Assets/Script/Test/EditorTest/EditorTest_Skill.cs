/*
 * Shows and edits the skill ID and level of one party member for testing. SetInfo takes each
 * slot's level from the member's skill_lvs and its skill ID from SkillManager's skill list for the
 * character ID, with slot i read from list key i. Ending an edit in a level field range-checks it,
 * updates the slot and stores the level in GameplayTestManager. Confirm saves the whole party,
 * notifies the listener and hides the panel.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;


public class EditorTest_Skill : MonoBehaviour
{
    public delegate void SkillDelegate(GameObject obj);

    public GameObject[] skill_Objs;
    public GameObject confirm_Obj;
    public SkillDelegate onConfirm;

    private string m_ID;
    private int m_Index;

    public void SetInfo(string id, int index)
    {
        m_ID = id;
        m_Index = index;

        GameplayTestManager.PartyTest.Character character = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character[m_Index.ToString()];

        for (int i = 0; i < skill_Objs.Length; i++)
        {
            int level = character.skill_lvs[i];
            SetSkill(i, level);
        }

        gameObject.SetActive(true);
    }

    private void Start()
    {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        RegisterInputField();
    }

    private void RegisterInputField()
    {
        for (int i = 0; i < skill_Objs.Length; i++)
        {
            GameObject obj = skill_Objs[i];

            InputField idField = Utility.GetComponent<InputField>(obj, "ID/InputField");
            InputField levelField = Utility.GetComponent<InputField>(obj, "Level/InputField");

            // The lambdas pass only the field; ValueCheck finds the slot by searching skill_Objs
            // for the matching level field.
            idField.onEndEdit.AddListener((string value) => { ValueCheck(idField); });
            levelField.onEndEdit.AddListener((string value) => { ValueCheck(levelField); });
        }
    }

    private void ValueCheck(InputField target)
    {
        if (target.transform.parent.name == "Level")
        {
            // Levels must be 1 to 99; anything else, e.g. "150" or "0", is reset to "0", so a
            // level of 0 is then stored.
            if (Utility.LoadInt(target.text) > 99 || Utility.LoadInt(target.text) <= 0)
            {
                target.text = "0";
            }
        }

        // Only a level field can match here, so an ID field edit changes no stored data.
        for (int i = 0; i < skill_Objs.Length; i++)
        {
            InputField field = Utility.GetComponent<InputField>(skill_Objs[i], "Level/InputField");
            if (field == target)
            {
                int level = Utility.LoadInt(target.text);
                SetSkill(i, level);
                MonoBehaviourSingleton<GameplayTestManager>.Instance.SetSkillLevel(m_Index.ToString(), i, level);
            }
        }
    }

    private void SetSkill(int index, int level)
    {
        Dictionary<string, APIClass.Master_Data_Char.Char_Skill_Data.Skill_List> skillList = MonoBehaviourSingleton<SkillManager>.Instance.GetCharSkill(m_ID);
        // The dictionary indexer throws if the skill list has no key for this slot number.
        APIClass.Master_Data_Char.Char_Skill_Data.Skill_List list = skillList[index.ToString()];

        InputField idField = Utility.GetComponent<InputField>(skill_Objs[index], "ID/InputField");
        InputField levelField = Utility.GetComponent<InputField>(skill_Objs[index], "Level/InputField");

        idField.text = list.skill_id;
        levelField.text = level.ToString();
    }

    private void OnClick(GameObject obj)
    {
        if (obj == confirm_Obj)
        {
            MonoBehaviourSingleton<GameplayTestManager>.Instance.SaveParty();

            if (onConfirm != null)
            {
                onConfirm(gameObject);
            }

            gameObject.SetActive(false);
        }
    }
}
