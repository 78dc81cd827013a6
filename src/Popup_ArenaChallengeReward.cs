/*
 * Shows the arena mission popup: a header with best and current rank, a block with today's
 * challenge count and the reward for the player's current rank bracket, and a pooled list of
 * mission rows for one of two tabs. In() loads the master tables and requests the mission list,
 * and base.In() is called only inside that request's success callback, after the header and daily
 * tab are built. Opening a tab returns the old rows to the pool, spawns one row per mission key of
 * that tab and recomputes whether any mission is claimable. The claim-all button calls the current
 * tab's claim endpoint, marks claimed missions in the cached list, refreshes the rows and shows
 * the rewards. Out() hands the master data list used on entry to ResetMasterData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MasterClass;
using ElneRo;

public class Popup_ArenaChallengeReward : GamePanel
{
    /// <summary>
    /// The numeric values double as keys into the server mission list: CreateMissionObjAndSetInfo
    /// turns DailyChallenge into "1" and HighestReward into "2" through
    /// refresh_type[((int)type).ToString()]. None is the value before In() sets DailyChallenge.
    /// </summary>
    private enum MissionType
    {
        None = 0,

        DailyChallenge = 1,

        HighestReward = 2,
    };

    // 任務狀態
    private enum MissionStatus
    {
        /// <summary>
        /// Values are compared with the integer status from the server and with
        /// ArenaMission_OneSlot.missionStatus; only Complete (1) counts as claimable, and a
        /// successful claim-all turns each Complete entry into Received (3).
        /// </summary>
        Complete = 1,

        Going = 2,

        Received = 3
    };

    #region Public Property
    // 關閉 Button
    public GameObject closeBtnObj;

    // 保持排名 Reward Obj
    public GameObject keepRankRewardObj;

    // 龍門排行挑戰任務 Text
    public Text titleText;

    // 目前排名 Text
    public Text titleRankText;

    // 每日挑戰 Tab Obj
    public GameObject dailyChallengeTabObj;

    // 最高獎勵 Tab Obj
    public GameObject highestRewardTabObj;

    // 一鍵領取 Obj
    public GameObject receiveAllMissionBtnObj;

    // 保持排名 Reward Item Obj
    public GameObject keepRankRewardItemObj;

    // Mission Scroll Rect
    public ScrollRect missionScrollRect;

    // Mission Scroll Slider
    public Slider slider;

    // 任務 Obj
    public GameObject missionObj;
    #endregion
    #region Private Property
    // 目前任務類別
    private MissionType nowMissionType = MissionType.None;

    /// <summary>
    /// 是否有完成任務
    /// </summary>
    private bool hasCompleteMission = false;

    // 遊戲預設值
    private Game_Settings_Table_Data game_settings_table_data;

    // 決鬥排名獎勵
    private Dictionary<string, Pk_Reward_Data> pk_reward_data;

    // 獎勵掉落
    private Dictionary<string, Stage_Drop_Data> stage_drop_data;

    // 任務
    private Dictionary<string, Mission_Data> missionData;

    // 排名獎勵
    private Dictionary<string, Cmn_Reward_Data> cmn_reward_data;

    #region Pool parameters
    // 保持排名 Reward Pool Tag
    private readonly string KEEP_RANK_REWARD_OBJ_TAG = "ArenaChallengeReward_KEEP_RANK_REWARD_OBJ_TAG";

    // 保持排名 Reward 物件清單
    private List<GameObject> m_KeepRankRewardObjList = new List<GameObject>();

    // Mission Pool Tag
    private readonly string MISSION_OBJ_TAG = "ArenaChallengeReward_MISSION_OBJ_TAG";
    // Mission 物件清單
    private List<GameObject> m_MissionObjList = new List<GameObject>();
    #endregion

    // 需要讀取的 Master 類型 Enum
    private List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();
    #endregion

    #region Private Method
    /// <summary>
    /// [私有] 設定 Master 資料
    /// </summary>
    private void SetMasterData()
    {
        // Every table is fetched with the same masterDataList, which Out() later passes to
        // ResetMasterData; In() calls this before the request whose callback reads
        // game_settings_table_data, pk_reward_data and stage_drop_data.
        game_settings_table_data = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, masterDataList);
        pk_reward_data = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Pk_Reward_Data>>(ENUM.MasterData.pk_reward_data, masterDataList);
        stage_drop_data = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Stage_Drop_Data>>(ENUM.MasterData.stage_drop_data, masterDataList);
        missionData = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Mission_Data>>(ENUM.MasterData.mission_data, masterDataList);
        cmn_reward_data = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Cmn_Reward_Data>>(ENUM.MasterData.cmn_reward_data, masterDataList);
    }
    #endregion

    #region Overrid Method
    /// <summary>
    /// Awake runs once per instance, so the listeners below are attached once even when the popup
    /// is opened and closed many times.
    /// </summary>
    protected void Awake()
    {
        // 註冊按鈕事件
        RegisterBtnsEvent();

        // 本地化文字物件
        SetUILocalizationLabel();
    }
    #endregion
    #region Private Method
    /// <summary>
    /// [私有] 註冊按鈕事件
    /// </summary>
    private void RegisterBtnsEvent()
    {
        // All four buttons share OnClickFunction, which tells them apart by comparing the clicked
        // object with each field.
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(dailyChallengeTabObj).onClick = OnClickFunction;
        EventListener.Get(highestRewardTabObj).onClick = OnClickFunction;
        EventListener.Get(receiveAllMissionBtnObj).onClick = OnClickFunction;

        // The scroll view and the slider update each other inverted, because
        // verticalNormalizedPosition is 1 at the top; e.g. a scroll position of 0.25 sets the
        // slider to 0.75, and a slider value of 0.75 sets the scroll position back to 0.25.
        missionScrollRect.onValueChanged.AddListener((Vector2 a) => { ChangeScrollPos(); });
        slider.onValueChanged.AddListener((float a) => { ChangeSliderPos(); });
    }

    public void ChangeScrollPos()
    {
        slider.value = 1 - missionScrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        missionScrollRect.verticalNormalizedPosition = 1 - slider.value;
    }

    /// <summary>
    /// [私有] 本地化文字物件
    /// </summary>
    private void SetUILocalizationLabel()
    {
        titleText.text = ElneRo.Localization.GetString("025000038");                                                           // 龍門排行挑戰任務
        ElneRo.Utility.GetComponent<Text>(keepRankRewardObj, "RankingTimes/Title_Text").text = ElneRo.Localization.GetString("025000017");    // 今日挑戰次數
        // The hint is wrapped in a rich-text color tag, so its color comes from the tag rather
        // than from the Text component.
        ElneRo.Utility.GetComponent<Text>(keepRankRewardObj, "RankingTimes/Hint_Text").text = "<color=#c3300fff>" + ElneRo.Localization.GetString("025000018") + "</color>"; // 增加挑戰次數
        // These two labels are written on missionObj, the object passed as the source to
        // SpawnInList for every mission row, not on the spawned rows.
        ElneRo.Utility.GetComponent<Text>(missionObj, "ProgressTextType/TargetRank/Title_Text").text = ElneRo.Localization.GetString("025000039");    // 目標名次
        ElneRo.Utility.GetComponent<Text>(missionObj, "ProgressTextType/NowRank/Title_Text").text = ElneRo.Localization.GetString("025000014");       // 目前名次
        ElneRo.Utility.GetComponent<Text>(receiveAllMissionBtnObj, "Text").text = ElneRo.Localization.GetString("005000007");                         // 全部領取
    }

    /// <summary>
    /// [私有] 點擊關閉按鈕(OneClick),點擊 Tab
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        // 關閉按鈕音效
        string soundName = clickedObj == closeBtnObj ? CONST.SE_Close : CONST.SE_Tab;
        // Close plays the close sound and every other button the tab sound, including claim-all
        // and a click on the tab that is already open.
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(soundName);

        if (clickedObj == closeBtnObj)  // 關閉
        {
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ArenaChallengeReward);
        }
        else if (clickedObj == dailyChallengeTabObj)   // Tab
        {
            // Clicking the open tab returns here, so its rows are not rebuilt and the scroll
            // position is kept.
            if (nowMissionType == MissionType.DailyChallenge)
                return;

            // ChangeTab runs SetTabSibling afterwards, so the sibling order that remains is the
            // one set there.
            nowMissionType = MissionType.DailyChallenge;
            dailyChallengeTabObj.transform.SetAsFirstSibling();
            highestRewardTabObj.transform.SetAsLastSibling();
            ChangeTab(MissionType.DailyChallenge);
            CheckReceiveAllBtn();
        }
        else if (clickedObj == highestRewardTabObj)   // Tab
        {
            if (nowMissionType == MissionType.HighestReward)
                return;

            nowMissionType = MissionType.HighestReward;
            highestRewardTabObj.transform.SetAsFirstSibling();
            dailyChallengeTabObj.transform.SetAsLastSibling();
            ChangeTab(MissionType.HighestReward);
            CheckReceiveAllBtn();
        }
        else if (clickedObj == receiveAllMissionBtnObj)   // 一鍵領取
        {
            // hasCompleteMission comes from the last CheckReceiveAllBtn run; with no Complete
            // mission on this tab the click only plays the sound.
            if (hasCompleteMission)
                ReceiveAllCurrentTabMission();
        }
    }

    /// <summary>
    /// SetMasterData must run before the request, because RefreshUI inside the callback reads
    /// game_settings_table_data, pk_reward_data and stage_drop_data.
    /// </summary>
    public override void In()
    {
        // 設定 Master 資料
        SetMasterData();

        // 取得任務資訊
        ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Player_Arena_Mission_List((bool isSuccess, int errorCode, object userData) =>
        {
            // On failure nothing is built and base.In() is not called.
            if (isSuccess)
            {
                // 更新畫面
                RefreshUI();

                // 顯示 每日挑戰
                nowMissionType = MissionType.DailyChallenge;
                // ChangeTab is called directly instead of through OnClickFunction, so no tab sound
                // plays when the popup opens.
                ChangeTab(MissionType.DailyChallenge);

                // base.In() comes last so it runs only once the header, rank block and rows exist.
                base.In();
            }
        }, true);
    }

    protected override void OnIn()
    {
        // Starts the mission list at the top; DelayReset sets the same position again one frame
        // after the rows of a tab are spawned.
        missionScrollRect.verticalNormalizedPosition = 1;
    }

    protected override void OnOut()
    {
        // 將舊有的生成物件重新緩存起來
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(MISSION_OBJ_TAG, m_MissionObjList);
        // Returns the rows in both pooled lists to their pools when the panel leaves, so the next
        // In() spawns fresh rows from the current response.
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(KEEP_RANK_REWARD_OBJ_TAG, m_KeepRankRewardObjList);
    }

    public override void Out(UnityAction action)
    {
        // Hands ResetMasterData the same list that every GetMaster_Data call in SetMasterData
        // received, before the base class handles the close.
        ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    /// <summary>
    /// [私有] 更新畫面
    /// </summary>
    private void RefreshUI()
    {
        // The header and rank block depend only on the mission-list response and not on the tab,
        // so they are built once per In() rather than on each tab change.
        SetTitleRank();
        SetKeepRankRewardObj();
    }

    /// <summary>
    /// [私有] 切換 Tab
    /// </summary>
    /// <param name="rewardTabType">任務類別</param>
    private void ChangeTab(MissionType rewardTabType)
    {
        // Order matters: rows must be spawned before CheckReceiveAllBtn, which scans
        // m_MissionObjList for Complete statuses.
        SetTabSibling(rewardTabType);
        ChangeTabIamge(rewardTabType);
        CreateMissionObjAndSetInfo(rewardTabType);
        StartCoroutine(DelayReset());
        CheckReceiveAllBtn();
    }

    IEnumerator DelayReset()
    {
        // Waiting one frame lets the reset apply after the rows spawned this frame, so a newly
        // opened tab starts at the top of its new content.
        yield return null;
        missionScrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// [私有] 設定 Tab 階層
    /// </summary>
    /// <param name="rewardTabType">任務類別</param>
    private void SetTabSibling(MissionType rewardTabType)
    {
        // The selected tab becomes the last sibling, which Unity UI draws above the other tab.
        if (rewardTabType == MissionType.DailyChallenge)
        {
            dailyChallengeTabObj.transform.SetAsLastSibling();
            highestRewardTabObj.transform.SetAsFirstSibling();
        }
        else
        {
            dailyChallengeTabObj.transform.SetAsFirstSibling();
            highestRewardTabObj.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// [私有] 產生 Mission 物件並設定資訊
    /// </summary>
    /// <param name="rewardTabType">任務類別</param>
    private void CreateMissionObjAndSetInfo(MissionType rewardTabType)
    {
        // 將舊有的生成物件重新緩存起來
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(MISSION_OBJ_TAG, m_MissionObjList);

        // 產生 Mission
        foreach (string key in ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().refresh_type[((int)rewardTabType).ToString()].mission_data.Keys)
        {
            // Each key of the tab's mission_data yields one row named after the key; the row gets
            // the key and the tab number (1 or 2) and reads its mission from those.
            GameObject tmpMissionObj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(MISSION_OBJ_TAG, missionObj, m_MissionObjList);
            tmpMissionObj.name = key;
            tmpMissionObj.GetComponent<ArenaMission_OneSlot>().SetInfo(key, (int)rewardTabType);
            tmpMissionObj.SetActive(true);
        }
    }

    /// <summary>
    /// [私有] Tab 切換圖片
    /// </summary>
    /// <param name="rewardTabType">任務類別</param>
    private void ChangeTabIamge(MissionType rewardTabType)
    {
        // 切換"每日"邏輯
        ElneRo.Utility.GetComponent<Image>(dailyChallengeTabObj, "Image").sprite = (rewardTabType == MissionType.DailyChallenge)
                                                                                            ? ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME)
                                                                                            : ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME);

        // Both tabs get a sprite and a text color on every call, so the tab that is not selected
        // is switched back to the off look.
        ElneRo.Utility.GetComponent<Text>(dailyChallengeTabObj, "Text").color = (rewardTabType == MissionType.DailyChallenge)
                                                                                            ? ElneRo.Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR)
                                                                                            : ElneRo.Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);

        // 切換"最高"邏輯
        ElneRo.Utility.GetComponent<Image>(highestRewardTabObj, "Image").sprite = (rewardTabType == MissionType.HighestReward)
                                                                                            ? ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME)
                                                                                            : ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME);

        ElneRo.Utility.GetComponent<Text>(highestRewardTabObj, "Text").color = (rewardTabType == MissionType.HighestReward)
                                                                                            ? ElneRo.Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR)
                                                                                            : ElneRo.Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
    }

    /// <summary>
    /// [私有] 設定目前排名
    /// </summary>
    private void SetTitleRank()
    {
        // The localized format string receives the best rank as its first argument and the current
        // rank as its second.
        int maxTargetRank = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().arena_max_rank;
        int nowRank = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().arena_rank;
        titleRankText.text = string.Format(ElneRo.Localization.GetString("025000013"), maxTargetRank.ToString(), nowRank.ToString());
    }

    /// <summary>
    /// [私有] 設定保持排名
    /// </summary>
    private void SetKeepRankRewardObj()
    {
        // 設定挑戰次數
        SetRankTimes();

        // 設定排名獎勵
        SetKeepRankReward();
    }

    /// <summary>
    /// [私有] 設定排名次數
    /// </summary>
    private void SetRankTimes()
    {
        // The shown count is buy_arena_count + pk_times_max - arena_remaining_count; e.g. a cap of
        // 5 with 1 bought and 3 remaining gives 1 + 5 - 3 = 3, displayed as "3 / 5".
        int maxTimes = game_settings_table_data.pk_times_max;           // 上限
        int nowTimes = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().buy_arena_count + maxTimes - ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().arena_remaining_count;     // 剩餘量
        ElneRo.Utility.GetComponent<Text>(keepRankRewardObj, "RankingTimes/Value_Text").text = nowTimes + " / " + maxTimes;
    }

    /// <summary>
    /// [私有] 設定排名獎勵
    /// </summary>
    private void SetKeepRankReward()
    {
        int nowRank;
        Pk_Reward_Data.Rank_Data tmpRankData = null;
        nowRank = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().arena_rank;
        // Brackets live under key "2" of pk_reward_data; rank_max is the smaller rank number and
        // rank_min the larger, so rank 5 matches a bracket with rank_max 4 and rank_min 10, and
        // the loop stops on that entry.
        foreach (string key in pk_reward_data["2"].rank_data.Keys)
        {
            tmpRankData = pk_reward_data["2"].rank_data[key];
            if (nowRank >= tmpRankData.rank_max && nowRank <= tmpRankData.rank_min)
                break;
        }

        // A one-rank bracket shows a single number, otherwise a range: rank_max 1 with rank_min 1
        // gives "1", rank_max 4 with rank_min 10 gives "4~10".
        string rankText = tmpRankData.rank_max == tmpRankData.rank_min ? tmpRankData.rank_max.ToString() : tmpRankData.rank_max + "~" + tmpRankData.rank_min;
        ElneRo.Utility.GetComponent<Text>(keepRankRewardObj, "MissionTitle/Text").text = string.Format(ElneRo.Localization.GetString("025000015"), rankText);

        // 將舊有生成的物件重新緩存起來
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(KEEP_RANK_REWARD_OBJ_TAG, m_KeepRankRewardObjList);
        // The bracket's reward_id keys stage_drop_data, and each drop entry becomes one pooled
        // item slot; the despawn just before keeps a repeated In() from stacking slots.
        Drop_List[] dropItem = stage_drop_data[tmpRankData.reward_id].drop_list;
        foreach (Drop_List item in dropItem)
        {
            GameObject tmpRewardObj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(KEEP_RANK_REWARD_OBJ_TAG, keepRankRewardItemObj, m_KeepRankRewardObjList);
            tmpRewardObj.GetComponent<Item_OneSlot>().SetInfo(item.item_id, item.count, (ENUM.ItemOneSlotType)item.type, null);
            tmpRewardObj.SetActive(true);
        }
    }

    /// <summary>
    /// 檢查是否有"一鍵領取"
    /// </summary>
    public void CheckReceiveAllBtn()
    {
        // The flag is cleared first and set by the first row whose status is Complete; with no
        // rows it stays false.
        hasCompleteMission = false;
        foreach (GameObject obj in m_MissionObjList)
        {
            if (obj.GetComponent<ArenaMission_OneSlot>().missionStatus == (int)MissionStatus.Complete)
            {
                hasCompleteMission = true;
                break;
            }
        }
        // Only the tint changes: the button still takes clicks, and OnClickFunction checks
        // hasCompleteMission before claiming.
        Color targetColor = (hasCompleteMission) ? Color.white : Color.gray;
        ElneRo.Utility.SetColor(receiveAllMissionBtnObj.transform, targetColor, null);
    }

    /// <summary>
    /// 領取目前頁次式的所有任務
    /// </summary>
    private void ReceiveAllCurrentTabMission()
    {
        // 領取成功後處理
        UnityAction receiveSuccessAction = () =>
        {
            // Logged with fixed arguments on every successful claim-all, for either tab.
            ElneRo.API.EventLog("Mission", new string[] { "1", "1" });

            // 更新領取後的任務狀態
            foreach (string key in ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().refresh_type[((int)nowMissionType).ToString()].mission_data.Keys)
            {
                // Statuses are changed in the cached mission list instead of requesting it again;
                // only Complete becomes Received, and Going entries stay as they are.
                APIClass.Player_Arena_Mission_List.Refresh_Type.Mission_Data missionInfo = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().refresh_type[((int)nowMissionType).ToString()].mission_data[key];
                if (missionInfo.status == (int)MissionStatus.Complete)
                    missionInfo.status = (int)MissionStatus.Received;
            }

            // 刷新 Obj UI 更新
            foreach (GameObject obj in m_MissionObjList)
            {
                // Rows are refreshed after the cache change and before CheckReceiveAllBtn reads
                // their missionStatus.
                obj.GetComponent<ArenaMission_OneSlot>().RefreshVariableAndUI();
            }

            // 檢查"一鍵領取"
            CheckReceiveAllBtn();
        };

        // 每日挑戰
        if (nowMissionType == MissionType.DailyChallenge)
        {
            // The daily tab claims through the daily endpoint and the highest-reward tab through
            // the achievement endpoint; both run the same success action and reward display.
            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Player_Daily_Claim_All((bool isSuccess, int errorCode, object userData) =>
            {
                if (isSuccess)
                {
                    // The mission states and button are updated before the reward display is
                    // shown.
                    receiveSuccessAction();

                    // 領取獎勵
                    APIClass.Player_Daily_Claim_All.Receive_List[] receiveList = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Daily_Claim_All().receive_list;
                    // Each receive_list entry becomes one ItemInfo of id, type, quantity and
                    // level, in list order; an empty list gives an empty array.
                    CLASS.ItemInfo[] gameRewardList = new CLASS.ItemInfo[ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Daily_Claim_All().receive_list.Length];
                    for (int i = 0; i < ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Daily_Claim_All().receive_list.Length; i++)
                    {
                        gameRewardList[i] = new CLASS.ItemInfo(receiveList[i].reward_id, (ENUM.ItemOneSlotType)(receiveList[i].reward_type), receiveList[i].quantity, receiveList[i].reward_lv);
                    }
                    ElneRo.MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(gameRewardList, true);
                }
            }, true);
        }
        // 最高獎勵
        else if (nowMissionType == MissionType.HighestReward)
        {
            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Player_Achievement_Claim_All((bool isSuccess, int errorCode, object userData) =>
            {
                if (isSuccess)
                {
                    receiveSuccessAction();

                    // 領取獎勵
                    APIClass.Player_Achievement_Claim_All.Receive_List[] receiveList = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Achievement_Claim_All().receive_list;
                    CLASS.ItemInfo[] gameRewardList = new CLASS.ItemInfo[ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Achievement_Claim_All().receive_list.Length];
                    for (int i = 0; i < ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Achievement_Claim_All().receive_list.Length; i++)
                    {
                        gameRewardList[i] = new CLASS.ItemInfo(receiveList[i].reward_id, (ENUM.ItemOneSlotType)(receiveList[i].reward_type), receiveList[i].quantity, receiveList[i].reward_lv);
                    }
                    ElneRo.MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(gameRewardList, true);
                }
            }, true);
        }
    }
    #endregion
}
