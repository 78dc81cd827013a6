/*
 * Shows a confirmation popup for one milestone reward box and lets the player claim it. The box
 * can come from five event sources: a flower-card event, two seven-day lists, a returning-user
 * list or a draw-lots list. SetInfo receives the event id, the reward key, a follow-up callback
 * and the source, and everything else branches on that source. SetVariable must run first to fill
 * have, cost and already_received, because SetUI's box, button and reward slots are chosen from
 * those three values. On confirm, the matching GameAPI claim request is sent. Its callback marks
 * the local entry as received and passes the granted items to the common obtain display.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

public class Popup_EventFlowerCardRewardBoxConfirm : GamePanel
{
    /// <summary>
    /// The label switches between the flower-card, draw-lots and shared seven-day/return localized
    /// texts in SetUILocalizationLabel.
    /// </summary>
    public Text titleText;
    public Image boxImage;
    /// <summary>
    /// Template for each reward slot. CreateRewards spawns copies from the pool and reads an
    /// Item_OneSlot from each copy's children.
    /// </summary>
    public GameObject itemOneslotObj;
    public GameObject closeBtnObj;
    public GameObject confirmBtnObj;
    /// <summary>
    /// Shown only while the requirement is not met (have &lt; cost); SetBox hides it once the box
    /// image is shown.
    /// </summary>
    public Text conditionsText;

    /// <summary>
    /// Slots spawned for the current reward. OnOut returns them to the pool under ITEM_TAG so the
    /// next open starts with an empty list.
    /// </summary>
    private List<GameObject> m_ItemObjList = new List<GameObject>();
    /// <summary>
    /// Prefix for the box sprite name; SetBox appends "over" for a claimed box and "on" for a
    /// claimable one.
    /// </summary>
    private const string BOX_BASE_NAME = "story_button_starpoint10_";

    /// <summary>
    /// Each of these five getters asks GameAPI on every access rather than holding a reference, so
    /// reads and the status writes in the claim callbacks go to whatever GameAPI returns at that
    /// moment.
    /// </summary>
    private APIClass.Event_Get_Activity_Flowercard_Sequence flowerCardData
    {
        get
        {
            return GameAPI.Instance.GetEvent_Get_Activity_Flowercard_Sequence();
        }
    }

    private APIClass.Event_Get_Activity_Sevenday_List sevenDaysData
    {
        get
        {
            return GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List();
        }
    }

    private APIClass.Event_Get_Activity_Return_List activityReturnList
    {
        get
        {
            return GameAPI.Instance.GetEvent_Get_Activity_Return_List();
        }
    }

    private APIClass.Event_Get_Activity_Sevenday_Part2_List sevenDaysExtendedData
    {
        get
        {
            return GameAPI.Instance.GetEvent_Get_Activity_Sevenday_Part2_List();
        }
    }

    private APIClass.Event_Get_Activity_Draw_List drawLotsData
    {
        get
        {
            return GameAPI.Instance.GetEvent_Get_Activity_Draw_List();
        }
    }

    /// <summary>
    /// Pool tag shared by SpawnInList in CreateRewards and DespawnList in OnOut; the two must match
    /// for slots to be returned.
    /// </summary>
    private const string ITEM_TAG = "EventFlowerCardRewardBoxConfirm_ITEM_TAG";

    /// <summary>
    /// Integer codes compared against the receiving_status field of the non-flower-card sources;
    /// only RECEIVED (3) is read or written in this class.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        OTHER = 2,
        RECEIVED = 3
    }

    /// <summary>
    /// The integer value arrives as the fourth SetInfo argument; 0, the fallback in SetInfo,
    /// selects the flower-card path.
    /// </summary>
    private enum OPEN_FROM
    {
        EVENT_FLOWER_CARD = 0,
        SEVEN_DAYS = 1,
        USER_RETURN = 2,
        SEVEN_DAYS_EXTENDED = 3,
        DRAW_LOTS = 4
    }

    private string event_id;
    private string reward_key;
    /// <summary>
    /// Passed to ShowCommonObtain after a successful claim, so the opener can react once the
    /// obtained items have been shown.
    /// </summary>
    private UnityEngine.Events.UnityAction action_after_show_common_obtion;
    private OPEN_FROM openFrom;

    /// <summary>
    /// have and cost drive every state check, since have &gt;= cost means the box is reached;
    /// already_received then splits reached boxes into claimable and claimed.
    /// </summary>
    private int have;
    private int cost;
    private bool already_received;
    

    void Awake()
    {
        // Listeners are attached once per instance here, not in SetInfo, so reopening the popup
        // does not register them again.
        RegisterBtnsEvent();
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    void SetUILocalizationLabel()
    {
        // SEVEN_DAYS, USER_RETURN and SEVEN_DAYS_EXTENDED share one title and condition text;
        // flower-card and draw-lots each have their own pair.
        switch (openFrom)
        {
            case OPEN_FROM.EVENT_FLOWER_CARD:
                titleText.text = Localization.GetString("041000215");
                conditionsText.text = Localization.GetString("041000218");
                break;
            case OPEN_FROM.SEVEN_DAYS:
                titleText.text = Localization.GetString("041000240");
                conditionsText.text = Localization.GetString("041000241");
                break;
            case OPEN_FROM.USER_RETURN:
                titleText.text = Localization.GetString("041000240");
                conditionsText.text = Localization.GetString("041000241");
                break;
            case OPEN_FROM.SEVEN_DAYS_EXTENDED:
                titleText.text = Localization.GetString("041000240");
                conditionsText.text = Localization.GetString("041000241");
                break;
            case OPEN_FROM.DRAW_LOTS:
                titleText.text = Localization.GetString("041000610");
                conditionsText.text = Localization.GetString("041000611");
                break;
        }
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        // The sound is picked before branching, so a click on any object other than the two
        // buttons still plays the common effect and then does nothing more.
        string SEType = (clickedObj == closeBtnObj ? CONST.SE_Close : CONST.SE_Common);
        AudioManager.Instance.PlayEffect(SEType);

        if (clickedObj == closeBtnObj)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EventFlowerCardRewardBoxConfirm);
        }
        else if (clickedObj == confirmBtnObj)
        {
            // Three outcomes: requirement met and unclaimed sends the claim, requirement met and
            // claimed does nothing so the popup stays open, and requirement unmet only closes the
            // popup.
            if (have >= cost)
            {
                if (!already_received)
                {
                    // The popup is closed before the request goes out, so the claim callback runs
                    // after the panel is gone. It touches only the GameAPI data and GameManager,
                    // not this panel's UI.
                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EventFlowerCardRewardBoxConfirm);

                    switch (openFrom)
                    {
                        case OPEN_FROM.EVENT_FLOWER_CARD:
                            // The flower-card claim is the only one besides draw-lots that also
                            // sends event_id; its status is a bool is_claimed rather than the
                            // integer receiving_status.
                            GameAPI.Instance.Event_Claim_Flowercard_Cumulate_Reward(event_id, reward_key,
                            (isSuccess, errorCode, userData) =>
                            {
                                // On failure nothing is shown and the local status is left
                                // unchanged, so the box stays claimable the next time the popup
                                // opens.
                                if (isSuccess)
                                {
                                    // SetVariable reads this flag as already_received, so the
                                    // local data agrees with the successful claim without waiting
                                    // for a refresh.
                                    flowerCardData.cumulate_reward_status[reward_key].is_claimed = true;
                                    // The claim's response is read back from GameAPI's getter
                                    // after success. Each received reward becomes an ItemInfo,
                                    // with reward_type cast to ItemOneSlotType; for example, two
                                    // granted rewards produce a two-element array.
                                    CLASS.ItemInfo[] items = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Claim_Flowercard_Cumulate_Reward().recieved_reward.Length];
                                    for (int i = 0; i < GameAPI.Instance.GetEvent_Claim_Flowercard_Cumulate_Reward().recieved_reward.Length; i++)
                                    {
                                        var data = GameAPI.Instance.GetEvent_Claim_Flowercard_Cumulate_Reward().recieved_reward[i];
                                        items[i] = new CLASS.ItemInfo(data.reward_id, (ENUM.ItemOneSlotType)data.reward_type, data.quantity, data.reward_lv);
                                    }
                                    GameManager.Instance.ShowCommonObtain(items, true, action_after_show_common_obtion);
                                }
                            });
                            break;
                        case OPEN_FROM.SEVEN_DAYS:
                            GameAPI.Instance.Event_Activity_Sevenday_Receive(reward_key,
                            (isSuccess, errorCode, userData) =>
                            {
                                if (isSuccess)
                                {
                                    // Setting receiving_status to RECEIVED (3) is what SetVariable
                                    // compares against, so a reopened popup shows the claimed box
                                    // and gray button.
                                    sevenDaysData.stage_reward[reward_key].receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                                    CLASS.ItemInfo[] items = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Activity_Sevenday_Receive().receive_list.Length];
                                    for (int i = 0; i < GameAPI.Instance.GetEvent_Activity_Sevenday_Receive().receive_list.Length; i++)
                                    {
                                        var data = GameAPI.Instance.GetEvent_Activity_Sevenday_Receive().receive_list[i];
                                        items[i] = new CLASS.ItemInfo(data.reward_id, (ENUM.ItemOneSlotType)data.reward_type, data.quantity, data.reward_lv);
                                    }
                                    GameManager.Instance.ShowCommonObtain(items, true, action_after_show_common_obtion);
                                }
                            });
                            break;
                        case OPEN_FROM.USER_RETURN:
                            GameAPI.Instance.Event_Activity_Return_Receive(reward_key,
                            (isSuccess, errorCode, userData) =>
                            {
                                if (isSuccess)
                                {
                                    // Same pattern as the seven-day branch, writing into the
                                    // returning-user list's stage entry and reading its receive
                                    // response.
                                    activityReturnList.stage_reward[reward_key].receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                                    CLASS.ItemInfo[] items = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Activity_Return_Receive().receive_list.Length];
                                    for (int i = 0; i < GameAPI.Instance.GetEvent_Activity_Return_Receive().receive_list.Length; i++)
                                    {
                                        var data = GameAPI.Instance.GetEvent_Activity_Return_Receive().receive_list[i];
                                        items[i] = new CLASS.ItemInfo(data.reward_id, (ENUM.ItemOneSlotType)data.reward_type, data.quantity, data.reward_lv);
                                    }
                                    GameManager.Instance.ShowCommonObtain(items, true, action_after_show_common_obtion);
                                }
                            });
                            break;
                        case OPEN_FROM.SEVEN_DAYS_EXTENDED:
                            GameAPI.Instance.Event_Activity_Sevenday_Part2_Receive(reward_key,
                            (isSuccess, errorCode, userData) =>
                            {
                                if (isSuccess)
                                {
                                    // Same pattern again, for the extended seven-day list and its
                                    // Part2 receive response.
                                    sevenDaysExtendedData.stage_reward[reward_key].receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                                    CLASS.ItemInfo[] items = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Activity_Sevenday_Part2_Receive().receive_list.Length];
                                    for (int i = 0; i < GameAPI.Instance.GetEvent_Activity_Sevenday_Part2_Receive().receive_list.Length; i++)
                                    {
                                        var data = GameAPI.Instance.GetEvent_Activity_Sevenday_Part2_Receive().receive_list[i];
                                        items[i] = new CLASS.ItemInfo(data.reward_id, (ENUM.ItemOneSlotType)data.reward_type, data.quantity, data.reward_lv);
                                    }
                                    GameManager.Instance.ShowCommonObtain(items, true, action_after_show_common_obtion);
                                }
                            });
                            break;
                        case OPEN_FROM.DRAW_LOTS:
                            // The draw-lots claim sends event_id along with reward_key, like the
                            // flower-card one, then marks the stage entry RECEIVED.
                            GameAPI.Instance.Event_Activity_Draw_Receive(event_id, reward_key,
                            (isSuccess, errorCode, userData) =>
                            {
                                if (isSuccess)
                                {
                                    drawLotsData.stage_reward[reward_key].receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                                    CLASS.ItemInfo[] items = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Activity_Draw_Receive().receive_list.Length];
                                    for (int i = 0; i < GameAPI.Instance.GetEvent_Activity_Draw_Receive().receive_list.Length; i++)
                                    {
                                        var data = GameAPI.Instance.GetEvent_Activity_Draw_Receive().receive_list[i];
                                        items[i] = new CLASS.ItemInfo(data.reward_id, (ENUM.ItemOneSlotType)data.reward_type, data.quantity, data.reward_lv);
                                    }
                                    GameManager.Instance.ShowCommonObtain(items, true, action_after_show_common_obtion);
                                }
                            });
                            break;
                    }
                }
            }
            else
            {
                // When the requirement is not met, the confirm button acts as a plain close;
                // SetButton gives it the blue sprite in that state.
                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EventFlowerCardRewardBoxConfirm);
            }
        }
    }

    protected override void OnOut()
    {
        // Resetting these fields together with the pool despawn keeps a later SetInfo from seeing
        // values or slots left over from the previous reward.
        have = 0;
        cost = 0;
        already_received = false;
        PoolManager.Instance.DespawnList(ITEM_TAG, m_ItemObjList);
    }

    public override void SetInfo(params object[] _data)
    {
        // Argument order is fixed: [0] event id, [1] reward key, [2] follow-up callback, [3]
        // source as int. Element [2] is cast directly, so it must be a UnityAction or null.
        event_id = Utility.LoadString(_data[0], string.Empty);
        reward_key = Utility.LoadString(_data[1], string.Empty);
        action_after_show_common_obtion = (UnityEngine.Events.UnityAction)(_data[2]);
        openFrom = (OPEN_FROM)Utility.LoadInt(_data[3], 0);

        // Order matters here: SetUI's box, button and slot choices read the have, cost and
        // already_received values that SetVariable fills in.
        SetVariable();
        SetUI();
    }

    void SetVariable()
    {
        switch (openFrom)
        {
            case OPEN_FROM.EVENT_FLOWER_CARD:
                // For flower cards, progress is the total draw count, and the threshold comes from
                // the reward key itself through Utility.LoadInt with 0 as the fallback. With have
                // 25 and cost 30, the box stays locked; at 30 draws, 30 >= 30 unlocks it.
                have = flowerCardData.draw_count_total;
                cost = Utility.LoadInt(reward_key, 0);
                already_received = flowerCardData.cumulate_reward_status[reward_key].is_claimed;
                break;
            case OPEN_FROM.SEVEN_DAYS:
                // The seven-day, return and extended sources all keep progress (now_values) and
                // threshold (finish_values) inside the stage entry selected by reward_key.
                have = sevenDaysData.stage_reward[reward_key].now_values;
                cost = sevenDaysData.stage_reward[reward_key].finish_values;
                already_received = (sevenDaysData.stage_reward[reward_key].receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED);
                break;
            case OPEN_FROM.USER_RETURN:
                have = activityReturnList.stage_reward[reward_key].now_values;
                cost = activityReturnList.stage_reward[reward_key].finish_values;
                already_received = (activityReturnList.stage_reward[reward_key].receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED);
                break;
            case OPEN_FROM.SEVEN_DAYS_EXTENDED:
                have = sevenDaysExtendedData.stage_reward[reward_key].now_values;
                cost = sevenDaysExtendedData.stage_reward[reward_key].finish_values;
                already_received = (sevenDaysExtendedData.stage_reward[reward_key].receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED);
                break;
            case OPEN_FROM.DRAW_LOTS:
                // Draw-lots mixes sources: progress is the list-wide total_draw_count, while the
                // threshold comes from the stage entry.
                have = drawLotsData.total_draw_count;
                cost = drawLotsData.stage_reward[reward_key].finish_values;
                already_received = (drawLotsData.stage_reward[reward_key].receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED);
                break;
        }
    }

    void SetUI()
    {
        // The labels are set before SetBox, which then decides whether the condition text stays
        // visible.
        SetUILocalizationLabel();
        SetBox();
        CreateRewards();
        SetButton();
    }

    /// <summary>
    /// Adds one pooled slot per reward in the selected entry's reward_list; the five branches
    /// differ only in the source list and element type.
    /// </summary>
    void CreateRewards()
    {
        switch (openFrom)
        {
            case OPEN_FROM.EVENT_FLOWER_CARD:
                foreach (APIClass.Event_Get_Activity_Flowercard_Sequence.Cumulate_Reward_Status.Reward_List data in flowerCardData.cumulate_reward_status[reward_key].reward_list)
                {
                    // Each slot is spawned under ITEM_TAG with m_ItemObjList passed in, the same
                    // tag and list that OnOut hands to DespawnList.
                    GameObject obj = PoolManager.Instance.SpawnInList(ITEM_TAG, itemOneslotObj, m_ItemObjList);
                    // Passing true also searches inactive children, because the spawned copy is
                    // only activated at the end of the loop body.
                    Item_OneSlot script = obj.GetComponentInChildren<Item_OneSlot>(true);
                    // Only ITEM rewards get the long-press detail view. Among them, weapons and
                    // gems use the overload that also takes reward_lv, and other item types omit
                    // the level.
                    if (data.reward_type == (int)ENUM.ItemOneSlotType.ITEM)
                    {
                        if ((DataManager.Instance.GetItemType(data.reward_id) == (int)ENUM.ItemType.ITEM_TYPE_WEAPON) ||
                            (DataManager.Instance.GetItemType(data.reward_id) == (int)ENUM.ItemType.ITEM_TYPE_GEM))
                        {
                            script.SetInfo(data.reward_id, data.quantity, data.reward_lv, (ENUM.ItemOneSlotType)data.reward_type, null).EnableLongPressShowItemDetail();
                        }
                        else
                        {
                            script.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type, null).EnableLongPressShowItemDetail();
                        }
                    }
                    else
                    {
                        // Non-item reward types get a slot without long-press detail.
                        script.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type, null);
                    }
                    // Activated only after SetInfo so the slot appears already filled in.
                    obj.SetActive(true);
                }
                break;
            case OPEN_FROM.SEVEN_DAYS:
                // The seven-day, return and extended lists share the APIClass.Reward_List element
                // type, unlike the nested types used by flower-card and draw-lots.
                foreach (APIClass.Reward_List data in sevenDaysData.stage_reward[reward_key].reward_list)
                {
                    GameObject obj = PoolManager.Instance.SpawnInList(ITEM_TAG, itemOneslotObj, m_ItemObjList);
                    Item_OneSlot script = obj.GetComponentInChildren<Item_OneSlot>(true);
                    if (data.reward_type == (int)ENUM.ItemOneSlotType.ITEM)
                    {
                        if ((DataManager.Instance.GetItemType(data.reward_id) == (int)ENUM.ItemType.ITEM_TYPE_WEAPON) ||
                            (DataManager.Instance.GetItemType(data.reward_id) == (int)ENUM.ItemType.ITEM_TYPE_GEM))
                        {
                            script.SetInfo(data.reward_id, data.quantity, data.reward_lv, (ENUM.ItemOneSlotType)data.reward_type, null).EnableLongPressShowItemDetail();
                        }
                        else
                        {
                            script.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type, null).EnableLongPressShowItemDetail();
                        }
                    }
                    else
                    {
                        script.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type, null);
                    }
                    obj.SetActive(true);
                }
                break;
            case OPEN_FROM.USER_RETURN:
                foreach (APIClass.Reward_List data in activityReturnList.stage_reward[reward_key].reward_list)
                {
                    GameObject obj = PoolManager.Instance.SpawnInList(ITEM_TAG, itemOneslotObj, m_ItemObjList);
                    Item_OneSlot script = obj.GetComponentInChildren<Item_OneSlot>(true);
                    if (data.reward_type == (int)ENUM.ItemOneSlotType.ITEM)
                    {
                        if ((DataManager.Instance.GetItemType(data.reward_id) == (int)ENUM.ItemType.ITEM_TYPE_WEAPON) ||
                            (DataManager.Instance.GetItemType(data.reward_id) == (int)ENUM.ItemType.ITEM_TYPE_GEM))
                        {
                            script.SetInfo(data.reward_id, data.quantity, data.reward_lv, (ENUM.ItemOneSlotType)data.reward_type, null).EnableLongPressShowItemDetail();
                        }
                        else
                        {
                            script.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type, null).EnableLongPressShowItemDetail();
                        }
                    }
                    else
                    {
                        script.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type, null);
                    }
                    obj.SetActive(true);
                }
                break;
            case OPEN_FROM.SEVEN_DAYS_EXTENDED:
                foreach (APIClass.Reward_List data in sevenDaysExtendedData.stage_reward[reward_key].reward_list)
                {
                    GameObject obj = PoolManager.Instance.SpawnInList(ITEM_TAG, itemOneslotObj, m_ItemObjList);
                    Item_OneSlot script = obj.GetComponentInChildren<Item_OneSlot>(true);
                    if (data.reward_type == (int)ENUM.ItemOneSlotType.ITEM)
                    {
                        if ((DataManager.Instance.GetItemType(data.reward_id) == (int)ENUM.ItemType.ITEM_TYPE_WEAPON) ||
                            (DataManager.Instance.GetItemType(data.reward_id) == (int)ENUM.ItemType.ITEM_TYPE_GEM))
                        {
                            script.SetInfo(data.reward_id, data.quantity, data.reward_lv, (ENUM.ItemOneSlotType)data.reward_type, null).EnableLongPressShowItemDetail();
                        }
                        else
                        {
                            script.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type, null).EnableLongPressShowItemDetail();
                        }
                    }
                    else
                    {
                        script.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type, null);
                    }
                    obj.SetActive(true);
                }
                break;
            case OPEN_FROM.DRAW_LOTS:
                foreach (APIClass.Event_Get_Activity_Draw_List.Reward_List data in drawLotsData.stage_reward[reward_key].reward_list)
                {
                    GameObject obj = PoolManager.Instance.SpawnInList(ITEM_TAG, itemOneslotObj, m_ItemObjList);
                    Item_OneSlot script = obj.GetComponentInChildren<Item_OneSlot>(true);
                    if (data.reward_type == (int)ENUM.ItemOneSlotType.ITEM)
                    {
                        if ((DataManager.Instance.GetItemType(data.reward_id) == (int)ENUM.ItemType.ITEM_TYPE_WEAPON) ||
                            (DataManager.Instance.GetItemType(data.reward_id) == (int)ENUM.ItemType.ITEM_TYPE_GEM))
                        {
                            script.SetInfo(data.reward_id, data.quantity, data.reward_lv, (ENUM.ItemOneSlotType)data.reward_type, null).EnableLongPressShowItemDetail();
                        }
                        else
                        {
                            script.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type, null).EnableLongPressShowItemDetail();
                        }
                    }
                    else
                    {
                        script.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type, null);
                    }
                    obj.SetActive(true);
                }
                break;
        }
    }

    void SetBox()
    {
        // The box image and the condition text are mutually exclusive: once have >= cost the box
        // is shown and the condition hidden, otherwise the reverse.
        if (have >= cost)
        {
            boxImage.gameObject.SetActive(true);
            conditionsText.gameObject.SetActive(false);
            if (already_received)
            {
                // A claimed box shows the "over" sprite; a reached but unclaimed box shows "on".
                // Below the threshold the sprite is left as it was, since the image is hidden.
                boxImage.sprite = SpriteManager.Instance.LoadSprite(BOX_BASE_NAME + "over");
            }
            else
            {
                boxImage.sprite = SpriteManager.Instance.LoadSprite(BOX_BASE_NAME + "on");
            }
        }
        else
        {
            boxImage.gameObject.SetActive(false);
            conditionsText.gameObject.SetActive(true);
        }
    }

    void SetButton()
    {
        // Mirrors the three confirm outcomes in OnClickFunction: a red sprite when reached, with a
        // gray claimed label or a white claim label, and a blue sprite when unmet.
        if (have >= cost)
        {
            Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
            if (already_received)
            {
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000069");
                // Gray tints the whole button hierarchy to show it is claimed; the click is still
                // received but OnClickFunction ignores it.
                Utility.SetColor(confirmBtnObj.transform, Color.gray);
            }
            else
            {
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000067");
                // Each branch sets the color explicitly, so a tint from a previous open of the
                // pooled popup does not carry over.
                Utility.SetColor(confirmBtnObj.transform, Color.white);
            }
        }
        else
        {
            Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_ONE);
            Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000037");
            Utility.SetColor(confirmBtnObj.transform, Color.white);
        }
    }
}
