/*
 * Drives the UserReturn event panel. On opening, it fetches the activity return list and builds
 * one pooled tab per day key. For the selected day it shows type tabs, one pooled mission slot per
 * entry of the selected type, and one reward box per stage reward with a progress bar.
 * m_CurrentTab and m_CurrentTypeTab hold the selection, and changing the day clears the type so
 * the new day's first type key is picked. Mission clicks claim, buy or navigate, then refresh the
 * slot, stage progress and a reward popup. In adds currency listeners, OnOut removes them and
 * despawns pooled objects, and Out releases the master data recorded in resetList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CLASS;
using DG.Tweening;
using ENUM;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel controller. The base GamePanel drives it through In, OnIn, OnOut and Out, and Start and
/// Update run the button wiring and the per-frame countdowns.
/// </summary>
public class UserReturn_Main : GamePanel
{
    public Text titleText;
    public Text boardTitleText;
    public Text quartzText;
    public Text goldText;
    public Text eventTimeLeftText;
    public Text receiveTimeLeftText;
    public Text receiveTimeLeftTitleText;
    public Text eventTimeLeftTitleText;
    /// <summary>
    /// Receives the background image whose URL comes from the activity list. OnOut clears it.
    /// </summary>
    public RawImage bgRawImage;
    public RawImage charRawImage;
    public RawImage charNameRawImage;
    public Image rarityImage;
    /// <summary>
    /// Its fillAmount shows the last stage reward's progress, as computed in RefreshRewardProgress.
    /// </summary>
    public Image barImage;

    /// <summary>
    /// Prefab templates for the pooled day tabs, reward boxes and mission slots. Each is spawned
    /// into one of the three lists below.
    /// </summary>
    public GameObject dayTabObj;
    public GameObject rewardBoxObj;
    public GameObject missionObj;

    public GameObject talkObj;

    public GameObject quartzBtn;
    public GameObject goldBtn;
    public GameObject helpBtn;
    public GameObject backBtn;
    /// <summary>
    /// Fixed set of type-tab objects reused for every day. RefreshTypeTab fills them by index, so a
    /// day must not have more type keys than this array has entries.
    /// </summary>
    public GameObject[] typeTabObjs;

    /// <summary>
    /// Tracks the spawned instances so that DespawnList can return them to the pool under the same
    /// key that was used when they were spawned.
    /// </summary>
    private List<GameObject> m_DayTabObjList = new List<GameObject>();
    private List<GameObject> m_RewardBoxObjList = new List<GameObject>();
    private List<GameObject> m_MissionObjList = new List<GameObject>();

    /// <summary>
    /// Prefix joined with one of the three suffixes below to form a pool key, for example OBJ_NAME
    /// + MISSION_OBJ_NAME. Spawn and despawn must use the identical string.
    /// </summary>
    private const string OBJ_NAME = "UserReturn_Main_";
    private const string DAY_TAB_NAME = "DayTabObj";
    private const string REWARD_BOX_NAME = "RewardBoxObj";
    private const string MISSION_OBJ_NAME = "MissionObj";

    /// <summary>
    /// Mirrors the integer receiving_status of a mission entry. OnClickMission casts the raw value
    /// to this enum, and a status of 3 matches no case, so clicking it only plays the sound.
    /// </summary>
    private enum ButtonReceiveStatus
    {
        Unreceived = 1,
        Other = 2,
        Received = 3
    }

    /// <summary>
    /// Type-tab key compared with m_CurrentTypeTab. Only this tab gets purchase handling and IAP
    /// initialisation.
    /// </summary>
    private const string IAP = "041000181";

    /// <summary>
    /// Key of the selected day in activity_reward_list. It is set only while empty, so it keeps its
    /// value when the panel is opened again.
    /// </summary>
    private string m_CurrentTab;
    /// <summary>
    /// Key of the selected type within the current day. OnClickDayTab clears it so that
    /// RefreshTypeTab selects the first type key.
    /// </summary>
    private string m_CurrentTypeTab;

    private APIClass.Event_Get_Activity_Return_List m_ActivityReturnList;

    /// <summary>
    /// Components are divided by 255 to get Unity's 0 to 1 range, for example 216 / 255f is about
    /// 0.847.
    /// </summary>
    private readonly Color UNSELECTED_TEXT_COLOR = new Color(216 / 255f, 171 / 255f, 148 / 255f);
    private readonly Color SELECTED_TEXT_COLOR = new Color(250 / 255f, 248 / 255f, 217 / 255f);

    private Dictionary<string, MasterClass.Rule_Description_Setting_Data> rule_description_setting;

    /// <summary>
    /// Collects the master data kinds loaded by GetMaster_Data in In, so that Out can reset exactly
    /// those.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

    /// <summary>
    /// Set once the in-app purchase info for the IAP tab has been initialised during this opening.
    /// In resets it, so initialisation happens at most once per opening.
    /// </summary>
    private bool m_InitIOS = false;

    private void Start()
    {
        RegisterButton();
    }

    private void Update()
    {
        // Refreshes both countdown labels every frame.
        CheckTimeLeft();
    }

    public override void In()
    {
        // Type tabs stay hidden until RefreshTypeTab activates only as many tabs as the current
        // day has types.
        foreach (var typeTabObj in typeTabObjs)
        {
            typeTabObj.SetActive(false);
        }

        m_InitIOS = false;

        m_ActivityReturnList = GameAPI.Instance.GetEvent_Get_Activity_Return_List();
        // Must be balanced by UnregisterCurrencyRefresh in OnOut. Otherwise each opening would add
        // another pair of handlers to the GameManager events.
        RegisterCurrencyRefresh();
        AssetBundleManager.Instance.LoadBackground(m_ActivityReturnList.img_url, bgRawImage);

        LanguageCheck();

        // Passing resetList records this master data kind so Out can release it. The dictionary is
        // consulted only by the help button.
        rule_description_setting = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, resetList);

        // Runs after the activity list is cached, because RefreshMainPanel in OnIn reads
        // m_ActivityReturnList.
        base.In();
    }

    protected override void OnIn()
    {
        // Builds the whole panel from the activity list cached in In.
        RefreshMainPanel();
    }

    protected override void OnOut()
    {
        UnregisterCurrencyRefresh();

        // Returns every spawned tab, box and slot to its pool. The next opening can then spawn
        // them again without duplicates.
        PoolManager.Instance.DespawnList(OBJ_NAME + DAY_TAB_NAME, m_DayTabObjList);
        PoolManager.Instance.DespawnList(OBJ_NAME + REWARD_BOX_NAME, m_RewardBoxObjList);
        PoolManager.Instance.DespawnList(OBJ_NAME + MISSION_OBJ_NAME, m_MissionObjList);

        charNameRawImage.texture = null;
        charRawImage.texture = null;
        rarityImage.sprite = null;
        bgRawImage.texture = null;
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Releases the master data kinds added to resetList in In before the base class closes the
        // panel.
        MasterDataManager.Instance.ResetMasterData(resetList);

        base.Out(action);
    }

    private void LanguageCheck()
    {
        eventTimeLeftTitleText.text = Localization.GetString("041000176");
        receiveTimeLeftTitleText.text = Localization.GetString("041000177");
    }

    private void RegisterButton()
    {
        // Each type tab shares OnClickTypeTab, which identifies the clicked tab by reference. All
        // other buttons share OnClick, which compares the object against each field.
        foreach (var typeTabObj in typeTabObjs)
        {
            EventListener.Get(typeTabObj).onClick = OnClickTypeTab;
        }

        EventListener.Get(backBtn).onClick = OnClick;
        EventListener.Get(helpBtn).onClick = OnClick;
        EventListener.Get(goldBtn).onClick = OnClick;
        EventListener.Get(quartzBtn).onClick = OnClick;
        EventListener.Get(charRawImage.gameObject).onClick = OnClick;
    }

    private void RegisterCurrencyRefresh()
    {
        GameManager.Instance.onQuartzRefresh += RefreshQuartz;
        GameManager.Instance.onGoldRefresh += RefreshGold;
    }

    private void UnregisterCurrencyRefresh()
    {
        GameManager.Instance.onQuartzRefresh -= RefreshQuartz;
        GameManager.Instance.onGoldRefresh -= RefreshGold;
    }

    private void RefreshQuartz()
    {
        // Currency events may fire while the panel is closed. This guard skips the text update
        // then.
        if (!this.IsIn)
            return;

        quartzText.text = DataManager.Instance.GetPlayerTotalQuartz().ToString();
    }

    private void RefreshGold()
    {
        if (!this.IsIn)
            return;

        goldText.text = GameAPI.Instance.GetPlayer_Me().user_data.gold.ToString();
    }

    private void RefreshMainPanel()
    {
        // banner_title is a localisation key, not display text.
        titleText.text = Localization.GetString(m_ActivityReturnList.banner_title);

        RefreshGold();
        RefreshQuartz();
        LoadCharacter();
        // Also builds type tabs, missions, the board title and the reward boxes, so it must run
        // after the activity list is cached.
        CreateDayTabs();
    }

    /// <summary>
    /// Refreshes day tabs, type tabs (which rebuilds missions) and reward box progress from the
    /// current data, without spawning new tabs.
    /// </summary>
    private void Refresh()
    {
        RefreshDayTab();
        RefreshTypeTab();
        RefreshRewardProgress();
    }

    private void LoadCharacter()
    {
        // Loads a fixed character id for the portrait, its name image and its rarity sprite.
        AssetBundleManager.Instance.LoadCharacter("153", charRawImage);
        AssetBundleManager.Instance.LoadCharacterName("153", charNameRawImage, delegate
        {
            // Resizes the name image to its texture only after the asynchronous load has finished.
            charNameRawImage.SetNativeSize();
        });
        rarityImage.sprite = SpriteManager.Instance.GetTalentImage("153");
    }

    private void RefreshTypeTab()
    {
        var index = 0;

        // Throws if m_CurrentTab is not a key of activity_reward_list, so CreateDayTabs must have
        // set it first.
        var activityRewardList = m_ActivityReturnList.activity_reward_list[m_CurrentTab];

        foreach (var typeKey in activityRewardList.type_list.Keys)
        {
            // With no type selected, the first key in the dictionary's enumeration becomes the
            // selection before its tab is drawn.
            if (string.IsNullOrEmpty(m_CurrentTypeTab))
            {
                m_CurrentTypeTab = typeKey;
            }

            var isRedPoint = false;
            // A type shows a red point as soon as any of its entries has receiving_status 1, the
            // Unreceived value.
            foreach (var innerKey in activityRewardList.type_list[typeKey].Keys)
            {
                if (activityRewardList.type_list[typeKey][innerKey].receiving_status != 1)
                    continue;

                isRedPoint = true;
                break;
            }

            var dayTab = typeTabObjs[index];
            // The tab is renamed to its type key so that OnClickTypeTab can read the selection
            // back from the object name.
            dayTab.name = typeKey;
            dayTab.GetGameObject("RedPoint_Image").SetActive(isRedPoint);

            dayTab.GetComponent<Text>("Text").text = Localization.GetString(typeKey);

            var isSelectCurrent = typeKey.Equals(m_CurrentTypeTab);

            var spriteName = isSelectCurrent ? CONST.TAB_V_ON_SPRITE_NAME : CONST.TAB_V_OFF_SPRITE_NAME;
            dayTab.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(spriteName);

            var textColor = isSelectCurrent ? SELECTED_TEXT_COLOR : UNSELECTED_TEXT_COLOR;
            dayTab.GetComponent<Text>("Text").color = textColor;

            index++;
        }

        // Activates tabs 0 to Count-1 and hides the rest. For example, with 2 type keys and 4
        // tabs, tabs 2 and 3 are hidden.
        for (var i = 0; i < typeTabObjs.Length; i++)
        {
            var isActive = i < activityRewardList.type_list.Count;
            typeTabObjs[i].SetActive(isActive);
        }

        // Rebuilds the mission list for the newly selected type.
        RefreshMission();
    }

    private void OnClickTypeTab(GameObject obj)
    {
        foreach (var typeTabObj in typeTabObjs)
        {
            if (obj != typeTabObj)
                continue;

            var dayTabText = typeTabObj.name;

            // Clicking the already selected tab does nothing, so no sound plays and no rebuild
            // happens.
            if (m_CurrentTypeTab.Equals(dayTabText))
                return;

            AudioManager.Instance.PlayEffect("sys_ui_con02");

            m_CurrentTypeTab = dayTabText;
            RefreshTypeTab();
        }
    }

    private void RefreshMission()
    {
        // Missions are built directly unless this is the IAP tab with purchase info not yet
        // initialised.
        if (!m_CurrentTypeTab.Equals(IAP) || m_InitIOS)
        {
            CreateMission();
            return;
        }

        var hasPurchase = false;
        var activityTypeList = m_ActivityReturnList.activity_reward_list[m_CurrentTab].type_list[m_CurrentTypeTab];
        foreach (var innerKey in activityTypeList.Keys)
        {
            // Only entries of type 2 need purchase info. OnClickMission routes type 2 to
            // GameManager.Purchase.
            if (activityTypeList[innerKey].type != 2)
                continue;

            hasPurchase = true;
            break;
        }

        if (!hasPurchase)
        {
            CreateMission();
            return;
        }

        // Missions are created only once the product info callback runs. m_InitIOS then makes
        // later visits to this tab skip the initialisation.
        GameManager.Instance.InitIAPInfo(m_ActivityReturnList.product_id_list, delegate
        {
            m_InitIOS = true;
            CreateMission();
        });
    }

    private void CreateMission()
    {
        // Clears the previous type's slots before spawning, so switching tabs never stacks old and
        // new entries.
        PoolManager.Instance.DespawnList(OBJ_NAME + MISSION_OBJ_NAME, m_MissionObjList);

        var activityRewardList = m_ActivityReturnList.activity_reward_list[m_CurrentTab];

        var activityTypeList = activityRewardList.type_list[m_CurrentTypeTab];

        foreach (var innerKey in activityTypeList.Keys)
        {
            var obj = PoolManager.Instance.SpawnInList(OBJ_NAME + MISSION_OBJ_NAME, missionObj, m_MissionObjList);
            var oneSlot = obj.GetComponent<UserReturn_OneSlot>();

            // Each slot receives the day, type and entry keys. OnClickMission later reads its
            // TypeList and Activity from the slot.
            oneSlot.SetInfo(m_CurrentTab, m_CurrentTypeTab, innerKey);

            // All confirm buttons share OnClickMission, which finds the owning slot by comparing
            // confirmObj.
            EventListenerScroll.Get(oneSlot.confirmObj).onClick = OnClickMission;
            obj.SetActive(true);
        }
    }

    private void OnClickMission(GameObject obj)
    {
        // Finds the slot whose confirm button was clicked and handles it by its receiving_status
        // and type.
        foreach (var missionObj in m_MissionObjList)
        {
            var oneSlot = missionObj.GetComponent<UserReturn_OneSlot>();

            if (oneSlot.confirmObj != obj)
                continue;

            AudioManager.Instance.PlayEffect("sys_ui_con02");

            var typeList = oneSlot.TypeList;

            switch ((ButtonReceiveStatus)typeList.receiving_status)
            {
                case ButtonReceiveStatus.Unreceived:
                    {
                        // 直接領
                        GameAPI.Instance.Event_Activity_Return_Receive(oneSlot.Activity, delegate (bool isSuccess, int errorCode, object userData)
                  {
                      // On failure nothing is refreshed. On success the rewards shown come from
                      // the server's receive response.
                      if (isSuccess)
                      {
                          oneSlot.Refresh();

                          var rewardList = GameAPI.Instance.GetEvent_Activity_Return_Receive().receive_list;
                          ShowReward(rewardList);
                      }
                  });
                        break;
                    }
                case ButtonReceiveStatus.Other:
                    {
                        // Completed entries are blocked once the activity end time has passed, and
                        // only a toast is shown.
                        var item = GameManager.Instance.CheckTimeLeft(GameAPI.Instance.GetEvent_Get_Activity_Return_List().activity_end_at);

                        if (item.timeOut)
                        {
                            PanelManager.Instance.ShowToastMessage(Localization.GetString("3107"));
                            return;
                        }

                        if (m_CurrentTypeTab.Equals(IAP))
                        {
                            switch (typeList.type)
                            {
                                case 1:
                                    {
                                        var totalQuartz = DataManager.Instance.GetPlayerTotalQuartz();

                                        // finish_values is used as the quartz cost. For example,
                                        // with 500 needed and 620 owned the claim goes ahead; with
                                        // 300 owned the buy-quartz message appears instead.
                                        var needQuartz = typeList.finish_values;

                                        if (totalQuartz >= needQuartz)
                                        {
                                            // 直接領
                                            GameAPI.Instance.Event_Activity_Return_Receive(oneSlot.Activity, delegate (bool isSuccess, int errorCode, object userData)
                                      {
                                          if (!isSuccess)
                                              return;

                                          // Each successful quartz or purchase claim adds one to
                                          // every stage reward, then redraws the boxes and bar
                                          // from m_ActivityReturnList.
                                          AddProgressStatus();
                                          RefreshRewardProgress();

                                          oneSlot.Refresh();

                                          var rewardList = GameAPI.Instance.GetEvent_Activity_Return_Receive().receive_list;
                                          ShowReward(rewardList);
                                      });
                                        }
                                        else
                                        {
                                            // 顯示 購買欽石
                                            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"),
                                             MessageType.GotoBuyQuartz);
                                        }
                                        break;
                                    }
                                case 2:
                                    {
                                        // IAP
                                        var activityId = GameAPI.Instance.GetEvent_Get_Activity_Return_List().activity_id.ToString();
                                        var activityType = GameAPI.Instance.GetEvent_Get_Activity_Return_List().activity_type.ToString();

                                        GameManager.Instance.Purchase(3, activityId, activityType, typeList.id, typeList.product_id, delegate
                                        {
                                            AddProgressStatus();
                                            RefreshRewardProgress();

                                            oneSlot.Refresh();

                                            // Unlike the direct claims, the popup here is built
                                            // from the slot's own reward_list, not from a server
                                            // receive response.
                                            var itemList = new ItemInfo[typeList.reward_list.Length];
                                            for (var i = 0; i < typeList.reward_list.Length; i++)
                                            {
                                                var rewardList = typeList.reward_list[i];
                                                itemList[i] = new ItemInfo(rewardList.reward_id, (ItemOneSlotType)rewardList.reward_type, rewardList.quantity, rewardList.reward_lv);
                                            }

                                            GameManager.Instance.ShowCommonObtain(itemList);
                                        });
                                        break;
                                    }
                                default:
                                    {
                                        // 移動
                                        GameManager.Instance.MoveByTypeAndValue(typeList.movetype, typeList.movevalue);
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            // 移動
                            GameManager.Instance.MoveByTypeAndValue(typeList.movetype, typeList.movevalue);
                        }

                        break;
                    }
            }
        }
    }

    private void CheckTimeLeft()
    {
        if (m_ActivityReturnList != null)
        {
            // An end time of 0 leaves its label unchanged.
            if (m_ActivityReturnList.activity_end_at != 0)
            {
                var activityEndTimeLeftInfo = GameManager.Instance.CheckTimeLeft(m_ActivityReturnList.activity_end_at);
                eventTimeLeftText.text = activityEndTimeLeftInfo.displayString;
            }

            if (m_ActivityReturnList.activity_receiving_end_at != 0)
            {
                var receivedEndTimeLeftInfo = GameManager.Instance.CheckTimeLeft(m_ActivityReturnList.activity_receiving_end_at);
                receiveTimeLeftText.text = receivedEndTimeLeftInfo.displayString;
            }
        }
    }

    private void AddProgressStatus()
    {
        // Increments now_values on the stage rewards of the list the getter returns.
        // RefreshRewardProgress reads m_ActivityReturnList, which In took from the same getter.
        foreach (var innerKey in GameAPI.Instance.GetEvent_Get_Activity_Return_List().stage_reward.Keys)
        {
            GameAPI.Instance.GetEvent_Get_Activity_Return_List().stage_reward[innerKey].now_values++;
        }
    }

    private void ShowReward(APIClass.Event_Activity_Return_Receive.Receive_List[] receivedList)
    {
        // Converts each received entry into an ItemInfo with the same id, type, quantity and
        // level, in the same order, for the shared obtain popup.
        var itemList = new ItemInfo[receivedList.Length];
        for (var i = 0; i < receivedList.Length; i++)
        {
            var rewardList = receivedList[i];
            itemList[i] = new ItemInfo(rewardList.reward_id, (ItemOneSlotType)rewardList.reward_type, rewardList.quantity, rewardList.reward_lv);
        }

        GameManager.Instance.ShowCommonObtain(itemList);
    }

    private void CreateDayTabs()
    {
        foreach (var key in m_ActivityReturnList.activity_reward_list.Keys)
        {
            // The first day key in enumeration order becomes the selection only if none is kept
            // from an earlier opening.
            if (string.IsNullOrEmpty(m_CurrentTab))
            {
                m_CurrentTab = key;
            }

            var obj = PoolManager.Instance.SpawnInList(OBJ_NAME + DAY_TAB_NAME, dayTabObj, m_DayTabObjList);
            // The day key is passed to the localised format string as its argument.
            obj.GetComponent<Text>("Text").text = Localization.GetString("041000011", key);
            // The object name holds the day key. RefreshDayTab and OnClickDayTab look the day up
            // through it.
            obj.name = key;

            // Locked days show a lock icon, and OnClickDayTab refuses to select them.
            obj.GetGameObject("Lock_Image").SetActive(m_ActivityReturnList.activity_reward_list[key].onlock);

            EventListenerScroll.Get(obj).onClick = OnClickDayTab;
            obj.SetActive(true);
        }

        // Order matters: day tabs need m_CurrentTab, and RefreshTypeTab needs it too and in turn
        // builds the missions. CreateRewardBoxes then spawns the boxes and draws their progress.
        RefreshDayTab();
        RefreshTypeTab();
        ChangeBoardTitleText();
        CreateRewardBoxes();
    }

    private void RefreshDayTab()
    {
        foreach (var dayTabObj in m_DayTabObjList)
        {
            var text = dayTabObj.name;

            // Selected and unselected tabs differ in both sprite and text colour.
            var isSelectCurrent = text.Equals(m_CurrentTab);

            var image = dayTabObj.GetComponent<Image>("Image");
            var spriteName = isSelectCurrent ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME;
            image.sprite = SpriteManager.Instance.LoadSprite(spriteName);

            var dayText = dayTabObj.GetComponent<Text>("Text");
            var textColor = isSelectCurrent ? SELECTED_TEXT_COLOR : UNSELECTED_TEXT_COLOR;
            dayText.color = textColor;

            // 紅點
            var isRedPoint = false;

            var activityRewardList = m_ActivityReturnList.activity_reward_list[text];
            // A day shows a red point if any entry of any of its types has receiving_status 1.
            // Both loops stop at the first match.
            foreach (var activityKey in activityRewardList.type_list.Keys)
            {
                foreach (var innerKey in activityRewardList.type_list[activityKey].Keys)
                {
                    if (activityRewardList.type_list[activityKey][innerKey].receiving_status != 1)
                        continue;

                    isRedPoint = true;
                    break;
                }

                if (isRedPoint)
                    break;
            }

            dayTabObj.GetGameObject("RedPoint_Image").SetActive(isRedPoint);
        }
    }

    private void OnClickDayTab(GameObject obj)
    {
        foreach (var dayTabObj in m_DayTabObjList)
        {
            if (obj != dayTabObj)
                continue;

            var dayTabText = dayTabObj.name;

            // Locked days and the already selected day are ignored.
            if (m_ActivityReturnList.activity_reward_list[dayTabText].onlock || m_CurrentTab.Equals(dayTabText))
                return;

            AudioManager.Instance.PlayEffect("sys_ui_con02");

            m_CurrentTab = dayTabText;

            // Cleared so that RefreshTypeTab picks the new day's first type key. Without this, a
            // type key from the old day could be looked up in the new day's type_list.
            m_CurrentTypeTab = string.Empty;

            RefreshDayTab();
            RefreshTypeTab();
            ChangeBoardTitleText();
            break;
        }
    }

    private void ChangeBoardTitleText()
    {
        var boardTitleText = string.Empty;
        // Maps day keys "1" to "7" to title localisation keys. Any other day key leaves
        // boardTitleText empty.
        switch (m_CurrentTab)
        {
            case "1":
                {
                    boardTitleText = "041000189";
                    break;
                }
            case "2":
                {
                    boardTitleText = "041000190";
                    break;
                }
            case "3":
                {
                    boardTitleText = "041000191";
                    break;
                }
            case "4":
                {
                    boardTitleText = "041000192";
                    break;
                }
            case "5":
                {
                    boardTitleText = "041000193";
                    break;
                }
            case "6":
                {
                    boardTitleText = "041000194";
                    break;
                }
            case "7":
                {
                    boardTitleText = "041000195";
                    break;
                }
        }

        this.boardTitleText.text = Localization.GetString(boardTitleText);
    }

    private void CreateRewardBoxes()
    {
        foreach (var key in m_ActivityReturnList.stage_reward.Keys)
        {
            // One box per stage reward key. The object name stores the key for
            // RefreshRewardProgress and for the popup opened by OnClickRewardBox.
            var obj = PoolManager.Instance.SpawnInList(OBJ_NAME + REWARD_BOX_NAME, rewardBoxObj, m_RewardBoxObjList);
            obj.name = key;

            EventListener.Get(obj).onClick = OnClickRewardBox;
            obj.SetActive(true);
        }

        RefreshRewardProgress();
    }

    private void RefreshRewardProgress()
    {
        foreach (var rewardBoxObj in m_RewardBoxObjList)
        {
            var text = rewardBoxObj.name;

            // 修改獎勵盒的img
            var spriteName = string.Empty;
            // 顯示紅點
            var isReddot = false;
            // 文字顏色
            var textColor = "FFFFFFFF";

            var stageReward = m_ActivityReturnList.stage_reward[text];

            // Status 3 shows the finished sprite. Otherwise the box turns on with a red point and
            // yellow count once now_values reaches finish_values, and stays off below that.
            if (stageReward.receiving_status == 3)
            {
                spriteName = "story_button_starpoint10_over";
            }
            else
            {
                if (stageReward.now_values >= stageReward.finish_values)
                {
                    spriteName = "story_button_starpoint10_on";
                    isReddot = true;
                    textColor = "FAFA3C";
                }
                else
                {
                    spriteName = "story_button_starpoint10_off";
                }
            }

            var image = rewardBoxObj.GetComponent<Image>("Image");

            // Reloads the sprite only when it differs by name, so unchanged boxes are not reloaded
            // on every refresh.
            if (image.sprite == null || !image.sprite.name.Equals(spriteName))
            {
                image.sprite = SpriteManager.Instance.LoadSprite(spriteName);
            }

            rewardBoxObj.GetGameObject("RedPoint_Image").SetActive(isReddot);
            // For example, now 5 and finish 5 yield a yellow "5" followed by a white "/5".
            rewardBoxObj.GetComponent<Text>("Condition_Text").text = string.Format("<color=#{0}>{1}</color>" + "<color=#FFFFFF>/{2}</color>",
               textColor, stageReward.now_values, stageReward.finish_values);
        }

        // The bar uses the last stage reward in dictionary enumeration order, so stage_reward must
        // have at least one entry. For example, 3 of 7 fills 3 / 7, about 0.43.
        var lastProgress = m_ActivityReturnList.stage_reward.ElementAt(m_ActivityReturnList.stage_reward.Count - 1).Value;

        // Cast to float so that the division gives a fraction instead of an integer quotient.
        float now_value = lastProgress.now_values;
        float finish_value = lastProgress.finish_values;

        barImage.fillAmount = now_value / finish_value;
    }

    private void OnClickRewardBox(GameObject obj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        var text = obj.name;

        // After the popup confirms, the boxes are redrawn to show the updated receiving status.
        UnityEngine.Events.UnityAction confirmAction = delegate
        {
            RefreshRewardProgress();
        };

        // The clicked box's name, which is its stage reward key, identifies the reward for the
        // popup.
        PanelManager.Instance.SetPopPanelInfo(PopPanelType.EventFlowerCardRewardBoxConfirm, string.Empty, text, confirmAction, 2);

        PanelManager.Instance.ShowPopPanel(PopPanelType.EventFlowerCardRewardBoxConfirm);
    }

    private void OnClick(GameObject obj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");

        if (obj == helpBtn)
        {
            // Prefers the tutorial popup when rule description data exists for this panel type.
            // Otherwise it shows the activity's own help text.
            if (rule_description_setting.ContainsKey(GamePanelType.UserReturn.ToString()))
            {
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.Tutorials, GamePanelType.UserReturn);
                PanelManager.Instance.ShowPopPanel(PopPanelType.Tutorials);
                return;
            }

            PanelManager.Instance.SetPopPanelInfo(PopPanelType.Information, m_ActivityReturnList.help);
            PanelManager.Instance.ShowPopPanel(PopPanelType.Information);
        }
        else if (obj == backBtn)
        {
            PanelManager.Instance.ShowPreviousPanel();
        }
        else if (obj == goldBtn)
        {
            PanelManager.Instance.ShowPopPanel(PopPanelType.BuyGold);
        }
        else if (obj == quartzBtn)
        {
            PanelManager.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.IAP);
            PanelManager.Instance.ShowPanel(GamePanelType.IAP);
        }
        else if (obj == charNameRawImage.gameObject)
        {
            // Picks one of two talk lines at random. The integer Random.Range excludes its upper
            // bound, so val is 0 or 1.
            string[] Talk = {"041000158",
            "041000159",
            };
            int val = UnityEngine.Random.Range(0, Talk.Length);
            ShowTalkingBubble(talkObj, Talk[val]);
        }
    }
    /// <summary>
    /// Holds the running talk bubble animation so that a new click can end it before starting
    /// another.
    /// </summary>
    private Sequence m_Sequence;

    /// <summary>
    /// Show角色 頭上的對話
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="text"></param>
    private void ShowTalkingBubble(GameObject obj, string text)
    {
        // Completes and kills the previous animation, so its closing callbacks run before a new
        // bubble starts.
        m_Sequence.Kill(true);
        m_Sequence = DOTween.Sequence();
        // Scales to zero instantly, then activates the bubble and sets the text. It grows over 0.5
        // s, holds for 3 s, shrinks over 0.5 s and deactivates, about 4 s in all.
        m_Sequence.Append(obj.transform.DOScale(new Vector3(0, 0, 0), 0))
        .AppendCallback(() =>
        {
            obj.SetActive(true);
            obj.GetComponent<Text>("TalkBubble_Text").text = Localization.GetString(text);
        })
        .Append(obj.transform.DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBack))
        .AppendInterval(3)
        .Append(obj.transform.DOScale(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.InBack))
        .AppendCallback(() =>
        {
            obj.SetActive(false);
        });
    }


}
