/*
 * Shows the selected character's name, level, experience bar, stars, talent image, four stats and
 * fighting power in the forging screen. Everything is read from the player's cached unit data and
 * from the master tables on `main`, keyed by `main.char_id`. `SetCharInfo` also writes the freshly
 * computed power back into that cached unit data. `SetChar` only restyles the power row and then
 * defers to `SetCharInfo`.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Forging_CharInfo : MonoBehaviour
{
    public Forging_Main main;
    public Text name_text;
    public Text exp_text;
    public Image exp_slider;

    public Image rarity_Image;

    public GameObject lv_obj;
    public GameObject power_obj;
    public GameObject attack_obj;
    public GameObject hp_obj;
    public GameObject pDef_obj;
    public GameObject mDef_obj;

    public StarControl mStarControl;

    public void SetChar(string key)
    {
        // Gives both the title and the value text of the power row the same top and bottom
        // gradient colours before the power value is filled in.
        Utility.GetComponent<TextGradient>(power_obj, "Title_Text").topColor = new Color32(255,240,1,255);
        Utility.GetComponent<TextGradient>(power_obj, "Title_Text").bottomColor = new Color32(238, 48, 61, 255);
        Utility.GetComponent<TextGradient>(power_obj, "Value_Text").topColor = new Color32(255,240,1,255);
        Utility.GetComponent<TextGradient>(power_obj, "Value_Text").bottomColor = new Color32(238, 48, 61, 255);

        SetCharInfo();
    }

    public void SetCharInfo()
    {
        var data = main.master_Character[main.char_id];
        SetExp();

        int quality_lv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv;
        // The quality display row is keyed by the quality level as a string, and its colour is
        // stored without the hash sign. For example, colour "FF0000" becomes "#FF0000" before
        // parsing.
        string colorString = "#" + main.master_QualityDisp[quality_lv.ToString()].color;
        Color titleColor;
        // If parsing fails, the name keeps its previous colour and only a debug log is written.
        if(ColorUtility.TryParseHtmlString(colorString, out titleColor))
        {
            name_text.color = titleColor;
        }
        else
        {
            Utility.DebugLog("色碼錯誤");
        }
        int star = main.master_QualityDisp[quality_lv.ToString()].quality_star;
        // Example: a quality star of 2 gives the suffix " + 2". A star of 0 or less adds nothing
        // to the name.
        string starString = star > 0 ? " + " + star : string.Empty;
        name_text.text = Localization.GetString(data.name.ToString()) + starString;

        mStarControl.SetAmount(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv);
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(lv_obj, "Lv.", MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].lv.ToString());
        MonoBehaviourSingleton<CharacterStatManager>.Instance.Init();
        // The stats come from converting this unit's data. The four `SetState` calls below all
        // read this one snapshot.
        CharacterStatManager.Data characterStatData = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(main.char_id, MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(main.char_id));
        ENUM.StatType attackType;
        // Career type 0 shows physical attack in the attack row. Any other career type shows magic
        // attack.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(main.char_id.ToString()) == 0)
            attackType = ENUM.StatType.p_atk;
        else
            attackType = ENUM.StatType.m_atk;

        SetState(attackType, attack_obj, characterStatData);
        SetState(ENUM.StatType.hp, hp_obj, characterStatData);
        SetState(ENUM.StatType.p_def, pDef_obj, characterStatData);
        SetState(ENUM.StatType.m_def, mDef_obj, characterStatData);

        MonoBehaviourSingleton<CharacterStatManager>.Instance.Init();
        // The computed power is stored back on the cached unit, so anything else that reads
        // `unit_data.power` sees the value shown here.
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(main.char_id);
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(power_obj, Localization.GetString("010000062"), MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(main.char_id).ToString("N0"));
        // The power row uses the fighting icon name with suffix "0". The stat rows below use the
        // stat type's integer value as their suffix.
        Utility.GetComponent<Image>(power_obj, "type_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + "0");
        rarity_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(main.char_id);
    }

    /// <summary>
    /// Fills one stat row with the stat's type label followed by a full-width colon, its formatted
    /// value and its icon. The row must contain children named `Title_Text`, `Value_Text` and
    /// `type_Image`.
    /// </summary>
    private void SetState(ENUM.StatType type,GameObject target, CharacterStatManager.Data data)
    {
        Utility.GetComponent<Text>(target, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)type) + "：";
        Utility.GetComponent<Text>(target, "Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)type, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(data, type), false);
        Utility.GetComponent<Image>(target, "type_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + (int)type);
    }

    public void SetExp()
    {
        var data = main.master_Character[main.char_id];
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(lv_obj, "Lv.", MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].lv.ToString());
        exp_text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].exp.ToString() + "/" + main.GetCharNextExp(data).ToString();

        // The fill is the current exp divided by the exp needed for the next level. For example,
        // 30 exp with 120 needed gives a fill of 0.25.
        exp_slider.fillAmount = (float)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[main.char_id].exp / (float)main.GetCharNextExp(data);
    }
}
