/*
 * Fills a character info card for one unit id with its level, attack, HP, physical and magical
 * defense, and power. Stat values come from CharacterStatManager and the level comes from the
 * player's unit data. SetChar stores the id, and every fill step reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Party_CharInfo : MonoBehaviour {

    public Text power_Text;
    public Text level_Text;
    public Text attack_Text;
    public Text hp_Text;
    public Text pDef_Text;
    public Text mDef_Text;

    public Image power_Image;
    public Image level_Image;
    public Image attack_Image;
    public Image hp_Image;
    public Image pDef_Image;
    public Image mDef_Image;

    string m_ID;

    public void SetChar(string charId)
    {
        m_ID = charId;
        SetCharInfo();
    }

    int CheckValue(float grow1, float initValue, float grow2, float grow3)
    {
        // Rounds (grow1 * (level - 1) + initValue * grow2) * (1 + grow3). For example, level 3,
        // grow1 2, initValue 10, grow2 1 and grow3 0.5 give (4 + 10) * 1.5 = 21.
        return (int)Mathf.Round((grow1 * (GameAPI.Instance.GetPlayer_Unit().unit_data[m_ID].lv - 1) + initValue * grow2) * (1 + grow3));
    }

    void SetCharInfo()
    {
        // The manager is initialised before the unit data is converted into stat data.
        CharacterStatManager.Instance.Init();

        CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(m_ID, DataManager.Instance.GetUnitData(m_ID));

        SetLv();

        // Physical-career units show physical attack with the p_atk icon. All others show magical
        // attack with the m_atk icon.
        if (DataManager.Instance.GetCharCareerType(m_ID) == ENUM.Career.Physical)
            SetState(attack_Text, attack_Image, ENUM.StatType.p_atk, Localization.GetString("036000034") + CharacterStatManager.Instance.PhysicalAtk(data));
        else
            SetState(attack_Text, attack_Image, ENUM.StatType.m_atk, Localization.GetString("036000035") + CharacterStatManager.Instance.MagicalAtk(data));

        SetState(hp_Text, hp_Image, ENUM.StatType.hp, Localization.GetString("036000036")+ CharacterStatManager.Instance.StatValue(data, ENUM.StatType.hp));
        SetState(pDef_Text, pDef_Image, ENUM.StatType.p_def, Localization.GetString("036000037")+ CharacterStatManager.Instance.PhysicalDef(data));
        SetState(mDef_Text, mDef_Image, ENUM.StatType.m_def, Localization.GetString("036000038")+ CharacterStatManager.Instance.MagicalDef(data));

        SetPower();
        // The power icon uses suffix 0, while the stat icons use their stat type number.
        power_Image.sprite = SpriteManager.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + 0);
        level_Image.sprite = SpriteManager.Instance.LoadSprite("remaining_icon_fightingValue06");
    }

    void SetState(Text targetText, Image targetImage, ENUM.StatType type, string value)
    {
        targetText.text = value;
        // Each stat's icon name is the shared prefix plus the stat type's integer value.
        targetImage.sprite = SpriteManager.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + (int)type);
    }

    void SetPower()
    {
        int num = DataManager.Instance.GetUnitPower(m_ID);
        power_Text.text = Localization.GetString("036000033") + num;
    }

    void SetLv()
    {
        level_Text.text = Localization.GetString("021000002") + GameAPI.Instance.GetPlayer_Unit().unit_data[m_ID].lv;
    }
}
