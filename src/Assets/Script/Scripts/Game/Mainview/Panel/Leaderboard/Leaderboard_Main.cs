/*
 * Runs a paged leaderboard panel with four tabs, a header for the first-place player and a row for
 * the local player's own rank. In loads two master tables and the weather-based background before
 * calling base.In, and OnIn then requests page 1 of type 1. Every request sends a page size of 10
 * and sets alreadyLoad; OnPlayer_Ranking_List clears the flag, so Update cannot start a second
 * load while one is pending. Rows are pooled under RANKINGOBJ and tracked in rankinglist. Tab
 * switches and the jump to the player's own page despawn the rows first, while next-page loads
 * append to them. Out releases the master data recorded in resetList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;


public class Leaderboard_Main : GamePanel
{    
    public GameObject myRank_obj;

    public const string RANKINGOBJ = "Ranking_obj";
    /// <summary>
    /// One-based tab index (tab i gives i + 1). It is sent to the ranking API and passed to every
    /// RankingOneSlot.SetInfo, whose switch handles the values 1 to 4.
    /// </summary>
    public int leaderboardType;

    public GameObject ranking_obj;
    public GameObject noRnakDataTip_obj;
    public List<GameObject> rankinglist;
    public ScrollRect mrankingScrollRect;
    public Text rankTitle_Text;
    public Text topTitle_Text;
    public GameObject no1character_obj;

    public Text no1name_Text;
    public Text no1lv_Text;
    public Text no1guild_Text;
    public RawImage background_rawImage;

    //page
    public int maxPage;
	public int nowPage;
    public int initPage;
    /// <summary>
    /// True from the moment a ranking request is sent until its callback succeeds, so scrolling
    /// cannot send the same page request twice.
    /// </summary>
    public bool alreadyLoad;
    /// <summary>
    /// Copied from self_rank_data_page on each response; OnClickMySelf loads this page.
    /// </summary>
    public int self_page;

    public GameObject[] tab_obj;
    public GameObject detail_Btn;


    /// <summary>
    /// Both GetMaster_Data calls in In register their tables here, and Out hands the list to
    /// ResetMasterData.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

    private Dictionary<string, MasterClass.Quality_Disp_Data> master_QualityDisp;
    private Dictionary<string, MasterClass.Character_Data> master_Character;

    private void Start()
    {
        rankTitle_Text.text = Localization.GetString("033000001");
        topTitle_Text.text = Localization.GetString("033000002");

        foreach (GameObject tab in tab_obj)
        {
            EventListener.Get(tab).onClick = this.OnClick;
        }

        EventListener.Get(myRank_obj).onClick = this.OnClickMySelf;
        EventListener.Get(detail_Btn).onClick = this.OnClickDetail;

        // Assumes tab_obj holds at least four tabs, since indexes 0 to 3 are read without a length
        // check.
        tab_obj[0].GetComponent<Text>("Text").text = Localization.GetString("033000007");
        tab_obj[1].GetComponent<Text>("Text").text = Localization.GetString("033000008");
        tab_obj[2].GetComponent<Text>("Text").text = Localization.GetString("033000009");
        tab_obj[3].GetComponent<Text>("Text").text = Localization.GetString("033000013");       

        detail_Btn.GetComponent<Text>("Info_Text").text = Localization.GetString("033000005");
        noRnakDataTip_obj.GetComponent<Text>("Tip_Text").text = Localization.GetString("033000027");
				
    }
    private void Update()
    {        
        // In a ScrollRect, 0 is the bottom and 1 is the top, so a value below 0 means the list was
        // dragged past its end. The next page is requested only if no load is pending and pages
        // remain.
        if (mrankingScrollRect.verticalNormalizedPosition < 0f && !alreadyLoad && nowPage < maxPage)
        {
            LoadNextPage();
        }
        else if (mrankingScrollRect.verticalNormalizedPosition > 1f && !alreadyLoad && nowPage != 1)
        {
        }
    }
    protected override void OnOut()
    {        
        foreach (GameObject tab in tab_obj)
        {
            // Clears the tab sprites on close; SetTabStatus loads them again when the panel
            // reopens.
            tab.GetComponent<Image>("Bg_Image").sprite = null;
        }
        // Returns every row to the pool so the next opening starts from an empty list.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(RANKINGOBJ, rankinglist);


    }

    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);

        base.Out(action);
    }
    public override void In()
    {
        // Passing resetList records these tables so Out can release them.
        this.master_QualityDisp = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, resetList);
        this.master_Character = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, resetList);

        string BgName = MonoBehaviourSingleton<WeatherManager>.Instance.GetBgNameByWeather("lobby_bg");
        // base.In runs only after the background has finished loading.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(BgName, background_rawImage, () =>
        {
            base.In();
        });
    }

    protected override void OnIn()
    {
        // Every opening resets to the first tab and page 1, whatever was shown last time.
        leaderboardType = 1;
        nowPage = 1;
        initPage = nowPage;
        for (int i = 0; i < tab_obj.Length; i++)
        {
            if(i == 0)
            {
                this.SetTabStatus(tab_obj[i], true);
            }
            else
            {
                this.SetTabStatus(tab_obj[i], false);
            }
        }
        // Example: this asks for type 1, page 1, 10 rows, and the reply goes to
        // OnPlayer_Ranking_List.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(leaderboardType, nowPage, 10, OnPlayer_Ranking_List);
        alreadyLoad = true;

    }

    private void LoadNextPage()
    {
        // Example: with nowPage 2 and maxPage 3 this requests page 3 and appends its rows. With
        // nowPage 3 and maxPage 3 nothing is sent.
        if(nowPage < maxPage)
        {
            nowPage = nowPage + 1;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(leaderboardType, nowPage, 10, OnPlayer_Ranking_List);
            alreadyLoad = true;
        }
    }

    private void LoadPrePage()
    {
        if (initPage != 1)
        {
            nowPage = nowPage - 1;
            initPage = nowPage;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(leaderboardType, nowPage, 10, OnPlayer_Ranking_List, true, true);
            alreadyLoad = true;
        }
    }

    private void OnPlayer_Ranking_List(bool isSuccess, int errorCode, object mobj)
    {

        if (isSuccess)
        {

            bool isInsertPos = false;
            if (mobj != null)
            {
                // When the flag is true, each new row is moved to sibling index i below, so the
                // batch is placed at the top in its own order instead of being appended.
                isInsertPos = mobj.LoadBool();
            }

            // Clearing the flag here lets Update request further pages. It happens only on
            // success.
            alreadyLoad = false;
            this.maxPage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().max_page_count;

            this.self_page=MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().self_rank_data_page;

            APIClass.Ranking_Data top1info = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().top_one_rank_data;

            //1號榜
            no1character_obj.SetActive(top1info.nickname != null);
            no1name_Text.gameObject.SetActive(top1info.nickname != null);
            no1lv_Text.gameObject.SetActive(top1info.nickname != null);
            no1guild_Text.gameObject.SetActive(top1info.nickname != null);
            detail_Btn.SetActive(top1info.nickname != null);

             if (top1info.nickname != null)
             {
                no1character_obj.GetComponent<CharacterFrame>().SetInfo(top1info.unit_id, top1info.unit_lv, top1info.unit_star_lv, top1info.unit_quality_lv);               
                no1name_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(top1info.nickname);
                no1lv_Text.text = Localization.GetString("033000004") + top1info.level;
                // The guild line is shown only when the check on the guild name passes; otherwise
                // it is cleared so text from an earlier tab does not remain.
                if(Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().top_one_guild_name))
                {
                    no1guild_Text.text = Localization.GetString("033000003") + MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().top_one_guild_name;
                }
                else
                {
                    no1guild_Text.text = string.Empty;
                }
             }
  
            // 我的名次
            APIClass.Ranking_Data selfRankdata = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().self_rank_data;
            // A null rank_list_data shows the no-data tip and hides the self row. The self row is
            // therefore filled only when the list exists.
            noRnakDataTip_obj.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().rank_list_data == null);
            myRank_obj.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().rank_list_data != null);
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().rank_list_data != null)
            {
                myRank_obj.SetActive( true);
                myRank_obj.GetComponent<RankingOneSlot>().SetInfo(leaderboardType, selfRankdata.rank, MonoBehaviourSingleton<DataManager>.Instance.GetNickName(selfRankdata.nickname), (int)selfRankdata.score,
                    new CLASS.characterInfo(selfRankdata.unit_id, selfRankdata.unit_lv, selfRankdata.unit_quality_lv, selfRankdata.unit_star_lv), selfRankdata.uid);

                // Spawns one pooled row per entry. On a next-page load, the rows from earlier
                // pages stay in rankinglist.
                for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().rank_list_data.Length; i++)
                {
                    GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(RANKINGOBJ, ranking_obj, rankinglist);
                    if (isInsertPos)
                    {
                        go.transform.SetSiblingIndex(i);
                    }
                    APIClass.Ranking_List_Data info = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().rank_list_data[i];

                    go.GetComponent<RankingOneSlot>().SetInfo(leaderboardType, info.rank, MonoBehaviourSingleton<DataManager>.Instance.GetNickName(info.nickname), (int)info.score, 
                        new CLASS.characterInfo(info.unit_id, info.unit_lv, info.unit_quality_lv, info.unit_star_lv), info.uid);                    
                    go.SetActive( true);
                }
            }

        }
        else
        {
        }

    }

    private void OnClickMySelf(GameObject btn)
    {
        // A page of 0 means the player has no page to jump to, so a toast is shown instead.
        // Otherwise the rows are cleared and only the player's page is loaded.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().self_rank_data_page != 0)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(RANKINGOBJ, rankinglist);
            // self_page was copied from the same response field in the last callback.
            nowPage = self_page;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(leaderboardType, nowPage, 10, OnPlayer_Ranking_List);
            alreadyLoad = true;
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("033000026"), 1f);
        }
    }


    private void OnClick(GameObject btn)
    {
        for (int i = 0; i < tab_obj.Length; i++)
        {
            if (btn == tab_obj[i])
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Tab);
                MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(RANKINGOBJ, rankinglist);
                // Example: clicking the third tab gives type 3, clears the rows and requests page
                // 1 of that board.
                leaderboardType = i + 1;
                nowPage = 1;
                initPage = nowPage;
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(leaderboardType, nowPage, 10, OnPlayer_Ranking_List);
                alreadyLoad = true;
                this.SetTabStatus(tab_obj[i], true);
            }
            else
            {
                this.SetTabStatus(tab_obj[i], false);
            }

        }
    }

    private void OnClickDetail(GameObject btn)
    {
        if (btn == detail_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
            // Fetches the first-place player's profile first, so the popup opens only after that
            // data has arrived.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Info(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().top_one_rank_data.uid,OnPlayerUserInfo);
        }

    }

    private void OnPlayerUserInfo(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {

            // Passes rank 1 and the uid, which Popup_LeaderboardPlayerInfo.SetInfo reads as
            // _data[0] and _data[1].
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.LeaderboardPlayerInfo, 1, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List().top_one_rank_data.uid);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.LeaderboardPlayerInfo);
        }
        else
        {

        }

    }

    //點擊標題換頁籤狀態
    private void SetTabStatus(GameObject mTab,bool ison)
    {
        // Selected tabs get the "on" sprite and text colour and all others get the "off" pair;
        // OnClick calls this for every tab so exactly one is marked.
        if (ison)
        {
            mTab.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME);
            mTab.GetComponent<Text>("Text").color = Utility.HexToColor(CONST.TAB_ON_TEXT_COLOR);
        }
        else
        {
            mTab.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME);
            mTab.GetComponent<Text>("Text").color = Utility.HexToColor(CONST.TAB_OFF_TEXT_COLOR);
        }
    }
}
