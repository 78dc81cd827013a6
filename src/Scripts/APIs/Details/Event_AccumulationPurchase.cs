/*
 * Shows the accumulated-purchase event page: a banner with title, total and downloaded image, a
 * countdown, help and purchase buttons, and one pooled Event_AccumulationPurchase_OneSlot row per
 * activity. GetDataFromServer fills the GameAPI cost reward cache, and Initial then rebuilds the
 * banner and rows from it, so the fetch has to succeed before Initial. Rows hold a reference back
 * here and call ReSortOneSlot after a receive. Update refreshes the countdown each frame and asks
 * Event_Main to reset tabs once the end time passes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 文件名稱:Event_AccumulationPurchase
/// 摘 要:關於事件---累績購買(股千再刷)
/// </summary>
public class Event_AccumulationPurchase : EventInfo, IReset, IInitial
{
    // 累積購買任務slot物件
    public GameObject eventAccumulationPurchaseOneSlotObj;
    // 購買按鈕prefab
    public GameObject gotoPurchaseBtnObj;
    // 說明按鈕prefab
    public GameObject helpBtnObj;
    // banner圖片
    public Image bannerImage;
    // banner title
    public Text titleText;
    // hint
    public Text hintText;
    // 累積購買金幣數
    public Text totalAccumulationQuartzText;
    // gotoPurchase上的文字
    public Text gotoPurchaseText;
    // 剩餘時間文字
    public Text remainingTimeText;
    /// <summary>
    /// 用來放累積購買任務slot的列表，用以弄成Pool管理
    /// </summary>
    private List<GameObject> m_EventAccumulationPurchaseObjList = new List<GameObject>();
    /// <summary>
    /// 累積購買任務slot的TAG，用以弄成Pool管理
    /// </summary>
    readonly string EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG = "EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG";
    /// <summary>
    /// 取得累積購買的所有資料
    /// </summary>
    private APIClass.Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data accumulationPurchaseData
    {
        // Read straight from the GameAPI cache on every access, so it reflects the last successful
        // GetDataFromServer.
        get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Cost_Reward_List().grand_total_cost_activity_data; }
    }

    private void Awake()
    {
        // 注冊按鈕事件
        RegisterBtnsEvent();

        // 設置文字多國語系文字;
        SetUILocalizationLabel();
    }

    /// <summary>
    /// 按鈕事件注冊
    /// </summary>
    private void RegisterBtnsEvent()
    {
        #region button
        // Both buttons share one handler, which tells them apart by the clicked object.
        EventListener.Get(gotoPurchaseBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
        #endregion
    }

    /// <summary>
    /// 按鈕事件處理
    /// </summary>
    /// <param name="clickedObj"></param>
    public void OnClickFunction(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (clickedObj == gotoPurchaseBtnObj)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new object[] { IAP_Main.Type.IAP });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
        }else if (clickedObj == helpBtnObj)
        {
            // Passes the event's help text from the cached data to the Information pop-up;
            // SetPopPanelInfo must come before ShowPopPanel.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, new object[] { accumulationPurchaseData.help});
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }

    }

    /// <summary>
    /// 清除暫存資料
    /// </summary>
    public void Reset()
    {
        // The banner is cleared and made fully transparent until the next download callback sets
        // alpha back to 1, so a stale image isn't shown while loading.
        bannerImage.sprite = null;
        Utility.SetAlpha(bannerImage.transform, 0);
        // Returns all rows to the pool, so a later Initial rebuilds them instead of appending to
        // old ones.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG, m_EventAccumulationPurchaseObjList);
    }

    /// <summary>
    /// 初始設定
    /// </summary>
    /// <param name="data"></param>
    public void Initial(params object[] data)
    {
        // Reset runs first, so calling Initial again replaces the rows and banner rather than
        // adding to them.
        Reset();

        SetBanner();

        //根據server回傳的獎勵資料,生成Oneslot的任務
        CreateOneSlotObjsAndSetInfo();
    }

    /// <summary>
    /// 開啟累積任務OneSlot物件
    /// </summary>
    private void CreateOneSlotObjsAndSetInfo()
    {
        // One row per activity key, spawned in the order Keys enumerates; no sorting is applied
        // here, only later through ReSortOneSlot after a receive.
        foreach (var activity in accumulationPurchaseData.activity_reward_list.Keys)
        {
            //獲得累積購買任務slot object
            var eventAccumulationPurchaseOneSlot = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG, eventAccumulationPurchaseOneSlotObj, m_EventAccumulationPurchaseObjList);
            //設定累積購買任務slot object OneSlot資訊
            eventAccumulationPurchaseOneSlot.GetComponent<Event_AccumulationPurchase_OneSlot>().SetInfo(event_type, event_id, activity, this.gameObject.GetComponent<Event_AccumulationPurchase>());
            eventAccumulationPurchaseOneSlot.SetActive(true);
        }
    }
    /// <summary>
    /// 設定上方Banner
    /// </summary>
    private void SetBanner()
    {
        // banner_title is a localization key, not display text.
        titleText.text = Localization.GetString(accumulationPurchaseData.banner_title);
        totalAccumulationQuartzText.text = accumulationPurchaseData.sum_cost_quantity.ToString();
        // The image loads asynchronously; only its callback raises the alpha that Reset set to 0.
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(accumulationPurchaseData.activity_img_url, bannerImage, () =>
        {
            Utility.SetAlpha(bannerImage.transform, 1);
        });
    }

    /// <summary>
    /// 設置文字多國語系文字
    /// </summary>
    private void SetUILocalizationLabel()
    {
        hintText.text = Localization.GetString("041000018");
        gotoPurchaseText.text = Localization.GetString("041000014");
    }

    /// <summary>
    /// Runs every frame while the page is active, keeping the countdown text current.
    /// </summary>
    private void Update()
    {
        CheckTimeLeft();
    }

    /// <summary>
    /// 依據獎勵領取狀態來排序oneslot
    /// </summary>
    public void ReSortOneSlot()
    {
        // Key is receiving_status * 10000000 + amount. Example: status 1 with amount 3000 gives
        // 10003000 and status 3 with amount 500 gives 30000500, so claimable rows come first and
        // ties sort by ascending amount. This holds while amounts stay below 10000000.
        m_EventAccumulationPurchaseObjList.Sort((frontObj, secondObj) => (frontObj.GetComponent<Event_AccumulationPurchase_OneSlot>().accumulationPurchaseRewardData.receiving_status * 10000000 + frontObj.GetComponent<Event_AccumulationPurchase_OneSlot>().accumulationPurchaseRewardData.amount).CompareTo(secondObj.GetComponent<Event_AccumulationPurchase_OneSlot>().accumulationPurchaseRewardData.receiving_status * 10000000 + secondObj.GetComponent<Event_AccumulationPurchase_OneSlot>().accumulationPurchaseRewardData.amount));
        var sortIndex = 0;
        foreach (var eventAccumulationConsumption in m_EventAccumulationPurchaseObjList)
        {
            // Sibling order follows the sorted list, so the layout displays rows in the new order.
            eventAccumulationConsumption.transform.SetSiblingIndex(sortIndex);
            sortIndex++;
        }
    }

    void CheckTimeLeft()
    {
        // No countdown without data or with an end time of 0.
        if (accumulationPurchaseData == null || accumulationPurchaseData.activity_end_at == 0)
            return;

        CLASS.TimeLeftInfo info = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(accumulationPurchaseData.activity_end_at);

        // Once the end time passes, Event_Main is asked to reset its tabs with this event id, and
        // the countdown text is left as it was.
        if (info.timeOut)
        {
            var refreshEvent = event_id;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).ResetTabs(false, refreshEvent);
            return;
        }

        remainingTimeText.text = string.Format(Localization.GetString("041000001"), info.displayString); // 剩餘時間{0}
    }

    /// <summary>
    /// postSuccessAction runs only when the request succeeds; postCompleteAction runs in both cases
    /// and comes after the success action.
    /// </summary>
    public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Grand_Total_Cost_Reward_List(event_id,
        (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                postSuccessAction();
            }
            postCompleteAction();
        });
    }
    /// <summary>
    /// Returns false as soon as any activity is still waiting to be received; it returns true
    /// otherwise, including when the list is empty.
    /// </summary>
    public override bool NeedPostToServerClearRedPoint()
    {
        var result = true;
        foreach (var activity in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Cost_Reward_List().grand_total_cost_activity_data.activity_reward_list.Keys)
        {
            // 1: 待領取
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Cost_Reward_List().grand_total_cost_activity_data.activity_reward_list[activity].receiving_status == 1)
            {
                result = false;
                break;
            }
        }
        return result;
    }
}
