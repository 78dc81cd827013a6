/*
 * Shows a popup with another player's profile and team. It is opened through PanelManager with a
 * rank, a uid and an optional team id. SetInfo stores those values. In fills the texts from the
 * cached Player_User_Info response, which the opener fetched before showing the popup, and then
 * requests the team list. base.In runs only after that team request succeeds. Team frames come
 * from the pool under PARTYCHARACTER and are returned on each team response and on OnOut.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
public class Popup_LeaderboardPlayerInfo : GamePanel
{
    public GameObject Mycharacter_Obj;
    public GameObject addFriend_Obj;
    public GameObject close_btn;
    public GameObject partyCharacter_Obj;

    private const string PARTYCHARACTER = "partycharacter";

    public Text name_Text;
    public Text level_Text;
    public Text rank_Text;
    public Text power_Text;
    /// <summary>
    /// Tracks the spawned team frames so they can be returned to the pool.
    /// </summary>
    private List<GameObject> partycharacterlist = new List<GameObject>();

    private int rank;
    private string target_uid;
    private int m_TeamID;

    // Use this for initialization
    void Start()
    {
        EventListener.Get(close_btn).onClick = this.OnClick;
        EventListener.Get(addFriend_Obj).onClick = this.OnClick;
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PARTYCHARACTER, partycharacterlist);

    }
    public override void SetInfo(params object[] _data)
    {
        rank = _data[0].LoadInt();
        target_uid = _data[1].LoadString();
        // The team id falls back to 1 when only rank and uid are given, as both leaderboard
        // callers do.
        m_TeamID = _data.Length >= 3 ? _data[2].LoadInt() : 1;
    }

    public override void In()
    {
        name_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.nickname);
        level_Text.text = Localization.GetString("033000022", MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.level.ToString());
        rank_Text.text = Localization.GetString("033000023", rank.ToString());
        power_Text.text = Localization.GetString("036000119") + MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.unit_total_power.ToString();
        // The team request is sent before the leader frame is filled, but its result is only
        // handled later in OnGetTeamInfo.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Teaminfo(target_uid, m_TeamID, OnGetTeamInfo);
        Mycharacter_Obj.GetComponent<CharacterFrame>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.leader_unit, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.leader_unit_lv,
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.leader_unit_star_lv, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.leader_unit_quality_lv);

        addFriend_Obj.GetComponent<Text>("Btn_Text").text = Localization.GetString("033000025");
        // The add-friend button is hidden when the uid is the logged-in player's own.
        addFriend_Obj.SetActive(this.target_uid != MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid);
    }

    private void OnGetTeamInfo(bool isSuccess, int errorCode, object mobj)
    {
        // Old frames are returned first so repeated openings do not pile up frames. On failure the
        // list stays empty and base.In is never called.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PARTYCHARACTER, partycharacterlist);
        if (isSuccess)
        {
            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Teaminfo().teaminfo_data.Length; i++)
            {
                GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PARTYCHARACTER, partyCharacter_Obj, partycharacterlist);
                obj.GetComponent<CharacterFrame>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Teaminfo().teaminfo_data[i].unit_id, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Teaminfo().teaminfo_data[i].lv,
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Teaminfo().teaminfo_data[i].star_lv, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Teaminfo().teaminfo_data[i].quality_lv);
                obj.SetActive(true);
            }
            base.In();
        }
        else
        {

        }

    }
    private void OnClick(GameObject btn)
    {

        // The close button plays the close sound; any other button plays the common sound.
        string se = btn == close_btn ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);
        if (btn == close_btn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.LeaderboardPlayerInfo);
        }
        else if(btn == addFriend_Obj)
        {
            // When the friend count has reached the maximum, a message is shown and no request is
            // sent.
            if(MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_count >= MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_max_count)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000019"), MessageType.Confirm);
            }
            else
            {
                // Feedback is shown only on success; a failed apply shows nothing.
                MonoBehaviourSingleton<GameAPI>.Instance.Friend_Apply(this.target_uid, (bool isSuccess, int errorCode, object userData) => 
                {
                    if(isSuccess)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000021"), MessageType.Confirm);
                    }
                });
            }
        }
        
    }
}
