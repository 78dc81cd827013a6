/*
 * Shows one guild's details and turns its buttons and the introduction field into guild server
 * requests. SetGuildViewInfo must run first: it stores the guild data, reads the leaderboard
 * unlock level, decides whether the player may edit, fills every text and then calls SetButtons.
 * SetButtons shows a different set of controls on the guild page and on the guild-war page. Every
 * click goes through OnClickFunction, which compares the clicked object with each field. Server
 * replies come back through the OnSystem_ callbacks, which update the player data, the war status
 * and the UI held by the singletons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using MasterClass;
using CLASS;
using APIClass;

/// <summary>
/// 檢視視窗
/// </summary>
public class CastleGuild_View : MonoBehaviour
{
    #region Propeties
    /// <summary>
    /// Inspector references; Awake attaches click handlers to changeGuildName_btn, leave_btn,
    /// registerBattle_btn, rank_btn and the icon image, so each of these must be set before the
    /// object wakes.
    /// </summary>
    public GameObject leader_obj, member_obj, changeGuildName_btn, leave_btn, registerBattle_btn, rank_btn;
    public Image icon_image;
    public Text guildName_text, infoTitle_text, level_text;
    public InputField info_input;
    /// <summary>
    /// Null until SetGuildViewInfo runs; ValueCheck, SetButtons, the leave click and the exit
    /// callback all read it.
    /// </summary>
    private APIClass.System_Corps_Query.CorpsList_Data guildData;
    /// <summary>
    /// Denominator of the member line, as in "12/30" for 12 persons and a max of 30.
    /// </summary>
    private int corps_people_max;
    /// <summary>
    /// Player level needed for the leaderboard button; below it the button is grayed and clicks on
    /// it do nothing.
    /// </summary>
    private int rankAct_lv;
    /// <summary>
    /// True only when the player's member entry has position 1; it gates the introduction field,
    /// the icon click and the rename button.
    /// </summary>
    private bool isHaveAuthority;
    /// <summary>
    /// Keeps a second war registration request from being sent once registration is known.
    /// </summary>
    private bool isRegisterGuildBattle;

    //=========== 公會戰用 ==================
    public GameObject hint_obj;
    public Text message1_text, rewardcount_text, message2_text;
    /// <summary>
    /// The byte budget passed to CheckTextBytes is _byte * max_textCount, 3 * 70 = 210.
    /// </summary>
    private int max_textCount = 70;     //介紹字數上限
    private int _byte = 3;

    /// <summary>
    /// 戰爭報名狀態 
    /// </summary>
    private enum War_Apply_Status
    {
        /// <summary>
        /// These values are compared with the integer corps_war_apply_status from the city list.
        /// </summary>
        NoRegister = 0, //可報名
        Registered = 1, //已報名
        DontShowBtn = 2, //尚不可報名
    }

    //================ 初始化 ==================

    private void OnDisable()
    {
        // Hides leave and register buttons on disable so they stay hidden until SetButtons chooses
        // them again.
        ButtonsInit();
    }

    private void Awake()
    {
        // Runs once per instance, so handlers are not added twice.
        RegisterBtnEvent();
    }
    private void RegisterBtnEvent()
    {
        EventListener.Get(changeGuildName_btn).onClick = OnClickFunction;
        EventListener.Get(icon_image.gameObject).onClick = OnClickFunction;
        EventListener.Get(leave_btn).onClick = OnClickFunction;
        EventListener.Get(registerBattle_btn).onClick = OnClickFunction;
        EventListener.Get(rank_btn).onClick = OnClickFunction;
		// ValueCheck runs when editing ends, not on each keystroke.
		info_input.onEndEdit.AddListener(a=> {
			this.ValueCheck(this.info_input);
		});
    }

    public void SetGuildViewInfo(string guildID, APIClass.System_Corps_Query.CorpsList_Data data)
    {
        guildData = data;

        var act_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, UI_Activate_Data>>(ENUM.MasterData.ui_activate_data);
        // Entry "3" of the activation table holds the leaderboard unlock level; the Dictionary
        // indexer throws if the key is absent.
        rankAct_lv = act_data["3"].act_lv;

        corps_people_max = data.max_persons;
        // Looks up the logged-in player's own member record by uid.
        isHaveAuthority = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member[MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid].position == 1;
        // Non-leaders can neither type in the introduction nor click the icon.
        info_input.enabled = icon_image.raycastTarget = isHaveAuthority;
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(leader_obj, Localization.GetString("024000101"), MonoBehaviourSingleton<DataManager>.Instance.GetNickName(guildData.corpsmaster_nickname));
        level_text.text = data.corps_level.ToString();
        SetGuildIcon(guildData.corps_icon);
        SetGuildName(guildData.corps_name);
        SetGuildInfo(guildData.corps_info);
        SetGuildMemberCount(guildData.persons);
        infoTitle_text.text = Localization.GetString("024000015");
        info_input.gameObject.GetComponent<Text>("Placeholder").text = Localization.GetString("024000090");
        leave_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("024000096");
        rank_btn.GetComponent<Text>("TitleStint_Text").text = Localization.GetString("031000024");
        // Uses the default Guild page; the war page calls SetButtons again with GuildBattle.
        SetButtons();
    }

    /// <summary>
    /// Validates the edited introduction and saves it. An empty text is replaced by a default
    /// localized text and still saved. An over-long or illegal text restores the stored
    /// introduction, shows a message and sends nothing.
    /// </summary>
    private void ValueCheck(InputField target)
    {
        if (target == info_input)
        {
            if (target.text == string.Empty)
            {
                target.text = Localization.GetString("024000085");
            }
            else
            {
                // Length is checked before legality, so an over-long text only gets the length
                // message.
                if (!MonoBehaviourSingleton<GameManager>.Instance.CheckTextBytes(target.text, _byte * max_textCount))
                {
                    SetGuildInfo(guildData.corps_info);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000097"), MessageType.Confirm);
                    return;
                }
                else if (!MonoBehaviourSingleton<GameManager>.Instance.CheckTextLegal(target.text))
                {
                    SetGuildInfo(guildData.corps_info);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000036"), MessageType.Confirm);
                    return;                    
                }
            }

            // The stored copy is updated before the server replies; the callback only adds a
            // message on success.
            guildData.corps_info = target.text;
            SetGuildInfo(guildData.corps_info);
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Info_Setting(info_input.text, OnSystem_Corps_Info_Setting);
        }       
    }

    public void SetGuildIcon(string id)
    {
        // The sprite name is the prefix plus id, so id "5" loads "guild_icon_guild5".
        icon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guild_icon_guild" + id);
    }

    public void SetGuildName(string name)
    {
        guildName_text.text = name;
        // Also writes the name into the cached player data, and into the user info when it has
        // been loaded, so other views read the new name.
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.guild_name = name;
        //更新Member資料!
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info() != null)
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.guild_name = name;
    }

    public void SetGuildMemberCount(int count)
    {
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(member_obj, Localization.GetString("024000014"), count.ToString() + "/" + corps_people_max.ToString());
    }

    private void SetGuildInfo(string info)
    {
        info_input.text = info;
    }

    /// <summary>
    /// Resets buttons first, then adds the controls for the page, so nothing from a previous page
    /// stays visible.
    /// </summary>
    public void SetButtons(ENUM.PageType type = ENUM.PageType.Guild)
    {
        ButtonsInit();
        // Tint only; the level check on click is done again in OnClickFunction.
        rank_btn.transform.SetColor(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level < rankAct_lv ? UnityEngine.Color.gray : UnityEngine.Color.white);
        // On the guild page, controls appear only for application_type 2; other values keep the
        // reset state of leave and register hidden.
        if (guildData.application_type == 2 && type == ENUM.PageType.Guild)
        {
            changeGuildName_btn.SetActive(isHaveAuthority);
            leave_btn.SetActive(true);
            icon_image.raycastTarget = isHaveAuthority;
            info_input.enabled = isHaveAuthority;
        }
        else if (type == ENUM.PageType.GuildBattle )
        {
            registerBattle_btn.SetActive(true);

            var gameSetting_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data);
            //獎勵提示
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_City_List().corps_war_apply_status == (int)War_Apply_Status.NoRegister)
                hint_obj.SetActive(true);
            else
                hint_obj.SetActive(false);
            message1_text.text = Localization.GetString("805020343");
            // Appends the join reward amount from the game settings table, e.g. " X50" for 50.
            rewardcount_text.text = " X" + gameSetting_data.guild_war_join_reward;
            message2_text.text = Localization.GetString("805020344");

            icon_image.raycastTarget = false;
            info_input.enabled = false;
            changeGuildName_btn.SetActive(false);

            //是否已報名戰鬥
            isRegisterGuildBattle = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_City_List().corps_war_apply_status == (int)War_Apply_Status.Registered ? true : false;
  
            // Registered grays the button but keeps it visible; DontShowBtn hides it; any other
            // value keeps it visible with its previous label.
            switch (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_City_List().corps_war_apply_status)
            {
                case (int)War_Apply_Status.NoRegister:
                    UpdateRegisterBtn("024000124", UnityEngine.Color.white);
                    break;
                case (int)War_Apply_Status.Registered:
                    UpdateRegisterBtn("024000385", UnityEngine.Color.gray);
                    break;
                case (int)War_Apply_Status.DontShowBtn:
                    registerBattle_btn.SetActive(false);
                    break;
            }
        }
    }

    private void UpdateRegisterBtn(string key, UnityEngine.Color color)
    {
        registerBattle_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString(key);
        // Tints the button through SetColor with the list { "Talk" } passed along.
        registerBattle_btn.transform.SetColor(color,new List<string>() { "Talk" }); 
    }
    #endregion

    /// <summary>
    /// Runs as the action of the leave confirmation dialog, not straight from the click.
    /// </summary>
    private void LeaveGuild()
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Exit(OnSystem_Corps_Exit);
    }

    private void ButtonsInit()
    {
        // Leave and register start hidden and rank starts shown; SetButtons then turns on what the
        // page needs.
        leave_btn.SetActive(false);
        registerBattle_btn.SetActive(false);
        rank_btn.SetActive(true);
    }

    //訊息顯示
    private void ShowMessage(string msg, ENUM.MsgType msg_type, UnityEngine.Events.UnityAction action = null)
    {
        // Other takes the optional action for its confirm dialog; GoGameLobby shows a dialog that
        // leads back to the lobby; Common and Toast ignore the action.
        switch (msg_type)
        {
            case ENUM.MsgType.Common:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), msg, MessageType.Confirm);
                break;
            case ENUM.MsgType.Toast:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(msg);
                break;
            case ENUM.MsgType.Other:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), msg, action, null);
                break;
            case ENUM.MsgType.GoGameLobby:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), msg, MessageType.GotoGameLobby);
                break;
        }
    }

    //取得顯示獎勵
    private void ShowCommonObtain()
    {
        // Wraps the one reward from the latest war registration response in a one-item array for
        // the obtain popup.
        ItemInfo[] itemInfo = new ItemInfo[1];

        APIClass.System_Corps_War_Register.RegisterReward_Data rewardData = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_Register().receive_list;
        itemInfo[0] = new ItemInfo(rewardData.reward_id, (ENUM.ItemOneSlotType)rewardData.reward_type, rewardData.quantity, rewardData.reward_lv);
        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfo, true);
    }

    #region API

    //改變公會資訊
    private void OnSystem_Corps_Info_Setting(bool isSuccess, int errorCode, object userData)
    {
        // On failure nothing is shown.
        if (isSuccess)
            ShowMessage(Localization.GetString("024000114"), ENUM.MsgType.Common);
    }

    //退出公會
    private void OnSystem_Corps_Exit(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The message is built from guildData before the cached guild names are cleared.
            string msg = Localization.GetString("024000100", guildData.corps_name);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.guild_name = string.Empty;
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info() != null)
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.guild_name = string.Empty;
            // Leaving a guild has the party power checked again before the lobby message is shown.
            MonoBehaviourSingleton<GameManager>.Instance.SetUsingPartyReCheckPower();
            ShowMessage(msg, ENUM.MsgType.GoGameLobby);
        }
    }

    //公會戰註冊
    private void OnSystem_Corps_War_Register(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Shows the reward from the registration response before the local state changes.
            ShowCommonObtain();             //獲得獎勵

            isRegisterGuildBattle = true;
            registerBattle_btn.transform.SetColor(UnityEngine.Color.gray);
            // Writes Registered into the cached city list, so a later SetButtons shows the gray
            // registered label and hides the hint.
            MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_War_City_List().corps_war_apply_status = (int)War_Apply_Status.Registered;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(ENUM.PopPanelType.GuildLobby).UpdateCastleStatus();
        }
    }

    #endregion

    //================ 按鈕點擊 =================

    private void OnClickFunction(GameObject btn)
    {
        // The click sound plays even for clicks that are then ignored.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
		if (btn == changeGuildName_btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ChangeName, ENUM.ChangeNameType.Guild, false);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ChangeName);
        }
        else if (btn == icon_image.gameObject)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SetGuildIcon, true);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SetGuildIcon);
        }
        else if (btn == leave_btn)
        {
            string msg = Localization.GetString("024000076", guildData.corps_name);
            // Asks for confirmation first; the exit request starts only from the dialog's action.
            ShowMessage(msg, ENUM.MsgType.Other, LeaveGuild);
        }
        else if (btn == registerBattle_btn)
        {
            // Clicks after registration send nothing.
            if (isRegisterGuildBattle == false)
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_War_Register(OnSystem_Corps_War_Register);
        }
        else if (btn == rank_btn)
        {
            // Opens the leaderboard and closes the guild lobby popup only when the player level
            // reaches rankAct_lv.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= rankAct_lv)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Leaderboard);
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GuildLobby);
            }
        }
    }
}
