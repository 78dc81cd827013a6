/*
 * Renders one rank-bracket row of the event-boss reward list: a rank range label and pooled reward
 * item slots. SetInfo releases earlier reward objects before spawning new ones, so refreshing the
 * same row does not stack items. Reset releases them too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using MasterClass;
using ENUM;

public class EventBossReward_OneSlot : MonoBehaviour, IReset
{
    public Text rankNoText;
    public ScrollRect scrollRect;
    public GameObject itemObj;

    private const string OBJ_NAME = "EventBossRank_OneSlot_Obj";
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    public void SetInfo(Event_Boss_Rank_Data data, Cmn_Reward_Data.Reward_List_Data[] rewardList)
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_ItemObjList);

        // Equal bounds give the single-rank text, for example 4 and 4. Otherwise both bounds are
        // shown, for example 4 and 10.
        rankNoText.text = data.start_rank == data.last_rank ? Localization.GetString("041000361", data.start_rank) : Localization.GetString("041000362", data.start_rank, data.last_rank);

        foreach(Cmn_Reward_Data.Reward_List_Data data2 in rewardList)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, itemObj, m_ItemObjList);
            Item_OneSlot itemSlot = obj.GetComponent<Item_OneSlot>();
            
            // Type 2 rewards get long-press details. Item types 6 and 4 also pass their level.
            if(data2.type == 2)
            {
                if(MonoBehaviourSingleton<DataManager>.Instance.GetItemType(data2.item_id) == 6 ||
                   MonoBehaviourSingleton<DataManager>.Instance.GetItemType(data2.item_id) == 4)
                {
                    itemSlot.SetInfo(data2.item_id, data2.count, data2.lv, (ItemOneSlotType)data2.type).EnableLongPressShowItemDetail();
                }
                else
                {
                    itemSlot.SetInfo(data2.item_id, data2.count, (ItemOneSlotType)data2.type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                itemSlot.SetInfo(data2.item_id, data2.count, (ItemOneSlotType)data2.type);
            }
            obj.SetActive(true);
        }

        // The row scrolls sideways only with more than five rewards.
        scrollRect.horizontal = rewardList.Length > 5;
    }

    public void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_ItemObjList);
    }
}
