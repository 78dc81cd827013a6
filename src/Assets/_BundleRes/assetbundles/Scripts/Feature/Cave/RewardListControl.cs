/*
 * Fills one cave floor row. The floor number is both the label and the cave_data key. When the
 * floor has a special reward id, it selects a giftbox reward, and the first entry of that reward
 * is shown in a slot that opens item details on long press.
 */
using System.Collections.Generic;
using ElneRo;
using MasterClass;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 洞窟樓層獎勵一格 (Popup_CaveRewardList): 樓層與該層的特殊獎勵 (cave_data.special_reward_id 的禮盒第一項)
/// </summary>
public class RewardListControl : MonoBehaviour
{
    public Text floor_Text;
    public GameObject reward_obj;

    public void SetRewardInfo(int floor)
    {
        Dictionary<string, Cave_Data> master_Cave = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Cave_Data>>(ENUM.MasterData.cave_data);
        Dictionary<string, Reward_Data> master_giftboxReward = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Reward_Data>>(ENUM.MasterData.giftbox_reward_data);

        floor_Text.text = floor.ToString();
        string rewardID = master_Cave[floor.ToString()].special_reward_id;
        // When StringCheck rejects the id, the slot is hidden and the giftbox lookup below is
        // skipped.
        reward_obj.SetActive(Utility.StringCheck(rewardID));
        if (Utility.StringCheck(rewardID))
        {
            Reward_Data.Reward_List_Data reward = master_giftboxReward[rewardID].reward_list[0];
            // A nonzero lv selects the SetInfo overload that also takes a level.
            if (reward.lv != 0)
            {
                reward_obj.GetComponent<Item_OneSlot>().SetInfo(reward.item_id, reward.count, reward.lv, (ENUM.ItemOneSlotType)reward.type).EnableLongPressShowItemDetail();
            }
            else
            {
                reward_obj.GetComponent<Item_OneSlot>().SetInfo(reward.item_id, reward.count, (ENUM.ItemOneSlotType)reward.type).EnableLongPressShowItemDetail();
            }
        }
    }
}
