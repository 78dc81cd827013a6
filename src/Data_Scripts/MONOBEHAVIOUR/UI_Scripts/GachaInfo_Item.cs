/*
 * Fills the item detail view with a reward's name, localized description and icon slot;
 * GachaInfo_Main calls SetInfo when the focused reward is not a unit.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 道具
/// </summary>
public class GachaItem : MonoBehaviour
{
    public Text name_Text;
    public Text description_Text;
    public Gacha_OneSlot item_icon;

    public void SetInfo(APIClass.Gacha_List.Reward_List info)
    {
        name_Text.text = DataManager.Instance.GetItemName(info.id);
        description_Text.text = Localization.GetString(DataManager.Instance.GetItemData(info.id).description_1);
        item_icon.GetComponent<Gacha_OneSlot>().SetGachaOneSlotInfo(info);
    }
}
