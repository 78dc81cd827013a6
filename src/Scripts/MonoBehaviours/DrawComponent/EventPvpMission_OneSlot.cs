/*
 * Shows one PvP event mission row: a localized title, an optional progress bar, a receive button
 * whose look follows the mission status, and a pooled strip of reward icons. SetInfo builds the
 * row and wires the button. OnClick runs the stored callback only while the status is 1. Reward
 * icons come from a named pool and go back to it only through Reset.
 */
using System.Collections.Generic;
using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EventPvpMission_OneSlot : MonoBehaviour, IReset
{
    public Text nameText;

    public Text progressText;
    public Image expImage;

    public GameObject itemObj;
    public GameObject receiveBtn;
    public GameObject limitedObj;
    public GameObject expObj;
    public ScrollRect scrollRect;

    /// <summary>
    /// This is the callback handed in by SetInfo and run on a receive tap. It may be null, so
    /// OnClick checks it first.
    /// </summary>
    private UnityAction m_Action;
    private int m_Status;

    private List<GameObject> m_ItemObjList = new List<GameObject>();

    private const string OBJ_NAME = "EventPvpMission_OneSlot_Obj";

    public void SetInfo(Popup_EventPvpMission.Mission data, MasterClass.Mission_Data masterData, MasterClass.Cmn_Reward_Data.Reward_List_Data[] rewardList, MasterClass.Event_Pvp_Class_Data eventPvpClassData, UnityAction action)
    {
        m_Action = action;

        string name = string.Empty;
        APIClass.Event_Lobby_Icon_List iconListData = GameAPI.Instance.GetEvent_Lobby_Icon_List();

        // Only these four master name keys get a title, and any other key leaves the text empty.
        // Three of them use the event's lobby icon text and the threshold as format arguments. The
        // fourth looks up a class name by threshold.
        switch (masterData.name)
        {
            case "019000266":
            case "019000267":
            case "019000269":
                name = Localization.GetString(masterData.name, Localization.GetString(iconListData.lobby_icons["event_pvp"].icon_text), masterData.threshold);
                break;
            case "019000268":
                string threshold = masterData.threshold.ToString();
                // The threshold doubles as a class_info key. A missing key gives an empty class
                // name rather than an exception.
                string className = eventPvpClassData.class_info.ContainsKey(threshold) ? eventPvpClassData.class_info[threshold].class_name : string.Empty; 
                name = Localization.GetString(masterData.name, Localization.GetString(className));
                break;
        }

        nameText.text = name;

        expObj.SetActive(masterData.show_volume);

        if (masterData.show_volume == true)
        {
            string progressBaseText = Localization.GetString("019000052");
            string progressDynamicText = string.Format("{0}/{1}", data.mission_value, masterData.threshold);
            string completeText = data.status != 2 ? Localization.GetString("041000302") : string.Empty;
            progressText.text = progressBaseText + progressDynamicText + completeText;
            // This is the fraction of the threshold reached: for example, 3 of 10 fills 0.3 of the
            // bar.
            expImage.fillAmount = (float)data.mission_value / (float)masterData.threshold;
        }

        m_Status = data.status;
        
        Text btnText = Utility.GetComponent<Text>(receiveBtn, "Btn_Text");
        btnText.text = m_Status == 1 ? Localization.GetString("005000026") : Localization.GetString("019000053");

        Color btnColor = m_Status == 1 ? Color.white : Color.grey;
        Utility.SetColor(receiveBtn.transform, btnColor);

        // Status 1 shows a white button with a red point, and status 3 a grey one without it. Any
        // other status hides the button and, when refresh_type is 1, shows the limited marker
        // instead.
        receiveBtn.SetActive(m_Status == 1 || m_Status == 3);
        limitedObj.SetActive(m_Status != 1 && m_Status != 3 && masterData.refresh_type == 1);

        GameObject redIconObj = Utility.GetGameObject(receiveBtn, "RedPoint_Image");
        redIconObj.SetActive(m_Status == 1);

        foreach (MasterClass.Cmn_Reward_Data.Reward_List_Data reward in rewardList)
        {
            // Earlier icons are not despawned here first, so a second SetInfo without Reset adds
            // to the existing icons.
            GameObject obj = PoolManager.Instance.SpawnInList(OBJ_NAME, itemObj, m_ItemObjList);
            Item_OneSlot itemData = obj.GetComponent<Item_OneSlot>();

            if (reward.type == (int)ItemIconType.ITEM)
            {
                 // Evolution and favorite items also get the reward level.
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

        // Horizontal scrolling is allowed only for six or more rewards.
        scrollRect.horizontal = rewardList.Length > 5;

        EventListenerScroll.Get(receiveBtn).onClick = OnClick;
    }

    private void OnClick(GameObject obj)
    {
        if (obj == receiveBtn)
        {
            // クエスト報酬受け取りボタン
            if (m_Status == 1)
            {
                if (m_Action != null)
                {
                    m_Action();
                }
            }
        }
    }

    public void Reset()
    {
        PoolManager.Instance.DespawnList(OBJ_NAME, m_ItemObjList);
    }
}
