/*
 * Shows one entry of a gacha's reward list as either a character head or an item icon, and records
 * its Type and Talent for the caller. Characters use frame variant 7, load the head texture
 * asynchronously and only make it visible in the load callback. Items whose type is MaterialAll or
 * Card_Material keep the Item type with talent parsed from plus_img and pass quantity and level;
 * other items become Universal with their quality as talent and zero quantity and level. Reset
 * clears the icon, frame and alpha, so a reused slot stays hidden until the next head finishes
 * loading.
 */
using UnityEngine;
using UnityEngine.UI;
using ENUM;
using ElneRo;

public class Gacha_OneSlot : MonoBehaviour, IReset
{
    public GameObject item_obj;
    public GameObject char_obj;

    public RawImage icon_Image;
    public Image frame_Image;
    public Image rarityImage;
    public Image fragment_Image;

    int m_Type;
    public int Type { get { return m_Type; } }

    int m_Talent;
    public int Talent { get { return m_Talent; } }

    public void SetGachaOneSlotInfo(APIClass.Gacha_List.Reward_List info)
    {
        fragment_Image.gameObject.SetActive(false);
        char_obj.SetActive(false);
        item_obj.SetActive(false);

        // For an unrecognised info.type all three objects stay hidden and Type and Talent keep
        // their previous values.
        if (info.type == (int)GACHA_TIMELINE_TYPE.Character)
        {
            frame_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + "7");
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(info.id, icon_Image, () => {
                Utility.SetAlpha(icon_Image.transform, 1);
            });
            rarityImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetRarityImage(info.id);
            m_Type = (int)GACHA_TIMELINE_TYPE.Character;
            m_Talent = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(info.id).talent;
            char_obj.SetActive(true);
        }
        else if (info.type == (int)GACHA_TIMELINE_TYPE.Item)
        {
            int _itemType = MonoBehaviourSingleton<DataManager>.Instance.GetItemType(info.id);
            if (_itemType == (int)ItemType.MaterialAll || _itemType == (int)ItemType.Card_Material)
            {
                // int.Parse throws a FormatException when plus_img is not integer text.
                SetItem(info.id, (int)GACHA_TIMELINE_TYPE.Item, int.Parse(MonoBehaviourSingleton<DataManager>.Instance.GetItemData(info.id).plus_img), info.quantity,info.lv);
            }
            else
            {
                // Quantity and level fall back to their defaults of 0 for these items.
                SetItem(info.id, (int)GACHA_TIMELINE_TYPE.Universal, MonoBehaviourSingleton<DataManager>.Instance.GetItemData(info.id).quality);
            }
            item_obj.SetActive(true);
        }
    }

    private void SetItem(string id, int type, int talent, int quantity = 0, int lv = 0)
    {
        m_Type = type;
        m_Talent = talent;
        item_obj.GetComponent<Item_OneSlot>().SetInfo(id, quantity, lv, ItemOneSlotType.Item).EnableLongPressShowItemDetail();
    }

    public void Reset()
    {
        icon_Image.texture = null;
        frame_Image.sprite = null;
        // Alpha 0 hides the icon until a new character head's load callback sets it back to 1.
        Utility.SetAlpha(icon_Image.transform, 0);
    }
}
