/*
 * Shows a ranking competition event: a banner downloaded from a URL, the player's current rank and
 * value, a live countdown, and one pooled slot for each entry of the server's activity reward
 * list. All data comes from the ranking response cached in GameAPI. GetDataFromServer requests
 * that response, and Initial then rebuilds the view from it. Update runs the countdown every frame
 * and asks the main event panel to reset its tabs once the end time passes.
 * NeedPostToServerClearRedPoint scans the same cached data to decide whether the tab's red point
 * may be cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using UnityEngine.Events;

public class Event_NewServerCompetition : EventInfo, IReset, IInitial
{
    public GameObject eventNewServerCompetitionOneSlotObj;
    public GameObject helpBtnObj;
    public Image bannerImage;
    public Text nowRankTitleText;
    public Text nowRankText;
    public Text nowPowerTitleText;
    public Text nowPowarText;
    public Text remainingTimeText;

    /// <summary>
    /// Slots spawned from the pool for the current showing. Reset hands them back under the tag
    /// below, so repeated Initial calls reuse slots instead of stacking new ones.
    /// </summary>
    List<GameObject> m_EventNewServerCompetitionObjList = new List<GameObject>();
    readonly string EVENT_NEW_SEVER_COMPETITION_ONESLOT_OBJECT_TAG = "EVENT_NEW_SEVER_COMPETITION_ONESLOT_OBJECT_TAG";

    /// <summary>
    /// Read afresh from GameAPI on every access, so each method sees whatever response was cached
    /// most recently.
    /// </summary>
    APIClass.Event_Get_Activity_Ranking_List newServerCompetitionData
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Ranking_List();
        }
    }

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            // The help text comes from the cached server response, so it is only available after
            // GetDataFromServer has succeeded.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, newServerCompetitionData.help);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }

    public void Reset()
    {
        bannerImage.sprite = null;
        // Hidden until the new picture arrives, so an old or empty banner is not shown while the
        // download runs.
        bannerImage.transform.SetAlpha(0);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_NEW_SEVER_COMPETITION_ONESLOT_OBJECT_TAG, m_EventNewServerCompetitionObjList);
    }

    public void Initial(params object[] data)
    {
        // Clears the previous banner and returns old slots to the pool before rebuilding, so slots
        // are not duplicated.
        Reset();

        SetBanner();
        CreateOneSlotObjsAndSetInfo();
        SetTitle();
    }

    void SetTitle()
    {
        nowPowerTitleText.text = newServerCompetitionData.type_text;
        nowPowarText.text = newServerCompetitionData.now_values.ToString();
        nowRankText.text = newServerCompetitionData.now_ranking.ToString();
    }

    void CreateOneSlotObjsAndSetInfo()
    {
        // One slot per reward key. Each slot gets only the key and looks up its own entry in the
        // cached list.
        foreach (string key in newServerCompetitionData.activity_reward_list.Keys)
        {
            GameObject tempObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_NEW_SEVER_COMPETITION_ONESLOT_OBJECT_TAG, eventNewServerCompetitionOneSlotObj, m_EventNewServerCompetitionObjList);
            tempObj.GetComponent<Event_NewServerCompetition_OneSlot>().SetInfo(event_type, event_id, key);
            tempObj.SetActive(true);
        }
    }

    void SetBanner()
    {
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(newServerCompetitionData.activity_img_url, bannerImage, () =>
        {
            bannerImage.transform.SetAlpha(1);
        });


    }

    void SetUILocalizationLabel()
    {
        nowRankTitleText.text = Localization.GetString("025000014");
    }

    void Update()
    {
        CheckTimeLeft();
    }

    void CheckTimeLeft()
    {
        // Skips the countdown while no data is cached or the end time is zero, leaving the text as
        // it was.
        if (newServerCompetitionData != null && newServerCompetitionData.activity_end_at != 0)
        {
            CLASS.TimeLeftInfo _timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(newServerCompetitionData.activity_end_at);
            if (_timeLeftInfo.timeOut)
            {
                // Runs every frame while timed out and hands control to the main event panel to
                // reset its tabs.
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
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Activity_Ranking_List(event_id,
            (bool isSuccess, int errorCode, object userData) =>
            {
                // postSuccessAction runs only on success and before postCompleteAction, which runs
                // in every case, including failures.
                if (isSuccess)
                {
                    postSuccessAction();
                }
                postCompleteAction();
            });
    }

    public override bool NeedPostToServerClearRedPoint()
    {
        // Starts true, so an empty reward list allows clearing. Any mission-type reward still
        // waiting to be received keeps the red point.
        bool _clearRedPoint = true;
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Ranking_List().activity_reward_list.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Ranking_List().activity_reward_list[key].reward_type == (int)ENUM.ActivityRankingListRardType.MISSION &&
                MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Ranking_List().activity_reward_list[key].receiving_status == (int)ENUM.ActivityRankingListButtonStatus.WAIT_FOR_RECEIVE)
            {
                _clearRedPoint = false;
                break;
            }
        }

        return _clearRedPoint;
    }

}
