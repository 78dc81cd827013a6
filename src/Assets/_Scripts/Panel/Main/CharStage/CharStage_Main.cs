/*
 * Runs a two-page panel for character stories. Page one is a scrollable, rarity-filtered row of
 * character cards with a portrait, a name and a story blurb. Page two lists one character's
 * chapters for one of three story types, with a progress bar and a daily count. In requests the
 * story unit list, and OnPlayerUnitStageList builds havestoryList, char_stage_dic and
 * sortrarity_array from it, spawns cards and requests one character's stage data. That callback
 * either resets to page one or, when DataManager.charstageback is set, jumps straight to page two.
 * now_focus_id and nowtab drive every page-two method, and changepagedone holds button clicks
 * until a page tween ends.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

#region Auto Merge partial

public class CharStage_Main : GamePanel {

    public RawImage background_rawimage;
    public Text storyviewtitle_text;
    public Text story_des_text;
    public Text startbutton_text;
    public ScrollRect scroll;
    public HorizontalLayoutGroup layoutGroup;
    public GameObject slot_char_obj;
    /// <summary>
    /// Pool key for the character cards kept in obj_list; the same key must be used to spawn and to
    /// despawn them.
    /// </summary>
    private const string SLOT_CHAR_OBJ_KEY = "scroll_obj";
    public RawImage main_image;
    public RawImage name_rawimage;
    public GameObject card_case;
    public GameObject story_view;
    public Material gray_material;
    public GameObject start_btn;
    public GameObject backpage1_btn;
    public GameObject stage_view;
    public GameObject info_obj;
    public CharacterTalk talk;
    /// <summary>
    /// False while a page transition or a start request is under way; OnClickFunction returns early
    /// (after its sound) until the final callback of ResetToFirstPage or TurnToSecondPage sets it
    /// true again.
    /// </summary>
    private bool changepagedone = false;
    /// <summary>
    /// Set to 1 or 2 by the last callback of the matching page transition, not when the transition
    /// starts.
    /// </summary>
    private int nowpage;
    /// <summary>
    /// The numeric order matters: OnClickSort cycles by adding 1 and wraps from ur back to all, and
    /// r through ur line up with talent values 11 through 14 in GenerateCharHead.
    /// </summary>
    private enum sortrarity
    {
        all=0,
        r,
        sr,
        ssr,
        ur
    }
    private sortrarity nowrarity;
    /// <summary>
    /// Pooled card objects currently spawned under SLOT_CHAR_OBJ_KEY; despawned on every rebuild
    /// and when the panel leaves.
    /// </summary>
    private List<UnityEngine.GameObject> obj_list = new List<GameObject>();
    public Text stagetitle_text;
    public GameObject stage_obj;
    /// <summary>
    /// Pool key for the chapter slots kept in charstagelist on page two.
    /// </summary>
    private const string CHARSTAGEKEY = "charstageobjkey";
    public Image process_image;
    public Image typeicon_image;
    public Text process_text;
    public Text counttime_text;
    private Dictionary<string, MasterClass.Character_Data> master_Character;
    private Dictionary<string, MasterClass.Stage_Data> master_Stage;
    private Dictionary<string, MasterClass.Enemy_Group_Data> master_EnemyGroup;
    private Dictionary<string, MasterClass.Stage_Drop_Data> master_stage_drop;
    private Dictionary<string, MasterClass.Rule_Description_Setting_Data> rule_description_setting;
    public GameObject stroybtn;
    public Text storybtn_text;
    public Image rarity_image;
    /// <summary>
    /// Maps a character id to its chapter keys by tab: 1 main, 2 love, 3 secret. Any of the three
    /// arrays may be empty. It is filled in OnPlayerUnitStageList and cleared in OnOut.
    /// </summary>
    private Dictionary<string, Dictionary<int, string[]>> char_stage_dic = new Dictionary<string, Dictionary<int, string[]>>();
    [HideInInspector] public string select_id;
    /// <summary>
    /// Cards resized in SelectChar and flashed in OnPlayerUnitStage; matched to a character by the
    /// object's name.
    /// </summary>
    private List<UnityEngine.GameObject> card_list = new List<UnityEngine.GameObject>();
    /// <summary>
    /// The selected character's id; it is the key used for char_stage_dic, the stage requests and
    /// the page-two content.
    /// </summary>
    [HideInInspector] public string now_focus_id = string.Empty;
    /// <summary>
    /// Rarities that at least one story character has, with all added first; OnClickSort only stops
    /// on values in this list.
    /// </summary>
    private List<sortrarity> sortrarity_array = new List<sortrarity>();
    private List<GameObject> charstagelist = new List<GameObject>();
    public GameObject[] tabs = new GameObject[3];
    /// <summary>
    /// Selected story type, 1 to 3, matching the inner keys of char_stage_dic and the cases in
    /// GetStageType.
    /// </summary>
    private int nowtab = 1;
    /// <summary>
    /// Set by SetSecondPageInfo when any stage of the current tab's type has is_finished; it gates
    /// the story button.
    /// </summary>
    private bool show_novel = false;
    /// <summary>
    /// Character ids from the server's story unit list, in the order received; a character outside
    /// it is shown grayed.
    /// </summary>
    private List<string> havestoryList = new List<string>();
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>(); // 存要reset的list

    /// <summary>
    /// Handlers are wired once per component lifetime. The start, info and back buttons share
    /// OnClickFunction, which tells them apart by the sender object.
    /// </summary>
    private void Start()
    {
        EventListener.Get(start_btn).onClick = OnClickFunction;
        EventListener.Get(info_obj).onClick = OnClickFunction;
        EventListener.Get(backpage1_btn).onClick = OnClickFunction;
        foreach (GameObject item in tabs)
        {
            EventListener.Get(item).onClick = OnClickTabFunction;
        }
        EventListener.Get(card_case).onClick = OnClickSort;
        EventListener.Get(stroybtn).onClick = OnClickStory;

        SetLocalization();
    }

    /// <summary>
    /// Master data must be loaded before the list request because its callback reads
    /// master_Character and master_Stage. The rarity filter goes back to all on each entry. The
    /// four page-one elements start at alpha 0 so ResetToFirstPage can fade them in.
    /// </summary>
    public override void In()
    {
        SetMasterData();

        rarity_image.gameObject.SetActive(true);
        nowrarity = sortrarity.all;
        rarity_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_icon_character_level_ALL");
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Stage_List(OnPlayerUnitStageList);

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("myth_bg", background_rawimage, () =>
        {
            background_rawimage.transform.SetAlpha(1);
        });

        scroll.transform.SetAlpha(0);
        card_case.transform.SetAlpha(0);
        story_view.transform.SetAlpha(0);
        start_btn.transform.SetAlpha(0);
    }

    /// <summary>
    /// Picks the first tab that has chapters for the focused character. If all three are empty,
    /// nowtab keeps its earlier value. now_focus_id must already be a key in char_stage_dic, or the
    /// indexer throws.
    /// </summary>
    protected override void OnIn()
    {
        scroll.horizontalNormalizedPosition = 0;
        if (!MonoBehaviourSingleton<DataManager>.Instance.charstageback)
        {
            SelectChar(now_focus_id);
        }

        if (char_stage_dic[now_focus_id][1].Length > 0)
        {
            nowtab = 1;
        }
        else if (char_stage_dic[now_focus_id][2].Length > 0)
        {
            nowtab = 2;
        }
        else if (char_stage_dic[now_focus_id][3].Length > 0)
        {
            nowtab = 3;
        }
    }

    /// <summary>
    /// Cards go back to the pool before the base class runs its own exit handling.
    /// </summary>
    public override void Out(UnityAction action)
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SLOT_CHAR_OBJ_KEY, obj_list);
        base.Out(action);
    }

    /// <summary>
    /// Leaves the panel ready for a fresh entry. The stage view is scaled to zero because
    /// SelectChar treats a zero x-scale as page one when deciding whether to restart the talk.
    /// Master tables named in resetList are handed back, and the per-visit lists are cleared.
    /// </summary>
    protected override void OnOut()
    {
        talk.Reset();
        background_rawimage.texture = null;
        MonoBehaviourSingleton<GameManager>.Instance.onBack = null;
        backpage1_btn.SetActive(false);
        stage_view.transform.localScale = new Vector3(0, 0, 0);


        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);

        char_stage_dic.Clear();
        card_list.Clear();
        havestoryList.Clear();
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SLOT_CHAR_OBJ_KEY, obj_list);
        main_image.texture = null;
        name_rawimage.texture = null;
        
        main_image.transform.SetAlpha(0);
        name_rawimage.transform.SetAlpha(0);
        background_rawimage.transform.SetAlpha(0);
    }

    /// <summary>
    /// Returns from page two. The sequence shrinks the stage view over 0.45s, then tweens alpha 0
    /// to 1 over 0.5s, with OnUpdate pushing it onto the four page-one elements. Next comes a 0.2s
    /// pause, then a callback that re-enables horizontal scrolling, swaps the start and back
    /// buttons, resets the scroll position, restarts the talk and reopens clicks. SetEase here
    /// applies to the whole sequence, since every chained call returns the Sequence.
    /// </summary>
    private void ResetToFirstPage()
    {
        ChangeDesText();
        scroll.gameObject.SetActive(true);
        card_case.SetActive(true);
        // Clearing onBack means the global back action no longer routes to OnBack once page one is
        // showing.
        MonoBehaviourSingleton<GameManager>.Instance.onBack = null;
        float alpha = 0;
        DG.Tweening.Sequence s = DOTween.Sequence();
        s.Append(stage_view.transform.DOScale(new Vector3(0, 0, 0), 0.45f)).Append(DOTween.To(() => alpha, x => alpha = x, 1, 0.5f)).OnUpdate(() =>
        {
            scroll.transform.SetAlpha(alpha);
            card_case.transform.SetAlpha(alpha);
            story_view.transform.SetAlpha(alpha);
            start_btn.transform.SetAlpha(alpha);
        }).SetEase(Ease.OutBack).AppendInterval(0.2f).AppendCallback(() =>
        {
            nowpage = 1;
            scroll.horizontal = true;
            start_btn.SetActive(true); backpage1_btn.SetActive(false);
            changepagedone = true;
            scroll.horizontalNormalizedPosition = 0;
            talk.SetTalkInfo(now_focus_id, true);
        });
    }

    /// <summary>
    /// Fills page two before animating, registers OnBack so the global back action returns to page
    /// one, locks horizontal scrolling and stops the talk. With isreset true the fade-out is
    /// skipped because the caller has already hidden the page-one elements.
    /// </summary>
    public void TurnToSecondPage(bool isreset = false)
    {
        SetSecondPageInfo();
        MonoBehaviourSingleton<GameManager>.Instance.onBack = OnBack;
        scroll.horizontal = false;
        float alpha = 1;
        talk.StopTalk();
        DG.Tweening.Sequence s = DOTween.Sequence();
        // Moves the card row left by its own width plus 250 and down to y = -120 over 0.65s. For
        // example, a row at x = 0 with width 1200 ends at x = -1450. The 0.4s alpha tween from 1
        // to 0 follows it.
        s.Append(layoutGroup.gameObject.transform.DOLocalMove(new Vector3(layoutGroup.gameObject.transform.localPosition.x - layoutGroup.gameObject.GetComponent<RectTransform>().sizeDelta.x - 250, -120, 0), 0.65f)).Append(DOTween.To(() => alpha, x => alpha = x, 0, 0.4f)).OnUpdate(() =>
        {
            if (!isreset)
            {
                // The null checks skip objects Unity reports as destroyed while the sequence is
                // still running.
                if (scroll != null) scroll.transform.SetAlpha(alpha);
                if (card_case != null) card_case.transform.SetAlpha(alpha);
                if (story_view != null) story_view.transform.SetAlpha(alpha);
                if (start_btn != null) start_btn.transform.SetAlpha(alpha);
            }
        }).Append(stage_view.transform.DOScale(new Vector3(1, 1, 1), 0.45f).SetEase(Ease.OutBack)).AppendInterval(0.1f).AppendCallback(() =>
        {
            nowpage = 2;
            if (start_btn != null && backpage1_btn != null)
            {
                start_btn.SetActive(false); backpage1_btn.SetActive(true);
            }
            changepagedone = true;
        });
    }

    /// <summary>
    /// Rebuilds the card row from havestoryList. It keeps characters with char_open == 1 and
    /// Utility.LoadInt(id, 0) &lt; 1000, then filters by nowrarity using talent 11/12/13/14 for
    /// r/sr/ssr/ur. All admits any talent.
    /// </summary>
    private void GenerateCharHead(bool select = false)
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SLOT_CHAR_OBJ_KEY, obj_list);
        Dictionary<string, MasterClass.Character_Data> tempDic = new Dictionary<string, MasterClass.Character_Data>();
        foreach (string id in havestoryList)
        {
            if (master_Character[id].char_open == 1 && Utility.LoadInt(id,0) < 1000)
            {
                switch (nowrarity)
                {
                    case sortrarity.all:
                        tempDic.Add(id, master_Character[id]);
                        break;
                    case sortrarity.r:
                        if (master_Character[id].talent == 11)
                        {
                            tempDic.Add(id, master_Character[id]);
                        }
                        break;
                    case sortrarity.sr:
                        if (master_Character[id].talent == 12)
                        {
                            tempDic.Add(id, master_Character[id]);
                        }
                        break;
                    case sortrarity.ssr:
                        if (master_Character[id].talent == 13)
                        {
                            tempDic.Add(id, master_Character[id]);
                        }
                        break;
                    case sortrarity.ur:
                        if (master_Character[id].talent == 14)
                        {
                            tempDic.Add(id, master_Character[id]);
                        }
                        break;
                }
            }
        }
        // tempDic only holds entries that passed the same check in the loop above, so the repeated
        // test here holds for every key.
        foreach (string key in tempDic.Keys)
        {
            if (tempDic[key].char_open == 1 && Utility.LoadInt(key,0) < 1000)
            {
                GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SLOT_CHAR_OBJ_KEY, slot_char_obj, obj_list);
                obj.transform.SetParent(slot_char_obj.transform.parent);
                // Each card is tilted 5 degrees and named with the character id; OnClickChar and
                // SelectChar rely on that name to find the character.
                obj.transform.eulerAngles = new Vector3(0, 0, 5);
                obj.name = key;
                obj.SetActive(true);
                // The second argument tells the card whether the player owns the unit, judged by
                // its presence in unit_data.
                obj.GetComponent<CharCard_OneSlot>().SetCardInfo(key, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(key), master_Character[key].talent);
                obj.SetActive(true);
                card_list.Add(obj);
                EventListenerScroll.Get(obj).onClick = OnClickChar;
            }
        }
        // Focus moves to the first character enumerated from the filtered set. With an empty
        // result, now_focus_id keeps its previous id, and that id is what SelectChar receives when
        // select is true.
        if (tempDic.Count > 0)
        {
            now_focus_id = tempDic.Keys.First();
        }
        if (select)
        {
            SelectChar(now_focus_id);
        }
    }

    /// <summary>
    /// Lets other code refresh each chapter slot and the daily count without rebuilding page two.
    /// </summary>
    public void RefreshStageInfo()
    {
        foreach (GameObject go in charstagelist)
        {
            go.GetComponent<CharStage_OneSlot>().RefreshInfo();
        }
        SetCountTime();
    }

    private void SetCountTime() // 本日剩餘次數
    {
        // Shows the label followed by remaining/total, with the total tinted. For example,
        // today_count 5 and finish_count 2 give the label, then 3/5 with the 5 colored.
        counttime_text.text = Localization.GetString("018000006") + (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().today_count - MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().finish_count) +
            "/<color=#a0d232>" + MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().today_count + "</color>";
    }

    #endregion

    #region Localization

    /// <summary>
    /// Runs once from Start, filling static labels and the three tab captions from localization
    /// keys.
    /// </summary>
    private void SetLocalization()
    {
        storyviewtitle_text.text = Localization.GetString("805020220");
        storybtn_text.text = Localization.GetString("805020216");
        Utility.GetComponent<Text>(backpage1_btn, "btn_Text").text = Localization.GetString("805020217");
        Utility.GetComponent<Text>(tabs[0], "Tab_Text").text = Localization.GetString("805020213");   //主線故事
        Utility.GetComponent<Text>(tabs[1], "Tab_Text").text = Localization.GetString("805020214");   //戀愛故事
        Utility.GetComponent<Text>(tabs[2], "Tab_Text").text = Localization.GetString("805020215");   //羈絆故事
        stagetitle_text.text = Localization.GetString("805020218");
    }

    #endregion

    #region SetMasterData

    /// <summary>
    /// Each table is fetched with resetList, the same list OnOut later passes to ResetMasterData.
    /// </summary>
    private void SetMasterData()
    {
        master_Character = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, resetList);
        master_Stage = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, resetList);
        master_EnemyGroup = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Enemy_Group_Data>>(ENUM.MasterData.enemy_group_data, resetList);
        master_stage_drop = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Drop_Data>>(ENUM.MasterData.stage_drop_data, resetList);
        rule_description_setting = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, resetList);
    }

    #endregion

    #region OnClickFunction

    /// <summary>
    /// Only reacts to the story button. When show_novel is false, a toast with the character's name
    /// is shown instead.
    /// </summary>
    private void OnClickStory(GameObject btn) // 查看故事
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);

        if (btn == stroybtn)
        {
            if (show_novel)
            {
                // Saving the focus id and setting charstageback makes the next entry of this panel
                // go straight to page two for the same character. The novel panel gets the
                // character, the tab's stage type as an int and the tab's chapter keys.
                MonoBehaviourSingleton<DataManager>.Instance.last_charstage_focus_id = now_focus_id;
                MonoBehaviourSingleton<DataManager>.Instance.charstageback = true;
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.Novel, ENUM.PanelType.Main, now_focus_id, (int)GetStageType(), char_stage_dic[now_focus_id][nowtab]);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Novel);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("805020304", MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(now_focus_id)));
            }
        }
    }

    /// <summary>
    /// Moves the filter to the next rarity that some story character has and rebuilds the cards,
    /// selecting the first one.
    /// </summary>
    private void OnClickSort(GameObject btn) // 切分類
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        // Wraps after ur. For example, with sortrarity_array {all, sr, ur} and the filter on sr,
        // ssr is skipped and the loop stops at ur; the next click goes to all.
        nowrarity = nowrarity >= sortrarity.ur ? sortrarity.all : nowrarity + 1;
        // The loop ends once it reaches a value in sortrarity_array; all is added there by
        // OnPlayerUnitStageList.
        while (!sortrarity_array.Contains(nowrarity))
        {
            nowrarity = nowrarity >= sortrarity.ur ? sortrarity.all : nowrarity + 1;
        }
        rarity_image.gameObject.SetActive(true);
        switch (nowrarity) // 更換篩選按鈕圖片
        {
            case sortrarity.all:
                rarity_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_icon_character_level_ALL");
                break;
            case sortrarity.r:
                rarity_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.CHARACTERLEVELR);
                break;
            case sortrarity.sr:
                rarity_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.CHARACTERLEVELSR);
                break;
            case sortrarity.ssr:
                rarity_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.CHARACTERLEVELSSR);
                break;
            case sortrarity.ur:
                rarity_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.CHARACTERLEVELUR);
                break;
        }
        GenerateCharHead(true);
    }

    private void OnClickFunction(GameObject btn) // 各種按鈕功能
    {
        // The sound plays before the changepagedone check, so clicks made during a transition
        // still sound but do nothing else.
        string se_name = btn == backpage1_btn ? CONST.SE_Close : CONST.SE_Common;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se_name);
        if (!changepagedone) return;
        if (btn == start_btn)
        {
            // A character with stories that the player owns opens page two. changepagedone stays
            // false until the page-two tween callback sets it, and nowtab is set to the first tab
            // with chapters, as in OnIn.
            if (havestoryList.Contains(now_focus_id) && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(now_focus_id))
            {
                changepagedone = false;
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Stage(now_focus_id, OnPlayerUnitStage);
                if (char_stage_dic[now_focus_id][1].Length > 0)
                {
                    nowtab = 1;
                }
                else if (char_stage_dic[now_focus_id][2].Length > 0)
                {
                    nowtab = 2;
                }
                else if (char_stage_dic[now_focus_id][3].Length > 0)
                {
                    nowtab = 3;
                }
            }
            else if (!MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(now_focus_id))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, "frag_" + now_focus_id);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
            }
        }
        else if (btn == backpage1_btn)
        {
            changepagedone = false;
            ResetToFirstPage();
        }
        else if (btn == info_obj)
        {
            // Shows the tutorial popup when a rule description exists under the CharStage panel
            // name; otherwise it shows a fixed information message.
            if (rule_description_setting.ContainsKey(ENUM.GamePanelType.CharStage.ToString()))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Tutorials, ENUM.GamePanelType.CharStage);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Tutorials);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "805020306");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
    }

    /// <summary>
    /// Maps tabs[0..2] to nowtab 1..3 and rebuilds page two. Unlike OnClickFunction, this is not
    /// gated by changepagedone.
    /// </summary>
    private void OnClickTabFunction(GameObject btn) // tabs切換
    {
        if (btn == tabs[0])
        {
            nowtab = 1;
        }
        else if (btn == tabs[1])
        {
            nowtab = 2;
        }
        else if (btn == tabs[2])
        {
            nowtab = 3;
        }
        SetSecondPageInfo();
    }

    private void OnClickChar(GameObject btn) // 選玩角色
    {
        SelectChar(btn.name);
    }

    /// <summary>
    /// The talk restarts only for a different character and only on page one, which is detected by
    /// the stage view's zero x-scale.
    /// </summary>
    private void SelectChar(string char_id) // 將選到的角色顯示在左邊故事的地方
    {
        if (!talk.CheckIsSameUnit(char_id))
        {
            if (stage_view.transform.localScale.x <= 0)
            {
                talk.SetTalkInfo(char_id, true);
            }
        }
        // 更換立繪跟人名
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(char_id, main_image, () =>
        {
            main_image.transform.SetAlpha(1);
        });
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(char_id, name_rawimage, () =>
        {
            name_rawimage.SetNativeSize();
            name_rawimage.transform.SetAlpha(1);
        });
        // Characters without stories get the gray material on the portrait, name and start button,
        // and the button text turns gray.
        main_image.material = havestoryList.Contains(char_id) ? null : gray_material;
        name_rawimage.material = havestoryList.Contains(char_id) ? null : gray_material;
        now_focus_id = char_id;
        Utility.GetComponent<Image>(start_btn, "btn_Image").material = havestoryList.Contains(char_id) ? null : gray_material;
        Utility.GetComponent<Text>(start_btn, "btn_Text").color = havestoryList.Contains(char_id) ? Color.white : Color.gray;
        startbutton_text.text = Localization.GetString("805020221");

        // 假如沒有牌則變成拆解劇本
        if (havestoryList.Contains(char_id) && !MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(char_id))
        {
            Utility.GetComponent<Image>(start_btn, "btn_Image").material = null;
            Utility.GetComponent<Text>(start_btn, "btn_Text").color = Color.white;
            startbutton_text.text = Localization.GetString("036000101");
        }

        // 最大化當前聚焦角色卡
        foreach (GameObject obj in card_list)
        {
            if (char_id == obj.name)
            {
                // The focused card is 280 x 320. Others are 215.6 x 246.4, which is 0.77 of that
                // size. preferredWidth is set too because the horizontal layout group sizes cards
                // from it.
                obj.GetComponent<RectTransform>().sizeDelta = new Vector2(280, 320);
                obj.GetComponent<LayoutElement>().preferredWidth = 280;
                obj.GetComponent<CharCard_OneSlot>().SetParticleActive();
            }
            else
            {
                obj.GetComponent<RectTransform>().sizeDelta = new Vector2(215.6f, 246.4f);
                obj.GetComponent<LayoutElement>().preferredWidth = 215.6f;
                obj.GetComponent<CharCard_OneSlot>().CloseParticle();
            }
        }
        // Forces the layout to recompute now, so the new card widths take effect in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.GetComponent<RectTransform>());
        if (havestoryList.Contains(char_id))
        {
            // Only characters with stories fetch stage data. The callback refreshes the blurb from
            // the new response.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Stage(char_id, OnNormalSelectUnitStage);
        }
    }

    #endregion

    #region CallBack

    /// <summary>
    /// Returns the master_Stage keys for one character and tab. A key matches when it splits on '_'
    /// into "char", the type word ("main", "love" or "secret") and a number whose value divided by
    /// 100 equals the id. For example, "char_main_101203" gives 101203 / 100 = 1012, which matches
    /// id "1012". Order follows master_Stage enumeration.
    /// </summary>
    private string[] GetCharStage(string mnowtab, string id) // 取的對應角色各個type的章節
    {
        string type = string.Empty;
        List<string> stage = new List<string>();
        switch (mnowtab)
        {
            case "1":
                type = "main";
                break;
            case "2":
                type = "love";
                break;
            case "3":
                type = "secret";
                break;
        }
        foreach (string key in master_Stage.Keys)
        {
            string[] keyCut = key.Split('_');
            if (keyCut[0] == "char" && keyCut[1] == type)
            {
                if ((Utility.LoadInt(keyCut[2], 0) / 100).ToString() == id)
                {
                    stage.Add(key);
                }
            }
        }
        string[] returnstring = new string[stage.Count];
        for (int i = 0; i < returnstring.Length; i++)
        {
            returnstring[i] = stage[i];
        }
        return returnstring;
    }


    /// <summary>
    /// Builds all per-visit data from the server's story unit list. On failure nothing further
    /// runs, so the base class In is never reached.
    /// </summary>
    private void OnPlayerUnitStageList(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            foreach (int unit_id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage_List().unit_id)
            {
                havestoryList.Add(unit_id.ToString());
                Dictionary<int, string[]> stage = new Dictionary<int, string[]>();
                stage.Add(1, GetCharStage("1", unit_id.ToString()));
                stage.Add(2, GetCharStage("2", unit_id.ToString()));
                stage.Add(3, GetCharStage("3", unit_id.ToString()));
                // Dictionary.Add throws if the list repeats a unit_id.
                char_stage_dic.Add(unit_id.ToString(), stage);
            }
            // All comes first. Each listed character then adds its rarity once, and talents
            // outside 11 to 14 add none, so OnClickSort only ever lands on rarities that have at
            // least one card.
            sortrarity_array.Add(sortrarity.all);
            foreach (string unit_id in havestoryList)
            {

                if (master_Character[unit_id].talent == 11)
                {
                    if (!sortrarity_array.Contains(sortrarity.r))
                    {
                        sortrarity_array.Add(sortrarity.r);
                    }
                    continue;
                }
                if (master_Character[unit_id].talent == 12)
                {
                    if (!sortrarity_array.Contains(sortrarity.sr))
                    {
                        sortrarity_array.Add(sortrarity.sr);
                    }
                    continue;
                }
                if (master_Character[unit_id].talent == 13)
                {
                    if (!sortrarity_array.Contains(sortrarity.ssr))
                    {
                        sortrarity_array.Add(sortrarity.ssr);
                    }
                    continue;
                }
                if (master_Character[unit_id].talent == 14)
                {
                    if (!sortrarity_array.Contains(sortrarity.ur))
                    {
                        sortrarity_array.Add(sortrarity.ur);
                    }
                    continue;
                }
            }

            // Built without selecting, so now_focus_id becomes the first card's id before the
            // stage request below.
            GenerateCharHead();
            // When returning from the novel panel, stage data is requested for the saved character
            // instead of the first card, and clicks stay blocked until page two finishes opening.
            if (MonoBehaviourSingleton<DataManager>.Instance.charstageback)
            {
                changepagedone = false;
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Stage(MonoBehaviourSingleton<DataManager>.Instance.last_charstage_focus_id, OnPlayerUnitStageBaseIn);
            }
            else
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Stage(now_focus_id, OnPlayerUnitStageBaseIn);
            }
        }
    }

    /// <summary>
    /// Chooses the starting page once the stage data has arrived. TurnToSecondPage reads
    /// GetPlayer_Unit_Stage through SetSecondPageInfo, so it runs here rather than earlier. isreset
    /// is true because the page-one elements were never faded in.
    /// </summary>
    private void OnPlayerUnitStageBaseIn(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            if (MonoBehaviourSingleton<DataManager>.Instance.charstageback)
            {
                scroll.gameObject.SetActive(false);
                card_case.SetActive(false);
                now_focus_id = MonoBehaviourSingleton<DataManager>.Instance.last_charstage_focus_id;
                TurnToSecondPage(true);
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(now_focus_id, main_image);
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(now_focus_id, name_rawimage, () => name_rawimage.SetNativeSize());
            }
            else
            {
                ResetToFirstPage();
            }
            ChangeDesText();
            // The return flag is consumed here, so only the first entry after the novel panel
            // skips page one.
            MonoBehaviourSingleton<DataManager>.Instance.charstageback = false;
            base.In();
        }
    }

    /// <summary>
    /// Response to the start button: plays ShowChange on the focused card and refreshes the blurb
    /// from the new stage data.
    /// </summary>
    private void OnPlayerUnitStage(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            foreach (GameObject go in card_list)
            {
                if (go.name == now_focus_id)
                {
                    go.GetComponent<CharCard_OneSlot>().ShowChange();
                }
            }
            ChangeDesText();
            MonoBehaviourSingleton<DataManager>.Instance.charstageback = false;
        }
    }

    private void OnNormalSelectUnitStage(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            ChangeDesText();
        }
    }

    /// <summary>
    /// Registered with GameManager.onBack only while page two is open; it behaves as a press of the
    /// back button.
    /// </summary>
    private void OnBack() // 後退
    {
        OnClickFunction(backpage1_btn);
    }
    #endregion

    #region ChangeInfo

    /// <summary>
    /// Picks which chapter's summary to show. For each stage type, nowstage becomes the last
    /// finished key enumerated and carries over into later types if a type has none finished. The
    /// loop stops at the first type whose tab has chapters and where that key is not the tab's last
    /// chapter.
    /// </summary>
    private void ChangeDesText()
    {
        APIClass.Player_Unit_Stage mPlayer_Unit_Stage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage();
        string nowstage = string.Empty;
        string des_key = string.Empty;
        foreach (string type in mPlayer_Unit_Stage.stage_data.Keys)
        {
            foreach (string key in mPlayer_Unit_Stage.stage_data[type].stage.Keys)
            {
                if (mPlayer_Unit_Stage.stage_data[type].stage[key].is_finished)
                {
                    nowstage = key;
                }
            }
            // A numeric type key minus 12 gives the tab index, so type "13" reads tab 1, "14" tab
            // 2 and "15" tab 3.
            if (char_stage_dic.ContainsKey(now_focus_id) &&
                char_stage_dic[now_focus_id][Utility.LoadInt(type,0) - 12].Length > 0 && nowstage != char_stage_dic[now_focus_id][Utility.LoadInt(type,0) - 12].Last())
            {

                des_key = nowstage;
                break;
            }
        }

        // When Utility.StringCheck rejects des_key, the first main chapter is used. For id 1012
        // that is "char_main_101201", matching the key format GetCharStage parses.
        if (!Utility.StringCheck(des_key))
        {
            des_key = "char_main_" + now_focus_id + "01";
        }

        // A chapter missing from master_Stage falls back to a fixed localized text. {0} in the
        // text is replaced with the player's nickname.
        string str = master_Stage.ContainsKey(des_key) ? Localization.GetString(master_Stage[des_key].drama_info) : Localization.GetString("041000070");
        str = string.Format(str, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname());
        // Texts longer than 50 characters are cut to 47 and followed by six dots. For example, a
        // 60-character text becomes 53 characters.
        if (str.Length > 50)
        {
            str = str.Substring(0, 47) + "......";
        }

        story_des_text.text = str;
        // The vertical-form brackets are swapped for the horizontal corner brackets used in the
        // label.
        string temp = story_des_text.text.Replace("﹁", "「");
        story_des_text.text = temp.Replace("﹂", "」");
    }

    /// <summary>
    /// Rebuilds the chapter list for now_focus_id and nowtab. It then recomputes show_novel, the
    /// daily count, the progress bar and the tabs, so it must run again after either value changes.
    /// </summary>
    public void SetSecondPageInfo() // 第二個page的生成
    {
        // scroll生成關卡按鈕
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHARSTAGEKEY, charstagelist);
        foreach (string char_id in char_stage_dic.Keys)
        {
            if (char_id != now_focus_id)
            {
                continue;
            }
            foreach (string stage_id in char_stage_dic[char_id][nowtab])
            {
                GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHARSTAGEKEY, stage_obj, charstagelist);
                obj.transform.SetParent(stage_obj.transform.parent);
                var so = obj.GetComponent<CharStage_OneSlot>();
                bool isfinish = false;
                // A slot counts as finished when the player's stage data for this tab's type has
                // any record of the chapter, whether or not is_finished is set.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data.ContainsKey(((int)GetStageType()).ToString()))
                {
                    isfinish = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data[((int)GetStageType()).ToString()].stage.ContainsKey(stage_id);
                }
                so.SetStageInfo(stage_id, isfinish);
                obj.SetActive(true);
            }
        }

        // 假如有一首完整播放過就可以看劇情
        show_novel = false;
        // Story viewing needs at least one stage of the current type with is_finished true, which
        // is a stricter test than the slot flag above.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data.ContainsKey(((int)GetStageType()).ToString()))
        {
            foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data[((int)GetStageType()).ToString()].stage.Keys)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data[((int)GetStageType()).ToString()].stage[key].is_finished)
                {
                    show_novel = true;
                }
            }
        }
        stroybtn.transform.SetColor(show_novel ? Color.white : Color.gray);

        SetCountTime();
        SetProcessbyType();
        SetTabs();
    }

    /// <summary>
    /// Hides tabs whose story type has no chapters for the focused character. It sets the type icon
    /// and gives only the selected tab the "on" background.
    /// </summary>
    private void SetTabs()
    {
        tabs[0].SetActive(char_stage_dic[now_focus_id][1].Length > 0);
        tabs[1].SetActive(char_stage_dic[now_focus_id][2].Length > 0);
        tabs[2].SetActive(char_stage_dic[now_focus_id][3].Length > 0);
        switch (nowtab)
        {
            case 1:
                typeicon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_main");
                break;
            case 2:
                typeicon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_love");
                break;
            case 3:
                typeicon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_secret");
                break;
        }
        Utility.GetComponent<Image>(tabs[0], "TabBg_Image").sprite = nowtab == 1 ?
            MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME); // tab face
        Utility.GetComponent<Image>(tabs[1], "TabBg_Image").sprite = nowtab == 2 ?
            MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME); // tab face
        Utility.GetComponent<Image>(tabs[2], "TabBg_Image").sprite = nowtab == 3 ?
            MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_H_OFF_SPRITE_NAME); // tab face
    }

    /// <summary>
    /// Fills the bar with finished stages over chapter count. finish_count is a float, so the
    /// division is not integer division. For example, 3 finished of 8 chapters gives 0.375, and the
    /// text receives 37.
    /// </summary>
    private void SetProcessbyType()
    {
        float finish_count = 0;
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data.ContainsKey(((int)GetStageType()).ToString()))
        {
            foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data[((int)GetStageType()).ToString()].stage.Keys)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data[((int)GetStageType()).ToString()].stage[key].is_finished)
                {
                    finish_count++;
                }
            }
        }
        // Each story type has its own bar sprite, chosen by nowtab.
        switch (nowtab)
        {
            case 1:
                process_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("gamelobby_expbar_06");
                break;
            case 2:
                process_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("gamelobby_expbar_04");
                break;
            case 3:
                process_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("gamelobby_expbar_07");
                break;
        }
        process_image.fillAmount = finish_count / char_stage_dic[now_focus_id][nowtab].Length; // 設定process bar的fillAmount
        process_text.text = Localization.GetString("805020219", (int)(process_image.fillAmount * 100));
    }

    /// <summary>
    /// Converts nowtab to the stage type whose int value keys GetPlayer_Unit_Stage().stage_data.
    /// Any value outside 1 to 3 gives None.
    /// </summary>
    public ENUM.StageType GetStageType()
    {
        ENUM.StageType type = ENUM.StageType.None;
        switch (nowtab)
        {
            case 1:
                type = ENUM.StageType.CharMain;
                break;
            case 2:
                type = ENUM.StageType.CharLove;
                break;
            case 3:
                type = ENUM.StageType.CharSecret;
                break;
        }
        return type;
    }
    # endregion
}
