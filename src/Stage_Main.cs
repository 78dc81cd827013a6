/*
 * Drives the stage map screen. It picks the area to show from stored preferences and the player's
 * stage progress, then draws that area's background, stage slots, area boxes, chapter title and
 * arrows, and lets the player step between chapters of the same group. In() fetches player stage
 * data from the server; RefreshUI(false) then resolves the area ids and header widgets, and
 * PreloadResources(true) loads the background and calls base.In() once it is ready. nowAreaId,
 * lastOpeningAreaId and lastOpeningStageId are set only by GetTargetAreaId, so every method that
 * indexes area data by them needs it to have run first. After entry, CheckTip and the event checks
 * chain chapter popups, area and stage stories and a purchase popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using Spine.Unity;
using ElneRo;

public class Stage_Main : GamePanel
{
    public RawImage mapRawImage;
    public Image chapterIconImage;
    public Image chapterFrameImage;
    public Text chapterText;
    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject chapterTipBtn;
    public GameObject stageOneSlotObj;
    public GameObject areaBoxSlotObj;
    /// <summary>
    /// Key into m_AreaData.area for the area on screen. GetTargetAreaId fills it from the stored
    /// per-type area id, or from lastOpeningAreaId when none is stored.
    /// </summary>
    private string nowAreaId;
    /// <summary>
    /// Area holding lastOpeningStageId, which is the last key of the player's stage dictionary for
    /// the current type. It limits the right arrow and decides whether the leader character is
    /// drawn.
    /// </summary>
    private string lastOpeningAreaId;
    private string lastOpeningStageId;
    /// <summary>
    /// Set when the previous chapter's unit popup is shown, or from outside through
    /// SetGetNewUnitEnd. While it is true, CheckTip skips the current chapter's tip and does not
    /// run CheckEvent.
    /// </summary>
    private bool isShowGetNewUnitTip = false;
    /// <summary>
    /// Set when the current chapter's tip popup opens; it also stops CheckTip from running
    /// CheckEvent. Reset clears both flags for the next visit.
    /// </summary>
    private bool isShowChapTip = false;
    /// <summary>
    /// Stage slots and area boxes each use their own pool tag, so DespawnList returns each list to
    /// its own pool.
    /// </summary>
    private readonly string STAGE_ONESLOT_OBJ_TAG = "STAGE_ONESLOT_OBJ_TAG";
    private readonly string AREA_BOX_OBJ_TAG = "AREA_BOX_OBJ_TAG";
    private MasterClass.Area_Data m_AreaData;
    private Dictionary<string, MasterClass.Map_Reward_Data> m_MapRewardData;
    private List<GameObject> m_StageOneSlotObjList = new List<GameObject>();
    private List<GameObject> m_AreaBoxOneSlotObjList = new List<GameObject>();
    /// <summary>
    /// Records every master data table this panel fetches, so Out can release them all through
    /// ResetMasterData.
    /// </summary>
    private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();
    public SkeletonGraphic main_Spine;

    /// <summary>
    /// Called from In before the server request, so the area and reward tables exist by the time
    /// RefreshUI and PreloadResources index them.
    /// </summary>
    private void SetMasterData()
    {
        m_AreaData = MasterDataManager.Instance.GetMaster_Data<MasterClass.Area_Data>(ENUM.MasterData.area_data, m_ResetList);
        m_MapRewardData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Map_Reward_Data>>(ENUM.MasterData.map_reward_data, m_ResetList);
    }
    void Awake()
    {
        RegisterBtnsEvent();
    }

    private void RegisterBtnsEvent()
    {
        // All three buttons share one handler, which branches on the clicked object.
        EventListener.Get(leftArrowObj).onClick = OnClickFunction;
        EventListener.Get(rightArrowObj).onClick = OnClickFunction;
        EventListener.Get(chapterTipBtn).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == leftArrowObj)
        {
            // The neighbour id is not assigned to nowAreaId here. It is stored under the current
            // type's area key, and RefreshUI reads it back through GetTargetAreaId. When no
            // neighbour chapter exists, the same id comes back and the screen just redraws.
            string tempNowAreaId = GetPreviousOrNextAreaId(nowAreaId, true);
            // With a stored type, the id goes under the Normal or Elite key; any other stored
            // value writes nothing. Without one, the current area's group is stored as the type
            // and the id goes under the Normal key.
            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
            {
                switch ((ENUM.AreaType)CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
                {
                    case ENUM.AreaType.Normal:
                        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, tempNowAreaId);
                        break;
                    case ENUM.AreaType.Elite:
                        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid, tempNowAreaId);
                        break;
                }
            }
            else
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid, m_AreaData.area[nowAreaId].group);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, tempNowAreaId);
            }

            // RefreshUI's default createObjs rebuilds the stage slots and boxes for the new area.
            // PreloadResources without firstIn only swaps the background texture.
            RefreshUI();
            CheckBottomAnimation();
            PreloadResources();
        }
        else if (clickedObj == rightArrowObj)
        {
            // Same flow as the left arrow, but searching for chapter + 1.
            string tempNowAreaId = GetPreviousOrNextAreaId(nowAreaId, false);
            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
            {
                switch ((ENUM.AreaType)CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
                {
                    case ENUM.AreaType.Normal:
                        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, tempNowAreaId);
                        break;
                    case ENUM.AreaType.Elite:
                        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid, tempNowAreaId);
                        break;
                }
            }
            else
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid, m_AreaData.area[nowAreaId].group);
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, tempNowAreaId);
            }

            RefreshUI();
            CheckBottomAnimation();
            PreloadResources();
        }
        else if (clickedObj == chapterTipBtn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);

            // The tip only opens for areas that have a map reward entry. The popup gets the
            // reward's model id, the area id, and true to show its close button.
            if (m_MapRewardData.ContainsKey(nowAreaId))
            {
                GameManager.Instance.SetButtonLock(true);
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ChapterTip, new object[] { m_MapRewardData[nowAreaId].model_id, nowAreaId, true });
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ChapterTip);
            }
        }
    }

    protected override void OnOut()
    {
    }

    /// <summary>
    /// Rebuilds everything for the stored area and swaps the background without firstIn, so neither
    /// the map alpha nor base.In is touched. _data is not read.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        RefreshUI();
        PreloadResources();
    }

    public override void In()
    {
        // The character stays hidden until CreateStagesAndSetInfo decides to show it.
        main_Spine.gameObject.SetActive(false);
        SetMasterData();
        AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);
        // On success, RefreshUI(false) sets up the ids and header but skips slot creation.
        // PreloadResources(true) then reveals the map and enters the panel once the image has
        // loaded. On failure, the transition is cancelled and the previous panel is shown.
        GameAPI.Instance.Player_Stage((bool isSuccess, int errorCode, object userData) =>
        {
            if (isSuccess)
            {
                RefreshUI(false);
                PreloadResources(true);
            }
            else
            {
                GamePanelManager.Instance.SetTransition(false);
                PanelManager.Instance.ShowPreviousPanel();
            }
        }, true);
    }

    /// <summary>
    /// Returns pooled slots and boxes, clears the character, and hides the map with alpha 0. Only
    /// PreloadResources(true) restores that alpha on the next entry.
    /// </summary>
    private void Reset()
    {
        main_Spine.gameObject.SetActive(false);
        main_Spine.Clear();
        mapRawImage.texture = null;
        Utility.SetAlpha(mapRawImage.transform, 0);
        chapterTipBtn.SetActive(false);
        PoolManager.Instance.DespawnList(AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);
        PoolManager.Instance.DespawnList(STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);

        isShowChapTip = false;
        isShowGetNewUnitTip = false;
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        Reset();
        // Releases every table recorded in m_ResetList during this visit, after the pooled objects
        // are returned.
        MasterDataManager.Instance.ResetMasterData(m_ResetList);
        base.Out(action);
    }

    private void PreloadResources(bool firstIn = false)
    {
        // The background name comes from the current area, so GetTargetAreaId must already have
        // run.
        string map = m_AreaData.area[nowAreaId].area_img;

        AssetBundleManager.Instance.LoadBackground(map, mapRawImage, () =>
        {
            // Only the first entry makes the map visible and calls base.In, and only after the
            // background has loaded, so the panel enters with its image in place.
            if (firstIn)
            {
                Utility.SetAlpha(mapRawImage.transform, 1);
                base.In();
            }
        }
        );
    }

    protected override void OnIn()
    {
        // Besides returning tables, these lookups record stage drop and item data in m_ResetList,
        // so Out releases them.
        Dictionary<string, MasterClass.Stage_Drop_Data> stage_drop_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Drop_Data>>(ENUM.MasterData.stage_drop_data, m_ResetList);
        Dictionary<string, MasterClass.Item_Data> item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, m_ResetList);

        CheckBottomAnimation();
        CreateStagesAndSetInfo();
        CreateAreaBoxsAndSetInfo();

        // With the tutorial disabled, only the purchase popup is checked. Otherwise, if no event
        // is playing, CheckTip runs and may continue into the story chain.
        if (GameSettings.Instance.DisableTutorial)
        {
            GameManager.Instance.CheckShowNewFirstPurchsePopup();
        }
        else if (!EventManager.Instance.IsPlaying)
        {
            CheckTip();
        }
    }

    /// <summary>
    /// Public entry to the story chain: area story, then stage story, then purchase popup. It is
    /// skipped while an event plays or when the tutorial is disabled.
    /// </summary>
    public void CheckEvent()
    {
        if (!EventManager.Instance.IsPlaying && !GameSettings.Instance.DisableTutorial)
        {
            CheckAreaEvent();
        }
    }

    private void CheckBottomAnimation()
    {
        Stage_Bottom stagebottom = PanelManager.Instance.GetPanelScript<Stage_Bottom>(ENUM.GamePanelType.Stage, ENUM.PanelType.Bottom);
        stagebottom.CheckStarAnimation();
    }

    /// <summary>
    /// Scans the areas in key order for the first one with the same group and chapter ± 1, and
    /// returns the input id when none matches. Example: a Normal area at chapter 3 with
    /// tryFindPrevious gives the first Normal area at chapter 2. At chapter 1 nothing has chapter
    /// 0, so areaId comes back unchanged.
    /// </summary>
    private string GetPreviousOrNextAreaId(string areaId, bool tryFindPrevious)
    {
        string previousOrNextAreaId = areaId;
        MasterClass.Area nowArea = m_AreaData.area[areaId];
        int targetChapter = tryFindPrevious ? nowArea.chapter - 1 : nowArea.chapter + 1;

        foreach (string tempAreaId in m_AreaData.area.Keys)
        {
            if (m_AreaData.area[tempAreaId].group == nowArea.group && m_AreaData.area[tempAreaId].chapter == targetChapter)
            {
                previousOrNextAreaId = tempAreaId;
                break;
            }
        }

        return previousOrNextAreaId;
    }

    private void CheckAreaEvent()
    {
        // Plays the current area's story first, if it has one; CheckStageEvent runs as its
        // callback or directly.
        string storyId = EventManager.Instance.GetStoryID(EventManager.StoryType.Area, nowAreaId);
        if (Utility.StringCheck(storyId))
        {
            EventManager.Instance.CheckEvent(EventManager.StoryType.Area, storyId, CheckStageEvent);
        }
        else
        {
            CheckStageEvent();
        }
    }

    private void CheckStageEvent()
    {
        // The stage story is looked up for the last opened stage, not for a stage in the area on
        // screen. The purchase popup check always ends the chain, either after the story or at
        // once.
        string storyId = EventManager.Instance.GetStoryID(EventManager.StoryType.Stage, lastOpeningStageId);
        UnityEngine.Events.UnityAction afterCharBarBG = () =>
        {
            GameManager.Instance.CheckShowNewFirstPurchsePopup();
        };
        if (Utility.StringCheck(storyId))
        {
            EventManager.Instance.CheckEvent(EventManager.StoryType.Stage, storyId, afterCharBarBG);
        }
        else
        {
            afterCharBarBG();
        }
    }


    /// <summary>
    /// Lets another component raise or clear the flag that CheckTip reads before showing the
    /// current chapter's tip.
    /// </summary>
    public void SetGetNewUnitEnd(bool flag)
    {
        isShowGetNewUnitTip = flag;
    }

    /// <summary>
    /// Example with per-model pref keys: on the first visit to chapter 2, its key is missing, so
    /// the tip opens and the key is written false. Later, at chapter 3, the previous area is
    /// chapter 2; its key is false, so the unit popup opens and writes true. After that, neither
    /// popup repeats.
    /// </summary>
    public void CheckTip()
    {
        string preAreaId = string.Empty;
        string modelId = string.Empty;

        //명장의 발자취
        preAreaId = GetPreviousOrNextAreaId(nowAreaId, true);
        // An unchanged id means there is no previous chapter, so that step is skipped.
        if (nowAreaId == preAreaId)
        {
            preAreaId = string.Empty;
        }

        if (string.Empty != preAreaId && m_MapRewardData.ContainsKey(preAreaId))
        {
            modelId = m_MapRewardData[preAreaId].model_id;
            if (ObscuredPrefs.HasKey("ChapterTip" + modelId + GameAPI.Instance.GetLogin().uid) && ObscuredPrefs.GetBool("ChapterTip" + modelId + GameAPI.Instance.GetLogin().uid) == false)
            {
                isShowGetNewUnitTip = true;
                CheckChapterClearTip(preAreaId, modelId, true, false);
                return;
            }
        }

        // 해당 챕터의 스토리
        if (m_MapRewardData.ContainsKey(nowAreaId) && isShowGetNewUnitTip == false)
        {
            modelId = m_MapRewardData[nowAreaId].model_id;
            if (false == ObscuredPrefs.HasKey("ChapterTip" + m_MapRewardData[nowAreaId].model_id + GameAPI.Instance.GetLogin().uid))
            {
                isShowChapTip = true;
                CheckChapterClearTip(nowAreaId, modelId, false, true);
            }
        }

        // The story chain only starts when neither popup opened this time.
        if (false == isShowChapTip && false == isShowGetNewUnitTip)
        {
            CheckEvent();
        }
    }

    /// <summary>
    /// Stores isShowed under the model's key before opening the popup. CheckTip reads this value
    /// later: false means the first tip was seen, true means the unit popup was seen too.
    /// </summary>
    private void CheckChapterClearTip(string area, string model_id, bool isShowed, bool is_showclosebtn)
    {
        GameManager.Instance.SetButtonLock(true);
        ObscuredPrefs.SetBool("ChapterTip" + model_id + GameAPI.Instance.GetLogin().uid, isShowed);
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ChapterTip, new object[] { model_id, area, is_showclosebtn });
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ChapterTip);
    }

    /// <summary>
    /// GetTargetAreaId has to run first, because every later step indexes by nowAreaId and SetArrow
    /// also needs lastOpeningAreaId.
    /// </summary>
    private void RefreshUI(bool createObjs = true)
    {
        GetTargetAreaId();
        SetTopText();
        SetTitle();
        SetArrow();

        if (createObjs)
        {
            CreateStagesAndSetInfo();
            CreateAreaBoxsAndSetInfo();
        }

        SetStageBottomInfo();
    }

    private void SetTopText()
    {
        Member_Top memberTop = PanelManager.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Stage, ENUM.PanelType.Top);
        // The top panel's title word depends on the area's group.
        memberTop.CheckTitleWrod(m_AreaData.area[nowAreaId].group);
    }

    private void SetStageBottomInfo()
    {
        // Hands the current area id to the bottom panel, which receives it as its panel info.
        PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.Stage, ENUM.PanelType.Bottom, nowAreaId);
    }

    /// <summary>
    /// Despawns the previous boxes, then spawns one pooled box per entry in area_box, placed at
    /// that entry's x and y values. The area's group is passed as its AreaType.
    /// </summary>
    private void CreateAreaBoxsAndSetInfo()
    {
        Dictionary<string, MasterClass.Area_Box_Data> areaBox_Data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Area_Box_Data>>(ENUM.MasterData.area_box_data, m_ResetList);
        Dictionary<string, MasterClass.Star_Box_Data> starBox_Data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Star_Box_Data>>(ENUM.MasterData.star_box_data, m_ResetList);
        MasterClass.Area area = m_AreaData.area[nowAreaId];

        PoolManager.Instance.DespawnList(AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);

        foreach (string boxId in area.area_box.Keys)
        {
            GameObject stageAreaBox = PoolManager.Instance.SpawnInList(AREA_BOX_OBJ_TAG, areaBoxSlotObj, m_AreaBoxOneSlotObjList);
            stageAreaBox.GetComponent<AreaBox_OneSlot>().SetInfo((ENUM.AreaType)m_AreaData.area[nowAreaId].group, boxId);
            stageAreaBox.transform.localPosition = new UnityEngine.Vector3(area.area_box[boxId]["x"], area.area_box[boxId]["y"]);
            stageAreaBox.SetActive(true);
        }
    }

    /// <summary>
    /// Stage slots are rebuilt the same way from area.stages. The leader character is shown only
    /// when viewing the area of the last opened stage and DisableStageChar is off. Example: a stage
    /// at (300, 200) puts the character at (300, 250), or at (180, 200) when boss_fram is 1 or 2.
    /// </summary>
    private void CreateStagesAndSetInfo() //부모 Grid 정리, Spawn or Instantiate Prefab
    {
        MasterClass.Game_Settings_Table_Data Game_Settings_Table_Data = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, m_ResetList);
        Dictionary<string, MasterClass.Stage_Data> m_StageData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, m_ResetList);
        MasterClass.Area area = m_AreaData.area[nowAreaId];

        PoolManager.Instance.DespawnList(STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);

        foreach (string stageId in area.stages.Keys)
        {
            GameObject stageOneSlot = PoolManager.Instance.SpawnInList(STAGE_ONESLOT_OBJ_TAG, stageOneSlotObj, m_StageOneSlotObjList);
            stageOneSlot.GetComponent<Stage_OneSlot>().SetStageInfo(stageId);
            stageOneSlot.transform.localPosition = new UnityEngine.Vector3(area.stages[stageId]["x"], area.stages[stageId]["y"]);
            stageOneSlot.SetActive(true);
        }

        // 캐릭터 출력
        main_Spine.gameObject.SetActive(false);
        if (lastOpeningAreaId == nowAreaId && !GameSettings.Instance.DisableStageChar)
        {
            AssetBundleManager.Instance.LoadCharacterSpine(GameAPI.Instance.GetPlayer_Me().user_data.leader_unit.ToString(), main_Spine, () => {
                main_Spine.Initialize(true);
                main_Spine.AnimationState.SetAnimation(0, "walk", true);
                main_Spine.gameObject.SetActive(true);
                // 보스 포지션 X축 -120 처리
                if (m_StageData[lastOpeningStageId].boss_fram == 1 || m_StageData[lastOpeningStageId].boss_fram == 2)
                {
                    main_Spine.transform.localPosition = new Vector2(area.stages[lastOpeningStageId]["x"] - 120, area.stages[lastOpeningStageId]["y"]);
                }
                else
                {
                    main_Spine.transform.localPosition = new Vector2(area.stages[lastOpeningStageId]["x"], area.stages[lastOpeningStageId]["y"] + 50);
                }
                // Moving it to last sibling draws the character above the stage slots.
                main_Spine.transform.SetAsLastSibling();
            }
            );
        }
    }

    /// <summary>
    /// The left arrow hides at chapter 1 or below. The right arrow shows only while the current
    /// chapter is below the chapter of the last opened area. Example: with the last opened area at
    /// chapter 5, viewing chapter 5 hides it and viewing chapter 3 shows both arrows.
    /// </summary>
    private void SetArrow()
    {
        MasterClass.Area nowArea = m_AreaData.area[nowAreaId];
        MasterClass.Area lastOpeningArea = m_AreaData.area[lastOpeningAreaId];

        leftArrowObj.SetActive(nowArea.chapter > 1);
        rightArrowObj.SetActive(nowArea.chapter < lastOpeningArea.chapter);
    }

    private void SetTitle()
    {
        switch ((ENUM.AreaType)m_AreaData.area[nowAreaId].group)
        {
            case ENUM.AreaType.Normal:
                chapterIconImage.sprite = SpriteManager.Instance.LoadSprite("story_icon_sotry01");
                chapterFrameImage.color = new Color(1f, 0f, 0.22745098f); // FF003AFF
                // Treats the last key of the Normal stage dictionary as the furthest Normal stage
                // reached, and maps it to its area.
                string maxNormalStageOfLastChapterArea = GameAPI.Instance.GetPlayer_Stage().stage_data[((int)ENUM.AreaType.Normal).ToString()].stage.Keys.Last();
                string maxNormalAreaOfLastChapterArea = m_AreaData.area_of_stage[maxNormalStageOfLastChapterArea];

                // The tip button appears only when the area has a reward and the current chapter
                // is at or past the furthest area reached. Example: furthest chapter 4, viewing 4
                // shows it, viewing 3 hides it.
                if (m_MapRewardData.ContainsKey(nowAreaId) && m_AreaData.area[maxNormalAreaOfLastChapterArea].chapter <= m_AreaData.area[nowAreaId].chapter)
                {
                    chapterTipBtn.SetActive(true);
                    chapterTipBtn.GetComponent<Image>().sprite = SpriteManager.Instance.LoadSprite(m_MapRewardData[nowAreaId].reward_btn);
                }
                else
                {
                    chapterTipBtn.SetActive(false);
                }
                break;
            case ENUM.AreaType.Elite:
                chapterIconImage.sprite = SpriteManager.Instance.LoadSprite("story_icon_sotry02");
                chapterFrameImage.color = new Color(0.36862746f, 0.6862745f, 0.90588236f); // 5EAFE7FF
                // Elite areas never show the tip button. A group other than Normal or Elite leaves
                // icon, colour and button as they were.
                chapterTipBtn.SetActive(false);
                break;
        }

        chapterText.text = Localization.GetString(m_AreaData.area[nowAreaId].name);
    }

    /// <summary>
    /// The stored type picks the Normal or Elite branch; a stored value outside those two changes
    /// none of the three ids.
    /// </summary>
    private void GetTargetAreaId()
    {
        if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
        {
            switch ((ENUM.AreaType)ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
            {
                case ENUM.AreaType.Normal:
                    lastOpeningStageId = GameAPI.Instance.GetPlayer_Stage().stage_data[((int)ENUM.AreaType.Normal).ToString()].stage.Keys.Last();
                    lastOpeningAreaId = m_AreaData.area_of_stage[lastOpeningStageId];

                    if (DataManager.Instance.GetLastEnteredStageInfo() != null)
                    {
                        // The last entered stage's flag is consumed once, and the stored area is
                        // overwritten with the furthest area, so the view jumps to it. Without
                        // that flag, the previously browsed area is kept.
                        if (DataManager.Instance.GetLastEnteredStageInfo().isLastStageOfThisAreaType)
                        {
                            DataManager.Instance.GetLastEnteredStageInfo().isLastStageOfThisAreaType = false;
                            ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, lastOpeningAreaId);
                        }
                    }

                    if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid))
                    {
                        nowAreaId = ObscuredPrefs.GetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid);
                    }
                    else
                    {
                        nowAreaId = lastOpeningAreaId;
                    }
                    break;
                case ENUM.AreaType.Elite:
                    lastOpeningStageId = GameAPI.Instance.GetPlayer_Stage().stage_data[((int)ENUM.AreaType.Elite).ToString()].stage.Keys.Last();
                    lastOpeningAreaId = m_AreaData.area_of_stage[lastOpeningStageId];

                    if (DataManager.Instance.GetLastEnteredStageInfo() != null)
                    {
                        if (DataManager.Instance.GetLastEnteredStageInfo().isLastStageOfThisAreaType)
                        {
                            DataManager.Instance.GetLastEnteredStageInfo().isLastStageOfThisAreaType = false;
                            ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid, lastOpeningAreaId);
                        }
                    }

                    if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid))
                    {
                        nowAreaId = ObscuredPrefs.GetString(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid);
                    }
                    else
                    {
                        nowAreaId = lastOpeningAreaId;
                    }
                    break;
            }
        }
        else
        {
            // Without a stored type, Normal is stored and the furthest Normal area is shown. No
            // area id pref is written, so later reads fall back to lastOpeningAreaId.
            ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid, ((int)ENUM.AreaType.Normal));
            lastOpeningStageId = GameAPI.Instance.GetPlayer_Stage().stage_data[((int)ENUM.AreaType.Normal).ToString()].stage.Keys.Last();
            nowAreaId = lastOpeningAreaId = m_AreaData.area_of_stage[lastOpeningStageId];
        }
    }
}
