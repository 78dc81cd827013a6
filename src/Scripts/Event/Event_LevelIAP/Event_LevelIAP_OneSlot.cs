/*
 * Drives one reward card in a level-based event. It reads its entry from the cached activity-level
 * list by key and spawns pooled reward items for it. It then restyles the button, items and
 * artwork to match the entry's receiving_status. A click does one of three things, depending on
 * that status: it claims rewards through the server, flips the card to show the level-up prompt,
 * or opens the stage panel. SetInfo must run before anything reads the entry, and Reset returns
 * the pooled items and clears the artwork so the card can be reused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using ElneRo;

public class Event_LevelIAP_OneSlot : MonoBehaviour, IReset
{
    public Text titleText;
    public RawImage rawImage;
    public RawImage rewardMaskRawImage;
    public GameObject eventLevelIAPRewardObj;
    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    private string key;
    public GameObject confirmBtnObj;
    public Text confirmBtnText;
    public GameObject redPointObj;
    private Event_LevelIAP eventLevelIAPScript;
    /// <summary>
    /// Pooled reward item objects spawned for this card, returned under the tag below by Reset.
    /// </summary>
    private List<GameObject> m_eventLevelIAPOneSlotObjItemList = new List<GameObject>();
    private readonly string EVENT_LEVEL_IAP_ITEM_OBJECT_TAG = "EVENT_LEVEL_IAP_ITEM_OBJECT_TAG";



    /// <summary>
    /// Looks the entry up again on every read, so status values written through it change the
    /// shared cached list itself, and every read depends on key having been set by SetInfo.
    /// </summary>
    APIClass.Event_Get_Activity_Lv_List.List levelIAPOneSlotData
    {
        get
        {
            return GameAPI.Instance.GetEvent_Get_Activity_Lv_List().list[key];
        }
    }

    /// <summary>
    /// Labels and the click handler are wired once per instance, not on each SetInfo call.
    /// </summary>
    private void Awake()
    {
        SetUILocalizationLabel();
        RegisterBtnsEvent();
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(eventLevelIAPRewardObj, "AlreadyReceive/Text").text = Localization.GetString("041000069");
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            switch (levelIAPOneSlotData.receiving_status)
            {
                // Claims the rewards on the server; the local status changes only after a
                // successful reply, and a failed reply leaves the card as it was.
                case (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    GameAPI.Instance.Event_Activity_Lv_Receive(eventId, key,
                        (isSuccess, errorCode, userData) =>
                        {
                            if (isSuccess)
                            {
                                // Builds one ItemInfo per received reward for the obtain popup, in
                                // the same order and count as receive_list.
                                CLASS.ItemInfo[] itemDataArray = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Activity_Lv_Receive().receive_list.Length];
                                // 3 is RECEIVED; writing it into the cached entry lets later reads
                                // see the claimed state without refetching the list.
                                levelIAPOneSlotData.receiving_status = 3;
                                for (int i = 0; i < GameAPI.Instance.GetEvent_Activity_Lv_Receive().receive_list.Length; i++)
                                {
                                    var itemData = GameAPI.Instance.GetEvent_Activity_Lv_Receive().receive_list[i];
                                    itemDataArray[i] = new CLASS.ItemInfo(itemData.reward_id, (ENUM.ItemOneSlotType)itemData.reward_type, itemData.quantity, itemData.reward_lv);
                                }
                                GameManager.Instance.ShowCommonObtain(itemDataArray, true, () =>
                                {
                                    // Runs after the popup closes; when CheckAllLvRewardReceived
                                    // returns true, neither the tab red point nor this card is
                                    // refreshed here.
                                    if (!eventLevelIAPScript.CheckAllLvRewardReceived())
                                    {
                                        PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                                        RefreshUIActiveAndColorByStatus();
                                    }
                                });
                            }
                        });
                    break;

                // SHOW_DETAIL only starts the flip; the flip itself moves the status on to
                // GOTO_LEVEL_UP.
                case (int)BUTTON_RECEVIE_STATUS.SHOW_DETAIL:
                    RotateAnimation();
                    break;

                case (int)BUTTON_RECEVIE_STATUS.GOTO_LEVEL_UP:
                    PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Stage);
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the pooled reward items and clears the artwork texture.
    /// </summary>
    public void Reset()
    {
        PoolManager.Instance.DespawnList(EVENT_LEVEL_IAP_ITEM_OBJECT_TAG, m_eventLevelIAPOneSlotObjItemList);
        GameManager.Instance.SetTextureNull(true, rawImage);
    }

    /// <summary>
    /// Stores the event identifiers that every later lookup and click uses, then builds the card;
    /// key selects this card's entry in the activity-level list.
    /// </summary>
    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _key, Event_LevelIAP _eventLevelIAPScript)
    {
        eventType = _eventType;
        eventId = _eventId;
        key = _key;
        eventLevelIAPScript = _eventLevelIAPScript;
        RefreshUI();
    }

    private void RefreshUI()
    {
        // Items are spawned first, but they stay hidden until RefreshUIActiveAndColorByStatus runs
        // in the artwork load callback below.
        CreateRewardItemAndSetInfo();
        titleText.text = string.Format(Localization.GetString("041000072"), levelIAPOneSlotData.lv);
        AssetBundleManager.Instance.LoadUI(levelIAPOneSlotData.img, rawImage, () =>
        {
            Utility.SetAlpha(rawImage.transform, 1);
            RefreshUIActiveAndColorByStatus();
        });
    }

    /// <summary>
    /// Maps status to visuals. 1 gives a red claim button with a red point. 2 gives a green detail
    /// button with the items hidden. 3 gives a red button with everything tinted gray. 4 gives a
    /// yellow level-up button. Example: at status 3 the color is gray, each item shows
    /// AlreadyReceive, and raycasts on Frame_Image are turned off so the items stop taking pointer
    /// input.
    /// </summary>
    private void RefreshUIActiveAndColorByStatus()
    {
        Color color = levelIAPOneSlotData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(levelIAPOneSlotData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
        switch (levelIAPOneSlotData.receiving_status)
        {
            case (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:                
                Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
                break;

            case (int)BUTTON_RECEVIE_STATUS.SHOW_DETAIL:
                Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_ONE);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000075");
                break;

            case (int)BUTTON_RECEVIE_STATUS.RECEIVED:
                Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000042");
                break;

            case (int)BUTTON_RECEVIE_STATUS.GOTO_LEVEL_UP:
                Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000083");
                break;
        }

        foreach (var obj in m_eventLevelIAPOneSlotObjItemList)
        {
            obj.SetActive(levelIAPOneSlotData.receiving_status != (int)BUTTON_RECEVIE_STATUS.SHOW_DETAIL);
            obj.transform.Find("AlreadyReceive").gameObject.SetActive(levelIAPOneSlotData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED);
            // The listed children keep their own colors while the rest of each item takes the
            // tint.
            Utility.SetColor(obj.transform, color, new List<string>() { "AlreadyReceive", "BackgroundMask", "DetailDescription" });
            Utility.GetComponent<Image>(obj, "Frame_Image").raycastTarget = levelIAPOneSlotData.receiving_status != (int)BUTTON_RECEVIE_STATUS.RECEIVED;
        }
        rawImage.color = color;
        // The mask over the artwork shows only for statuses 1 and 4.
        rewardMaskRawImage.gameObject.SetActive(levelIAPOneSlotData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE || levelIAPOneSlotData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_LEVEL_UP);
        Utility.SetColor(confirmBtnObj.transform, color);
    }

    /// <summary>
    /// Spawns one pooled item per reward_list entry, each left inactive; whether it shows is
    /// decided later by status.
    /// </summary>
    private void CreateRewardItemAndSetInfo()
    {
        foreach (var reward in levelIAPOneSlotData.reward_list)
        {
            var cloneObj = PoolManager.Instance.SpawnInList(EVENT_LEVEL_IAP_ITEM_OBJECT_TAG, eventLevelIAPRewardObj, m_eventLevelIAPOneSlotObjItemList);
            var cloneItem = cloneObj.GetComponentInChildren<Item_OneSlot>(true);
            // Only Lv_Card rewards get long-press details, and among those only character or piece
            // item types pass reward_lv on to SetInfo.
            if (reward.reward_type == (int)ENUM.ItemOneSlotType.Lv_Card)
            {
                if (DataManager.Instance.GetItemType(reward.reward_id) == (int)ENUM.ItemType.Char_Type || DataManager.Instance.GetItemType(reward.reward_id) == (int)ENUM.ItemType.Pieces)
                {
                    cloneItem.SetInfo(reward.reward_id, reward.quantity, reward.reward_lv, (ENUM.ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail().DisableSetAlphaInAwake();
                }
                else
                {
                    cloneItem.SetInfo(reward.reward_id, reward.quantity, (ENUM.ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail().DisableSetAlphaInAwake();
                }
            }
            else
            {
                cloneItem.SetInfo(reward.reward_id, reward.quantity, (ENUM.ItemOneSlotType)reward.reward_type).DisableSetAlphaInAwake();
            }
            cloneObj.SetActive(false);
        }
    }

    /// <summary>
    /// Runs in two half-second halves. The card rotates to 90 degrees on Y with an accelerating
    /// ease, and the status becomes GOTO_LEVEL_UP while it is edge-on. It then rotates back with a
    /// decelerating ease, so the restyle happens out of sight. The new status is set only in the
    /// local cached entry.
    /// </summary>
    private void RotateAnimation()
    {
        Sequence sequence = DOTween.Sequence();
        float duration = 1f;
        sequence.Append(transform.DORotate(new Vector3(0, 90, 0), duration / 2).SetEase(Ease.InExpo))
        .AppendCallback(() =>
        {
            levelIAPOneSlotData.receiving_status = (int)BUTTON_RECEVIE_STATUS.GOTO_LEVEL_UP;
            RefreshUIActiveAndColorByStatus();
        })
        .Append(transform.DORotate(new Vector3(0, 0, 0), duration / 2).SetEase(Ease.OutExpo));
    }

    /// <summary>
    /// Values start at 1 and match the integers stored in receiving_status: 1 wait for receive, 2
    /// show detail, 3 received, 4 go to level up.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        SHOW_DETAIL,
        RECEIVED,
        GOTO_LEVEL_UP
    }
}
