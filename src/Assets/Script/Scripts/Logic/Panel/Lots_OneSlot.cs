/*
 * Fills one lottery reward entry: a draw-type icon, the reward's name, an "x"-prefixed quantity
 * and an Item_OneSlot for the reward. SetInfo stores the reward and its draw type and redraws at
 * once. SetAlpha is called separately to reveal the entry with a short fade.
 */
using UnityEngine;
using UnityEngine.UI;
using APIClass;
using ElneRo;
using ENUM;
using MasterClass;
using DG.Tweening;

public class Lots_OneSlot : MonoBehaviour
{
    /// <summary>
    /// 抽籤顏色
    /// </summary>
    public Image draw_type_image;
    /// <summary>
    /// 背景色
    /// </summary>
    public Image bg_image;
    /// <summary>
    /// 高光
    /// </summary>
    public Image light_image;
    /// <summary>
    /// Item物件
    /// </summary>
    public Item_OneSlot reward_item;
    /// <summary>
    /// 寶物/角色名稱
    /// </summary>
    public Text item_id_text;
    /// <summary>
    /// 數量
    /// </summary>
    public Text quantity_text;
    //變數
    /// <summary>
    /// 消息
    /// </summary>
    Event_Get_Activity_Draw_List.Reward_List item_info;
    /// <summary>
    /// 顏色
    /// </summary>
    int type;
    //function
    /// <summary>
    /// 設定資訊
    /// </summary>
    /// <param name="_item_info"></param>
    /// <param name="_type"></param>
    public void SetInfo(Event_Get_Activity_Draw_List.Reward_List _item_info,int _type)
    {
        // The reward and type are kept in fields because SetUI reads them after this call.
        item_info = _item_info;
        type = _type;
        SetUI();
    }
    /// <summary>
    /// 設定UI
    /// </summary>
    private void SetUI()
    {
        // The icon sprite name is built from the draw type, so type 3 loads "sign_luck_icon_3".
        draw_type_image.sprite = SpriteManager.Instance.LoadSprite("sign_luck_icon_" + type);
        // The name comes from GetItemName for every reward type, including non-item rewards.
        item_id_text.text = DataManager.Instance.GetItemName(item_info.reward_id);
        // For example, a quantity of 5 is shown as "x5".
        quantity_text.text = "x" + item_info.quantity;
        // Same branching as the first-purchase panel: item rewards get long-press detail, Lv and
        // Lv2 items also pass reward_lv, and other reward types use the plain overload.
        if (item_info.reward_type == (int)ItemOneSlotType.Item)
        {
            if (DataManager.Instance.GetItemType(item_info.reward_id) == (int)ItemType.Lv ||
                DataManager.Instance.GetItemType(item_info.reward_id) == (int)ItemType.Lv2)
            {
                reward_item.SetInfo(item_info.reward_id, item_info.quantity, item_info.reward_lv, (ItemOneSlotType)item_info.reward_type).EnableLongPressShowItemDetail();
            }
            else
            {
                reward_item.SetInfo(item_info.reward_id, item_info.quantity, (ItemOneSlotType)item_info.reward_type).EnableLongPressShowItemDetail();
            }
        }
        else
        {
            reward_item.SetInfo(item_info.reward_id, item_info.quantity, (ItemOneSlotType)item_info.reward_type);
        }
    }
    /// <summary>
    /// 設定淡入
    /// </summary>
    public void SetAlpha()
    {
        reward_item.gameObject.SetActive(true);
        // Join makes the three fades start together with the first, so the background, icon and
        // highlight all reach full alpha in 0.1 seconds. The fade is only visible if their alpha
        // starts below 1. The two texts are not faded.
        Sequence fadeSequence = DOTween.Sequence();
        fadeSequence.Append(bg_image.DOFade(1.0f, 0.1f)).Join(draw_type_image.DOFade(1.0f, 0.1f)).Join(light_image.DOFade(1.0f, 0.1f));
    }
}
