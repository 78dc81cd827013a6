/*
 * Edits the soul weapons of one party member for testing, where each slot has an ID field and a
 * level field, and lists the soul weapon stat values for the character ID. SetInfo fills every
 * slot from the member's soulWeapon dictionary, builds the stat rows once and refreshes them.
 * Ending an edit merges the changed value with the slot's stored ID and level, writes the result
 * through GameplayTestManager.SetSoulWeapon and refreshes the rows. Confirm notifies the listener,
 * calls SetOther for the member and hides the panel.
 */
using System.Collections.Generic;
using ElneRo;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_SoulWeapon : MonoBehaviour
{
    public delegate void SoulWeaponDelegate(GameObject obj);

    public SoulWeaponDelegate onConfirm;

    public GameObject text_Obj;
    public GameObject confirm_Obj;
    public GameObject[] sw_Objs;

    private string m_ID;
    private int m_Index;

    private List<GameObject> m_TextList = new List<GameObject>();

    private const string OBJ_NAME = "EditorTest_SoulWeapon_Obj";

    public void SetInfo(string id, int index)
    {
        m_ID = id;
        m_Index = index;

        for (int i = 0; i < sw_Objs.Length; i++)
        {
            SetSoulWeapon(i);
        }

        // Rows are generated only on the first call and reused afterwards.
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
        RegisterInputField();
    }

    private void RegisterInputField()
    {
        for (int i = 0; i < sw_Objs.Length; i++)
        {
            GameObject obj = sw_Objs[i];

            InputField idField = Utility.GetComponent<InputField>(obj, "ID/InputField");
            InputField levelField = Utility.GetComponent<InputField>(obj, "Level/InputField");
            // Copied per iteration so each lambda keeps its own slot; capturing i directly would
            // give every handler the loop's final value.
            int index = i;

            idField.onEndEdit.AddListener((string value) => { ValueCheck(idField, index); });
            levelField.onEndEdit.AddListener((string value) => { ValueCheck(levelField, index); });
        }
    }

    private void SetSoulWeapon(int index)
    {
        GameplayTestManager.PartyTest.Character character = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character[m_Index.ToString()];

        InputField idField = Utility.GetComponent<InputField>(sw_Objs[index], "ID/InputField");
        InputField levelField = Utility.GetComponent<InputField>(sw_Objs[index], "Level/InputField");

        idField.text = character.soulWeapon[index.ToString()].id;
        levelField.text = character.soulWeapon[index.ToString()].lv.ToString();
    }

    private void ValueCheck(InputField target, int index)
    {
        GameplayTestManager.PartyTest.Character character = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character[m_Index.ToString()];

        // Starts from the slot's stored values, so only the edited field changes the saved soul
        // weapon.
        string id = character.soulWeapon[index.ToString()].id;
        int lv = character.soulWeapon[index.ToString()].lv;

        if (target.transform.parent.name == "Level")
        {
            // Levels outside 1 to 99 reset the field to "0" and store level 0, e.g. "100" saves lv
            // 0.
            if (Utility.LoadInt(target.text) > 99 || Utility.LoadInt(target.text) <= 0)
            {
                target.text = "0";
                lv = 0;
            }
            else
            {
                lv = Utility.LoadInt(target.text);
            }
        }

        else if (target.transform.parent.name == "ID")
        {
            // An ID is kept only if it is a key of soul_weapon_data in the seldom master data;
            // otherwise the slot's ID is cleared, and when StringCheck passes, the field also
            // shows an error message.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.ContainsKey(target.text))
            {
                id = target.text;
            }

            else if (Utility.StringCheck(target.text))
            {
                target.text = "ID輸入錯誤";
                id = string.Empty;
            }

            else
            {
                id = string.Empty;
            }
        }

        // The slot is passed one-based, e.g. slot 0 as 1, while the dictionary above is read with
        // the zero-based key.
        MonoBehaviourSingleton<GameplayTestManager>.Instance.SetSoulWeapon(m_Index.ToString(), id, lv, index + 1);

        UpdateStat();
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
        for (int i = 0; i < m_TextList.Count; i++)
        {
            Text text = m_TextList[i].GetComponent<Text>();
            ENUM.StatType type = (ENUM.StatType)Enum.Parse(typeof(ENUM.StatType), m_TextList[i].name);
            // Values are looked up from DataManager by character ID and stat type; the field
            // contents are not read here.
            float value = MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponStatValue(m_ID, type);
            text.text = string.Format("{0} : <color=#56f2a6> {1} </color>", Localization.GetString("0370000" + ((int)type).ToString("00")), value);
        }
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
