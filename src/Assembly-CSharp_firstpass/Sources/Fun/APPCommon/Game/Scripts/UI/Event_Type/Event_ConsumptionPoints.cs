/*
 * Shows a consumption-points event page. It loads the event's data through GameAPI, fills the
 * title, point balance and downloaded banner, then spawns one pooled slot for each key in
 * activity_reward_list. The consumptionPointsData property reads GameAPI's cached response on
 * every access, and that is the same object the slots edit after a purchase. After Initial, Update
 * checks the end time each frame and hands control to the Event_Main panel once time is up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ENUM;
using CLASS;
using APIClass;
using ElneRo;

public class Event_ConsumptionPoints : EventInfo, IReset, IInitial
{
    public GameObject helpBtnObj;
    public GameObject pointObj;
    public Text pointTitleText;

    public Text titleText;

    public Text remainingTimeText;

    public Image bannerImage;

    public GameObject eventConsumptionPointsOneSlotObj;
    /// <summary>
    /// Slots spawned by CreateOneSlotObjsAndSetInfo; Reset returns all of them to the pool under
    /// the tag below.
    /// </summary>
    private List<GameObject> m_EventConsumptionPointsObjList = new List<GameObject>();
    readonly private string EVENT_CONSUMPTION_POINTS_ONESLOT_OBJECT_TAG = "EVENT_CONSUMPTION_POINTS_ONESLOT_OBJECT_TAG";

    /// <summary>
    /// Not stored, so point deductions that slots write into GameAPI's cached data appear here when
    /// RefreshPoint runs.
    /// </summary>
    private Event_Consumption_Points_List.Consumption_Points_Data consumptionPointsData
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Consumption_Points_List().consumption_points_data;
        }
    }

    void Awake()
    {
        RegisterBtnsEvent();
        SetLocalization();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    private void SetLocalization()
    {
        pointTitleText.text = Localization.GetString("041000608");
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, consumptionPointsData.help);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
        }
    }


    public void Initial(params object[] data)
    {
        // Resets first so a repeated Initial replaces the previous slots instead of adding more.
        Reset();

        MonoBehaviourSingleton<GameAPI>.Instance.Event_Consumption_Points_List(base.event_id, (isSuccess, errorCode, userData) =>
        {
            SetBanner();
            CreateOneSlotObjsAndSetInfo();
        });
    }

    public void Reset()
    {
        bannerImage.sprite = null;
        // The banner stays invisible until SetBanner's download callback sets alpha back to 1.
        Utility.SetAlpha(bannerImage.transform, 0f);

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_CONSUMPTION_POINTS_ONESLOT_OBJECT_TAG, m_EventConsumptionPointsObjList);
    }
    public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
    {
        // postSuccessAction runs only when the request succeeds, and postCompleteAction runs
        // afterwards in both cases.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Consumption_Points_List(base.event_id, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                postSuccessAction();
            }
            postCompleteAction();
        });
    }


    void SetBanner()
    {
        RefreshPoint();

        titleText.text = Localization.GetString(consumptionPointsData.title);
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(consumptionPointsData.activity_img_url, bannerImage, () =>
        {
            Utility.SetAlpha(bannerImage.transform, 1f);
        });
    }

    void Update()
    {
        //Check time
        CheckTimeLeft();
    }

    void CheckTimeLeft()
    {
        // This runs every frame, so it skips while the data is missing, for example before the
        // first response, or while no end time is set.
        if (!(consumptionPointsData != null && consumptionPointsData.activity_end_at != 0))
            return;

        var result = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(consumptionPointsData.activity_end_at);
        // On expiry the Event_Main panel resets its tabs for this event id, and the countdown text
        // is no longer updated.
        if (result.timeOut)
        {
            var script = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main);
            var id = event_id;
            script.ResetTabs(false, id);
            return;
        }
        else
        {
            remainingTimeText.text = string.Format(Localization.GetString("041000001"),  result.displayString);
        }
    }

    void CreateOneSlotObjsAndSetInfo()
    {
        foreach (var key in consumptionPointsData.activity_reward_list.Keys)
        {
            var eventConsumptionPoints = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_CONSUMPTION_POINTS_ONESLOT_OBJECT_TAG, eventConsumptionPointsOneSlotObj, m_EventConsumptionPointsObjList);

            // A pooled slot reused after a sold-out state may still hold a confirm button lowered
            // by 12. Restoring the template position before SetInfo means the slot's first
            // RefreshUI records the correct base.
            var oriConfirmBtnPosition = eventConsumptionPointsOneSlotObj.transform.Find("ConfirmButton").localPosition;
            var scriptConfirmBtnPosition = eventConsumptionPoints.transform.Find("ConfirmButton");
            scriptConfirmBtnPosition.localPosition = oriConfirmBtnPosition;
            eventConsumptionPoints.GetComponent<Event_ConsumptionPoints_OneSlot>().SetInfo(event_type, event_id, key);
            eventConsumptionPoints.SetActive(true);
        }
    }

    public void RefreshPoint()
    {
        // Display is capped at 9999999: a balance of 10000000 shows 9999999, and 42 shows 42.
        Utility.GetComponent<Text>(pointObj, "Point_Text").text = consumptionPointsData.point_quantity < 9999999 ? consumptionPointsData.point_quantity.ToString() : "9999999";
    }
}
