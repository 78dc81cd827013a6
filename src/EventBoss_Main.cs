/*
 * Drives the event-boss lobby panel. In() loads the master tables and queues several server
 * requests, and only when the ranking request succeeds does it fill in the player card, missions,
 * party, timer, energy and difficulty, and then open the panel. The ranking list is paged ten rows
 * at a time into pooled slot objects: Update asks for the next or previous page when the scroll
 * view is pulled past either end, and OnPlayer_Ranking_List adds the rows and can scroll to the
 * player's own row. The fields shared by these paths are the page counters, the in-flight flag
 * m_AlreadyLoad and the scroll-ready flag m_ScrollLoad. DOTween sequences run the character
 * animation loop and the one-second event timer, and Dispose kills both when the panel leaves or
 * is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

/// <summary>
/// Lobby panel for the event boss. Every button routes through OnClick, and the ranking list is
/// rebuilt whenever the top/self toggle changes.
/// </summary>
public class EventBoss_Main : GamePanel
{
    #region Inspector
    /// <summary>
    /// 背景
    /// </summary>
    public RawImage backgroundRawImage = null;

    /// <summary>
    /// 玩家資訊
    /// </summary>
    public GameObject playerInfoObj;

    /// <summary>
    /// 骨架
    /// </summary>
    public Spine.Unity.SkeletonGraphic skeleton = null;

    /// <summary>
    /// 排名獎勵
    /// </summary>
    public GameObject rankRewardBtn = null;

    /// <summary>
    /// 任務
    /// </summary>
    public GameObject missionBtn = null;

    /// <summary>
    /// 角色陣列
    /// </summary>
    public CharacterFrame[] characterFrames = null;

    /// <summary>
    /// 查看卡池
    /// </summary>
    public GameObject unitRankBtn = null;

    /// <summary>
    /// 編隊
    /// </summary>
    public GameObject unitBtn = null;

    /// <summary>
    /// 開始戰鬥
    /// </summary>
    public GameObject startBtn = null;

    /// <summary>
    /// 排名
    /// </summary>
    public GameObject rankObj = null;

    /// <summary>
    /// 說明
    /// </summary>
    public GameObject helpBtn = null;

    /// <summary>
    /// 置頂／自己
    /// </summary>
    public GameObject topBtn = null;

    /// <summary>
    /// 右
    /// </summary>
    public GameObject rightBtn = null;

    /// <summary>
    /// 左
    /// </summary>
    public GameObject leftBtn = null;

    /// <summary>
    /// 排行清單 Content
    /// </summary>
    public RectTransform content = null;

    /// <summary>
    /// 排行清單 Viewport
    /// </summary>
    public RectTransform viewport = null;

    /// <summary>
    /// 滾動
    /// </summary>
    public ScrollRect scrollRect = null;

    /// <summary>
    /// 沒有排名文字
    /// </summary>
    public Text noRankingText = null;

    /// <summary>
    /// 活動倒數計時
    /// </summary>
    public Text eventTimerText = null;

    /// <summary>
    /// 活動倒數計時標題
    /// </summary>
    public Text eventTimerTitleText = null;

    /// <summary>
    /// 活動已結束
    /// </summary>
    public Text eventFinishedText = null;

    /// <summary>
    /// 討伐能量
    /// </summary>
    public Text energyText = null;

    /// <summary>
    /// 倒數
    /// </summary>
    public Text timeLeftText = null;

    /// <summary>
    /// 等級
    /// </summary>
    public Text levelText = null;

    /// <summary>
    /// 置頂／自己 Text
    /// </summary>
    public Text topBtnText = null;

    /// <summary>
    /// 任務 Text
    /// </summary>
    public Text missionTitleText = null;

    /// <summary>
    /// 排名獎勵 Text
    /// </summary>
    public Text rankRewardText = null;

    /// <summary>
    /// 賽季排名 Text
    /// </summary>
    public Text seasonRankTitleText = null;

    /// <summary>
    /// 排名 Text
    /// </summary>
    public Text rankTitleText = null;

    /// <summary>
    /// 最高分數 Text
    /// </summary>
    public Text scoreTitleText = null;

    /// <summary>
    /// 查看卡池 Text
    /// </summary>
    public Text unitRankText = null;

    /// <summary>
    /// 編隊 Text
    /// </summary>
    public Text unitText = null;

    /// <summary>
    /// 活動次數 Text
    /// </summary>
    public Text energyTipText = null;

    /// <summary>
    /// 開始戰鬥 Text
    /// </summary>
    public Text startText = null;
    #endregion

    #region Private Variable
    /// <summary>
    /// Each master table loaded in In() is registered here, so that Dispose can hand the whole set
    /// back to MasterDataManager in one call.
    /// </summary>
    private List<MasterData> m_ResetList = new List<MasterData>();
    /// <summary>
    /// Turns the overscroll paging in Update on or off. It is cleared before a list rebuild and set
    /// to true only when Nevigate's scroll tween finishes.
    /// </summary>
    private bool m_ScrollLoad = false;
    /// <summary>
    /// Player's rank as saved on the previous visit. RefreshPlayerInfo compares it with m_NewRank
    /// to decide whether to show the rank-up popup.
    /// </summary>
    private int m_OldRank = 0;
    private int m_NewRank = 0;
    /// <summary>
    /// Selected difficulty, kept between 1 and m_MaxDifficulty by the left and right buttons.
    /// StartFight sends it to the server.
    /// </summary>
    private int m_Difficulty = 0;
    /// <summary>
    /// Number of entries in difficult_info for the current boss group. It is set by LoadDifficulty.
    /// </summary>
    private int m_MaxDifficulty = 0;
    private int m_MaxPage = 0;
    /// <summary>
    /// Highest ranking page loaded so far. LoadNextPage increments it.
    /// </summary>
    private int m_NowPage = 0;
    /// <summary>
    /// Lowest ranking page loaded so far. LoadPrePage decrements it until it reaches page 1.
    /// </summary>
    private int m_TopPage = 0;
    /// <summary>
    /// Page that holds the player's own row. A value of 0 means the player has no ranking page.
    /// </summary>
    private int m_SelfPage = 0;
    /// <summary>
    /// True from the moment a ranking request is sent until OnPlayer_Ranking_List handles a
    /// successful reply. It stops Update from sending overlapping page requests.
    /// </summary>
    private bool m_AlreadyLoad;
    /// <summary>
    /// Localized labels for the top and self modes. The toggle state is read by comparing
    /// topBtnText.text with these two strings, so LanguageCheck must run before CheckSelfRank.
    /// </summary>
    private string m_TopText;
    private string m_SelfText;
    /// <summary>
    /// Ranking row objects spawned from the pool. Each rebuild despawns the whole list before the
    /// first page of the new mode is requested.
    /// </summary>
    private List<GameObject> m_RankObjList = new List<GameObject>();
    #endregion

    #region Private Readonly Variable
    /// <summary>
    /// Pool key shared by SpawnInList and DespawnList for the ranking rows.
    /// </summary>
    private const string OBJ_NAME = "EventBoss_Main_Obj";
    /// <summary>
    /// Saved end time of the event. When it differs from the server's end time, RefreshPlayerInfo
    /// treats the event as new and clears the two keys below.
    /// </summary>
    private const string SAVE_END_TIME_KEY = "EventBoss_Main_EndTime";
    private const string SAVE_RANK_KEY = "EventBoss_Main_Rank";
    private const string SAVE_REFRESH_KEY = "EventBoss_Main_Refresh";
    #endregion

    #region Master Data
    Dictionary<string, MasterClass.Skill_Data> m_SkillData = null;
    Dictionary<string, MasterClass.Stage_Data> m_StageData = null;
    Dictionary<string, MasterClass.Event_Boss_Data> m_EventBossData = null;
    Dictionary<string, MasterClass.Cmn_Reward_Data> m_CmnRewardData = null;
    Dictionary<string, MasterClass.Event_Boss_Rank_Data[]> m_EventBossRankData = null;
    #endregion

    #region Event System
    private bool m_IsEventFinished = false;
    #endregion

    #region DOTween
    private Sequence m_CharacterSequence = null;
    private Sequence m_EnergySequence = null;
    private Sequence m_EventTimerSequence = null;
    /// <summary>
    /// Guards the top button's bounce animation. OnClick ignores presses on the top button while
    /// this sequence is playing.
    /// </summary>
    private Sequence m_TopBtnSequence = null;
    #endregion

    private void Start()
    {
        #region Button Listener
        // Assigning with = replaces any handler that was already on these listeners, so calling
        // Start again cannot stack duplicate OnClick calls.
        EventListener.Get(missionBtn).onClick = OnClick;
        EventListener.Get(unitRankBtn).onClick = OnClick;
        EventListener.Get(unitBtn).onClick = OnClick;
        EventListener.Get(rankRewardBtn).onClick = OnClick;
        EventListener.Get(helpBtn).onClick = OnClick;

        EventListener.Get(startBtn).onClick = OnClick;

        EventListener.Get(topBtn).onClick = OnClick;
        EventListener.Get(rightBtn).onClick = OnClick;
        EventListener.Get(leftBtn).onClick = OnClick;
        foreach (CharacterFrame frame in characterFrames)
        {
            // Removing the handler before adding it keeps exactly one OnCharacterClick
            // subscription on each frame, even when the listener already carries one.
            EventListener.Get(frame.gameObject).onClick -= OnCharacterClick;
            EventListener.Get(frame.gameObject).onClick += OnCharacterClick;
        }
        #endregion
    }

    public override void In()
    {
        // The background starts fully transparent (Dispose sets alpha 0), and it is only made
        // opaque once the texture has finished loading.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("event_boss_lobby_bg", backgroundRawImage, () => 
        {
            backgroundRawImage.color = Color.white;
        });

        skeleton.gameObject.SetActive(false);

        #region Master Data
        // Every table loaded here is also added to m_ResetList, which Dispose later releases.
        m_SkillData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Skill_Data>>(MasterData.skill_data, m_ResetList);
        m_StageData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(MasterData.stage_data, m_ResetList);
        m_EventBossData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Event_Boss_Data>>(MasterData.event_boss_data, m_ResetList);
        m_CmnRewardData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Cmn_Reward_Data>>(MasterData.cmn_reward_data, m_ResetList);
        m_EventBossRankData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Event_Boss_Rank_Data[]>>(MasterData.event_boss_rank_data, m_ResetList);
        #endregion

        // SetStart begins a batch of requests, and Execute at the end of In() sends it. The calls
        // in between with null callbacks only fill GameAPI's cached data, which the refresh
        // methods read later.
        MonoBehaviourSingleton<GameAPI>.Instance.SetStart();
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Boss_Info(null, true);
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Boss_Mission_List(null, true);
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Boss_Unit_Ranking(null, true);
        // Asks for ranking page 1. The panel is set up only inside this callback, so if the
        // request fails, base.In() is never reached and the panel does not open.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(10, 1, 10, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("event_pvp_lobby_bgm");

                // The order here matters. LanguageCheck sets m_TopText and m_SelfText, which
                // CheckSelfRank compares against. RefreshPlayerInfo sets m_Difficulty and
                // LoadDifficulty sets its maximum, both before RefreshLevel reads them.
                LanguageCheck();

                RefreshPlayerInfo();
                RefreshMission();
                RefreshTeamInfo();
                RefreshEventTime();
                RefreshEnergy();

                LoadDifficulty();
                RefreshLevel();

                CheckSelfRank();
                
                base.In();
            }
        });
        MonoBehaviourSingleton<GameAPI>.Instance.Execute();
    }

    protected override void OnIn()
    {
        // The Spine coroutine waits for the skeleton to load, so it is started only after the
        // panel has entered.
        StartCoroutine(LoadSpine());
        ResetScroll();
    }

    public override void OnFocus()
    {
        // Returning from a popup (buying energy, choosing units, claiming missions) can change
        // these values, so they are read again from the cached API data.
        RefreshEnergy();
        RefreshLevel();
        RefreshMission();
    }

    protected override void OnOut()
    {
        // Dispose runs here and again from OnDisable, so it can run twice when the panel leaves.
        Reset();
        Dispose();
    }

    private void OnDisable()
    {
        Dispose();
    }

    public void SetPartyInfo()
    {
        // Called after the party changes, so the displayed character model and the party frames
        // follow the new lineup.
        StartCoroutine(LoadSpine());
        RefreshTeamInfo();
    }

    private void Dispose()
    {
        #region BG

        // Clears the texture and makes the image transparent, so the next In() shows nothing until
        // the background callback restores white.
        backgroundRawImage.texture = null;
        backgroundRawImage.color = new Color(1f, 1f, 1f, 0f);

        #endregion

        #region Unload MasterData
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
        #endregion

        skeleton.Clear();

        // Only the character loop and the event timer are killed here. The timer reschedules
        // itself every second and would keep going otherwise.
        if (m_CharacterSequence != null)
            m_CharacterSequence.Kill();

        if (m_EventTimerSequence != null)
            m_EventTimerSequence.Kill();
    }

    /// <summary>
    /// 語言校正
    /// </summary>
    private void LanguageCheck()
    {
        timeLeftText.text = Localization.GetString("041000350");
        topBtnText.text = Localization.GetString("041000349");
        missionTitleText.text = Localization.GetString("041000258");
        rankRewardText.text = Localization.GetString("041000344");
        seasonRankTitleText.text = Localization.GetString("041000345");
        rankTitleText.text = Localization.GetString("041000346");
        scoreTitleText.text = Localization.GetString("041000347");
        unitRankText.text = Localization.GetString("041000259");
        unitText.text = Localization.GetString("041000265");
        energyTipText.text = Localization.GetString("041000263");
        noRankingText.text = Localization.GetString("041000264");
        eventFinishedText.text = Localization.GetString("041000261");
        eventTimerTitleText.text = Localization.GetString("041000260");
        // The top label and the self label are kept in fields because the top button's text is
        // compared with them to tell which list mode is active.
        m_TopText = Localization.GetString("041000348");
        m_SelfText = Localization.GetString("041000349");
    }

    /// <summary>
    /// 重置滾動位置
    /// </summary>
    private void ResetScroll()
    {
        // A normalized position of 1 is the top of the vertical scroll view.
        scrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// 離開物件時歸零
    /// </summary>
    private void Reset()
    {
        // Clamped is restored when the panel leaves, because Nevigate switches the scroll view to
        // Elastic. Overscroll past either end is what Update uses to trigger paging.
        scrollRect.movementType = ScrollRect.MovementType.Clamped;
    }

    /// <summary>
    /// 載入難度設定
    /// </summary>
    private void LoadDifficulty()
    {
        APIClass.Event_Boss_Info getInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Info();
        
        // The maximum difficulty equals the number of difficult_info entries, so the left/right
        // range is 1..Count. For example, three entries allow difficulties 1 to 3.
        m_MaxDifficulty = m_EventBossData[getInfo.boss_data.group_id].difficult_info.Count;
    }

    /// <summary>
    /// 讀取排行清單玩家資料
    /// </summary>
    private void CheckSelfRank()
    {
        string top = Localization.GetString("041000348");
        string self = Localization.GetString("041000349");

        // Paging stays off while the list is rebuilt. In self mode Nevigate turns it back on when
        // its scroll tween ends.
        m_ScrollLoad = false;

        // A self_rank_data_page of 0 means the player has no row on any page. In that case the
        // list opens in top mode at page 1 and the button offers the top label.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().self_rank_data_page != 0)
        {
            topBtnText.text = self;
            LoadSelfPageData();
        }
        else
        {
            topBtnText.text = top;

            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_RankObjList);
            m_MaxPage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().max_page_count;
            m_SelfPage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().self_rank_data_page;
            m_NowPage = 1;
            m_TopPage = m_NowPage;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(10, m_NowPage, 10, OnPlayer_Ranking_List);
            ResetScroll();

            m_AlreadyLoad = true;
        }
    }

    /// <summary>
    /// 排行定位
    /// </summary>
    /// <param name="target">排行物件</param>
    /// <param name="targetRank">物件的排行</param>
    private void Nevigate(RectTransform target, int targetRank)
    {
        // Moves the content up by targetRank rows, counting each row as its height plus 10
        // spacing. For example, with 100-high rows and targetRank 6, the content moves 660 above
        // its current y. The target is used only for its height.
        float top = content.anchoredPosition.y + ((target.rect.height * targetRank) + (targetRank * 10));
        Vector2 jumpPosition = new Vector2(content.anchoredPosition.x, top);

        // Once m_ScrollLoad is true, no further jump tweens start. The completion callback also
        // switches to elastic scrolling, so overscroll can then go past the 0..1 range.
        if (!m_ScrollLoad)
        {
            Sequence tempSeq = DOTween.Sequence();
            tempSeq.Append(DOTween.To(() => 
            {
                return content.anchoredPosition;
            }, x => content.anchoredPosition = x, jumpPosition, 0.8f)).AppendCallback(() =>
            {
                m_ScrollLoad = true;
                scrollRect.movementType = ScrollRect.MovementType.Elastic;
                scrollRect.elasticity = 0.1f;
            });
        }
    }

    private void Update()
    {
        // With elastic movement, pulling past the bottom gives a normalized position below 0 and
        // pulling past the top gives one above 1. Each case loads one page unless a request is
        // already in flight.
        if(m_ScrollLoad)
        {
            if (scrollRect.verticalNormalizedPosition < 0 && !m_AlreadyLoad && m_NowPage < m_MaxPage)
            {
                LoadNextPage();
            }
            else if (scrollRect.verticalNormalizedPosition > 1 && !m_AlreadyLoad && m_NowPage != 1)
            {
                LoadPrePage();
            }
        }
    }

    /// <summary>
    /// The optional action runs right after the request call returns, whether or not
    /// OnPlayer_Ranking_List has handled the reply yet. It only runs when a next page exists.
    /// </summary>
    private void LoadNextPage(UnityAction action = null)
    {
        if (m_NowPage < m_MaxPage)
        {
            m_NowPage++;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(10, m_NowPage, 10, OnPlayer_Ranking_List);
            m_AlreadyLoad = true;

            if (m_AlreadyLoad)
            {
                action?.Invoke();
            }
        }
    }

    /// <summary>
    /// Requests the page just above the lowest one shown. Only this request passes the two extra
    /// true arguments, and OnPlayer_Ranking_List reads its object argument as isPrePage to put the
    /// new rows at the top.
    /// </summary>
    private void LoadPrePage()
    {
        if (m_TopPage != 1)
        {
            m_TopPage--;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(10, m_TopPage, 10, OnPlayer_Ranking_List, true, true);
            m_AlreadyLoad = true;
        }
    }

    /// <summary>
    /// Rebuilds the list starting from the player's own page. Both page bounds start there, so
    /// later paging can grow the list in either direction.
    /// </summary>
    private void LoadSelfPageData()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_RankObjList);
        m_MaxPage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().max_page_count;
        m_SelfPage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().self_rank_data_page;
        m_NowPage = m_SelfPage;
        m_TopPage = m_NowPage;
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(10, m_NowPage, 10, OnPlayer_Ranking_List);

        m_AlreadyLoad = true;
    }

    /// <summary>
    /// Handles every ranking page reply. A failed reply leaves m_AlreadyLoad true, which blocks
    /// further paging from Update.
    /// </summary>
    private void OnPlayer_Ranking_List(bool isSuccess, int errorCode, object obj)
    {
        if (isSuccess)
        {
            bool isPrePage = false;
            if (obj != null)
            {
                isPrePage = Utility.LoadBool(obj);
            }

            // A successful reply clears the in-flight flag even when the page turns out to be
            // empty.
            m_AlreadyLoad = false;

            APIClass.Player_Ranking_List getInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List();

            // The "no ranking" text is shown when the data, or its row array, is missing or empty.
            // In that case no rows are added.
            noRankingText.gameObject.SetActive(getInfo == null || (getInfo != null && (getInfo.rank_list_data == null || !(getInfo.rank_list_data.Length > 0))));

            if (noRankingText.gameObject.activeSelf)
                return;

            if (getInfo.rank_list_data != null)
            {
                for (int i = 0; i < getInfo.rank_list_data.Length; i++)
                {
                    GameObject temp = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, rankObj, m_RankObjList);
                    if (isPrePage)
                    {
                        // For a previous page, row i goes to sibling index i, so the ten new rows
                        // sit above the existing ones in their original order.
                        temp.transform.SetSiblingIndex(i);
                    }
                    APIClass.Ranking_List_Data rankList = getInfo.rank_list_data[i];

                    EventBoss_OneSlot slot = temp.GetComponent<EventBoss_OneSlot>();
                    slot.SetInfo(getInfo.rank_list_data[i]);

                    temp.SetActive(true);
                }
            }

            // Scrolling to the player's row happens only in self mode, and only for the reply that
            // carries the self page. Once LoadNextPage raises m_NowPage, later replies skip this
            // block.
            if (topBtnText.text == m_SelfText && m_NowPage == m_SelfPage)
            {
                // Converts the global rank to a 1-based row within its page. For example, rank 27
                // on page 3 gives 27 - 20 = 7.
                int selfPosition = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().self_rank_data.rank - ((m_SelfPage - 1) * 10);
                {
                    scrollRect.movementType = ScrollRect.MovementType.Clamped;
                    // From row 7 downward the view needs the next page loaded below it first,
                    // unless this is already the last page. Either way, the content child at index
                    // selfPosition is used for the row height, and the jump covers selfPosition -
                    // 1 rows.
                    if (selfPosition >= 7)
                    {
                        if (m_NowPage == m_MaxPage)
                        {
                            Nevigate(((RectTransform)content.GetChild(selfPosition)).GetComponent<RectTransform>(), selfPosition - 1);
                        }
                        else
                        {
                            LoadNextPage(()=> 
                            {
                                Nevigate(((RectTransform)content.GetChild(selfPosition)).GetComponent<RectTransform>(), selfPosition - 1);
                            });
                        }
                    }
                    else
                    {
                        Nevigate(((RectTransform)content.GetChild(selfPosition)).GetComponent<RectTransform>(), selfPosition - 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 更新玩家角色資訊
    /// </summary>
    private void RefreshPlayerInfo()
    {
        APIClass.Event_Boss_Info getInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Info();
        MasterClass.Event_Boss_Data eventBossData = m_EventBossData[getInfo.boss_data.group_id];

        // A max_score_difficult of 0 is treated as difficulty 1. That difficulty's stage decides
        // which buff text is shown below.
        string stageId = eventBossData.difficult_info[(getInfo.boss_data.max_score_difficult == 0 ? 1 : getInfo.boss_data.max_score_difficult).ToString()].stage_id;

        int saveEndTime = ObscuredPrefs.GetInt(SAVE_END_TIME_KEY, 0);
        
        // A different saved end time means the event is new, or no end time was saved yet. The
        // stored rank and refresh time are cleared and no popup is shown on this visit.
        if (saveEndTime != getInfo.boss_data.end_time)
        {
            ObscuredPrefs.SetInt(SAVE_END_TIME_KEY, getInfo.boss_data.end_time);
            ObscuredPrefs.DeleteKey(SAVE_RANK_KEY);
            ObscuredPrefs.DeleteKey(SAVE_REFRESH_KEY);

        }
        else
        {
            int saveRefresh = ObscuredPrefs.GetInt(SAVE_REFRESH_KEY, 0);
            // Seconds until the saved refresh time. For example, if the saved value is now + 600,
            // then count is 600 and no comparison happens yet.
            int count = saveRefresh - (int)Utility.GetUtcTimestamp();

            m_NewRank = getInfo.boss_data.rank;
            
            bool isPopRankPanel = false;
            
            if (count <= 0 && saveRefresh > 0)
            {
                m_OldRank = ObscuredPrefs.GetInt(SAVE_RANK_KEY);

                // A smaller rank number is an improvement. Going from unranked (0 or below) to
                // ranked also counts. For example, old 50 and new 30 shows the popup, while old 30
                // and new 50 does not.
                if (m_NewRank < m_OldRank || (m_OldRank <= 0 && m_NewRank > 0))
                {
                    isPopRankPanel = true;
                }
            }

            APIClass.Player_Ranking_List getRanklist = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List();
            // The next comparison may happen one hour (3600 s) after the server's last ranking
            // refresh. The current rank becomes the new baseline.
            ObscuredPrefs.SetInt(SAVE_REFRESH_KEY, (int)getRanklist.refresh_complete_time + 3600);
            ObscuredPrefs.SetInt(SAVE_RANK_KEY, m_NewRank);
            
            if (isPopRankPanel)
            {
                // The popup is shown only when the cached ranking page has more than one row. It
                // receives the old rank and the last_rank of the final reward tier.
                if (getRanklist.rank_list_data != null && getRanklist.rank_list_data.Length > 1)
                {
                    MasterClass.Event_Boss_Rank_Data[] rankRewards = m_EventBossRankData[getInfo.boss_data.group_id];
                    int max = rankRewards[rankRewards.Length - 1].last_rank;
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.EventBossRankUp, m_OldRank, max);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.EventBossRankUp);
                }
            }
        }

        #region Stage
        string buff = m_StageData[stageId].stage_buff;
        string unableCountText = "041000256";

        // A non-empty stage_buff is used as the localization key. Otherwise the fixed default key
        // is used.
        if (!string.IsNullOrEmpty(buff))
        {
            unableCountText = buff;
        }

        Text unableCountTitleText = Utility.GetComponent<Text>(playerInfoObj, "Buff_Text");
        unableCountTitleText.text = Localization.GetString("041000255", Localization.GetString(unableCountText));
        #endregion

        #region Rank
        Text rankText = Utility.GetComponent<Text>(playerInfoObj, "SeasonRank_Text");
        // A rank of 0 or below is shown with the unranked text instead of a number.
        rankText.text = getInfo.boss_data.rank > 0 ? Localization.GetString("041000300", getInfo.boss_data.rank.ToString()) : Localization.GetString("041000247");
        #endregion

        #region Rewrad
        Image rewardImage = Utility.GetComponent<Image>(rankRewardBtn, "RankReward_Image");
        rewardImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("icon_treasurebox1");
        rewardImage.SetNativeSize();
        #endregion

        #region Score
        Text scoreText = Utility.GetComponent<Text>(playerInfoObj, "Score_Text");
        scoreText.text = Localization.GetString("041000301", getInfo.boss_data.max_score.ToString());
        #endregion

        #region Level
        Text scoreLevelText = Utility.GetComponent<Text>(playerInfoObj, "ScoreLevel_Text");

        // This sets the starting difficulty for the left/right selector and StartFight to the
        // difficulty of the best score, or 1 if there is none.
        m_Difficulty = getInfo.boss_data.max_score_difficult == 0 ? 1 : getInfo.boss_data.max_score_difficult;

        // Difficulties 1 to 4 each have their own label, and any higher value uses the fifth.
        string level = m_Difficulty == 1 ? Localization.GetString("041000352") :
                        m_Difficulty == 2 ? Localization.GetString("041000353") :
                        m_Difficulty == 3 ? Localization.GetString("041000354") :
                        m_Difficulty == 4 ? Localization.GetString("041000355") : Localization.GetString("041000356");

        scoreLevelText.text = level;

        Color scoreOutLineColor = Utility.HexToColor("000000ff");
        // The gradient colors are picked by comparing the localized label with each key's text in
        // order, so the first matching key decides the colors.
        Color scoreColor1 = level == Localization.GetString("041000352") ? Utility.HexToColor("2bda2b") :
                        level == Localization.GetString("041000353") ? Utility.HexToColor("7a93ff") :
                        level == Localization.GetString("041000354") ? Utility.HexToColor("e23ef5") :
                        level == Localization.GetString("041000355") ? Utility.HexToColor("fd3f36") : Utility.HexToColor("f5bb70");

        Color scoreColor2 = level == Localization.GetString("041000352") ? Utility.HexToColor("e5fc7c") :
                        level == Localization.GetString("041000353") ? Utility.HexToColor("7df1f5") :
                        level == Localization.GetString("041000354") ? Utility.HexToColor("f7b2fa") :
                        level == Localization.GetString("041000355") ? Utility.HexToColor("f9bea9") : Utility.HexToColor("fafa50");

        BetterOutline bOutLine = scoreLevelText.GetComponent<BetterOutline>();
        bOutLine.effectColor = scoreOutLineColor;
        UnityEngine.UI.Extensions.Gradient gradient = scoreLevelText.GetComponent<UnityEngine.UI.Extensions.Gradient>();
        gradient.vertex1 = scoreColor1;
        gradient.vertex2 = scoreColor2;
        #endregion

        #region Other
        APIClass.Event_Lobby_Icon_List lobbyData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Lobby_Icon_List();
        // The start label is built from the lobby icon entry under "event_boss". That entry must
        // be present in the cached lobby icon list.
        startText.text = Localization.GetString("041000266", Localization.GetString(lobbyData.lobby_icons["event_boss"].icon_text));
        #endregion
    }

    /// <summary>
    /// 讀取Spine
    /// </summary>
    /// <returns></returns>
    private IEnumerator LoadSpine()
    {
        if (m_CharacterSequence != null && m_CharacterSequence.IsPlaying())
            m_CharacterSequence.Kill();

        APIClass.Player_Party playerParty = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party();
        // The shown model is the first unit of party slot "9", the same party list RefreshTeamInfo
        // reads.
        string id = playerParty.party_data["9"][0].ToString();
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(id, skeleton, () =>
        {
            skeleton.Initialize(true);
        });

        // The skeleton has no AnimationState until Initialize has run in the load callback, so the
        // animation loop must wait for it.
        yield return new WaitUntil(() => skeleton.AnimationState != null);

        skeleton.gameObject.SetActive(true);

        m_CharacterSequence = DOTween.Sequence();
        // Loops forever with idle, walk and attack for 2 seconds each, a 6-second cycle. Each new
        // call kills the previous loop if it is still playing.
        m_CharacterSequence
            .PrependCallback(() =>
            {
                skeleton.AnimationState.SetAnimation(0, "idle", true);
            })
            .AppendInterval(2f)
            .AppendCallback(() =>
            {
                skeleton.AnimationState.SetAnimation(0, "walk", true);
            })
            .AppendInterval(2f)
            .AppendCallback(() =>
            {
                skeleton.AnimationState.SetAnimation(0, "attack", true);
            })
            .AppendInterval(2f)
            .SetLoops(-1);
    }

    /// <summary>
    /// 更新任務狀態
    /// </summary>
    private void RefreshMission()
    {
        APIClass.Event_Boss_Mission_List getInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Mission_List();

        // Without mission data the button is hidden and the red dot is not evaluated.
        missionBtn.SetActive(getInfo != null);
        if (!missionBtn.activeSelf)
            return;

        bool isShowRedPoint = false;
        Dictionary<string, APIClass.Event_Boss_Mission_List.Refresh_Type> refreshTypeData = getInfo.refresh_type;
        foreach (string type in refreshTypeData.Keys)
        {
            bool innerBreak = false;
            Dictionary<string, APIClass.Event_Boss_Mission_List.Mission_Data> missionData = refreshTypeData[type].mission_data;
            foreach (string mission in missionData.Keys)
            {
                // Status 1 turns the red dot on. Both loops stop at the first match.
                if (missionData[mission].status == 1)
                {
                    isShowRedPoint = true;
                    innerBreak = true;
                    break;
                }
            }

            if (innerBreak)
                break;
        }

        GameObject redPoint = Utility.GetGameObject(missionBtn, "RedPoint_Image");

        redPoint.SetActive(isShowRedPoint);
    }

    /// <summary>
    /// 更新隊伍資訊
    /// </summary>
    private void RefreshTeamInfo()
    {
        APIClass.Player_Party getInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party();
        int[] party = getInfo.party_data["9"];

        for (int i = 0; i < characterFrames.Length; i++)
        {
            // Frames beyond the end of the party get an empty id. OnCharacterClick treats an empty
            // id, or "0", as an open slot.
            string id = i < party.Length ? party[i].ToString() : string.Empty;

            characterFrames[i].SetInfo(id);
        }
    }

    /// <summary>
    /// 更新活動時間
    /// </summary>
    private void RefreshEventTime()
    {
        APIClass.Event_Boss_Info getInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Info();

        // Remaining seconds as the end timestamp minus the current UTC timestamp. A value of 0 or
        // below counts as finished.
        int timeLeft = getInfo.boss_data.end_time - (int)Utility.GetUtcTimestamp();

        if (timeLeft > 0)
        {
            if (eventFinishedText.gameObject.activeSelf)
                eventFinishedText.gameObject.SetActive(false);

            if (!eventTimerTitleText.gameObject.activeSelf)
                eventTimerTitleText.gameObject.SetActive(true);

            if (!eventTimerText.gameObject.activeSelf)
                eventTimerText.gameObject.SetActive(true);

            TimeSpan time = TimeSpan.FromSeconds(timeLeft);

            string days = Localization.GetString("001000044", time.Days.ToString("00"));
            string hours = Localization.GetString("001000045", time.Hours.ToString("00"));
            string minutes = Localization.GetString("001000046", time.Minutes.ToString("00"));
            string seconds = Localization.GetString("001000047", time.Seconds.ToString("00"));

            // Seconds are shown only when less than a day remains. For example, 90061 s (1 day, 1
            // h, 1 min, 1 s) shows days, hours and minutes with two digits each.
            string text = time.Days > 0 ? days + " " + hours + " " + minutes : hours + " " + minutes + " " + seconds;

            eventTimerText.text = text;

            m_IsEventFinished = false;
            Utility.SetColor(startBtn.transform, Color.white);
        }
        else
        {
            if (eventTimerTitleText.gameObject.activeSelf)
                eventTimerTitleText.gameObject.SetActive(false);

            if (eventTimerText.gameObject.activeSelf)
                eventTimerText.gameObject.SetActive(false);

            if (!eventFinishedText.gameObject.activeSelf)
                eventFinishedText.gameObject.SetActive(true);

            // This flag makes OnClick ignore the start button. The grey tint only shows that
            // state.
            m_IsEventFinished = true;
            Utility.SetColor(startBtn.transform, Color.grey);
        }

        if (m_EventTimerSequence != null)
            m_EventTimerSequence.Kill();

        // Runs this method again after one second. The previous sequence is killed first, so only
        // one timer chain runs.
        m_EventTimerSequence = DOTween.Sequence();
        m_EventTimerSequence.AppendInterval(1f).AppendCallback(() => 
        {
            RefreshEventTime();
        });
    }

    /// <summary>
    /// 更新等級
    /// </summary>
    private void RefreshLevel()
    {
        string title = "Level {0}";

        string level = m_Difficulty == 1 ? Localization.GetString("041000352") :
                        m_Difficulty == 2 ? Localization.GetString("041000353") :
                        m_Difficulty == 3 ? Localization.GetString("041000354") :
                        m_Difficulty == 4 ? Localization.GetString("041000355") : Localization.GetString("041000356");

        // This label is replaced at the end of the method. It is written here because the color
        // matching below compares against it.
        levelText.text = level;

        Color scoreOutLineColor = Utility.HexToColor("000000ff");
        Color scoreColor1 = level == Localization.GetString("041000352") ? Utility.HexToColor("2bda2b") :
                        level == Localization.GetString("041000353") ? Utility.HexToColor("7a93ff") :
                        level == Localization.GetString("041000354") ? Utility.HexToColor("e23ef5") :
                        level == Localization.GetString("041000355") ? Utility.HexToColor("fd3f36") : Utility.HexToColor("f5bb70");

        Color scoreColor2 = level == Localization.GetString("041000352") ? Utility.HexToColor("e5fc7c") :
                        level == Localization.GetString("041000353") ? Utility.HexToColor("7df1f5") :
                        level == Localization.GetString("041000354") ? Utility.HexToColor("f7b2fa") :
                        level == Localization.GetString("041000355") ? Utility.HexToColor("f9bea9") : Utility.HexToColor("fafa50");

        BetterOutline bOutLine = levelText.GetComponent<BetterOutline>();
        bOutLine.effectColor = scoreOutLineColor;
        UnityEngine.UI.Extensions.Gradient gradient = levelText.GetComponent<UnityEngine.UI.Extensions.Gradient>();
        gradient.vertex1 = scoreColor1;
        gradient.vertex2 = scoreColor2;

        // The displayed text becomes "Level n" while the gradient keeps the colors of that
        // difficulty's label. For example, difficulty 3 shows "Level 3" with the third color pair.
        levelText.text = string.Format(title, m_Difficulty);
    }

    /// <summary>
    /// 更新能量
    /// </summary>
    private void RefreshEnergy()
    {
        APIClass.Event_Boss_Info getInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Info();
        string title = "{0}/{1}";

        // Shows the remaining and maximum daily fights, for example "3/5".
        energyText.text = string.Format(title, getInfo.boss_data.daily_last_fight_count, getInfo.boss_data.daily_max_fight_count);
    }

    /// <summary>
    /// 點擊角色頭像
    /// </summary>
    /// <param name="obj"></param>
    private void OnCharacterClick(GameObject obj)
    {
        CharacterFrame frame = obj.GetComponent<CharacterFrame>();

        // Only empty party slots open the unit picker. Clicking a filled frame does nothing here.
        if (String.IsNullOrEmpty(frame.ID) || frame.ID.Equals("0"))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.SelectUnit, SelectType.EventBoss);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.SelectUnit);
        }
    }

    #region Button
    /// <summary>
    /// 開始戰鬥
    /// </summary>
    private void StartFight()
    {
        // On success, the stage for the selected difficulty and the difficulty itself are stored
        // in DataManager before the Gameplay scene loads, so the battle can read them.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Boss_Fight_Start(m_Difficulty, (isSuccess, errorCode, userData) => 
        {
            if (isSuccess)
            {
                APIClass.Event_Boss_Info getInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Info();
                MasterClass.Event_Boss_Data.Difficult_Info eventBossData = m_EventBossData[getInfo.boss_data.group_id].difficult_info[m_Difficulty.ToString()];

                MonoBehaviourSingleton<DataManager>.Instance.SetStageID(eventBossData.stage_id);
                MonoBehaviourSingleton<DataManager>.Instance.SetEventBossDifficulty(m_Difficulty);

                MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(null, GamePanelType.EventBoss);
                MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Gameplay");
            }
        });
    }

    private void TopBtnRoll()
    {
        if (m_TopBtnSequence != null && m_TopBtnSequence.IsPlaying())
            m_TopBtnSequence.Kill();

        // The position is recorded before the tween, so the bounce returns the button to where it
        // started.
        Vector3 oldPos = topBtn.transform.localPosition;

        m_TopBtnSequence = DOTween.Sequence();
        // Over 0.25 s the button grows and rises 30 units, and over the next 0.25 s it returns to
        // scale 1 and its old position.
        m_TopBtnSequence
            .Append(topBtn.transform.DOScale(1.5f, 0.25f))
            .Join(topBtn.transform.DOLocalMove(new Vector3(oldPos.x, oldPos.y + 30f, 0), 0.25f))
            .Join(topBtn.transform.DOScale(new Vector3(0.5f, 1.5f, 1f), 0.25f))
            .Append(topBtn.transform.DOScale(1f, 0.25f))
            .Join(topBtn.transform.DOLocalMove(oldPos, 0.25f));
    }

    private void OnClick(GameObject obj)
    {
        if (obj == helpBtn)
        {
            // The help button plays its own sound effect, and every other button plays the shared
            // confirm sound.
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
        }
        else
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        }

        if (obj == missionBtn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.EventBossMission);
        }
        else if (obj == unitBtn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.SelectUnit, SelectType.EventBoss);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.SelectUnit);
        }
        else if (obj == unitRankBtn)
        {
            APIClass.Event_Boss_Unit_Ranking getInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Unit_Ranking();
            
            if (getInfo == null)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("041000306"), 1.0f);
                return;
            }

            APIClass.Event_Boss_Unit_Ranking.Rank_List_Data[] aRankflags = getInfo.rank_list_data;

            if (aRankflags == null || aRankflags.Length <= 0)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("041000306"), 1.0f);
                return;
            }

            // Fewer than 9 unit ranking rows shows the same "no data" toast instead of opening the
            // ranking popup.
            if (aRankflags.Length < 9)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("041000306"), 1.0f);
                return;
            }

            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.EventBossUnitRanking);
        }
        else if (obj == rankRewardBtn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.EventBossReward);
        }
        else if (obj == startBtn)
        {
            if (m_IsEventFinished)
                return;

            APIClass.Event_Boss_Info getInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Info();

            // A fight starts only while daily fights remain. At 0, the energy purchase popup opens
            // instead.
            if (getInfo.boss_data.daily_last_fight_count > 0)
            {
                StartFight();
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.BuyEventBossEnergy);
            }
        }
        else if (obj == topBtn)
        {
            // Presses during the bounce animation are ignored, so one animation matches one mode
            // switch.
            if (m_TopBtnSequence != null && m_TopBtnSequence.IsPlaying())
                return;

            TopBtnRoll();

            // Flips between the top and self labels before deciding which list to load.
            topBtnText.text = topBtnText.text == m_TopText ? m_SelfText : m_TopText;

            // Self mode is used only if the player has a ranking page. Otherwise the code falls
            // through to top mode, and the label is forced back to the top text.
            if (topBtnText.text == m_SelfText && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().self_rank_data_page != 0)
            {
                m_ScrollLoad = false;

                LoadSelfPageData();
            }
            else
            {
                topBtnText.text = m_TopText;

                MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_RankObjList);
                m_MaxPage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().max_page_count;
                m_SelfPage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().self_rank_data_page;
                m_NowPage = 1;
                m_TopPage = m_NowPage;
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(10, m_NowPage, 10, OnPlayer_Ranking_List);
                ResetScroll();

                m_AlreadyLoad = true;
            }
        }
        else if (obj == rightBtn)
        {
            m_Difficulty++;

            // Stops at the number of difficulty entries loaded by LoadDifficulty.
            if (m_Difficulty > m_MaxDifficulty)
            {
                m_Difficulty = m_MaxDifficulty;
            }
            RefreshLevel();
        }
        else if (obj == leftBtn)
        {
            m_Difficulty--;

            // Difficulties are 1-based, so the lower limit is 1.
            if (m_Difficulty < 1)
            {
                m_Difficulty = 1;
            }
            RefreshLevel();
        }
        else if (obj == helpBtn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Tutorials, GamePanelType.EventBoss);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Tutorials);
        }
    }
    #endregion
}
