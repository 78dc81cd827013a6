/*
 * Runs the room screen. It wires the room's buttons and per-frame mouse input to the RoomManager,
 * AIManager, TileManager and GameAPI singletons, and keeps the wood, stone, quartz, level, heart,
 * like and floor widgets in step with the cached house data that GameAPI returns. Entering runs
 * In, whose shop-init callback calls base.In; OnIn then subscribes refresh handlers that Dispose
 * removes again. Every button click goes through one OnClick dispatcher. The edit-character,
 * edit-furniture and shop modes are flags on RoomManager, and Update, OnBeginDrag, OnDrag and
 * OnEndDrag branch on them to pick up, drag, place or return furniture and characters, or to pan
 * the room. Reward collection posts to the API, patches the cached house data, then plays the
 * reward and experience animations under RoomManager's processing flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using ElneRo;
using ENUM;
using MasterClass;
using APIClass;
using CLASS;
using Room;
using UnityEngine.UI;

/// <summary>
/// Room主畫面(負責所有Room會以到的功能)
/// </summary>
public class Room_Main : GamePanel
{
    /// <summary>
    /// 小人物件的物件名稱
    /// </summary>
    private const string OBJ_NAME = "Room_Main_";
    /// <summary>
    /// 愛心物件的物件名稱
    /// </summary>
    private const string HEART_NAME = "Heart";

    /// <summary>
    /// 根物件
    /// </summary>
    public GameObject rootObj = null;
    /// <summary>
    /// 分享物件
    /// </summary>
    public GameObject shareObj = null;
    /// <summary>
    /// 閃光圖片
    /// </summary>
    public Image flashImage = null;

    /// <summary>
    /// 商店圖片
    /// </summary>
    public RawImage shopIconRawImage = null;
    /// <summary>
    /// 互動按鈕
    /// </summary>
    public GameObject interactBtnObj = null;
    /// <summary>
    /// 放置按鈕
    /// </summary>
    public Button placeButton = null;
    /// <summary>
    /// 旋轉按鈕
    /// </summary>
    public Button rotateButton = null;
    /// <summary>
    /// 取消按鈕
    /// </summary>
    public Button undoButton = null;

    /// <summary>
    /// 樓層文字
    /// </summary>
    public Text levelTitleText = null;
    /// <summary>
    /// 分享文字
    /// </summary>
    public Text shareText = null;
    /// <summary>
    /// 訪問文字
    /// </summary>
    public Text visitText = null;
    /// <summary>
    /// 一鍵領取文字
    /// </summary>
    public Text receivedAllText = null;
    /// <summary>
    /// 角色編輯文字
    /// </summary>
    public Text editCharText = null;
    /// <summary>
    /// 家俱編輯文字
    /// </summary>
    public Text editFurnitureText = null;
    /// <summary>
    /// 家俱商店文字
    /// </summary>
    public Text shopText = null;

    /// <summary>
    /// QRCode圖片
    /// </summary>
    public Image qrCodeImage = null;

    /// <summary>
    /// 木頭文字
    /// </summary>
    public Text woodText = null;
    /// <summary>
    /// 石頭文字
    /// </summary>
    public Text stoneText = null;
    /// <summary>
    /// 水晶文字
    /// </summary>
    public Text quartzText = null;

    /// <summary>
    /// 說明按鈕
    /// </summary>
    public GameObject helpButton = null;
    /// <summary>
    /// 返回按鈕
    /// </summary>
    public GameObject backButton = null;

    /// <summary>
    /// 等級文字
    /// </summary>
    public Text levelText = null;
    /// <summary>
    /// 經驗條圖片
    /// </summary>
    public Image expBarImage = null;
    /// <summary>
    /// 指示器的RectTransform
    /// </summary>
    public RectTransform indicatorRect = null;

    /// <summary>
    /// 愛心的物件
    /// </summary>
    public GameObject heartObj = null;
    /// <summary>
    /// 喜歡文字
    /// </summary>
    public Text likeText = null;

    /// <summary>
    /// 樓層按鈕們
    /// </summary>
    public GameObject[] floorButtons = null;

    /// <summary>
    /// 分享按鈕
    /// </summary>
    public GameObject shareButton = null;
    /// <summary>
    /// 拜訪朋友按鈕
    /// </summary>
    public GameObject visitButton = null;
    /// <summary>
    /// 編輯房間人物按鈕
    /// </summary>
    public GameObject editCharacterButton = null;
    /// <summary>
    /// 編輯房間家俱按鈕
    /// </summary>
    public GameObject editFurnitureButton = null;
    /// <summary>
    /// 家俱商店按鈕
    /// </summary>
    public GameObject furnitureShopButton = null;
    /// <summary>
    /// 一鍵領取按鈕
    /// </summary>
    public GameObject receivedAllButton = null;

    /// <summary>
    /// 下方群組物件
    /// </summary>
    public GameObject botGroupObj = null;
    /// <summary>
    /// 角色列表物件
    /// </summary>
    public GameObject characterObj = null;
    /// <summary>
    /// 家俱商店列表物件
    /// </summary>
    public GameObject shopObj = null;
    /// <summary>
    /// 家俱倉庫列表物件
    /// </summary>
    public GameObject inventoryObj = null;
    /// <summary>
    /// 觸控物件
    /// </summary>
    public GameObject touchObj = null;

    /// <summary>
    /// 觸控的Collider物件
    /// </summary>
    public GameObject touchColliderObj = null;

    /// <summary>
    /// 角色列表腳本
    /// </summary>
    public Room_Character characterScript = null;
    /// <summary>
    /// 家俱商店腳本
    /// </summary>
    public Room_Shop shopScript = null;
    /// <summary>
    /// 家俱倉庫腳本
    /// </summary>
    public Room_Inventory inventoryScript = null;

    /// <summary>
    /// 對話框物件
    /// </summary>
    public GameObject dialogObj = null;
    
    /// <summary>
    /// 該客戶端的AI的MasterData列表
    /// </summary>
    private List<MasterData> m_MasterDataList = new List<MasterData>();
    /// <summary>
    /// 該客戶端的排序器
    /// </summary>
    private Sorter m_Sorter = null;
    /// <summary>
    /// 愛心物件的列表
    /// </summary>
    private List<GameObject> m_HeartObjList = new List<GameObject>();

    /// <summary>
    /// 當前選定家俱
    /// </summary>
    private Furniture m_SelectedFurniture = null;
    /// <summary>
    /// 當前選定角色
    /// </summary>
    private Character m_SelectedCharacter = null;
    /// <summary>
    /// 當前點擊的角色
    /// </summary>
    private Character m_InteractedCharacter = null;
    /// <summary>
    /// 是否正在拖曳
    /// </summary>
    private bool m_IsDragging = false;

    /// <summary>
    /// 當前的RefernceTransform所參照的Reference
    /// </summary>
    private RoomReference m_RoomReference = null;

    /// <summary>
    /// 當前設定的樓層(不代表當前正在React)
    /// </summary>
    private int m_CurrentFloor = 0;
    /// <summary>
    /// 樓層狀態表(樓層為key)
    /// </summary>
    private Dictionary<int, FloorState> m_FloorStateDict = new Dictionary<int, FloorState>();

    /// <summary>
    /// 主要的DOTween的Sequence
    /// </summary>
    private Sequence m_Sequence = null;
    /// <summary>
    /// 可領取資源物件的DOTween的Sequence
    /// </summary>
    private Sequence m_ResourceSequence = null;

    /// <summary>
    /// 目前將要被啟動的對象
    /// </summary>
    private GameObject m_CurrentFocusedObj = null;
    /// <summary>
    /// 現在可否領取所有資源
    /// </summary>
    private bool m_CanReceiveResource = false;

    /// <summary>
    /// 倉庫的家俱格
    /// </summary>
    private Room_Inventory_One_Slot m_CurrentOneSlot = null;
    /// <summary>
    /// 玩家Room經驗
    /// </summary>
    private int m_Exp = 0;
    /// <summary>
    /// 玩家Room等級
    /// </summary>
    private int m_Level = 0;
    /// <summary>
    /// 當前角色名單
    /// </summary>
    private List<string> m_CurrentCharList = new List<string>();
    /// <summary>
    /// 經驗條寬度
    /// </summary>
    private float m_ExpBarSize = 0f;

    /// <summary>
    /// 滑鼠移動差
    /// </summary>
    private Vector3 m_MouseDelta = Vector3.zero;
    /// <summary>
    /// 偏移量
    /// </summary>
    private Vector3 m_Offset = Vector3.zero;
    /// <summary>
    /// 是否已經設置Offset
    /// </summary>
    private bool m_HasSetOffset = false;

    /// <summary>
    /// 拖曳事件
    /// </summary>
    public Vector3 MouseDelta { get { return Camera.main.ScreenToWorldPoint(Input.mousePosition) - m_MouseDelta; } }

    /// <summary>
    /// 第一步做的事情(Awake)
    /// </summary>
    private void Awake()
    {
        // GameObject.Find returns null when no object named "Room" exists, so this line throws if
        // the scene lacks it. The sorter and the anchor, unplaced and floor transforms used later
        // all come from this one RoomReference.
        m_RoomReference = GameObject.Find("Room").GetComponent<RoomReference>();
        m_Sorter = m_RoomReference.sorter;
        // Floors are 1-based: floor button i stands for floor i + 1, so starting at 1 highlights
        // the first button.
        m_CurrentFloor = 1;
        // The bar's full width in UI units. ExpAnimation places the indicator at width *
        // fillAmount, so a 400-wide bar at fill 0.25 puts it at x = 100.
        m_ExpBarSize = expBarImage.GetComponent<RectTransform>().sizeDelta.x;
        // Starts with the red dot hidden and the flag false until OnIn runs CheckReceivalAllState.
        SetReceiveAllState(false);
    }

    /// <summary>
    /// 第二步做的事情(Start)
    /// </summary>
    private void Start()
    {
        // Place button handler. PlaceFurniture returns true on success, which clears the
        // selection. On false the furniture stays selected so the player can keep moving it.
        placeButton.onClick.AddListener(delegate ()
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            m_SelectedFurniture = MonoBehaviourSingleton<RoomManager>.Instance.PlaceFurniture(m_SelectedFurniture) ? null : m_SelectedFurniture;
            // Resorts the scene, hides the place/rotate/undo group and slides the inventory list
            // back up for the next pick.
            m_Sorter.SortAll();
            interactBtnObj.SetActive(false);
            UpAnimation(inventoryObj);
        });
        // Rotate button handler. The tile area that RotateItem fills is not used here; only the
        // place button's interactable state changes inside RotateItem.
        rotateButton.onClick.AddListener(delegate ()
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            List<Tile> area = null;
            RotateItem(out area);
        });
        // Undo button handler. Undo only acts when the furniture has a previous spot. The button
        // group is hidden and the inventory raised either way.
        undoButton.onClick.AddListener(delegate ()
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            Undo(m_SelectedFurniture);
            m_Sorter.SortAll();
            interactBtnObj.SetActive(false);
            UpAnimation(inventoryObj);
        });

        // All floor buttons and the other buttons share the one OnClick handler, which tells them
        // apart by comparing the clicked GameObject against these fields. touchObj works as a
        // tap-anywhere backdrop that closes whatever list is open.
        for (int i = 0; i < floorButtons.Length; ++i)
        {
            EventListener.Get(floorButtons[i]).onClick = OnClick;
        }
        EventListener.Get(shareButton).onClick = OnClick;
        EventListener.Get(visitButton).onClick = OnClick;
        EventListener.Get(editCharacterButton).onClick = OnClick;
        EventListener.Get(editFurnitureButton).onClick = OnClick;
        EventListener.Get(furnitureShopButton).onClick = OnClick;
        EventListener.Get(receivedAllButton).onClick = OnClick;
        EventListener.Get(helpButton).onClick = OnClick;
        EventListener.Get(touchObj).onClick = OnClick;
        EventListener.Get(backButton).onClick = OnClick;
    }
    /// <summary>
    /// 進場景會做的事情
    /// </summary>
    public override void In()
    {
        // The share button is hidden whenever the version master's system_guard is true.
        qrCodeImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("qr_HK");
        shareButton.SetActive(!MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version_V2().system_guard); 
        // The shop icon stays fully transparent (Dispose sets alpha 0) until the asset bundle load
        // finishes. The callback then makes it visible.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI("furn_washi_G_47_icon", shopIconRawImage, delegate ()
        {
            shopIconRawImage.color = Color.white;
        });
        // Uses assignment rather than +=, so this replaces any handler RoomManager held before
        // instead of adding a second one.
        MonoBehaviourSingleton<RoomManager>.Instance.onHappyRefresh = new RoomManager.VoidDelegate(RefreshHeart);
        characterScript.Init();
        inventoryScript.Init();
        // base.In is deferred until the shop script reports that it has finished initialising, so
        // entering the screen waits on the shop list. CloseShopOpenInventory is handed to the shop
        // script as its way to switch over to the inventory.
        shopScript.Init(() =>
        {
            base.In();
        }, CloseShopOpenInventory);
    }
    /// <summary>
    /// 進場景完成時做的事情
    /// </summary>
    protected override void OnIn()
    {
        // These += subscriptions are undone in Dispose. OnOut and OnDisable both call Dispose, and
        // removing a handler that is no longer attached is a no-op in C#, so a second Dispose is
        // harmless.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("room_bgm");
        MonoBehaviourSingleton<GameManager>.Instance.onQuartzRefresh += RefreshQuartz;
        MonoBehaviourSingleton<GameManager>.Instance.onRoomRefresh += RefreshResource;
        // Texts and widgets are all refreshed from cached data every time the screen is entered,
        // so values that changed elsewhere show up on return.
        LanguageCheck();
        RefreshQuartz();
        RefreshResource();
        RefreshLevel();
        RefreshLike();
        RefreshHeart();
        RefreshFloorButton();
        CheckReceivalAllState();
        // Re-enables room taps, which the edit and shop buttons switch off.
        touchColliderObj.SetActive(true);
    }
    /// <summary>
    /// InternalOut
    /// </summary>
    protected override void OnOut()
    {
        // Shares the same cleanup path as OnDisable.
        Dispose();
    }
    /// <summary>
    /// InternalDisable
    /// </summary>
    void OnDisable()
    {
        Dispose();
    }
    /// <summary>
    /// 失去焦點
    /// </summary>
    public override void OnLoseFocus()
    {
        // Turning the touch collider object off while another panel has focus stops taps from
        // reaching the room through it. OnFocus turns it back on.
        touchColliderObj.SetActive(false);
    }
    /// <summary>
    /// 取得焦點
    /// </summary>
    public override void OnFocus()
    {
        touchColliderObj.SetActive(true);
    }
    /// <summary>
    /// 釋放
    /// </summary>
    private void Dispose()
    {
        // Clearing the texture and zeroing alpha makes the next In show an empty icon until the
        // reload callback sets the colour back to white.
        shopIconRawImage.texture = null;
        shopIconRawImage.color = new Color(1f, 1f, 1f, 0f);
        MonoBehaviourSingleton<GameManager>.Instance.onQuartzRefresh -= RefreshQuartz;
        MonoBehaviourSingleton<GameManager>.Instance.onRoomRefresh -= RefreshResource;
        // Hands back m_MasterDataList, the list that every GetMaster_Data call in this class was
        // given.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_MasterDataList);
    }
    /// <summary>
    /// 多國語言文字更新
    /// </summary>
    private void LanguageCheck()
    {
        // All labels are read from Localization on each OnIn, so a language change shows the next
        // time the screen is entered.
        levelTitleText.text = Localization.GetString("001000026");   /// 樓層
        shareText.text = Localization.GetString("805020254");        /// 分享
        visitText.text = Localization.GetString("805020255");        /// 訪問
        editCharText.text = Localization.GetString("805020256");     /// 編輯角色
        editFurnitureText.text = Localization.GetString("805020257");/// 編輯家具
        shopText.text = Localization.GetString("805020258");         /// 家左商店
        receivedAllText.text = Localization.GetString("805020259");  /// 一鍵領取
    }
    /// <summary>
    /// 確認可領取資源狀態
    /// </summary>
    private void CheckReceivalAllState()
    {
        // Starts from "nothing to collect". Any single furniture or unit with reward_times above 0
        // turns the red dot on and stops the scan at once.
        SetReceiveAllState(false);
        Dictionary<string, House> houseData = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data;
        // int.MaxValue means no pending timestamp has been found yet. Each positive
        // reward_times_surplus_timestamp lower than the current value replaces it, so the earliest
        // upcoming refill wins.
        int recentReceiveTimeStamp = int.MaxValue;
        foreach (string floorIndexKey in houseData.Keys)
        {
            Dictionary<string, House.Furniture> furnitureDict = houseData[floorIndexKey].items;
            foreach (string furnitureKey in furnitureDict.Keys)
            {
                if (furnitureDict[furnitureKey].reward_times > 0)
                {
                    SetReceiveAllState(true);
                    return;
                }
                // Timestamps of 0 or below are skipped, so only items that report a future refill
                // time are considered.
                int tempTimeStamp = furnitureDict[furnitureKey].reward_times_surplus_timestamp;
                if (tempTimeStamp > 0 && tempTimeStamp < recentReceiveTimeStamp)
                {
                    recentReceiveTimeStamp = tempTimeStamp;
                }
            }
            Dictionary<string, House.Unit> unitDict = houseData[floorIndexKey].units;
            foreach (string unitKey in unitDict.Keys)
            {
                if (unitDict[unitKey].reward_times > 0)
                {
                    SetReceiveAllState(true);
                    return;
                }
                int tempTimeStamp = unitDict[unitKey].reward_times_surplus_timestamp;
                if (tempTimeStamp > 0 && tempTimeStamp < recentReceiveTimeStamp)
                {
                    recentReceiveTimeStamp = tempTimeStamp;
                }
            }
        }
        // Nothing is ready and nothing is pending, so the dot stays off and no timer is scheduled.
        if (recentReceiveTimeStamp <= 0 || recentReceiveTimeStamp == int.MaxValue)
        {
            return;
        }
        // The delay is the target UTC time minus now, in seconds. A timestamp 90 seconds ahead
        // turns the red dot on after a 90-second DOTween interval, without waiting for any server
        // call.
        DateTime nowTime = Utility.GetUtcDateTime();
        DateTime targetTime = Utility.ReturnUtcTimestamp(recentReceiveTimeStamp);
        TimeSpan span = targetTime.Subtract(nowTime);
        float time = (float)span.TotalSeconds;
        // m_ResourceSequence is reassigned on every call that reaches this point.
        m_ResourceSequence = DOTween.Sequence();
        m_ResourceSequence.AppendInterval(time).AppendCallback(delegate ()
        {
            SetReceiveAllState(true);
        });
    }
    /// <summary>
    /// 改變可領取資源狀態
    /// </summary>
    /// <param name="isActive">是否啟動</param>
    private void SetReceiveAllState(bool isActive)
    {
        // The red dot child and m_CanReceiveResource are always set together. The receive-all
        // click reads the flag, not the dot.
        GameObject receiveImgObj = Utility.GetGameObject(receivedAllButton, "RedDot_Image");
        receiveImgObj.SetActive(isActive);
        m_CanReceiveResource = isActive;
    }
    /// <summary>
    /// 更新水晶
    /// </summary>
    private void RefreshQuartz()
    {
        // Null-checked because this also runs as a GameManager onQuartzRefresh handler.
        if (quartzText != null)
        {
            quartzText.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz().ToString();
        }
    }
    /// <summary>
    /// 更新資源
    /// </summary>
    private void RefreshResource()
    {
        // Wood and stone come from the cached house response, not from the player data that
        // RefreshQuartz reads.
        House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
        woodText.text = houseInfo.wood_point.ToString();
        stoneText.text = houseInfo.stone_point.ToString();
    }
    /// <summary>
    /// 更新等級
    /// </summary>
    private void RefreshLevel()
    {
        // Cached in fields as well as shown.
        House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
        m_Level = houseInfo.level;
        m_Exp = houseInfo.exp;
        Dictionary<string, Char_Level_Data> level_Dict = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Level_Data>>(MasterData.char_level_data, m_MasterDataList);
        levelText.text = houseInfo.level.ToString();
        // The bar's maximum is the house_exp of the next level. When level + 1 exceeds the entry
        // count, the current level's own value is used. With 10 entries, level 3 reads key "4",
        // while level 10 reads key "10".
        int health_Lv = (houseInfo.level + 1 <= level_Dict.Count) ? (houseInfo.level + 1) : houseInfo.level;
        int exp_Max = level_Dict[health_Lv.ToString()].house_exp;
        // The fill is exp divided by that maximum, for example 150 / 300 = 0.5. The indicator is
        // not moved here; only ExpAnimation positions it.
        expBarImage.fillAmount = (float)houseInfo.exp / (float)exp_Max;
    }
    /// <summary>
    /// 更新愛心
    /// </summary>
    private void RefreshHeart()
    {
        House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
        // Returns the hearts from the previous refresh to the pool before spawning again, so
        // repeated calls do not stack hearts.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME + HEART_NAME, m_HeartObjList);
        // One heart per started 20 points of happiness: 0 gives none, 40 gives 2, 45 gives 3.
        int heartCount = Mathf.CeilToInt(houseInfo.happy / 20f);
        for (int i = 0; i < heartCount; ++i)
        {
            // Each heart is a pooled copy of the heartObj template. It is put under the template's
            // parent with its scale reset so the layout treats it like the template.
            GameObject heart = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME + HEART_NAME, heartObj, m_HeartObjList);
            heart.transform.SetParent(heartObj.transform.parent);
            heart.transform.localScale = Vector3.one;
            heart.SetActive(true);
        }
    }
    /// <summary>
    /// 更新樓層
    /// </summary>
    private void RefreshFloorButton()
    {
        // Reads the house master table through m_MasterDataList so Dispose can hand it back.
        Dictionary<string, House_Data> houseMaster = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, House_Data>>(MasterData.house_data, m_MasterDataList);
        House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
        Dictionary<string, House> houseDict = houseInfo.house_data;
        for (int i = 0; i < floorButtons.Length; ++i)
        {
            int floorIndex = i + 1;
            FloorState tmpState;
            // A floor is unlocked exactly when the cached house_data has its number as a key.
            if (houseDict.ContainsKey(floorIndex.ToString()))
            {
                tmpState = FloorState.Unlocked;
            }
            else
            {
                // Indexing the master by floor number throws if a not-yet-built floor has no
                // master row.
                House_Data tmpHouseData = houseMaster[floorIndex.ToString()];
                int nowAccLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level;
                int nowVipLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level;
                // All four requirements must hold for CanBuild: wood ≥ f_resource_A, stone ≥
                // f_resource_B, account level ≥ f_account_lv and VIP level ≥ f_vip_lv. Failing any
                // one gives Locked.
                if (houseInfo.wood_point >= tmpHouseData.f_resource_A
                    && houseInfo.stone_point >= tmpHouseData.f_resource_B
                    && nowAccLv >= tmpHouseData.f_account_lv
                    && nowVipLv >= tmpHouseData.f_vip_lv)
                {
                    tmpState = FloorState.CanBuild;
                }
                else
                {
                    tmpState = FloorState.Locked;
                }
            }
            SetFloorButton(floorIndex, floorButtons[i], tmpState);
        }
    }
    /// <summary>
    /// 依狀態更新樓層按鈕
    /// </summary>
    /// <param name="floor">樓層</param>
    /// <param name="obj">按鈕物件</param>
    /// <param name="state">狀態</param>
    private void SetFloorButton(int floor, GameObject obj, FloorState state)
    {
        // The lock icon shows only for Locked. The highlight shows only on the button for
        // m_CurrentFloor, which is why a floor change re-runs RefreshFloorButton.
        GameObject lockObj = Utility.GetGameObject(obj, "LockImage");
        lockObj.SetActive(state == FloorState.Locked);
        GameObject lightObj = Utility.GetGameObject(obj, "Light_Image");
        lightObj.SetActive(floor == m_CurrentFloor);


        Image bgImage = Utility.GetComponent<Image>(obj, "Info/Background");
        // CanBuild and Locked share the same background and build icon; only Unlocked floors get
        // the house sprites.
        string bgImageName = (state == FloorState.Unlocked) ? "house_ui_button_s_5_3" : "common_button_s_4_3";
        bgImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(bgImageName);

        Image canBuildImage = Utility.GetComponent<Image>(obj, "Info/IconImage");
        string canBuildImageName = (state == FloorState.Unlocked) ? "house_ui_icon_house" : "house_ui_icon_build";
        canBuildImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(canBuildImageName);


        Text floorText = Utility.GetComponent<Text>(obj, "Info/FloorText");
        // Floors 1 and 2 have their own label keys. Every floor from 3 up uses the third key.
        string floorTextKey = (floor == 1) ? "805020251" : (floor == 2) ? "805020252" : "805020253";
        floorText.text = Localization.GetString(floorTextKey);

        Text canBuildText = Utility.GetComponent<Text>(obj, "Info/CanBuildText");
        canBuildText.gameObject.SetActive(state == FloorState.CanBuild);
        // The text is only set when the label is visible.
        if (canBuildText.gameObject.activeSelf)
        {
            canBuildText.text = Localization.GetString("805020262");
        }
        // OnClick's floor branch indexes this dictionary directly. A floor button pressed before
        // any RefreshFloorButton run would throw KeyNotFoundException.
        m_FloorStateDict[floor] = state;
    }
    /// <summary>
    /// 更新愛心數
    /// </summary>
    private void RefreshLike()
    {
        House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
        likeText.text = houseInfo.pressed_like_count.ToString();
    }
    /// <summary>
    /// APP顯示家俱列表的動畫
    /// </summary>
    /// <param name="targetObj">目標物件(家俱清單)</param>
    /// <param name="y">位移距離</param>
    private void UpAnimation(GameObject targetObj, float y = 0f)
    {
        // Recorded so the backdrop tap and back button know which list to close.
        m_CurrentFocusedObj = targetObj;
        // Complete(true) fast-forwards a running sequence and fires its callbacks. An earlier open
        // animation therefore finishes its end steps before this one starts.
        if (m_Sequence != null && m_Sequence.IsPlaying())
        {
            m_Sequence.Complete(true);
        }
        RectTransform rect = targetObj.GetComponent<RectTransform>();
        Transform anchorTransform = m_RoomReference.anchorTransform;

        // Sequence: activate the list and hide the bottom bar, then over 0.25 s slide the list to
        // y (0 by default) with OutBack while the room anchor zooms to 0.7 and rises 2.3 units.
        m_Sequence = DOTween.Sequence();
        m_Sequence.PrependCallback(delegate ()
        {
            targetObj.SetActive(true);
            botGroupObj.SetActive(false);
        }).Append(rect.DOAnchorPosY(y, 0.25f).SetEase(Ease.OutBack)).Join(anchorTransform.DOScale(new Vector3(0.7f, 0.7f, 1f), 0.25f)).Join(anchorTransform.DOLocalMoveY(2.3f, 0.25f)).AppendCallback(delegate ()
        {
            // The ReadyCheck components in the list are flagged ready, and the backdrop appears,
            // only after the slide ends.
            ReadyCheck[] readyChecks = targetObj.GetComponentsInChildren<ReadyCheck>();
            foreach (ReadyCheck readyCheck in readyChecks)
            {
                readyCheck.SetIsReady(true);
            }
            touchObj.SetActive(true);
        });
    }
    /// <summary>
    /// APP關閉家俱列表的動畫
    /// </summary>
    /// <param name="targetObj">目標物件(家俱清單)</param>
    /// <param name="shouldReset">是否要重置底部欄位</param>
    private void DownAnimation(GameObject targetObj, bool shouldReset = true)
    {
        // The backdrop tap passes m_CurrentFocusedObj, which is null when no list is open.
        if (targetObj == null)
        {
            return;
        }

        RectTransform rect = targetObj.GetComponent<RectTransform>();
        Transform anchorTransform = m_RoomReference.anchorTransform;

        // The reverse of UpAnimation: the backdrop hides first, then over 0.25 s the list drops to
        // y = -500 with InBack while the anchor returns to scale 1 and y 0. No check for a running
        // sequence is made here.
        m_Sequence = DOTween.Sequence();
        m_Sequence.PrependCallback(delegate ()
        {
            touchObj.SetActive(false);
        }).Append(rect.DOAnchorPosY(-500f, 0.25f).SetEase(Ease.InBack)).Join(anchorTransform.DOScale(new Vector3(1f, 1f, 1f), 0.25f)).Join(anchorTransform.DOLocalMoveY(0f, 0.25f)).AppendCallback(
            delegate ()
            {
                targetObj.SetActive(false);
                // With shouldReset false the bottom bar stays hidden and m_CurrentFocusedObj is
                // kept. Callers use this when they hide a list only to open another, or to start a
                // drag, and will raise a list again.
                if (shouldReset)
                {
                    botGroupObj.SetActive(true);
                    m_CurrentFocusedObj = null;
                }
            }
            );
    }
    /// <summary>
    /// 生成角色
    /// </summary>
    /// <param name="id">角色ID</param>
    private void SpawnCharacter(string id)
    {
        // An empty id from the character list is treated as a close request and routed through the
        // backdrop tap.
        if (string.IsNullOrEmpty(id))
        {
            OnClick(touchObj);
            return;
        }
        // Hides the list without resetting focus, so OnEndDrag can raise the character list again
        // after the drop.
        DownAnimation(characterObj, false);
        // The new character appears at the pointer's world position and is marked unplaced. The
        // drag flag is then forced true whatever the raycast in OnBeginDrag finds, so it follows
        // the pointer at once.
        m_SelectedCharacter = MonoBehaviourSingleton<Room.AIManager>.Instance.Spawn(id, Camera.main.ScreenToWorldPoint(Input.mousePosition));
        m_SelectedCharacter.Unplaced();
        OnBeginDrag(isHold =>
        {
            m_IsDragging = true;
        });
    }
    /// <summary>
    /// 生成家俱
    /// </summary>
    /// <param name="oneSlot">單一格物件</param>
    private void SpawnFurniture(Room_Inventory_One_Slot oneSlot)
    {
        // A null slot from the inventory means switch to the shop.
        if (oneSlot == null)
        {
            CloseInventoryOpenShop();
            return;
        }
        // Only one furniture piece can be in hand at a time, and empty slots are ignored.
        if (m_SelectedFurniture != null) { return; }
        if (oneSlot.Count <= 0) { return; }
        m_CurrentOneSlot = oneSlot;
        // A bed is refused with a toast when RoomManager reports the bed limit reached. The slot
        // is recorded in m_CurrentOneSlot before this check.
        if (m_CurrentOneSlot.IsBed && MonoBehaviourSingleton<RoomManager>.Instance.IsMaxBed())
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("805020346"), 1f);
            return;
        }
        // The load is asynchronous; everything below runs only when the furniture object arrives.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadFurniture(oneSlot.ResourceID, delegate (GameObject obj)
        {
            // New furniture lives under the unplaced transform at the pointer until it is placed.
            obj.transform.SetParent(m_RoomReference.unplacedTransform);
            obj.transform.localScale = Vector3.one;
            obj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            m_SelectedFurniture = obj.GetComponent<Furniture>();
            // Subtract takes one from the slot's count and returns the item id given to the new
            // object. The master lookup by slot ID supplies bed, reward and action settings. When
            // the lookup returns null, SetInfo is skipped.
            string itemID = oneSlot.Subtract();
            Furniture_Data master = MonoBehaviourSingleton<RoomManager>.Instance.GetFurnitureData(oneSlot.ID);
            if (master != null)
            {
                m_SelectedFurniture.SetInfo(itemID, oneSlot.ID, master.is_bed, true, master.f_reward_bool, master.action_id);
            }
            // As in SpawnCharacter, dragging is forced on so the new piece follows the pointer.
            OnBeginDrag(delegate (bool isHold)
            {
                m_IsDragging = true;
            });
        });
    }
    /// <summary>
    /// 關閉倉庫、開啟商店
    /// </summary>
    private void CloseInventoryOpenShop()
    {
        // Edit mode is cleared first. The rest runs only in RoomManager's completion callback,
        // after furniture and characters have been updated.
        MonoBehaviourSingleton<RoomManager>.Instance.SetIsEditFurniture(false);
        MonoBehaviourSingleton<RoomManager>.Instance.UpdateFurnitureAndCharacter(delegate ()
        {
            // The inventory drops with shouldReset false because the shop list replaces it. The
            // shop's slide-up waits for its Activate callback.
            DownAnimation(inventoryObj, false);
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsInShop(true);
            MonoBehaviourSingleton<RoomManager>.Instance.CacheFurnitureDict();
            shopScript.Activate(() =>
            {
                UpAnimation(shopObj);
            });
            // Rewards are rechecked and the resource indicators refreshed, since leaving furniture
            // edit mode may have changed what can be collected.
            CheckReceivalAllState();
            MonoBehaviourSingleton<RoomManager>.Instance.RefreshFurnitureResource();
            MonoBehaviourSingleton<Room.AIManager>.Instance.RefreshCharacterResource();
        });
    }
    /// <summary>
    /// 關閉商店、開啟倉庫
    /// </summary>
    private void CloseShopOpenInventory()
    {
        // Unlike CloseInventoryOpenShop, this switches modes directly without waiting for an
        // UpdateFurnitureAndCharacter round trip.
        DownAnimation(shopObj, false);
        MonoBehaviourSingleton<RoomManager>.Instance.SetIsInShop(false);
        MonoBehaviourSingleton<RoomManager>.Instance.SetIsEditFurniture(true);
        MonoBehaviourSingleton<RoomManager>.Instance.CacheFurnitureDict();
        // Resource indicators are hidden while editing furniture, as when the edit button is used.
        MonoBehaviourSingleton<RoomManager>.Instance.DisableAllResource();
        inventoryScript.Activate(SpawnFurniture, delegate ()
        {
            UpAnimation(inventoryObj);
        });
    }
    /// <summary>
    /// 截圖分享
    /// </summary>
    private void ShareScreenShot()
    {
        // Hides the normal UI and shows the share overlay. Both store labels get the same
        // localized text, and resource indicators are hidden so they are not in the picture.
        rootObj.SetActive(false);
        string shareText = Localization.GetString("805020323");
        Text shareText01 = Utility.GetComponent<Text>(shareObj, "Right/AppStore/Text");
        shareText01.text = shareText;
        Text shareText02 = Utility.GetComponent<Text>(shareObj, "Right/Google/Text");
        shareText02.text = shareText;
        MonoBehaviourSingleton<RoomManager>.Instance.DisableAllResource();
        shareObj.SetActive(true);

        // A white flash fades in over 0.1 s and out over 0.1 s. Only after it ends are the chat
        // button and mouse effect hidden and the capture coroutine started, so the flash itself is
        // not captured.
        Sequence flashSequence = DOTween.Sequence();
        flashSequence.PrependCallback(delegate()
        {
            flashImage.gameObject.SetActive(true);
        }).Append(flashImage.DOFade(1f, 0.1f)).Append(flashImage.DOFade(0f, 0.1f)).AppendCallback(delegate ()
        {
            flashImage.gameObject.SetActive(false);
            MonoBehaviourSingleton<ChatManager>.Instance.HideButton(true);
            MonoBehaviourSingleton<GameManager>.Instance.DisableMouseEffect();
            StartCoroutine(TakeScreenShot());
        });
    }
    /// <summary>
    /// 截圖
    /// </summary>
    private IEnumerator TakeScreenShot()
    {
        // ReadPixels must run after the frame has finished rendering. Waiting for the end of frame
        // makes it read the completed image rather than a partly drawn one.
        yield return new WaitForEndOfFrame();
        // RGB24 drops alpha and false skips mipmaps; the texture covers the full screen size.
        Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();
        long timestamp = Utility.GetUtcTimestamp();
        // The file is named by the current UTC timestamp inside the app's temporary cache folder.
        string filePath = System.IO.Path.Combine(Application.temporaryCachePath, timestamp + ".png");
        System.IO.File.WriteAllBytes(filePath, screenshot.EncodeToPNG());
        // The texture is destroyed once encoded, since only the PNG file is needed for sharing.
        Destroy(screenshot);
        // NativeShare opens the platform share sheet with the file, subject and body text.
        NativeShare share = new NativeShare();
        share.AddFile(filePath);
        share.SetSubject(Localization.GetString("805020322")).SetText(Localization.GetString("805020324")).Share();
        // The UI is restored straight after Share is called rather than when the sheet closes.
        rootObj.SetActive(true);
        shareObj.SetActive(false);
        MonoBehaviourSingleton<ChatManager>.Instance.HideButton(false);
        MonoBehaviourSingleton<RoomManager>.Instance.RefreshFurnitureResource();
    }
    /// <summary>
    /// 重置畫面(將FloorHolder移置Galaxy的見上方)
    /// </summary>
    private void ResetScreen()
    {
        // Undoes panning; OnDrag moves this anchor within ±3 units on x and y.
        m_RoomReference.anchorTransform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// 點擊事件
    /// </summary>
    /// <param name="obj">點擊觸發按鈕物件</param>
    private void OnClick(GameObject obj)
    {
        // Back, help and backdrop taps use the closing sound; every other button uses the confirm
        // sound.
        if (obj == backButton || obj == helpButton || obj == touchObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
        }
        else
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        }

        if (obj == shareButton)
        {
            // The pan is reset before sharing so the capture shows the room centred.
            ResetScreen();
            ShareScreenShot();
        }
        else if (obj == backButton)
        {
            // Back is ignored while a furniture piece or character is in hand.
            if (m_SelectedCharacter != null || m_SelectedFurniture != null)
            {
                return;
            }
            // With a list open, back behaves like a backdrop tap and closes it instead of leaving.
            if (m_CurrentFocusedObj != null)
            {
                OnClick(touchObj);
                return;
            }
            // Leaving saves character positions before loading the Menu scene. The null second
            // action leaves the dialog's other button with no handler.
            UnityAction leaveAction = delegate ()
            {
                MonoBehaviourSingleton<Room.AIManager>.Instance.SaveCharacterPosition();
                MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Menu");
            };
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("805020337"), new UnityAction[] { leaveAction, null});
        }
        else if (obj == visitButton)
        {
            // The friend popup opens only if the friend list request succeeds; on failure nothing
            // happens here.
            MonoBehaviourSingleton<GameAPI>.Instance.House_Get_Friends(delegate (bool isSuccess, int errorCode, object userData)
            {
                if (isSuccess)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.VisitFriend);
                }
            });
        }
        else if (obj == editCharacterButton)
        {
            // Character editing, furniture editing and the shop all start the same way: reset the
            // pan, cache characters and furniture, set the mode flag, hide resource bubbles and
            // disable the touch collider. The list slides up when its Activate callback fires.
            ResetScreen();
            MonoBehaviourSingleton<Room.AIManager>.Instance.CacheCharacter();
            MonoBehaviourSingleton<RoomManager>.Instance.CacheFurnitureDict();
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsEditChar(true);
            MonoBehaviourSingleton<RoomManager>.Instance.DisableAllResource();
            touchColliderObj.SetActive(false);
            // SpawnCharacter is passed as the list's pick callback.
            characterScript.Activate(SpawnCharacter, delegate ()
            {
                UpAnimation(characterObj);
            });
        }
        else if (obj == editFurnitureButton)
        {
            ResetScreen();
            MonoBehaviourSingleton<Room.AIManager>.Instance.CacheCharacter();
            MonoBehaviourSingleton<RoomManager>.Instance.CacheFurnitureDict();
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsEditFurniture(true);
            MonoBehaviourSingleton<RoomManager>.Instance.DisableAllResource();
            touchColliderObj.SetActive(false);
            // SpawnFurniture is passed as the inventory's pick callback.
            inventoryScript.Activate(SpawnFurniture, delegate ()
            {
                UpAnimation(inventoryObj);
            });
        }
        else if (obj == furnitureShopButton)
        {
            ResetScreen();
            // In this branch the shop flag is set before the caches are taken.
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsInShop(true);
            MonoBehaviourSingleton<Room.AIManager>.Instance.CacheCharacter();
            MonoBehaviourSingleton<RoomManager>.Instance.CacheFurnitureDict();
            MonoBehaviourSingleton<RoomManager>.Instance.DisableAllResource();
            touchColliderObj.SetActive(false);
            shopScript.Activate(delegate ()
            {
                UpAnimation(shopObj);
            });
        }
        else if (obj == receivedAllButton)
        {
            // m_CanReceiveResource mirrors the red dot; without it the player only gets a toast.
            if (!m_CanReceiveResource)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("805020353"), 1f);
                return;
            }
            // The processing flag is set for the request and cleared after the callback whether or
            // not it succeeded.
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(true);
            MonoBehaviourSingleton<GameAPI>.Instance.House_Get_All_Resource(delegate (bool isSuccess, int errorCode, object userData)
            {
                if (isSuccess)
                {
                    House_Get_All_Resource allResource = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_All_Resource();
                    Dictionary<string, House> newHouseInfo = allResource.house_data;
                    Dictionary<string, House> oldHouseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data;
                    // Merges the response into the cache. Only floors already present in the cache
                    // are visited, and only furniture and unit entries whose keys already exist
                    // are replaced. New keys in the response are ignored.
                    foreach (string floorIndexKey in newHouseInfo.Keys)
                    {
                        if (oldHouseInfo.ContainsKey(floorIndexKey))
                        {
                            Dictionary<string, House.Furniture> newFurnitureInfo = newHouseInfo[floorIndexKey].items;
                            Dictionary<string, House.Unit> newUnitInfo = newHouseInfo[floorIndexKey].units;
                            if (newFurnitureInfo != null)
                            {
                                foreach (string furnitureUID in newFurnitureInfo.Keys)
                                {
                                    if (oldHouseInfo[floorIndexKey].items.ContainsKey(furnitureUID))
                                    {
                                        oldHouseInfo[floorIndexKey].items[furnitureUID] = newFurnitureInfo[furnitureUID];
                                    }
                                }
                            }
                            if (newUnitInfo != null)
                            {
                                foreach (string unitUID in newUnitInfo.Keys)
                                {
                                    if (oldHouseInfo[floorIndexKey].units.ContainsKey(unitUID))
                                    {
                                        oldHouseInfo[floorIndexKey].units[unitUID] = newUnitInfo[unitUID];
                                    }
                                }
                            }
                        }
                    }
                    House_Get_All_Resource.Reward_List[] reward_Lists = allResource.receive_list;
                    // One ItemInfo per received reward, with reward_type cast to ItemOneSlotType,
                    // feeds the reward display.
                    ItemInfo[] itemInfo_Array = new ItemInfo[reward_Lists.Length];
                    for (int i = 0; i < itemInfo_Array.Length; ++i)
                    {
                        itemInfo_Array[i] = new ItemInfo(reward_Lists[i].reward_id, (ItemOneSlotType)reward_Lists[i].reward_type, reward_Lists[i].quantity, reward_Lists[i].reward_lv);
                    }
                    // The merged dictionary is written back before the resource views and red dot
                    // are refreshed, so they read the updated reward counts.
                    MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data = oldHouseInfo;
                    MonoBehaviourSingleton<Room.AIManager>.Instance.RefreshCharacterResource();
                    MonoBehaviourSingleton<RoomManager>.Instance.RefreshFurnitureResource();
                    CheckReceivalAllState();
                    // The experience bar animates only after the reward display's callback, using
                    // the level_up flag, new level and new exp from the response.
                    MonoBehaviourSingleton<RoomManager>.Instance.ShowReward(allResource.gain_exp, itemInfo_Array, delegate ()
                    {
                        ExpAnimation(allResource.level_up, allResource.house_level, allResource.house_exp);
                    });
                }
                MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(false);
            });
        }
        else if (obj == helpButton)
        {
            // Help does nothing while editing or in the shop.
            if (MonoBehaviourSingleton<RoomManager>.Instance.IsEditChar || MonoBehaviourSingleton<RoomManager>.Instance.IsEditFurniture || MonoBehaviourSingleton<RoomManager>.Instance.IsInShop)
            {
                return;
            }
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Rule, Localization.GetString("805020333"));
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Rule);
        }
        else if (obj == touchObj)
        {
            // Backdrop tap: restores room taps and clears all three mode flags. After
            // RoomManager's update it closes the open list with shouldReset true, which brings
            // back the bottom bar and clears the focus.
            touchObj.SetActive(false);
            touchColliderObj.SetActive(true);
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsEditFurniture(false);
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsEditChar(false);
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsInShop(false);
            MonoBehaviourSingleton<RoomManager>.Instance.UpdateFurnitureAndCharacter(delegate ()
            {
                DownAnimation(m_CurrentFocusedObj);
                MonoBehaviourSingleton<RoomManager>.Instance.RefreshFurnitureResource();
                MonoBehaviourSingleton<Room.AIManager>.Instance.RefreshCharacterResource();
                CheckReceivalAllState();
            });
        }
        else
        {
            // Floor buttons do nothing while editing or in the shop, or when the current floor is
            // pressed again.
            if (MonoBehaviourSingleton<RoomManager>.Instance.IsEditChar || MonoBehaviourSingleton<RoomManager>.Instance.IsEditFurniture || MonoBehaviourSingleton<RoomManager>.Instance.IsInShop)
            {
                return;
            }
            for (int i = 0; i < floorButtons.Length; ++i)
            {
                if (obj == floorButtons[i])
                {
                    int floorIndex = i + 1;
                    if (m_CurrentFloor == floorIndex)
                    {
                        return;
                    }
                    // Reads the state stored by SetFloorButton during the last RefreshFloorButton.
                    switch (m_FloorStateDict[floorIndex])
                    {
                        case FloorState.Unlocked:
                            // m_CurrentFloor is updated before the refresh so the highlight moves
                            // to the new button.
                            m_CurrentFloor = floorIndex;
                            RefreshFloorButton();
                            MonoBehaviourSingleton<RoomManager>.Instance.ChangeFloor(floorIndex);
                            break;
                        // CanBuild asks for confirmation, showing the floor number and its wood
                        // and stone cost. Only a successful House_Add_Floor calls AddFloor and
                        // refreshes the buttons. m_CurrentFloor is not changed, so the view stays
                        // on the current floor.
                        case FloorState.CanBuild:
                            UnityAction action = delegate ()
                            {
                                MonoBehaviourSingleton<GameAPI>.Instance.House_Add_Floor(delegate (bool isSuccess, int errorCode, object userData)
                                {
                                    if (isSuccess)
                                    {
                                        MonoBehaviourSingleton<RoomManager>.Instance.AddFloor(floorIndex);
                                        RefreshFloorButton();
                                    }
                                });
                            };
                            Dictionary<string, House_Data> houseMaster = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, House_Data>>(MasterData.house_data, m_MasterDataList);
                            House_Data tmpHouseData = houseMaster[floorIndex.ToString()];
                            int wood = tmpHouseData.f_resource_A;
                            int stone = tmpHouseData.f_resource_B;
                            string text = Localization.GetString("805020263", new object[] { floorIndex, wood, stone });
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("805020264"), text, MessageType.PurchaseFloor, new UnityAction[] { action , null});
                            break;
                        // Locked floors only show a toast. A short account or VIP level gives the
                        // level-requirement message; otherwise the shortfall must be resources, so
                        // the cost message is shown.
                        case FloorState.Locked:
                            House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
                            Dictionary<string, House_Data> houseMaster01 = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, House_Data>>(MasterData.house_data, m_MasterDataList);
                            House_Data tmpHouseData01 = houseMaster01[floorIndex.ToString()];
                            int wood01 = tmpHouseData01.f_resource_A;
                            int stone01 = tmpHouseData01.f_resource_B;
                            int nowAccLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level;
                            int nowVipLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level;
                            string text01 = string.Empty;
                            if (nowAccLv < (tmpHouseData01.f_account_lv) || nowVipLv < (tmpHouseData01.f_vip_lv))
                            {
                                text01 = Localization.GetString("805020261", new object[] { tmpHouseData01.f_account_lv, tmpHouseData01.f_vip_lv , floorIndex});
                            }
                            else
                            {
                                text01 = Localization.GetString("805020309", new object[] { floorIndex, wood01, stone01 });
                            }
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(text01, 1f);
                            break;
                    }
                    // Stops after the matching floor button.
                    return;
                }
            }
        }
    }
    /// <summary>
    /// 檢查單位可領取狀態
    /// </summary>
    private void CheckUnitResource()
    {
        // Matches a hit named "Bubble_2" whose grandparent carries a Character, so only that
        // character's ready bubble counts. Taps are dropped while another request or animation
        // holds the processing flag.
        GameObject readyObj = SelectGameObject(Input.mousePosition, selectedObj =>
        {
            return selectedObj.transform.parent.parent.GetComponent<Character>() != null && selectedObj.name == "Bubble_2";
        });
        if (readyObj == null || MonoBehaviourSingleton<RoomManager>.Instance.IsProcessing) { return; }
        Character tmpCharacter = readyObj.transform.parent.parent.GetComponent<Character>();
        // The character ID string is turned into the int the API call takes, with 0 given to
        // Utility.LoadInt as the fallback.
        int id = Utility.LoadInt(tmpCharacter.ID, 0);

        MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(true);
        MonoBehaviourSingleton<GameAPI>.Instance.House_Get_Unit_Resource(id, delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                House_Get_Unit_Resource unitResource = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Unit_Resource();
                Dictionary<string, House> allHouseData = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data;
                // Finds the unit with this ID on any floor and copies the new reward count and
                // refill timestamp into it. needBreak ends the outer loop as well once it is
                // found.
                foreach (string floorKey in allHouseData.Keys)
                {
                    bool needBreak = false;
                    foreach (string unitKey in allHouseData[floorKey].units.Keys)
                    {
                        if (unitKey.Equals(tmpCharacter.ID))
                        {
                            House.Unit tmpUnit = allHouseData[floorKey].units[unitKey];
                            tmpUnit.reward_times = unitResource.reward_times;
                            tmpUnit.reward_times_surplus_timestamp = unitResource.reward_times_surplus_timestamp;
                            // Writing the entry back into the dictionary keeps the change whether
                            // House.Unit is a value type or a reference type.
                            allHouseData[floorKey].units[unitKey] = tmpUnit;
                            MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data = allHouseData;
                            needBreak = true;
                            break;
                        }
                    }
                    if (needBreak) { break; }
                }
                House_Get_Unit_Resource.Reward_List[] reward_Lists = unitResource.receive_list;
                ItemInfo[] itemInfo_Array = new ItemInfo[reward_Lists.Length];
                for (int i = 0; i < itemInfo_Array.Length; ++i)
                {
                    itemInfo_Array[i] = new ItemInfo(reward_Lists[i].reward_id, (ItemOneSlotType)reward_Lists[i].reward_type, reward_Lists[i].quantity, reward_Lists[i].reward_lv);
                }
                // The bubble goes away and the unit's resource view and the red dot are rechecked
                // before the reward is shown.
                tmpCharacter.DisableBubble();
                tmpCharacter.RefreshResource();
                CheckReceivalAllState();
                MonoBehaviourSingleton<RoomManager>.Instance.ShowReward(unitResource.gain_exp, itemInfo_Array, delegate ()
                {
                    ExpAnimation(unitResource.level_up, unitResource.house_level, unitResource.house_exp);
                });
            }
            // Released in the callback for both success and failure, so a failed request does not
            // leave the room locked.
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(false);
        });
    }
    /// <summary>
    /// 檢查家俱可領取狀態
    /// </summary>
    private void CheckFurnitureResource()
    {
        // Same flow as CheckUnitResource for furniture bubbles, except the furniture ID is passed
        // to the API as a string.
        GameObject readyObj = SelectGameObject(Input.mousePosition, selectedObj =>
        {
            return selectedObj.transform.parent.parent.GetComponent<Furniture>() != null && selectedObj.name == "Bubble_2";
        });
        if (readyObj == null || MonoBehaviourSingleton<RoomManager>.Instance.IsProcessing) { return; }

        Furniture tmpFurniture = readyObj.transform.parent.parent.GetComponent<Furniture>();

        MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(true);
        MonoBehaviourSingleton<GameAPI>.Instance.House_Get_Furniture_Resource(tmpFurniture.ID, delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                House_Get_Furniture_Resource furnitureResource = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Furniture_Resource();
                Dictionary<string, House> allHouseData = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data;
                foreach (string floorKey in allHouseData.Keys)
                {
                    bool needBreak = false;
                    foreach (string furnitureKey in allHouseData[floorKey].items.Keys)
                    {
                        if (furnitureKey.Equals(tmpFurniture.ID))
                        {
                            // Read, change and write back, so the update holds for value-type
                            // entries too.
                            House.Furniture tmpFurnitureData = allHouseData[floorKey].items[furnitureKey];
                            tmpFurnitureData.reward_times = furnitureResource.reward_times;
                            tmpFurnitureData.reward_times_surplus_timestamp = furnitureResource.reward_times_surplus_timestamp;
                            allHouseData[floorKey].items[furnitureKey] = tmpFurnitureData;
                            MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data = allHouseData;
                            needBreak = true;
                            break;
                        }
                    }
                    if (needBreak) { break; }
                }
                House_Get_Furniture_Resource.Reward_List[] reward_Lists = furnitureResource.receive_list;
                ItemInfo[] itemInfo_Array = new ItemInfo[reward_Lists.Length];
                for (int i = 0; i < itemInfo_Array.Length; ++i)
                {
                    itemInfo_Array[i] = new ItemInfo(reward_Lists[i].reward_id, (ItemOneSlotType)reward_Lists[i].reward_type, reward_Lists[i].quantity, reward_Lists[i].reward_lv);
                }
                tmpFurniture.RefreshResource();
                CheckReceivalAllState();
                MonoBehaviourSingleton<RoomManager>.Instance.ShowReward(furnitureResource.gain_exp, itemInfo_Array, delegate ()
                {
                    ExpAnimation(furnitureResource.level_up, furnitureResource.house_level, furnitureResource.house_exp);
                });
            }
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(false);
        });
    }
    /// <summary>
    /// 確認互動狀態
    /// </summary>
    private void CheckInteractive()
    {
        // A tap on a character body calls ShowInteractive on it. The processing flag then blocks
        // further taps for 0.5 s.
        GameObject interactiveObj = SelectGameObject(Input.mousePosition, selectedObj =>
        {
            return selectedObj.GetComponent<Character>() != null;
        });
        if (interactiveObj == null || MonoBehaviourSingleton<RoomManager>.Instance.IsProcessing) { return; }

        MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(true);
        Character tmpCharacter = interactiveObj.GetComponent<Character>();
        // When a different character was the last one tapped, ShowInteractive is called on that
        // one first, then on the new one.
        if (m_InteractedCharacter != null && m_InteractedCharacter != tmpCharacter)
        {
            m_InteractedCharacter.ShowInteractive();
        }
        m_InteractedCharacter = tmpCharacter;
        tmpCharacter.ShowInteractive();

        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(0.5f).AppendCallback(delegate ()
        {
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(false);
        });
    }
    /// <summary>
    /// 經驗條動畫
    /// </summary>
    /// <param name="levelUp">是否升級</param>
    /// <param name="houseLevel">房間等級</param>
    /// <param name="houseExp">房間經驗</param>
    private void ExpAnimation(bool levelUp, int houseLevel, int houseExp)
    {
        // Holds the processing flag for the whole animation and writes the new exp into the cache.
        // The cached level is not changed here, so houseData.level still holds the old level for
        // the popup below.
        MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(true);
        House_Get_Me_House houseData = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
        houseData.exp = houseExp;
        Dictionary<string, Char_Level_Data> level_Dict = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Level_Data>>(MasterData.char_level_data, m_MasterDataList);
        Sequence sequence = DOTween.Sequence();
        // On a level-up the bar first fills to 1 over 0.5 s with the indicator following. It then
        // snaps back to 0, shows the new level text and the level-up popup with the old and new
        // levels, and pauses 0.25 s.
        if (levelUp)
        {
            sequence.Append(expBarImage.DOFillAmount(1f, 0.5f).OnUpdate(delegate ()
            {
                // DOAnchorPosX with zero duration moves the indicator at once, keeping it at the
                // bar's fill edge each frame.
                indicatorRect.DOAnchorPosX(m_ExpBarSize * expBarImage.fillAmount, 0f);
            })).AppendCallback(delegate ()
            {
                levelText.text = houseLevel.ToString();
                expBarImage.DOFillAmount(0f, 0f);
                indicatorRect.DOAnchorPosX(0f, 0f);
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.RoomLevelUp, houseData.level, houseLevel);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.RoomLevelUp);
            }).AppendInterval(0.25f);
        }
        float currentExp = (float)houseData.exp;
        // The bar's maximum is the next level's house_exp, or the same level's at the top. For
        // level 4 with exp 120 and house_exp 400 for level 5, the bar fills to 0.3 and the
        // indicator sits at 0.3 × width.
        int maxExpKey = (level_Dict.ContainsKey((houseLevel + 1).ToString())) ? (houseLevel + 1) : houseLevel;
        float maxExp = level_Dict[maxExpKey.ToString()].house_exp;
        sequence.Append(expBarImage.DOFillAmount(currentExp / maxExp, 0.5f).OnUpdate(delegate ()
        {
            indicatorRect.DOAnchorPosX(m_ExpBarSize * expBarImage.fillAmount, 0f);
        })).AppendCallback(delegate ()
        {
            // The flag is released only when the final fill finishes.
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(false);
        });
    }
    /// <summary>
    /// 顯示對話
    /// </summary>
    /// <param name="targetTrans">對話目標的Transform</param>
    private void ShowDialog(Transform targetTrans)
    {
        // Shows a fixed localized line near the character. The processing flag it releases at the
        // end is set by StartInteractive before the call.
        dialogObj.SetActive(true);
        Text dialogText = Utility.GetComponent<Text>(dialogObj, "Background/Text");
        dialogText.text = Localization.GetString("805020334");
        RectTransform dialogRect = dialogObj.GetComponent<RectTransform>();
        Sequence sequence = DOTween.Sequence();
        // An otherwise empty 1.5 s interval whose OnUpdate moves the dialog to the target's world
        // position each frame. It then raises it 200 UI units so it floats above the character as
        // it moves.
        sequence.AppendInterval(1.5f).OnUpdate(delegate ()
        {
            Vector3 tempTargetPos = targetTrans.position;
            tempTargetPos.z = 0f;
            dialogObj.transform.position = tempTargetPos;
            Vector3 tempDialogPos = dialogRect.anchoredPosition3D;
            tempDialogPos.z = 0f;
            tempDialogPos.y += 200f;
            dialogRect.anchoredPosition3D = tempDialogPos;
        });
        Sequence sequence01 = DOTween.Sequence();
        // Pops in over 0.25 s, holds 1 s and shrinks over 0.25 s, 1.5 s in all, matching the
        // follow interval. Then it unlocks and hides.
        sequence01.Append(dialogObj.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack)).AppendInterval(1f).Append(dialogObj.transform.DOScale(0f, 0.25f)).AppendCallback(delegate ()
        {
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(false);
            dialogObj.SetActive(false);
        });
    }
    /// <summary>
    /// 開始互動
    /// </summary>
    private void StartInteractive()
    {
        GameObject interactiveObj = SelectGameObject(Input.mousePosition, selectedObj =>
        {
            // Matches the "Interact_Btn" under a character. The press animation plays even when
            // the request is then refused, so the tap still gives feedback.
            return selectedObj.transform.parent.parent.GetComponent<Character>() != null && selectedObj.transform.name == "Interact_Btn";
        });
        if (interactiveObj == null) { return; }
        Room_ButtonScale btnScale = interactiveObj.GetComponent<Room_ButtonScale>();
        if (btnScale != null)
        {
            btnScale.PlayScaleAnimation();
        }
        if (MonoBehaviourSingleton<RoomManager>.Instance.IsProcessing) { return; }
        if (interactiveObj.activeSelf == false) { return; }
        Character tmpCharacter = interactiveObj.transform.parent.parent.GetComponent<Character>();
        string characterID = tmpCharacter.ID;

        // A character that is not interactive gets a dialog instead of a mini game. ShowDialog
        // releases the processing flag when it finishes.
        if (!tmpCharacter.IsInteractive)
        {
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(true);
            tmpCharacter.DisableBubble();
            ShowDialog(tmpCharacter.transform);
            return;
        }
        MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(true);
        // Random.Range with int bounds excludes the maximum, giving 1 to 3. With 2, the API gets
        // index 1, the event is "minigame_<id>_02" and the scene loaded is "Game_2".
        int randomStoryIndex = UnityEngine.Random.Range(1, 4);
        tmpCharacter.ShowInteractive();
        MonoBehaviourSingleton<GameAPI>.Instance.House_Game_Start(randomStoryIndex - 1, delegate (bool isSuccess, int errorCode, object userData)
        {
            // Unlocked as soon as the response arrives. The scene changes only after a successful
            // start and after the room event finishes, with character positions saved first.
            MonoBehaviourSingleton<RoomManager>.Instance.SetIsProcessing(false);
            if (isSuccess)
            {
                MiniGameManager.ID = characterID;
                MonoBehaviourSingleton<Room.AIManager>.Instance.SaveCharacterPosition();
                MonoBehaviourSingleton<EventManager>.Instance.PlayRoomEvent(string.Format("minigame_{0}_0{1}", characterID, randomStoryIndex), delegate ()
                {
                    MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Game_" + randomStoryIndex);
                });
            }
        });
    }
    /// <summary>
    /// 開啟好感度面板
    /// </summary>
    private void OpenRelationship()
    {
        GameObject interactiveObj = SelectGameObject(Input.mousePosition, selectedObj =>
        {
            // Matches the "Relation_Btn" under a character and opens the relationship popup for
            // it. It follows the same press-animation, processing and active checks as
            // StartInteractive.
            return selectedObj.transform.parent.parent.GetComponent<Character>() != null && selectedObj.transform.name == "Relation_Btn";
        });
        if (interactiveObj == null) { return; }
        Room_ButtonScale btnScale = interactiveObj.GetComponent<Room_ButtonScale>();
        if (btnScale != null)
        {
            btnScale.PlayScaleAnimation();
        }
        if (MonoBehaviourSingleton<RoomManager>.Instance.IsProcessing) { return; }
        if (interactiveObj.activeSelf == false) { return; }
        Character tmpCharacter = interactiveObj.transform.parent.parent.GetComponent<Character>();
        string characterID = tmpCharacter.ID;
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Relationship, characterID, 2);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Relationship);
    }
    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        // Room taps work only outside edit and shop modes, and only when the press hits a
        // BoxCollider named "TouchCollider". The early return also skips the drag handling below
        // for that press; outside the modes OnBeginDrag needs the same hit anyway.
        if (!MonoBehaviourSingleton<RoomManager>.Instance.IsEditFurniture && !MonoBehaviourSingleton<RoomManager>.Instance.IsEditChar && !MonoBehaviourSingleton<RoomManager>.Instance.IsInShop && Input.GetMouseButtonDown(0))
        {
            GameObject tempInteractBtn = SelectGameObject(Input.mousePosition, selectedObj =>
            {
                return selectedObj.GetComponent<BoxCollider>() != null && selectedObj.name.Equals("TouchCollider");
            });
            if (tempInteractBtn == null) { return; }
            // All five checks run in order on the same press. Several of them set the processing
            // flag, so one that locks blocks the later ones that test IsProcessing.
            CheckUnitResource();
            CheckFurnitureResource();
            CheckInteractive();
            StartInteractive();
            OpenRelationship();
        }

        if (Input.GetMouseButtonDown(0))
        {
            // On press the callback sets m_IsDragging from the hit result. Release clears it and
            // finishes the drag. OnDrag runs every frame while it stays true.
            OnBeginDrag(delegate (bool isHold)
            {
                m_IsDragging = isHold;
            });
        }
        else if (Input.GetMouseButtonUp(0))
        {
            m_IsDragging = false;
            OnEndDrag();
        }

        if (m_IsDragging)
        {
            OnDrag();
        }
    }
    /// <summary>
    /// 判斷是否可以被選到(可讓圖片透明或什麼的處裡)
    /// </summary>
    /// <param name="furniture">家俱物件</param>
    /// <returns>是否可選</returns>
    private bool CanSelectFurniture(Furniture furniture)
    {
        // Furniture with anything under its childRootTransform cannot be picked, so a piece that
        // has children attached stays put.
        if (furniture == null)
        {
            return false;
        }

        Transform rootTrans = furniture.childRootTransform;
        if (rootTrans != null && rootTrans.childCount > 0)
        {
            return false;
        }

        // Only the piece already in hand can be picked, or any piece when nothing is held.
        return ((m_SelectedFurniture != null && m_SelectedFurniture == furniture) || m_SelectedFurniture == null);
    }
    /// <summary>
    /// 開始拖曳
    /// </summary>
    /// <param name="isHold">是否壓著到著上(或者之類的)</param>
    private void OnBeginDrag(Action<bool> isHold)
    {
        // Stores the pointer's world position at press time. OnDrag derives the grab offset from
        // it on the first drag frame, and the panning branch uses it as the last pointer position.
        m_MouseDelta = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        m_HasSetOffset = false;

        if (MonoBehaviourSingleton<RoomManager>.Instance.IsEditFurniture)
        {
            if (m_SelectedFurniture == null)
            {
                GameObject selectedFurniture = SelectGameObject(Input.mousePosition, selectedObj =>
                {
                    return CanSelectFurniture(selectedObj.transform.parent.GetComponent<Furniture>());
                });

                bool hasFurniture = selectedFurniture != null;
                if (hasFurniture)
                {
                    Transform furnitureTrans = selectedFurniture.transform.parent;
                    m_SelectedFurniture = furnitureTrans.GetComponent<Furniture>();
                    // Picking up furniture takes it out of RoomManager's placement and moves it
                    // under the unplaced transform.
                    MonoBehaviourSingleton<RoomManager>.Instance.RemoveFurniture(m_SelectedFurniture);
                    if (furnitureTrans.parent != m_RoomReference.unplacedTransform)
                    {
                        furnitureTrans.SetParent(m_RoomReference.unplacedTransform);
                    }
                    TileType targetType = m_SelectedFurniture.tileType;
                    // TileType None and RightWall both activate the LeftWall tile layer; other
                    // types activate their own layer.
                    targetType = (targetType == TileType.None || targetType == TileType.RightWall) ? TileType.LeftWall : targetType;
                    MonoBehaviourSingleton<TileManager>.Instance.SetActive(targetType);
                    m_Sorter.SortAll();
                    // The inventory drops without resetting focus so OnEndDrag can raise it again.
                    DownAnimation(inventoryObj, false);
                }
                // Dragging starts only when the press actually hit a piece of furniture.
                isHold(hasFurniture);
            }
            else
            {
                // With a piece already in hand (for example after a spawn or a failed place), it
                // is lifted again on every press. The drag starts only if the press lands on that
                // same piece.
                MonoBehaviourSingleton<RoomManager>.Instance.RemoveFurniture(m_SelectedFurniture);
                if (m_SelectedFurniture.transform.parent != m_RoomReference.unplacedTransform)
                {
                    m_SelectedFurniture.transform.SetParent(m_RoomReference.unplacedTransform);
                }
                TileType targetType = m_SelectedFurniture.tileType;
                targetType = (targetType == TileType.None || targetType == TileType.RightWall) ? TileType.LeftWall : targetType;
                MonoBehaviourSingleton<TileManager>.Instance.SetActive(targetType);
                DownAnimation(inventoryObj, false);
                GameObject selectedFurniture = SelectGameObject(Input.mousePosition, selectedObj =>
                {
                    return CanSelectFurniture(selectedObj.transform.parent.GetComponent<Furniture>());
                });
                isHold(selectedFurniture != null && selectedFurniture.transform.parent.GetComponent<Furniture>() == m_SelectedFurniture);
            }
        }
        else if (MonoBehaviourSingleton<RoomManager>.Instance.IsEditChar)
        {
            if (m_SelectedCharacter == null)
            {
                GameObject selectedCharacter = SelectGameObject(Input.mousePosition, selectedObj =>
                {
                    return selectedObj.GetComponent<Character>() != null;
                });

                bool hasCharacter = selectedCharacter != null;
                if (hasCharacter)
                {
                    m_SelectedCharacter = selectedCharacter.GetComponent<Character>();
                    // A picked character is unplaced and the scene resorted before it is moved
                    // under the unplaced transform. Characters always use the Floor tile layer.
                    m_SelectedCharacter.Unplaced();
                    m_Sorter.SortAll();
                    if (m_SelectedCharacter.transform.parent != m_RoomReference.unplacedTransform)
                    {
                        m_SelectedCharacter.transform.SetParent(m_RoomReference.unplacedTransform);
                    }
                    MonoBehaviourSingleton<TileManager>.Instance.SetActive(TileType.Floor);
                    DownAnimation(characterObj, false);
                }
                isHold(hasCharacter);
            }
            else
            {
                // A character already in hand keeps being dragged from any press, not only a press
                // on the character.
                bool hasCharacter = m_SelectedCharacter != null;
                if (hasCharacter)
                {
                    MonoBehaviourSingleton<TileManager>.Instance.SetActive(TileType.Floor);
                }
                isHold(m_SelectedCharacter != null);
            }
        }
        else if (!MonoBehaviourSingleton<RoomManager>.Instance.IsEditChar && !MonoBehaviourSingleton<RoomManager>.Instance.IsEditFurniture && !MonoBehaviourSingleton<RoomManager>.Instance.IsInShop)
        {
            // Panning starts only from a press on the touch collider.
            GameObject tempInteractBtn = SelectGameObject(Input.mousePosition, selectedObj =>
            {
                return selectedObj.GetComponent<BoxCollider>() != null && selectedObj.name.Equals("TouchCollider");
            });
            isHold(tempInteractBtn != null);
        }
    }
    /// <summary>
    /// 拖曳中
    /// </summary>
    private void OnDrag()
    {
        if (MonoBehaviourSingleton<RoomManager>.Instance.IsEditFurniture)
        {
            if (m_SelectedFurniture == null){ return;}
            // Hides the place/rotate/undo buttons while moving.
            interactBtnObj.SetActive(false);
            // On the first drag frame the offset between the press point and the object's position
            // is fixed. The object keeps its grab point under the pointer instead of jumping to
            // centre on it.
            if (!m_HasSetOffset)
            {
                m_HasSetOffset = true;
                m_Offset = m_MouseDelta - m_SelectedFurniture.transform.position;
                m_Offset.z = 0f;
            }
            // The pointer minus the offset is converted back to screen space and raycast for a
            // tile. Over a tile the furniture snaps to it and OnInvalid marks its area; off the
            // tiles the tile states are reset and it follows the pointer freely.
            Vector3 targetPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 offsetTargetPos = Camera.main.WorldToScreenPoint(targetPos - m_Offset);
            offsetTargetPos.z = 0f;
            GameObject selectedTile = SelectGameObject(offsetTargetPos, selectedObj =>
            {
                return selectedObj.GetComponent<Tile>() != null;
            });
            if (selectedTile != null)
            {
                m_SelectedFurniture.Move(selectedTile.GetComponent<Tile>());
                List<Tile> area;
                MonoBehaviourSingleton<RoomManager>.Instance.OnInvalid(m_SelectedFurniture, out area);
            }
            else
            {
                MonoBehaviourSingleton<TileManager>.Instance.ResetState(m_SelectedFurniture.tileType);
                m_SelectedFurniture.Move(targetPos - m_Offset);
            }
        }
        else if (MonoBehaviourSingleton<RoomManager>.Instance.IsEditChar)
        {
            // Characters look for a tile under the raw pointer. They snap to it when found and
            // otherwise follow the raw pointer.
            if (m_SelectedCharacter == null || m_SelectedCharacter.transform == null) { return; }
            if (!m_HasSetOffset)
            {
                m_HasSetOffset = true;
                m_Offset = m_MouseDelta - m_SelectedCharacter.transform.position;
                m_Offset.z = 0f;
            }
            Vector3 targetPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 offsetTargetPos = Camera.main.WorldToScreenPoint(targetPos - m_Offset);
            offsetTargetPos.z = 0f;
            GameObject selectedTile = SelectGameObject(Input.mousePosition, selectedObj =>
            {
                return selectedObj.GetComponent<Tile>() != null;
            });
            if (selectedTile != null)
            {
                m_SelectedCharacter.Move(selectedTile.GetComponent<Tile>());
                List<Tile> area;
                MonoBehaviourSingleton<RoomManager>.Instance.OnInvalid(m_SelectedCharacter, out area);
            }
            else
            {
                MonoBehaviourSingleton<TileManager>.Instance.ResetState(TileType.Floor);
                m_SelectedCharacter.Move(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            }
        }
        else if (!MonoBehaviourSingleton<RoomManager>.Instance.IsEditChar && !MonoBehaviourSingleton<RoomManager>.Instance.IsEditFurniture && !MonoBehaviourSingleton<RoomManager>.Instance.IsInShop)
        {
            // Panning adds the pointer's world movement since the last frame to the anchor and
            // clamps x and y to [-3, 3]. At x = 2.8, a move of +0.5 stops at 3.
            Transform groupTransform = m_RoomReference.anchorTransform;
            Vector3 targetPos = groupTransform.localPosition;
            Vector3 tempMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            targetPos += (tempMousePos - m_MouseDelta);
            targetPos.x = Mathf.Clamp(targetPos.x, -3f, 3f);
            targetPos.y = Mathf.Clamp(targetPos.y, -3f, 3f);
            targetPos.z = 0f;
            groupTransform.localPosition = targetPos;
            // Storing the current pointer means the next frame adds only new movement.
            m_MouseDelta = tempMousePos;
        }
    }
    /// <summary>
    /// 結束拖曳
    /// </summary>
    private void OnEndDrag()
    {
        if (MonoBehaviourSingleton<RoomManager>.Instance.IsEditFurniture)
        {
            if (m_SelectedFurniture == null) { return; }
            // A piece dropped off the tiles is reset. A bed is sent back to its previous spot when
            // AIManager's CanMoveBed returns false; any other piece goes back to the inventory and
            // its object is destroyed.
            if (!m_SelectedFurniture.IsOnTile)
            {
                MonoBehaviourSingleton<TileManager>.Instance.ResetState(m_SelectedFurniture.tileType);
                MonoBehaviourSingleton<TileManager>.Instance.Reset();
                if (m_SelectedFurniture.IsBed && !MonoBehaviourSingleton<Room.AIManager>.Instance.CanMoveBed())
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("805020345"), 1f);
                    Undo(m_SelectedFurniture);
                    m_Sorter.SortAll();
                }
                else
                {
                    inventoryScript.ReturnToInventory(m_SelectedFurniture.ItemID, m_SelectedFurniture.ID);
                    Destroy(m_SelectedFurniture.gameObject);
                }
                // Either way the hand is emptied and the inventory list comes back up.
                m_SelectedFurniture = null;
                UpAnimation(inventoryObj);
            }
            else
            {
                // A piece dropped on tiles stays in hand. The place/rotate/undo group moves to it
                // and any running tween on the group is killed before it pops in from scale 0.
                Vector3 interactBtnPos = m_SelectedFurniture.transform.position;
                interactBtnPos.z = 0f;
                DOTween.Kill(interactBtnObj);
                interactBtnObj.transform.position = interactBtnPos;
                interactBtnObj.transform.localScale = Vector3.zero;
                GameObject rotateBtn = Utility.GetGameObject(interactBtnObj, "RotateBtn");
                // Rotation is hidden for the same None and RightWall types that activate the
                // LeftWall layer.
                rotateBtn.SetActive(!(m_SelectedFurniture.tileType == TileType.None || m_SelectedFurniture.tileType == TileType.RightWall));
                interactBtnObj.SetActive(true);
                interactBtnObj.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack);
                List<Tile> area;
                // Place is enabled only when OnInvalid reports no conflict, and undo only when a
                // previous spot exists.
                placeButton.interactable = !MonoBehaviourSingleton<RoomManager>.Instance.OnInvalid(m_SelectedFurniture, out area);
                undoButton.interactable = (m_SelectedFurniture.previous != null);
            }
        }
        else if (MonoBehaviourSingleton<RoomManager>.Instance.IsEditChar)
        {
            if (m_SelectedCharacter == null){ return;}
            List<Tile> area;
            // A false OnInvalid means the drop spot is valid. Even then, hitting the
            // character-and-bed limit or the character limit removes the character with a toast
            // instead of placing it.
            if (!MonoBehaviourSingleton<RoomManager>.Instance.OnInvalid(m_SelectedCharacter, out area))
            {
                if (MonoBehaviourSingleton<Room.AIManager>.Instance.IsMaxCharacterAndBed())
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("805020321"), 1f);
                    MonoBehaviourSingleton<Room.AIManager>.Instance.RemoveCharacterSave(m_SelectedCharacter.ID);
                    MonoBehaviourSingleton<Room.AIManager>.Instance.Despawn(m_SelectedCharacter.ID);
                }
                else if (MonoBehaviourSingleton<Room.AIManager>.Instance.IsMaxCharacter())
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("805020320"), 1f);
                    MonoBehaviourSingleton<Room.AIManager>.Instance.RemoveCharacterSave(m_SelectedCharacter.ID);
                    MonoBehaviourSingleton<Room.AIManager>.Instance.Despawn(m_SelectedCharacter.ID);
                }
                else
                {
                    MonoBehaviourSingleton<RoomManager>.Instance.PlaceCharacter(m_SelectedCharacter);
                }
                m_SelectedCharacter = null;
                MonoBehaviourSingleton<TileManager>.Instance.ResetState(TileType.Floor);
                MonoBehaviourSingleton<TileManager>.Instance.Reset();
                characterScript.UpdateAllCharacterState();
            }
            else
            {
                // These actions read m_SelectedCharacter when they run, so the dialog choices act
                // on the character that was in hand.
                UnityAction deleteAction = delegate ()
                {
                    MonoBehaviourSingleton<Room.AIManager>.Instance.Despawn(m_SelectedCharacter.ID);
                    MonoBehaviourSingleton<Room.AIManager>.Instance.RemoveCharacterSave(m_SelectedCharacter.ID);
                    m_SelectedCharacter = null;
                    MonoBehaviourSingleton<TileManager>.Instance.ResetState(TileType.Floor);
                    MonoBehaviourSingleton<TileManager>.Instance.Reset();
                    m_Sorter.SortAll();
                    characterScript.UpdateAllCharacterState();
                };
                UnityAction resetAction = delegate ()
                {
                    m_SelectedCharacter.ResetTile();
                    m_SelectedCharacter = null;
                    MonoBehaviourSingleton<TileManager>.Instance.ResetState(TileType.Floor);
                    MonoBehaviourSingleton<TileManager>.Instance.Reset();
                    m_Sorter.SortAll();
                };
                // An invalid drop asks for confirmation only if the character is saved on the
                // current floor in the cached house data. An unsaved one is removed at once.
                House_Get_Me_House houseInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();
                bool hasCharacter = false;
                int currentFloor = MonoBehaviourSingleton<RoomManager>.Instance.CurrentFloor;
                // Indexing the current floor's key throws if the cache lacks that floor.
                Dictionary<string, House.Unit> unitDict = houseInfo.house_data[currentFloor.ToString()].units;
                if (unitDict != null && unitDict.Count > 0)
                {
                    hasCharacter = unitDict.ContainsKey(m_SelectedCharacter.ID);
                }
                if (hasCharacter)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("805020260"), new UnityAction[] { deleteAction, resetAction });
                }
                else
                {
                    deleteAction();
                }
            }
            // These run straight away, before any dialog answer.
            characterScript.UpdateAllCharacterState();
            UpAnimation(characterObj);
        }
    }
    /// <summary>
    /// 旋轉家俱
    /// </summary>
    /// <param name="area">家俱所處的瓦片區域</param>
    private void RotateItem(out List<Tile> area)
    {
        // area is always assigned a list, even when nothing is selected.
        area = new List<Tile>();
        if (m_SelectedFurniture != null)
        {
            m_SelectedFurniture.Rotate();
            // The tile layer is re-activated for the piece's tileType after rotating. Place is
            // enabled only if the new orientation is valid.
            MonoBehaviourSingleton<TileManager>.Instance.SetActive(m_SelectedFurniture.tileType);
            placeButton.interactable = !MonoBehaviourSingleton<RoomManager>.Instance.OnInvalid(m_SelectedFurniture, out area);
        }
    }
    /// <summary>
    /// 選定拖曳中的物件
    /// </summary>
    /// <param name="targetPos">目標位置(例如: 滑鼠位置)</param>
    /// <param name="condition">條件</param>
    /// <returns></returns>
    private GameObject SelectGameObject(Vector3 targetPos, Predicate<GameObject> condition)
    {
        // Outside edit and shop modes, picking works only on the frame the button goes down.
        if (!Input.GetMouseButtonDown(0) && !MonoBehaviourSingleton<RoomManager>.Instance.IsEditChar && !MonoBehaviourSingleton<RoomManager>.Instance.IsEditFurniture && !MonoBehaviourSingleton<RoomManager>.Instance.IsInShop)
        {
            return null;
        }
        Ray ray = Camera.main.ScreenPointToRay(targetPos);
        // RaycastAll returns every collider along the ray, not only the nearest.
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity);

        bool containsFurniture = false;
        GameObject selectedObject = null;
        foreach (RaycastHit hit in hits)
        {
            // Any hit on an open list panel or on a child of the place/rotate/undo group blocks
            // the selection completely, so taps on that UI never pick room objects behind it.
            if (hit.transform.gameObject == shopObj || hit.transform.gameObject == characterObj || hit.transform.gameObject == inventoryObj)
            {
                containsFurniture = true;
            }
            if (hit.transform.parent.gameObject == interactBtnObj)
            {
                containsFurniture = true;
            }
            // The last matching hit in the array wins, and RaycastAll does not sort its results by
            // distance.
            if(condition(hit.transform.gameObject))
            {
                selectedObject = hit.transform.gameObject;
            }
        }
        if (!containsFurniture && selectedObject != null)
        {
            return selectedObject;
        }
        return null;
    }
    /// <summary>
    /// 放回前一個位置
    /// </summary>
    /// <param name="furniture">家俱物件</param>
    private void Undo(Furniture furniture)
    {
        // Without a stored previous spot the furniture is left where it is.
        if (furniture.previous == null)
        {
            return;
        }

        // Moves the piece back to its previous tile and direction, then places it. A successful
        // place empties the hand.
        furniture.Move(furniture.previous.tile);
        furniture.Rotate(furniture.previous.direction);
        m_SelectedFurniture = MonoBehaviourSingleton<RoomManager>.Instance.PlaceFurniture(furniture) ? null : m_SelectedFurniture;
    }
}
