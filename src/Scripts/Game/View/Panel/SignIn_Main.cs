/*
 * Runs the monthly sign-in panel. On entry it loads master tables and waits for the lobby
 * background. It then draws the day's character, one pooled tile per day of the current month, and
 * the sign-in or patch button, all from the server's sign-in form. Confirm claims today's reward;
 * once today is claimed, patch spends quartz to claim one more missed day. Both paths call the
 * same reward API, add one to month_sign_in_count locally, mark the tile at that count as
 * received, redraw the buttons and show the item obtained.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CLASS;
using ENUM;
using MasterClass;
using ElneRo;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SignIn_Main : GamePanel {
    /// <summary>
    /// Background sprite names for a day tile; the effect variant is used when that day's
    /// show_reward_effect is set.
    /// </summary>
    private const string SIGN_IN_BG_WITHOUT_EFFECT_SPRITE_NAME = "sign_button1";
    private const string SIGN_IN_BG_WITH_EFFECT_SPRITE_NAME = "sign_button2";

    public RawImage bg_RawImage;

    public ScrollRect scrollRect;

    //Char spine
    public SkeletonGraphic charSpineScript;
    public Text charMurmurText;
    public GameObject switchToCharInfoBtnObj;

    //Bottom buttons
    public GameObject patchBtnObj;
    public GameObject confirmBtnObj;
    public GameObject helpBtnObj;

    //Daily reward obj
    public GameObject dailyRewardObj;

    // Master Data
    private Dictionary<string, Rule_Description_Setting_Data> rule_description_setting;
    private Dictionary<string, Reward_Data> giftbox_reward_data;
    private Dictionary<string, Daily_Reward_Data> daily_reward_data;
    private Dictionary<string, Item_Data> item_data;
    private Dictionary<string, Character_Data> character_data;
    /// <summary>
    /// Every GetMaster_Data call in SetMasterData receives this list, and Out hands the same list
    /// to ResetMasterData so those tables are released together.
    /// </summary>
    private List<MasterData> masterDataList = new List<MasterData>();

    //Pool
    private List<GameObject> m_dailyRewardItemObjList = new List<GameObject>();
    /// <summary>
    /// Spawning and despawning day tiles must use this same tag and m_dailyRewardItemObjList; the
    /// list keeps tiles in spawn order, which SetRewarObjAsReceived indexes by day.
    /// </summary>
    private readonly string DAILY_REWARD_ITEM_OBJECT_TAG = "DAILY_REWARD_ITEM_OBJECT_TAG";

	/// <summary>
	/// Not stored: each access goes back to GameAPI's current sign-in form, and the local updates
	/// after a successful claim are written through this property.
	/// </summary>
	APIClass.Event_Get_Sign_In_Form.Daily_Reward_Data playerSignInData { get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Sign_In_Form().daily_reward_data; } }

	// Patch
    int patchQuartzCost { get { return playerSignInData.buy_sign_in_conut < 1 ? 20 : 20 + (playerSignInData.buy_sign_in_conut - 1) * 10; } }

    /// <summary>
    /// Must run before RefreshUI, because SetChar and CreateDailyRewardsAndSetInfo index
    /// daily_reward_data and giftbox_reward_data without checks.
    /// </summary>
    private void SetMasterData() {
        // Master
        rule_description_setting = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Rule_Description_Setting_Data>>(MasterData.rule_description_setting_data, masterDataList);
        item_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data, masterDataList);
        giftbox_reward_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Reward_Data>>(MasterData.giftbox_reward_data, masterDataList);
        daily_reward_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Daily_Reward_Data>>(MasterData.daily_reward_data, masterDataList);
        character_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(MasterData.character_data, masterDataList);
    }

    #region MonoBehaviour functions
    /// <summary>
    /// Button wiring and the patch label are set once per component, not on every In.
    /// </summary>
    private void Awake() {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }
    #endregion

    #region Register/Set Btn Event
    private void RegisterBtnsEvent() {
        // All four buttons share OnClickFunction, which tells them apart by comparing the clicked
        // GameObject.
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(patchBtnObj).onClick = OnClickFunction;
        EventListener.Get(switchToCharInfoBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }
    #endregion
    #region Button Click Function

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(patchBtnObj, "Text").text = Localization.GetString("041000005");
    }
    public void OnClickFunction(GameObject clickedObj) {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        // OK
        if (clickedObj == confirmBtnObj) {
            // Blocks a second claim on the same day.
            if (playerSignInData.today_sign_in) {
                return;
            }

            // On success the local form is updated to match the server instead of being fetched
            // again: today becomes signed, the month count grows by one, and the tile at the new
            // count is marked. A failed call changes nothing.
            MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Sign_In_Reward((isSuccess, errorCode, userData) => {
                if (isSuccess) {
                    API.EventLog("DAILY_CHECK", new string[]{"1"});
                    playerSignInData.today_sign_in = true;
                    playerSignInData.month_sign_in_count += 1;

                    SetRewarObjAsReceived(playerSignInData.month_sign_in_count);

                    SetButton();
                    ShowReceivedReward();
                }
            }, true, null);
        } else if (clickedObj == patchBtnObj) {
            // Patching is only allowed after today's claim, the same state in which SetButton
            // shows the patch button.
            if (!playerSignInData.today_sign_in) {
                return;
            }

            // Quartz is read once, when the dialog opens; confirm compares this snapshot with the
            // cost computed at confirm time.
            int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
			// Cost shown in the dialog: with buy_sign_in_conut at 0 or 1 it is 20, and each
			// further purchase adds 10, e.g. a count of 3 gives 20 + 2 * 10 = 40.
			string content = string.Format(Localization.GetString("041000006"), "<color=#60fdfbff>" + patchQuartzCost + "</color>");
            UnityAction cancel = delegate
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Close);
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);                
            };

            UnityAction confirm = delegate
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
                // Check quartz enough or not
                if (playerQuartz >= patchQuartzCost) {
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Sign_In_Reward((isSuccess, errorCode, userData) => {
                        if (isSuccess) {
                            // A higher purchase count raises the next patch cost by 10; SetButton
                            // below writes the new cost onto the patch button while missed days
                            // remain.
                            playerSignInData.buy_sign_in_conut++;

                            
                            playerSignInData.month_sign_in_count += 1;
                            SetRewarObjAsReceived(playerSignInData.month_sign_in_count);
                            SetButton();
                            // The confirmation dialog is closed only here, after success; a failed
                            // call leaves it open.
                            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);

                            ShowReceivedReward();
                        }
                    }, true, null);
                }
                else {
                    // Not enough quartz: a GotoBuyQuartz message is shown and the API is not
                    // called.
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                }
            };
            
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), content, confirm, cancel);
        }
        // 切換到角色詳細資訊
        else if (clickedObj == switchToCharInfoBtnObj) {

            // Today's entry is found from the device's current month and the server's now_day, the
            // same lookup SetChar uses.
            string month = Utility.LoadString(DateTime.Now.Month);
            string day = Utility.LoadString(playerSignInData.now_day);
            string modelID = daily_reward_data[month].day[day].model_id;

            // Opens unit info only when today's entry names a model; SetChar hides this button
            // otherwise.
            if (Utility.StringCheck(modelID)) {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, modelID);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.PartyUnitInfo);
            }
        }
        else if (clickedObj == helpBtnObj) {
             
            // Uses the tutorial popup when a rule description exists under the SignIn panel name,
            // otherwise an information popup with a fixed text key.
            if (this.rule_description_setting.ContainsKey(GamePanelType.SignIn.ToString())) {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Tutorials, GamePanelType.SignIn);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Tutorials);
            }
            else {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, "041000097");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
            }
        }
    }
    #endregion
    #region Panel operation
    public override void In() {

        SetMasterData();
        string bgName = MonoBehaviourSingleton<WeatherManager>.Instance.GetBgNameByWeather("lobby_bg");
        // RefreshUI and base.In run only after the background has loaded, so the panel opens with
        // its tiles already built.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(bgName, bg_RawImage, () => {
            Utility.SetAlpha(bg_RawImage.transform, 1f);
            RefreshUI();
            base.In();
        });
    }

    protected override void OnIn() {
        // Puts the day list back at the top each time the panel has opened.
        scrollRect.verticalNormalizedPosition = 1.0f;
    }

    /// <summary>
    /// Undoes what In and RefreshUI set up: background texture, spine, scroll position and pooled
    /// day tiles.
    /// </summary>
    private void Reset() {
        MonoBehaviourSingleton<GameManager>.Instance.SetTextureNull(true, bg_RawImage);
        charSpineScript.Clear();
        scrollRect.verticalScrollbar.value = 1f;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(DAILY_REWARD_ITEM_OBJECT_TAG, m_dailyRewardItemObjList);
    }

    public override void Out(UnityAction action) {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    protected override void OnOut() {
        Reset();
        // The lobby's queued popups resume only when no event is playing and the lobby is the
        // current panel.
        if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying && MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type == GamePanelType.GameLobby) {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Main>(GamePanelType.GameLobby, PanelType.Main).CheckNextPopupQueue();
        }
    }
    #endregion

    #region Refresh UI
    /// <summary>
    /// Redraws everything from playerSignInData; the tile list built here is what
    /// SetRewarObjAsReceived later indexes.
    /// </summary>
    private void RefreshUI() {
        SetChar();
        CreateDailyRewardsAndSetInfo();
        SetButton();
    }

    private void SetChar() {
        string month = Utility.LoadString(DateTime.Now.Month);
        string day = Utility.LoadString(playerSignInData.now_day);
        // Scale zero hides the spine until loading ends; the callback then sets x to -1.2, which
        // mirrors the character horizontally at 1.2 size.
        charSpineScript.transform.localScale = Vector3.zero;
        if (Utility.StringCheck(daily_reward_data[month].day[day].model_id)) {
            UnityAction callBack = () => {
                charSpineScript.Initialize(true);
                charSpineScript.AnimationState.SetAnimation(0, "idle", true);
                charSpineScript.transform.localScale = new Vector3(-1.2f, 1.2f, 1f);
            };
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(daily_reward_data[month].day[day].model_id, charSpineScript, callBack);
        }
        else {
            // Without a model there is nothing for unit info to show, so the switch button is
            // hidden.
            switchToCharInfoBtnObj.SetActive(false);
        }

        if (Utility.StringCheck(daily_reward_data[month].day[day].char_text)) {
            charMurmurText.gameObject.SetActive(true);
            charMurmurText.text = Localization.GetString(daily_reward_data[month].day[day].char_text);
        }
        else {
            // Hides the text's parent, so its container goes away together with the label.
            charMurmurText.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds a one-item list from the last sign-in reward response held by GameAPI, so it only
    /// matches the claim right after Event_Get_Sign_In_Reward succeeds.
    /// </summary>
    private void ShowReceivedReward() {
        CLASS.ItemInfo[] itemsInfo = new ItemInfo[1];
        itemsInfo[0] = new ItemInfo();
        itemsInfo[0].count = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Sign_In_Reward().receive_list.quantity;
        itemsInfo[0].id = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Sign_In_Reward().receive_list.reward_id;
        itemsInfo[0].type = (ItemOneSlotType)MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Sign_In_Reward().receive_list.reward_type;
        itemsInfo[0].lv = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Sign_In_Reward().receive_list.reward_lv;
        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemsInfo, true, null);
    }

    private void CreateDailyRewardsAndSetInfo() {
        string month = Utility.LoadString(DateTime.Now.Month);
        // Old tiles go back to the pool first so refreshes don't stack. New tiles are spawned in
        // the enumeration order of the month's day keys, which SetRewarObjAsReceived relies on
        // when it uses index day - 1.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(DAILY_REWARD_ITEM_OBJECT_TAG, m_dailyRewardItemObjList);
        foreach (string day in daily_reward_data[month].day.Keys) {
            Daily_Reward_Data.Day dayOfMonth = daily_reward_data[month].day[day];
            var obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(DAILY_REWARD_ITEM_OBJECT_TAG, dailyRewardObj, m_dailyRewardItemObjList);
            obj.name = day;

            // Double reward
            if (dayOfMonth.vip_lv > 0) {
                // The VIP badge shows only when vip_lv is above 0, e.g. vip_lv 3 and vip_add 2
                // read "3 X2".
                obj.transform.Find("Vip").gameObject.SetActive(true);
                Utility.GetComponent<Text>(obj, "Vip/Text").text = ("<color=#FAFF65FF>" + dayOfMonth.vip_lv + "</color> <color=white>X" + dayOfMonth.vip_add + "</color>");
            }
            else {
                obj.transform.Find("Vip").gameObject.SetActive(false);
            }

            // Set reward obj info
            string rewardID = dayOfMonth.reward_id;
            // Each tile has one slot, and every entry of reward_list is written into it, so the
            // slot ends up showing the last entry.
            Item_OneSlot item_OneSlot = obj.GetComponentInChildren<Item_OneSlot>(true);
            for (int i = 0; i < giftbox_reward_data[rewardID].reward_list.Length; i++) {
                Reward_Data.Reward_List_Data reward_data = giftbox_reward_data[rewardID].reward_list[i];

                // Only ItemOneSlotType.經驗書 rewards get long-press details; among them,
                // EquipMaterial or Gashapon items are also given their level.
                if (reward_data.type == (int)ItemOneSlotType.經驗書) {
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(reward_data.item_id) == (int)Item_Type.EquipMaterial || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(reward_data.item_id) == (int)Item_Type.Gashapon) {
                        item_OneSlot.SetInfo(reward_data.item_id, reward_data.count, reward_data.lv, (ItemOneSlotType)reward_data.type).EnableLongPressShowItemDetail();
                    }
                    else {
                        item_OneSlot.SetInfo(reward_data.item_id, reward_data.count, (ItemOneSlotType)reward_data.type).EnableLongPressShowItemDetail();
                    }
                }
                else {
                    item_OneSlot.SetInfo(reward_data.item_id, reward_data.count, (ItemOneSlotType)reward_data.type);
                }
            }

            string bg_spriteName = dayOfMonth.show_reward_effect ? SIGN_IN_BG_WITH_EFFECT_SPRITE_NAME : SIGN_IN_BG_WITHOUT_EFFECT_SPRITE_NAME;
            Utility.GetComponent<Image>(obj, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(bg_spriteName);
            // A day counts as received when its number is at most month_sign_in_count, e.g. with 5
            // claims, days 1 to 5 show the mark.
            obj.transform.Find("Received").gameObject.SetActive(Utility.LoadInt(day) <= playerSignInData.month_sign_in_count);
            // Day number is drawn with two digits, e.g. 7 becomes "07".
            Utility.GetComponent<Text>(obj, "Text").text = Utility.LoadInt(day).ToString("00");

            // Days after the server's now_day are drawn at half alpha, while the slot's
            // DetailDescription is set back to full alpha.
            if (Utility.LoadInt(day) > playerSignInData.now_day) {
                Utility.SetAlpha(obj.transform, 0.5f);
                Utility.SetAlpha(obj.GetComponentInChildren<Item_OneSlot>().gameObject.transform.Find("DetailDescription").transform, 1f);
            }
            else {
                Utility.SetAlpha(obj.transform, 1f);
            }

            if (Utility.LoadInt(day) <= playerSignInData.month_sign_in_count) {
                Utility.SetAlpha(obj.transform.Find("Received/whiteBg_Image"), 0.5f);
            }
            item_OneSlot.SetBlackMaskAlpha(0);
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// While now_day exceeds month_sign_in_count, unclaimed days remain: before today's claim only
    /// confirm shows, with its normal label; after the claim only patch shows, with the current
    /// cost. Once the count reaches now_day, e.g. day 10 with 10 claims, confirm is shown grey with
    /// another label and its red point hidden.
    /// </summary>
    private void SetButton() {
        if (playerSignInData.now_day > playerSignInData.month_sign_in_count) {
            confirmBtnObj.SetActive(!playerSignInData.today_sign_in);
            patchBtnObj.SetActive(playerSignInData.today_sign_in);
            if (playerSignInData.today_sign_in) {
                Utility.GetComponent<Text>(patchBtnObj, "Quartz/Text").text = patchQuartzCost.ToString();
                confirmBtnObj.SetActive(false);
                patchBtnObj.SetActive(true);
            }
            else {
                Utility.SetAlpha(confirmBtnObj.transform, 1f);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000004");
                confirmBtnObj.SetActive(true);
                patchBtnObj.SetActive(false);
            }
        }
        else {
            Utility.SetColor(confirmBtnObj.transform, new Color(0.5f, 0.5f, 0.5f, 1f));
            Utility.GetGameObject(confirmBtnObj, "RedPoint_Image").SetActive(false);
            Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000042");
            confirmBtnObj.SetActive(true);
            patchBtnObj.SetActive(false);
        }
    }

    /// <summary>
    /// Takes a 1-based day and reads index day - 1, so the day must lie between 1 and the tile
    /// count, and the tiles must be in day order.
    /// </summary>
    private void SetRewarObjAsReceived(int day) {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        GameObject obj = m_dailyRewardItemObjList[day - 1];
        obj.transform.Find("Received").gameObject.SetActive(true);
        // Color is a struct, so the alpha is changed on a copy and assigned back; this gives the
        // same half alpha that received tiles get when they are built.
        Color color = Utility.GetComponent<Image>(obj, "Received/whiteBg_Image").color;
        color.a = 0.5f;
        Utility.GetComponent<Image>(obj, "Received/whiteBg_Image").color = color;
    }
    #endregion
}
