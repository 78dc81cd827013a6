/*
 * Drives one reward row of the ranking event: a title bar, a pooled row of reward items, and
 * either a claim button for mission rewards or a position marker for competition rewards. SetInfo
 * stores the event identifiers and the reward key, then RefreshUI builds everything from the entry
 * that key selects in GameAPI's cached ranking response. Clicking the button while the reward
 * waits to be received sends the claim request. On success the cached entry is marked received,
 * the tab red point and this row are refreshed, and the obtained items are shown. Reset returns
 * pooled items and switches off special-reward effects.
 */
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using System.Collections.Generic;

public class Event_NewServerCompetition_OneSlot : MonoBehaviour, IReset
{
    public GameObject confirmBtnObj;
    public GameObject[] canReceiveEffectObjArray;
    public Image titleBgImage;
    public Text titleText;
    public GameObject selfPositionObj;
    public Text selfPositionText;
    public GameObject eventNewServerCompetitionRewardObj;

    /// <summary>
    /// Mirrors the server's receiving_status integers: 1 is waiting, 2 is not claimable, 3 is
    /// already received.
    /// </summary>
    enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        CAN_NOT_RECEIVE,
        RECEIVED
    }

    /// <summary>
    /// Mirrors the server's reward_type integers: 0 is a competition reward, 1 is a mission reward.
    /// </summary>
    enum REWARD_TYPE
    {
        COMPETITION = 0,
        MISSION,
    }

    ENUM.EVENT_TYPE eventType;
    string eventId;
    /// <summary>
    /// Key into activity_reward_list. Every read of newServerCompetitionRewardData depends on it,
    /// so SetInfo must run before anything reads the entry.
    /// </summary>
    string activityKey;

    List<GameObject> m_EventNewServerCompetitionRewardList = new List<GameObject>();
    readonly string EVENT_NEW_SEVER_COMPETITION_REWARD_ITEM_OBJECT_TAG = "EVENT_NEW_SEVER_COMPETITION_REWARD_ITEM_OBJECT_TAG";
    /// <summary>
    /// Subset of the spawned reward items whose reward_sp flag is set. Their special effect is
    /// toggled together.
    /// </summary>
    List<GameObject> specialRewardObjList = new List<GameObject>();

    public APIClass.Event_Get_Activity_Ranking_List.Activity_Reward_List newServerCompetitionRewardData
    {
        get
        {
            // Looked up on every access, so after a new server response the row reads the updated
            // entry.
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Ranking_List().activity_reward_list[activityKey];
        }
    }

    void Awake()
    {
        SetUILocalizationLabel();
        RegisterBtnsEvent();
    }

    void SetUILocalizationLabel()
    {
        selfPositionText.text = Localization.GetString("036000159");
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            // Only a waiting reward triggers a request. The other two states just play the click
            // sound.
            switch ((BUTTON_RECEVIE_STATUS)newServerCompetitionRewardData.receiving_status)
            {
                case BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE:
                    //Do nothing
                    return;
                case BUTTON_RECEVIE_STATUS.RECEIVED:
                    //Do nothing
                    return;
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Activity_Ranking_Receive(eventId, activityKey,
                        (isSuccess, errorCode, userData) =>
                        {
                            // On failure nothing changes, and the button stays in its waiting
                            // state.
                            if (!isSuccess)
                                return;
                            CLASS.ItemInfo[] tempObtain = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Activity_Ranking_Receive().receive_list.Length];

                            // The status is written into the cached entry before the refreshes
                            // below, so they read it as received. The effect check then gets false
                            // and switches the special effects off.
                            newServerCompetitionRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                            RefreshButtonStatusAndEffect();
                            MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, newServerCompetitionRewardData.receiving_status != (int)BUTTON_RECEVIE_STATUS.RECEIVED);

                            // Converts each received item into an ItemInfo for the shared obtain
                            // popup, keeping the server's order.
                            for (int index = 0; index < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Activity_Ranking_Receive().receive_list.Length; index++)
                            {
                                APIClass.Event_Activity_Ranking_Receive.Receive_List itemRecevied = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Activity_Ranking_Receive().receive_list[index];
                                tempObtain[index] = new CLASS.ItemInfo(itemRecevied.reward_id, (ENUM.ItemOneSlotType)itemRecevied.reward_type, itemRecevied.quantity, itemRecevied.reward_lv);
                            }
                            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(tempObtain, true);
                        });
                    break;
            }
        }
    }

    public void Reset()
    {
        titleBgImage.sprite = null;
        // Effects are switched off before the list is cleared, because after clearing these items
        // can no longer be reached through it.
        MonoBehaviourSingleton<GameManager>.Instance.InactiveEventSpecialRewardObjEffect(specialRewardObjList);
        specialRewardObjList.Clear();
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_NEW_SEVER_COMPETITION_REWARD_ITEM_OBJECT_TAG, m_EventNewServerCompetitionRewardList);
    }

    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _activityKey)
    {
        // All three values must be set before RefreshUI, because every lookup goes through
        // activityKey.
        eventType = _eventType;
        eventId = _eventId;
        activityKey = _activityKey;
        RefreshUI();
    }

    void RefreshUI()
    {
        RefreshTitle();
        // Must run before the effect check, which works on the specialRewardObjList this call
        // fills.
        CreateRewardItemAndSetInfo();
        MonoBehaviourSingleton<GameManager>.Instance.CheckEventSpecialRewardObjEffectActive(specialRewardObjList, newServerCompetitionRewardData.receiving_status != (int)BUTTON_RECEVIE_STATUS.RECEIVED);
        RefreshButtonStatusAndEffect();
    }

    void RefreshButtonStatusAndEffect()
    {
        // Only mission rewards get a claim button. Competition rewards show the position marker
        // instead, and only when position is true.
        confirmBtnObj.SetActive(newServerCompetitionRewardData.reward_type == (int)REWARD_TYPE.MISSION);
        selfPositionObj.SetActive(newServerCompetitionRewardData.reward_type == (int)REWARD_TYPE.COMPETITION && newServerCompetitionRewardData.position);
        if (newServerCompetitionRewardData.reward_type == (int)REWARD_TYPE.COMPETITION)
            OpenCanReceiveEffect(newServerCompetitionRewardData.position);
        else
        {
            // Example: status 1 gives a white button with its red point and glow on. Status 2 or 3
            // gives a gray button with both off.
            Color tempColor = newServerCompetitionRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE ? Color.white : Color.gray;
            confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(newServerCompetitionRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
            confirmBtnObj.transform.SetColor(tempColor);
            OpenCanReceiveEffect(newServerCompetitionRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
            // A status outside 1 to 3 leaves the button text as it was.
            switch ((BUTTON_RECEVIE_STATUS)newServerCompetitionRewardData.receiving_status)
            {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
                    break;
                case BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE:
                    Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000128");
                    break;
                case BUTTON_RECEVIE_STATUS.RECEIVED:
                    Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000042");
                    break;
            }
        }

    }

    void CreateRewardItemAndSetInfo()
    {
        // Despawns any previous items first, so calling this again rebuilds the row instead of
        // appending to it.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_NEW_SEVER_COMPETITION_REWARD_ITEM_OBJECT_TAG, m_EventNewServerCompetitionRewardList);
        foreach (APIClass.Event_Get_Activity_Ranking_List.Activity_Reward_List.Reward_List _reward in newServerCompetitionRewardData.reward_list)
        {
            GameObject tempItem = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_NEW_SEVER_COMPETITION_REWARD_ITEM_OBJECT_TAG, eventNewServerCompetitionRewardObj, m_EventNewServerCompetitionRewardList);
            Item_OneSlot itemOneSlot = tempItem.GetComponentInChildren<Item_OneSlot>(true);
            if (_reward.reward_type == (int)ENUM.ItemOneSlotType.equip)
            {
                // Gold or Emerald equipment uses the overload that also takes reward_lv, while
                // other equipment omits the level. Both kinds allow a long press to show details;
                // non-equipment items do not.
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(_reward.reward_id) == (int)CONST.RARITY_TYPE.Gold || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(_reward.reward_id) == (int)CONST.RARITY_TYPE.Emerald)
                //If Equip Type & item rarity is Gold Or Is Emerald
                {
                    itemOneSlot.SetInfo(_reward.reward_id, _reward.quantity, _reward.reward_lv, (ENUM.ItemOneSlotType)_reward.reward_type).EnableLongPressShowItemDetail();
                }
                else
                    itemOneSlot.SetInfo(_reward.reward_id, _reward.quantity, (ENUM.ItemOneSlotType)_reward.reward_type).EnableLongPressShowItemDetail();
            }
            else
            {
                itemOneSlot.SetInfo(_reward.reward_id, _reward.quantity, (ENUM.ItemOneSlotType)_reward.reward_type);
            }
            tempItem.SetActive(true);
            // Only flagged rewards join specialRewardObjList, and that list is emptied only by
            // Reset.
            if (_reward.reward_sp)
                specialRewardObjList.Add(tempItem);
        }
    }

    void OpenCanReceiveEffect(bool open)
    {
        // Every effect object follows the same flag.
        foreach (GameObject effectObj in canReceiveEffectObjArray)
            effectObj.SetActive(open);
    }

    void RefreshTitle()
    {
        titleText.text = newServerCompetitionRewardData.name;
        // Competition rows use the first bar sprite. Every other reward type uses the _2 variant.
        string spriteName = newServerCompetitionRewardData.reward_type == (int)REWARD_TYPE.COMPETITION ? "event_bg_eventfontbar" : "event_bg_eventfontbar_2";
        titleBgImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
    }
}
