/*
 * Lists the event boss missions with their rewards and lets the player claim one mission or all
 * claimable ones. In loads the mission master data and records it in m_ResetList so that OnOut can
 * put it back; OnIn then builds the rows. PopulateReward merges the server mission list with the
 * master data, sorts the rows and fills pooled slot objects. Each claim call, on success, asks for
 * a fresh mission list, whose callback rebuilds the rows, and shows the obtained items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using MasterClass;
using System.Linq;

public class Popup_EventBossMission : GamePanel
{
    #region 参照付け

    public Text titleText;                  // イベントボスクエスト (多言語化)
    public Text receiveAllText;             // 全て受け取る (多言語化)

    public GameObject closeBtn;             // 閉じるボタン
    public GameObject receiveAllBtn;        // 受け取るボタン
    public GameObject missionObj;           // クエスト項目

    #endregion

    #region 変数宣言

    /// <summary>
    /// Slot objects currently taken from the pool, returned at the start of every rebuild.
    /// </summary>
    private List<GameObject> m_MissionObjList = new List<GameObject>();     //ミッションのオブジェクトのリスト

    /// <summary>
    /// True when at least one mission has status 1; it gates the receive-all button.
    /// </summary>
    private bool m_CanReceiveAll = false;

    /// <summary>マスターデータの保持した辞書リスト</summary>
    private Dictionary<string, Mission_Data> m_MissionData = new Dictionary<string, Mission_Data>();

    private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

    private const string OBJ_NAME = "Popup_EventBossMission_Obj";

    #endregion

    #region メソッド

    //============================================================
    // unity上でのスタート
    //============================================================
    void Start()
    {
        EventListener.Get(closeBtn).onClick = OnClick;
        EventListener.Get(receiveAllBtn).onClick = OnClick;
    }

    public override void In()
    {
        // Passing m_ResetList registers this master data for the reset in OnOut.
        m_MissionData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Mission_Data>>(ENUM.MasterData.mission_data, m_ResetList);

        LanguageCheck();
        base.In();
    }

    protected override void OnIn()
    {
        PopulateReward();
    }

    protected override void OnOut()
    {
        // 終了時にマスターデータを元に戻す
        MasterDataManager.Instance.ResetMasterData(m_ResetList);
    }

    /// <summary>
    /// 多言語化
    /// </summary>
    void LanguageCheck()
    {
        titleText.text      = Localization.GetString("041000278");
        receiveAllText.text = Localization.GetString("005000007");
    }

    /// <summary>
    /// 全てのクエストを受け取れるか確認
    /// </summary>
    private void CheckCanReceive()
    {
        m_CanReceiveAll = false;
        APIClass.Event_Boss_Mission_List api = GameAPI.Instance.GetEvent_Boss_Mission_List();
        // Scans every refresh group and stops at the first mission with status 1; both loops need
        // a break, which is why isBreak carries the exit out of the inner loop.
        foreach (string key in api.refresh_type.Keys)
        {
            bool isBreak = false;
            APIClass.Event_Boss_Mission_List.Refresh_Type refreshType = api.refresh_type[key];
            foreach (string key2 in refreshType.mission_data.Keys)
            {
                APIClass.Event_Boss_Mission_List.Mission_Data missionData = refreshType.mission_data[key2];
                if (missionData.status == 1)
                {
                    m_CanReceiveAll = true;
                    isBreak = true;
                    break;
                }
            }
            if (isBreak)
            {
                break;
            }
        }

        // The button stays clickable when grey; OnClick checks m_CanReceiveAll and does nothing in
        // that case.
        Color receiveAllBtnColor = m_CanReceiveAll ? Color.white : Color.grey;
        Utility.SetColor(receiveAllBtn.transform, receiveAllBtnColor);
    }

    /// <summary>
    /// 報酬欄の内容を生成する処理
    /// </summary>
    private void PopulateReward()
    {
        //全てのオブジェクトをPollに返す
        PoolManager.Instance.DespawnList(OBJ_NAME, m_MissionObjList);

        APIClass.Event_Boss_Mission_List api = GameAPI.Instance.GetEvent_Boss_Mission_List();
        APIClass.Event_Boss_Info api2 = GameAPI.Instance.GetEvent_Boss_Info();

        Dictionary<string, Event_Boss_Data> bossData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Event_Boss_Data>>(ENUM.MasterData.event_boss_data);
        // The boss master entry is picked by the group id in the current event info and is handed
        // to every slot.
        Event_Boss_Data currentBossData = bossData[api2.boss_data.group_id];
        
        Dictionary<string, Mission> refreshDict = new Dictionary<string, Mission>();

        foreach (string missionListKey in api.refresh_type.Keys)
        {
            APIClass.Event_Boss_Mission_List.Refresh_Type refreshType = api.refresh_type[missionListKey];
            foreach (string missionKey in refreshType.mission_data.Keys)
            {
                APIClass.Event_Boss_Mission_List.Mission_Data missionData = refreshType.mission_data[missionKey];
                // Each server mission id must exist in the mission master data, or the indexer
                // throws.
                Mission_Data mission = m_MissionData[missionKey];

                Mission mission2 = new Mission(missionData.mission_value, missionData.status, mission.order);
                // Add throws if the same mission id appears under two refresh groups.
                refreshDict.Add(missionKey, mission2);
            }
        }

        // 達成状態と表示順でソート
        refreshDict = refreshDict.OrderBy(pair => pair.Value.status).ThenBy(pair => pair.Value.order).ToDictionary(pair => pair.Key, pair => pair.Value);

        foreach (string Id in refreshDict.Keys)
        {
            // Copied into a local that the claim callback below captures, so each slot claims its
            // own mission id.
            string id = Id;
            Mission_Data targetData = m_MissionData[id];

            // オブジェクトをPoolから取得
            GameObject obj = PoolManager.Instance.SpawnInList(OBJ_NAME, missionObj, m_MissionObjList);

            EventBossMission_OneSlot missionOne = obj.GetComponent<EventBossMission_OneSlot>();

            Dictionary<string, Cmn_Reward_Data> cmnRewardData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Cmn_Reward_Data>>(ENUM.MasterData.cmn_reward_data);

            // The reward shown in the slot comes from the common reward master entry named by the
            // mission's reward id.
            MasterClass.Cmn_Reward_Data.Reward_List_Data[] rewardDataArray = cmnRewardData[targetData.reward_id].reward_list;
            missionOne.SetInfo(refreshDict[Id], targetData, rewardDataArray, currentBossData, () =>
            {
                // Claiming one mission calls the complete API; on failure nothing here changes.
                GameAPI.Instance.Event_Boss_Mission_Complete(id, (bool isSuccess, int errorCode, object userData) =>
                {
                    if (isSuccess)
                    {
                        APIClass.Event_Boss_Mission_Complete completeApi = GameAPI.Instance.GetEvent_Boss_Mission_Complete();

                        APIClass.Event_Boss_Mission_Complete.Reward_List[] rewardListArray = completeApi.receive_list;
                        CLASS.ItemInfo[] itemInfoArray = new CLASS.ItemInfo[rewardListArray.Length];
                        for(int i = 0; i < itemInfoArray.Length; i++)
                        {
                            // Each server reward entry becomes an ItemInfo, with its reward type
                            // cast to the slot type enum, for the obtain popup.
                            itemInfoArray[i] = new CLASS.ItemInfo(rewardListArray[i].reward_id, (ENUM.ItemOneSlotType)rewardListArray[i].reward_type, rewardListArray[i].quantity, rewardListArray[i].reward_lv);
                        }

                        // Requesting the list again makes OnEvent_Boss_Mission_List rebuild the
                        // rows with the new statuses.
                        GameAPI.Instance.Event_Boss_Mission_List(OnEvent_Boss_Mission_List, true);
                        GameManager.Instance.ShowCommonObtain(itemInfoArray, false, null);
                    }
                }, true);
            });
            obj.SetActive(true);
        }

        // Runs after the rows are built so the button colour matches the list just shown.
        CheckCanReceive();
    }

    /// <summary>
    /// 一括受け取り可能な報酬を未回収扱いにする
    /// </summary>
    private void UpdateAllMission()
    {
        //ステータスを2以上に
        APIClass.Event_Boss_Mission_List api = GameAPI.Instance.GetEvent_Boss_Mission_List();
        foreach (string key in api.refresh_type.Keys)
        {
            APIClass.Event_Boss_Mission_List.Refresh_Type refreshType = api.refresh_type[key];
            foreach (string key2 in refreshType.mission_data.Keys)
            {
                APIClass.Event_Boss_Mission_List.Mission_Data missionData = refreshType.mission_data[key2];
                if (missionData.status == 1)
                {
                    // Moves every status 1 mission to status 3 in the cached server data, without
                    // any request.
                    missionData.status = 3;
                }
            }
        }
    }

    /// <summary>
    /// 引数で指定した報酬を未回収扱いにする
    /// </summary>
    /// <param name="targetID"></param>
    private void UpdateMission(string targetID)
    {
        //ステータスを2以上に
        APIClass.Event_Boss_Mission_List api = GameAPI.Instance.GetEvent_Boss_Mission_List();
        foreach (string key in api.refresh_type.Keys)
        {
            APIClass.Event_Boss_Mission_List.Refresh_Type refreshType = api.refresh_type[key];
            // Only groups that contain the id are changed; an id in no group changes nothing.
            if (refreshType.mission_data.ContainsKey(targetID))
            {
                refreshType.mission_data[targetID].status = 3;
            }
        }
    }

    private void OnClick(GameObject obj)
    {
        // ボタンが押されたときのSE再生
        if (obj == closeBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EventBossMission);
        }
        else if(obj == receiveAllBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // The sound plays even when nothing can be claimed, but no request is sent then.
            if (!m_CanReceiveAll)
            {
                return;
            }

            GameAPI.Instance.Event_Boss_Mission_Claim_All((bool isSuccess, int errorCode, object userData) =>
            {
                if (isSuccess)
                {
                    APIClass.Event_Boss_Mission_Claim_All api = GameAPI.Instance.GetEvent_Boss_Mission_Claim_All();

                    APIClass.Event_Boss_Mission_Claim_All.Reward_List[] rewardListArray = api.receive_list;
                    CLASS.ItemInfo[] itemInfoArray = new CLASS.ItemInfo[rewardListArray.Length];
                    for (int i = 0; i < itemInfoArray.Length; i++)
                    {
                        itemInfoArray[i] = new CLASS.ItemInfo(rewardListArray[i].reward_id, (ENUM.ItemOneSlotType)rewardListArray[i].reward_type, rewardListArray[i].quantity, rewardListArray[i].reward_lv);
                    }

                    GameAPI.Instance.Event_Boss_Mission_List(OnEvent_Boss_Mission_List, true);
                    GameManager.Instance.ShowCommonObtain(itemInfoArray, false, null);
                }
            }, true);
        }
    }

    /// <summary>
    /// ミッションリスト更新時の処理
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="errorCode"></param>
    /// <param name="userData"></param>
    private void OnEvent_Boss_Mission_List(bool isSuccess, int errorCode, object userData)
    {
        // A failed refresh keeps the rows from the last successful build.
        if (isSuccess)
        {
            PopulateReward();
        }
    }

    #endregion

    /// <summary>
    /// Row data for one mission: the server value and status with the master order, used as the
    /// sort key and passed to the slot.
    /// </summary>
    public class Mission
    {
        public ulong    mission_value;
        public int      status;
        public int      order;

        public Mission(ulong _mission_value, int _status, int _order)
        {
            mission_value = _mission_value;
            status = _status;
            order = _order;
        }
    }
}
