/*
 * Fills one pooled leaderboard row with a character frame, a name, a formatted value and a rank
 * badge. Clicking the row or its character frame fetches that player's profile and opens the
 * player-info popup with the stored rank and uid.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class RankingOneSlot : MonoBehaviour, IReset
{
    public Image arrow_Image;
    public Text rank_Text;
    public GameObject character_Obj;
    public GameObject name_Obj;
    public Text name_Text;    
    public GameObject guildName_Obj;
    public Text guildName_Text;
    public Text guildLv_Text;
    public Image guildIcon_Image;
    public GameObject value_Obj;
    public Text value_Text;
    public GameObject star_Obj;
    public Text star_Text;

    private int m_rank;
    private string m_uid;

    void Start()
    {
    }

    void Update()
    {

    }
    /// <summary>
    /// Drops only the arrow sprite; the other fields are overwritten by the next SetInfo.
    /// </summary>
    public void Reset()
    {
        arrow_Image.sprite = null;
    }

    /// <summary>
    /// type matches Leaderboard_Main.leaderboardType. Types 1, 3 and 4 show the value in
    /// value_Text, and type 2 shows it in star_Text. Any other type leaves those objects as they
    /// were last set. "N0" adds digit grouping without decimals, so under an en-US culture 12345
    /// shows as "12,345".
    /// </summary>
    public void SetInfo(int type, int rank, string name, int value, CLASS.characterInfo mcharinfo, string uid)
    {        
        // The handlers are assigned on every call, which replaces rather than adds to the previous
        // ones.
        EventListenerScroll.Get(gameObject).onClick = this.OnClickDetail;
        EventListenerScroll.Get(character_Obj).onClick = this.OnClickDetail;
        //角色等級、感性、稀有度
        character_Obj.GetComponent<CharacterFrame>().SetInfo(mcharinfo.unit_id, mcharinfo.unit_level, mcharinfo.unit_star, mcharinfo.unit_quality);
        this.m_uid = uid;
        switch (type)
        {
            case 1:
                name_Obj.SetActive(true);
                guildName_Obj.SetActive(false);
                name_Text.text = name;

                value_Obj.SetActive(true);
                value_Text.text = value.ToString("N0");
                star_Obj.SetActive(false);
                break;

            case 2:
                name_Obj.SetActive(true);
                guildName_Obj.SetActive(false);
                name_Text.text = name;

                value_Obj.SetActive(false);
                star_Obj.SetActive(true);
                star_Text.text = value.ToString("N0");
                break;
            case 3:
                name_Obj.SetActive(true);
                guildName_Obj.SetActive(false);
                name_Text.text = name;

                value_Obj.SetActive(true);
                star_Obj.SetActive(false);
                value_Text.text = value.ToString("N0");
                break;
            case 4:
                name_Obj.SetActive(true);
                guildName_Obj.SetActive(false);
                name_Text.text = name;

                value_Obj.SetActive(true);
                value_Text.text = value.ToString("N0");
                star_Obj.SetActive(false);
                break;
        }
        // Example: rank 1 loads the badge with suffix "4", rank 3 loads "2", and rank 0 or 57
        // falls to the default "1".
        this.setRankSprite(rank);

        // A rank of 0 shows a localized label instead of the number.
        if (rank == 0)
        {
            rank_Text.text = Localization.GetString("033000006");
        }
        else
        {
            rank_Text.text = rank.ToString();
        }

        // Stored so the popup opened from a click receives this row's rank.
        this.m_rank = rank;


    }
    private void setRankSprite(int rank)
    {
        switch(rank)
        {
            case 1:
                arrow_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.RANK_TAG_SPRITE_NAME + "4");
                break;
            case 2:
                arrow_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.RANK_TAG_SPRITE_NAME + "3");
                break;
            case 3:
                arrow_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.RANK_TAG_SPRITE_NAME + "2");
                break;
            default:
                arrow_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.RANK_TAG_SPRITE_NAME + "1");
                break;
        }
    }
    private void OnClickDetail(GameObject btn)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Info(this.m_uid, this.OnPlayerUserInfo);
    }

    private void OnPlayerUserInfo(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {

            // Sends the row's own rank and uid, which the popup reads as _data[0] and _data[1].
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.LeaderboardPlayerInfo, this.m_rank, this.m_uid);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.LeaderboardPlayerInfo);
        }
        else
        {

        }

    }
}
