/*
 * Renders one mission row of the event-boss mission popup: a localized title, an optional progress
 * bar, a claim button styled by mission status, and a row of reward item slots taken from the
 * pool. Spawned reward objects are collected in m_ItemObjList. SetInfo does not release earlier
 * ones itself; Reset returns them to the pool. A click on the claim button calls the caller's
 * action only while the stored status is 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MasterClass;
using ElneRo;
using ENUM;

public class EventBossMission_OneSlot : MonoBehaviour, IReset
{
    public Text nameText;
    public Text progressText;
    public Image expImage;

    public GameObject itemObj;
    public GameObject receiveBtn;
    public GameObject limitedObj;
    public GameObject expObj;

    public ScrollRect scrollRect;

    private UnityAction m_Action;

    private const string OBJ_NAME = "EventBossMission_OneSlot_Obj";
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    private int m_Status;

    public void SetInfo(Popup_EventBossMission.Mission data, Mission_Data masterData, Cmn_Reward_Data.Reward_List_Data[] rewardList, Event_Boss_Data eventBossClassData, UnityAction action)
    {
        m_Action = action;

        string name = string.Empty;
        APIClass.Event_Lobby_Icon_List iconData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Lobby_Icon_List();
        // Only these three name keys are handled, and any other key leaves the title empty. The
        // first key also embeds the localized text of the "event_boss" lobby icon.
        switch(masterData.name)
        {
            case "019000284":
                name = Localization.GetString(masterData.name, Localization.GetString(iconData.lobby_icons["event_boss"].icon_text), masterData.threshold);
                break;
            case "019000285":
            case "019000286":
                name = Localization.GetString(masterData.name, masterData.threshold);
                break;
        }
        nameText.text = name;

        expObj.SetActive(masterData.show_volume);
        if(masterData.show_volume)
        {
            string progress = Localization.GetString("019000052");
            string rate = string.Format("{0}/{1}", data.mission_value, masterData.threshold);
            // Status 2 gets no suffix; every other status appends the same localized suffix.
            string statusText = data.status != 2 ? Localization.GetString("041000302") : string.Empty;
            progressText.text = progress + rate + statusText;

            // Progress over threshold, so 3 of 10 gives 0.3. Unity clamps fillAmount to 0..1, so
            // progress past the threshold shows a full bar.
            expImage.fillAmount = (float)data.mission_value / (float)masterData.threshold;
        }

        // The status is kept because OnClick checks it again later.
        m_Status = data.status;

        Text buttonText = Utility.GetComponent<Text>(receiveBtn, "Btn_Text");
        // Status 1 gets one label and white text. Every other status gets a second label and grey
        // text.
        buttonText.text = m_Status == 1 ? Localization.GetString("005000026") : Localization.GetString("019000053");
        Color buttonTextColor = m_Status == 1 ? Color.white : Color.grey;
        Utility.SetColor(receiveBtn.transform, buttonTextColor);

        // The button shows for status 1 or 3. The limited marker needs the button hidden and
        // refresh_type 1, so the two never show together.
        receiveBtn.SetActive(m_Status == 1 || m_Status == 3);
        limitedObj.SetActive(m_Status != 1 && m_Status != 3 && masterData.refresh_type == 1);

        GameObject redpointObj = Utility.GetGameObject(receiveBtn, "RedPoint_Image");
        redpointObj.SetActive(m_Status == 1);
        
        foreach(Cmn_Reward_Data.Reward_List_Data data2 in rewardList)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, itemObj, m_ItemObjList);
            Item_OneSlot itemSlot = obj.GetComponent<Item_OneSlot>();
            
            // Only reward type 2 gets long-press details. Item types 6 and 4 also pass their
            // level.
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

        // Horizontal scrolling is enabled only when there are more than five rewards.
        scrollRect.horizontal = rewardList.Length > 5;

        EventListenerScroll eventListener = EventListenerScroll.Get(receiveBtn);
        eventListener.onClick = OnClick;
    }

    private void OnClick(GameObject obj)
    {
        // A grey status-3 button is visible but does nothing here, because only status 1 runs the
        // action.
        if(obj == receiveBtn && m_Status == 1)
        {
            if(m_Action != null)
            {
                m_Action();
            }
        }
    }

    public void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_ItemObjList);
    }
}
