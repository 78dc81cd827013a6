/*
 * Runs the lobby's top bar: player name, level, experience, VIP, party power, gold, quartz and
 * stamina labels, plus event shortcut buttons whose visibility, red dot, icon, caption and expiry
 * come from the server's lobby icon list. In() subscribes to GameManager refresh events, loads the
 * user level table, sums the main party's power, fills the labels and then requests the icon list,
 * whose callback passes each returned key through CheckButton. OnOut undoes this by killing
 * tweens, hiding every mapped icon, zeroing the power total and unsubscribing, and Out releases
 * the cached master data. Each frame Update advances a locally stored countdown for the
 * first-purchase button, and every button click goes through one handler that opens the matching
 * panel, often only after a server request succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CLASS;
using APIClass;
using MasterClass;
using ENUM;
using ElneRo;
using System;
using System.Linq;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Spine;
using Spine.Unity;

public class GameLobby_Top : GamePanel
{
    public Text name_Text;
    public Text power_Text;
    /// <summary>
    /// Running total of the main party's power. SetPartyPower only adds to it, so OnOut sets it
    /// back to 0; otherwise each new In would add the same units on top of the old total.
    /// </summary>
    int main_power;
    public Text lv_Text;
    public Text exp_Text;
    public Text vip_Text;

    public Text gold_Text;
    public Text diamond_Text;
    public Text stamina_Text;
    public Text reChargeTime_Text;

    public Animation playerInfoAnimation;
    public GameObject playerInfo_btn;
    public GameObject gold_btn, diamond_btn, stamina_btn, infoClose_btn;

    public GameObject mission_btn;
    public GameObject login_btn;

    public GameObject new_firstpay_btn;
    public GameObject guildBattle_btn;
    public Text newFirstPurchaseFakeTimeLeftText;
    /// <summary>
    /// Deadline for the first-purchase countdown, in the units returned by Utility.GetTimestamp. It
    /// is stored in ObscuredPrefs per player uid so the countdown carries over between sessions.
    /// </summary>
    int newFirstPurchaseFakeTimeLeft = 0;

    public GameObject iap_btn;

    public GameObject top_btn;

    public GameObject reChargeTime_obj;
    public GameObject firstPayTip_obj;
    public GameObject blackMask_obj;

    public GameObject event_seven_days_btn;
    public GameObject eventSevenDays2Btn;
    public GameObject userReturnBtn;
    public GameObject pvpBtn;
    public GameObject eventBossBtn;

    public Image titleWord_Image;
    public GameObject vipCollider;

    public Image exp_image;
    Sequence firstPayTipSequence;

    /// <summary>
    /// Tracks the player-info animation toggle. ShowUI flips it after choosing a clip, and OnOut
    /// resets it to false so each new In starts with the same clip.
    /// </summary>
    bool isClose = false;

    /// <summary>
    /// Reads the cached Player_Me user data again on every access, so labels always show the values
    /// held in GameAPI at that moment.
    /// </summary>
    private APIClass.Player_Me.User_Data playerMeUserData {
        get { return GameAPI.Instance.GetPlayer_Me().user_data; }
    }

    public Text power_Title_Text;

    public GameObject event_stage_button;
    /// <summary>
    /// Tutorial event id. While it is unfinished, In keeps the black mask active over the top bar.
    /// </summary>
    private readonly string eventCheckPoint = "newbie005";
    private Dictionary<string, User_Level_Data> master_UserLevel;
    private Dictionary<string, Event_Lobby_Icon_List.Icon_Data> m_IconData;

    /// <summary>
    /// Master-data tables loaded by SetMasterData are recorded here, and Out hands the list to
    /// MasterDataManager.ResetMasterData.
    /// </summary>
    List<MasterData> resetList = new List<MasterData>();
    /// <summary>
    /// Expiry tweens created by CheckButton. OnOut kills them so a hidden panel does not later
    /// deactivate its buttons.
    /// </summary>
    List<Sequence> m_SequenceList = new List<Sequence>();
    /// <summary>
    /// Maps server lobby-icon keys to their buttons. Keys the server sends that are not in this map
    /// are ignored by CheckButton.
    /// </summary>
    Dictionary<string, GameObject> m_IconObjDict = new Dictionary<string, GameObject>();

    /// <summary>
    /// Button listeners and fixed captions are set once per object lifetime here, not in In, so
    /// reopening the panel does not assign them again.
    /// </summary>
    void Start() 
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    private void Update() 
    {
        CheckNewFirstPurchaseFakeTimeLeft();
    }

    void SetUILocalizationLabel() 
    {
        // Each shortcut button must have a child named "Btn_Text" holding a Text component, which
        // gets its default localized caption. CheckButton may later replace it with the server's
        // icon_text.
        Utility.GetComponent<Text>(mission_btn, "Btn_Text").text = Localization.GetString("016000053");
        Utility.GetComponent<Text>(login_btn, "Btn_Text").text = Localization.GetString("041000004");
        Utility.GetComponent<Text>(iap_btn, "Btn_Text").text = Localization.GetString("016000070");
        Utility.GetComponent<Text>(event_seven_days_btn, "Btn_Text").text = Localization.GetString("041000242");
        Utility.GetComponent<Text>(userReturnBtn, "Btn_Text").text = Localization.GetString("玩家回歸");
        power_Title_Text.text = Localization.GetString("021000017");
        Utility.GetComponent<Text>(event_stage_button, "Btn_Text").text = Localization.GetString("041000119");
    }

    protected override void OnOut() 
    {
        // Kill(false) stops each expiry tween without completing it, so their hide callbacks do
        // not run while the panel closes.
        foreach (Sequence item in m_SequenceList)
            item.Kill(false);
        m_SequenceList.Clear();

        // Hides every mapped button, so on the next In only the icons the server marks active
        // become visible again.
        foreach (string key in m_IconObjDict.Keys)
            m_IconObjDict[key].SetActive(false);

        main_power = 0;
        isClose = false;
        firstPayTipSequence.Kill(true);
        newFirstPurchaseFakeTimeLeftText.text = string.Empty;
        UnRegisterCallBack();
    }

    public override void Out(UnityEngine.Events.UnityAction action) 
    {
        // Releases master data cached for this panel, including every table SetMasterData added to
        // resetList. It also clears the whole onStamina delegate, not just this panel's handler.
        MonoBehaviourSingleton<CharacterStatManager>.Instance.ResetMasterData();
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        MonoBehaviourSingleton<GameManager>.Instance.onStamina = null;
        base.Out(action);
    }

    /// <summary>
    /// Every button uses the same OnClickFunction, which tells the buttons apart by reference. The
    /// "Plus_Btn" children of gold, diamond and stamina are registered as well and lead to the same
    /// actions as their parents.
    /// </summary>
    void RegisterBtnEvent() 
    {
        EventListener.Get(playerInfo_btn).onClick = OnClickFunction;
        EventListener.Get(gold_btn).onClick = OnClickFunction;
        EventListener.Get(diamond_btn).onClick = OnClickFunction;
        EventListener.Get(stamina_btn).onClick = OnClickFunction;
        EventListener.Get(infoClose_btn).onClick = OnClickFunction;
        EventListener.Get(vipCollider).onClick = OnClickFunction;
        EventListener.Get(mission_btn).onClick = OnClickFunction;
        EventListener.Get(login_btn).onClick = OnClickFunction;
        EventListener.Get(new_firstpay_btn).onClick = OnClickFunction;
        EventListener.Get(guildBattle_btn).onClick = OnClickFunction;
        EventListener.Get(top_btn).onClick = OnClickFunction;
        EventListener.Get(iap_btn).onClick = OnClickFunction;
        EventListener.Get(event_seven_days_btn).onClick = OnClickFunction;
        EventListener.Get(eventSevenDays2Btn).onClick = OnClickFunction;
        EventListener.Get(userReturnBtn).onClick = OnClickFunction;
        EventListener.Get(Utility.GetGameObject(gold_btn, "Plus_Btn")).onClick = OnClickFunction;
        EventListener.Get(Utility.GetGameObject(diamond_btn, "Plus_Btn")).onClick = OnClickFunction;
        EventListener.Get(Utility.GetGameObject(stamina_btn, "Plus_Btn")).onClick = OnClickFunction;
        EventListener.Get(event_stage_button).onClick = OnClickFunction;
        EventListener.Get(pvpBtn).onClick = OnClickFunction;
        EventListener.Get(eventBossBtn).onClick = OnClickFunction;
    }

    void SetMasterData() 
    {
        // Passing resetList lets MasterDataManager record which tables this panel loaded, so Out
        // can release them. master_UserLevel is keyed by level as a string and gives the exp
        // needed to reach that level.
        master_UserLevel = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, User_Level_Data>>(MasterData.user_level_data, resetList);
        Dictionary<string, Item_Data> masterItemData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data, resetList);
    }

    /// <summary>
    /// The order matters: callbacks are registered first so no refresh is missed, the level table
    /// is loaded before SetPlayerInfo reads it, and GetPartyPower must finish before SetPlayerInfo
    /// writes power_Text. The icon list arrives later through its own callback.
    /// </summary>
    public override void In() 
    {
        RegisterCallBack();
        SetMasterData();
        GetPartyPower();
        SetPlayerInfo();
        RefreshUI();
        CheckLobbyIcon();

        // The mask blocks the top bar until the tutorial checkpoint is finished, unless tutorials
        // are disabled in the game settings.
        if (GameSettings.Instance.DisableTutorial)
            blackMask_obj.SetActive(false);
        else
            blackMask_obj.SetActive(!MonoBehaviourSingleton<EventManager>.Instance.IsEventFinished(eventCheckPoint));

        base.In();
    }

    protected override void OnIn() 
    {
        // The bubble appears only when first-transaction event data exists and its received_status
        // is anything other than 2.
        bool showFirstPayBubble = GameAPI.Instance.GetEvent_First_Transaction() != null && GameAPI.Instance.GetEvent_First_Transaction().received_status != 2;
        if (showFirstPayBubble)
            ShowFirstPayTip();
    }

    void CheckLobbyIcon() 
    {
        // The key-to-button map is filled on the first call only. On later calls it already holds
        // its entries, so reopening the panel does not add duplicate keys.
        if (m_IconObjDict == null || m_IconObjDict.Count <= 0)
        {
            m_IconObjDict.Add("first_topup", new_firstpay_btn);
            m_IconObjDict.Add("mission", mission_btn);
            m_IconObjDict.Add("sign_in", login_btn);
            m_IconObjDict.Add("limited_time_iap", iap_btn);
            m_IconObjDict.Add("event_stage", event_stage_button);
            m_IconObjDict.Add("event_seven_day", event_seven_days_btn);
            m_IconObjDict.Add("event_seven_day_part2", eventSevenDays2Btn);
            m_IconObjDict.Add("guild_war", guildBattle_btn);
            m_IconObjDict.Add("event_player_return", userReturnBtn);
            m_IconObjDict.Add("event_pvp", pvpBtn);
            m_IconObjDict.Add("event_boss", eventBossBtn);
        }

        // The icon list is fetched from the server, and LobbyIconAction runs when it arrives.
        MonoBehaviourSingleton<GameManager>.Instance.GetEvent_Lobby_Icon_List(() => LobbyIconAction());
    }

    void LobbyIconAction() 
    {
        Event_Lobby_Icon_List data = GameAPI.Instance.GetEvent_Lobby_Icon_List();
        if (data != null)
        {
            // Only keys the server returns are checked. Buttons whose keys are missing from the
            // response stay hidden from OnOut, or keep whatever state they had on the first In.
            m_IconData = data.lobby_icons;
            foreach (string key in m_IconData.Keys)
                CheckButton(key);

            // An "iap" popup flag of true is saved as "smart_iap" in ObscuredPrefs, then cleared
            // in the cached response so later passes over the same data do not save it again.
            if (data.popup_list != null && data.popup_list.ContainsKey("iap") && data.popup_list["iap"])
            {
                ObscuredPrefs.SetBool("smart_iap", data.popup_list["iap"]);
                data.popup_list["iap"] = false;
            }
        }
    }

    void CheckButton(string key) 
    {
        if (!m_IconObjDict.ContainsKey(key))
            return;

        GameObject obj = m_IconObjDict[key];
        // The button is hidden first, so a key with null data ends up hidden, and so does one
        // whose data has is_active false.
        obj.SetActive(false);

        Event_Lobby_Icon_List.Icon_Data data = m_IconData.ContainsKey(key) ? m_IconData[key] : null;
        if (data == null)
            return;

        obj.SetActive(data.is_active);
        if (!data.is_active)
            return;

        // A red dot appears only when the button has a "RedPoint_Image" child, and it follows
        // is_spot_on.
        GameObject tmp_title = Utility.GetGameObject(obj, "RedPoint_Image");
        if (tmp_title != null)
            tmp_title.SetActive(data.is_spot_on);

        if (!string.IsNullOrEmpty(data.icon_image))
        {
            // A RawImage icon is loaded from an asset bundle, and once it loads the button's alpha
            // is set back to 1, except for "Btn_Text". If there is no RawImage, a "Btn_Image"
            // Image gets its sprite from SpriteManager instead.
            if (Utility.GetComponent<RawImage>(obj, "Btn_RawImage") != null)
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(data.icon_image, Utility.GetComponent<RawImage>(obj, "Btn_RawImage"), () => Utility.SetAlpha(obj.transform, 1, new List<string>() { "Btn_Text" }));
            else if (Utility.GetComponent<Image>(obj, "Btn_Image") != null)
                Utility.GetComponent<Image>(obj, "Btn_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(data.icon_image);
        }

        if (!string.IsNullOrEmpty(data.icon_text) && Utility.GetComponent<Text>(obj, "Btn_Text") != null)
            Utility.GetComponent<Text>(obj, "Btn_Text").text = Localization.GetString(data.icon_text);

        // An end_at of 0 or less means the button never expires. The first-purchase button uses
        // the stored countdown, while every other button gets a one-shot tween that hides it when
        // time runs out.
        if (data.end_at > 0)
        {
            if (key.Equals("first_topup"))
            {
                SetNewFirstPurchaseFakeTimeLeft(data.end_at);
            }
            else
            {
                Sequence mySequence = DOTween.Sequence();
                m_SequenceList.Add(mySequence);

                long now_timestamp = Utility.GetUtcTimestamp();
                // end_at is an absolute UTC timestamp in seconds, and the interval is the time
                // left until it. For example, end_at 1,000,600 with now 1,000,000 hides the button
                // after 600 seconds.
                int time_left = data.end_at - (int)now_timestamp;

                mySequence.AppendInterval(time_left).AppendCallback(() =>
                {
                    obj.SetActive(false);
                });
            }
        }
    }

    void RefreshUI() 
    {
        RefreshQuartzLabel();
        RefreshGoldLabel();
        RefreshPlayerLevelLabel();
        RefreshPlayerExpLabel();
        RefreshStaminaLabel();
        RefreshPlayerNickNameLabel();

        // The lobby title sprite is reloaded on each refresh, and SetNativeSize resizes the Image
        // to match that sprite.
        titleWord_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_lobby");
        titleWord_Image.SetNativeSize();
    }

    void SetPlayerInfo() 
    {
        name_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname();
        lv_Text.text = playerMeUserData.level.ToString();
        vip_Text.text = playerMeUserData.vip_level.ToString();
        power_Text.text = main_power.ToString("N0");
        // The exp cap comes from the level table entry for the next level. For example, level 10
        // with exp 1500 reads entry "11", and if that holds 3000 the text shows "1,500 / 3,000".
        // The fill uses next_exp from the user data instead.
        exp_Text.text = playerMeUserData.exp.ToString("N0") + " / " + master_UserLevel[(playerMeUserData.level + 1).ToString()].exp.ToString("N0");
        exp_image.fillAmount = (float)playerMeUserData.exp / (float)playerMeUserData.next_exp;
    }

    public void SetVipInfo() 
    {
        vip_Text.text = playerMeUserData.vip_level.ToString();
    }

    /// <summary>
    /// Gets GameManager's stamina recharge text through the onStamina event and shows it in the
    /// recharge label.
    /// </summary>
    void OnStamina(string text) 
    {
        if (reChargeTime_Text != null)
            reChargeTime_Text.text = text;
    }

    /// <summary>
    /// Each member id of the active party is turned into a string and looked up in the player's
    /// units. Only ids found there add to main_power.
    /// </summary>
    void GetPartyPower() 
    {
        GetMainParty();
        Player_Unit playerUnit = GameAPI.Instance.GetPlayer_Unit();

        for (int i = 0; i < main_party.Length; i++)
            SetPartyPower(playerUnit, main_party[i].ToString());
    }

    /// <summary>
    /// Starts as five zeros. If use_party is not a key in party_data, this array keeps its previous
    /// contents, and ids not found in unit_data add no power.
    /// </summary>
    int[] main_party = new int[5];
    void GetMainParty() 
    {
        Player_Party partyData = GameAPI.Instance.GetPlayer_Party();
        int main_party_num = GameAPI.Instance.GetPlayer_Party().use_party;
        if (partyData.party_data.ContainsKey(main_party_num.ToString()))
            main_party = partyData.party_data[main_party_num.ToString()];
    }

    private void SetPartyPower(Player_Unit unit, string key) 
    {
        if (unit.unit_data.ContainsKey(key))
            main_power += MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(key);
    }

    private void ShowUI() 
    {
        playerInfoAnimation.enabled = true;

        // With isClose false at first, the first call plays "PlayerInfoClose" and the next one
        // plays "PlayerInfoOpen", alternating from then on. PlayMode.StopAll stops the other clip
        // first.
        String animationName = isClose == true ? "PlayerInfoOpen" : "PlayerInfoClose";
        isClose = !isClose;

        playerInfoAnimation.Play(animationName, PlayMode.StopAll);
    }

    private void ShowFirstPayTip() 
    {
        // One cycle clears the tip text, waits 2 s, scales the bubble up over 0.25 s, sets the
        // localized bubble_text, waits 2 s and scales it back down. The last callback calls this
        // method again, so the bubble keeps looping until OnOut kills the sequence.
        firstPayTipSequence.Kill(true);
        firstPayTipSequence = DOTween.Sequence();
        firstPayTipSequence.PrependCallback(() => { Utility.GetComponent<Text>(firstPayTip_obj, "Tip_Text").text = string.Empty; })
                           .AppendInterval(2)
                           .Append(firstPayTip_obj.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.OutBack))
                           .AppendCallback(() =>
                           {
                               string name = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Main>(GamePanelType.GameLobby, PanelType.Main).GetStageAreaData();
                               Utility.GetComponent<Text>(firstPayTip_obj, "Tip_Text").text = Localization.GetString(GameAPI.Instance.GetEvent_First_Transaction().bubble_text);
                           })
                           .AppendInterval(2)
                           .Append(firstPayTip_obj.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 1), 0.25f).SetEase(Ease.InBack))
                           .AppendCallback(() => ShowFirstPayTip());
    }

    private void OnClickFunction(GameObject btn) 
    {
        // Clicks are ignored while the player-info animation plays, so a toggle cannot start
        // halfway through a clip.
        if (playerInfoAnimation.isPlaying)
            return;

        // The close button of the player info plays its own sound effect, and every other button
        // plays the common one.
        string soundName = btn == infoClose_btn ? "bat_ma_ju" : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(soundName);
        if (btn == infoClose_btn)
            ShowUI();
        else if (btn == gold_btn || btn == Utility.GetGameObject(gold_btn, "Plus_Btn"))
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.BuyGold);
        else if (btn == diamond_btn || btn == Utility.GetGameObject(diamond_btn, "Plus_Btn")) 
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.IAP);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.IAP);
        }
        else if (btn == stamina_btn || btn == Utility.GetGameObject(stamina_btn, "Plus_Btn"))
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.BuyAp);
        else if (btn == vipCollider) 
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.Vip);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.IAP);
        }
        else if (btn == playerInfo_btn || btn == top_btn) 
        {
            var login = GameAPI.Instance.GetLogin();
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.PlayerInfo, login.uid);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.PlayerInfo);
        }
        else if (btn == mission_btn)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Mission);
        else if (btn == login_btn)
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.SignIn);
		else if (btn == new_firstpay_btn)
			GameAPI.Instance.Event_Firstv2_Transaction((bool isSuccess, int errorCode, object userData) => {
				if (isSuccess) {
					MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.NewFirstPurchase);
				}
			});
		else if (btn == iap_btn)
			GameAPI.Instance.Event_Iap_List((bool isSuccess, int errorCode, object userData) => {
				// The event IAP popup needs both a successful request and a non-null iap_list in
				// the refreshed data.
				if (isSuccess && GameAPI.Instance.GetEvent_Iap_List().iap_list != null)
					MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.EventIAP);
			});
		else if (btn == event_stage_button)
			GameAPI.Instance.Player_Event_Stage((bool isSuccess, int errorCode, object userData) => {
				if (isSuccess) {
					// When the event stage list is empty, a toast message is shown instead of the
					// stage chooser.
					if (GameAPI.Instance.GetPlayer_Event_Stage().stage_data.Count > 0)
						MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.ChoiceEventStage);
					else
						MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("041000120"));
				}
			});
		else if (btn == event_seven_days_btn)
			GameAPI.Instance.Event_Get_Activity_Sevenday_List((isSuccess, errorCode, userData) => {
				if (isSuccess) {
					// Compares the device's local time with the activity's receiving end,
					// inclusive. Once that moment has passed, the click fetches data but opens no
					// panel.
					bool showEventSevenDays = Utility.GetTimestamp(System.DateTime.Now) <= GameAPI.Instance.GetEvent_Get_Activity_Sevenday_List().activity_receiving_end_at;
					if (showEventSevenDays)
						MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.EventSevenDays);
				}
			});
		else if (btn == eventSevenDays2Btn)
			GameAPI.Instance.Event_Get_Activity_Sevenday_Part2_List((isSuccess, errorCode, userData) => {
				if (isSuccess) {
					bool showEventSevenDays = Utility.GetTimestamp(System.DateTime.Now) <= GameAPI.Instance.GetEvent_Get_Activity_Sevenday_Part2_List().activity_receiving_end_at;
					if (showEventSevenDays)
						MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.EventSevenDaysExtended);
				}
			});
		else if (btn == userReturnBtn)
			GameAPI.Instance.Event_Get_Activity_Return_List((isSuccess, errorCode, userData) => {
				if (isSuccess) {
					bool showEventSevenDays = Utility.GetTimestamp(System.DateTime.Now) <= GameAPI.Instance.GetEvent_Get_Activity_Return_List().activity_receiving_end_at;
					if (showEventSevenDays)
						MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.UserReturn);
				}
			});
		else if (btn == guildBattle_btn) 
        {
            // A player with an empty guild_name is sent to the guild list. Otherwise their own
            // guild is looked up by name, and OnSystem_Corps_Query opens the guild lobby.
            if (GameAPI.Instance.GetPlayer_Me().user_data.guild_name == string.Empty)
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.ALLGuildList);
            else
                GameAPI.Instance.System_Corps_Query(SearchType.SELF.ToString(), GameAPI.Instance.GetPlayer_Me().user_data.guild_name, OnSystem_Corps_Query);
        }
        else if (btn == pvpBtn) 
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.EventPvp);
        }
        else if (btn == eventBossBtn) 
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.EventBoss);
        }
    }

    public void RefreshPlayerNickNameLabel() 
    {
        if (name_Text != null)
            name_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname();
    }

    public void RefreshPlayerLevelLabel() 
    {
        if (lv_Text != null)
            lv_Text.text = playerMeUserData.level.ToString();
    }

    /// <summary>
    /// Reads the next level's exp from the level table, so it throws if the player's level + 1 has
    /// no entry. The fill is exp divided by that value, for example 1500 / 3000 = 0.5.
    /// </summary>
    public void RefreshPlayerExpLabel() 
    {
        int next_exp = master_UserLevel[(playerMeUserData.level + 1).ToString()].exp;
        if (exp_Text != null)
            exp_Text.text = playerMeUserData.exp.ToString("N0") + " / " + next_exp.ToString("N0");
        if (exp_image != null)
            exp_image.fillAmount = (float)playerMeUserData.exp / (float)next_exp;
    }

    public void RefreshQuartzLabel() 
    {
        if (diamond_Text != null)
            diamond_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz().ToString("N0");
    }

    public void RefreshStaminaLabel() 
    {
        if (reChargeTime_obj == null)
            return;

        // Stamina above the cap is drawn in a highlight colour using Unity rich text. Otherwise it
        // is drawn in white.
        string apColor = playerMeUserData.ap > playerMeUserData.ap_max ? "#FF4500FF" : "#FFFFFFFF";

        if (stamina_Text != null)
            stamina_Text.text = "<color=" + apColor + ">" + playerMeUserData.ap.ToString("N0") + "</color>" + " / " + playerMeUserData.ap_max.ToString("N0");

        // The recharge timer shows only while ap is below ap_max. For example, 80 / 100 shows it,
        // and 100 / 100 or 120 / 100 hide it.
        bool reChargeTime_active = playerMeUserData.ap < playerMeUserData.ap_max;
        reChargeTime_obj.SetActive(reChargeTime_active);
    }

    public void RefreshGoldLabel() 
    {
        if (gold_Text != null)
            gold_Text.text = playerMeUserData.gold.ToString("N0");
    }

    /// <summary>
    /// Fetches the icon list again, but updates only the first-purchase button: its visibility,
    /// countdown, icon and caption. m_IconData is replaced with the new list.
    /// </summary>
    public void CheckShowNewFirstPurchaseButton() 
    {
        MonoBehaviourSingleton<GameManager>.Instance.GetEvent_Lobby_Icon_List(() => 
        {
            m_IconData = GameAPI.Instance.GetEvent_Lobby_Icon_List().lobby_icons;
            string key = "first_topup";
            Event_Lobby_Icon_List.Icon_Data iconData = m_IconData.ContainsKey(key) ? m_IconData[key] : null;
            bool isActive = iconData != null ? m_IconData[key].is_active : false;

            new_firstpay_btn.SetActive(isActive);

            if (isActive)
            {
                SetNewFirstPurchaseFakeTimeLeft(iconData.end_at);
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(iconData.icon_image, Utility.GetComponent<RawImage>(new_firstpay_btn, "Btn_RawImage"), () =>
                {
                    Utility.SetAlpha(new_firstpay_btn.transform, 1, null);
                    Utility.GetComponent<Text>(new_firstpay_btn, "Btn_Text").text = Localization.GetString(iconData.icon_text);
                });
            }
        });
    }

    void SetNewFirstPurchaseFakeTimeLeft(int endAt) 
    {
        // The prefs key includes the player uid, so each account on the device keeps its own
        // countdown.
        string key = CONST.Player_Perfs_Key_New_First_Purchase_Fake_Time_Left + CONST.Player_Uid;

        if (ObscuredPrefs.HasKey(key)) 
        {
            newFirstPurchaseFakeTimeLeft = ObscuredPrefs.GetInt(key);
            // A stored deadline that has already passed is replaced by now plus endAt, which is
            // treated here as a duration. For example, now 1,000,000 with endAt 3600 stores
            // 1,003,600.
            if (Utility.GetTimestamp(System.DateTime.Now) >= newFirstPurchaseFakeTimeLeft) 
            {
                newFirstPurchaseFakeTimeLeft = (int)(Utility.GetTimestamp(System.DateTime.Now) + endAt);
                ObscuredPrefs.SetInt(key, newFirstPurchaseFakeTimeLeft);
            }
        }
        else 
        {
            // With no stored value, the first deadline is built from activity_end_at in the
            // first-transaction event data, not from endAt.
            newFirstPurchaseFakeTimeLeft = (int)(Utility.GetTimestamp(System.DateTime.Now) + GameAPI.Instance.GetEvent_Firstv2_Transaction().activity_end_at);
            ObscuredPrefs.SetInt(key, newFirstPurchaseFakeTimeLeft);
        }
    }

    private void OnSystem_Corps_Query(bool isSuccess, int errorCode, object userData) 
    {
        if (isSuccess) 
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.GuildLobby, 8);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.GuildLobby);
        }
    }

    //手動設置是否顯示Lob的按鈕
    public void ForceSetStageButton(string key, bool set_btn_active) 
    {
        // The button alpha is set to 1 when shown and 0 when hidden, except for "Btn_Text". The
        // key must already be in m_IconObjDict, or the indexer throws KeyNotFoundException.
        int b2i = set_btn_active == true ? 1 : 0;
        GameObject target_school_stage_button = m_IconObjDict[key];
        target_school_stage_button.SetActive(set_btn_active);
        Utility.SetAlpha(target_school_stage_button.transform, b2i, new List<string>() { "Btn_Text" });
    }

    public void SetEventStageBtnRedPoint(string key, bool set_active) 
    {
        // The key must map to a button that has a "RedPoint_Image" child.
        GameObject redPoint = Utility.GetGameObject(m_IconObjDict[key], "RedPoint_Image");
        redPoint.SetActive(set_active);
    }

    void CheckNewFirstPurchaseFakeTimeLeft() 
    {
        //倒數計時中
        if (new_firstpay_btn.gameObject.activeSelf) 
        {
            // Runs every frame from Update while the first-purchase button is active.
            TimeLeftInfo timeLeft = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(newFirstPurchaseFakeTimeLeft, true);
            if (timeLeft.timeOut)
            {
                // When the countdown hits zero it restarts at now plus the first_topup end_at and
                // is saved again, so the label keeps counting down as long as the button is shown.
                newFirstPurchaseFakeTimeLeft = (int)(Utility.GetTimestamp(System.DateTime.Now) + m_IconData["first_topup"].end_at);
                ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_New_First_Purchase_Fake_Time_Left + CONST.Player_Uid, newFirstPurchaseFakeTimeLeft);
            }
            else
                newFirstPurchaseFakeTimeLeftText.text = timeLeft.displayString;
        }
    }

    /// <summary>
    /// Each call adds another copy of these handlers to GameManager's events. OnOut removes them
    /// through UnRegisterCallBack, so each In/OnOut pair leaves no extra handlers behind.
    /// </summary>
    private void RegisterCallBack() 
    {
        MonoBehaviourSingleton<GameManager>.Instance.onQuartzRefresh += RefreshQuartzLabel;
        MonoBehaviourSingleton<GameManager>.Instance.onGoldRefresh += RefreshGoldLabel;
        MonoBehaviourSingleton<GameManager>.Instance.onPlayerLevelRefresh += RefreshPlayerLevelLabel;
        MonoBehaviourSingleton<GameManager>.Instance.onPlayerExpRefresh += RefreshPlayerExpLabel;
        MonoBehaviourSingleton<GameManager>.Instance.onApRefresh += RefreshStaminaLabel;
        MonoBehaviourSingleton<GameManager>.Instance.onStamina += OnStamina;
    }

    private void UnRegisterCallBack() 
    {
        MonoBehaviourSingleton<GameManager>.Instance.onQuartzRefresh -= RefreshQuartzLabel;
        MonoBehaviourSingleton<GameManager>.Instance.onGoldRefresh -= RefreshGoldLabel;
        MonoBehaviourSingleton<GameManager>.Instance.onPlayerLevelRefresh -= RefreshPlayerLevelLabel;
        MonoBehaviourSingleton<GameManager>.Instance.onPlayerExpRefresh -= RefreshPlayerExpLabel;
        MonoBehaviourSingleton<GameManager>.Instance.onApRefresh -= RefreshStaminaLabel;
        MonoBehaviourSingleton<GameManager>.Instance.onStamina -= OnStamina;
    }
}
