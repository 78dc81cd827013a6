/*
 * Shows one player entry of the PvP event leaderboard: rank badge and styled rank text, name,
 * score, season class and character frame. The class is worked out locally by checking the score
 * and rank against a class table. Tapping the row requests that player's info and, on success,
 * opens the leaderboard player popup for them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using UnityEngine.UI.Extensions;

public class EventPvp_OneSlot : MonoBehaviour
{
    public Image rankImage;
    public Text rankText;

    public Image seasonRankImage;
    public Text seasonRankText;

    public Text nameText;

    public Text scoreTitleText;
    public Text scoreText;

    public CharacterFrame characterFrame;

    /// <summary>
    /// These are kept for OnClick, which runs after SetInfo returns.
    /// </summary>
    private int m_Rank;
    private string m_UID;

    public void SetInfo(APIClass.Ranking_List_Data data)
    {
        m_UID = data.uid;
        m_Rank = data.rank;

        nameText.text = DataManager.Instance.GetNickName(data.nickname);

        // イベントランキング画像
        rankImage.gameObject.SetActive(data.rank <= 3);

        if (rankImage.gameObject.activeSelf == true)
        {
            rankImage.sprite = SpriteManager.Instance.LoadSprite("event_pvp_rank_icon_" + data.rank);
            rankImage.SetNativeSize();
        }

        string rank = data.rank <= 3 ? (data.rank == 1 ? "1st" : (data.rank == 2 ? "2nd" : "3rd")) : data.rank.ToString();
        rankText.text = rank;

        // Ranks 1, 2 and 3 each get their own outline and gradient colours, and every other rank
        // shares one set.
        Color outlineColor = data.rank == 1 ? Utility.HexToColor("4d2107") : (data.rank == 2 ? Utility.HexToColor("020316") : (data.rank == 3 ? Utility.HexToColor("56140c") : Utility.HexToColor("b12020")));
        Color gradientColor1 = data.rank == 1 ? Utility.HexToColor("ffe536") : (data.rank == 2 ? Utility.HexToColor("8fa2b4") : (data.rank == 3 ? Utility.HexToColor("ab2e17") : Utility.HexToColor("ff7a7a")));
        Color gradientColor2 = data.rank == 1 ? Utility.HexToColor("f8f1da") : (data.rank == 2 ? Utility.HexToColor("ffffff") : (data.rank == 3 ? Utility.HexToColor("ffe2d5") : Utility.HexToColor("ffffff")));

        NicerOutline outline = rankText.GetComponent<NicerOutline>();
        outline.effectColor = outlineColor;

        UnityEngine.UI.Extensions.Gradient gradient = rankText.GetComponent<UnityEngine.UI.Extensions.Gradient>();
        gradient.vertex1 = gradientColor1;
        gradient.vertex2 = gradientColor2;

        // スコア
        scoreText.text = data.score.ToString();

        // シーズンランキング
        Dictionary<string, MasterClass.Event_Pvp_Class_Data> classMasterData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Event_Pvp_Class_Data>>(MasterData.event_pvp_class_data, null);
        APIClass.Event_Pvp_Info pvpInfo = GameAPI.Instance.GetEvent_Pvp_Info();

        // The class table is chosen by the group_id in the cached event PvP info, so every row
        // uses the same table.
        MasterClass.Event_Pvp_Class_Data classData = classMasterData[pvpInfo.pvp_data.group_id];

        string rankClass = string.Empty;

        // The loop walks the keys in enumeration order and keeps the last class whose score_min
        // the score meets and whose rank range, when both bounds are set, contains the rank. It
        // stops at the first score_min above the score, so classes must be listed by rising
        // score_min. For example, with A (min 0), B (min 100, ranks 1~10) and C (min 500), a score
        // of 300 at rank 5 ends on B.
        foreach (string key in classData.class_info.Keys)
        {
            MasterClass.Event_Pvp_Class_Data.Class_Info info = classData.class_info[key];

            if (data.score >= (ulong)info.score_min)
            {
                if (info.rank_bottom > 0 && info.rank_top > 0)
                {
                    if (data.rank <= info.rank_bottom && data.rank >= info.rank_top)
                    {
                        rankClass = key;
                    }
                }
                else
                {
                    rankClass = key;
                }
            }

            if (data.score < (ulong)info.score_min)
            {
                break;
            }
        }

        seasonRankText.text = Localization.GetString(classData.class_info[rankClass].class_name);
        seasonRankImage.sprite = SpriteManager.Instance.LoadSprite("event_pvp_class_icon_" + rankClass);

        characterFrame.SetInfo(data.unit_id, data.unit_lv, data.unit_star_lv, data.unit_quality_lv);

        // スロットタッチ
        EventListenerScroll.Get(gameObject).onClick = OnClick;
    }

    private void OnClick(GameObject obj)
    {
        // The fetched user data is not read here; the popup gets only the rank, the uid and a
        // fixed 8.
        GameAPI.Instance.Player_User_Info(m_UID, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess == true)
            {
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.LeaderboardPlayerInfo, m_Rank, m_UID, 8);
                PanelManager.Instance.ShowPopPanel(PopPanelType.LeaderboardPlayerInfo);
            }
        });
    }
}
