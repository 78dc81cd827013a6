/*
 * Shows one class row of the PvP event ranking reward list: class icon and name, minimum score,
 * rank range and pooled reward icons. SetInfo first returns the icons of any earlier call to the
 * pool, so the same row can be refilled. Reset returns them as well.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;

public class EventPvpRank_OneSlot : MonoBehaviour, IReset
{
    public Image seasonRankImage;
    public Text seasonRankText;

    public Text scoreText;

    public Text rankNoText;

    public ScrollRect scrollRect;
    public GameObject itemObj;

    private List<GameObject> m_ItemObjList = new List<GameObject>();

    private const string OBJ_NAME = "EventPvpRank_OneSlot_Obj";

    public void SetInfo(string classKey, MasterClass.Event_Pvp_Class_Data.Class_Info info, MasterClass.Cmn_Reward_Data.Reward_List_Data[] rewardList)
    {
        PoolManager.Instance.DespawnList(OBJ_NAME, m_ItemObjList);

        seasonRankImage.sprite = SpriteManager.Instance.LoadSprite("event_pvp_class_icon_" + classKey);
        seasonRankText.text = Localization.GetString(info.class_name);
        scoreText.text = info.score_min.ToString();
        // When both bounds are set and top is not 1, the text is "top~bottom": top 4 and bottom 10
        // show "4~10". A top of 1 shows just "1" whatever the bottom is, and anything else shows
        // "-".
        rankNoText.text = info.rank_bottom > 0 && info.rank_top > 0 && info.rank_top != 1 ? string.Format("{1}~{0}", info.rank_bottom , info.rank_top) : info.rank_top == 1 ? info.rank_top.ToString() : "-";

        foreach (MasterClass.Cmn_Reward_Data.Reward_List_Data reward in rewardList)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(OBJ_NAME, itemObj, m_ItemObjList);
            Item_OneSlot itemData = obj.GetComponent<Item_OneSlot>();

            // This is the same icon setup as the mission slot: evolution and favorite items also
            // get their level, and every item type opens details on long press.
            if (reward.type == (int)ItemIconType.ITEM)
            {
                if (DataManager.Instance.GetItemType(reward.item_id) == (int)ENUM.ItemType.EVOLUTION ||
                    DataManager.Instance.GetItemType(reward.item_id) == (int)ENUM.ItemType.FAVORITE_ITEM)
                {
                    itemData
                        .SetInfo(reward.item_id, reward.count, reward.lv, (ItemOneSlotType)reward.type)
                        .EnableLongPressShowItemDetail();
                }
                else
                {
                    itemData
                        .SetInfo(reward.item_id, reward.count, (ItemOneSlotType)reward.type)
                        .EnableLongPressShowItemDetail();
                }
            }
            else
            {
                itemData.SetInfo(reward.item_id, reward.count, (ItemOneSlotType)reward.type);
            }

            obj.SetActive(true);
        }

        // The row scrolls horizontally only past five rewards.
        scrollRect.horizontal = rewardList.Length > 5;
    }

    public void Reset()
    {
        PoolManager.Instance.DespawnList(OBJ_NAME, m_ItemObjList);
    }
}
