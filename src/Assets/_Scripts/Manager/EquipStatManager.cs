/*
 * Computes an equipment item's stat value from master tables: base data by id, rarity data by star
 * level and quality data by quality level. All three methods read growth fields by name, building
 * each name from the item's stat type name plus "_grow" through Utility.GetValue. They differ only
 * in how the quality bonus is applied, as a percentage multiplier or as a flat addition. When a
 * requested stat type does not match the item's own type, each method returns 0.
 */
using UnityEngine;
using MasterClass;
using ElneRo;

public class EquipStatManager : MonoBehaviourSingleton<EquipStatManager>
{
    /// <summary>
    /// The quality growth value scales the whole sum as a percent. Example: default 10, growth 2,
    /// level 5, rarity 3, quality 20 gives (10 + 4*2 + 3) * 1.2 = 25.2.
    /// </summary>
    public float StatValue(string id, int level, int starLV, int qualityLV, ENUM.StatType type = ENUM.StatType.none)
    {
        Equip_Data mData = DataManager.Instance.GetEquipData(id);
        Equip_Rarity_Data mRarityData = DataManager.Instance.GetEquipRarityData(starLV);
        Equip_Quality_Data mQualityData = DataManager.Instance.GetEquipQualityData(qualityLV);

        ENUM.StatType statType = (ENUM.StatType)mData.value_type;
        // Passes when the item's type equals the requested type, or when the requested type is the
        // enum value 0, which acts as match-any.
        if (statType == type || type == 0)
        {
            string mType = statType.ToString();
            string grow = "_grow";

            float dValue = mData.default_value;
            // The same field name is read from all three records. If the stat type name is S, each
            // record is read for S_grow.
            float gValue = Utility.GetValue<float>(mData, mType + grow);
            float rValue = Utility.GetValue<float>(mRarityData, mType + grow);
            float qValue = Utility.GetValue<float>(mQualityData, mType + grow);

            float fValue = (dValue + ((level - 1) * gValue) + (rValue)) * (1 + (qValue * .01f));

            return fValue;
        }

        return 0;
    }

    /// <summary>
    /// Same inputs as StatValue, but the quality value is added flatly. Example: 10 + 4*2 + 3 + 20
    /// = 41.
    /// </summary>
    public float RateValue(string id, int level, int starLV, int qualityLV, ENUM.StatType type = ENUM.StatType.none)
    {
        Equip_Data mData = DataManager.Instance.GetEquipData(id);
        Equip_Rarity_Data mRarityData = DataManager.Instance.GetEquipRarityData(starLV);
        Equip_Quality_Data mQualityData = DataManager.Instance.GetEquipQualityData(qualityLV);

        ENUM.StatType statType = (ENUM.StatType)mData.value_type;
        if (statType == type || type == 0)
        {
            string mType = statType.ToString();
            string grow = "_grow";

            float dValue = mData.default_value;
            float gValue = Utility.GetValue<float>(mData, mType + grow);
            float rValue = Utility.GetValue<float>(mRarityData, mType + grow);
            float qValue = Utility.GetValue<float>(mQualityData, mType + grow);

            float fValue = dValue + ((level - 1) * gValue) + (rValue) + (qValue);

            return fValue;
        }

        return 0;
    }


    /// <summary>
    /// Uses the same additive formula as RateValue, so both return the same value for the same
    /// inputs.
    /// </summary>
    public float MSStatValue(string id, int level, int starLV, int qualityLV, ENUM.StatType type = ENUM.StatType.none)
    {
        Equip_Data mData = DataManager.Instance.GetEquipData(id);
        Equip_Rarity_Data mRarityData = DataManager.Instance.GetEquipRarityData(starLV);
        Equip_Quality_Data mQualityData = DataManager.Instance.GetEquipQualityData(qualityLV);

        ENUM.StatType statType = (ENUM.StatType)mData.value_type;
        if (statType == type || type == 0)
        {
            string mType = statType.ToString();
            string grow = "_grow";

            float dValue = mData.default_value;
            float gValue = Utility.GetValue<float>(mData, mType + grow);
            float rValue = Utility.GetValue<float>(mRarityData, mType + grow);
            float qValue = Utility.GetValue<float>(mQualityData, mType + grow);

            float fValue = dValue + ((level - 1) * gValue) + (rValue) + (qValue);

            return fValue;
        }

        return 0;
    }
}
