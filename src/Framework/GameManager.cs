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
    private const string MENU_SCENE = "Menu";
    private const string LANGUAGE = "zh-TW";

    public static bool IsQuitting { get; private set; }

    #region Refresh Event
    public UnityAction onQuartzRefresh;
    public UnityAction onGoldRefresh;
    public UnityAction onApRefresh;
    public UnityAction onGuildCoinRefresh;
    public UnityAction onRoomRefresh;
    public UnityAction onPlayerLevelRefresh;
    public UnityAction onPlayerExpRefresh;
    public UnityAction<string> onStamina;

    // 返回鍵 (Member_Top的Back按鈕) 有設定時取代上一頁
    public UnityAction onBack;
    #endregion

    private UnityAction m_SceneAction;
    private ENUM.GamePanelType m_SceneTargetPanel = ENUM.GamePanelType.GameLobby;

    // 上次通知的玩家數值
    private int m_LastGold = -1;
    private int m_LastQuartz = -1;
    private int m_LastAp = -1;
    private int m_LastApMax = -1;
    private int m_LastGuildGold = -1;
    private int m_LastLevel = -1;
    private int m_LastExp = -1;
    private string m_LastStaminaText;

    // 商店刷新紅點的計時器
    private const string SHOP_STORE_TIMEKEY = "SHOP_STORE_TIMEKEY";
    private long m_ShopStoreRefreshTime;

    // 神獸每升一級 / 每升一品階, 屬性值增加基礎值的比例
    private const float MYTH_MONSTER_LV_RATE = 0.1f;
    private const float MYTH_MONSTER_QUALITY_RATE = 0.1f;

    public class PlayerExpLvData
    {
        public int oldLv;
        public int oldExp;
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
    private bool m_ShouldCheckBL = true;

    public string FirebaseToken { get; set; }

    /// <summary>
    /// 0: iPhone, 1: 其他
    /// </summary>
    public int Device
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? 0 : 1; }
    }

    public string Language
    {
        get { return LANGUAGE; }
    }

    #region Unity Function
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
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// 回到Menu場景後要執行的動作與顯示的面板
    /// </summary>
    public void SetSceneAction(UnityAction action, ENUM.GamePanelType type)
    {
        m_SceneAction = action;
        m_SceneTargetPanel = type;
    }

    public void LoadScenes(string sceneName)
    {
        StartCoroutine(LoadScene(sceneName));
    }

    public IEnumerator LoadScene(string sceneName)
    {
        SetButtonLock(true);
        MonoBehaviourSingleton<GamePanelManager>.Instance.CloseAllPopup();
        MonoBehaviourSingleton<PanelManager>.Instance.Clear();

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        SetButtonLock(false);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != MENU_SCENE)
        {
            return;
        }

        UnityAction action = m_SceneAction;
        ENUM.GamePanelType type = m_SceneTargetPanel;
        m_SceneAction = null;
        m_SceneTargetPanel = ENUM.GamePanelType.GameLobby;

        if (action != null)
        {
            action();
        }
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(type, 0f);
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
            EventSystem.current.enabled = !isLock;
        }
    }

    /// <summary>
    /// 返回鍵: 有彈出視窗時先關閉最上層的彈出視窗
    /// </summary>
    public void BackButton()
    {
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
        MonoBehaviourSingleton<DataManager>.Instance.commonObtainItemInfoArray = items;
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.CommonObtain, refreshLocalPlayerItemData, action);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.CommonObtain);
    }

    public void ShowCommonObtain(List<CLASS.ItemInfo> items, bool refreshLocalPlayerItemData = false, UnityAction action = null)
    {
        ShowCommonObtain(items.ToArray(), refreshLocalPlayerItemData, action);
    }

    public void ShowCommonObtain(CLASS.ItemInfo item, bool refreshLocalPlayerItemData = false, UnityAction action = null)
    {
        ShowCommonObtain(new CLASS.ItemInfo[] { item }, refreshLocalPlayerItemData, action);
    }

    /// <summary>
    /// 距離結束時間(時間戳記)還剩多久
    /// </summary>
    public CLASS.TimeLeftInfo CheckTimeLeft(long endTimestamp, bool showSeconds = false)
    {
        long seconds = endTimestamp - Utility.GetUtcTimestamp();
        CLASS.TimeLeftInfo info = new CLASS.TimeLeftInfo();
        info.timeOut = seconds <= 0;

        TimeSpan span = TimeSpan.FromSeconds(Math.Max(0L, seconds));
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
        return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= GetActiveLv(type);
    }

    /// <summary>
    /// 功能按鈕: 已開放則點擊執行onClick, 未開放則變灰並提示開放等級(messageKey). 回傳開放等級 (排序用)
    /// </summary>
    public int CheckUIActive(GameObject button, EventListener.VoidDelegate onClick, ENUM.UI_ACTIVE_TYPE type, string messageKey)
    {
        int activeLv = GetActiveLv(type);
        if (UIAchieveActiveLv(type))
        {
            Utility.SetColor(button.transform, Color.white);
            EventListener.Get(button).onClick = onClick;
        }
        else
        {
            Utility.SetColor(button.transform, Color.gray);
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
        return data[((int)type).ToString()].act_lv;
    }
    #endregion

    #region Lobby
    /// <summary>
    /// 取得大廳圖示列表後執行action
    /// </summary>
    public void GetEvent_Lobby_Icon_List(UnityAction action)
    {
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
        return Utility.StringCheck(list) && System.Array.IndexOf(list.Split(','), value) >= 0;
    }
    #endregion

    #region Text
    /// <summary>
    /// 文字的位元組數(UTF-8)不超過maxBytes
    /// </summary>
    public bool CheckTextBytes(string text, int maxBytes)
    {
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
                rawImage.texture = null;
            }
        }
        if (isUnloadUnusedAsset)
        {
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
        APIClass.Player_Me playerMe = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        if (playerMe == null || playerMe.user_data == null)
        {
            return;
        }
        APIClass.Player_Me.User_Data data = playerMe.user_data;

        if (Changed(ref m_LastGold, data.gold) && onGoldRefresh != null) onGoldRefresh();
        if ((Changed(ref m_LastAp, data.ap) | Changed(ref m_LastApMax, data.ap_max)) && onApRefresh != null) onApRefresh();
        if (Changed(ref m_LastGuildGold, data.guild_gold) && onGuildCoinRefresh != null) onGuildCoinRefresh();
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
        if (Changed(ref m_LastQuartz, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz()) && onQuartzRefresh != null) onQuartzRefresh();

        string staminaText = string.Empty;
        float interval = Utility.GetTimerInterval(CONST.APTIMEKEY);
        if (data.ap < data.ap_max && interval > 0f && data.ap_restore_sec > 0)
        {
            TimeSpan span = Utility.GetCountdownTimeSpan(interval % data.ap_restore_sec);
            staminaText = span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
        }
        if (staminaText != m_LastStaminaText)
        {
            m_LastStaminaText = staminaText;
            if (onStamina != null) onStamina(staminaText);
        }
    }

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
        if (refreshTime <= now)
        {
            return;
        }
        if (m_ShopStoreRefreshTime <= now || refreshTime < m_ShopStoreRefreshTime)
        {
            m_ShopStoreRefreshTime = refreshTime;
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
        return baseValue * (1f + Mathf.Max(0, lv - 1) * MYTH_MONSTER_LV_RATE) * (1f + Mathf.Max(0, qualityLv) * MYTH_MONSTER_QUALITY_RATE);
    }
    #endregion
}
