/*
 * Runs a seven-day event panel in two modes: a selection panel where the player turns three
 * character cards and confirms one, and a main panel with day tabs, type tabs, pooled mission
 * slots, stage reward boxes and a progress bar. In fetches master data, subscribes to currency
 * events and loads the background; the load callback starts SetUI, which picks the mode from the
 * server's is_choose flag. Every read of event data goes through the sevenDaysData property, so
 * each refresh of the API cache shows up at once. Pooled objects are tracked in three tag/list
 * pairs and returned to the pool by Reset when OnOut runs.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ElneRo;
using Spine.Unity;
using UnityEngine.UI;
using UnityEngine.Events;
using ENUM;
using APIClass;
using MasterClass;
using Random = UnityEngine.Random;

public class SevenDays_Main : GamePanel
{
    #region Defint variable_:
    [Header("Game Object_:")]
    public GameObject selectPenelObj;
    public GameObject mainPanelObj;
    public GameObject goldBtnObj;
    public Text goldText;
    public GameObject quartzBtnObj;
    public Text quartzText;
    public Text titleText;
    public GameObject helpBtnObj;
    public Text eventTimeLeftTitleText;
    public Text eventTimeLeftText;
    public Text receiveTimeLeftTitleText;
    public Text receiveTimeLeftText;
    public Text boardTitleText;
    public Image barImage;
    public GameObject rewardBoxObj;
    /// <summary>
    /// Reward box objects taken from the pool under the tag below; the list is what DespawnList
    /// hands back in Reset, and RefreshProgressAndBoxStatus walks it.
    /// </summary>
    private List<GameObject> m_EventSevenDaysRewardObjList = new List<GameObject>();
    readonly string EVENT_SEVEN_DAYS_REWARD_BOX_ONESLOT_OBJECT_TAG = "EVENT_SEVEN_DAYS_REWARD_BOX_ONESLOT_OBJECT_TAG";
    public GameObject tabObj;
    /// <summary>
    /// Day tab objects spawned by CreateDayTabs; each object's name is its day key, which later
    /// lookups into activity_reward_list rely on.
    /// </summary>
    private List<GameObject> m_EventSevenDaysTabObjList = new List<GameObject>();
    readonly string EVENT_SEVEN_DAYS_TAB_ONESLOT_OBJECT_TAG = "EVENT_SEVEN_DAYS_TAB_ONESLOT_OBJECT_TAG";
    public GameObject missionObj;
    /// <summary>
    /// Mission slots for the selected day and type; CreateMissionList returns them all to the pool
    /// before spawning new ones.
    /// </summary>
    private List<GameObject> m_EventSevenDaysMissionObjList = new List<GameObject>();
    readonly string EVENT_SEVEN_DAYS_MISSION_ONESLOT_OBJECT_TAG = "EVENT_SEVEN_DAYS_MISSION_ONESLOT_OBJECT_TAG";
    /// <summary>
    /// A fixed set of type tabs reused for every day: RefreshTypeList renames them to the type keys
    /// of the chosen day, so a day must have no more type keys than this array has entries.
    /// </summary>
    public GameObject[] typeTabArray;
    public RawImage charRawImage;
    public SkeletonGraphic charSpine;
    public Image rarityImage;
    public RawImage charNameRawImage;
    public GameObject detailBtnObj;
    public GameObject changeBtnObj;

    public SkeletonGraphic unit_spine;
    /// <summary>
    /// Target local positions for the card carousel; the card tweened into slot 0 is also scaled to
    /// 1, while the card sent to slots 1 or 2 is scaled to 0.4.
    /// </summary>
    public GameObject[] card_pos;
    /// <summary>
    /// The three selection cards, kept in the same order as card; after each turn, index 0 holds
    /// the card whose unit id is card[0].
    /// </summary>
    public GameObject[] test_card;
    public GameObject check_btn;
    public GameObject right_btn;
    public GameObject left_btn;
    public GameObject unit_title_obj;
    public GameObject[] skill_obj;
    public GameObject cv_btn;
    public GameObject detail_btn;
    public GameObject back_button;
    public GameObject talk_obj;
    public GameObject select_tips;

    #endregion

    #region Define param_:

    private string now_card;
    /// <summary>
    /// Unit ids of the selectable cards, replaced by the server's unit_list in SetUI; card[0] is
    /// the current choice and is used by SetCharInfo, the choose request, the voice button and the
    /// skill popup.
    /// </summary>
    private string[] card = new string[3];
    /// <summary>
    /// Set once a character is chosen, either from the server flag or the moment the check button
    /// is pressed; Out uses it to pick the animated exit, and it stops a second choose request.
    /// </summary>
    private bool is_choosed;
    /// <summary>
    /// Controls the tab click sound. RefreshMainPanel sets it only after its own automatic tab
    /// selection, so that first selection is silent; Reset does not clear it.
    /// </summary>
    private bool isOnIn;
    /// <summary>
    /// Every GetMaster_Data call adds to this list, and Out passes it to ResetMasterData to release
    /// what the panel loaded.
    /// </summary>
    List<MasterData> resetList = new List<MasterData>();
    private Dictionary<string, Rule_Description_Setting_Data> rule_description_setting;
    private Dictionary<string, Char_Skill_Data> char_skill_data;
    private Dictionary<string, Character_Data> character_data;
    private Dictionary<string, Char_Info_Data> char_info_data;
    private Dictionary<string, Char_Intimacy_Data> char_intimacy_data;
    private Dictionary<string, Skill_Data> skill_data;
    private Game_Settings_Table_Data game_setting_table_data;

    public Text left_title_text;
    public Text righ_title_text;
    public Text cv_text;
    public Text story_text;

    public RawImage bg_rawImage;

    private GameObject targetDayTabObj;
    private GameObject targetTypeTabObj;

    public Animation mainPanel_animation;

    private Sequence move_sequence;
    private Sequence show_text_sequence;

    /// <summary>
    /// Not cached: every access calls the GameAPI getter, so after Event_Get_Activity_Sevenday_List
    /// finishes, the next read already returns the new response.
    /// </summary>
    private APIClass.Event_Get_Activity_Sevenday_List sevenDaysData
    {
        get
        {
            return GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List();
        }
    }
    /// <summary>
    /// IAP product info is set up at most once per showing of the panel; Reset clears this so the
    /// next showing sets it up again.
    /// </summary>
    private bool already_initial_iap = false;
    static Dictionary<string, int> atd;
    #endregion
    #region Life cicle_:

    /// <summary>
    /// Button wiring and static labels depend only on serialized references, so they are set once
    /// per object lifetime and not on each In.
    /// </summary>
    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    /// <summary>
    /// Rewrites both countdown texts every frame.
    /// </summary>
    void Update()
    {
        CheckTimeLeft();
    }

    /// <summary>
    /// Called from OnOut. Pooled tabs are returned to their default look before despawning, because
    /// the next SpawnInList can hand back the same objects with their lock, red point and selected
    /// sprite still set.
    /// </summary>
    public void Reset()
    {
        UnRegisterCurrencyChangeCallBack();
        // Reset Tab
        foreach (var tab in m_EventSevenDaysTabObjList)
        {
            tab.transform.Find("Lock_Image").gameObject.SetActive(false);
            tab.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            tab.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME);
            tab.GetComponent<Text>("Text").color = UNSELECTED_TEXT_COLOR;
        }
        foreach (var tab in typeTabArray)
        {
            tab.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            tab.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
        }
        // Despawn reward box
        PoolManager.Instance.DespawnList(this.EVENT_SEVEN_DAYS_TAB_ONESLOT_OBJECT_TAG, this.m_EventSevenDaysTabObjList);
        // Mission slots and reward boxes are despawned here too, so the next In always starts from
        // empty lists.
        PoolManager.Instance.DespawnList(this.EVENT_SEVEN_DAYS_REWARD_BOX_ONESLOT_OBJECT_TAG, this.m_EventSevenDaysRewardObjList);
        // Despawn mission list
        PoolManager.Instance.DespawnList(this.EVENT_SEVEN_DAYS_MISSION_ONESLOT_OBJECT_TAG, this.m_EventSevenDaysMissionObjList);
        // Others
        selectPenelObj.SetActive(false);
        mainPanelObj.SetActive(false);
        charSpine.Clear();
        charSpine.gameObject.SetActive(false);
        charRawImage.texture = null;
        charRawImage.gameObject.SetActive(false);
        charNameRawImage.texture = null;
        charNameRawImage.gameObject.SetActive(false);
        rarityImage.sprite = null;
        targetDayTabObj = null;
        targetTypeTabObj = null;
        bg_rawImage.texture = null;
        // Starts black until a mode is set up; both SetUI branches set it back to white.
        Utility.SetColor(bg_rawImage.transform, Color.black);
        already_initial_iap = false;
    }
    /// <summary>
    /// Clears and hides the card art, the head icon and the spine, so on the next showing each card
    /// stays hidden until its own portrait and name have loaded again.
    /// </summary>
    public void SelectReset()
    {
        for (int j = 0; j < test_card.Length; j++)
        {
            Utility.GetComponent<RawImage>(test_card[j], "CharacterCard_Mask/CharacterCard_Image").texture = null;
            Utility.GetComponent<RawImage>(test_card[j], "CharacterCardName_Image").texture = null;
            // Indexes skill_obj with the card index, so skill_obj needs at least as many entries
            // as test_card.
            Utility.GetComponent<Image>(skill_obj[j], "SkillIcon_Image").sprite = null;
            Utility.GetComponent<Image>(test_card[j], "CharacterCardGrade_Image").sprite = null;
            Utility.GetComponent<RawImage>(test_card[j], "CharacterCard_Mask/CharacterCard_Image").gameObject.SetActive(false);
            test_card[j].SetActive(false);
        }
        Utility.GetComponent<RawImage>(unit_title_obj, "Unit_Icon/UnitIcon_Image").texture = null;
        Utility.GetComponent<RawImage>(unit_title_obj, "Unit_Icon/UnitIcon_Image").gameObject.SetActive(false);
        unit_spine.Clear();
        unit_spine.gameObject.SetActive(false);
        talk_obj.SetActive(false);
    }
    private void SetUILocalizationLabel()
    {
        #region Title:_
        eventTimeLeftTitleText.text = Localization.GetString("041000176");
        receiveTimeLeftTitleText.text = Localization.GetString("041000177");
        left_title_text.text = Localization.GetString("041000142");
        #endregion
        #region SelectPenel:_
        select_tips.GetComponent<Text>("SelectTips_Text").text = Localization.GetString("041000149");
        select_tips.GetComponent<Text>("Tips_Text").text = Localization.GetString("041000197");
        // Slot order matches SetCharInfo: slot 0 gets the skill_ex skill, slots 1 and 2 get
        // skill_1 and skill_2.
        skill_obj[0].GetComponent<Text>("SkillType_Text").text = Localization.GetString("041000153");
        skill_obj[1].GetComponent<Text>("SkillType_Text").text = Localization.GetString("041000154");
        skill_obj[2].GetComponent<Text>("SkillType_Text").text = Localization.GetString("041000155");
        check_btn.GetComponent<Text>("CheckBtn_Text").text = Localization.GetString("041000156");
        #endregion
    }
    #endregion

    #region Button Event_:
    /// <summary>
    /// All fixed buttons share OnClickFunction, which finds the button by comparing object
    /// references. Day tabs and reward boxes get their handlers when they are spawned.
    /// </summary>
    private void RegisterBtnsEvent()
    {
        EventListener.Get(back_button).onClick = OnClickFunction;
        EventListener.Get(check_btn).onClick = OnClickFunction;
        EventListener.Get(right_btn).onClick = OnClickFunction;
        EventListener.Get(left_btn).onClick = OnClickFunction;
        EventListener.Get(cv_btn).onClick = OnClickFunction;
        EventListener.Get(detail_btn).onClick = OnClickFunction;
        for (int i = 0; i < skill_obj.Length; i++)
        {
            EventListener.Get(skill_obj[i]).onClick = OnClickFunction;
        }
        EventListener.Get(detailBtnObj).onClick = OnClickFunction;
        EventListener.Get(changeBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
        EventListener.Get(goldBtnObj).onClick = OnClickFunction;
        EventListener.Get(quartzBtnObj).onClick = OnClickFunction;
        EventListener.Get(charRawImage.gameObject).onClick = OnClickFunction;
        // Type tabs have their own handler because it keeps track of which tab is selected.
        foreach (var typeTab in this.typeTabArray)
        {
            EventListener.Get(typeTab).onClick = OnClickChangeTypeTab;
        }
    }

    /// <summary>
    /// Paired with UnRegisterCurrencyChangeCallBack in Reset, so each In/OnOut cycle adds and
    /// removes exactly one handler of each kind.
    /// </summary>
    private void RegisterCurrencyChangeCallBack()
    {
        GameManager.Instance.onQuartzRefresh += RefreshQuartz;
        GameManager.Instance.onGoldRefresh += RefreshGold;
    }

    private void UnRegisterCurrencyChangeCallBack()
    {
        GameManager.Instance.onQuartzRefresh -= RefreshQuartz;
        GameManager.Instance.onGoldRefresh -= RefreshGold;
    }
    #endregion Button Event
    #region In_Out:
    /// <summary>
    /// Order matters: master data and currency handlers come first, and the UI is built only after
    /// the background has loaded. base.In is not called here but at the end of SetUI.
    /// </summary>
    public override void In()
    {
        SetMasterData();
        RegisterCurrencyChangeCallBack();
        AssetBundleManager.Instance.LoadBackground(GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().img_url, bg_rawImage, () =>
        {
            StartCoroutine(SetUI());
        });

    }
    /// <summary>
    /// Only starts the coroutine; the animation waits for the same background texture that SetUI
    /// waits for.
    /// </summary>
    protected override void OnIn()
    {
        StartCoroutine(StartMainPanel_InAnimation());
    }
    /// <summary>設定畫面：決定顯示的畫面內容--</summary>
    IEnumerator SetUI()
    {
        // Waits for the texture to be assigned before building either mode, even though this runs
        // from the load callback.
        yield return new WaitUntil(() =>
        {
            return bg_rawImage.texture != null;
        });
        // The server's is_choose flag picks the mode; the main panel needs only the data loaded in
        // SetMasterData.
        if (sevenDaysData.is_choose == true)
        {
            is_choosed = true;
            selectPenelObj.SetActive(false);
            mainPanelObj.SetActive(true);
            // ----- Initial panel UI with API response data -----
            RefreshMainPanel();
        }
        else
        {
            // Skill tables are fetched only in selection mode, because only SetCharInfo and the
            // selection skill popup use skill_data and char_skill_data.
            char_skill_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Skill_Data>>(MasterData.char_skill_data, resetList);
            skill_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Skill_Data>>(MasterData.skill_data, resetList);
            Utility.SetColor(bg_rawImage.transform, Color.white);
            is_choosed = false;
            selectPenelObj.SetActive(true);
            mainPanelObj.SetActive(false);
            // The loop below reads card[i] for every test_card index, so unit_list needs at least
            // test_card.Length entries.
            card = GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().unit_list;
            for (int i = 0; i < test_card.Length; i++)
            {
                // Copied into locals so the nested load callbacks each capture this pass's id and
                // object; a C# for loop shares one i across all passes, so a closure over i would
                // see its final value.
                var tmp_unit_id = card[i];
                // The card object is renamed to its unit id.
                test_card[i].name = card[i];
                var tmp_obj = test_card[i];
                // The name image loads only after the portrait, and the card is shown only after
                // both callbacks have run.
                AssetBundleManager.Instance.LoadCharacter(tmp_unit_id, tmp_obj.GetComponent<RawImage>("CharacterCard_Mask/CharacterCard_Image"), () =>
                {
                    AssetBundleManager.Instance.LoadCharacterName(tmp_unit_id, tmp_obj.GetComponent<RawImage>("CharacterCardName_Image"), () =>
                    {
                        tmp_obj.GetComponent<RawImage>("CharacterCardName_Image").SetNativeSize();
                        tmp_obj.GetComponent<RawImage>("CharacterCard_Mask/CharacterCard_Image").gameObject.SetActive(true);
                        tmp_obj.SetActive(true);
                    });
                });
                test_card[i].GetComponent<Image>("CharacterCardGrade_Image").sprite = SpriteManager.Instance.GetTalentImage(card[i]);
                // Picks the card background gradient by unit id; the last else uses the same
                // colour pair as the first branch.
                if (card[i] == "106")
                {
                    test_card[i].GetComponent<TextGradient>("Bg_Image").bottomColor = (Color32)new Color(0.7254902f, 0.49803922f, 0.015686275f);
                    test_card[i].GetComponent<TextGradient>("Bg_Image").topColor = (Color32)new Color(0.9843137f, 0.9764706f, 0.3647059f);
                }
                else if (card[i] == "138")
                {
                    test_card[i].GetComponent<TextGradient>("Bg_Image").bottomColor = (Color32)new Color(0.5882353f, 0.5882353f, 0.5882353f);
                    test_card[i].GetComponent<TextGradient>("Bg_Image").topColor = (Color32)new Color(1f, 1f, 1f);
                }
                else if (card[i] == "148")
                {
                    test_card[i].GetComponent<TextGradient>("Bg_Image").bottomColor = (Color32)new Color(0.08627451f, 0.36078432f, 0.85882354f);
                    test_card[i].GetComponent<TextGradient>("Bg_Image").topColor = (Color32)new Color(0.46666667f, 0.96862745f, 0.9490196f);
                }
                else
                {
                    //背景
                    test_card[i].GetComponent<TextGradient>("Bg_Image").bottomColor = (Color32)new Color(0.7254902f, 0.49803922f, 0.015686275f);
                    test_card[i].GetComponent<TextGradient>("Bg_Image").topColor = (Color32)new Color(0.9843137f, 0.9764706f, 0.3647059f);
                }
            }
            // Character tables must be loaded before SetCharInfo runs on the next line.
            character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(MasterData.character_data, resetList);
            char_info_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Info_Data>>(MasterData.char_info_data, resetList);
            char_intimacy_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Intimacy_Data>>(MasterData.char_intimacy_data, resetList);
            // Shows the details of the card in position 0.
            SetCharInfo(card[0]);
        }
        // Called only after the chosen mode is built, so the base panel's entry runs on a finished
        // UI.
        base.In();
    }
    /// <summary>執行後面要顯示的畫面內容--</summary>
    IEnumerator StartMainPanel_InAnimation()
    {
        // Plays the main panel entrance only when a character was already chosen; after a choice
        // made here, the check button's success callback plays it instead.
        yield return new WaitUntil(() =>
        {
            return bg_rawImage.texture != null;
        });
        if (sevenDaysData.is_choose == true)
        {
            // ----- Panel in and UI moving animation -----
            mainPanel_animation.Play("SevenDaysMainPanel_In", PlayMode.StopAll);
        }
    }
    /// <summary>
    /// Master data is released first. The animated exit runs only when is_choosed is set, and
    /// is_choosed is also true while a choose request is still pending.
    /// </summary>
    public override void Out(UnityAction action)
    {
        MasterDataManager.Instance.ResetMasterData(this.resetList);
        if (is_choosed)
        {
            mainPanel_animation.Play("SevenDaysMainPanel_Out", PlayMode.StopAll);
            StartCoroutine(WaitOnOutAnimation(action));
        }
        else
        {
            base.Out(action);
        }
    }

    /// <summary>
    /// Puts the animation back in its reset state, then clears the selection panel and the main
    /// panel for the next showing.
    /// </summary>
    protected override void OnOut()
    {
        mainPanel_animation.Play("SevenDaysMainPanel_Reset", PlayMode.StopAll);
        SelectReset();
        Reset();
    }
    #endregion
    #region Logic_:

    /// <summary>
    /// Fetched in both modes: the help button reads the rule table, and the skill popup reads
    /// role_level_max from the settings table.
    /// </summary>
    private void SetMasterData()
    {
        rule_description_setting = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Rule_Description_Setting_Data>>(MasterData.rule_description_setting_data, resetList);
        game_setting_table_data = MasterDataManager.Instance.GetMaster_Data<Game_Settings_Table_Data>(MasterData.game_settings_table_data, resetList);
    }

    /// <summary>
    /// Uses the name image's alpha as the end-of-animation signal: base.Out runs only once that
    /// alpha is exactly 0.
    /// </summary>
    IEnumerator WaitOnOutAnimation(UnityAction _action)
    {
        yield return new WaitUntil(() =>
        {
            return charNameRawImage.color.a == 0;
        });
        base.Out(_action);
    }
    #region SelectPenel:_

    #endregion

    #region MainPanel:_
    /// <summary>
    /// Order matters: day tabs must exist before the first one is selected, and selecting it
    /// renames the type tabs before the mission list is built. Reward boxes are spawned before
    /// their status is refreshed. Needs at least one day key, because index 0 is read directly.
    /// </summary>
    private void RefreshMainPanel()
    {
        SetTitleText();
        SetTopCurrency();
        RefreshCharacter();
        CreateDayTabs();
        OnClickChangeDayTab(m_EventSevenDaysTabObjList[0]);
        SetRewardBoxs();
        CheckAllDayTabRedPoint();
        Utility.SetColor(bg_rawImage.transform, Color.white);
        // Set last so the automatic tab clicks above play no sound.
        isOnIn = true;
    }

    /// <summary>
    /// The box object's name is its stage_reward key (set in CreateRewardBoxs). The popup gets an
    /// empty string, the key, a refresh callback and the number 1, in the order it reads them.
    /// </summary>
    private void OnClickRewardBox(GameObject clickedObj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        string box_key = clickedObj.name;
        UnityAction action = new UnityAction(() =>
        {
            RefreshProgressAndBoxStatus();
        });
        PanelManager.Instance.SetPopPanelInfo(PopPanelType.EventFlowerCardRewardBoxConfirm, new object[]
        {
            string.Empty,
            box_key,
            action,
            1
        });
        PanelManager.Instance.ShowPopPanel(PopPanelType.EventFlowerCardRewardBoxConfirm);
    }

    /// <summary>
    /// A locked tab only opens a SevenDayReward popup for that day and keeps the current selection.
    /// Clicking the tab that is already selected does nothing.
    /// </summary>
    void OnClickChangeDayTab(GameObject clickedObj)
    {

        if(isOnIn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Tab);
        }
        if (clickedObj.GetGameObject("Lock_Image").activeSelf)
        {
            string day_key = clickedObj.name;
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.SevenDayReward, new object[]
            {day_key});
            PanelManager.Instance.ShowPopPanel(PopPanelType.SevenDayReward);
        }
        else if (clickedObj != targetDayTabObj)
        {
            // Cleared so that the OnClickChangeTypeTab call below treats the first type tab as a
            // new choice, even if it was already selected on the previous day, and rebuilds the
            // mission list.
            targetTypeTabObj = null;
            if (targetDayTabObj != null)
            {
                ChangeDayTabImageAndTextColor(targetDayTabObj, false);
            }
            targetDayTabObj = clickedObj;
            ChangeBoardTitleText(targetDayTabObj.name);
            ChangeDayTabImageAndTextColor(targetDayTabObj, true);
            RefreshTypeList();
            OnClickChangeTypeTab(typeTabArray[0]);
        }
    }

    /// <summary>
    /// Clicking the selected type tab again does nothing; any other tab moves the highlight and
    /// rebuilds the mission slots.
    /// </summary>
    private void OnClickChangeTypeTab(GameObject clickedObj)
    {
        if (isOnIn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Tab);
        }
        if (clickedObj != targetTypeTabObj)
        {
            if (targetTypeTabObj != null)
            {
                ChangeTypeTabImageAndTextColor(targetTypeTabObj, false);
            }
            targetTypeTabObj = clickedObj;
            ChangeTypeTabImageAndTextColor(targetTypeTabObj, true);
            CreateMissionList();
        }
    }

    /// <summary>
    /// Only day keys "1" to "7" have a title; any other key leaves the board title empty.
    /// </summary>
    private void ChangeBoardTitleText(string dayKey)
    {
        string textStr = string.Empty;
        switch (dayKey)
        {
            case "1":
                textStr = Localization.GetString("041000189");
                break;
            case "2":
                textStr = Localization.GetString("041000190");
                break;
            case "3":
                textStr = Localization.GetString("041000191");
                break;
            case "4":
                textStr = Localization.GetString("041000192");
                break;
            case "5":
                textStr = Localization.GetString("041000193");
                break;
            case "6":
                textStr = Localization.GetString("041000194");
                break;
            case "7":
                textStr = Localization.GetString("041000195");
                break;
        }
        boardTitleText.text = textStr;
    }

    /// <summary>
    /// Runs at setup and from GameManager.onQuartzRefresh; the total comes from DataManager.
    /// </summary>
    private void RefreshQuartz()
    {
        if (this.quartzText != null)
        {
            this.quartzText.text = DataManager.Instance.GetPlayerTotalQuartz().ToString();
        }
    }

    /// <summary>
    /// Runs at setup and from GameManager.onGoldRefresh; the value comes from the cached Player_Me
    /// response.
    /// </summary>
    private void RefreshGold()
    {
        if (this.goldText != null)
        {
            this.goldText.text = GameAPI.Instance.GetPlayer_Me().user_data.gold.ToString();
        }
    }

    private void ChangeDayTabImageAndTextColor(GameObject tab, bool selected)
    {
        ChaneTabImage(tab, selected, true);
        ChangeTabTextColor(tab, selected);
    }

    private void ChangeTypeTabImageAndTextColor(GameObject tab, bool selected)
    {
        ChaneTabImage(tab, selected, false);
        ChangeTabTextColor(tab, selected);
    }

    /// <summary>
    /// The components are 0–255 values divided by 255, e.g. 216f / 255 ≈ 0.847; the f suffix keeps
    /// the division in floating point.
    /// </summary>
    private readonly Color UNSELECTED_TEXT_COLOR = new Color(216f / 255, 171f / 255, 148f / 255);
    private readonly Color SELECTED_TEXT_COLOR = new Color(250f / 255, 248f / 255, 217f / 255);

    private void ChangeTabTextColor(GameObject tab, bool selected)
    {
        Color color = selected ? SELECTED_TEXT_COLOR : UNSELECTED_TEXT_COLOR;
        tab.GetComponent<Text>("Text").color = color;
    }

    /// <summary>
    /// h picks the TAB_H sprite pair, otherwise TAB_V; day tabs pass true and type tabs pass false.
    /// </summary>
    private void ChaneTabImage(GameObject tab, bool use_light_image, bool h)
    {
        string tabSpriteName;
        if (h)
        {
            tabSpriteName = use_light_image ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME;
        }
        else
        {
            tabSpriteName = use_light_image ? CONST.TAB_V_ON_SPRITE_NAME : CONST.TAB_V_OFF_SPRITE_NAME;
        }
        tab.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(tabSpriteName);
    }

    /// <summary>
    /// banner_title is passed to Localization as a key, not shown as literal text.
    /// </summary>
    void SetTitleText()
    {
        titleText.text = Localization.GetString(sevenDaysData.banner_title);
    }

    /// <summary>
    /// Rebuilds the mission slots for the selected day and type. The spawn step is wrapped in an
    /// action so that, for the "041000181" type key, it can wait until IAP info has been set up for
    /// the event's product_id_list.
    /// </summary>
    private void CreateMissionList()
    {
        string dayKey = this.targetDayTabObj.name;
        string typeKey = this.targetTypeTabObj.name;

        PoolManager.Instance.DespawnList(this.EVENT_SEVEN_DAYS_MISSION_ONESLOT_OBJECT_TAG, this.m_EventSevenDaysMissionObjList);
        // Captures the day and type keys read above, so the slots are built for the tabs that were
        // selected when the list was requested.
        Action action = delegate ()
        {
            foreach (var missionKey in sevenDaysData.activity_reward_list[dayKey].type_list[typeKey].Keys)
            {
                GameObject obj = PoolManager.Instance.SpawnInList(this.EVENT_SEVEN_DAYS_MISSION_ONESLOT_OBJECT_TAG, this.missionObj, this.m_EventSevenDaysMissionObjList);
                obj.GetComponent<SevenDays_OneSlot>().SetInfo(dayKey, typeKey, missionKey);
                // Each slot calls back when its reward is received, so red points and reward boxes
                // update without rebuilding the list.
                obj.GetComponent<SevenDays_OneSlot>().onButtonChangeStatusToReceived = ButtonChangeStatusToReceived;
                obj.SetActive(true);
            }
        };
        if (typeKey == "041000181")
        {
            if (already_initial_iap)
            {
                action();
            }
            else
            {
                // IAP setup runs only if some mission in this type has type equal to 2; otherwise
                // the slots are spawned at once.
                bool needOperateIap = false;
                foreach (var missionKey in sevenDaysData.activity_reward_list[dayKey].type_list[typeKey].Keys)
                {
                    if (sevenDaysData.activity_reward_list[dayKey].type_list[typeKey][missionKey].type == 2)
                    {
                        needOperateIap = true;
                        break;
                    }
                }
                if (needOperateIap)
                {
                    // already_initial_iap is set in the callback, so later visits to this type tab
                    // in the same showing spawn the slots directly.
                    GameManager.Instance.InitIAPInfo(sevenDaysData.product_id_list, () =>
                    {
                        already_initial_iap = true;
                        action();
                    });
                }
                else
                {
                    action();
                }
            }
        }
        else
        {
            action();
        }
    }

    private void SetRewardBoxs()
    {
        CreateRewardBoxs();
        RefreshProgressAndBoxStatus();
    }

    /// <summary>
    /// Spawns one box per stage_reward key and names it with that key, which is the name
    /// OnClickRewardBox and RefreshProgressAndBoxStatus look up.
    /// </summary>
    private void CreateRewardBoxs()
    {
        foreach (var rewardKey in sevenDaysData.stage_reward.Keys)
        {
            var _obj = PoolManager.Instance.SpawnInList(this.EVENT_SEVEN_DAYS_REWARD_BOX_ONESLOT_OBJECT_TAG, this.rewardBoxObj, this.m_EventSevenDaysRewardObjList);
            _obj.name = rewardKey;
            _obj.SetActive(true);
            EventListener.Get(_obj).onClick = OnClickRewardBox;
        }
    }
    // 通知的时候就更新进度条和宝箱状态
    public void RefreshProgressAndBoxStatus()
    {
        // Runs on setup, after the box popup closes and after a mission is received. Each box
        // takes one of three states: received gives the "over" sprite; now_values ≥ finish_values
        // gives the "on" sprite, a red point and a highlighted count; anything else gives "off".
        // For example now 5, finish 5, not received shows "on" with a red point.
        string boxSpriteName = string.Empty;
        string rewardKey = string.Empty;
        bool needToShowRedPoint = false;
        foreach (var rewardObj in m_EventSevenDaysRewardObjList)
        {
            rewardKey = rewardObj.name;
            needToShowRedPoint = false;
            // Default colour for the current count; only a box that can be claimed switches it to
            // the highlight colour.
            string colorStr = "FFFFFFFF";
            if (sevenDaysData.stage_reward[rewardKey].receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED)
            {
                boxSpriteName = "story_button_starpoint10_over";
            }
            else if (sevenDaysData.stage_reward[rewardKey].now_values >= sevenDaysData.stage_reward[rewardKey].finish_values)
            {
                boxSpriteName = "story_button_starpoint10_on";
                needToShowRedPoint = true;
                colorStr = "FAFA3C";
            }
            else
            {
                boxSpriteName = "story_button_starpoint10_off";
            }
            // The sprite is reloaded only when its name differs, so repeated refreshes do not
            // reload the same sprite.
            if (rewardObj.GetComponent<Image>("Image").sprite == null || rewardObj.GetComponent<Image>("Image").sprite.name != boxSpriteName)
            {
                rewardObj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(boxSpriteName);
            }

            rewardObj.transform.Find("RedPoint_Image").gameObject.SetActive(needToShowRedPoint);
            // For example now 3, finish 5 gives the rich text
            // "<color=#FFFFFFFF>3</color><color=#FFFFFF>/5</color>".
            rewardObj.GetComponent<Text>("Condition_Text").text = "<color=#" + colorStr + ">" + sevenDaysData.stage_reward[rewardKey].now_values + "</color>" + "<color=#FFFFFF>" + "/" + sevenDaysData.stage_reward[rewardKey].finish_values + "</color>";
        }
        // Uses rewardKey as it stands after the loop, i.e. the last box in the list. The float
        // cast avoids integer division: now 3 and finish 7 give 0.4286 instead of 0.
        barImage.fillAmount = ((float)sevenDaysData.stage_reward[rewardKey].now_values) / sevenDaysData.stage_reward[rewardKey].finish_values;
    }

    /// <summary>
    /// Maps the chosen day's type keys onto typeTabArray by position, in dictionary order. It
    /// renames and relabels each tab, lights its red point if any mission in it is
    /// WAIT_FOR_RECEIVE, and shows all of them unselected until OnClickChangeTypeTab highlights
    /// one.
    /// </summary>
    private void RefreshTypeList()
    {
        int typeTabIndex = 0;
        string dayKey = targetDayTabObj.name;
        bool needToShowRedPoint = false;
        foreach (var typeKey in sevenDaysData.activity_reward_list[dayKey].type_list.Keys)
        {
            needToShowRedPoint = false;
            foreach (var typeKey2 in sevenDaysData.activity_reward_list[dayKey].type_list[typeKey].Keys)
            {
                if (sevenDaysData.activity_reward_list[dayKey].type_list[typeKey][typeKey2].receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
                {
                    needToShowRedPoint = true;
                    break;
                }
            }
            // Tab names become type keys, which CreateMissionList and CheckRedPoint read back.
            typeTabArray[typeTabIndex].name = typeKey;
            typeTabArray[typeTabIndex].transform.Find("RedPoint_Image").gameObject.SetActive(needToShowRedPoint);
            typeTabArray[typeTabIndex].GetComponent<Text>("Text").text = Localization.GetString(typeKey);
            ChangeTypeTabImageAndTextColor(typeTabArray[typeTabIndex], false);
            typeTabIndex++;
        }
    }

    /// <summary>
    /// One tab per day key, with the day key as its name and as the format argument of the label.
    /// </summary>
    private void CreateDayTabs()
    {
        foreach (var dayKey in sevenDaysData.activity_reward_list.Keys)
        {
            GameObject tab = PoolManager.Instance.SpawnInList(this.EVENT_SEVEN_DAYS_TAB_ONESLOT_OBJECT_TAG, this.tabObj, this.m_EventSevenDaysTabObjList);
            tab.GetComponent<Text>("Text").text = Localization.GetString("041000011", new object[] { dayKey });
            tab.name = dayKey;
            tab.SetActive(true);
            // The server's onlock flag drives the lock image, and OnClickChangeDayTab checks that
            // image to decide between the preview popup and selecting the day.
            tab.transform.Find("Lock_Image").gameObject.SetActive(sevenDaysData.activity_reward_list[dayKey].onlock);
            EventListenerScroll.Get(tab).onClick = OnClickChangeDayTab;
        }
    }

    // Character part
    void RefreshCharacter()
    {
        // Uses the server's chosen unit_id. Each image becomes fully opaque when its load
        // finishes, and the name image's alpha is what WaitOnOutAnimation later waits to see reach
        // 0.
        AssetBundleManager.Instance.LoadCharacter(sevenDaysData.unit_id, charRawImage, () =>
        {
            Utility.SetAlpha(charRawImage.transform, 1);
        });
        AssetBundleManager.Instance.LoadCharacterName(sevenDaysData.unit_id, charNameRawImage, () =>
        {
            Utility.SetAlpha(charNameRawImage.transform, 1);
            charNameRawImage.SetNativeSize();
        });
        // The rarity sprite comes from the unit id.
        rarityImage.sprite = SpriteManager.Instance.GetTalentImage(sevenDaysData.unit_id);
    }
    #endregion

    #region Common Function:_
    /// <summary>
    /// Finds the clicked button by comparing references in order; anything that matches no named
    /// button is checked against the skill slots. A new move_sequence is created on every click,
    /// even when no carousel turn follows.
    /// </summary>
    void OnClickFunction(GameObject obj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        move_sequence = DOTween.Sequence();
        // Tween targets are fixed when the chain is built, before the prepended callback turns the
        // arrays, while the callbacks read the arrays after the turn. With [a,b,c], the turn gives
        // [b,c,a]; b moves to card_pos[0] at scale 1, c moves to slot 1 and a moves to slot 2 at
        // 0.4. The final callback then shows b's info.
        if (obj == right_btn)
        {
            // Finishes any talk bubble, moves the old third card to the back of the sibling order,
            // then turns both arrays left by one in adjacent swaps: [a,b,c] becomes [b,a,c], then
            // [b,c,a].
            move_sequence.PrependCallback(() =>
            {
                show_text_sequence.Complete();
                test_card[2].transform.SetSiblingIndex(0);
                for (int j = 0; j < card.Length - 1; j++)
                {
                    var tmp_card = test_card[j];
                    test_card[j] = test_card[j + 1];
                    test_card[j + 1] = tmp_card;

                    var tmp_card_id = card[j];
                    card[j] = card[j + 1];
                    card[j + 1] = tmp_card_id;
                }
            })
            .Append(test_card[1].transform.DOLocalMove(new Vector3(-350, -10, 0), 0.1f))
            .Join(test_card[0].transform.DOLocalMove(new Vector3(40, 48, 0), 0.1f))
            .AppendCallback(() => { test_card[0].transform.SetSiblingIndex(2); })
            .Append(test_card[0].transform.DOLocalMove(card_pos[2].transform.localPosition, 0.3f).SetEase(Ease.OutBack))
            .Join(test_card[0].transform.DOScale(new Vector3(0.4f, 0.4f, 0), 0.3f).SetEase(Ease.OutQuad))
            .Join(test_card[2].transform.DOLocalMove(card_pos[1].transform.localPosition, 0.3f).SetEase(Ease.OutBack))
            .Join(test_card[1].transform.DOLocalMove(card_pos[0].transform.localPosition, 0.3f).SetEase(Ease.InBack))
            .Join(test_card[1].transform.DOScale(new Vector3(1, 1, 0), 0.3f).SetEase(Ease.OutQuad))
            .AppendCallback(() =>
            {
                // After the turn, test_card[0] and card[0] are the same card; it is drawn on top
                // and gets its info and a talk line.
                test_card[0].transform.SetSiblingIndex(2);
                SetCharInfo(card[0]);
                ShowTalkingBubble(talk_obj, RandomTalkText(card[0]));
            });
        }
        else if (obj == left_btn)
        {
            // Turns both arrays right: [a,b,c] becomes [a,c,b], then [c,a,b]. The tween targets
            // were fixed before the turn, so c goes to card_pos[0] at scale 1, b goes to slot 2
            // and a goes to slot 1 at 0.4.
            move_sequence.PrependCallback(() =>
            {
                show_text_sequence.Complete();
                test_card[1].transform.SetSiblingIndex(0);
                for (int j = card.Length - 1; j > 0; j--)
                {
                    var tmp_card = test_card[j];
                    test_card[j] = test_card[j - 1];
                    test_card[j - 1] = tmp_card;

                    var tmp_card_id = card[j];
                    card[j] = card[j - 1];
                    card[j - 1] = tmp_card_id;
                }
            })
            .Append(test_card[2].transform.DOLocalMove(new Vector3(350, -10, 0), 0.1f))
            .Join(test_card[0].transform.DOLocalMove(new Vector3(-40, 48, 0), 0.1f))
            .AppendCallback(() => { test_card[0].transform.SetSiblingIndex(2); })
            .Append(test_card[0].transform.DOLocalMove(card_pos[1].transform.localPosition, 0.3f).SetEase(Ease.OutBack))
            .Join(test_card[0].transform.DOScale(new Vector3(0.4f, 0.4f, 0), 0.3f).SetEase(Ease.OutQuad))
            .Join(test_card[1].transform.DOLocalMove(card_pos[2].transform.localPosition, 0.3f).SetEase(Ease.OutBack))
            .Join(test_card[2].transform.DOLocalMove(card_pos[0].transform.localPosition, 0.3f).SetEase(Ease.InBack))
            .Join(test_card[2].transform.DOScale(new Vector3(1, 1, 0), 0.3f).SetEase(Ease.OutQuad))
            .AppendCallback(() =>
            {
                // Same ending as the right turn: the new card in position 0 comes to the top, then
                // its info and a talk line are shown.
                test_card[0].transform.SetSiblingIndex(2);
                SetCharInfo(card[0]);
                ShowTalkingBubble(talk_obj, RandomTalkText(card[0]));
            });
        }
        else if (obj == check_btn)
        {
            // is_choosed is set before the request, so further clicks are ignored while it runs;
            // any failure in either call clears it so the player can try again.
            if (is_choosed == false)
            {

                is_choosed = true;
                GameAPI.Instance.Event_Activity_Sevenday_Choose(card[0], delegate (bool isSuccess, int errorCode, object userData)
                {
                    if (isSuccess == true)
                    {
                        // The list is fetched again after choosing, so sevenDaysData carries
                        // is_choose and unit_id before RefreshMainPanel reads them.
                        GameAPI.Instance.Event_Get_Activity_Sevenday_List(delegate (bool isSuccess2, int errorCode2, object userData2)
                        {
                            if (isSuccess2 == true)
                            {
                                selectPenelObj.SetActive(false);
                                mainPanelObj.SetActive(true);
                                RefreshMainPanel();
                                // ----- Panel in and UI moving animation -----
                                mainPanel_animation.Play("SevenDaysMainPanel_In", PlayMode.StopAll);
                            }
                            else
                            {
                                is_choosed = false;
                            }
                        });
                    }
                    else
                    {
                        is_choosed = false;
                    }
                });

            }
        }
        else if (obj == cv_btn)
        {
            // One random index is used for both arrays so the text and the voice match;
            // quality_voice_1 must be at least as long as quality_1.
            string[] quality = char_intimacy_data[card[0]].quality_1;
            string[] voice = char_intimacy_data[card[0]].quality_voice_1;
            // Unity's integer Random.Range excludes the upper bound, so the index is 0 to Length −
            // 1.
            int rand_pick_1 = UnityEngine.Random.Range(0, quality.Length);
            string str_1 = quality[rand_pick_1];
            string str_1_voice = voice[rand_pick_1];
            ShowTalkingBubble(talk_obj, str_1);
            AudioManager.Instance.PlayVoice(str_1_voice);
        }
        else if (obj == detail_btn)
        {
            ShowCharInfo(card[0]);
        }
        else if (obj == detailBtnObj)
        {
            PanelManager.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, new System.Object[]
            {
                GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().unit_id
            });
            PanelManager.Instance.ShowPanel(GamePanelType.PartyUnitInfo);
        }
        else if (obj == changeBtnObj)
        {
            // Switches between the static portrait and the spine. The spine is loaded again on
            // every switch to it, and it is shown only once WaitUnitSpine has started its idle
            // animation.
            if (charRawImage.gameObject.activeSelf == true)
            {
                charRawImage.gameObject.SetActive(false);
                AssetBundleManager.Instance.LoadCharacterSpine(GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().unit_id,charSpine, () =>
                {
                    StartCoroutine(WaitUnitSpine());
                });
            }
            else
            {
                charRawImage.gameObject.SetActive(true);
                charSpine.gameObject.SetActive(false);
            }
        }
        else if (obj == helpBtnObj)
        {
            // A rule entry keyed by the panel type's name opens the tutorial popup; without one,
            // the event's help text goes to a plain information popup.
            if (rule_description_setting.ContainsKey(GamePanelType.EventSevenDays.ToString()))
            {
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.Tutorials, new object[]
                {
                            GamePanelType.EventSevenDays
                });
                PanelManager.Instance.ShowPopPanel(PopPanelType.Tutorials);
            }
            else
            {
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.Information, new object[]
                {
                            GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().help
                });
                PanelManager.Instance.ShowPopPanel(PopPanelType.Information);
            }
        }
        else if (obj == this.back_button)
        {
            PanelManager.Instance.ShowPreviousPanel();
        }
        else if (obj == this.goldBtnObj)
        {
            PanelManager.Instance.ShowPopPanel(PopPanelType.BuyGold);
        }
        else if (obj == this.quartzBtnObj)
        {
            PanelManager.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, new object[]
            {
                IAP_Main.Type.IAP
            });
            PanelManager.Instance.ShowPanel(GamePanelType.IAP);
        }
        else if(obj == charRawImage.gameObject)
        {
            // Clicking the main portrait shows one of these two keys at random in the talk bubble.
            string[] split_string = { "041000158", "041000159" };
            int rand_idx = UnityEngine.Random.Range(0, split_string.Length);
            ShowTalkingBubble(talk_obj,split_string[rand_idx]);
        }
        else
        {
            // SetCharInfo names each skill slot after its skill id, so the clicked slot's name is
            // the skill_data key; skill_data is loaded only in selection mode, where these slots
            // live.
            for (int i = 0; i < skill_obj.Length; i++)
            {
                if (obj == skill_obj[i])
                {
                    PanelManager.Instance.SetPopPanelInfo(PopPanelType.SkillInfo, new object[]
                    {
                                game_setting_table_data.role_level_max,
                                skill_data[obj.name],
                                card[0]
                    });
                    PanelManager.Instance.ShowPopPanel(PopPanelType.SkillInfo);
                }
            }
        }
    }

    /// <summary>
    /// Initialize creates the AnimationState asynchronously as far as this code can tell, so it is
    /// polled before idle is set; the spine becomes visible only after that.
    /// </summary>
    IEnumerator WaitUnitSpine()
    {
        charSpine.Initialize(true);
        yield return new WaitUntil(() =>
        {
            return charSpine.AnimationState != null;
        });
        charSpine.AnimationState.SetAnimation(0, "idle", true);
        charSpine.gameObject.SetActive(true);
    }
    /// <summary>
    /// Fills the selection panel for one unit: three skill slots, the title, the description, the
    /// voice actor line and a looping spine. The skill ids are collected in dictionary order into a
    /// 7-slot array, and positions 4, 1 and 6 are used, so the unit must have exactly seven skills.
    /// </summary>
    void SetCharInfo(string _unit_id)
    {
        // Skill info
        string skill_1 = "";
        string skill_2 = "";
        string skill_ex = "";
        // Exactly seven entries are expected: an eighth skill would overrun the array, and fewer
        // than seven would leave slot 6 null for the skill_data lookup.
        string[] skill_arr = new string[7];
        int i = 0;
        foreach (var key in char_skill_data[_unit_id].skill_list.Keys)
        {
            skill_arr[i] = char_skill_data[_unit_id].skill_list[key].skill_id;
            i++;
        }

        skill_ex = skill_arr[4];
        skill_1 = skill_arr[1];
        skill_2 = skill_arr[6];
        skill_obj[0].name = skill_ex;
        skill_obj[0].GetComponent<Text>("SkillName_Text").text = Localization.GetString(skill_data[skill_ex].name);
        skill_obj[0].GetComponent<Image>("SkillIcon_Image").sprite = SpriteManager.Instance.LoadSprite(skill_data[skill_ex].skill_icon);
        skill_obj[1].name = skill_1;
        skill_obj[1].GetComponent<Text>("SkillName_Text").text = Localization.GetString(skill_data[skill_1].name);
        skill_obj[1].GetComponent<Image>("SkillIcon_Image").sprite = SpriteManager.Instance.LoadSprite(skill_data[skill_1].skill_icon);
        skill_obj[2].name = skill_2;
        skill_obj[2].GetComponent<Text>("SkillName_Text").text = Localization.GetString(skill_data[skill_2].name);
        skill_obj[2].GetComponent<Image>("SkillIcon_Image").sprite = SpriteManager.Instance.LoadSprite(skill_data[skill_2].skill_icon);
        // Per-unit texts and the right title; any other unit id keeps the texts from the previous
        // card.
        if (_unit_id == "106")
        {
            skill_obj[0].GetComponent<Text>("SkillInfo_Text").text = Localization.GetString("041000222");
            skill_obj[1].GetComponent<Text>("SkillInfo_Text").text = Localization.GetString("041000223");
            skill_obj[2].GetComponent<Text>("SkillInfo_Text").text = Localization.GetString("041000224");
            righ_title_text.text = Localization.GetString("041000151");
        }
        else if (_unit_id == "138")
        {
            skill_obj[0].GetComponent<Text>("SkillInfo_Text").text = Localization.GetString("041000219");
            skill_obj[1].GetComponent<Text>("SkillInfo_Text").text = Localization.GetString("041000220");
            skill_obj[2].GetComponent<Text>("SkillInfo_Text").text = Localization.GetString("041000221");
            righ_title_text.text = Localization.GetString("041000150");
        }
        else if (_unit_id == "148")
        {
            skill_obj[0].GetComponent<Text>("SkillInfo_Text").text = Localization.GetString("041000225");
            skill_obj[1].GetComponent<Text>("SkillInfo_Text").text = Localization.GetString("041000226");
            skill_obj[2].GetComponent<Text>("SkillInfo_Text").text = Localization.GetString("041000227");
            righ_title_text.text = Localization.GetString("041000152");
        }
        // Character info
        AssetBundleManager.Instance.LoadCharacterHead(_unit_id, unit_title_obj.GetComponent<RawImage>("Unit_Icon/UnitIcon_Image"), () =>
        {
            unit_title_obj.GetComponent<RawImage>("Unit_Icon/UnitIcon_Image").gameObject.SetActive(true);
        });
        unit_title_obj.GetComponent<Text>("Unit_Name/UnitName_Text").text = Localization.GetString(character_data[_unit_id].name);
        story_text.text = Localization.GetString(char_info_data[_unit_id].disposition);
        cv_text.text = Localization.GetString("036000091") + Localization.GetString(char_info_data[_unit_id].cv);
        // The spine is initialized in the load callback, and PlayLoopSpine waits for its
        // AnimationState before playing idle.
        AssetBundleManager.Instance.LoadCharacterSpine(_unit_id, unit_spine, () =>
        {
            unit_spine.Initialize(true);
            StartCoroutine(PlayLoopSpine(_unit_id));
        });
    }

    /// <summary>
    /// text is a localization key. Kill(true) finishes the previous bubble first, so its last
    /// callback runs before the new sequence starts. The new sequence shrinks the bubble to 0 at
    /// once, sets the text and shows it, grows it over 0.5 s, holds it for 3 s, shrinks it over 0.5
    /// s and hides it: 4 s in all.
    /// </summary>
    void ShowTalkingBubble(GameObject obj, string text)
    {
        show_text_sequence.Kill(true);
        show_text_sequence = DOTween.Sequence();
        show_text_sequence.Append(obj.transform.DOScale(new Vector3(0, 0, 0), 0f))
            .AppendCallback(() =>
            {
                obj.SetActive(true);
                obj.GetComponent<Text>("TalkBubbleBg_Image/TalkBubble_Text").text = Localization.GetString(text);
            })
            .Append(obj.transform.DOScale(new Vector3(1, 1, 1), .5f).SetEase(Ease.OutBack))
            .AppendInterval(3)
            .Append(obj.transform.DOScale(new Vector3(0, 0, 0), .5f).SetEase(Ease.InBack))
            .AppendCallback(() => { obj.SetActive(false); });
    }

    /// <summary>
    /// Polls until the selection spine has an AnimationState, then loops idle and shows it.
    /// </summary>
    IEnumerator PlayLoopSpine(string _unit_id)
    {
        yield return new WaitUntil(() =>
        {
            return unit_spine.AnimationState != null;
        });
        unit_spine.AnimationState.SetAnimation(0, "idle", true);
        unit_spine.gameObject.SetActive(true);
    }

    /// <summary>
    /// The index is drawn before the array is filled; each known unit id has two line keys.
    /// </summary>
    string RandomTalkText(string _unit_id)
    {
        string[] card_talk = new string[2];
        int rand_pick = UnityEngine.Random.Range(0, card_talk.Length);
        if (_unit_id == "106")
        {
            card_talk[0] = "041000145";
            card_talk[1] = "041000146";
        }
        else if (_unit_id == "138")
        {
            card_talk[0] = "041000143";
            card_talk[1] = "041000144";
        }
        else if (_unit_id == "148")
        {
            card_talk[0] = "041000147";
            card_talk[1] = "041000148";
        }
        else
        {
            card_talk[0] = "123";
            card_talk[1] = "123";
        }

        return card_talk[rand_pick];
    }

    /// <summary>
    /// Opens the unit info panel for the given id, as the detail button does for the card in
    /// position 0.
    /// </summary>
    public void ShowCharInfo(string charId)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        PanelManager.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, new object[]
        {
            charId
        });
        PanelManager.Instance.ShowPanel(GamePanelType.PartyUnitInfo);
    }

    private void SetTopCurrency()
    {
        this.RefreshQuartz();
        this.RefreshGold();
    }

    /// <summary>
    /// A day's red point is lit if any mission of any type on that day is WAIT_FOR_RECEIVE; the
    /// inner break and the check below stop both loops at the first such mission.
    /// </summary>
    void CheckAllDayTabRedPoint()
    {
        foreach (var tab in m_EventSevenDaysTabObjList)
        {
            var day_key = tab.name;
            bool needToShowRedPoint = false;
            foreach (var typeKey in sevenDaysData.activity_reward_list[day_key].type_list.Keys)
            {
                needToShowRedPoint = false;
                foreach (var typeKey2 in sevenDaysData.activity_reward_list[day_key].type_list[typeKey].Keys)
                {
                    if (sevenDaysData.activity_reward_list[day_key].type_list[typeKey][typeKey2].receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
                    {
                        needToShowRedPoint = true;
                        break;
                    }
                }
                if (needToShowRedPoint)
                {
                    break;
                }
            }
            tab.transform.Find("RedPoint_Image").gameObject.SetActive(needToShowRedPoint);
        }
    }

    /// <summary>
    /// Called by a mission slot once its reward is received: updates the tab red points, then the
    /// reward boxes and the progress bar.
    /// </summary>
    void ButtonChangeStatusToReceived()
    {
        CheckRedPoint();
        RefreshProgressAndBoxStatus();
    }

    /// <summary>
    /// Only ever switches red points off: when the selected type no longer has a WAIT_FOR_RECEIVE
    /// mission, its tab's red point goes off, and if no type tab is still lit, the selected day
    /// tab's red point goes off too.
    /// </summary>
    void CheckRedPoint()
    {
        // Skipped when the red point is already off, because there is nothing to clear.
        if (this.targetTypeTabObj.transform.Find("RedPoint_Image").gameObject.activeSelf)
        {
            bool needToShowRedPoint = false;

            string dayKey = this.targetDayTabObj.name;
            string typeKey = this.targetTypeTabObj.name;

            foreach (var missionKey in this.sevenDaysData.activity_reward_list[dayKey].type_list[typeKey].Keys)
            {
                if (this.sevenDaysData.activity_reward_list[dayKey].type_list[typeKey][missionKey].receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
                {
                    needToShowRedPoint = true;
                    break;
                }
            }
            if (!needToShowRedPoint)
            {
                this.targetTypeTabObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
                bool hasRechargeTabRedPoint = false;
                foreach (var tab in this.typeTabArray)
                {
                    if (tab.transform.Find("RedPoint_Image").gameObject.activeSelf)
                    {
                        hasRechargeTabRedPoint = true;
                        break;
                    }
                }
                if (!hasRechargeTabRedPoint)
                {
                    this.targetDayTabObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// An end time of 0 means that countdown is not updated, and its text keeps its previous value;
    /// both texts use GameManager's display string for the given end time.
    /// </summary>
    void CheckTimeLeft()
    {
        if (sevenDaysData != null && sevenDaysData.activity_end_at != 0)
        {
            CLASS.TimeLeftInfo data = GameManager.Instance.CheckTimeLeft(sevenDaysData.activity_end_at, true);
            eventTimeLeftText.text = data.displayString;
        }
        if (sevenDaysData != null && sevenDaysData.activity_receiving_end_at != 0)
        {
            CLASS.TimeLeftInfo data = GameManager.Instance.CheckTimeLeft(sevenDaysData.activity_receiving_end_at, true);
            receiveTimeLeftText.text = data.displayString;
        }
    }
    #endregion
    #endregion
    #region Enum BUTTON_RECEVIE_STATUS
    /// <summary>
    /// receiving_status arrives as an int and is compared through casts; the implicit values are
    /// OTHER = 2 and RECEIVED = 3.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        OTHER,
        RECEIVED,
    }
    #endregion Enum BUTTON_RECEVIE_STATUS
}
