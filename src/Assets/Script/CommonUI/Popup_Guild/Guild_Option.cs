/*
 * Shows a pop-up of actions for one guild list entry: either a current member, or a player whose
 * application is waiting. The lobby calls SetInfo to load the target and decide which buttons are
 * visible for the viewer's own rank, then SetPosition to place and show the panel. Every button
 * goes through OnClickFunction, which hides the panel first and then sends a GameAPI request, some
 * of them only after a confirmation dialog. The callbacks update the lobby panel's list using the
 * stored listIndex, and rank changes are also written back into the cached member data.
 */
using APIClass;
using System.Linq;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Guild_Option : MonoBehaviour
{
    #region Constant
    /// <summary>
    /// Localization keys for the rank names, indexed by rank minus one, so rank 1 uses the first
    /// entry and rank 4 uses the last.
    /// </summary>
    private readonly string[] positionName = { "024000101", "024000092", "024000093", "024000094" };
    #endregion

    #region Variable
   
    #endregion
    #region UI Variable

    public GameObject playerInfo_btn;
    public GameObject changeLeader_btn;
    public GameObject changeViceLeader_btn;
    public GameObject changeElite_btn;
    public GameObject changeMember_btn;
    public GameObject kick_btn;
    public GameObject add_btn;
    public GameObject cancel_btn;
    public GameObject mask_btn;

    #endregion

    #region Function

    /// <summary>
    /// Disabling the object collapses the panel and turns off the mask, so it does not reappear
    /// open when enabled again.
    /// </summary>
    private void OnDisable()
    {
        SetOption(0f);
    }
 
    private void Awake()
    {
        RegisterBtnEvent();
    }


    #region Initialize
    /// <summary>
    /// The mask and all eight action buttons share one handler, which tells them apart by comparing
    /// the clicked object.
    /// </summary>
    private void RegisterBtnEvent()
    {
        EventListener.Get(mask_btn).onClick = OnClickFunction;
        EventListener.Get(playerInfo_btn).onClick = OnClickFunction;
        EventListener.Get(changeLeader_btn).onClick = OnClickFunction;
        EventListener.Get(changeViceLeader_btn).onClick = OnClickFunction;
        EventListener.Get(changeElite_btn).onClick = OnClickFunction;
        EventListener.Get(changeMember_btn).onClick = OnClickFunction;
        EventListener.Get(kick_btn).onClick = OnClickFunction;
        EventListener.Get(add_btn).onClick = OnClickFunction;
        EventListener.Get(cancel_btn).onClick = OnClickFunction;

    }
    #endregion


    #region UI
    /// <summary>
    /// Cached record of the target, kept so the rank-change callback can write the new rank into it
    /// and the dialogs can show the target's nickname.
    /// </summary>
    private System_Corps_Query_Member.Corps_Member_Data member_Data;
    private System_Corps_Application_Query.WaitingList_Data waitingList_Data;
    /// <summary>
    /// Must be called before SetPosition. It resets the buttons and records the uid, the list row
    /// index and whether the target is a member, since the click handlers and callbacks read these
    /// fields later.
    /// </summary>
    public void SetInfo(bool isJoined, string uid, int index)
    {
        this.ButtonsInit();
        this.isMember = isJoined;
        this.listIndex = index;
        this.playerUID = uid;
        if (this.isMember)
        {
            // The viewer's own rank is read from the guild member table under the logged-in uid.
            // It is refreshed only on the member path, so for applicants it keeps the previous or
            // default value.
            this.myPosition =
                MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member[
                    MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid].position;
            this.member_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member[uid];
            this.playerID = this.member_Data.id;
            this.SetButtons(true, this.member_Data.position);
        }
        else
        {
            this.waitingList_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Application_Query().corps_application_query[uid];
            // The application record stores its id as text, and it is parsed here because the
            // approve call takes an int; int.Parse throws if the text is not numeric.
            this.playerID = int.Parse(this.waitingList_Data.id);
            this.SetButtons(false);
        }
    }

    /// <summary>
    /// 設定面板
    /// </summary>
    /// <param name="isJoined"> 是否已入會 </param>
    /// <param name="targetPos"> 目標職位 </param>
    private void SetButtons(bool isJoined, int targetPos = 0)
    {
        // Resetting again means only the buttons switched on below are visible, whichever rank
        // branch runs.
        ButtonsInit();

        this.playerInfo_btn.SetActive(true);
        // Lower numbers are higher ranks. A leader can act on anyone except another rank-1 entry,
        // and each rank button is hidden when the target already holds that rank.
        if (myPosition == 1) //會長
        {
            this.changeLeader_btn.SetActive(targetPos > 1 && isJoined);
            this.changeViceLeader_btn.SetActive(targetPos > 2 && isJoined);
            Utility.GetComponent<Text>(this.changeViceLeader_btn, "Btn_Text").text =   GetMemberPosition(targetPos, 2);
            this.changeElite_btn.SetActive(targetPos != 1 && targetPos != 3 && isJoined);
            Utility.GetComponent<Text>(this.changeElite_btn, "Btn_Text").text = GetMemberPosition(targetPos, 3);
            this.changeMember_btn.SetActive(targetPos != 1 && targetPos != 4 && isJoined);
            Utility.GetComponent<Text>(this.changeMember_btn, "Btn_Text").text = GetMemberPosition(targetPos, 4);
            this.kick_btn.SetActive(targetPos != 1 && isJoined);
        }
        // A vice leader can act only on ranks 3 and 4: the elite button appears only for rank 4,
        // the member button only for rank 3, and kick for either.
        if (myPosition == 2) //副會長
        {
            this.changeElite_btn.SetActive(targetPos >= 3 && targetPos != 3 && isJoined);
            Utility.GetComponent<Text>(this.changeElite_btn, "Btn_Text").text = GetMemberPosition(targetPos, 3);
            this.changeMember_btn.SetActive(targetPos >= 3 && targetPos != 4 && isJoined);
            Utility.GetComponent<Text>(this.changeMember_btn, "Btn_Text").text = GetMemberPosition(targetPos, 4);
            this.kick_btn.SetActive(targetPos >= 3 && isJoined);
        }
        // Accept and reject appear only for applicants. Applicants get no rank buttons because
        // isJoined is false.
        this.add_btn.SetActive(!isJoined);
        this.cancel_btn.SetActive(!isJoined);
    }

    /// <summary>
    /// Builds a button label from the target's current rank and the rank the button would set.
    /// Example: target rank 4 on the vice-leader button (2) gives 4 &gt; 2, so key "024000078" is
    /// formatted with positionName[1]. If the ranks are equal, the label is empty.
    /// </summary>
    private string GetMemberPosition(int pos, int targetPos)
    {
        if (pos > targetPos)
        {
            return string.Format(Localization.GetString("024000078"), Localization.GetString(this.positionName[targetPos - 1]));
        }
        
        if (pos < targetPos)
        {
            return string.Format(Localization.GetString("024000079"), Localization.GetString(this.positionName[targetPos - 1]));
        }

        return string.Empty;
    }

    /// <summary>
    /// 設置在父物件位置
    /// </summary>
    public void SetPosition(Transform target)
    {
        // Parenting to the row and zeroing the local position moves the panel onto the row in
        // world space.
        this.transform.SetParent(target);
      

        this.transform.localPosition = Vector3.zero;

        // Reparenting keeps that world position, because SetParent keeps world position by
        // default. SetAsLastSibling then draws the panel above the other children of the mask.
        this.transform.SetParent(this.mask_btn.transform);
        this.transform.SetAsLastSibling();
        // The frame flips with the row's screen side. If the world y is above zero, the pivot is
        // (0,1) at local y 67; otherwise it is (0,0) at y -67. Its local x is kept.
        Vector2 InvertPivotPoint = transform.position.y > 0 ? new Vector2(0, 1) : new Vector2(0, 0);
        var pointY = transform.position.y > 0 ? 67 : -67; 
       

        var DatePos = new Vector3(Utility.GetComponent<RectTransform>(this.gameObject, "Frame_Image").localPosition.x, pointY, 0);

        Utility.GetComponent<RectTransform>(this.gameObject, "Frame_Image").pivot = InvertPivotPoint;

        Utility.GetComponent<RectTransform>(this.gameObject, "Frame_Image").localPosition = DatePos;
       
        
        this.SetOption(1);
    }

    /// <summary>
    /// Showing and hiding use the same path: any alpha above 0 gives scale one and an active mask,
    /// while 0 gives scale zero and hides the mask.
    /// </summary>
    private void SetOption(float alpha)
    {
        this.transform.GetComponent<RectTransform>().localScale = alpha > 0 ? Vector3.one : Vector3.zero;
        Utility.SetAlpha(this.transform, alpha);
        this.mask_btn.SetActive(alpha > 0);
    }
    #endregion

    #region GameAPI
    /// <summary>
    /// 踢除成員
    /// </summary>
    private void KickMember()
    {
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Kick_Member(this.playerID, this.OnSystem_Corps_Kick_Member);
    }

    /// <summary>
    /// 發送更改職位
    /// </summary>
    private void SendChangePosition()
    {
        // The new rank is passed again as userData so the callback can read back the rank that was
        // actually requested.
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Edit_Position(this.playerID.ToString(), this.newPosition, this.OnSystem_Corps_Edit_Position, false, this.newPosition);
    }

    /// <summary>
    /// The rank is stored before the confirmation dialog, because the dialog's confirm action calls
    /// SendChangePosition, which reads the stored rank.
    /// </summary>
    private void ChangePosition(int newPos)
    {
        this.newPosition = newPos;
        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000117", MonoBehaviourSingleton<DataManager>.Instance.GetNickName(this.member_Data.nickname), Localization.GetString(this.positionName[newPos - 1])), this.SendChangePosition, null);
    }

    /// <summary>
    /// 更改職位回傳
    /// </summary>
    private void OnSystem_Corps_Edit_Position(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000114"), MessageType.Confirm);
            // The cached member record and the lobby row at listIndex are both updated with the
            // rank echoed through userData.
            this.member_Data.position = Utility.LoadInt(userData);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(ENUM.PopPanelType.GuildLobby).SetPosition(this.listIndex, this.member_Data.position);
        }
    }

    /// <summary>
    /// 踢除成員回傳
    /// </summary>
    private void OnSystem_Corps_Kick_Member(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000116"), MessageType.Confirm);
            // The row is removed and the member count drops by one only after the server reports
            // success.
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(ENUM.PopPanelType.GuildLobby).RemoveMember(this.listIndex);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(ENUM.PopPanelType.GuildLobby).UpdateMemberCount(-1);
        }
    }

    /// <summary>
    /// 是否同意入會回傳
    /// </summary>
    private void OnSystem_Corps_Approved(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The applicant row is removed for both outcomes. Only an approval (userData 2)
            // increases the member count and queries the member list again, so the lobby can
            // rebuild it.
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(ENUM.PopPanelType.GuildLobby).RemoveWaitingPlayer(this.listIndex);
            if (Utility.LoadInt(userData) == 2)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(ENUM.PopPanelType.GuildLobby).UpdateMemberCount(1);
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query_Member(this.OnSystem_Corps_Query_Member);
            }
            this.SetOption(0);
        }
    }

    /// <summary>
    /// 玩家資訊回傳
    /// </summary>
    private void OnPlayer_User_Info(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The player-info panel opens only after the info request succeeds, and it is given
            // the stored uid.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.LeaderboardPlayerInfo, 1, this.playerUID);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.LeaderboardPlayerInfo);
        }
    }

    /// <summary>
    /// 重整成員
    /// </summary>
    private void OnSystem_Corps_Query_Member(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_GuildLobby>(ENUM.PopPanelType.GuildLobby).SetMemberList();
        }
    }



    #endregion

    #region Event
    private string playerUID = string.Empty;

    /// <summary>
    /// Starts at 4, the lowest rank, so neither rank branch in SetButtons runs until a member
    /// target loads the viewer's real rank.
    /// </summary>
    private int myPosition = 4;
    private bool isMember;
    private int playerID;
    private int newPosition;

    /// <summary>
    /// Row index in the lobby list, used by every callback to find the entry to update or remove.
    /// </summary>
    private int listIndex;

    private void ButtonsInit()
    {
        this.playerInfo_btn.SetActive(true);
        this.changeLeader_btn.SetActive(false);
        this.changeViceLeader_btn.SetActive(false);
        this.changeElite_btn.SetActive(false);
        this.changeMember_btn.SetActive(false);
        this.kick_btn.SetActive(false);
        this.add_btn.SetActive(false);
        this.cancel_btn.SetActive(false);
    }

    /// <summary>
    /// 按鈕方法
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        //不需要Back聲音位置
        if (btn != this.mask_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        }
        // The panel is hidden before any action, so a mask click only closes it, without the click
        // sound.
        this.SetOption(0);
        //玩家資訊
        if (btn == this.playerInfo_btn)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Info(this.playerUID, this.OnPlayer_User_Info);
        }
        //更改會長
        else if (btn == this.changeLeader_btn)
        {
            int pos = 1;
            this.ChangePosition(pos);
        }
        //更改副會長
        else if (btn == this.changeViceLeader_btn)
        {
            int pos = 2;
            this.ChangePosition(pos);
        }
        //更改精英
        else if (btn == this.changeElite_btn)
        {
            int pos = 3;
            this.ChangePosition(pos);
        }
        //更改成員
        else if (btn == this.changeMember_btn)
        {
            int pos = 4;
            this.ChangePosition(pos);
        }
        //踢出公會
        else if (btn == this.kick_btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000115", MonoBehaviourSingleton<DataManager>.Instance.GetNickName(member_Data.nickname)), this.KickMember, null);
        }
        //同意入會
        else if (btn == this.add_btn)
        {
           // Capacity is taken from the first entry of the guild query data, which must hold at
           // least one entry. An applicant is accepted only while the current member count is
           // below that capacity; otherwise a notice is shown.
           var maxmember=MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.Values.ElementAt(0).max_persons;
            var nowmenber= MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member.Count;
            if (nowmenber< maxmember)
            {
                int isApproved = 2;
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Approved(this.playerID, isApproved, this.OnSystem_Corps_Approved, userData: isApproved);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000170"), MessageType.Confirm);
            }

        }
        //拒絕入會
        else if (btn == this.cancel_btn)
        {
            // Rejecting sends 3 with no capacity check, and the callback then only removes the
            // applicant row and hides the panel.
            int isApproved = 3;
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Approved(this.playerID, isApproved, this.OnSystem_Corps_Approved, userData: isApproved);
        }

    }

    #endregion

    #endregion
}
