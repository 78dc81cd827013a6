/*
 * Shows one area of a chapter-based stage map: a background image, the chapter title and icon,
 * pooled stage slots and area box slots placed at coordinates from master data, and arrows that
 * step between chapters of the same group. In loads the master tables and requests the player's
 * stage data. When that returns, RefreshUI picks the area holding the player's latest opened
 * stage, and PreloadResources loads the background, calling base.In only after that first load.
 * OnIn spawns the slots and then runs chapter reward tips, area and stage stories, and the
 * first-purchase popup. Update polls a server deadline and rebuilds the map when it expires, and
 * Out despawns everything and releases the master tables.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using MasterClass;
using ElneRo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 每週關卡地圖
/// </summary>
public class DailyStage_Main : GamePanel {

  /// <summary>
  /// Cleared and made transparent by Reset; made opaque again only in the first-entry background
  /// load callback.
  /// </summary>
  public UnityEngine.UI.RawImage mapRawImage;

  public UnityEngine.UI.Image chapterIconImage;
  public UnityEngine.UI.Image chapterFrameImage;
  public UnityEngine.UI.Text chapterText;
  public UnityEngine.GameObject leftArrowObj;
  public UnityEngine.GameObject rightArrowObj;
  public GameObject chapterTipBtn;

  public GameObject stageOneSlotObj;
  public GameObject areaBoxSlotObj;

  /// <summary>
  /// Pool tags for the two slot kinds; each list records the instances spawned under its tag so
  /// DespawnList can return exactly those.
  /// </summary>
  private readonly string STAGE_ONESLOT_OBJ_TAG = "Daily_STAGE_ONESLOT_OBJ_TAG";
  private List<GameObject> m_StageOneSlotObjList = new List<GameObject>();

  private readonly string AREA_BOX_OBJ_TAG = "Daily_AREA_BOX_OBJ_TAG";
  private List<GameObject> m_AreaBoxOneSlotObjList = new List<GameObject>();

  /// <summary>
  /// nowAreaId is the area on screen; lastOpeningAreaId is the area of the player's latest opened
  /// stage and caps the right arrow; lastOpeningStageId is that stage, used for the stage story
  /// lookup.
  /// </summary>
  private string nowAreaId;
  private string lastOpeningAreaId;
  private string lastOpeningStageId;

  private bool isShowGetNewUnitTip = false;
  private bool isShowChapTip = false;
  /// <summary>
  /// Gate for CheckTimeLeft, set in GetTargetAreaId and cleared by Reset and on timeout.
  /// </summary>
  private bool startCheckTime;

  private MasterClass.Area_Data m_AreaData;
  private Dictionary<string, MasterClass.Map_Reward_Data> m_MapRewardData;
  private Game_Settings_Table_Data m_GameSettingsTableData;
  private Dictionary<string, MasterClass.Stage_Data> m_StageData;
  private Dictionary<string, Area_Box_Data> m_AreaBoxData;
  private Dictionary<string, Star_Box_Data> m_StarBoxData;

  /// <summary>
  /// All seven entries map to the same sprite name. SetTitle indexes this with the area group cast
  /// to AreaType, so a group outside these seven throws KeyNotFoundException.
  /// </summary>
  public static Dictionary<ENUM.AreaType, string> areaTypeSpriteMapDic = new Dictionary<ENUM.AreaType, string>() {
    { ENUM.AreaType.Daily_Monday, "story_icon_sotry04" },
    { ENUM.AreaType.Daily_Tuesday, "story_icon_sotry04" },
    { ENUM.AreaType.Daily_Wednesday, "story_icon_sotry04" },
    { ENUM.AreaType.Daily_Thursday, "story_icon_sotry04" },
    { ENUM.AreaType.Daily_Friday, "story_icon_sotry04" },
    { ENUM.AreaType.Daily_Saturday, "story_icon_sotry04" },
    { ENUM.AreaType.Daily_Sunday, "story_icon_sotry04" }
  };

  /// <summary>
  /// Filled by SetMasterData with the tables it fetched; Out hands it to ResetMasterData.
  /// </summary>
  private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

  /// <summary>
  /// Must run before any area lookup, since every map method reads m_AreaData; called at the start
  /// of In.
  /// </summary>
  private void SetMasterData() {
    m_AreaData = MasterDataManager.Instance.GetMaster_Data<MasterClass.Area_Data>(ENUM.MasterData.area_data, m_ResetList);
    m_MapRewardData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Map_Reward_Data>>(ENUM.MasterData.map_reward_data, m_ResetList);
    m_StageData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, m_ResetList);
    m_AreaBoxData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Area_Box_Data>>(ENUM.MasterData.area_box_data, m_ResetList);
    m_StarBoxData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Star_Box_Data>>(ENUM.MasterData.star_box_data, m_ResetList);
    m_GameSettingsTableData = MasterDataManager.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, m_ResetList);
  }

  private void Awake() {
    RegisterBtnsEvent();
  }

  private void Update() {
    CheckTimeLeft();
  }

  /// <summary>
  /// All three buttons share one handler, which branches on the clicked object.
  /// </summary>
  private void RegisterBtnsEvent() {
    EventListener.Get(leftArrowObj).onClick = OnClickFunction;
    EventListener.Get(rightArrowObj).onClick = OnClickFunction;
    EventListener.Get(chapterTipBtn).onClick = OnClickFunction;
  }

  /// <summary>
  /// 按鈕事件
  /// </summary>
  public void OnClickFunction(GameObject clickedObj) {
    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

    if (clickedObj == leftArrowObj) {
      // If there is no neighbouring chapter the id comes back unchanged. getTargetAreaId is false
      // so the manual choice is kept instead of jumping back to the latest area.
      nowAreaId = GetPreviousOrNextAreaId(nowAreaId, true);
      RefreshUI(createObjs: true, getTargetAreaId: false);
      CheckBottomAnimation();
      PreloadResources();
    }
    else if (clickedObj == rightArrowObj) {
      nowAreaId = GetPreviousOrNextAreaId(nowAreaId, false);
      RefreshUI(createObjs: true, getTargetAreaId: false);
      CheckBottomAnimation();
      PreloadResources();
    }
    else if (clickedObj == chapterTipBtn) {
      // Only areas with a map reward entry can open the chapter tip; input is locked before the
      // popup shows.
      if (m_MapRewardData.ContainsKey(nowAreaId)) {
        var data = m_MapRewardData[nowAreaId];
        MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ChapterTip, data.model_id, nowAreaId, true);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ChapterTip);
      }
    }
  }

  /// <summary>
  /// The arguments are ignored; the target area is always recomputed from player data.
  /// </summary>
  public override void SetInfo(params object[] _data) {

    RefreshUI(createObjs: true, getTargetAreaId: true);
    PreloadResources();
  }

  public override void In() {

    SetMasterData();

    MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");

    MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage(
      (isSuccess, errorCode, userData) => {
        if (isSuccess) {
          // createObjs is false because OnIn spawns the slots later in the entry sequence.
          RefreshUI(createObjs: false, getTargetAreaId: true);
          PreloadResources(firstIn: true);
        }
      }, true);
  }

  /// <summary>
  /// Called from Out so the next entry starts hidden, with no pooled slots and no pending tip
  /// flags.
  /// </summary>
  private void Reset() {
    startCheckTime = false;

    mapRawImage.texture = null;
    mapRawImage.transform.SetAlpha(0);

    chapterTipBtn.SetActive(false);

    MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);
    MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);

    isShowChapTip = false;
    isShowGetNewUnitTip = false;
  }

  public override void Out(UnityEngine.Events.UnityAction action) {
    // Reset runs before ResetMasterData, while the area data is still loaded.
    MonoBehaviourSingleton<GameManager>.Instance.SetLastTimeInDailyStage();
    Reset();
    MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
    base.Out(action);
  }

  private void PreloadResources(bool firstIn = false) {
    // Reads the current area's image name, so nowAreaId must already be set by RefreshUI.
    var resourceName = m_AreaData.area[nowAreaId].area_img;

    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(resourceName, mapRawImage, () => {
      if (firstIn) {
        mapRawImage.transform.SetAlpha(1);

        // The panel's entry continues only here, so on first entry the map never appears before
        // its background texture has loaded.
        base.In();
      }
    });
  }

  protected override void OnIn() {
    CheckBottomAnimation();

    CreateStagesAndSetInfo();
    CreateAreaBoxsAndSetInfo();

    // With tutorials disabled, tips and stories are skipped and only the first-purchase popup
    // check runs.
    if (GameSettings.Instance.DisableTutorial) {
      MonoBehaviourSingleton<GameManager>.Instance.CheckShowNewFirstPurchsePopup();
    }
    else {
      if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying) CheckTip();
    }
  }

  public void CheckEvent() {
    // Stories start only when no event is already playing and tutorials are enabled.
    if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying && !GameSettings.Instance.DisableTutorial) {
      CheckAreaEvent();
    }
  }

  private void CheckBottomAnimation() {
    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Stage_Bottom>(ENUM.GamePanelType.Stage, ENUM.PanelType.Bottom).CheckStarAnimation();
  }

  /// <summary>
  /// Searches for an area with the same group and chapter ±1. Example: from chapter 3, looking back
  /// searches chapter 2 and returns the first matching key in enumeration order. If none matches,
  /// areaId itself is returned. Throws if areaId is not in the area table.
  /// </summary>
  private string GetPreviousOrNextAreaId(string areaId, bool tryFindPrevious) {
    string result = areaId;
    var thisData = m_AreaData.area[areaId];
    int chapter = tryFindPrevious ? thisData.chapter - 1 : thisData.chapter + 1;
    foreach (string key in m_AreaData.area.Keys) {
      if (m_AreaData.area[key].group == thisData.group && m_AreaData.area[key].chapter == chapter) {
        result = key;
        break;
      }
    }
    return result;
  }

  #region 播放對話

  /// <summary>
  /// Chains area story, then stage story, then the first-purchase popup; each step passes the next
  /// as its completion callback.
  /// </summary>
  private void CheckAreaEvent() {
    string storyId = MonoBehaviourSingleton<EventManager>.Instance.GetStoryID(EventManager.StoryType.Area, nowAreaId);

    if (Utility.StringCheck(storyId)) {
      // 有要播的
      MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.Area, storyId, CheckStageEvent);
    }
    else {
      // 沒有要播的
      CheckStageEvent();
    }
  }

  private void CheckStageEvent() {
    // Looks up the story of the latest opened stage, not of the area on screen.
    string stageStoryId = MonoBehaviourSingleton<EventManager>.Instance.GetStoryID(EventManager.StoryType.Stage, lastOpeningStageId);

    UnityEngine.Events.UnityAction action = () => {
      MonoBehaviourSingleton<GameManager>.Instance.CheckShowNewFirstPurchsePopup();
    };

    if (Utility.StringCheck(stageStoryId)) {
      // 有要播的
      MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.Stage, stageStoryId, action);
    }
    else {
      // 沒有要播的
      action();
    }
  }

  #endregion

  public void SetGetNewUnitEnd(bool flag) {
    isShowGetNewUnitTip = flag;
  }

  public void CheckTip() {
    string previousAreaId = string.Empty;
    string modelId = string.Empty;

    // 判斷前一個章節有無通關獎勵要顯示，先檢查前一章，通關時才顯示下一頁才不會有提示卻打不開的問題，再檢查現在這一章
    previousAreaId = GetPreviousOrNextAreaId(nowAreaId, true);
    // With no previous chapter the lookup returns the same id, which is blanked here so the
    // previous-chapter check is skipped.
    if (nowAreaId == previousAreaId) previousAreaId = string.Empty;

    if (previousAreaId != string.Empty && m_MapRewardData.ContainsKey(previousAreaId)) {
      modelId = m_MapRewardData[previousAreaId].model_id;

      // Prefs key is "ChapterTip" + model id + login uid. A stored false means the tip was first
      // shown while that chapter was current; it is shown again as a claim prompt with isShowed
      // true and no close button, and the method returns.
      if (ObscuredPrefs.HasKey("ChapterTip" + modelId + MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid)
        && !ObscuredPrefs.GetBool("ChapterTip" + modelId + MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid)) {
        isShowGetNewUnitTip = true;
        CheckChapterClearTip(previousAreaId, modelId, true, false);
        return;
      }
      else {
        Utility.DebugLog("已經顯示過領取獎勵提示！");
      }
    }
    else {
      Utility.DebugLog("沒有要顯示的領取獎勵提示！");
    }

    // The current chapter's tip shows only if its key was never written; CheckChapterClearTip then
    // stores false, which arms the previous-chapter prompt once the player reaches the next
    // chapter.
    if (m_MapRewardData.ContainsKey(nowAreaId) && !isShowGetNewUnitTip) {
      modelId = m_MapRewardData[nowAreaId].model_id;

      if (!ObscuredPrefs.HasKey("ChapterTip" + m_MapRewardData[nowAreaId].model_id + MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid)) {
        isShowChapTip = true;
        CheckChapterClearTip(nowAreaId, modelId);
      }
      else {
        Utility.DebugLog("已經顯示過此章節的獲獎提示！");
      }
    }
    else {
      Utility.DebugLog("此章節沒有要顯示的獲獎提示！");
    }

    // Stories run only when neither tip popup was opened.
    if (!isShowChapTip && !isShowGetNewUnitTip) CheckEvent();
  }

  /// <summary>
  /// The prefs flag is written before the popup opens, so each tip state is recorded as soon as it
  /// is shown.
  /// </summary>
  private void CheckChapterClearTip(string area, string model_id, bool isShowed = false, bool is_showclosebtn = true) {
    MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
    ObscuredPrefs.SetBool("ChapterTip" + model_id + MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid, isShowed);
    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ChapterTip, model_id, area, is_showclosebtn);
    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ChapterTip);
  }

  private void RefreshUI(bool createObjs = true, bool getTargetAreaId = true) {
    // Must come first, because every following step reads nowAreaId.
    if (getTargetAreaId) GetTargetAreaId();

    SetTopText();
    SetTitle();
    SetArrow();

    if (createObjs) {
      CreateStagesAndSetInfo();
      CreateAreaBoxsAndSetInfo();
    }

    // Passes the current area id to the bottom stage panel.
    SetStageBottomInfo();
  }

  private void SetTopText() {
    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Equip, ENUM.PanelType.Top)
      .CheckTitleWrod(m_AreaData.area[nowAreaId].group);
  }

  private void SetStageBottomInfo() {
    MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.Stage, ENUM.PanelType.Bottom, nowAreaId);
  }

  private void CreateAreaBoxsAndSetInfo() {
    var areaData = m_AreaData.area[nowAreaId];

    MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);
    foreach (var key in areaData.area_box.Keys) {
      var areaBoxSlot = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(AREA_BOX_OBJ_TAG, areaBoxSlotObj, m_AreaBoxOneSlotObjList);
      areaBoxSlot.GetComponent<AreaBox_OneSlot>().SetInfo((ENUM.AreaType)m_AreaData.area[nowAreaId].group, key);
      // Position comes from the box entry's "x" and "y" values, with z left at 0.
      areaBoxSlot.transform.localPosition = new Vector3((float)areaData.area_box[key]["x"], (float)areaData.area_box[key]["y"]);
      areaBoxSlot.SetActive(true);
    }
  }

  private void CreateStagesAndSetInfo() {
    var areaData = m_AreaData.area[nowAreaId];

    MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);
    foreach (var key in areaData.stages.Keys) {
      var stageOneSlotObjInstance = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(STAGE_ONESLOT_OBJ_TAG, stageOneSlotObj, m_StageOneSlotObjList);
      stageOneSlotObjInstance.GetComponent<Stage_OneSlot>().SetStageInfo(key);
      // Stage slots are placed the same way from each stage entry's "x" and "y".
      stageOneSlotObjInstance.transform.localPosition = new Vector3((float)areaData.stages[key]["x"], (float)areaData.stages[key]["y"]);
      stageOneSlotObjInstance.SetActive(true);
    }
  }

  /// <summary>
  /// Left shows above chapter 1; right shows below the latest opened chapter. Example: viewing
  /// chapter 2 with chapter 4 opened shows both; viewing chapter 4 hides the right one.
  /// </summary>
  private void SetArrow() {
    var nowAreaIdData = m_AreaData.area[nowAreaId];
    var lastOpeningAreaData = m_AreaData.area[lastOpeningAreaId];

    leftArrowObj.SetActive(nowAreaIdData.chapter > 1);
    rightArrowObj.SetActive(nowAreaIdData.chapter < lastOpeningAreaData.chapter);
  }

  private void SetTitle() {
    ENUM.AreaType areaType = (ENUM.AreaType)m_AreaData.area[nowAreaId].group;

    chapterIconImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(areaTypeSpriteMapDic[areaType]);
    chapterText.text = Localization.GetString(m_AreaData.area[nowAreaId].name);
  }

  /// <summary>
  /// Takes the last key, in enumeration order, of the stage map under deep_id as the latest opened
  /// stage, then moves both the viewed and the latest area to that stage's area.
  /// </summary>
  private void GetTargetAreaId() {
    var deepId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().deep_id;
    lastOpeningStageId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data[deepId].stage.Keys.Last();
    nowAreaId = lastOpeningAreaId = m_AreaData.area_of_stage[lastOpeningStageId];

    startCheckTime = true;
  }

  private void CheckTimeLeft() {
    // Skips while there is no player stage data, before the first target lookup, or when
    // deep_end_at is 0.
    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage() == null) return;
    if (!startCheckTime) return;
    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().deep_end_at == 0) return;

    var timeInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().deep_end_at);
    if (timeInfo.timeOut) {
      // Cleared before the request so it is not sent again every frame while pending; a successful
      // reply rebuilds the map and reloads the background.
      startCheckTime = false;
      MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage(
        (isSuccess, errorCode, userData) => {
          if (isSuccess) {
            RefreshUI(createObjs: true, getTargetAreaId: true);
            PreloadResources();
          }
        }, true);
    }
  }
}
