/*
 * Shows a bonus-shop event page. It fetches the event's shop data from GameAPI, fills the title,
 * point total and downloaded banner, and spawns one pooled slot for each key in
 * activity_reward_list. Every read goes through the bonusShopData property, so the page shows
 * GameAPI's current cached response, which the slots also edit after a purchase. Initial builds
 * the page, and Update then polls the end time each frame, asking the Event_Main panel to rebuild
 * its tabs once the event has expired.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ENUM;
using CLASS;
using APIClass;
using ElneRo;

public class Event_BonusShop : EventInfo, IReset, IInitial
{
    public GameObject helpBtnObj;
    public GameObject pointObj;
    public Text pointTitleText;

    public Text titleText;

    public Text remainingTimeText;

    public Image bannerImage;

    public GameObject bonusShopOneSlotObj;
    /// <summary>
    /// Slot instances spawned by CreateOneSlotObjsAndSetInfo; Reset hands them back to the pool
    /// under the tag below.
    /// </summary>
    private List<GameObject> m_BonusShopObjList = new List<GameObject>();
    readonly private string EVENT_BONUS_SHOP_ONESLOT_OBJECT_TAG = "EVENT_BONUS_SHOP_ONESLOT_OBJECT_TAG";

    /// <summary>
    /// Read again on each access rather than stored, so edits that slots make to GameAPI's cached
    /// response appear here without another request.
    /// </summary>
    private Event_Get_Shop_Bonus_List.Shop_Bonus_Data bonusShopData
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Shop_Bonus_List().bonus_activity_data;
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
        pointTitleText.text = Localization.GetString("041000612");
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, bonusShopData.help);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
        }
    }


    public void Initial(params object[] data)
    {
        // Clears the previous banner and slots first, so calling Initial again does not add a
        // second set of slots on top of the first.
        Reset();

        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Shop_Bonus_List(base.event_id, (isSuccess, errorCode, userData) =>
        {
            SetBanner();
            CreateOneSlotObjsAndSetInfo();
        });
    }

    public void Reset()
    {
        bannerImage.sprite = null;
        // Keeps the banner hidden until the new sprite is downloaded; the download callback in
        // SetBanner sets alpha back to 1.
        Utility.SetAlpha(bannerImage.transform, 0f);

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_BONUS_SHOP_ONESLOT_OBJECT_TAG, m_BonusShopObjList);
    }
    public override void GetDataFromServer(UnityAction postCompleteAction, UnityAction postSuccessAction)
    {
        // On success the success action runs first and the completion action second; on failure
        // only the completion action runs.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Shop_Bonus_List(base.event_id, (isSuccess, errorCode, userData) =>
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

        titleText.text = Localization.GetString(bonusShopData.title);
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(bonusShopData.activity_img_url, bannerImage, () =>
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
        // Update calls this every frame, including before the first fetch returns, so it does
        // nothing while there is no data or no end time.
        if (!(bonusShopData != null && bonusShopData.activity_end_at != 0))
            return;

        var result = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(bonusShopData.activity_end_at);
        // After expiry the main event panel rebuilds its tabs for this event id, and no countdown
        // is shown.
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
        foreach (var key in bonusShopData.activity_reward_list.Keys)
        {
            var eventBonusShop = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_BONUS_SHOP_ONESLOT_OBJECT_TAG, bonusShopOneSlotObj, m_BonusShopObjList);

            // A reused pooled slot can keep a confirm button that RefreshUI moved 12 units down
            // for a sold-out row. Copying the template's position back before SetInfo lets the
            // slot record the correct base position.
            var oriConfirmBtnPosition = Utility.GetComponent<Transform>(bonusShopOneSlotObj, "ConfirmButton").localPosition;
            var scriptConfirmBtnPosition = Utility.GetComponent<Transform>(eventBonusShop, "ConfirmButton");
            scriptConfirmBtnPosition.localPosition = oriConfirmBtnPosition;
            eventBonusShop.GetComponent<Event_BonusShop_OneSlot>().SetInfo(event_type, event_id, key);
            eventBonusShop.SetActive(true);
        }
    }

    public void RefreshPoint()
    {
        // Caps the display, so a balance of 12345678 shows as 9999999 and a balance of 500 shows
        // as 500.
        Utility.GetComponent<Text>(pointObj, "Point_Text").text = bonusShopData.bonus_quantity < 9999999 ? bonusShopData.bonus_quantity.ToString() : "9999999";
    }
}
