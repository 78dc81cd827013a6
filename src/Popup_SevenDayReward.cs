/*
 * Lists every distinct reward offered on one day of the seven-day activity. SetInfo stores the day
 * key, In uses it in the title, and OnIn collects rewards from the cached activity list into
 * pooled item slots. Closing returns the slots and clears the collected rewards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using APIClass;
using ENUM;
using ElneRo;

public class Popup_SevenDayReward : GamePanel
{
    public GameObject closeBtn;
    public Text titleText;
    private string dayKey;

    public ScrollRect scrollRect;
    public GameObject itemObj;
    private const string OBJ_NAME = "Popup_SevenDayReward_Obj";
    private List<GameObject> itemObjList = new List<GameObject>();
    /// <summary>
    /// Reward entries keyed by reward_id, so each reward appears only once. It is emptied only in
    /// OnOut.
    /// </summary>
    private Dictionary<string, Reward_List> rewardDict = new Dictionary<string, Reward_List>();
    private void Start()
    {
        RegisterBtnsEvent();
    }

    public override void In()
    {
        // The title is set before base.In, so dayKey must already be set by SetInfo.
        titleText.text = Localization.GetString("805020356",dayKey);
        base.In();
    }

    protected override void OnIn()
    {
        PopulateReward();
        // Setting the value to 1 scrolls the list back to the top on each open.
        scrollRect.verticalNormalizedPosition = 1f;
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(OBJ_NAME, itemObjList);
        rewardDict.Clear();
    }

    /// <summary>
    /// Expects the day key as the first argument, and it must exist in the activity reward list.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        dayKey = Utility.LoadString(_data[0]);
    }

    private void PopulateReward()
    {
        PoolManager.Instance.DespawnList(OBJ_NAME, itemObjList);
        Event_Get_Activity_Sevenday_List data = GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List();
        Activity_Reward_List reward = data.activity_reward_list[dayKey];

        // Goes through every list of every type for the day. When a reward_id repeats, the first
        // entry is kept and quantities are not added together, so id A seen with 5 and then 10
        // shows 5.
        foreach (string type in reward.type_list.Keys)
        {
            foreach (string list in reward.type_list[type].Keys)
            {
                foreach(Reward_List r in reward.type_list[type][list].reward_list)
                {
                    if (!rewardDict.ContainsKey(r.reward_id))
                    {
                        rewardDict.Add(r.reward_id,r);
                    }
                }
            }
        }

        foreach(string id in rewardDict.Keys)
        {
            GameObject itemGameObj = PoolManager.Instance.SpawnInList(OBJ_NAME, itemObj, itemObjList);
            Item_OneSlot itemScript = itemGameObj.GetComponentInChildren<Item_OneSlot>(true);
            Reward_List r = rewardDict[id];
            if (r.reward_type == (int)ItemOneSlotType.Data)
            {
                // For item types 6 and 4 the reward level is also passed. Every Data-type reward
                // gets long-press details.
                if (DataManager.Instance.GetItemType(r.reward_id) == 6 || DataManager.Instance.GetItemType(r.reward_id) == 4)
                {
                    itemScript.SetInfo(r.reward_id, r.quantity, r.reward_lv, (ItemOneSlotType)r.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    itemScript.SetInfo(r.reward_id, r.quantity, (ItemOneSlotType)r.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                itemScript.SetInfo(r.reward_id, r.quantity, (ItemOneSlotType)r.reward_type);
            }
            itemGameObj.SetActive(true);
        }
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtn).onClick = OnClick;
    }

    /// <summary>
    /// Only the close button is registered, so no other object reaches this handler.
    /// </summary>
    private void OnClick(GameObject obj)
    {
        if (obj == closeBtn)
        {
            PanelManager.Instance.ClosePopPanel(PopPanelType.SevenDayReward);
        }
    }
}
