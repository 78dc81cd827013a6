/*
 * Edits one party member's favorite level for gameplay testing and lists the relationship stat
 * values for the character ID. SetInfo loads the member by index from GameplayTestManager, fills
 * the level field, builds one text row per stat on first use and refreshes them. Ending an edit
 * stores the level and refreshes the rows again. Confirm notifies the listener, calls SetOther for
 * the member and hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ElneRo;
using UnityEngine.UI;

public class EditorTest_Relationship : MonoBehaviour
{
    public delegate void RelationshipDelegate(GameObject obj);

    public RelationshipDelegate onConfirm;
    public GameObject text_Obj;
    public GameObject confirm_Obj;
    public InputField levelField;

    /// <summary>
    /// Party index kept as text because the party's character dictionary is keyed by the index
    /// string, e.g. index 2 reads character["2"].
    /// </summary>
    private string m_Index;
    private string m_ID;

    private List<GameObject> m_TextList = new List<GameObject>();

    private const string OBJ_NAME = "EditorTest_Relationship_Obj";

    public void SetInfo(string id, int index)
    {
        m_Index = index.ToString();
        m_ID = id;

        GameplayTestManager.PartyTest.Character character = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character[m_Index.ToString()];

        levelField.text = character.favorite_lv.ToString();
        // Rows are created only on the first call; later calls reuse them and only refresh their
        // values.
        if (m_TextList.Count == 0)
        {
            foreach (ENUM.StatType statType in Enum.GetValues(typeof(ENUM.StatType)))
            {
                if (statType == ENUM.StatType.NONE)
                    continue;

                GenerateStat(statType);
            }
        }

        UpdateStat();

        gameObject.SetActive(true);
    }

    private void Start()
    {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        levelField.onEndEdit.AddListener((string value) => { ValueCheck(levelField); });
    }

    private void GenerateStat(ENUM.StatType type)
    {
        GameObject obj = PoolManager.Instance.SpawnInList(OBJ_NAME, text_Obj, m_TextList);
        obj.name = type.ToString();
        obj.transform.SetParent(text_Obj.transform.parent);
        obj.SetActive(true);
        m_TextList.Add(obj);
    }

    private void UpdateStat()
    {
        GameplayTestManager.PartyTest.Character character = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character[m_Index.ToString()];

        for (int i = 0; i < m_TextList.Count; i++)
        {
            Text text = m_TextList[i].GetComponent<Text>();
            // Each row's object name is the stat's enum name, so parsing it recovers the type; the
            // label key is "0370000" plus the two-digit enum value.
            ENUM.StatType type = (ENUM.StatType)Enum.Parse(typeof(ENUM.StatType), m_TextList[i].name);
            float value = MonoBehaviourSingleton<DataManager>.Instance.GetRelationshipStateValue(m_ID, type);
            text.text = string.Format("{0} : <color=#56f2a6> {1} </color>", Localization.GetString("0370000" + ((int)type).ToString("00")), value);
        }
    }

    private void ValueCheck(InputField target)
    {
        int value = Utility.LoadInt(target.text);
        // Negative input is stored as 0, e.g. "-5" becomes 0; there is no upper bound, and the
        // field text is left as typed.
        value = value < 0 ? 0 : value;
        MonoBehaviourSingleton<GameplayTestManager>.Instance.SetFavoriteLV(m_Index, value);

        UpdateStat();
    }

    private void OnClick(GameObject obj)
    {
        if (onConfirm != null)
        {
            onConfirm(gameObject);
        }

        MonoBehaviourSingleton<GameplayTestManager>.Instance.SetOther(m_Index.ToString());
        gameObject.SetActive(false);
    }
}
