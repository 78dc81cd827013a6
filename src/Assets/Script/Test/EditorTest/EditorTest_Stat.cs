/*
 * Shows the computed battle stats of one party member for testing. SetInfo converts the member's
 * party entry into a CharacterStatManager.Data snapshot, shows the ID and power from it, builds
 * one text row per stat once and fills the rows. Each row is computed from that snapshot plus
 * buffs from StatusManager for the snapshot's ai, with caps read from the formula table. Changes
 * made elsewhere appear only after SetInfo runs again. Confirm only notifies the listener and
 * hides the panel, and nothing is saved.
 */
using System.Collections.Generic;
using System;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Stat : MonoBehaviour
{
    public delegate void StatDelegate(GameObject obj);

    public Text id_Text;
    public Text power_Text;
    public GameObject text_Obj;
    public GameObject confirm_Obj;

    public StatDelegate onConfirm;

    private const string OBJ_NAME = "EditorTest_Stat_Obj";

    private string m_ID;
    private int m_Index;
    /// <summary>
    /// Snapshot built in SetInfo; UpdateStat reads only this and not the live party data.
    /// </summary>
    private CharacterStatManager.Data m_Data;
    private List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo(string id, int index)
    {
        m_ID = id;
        m_Index = index;

        GameplayTestManager.PartyTest.Character character = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character[m_Index.ToString()];

        m_Data = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(character);

        id_Text.text = "ID : " + m_ID;
        // Power is computed from the same snapshot as the rows.
        power_Text.text = "戰力 : " + MonoBehaviourSingleton<CharacterStatManager>.Instance.Power(m_Data);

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

    private void Update()
    {
        
    }

    private void Start()
    {
        EventListener.Get(confirm_Obj).onClick = OnClick;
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

            float value = 0;

            switch (type)
            {
                case ENUM.StatType.p_atk:
                    // Attack and defense come straight from dedicated CharacterStatManager
                    // methods, with no separate buff lookup here.
                    value = MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalAtk(m_Data);
                    break;
                case ENUM.StatType.m_atk:
                    value = MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalAtk(m_Data);
                    break;
                case ENUM.StatType.p_def:
                    value = MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalDef(m_Data);
                    break;
                case ENUM.StatType.m_def:
                    value = MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalDef(m_Data);
                    break;
                case ENUM.StatType.hp:
                    // HP adds the flat buff value to the base stat value instead of applying a
                    // rate.
                    value = MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(m_Data, type) + MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, type);
                    break;
                case ENUM.StatType.crit_rate:
                    float cri_mtp = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data["cri_mtp"].formula_value;
                    int cri_max = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data["cri_max"].formula_value);
                    float crit_rateBuffRate = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, type);
                    // Crit rate is the rate value scaled by cri_mtp and clamped to 0..cri_max,
                    // e.g. rate 40 with cri_mtp 0.5 and cri_max 50 gives 20.
                    value = Mathf.Clamp(cri_mtp * MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, crit_rateBuffRate, ENUM.StatType.crit_rate), 0, cri_max);
                    break;
                case ENUM.StatType.crit_resist_rate:
                    int defcri_max = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data["defcri_max"].formula_value);
                    float crri_registerBuffRate = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, type);
                    // Crit resistance has no base or multiplier, only the clamp to 0..defcri_max.
                    value = Mathf.Clamp(MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, crri_registerBuffRate, ENUM.StatType.crit_resist_rate), 0, defcri_max);
                    break;
                case ENUM.StatType.hit_rate:
                    int hit_base = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data["hit_base"].formula_value);
                    int hit_max = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data["hit_max"].formula_value);
                    float hit_rateBuffRate = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, type);
                    // Hit rate adds hit_base before clamping, e.g. base 80 plus rate 30 with
                    // hit_max 100 shows 100.
                    value = Mathf.Clamp(hit_base + MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, hit_rateBuffRate, ENUM.StatType.hit_rate), 0, hit_max);
                    break;
                case ENUM.StatType.dodge_rate:
                    int dodge_base = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data["dodge_base"].formula_value);
                    int dodge_max = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data["dodge_max"].formula_value);
                    float dodge_rateBuffRate = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, type);
                    // Dodge rate follows the same base-plus-rate-then-clamp rule, using the dodge_
                    // keys.
                    value = Mathf.Clamp(dodge_base + MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, dodge_rateBuffRate, ENUM.StatType.dodge_rate), 0, dodge_max);
                    break;
                case ENUM.StatType.pm_atk:
                case ENUM.StatType.pm_def:
                case ENUM.StatType.penetration:
                    // These three use a flat buff value with SkillValue, unlike the default
                    // branch, which uses a buff rate with SkillRate.
                    float buff = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, type);
                    value = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillValue(m_Data, buff, type);
                    break;
                default:
                    // Every other stat type is handled here; NONE rows are never generated, so
                    // this check only guards the lookup.
                    if (type != ENUM.StatType.NONE)
                    {
                        float skillbuff = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, type);
                        value = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, skillbuff, type);
                    }
                    break;
            }

            // Labels use key "0370000" plus the two-digit enum value, e.g. a type with value 5
            // gives "037000005".
            text.text = string.Format("{0} : <color=#56f2a6> {1} </color>", Localization.GetString("0370000" + ((int)type).ToString("00")), value);
        }
    }

    private void OnClick(GameObject obj)
    {
        // Only the confirm object is handled; unlike the edit panels, this one saves nothing and
        // does not call SetOther.
        if (obj == confirm_Obj)
        {
            if (onConfirm != null)
            {
                onConfirm(gameObject);
            }

            gameObject.SetActive(false);
        }
    }
}
