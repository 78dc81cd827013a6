/*
 * Renders one leaderboard entry of the event boss: rank, nickname, score, season class and
 * character frame. Colours are chosen by rank and by class. It also finds the boss class name the
 * score reaches by walking the current boss group's difficulty table. Clicking the row fetches the
 * player's data from the server before the leaderboard player popup opens. OnClick uses the uid
 * and rank stored by SetInfo, so SetInfo must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using APIClass;
using MasterClass;
using ENUM;
using UnityEngine.UI.Extensions;
using Gradient = UnityEngine.UI.Extensions.Gradient;

public class EventBoss_OneSlot : MonoBehaviour 
{
    public Image rankImage;
    public Text rankText;
    public Text seasonRankText;
    public Text nameText;
    public Text scoreTitleText;
    public Text scoreText;
    public CharacterFrame characterFrame;
    
    /// <summary>
    /// Kept for OnClick, which runs after SetInfo has returned.
    /// </summary>
    private int m_Rank;
    private string m_UID;
    public void SetInfo(Ranking_List_Data data)
    {
        m_UID = data.uid;
        m_Rank = data.rank;

        scoreTitleText.text = Localization.GetString("041000351");
        nameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(data.nickname);

        // Only ranks up to 3 get an icon, named by rank; for example, rank 2 loads
        // "event_pvp_rank_icon_2".
        rankImage.gameObject.SetActive(data.rank <= 3);
        if(rankImage.gameObject.activeSelf)
        {
            rankImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("event_pvp_rank_icon_" + data.rank);
            rankImage.SetNativeSize();
        }
        
        // Ranks 1 to 3 become ordinal labels and higher ranks print as numbers, so 12 gives "12".
        // A rank of 0 or below also passes the <= 3 test and falls through to "3rd".
        string rank = data.rank <= 3 ? (data.rank == 1 ? "1st" : data.rank == 2 ? "2nd" : "3rd") : data.rank.ToString();
        rankText.text = rank;
        // Each of these three colours has one value per top-three rank and one shared value for
        // all other ranks. Together they set the outline and both gradient vertices.
        Color rankOutlineColor = data.rank == 1 ? Utility.HexToColor("4d2107") : 
                                 data.rank == 2 ? Utility.HexToColor("020316") :
                                 data.rank == 3 ? Utility.HexToColor("56140c") : Utility.HexToColor("b12020");
        Color rankGradientColor1 = data.rank == 1 ? Utility.HexToColor("ffe536") : 
                                   data.rank == 2 ? Utility.HexToColor("8fa2b4") :
                                   data.rank == 3 ? Utility.HexToColor("ab2e17") : Utility.HexToColor("ff7a7a");
        Color rankGradientColor2 = data.rank == 1 ? Utility.HexToColor("f8f1da") : 
                                   data.rank == 2 ? Utility.HexToColor("ffffff") :
                                   data.rank == 3 ? Utility.HexToColor("ffe2d5") : Utility.HexToColor("ffffff");
        NicerOutline rankTextOutline = rankText.GetComponent<NicerOutline>();
        rankTextOutline.effectColor = rankOutlineColor;
        Gradient rankTextGradient = rankText.GetComponent<Gradient>();
        rankTextGradient.vertex1 = rankGradientColor1;
        rankTextGradient.vertex2 = rankGradientColor2;

        scoreText.text = data.score.ToString();

        // The class table is indexed by the current boss group id, and indexing throws
        // KeyNotFoundException if that id is absent.
        Dictionary<string, Event_Boss_Data> eventBossClassData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Event_Boss_Data>>(ENUM.MasterData.event_boss_data);
        Event_Boss_Info eventBossInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Info();

        Event_Boss_Data eventBossInfoData = eventBossClassData[eventBossInfo.boss_data.group_id];
        string eventBossRankName = string.Empty;

        // Entries are visited in the dictionary's key order. Each entry whose score_min is met
        // replaces the earlier pick, unless its rank window excludes the player. The loop stops at
        // the first minimum the score misses. For example, with minima 0, 1000 and 5000, no rank
        // windows, and score 3000, the second entry is picked and the loop breaks on the third.
        foreach(string className in eventBossInfoData.difficult_info.Keys)
        {
            Event_Boss_Data.Difficult_Info tempData = eventBossInfoData.difficult_info[className];
            if(data.score >= (ulong)tempData.score_min)
            {
                // A window is used only when both bounds are positive; a zero bound means the
                // entry accepts any rank.
                if(tempData.rank_bottom > 0 && tempData.rank_top > 0)
                {
                    // rank_bottom is the lower number here, so bottom 1 and top 10 accept rank 7.
                    if(data.rank >= tempData.rank_bottom && data.rank <= tempData.rank_top)
                    {
                        eventBossRankName = className;
                    }
                }
                else
                {
                    eventBossRankName = className;
                }
            }
            if(data.score < (ulong)tempData.score_min)
            {
                break;            
            }
        }

        // additional_info values 1 to 4 pick four class labels. Any other value, including 0, gets
        // the fifth.
        int seasonClassType = data.additional_info;
        string seasonRank = seasonClassType == 1 ? Localization.GetString("041000352") : 
                            seasonClassType == 2 ? Localization.GetString("041000353") : 
                            seasonClassType == 3 ? Localization.GetString("041000354") :
                            seasonClassType == 4 ? Localization.GetString("041000355") : Localization.GetString("041000356");
        seasonRankText.text = seasonRank;

        Color seasonRankOutlineColor = Utility.HexToColor("000000ff");
        // The colour is chosen by comparing the shown text with each localized key. If two keys
        // localized to the same text, the earlier colour would win.
        Color seasonRankGradientColor1 = seasonRank == Localization.GetString("041000352") ? Utility.HexToColor("2bda2b") : 
                                         seasonRank == Localization.GetString("041000353") ? Utility.HexToColor("7a93ff") :
                                         seasonRank == Localization.GetString("041000354") ? Utility.HexToColor("e23ef5") : 
                                         seasonRank == Localization.GetString("041000355") ? Utility.HexToColor("fd3f36") : Utility.HexToColor("f5bb70");
        Color seasonRankGradientColor2 = seasonRank == Localization.GetString("041000352") ? Utility.HexToColor("e5fc7c") : 
                                         seasonRank == Localization.GetString("041000353") ? Utility.HexToColor("7df1f5") :
                                         seasonRank == Localization.GetString("041000354") ? Utility.HexToColor("f7b2fa") : 
                                         seasonRank == Localization.GetString("041000355") ? Utility.HexToColor("f9bea9") : Utility.HexToColor("fafa50");
        BetterOutline seasonRankTextOutline = seasonRankText.GetComponent<BetterOutline>();
        seasonRankTextOutline.effectColor = seasonRankOutlineColor;
        Gradient seasonRankTextGradient = seasonRankText.GetComponent<Gradient>();
        seasonRankTextGradient.vertex1 = seasonRankGradientColor1;
        seasonRankTextGradient.vertex2 = seasonRankGradientColor2;

        characterFrame.SetInfo(data.unit_id, data.unit_lv, data.unit_star_lv, data.unit_quality_lv);
        // The whole row is the click target.
        EventListenerScroll eventListener = EventListenerScroll.Get(gameObject);
        eventListener.onClick = OnClick;
        
    }

    private void OnClick(GameObject obj)
    {
        // The popup opens only after the user info request succeeds. On failure this code shows
        // nothing.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Info(m_UID, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.LeaderboardPlayerInfo, m_Rank, m_UID, 8);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.LeaderboardPlayerInfo);
            }
        });    
    }
}
