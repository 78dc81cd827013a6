/*
 * Runs the grow-funds event page. Initial clears the pooled slots, sets the title and banner, and
 * then spawns one Event_GrowFunds_OneSlot for each key in the activity list, passing this script
 * to each slot so the slot can call back. Every read goes through GameAPI's cached activity
 * response, so local edits to is_opened or receiving_status show up in every slot on its next
 * refresh. The banner button works in one of two ways. It sends a player below the VIP level to
 * the IAP panel. Otherwise it unlocks the fund after a confirm dialog and a quartz check. Update
 * polls the end time and asks Event_Main to rebuild its tabs once the event expires.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


using ElneRo;

public class Event_GrowFunds : EventInfo, IReset, IInitial
{
    public GameObject eventGrowFundsOneSlotObj;

    public GameObject bannerConfirmBtnObj;
    public GameObject helpBtnObj;

    public Image bannerImage;
    public Text titleText;

    public GameObject reachedVIPObj;
    public GameObject notReachVIPObj;

    public Text remainingTimeText;

    /// <summary>
    /// Slot objects taken from the pool. Reset returns them under the tag below, and the unlock
    /// callback walks this list to refresh each slot.
    /// </summary>
    List<GameObject> m_EventGrowFundsObjList = new List<GameObject>();

    /// <summary>
    /// Spawning and despawning the slots both pass this same tag to PoolManager.
    /// </summary>
    readonly string EVENT_GROW_FUNDS_ONESLOT_OBJECT_TAG = "EVENT_GROW_FUNDS_ONESLOT_OBJECT_TAG";

    /// <summary>
    /// Not stored. Each read returns GameAPI's current cached response, which reflects the last
    /// GetDataFromServer load and any local edits made to it.
    /// </summary>
    APIClass.Event_Get_Activity_Vip_Lv_List growFundsData { get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Vip_Lv_List(); } }

    /// <summary>
    /// Listeners are registered once per component, not in Initial, so a reused page keeps its
    /// handlers.
    /// </summary>
    void Awake()
	{
        RegisterBtnsEvent();
	}

    void RegisterBtnsEvent()
    {
        EventListener.Get(bannerConfirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// Both buttons share this handler, and it branches on the clicked object. The click sound
    /// plays first for every click.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

        if (clickedObj == bannerConfirmBtnObj)
        {
            // The player's VIP level is compared with the event's viplv. For example, VIP 3
            // against viplv 5 takes the else branch and opens the IAP panel.
            bool isVIPReached = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level >= growFundsData.viplv;
            if (isVIPReached)
            {
                // When the fund is already opened, the click only plays the sound. SetBanner has
                // greyed the button for that state.
                if (growFundsData.is_opened == false)
                {
                    // sum_payable is wrapped in a colour tag and inserted as the first argument of
                    // the localized format string.
                    string discription = string.Format(Localization.GetString("041000100"), "<color=#60fdfbff>" + growFundsData.sum_payable + "</color>");
                    UnityEngine.Events.UnityAction closeAction = () =>
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
                    };

                    UnityEngine.Events.UnityAction confirmAction = () =>
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

                        // Quartz is checked on the client before any request. A player who is
                        // short gets a message typed GotoBuyQuartz instead of a server call.
                        int totalQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
                        int needToPayQuartz = growFundsData.sum_payable;
                        if (totalQuartz >= needToPayQuartz)
                        {
                            // Local state changes only inside this callback and only on success. A
                            // failed request leaves the banner and slots untouched.
                            MonoBehaviourSingleton<GameAPI>.Instance.Event_Check_Activity_Vip_Iap(event_id, (bool isSuccess, int errorCode, object userData) => 
                            {
                                if (isSuccess)
                                {
                                    // 改成true
                                    growFundsData.is_opened = true;
                                    // 刷新 SetBanner（false）
                                    SetBanner(false);

                                    // 按照當前已經達到的等級去修正 list 裡各項 reward 獲得資格
                                    foreach (string activityKey in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Vip_Lv_List().list.Keys)
                                    {
                                        // For example, a player at level 30 with an entry at lv 20
                                        // in status 2 has that entry moved to status 1. These
                                        // values match the slot's GOTO_LV_UP and WAIT_FOR_RECEIVE
                                        // values.
                                        APIClass.Event_Get_Activity_Vip_Lv_List.List growFundsRewardData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Vip_Lv_List().list[activityKey];
                                        // 如果 reward 是「等級未達成」的狀態，又「玩家實際等級已經可以領取」 
                                        if (growFundsRewardData.receiving_status == 2 && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= growFundsRewardData.lv)
                                        {
                                            // 就先修正為「可領取」資格
                                            growFundsRewardData.receiving_status = 1;
                                        }
                                    }

                                    // Each slot re-reads its entry from GameAPI, so this refresh
                                    // shows the opened state and any newly claimable tiers.
                                    foreach (GameObject eventGrowFundsOneSlot in m_EventGrowFundsObjList)
                                    {
                                        // 逐一更新所有 OneSlot 裡的狀態
                                        eventGrowFundsOneSlot.GetComponent<Event_GrowFunds_OneSlot>().RefreshButtonStatusAndEffect();
                                    }
                                }
                            });
                        }
                        else
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                        }

                    };

                    // The purchase path runs only through confirmAction. Closing the dialog only
                    // plays the close sound.
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), discription, confirmAction, closeAction);
                }

            }
            else
            {
                // The panel info is set before ShowPanel so the IAP panel is shown with the
                // IAP_Main.Type.IAP argument.
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new object[] { IAP_Main.Type.IAP });
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
            }
        }
        else if (clickedObj == helpBtnObj)
        {
            // The help text from the server data is passed as the Information pop panel's
            // argument.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, new object[] { growFundsData.help });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }

    /// <summary>
    /// The banner is emptied and set to alpha 0. It stays invisible until the download started in
    /// SetBanner finishes and its callback restores alpha 1.
    /// </summary>
    public void Reset()
    {
        bannerImage.sprite = null;
        Utility.SetAlpha(bannerImage.transform, 0.0f);

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_GROW_FUNDS_ONESLOT_OBJECT_TAG, m_EventGrowFundsObjList);
    }

    /// <summary>
    /// Reset must run first so the old slots are despawned from m_EventGrowFundsObjList before new
    /// ones are spawned into it.
    /// </summary>
    public void Initial(params object[] data)
    {
        Reset();

        SetTitle();
        SetBanner();
        CreateOneSlotObjsAndSetInfo();
    }

    /// <summary>
    /// One slot is created per key. The slot stores only the key and resolves its own entry. The
    /// Event_GrowFunds on this GameObject is handed over for the post-claim check.
    /// </summary>
    void CreateOneSlotObjsAndSetInfo()
    {
        foreach (string activityKey in growFundsData.list.Keys)
        {
            GameObject newEventGrowFundsOneSlotObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_GROW_FUNDS_ONESLOT_OBJECT_TAG, eventGrowFundsOneSlotObj, m_EventGrowFundsObjList);
            newEventGrowFundsOneSlotObj.GetComponent<Event_GrowFunds_OneSlot>().SetInfo(event_type, event_id, activityKey, base.gameObject.GetComponent<Event_GrowFunds>());
            newEventGrowFundsOneSlotObj.SetActive(true);
        }
    }

    /// <summary>
    /// Initial calls this with firstIn true, which also downloads the banner image. The unlock
    /// callback passes false, which only relabels the button and the VIP panels.
    /// </summary>
    void SetBanner(bool firstIn = true)
    {
        // The two VIP objects are toggled opposite each other, so exactly one is visible.
        bool isVIPReached = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level >= growFundsData.viplv;

        if (firstIn)
        {
            MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(growFundsData.img_url, bannerImage, () =>
            {
                Utility.SetAlpha(bannerImage.transform, 1.0f);
            });
        }

        reachedVIPObj.SetActive(isVIPReached);
        notReachVIPObj.SetActive(!isVIPReached);
        if (isVIPReached)
        {
            // The grey tint marks an opened fund, and OnClickFunction then does nothing. The white
            // tint marks a fund that can still be bought.
            if (growFundsData.is_opened)
            {
                Utility.GetComponent<Text>(bannerConfirmBtnObj, "Text").text = Localization.GetString("026000012");
                Utility.SetColor(bannerConfirmBtnObj.transform, Color.gray);
            }
            else
            {
                Utility.GetComponent<Text>(bannerConfirmBtnObj, "Text").text = Localization.GetString("016000007");
                Utility.SetColor(bannerConfirmBtnObj.transform, Color.white);
            }
            
            Utility.GetComponent<Text>(reachedVIPObj, "Title_Text").text = Localization.GetString("041000099");
            // ToString("00") pads to two digits: viplv 5 shows "05", and 12 shows "12".
            Utility.GetComponent<Text>(reachedVIPObj, "Value_Text").text = Localization.GetString("001000025") + " " + growFundsData.viplv.ToString("00");
        }
        else
        {
            Utility.GetComponent<Text>(bannerConfirmBtnObj, "Text").text = Localization.GetString("041000079");
            Utility.SetColor(bannerConfirmBtnObj.transform, Color.white);

            Utility.GetComponent<Text>(notReachVIPObj, "Recharge/Title_Text").text = Localization.GetString("001000014");
            // The quartz field is shown as it arrives from the server, with no formatting.
            Utility.GetComponent<Text>(notReachVIPObj, "Recharge/Value_Text").text = growFundsData.quartz;
            Utility.GetComponent<Text>(notReachVIPObj, "Upgrade/Title_Text").text = Localization.GetString("001000015");
            Utility.GetComponent<Text>(notReachVIPObj, "Upgrade/Value_Text").text = Localization.GetString("001000025") + " " + growFundsData.viplv.ToString("00");
        }
    }

    void SetTitle()
    {
        titleText.text = Localization.GetString(growFundsData.title);
    }

    /// <summary>
    /// Polls every frame while the component is enabled.
    /// </summary>
    void Update()
    {
        CheckTimeLeft();
    }

    void CheckTimeLeft()
    {
        if (growFundsData != null)
        {
            if (growFundsData.end_at != 0)// 持續活動的值為 0
            {
                // GameManager turns end_at into a timeOut flag and a display string.
                CLASS.TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(growFundsData.end_at);
                if (timeLeftInfo.timeOut)
                {
                    // On timeout, Event_Main is asked to reset its tabs for this event id.
                    // Otherwise the label shows the remaining time.
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event).ResetTabs(false, event_id);
                }
                else
                {
                    remainingTimeText.text = string.Format(Localization.GetString("041000001"), timeLeftInfo.displayString);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when every entry has status 3, and an empty list also counts as true. On
    /// true it also resets Event_Main's tabs, which is why a slot skips its own refresh when it
    /// gets true.
    /// </summary>
    public bool CheckAllLvRewardReceived()
    {
        foreach (string activityKey in growFundsData.list.Keys)
        {
            if (growFundsData.list[activityKey].receiving_status != 3)
            {
                return false;
            }
        }

        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event).ResetTabs(false, event_id);
        return true;
    }

    /// <summary>
    /// Loads the activity list into GameAPI's cache. postSuccessAction runs only on success and
    /// before postCompleteAction, which runs either way.
    /// </summary>
    override public void GetDataFromServer(UnityEngine.Events.UnityAction postCompleteAction, UnityEngine.Events.UnityAction postSuccessAction)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Activity_Vip_Lv_List(event_id, (bool isSuccess, int errorCode, object userData) =>
        {
            if(isSuccess)
            {
                postSuccessAction();
            }
            postCompleteAction();
        });
    }

    /// <summary>
    /// Returns false as soon as any entry has status 1, meaning a reward is still waiting to be
    /// claimed. Otherwise it returns true, including for an empty list. For example, statuses 3, 1,
    /// 2 give false.
    /// </summary>
    override public bool NeedPostToServerClearRedPoint()
    {
        bool needPostToServerClear = true;

        foreach (string activityKey in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Vip_Lv_List().list.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Vip_Lv_List().list[activityKey].receiving_status == 1)
            {
                needPostToServerClear = false;
                break;
            }
        }
        return needPostToServerClear;
    }
}
