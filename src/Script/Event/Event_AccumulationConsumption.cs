/*
 * Event tab for cumulative consumption rewards. Initial despawns old slots and clears the banner.
 * It then asks the server for this event's reward list, and its callback fills the banner and
 * spawns one pooled slot per stage. All data is read through a property that asks GameAPI for its
 * stored response on every access. Update refreshes the countdown each frame and, once time runs
 * out, asks Event_Main to reset its tabs. ReSortOneSlot reorders the slots by status and amount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using CLASS;

public class Event_AccumulationConsumption : EventInfo, IReset, IInitial {

    public GameObject eventAccumulationConsumptionOneSlotObj;

    public GameObject gotoPurchaseBtnObj;
    public GameObject helpBtnObj;

    public Image bannerImage;

    public Text titleText;
    public Text accumulateQuartzCostTitleText;
    public Text accumulateQuartzCostValueText;
    public Text gotoPurchaseText;
    public Text remainingTimeText;

    private List<GameObject> m_EventAccumulationConsumptionObjList = new List<GameObject>();
    /// <summary>
    /// Pool tag shared by spawning in CreateOneSlotObjsAndSetInfo and despawning in Reset.
    /// </summary>
    private readonly string EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG = "EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG";

    /// <summary>
    /// Fetched anew on every access with no local copy, so it always reflects the latest response
    /// stored in GameAPI.
    /// </summary>
    private APIClass.Event_Get_Grand_Total_Comsume_Reward_List.Grand_Total_Comsume_Activity_Data accumulationConsumptionData { get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Comsume_Reward_List().grand_total_comsume_activity_data; } }

    void Awake() {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent() {
        EventListener.Get(gotoPurchaseBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj) {
        // The sound plays for every click, before the target button is checked.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (clickedObj == gotoPurchaseBtnObj) {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
        }
        else if (clickedObj == helpBtnObj) {
            // The event's help text is passed to the Information popup before it is shown.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, accumulationConsumptionData.help);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }

    public void Reset() {
        bannerImage.sprite = null;
        // The banner stays invisible until SetBanner's download callback sets its alpha back to 1.
        bannerImage.transform.SetAlpha(0f);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG, m_EventAccumulationConsumptionObjList);
    }

    public void Initial(params System.Object[] data) {
        // Reset runs first so that a repeated Initial does not leave slots from an earlier call.
        Reset();
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Grand_Total_Comsume_Reward_List(event_id, (isSuccess, errorCode, userData) => {
            SetBanner();
            CreateOneSlotObjsAndSetInfo();
        });
    }

    private void CreateOneSlotObjsAndSetInfo() {
        foreach (string stage in accumulationConsumptionData.activity_reward_list.Keys) {
            GameObject _eventAccumulationConsumptionObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG, eventAccumulationConsumptionOneSlotObj, m_EventAccumulationConsumptionObjList);
            // Each slot gets the event type, id and its stage key, plus this component as a
            // reference back to the tab.
            _eventAccumulationConsumptionObj.GetComponent<Event_AccumulationConsumption_OneSlot>().SetInfo(event_type, event_id, stage, this.gameObject.GetComponent<Event_AccumulationConsumption>());
            _eventAccumulationConsumptionObj.SetActive(true);
        }
    }

    private void SetBanner() {
        titleText.text = Localization.GetString(accumulationConsumptionData.banner_title);
        accumulateQuartzCostValueText.text = accumulationConsumptionData.sum_comsume_quantity.ToString();
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(accumulationConsumptionData.activity_img_url, bannerImage, () => {
            bannerImage.transform.SetAlpha(1f);
        });
    }

    private void SetUILocalizationLabel() {
        accumulateQuartzCostTitleText.text = Localization.GetString("041000013");
        gotoPurchaseText.text = Localization.GetString("041000014");
    }

    void Update() {
        CheckTimeLeft();
    }

    public void ReSortOneSlot() {
        // Sort key is receiving_status * 10,000,000 + amount, so status orders first while amount
        // stays below 10,000,000. For example, status 0 with amount 5000 gives 5000, and status 1
        // with amount 100 gives 10,000,100, so the status-0 slot comes first and amounts rise
        // within each status.
        m_EventAccumulationConsumptionObjList.Sort((GameObject frontObj, GameObject secondObj) => (frontObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.receiving_status * 10000000 + frontObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.amount).CompareTo(secondObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.receiving_status * 10000000 + secondObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.amount));
        int siblingIndex = 0;
        foreach (GameObject _eventAccumulationConsumptionObj in m_EventAccumulationConsumptionObjList) {
            // Sibling indices follow the sorted list, so the layout shows the slots in that order.
            _eventAccumulationConsumptionObj.transform.SetSiblingIndex(siblingIndex);
            siblingIndex++;
        }
    }

    private void CheckTimeLeft() {
        // Shows no countdown until the data has arrived, or when the end time is 0.
        if(accumulationConsumptionData != null && accumulationConsumptionData.activity_end_at != 0) {
            TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(accumulationConsumptionData.activity_end_at);
            if (timeLeftInfo.timeOut) {
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).ResetTabs(false, event_id);
            }
            else {
                remainingTimeText.text = string.Format(Localization.GetString("041000001"), timeLeftInfo.displayString);
            }
        }
    }

    public override void GetDataFromServer(UnityEngine.Events.UnityAction postCompleteAction, UnityEngine.Events.UnityAction postSuccessAction) {
        // postSuccessAction runs only on success, and postCompleteAction runs after it in every
        // case.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Grand_Total_Comsume_Reward_List(event_id, (isSuccess, errorCode, userData) => {
            if(isSuccess)
                postSuccessAction();
            postCompleteAction();
        });
    }

    public override bool NeedPostToServerClearRedPoint() {
        // Returns false as soon as any stage has receiving_status 1, and true when none has or
        // when the list is empty.
        bool postToServer = true;
        foreach (string stage in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Comsume_Reward_List().grand_total_comsume_activity_data.activity_reward_list.Keys) {
            if(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Comsume_Reward_List().grand_total_comsume_activity_data.activity_reward_list[stage].receiving_status == 1) {
                postToServer = false;
                break;
            }
        }
        return postToServer;
    }
}
