/*
 * Shows another guild's details and the join, quick-join, cancel and leaderboard buttons for it.
 * Awake wires every button to one click handler and sets the fixed labels. SetGuildViewInfo stores
 * the guild data, ID and leaderboard level gate and fills the view, and SetButtons then picks the
 * visible buttons from that stored data, so it must run after SetGuildViewInfo. Clicks send
 * GameAPI requests whose callbacks report results and update the Popup_ALLGuildList panel.
 * OnDisable hides the buttons again.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using ElneRo;
using MasterClass;
using APIClass;
using ENUM;

public class OtherGuild_View : MonoBehaviour
{
    #region Public Variables
    public GameObject   leader_obj;
    public GameObject   member_obj;

    public GameObject   join_btn;
    public GameObject   fastJoin_btn;
    public GameObject   cancel_btn;
    public GameObject   rank_btn;

    public Image        icon_image;
    public Text         guildName_text;
    public Text         level_text;
    public Text         infoTitle_text;
    public InputField   info_input;

    #endregion

    #region Private Variables
    /// <summary>
    /// Set by SetGuildViewInfo and read later by SetButtons, the click handler and the application
    /// callback.
    /// </summary>
    private APIClass.System_Corps_Query.CorpsList_Data guildData;
    #endregion

    public HorizontalLayoutGroup buttons_group;

    private int                             corps_people_max;
    /// <summary>
    /// Level taken from ui_activate_data entry "3". It both tints the rank button and blocks its
    /// click below that level.
    /// </summary>
    private int                             rankAct_lv;
    private string                          guild_ID;

    #region Private Functions

    /// <summary>
    /// Hides the action buttons whenever the view is disabled, so the next display starts with only
    /// rank_btn visible until SetButtons runs.
    /// </summary>
    void OnDisable()
    {
        ButtonsInit();
    }

    void Awake()
    {
        RegisterBtnEvent();
        SetLocalization();
    }

    private void RegisterBtnEvent()
    {
        // The handlers are assigned with "=", so each replaces any earlier onClick on that
        // listener. OnClickFunction tells the buttons apart by the GameObject it receives.
        EventListener.Get(join_btn).onClick         = OnClickFunction;
        EventListener.Get(fastJoin_btn).onClick     = OnClickFunction;
        EventListener.Get(cancel_btn).onClick       = OnClickFunction;
        EventListener.Get(rank_btn).onClick         = OnClickFunction;
    }

    private void SetLocalization()
    {
        Utility.GetComponent<Text>(join_btn, "Btn_Text").text       = Localization.GetString("024000030");         // 立即加入
        Utility.GetComponent<Text>(fastJoin_btn, "Btn_Text").text   = Localization.GetString("024000012");       // 快速入會
        Utility.GetComponent<Text>(cancel_btn, "Btn_Text").text     = Localization.GetString("024000019");         // 取消申請
        Utility.GetComponent<Text>(rank_btn, "TitleStint_Text").text     = Localization.GetString("031000024");         // 排行榜
        infoTitle_text.text                                         = Localization.GetString("024000015");       // 公會簡介
    }

    public void SetGuildViewInfo(string guildID, APIClass.System_Corps_Query.CorpsList_Data data)
    {
        guildData = data;
        guild_ID = guildID;
        rankAct_lv = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, UI_Activate_Data>>(ENUM.MasterData.ui_activate_data)["3"].act_lv;
        corps_people_max = data.max_persons;

        // For example, a player at level 10 with act_lv 15 sees a gray button, and the click
        // handler also ignores it.
        Color rankBtnColor = (GameAPI.Instance.GetPlayer_Me().user_data.level >= rankAct_lv) ?
                                    Color.white : Color.gray;
        Utility.SetColor(rank_btn.transform, rankBtnColor);
        icon_image.sprite               = SpriteManager.Instance.LoadSprite("guild_icon_guild" + guildData.corps_icon);
        guildName_text.text             = guildData.corps_name;
        level_text.text                 = data.corps_level.ToString();

        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(leader_obj, Localization.GetString("024000101"), DataManager.Instance.GetNickName(guildData.corpsmaster_nickname));
        // Shows the count as current over maximum, e.g. persons 18 and max_persons 30 give
        // "18/30".
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(member_obj, Localization.GetString("024000014"), guildData.persons + "/" + this.corps_people_max );

        Utility.GetComponent<Text>(info_input.gameObject, "Placeholder").text = Localization.GetString("024000090");        // 尚未簡介
        // The placeholder set above shows only when corps_info is empty.
        info_input.text = guildData.corps_info;

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// application_type 1 shows cancel and hides join, and any other value shows join. fastJoin
    /// appears only for the GuildList page. For example, type 1 on GuildList shows cancel and
    /// fastJoin.
    /// </summary>
    public void SetButtons(PageType type = PageType.GuildList)
    {
        ButtonsInit();
        //申请中
        cancel_btn.SetActive(guildData.application_type == 1);
        fastJoin_btn.SetActive(type == PageType.GuildList);
        join_btn.SetActive(!(guildData.application_type == 1));   //申请中时隐藏立即加入
        buttons_group.gameObject.SetActive(true);
        // Recomputes horizontal layout input after the visible buttons have changed.
        buttons_group.CalculateLayoutInputHorizontal();

    }

    /// <summary>
    /// Runs only as the confirm action of the dialog opened by the cancel button.
    /// </summary>
    private void CancelJoin()
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        GameAPI.Instance.System_Corps_Application_Cancel(guild_ID, OnSystem_Corps_Application_Cancel);
    }

    private void ButtonsInit()
    {
        join_btn.SetActive(false);
        fastJoin_btn.SetActive(false);
        cancel_btn.SetActive(false);
        buttons_group.gameObject.SetActive(false);
        // rank_btn is the one button left visible after a reset.
        rank_btn.SetActive(true);
    }

    /// <summary>
    /// The Common and Other types share the same title key. Other passes the action as the first
    /// dialog button and null as the second. Any other MsgType value shows nothing.
    /// </summary>
    private void ShowMessage(string msg, MsgType msg_type, UnityEngine.Events.UnityAction action = null)
    {
        switch (msg_type)
        {
            case MsgType.Common:
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), msg, MessageType.Confirm);
                break;
            case MsgType.Toast:
                PanelManager.Instance.ShowToastMessage(msg, 1);
                break;
            case MsgType.Other:
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), msg, new UnityEngine.Events.UnityAction[] { action, null });
                break;

        }
    }

    /// <summary>
    /// On success, corps_type 2 shows the waiting message and marks the list entry Waiting, while
    /// any other type goes straight to JoinSuccess with the guild name. On failure nothing is
    /// shown.
    /// </summary>
    private void OnSystem_Corps_Application(bool isSuccess, int errorCode, object userData)
    {
        string msg = string.Empty;
        if (isSuccess)
        {
            if (guildData.corps_type == 2)
            {
                msg = Localization.GetString("024000038");        // 已經申請加入，等待審核
                ShowMessage(msg, MsgType.Common);
                PanelManager.Instance.GetPopPanelScript<Popup_ALLGuildList>(PopPanelType.ALLGuildList).UpdateList(guild_ID, GuildState.Waiting);
            }
            else
            {
                msg = Localization.GetString("024000041", guildData.corps_name);
                PanelManager.Instance.GetPopPanelScript<Popup_ALLGuildList>(PopPanelType.ALLGuildList).JoinSuccess(msg, guildData.corps_name);
            }
        }
    }

    private void OnSystem_Corps_Join_Quickly(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            string msg = string.Empty;
            // The guild name comes from the quick-join result, not from guildData, because the
            // server picks the guild.
            msg = Localization.GetString("024000041", GameAPI.Instance.GetSystem_Corps_Join_Quickly().guild_name);
            PanelManager.Instance.GetPopPanelScript<Popup_ALLGuildList>(PopPanelType.ALLGuildList).JoinSuccess(msg, GameAPI.Instance.GetSystem_Corps_Join_Quickly().guild_name);
        }

    }

    private void OnSystem_Corps_Application_Cancel(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            ShowMessage(Localization.GetString("024000017"), MsgType.Common);        // 取消申請成功
            // Resets this guild's list entry to GuildState.Null.
            PanelManager.Instance.GetPopPanelScript<Popup_ALLGuildList>(PopPanelType.ALLGuildList).UpdateList(guild_ID, GuildState.Null);
        }
        else
        {
            // The error code is turned into a string and used directly as the localization key.
            ShowMessage(Localization.GetString(errorCode.ToString()), MsgType.Common);        // 失败提示
        }
    }

    #endregion

    #region Callbacks

    private void OnClickFunction(GameObject btn)
    {
        // The sound plays for every click, including a rank click that the level gate then
        // ignores.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

        if (btn == join_btn)
        {
            GameAPI.Instance.System_Corps_Application(guild_ID, OnSystem_Corps_Application);
        }
        else if (btn == fastJoin_btn)
        {
            GameAPI.Instance.System_Corps_Join_Quickly(OnSystem_Corps_Join_Quickly);
        }
        else if (btn == cancel_btn)
        {
            string cancelMsg = Localization.GetString("024000098", this.guildData.corps_name);
            // The cancel request is not sent here; the dialog's first action calls CancelJoin.
            ShowMessage(cancelMsg, MsgType.Other , CancelJoin);
        }
        else if (btn == rank_btn)
        {
            if (GameAPI.Instance.GetPlayer_Me().user_data.level >= rankAct_lv)
            {
                PanelManager.Instance.ShowPanel(GamePanelType.Leaderboard);
                // Opens the leaderboard first and then closes the guild list popup.
                PanelManager.Instance.ClosePopPanel(PopPanelType.ALLGuildList);
            }
        }
    }

    #endregion
}
