/*
 * Central singleton that loads scenes and decides which panel appears after each load. It also
 * polls the player's values every frame and raises refresh callbacks when they change, and it
 * offers shared helpers for reward pop-ups, feature unlock levels, stage entry, purchases and
 * navigation. A scene change goes through SetSceneAction and then LoadScenes. OnSceneLoaded
 * consumes the stored action and target panel when the Menu scene arrives, and it only runs after
 * RegisterSceneListener has been called. Server requests go through GameAPI with callbacks that
 * carry a success flag, and the later steps of a chain run only on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// The game's hub: scene changes (and the panel to show after them), refresh events of the player's values,
/// the common reward pop-up, device and language.
/// </summary>
public partial class GameManager : MonoBehaviourSingleton<GameManager>
{
    /// <summary>
    /// Only this scene name triggers the panel rebuild in OnSceneLoaded; every other scene goes to
    /// ShowScenePanel.
    /// </summary>
    private const string MENU_SCENE = "Menu";
    /// <summary>
    /// Language always returns this value, whatever the device setting.
    /// </summary>
    private const string LANGUAGE = "zh-TW";

    public static bool IsQuitting { get; private set; }

    #region Refresh Event
    /// <summary>
    /// CheckPlayerValue invokes each of these on the frame the matching value changes. As single
    /// delegate fields, = replaces a subscriber and += adds one.
    /// </summary>
    public UnityAction onQuartzRefresh;
    public UnityAction onGoldRefresh;
    public UnityAction onApRefresh;
    public UnityAction onGuildCoinRefresh;
    public UnityAction onRoomRefresh;
    public UnityAction onPlayerLevelRefresh;
    public UnityAction onPlayerExpRefresh;
    /// <summary>
    /// Receives the countdown as mm:ss, or an empty string when no countdown applies. It is sent
    /// only when the text changes.
    /// </summary>
    public UnityAction<string> onStamina;

    // 返回鍵 (Member_Top的Back按鈕) 有設定時取代上一頁
    public UnityAction onBack;
    #endregion

    /// <summary>
    /// OnSceneLoaded consumes and resets this on the next Menu load. Until then, a later
    /// SetSceneAction overwrites it.
    /// </summary>
    private UnityAction m_SceneAction;
    private ENUM.GamePanelType m_SceneTargetPanel = ENUM.GamePanelType.GameLobby;

    // 上次通知的玩家數值
    private int m_LastGold = -1;
    /// <summary>
    /// Starting at -1 makes the first poll with a non-negative value count as a change, so each
    /// refresh callback fires once after player data arrives.
    /// </summary>
    private int m_LastQuartz = -1;
    private int m_LastAp = -1;
    private int m_LastApMax = -1;
    private int m_LastGuildGold = -1;
    private int m_LastLevel = -1;
    private int m_LastExp = -1;
    /// <summary>
    /// Starts null, so the first poll always sends onStamina, even with an empty string.
    /// </summary>
    private string m_LastStaminaText;

    // 商店刷新紅點的計時器
    private const string SHOP_STORE_TIMEKEY = "SHOP_STORE_TIMEKEY";
    /// <summary>
    /// Unix seconds of the nearest pending shop refresh that has a timer scheduled. A value of 0 or
    /// a past time means none is pending.
    /// </summary>
    private long m_ShopStoreRefreshTime;

    // 神獸每升一級 / 每升一品階, 屬性值增加基礎值的比例
    private const float MYTH_MONSTER_LV_RATE = 0.1f;
    private const float MYTH_MONSTER_QUALITY_RATE = 0.1f;
    // 神獸升級經驗 = 基礎值 * 等級; 升品階公會幣 = 基礎值 * (品階 + 1)
    private const float MYTH_MONSTER_EXP_BASE = 100f;
    private const int MYTH_MONSTER_GUILD_GOLD_BASE = 1000;

    private const string GAMEPLAY_SCENE = "Gameplay";

    // 無盡深淵(每日關卡)最後進入時間
    private const string DAILY_STAGE_TIMEKEY = "DAILY_STAGE_TIMEKEY_";

    // 特殊獎勵特效的子物件名稱
    private const string SPECIAL_REWARD_EFFECT = "special_reward";

    // 點擊特效
    [SerializeField]
    private GameObject m_MouseEffect;

    public class PlayerExpLvData
    {
        public int oldLv;
        public int oldExp;
        /// <summary>
        /// Recomputed on every level or exp change after the first poll. It is true only when the
        /// new level is above the previously polled one.
        /// </summary>
        public bool needShowLvUpAnimation;
    }

    // 玩家等級/經驗變動前的值, 升級時需播放升級動畫
    public PlayerExpLvData playerExpLvData = new PlayerExpLvData();

    // 角色列表的排序方式
    public ENUM.SORT_TYPE SortType { get; set; } = ENUM.SORT_TYPE.Power;

    // 推播開啟
    public bool IsNotificationOn { get; set; } = true;

    // 聊天室顯示系統訊息
    public bool IsShowSystemMessage { get; set; } = true;

    // 聊天室需重新取得黑名單
    public bool ShouldCheckBL { get { return m_ShouldCheckBL; } }
    /// <summary>
    /// Starts true; only SetShouldCheckBL changes it.
    /// </summary>
    private bool m_ShouldCheckBL = true;

    public string FirebaseToken { get; set; }

    /// <summary>
    /// 0: iPhone, 1: 其他
    /// </summary>
    public int Device
    {
        // Any platform other than the iPhone player, including the editor, yields 1.
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? 0 : 1; }
    }

    public string Language
    {
        get { return LANGUAGE; }
    }

    #region Unity Function
    /// <summary>
    /// Polling every frame means a value changed by any API reply is noticed within one frame.
    /// </summary>
    private void Update()
    {
        CheckPlayerValue();
    }

    private void OnApplicationQuit()
    {
        IsQuitting = true;
    }
    #endregion

    #region Scene
    /// <summary>
    /// 場景載入後: 執行SetSceneAction設定的動作並顯示面板
    /// </summary>
    public void RegisterSceneListener()
    {
        // Removing before adding keeps a single subscription even if this is called repeatedly, so
        // OnSceneLoaded runs once per load.
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// 回到Menu場景後要執行的動作與顯示的面板
    /// </summary>
    public void SetSceneAction(UnityAction action, ENUM.GamePanelType type)
    {
        // Only one pending pair is kept; a second call before the Menu scene loads replaces both
        // values.
        m_SceneAction = action;
        m_SceneTargetPanel = type;
    }

    public void LoadScenes(string sceneName)
    {
        StartCoroutine(LoadScene(sceneName));
    }

    public IEnumerator LoadScene(string sceneName)
    {
        // Input is locked and all pop-ups and panel records are cleared before the load starts, so
        // nothing from the old scene can be clicked or reopened during it.
        SetButtonLock(true);
        MonoBehaviourSingleton<GamePanelManager>.Instance.CloseAllPopup();
        MonoBehaviourSingleton<PanelManager>.Instance.Clear();

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        // EventSystem.current at this point may be the new scene's EventSystem rather than the one
        // disabled before loading.
        SetButtonLock(false);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // 舊場景面板的返回動作 (Popup_StageFinish, Popup_BattleLose...) 隨場景結束
        onBack = null;
        if (scene.name != MENU_SCENE)
        {
            ShowScenePanel(scene.name);
            return;
        }

        // The pending values are copied and reset before the preloads. A SetSceneAction made
        // inside the action itself is therefore kept for the next load rather than wiped.
        UnityAction action = m_SceneAction;
        ENUM.GamePanelType type = m_SceneTargetPanel;
        m_SceneAction = null;
        m_SceneTargetPanel = ENUM.GamePanelType.GameLobby;

        // 面板在顯示前先取用的面板 (Party_Main, Popup_BattleLose -> Equip, DailyStage_Main -> Stage_Bottom), 同Title_Main; 動作在載入後執行
        MonoBehaviourSingleton<PanelManager>.Instance.LoadPanelOnly(ENUM.GamePanelType.GameLobby);
        MonoBehaviourSingleton<PanelManager>.Instance.LoadPanelOnly(ENUM.GamePanelType.Equip);
        MonoBehaviourSingleton<PanelManager>.Instance.LoadPanelOnly(ENUM.GamePanelType.Stage);
        // The action and ShowPanel are chained to the Forging preload, the last of the four
        // requests.
        MonoBehaviourSingleton<PanelManager>.Instance.LoadPanelOnly(ENUM.GamePanelType.Forging, () =>
        {
            if (action != null)
            {
                action();
            }
            // 回到的面板 (關卡, 競技場...) 按返回回到大廳
            if (type != ENUM.GamePanelType.GameLobby)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.AddPastPanel(ENUM.GamePanelType.GameLobby);
            }
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(type, 0f);
        });
    }

    /// <summary>
    /// 房間場景: 取得房子(小遊戲等回來時已變)、倉庫的家具與家具商品後顯示房間; 朋友房間場景: 顯示朋友房間;
    /// 重新開始的開始場景: 舊場景的面板都已不在; 小遊戲場景: 場景裡的小遊戲面板進場
    /// </summary>
    private void ShowScenePanel(string sceneName)
    {
        if (sceneName == "Room")
        {
            // The three requests run one after another, and each starts only when the previous one
            // succeeded. Any failure ends the chain without a message, and the Room panel is not
            // shown.
            MonoBehaviourSingleton<GameAPI>.Instance.House_Get_Me_House(delegate (bool isHouseSuccess, int houseErrorCode, object houseUserData)
            {
                if (!isHouseSuccess)
                {
                    return;
                }
                MonoBehaviourSingleton<GameAPI>.Instance.House_Get_Idle_Furniture(delegate (bool isSuccess, int errorCode, object userData)
                {
                    if (!isSuccess)
                    {
                        return;
                    }
                    MonoBehaviourSingleton<GameAPI>.Instance.House_Get_Furniture_Purchase_Items(delegate (bool isItemsSuccess, int itemsErrorCode, object itemsUserData)
                    {
                        if (isItemsSuccess)
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Room, 0f);
                        }
                    });
                });
            });
        }
        else if (sceneName == "RoomFriend")
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.RoomFriend, 0f);
        }
        else if (sceneName == "GalleTecLogo")
        {
            MonoBehaviourSingleton<PanelManager>.Instance.Clear();
        }
        else
        {
            // Every other scene name lands here, and only GamePanels that also implement IMiniGame
            // are brought in. FindObjectsOfType skips inactive objects.
            foreach (GamePanel panel in FindObjectsOfType<GamePanel>())
            {
                if (panel is IMiniGame)
                {
                    panel.In();
                }
            }
        }
    }
    #endregion

    #region UI
    /// <summary>
    /// 鎖住(或解開)所有按鈕的點擊
    /// </summary>
    public void SetButtonLock(bool isLock)
    {
        if (EventSystem.current != null)
        {
            // Disabling the EventSystem stops all UI input, not only buttons. When there is no
            // current EventSystem, the call changes nothing.
            EventSystem.current.enabled = !isLock;
        }
    }

    /// <summary>
    /// 返回鍵: 有彈出視窗時先關閉最上層的彈出視窗
    /// </summary>
    public void BackButton()
    {
        // Each call closes at most the topmost pop-up; with none open, nothing happens.
        ENUM.PopPanelType type = MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPopPanelType;
        if (type != ENUM.PopPanelType.None)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(type);
        }
    }

    /// <summary>
    /// 顯示獲得物品視窗
    /// </summary>
    public void ShowCommonObtain(CLASS.ItemInfo[] items, bool refreshLocalPlayerItemData = false, UnityAction action = null)
    {
        // The items go to the pop-up through a shared DataManager field, so the field holds
        // whichever list was stored last.
        MonoBehaviourSingleton<DataManager>.Instance.commonObtainItemInfoArray = items;
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.CommonObtain, refreshLocalPlayerItemData, action);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.CommonObtain);
    }

    public void ShowCommonObtain(List<CLASS.ItemInfo> items, bool refreshLocalPlayerItemData = false, UnityAction action = null)
    {
        // items must not be null; ToArray copies the list into a new array.
        ShowCommonObtain(items.ToArray(), refreshLocalPlayerItemData, action);
    }

    public void ShowCommonObtain(CLASS.ItemInfo item, bool refreshLocalPlayerItemData = false, UnityAction action = null)
    {
        ShowCommonObtain(new CLASS.ItemInfo[] { item }, refreshLocalPlayerItemData, action);
    }

    /// <summary>
    /// 距離結束時間(時間戳記)還剩多久
    /// </summary>
    public CLASS.TimeLeftInfo CheckTimeLeft(double endTimestamp, bool showSeconds = false)
    {
        // Example: an end of 1,000,100 with now at 1,000,000 leaves 100 seconds, shown as 00:01,
        // or as 00:01:40 with showSeconds. A past end is clamped to 0, sets timeOut and shows
        // 00:00. The cast drops any fraction of endTimestamp.
        long seconds = (long)endTimestamp - Utility.GetUtcTimestamp();
        CLASS.TimeLeftInfo info = new CLASS.TimeLeftInfo();
        info.timeOut = seconds <= 0;

        TimeSpan span = TimeSpan.FromSeconds(Math.Max(0L, seconds));
        // Example: 90,061 seconds is 1 day, 1 hour, 1 minute and 1 second, shown as 1d 01:01, or
        // as 1d 01:01:01 with showSeconds. Hours stay below 24 because whole days are split out.
        if (span.Days > 0)
        {
            info.displayString = showSeconds
                ? string.Format("{0}d {1:00}:{2:00}:{3:00}", span.Days, span.Hours, span.Minutes, span.Seconds)
                : string.Format("{0}d {1:00}:{2:00}", span.Days, span.Hours, span.Minutes);
        }
        else
        {
            info.displayString = showSeconds
                ? string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds)
                : string.Format("{0:00}:{1:00}", span.Hours, span.Minutes);
        }
        return info;
    }
    #endregion

    #region UI Activate
    /// <summary>
    /// 玩家等級是否達到該功能的開放等級 (ui_activate_data)
    /// </summary>
    public bool UIAchieveActiveLv(ENUM.UI_ACTIVE_TYPE type)
    {
        // Requires GetPlayer_Me to have loaded user_data.
        return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= GetActiveLv(type);
    }

    /// <summary>
    /// 功能按鈕: 已開放則點擊執行onClick, 未開放則變灰並提示開放等級(messageKey). 回傳開放等級 (排序用)
    /// </summary>
    public int CheckUIActive(GameObject button, EventListener.VoidDelegate onClick, ENUM.UI_ACTIVE_TYPE type, string messageKey)
    {
        // The level is read before branching so that the locked message can quote it. The same
        // value is returned in both branches.
        int activeLv = GetActiveLv(type);
        if (UIAchieveActiveLv(type))
        {
            Utility.SetColor(button.transform, Color.white);
            // = replaces any earlier click handler on this button's EventListener, so running this
            // again on a refresh swaps handlers rather than stacking them.
            EventListener.Get(button).onClick = onClick;
        }
        else
        {
            Utility.SetColor(button.transform, Color.gray);
            // The locked handler captures activeLv and messageKey. It keeps showing that level
            // until CheckUIActive runs again.
            EventListener.Get(button).onClick = delegate
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(messageKey, activeLv));
            };
        }
        return activeLv;
    }

    private int GetActiveLv(ENUM.UI_ACTIVE_TYPE type)
    {
        Dictionary<string, MasterClass.UI_Activate_Data> data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.UI_Activate_Data>>(ENUM.MasterData.ui_activate_data);
        // The table is keyed by the enum's numeric value as text; for example, a type whose value
        // is 5 looks up "5". A missing key throws KeyNotFoundException.
        return data[((int)type).ToString()].act_lv;
    }
    #endregion

    #region Lobby
    /// <summary>
    /// 取得大廳圖示列表後執行action
    /// </summary>
    public void GetEvent_Lobby_Icon_List(UnityAction action)
    {
        // On failure, action is skipped without notice.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Lobby_Icon_List((isSuccess, errorCode, userData) =>
        {
            if (isSuccess && action != null)
            {
                action();
            }
        });
    }

    /// <summary>
    /// 背包內是否有可使用的道具
    /// </summary>
    public bool PlayerHaveItemCouldUse()
    {
        APIClass.Player_Item playerItem = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item();
        if (playerItem == null || playerItem.item_data == null)
        {
            return false;
        }
        Dictionary<string, MasterClass.Item_Data> itemData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data);
        foreach (KeyValuePair<string, int> item in playerItem.item_data)
        {
            // An item counts only if the player holds at least one, it exists in item_data, and
            // its abandon value equals CAN_USE. The first match ends the search.
            if (item.Value > 0 && itemData.ContainsKey(item.Key) && itemData[item.Key].abandon == (int)ENUM.ITEM_ABANDON.CAN_USE)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Player Data
    /// <summary>
    /// 目前使用隊伍的第一個角色
    /// </summary>
    public string GetFirstCharIdInUseParty()
    {
        APIClass.Player_Party party = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party();
        // use_party is converted to a string to key party_data, and the first entry of that party
        // is returned as text. The party must exist and must not be empty.
        return party.party_data[party.use_party.ToString()][0].ToString();
    }

    public void SetShouldCheckBL(bool value)
    {
        m_ShouldCheckBL = value;
    }

    /// <summary>
    /// 在PlayerPrefs的key下記錄value (以逗號分隔的清單)
    /// </summary>
    public void SetPlayerPerfsValue(string key, string value)
    {
        // Values already present are skipped, so each is stored once. Example: "a,b" plus "c"
        // becomes "a,b,c", and an empty entry becomes just the value.
        if (PlayerPerfsContainKey(key, value))
        {
            return;
        }
        string list = PlayerPrefs.GetString(key, string.Empty);
        PlayerPrefs.SetString(key, Utility.StringCheck(list) ? list + "," + value : value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// PlayerPrefs的key下是否記錄過value
    /// </summary>
    public bool PlayerPerfsContainKey(string key, string value)
    {
        string list = PlayerPrefs.GetString(key, string.Empty);
        // Matches whole entries after splitting on commas, so "1" is not found in "10,11".
        return Utility.StringCheck(list) && System.Array.IndexOf(list.Split(','), value) >= 0;
    }
    #endregion

    #region Text
    /// <summary>
    /// 文字的位元組數(UTF-8)不超過maxBytes
    /// </summary>
    public bool CheckTextBytes(string text, int maxBytes)
    {
        // null counts as zero bytes. Example: "ab中" is 1 + 1 + 3 = 5 bytes in UTF-8, so it passes
        // with maxBytes 5 but fails with 4.
        return System.Text.Encoding.UTF8.GetByteCount(text ?? string.Empty) <= maxBytes;
    }

    /// <summary>
    /// 文字只含文字與數字 (名稱用)
    /// </summary>
    public bool CheckTextLegal(string text)
    {
        if (!Utility.StringCheck(text))
        {
            return false;
        }
        foreach (char c in text)
        {
            // char.IsLetterOrDigit accepts Unicode letters and digits, including CJK characters,
            // and rejects spaces, punctuation and symbols. Each UTF-16 unit is checked on its own,
            // so surrogate pairs such as emoji fail.
            if (!char.IsLetterOrDigit(c))
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region Texture
    /// <summary>
    /// 角色立繪載入後調整大小 (寬版/窄版)
    /// </summary>
    public void SetCharTexture(ENUM.CharDisplayType type, string id, RawImage rawImage)
    {
        if (rawImage != null && rawImage.texture != null)
        {
            // SetNativeSize resizes the RawImage to the texture's pixel size; without a texture,
            // nothing changes.
            rawImage.SetNativeSize();
        }
    }

    /// <summary>
    /// 清除圖片, 釋放未使用的資源
    /// </summary>
    public void SetTextureNull(bool isUnloadUnusedAsset, params RawImage[] rawImages)
    {
        foreach (RawImage rawImage in rawImages)
        {
            if (rawImage != null)
            {
                // Only the reference is dropped here. The texture can be freed by
                // UnloadUnusedAssets once nothing else refers to it.
                rawImage.texture = null;
            }
        }
        if (isUnloadUnusedAsset)
        {
            // UnloadUnusedAssets returns an AsyncOperation that is not awaited here.
            Resources.UnloadUnusedAssets();
        }
    }
    #endregion

    #region Player Value
    /// <summary>
    /// 玩家數值有變動時通知 (onGoldRefresh...), 體力回復倒數 (onStamina)
    /// </summary>
    private void CheckPlayerValue()
    {
        // Returns early until player data has loaded, so no refresh fires before then.
        APIClass.Player_Me playerMe = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        if (playerMe == null || playerMe.user_data == null)
        {
            return;
        }
        APIClass.Player_Me.User_Data data = playerMe.user_data;

        if (Changed(ref m_LastGold, data.gold) && onGoldRefresh != null) onGoldRefresh();
        // Using | instead of || makes both Changed calls run. A change in ap_max alone is
        // therefore still stored alongside ap, and onApRefresh fires once.
        if ((Changed(ref m_LastAp, data.ap) | Changed(ref m_LastApMax, data.ap_max)) && onApRefresh != null) onApRefresh();
        if (Changed(ref m_LastGuildGold, data.guild_gold) && onGuildCoinRefresh != null) onGuildCoinRefresh();
        // The previous values are saved before Changed overwrites them. Example: level 5 with exp
        // 90 moving to level 6 with exp 10 stores oldLv 5, oldExp 90 and needShowLvUpAnimation
        // true. On the first poll lastLevel is -1, so nothing is stored.
        int lastLevel = m_LastLevel;
        int lastExp = m_LastExp;
        bool levelChanged = Changed(ref m_LastLevel, data.level);
        bool expChanged = Changed(ref m_LastExp, data.exp);
        if ((levelChanged || expChanged) && lastLevel >= 0)
        {
            playerExpLvData.oldLv = lastLevel;
            playerExpLvData.oldExp = lastExp;
            playerExpLvData.needShowLvUpAnimation = data.level > lastLevel;
        }
        if (levelChanged && onPlayerLevelRefresh != null) onPlayerLevelRefresh();
        if (expChanged && onPlayerExpRefresh != null) onPlayerExpRefresh();
        // Quartz is a total computed by DataManager on each poll rather than a single user_data
        // field.
        if (Changed(ref m_LastQuartz, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz()) && onQuartzRefresh != null) onQuartzRefresh();

        string staminaText = string.Empty;
        // The timer value is reduced modulo ap_restore_sec before formatting; for example, 650
        // with ap_restore_sec 300 gives 50. At full ap, with a non-positive timer or with a zero
        // restore time, the text stays empty, and the check also keeps a zero out of the modulo.
        float interval = Utility.GetTimerInterval(CONST.APTIMEKEY);
        if (data.ap < data.ap_max && interval > 0f && data.ap_restore_sec > 0)
        {
            TimeSpan span = Utility.GetCountdownTimeSpan(interval % data.ap_restore_sec);
            staminaText = span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
        }
        // Comparing against the last text sends onStamina only when the shown text changes, not on
        // every frame.
        if (staminaText != m_LastStaminaText)
        {
            m_LastStaminaText = staminaText;
            if (onStamina != null) onStamina(staminaText);
        }
    }

    /// <summary>
    /// Stores the new value and reports whether it differed, so each caller tests and updates its
    /// field in one call.
    /// </summary>
    private bool Changed(ref int last, int value)
    {
        if (last == value)
        {
            return false;
        }
        last = value;
        return true;
    }
    #endregion

    #region Friend
    /// <summary>
    /// 領取好友贈送的體力, 成功後更新好友列表並提示
    /// </summary>
    public void Friend_Receiveap(string uid)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Friend_Receiveap(uid, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                MonoBehaviourSingleton<DataManager>.Instance.SuccessReceiveApFromFriendPage(new string[] { uid });
            }
        });
    }
    #endregion

    #region Shop
    /// <summary>
    /// 商店刷新的時間(時間戳記): 最近的一次刷新時, 商店按鈕顯示紅點 (計時器SHOP_STORE_TIMEKEY到0)
    /// </summary>
    public void RegisterOpenShopStoreRedPoint(int refreshTime)
    {
        long now = Utility.GetUtcTimestamp();
        // Refresh times that are already past are ignored.
        if (refreshTime <= now)
        {
            return;
        }
        // Keeps only the nearest future refresh. Example: with a timer set for now+600, a call
        // with now+300 replaces it and now+900 is ignored. Once the stored time has passed, any
        // future time is accepted.
        if (m_ShopStoreRefreshTime <= now || refreshTime < m_ShopStoreRefreshTime)
        {
            m_ShopStoreRefreshTime = refreshTime;
            // refreshTime - now is the delay in seconds, and it is positive because past times
            // returned earlier.
            Utility.ScheduleTimer(SHOP_STORE_TIMEKEY, refreshTime - now);
        }
    }
    #endregion

    #region Myth Monster
    /// <summary>
    /// 神獸的屬性值: 基礎值(m_creature_data.addition_ability)隨等級與品階成長
    /// </summary>
    public float GetAttributeValue(float baseValue, int lv, int qualityLv)
    {
        // Example: base 100 at lv 3 and qualityLv 2 gives 100 × (1 + 2×0.1) × (1 + 2×0.1), about
        // 144. Level 1 with quality 0 returns the base, and lower inputs are treated as those
        // minimums.
        return baseValue * (1f + Mathf.Max(0, lv - 1) * MYTH_MONSTER_LV_RATE) * (1f + Mathf.Max(0, qualityLv) * MYTH_MONSTER_QUALITY_RATE);
    }

    /// <summary>
    /// 神獸升到下一級所需的經驗值
    /// </summary>
    public float GetLvUpExpCost(int lv)
    {
        // Example: level 4 needs 400 exp. A level of 0 gives 0, and a negative level gives a
        // negative cost.
        return MYTH_MONSTER_EXP_BASE * lv;
    }

    /// <summary>
    /// 神獸升品階所需的升階道具(creature_quality)數量
    /// </summary>
    public int GetUpgradeItemCost(int qualityLv)
    {
        // Example: quality 0 needs 1 item, and quality 2 needs 3.
        return qualityLv + 1;
    }

    /// <summary>
    /// 神獸升品階所需的公會幣
    /// </summary>
    public int GetGuildGoldCost(int qualityLv)
    {
        // Example: quality 2 costs 1000 × 3 = 3000 guild gold.
        return MYTH_MONSTER_GUILD_GOLD_BASE * (qualityLv + 1);
    }
    #endregion

    #region Move
    /// <summary>
    /// 任務/活動的前往按鈕: 依移動模式(movetype)與移動目標(movevalue)前往; movevalue為網址時開啟網頁, movetype -1 不移動
    /// </summary>
    public void MoveByTypeAndValue(int moveType, string moveValue)
    {
        // Any value starting with "http", including https, is opened externally and returns before
        // moveType is read.
        if (Utility.StringCheck(moveValue) && moveValue.StartsWith("http"))
        {
            Application.OpenURL(moveValue);
            return;
        }

        ENUM.GamePanelType panelType;
        // moveType values that match none of the four cases do nothing.
        switch ((ENUM.BUTTON_GOTO_TYPE)moveType)
        {
            case ENUM.BUTTON_GOTO_TYPE.BUY_AP:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyAp);
                break;
            case ENUM.BUTTON_GOTO_TYPE.BUY_GOLD:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyGold);
                break;
            // TryParse with ignoreCase accepts a member name in any casing or a number. IsDefined
            // then drops numbers that name no member; for example, "999" parses but is ignored.
            case ENUM.BUTTON_GOTO_TYPE.MEMBER:
                // movevalue: 面板名稱或編號 (ENUM.GamePanelType)
                if (Enum.TryParse(moveValue, true, out panelType) && Enum.IsDefined(typeof(ENUM.GamePanelType), panelType))
                {
                    // 探索與ImproveMenu相同: 下方面板為探索隊伍
                    MoveToPanel(panelType, panelType != ENUM.GamePanelType.FieldExploration ? (UnityAction)null : () =>
                    {
                        // The action runs before ShowPanel in MoveToPanel, or after the Menu scene
                        // loads when the move starts from Room.
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom, ENUM.SelectType.Explore);
                    });
                }
                break;
            case ENUM.BUTTON_GOTO_TYPE.EVENT_STAGE:
                // movevalue: 活動關卡類型 (EventStage_Main.SetInfo)
                MoveToPanel(ENUM.GamePanelType.EventStage, () =>
                {
                    // The lambda captures moveValue, so the value is still available if the action
                    // runs after a scene load.
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.EventStage, ENUM.PanelType.Main, moveValue);
                });
                break;
        }
    }

    /// <summary>
    /// 前往面板: 房間內先回到Menu場景
    /// </summary>
    private void MoveToPanel(ENUM.GamePanelType type, UnityAction action)
    {
        // In the Room scene, the action and panel are queued for OnSceneLoaded and the Menu scene
        // is loaded instead of opening the panel here.
        if (SceneManager.GetActiveScene().name == "Room")
        {
            SetSceneAction(action, type);
            LoadScenes(MENU_SCENE);
            return;
        }
        // Elsewhere, pop-ups are closed and the action runs first, so anything it sets through
        // SetPanelInfo is in place when ShowPanel opens the panel.
        MonoBehaviourSingleton<GamePanelManager>.Instance.CloseAllPopup();
        if (action != null)
        {
            action();
        }
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(type);
    }
    #endregion

    #region Event
    /// <summary>
    /// 活動獎勵中的特殊獎勵(reward_sp)物件: 顯示或關閉其特效 (子物件 special_reward)
    /// </summary>
    public void CheckEventSpecialRewardObjEffectActive(List<GameObject> specialRewardObjList, bool isActive)
    {
        // Objects without a direct child named special_reward are skipped, because Transform.Find
        // searches only direct children unless given a path.
        foreach (GameObject rewardObj in specialRewardObjList)
        {
            Transform effect = rewardObj.transform.Find(SPECIAL_REWARD_EFFECT);
            if (effect != null)
            {
                effect.gameObject.SetActive(isActive);
            }
        }
    }

    public void InactiveEventSpecialRewardObjEffect(List<GameObject> specialRewardObjList)
    {
        CheckEventSpecialRewardObjEffectActive(specialRewardObjList, false);
    }

    /// <summary>
    /// 新首儲活動顯示中(view_status)時彈出新首儲視窗
    /// </summary>
    public void CheckShowNewFirstPurchsePopup()
    {
        // The pop-up is shown only if the request succeeded, the event is in view, and the pop-up
        // is not already open, so repeated calls do not stack it.
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Firstv2_Transaction((isSuccess, errorCode, userData) =>
        {
            APIClass.Event_Firstv2_Transaction data = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Firstv2_Transaction();
            if (isSuccess && data != null && data.view_status && !MonoBehaviourSingleton<PanelManager>.Instance.HasPopPanel(ENUM.PopPanelType.NewFirstPurchase))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.NewFirstPurchase);
            }
        });
    }
    #endregion

    #region IAP
    /// <summary>
    /// 向商店(平台SDK)查詢商品資訊 (iOS先初始化內購), 完成後執行action; 商品資訊由API.GetProductInfo取得
    /// </summary>
    public void InitIAPInfo(string[] productIds, UnityAction action)
    {
        // On iOS, the store is initialised before the first query, and the query runs whether or
        // not the init succeeded.
        if (Application.platform == RuntimePlatform.IPhonePlayer && !API.IsIAPInitialized)
        {
            MonoBehaviourSingleton<API>.Instance.iOSIAPInit(productIds, (isSuccess, userData) => QueryProductInfo(productIds, action));
            return;
        }
        QueryProductInfo(productIds, action);
    }

    private void QueryProductInfo(string[] productIds, UnityAction action)
    {
        // action runs even when the query fails.
        MonoBehaviourSingleton<API>.Instance.QueryProductInfo(productIds, MonoBehaviourSingleton<GameAPI>.Instance.PUBLICKEY, (isSuccess, userData) =>
        {
            if (action != null)
            {
                action();
            }
        }, null);
    }

    /// <summary>
    /// 購買: 伺服器建立訂單(buy_type 0 單次購買 / 2 活動儲值 / 3 活動任務), 商店(平台SDK)付款, 付款成功後伺服器確認訂單, 再執行action
    /// </summary>
    public void Purchase(int buyType, string activityId, string eventId, string id, string productId, UnityAction action)
    {
        // Three steps, each started only by the previous one's success: create the server order,
        // pay through the store, then confirm the order with the server. Any failure ends the
        // chain without a callback, so action runs only after a confirmed purchase.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Create_Gameorder(buyType, activityId, eventId, id, (isSuccess, errorCode, userData) =>
        {
            if (!isSuccess)
            {
                return;
            }
            APIClass.Player_Create_Gameorder.Buy_Quartz_Order order = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Create_Gameorder().buy_quartz_order;
            // The server's product id wins; the caller's productId is used only when the order
            // carries none.
            string orderProductId = Utility.StringCheck(order.product_id) ? order.product_id : productId;
            MonoBehaviourSingleton<API>.Instance.Purchase(orderProductId, order.gameorder, order.server_number, MonoBehaviourSingleton<GameAPI>.Instance.PlatformID, MonoBehaviourSingleton<GameAPI>.Instance.PUBLICKEY, (isPaid, purchaseData) =>
            {
                if (!isPaid)
                {
                    return;
                }
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Quartz_Result(order.gameorder, (isResultSuccess, resultErrorCode, resultData) =>
                {
                    if (isResultSuccess)
                    {
                        // Player_Me is requested again so that later polls see the new values.
                        // action does not wait for that reply.
                        MonoBehaviourSingleton<GameAPI>.Instance.Player_Me();
                        if (action != null)
                        {
                            action();
                        }
                    }
                });
            });
        });
    }
    #endregion

    #region Stage
    /// <summary>
    /// 是否為每日關卡 (區域類型 週一~週日)
    /// </summary>
    public bool IsDailyStage(ENUM.AreaType areaType)
    {
        // Depends on Daily_Monday through Daily_Sunday being consecutive in ENUM.AreaType; any
        // value between them counts as daily.
        return areaType >= ENUM.AreaType.Daily_Monday && areaType <= ENUM.AreaType.Daily_Sunday;
    }

    public bool IsDailyStage(string stageId)
    {
        Dictionary<string, MasterClass.Stage_Data> stageData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data);
        // Unknown stage ids return false instead of throwing.
        return stageData.ContainsKey(stageId) && IsDailyStage((ENUM.AreaType)stageData[stageId].type);
    }

    /// <summary>
    /// 記錄最後一次進入每日關卡(無盡深淵)的時間
    /// </summary>
    public void SetLastTimeInDailyStage()
    {
        // The key includes the player uid, so each account on the device keeps its own time. The
        // time is stored as Unix seconds in text.
        PlayerPrefs.SetString(DAILY_STAGE_TIMEKEY + CONST.Player_Uid, Utility.GetUtcTimestamp().ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 無盡深淵的紅點: 已開放且今天還沒進入過
    /// </summary>
    public bool EndlessAbyssHouseHasRedPoint()
    {
        if (!UIAchieveActiveLv(ENUM.UI_ACTIVE_TYPE.Endless_Abyss))
        {
            return false;
        }
        long lastTime;
        // A missing or unreadable value counts as never entered, so the red point shows.
        if (!long.TryParse(PlayerPrefs.GetString(DAILY_STAGE_TIMEKEY + CONST.Player_Uid, string.Empty), out lastTime))
        {
            return true;
        }
        // Dates are compared in the device's local time zone. Example: after entering at 23:50
        // local time, the red point shows again at 00:00.
        return DateTimeOffset.FromUnixTimeSeconds(lastTime).LocalDateTime.Date != DateTime.Now.Date;
    }

    /// <summary>
    /// 關卡的進入條件 (前置關卡通關, 玩家等級): 可進入回傳空字串, 否則回傳提示訊息
    /// </summary>
    public string OpenStageConfirm(string stageId)
    {
        // stageId must exist in stage_data; a missing key throws.
        MasterClass.Stage_Data stageData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data)[stageId];
        string message = string.Empty;
        if (stageData.conditions == null)
        {
            return message;
        }
        // Each unfinished required stage adds its own line, and an unmet level adds one more. The
        // trailing newline is trimmed, so an empty result means the stage can be entered.
        foreach (string clearStageId in stageData.conditions.stage_clear)
        {
            if (!IsStageFinished(clearStageId))
            {
                // The stage name and subtitle are localized first and then passed as arguments
                // into the message text.
                message += Localization.GetString("010000070", Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetStageName(clearStageId)), Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetStageSubTitle(clearStageId))) + "\n";
            }
        }
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level < stageData.conditions.user_lv)
        {
            message += Localization.GetString("016000141", stageData.conditions.user_lv) + "\n";
        }
        return message.TrimEnd('\n');
    }

    /// <summary>
    /// 點擊關卡: 符合進入條件時開啟進入關卡視窗, 否則提示
    /// </summary>
    public void TryOpenStageConfirm(string stageId)
    {
        string message = OpenStageConfirm(stageId);
        if (Utility.StringCheck(message))
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(message, 1f);
            return;
        }
        // stageId is handed to the pop-up before it is shown.
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.EnterStageConfirm, stageId);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.EnterStageConfirm);
    }

    private bool IsStageFinished(string stageId)
    {
        // Event stages are looked up in the event data, and all other stages in the player's stage
        // data. An id found in neither counts as unfinished.
        if (IsEventStage(stageId))
        {
            foreach (APIClass.Player_Event_Stage.Stage_Data eventStageData in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data.Values)
            {
                if (eventStageData.stage.ContainsKey(stageId))
                {
                    return eventStageData.stage[stageId].is_finished;
                }
            }
            return false;
        }
        APIClass.Player_Stage playerStage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();
        if (playerStage == null || playerStage.stage_data == null)
        {
            return false;
        }
        foreach (APIClass.Player_Stage.Stage_Data areaStageData in playerStage.stage_data.Values)
        {
            if (areaStageData.stage != null && areaStageData.stage.ContainsKey(stageId))
            {
                return areaStageData.stage[stageId].is_finished;
            }
        }
        return false;
    }

    /// <summary>
    /// 掃蕩關卡count次: 掃蕩次數先行更新 (精英關卡的進入視窗送出後隨即 RefreshSweepUI), 成功後更新玩家資料, 再執行action
    /// </summary>
    public void Player_Stage_sweep(string stageId, int count, UnityAction action)
    {
        APIClass.Player_Stage playerStage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();
        if (playerStage != null && playerStage.stage_data != null)
        {
            foreach (APIClass.Player_Stage.Stage_Data areaStageData in playerStage.stage_data.Values)
            {
                if (areaStageData.stage != null && areaStageData.stage.ContainsKey(stageId))
                {
                    // Every area that holds this stage id has its sweep_count raised before the
                    // request is sent. The early return on failure leaves that local count as set.
                    areaStageData.stage[stageId].sweep_count += count;
                }
            }
        }
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage_Sweep(stageId, count, (isSuccess, errorCode, userData) =>
        {
            if (!isSuccess)
            {
                return;
            }
            // After a successful sweep, Player_Me is fetched, and action runs when that call
            // returns, whether or not it succeeded.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Me((isMeSuccess, meErrorCode, meData) =>
            {
                if (action != null)
                {
                    action();
                }
            });
        });
    }

    /// <summary>
    /// 進入關卡成功後: 記錄關卡並進入戰鬥, 戰鬥結束回到關卡頁面
    /// </summary>
    public void SetLastEnterStageInfoAndGotoBattle(string stageId)
    {
        MonoBehaviourSingleton<DataManager>.Instance.SetStageID(stageId);
        MonoBehaviourSingleton<DataManager>.Instance.SetLastEnteredStageInfo(stageId, ENUM.StageType.Main);
        // The event stage type is read now and captured, so the event page reopens on this type
        // after the battle even if LastEventStageType changes in the meantime.
        if (IsEventStage(stageId))
        {
            string eventStageType = MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType;
            SetSceneAction(() =>
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.EventStage, ENUM.PanelType.Main, eventStageType);
            }, ENUM.GamePanelType.EventStage);
        }
        else
        {
            // Daily stages return to DailyStage and all others to Stage, with no extra action.
            SetSceneAction(null, IsDailyStage(stageId) ? ENUM.GamePanelType.DailyStage : ENUM.GamePanelType.Stage);
        }
        // The queued panel is shown only on the next Menu load. The Gameplay scene itself goes
        // through ShowScenePanel.
        LoadScenes(GAMEPLAY_SCENE);
    }
    #endregion

    #region Party
    /// <summary>
    /// 公會變動後(加入/退出)重新取得角色戰力 (隊伍戰力由角色戰力加總)
    /// </summary>
    public void SetUsingPartyReCheckPower()
    {
        // Sends the request without a callback, so nothing here waits for the result.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit(null, false);
    }
    #endregion

    #region Skill
    /// <summary>
    /// 技能說明的數值 (skill_desc_type: 0 基礎值a+每級b, 1 基礎值f+每級g, 2 基礎值c+每級e, 3 冷卻回合)
    /// </summary>
    public string SwitchSkillContentValue(int type, int effectId, int lv, string id)
    {
        // effectId is converted to a string to key effect_data and must exist there.
        MasterClass.Effect_Data effectData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Effect_Data>>(ENUM.MasterData.effect_data)[effectId.ToString()];
        float result = 0f;
        switch (type)
        {
            case 0:
                // Example for type 0: parameter_a 10 and parameter_b 2 at level 3 give 10 + 2×2 =
                // 14, and level 1 gives the base. Types outside 0–3 return "0".
                result = effectData.parameter_a + (lv - 1) * effectData.parameter_b;
                break;
            case 1:
                result = effectData.parameter_f + (lv - 1) * effectData.parameter_g;
                break;
            case 2:
                result = effectData.parameter_c + (lv - 1) * effectData.parameter_e;
                break;
            case 3:
                result = effectData.skill_cd;
                break;
        }
        return result.ToString();
    }
    #endregion

    #region Mouse Effect
    /// <summary>
    /// 關閉點擊特效 (截圖前)
    /// </summary>
    public void DisableMouseEffect()
    {
        if (m_MouseEffect != null)
        {
            // Does nothing when no effect object is assigned in the Inspector.
            m_MouseEffect.SetActive(false);
        }
    }
    #endregion
}
