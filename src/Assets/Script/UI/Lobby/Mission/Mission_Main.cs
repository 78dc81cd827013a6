/*
 * Drives the mission panel, which has a daily tab and an achievement tab, each listing pooled
 * mission rows built from the server's mission list. Opening the panel loads master tables,
 * localized labels and tab sprites, then the weather-based background, and only then requests the
 * mission list. The panel is revealed through base.In() only once that list arrives. Later list
 * responses, after a claim-all or after regaining focus following a go-to jump, rebuild the
 * current tab instead. The red points on the tab buttons are recomputed from the list on every
 * successful response, and they gate both the claim-all request and the claim button's colour.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 任務主畫面Class
/// </summary>
public class Mission_Main : GamePanel {
    /// <summary>
    /// Tab identifiers that double as keys into the mission list's refresh_type dictionary: "1"
    /// selects daily missions and "2" selects achievements.
    /// </summary>
    public const string DAILYKEY = "1";
    public const string ACHEKEY = "2";
    /// <summary>
    /// Pool tag under which the mission rows are spawned and despawned.
    /// </summary>
    public const string MISSIONOBJ = "MissionObj";

    public ScrollRect missionScrollRect;
    public Slider slider;
    public GameObject mission_obj;
    /// <summary>
    /// Red point child of Daily_Btn; while active it means at least one daily mission has status 1.
    /// </summary>
    private GameObject dailyRedPoint_obj;
    private GameObject acheRedPoint_obj;
    public GameObject Daily_Btn;
    public GameObject Ache_Btn;
    public GameObject oneKeyGetMission_Btn;
    private Image dailyBtn_image;
    private Image acheBtn_image;
    private Sprite tabOn_sprite;
    private Sprite tabOff_sprite;
    private Color tabLight_color;
    private Color tabDark_color;
    private Text dailyBtn_text;
    private Text acheBtn_text;
    /// <summary>
    /// Rows currently spawned for the visible tab; the pool fills and empties this list on every
    /// tab change and on OnOut.
    /// </summary>
    public List<GameObject> missionobj_list;
    public RawImage background_rawImage;
    /// <summary>
    /// Tab key currently shown, either DAILYKEY or ACHEKEY; the claim-all button and list refreshes
    /// act on this tab.
    /// </summary>
    public string nowType;
    /// <summary>
    /// Set through SetCatchGoTo; when true, the next OnFocus refetches the mission list.
    /// </summary>
    private bool isGoTo = false;

    private Dictionary<string, MasterClass.Mission_Data> mission_data;
    private Dictionary<string, MasterClass.Item_Data> master_Item;
    private Dictionary<string, MasterClass.Cmn_Reward_Data> cmn_reward_data;

    /// <summary>
    /// 特殊女孩介紹
    /// </summary>
    private Dictionary<string, MasterClass.Character_Data> character_data;
    /// <summary>
    /// Records which master tables this panel requested, so that Out can hand the same list back to
    /// ResetMasterData.
    /// </summary>
    private List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();

    /// <summary>
    /// 設置需求資料表
    /// </summary>
    private void SetMasterData() {
        mission_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Mission_Data>>(ENUM.MasterData.mission_data , masterDataList);
        cmn_reward_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Cmn_Reward_Data>>(ENUM.MasterData.cmn_reward_data , masterDataList);
        master_Item = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data , masterDataList);
        character_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data , masterDataList);
    }

    /// <summary>
    /// 設置在地化(Form Master Files)
    /// </summary>
    private void SetLocalization() {
        dailyBtn_text.text = Localization.GetString("019000049");
        acheBtn_text.text = Localization.GetString("019000050");
        Utility.GetComponent<Text>(oneKeyGetMission_Btn, "Text").text = Localization.GetString("005000007");
    }

    private void Awake() {
        // The scroll rect and the slider run in opposite directions: scroll position 1 (top)
        // matches slider value 0. Each handler writes the inverse of the other's value.
        missionScrollRect.onValueChanged.AddListener(a => { ChangeScrollPos(); });
        slider.onValueChanged.AddListener(a => { ChangeSliderPos(); });
        EventListener.Get(Daily_Btn).onClick = OnClick;
        EventListener.Get(Ache_Btn).onClick = OnClick;
        EventListener.Get(oneKeyGetMission_Btn).onClick = OnClick;
        dailyBtn_image = Utility.GetComponent<Image>(Daily_Btn, "Bg_Image");
        acheBtn_image = Utility.GetComponent<Image>(Ache_Btn, "Bg_Image");
        dailyBtn_text = Utility.GetComponent<Text>(Daily_Btn, "Tab_Text");//加入文字管理
        acheBtn_text = Utility.GetComponent<Text>(Ache_Btn, "Tab_Text");
        dailyRedPoint_obj = Utility.GetGameObject(Daily_Btn, "RedPoint");
        acheRedPoint_obj = Utility.GetGameObject(Ache_Btn, "RedPoint");
    }

    /// <summary>
    /// 改卷軸滑動時 滑動條的更動
    /// </summary>
    public void ChangeScrollPos() {
        // Example: scrolled three quarters of the way down gives verticalNormalizedPosition 0.25,
        // so the slider value is 0.75.
        slider.value = 1 - missionScrollRect.verticalNormalizedPosition;
    }

    /// <summary>
    /// 改滑動條滑動時 卷軸的更動
    /// </summary>
    public void ChangeSliderPos() {
        missionScrollRect.verticalNormalizedPosition = 1 - slider.value;
    }

    protected override void OnOut() {
        // Returns every spawned row to the pool and drops the background texture and tab sprites
        // so they are not held while the panel is closed.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(MISSIONOBJ , missionobj_list);
        background_rawImage.texture = null;
        tabOn_sprite = null;
        tabOff_sprite = null;
    }

    public override void Out(UnityEngine.Events.UnityAction action) {
        // Releases the master tables listed in masterDataList before the base close runs; In
        // reloads them on the next open.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    public override void In() {
        // Master data and localization come first because the labels and the rows built later read
        // from them.
        SetMasterData();
        SetLocalization();
        tabOn_sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME);
        tabOff_sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME);
        tabLight_color = Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR);
        tabDark_color = Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);

        string _bg_name = MonoBehaviourSingleton<WeatherManager>.Instance.GetBgNameByWeather("lobby_bg"); //天氣狀態判斷
        // The mission list request is chained after the background finishes loading. The "BaseIn"
        // tag tells OnMissionList that this is the first open, so it calls base.In() instead of
        // rebuilding a tab.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(_bg_name, background_rawImage, () => {
            MonoBehaviourSingleton<GameAPI>.Instance.Mission_List(OnMissionList , true , "BaseIn");
        });
    }

    /// <summary>
    /// Shared callback for every mission list request. On failure nothing happens at all, so a
    /// failed first request leaves base.In() uncalled.
    /// </summary>
    private void OnMissionList(bool isSuccess , int errorCode , object mobj) {
        if(isSuccess) {
            CheckRedPoint();
            if(Utility.LoadString(mobj, string.Empty) == "BaseIn") {
                base.In();
            }
            else {
                // Any tag other than "BaseIn", including null from OnFocus and the claim-all tags,
                // rebuilds the currently selected tab from the new data.
                ChangeTab(nowType);
                isGoTo = false;
            }
        }
    }

    public override void OnFocus() {
        if(isGoTo) {
            // Refetches the list when the player comes back after jumping elsewhere, because
            // progress may have changed. The flag is cleared here and again in OnMissionList.
            MonoBehaviourSingleton<GameAPI>.Instance.Mission_List(OnMissionList , true , null);
            isGoTo = false;
        }
    }

    protected override void OnIn() {
        // Every opening starts on the daily tab, scrolled to the top, with the slider synced to
        // that position.
        ChangeTab(DAILYKEY);
        missionScrollRect.verticalNormalizedPosition = 1;
        ChangeScrollPos();
        Daily_Btn.SetActive(true);
        Ache_Btn.SetActive(true);
    }

    public void SetCatchGoTo(bool _flag) {
        isGoTo = _flag;
    }

    private void OnClick(GameObject btn) {
        // The claim-all button plays the common sound effect; both tab buttons play the tab sound.
        string _se_Name = btn == oneKeyGetMission_Btn ? CONST.SE_Common : CONST.SE_Tab;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(_se_Name);

        if(btn == Ache_Btn) {
            ChangeTab(ACHEKEY);
        }
        else if(btn == Daily_Btn) {
            ChangeTab(DAILYKEY);
        }
        else if(btn == oneKeyGetMission_Btn) {
            switch(nowType) {
                case DAILYKEY:
                    // A claim-all request is sent only when the current tab's red point shows at
                    // least one claimable mission; otherwise the click only plays its sound.
                    if(dailyRedPoint_obj.activeSelf) {
                        MonoBehaviourSingleton<GameAPI>.Instance.Mission_Daily_Claim_All(OnMission_Daily_Claim_All , true , null);
                    }
                    break;

                case ACHEKEY:
                    if(acheRedPoint_obj.activeSelf) {
                        MonoBehaviourSingleton<GameAPI>.Instance.Mission_Achievement_Claim_All(OnMission_Achievement_Claim_All , true , null);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 切換Tab頁面
    /// </summary>
    /// <param name="type">頁面類型</param>
    public void ChangeTab(string type) {
        // Rebuilds the row list for one tab. The type must be a key in refresh_type, otherwise the
        // dictionary lookup throws.
        nowType = type;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(MISSIONOBJ , missionobj_list);
        // Rows are named by their position, "0", "1" and so on, in the order the mission
        // dictionary enumerates its keys.
        int _indexStep = 0;

        foreach(string k in MonoBehaviourSingleton<GameAPI>.Instance.GetMission_List().refresh_type[type].mission_data.Keys) {
            GameObject _newObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(MISSIONOBJ , mission_obj , missionobj_list);
            CLASS.MissionInfo _info = new CLASS.MissionInfo(k , type);
            _newObj.name = _indexStep.ToString();
            _newObj.SetActive(true);
            // Each row receives the mission key and tab type plus this panel, which gives the row
            // access back to the panel.
            _newObj.GetComponent<MissionObj>().SetInfo(_info , GetComponent<Mission_Main>() , nowType);
            _indexStep++;
        }

        // A type other than the two keys still builds rows but leaves the tab visuals unchanged.
        switch(type) {
            case DAILYKEY:
                acheBtn_image.sprite = tabOff_sprite;
                acheBtn_text.color = tabDark_color;
                dailyBtn_image.sprite = tabOn_sprite;
                dailyBtn_text.color = tabLight_color;
                // The selected tab moves to sibling index 2 and the other to 0, so the active tab
                // is drawn after and on top of the inactive one.
                Daily_Btn.transform.SetSiblingIndex(2);
                Ache_Btn.transform.SetSiblingIndex(0);
                // The claim-all button is tinted white when the tab has a claimable mission and
                // gray otherwise. This tint is computed from the red point as it stands now.
                Utility.SetColor(oneKeyGetMission_Btn.transform , dailyRedPoint_obj.activeSelf ? Color.white : Color.gray);
                break;

            case ACHEKEY:
                acheBtn_image.sprite = tabOn_sprite;
                acheBtn_text.color = tabLight_color;
                dailyBtn_image.sprite = tabOff_sprite;
                dailyBtn_text.color = tabDark_color;
                Daily_Btn.transform.SetSiblingIndex(0);
                Ache_Btn.transform.SetSiblingIndex(2);
                Utility.SetColor(oneKeyGetMission_Btn.transform , acheRedPoint_obj.activeSelf ? Color.white : Color.gray);
                break;
        }

        // A tab switch always resets the scroll to the top and re-syncs the slider.
        missionScrollRect.verticalNormalizedPosition = 1;
        ChangeScrollPos();
    }

    /// <summary>
    /// 檢查各分頁是否有可領取的任務
    /// </summary>
    public void CheckRedPoint() {
        // Both red points are cleared first, so a tab with no status-1 mission ends up hidden.
        dailyRedPoint_obj.SetActive(false);
        acheRedPoint_obj.SetActive(false);
        foreach(string kRefresh in MonoBehaviourSingleton<GameAPI>.Instance.GetMission_List().refresh_type.Keys) {
            foreach(string kMission in MonoBehaviourSingleton<GameAPI>.Instance.GetMission_List().refresh_type[kRefresh].mission_data.Keys) {
                // Status 1 is the same value Mission_OneSlot treats as COMPLETE, meaning ready to
                // claim.
                if(MonoBehaviourSingleton<GameAPI>.Instance.GetMission_List().refresh_type[kRefresh].mission_data[kMission].status == 1) {
                    if(kRefresh == DAILYKEY) {
                        dailyRedPoint_obj.SetActive(true);
                    }
                    else if(kRefresh == ACHEKEY) {
                        acheRedPoint_obj.SetActive(true);
                    }
                    // Ends only the inner loop: the first claimable mission is enough for that
                    // refresh type, and the scan moves on to the next type. Refresh keys other
                    // than "1" and "2" are scanned but change nothing.
                    break;
                }
            }
        }
    }

    private void OnMission_Daily_Claim_All(bool isSuccess , int errorCode , object userData) {
        if(isSuccess) {
            API.EventLog("Mission" , "1" , "1");
            // The list is refetched with a non-"BaseIn" tag, so OnMissionList recomputes the red
            // points and rebuilds the current tab.
            MonoBehaviourSingleton<GameAPI>.Instance.Mission_List(OnMissionList , true , "OneKey_Daily_Claim_All");
            // Rewards are read from the cached claim-all response and converted one-to-one into
            // ItemInfo entries for the shared obtain popup.
            APIClass.Mission_Daily_Claim_All.Receive_List[] _rewardList = MonoBehaviourSingleton<GameAPI>.Instance.GetMission_Daily_Claim_All().receive_list;
            CLASS.ItemInfo[] _itemList = new CLASS.ItemInfo[_rewardList.Length];
            for(int i = 0; i < _rewardList.Length; i++) {
                _itemList[i] = new CLASS.ItemInfo(_rewardList[i].reward_id , (ENUM.ItemOneSlotType)_rewardList[i].reward_type , _rewardList[i].quantity , _rewardList[i].reward_lv);
            }
            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(_itemList , true , null);
        }
    }

    private void OnMission_Achievement_Claim_All(bool isSuccess , int errorCode , object userData) {
        if(isSuccess) {
            API.EventLog("Mission" , "1" , "1");
            // The same refresh-then-show-rewards flow as the daily claim, but reading the
            // achievement claim-all response.
            MonoBehaviourSingleton<GameAPI>.Instance.Mission_List(OnMissionList , true , "OneKey_Achievement_Claim_All");
            APIClass.Mission_Achievement_Claim_All.Receive_List[] _rewardList = MonoBehaviourSingleton<GameAPI>.Instance.GetMission_Achievement_Claim_All().receive_list;
            CLASS.ItemInfo[] _itemList = new CLASS.ItemInfo[_rewardList.Length];
            for(int i = 0; i < _rewardList.Length; i++) {
                _itemList[i] = new CLASS.ItemInfo(_rewardList[i].reward_id , (ENUM.ItemOneSlotType)_rewardList[i].reward_type , _rewardList[i].quantity , _rewardList[i].reward_lv);
            }
            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(_itemList , true , null);
        }
    }
}
