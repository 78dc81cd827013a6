/*
 * Drives one mission row in a time-limited event list. SetMissionInfo looks up the player's
 * mission state in the cached API mission list by event_key. It then finds the master mission row
 * by the same key and the master reward row by that mission's reward_id, and from these fills the
 * title, progress, pooled reward icons and button look. A click either jumps to the mission's
 * destination or, while a reward is waiting, calls the receive API. On success it marks the cached
 * entry received, merges any follow-up missions into the cache, asks the parent
 * Event_TimeLimitMission to add and re-sort rows, and shows the obtained items. Reset returns the
 * reward icons to the pool and restores the button tint.
 */
using MasterClass;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Event_TimeLimitMission_OneSlot : MonoBehaviour, IReset
{
    public GameObject reward_obj;

    public GameObject confirm_btn;

    public GameObject progress_obj;

    public Text progress_text;

    public Text title_text;

    public Image progressBar_image;

    public Image redPoint_image;

    // 顯示任務的樣子
    private Mission_Data master_mission_data;

    // 顯示獎勵的
    private Cmn_Reward_Data master_reward_data;

    // 這個任務，被使用者處理過後
    private APIClass.Event_Get_Unit_Mission_List.Event_Mission_Data data;

    private Button_Status btn_status;

    private int sort_order;

    private string unit_id;

    private string active_key;

    private string event_key;

    // 每個任務的獎勵
    private List<GameObject> rewardOneSlot_list = new List<GameObject>();

    private readonly string EVENT_MISSION_ITEM_TAG = "EVENT_MISSION_ITEM_TAG";

    /// <summary>
    /// Values are cast straight from the server's data.status, so they must match its numeric
    /// status codes; 2 has no member.
    /// </summary>
    private enum Button_Status
    {
        NoMath = 0,
        WaitReceive = 1,
        Received = 3
    }

    private void Awake()
    {
        RegisterBtnEvent();
    }

    private void RegisterBtnEvent()
    {
        EventListenerScroll.Get(confirm_btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// unit_id has to be assigned before SetMissionUI, which reads it for the character name; the
    /// master lookups use dictionary indexers, so an event_key or reward_id missing from master
    /// data throws.
    /// </summary>
    public void SetMissionInfo(string active_id, string id, string key)
    {
        unit_id = id;
        active_key = active_id;
        event_key = key;

        data = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List().mission_data[event_key];
        master_mission_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Mission_Data>>(ENUM.MasterData.mission_data, null)[event_key];
        master_reward_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Cmn_Reward_Data>>(ENUM.MasterData.cmn_reward_data, null)[master_mission_data.reward_id];

        SetMissionUI();
        CreateRewardAndSetInfo();

        //排序用
        btn_status = (Button_Status)data.status;
        sort_order = master_mission_data.order;
        CheckButtonStatus(btn_status);
    }

    private void SetMissionUI()
    {
        // The title format depends on the condition: 56 passes only the character name, 59 also
        // passes a localized quality name found by the threshold as a string key, and any other
        // condition passes the threshold number.
        int condition_move_unit_lv_up = 56;
        int condition_unit_union_mission = 59;

        string cName = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(unit_id);

        if (data.condition == condition_move_unit_lv_up)
        {
            title_text.text = Localization.GetString(master_mission_data.name, cName);
        }
        else if (data.condition == condition_unit_union_mission)
        {
            title_text.text = Localization.GetString(master_mission_data.name, cName, Localization.GetString(MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, null)[master_mission_data.threshold.ToString()].name));
        }
        else
        {
            title_text.text = Localization.GetString(master_mission_data.name, cName, master_mission_data.threshold);
        }

        progress_text.text = data.mission_value + " / " + master_mission_data.threshold;
        // The float cast avoids integer division; for example mission_value 3 and threshold 10
        // give 0.3 instead of 0.
        progressBar_image.fillAmount = (float)data.mission_value / master_mission_data.threshold;

        // Text and bar are always filled, but only shown when the master row sets show_volume.
        progress_obj.SetActive(master_mission_data.show_volume);
    }


    private void CreateRewardAndSetInfo()
    {
        //reward
        for (int i = 0; i < master_reward_data.reward_list.Length; i++)
        {
            // The list passed here is the one Reset later hands back to the pool.
            var r_obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_MISSION_ITEM_TAG, reward_obj, rewardOneSlot_list);
            Cmn_Reward_Data.Reward_List_Data item = master_reward_data.reward_list[i];
            // Only type 2 rewards get long-press details; unit-kind items also pass their level.
            if (item.type == 2)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(item.item_id) == (int)ENUM.ItemOneSlotType.unit || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(item.item_id) == (int)ENUM.ItemOneSlotType.UnitWithNoLv)
                {
                    r_obj.GetComponent<Item_OneSlot>().SetInfo(item.item_id, item.count, item.lv, (ENUM.ItemOneSlotType)item.type).EnableLongPressShowItemDetail();
                }

                else
                {
                    r_obj.GetComponent<Item_OneSlot>().SetInfo(item.item_id, item.count, (ENUM.ItemOneSlotType)item.type).EnableLongPressShowItemDetail();
                }
            }

            else
            {
                r_obj.GetComponent<Item_OneSlot>().SetInfo(item.item_id, item.count, (ENUM.ItemOneSlotType)item.type);
            }

            r_obj.SetActive(true);
        }
    }

    private void CheckButtonStatus(Button_Status status)
    {
        string btn_text = string.Empty;
        string btn_color = string.Empty;
        // The red point appears only while a reward is waiting to be received.
        redPoint_image.gameObject.SetActive(status == Button_Status.WaitReceive);
        switch (status)
        {
            case Button_Status.NoMath:
                //是沒有完成任務
                btn_text = Localization.GetString("041000199");
                btn_color = CONST.COMMON_BUTTON_YELLOW_TYPE_ONE;
                break;
            case Button_Status.WaitReceive:
                btn_text = Localization.GetString("041000198");
                btn_color = CONST.COMMON_BUTTON_RED_TYPE_ONE;
                break;
            case Button_Status.Received:
                btn_text = Localization.GetString("041000200");
                btn_color = CONST.COMMON_BUTTON_RED_TYPE_ONE;
                // Nothing in CheckButtonStatus sets the tint back, so a reused row relies on Reset
                // restoring white.
                Utility.SetColor(confirm_btn.transform, Color.gray);
                break;
        }
        Utility.GetComponent<Text>(confirm_btn, "Btn_Text").text = btn_text;
        Utility.GetComponent<Image>(confirm_btn, "Btn_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(btn_color);
    }


    public int GetSort_Order()
    {
        return sort_order;
    }

    public int GetButton_Status()
    {
        return (int)btn_status;
    }

    /// <summary>
    /// Callback for the receive API; on failure nothing changes, so the row stays in WaitReceive
    /// and can be clicked again.
    /// </summary>
    private void OnEvent_Unit_Mission_Receive(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The parent is found by object name each time, so an active object named
            // "TimeLimitMission" carrying Event_TimeLimitMission must exist.
            var parentGO = GameObject.Find("TimeLimitMission");
            var td_nm = parentGO.GetComponent<Event_TimeLimitMission>();

            // The shared cached list is updated as well as this row, so other readers of that list
            // see the received state.
            MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List().mission_data[event_key].status = (int)Button_Status.Received;
            btn_status = Button_Status.Received;
            CheckButtonStatus(btn_status);

            foreach (var item in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Unit_Mission_Receive().mission_data.Keys)
            {
                var next_m = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Unit_Mission_Receive().mission_data[item];
                // Each follow-up mission from the receive response is copied into the cached list
                // under its key, so later lookups by that key find condition, value and status.
                MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List().mission_data.Add(item, new APIClass.Event_Get_Unit_Mission_List.Event_Mission_Data());
                MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List().mission_data[item].condition = next_m.condition;
                MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List().mission_data[item].mission_value = next_m.mission_value;
                MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Unit_Mission_List().mission_data[item].status = next_m.status;

                td_nm.CreateNextMissionOneSlot(item);
            }
            // Sorting runs once, after every new row is created.
            td_nm.SortMission();

            var reward_list = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Unit_Mission_Receive().receive_list;
            // The obtained items are turned into ItemInfo entries in server order for the common
            // obtain popup.
            CLASS.ItemInfo[] _list = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Unit_Mission_Receive().receive_list.Length];
            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Unit_Mission_Receive().receive_list.Length; i++)
            {
                _list[i] = new CLASS.ItemInfo(reward_list[i].reward_id, (ENUM.ItemOneSlotType)reward_list[i].reward_type, reward_list[i].quantity, reward_list[i].reward_lv);
            }
            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(_list, true);
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (btn == confirm_btn)
        {
            // Received has no case, so clicking a finished row only plays the sound.
            switch (btn_status)
            {
                case Event_TimeLimitMission_OneSlot.Button_Status.NoMath:
                    MonoBehaviourSingleton<GameManager>.Instance.MoveByTypeAndValue(master_mission_data.movetype, master_mission_data.movevalue);
                    break;
                case Event_TimeLimitMission_OneSlot.Button_Status.WaitReceive:
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Unit_Mission_Receive(active_key, event_key, OnEvent_Unit_Mission_Receive);
                    break;
            }
        }
    }

    public void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_MISSION_ITEM_TAG, rewardOneSlot_list);
        Utility.SetColor(confirm_btn.transform, Color.white);
    }
}
