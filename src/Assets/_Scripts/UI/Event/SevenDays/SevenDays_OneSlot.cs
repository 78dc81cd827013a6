/*
 * Shows one reward row of a seven-day event and runs its claim button. SetInfo stores three keys,
 * and every later read goes through typeListData, which looks the row up again in the event list
 * that GameAPI holds. RefreshUI then fills the title, pooled reward items, progress bar and button
 * from that row's receiving_status. Clicks either claim the reward, spend quartz, start a purchase
 * or move to another screen. A successful claim runs ChangeButtonStatusToReceived, which restyles
 * the row and fires onButtonChangeStatusToReceived. Reset returns pooled items and restores the
 * default button layout before the row is reused.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using CLASS;
using ENUM;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Pooled row component; SetInfo must run before anything reads typeListData, because the lookup
/// keys are empty until then.
/// </summary>
public class SevenDays_OneSlot : MonoBehaviour, IReset
{
    public delegate void VoidDelegate();
    /// <summary>
    /// Called at the end of ChangeButtonStatusToReceived, after the row has been restyled as
    /// claimed, so the owner can react.
    /// </summary>
    public VoidDelegate onButtonChangeStatusToReceived;

    public Text titleText;
    public GameObject barNodeObj;
    public Image barImage;
    public Text barText;
    public GameObject canReceiveEffectObj;

    public GameObject itemObj;
    /// <summary>
    /// With more reward items than this, CreateItems turns on scrolling.
    /// </summary>
    private const int MAX_VIEW_ITEM_COUNT = 6;

    public GameObject confirmBtnObj;
    public Text confirmBtnText;
    public GameObject quartzNodeObj;

    public ScrollRect itemScrollRect;

    private string dayKey;
    private string typeKey;
    private string activityKey;
    /// <summary>
    /// Items spawned from the pool for this row; Reset hands every one back under the tag below.
    /// </summary>
    private List<GameObject> m_EventSevenDaysItemObjList = new List<GameObject>();
    private readonly string EVENT_SEVEN_DAYS_ITEM_ONESLOT_OBJECT_TAG = "EVENT_SEVEN_DAYS_ITEM_ONESLOT_OBJECT_TAG";

    /// <summary>
    /// Spawned items whose reward is flagged reward_sp; their special effect is on while the row is
    /// unclaimed.
    /// </summary>
    private List<GameObject> specialRewardObjList = new List<GameObject>();

    /// <summary>
    /// These values match the receiving_status numbers from the server; OnClickConfirmBtn compares
    /// against the literals 1 and 2 directly.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        OTHER = 2,
        RECEIVED = 3,
    }

    /// <summary>
    /// Looked up on every access through day, type and activity keys; a missing key throws, and
    /// writes such as receiving_status land on the object held in the event list.
    /// </summary>
    private APIClass.Activity_Reward_List.Type_List typeListData { get { return GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().activity_reward_list[dayKey].type_list[typeKey][activityKey]; } }

    /// <summary>
    /// The click handler is set up once here, not in SetInfo, so reusing the row does not register
    /// it again.
    /// </summary>
    private void Awake()
    {
        RegisterBtnsEvent();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickConfirmBtn;
    }

    /// <summary>
    /// Keys are stored before RefreshUI because every UI step reads typeListData.
    /// </summary>
    public void SetInfo(string _dayKey, string _typeKey, string _activityKey)
    {
        dayKey = _dayKey;
        typeKey = _typeKey;
        activityKey = _activityKey;
        RefreshUI();
    }

    /// <summary>
    /// Deactivates the special effects before the list is cleared, since the list is how they are
    /// found.
    /// </summary>
    public void Reset()
    {
        GameManager.Instance.InactiveEventSpecialRewardObjEffect(specialRewardObjList);

        specialRewardObjList.Clear();

        // Undoes what SetConfirmBtn may have changed for the quartz case and for a hidden button,
        // so the next SetInfo starts from defaults.
        PoolManager.Instance.DespawnList(EVENT_SEVEN_DAYS_ITEM_ONESLOT_OBJECT_TAG, m_EventSevenDaysItemObjList);
        quartzNodeObj.SetActive(false);
        confirmBtnObj.SetActive(true);
        confirmBtnText.gameObject.SetActive(true);
    }

    /// <summary>
    /// The flag is true only for the quartz and purchase paths, whose rows feed the stage progress.
    /// </summary>
    private void ChangeButtonStatusToReceived(bool need_add_progress_bar_value)
    {
        if (need_add_progress_bar_value)
        {
            // Adds 1 locally to now_values of every stage reward entry, e.g. 2 becomes 3, without
            // a new list request.
            var keys = GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().stage_reward.Keys;
            foreach (var key in keys)
            {
                GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().stage_reward[key].now_values += 1;
            }
        }
        // With the status now RECEIVED, the effect check below always passes false and turns the
        // special effects off.
        typeListData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
        SetConfirmBtn();
        CheckCanReceiveEffect();
        // 關掉特別角色特效
        GameManager.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, typeListData.receiving_status != (int)BUTTON_RECEVIE_STATUS.RECEIVED);
        if (onButtonChangeStatusToReceived != null)
        {
            onButtonChangeStatusToReceived();
        }
    }

    /// <summary>
    /// Status 1 claims the reward, status 2 checks the deadline and then pays or moves, and status
    /// 3 does nothing.
    /// </summary>
    private void OnClickConfirmBtn(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        if (typeListData.receiving_status == 1)         // 有獎可領
        {
            GameAPI.Instance.Event_Activity_Sevenday_Receive(activityKey, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    ChangeButtonStatusToReceived(false);    // 改變按鈕狀態為已領
                    // The rewards shown come from the receive response, not from the row's own
                    // reward list.
                    var itemInfoArray = new ItemInfo[GameAPI.Instance.GetEvent_Activity_Sevenday_Receive().receive_list.Length];
                    for (int i = 0; i < GameAPI.Instance.GetEvent_Activity_Sevenday_Receive().receive_list.Length; i++)
                    {
                        var r = GameAPI.Instance.GetEvent_Activity_Sevenday_Receive().receive_list[i];
                        itemInfoArray[i] = new ItemInfo(r.reward_id, (ItemOneSlotType)r.reward_type, r.quantity, r.reward_lv);
                    }
                    GameManager.Instance.ShowCommonObtain(itemInfoArray);
                }
            });
        }
        else if (typeListData.receiving_status == 2)
        {
            // Status 2 actions are blocked once the activity end time has passed; only a toast is
            // shown.
            var timeLeftInfo = GameManager.Instance.CheckTimeLeft(GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().activity_end_at, true);
            if (timeLeftInfo.timeOut)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("3107"));
                return;
            }

            // Only this typeKey has the quartz and purchase options; every other key goes to the
            // move action.
            if (typeKey == "041000181")
            {
                if (typeListData.type == 1)
                {
                    int quartzValue = DataManager.Instance.GetPlayerTotalQuartz();
                    int needValue = typeListData.finish_values;
                    // Type 1 spends quartz: if the player's total reaches finish_values, the claim
                    // goes to the server; otherwise a buy-quartz prompt is shown.
                    if (quartzValue >= needValue)
                    {
                        GameAPI.Instance.Event_Activity_Sevenday_Receive(activityKey, (isSuccess, errorCode, userData) =>
                        {
                            if (isSuccess)
                            {
                                ChangeButtonStatusToReceived(true);    // 這邊有進度條，所以需要做增加進度條的動作需要存在，讓整個處理可以運行
                                var itemInfoArray = new ItemInfo[GameAPI.Instance.GetEvent_Activity_Sevenday_Receive().receive_list.Length];
                                for (int i = 0; i < GameAPI.Instance.GetEvent_Activity_Sevenday_Receive().receive_list.Length; i++)
                                {
                                    var r = GameAPI.Instance.GetEvent_Activity_Sevenday_Receive().receive_list[i];
                                    itemInfoArray[i] = new ItemInfo(r.reward_id, (ItemOneSlotType)r.reward_type, r.quantity, r.reward_lv);
                                }
                                GameManager.Instance.ShowCommonObtain(itemInfoArray);
                            }
                            return;
                        });
                    }
                    else
                    {
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                    }
                }
                else if (typeListData.type == 2)
                {
                    string activity_id = GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().activity_id.ToString();
                    string activity_type = GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().activity_type.ToString();
                    // Type 2 is a store purchase; the callback runs only after it succeeds, and
                    // the rewards shown come from typeListData.reward_list.
                    GameManager.Instance.Purchase(3, activity_id, activity_type, typeListData.id, typeListData.product_id, () =>
                    {
                        ChangeButtonStatusToReceived(true);    // 這邊有進度條，所以需要做增加進度條的動作需要存在，讓整個處理可以運行
                        var itemInfoArray = new ItemInfo[typeListData.reward_list.Length];
                        for (int i = 0; i < typeListData.reward_list.Length; i++)
                        {
                            var r = typeListData.reward_list[i];
                            itemInfoArray[i] = new ItemInfo(r.reward_id, (ItemOneSlotType)r.reward_type, r.quantity, r.reward_lv);
                        }
                        GameManager.Instance.ShowCommonObtain(itemInfoArray);
                    });
                }
                else
                {
                    // Any other type jumps by movetype and movevalue; SetConfirmBtn hides the
                    // button when movetype is -1.
                    GameManager.Instance.MoveByTypeAndValue(typeListData.movetype, typeListData.movevalue);
                }
            }
            else
            {
                GameManager.Instance.MoveByTypeAndValue(typeListData.movetype, typeListData.movevalue);
            }
        }
    }

    /// <summary>
    /// Items are created before the special effect check because the check works on
    /// specialRewardObjList, which CreateItems fills.
    /// </summary>
    private void RefreshUI()
    {
        SetTitleText();
        CreateItems();
        // 特別角色特徵動畫
        GameManager.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, typeListData.receiving_status != (int)BUTTON_RECEVIE_STATUS.RECEIVED);
        SetBar();
        SetConfirmBtn();
        CheckCanReceiveEffect();
    }
    
    /// <summary>
    /// The glow shows only while the reward is waiting to be claimed.
    /// </summary>
    private void CheckCanReceiveEffect()
    {
        var active = typeListData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE;
        canReceiveEffectObj.SetActive(active);
    }

    /// <summary>
    /// Builds the button from defaults (red sprite, empty text, white tint, no red point) and
    /// overrides them by status: waiting adds the red point, received turns the button gray, and
    /// OTHER uses the yellow sprite with text chosen by type.
    /// </summary>
    private void SetConfirmBtn()
    {
        var isActive = true;
        var reviceImageActive = false;
        var sprite = CONST.COMMON_BUTTON_RED_TYPE_ONE;
        var confirmBtnText_str = string.Empty;
        var grayImageColor = Color.white;
        if (typeListData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
        {
            reviceImageActive = true;
            confirmBtnText_str = Localization.GetString("005000026");
        }
        else if (typeListData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED)
        {
            grayImageColor = Color.gray;
            confirmBtnText_str = Localization.GetString("005000042");
        }
        else if (typeListData.receiving_status == (int)BUTTON_RECEVIE_STATUS.OTHER)
        {
            sprite = CONST.COMMON_BUTTON_YELLOW_TYPE_ONE;
            if (typeKey == "041000181")
            {
                if (typeListData.type == 1)
                {
                    // Quartz cost shows in its own node with the normal text hidden; Reset brings
                    // both back.
                    quartzNodeObj.SetActive(true);
                    confirmBtnText.gameObject.SetActive(false);
                    Utility.GetComponent<Text>(quartzNodeObj, "Text").text = typeListData.finish_values.ToString();
                }
                else if (typeListData.type == 2)
                {
                    // The price text comes from the store product; if none is found the text stays
                    // empty.
                    var product = GetTargetProduct(typeListData.product_id);
                    if (product != null)
                    {
                        confirmBtnText_str = product.currencySymbol + product.price;
                    }
                    
                }
                else
                {
                    // A movetype of -1 means there is nowhere to go, so the button is hidden.
                    if (typeListData.movetype == -1)
                    {
                        isActive = false;
                    }
                    else
                    {
                        confirmBtnText_str = Localization.GetString("016000008");
                    }
                }
            }
            else
            {
                if (typeListData.movetype == -1)
                {
                    isActive = false;
                }
                else
                {
                    confirmBtnText_str = Localization.GetString("016000008");
                }
            }
        }

        // Sprite, text, red point and tint are only applied when the button is visible.
        confirmBtnObj.SetActive(isActive);
        if (isActive)
        {
            Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(sprite);
            Utility.GetComponent<Text>(confirmBtnObj, "Text").text = confirmBtnText_str;

            confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(reviceImageActive);
            Utility.SetColor(confirmBtnObj.transform, grayImageColor);
        }
    }

    /// <summary>
    /// Either value being -1 hides the bar; otherwise now 3 and finish 5 show "3 / 5" and a fill of
    /// 0.6.
    /// </summary>
    private void SetBar()
    {
        if ((typeListData.finish_values == -1) || (typeListData.now_values == -1))
        {
            barNodeObj.SetActive(false);
        }
        else
        {
            barNodeObj.SetActive(true);
            barText.text = typeListData.now_values + " / " + typeListData.finish_values;
            barImage.fillAmount = (float)typeListData.now_values / (float)typeListData.finish_values;
        }
    }

    private void SetTitleText()
    {
        titleText.text = typeListData.text;
    }

    /// <summary>
    /// Spawns one pooled item for each reward and makes it visible. Type 2 rewards get long-press
    /// detail, and items whose item type is 6 or 4 also pass their level.
    /// </summary>
    private void CreateItems()
    {
        foreach (var rewardListData in typeListData.reward_list)
        {
            GameObject _obj = PoolManager.Instance.SpawnInList(EVENT_SEVEN_DAYS_ITEM_ONESLOT_OBJECT_TAG, itemObj, m_EventSevenDaysItemObjList);
            Item_OneSlot item_OneSlot = _obj.GetComponentInChildren<Item_OneSlot>(true);
            if (rewardListData.reward_type == 2)
            {
                if (DataManager.Instance.GetItemType(rewardListData.reward_id) == 6 || DataManager.Instance.GetItemType(rewardListData.reward_id) == 4)
                {
                    item_OneSlot.SetInfo(rewardListData.reward_id, rewardListData.quantity, rewardListData.reward_lv, (ItemOneSlotType)rewardListData.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    item_OneSlot.SetInfo(rewardListData.reward_id, rewardListData.quantity, (ItemOneSlotType)rewardListData.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                item_OneSlot.SetInfo(rewardListData.reward_id, rewardListData.quantity, (ItemOneSlotType)rewardListData.reward_type);
            }
            _obj.SetActive(true);
            // Flagged items are remembered so their effect can follow the claim state.
            if (rewardListData.reward_sp)
            {
                specialRewardObjList.Add(_obj);
            }
        }

        // Seven rewards turn scrolling on; six or fewer leave it off.
        itemScrollRect.enabled = (typeListData.reward_list.Length > MAX_VIEW_ITEM_COUNT);
    }

    /// <summary>
    /// Returns the first store product whose id matches, searching in order.
    /// </summary>
    private API.Product GetTargetProduct(string product_id)
    {
        foreach (var product in API.Instance.GetProductInfo().products)
        {
            if (product.id == product_id)
            {
                return product;
            }
        }

        // error
        Debug.LogError("not find product_id : " + product_id + " info.");
        // Null after the error log; SetConfirmBtn then leaves the price text empty.
        return null;
    }
}
