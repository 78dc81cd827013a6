/*
 * Shows a continuous-purchase event panel with one tab per purchase grade and, under the selected
 * tab, one pooled slot per day. Initial clears the panel, shows the title, spawns the tabs and
 * selects the first grade. Tab clicks go through OnClickFunction to ChangeTab, which restyles the
 * tabs and rebuilds the day slots. All data is read through GameAPI's getter. GetDataFromServer
 * requests that data, and RefreshTabRedPoint updates it when a grade has no day left with
 * receiving status 1.
 */
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Event_ContinuousPurchase : EventInfo, IReset, IInitial
{
    public GameObject eventMainTitleNodeObj;
    public GameObject titleNodeObj;
    public Text titleText;
    public GameObject eventContinuousPurchaseOneSlotObj;
    public GameObject eventContinuousPurchaseTabObj;
    public GameObject helpBtnObj;
    /// <summary>
    /// Holds the spawned day slots so they can be despawned under this pool tag on reset or tab
    /// change. The tab list on the next line works the same way for tabs.
    /// </summary>
    private List<GameObject> m_EventContinuousPurchaseObjList = new List<GameObject>(); readonly string EVENT_CONTINUOUS_PURCHASE_ONESLOT_OBJECT_TAG = "EVENT_CONTINUOUS_PURCHASE_ONESLOT_OBJECT_TAG";
    private List<GameObject> m_EventContinuousPurchaseTabObjList = new List<GameObject>(); readonly string EVENT_CONTINUOUS_PURCHASE_TAB_OBJECT_TAG = "EVENT_CONTINUOUS_PURCHASE_TAB_OBJECT_TAG";
    /// <summary>
    /// Name of the selected tab, which is also its grade key. Reset empties it so the first
    /// ChangeTab after Initial is not skipped by the early return.
    /// </summary>
    private string lastClickedTabName = string.Empty;

    /// <summary>
    /// Fetched from GameAPI on every access rather than stored here, so each read sees whatever
    /// GameAPI holds at that moment.
    /// </summary>
    private APIClass.Event_Get_Continuous_Trade_List continuousPurchaseData
    {
        get { return GameAPI.Instance.GetEvent_Get_Continuous_Trade_List(); }
    }

    void Awake()
    {
        RegisterBtnsEvent();
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        // A tab is recognised by its parent being named Tabs. Such a click plays the tab sound and
        // passes the tab's name, which CreateTabObjsAndSetInfo set to its grade key.
        AudioManager.Instance.PlayEffect(
            clickedObj.transform.parent.name == "Tabs" ?
            CONST.SE_Tab : CONST.SE_Common);

        if (clickedObj.transform.parent.name == "Tabs")
        {
            ChangeTab(clickedObj.name);
        }
        else if (clickedObj == helpBtnObj)
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, new object[] { continuousPurchaseData.help });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }

    public void Reset()
    {
        lastClickedTabName = string.Empty;
        eventMainTitleNodeObj.SetActive(true);
        titleNodeObj.SetActive(false);
        PoolManager.Instance.DespawnList(EVENT_CONTINUOUS_PURCHASE_TAB_OBJECT_TAG, m_EventContinuousPurchaseTabObjList);
        PoolManager.Instance.DespawnList(EVENT_CONTINUOUS_PURCHASE_ONESLOT_OBJECT_TAG, m_EventContinuousPurchaseObjList);
    }

    public void Initial(params object[] data)
    {
        // Reset runs first so tabs and slots from an earlier opening return to the pool before new
        // ones spawn.
        Reset();
        SetTitle();
        CreateTabObjsAndSetInfo();
        // Selects the first grade key in enumeration order. The list must hold at least one grade,
        // since First throws on an empty sequence.
        ChangeTab(continuousPurchaseData.list.Keys.First());
    }

    void ChangeTab(string purchaseGradeKey)
    {
        // Clicking the tab that is already selected does nothing, so the slots are not rebuilt.
        if (lastClickedTabName == purchaseGradeKey) return;

        // One pass turns the previous tab off and the new tab on. lastClickedTabName is only
        // updated at the end, so the old tab can still be matched here.
        foreach (GameObject tabObj in m_EventContinuousPurchaseTabObjList)
        {
            if (tabObj.name == lastClickedTabName)
            {
                tabObj.GetComponent<Text>("Text").color = Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
                tabObj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
            }

            if (tabObj.name == purchaseGradeKey)
            {
                tabObj.GetComponent<Text>("Text").color = Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR);
                tabObj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME);
            }
        }

        CreateOneSlotObjsAndSetInfo(purchaseGradeKey);
        lastClickedTabName = purchaseGradeKey;
    }

    void CreateTabObjsAndSetInfo()
    {
        foreach (string purchaseGradeKey in continuousPurchaseData.list.Keys)
        {
            GameObject tabObj = PoolManager.Instance.SpawnInList(EVENT_CONTINUOUS_PURCHASE_TAB_OBJECT_TAG, eventContinuousPurchaseTabObj, m_EventContinuousPurchaseTabObjList);
            EventListener.Get(tabObj).onClick = OnClickFunction;
            tabObj.name = purchaseGradeKey;
            // The red dot starts from the grade's spot flag, which RefreshTabRedPoint may later
            // clear.
            tabObj.transform.Find("RedPoint_Image").gameObject.SetActive(continuousPurchaseData.list[purchaseGradeKey].spot);
            tabObj.GetComponent<Text>("Text").text = string.Format(Localization.GetString("041000065"), purchaseGradeKey);
            tabObj.GetComponent<Text>("Text").color = Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
            tabObj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
            tabObj.SetActive(true);
        }
    }

    void SetTitle()
    {
        eventMainTitleNodeObj.SetActive(false);
        titleNodeObj.SetActive(true);
        SetUILocalizationLabel();
    }

    void CreateOneSlotObjsAndSetInfo(string purchaseGradeKey)
    {
        // Old slots are despawned first; otherwise each tab switch would add its days on top of
        // the previous grade's slots.
        PoolManager.Instance.DespawnList(EVENT_CONTINUOUS_PURCHASE_ONESLOT_OBJECT_TAG, m_EventContinuousPurchaseObjList);
        // Zero-based position of each day in the day dictionary's enumeration order; for example,
        // the third day key gets 2.
        int dayIndex = 0;

        foreach (string dayKey in continuousPurchaseData.list[purchaseGradeKey].day.Keys)
        {
            GameObject oneSlotObj = PoolManager.Instance.SpawnInList(EVENT_CONTINUOUS_PURCHASE_ONESLOT_OBJECT_TAG, eventContinuousPurchaseOneSlotObj, m_EventContinuousPurchaseObjList);

            // Passes this panel's own component along with the event type, id, day key and grade.
            oneSlotObj.GetComponent<Event_ContinuousPurchase_OneSlot>().SetInfo(
                event_type,
                event_id,
                dayKey,
                gameObject.GetComponent<Event_ContinuousPurchase>(),
                dayIndex,
                purchaseGradeKey);

            oneSlotObj.SetActive(true);
            dayIndex++;
        }
    }

    void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString(continuousPurchaseData.title);
    }

    public void RefreshTabRedPoint()
    {
        // Red dots are only turned off here, never on. A grade loses its dot, and its spot flag in
        // the shared data, once none of its days has receiving status 1.
        foreach (GameObject tabObj in m_EventContinuousPurchaseTabObjList)
        {
            // 如果有紅點，才需要去判斷是否需要關掉紅點
            if (!tabObj.transform.Find("RedPoint_Image").gameObject.activeSelf) continue;

            bool hasRedPoint = false;

            foreach (string daykey in continuousPurchaseData.list[tabObj.name].day.Keys)
            {
                if (continuousPurchaseData.list[tabObj.name].day[daykey].receiving_status == 1)
                {
                    hasRedPoint = true;
                    break;
                }
            }

            if (!hasRedPoint)
            {
                continuousPurchaseData.list[tabObj.name].spot = false;
                tabObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            }
        }
    }

    public override void GetDataFromServer(UnityEngine.Events.UnityAction postCompleteAction, UnityEngine.Events.UnityAction postSuccessAction)
    {
        GameAPI.Instance.Event_Get_Continuous_Trade_List(event_id, (bool isSuccess, int errorCode, object userData) =>
        {
            // postSuccessAction runs only on success and before postCompleteAction, which runs in
            // either case.
            if (isSuccess) postSuccessAction();
            postCompleteAction();
        }, true, null);
    }

    public override bool NeedPostToServerClearRedPoint()
    {
        // Returns true only when no day of any grade has receiving status 1. The break leaves only
        // the inner loop, but the result can't go back to true, so a single status-1 day anywhere
        // yields false.
        bool isNotRedPoint = true;

        foreach (string purchaseGradekey in GameAPI.Instance.GetEvent_Get_Continuous_Trade_List().list.Keys)
        {
            foreach (string dayKey in GameAPI.Instance.GetEvent_Get_Continuous_Trade_List().list[purchaseGradekey].day.Keys)
            {
                if (GameAPI.Instance.GetEvent_Get_Continuous_Trade_List().list[purchaseGradekey].day[dayKey].receiving_status == 1)
                {
                    isNotRedPoint = false;
                    break;
                }
            }
        }

        return isNotRedPoint;
    }
}
