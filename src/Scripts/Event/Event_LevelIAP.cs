/*
 * Level-reward event tab: it spawns one pooled slot per entry of the level-activity list cached by
 * GameAPI, and swaps the event's main title for its own while shown. Each slot receives the event
 * type, event id, its key and this component. CheckAllLvRewardReceived resets the event tabs once
 * every entry is received, and NeedPostToServerClearRedPoint reports whether any reward is still
 * claimable.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Event_LevelIAP : EventInfo, IReset, IInitial
{
    public GameObject eventMainTitleNodeObj;
    public GameObject titleNodeObj;
    public Text titleText;
    public GameObject eventLevelIAPOneSlotObj;
    private List<GameObject> m_eventLevelIAPObjList = new List<GameObject>();
    private readonly string EVENT_LEVEL_IAP_ONESLOT_OBJECT_TAG = "EVENT_LEVEL_IAP_ONESLOT_OBJECT_TAG";
    public GameObject helpBtnObj;

    /// <summary>
    /// Reads GameAPI's cached response on every access, so the latest server data is always used.
    /// </summary>
    APIClass.Event_Get_Activity_Lv_List eventActivityLvData{
        get{
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Lv_List();
        }
    }

    private void Awake()
    {
        SetUILocalizationLabel();
        RegisterBtnsEvent();
    }

    private void RegisterBtnsEvent()
    {
        EventListener btnListener;
        btnListener = EventListener.Get(helpBtnObj);
        btnListener.onClick = ClickHelp;
    }

    public void ClickHelp(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, eventActivityLvData.help);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }

    /// <summary>
    /// Shows the shared main title again and hides this tab's own title; Initial flips both back
    /// after calling this.
    /// </summary>
    public void Reset()
    {
        eventMainTitleNodeObj.SetActive(true);
        titleNodeObj.SetActive(false);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_LEVEL_IAP_ONESLOT_OBJECT_TAG, m_eventLevelIAPObjList);
    }

    public void Initial(params object[] data)
    {
        // Reset runs first so slots from an earlier Initial are returned to the pool before new
        // ones spawn.
        Reset();
        eventMainTitleNodeObj.SetActive(false);
        titleNodeObj.SetActive(true);
        CreateOneSlotObjsAndSetInfo();
    }

    void CreateOneSlotObjsAndSetInfo()
    {
        foreach (var storeKey in eventActivityLvData.list.Keys)
        {
            GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_LEVEL_IAP_ONESLOT_OBJECT_TAG, eventLevelIAPOneSlotObj, m_eventLevelIAPObjList);
            item.GetComponent<Event_LevelIAP_OneSlot>().SetInfo(this.event_type, this.event_id, storeKey, this.gameObject.GetComponent<Event_LevelIAP>());
            item.SetActive(true);
        }
    }

    void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("041000071");
    }

    /// <summary>
    /// Returns false at the first entry not yet received. Only when every entry is received, which
    /// includes an empty list, does it ask Event_Main to reset its tabs for this event and return
    /// true.
    /// </summary>
    public bool CheckAllLvRewardReceived()
    {
        foreach (var key in eventActivityLvData.list.Keys)
        {
            if(eventActivityLvData.list[key].receiving_status != (int)ENUM.REWARD_STATUS.RECEIVED)
            {
                return false;
            }
        }
        Event_Main eventMainScript = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event,ENUM.PanelType.Main);
        string eventId = event_id;
        eventMainScript.ResetTabs(false, eventId);
        return true;
    }
    public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
    {
      
        // postCompleteAction always runs; on success it runs after postSuccessAction.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Activity_Lv_List(this.event_id, delegate (bool isSuccess, int errorCode, object userData) { 
            if (isSuccess) {
              postSuccessAction();
            }
            postCompleteAction(); 
        });
    }

    /// <summary>
    /// Returns false when at least one entry's status is RECEIVABLE and true otherwise, including
    /// for an empty list.
    /// </summary>
    public override bool NeedPostToServerClearRedPoint()
    {
        bool needPostToServerClearRedPoint = true;
        foreach (var activityStoreKey in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Lv_List().list.Keys)
        {
            if(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Lv_List().list[activityStoreKey].receiving_status == (int)ENUM.REWARD_STATUS.RECEIVABLE)
            {
                needPostToServerClearRedPoint = false;
                break;
            }
        }
        return needPostToServerClearRedPoint;
    }
}
