/*
 * Shows the event PvP mission list as pooled slots and lets the player claim rewards one at a time
 * or all at once. On opening, mission master data is loaded through a reset list that is handed
 * back when the popup closes. Each population pass merges the cached server missions from every
 * refresh type with their master order, sorts them, and binds one slot per mission with its reward
 * list. A successful single or bulk claim shows the obtained items and requests a fresh mission
 * list. That list's callback repopulates the slots, which also recomputes whether the claim-all
 * button is active.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using ENUM;
using MasterClass;
using CLASS;
using APIClass;

public class Popup_EventPvpMission : GamePanel {
    /// <summary>
    /// Per-mission row combining the server's mission_value and status with the master order;
    /// PopulateReward uses it to sort missions before slots are bound.
    /// </summary>
    public class Mission {
        public int mission_value;
        public int status;
        public int order;

        public Mission(int _mission_value, int _status, int _order) {
            mission_value = _mission_value;
            status = _status;
            order = _order;
        }
    }

    public UnityEngine.UI.Text titleText;
    public UnityEngine.UI.Text receiveAllText;
    public GameObject closeBtn;
    public GameObject receiveAllBtn;
    public GameObject missionObj;

    /// <summary>
    /// Set by CheckCanReceive after each population; OnClick sends the claim-all request only while
    /// it is true.
    /// </summary>
    private bool m_CanReceiveAll = false;

    /// <summary>
    /// Pooled slot objects from the last population, despawned at the start of the next so rows
    /// never pile up.
    /// </summary>
    private List<GameObject> m_MissionObjList = new List<GameObject>();

    /// <summary>
    /// Mission master data keyed by mission id; every mission id in the server list needs an entry
    /// here or the dictionary lookups in PopulateReward throw.
    /// </summary>
    private Dictionary<string, Mission_Data> m_MissionData = new Dictionary<string, Mission_Data>();

    /// <summary>
    /// Filled by GetMaster_Data in In and passed back to ResetMasterData in OnOut, so the mission
    /// table loaded for this popup is released when it closes.
    /// </summary>
    private List<MasterData> m_ResetList = new List<MasterData>();

    /// <summary>
    /// Pool key shared by the despawn and spawn calls so slot objects are reused between
    /// populations.
    /// </summary>
    private const string OBJ_NAME = "Popup_EventPvpMission_Obj";

    private void Start() {
        EventListener.Get(closeBtn).onClick = OnClick;
        EventListener.Get(receiveAllBtn).onClick = OnClick;
    }

    public override void In() {
        m_MissionData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Mission_Data>>(MasterData.mission_data, m_ResetList);

        LanguageCheck();

        base.In();
    }

    protected override void OnIn() {
        PopulateReward();
    }

    protected override void OnOut() {
        MasterDataManager.Instance.ResetMasterData(m_ResetList);
    }

    private void LanguageCheck() {
        titleText.text = Localization.GetString("041000278");
        receiveAllText.text = Localization.GetString("005000007");
    }

    /// <summary>
    /// Sets m_CanReceiveAll when any mission in any refresh type has status 1 and tints the
    /// claim-all button white, otherwise grey; shouldBreak lets the first hit leave the outer loop
    /// as well.
    /// </summary>
    private void CheckCanReceive() {
        m_CanReceiveAll = false;
        Event_Pvp_Mission_List eventPvpMissionList = GameAPI.Instance.GetEvent_Pvp_Mission_List();
        foreach (var eventPvpMissionListData in eventPvpMissionList.refresh_type.Keys) {
            bool shouldBreak = false;
            var refreshType = eventPvpMissionList.refresh_type[eventPvpMissionListData];
            foreach (var data in refreshType.mission_data.Keys) {
                var missionData = refreshType.mission_data[data];
                if (missionData.status == 1) {
                    m_CanReceiveAll = true;
                    shouldBreak = true;
                    break;
                }
            }
            if (shouldBreak) {
                break;
            }
        }

        var btnColor = m_CanReceiveAll ? UnityEngine.Color.white : UnityEngine.Color.grey;
        Utility.SetColor(receiveAllBtn.transform, btnColor);
    }

    private void PopulateReward() {
        // Returns the previous slots to the pool before rebuilding, since this runs again after
        // every successful claim.
        PoolManager.Instance.DespawnList(OBJ_NAME, m_MissionObjList);

        Event_Pvp_Mission_List eventPvpMissionList = GameAPI.Instance.GetEvent_Pvp_Mission_List();
        Event_Pvp_Info eventPvpInfo = GameAPI.Instance.GetEvent_Pvp_Info();
        var eventClassDatas = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Event_Pvp_Class_Data>>(MasterData.event_pvp_class_data);
        // The player's group_id picks the class data set handed to each slot; that key must exist.
        var eventClassData = eventClassDatas[eventPvpInfo.pvp_data.group_id];
        var missions = new Dictionary<string, Mission>();
        foreach (var eventPvpMissionListData in eventPvpMissionList.refresh_type.Keys) {
            var refreshType = eventPvpMissionList.refresh_type[eventPvpMissionListData];
            foreach (var data in refreshType.mission_data.Keys) {
                var missionData = refreshType.mission_data[data];
                var missionMasterData = m_MissionData[data];
                var mission = new Mission(missionData.mission_value, missionData.status, missionMasterData.order);
                // Add throws if the same mission id appears under two refresh types, so ids must
                // be unique across the whole list.
                missions.Add(data, mission);
            }
        }
        // Lower status first, then lower master order; e.g. status 1 with order 5 precedes status
        // 1 with order 9, and both precede any status 3 mission. The loop below relies on the new
        // dictionary enumerating in this insertion order.
        missions = missions.OrderBy(pair => pair.Value.status).ThenBy(pair => pair.Value.order).ToDictionary(pair => pair.Key, pair => pair.Value);

        foreach (var id in missions.Keys) {
            var missionMasterData = m_MissionData[id];
            GameObject slotObj = PoolManager.Instance.SpawnInList(OBJ_NAME, missionObj, m_MissionObjList);
            EventPvpMission_OneSlot slot = slotObj.GetComponent<EventPvpMission_OneSlot>();

            var commonData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Cmn_Reward_Data>>(MasterData.cmn_reward_data);
            var reward_list = commonData[missionMasterData.reward_id].reward_list;
            // The callback claims just this mission; the foreach variable id is scoped per
            // iteration, so each slot's callback captures its own id.
            slot.SetInfo(missions[id], missionMasterData, reward_list, eventClassData, () => {
                GameAPI.Instance.Event_Pvp_Mission_Complete(id, (isSuccess, errorCode, _) => {
                    if (isSuccess == true) {
                        var completeMissionResult = GameAPI.Instance.GetEvent_Pvp_Mission_Complete();
                        var list = completeMissionResult.receive_list;
                        // Converts the server's receive_list into ItemInfo entries one to one for
                        // the obtain popup.
                        ItemInfo[] itemInfo = new ItemInfo[list.Length];
                        for (int i = 0; i < itemInfo.Length; i++) {
                            itemInfo[i] = new ItemInfo(list[i].reward_id, (ItemOneSlotType)list[i].reward_type, list[i].quantity, list[i].reward_lv);
                        }

                        // Refetches the mission list; on success OnEvent_Pvp_Mission_List
                        // repopulates the slots and the claim-all state.
                        GameAPI.Instance.Event_Pvp_Mission_List(OnEvent_Pvp_Mission_List);

                        GameManager.Instance.ShowCommonObtain(itemInfo);
                    }
                });
            });
            slotObj.SetActive(true);
        }

        // Runs after every population so the claim-all flag and button tint follow the latest
        // cached data.
        CheckCanReceive();
    }

    /// <summary>
    /// Changes every status-1 mission in the cached list to status 3 in place, without any server
    /// request.
    /// </summary>
    private void UpdateAllMission() {
        Event_Pvp_Mission_List eventPvpMissionList = GameAPI.Instance.GetEvent_Pvp_Mission_List();
        foreach (var eventPvpMissionListData in eventPvpMissionList.refresh_type.Keys) {
            var refreshType = eventPvpMissionList.refresh_type[eventPvpMissionListData];
            foreach (var data in refreshType.mission_data.Keys) {
                var missionData = refreshType.mission_data[data];
                if (missionData.status == 1) {
                    missionData.status = 3;
                }
            }
        }
    }

    /// <summary>
    /// Sets status 3 on targetID in every refresh type that contains it, whatever its current
    /// status; an id found nowhere changes nothing.
    /// </summary>
    private void UpdateMission(string targetID) {
        Event_Pvp_Mission_List eventPvpMissionList = GameAPI.Instance.GetEvent_Pvp_Mission_List();
        foreach (var eventPvpMissionListData in eventPvpMissionList.refresh_type.Keys) {
            var refreshType = eventPvpMissionList.refresh_type[eventPvpMissionListData];
            if (refreshType.mission_data.ContainsKey(targetID) == true) {
                refreshType.mission_data[targetID].status = 3;
            }
        }
    }

    void OnClick(GameObject obj) {
        if (obj == closeBtn) {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.EventPvpMission);
        }
        else if (obj == receiveAllBtn) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The confirm sound plays even when nothing can be claimed; the request goes out only
            // while at least one mission has status 1.
            if (m_CanReceiveAll == false) {
                return;
            }

            GameAPI.Instance.Event_Pvp_Mission_Claim_All((isSuccess, errorCode, _) => {
                if (isSuccess == true) {
                    var completeMissionResult = GameAPI.Instance.GetEvent_Pvp_Mission_Claim_All();
                    var list = completeMissionResult.receive_list;
                    ItemInfo[] itemInfo = new ItemInfo[list.Length];
                    for (int i = 0; i < itemInfo.Length; i++) {
                        itemInfo[i] = new ItemInfo(list[i].reward_id, (ItemOneSlotType)list[i].reward_type, list[i].quantity, list[i].reward_lv);
                    }

                    // Same refresh path as a single claim: the new list drives a full
                    // repopulation.
                    GameAPI.Instance.Event_Pvp_Mission_List(OnEvent_Pvp_Mission_List);

                    GameManager.Instance.ShowCommonObtain(itemInfo);
                }
            });
        }
    }

    /// <summary>
    /// On failure the existing slots are left as they were.
    /// </summary>
    private void OnEvent_Pvp_Mission_List(bool isSuccess, int errorCode, object userData) {
        if (isSuccess) {
            PopulateReward();
        }
    }
}
