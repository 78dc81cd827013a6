/*
 * Shows one reward entry of an activity draw pool as either a character or an item.
 * SetActivityDrawOneSlotInfo hides every sub-view, fills and shows the branch that matches the
 * reward type, and records a type and talent value that callers read back through the two
 * properties. Reset clears the icon texture and frame sprite and sets the icon alpha to zero. A
 * later character-head load sets the alpha back to 1.
 */
using UnityEngine;
using ElneRo;
using UnityEngine.UI;

public class DrawPool_OneSlot : MonoBehaviour, IReset {
    public GameObject item_obj;
    public GameObject char_obj;

    public RawImage icon_Image;
    public Image frame_Image;
    public Image rarityImage;
    public Image fragment_Image;

    private int m_Type;
    private int m_Talent;
    public int Type { get { return m_Type; } }
    public int Talent { get { return m_Talent; } }

    /// <summary>
    /// Reward types other than 1 and 2 leave all three sub-views hidden and keep Type and Talent
    /// from the previous call.
    /// </summary>
    public void SetActivityDrawOneSlotInfo(APIClass.Event_Activity_Draw_Pool_List.Reward_List info) {
        fragment_Image.gameObject.SetActive(false);
        char_obj.SetActive(false);
        item_obj.SetActive(false);
        if(info.type == 1) {
            frame_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + "7");
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(info.id, icon_Image, () => {
                icon_Image.transform.SetAlpha(1f);
            });
            rarityImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetRarityImage(info.id);

            m_Type = 1;
            // For characters, Talent comes from character data; for items it is set by SetItem.
            m_Talent = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(info.id).talent;
            char_obj.SetActive(true);
            
        }
        else if(info.type == 2) {
            int type = MonoBehaviourSingleton<DataManager>.Instance.GetItemType(info.id);
            // Item types 3 and 6 take the equipment path, and plus_img must parse as an integer or
            // int.Parse throws. Other items pass quality and no quantity or level, so SetItem's
            // defaults of 0 apply.
            if(type == 3 || type == 6) {
                // Equip
				SetItem(info.id, 2, int.Parse(MonoBehaviourSingleton<DataManager>.Instance.GetItemData(info.id).plus_img), info.quantity, info.lv);
            }
            else {
                // Item
				SetItem(info.id, 3, MonoBehaviourSingleton<DataManager>.Instance.GetItemData(info.id).quality);
            }
            item_obj.SetActive(true);
        }
    }

	private void SetItem(string id, int type, int talent, int quantity = 0, int lv = 0) {
		m_Type = type;
		m_Talent = talent;
		item_obj.GetComponent<Item_OneSlot>().SetInfo(id, quantity, lv, ENUM.ItemOneSlotType.Item, null).EnableLongPressShowItemDetail();
    }
    
    public void Reset() {
        icon_Image.texture = null;
        frame_Image.sprite = null;
        icon_Image.transform.SetAlpha(0f);
    }
}
