/*
 * Fills one level-up tip row, showing either an unlocked feature or a reward item. SetTipInfo
 * first sets the header text through CheckType, then branches: a type containing "System" whose
 * feature name passes StringCheck shows a sprite icon, and anything else shows the reward in the
 * item slot. Each branch shows one icon object, hides the other and recolors the header gradient.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using MasterClass;

public class LevelUpTip_OneSlot : MonoBehaviour, ElneRo.IReset {

    public Text level_text;
    public Text title_text;
    public Text tip_text;
    public Text msg_text;
    public Image icon_image;
    public Item_OneSlot itemIcon;

    /// <summary>
    /// Hex color pairs for the header gradient, with the top color first and the bottom color
    /// second.
    /// </summary>
    private string[] SystemTipColor = { "FCECA0FF", "F09E5CFF" };
    private string[] BonusTipColor = { "D8FDA9FF", "9BF691FF" };

    public void SetTipInfo(string tip_type, string level, int index, User_Level_Data user_level_data, Item_Data item_data = null)
    {
        // Only the four known types set tip_text; any other type leaves whatever text the row
        // already had.
        CheckType(tip_type);
        level_text.text = level;
        // A "System" type whose feature name fails StringCheck also goes to the item branch, so
        // item_data must be non-null there even though it defaults to null.
        if (tip_type.IndexOf("System") != -1 && ElneRo.Utility.StringCheck(user_level_data.features_list[index].name)) 
        {
            title_text.text = ElneRo.Localization.GetString(user_level_data.features_list[index].name);
            msg_text.text = ElneRo.Localization.GetString(user_level_data.features_list[index].description);
            icon_image.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(user_level_data.features_list[index].icon);
            icon_image.SetNativeSize();
            // Applied after SetNativeSize, so the sprite's native pixel size is multiplied by
            // icon_scale on x and y while z stays 1.
            icon_image.transform.localScale = new Vector3(user_level_data.features_list[index].icon_scale, user_level_data.features_list[index].icon_scale, 1);
            itemIcon.gameObject.SetActive(false);
            icon_image.gameObject.SetActive(true);
            tip_text.GetComponent<TextGradient>().topColor = ElneRo.Utility.HexToColor(SystemTipColor[0]);
            tip_text.GetComponent<TextGradient>().bottomColor = ElneRo.Utility.HexToColor(SystemTipColor[1]);
        }
        else
        {
            // Types 6 and 4 pass a count of 1 and keep the count text; every other type hides the
            // count text instead.
            if (item_data.type == 6 || item_data.type == 4)
            {
                itemIcon.SetInfo(user_level_data.reward_item_id, item_data.quality, 1, ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();
            }
            else
            {
                itemIcon.SetInfo(user_level_data.reward_item_id, item_data.quality, ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail().HideCountText();
            }
            title_text.text = ElneRo.Localization.GetString(user_level_data.reward_name);
            msg_text.text = ElneRo.Localization.GetString(user_level_data.reward_description);
            icon_image.gameObject.SetActive(false);
            itemIcon.gameObject.SetActive(true);

            tip_text.GetComponent<TextGradient>().topColor = ElneRo.Utility.HexToColor(BonusTipColor[0]);
            tip_text.GetComponent<TextGradient>().bottomColor = ElneRo.Utility.HexToColor(BonusTipColor[1]);
        }
    }

    private void CheckType(string type)
    {
        switch (type)
        {
            case "NextSystem":
                tip_text.text = ElneRo.Localization.GetString("016000127");
                break;
            case "NextBonus":
                tip_text.text = ElneRo.Localization.GetString("016000128");
                break;
            case "UnLockSystem":
                tip_text.text = ElneRo.Localization.GetString("016000129");
                break;
            case "UnLockBonus":
                tip_text.text = ElneRo.Localization.GetString("016000130");
                break;
            default:
                break;
        }
    }

    //ElneRo.IReset implement
    public void Reset()
    {
    }
}
