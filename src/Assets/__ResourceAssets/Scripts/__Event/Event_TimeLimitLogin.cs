/*
 * Runs a timed daily-login event panel. GetDataFromServer fetches the reward list through GameAPI.
 * Initial then clears pooled slots, fills the banner text and image, and spawns one
 * Event_TimeLimitLogin_OneSlot per day key. Nothing is cached here: limitLoginData re-reads
 * GameAPI's stored response on every access, so this panel and its slots share whatever the last
 * fetch left. Update polls the end time every frame and either writes the countdown or asks
 * Event_Main to reset its tabs. Slots call RefreshOneSlotPatchButtonQuartzCost after a reclaim,
 * and the event menu calls NeedPostToServerClearRedPoint.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;

public class Event_TimeLimitLogin : EventInfo, IReset, IInitial
{
    public GameObject eventTimeLimitLoginOneSlotObj;
    public Image bannerImage;
    public GameObject helpImageObj;

    public Text titleText;
    public Text hintText;
    public Text remainingTimeText;

    /// <summary>
    /// Pooled slot objects spawned by CreateOneSlotObjsAndSetInfo under the tag below. Reset
    /// returns them to the pool, and RefreshOneSlotPatchButtonQuartzCost walks them.
    /// </summary>
    private List<GameObject> m_eventTimeLimitLoginObjList = new List<GameObject>();
    private readonly string EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG = "EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG";

    /// <summary>
    /// Read from GameAPI's cached response on each access, so it reflects the most recent
    /// Event_Get_Dau_Reward_List call. Only CheckTimeLeft checks it for null.
    /// </summary>
    private APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data limitLoginData
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data;
        }
    }

    #region Initial
    void Awake()
    {
        // The help popup uses limitLoginData.help, so the data must already be loaded by the time
        // the icon is clicked.
        EventListener.Get(helpImageObj).onClick = OnClickFunction;
        // Writes the labels onto the slot template object, which happens before Initial spawns any
        // slot from it.
        SetUILocalizationLabel();
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == helpImageObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, limitLoginData.help);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }
    #endregion

    #region Reset
    public void Reset()
    {
        // The banner is blanked and made fully transparent. Only SetBanner's download callback
        // sets alpha back to 1, so while a download is pending the previous sprite is not shown.
        bannerImage.sprite = null;
        Utility.SetAlpha(bannerImage.transform, 0);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG, m_eventTimeLimitLoginObjList);
    }
    #endregion

    #region Initial
    public void Initial(params object[] data)
    {
        // Clearing first keeps a repeated Initial from adding a second set of slots alongside the
        // old ones.
        Reset();
        SetBanner();
        CreateOneSlotObjsAndSetInfo();
    }

    private void CreateOneSlotObjsAndSetInfo()
    {
        // Creates one slot per key of activity_reward_list, in the collection's enumeration order.
        // The key string is both the slot's day label and its lookup key.
        foreach (string dayKey in limitLoginData.activity_reward_list.Keys)
        {
            GameObject eventTimeLimitLoginOneSlotGo = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG, eventTimeLimitLoginOneSlotObj, m_eventTimeLimitLoginObjList);
            // Passes this panel so that a reclaim in one slot can refresh the cost shown on every
            // slot.
            eventTimeLimitLoginOneSlotGo.GetComponent<Event_TimeLimitLogin_OneSlot>().SetInfo(event_type, event_id, dayKey, gameObject.GetComponent<Event_TimeLimitLogin>());
            eventTimeLimitLoginOneSlotGo.SetActive(true);
        }
    }

    private void SetBanner()
    {
        titleText.text = Localization.GetString(limitLoginData.banner_title);
        hintText.text = Localization.GetString(limitLoginData.banner_hint);

        // Asynchronous. The banner becomes visible only inside the completion callback.
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(limitLoginData.activity_img_url, bannerImage, () =>
        {
            Utility.SetAlpha(bannerImage.transform, 1f);
        });
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(eventTimeLimitLoginOneSlotObj, "VIP/Text").text = Localization.GetString("041000008");
        Utility.GetComponent<Text>(eventTimeLimitLoginOneSlotObj, "PatchButton/Text").text = Localization.GetString("041000005");
    }
    #endregion

    #region Update
    private void Update()
    {
        CheckTimeLeft();
    }
    #endregion

    #region CheckTimeLeft
    private void CheckTimeLeft()
    {
        if (limitLoginData != null)
        {
            // An activity_end_at of 0 means no end time: the countdown is not written and the tabs
            // are never reset.
            if (limitLoginData.activity_end_at != 0)
            {
                CLASS.TimeLeftInfo _timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(limitLoginData.activity_end_at);

                if (_timeLeftInfo.timeOut)
                {
                    // On timeout the countdown text is left as it was, and Event_Main resets its
                    // tabs for this event_id.
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).ResetTabs(false, event_id);
                }
                else
                {
                    remainingTimeText.text = string.Format(Localization.GetString("041000001"), _timeLeftInfo.displayString);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Needed because buy_reclaim_count is shared by all days, so one reclaim changes the cost
    /// shown in every slot.
    /// </summary>
    public void RefreshOneSlotPatchButtonQuartzCost()
    {
        foreach (GameObject _oneSlot in m_eventTimeLimitLoginObjList)
        {
            _oneSlot.GetComponent<Event_TimeLimitLogin_OneSlot>().RefreshPatchButtonQuartzCost();
        }
    }

    #region GetDataFromServer
    public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
    {
        // The response is read later from GameAPI's cache through limitLoginData, not from
        // userData. postSuccessAction runs only on success. postCompleteAction runs afterwards in
        // both cases.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Dau_Reward_List(event_id, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                postSuccessAction?.Invoke();
            }
            postCompleteAction?.Invoke();

        });
    }
    #endregion

    #region NeedPostToServerClearRedPoint
    /// <summary>
    /// Returns false as soon as any day has receiving_status equal to 1, and true otherwise,
    /// including when the list is empty.
    /// </summary>
    public override bool NeedPostToServerClearRedPoint()
    {
        bool _can_clear_red_point = true;

        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data.activity_reward_list.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data.activity_reward_list[key].receiving_status == 1)
            {
                _can_clear_red_point = false;
                break;
            }
        }

        return _can_clear_red_point;
    }
    #endregion
}
