/*
 * Drives an event-stage map panel that shows one area's stage slots, area-box slots, exchange-item
 * counts and a countdown to the event's end. SetInfo stores the event stage type in DataManager.
 * In loads master tables and builds the title, arrows and item row from the player's furthest
 * stage. It then loads the area background, and only once that loads does it call base.In. OnIn
 * spawns the stage and box slots and runs the area story check, then the stage story check. Arrow
 * clicks move between chapters of the same area group, and Update polls the time left once the
 * event data is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;
using APIClass;
using MasterClass;
using ENUM;
using CLASS;
using Spine.Unity;

public class EventStage_Main : GamePanel
{
    #region Public Var
	public Text timeLeftText;
	public RawImage mapRawImage;
	public Text chapterText;
	public GameObject switchEventStageBtnObj;
	public GameObject leftArrowObj;
	public GameObject rightArrowObj;
	public GameObject goChangeObj;
	public GameObject changeItemobj;
	public GameObject stageOneSlotObj;
	public GameObject areaBoxSlotObj;
	public SkeletonGraphic main_Spine;
    #endregion
    #region Private Var
    /// <summary>
    /// Pool tags that pair each spawn with its DespawnList, so every slot kind is returned to its
    /// own pool.
    /// </summary>
    readonly string EVENT_CHANGE_ITEM_OBJ_TAG = "EVENT_CHANGE_ITEM_OBJ_TAG";
    readonly string EVENT_STAGE_ONESLOT_OBJ_TAG = "EVENT_STAGE_ONESLOT_OBJ_TAG";
    readonly string EVENT_AREA_BOX_OBJ_TAG = "EVENT_AREA_BOX_OBJ_TAG";
    private List<GameObject> m_ChangeItemObjList = new List<GameObject>();
	private List<GameObject> m_StageOneSlotObjList = new List<GameObject>();
	private List<GameObject> m_AreaBoxOneSlotObjList = new List<GameObject>();
	/// <summary>
	/// Collects the keys of every master table fetched in SetMasterData, so Out can hand them back
	/// to MasterDataManager.ResetMasterData.
	/// </summary>
	private List<MasterData> m_ResetList = new List<MasterData>();
	private string nowAreaId;
	/// <summary>
	/// The area holding the player's furthest stage; it caps the right arrow and decides where the
	/// character walks.
	/// </summary>
	private string lastOpeningAreaId;
	private string lastOpeningStageId;
	/// <summary>
	/// Gates the Update countdown. It is set true whenever eventStageData is assigned, and cleared
	/// on timeout or in Reset.
	/// </summary>
	private bool startCheckTime;
    private Player_Event_Stage.Stage_Data eventStageData;
	private Area_Data m_AreaData;
	private Game_Settings_Table_Data m_GameSettingsTableData;
	private Dictionary<string, Map_Reward_Data> m_MapRewardData;
	private Dictionary<string, Stage_Data> m_StageData;
	private Dictionary<string, Area_Box_Data> m_AreaBoxData;
	private Dictionary<string, Star_Box_Data> m_StarBoxData;
	private Dictionary<string, Item_Data> m_ItemData;
    #endregion

    #region Mono
    void Awake()
    {
		RegisterBtnsEvent();
    }
	
    void Update()
    {
        // Runs every frame, but CheckTimeLeft returns at once until startCheckTime is set and
        // eventStageData has a nonzero end_at.
        CheckTimeLeft();
    }
    #endregion

    #region Private Functions
    private void RegisterBtnsEvent()
    {
		EventListener.Get(switchEventStageBtnObj).onClick = OnClickFunction;
		EventListener.Get(leftArrowObj).onClick = OnClickFunction;
        EventListener.Get(rightArrowObj).onClick = OnClickFunction;
		EventListener.Get(goChangeObj).onClick = OnClickFunction;
    }

	public void OnClickFunction(GameObject clickedObj){

        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

		if(clickedObj == leftArrowObj){
			
			// RefreshUI(true, false) skips GetTargetAreaId, so the chapter just picked is not
			// overwritten by the furthest area. PreloadResources without firstIn only swaps the
			// background.
			nowAreaId = GetPreviousOrNextAreaId(nowAreaId, true);
			RefreshUI(true, false);
			PreloadResources();
		}
        else if (clickedObj == rightArrowObj)
        {
			nowAreaId = GetPreviousOrNextAreaId(nowAreaId, false);
            RefreshUI(true, false);
            PreloadResources();
        }
		else if (clickedObj == switchEventStageBtnObj)
		{
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.ChoiceEventStage);
		}
		else if (clickedObj == goChangeObj)
		{
			// Opens the Event panel for the activity tied to the current event stage data.
			string activityId = eventStageData.activity_id;
			MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.Event, PanelType.Main, activityId);
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Event);
		}
	}

    protected override void OnOut()
    {
		Reset();
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Master tables are released before base.Out, using the keys collected while loading.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
        base.Out(action);
    }
    #endregion

    #region Public Functions
	/// <summary>
	/// Every fetch passes m_ResetList, so each loaded table is recorded for release in Out.
	/// </summary>
	private void SetMasterData(){
		m_AreaData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Area_Data>(MasterData.area_data, m_ResetList);
		m_MapRewardData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Map_Reward_Data>>(MasterData.map_reward_data, m_ResetList);
		m_StageData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Stage_Data>>(MasterData.stage_data, m_ResetList);
		m_AreaBoxData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Area_Box_Data>>(MasterData.area_box_data, m_ResetList);
		m_StarBoxData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Star_Box_Data>>(MasterData.star_box_data, m_ResetList);
		m_ItemData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data, m_ResetList);
		m_GameSettingsTableData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(MasterData.game_settings_table_data, m_ResetList);
	}

    public override void SetInfo(params object[] _data)
    {
        // The first argument is read as a string with an empty default and becomes the event stage
        // type used by GetTargetAreaId.
        MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType = Utility.LoadString(_data[0], string.Empty);
    }

    public override void In()
    {
		// Must run first, since RefreshUI and PreloadResources index m_AreaData.
		SetMasterData();
        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");
        // Passing false keeps getTargetAreaId true, so the target area and item row are set, while
        // slot creation is left to OnIn.
        RefreshUI(false);
		PreloadResources(true);
		main_Spine.gameObject.SetActive(false);
    }
    #endregion

    #region Reset Function For Out Purpose
	/// <summary>
	/// Clears the spine, stops the countdown, drops the map texture and returns all three slot
	/// lists to their pools.
	/// </summary>
	void Reset(){
		
		main_Spine.Clear();
		startCheckTime = false;
		MonoBehaviourSingleton<GameManager>.Instance.SetTextureNull(true, mapRawImage);

		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_CHANGE_ITEM_OBJ_TAG, m_ChangeItemObjList);
	}

    #endregion

    #region PreloadResources For REFRESH_AREA_UI Function Purpose
	void PreloadResources(bool firstIn = false)
	{
		// Relies on nowAreaId already being set by GetTargetAreaId or an arrow click.
		string areaImg = m_AreaData.area[nowAreaId].area_img;
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(areaImg, mapRawImage, () => {
            // On first entry the map is made fully opaque and the panel's entrance starts only
            // after the background has loaded.
            if (firstIn)
            {
                Utility.SetAlpha(this.mapRawImage.transform, 1f);
                base.In();
            }
        });
	}
    #endregion

    #region OnIn CheckEvent Purpose
    /// <summary>
    /// Slots are built before the story checks run, so stories play over a populated map.
    /// </summary>
    protected override void OnIn()
    {
        CreateStagesAndSetInfo();
        CreateAreaBoxsAndSetInfo();
        CheckAreaEvent();
    }
    #endregion

    #region Common OnClick Btn Function For Title Arrow
	/// <summary>
	/// Looks for an area in the same group whose chapter is one lower or one higher. For example,
	/// from chapter 3 a previous search wants chapter 2. The first match in key order wins, and if
	/// none exists the given id is returned unchanged.
	/// </summary>
	private string GetPreviousOrNextAreaId(string areaId, bool tryFindPrevious)
	{
		string result = areaId;
		Area area = m_AreaData.area[areaId];
		int num = (!tryFindPrevious) ? (area.chapter + 1) : (area.chapter - 1);
		foreach (string text in m_AreaData.area.Keys)
		{
			if (m_AreaData.area[text].group == area.group && m_AreaData.area[text].chapter == num)
			{
				result = text;
				break;
			}
		}
		return result;
	}
    #endregion


    #region PreloadResources For EVENT CHECK Purpose
	void CheckAreaEvent()
	{
		string storyID = MonoBehaviourSingleton<EventManager>.Instance.GetStoryID(EventManager.StoryType.Area, nowAreaId);
		// CheckStageEvent is passed as the callback, so the area story is handled before the stage
		// story.
		MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.Area, storyID, CheckStageEvent);
	}

	void CheckStageEvent()
	{
		string storyID = MonoBehaviourSingleton<EventManager>.Instance.GetStoryID(EventManager.StoryType.Stage, lastOpeningStageId);
        // After the stage story check, the first-purchase popup check runs last in the chain.
        UnityEngine.Events.UnityAction callback = () =>
        {
            MonoBehaviourSingleton<GameManager>.Instance.CheckShowNewFirstPurchsePopup();
        };
		MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.Stage, storyID, callback);
	}
    #endregion
    #region PreloadResources For SET CREATE AREA_BOXS STAGES Purpose
	void RefreshUI(bool createObjs = true, bool getTargetAreaId = true)
    {
		// GetTargetAreaId must come before CreateChangeItem, which reads eventStageData.items.
		if(getTargetAreaId){
			GetTargetAreaId();
            CreateChangeItem();
		}

		SetTitle();
        SetArrow();

		if(createObjs)
		{
			CreateStagesAndSetInfo();
	        CreateAreaBoxsAndSetInfo();
		}
    }

	void CreateAreaBoxsAndSetInfo(){
		
		Area area = m_AreaData.area[nowAreaId];
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);
		foreach (string areaBoxId in area.area_box.Keys)
		{
			GameObject game_object = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_AREA_BOX_OBJ_TAG, areaBoxSlotObj, m_AreaBoxOneSlotObjList);
			game_object.GetComponent<AreaBox_OneSlot>().SetInfo(MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId), areaBoxId);
			// Slot positions come from the "x" and "y" entries stored per box in the area master
			// data.
			game_object.transform.localPosition = new Vector3((float)area.area_box[areaBoxId]["x"], (float)area.area_box[areaBoxId]["y"]);
			game_object.SetActive(true);
		}	
	}

	void CreateStagesAndSetInfo(){
        Area area = m_AreaData.area[nowAreaId];
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);
		foreach (string text in area.stages.Keys)
		{	
			GameObject game_object = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_STAGE_ONESLOT_OBJ_TAG, stageOneSlotObj, m_StageOneSlotObjList);
			game_object.GetComponent<Stage_OneSlot>().SetStageInfo(text);
			game_object.transform.localPosition = new Vector3((float)area.stages[text]["x"], (float)area.stages[text]["y"]);
			game_object.SetActive(true);
		}	
        // The character is hidden on every rebuild. It is shown again only when viewing the
        // furthest opened area and DisableStageChar is off.
        main_Spine.gameObject.SetActive(false);
		if(lastOpeningAreaId == nowAreaId && !GameSettings.Instance.DisableStageChar){
			// Loads the leader unit's spine and loops "walk". It is placed 120 units left of the
			// last opened stage (a stage at x=400 puts it at 280), and it is made the last sibling
			// so it draws above the slots.
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.leader_unit.ToString(), main_Spine, () => {
				main_Spine.Initialize(true);
				main_Spine.AnimationState.SetAnimation(0, "walk", true);
				main_Spine.gameObject.SetActive(true);
				main_Spine.transform.localPosition = new Vector2(area.stages[lastOpeningStageId]["x"] - 120f, (float)area.stages[lastOpeningStageId]["y"]);
				main_Spine.transform.SetAsLastSibling();
			});
		}
	}

    void SetArrow()
    {
		Area currentArea = m_AreaData.area[nowAreaId];
		Area lastOpenArea = m_AreaData.area[lastOpeningAreaId];
		
		// For example, with the furthest area at chapter 3, viewing chapter 2 shows both arrows,
		// while chapter 1 shows only the right one.
		leftArrowObj.SetActive(currentArea.chapter > 1);
		rightArrowObj.SetActive(currentArea.chapter < lastOpenArea.chapter);
    }

	void SetTitle(){
		chapterText.text = Localization.GetString(m_AreaData.area[nowAreaId].name);
	}

    void GetTargetAreaId()
    {
		string currentEventStage = MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType;
		// Takes the last key of the player's stage dictionary for this event type in enumeration
		// order. An empty dictionary makes Enumerable.Last throw.
		lastOpeningStageId = System.Linq.Enumerable.Last(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data[currentEventStage].stage.Keys);
		// Viewing starts at the furthest area, which also becomes the arrow cap.
		nowAreaId = lastOpeningAreaId = m_AreaData.area_of_stage[lastOpeningStageId];
		eventStageData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data[MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType];
		startCheckTime = true;
    }
	
	public void GoToDifferentEventStage(string eventStageType){
		// Choosing the type already shown does nothing.
		if(eventStageType != MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType){
			MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType = eventStageType;
			eventStageData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data[MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType];
			startCheckTime = true;
			// Default arguments re-read the target area and rebuild items and slots.
			// PreloadResources(true) then repeats the entrance once the new background loads.
			RefreshUI();
			PreloadResources(true);
		}
	}

	void CheckTimeLeft(){
		// An end_at of 0 means the event stage has no countdown.
		if(eventStageData != null && startCheckTime && eventStageData.end_at != 0){
			TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(eventStageData.end_at, true);
			if (timeLeftInfo.timeOut)
			{
				// The flag is cleared first so the timeout message opens only once. Its callback
				// closes pop panels and returns to the lobby.
				startCheckTime = false;
				timeLeftText.text = "<color=red>" + Localization.GetString("3107") + "</color>";
				MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("3107"), () => {
					MonoBehaviourSingleton<PanelManager>.Instance.CloseAllPopPanel();
					MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.GameLobby);
				});
			}
			else
			{
				timeLeftText.text = Localization.GetString("041000001", timeLeftInfo.displayString);
			}
		}
	}
    #endregion

    #region ChangeItem 
    void CreateChangeItem()
    {
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_CHANGE_ITEM_OBJ_TAG, m_ChangeItemObjList);
		foreach(string itemId in eventStageData.items){
    		GameObject game_object = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_CHANGE_ITEM_OBJ_TAG, changeItemobj, m_ChangeItemObjList);
    		// The object is named after its item id, so RefreshChangeItemInfo can look up counts
    		// from the name alone.
    		game_object.name = itemId;
            RawImage obj_rawImage = Utility.GetComponent<RawImage>(game_object, "RawImage");
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(this.m_ItemData[itemId].icon_resource, obj_rawImage, delegate {
				Color color = obj_rawImage.color;
				// The icon's alpha is raised to 1 only after its texture has loaded.
				color.a = 1;
				obj_rawImage.color = color;
			});
    		Utility.GetComponent<Text>(game_object, "Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(itemId).ToString();
            game_object.SetActive(true);
        }
		
		// Puts the exchange button right after the items; with 3 items its sibling index becomes
		// 4.
		goChangeObj.transform.SetSiblingIndex(eventStageData.items.Length + 1);
    }

    public void RefreshChangeItemInfo()
    {
        // Updates counts on the slots that already exist, without spawning or despawning any.
        foreach (GameObject game_object in m_ChangeItemObjList)
        {   
            Utility.GetComponent<Text>(game_object, "Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(game_object.name).ToString();
        }
	}
    #endregion
}
