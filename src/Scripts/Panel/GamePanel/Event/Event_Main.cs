/*
 * Hosts the event panel. On entry it requests the activity list, builds one pooled tab per event
 * id, and opens the first tab or a forced one. Each tab is tied to a board object through its
 * event type. A tab click either reuses cached data or has the board's EventInfo fetch from the
 * server, and only then swaps boards through a shared post-success action. Ids from activity types
 * holding more than one event are never cached, so they refetch on every click. Reset, OnOut and
 * ResetTabs tear down tabs and boards so they can be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using ElneRo;
using MasterClass;

public class Event_Main : GamePanel
{
    public RawImage bg_RawImage;
    public GameObject tabObj;
    public GameObject loadingObj;
    public ScrollRect tabsScrollRect;
    public GameObject[] eventObjArray;
    public Transform loadingTransform;
    private GameObject nowTabObj;
    /// <summary>
    /// Set while a tab switch is pending and cleared when it completes; while set, further tab
    /// clicks are ignored.
    /// </summary>
    private bool waitingServerResponse;
    /// <summary>
    /// Public flag that other code sets while a turntable spins; tab clicks are ignored while it is
    /// true.
    /// </summary>
    public bool turntableisPlaying;
    /// <summary>
    /// The switch action for the most recent click, run either at once or after the board's server
    /// fetch.
    /// </summary>
    private UnityAction postSuccessAction;
    private List<GameObject> m_tabObjList = new List<GameObject>();
    private readonly string TAB_OBJECT_TAG = "TAB_OBJECT_TAG";
    private Dictionary<string, Item_Data> item_data;
    private Dictionary<string, Character_Data> character_data;
    private Dictionary<string, UI_Activate_Data> ui_activate_data;
    private Dictionary<string, Stage_Data> stage_data;
    private Game_Settings_Table_Data game_settings_table_data;
    public Dictionary<string, Quality_Disp_Data> quality_disp_data;
    /// <summary>
    /// Built once in Awake from eventObjArray; each board object's name must match an EVENT_TYPE
    /// name.
    /// </summary>
    private Dictionary<ENUM.EVENT_TYPE, GameObject> eventTypeMainBoardObjMapDic = new Dictionary<ENUM.EVENT_TYPE, GameObject>();
    /// <summary>
    /// Event id to open first on the next tab build; it is consumed and cleared by
    /// CreateTabsAndChangeToFirstTab.
    /// </summary>
    private string forceStartEventId = string.Empty;
    /// <summary>
    /// Ids whose board data has already been fetched, so switching back to them skips the server.
    /// </summary>
    private List<string> postSuccessEventIdList = new List<string>();
    /// <summary>
    /// Ids that must never enter the cache above; rebuilt by CheckSkipCachedEventIdList after each
    /// activity-list fetch.
    /// </summary>
    private List<string> skipCachedEventIdList = new List<string>();
    /// <summary>
    /// Collects the master data kinds requested here so Out can release exactly those.
    /// </summary>
    private List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();

    private void SetMasterData()
    {
        item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(ENUM.MasterData.item_data, masterDataList);
        character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(ENUM.MasterData.character_data, masterDataList);
        ui_activate_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, UI_Activate_Data>>(ENUM.MasterData.ui_activate_data, masterDataList);
        stage_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Stage_Data>>(ENUM.MasterData.stage_data, masterDataList);
        game_settings_table_data = MasterDataManager.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, masterDataList);
        quality_disp_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, masterDataList);
    }

    private void Awake()
    {
        InitialEventTypeMapToBoardDictionary();
    }

    /// <summary>
    /// Restores the unselected look before despawning, so pooled tabs come back unselected. It then
    /// resets and hides every board, not only the open one.
    /// </summary>
    private void Reset()
    {
        GameManager.Instance.SetTextureNull(true, bg_RawImage);
        nowTabObj = null;
        waitingServerResponse = false;
        tabsScrollRect.verticalNormalizedPosition = 0;
        foreach (GameObject obj in m_tabObjList)
        {
            ChangeTabTextAndImageColorBySelectOrNot(obj, false);
        }
        PoolManager.Instance.DespawnList(TAB_OBJECT_TAG, m_tabObjList);
        foreach (ENUM.EVENT_TYPE eventType in eventTypeMainBoardObjMapDic.Keys)
        {
            if (eventTypeMainBoardObjMapDic[eventType].GetComponent<IReset>() != null)
            {
                eventTypeMainBoardObjMapDic[eventType].GetComponent<IReset>().Reset();
            }
            eventTypeMainBoardObjMapDic[eventType].SetActive(false);
        }
    }

    /// <summary>
    /// Also drops both id caches, so the next entry fetches every board again.
    /// </summary>
    protected override void OnOut()
    {
        Reset();
        postSuccessEventIdList.Clear();
        skipCachedEventIdList.Clear();
    }

    public override void Out(UnityAction action)
    {
        // Releases the master data loaded by SetMasterData before the base exit runs.
        MasterDataManager.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    /// <summary>
    /// Starts the spinner and loads master data before the request. The panel is only shown through
    /// base.In after the list succeeds and the background has loaded; if the request fails, the
    /// panel never opens.
    /// </summary>
    public override void In()
    {
        LoadingAnimation();
        SetMasterData();
        GameAPI.Instance.Event_Get_Activity_List((isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                CheckSkipCachedEventIdList();
                CreateTabsAndChangeToFirstTab();
                AssetBundleManager.Instance.LoadBackground("gacha_bg", bg_RawImage, () =>
                {
                    Utility.SetAlpha(bg_RawImage.transform, 1);
                    base.In();
                });
            }
        });
    }

    /// <summary>
    /// Expects the event id to open first as the first argument, read as a string with an empty
    /// default.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        forceStartEventId = Utility.LoadString(_data[0], string.Empty);
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        // Ignores null tabs, the tab already open, and clicks made while a switch is pending or a
        // turntable is spinning; a null here also covers a build that produced no tabs.
        if (clickedObj == null || nowTabObj == clickedObj || waitingServerResponse || turntableisPlaying)
        {
            return;
        }
        AudioManager.Instance.PlayEffect(CONST.SE_Tab);
        loadingObj.SetActive(true);

        string eventId = GetTabEventId(clickedObj);
        postSuccessAction = GetPostSuccessAction(clickedObj);
        waitingServerResponse = true;
        // Cached ids switch boards at once with no server call.
        if (postSuccessEventIdList.Contains(eventId))
        {
            postSuccessAction();
            waitingServerResponse = false;
        }
        else
        {
            GameObject eventBoardObj = eventTypeMainBoardObjMapDic[GetTabEventType(clickedObj)];
            EventInfo eventInfo = eventBoardObj.GetComponent<EventInfo>();
            if (eventInfo != null)
            {
                eventInfo.SetEventId(eventId);
                // The board fetches its own data, given a callback that clears the wait flag and
                // the switch action.
                eventInfo.GetDataFromServer(() => waitingServerResponse = false, postSuccessAction);
            }
            else
            {
                // Boards without EventInfo need no data and switch immediately.
                postSuccessAction();
                waitingServerResponse = false;
            }
        }
    }

    /// <summary>
    /// Takes the API callback signature; it runs the pending switch only on success and clears the
    /// wait flag either way.
    /// </summary>
    private void HandleCallBack(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            postSuccessAction();
        }
        waitingServerResponse = false;
    }

    /// <summary>
    /// Order matters: the previous board is reset while nowTabObj still points at the old tab, and
    /// only then is the new tab stored and its board opened.
    /// </summary>
    private UnityAction GetPostSuccessAction(GameObject clickedTabObj)
    {
        UnityAction action = () =>
        {
            ResetPreviousBoardAndTab();
            SetNowTab(clickedTabObj);
            InitialBoardAndTabWhichNeedOpen();
            SavePostSuccessEventIdToList();
            loadingObj.SetActive(false);
        };
        return action;
    }

    private void SavePostSuccessEventIdToList()
    {
        string eventId = GetTabEventId(nowTabObj);
        // Ids in the skip list are never cached, and an id is added at most once.
        if (!skipCachedEventIdList.Contains(eventId) && !postSuccessEventIdList.Contains(eventId))
        {
            postSuccessEventIdList.Add(eventId);
        }
    }

    private void InitialBoardAndTabWhichNeedOpen()
    {
        GameObject eventBoardObj = eventTypeMainBoardObjMapDic[GetTabEventType(nowTabObj)];
        EventInfo eventInfo = eventBoardObj.GetComponent<EventInfo>();
        IInitial iInitial = eventBoardObj.GetComponent<IInitial>();

        // The board is activated before Initial runs. Event type, id and the red point refresh are
        // applied only to boards that implement IInitial.
        eventBoardObj.SetActive(true);
        if (iInitial != null)
        {
            RefreshTabRedPoint(GetTabEventType(nowTabObj), GetTabEventId(nowTabObj));
            if (eventInfo != null)
            {
                eventInfo.SetEventType(GetTabEventType(nowTabObj));
                eventInfo.SetEventId(GetTabEventId(nowTabObj));
            }
            iInitial.Initial();
        }
        ChangeTabTextAndImageColorBySelectOrNot(nowTabObj, true);
    }

    private void ChangeTabTextAndImageColorBySelectOrNot(GameObject tabObj, bool select)
    {
        // The color comes from the on or off hex constant and the sprite from the matching on or
        // off tab sprite.
        Color color = select ? Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR) : Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
        string spriteName = select ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME;
        Utility.GetComponent<Text>(tabObj, "Text").color = color;
        Utility.GetComponent<Image>(tabObj, "Image").sprite = SpriteManager.Instance.LoadSprite(spriteName);
    }

    private void LoadingAnimation()
    {
        // Spins the loading icon one full turn per second, linearly, looping without end.
        loadingTransform.DORotate(new Vector3(0, 0, -360), 1, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
    }

    private void SetNowTab(GameObject targetTabObj)
    {
        nowTabObj = targetTabObj;
    }

    /// <summary>
    /// Does nothing on the first switch after Reset, because nowTabObj is null then.
    /// </summary>
    private void ResetPreviousBoardAndTab()
    {
        if (HavePreviousBoard())
        {
            GameObject targetTabObj = nowTabObj;
            GameObject targetBoard = eventTypeMainBoardObjMapDic[GetTabEventType(targetTabObj)];

            if (targetBoard.GetComponent<IReset>() != null)
            {
                targetBoard.GetComponent<IReset>().Reset();
            }
            targetBoard.SetActive(false);
            ChangeTabTextAndImageColorBySelectOrNot(targetTabObj, false);
        }
    }

    private bool HavePreviousBoard()
    {
        return nowTabObj != null;
    }

    /// <summary>
    /// Acts only when the id has an entry in the server's spot map, a tab is open and the board has
    /// EventInfo. With hasReceieveAll true as set here, a raised server flag is reported through
    /// System_Spot_Set. The open tab's red point is then hidden and the cached flag stored as
    /// false. It always changes nowTabObj, whichever event id is passed in.
    /// </summary>
    public void RefreshTabRedPoint(ENUM.EVENT_TYPE eventType, string eventId)
    {
        if (GameAPI.Instance.GetSystem_Spot_List().spot_list.activity.ContainsKey(eventId))
        {
            GameObject eventBoard = eventTypeMainBoardObjMapDic[eventType];
            EventInfo eventInfo = eventBoard.GetComponent<EventInfo>();

            if (nowTabObj != null && eventInfo != null)
            {
                bool hasReceieveAll = true;

                if (hasReceieveAll && GameAPI.Instance.GetSystem_Spot_List().spot_list.activity[eventId])
                {
                    GameAPI.Instance.System_Spot_Set(new string[] { eventId });
                }
                nowTabObj.transform.Find("RedPoint_Image").gameObject.SetActive(!hasReceieveAll);
                GameAPI.Instance.GetSystem_Spot_List().spot_list.activity[eventId] = !hasReceieveAll;
            }
        }
    }

    private void RefreshAllTabsRedPoint()
    {
        // Tabs whose id has no entry in the spot map keep their current red point state.
        if (GameAPI.Instance.GetSystem_Spot_List() != null && GameAPI.Instance.GetSystem_Spot_List().spot_list != null)
        {
            foreach (GameObject tabObj in m_tabObjList)
            {
                string eventId = GetTabEventId(tabObj);
                if (GameAPI.Instance.GetSystem_Spot_List().spot_list.activity.ContainsKey(eventId))
                {
                    tabObj.transform.Find("RedPoint_Image").gameObject.SetActive(GameAPI.Instance.GetSystem_Spot_List().spot_list.activity[eventId]);
                }
            }
        }
    }

    /// <summary>
    /// Tab names have the form type_id. Example: "3_abc" gives id "abc"; the id is the text between
    /// the first and second underscore.
    /// </summary>
    private string GetTabEventId(GameObject clickedTabObj)
    {
        return Utility.LoadString(clickedTabObj.name.Split('_')[1], string.Empty);
    }

    private ENUM.EVENT_TYPE GetTabEventType(GameObject clickedTabObj)
    {
        // Example: "3_abc" gives event type 3; a prefix that is not a number falls back to 0.
        return (ENUM.EVENT_TYPE)Utility.LoadInt(clickedTabObj.name.Split('_')[0], 0);
    }

    private void InitialEventTypeMapToBoardDictionary()
    {
        foreach (GameObject eventObj in eventObjArray)
        {
            // Enum.Parse throws when a board name is not an EVENT_TYPE name, and Add throws if two
            // boards map to the same type.
            ENUM.EVENT_TYPE eventType = (ENUM.EVENT_TYPE)Enum.Parse(typeof(ENUM.EVENT_TYPE), eventObj.name);
            eventTypeMainBoardObjMapDic.Add(eventType, eventObj);
        }
    }

    private void CreateTabsAndChangeToFirstTab()
    {
        GameObject firstTabObj = null;
        int eventIdCount = 0;
        foreach (string activityType in GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.Keys)
        {
            APIClass.Event_Get_Activity_List.Activity_Data activityData = GameAPI.Instance.GetEvent_Get_Activity_List().activity_data[activityType];
            
            // Sets the red point on the tab template before the clones for this activity type are
            // spawned.
            tabObj.transform.Find("RedPoint_Image").gameObject.SetActive(true);
            eventIdCount = 0;
            foreach (string eventId in activityData.activity_id)
            {
                GameObject cloneObj = PoolManager.Instance.SpawnInList(TAB_OBJECT_TAG, tabObj, m_tabObjList);
                EventListenerScroll.Get(cloneObj).onClick = OnClickFunction;
                // This name encodes the type and id that GetTabEventType and GetTabEventId later
                // read back.
                cloneObj.name = activityData.activity_type + "_" + eventId;
                // activity_name runs parallel to activity_id, so the counter resets per activity
                // type and picks the name at the same index.
                Utility.GetComponent<Text>(cloneObj, "Text").text = activityData.activity_name[eventIdCount];
                cloneObj.SetActive(true);
                if (firstTabObj == null)
                {
                    firstTabObj = cloneObj;
                }
                eventIdCount++;
            }
        }

        RefreshAllTabsRedPoint();
        // A forced id that matches a built tab wins over the first tab; otherwise the first
        // spawned tab opens.
        if (GetTargetTabByEventId(forceStartEventId) != null)
        {
            firstTabObj = GetTargetTabByEventId(forceStartEventId);
        }
        forceStartEventId = string.Empty;
        // Goes through the normal click path, so the first board loads or reuses its data like a
        // user click; with no tabs, the null guard returns at once.
        OnClickFunction(firstTabObj);
    }

    /// <summary>
    /// Opens the tab for an id only when that tab exists; the usual click guards still apply.
    /// </summary>
    public void ChangeTab(string eventId)
    {
        if (Utility.StringCheck(eventId))
        {
            GameObject tabObj = GetTargetTabByEventId(eventId);
            if (tabObj != null)
            {
                OnClickFunction(tabObj);
            }
        }
    }

    private GameObject GetTargetTabByEventId(string eventId)
    {
        if (Utility.StringCheck(eventId))
        {
            foreach (GameObject tabObj in m_tabObjList)
            {
                if (GetTabEventId(tabObj) == eventId)
                {
                    return tabObj;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// With reGetData, the list is fetched again and the whole cache is dropped. Otherwise the
    /// removed id is taken out of the cached list and cache locally, and the tabs are rebuilt from
    /// what remains.
    /// </summary>
    public void ResetTabs(bool reGetData = false, string eventIdRemoved = "")
    {
        Reset();
        if (reGetData)
        {
            GameAPI.Instance.Event_Get_Activity_List((isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    CheckSkipCachedEventIdList();
                    postSuccessEventIdList.Clear();
                    CreateTabsAndChangeToFirstTab();
                }
            });
        }
        else
        {
            if (Utility.StringCheck(eventIdRemoved))
            {
                RemoveTargetEventIdOfActivityList(eventIdRemoved);
                RemoveEventIdOfPostCompleteEventIdList(eventIdRemoved);
            }
            CreateTabsAndChangeToFirstTab();
        }
    }

    private void RemoveTargetEventIdOfActivityList(string eventIdRemoved)
    {
        foreach (string activityType in GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.Keys)
        {
            APIClass.Event_Get_Activity_List.Activity_Data activityData = GameAPI.Instance.GetEvent_Get_Activity_List().activity_data[activityType];
            if (activityData.activity_id.Contains(eventIdRemoved))
            {
                // Rebuilds the id array without the removed id; List.Remove drops only its first
                // occurrence.
                List<string> eventIdTempList = GameAPI.Instance.GetEvent_Get_Activity_List().activity_data[activityType].activity_id.ToList();
                eventIdTempList.Remove(eventIdRemoved);
                GameAPI.Instance.GetEvent_Get_Activity_List().activity_data[activityType].activity_id = eventIdTempList.ToArray();
            }
        }
    }

    private void RemoveEventIdOfPostCompleteEventIdList(string eventIdRemoved)
    {
        if (postSuccessEventIdList.Contains(eventIdRemoved))
        {
            postSuccessEventIdList.Remove(eventIdRemoved);
        }
    }

    /// <summary>
    /// Example: a type with ids [a, b] puts both into the skip list, while a type holding only [c]
    /// lets c be cached.
    /// </summary>
    private void CheckSkipCachedEventIdList()
    {
        skipCachedEventIdList.Clear();
        foreach (string activityType in GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.Keys)
        {
            if (GameAPI.Instance.GetEvent_Get_Activity_List().activity_data[activityType].activity_id.Length > 1)
            {
                foreach(string eventId in GameAPI.Instance.GetEvent_Get_Activity_List().activity_data[activityType].activity_id)
                {
                    if (!skipCachedEventIdList.Contains(eventId))
                    {
                        skipCachedEventIdList.Add(eventId);
                    }
                }
            }
        }
    }
}
