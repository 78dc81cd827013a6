/*
 * Shows the details of one stage in a popup before the player enters or sweeps it. SetInfo takes
 * the stage key and calls ResetEnterPopupStageUI, which runs CalculateVariable first to cache
 * player, VIP and stage state in fields, then fills each UI section from those fields. OnIn spawns
 * pooled drop-item icons in rows of four and snaps the scroll view back to its first page.
 * OnClickFunction sends every registered button to one handler, which gates entering, sweeping and
 * buying sweep refreshes on AP, VIP level and sweep counts. OnOut clears sprites and returns
 * pooled objects, and Out resets the master data tables recorded in m_ResetList.
 */
using System.Collections;
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class Popup_EnterStageConfirm : GamePanel
{
    public GameObject closeBtnObj;
    /// <summary>
    /// OnOut and SetStars index this array from 0 to MAX_STAGE_STAR_COUNT - 1 without a length
    /// check, so it needs at least three images.
    /// </summary>
    public Image[] starImageArray;
    public Text stageNameLabel;
    public Text chapterNameLabel;
    /// <summary>
    /// SetRank reads indices 0, 1 and 2 directly, so this array needs at least three images, and
    /// all of them get the same rank sprite.
    /// </summary>
    public Image[] rankImageArray;
    public Text stageDescriptionLabel;
    /// <summary>
    /// Must carry an Item_OneSlot component and a child named "Collider", which SetSSSReward turns
    /// off once the reward has been received.
    /// </summary>
    public GameObject sssRewardItemObj;
    public GameObject sweepRemainingTimesObj;
    public GameObject sweepOnceBtnObj;
    public GameObject sweepMultipleBtnObj;
    public GameObject enterStageBtnObj;
    public GameObject apCostObj;
    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject helpBtnObj;
    public GameObject rankObj;
    public GameObject ruleRestrictionBtnObj;
    /// <summary>
    /// SetSweep shows or hides this node's parent as the whole sweep area, and moves the node
    /// itself by area type.
    /// </summary>
    public GameObject sweepBtnNodeObj;
    public GameObject refreshSweepTimesBtnObj;
    public GameObject alreadyReceiveObj;
    public GameObject InfoObj;

    // character
    //------------
    public RawImage leftCharacterRawImage;
    public RawImage leftCharacterNameRawImage;
    public Text leftCharacterDescriptionText;
    //attachment
    //------------
    public GameObject itemObj;
    /// <summary>
    /// Template for one row of icons; clones are parented to this template's parent.
    /// </summary>
    public GameObject itemLayoutObj;
    public ScrollSnap scrollSnap;
    public Text SSSReward_Title_Text;
    public Text attachment_Text;

    /// <summary>
    /// A stage counts as three-starred when its star count equals this value, which turns the sweep
    /// buttons white.
    /// </summary>
    private const int MAX_STAGE_STAR_COUNT = 3;
    private string stageKey;
    private MasterClass.Stage_Data stageData;
    private bool stageArriveThreeStar;
    /// <summary>
    /// Lowest VIP levels that unlock the multiple sweep for non-Normal and Normal areas. They hold
    /// -1 until CalculateVariable finds a flagged VIP entry; if none is found they stay -1, and any
    /// VIP level of -1 or more passes the check.
    /// </summary>
    private int openSweepThreeTimesVipLimit;
    private int openSweepTenTimesVipLimit;
    private int playerVipLv;
    /// <summary>
    /// Number of sweep refreshes already bought for this stage (charge_sweep_count); it sets the
    /// quartz price of the next refresh.
    /// </summary>
    private int playerSweepRefreshTimes;
    /// <summary>
    /// Sweeps already used on this stage (sweep_count), compared with stageSweepMaxTimes to block
    /// Elite entry and to show the refresh button.
    /// </summary>
    private int playerSweepTimes;
    private int playerSweepRefreshMaxTimes;
    private int stageSweepMaxTimes;
    private ENUM.AreaType areaType;
    private bool isEventStage;
    private bool isDailyStage;
    /// <summary>
    /// Pool tags; every spawned object is tracked in the matching list below, so OnOut can despawn
    /// it under the same tag.
    /// </summary>
    private readonly string ITEM_LAYOUT_OBJ_TAG = "EnterStageConfirm_ITEM_LAYOUT_OBJ_TAGTAG";
    private readonly string ITEM_OBJ_TAG = "EnterStageConfirm_ITEM_OBJ_TAG";
    /// <summary>
    /// Number of icons per layout row in CreateAttachmentAndSetInfo.
    /// </summary>
    private readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 4;
    private List<GameObject> m_ItemLayoutObjList = new List<GameObject>();
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    /// <summary>
    /// Each GetMaster_Data call that passes this list records its table here, and Out hands the
    /// list to ResetMasterData. The two lookups in CreateAttachmentAndSetInfo do not pass it.
    /// </summary>
    private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

    public Popup_EnterStageConfirm()
    {
    }

    /// <summary>
    /// Clears the star and rank sprites and the boss textures, then returns every spawned icon and
    /// row to the pool.
    /// </summary>
    protected override void OnOut()

    {
        for (int i = 0; i < MAX_STAGE_STAR_COUNT; ++i)
        {
            starImageArray[i].sprite = null;
        }
        for (int i = 0; i < rankImageArray.Length; ++i)
        {
            rankImageArray[i].sprite = null;
        }

        GameManager.Instance.SetTextureNull(true, leftCharacterRawImage, leftCharacterNameRawImage);

        PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        PoolManager.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
    }

    /// <summary>
    /// Resets the recorded master data tables before the base class runs the closing action.
    /// </summary>
    public override void Out(UnityAction action = null)
    {
        MasterDataManager.Instance.ResetMasterData(m_ResetList);
        base.Out(action);
    }

    /// <summary>
    /// Read live from the player data on each access, so the AP check in OnClickFunction uses the
    /// current value.
    /// </summary>
    private int playerAp
    {
        get
        {
            return GameAPI.Instance.GetPlayer_Me().user_data.ap;
        }
    }

    /// <summary>
    /// Subtracts the sweeps already used only for stages outside Normal areas that are not event
    /// stages. Example: an Elite stage with a maximum of 3 and 1 sweep done gives 2. A Normal stage
    /// with a maximum of 10 always shows 10.
    /// </summary>
    private int stageSweepRemainingTimes
    {
        get
        {
            int stageSweepRemainingTimes =
                (DataManager.Instance.GetStageAreaType(stageKey) != ENUM.AreaType.Normal) &&
                !GameManager.Instance.IsEventStage(stageKey) ?
                DataManager.Instance.GetStageMaxSweepCount(stageKey) - DataManager.Instance.GetStageAreadySweepTimes(stageKey) :
                DataManager.Instance.GetStageMaxSweepCount(stageKey);

            return stageSweepRemainingTimes;
        }
    }

    /// <summary>
    /// Unity calls Awake once per instance, so buttons are wired and static labels set once, not
    /// each time the popup opens.
    /// </summary>
    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
        sweepRemainingTimesObj.GetComponent<Text>("Title_Text").text = Localization.GetString("027000011");
        sweepOnceBtnObj.GetComponent<Text>("Text").text = Localization.GetString("010000046");
        enterStageBtnObj.GetComponent<Text>("Text").text = Localization.GetString("010000055");
        apCostObj.GetComponent<Text>("Title_Text").text = Localization.GetString("010000054");
        refreshSweepTimesBtnObj.GetComponent<Text>("Text").text = Localization.GetString("010000056");
        SSSReward_Title_Text.text = Localization.GetString("010000053");
        attachment_Text.text = Localization.GetString("010000052");
    }

    private void RegisterBtnsEvent()
    {
        // All buttons share one handler, which tells them apart by comparing object references.
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(sweepOnceBtnObj).onClick = OnClickFunction;
        EventListener.Get(sweepMultipleBtnObj).onClick = OnClickFunction;
        EventListener.Get(enterStageBtnObj).onClick = OnClickFunction;
        EventListener.Get(leftArrowObj).onClick = OnClickFunction;
        EventListener.Get(rightArrowObj).onClick = OnClickFunction;
        EventListener.Get(InfoObj).onClick = OnClickFunction;
        EventListener.Get(refreshSweepTimesBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        // The sound plays before any check, so it also plays when the action is refused
        // afterwards.
        string SE_name = clickedObj == closeBtnObj ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(SE_name);

        if (clickedObj == closeBtnObj) { PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm); }
        else if (clickedObj == sweepOnceBtnObj)
        {
            // Requests a single sweep; any value other than -1 is passed on as the count to sweep.
            int sweepCount = DataManager.Instance.GetPlayerCouldSweepCount(stageKey, 1);

            if (sweepCount == -1) //If player could not sweep, close EnterStageConfirm popup.
            {
                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm);
            }
            else
            {
                // The result popup is opened only in the completion callback, with 1 passed as the
                // sweep count to show.
                GameManager.Instance.Player_Stage_sweep(stageKey, sweepCount, () =>
                {
                    PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.StageSweepResult, stageKey, 1);
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.StageSweepResult);
                });
                // Only Elite stages redraw the sweep counters here, and the redraw runs outside
                // the completion callback.
                if (areaType == ENUM.AreaType.Elite)
                {
                    RefreshSweepUI();
                }
            }
        }
        else if (clickedObj == sweepMultipleBtnObj)
        {
            // Normal areas are gated by the ten-sweep VIP level and all other areas by the
            // three-sweep level. On failure a toast shows the required level and the stage's
            // maximum sweep count, and nothing is swept.
            if (areaType == ENUM.AreaType.Normal)
            {
                if (playerVipLv < openSweepTenTimesVipLimit)
                {
                    PanelManager.Instance.ShowToastMessage(
                        string.Format(Localization.GetString("010000044"),
                            openSweepTenTimesVipLimit,
                            DataManager.Instance.GetStageMaxSweepCount(stageKey)), 1f);

                    return;
                }
            }
            else
            {
                if (playerVipLv < openSweepThreeTimesVipLimit)
                {
                    PanelManager.Instance.ShowToastMessage(
                        string.Format(Localization.GetString("010000044"),
                            openSweepThreeTimesVipLimit,
                            DataManager.Instance.GetStageMaxSweepCount(stageKey)), 1f);
                    return;
                }
            }

            // Requests the stage's maximum sweep count; the value returned, which may differ, is
            // what is actually swept.
            int sweepCount = DataManager.Instance.GetPlayerCouldSweepCount(stageKey,
                DataManager.Instance.GetStageMaxSweepCount(stageKey));

            if (sweepCount == -1) //If player could not sweep, close EnterStageConfirm popup.
            {
                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm);
            }
            else
            {
                GameManager.Instance.Player_Stage_sweep(stageKey, sweepCount, () =>
                {
                    // The result popup receives the stage's maximum sweep count, not the
                    // sweepCount that was requested.
                    PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.StageSweepResult,
                        stageKey,
                        DataManager.Instance.GetStageMaxSweepCount(stageKey));

                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.StageSweepResult);
                });
                if (areaType == ENUM.AreaType.Elite)
                {
                    RefreshSweepUI();
                }
            }
        }
        else if (clickedObj == enterStageBtnObj)
        {
            // For daily stages, entry is blocked with a toast only when the player's stage data
            // has an entry for the current deep_id and that entry marks this stage as finished.
            if (isDailyStage)
            {
                if (GameAPI.Instance.GetPlayer_Stage().stage_data.ContainsKey(GameAPI.Instance.GetPlayer_Stage().deep_id))
                    if (GameAPI.Instance.GetPlayer_Stage().stage_data[GameAPI.Instance.GetPlayer_Stage().deep_id].stage[stageKey].is_finished)
                    {
                        PanelManager.Instance.ShowToastMessage(Localization.GetString("805020212"), 1f);
                        return;
                    }
            }
            // When AP is too low, the popup stays open and either the recovery popup (if the
            // player owns AP items) or the buy-AP popup opens instead.
            if (playerAp < DataManager.Instance.GetStageApCost(stageKey))
            {
                if (DataManager.Instance.CheckPlayerHaveAPItem())
                {
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.RecoverStamina);
                }
                else
                {
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BuyAp);
                }
            }
            else
            {
                // An Elite stage whose sweeps are used up blocks entry. The toast differs by
                // whether refreshes can still be bought.
                if (areaType == ENUM.AreaType.Elite)
                {
                    if (playerSweepTimes >= stageSweepMaxTimes)
                    {
                        if (playerSweepRefreshTimes >= playerSweepRefreshMaxTimes)
                        {
                            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000066"), 1f);
                        }
                        else
                        {
                            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000067"), 1f);
                        }
                        return;
                    }
                }

                // This popup closes before the stage key is handed to the friend-support selection
                // popup.
                PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm);
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectedFriendSupport, stageKey);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SelectedFriendSupport);
            }
        }
        else if (clickedObj == refreshSweepTimesBtnObj)
        {
            // Once the bought refreshes reach the VIP maximum, only a toast is shown.
            if (playerSweepRefreshTimes >= playerSweepRefreshMaxTimes)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000066"), 1f);
            }
            else
            {
                // The price grows by 5 quartz per refresh already bought. Example: after 2
                // refreshes the next one costs 2 * 5 + 30 = 40.
                const int START_COST = 30, ADD_COST = 5;
                int quartzCost = playerSweepRefreshTimes * ADD_COST + START_COST;
                // Quartz is read once, when the dialog is built; the confirm action compares
                // against this snapshot, not against a value read at confirmation.
                int playerQuartz = DataManager.Instance.GetPlayerTotalQuartz();
                string message = string.Format(Localization.GetString("015000068"),
                    "<color=#60fdfbff>" + quartzCost + "</color>");

                // Cancelling only plays the close sound.
                UnityAction leftAction = () => AudioManager.Instance.PlayEffect(CONST.SE_Close);

                UnityAction rightAction = () =>
                {
                    AudioManager.Instance.PlayEffect(CONST.SE_Common);
                    if (playerQuartz >= quartzCost)
                    {
                        // On success, the counts returned by the server are copied into the local
                        // stage data, then the fields are recalculated and the sweep section is
                        // redrawn.
                        GameAPI.Instance.Player_Stage_Charge_Sweep_Count(stageKey, (isSuccess, errorCode, userData) =>
                        {
                            if (isSuccess)
                            {
                                DataManager.Instance.GetPlayerStageData(stageKey).sweep_count =
                                    GameAPI.Instance.GetPlayer_Stage_Charge_Sweep_Count().sweep_count;
                                DataManager.Instance.GetPlayerStageData(stageKey).charge_sweep_count =
                                    GameAPI.Instance.GetPlayer_Stage_Charge_Sweep_Count().charge_sweep_count;
                                CalculateVariable(stageKey);
                                SetSweep();
                            }
                            else
                            {
                                // On failure, only the VIP status is fetched again to update the
                                // refresh maximum; the UI is not redrawn.
                                GameAPI.Instance.Player_Vip_Status(
                                    (isSuccess2, errorCode2, userData2) =>
                                    {
                                        if (isSuccess2)
                                        {
                                            playerSweepRefreshMaxTimes = GameAPI.Instance.GetPlayer_Vip_Status().vip_status.max_buy_elite_stage_count;
                                        }
                                    }
                                );
                            }
                        });
                    }
                    else
                    {
                        // Not enough quartz opens a message of type GotoBuyQuartz instead of
                        // calling the server.
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"),
                                                                Localization.GetString("810000002"),
                                                                MessageType.GotoBuyQuartz);
                    }
                };

                // rightAction is passed before leftAction, so confirming runs the purchase and
                // cancelling only plays a sound.
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), message, rightAction, leftAction);
            }
        }

        else if (clickedObj == InfoObj)
        {
            // The rule table is keyed by panel type name. If it has an entry for this popup, the
            // Tutorials popup opens for it; otherwise the Information popup opens.
            var rule_description_setting_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, m_ResetList);
            if (rule_description_setting_data.ContainsKey(ENUM.PopPanelType.EnterStageConfirm.ToString()))
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Tutorials, ENUM.PopPanelType.EnterStageConfirm);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Tutorials);
            }
            else
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "字串待補");
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
    }

    /// <summary>
    /// _data[0] must be the stage key as a string; any other type makes the cast throw.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        SetMasterData();
        stageKey = (string)_data[0];
        ResetEnterPopupStageUI(stageKey);
    }

    /// <summary>
    /// Loads the character table and records it in m_ResetList, so Out resets it as well.
    /// </summary>
    private void SetMasterData()
    {
        var character_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, m_ResetList);
    }


    /// <summary>
    /// CalculateVariable has to run first, because every Set method below reads the fields it
    /// fills.
    /// </summary>
    public void ResetEnterPopupStageUI(string _stageKey)
    {
        CalculateVariable(_stageKey);

        SetMainTitle();
        SetStageDescription();
        SetSSSReward();
        SetExtraAddition();
        SetSweep();
        SetApCost();
        SetLeftCharacter();
    }

    /// <summary>
    /// Builds the drop icons first, then starts the coroutine that resets the scroll position.
    /// </summary>
    protected override void OnIn()
    {
        CreateAttachmentAndSetInfo();
        StartCoroutine(ResetScrollView());
    }

    /// <summary>
    /// Yields two frames before snapping to page 0, so the page change happens after the rows
    /// spawned in OnIn have gone through two frame updates.
    /// </summary>
    private IEnumerator ResetScrollView()
    {
        yield return null;
        yield return null;
        scrollSnap.ChangePage(0);
    }

    /// <summary>
    /// Recalculates the cached fields and redraws only the sweep section, leaving the title,
    /// rewards and character as they are.
    /// </summary>
    public void RefreshSweepUI()
    {
        CalculateVariable(stageKey);
        SetSweep();
    }

    /// <summary>
    /// Fills every field the Set methods read. Event stages skip the sweep counts, so those two
    /// fields keep the values from the last stage shown.
    /// </summary>
    private void CalculateVariable(string _stageKey)
    {
        var stage_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, m_ResetList);
        var vip_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Vip_Data>>(ENUM.MasterData.vip_data, m_ResetList);

        stageKey = _stageKey;
        isEventStage = GameManager.Instance.IsEventStage(stageKey);
        isDailyStage = GameManager.Instance.IsDailyStage(stageKey);
        var player_data = GameAPI.Instance.GetPlayer_Me();

        // ! 事件關卡沒有掃蕩次數
        if (!isEventStage)
        {
            var stageData = DataManager.Instance.GetPlayerStageData(stageKey);
            playerSweepRefreshTimes = stageData.charge_sweep_count;
            playerSweepTimes = stageData.sweep_count;
        }
        // Reset to -1 so that the scan below can detect the first matching VIP entry.
        openSweepThreeTimesVipLimit = -1;
        openSweepTenTimesVipLimit = -1;
        stageSweepMaxTimes = DataManager.Instance.GetStageMaxSweepCount(stageKey);
        stageData = stage_data[stageKey];
        stageArriveThreeStar = DataManager.Instance.GetStageStarCount(stageKey) == MAX_STAGE_STAR_COUNT;
        playerVipLv = player_data.user_data.vip_level;
        areaType = DataManager.Instance.GetStageAreaType(stageKey);
        // The refresh maximum comes from the cached VIP status, not from vip_data.
        playerSweepRefreshMaxTimes = GameAPI.Instance.GetPlayer_Vip_Status().vip_status.max_buy_elite_stage_count;
        // The first key enumerated with each flag sets the limit, parsed by Utility.LoadInt.
        // Example: if the keys "3" and "5" both allow ten sweeps and "3" comes first, the limit is
        // 3.
        foreach (string key in vip_data.Keys)
        {
            if (vip_data[key].stage_sweep_10 && openSweepTenTimesVipLimit == -1)
            {
                openSweepTenTimesVipLimit = Utility.LoadInt(key);
            }
            if (vip_data[key].elite_sweep_3 && openSweepThreeTimesVipLimit == -1)
            {
                openSweepThreeTimesVipLimit = Utility.LoadInt(key);
            }
        }
    }

    /// <summary>
    /// Finds the chapter of the given stage through area_of_stage and collects that chapter's
    /// stages that have three stars. Returns null rather than an empty array when none qualify. The
    /// loop variable stageKey hides the field of the same name.
    /// </summary>
    private string[] GetCanSweepStagesArrayInThisChap(string _stageId)
    {
        var area_data = MasterDataManager.Instance.GetMaster_Data<MasterClass.Area_Data>(ENUM.MasterData.area_data, m_ResetList);
        string chapterKey = area_data.area_of_stage[_stageId];
        List<string> stageList = new List<string>();
        string[] result = null;

        foreach (string stageKey in area_data.area[chapterKey].stages.Keys)
        {
            if (DataManager.Instance.GetStageStarCount(stageKey) == MAX_STAGE_STAR_COUNT)
            {
                stageList.Add(stageKey);
            }
        }

        if (stageList.Count > 0)
        {
            result = new string[stageList.Count];
            result = stageList.ToArray();
        }

        return result;
    }

    private void SetLeftCharacter()
    {
        // Both boss images are shown only when boss_img passes StringCheck, and each load callback
        // raises its alpha to 1 once the texture arrives.
        leftCharacterRawImage.gameObject.SetActive(stageData.boss_img.StringCheck());
        leftCharacterNameRawImage.gameObject.SetActive(stageData.boss_img.StringCheck());

        if (stageData.boss_img.StringCheck())
        {
            AssetBundleManager.Instance.LoadCharacter(stageData.boss_img, leftCharacterRawImage, () => { leftCharacterRawImage.transform.SetAlpha(1);});
            AssetBundleManager.Instance.LoadCharacterName(stageData.boss_img, leftCharacterNameRawImage, () => {
                leftCharacterNameRawImage.SetNativeSize();
                leftCharacterNameRawImage.transform.SetAlpha(1); });
        }

        // The description's parent panel is hidden entirely when boss_info fails StringCheck.
        leftCharacterDescriptionText.transform.parent.gameObject.SetActive(stageData.boss_info.StringCheck());
        if (stageData.boss_info.StringCheck())
        {
            leftCharacterDescriptionText.text = Localization.GetString(stageData.boss_info);
        }
    }

    private void SetApCost()
    {
        // Shows ap_cost from the stage master data, while the entry check uses
        // DataManager.GetStageApCost.
        apCostObj.GetComponent<Text>("Sushi/Cost_Text").text = stageData.ap_cost.ToString();
    }

    private void SetSweep()
    {
        // Daily stages hide the whole sweep area.
        if (isDailyStage) sweepBtnNodeObj.transform.parent.gameObject.SetActive(false);
        else
        {
            sweepBtnNodeObj.transform.parent.gameObject.SetActive(true);
            bool playerVipLvArriveOpenSweepTimesLimit = ((areaType == ENUM.AreaType.Normal) ? playerVipLv >= openSweepTenTimesVipLimit : playerVipLv >= openSweepThreeTimesVipLimit);
            sweepRemainingTimesObj.GetComponent<Text>("Value_Text").text = stageSweepRemainingTimes.ToString();
            // Greying only changes the colour. The click handlers do not read stageArriveThreeStar
            // or the VIP flag computed here.
            sweepOnceBtnObj.GetComponent<Image>("Image").color = stageArriveThreeStar ? Color.white : Color.gray;
            sweepMultipleBtnObj.GetComponent<Image>("Image").color = (stageArriveThreeStar && playerVipLvArriveOpenSweepTimesLimit) ? Color.white : Color.gray;
            sweepMultipleBtnObj.GetComponent<Text>("Text").text = Localization.GetString("010000061", stageSweepRemainingTimes.ToString());
            // Normal areas move the button node up by 28 units; other areas keep it at the origin.
            sweepBtnNodeObj.transform.localPosition = areaType == ENUM.AreaType.Normal ?
                                                      new Vector2(0f, 28f) :
                                                      new Vector2(0f, 0f);
            // The remaining-sweep count is shown only for Elite areas.
            sweepRemainingTimesObj.SetActive(areaType == ENUM.AreaType.Elite);
            // The refresh button appears only outside Normal areas, and only when the sweeps used
            // equal the maximum exactly.
            refreshSweepTimesBtnObj.SetActive(areaType != ENUM.AreaType.Normal && playerSweepTimes == stageSweepMaxTimes);
        }
    }

    private void SetExtraAddition()
    {
    }

    /// <summary>
    /// Once the SSS reward has been received, shows the received marker, turns off the icon's
    /// Collider child and greys the icon.
    /// </summary>
    private void SetSSSReward()
    {
        bool hasGotSSSReward = DataManager.Instance.SSSRewardGot(stageKey);
        Item_OneSlot item_OneSlot = sssRewardItemObj.GetComponent<Item_OneSlot>();
        item_OneSlot.SetInfo(stageData.sss_reward.id, stageData.sss_reward.count, (ENUM.ItemOneSlotType)stageData.sss_reward.type).EnableLongPressShowItemDetail();

        alreadyReceiveObj.SetActive(hasGotSSSReward);
        sssRewardItemObj.transform.Find("Collider").gameObject.SetActive(!hasGotSSSReward);
        item_OneSlot.itemRawImage.color = hasGotSSSReward ? Color.gray : Color.white;

        alreadyReceiveObj.GetComponent<Text>("Text").text = Localization.GetString("010000059");
    }

    private void SetStageDescription()
    {
        var stage_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, m_ResetList);
        // drama_info is used as a localization key for the stage description.
        string stageDescription = stage_data[stageKey].drama_info.ToString();
        stageDescriptionLabel.text = Localization.GetString(stageDescription);
    }

    private void SetMainTitle()
    {
        SetStageNameLabel();
        SetStageChapterLabel();
        SetStars();
        SetRank();
    }

    /// <summary>
    /// The first rank image is always shown, the second for ss and sss, the third only for sss. The
    /// row moves by rank with integer maths: s gives 423 - 120 * 2 / 4 = 363, ss gives 393, and any
    /// other rank gives 423.
    /// </summary>
    private void SetRank()
    {
        const int maxMoveWidth = 423, rankSeparateMoveWidth = 120;
        int moveDistance = 0;
        ENUM.StageRank rank = DataManager.Instance.GetStageRank(stageKey);

        rankImageArray[0].gameObject.SetActive(true);
        rankImageArray[1].gameObject.SetActive(rank == ENUM.StageRank.ss || rank == ENUM.StageRank.sss);
        rankImageArray[2].gameObject.SetActive(rank == ENUM.StageRank.sss);

        var sprite = SpriteManager.Instance.LoadSprite(CONST.STAGE_RANK_BASE_SPRITE_NAME + rank);
        for (int index = 0; index < rankImageArray.Length; ++index)
        {
            rankImageArray[index].sprite = sprite;
        }

        if (rank == ENUM.StageRank.s)
        { moveDistance = maxMoveWidth - rankSeparateMoveWidth * 2 / 4; }
        else if (rank == ENUM.StageRank.ss)
        { moveDistance = maxMoveWidth - rankSeparateMoveWidth * 1 / 4; }
        else { moveDistance = maxMoveWidth - rankSeparateMoveWidth * 0 / 4; }

        rankObj.transform.localPosition = new Vector3(moveDistance, rankObj.transform.localPosition.y, 0);
    }

    private void SetStageNameLabel()
    {
        stageNameLabel.text = DataManager.Instance.GetStageName(stageKey);
    }

    private void SetStageChapterLabel()
    {
        chapterNameLabel.text = DataManager.Instance.GetStageSubTitle(stageKey);
    }

    /// <summary>
    /// Lights every star whose index is below the star count. Example: 2 stars lights indices 0 and
    /// 1 and darkens index 2.
    /// </summary>
    private void SetStars()
    {
        int starCount = DataManager.Instance.GetStageStarCount(stageKey);
        var lightStarImage = SpriteManager.Instance.LoadSprite(CONST.LIGHT_STAR_SPRITE_NAME);
        var darkStarImage = SpriteManager.Instance.LoadSprite(CONST.DARK_STAR_SPRITE_NAME);
        for (int index = 0; index < MAX_STAGE_STAR_COUNT; ++index)
        {
            starImageArray[index].sprite = index < starCount ?
                                           lightStarImage :
                                           darkStarImage;
        }
    }

    /// <summary>
    /// For each drop key, only the first entry of drop_list is used, and only if item_data knows
    /// that item. Each item id is shown once. A new row spawns whenever the number of placed icons
    /// is a multiple of four. Example: 5 distinct items give one row of four and a second row of
    /// one.
    /// </summary>
    private void CreateAttachmentAndSetInfo()
    {
        var stage_drop_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Drop_Data>>(ENUM.MasterData.stage_drop_data);
        var item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data);
        GameObject itemLayoutParentObj = null;
        int itemAmount = 0;
        List<string> itemIdList = new List<string>();

        foreach (string key in stageData.stage_drop_key_array)
        {
            if (stage_drop_data[key].drop_list != null && stage_drop_data[key].drop_list.Length > 0 && item_data.ContainsKey(stage_drop_data[key].drop_list[0].item_id))
            {
                if (itemAmount % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0)
                {
                    itemLayoutParentObj = PoolManager.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG,
                        itemLayoutObj,
                        m_ItemLayoutObjList);
                    // Each row is parented to the template's parent, so rows sit beside the
                    // template as siblings.
                    itemLayoutParentObj.transform.SetParent(itemLayoutObj.transform.parent);
                    itemLayoutParentObj.SetActive(true);
                }

                if (!itemIdList.Contains(stage_drop_data[key].drop_list[0].item_id))
                {
                    GameObject tmpObj = PoolManager.Instance.SpawnInList(ITEM_OBJ_TAG,
                        itemObj,
                        m_ItemObjList);
                    tmpObj.transform.SetParent(itemLayoutParentObj.transform);
                    tmpObj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                    // Each icon shows a count of 1 with its count text hidden, and opens item
                    // details on long press.
                    tmpObj.GetComponent<Item_OneSlot>().SetInfo(stage_drop_data[key].drop_list[0].item_id, 1, ENUM.ItemOneSlotType.Item).HideCountText().EnableLongPressShowItemDetail().DisableSetAlphaInAwake();
                    tmpObj.SetActive(true);
                    itemAmount++;

                    itemIdList.Add(stage_drop_data[key].drop_list[0].item_id);
                }
            }
        }
    }
}
