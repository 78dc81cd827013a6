/*
 * Shows a single-purchase reward event: a titled banner downloaded from a URL, a countdown, a
 * button leading to the in-app purchase panel, and one pooled slot for each entry of the cached
 * cost reward list. Data is read from GameAPI's cached response, which GetDataFromServer requests
 * before Initial builds the slots. Each slot receives this component, and ReSortOneSlot reorders
 * the slots in the hierarchy by status and then amount. Update refreshes the countdown every frame
 * and asks the main event panel to reset its tabs once time runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using UnityEngine.Events;

public class Event_OneTimesPurchase : EventInfo, IReset, IInitial
{
    public GameObject eventOneTimesPurchaseOneSlotObj;
    public GameObject gotoPurchaseBtnObj;
    public GameObject helpBtnObj;
    public Image bannerImage;
    public Text titleText;
    public Text hintText;
    public Text gotoPurchaseText;
    public Text remainingTimeText;

    List<GameObject> m_EventOneTimesPurchaseObjList = new List<GameObject>();
    readonly string EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG = "EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG";

    APIClass.Event_Get_Cost_Reward_List.Single_Cost_Activity_Data oneTimesPurchaseData
    {
        get
        {
            // Only the single_cost_activity_data part of the response is used, and it is fetched
            // anew on every access.
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Cost_Reward_List().single_cost_activity_data;
        }
    }

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(gotoPurchaseBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        // Played before the branch, so a click on either registered button makes the sound.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

        if (clickedObj == gotoPurchaseBtnObj)
        {
            // Opens the main IAP panel on its IAP tab with no delay.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP, 0f);
        }
        else if (clickedObj == helpBtnObj)
        {


            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information,oneTimesPurchaseData.help);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }

    public void Reset()
    {
        bannerImage.sprite = null;
        // Kept transparent until the download callback in SetBanner restores alpha.
        bannerImage.transform.SetAlpha(0);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG, m_EventOneTimesPurchaseObjList);
    }

    public void Initial(params object[] data)
    {
        Reset();

        SetBanner();
        CreateOneSlotObjsAndSetInfo();
    }

    void CreateOneSlotObjsAndSetInfo()
    {
        foreach (string key in oneTimesPurchaseData.activity_reward_list.Keys)
        {
            GameObject tempObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG, eventOneTimesPurchaseOneSlotObj, m_EventOneTimesPurchaseObjList);
            // Passes this component to the slot along with the event identifiers and the reward
            // key.
            tempObj.GetComponent<Event_OneTimesPurchase_OneSlot>().SetInfo(event_type, event_id, key, gameObject.GetComponent<Event_OneTimesPurchase>());
            tempObj.SetActive(true);
        }
    }

    void SetBanner()
    {
        // banner_title is used as a localization key, not as display text.
        titleText.text = Localization.GetString(oneTimesPurchaseData.banner_title);
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(oneTimesPurchaseData.activity_img_url, bannerImage, () =>
        {
           bannerImage.transform.SetAlpha(1);
        });
    }

    void SetUILocalizationLabel()
    {
        hintText.text = Localization.GetString("041000016");
        gotoPurchaseText.text = Localization.GetString("041000014");
    }

    void Update()
    {
        CheckTimeLeft();
    }

    public void ReSortOneSlot()
    {
        // Sort key is receiving_status times 10000000 plus amount, so status decides first and
        // amount breaks ties while amount stays below 10000000. Example: status 1 with amount 500
        // gives 10000500, which sorts before status 3 with amount 100 at 30000100.
        m_EventOneTimesPurchaseObjList.Sort((GameObject frontObj, GameObject secondObj) =>
        {
            return (frontObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.receiving_status * 10000000 + frontObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.amount)
            .CompareTo(secondObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.receiving_status * 10000000 + secondObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.amount);
        });

        int index = 0;
        // Sorting the list alone moves nothing on screen. Assigning sibling indices in list order
        // applies the new order to the layout.
        foreach (GameObject obj in m_EventOneTimesPurchaseObjList)
        {
            obj.transform.SetSiblingIndex(index);
            index++;
        }
    }

    void CheckTimeLeft()
    {
        // Nothing is updated while no data is cached or the end time is zero.
        if (oneTimesPurchaseData != null && oneTimesPurchaseData.activity_end_at != 0)
        {
            CLASS.TimeLeftInfo _timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(oneTimesPurchaseData.activity_end_at);
            if (_timeLeftInfo.timeOut)
            {
                // Repeats every frame while timed out, and the main panel decides what happens to
                // the tabs.
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).ResetTabs(false, event_id);
            }
            else
            {
                remainingTimeText.text = string.Format(Localization.GetString("041000001"), _timeLeftInfo.displayString);
            }
        }
    }

    public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Cost_Reward_List(event_id,
            (bool isSuccess, int errorCode, object userData) =>
            {
                // postSuccessAction runs only on success. postCompleteAction always runs
                // afterwards, including on failure.
                if (isSuccess)
                {
                    postSuccessAction();
                }
                postCompleteAction();
            });
    }

    public override bool NeedPostToServerClearRedPoint()
    {
        // Starts true, so an empty list allows clearing. Any reward still waiting to be received
        // keeps the red point; unlike the ranking event, the reward type is not checked.
        bool _clearRedPoint = true;
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Cost_Reward_List().single_cost_activity_data.activity_reward_list.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Cost_Reward_List().single_cost_activity_data.activity_reward_list[key].receiving_status == (int)ENUM.SingleCostRewardButtonStatus.WAIT_FOR_RECEIVE)
            {
                _clearRedPoint = false;
                break;
            }
        }

        return _clearRedPoint;
    }
}
