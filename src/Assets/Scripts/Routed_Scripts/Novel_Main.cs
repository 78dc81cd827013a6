/*
 * Shows a character's story chapters on a UI panel that unrolls like a scroll. SetInfo must run
 * before In, because In's call to SetNovelInfo reads the chapter type and stage ids that SetInfo
 * stores. In resets the visuals, builds the chapter buttons and asks the server for the
 * story-choice list. Only a successful reply calls base.In, after which OnIn expands the first
 * chapter, builds its text and plays RollIn. RollOut closes the scroll, then either rebuilds the
 * text for nowsubchapter and rolls back in, or returns to the previous panel. PlayerPrefs keep one
 * bookmark per character and chapter type, plus a saved scroll position for each sub-chapter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Novel_Main : GamePanel
{
    public RawImage background_rawImage;
    public Image mainback_image;
    public Image bgr_image;
    public Image bgl_image;
    public Image mainchapterobj_image;
    public Image subchapterobj_image;
    public GameObject title_obj;
    public Text chaptertitle_text;
    public Text chapterauthor_text;
    public GameObject stroybottom;
    public GameObject back_btn;
    public GameObject tag_btn;
    public GameObject toptag_btn;
    public Text mainText;
    public GameObject mainchapterobj;
    /// <summary>
    /// Pool key for the main-chapter button clones spawned from mainchapterobj into
    /// mainchapterobjlist; SetNovelInfo spawns with it and OnOut despawns with it.
    /// </summary>
    private const string MAINCHAPTERKEY = "mainchapterobj";
    public GameObject subchapterobj;
    /// <summary>
    /// Pool key for the sub-chapter button clones spawned from subchapterobj into
    /// subchapterobjlist; OnClickMainChapter spawns and despawns these.
    /// </summary>
    private const string SUBCHAPTERKEY = "subchapterobj";
    public ScrollRect mscroll;
    public RectTransform content;
    public Transform roll_obj;

    /// <summary>
    /// Anchored x where the roller stops once unrolled; the scroll view is then widened to the
    /// canvas width minus this value.
    /// </summary>
    private const float rollfinalx = 267;
    /// <summary>
    /// Canvas width divided by the 1920 reference width, set by SetBackgroundSize before any roll
    /// animation or content sizing uses it.
    /// </summary>
    float width_ratio;
    /// <summary>
    /// Reference width of the unrolled panels before scaling by width_ratio; it is also the minimum
    /// width of the text content.
    /// </summary>
    const float contentwidth = 1660;

    string char_id;
    int chaptertype;

    List<GameObject> mainchapterobjlist = new List<GameObject>();
    /// <summary>
    /// Chapter number mapped to its stage ids, in chapter_array order with duplicates skipped;
    /// filled by SetNovelInfo and cleared in OnOut.
    /// </summary>
    Dictionary<int, List<string>> chapterdic = new Dictionary<int, List<string>>();
    List<GameObject> subchapterobjlist = new List<GameObject>();
    /// <summary>
    /// RollIn and RollOut index all four entries, so every slot must be assigned in the inspector.
    /// </summary>
    public RectTransform[] m_rects = new RectTransform[4];
    /// <summary>
    /// Distinct chapter numbers in order of first appearance; one main-chapter button is spawned
    /// per entry.
    /// </summary>
    List<int> mainChapterList = new List<int>();
    private Dictionary<string, MasterClass.Stage_Data> master_Stage;
    /// <summary>
    /// Name of the last clicked main-chapter button, which is its chapter number as text; used in
    /// the bookmark toast.
    /// </summary>
    string nowchapter;
    /// <summary>
    /// Stage id whose text is shown; it keys master_Stage and is part of the PlayerPrefs keys for
    /// the saved scroll position.
    /// </summary>
    string nowsubchapter;
    /// <summary>
    /// Content width added per line break in the displayed text (see SetTextandContent).
    /// </summary>
    const float linespace = 76;
    /// <summary>
    /// Stage ids for this character and chapter type, passed in as the third SetInfo argument; the
    /// third '_'-separated part of each id encodes chapter and sub-chapter.
    /// </summary>
    public string[] chapter_array = new string[] { };
    private RectTransform m_CanvasRect;
    public Text subchapterTitle_text;
    /// <summary>
    /// Handed to GetMaster_Data and later to ResetMasterData in OnOut, so master data loaded for
    /// this panel is released when it closes.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    // Use this for initialization
    void Start()
    {
        // All three buttons share OnClickFunction, which tells them apart by reference.
        SetLocalization();
        EventListener.Get(back_btn).onClick = OnClickFunction;
        EventListener.Get(tag_btn).onClick = OnClickFunction;
        EventListener.Get(toptag_btn).onClick = OnClickFunction;
        // Initial text for mainText; SetTextandContent replaces it once a sub-chapter is opened.
        mainText.text = @"百物仙 正傳 序章
遠古之時，四海昇平
上有高天原天照大神號
令眾神，中有百物仙
統領兩儀，下有城隍般若
管理鬼界，天道循環井井有條。

一日，一名能穿梭三界的英偉神
靈曰「素斬鳴尊」，見西方
有一八首大蛇，夾帶
邪靈瘴氣，便手
提十拳劍將其斬落。
兩儀界之首─
百物仙，雖
立即封印了八岐大蛇的
屍首，不料其瘴氣乃三
界負面情
緒之集合體，斬其
形卻無法斷其神。
四散而下的邪念感
染了兩儀界物靈
們單純的心智，使得
天下大亂，生靈塗炭。

其中，原就個性較為奇特的
著名物靈─千
子村正，受到邪瘴感
召後，無法克制自
己心中的殺意本
能，甘願為邪氣所役，
誓殺所有阻止他
復活八岐大
蛇的敵人。正邪之戰
如在弦上，一發不可收拾。
一個風和日
麗的早晨，百物仙
帶著天照大神
派來的使節─
八咫鏡，正在兩儀界
的街道上視察。就在兩
人說笑之餘，突然遠
方沖起一
道黑色邪念。
百物仙一感
知，就知道是八岐
大蛇在遠方作亂，
隨即帶著八咫鏡前
往查看。沒想到前往
查看的路上滿是妖魔
，而且各個好似殺
紅了眼一般殘害著生靈
，其中還有獨霸各
方的達摩王、當世
俱足、隱神刑部貍等
高等妖魔。
在兩人的奮戰之下，妖魔
的屍體成為天然
的防護，其他妖魔看
到同伴的死狀，才稍
稍恢復理智，不
敢貿然進逼
，但眼神中殺意依
舊不減。";
    }
    void Update()
    {

    }
    public override void In()
    {
        // The canvas is looked up by path on every In; its width drives SetBackgroundSize and all
        // roll positions, so this must come first.
        m_CanvasRect = GameObject.Find("MainCamera/Canvas").GetComponent<RectTransform>();
        SetBackgroundSize();
        toptag_btn.SetActive(false);
        Utility.SetAlpha(title_obj.transform, 0, null);
        Utility.SetAlpha(back_btn.transform, 0, null);
        Utility.SetAlpha(stroybottom.transform, 0, null);
        roll_obj.gameObject.SetActive(false);
        // Collapses the four scroll panels to zero width so RollIn can grow them from nothing.
        foreach (RectTransform rect in m_rects)
        {
            rect.sizeDelta = new Vector2(0, rect.sizeDelta.y);
        }
        // The background loads asynchronously and is made visible only in the completion callback.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("myth_bg", background_rawImage, () => {
            Utility.SetAlpha(background_rawImage.transform, 1, null);
        });
        mscroll.GetComponent<RectTransform>().sizeDelta = new Vector2(0, mscroll.GetComponent<RectTransform>().sizeDelta.y);
        // The panel stays closed until this reply arrives; OnGetStoryGetUnitStoryChooseList calls
        // base.In only on success, and nothing else happens on failure.
        MonoBehaviourSingleton<GameAPI>.Instance.Story_Get_Unit_Story_Choose_List(OnGetStoryGetUnitStoryChooseList, true, null);
        // Fetched before SetNovelInfo, which reads stage names and subtitles from it.
        master_Stage = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, resetList);
        SetNovelInfo();
    }

    protected override void OnIn()
    {
        // Parks the roller 100 units past the right edge of the canvas at a fifth of its size;
        // RollIn moves it in and grows it from here.
        roll_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_CanvasRect.sizeDelta.x + 100, 0);
        roll_obj.localScale = new Vector3(0.2f, 0.2f, 1);
        roll_obj.gameObject.SetActive(true);
        // Expands the first chapter. On a first open nowsubchapter is still null, so the first
        // sub-chapter button is highlighted; the next line then selects that sub-chapter.
        OnClickMainChapter(mainchapterobjlist[0]);
        nowsubchapter = subchapterobjlist[0].name;
        string content = Localization.GetString(master_Stage[nowsubchapter].drama_info);
        // The extra stage text is added only when stage_info passes StringCheck. With no recorded
        // choice, stage_info is used; with a recorded choice, a value of 1 picks stage_info and
        // any other value picks stage_model. RollOut repeats this logic.
        if (Utility.StringCheck(master_Stage[nowsubchapter].stage_info))
        {
            if (!MonoBehaviourSingleton<GameAPI>.Instance.GetStory_Get_Unit_Story_Choose_List().story_choose.ContainsKey(nowsubchapter))
            {
                content += Localization.GetString(master_Stage[nowsubchapter].stage_info);
            }
            else
            {
                content += MonoBehaviourSingleton<GameAPI>.Instance.GetStory_Get_Unit_Story_Choose_List().story_choose[nowsubchapter] == 1 ? Localization.GetString(master_Stage[nowsubchapter].stage_info) : Localization.GetString(master_Stage[nowsubchapter].stage_model);
            }
        }
        // Fills the player's nickname into the {0} placeholder of the localized text.
        content = string.Format(content, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname());
        // Each source line is wrapped to at most 15 characters by ChangeLine and rejoined with
        // "\n", so the result always ends with a line break that count() includes.
        string[] parts = content.Split('\n');
        string changelen = string.Empty;
        foreach (string s in parts)
        {
            changelen = changelen + ChangeLine(s) + "\n";
        }
        SetTextandContent(changelen);
        subchapterTitle_text.text = Localization.GetString(master_Stage[nowsubchapter].name);
        RollIn();
    }

    protected override void OnOut()
    {
        // Returns every spawned button to its pool; the next In rebuilds them from scratch.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(MAINCHAPTERKEY, mainchapterobjlist);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SUBCHAPTERKEY, subchapterobjlist);
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        // Both collections must be emptied, because SetNovelInfo appends to them and skips chapter
        // numbers already present.
        mainChapterList.Clear();
        chapterdic.Clear();
        background_rawImage.texture = null;
        Utility.SetAlpha(background_rawImage.transform, 0, null);
    }

    public override void SetInfo(params object[] _data)
    {
        // Expected arguments: character id, chapter type (13, 14 or 15) and the string[] of stage
        // ids. The cast throws if the third argument is not a string[].
        char_id = Utility.LoadString(_data[0], string.Empty);
        chaptertype = Utility.LoadInt(_data[1], 0);
        chapter_array = (string[])_data[2];

        string chaptermainstring = string.Empty;
        string chasptersecondstring = string.Empty;
        // Chooses the suffixes of the title and author localization keys; for type 14 the title
        // key is "417" + char_id + "020". Any other type leaves both suffixes empty.
        switch (chaptertype)
        {
            case 13:
                {
                    chaptermainstring = "010";
                    chasptersecondstring = "011";
                }
                break;
            case 14:
                {
                    chaptermainstring = "020";
                    chasptersecondstring = "021";
                }
                break;
            case 15:
                {
                    chaptermainstring = "030";
                    chasptersecondstring = "031";
                }
                break;
        }

        chaptertitle_text.text = Localization.GetString("417" + char_id + chaptermainstring);
        chapterauthor_text.text = Localization.GetString("805020305") + Localization.GetString("417" + char_id + chasptersecondstring);
    }

    /// <summary>
    /// Sets the themed sprites for the chapter type, groups the stage ids by chapter, spawns one
    /// button per chapter with its progress, and sets the bookmark button labels.
    /// </summary>
    private void SetNovelInfo()
    {
        switch (chaptertype)
        {
            case 13:
                mainback_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("scroll_frame_main");
                bgr_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("scrol1_bg_main");
                bgl_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("scrol1_bg_main");
                mainchapterobj_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_main_chapter");
                subchapterobj_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_main_chapter");
                break;
            case 14:

                mainback_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("scroll_frame_love");
                bgr_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("scrol1_bg_love");
                bgl_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("scrol1_bg_love");
                mainchapterobj_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_love_chapter");
                subchapterobj_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_love_chapter");
                break;
            case 15:
                mainback_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("scroll_frame_secret");
                bgr_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("scrol1_bg_secret");
                bgl_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("scrol1_bg_secret");
                mainchapterobj_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_secret_chapter");
                subchapterobj_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_secret_chapter");
                break;
        }

        // The chapter number is (third part % 100) / 10 + 1. For example, a third part of 1023
        // gives 23 / 10 + 1 = 3, so the stage is grouped under chapter 3.
        foreach (string item in chapter_array)
        {
            string[] detail = item.Split('_');
            if (!mainChapterList.Contains(Utility.LoadInt(detail[2]) % 100 / 10 + 1))
            {
                mainChapterList.Add(Utility.LoadInt(detail[2]) % 100 / 10 + 1);
            }
            if (!chapterdic.ContainsKey(Utility.LoadInt(detail[2]) % 100 / 10 + 1))
            {
                chapterdic.Add(Utility.LoadInt(detail[2]) % 100 / 10 + 1, new List<string>());
            }
            if (!chapterdic[Utility.LoadInt(detail[2]) % 100 / 10 + 1].Contains(item))
            {
                chapterdic[Utility.LoadInt(detail[2]) % 100 / 10 + 1].Add(item);
            }
        }

        // Each clone is named with its chapter number, which OnClickMainChapter later uses to look
        // up chapterdic.
        foreach (int index in mainChapterList)
        {
            GameObject clone = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(MAINCHAPTERKEY, mainchapterobj, mainchapterobjlist);
            clone.SetActive(true);
            clone.transform.SetParent(mainchapterobj.transform.parent);
            clone.name = index.ToString();
            clone.GetComponent<Text>("title_Text").text = "第" + index + "章";
            int no_total = 0;
            int c_total = 0;
            foreach (string item in chapterdic[index])
            {
                no_total++;
                // A stage counts as completed only when the player's stage data has an entry for
                // this chapter type, that entry contains the stage, and the stage is marked
                // finished. The same three-step check appears in both click handlers.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data.ContainsKey(chaptertype.ToString())
                    && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data[chaptertype.ToString()].stage.ContainsKey(item)
                    && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data[chaptertype.ToString()].stage[item].is_finished)
                {
                    c_total++;
                }
            }
            // Shown as completed/total, for example "2/4".
            clone.GetComponent<Text>("process_Text").text = c_total + "/" + no_total;
            switch (chaptertype)
            {
                case 13:
                    clone.GetComponent<Image>("Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_main_chapter");
                    break;
                case 14:
                    clone.GetComponent<Image>("Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_love_chapter");
                    break;
                case 15:
                    clone.GetComponent<Image>("Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_secret_chapter");
                    break;
            }
            EventListenerScroll.Get(clone).onClick = OnClickMainChapter;
        }
        // Sets the sub-chapter title from the name of the first stage under the first key of
        // chapterdic.
        subchapterTitle_text.text = Localization.GetString(master_Stage[chapterdic[Utility.LoadInt(chapterdic.Keys.First())][0]].name);
        // The bookmark button shows one label when a non-empty bookmark is saved for this
        // character and chapter type, and another label otherwise; its second line shows the
        // bookmarked stage's subtitle.
        tag_btn.GetComponent<Text>("Text").text = PlayerPrefs.HasKey("chaptermodestring" + char_id + chaptertype) && Utility.StringCheck(PlayerPrefs.GetString("chaptermodestring" + char_id + chaptertype)) ? Localization.GetString("805020302", string.Empty) : Localization.GetString("805020301");
        tag_btn.GetComponent<Text>("Text2").text = PlayerPrefs.HasKey("chaptermodestring" + char_id + chaptertype) && Utility.StringCheck(PlayerPrefs.GetString("chaptermodestring" + char_id + chaptertype)) ? Localization.GetString(master_Stage[ PlayerPrefs.GetString("chaptermodestring" + char_id + chaptertype)].sub_title) : string.Empty;
    }

    private void SetLocalization()
    {
        toptag_btn.GetComponent<Text>("Text").text = Localization.GetString("805020303");
    }

    /// <summary>
    /// The content grows 76 units per line break but never narrower than the scaled reference
    /// width. For example, 30 line breaks give 2280, which exceeds 1660 at ratio 1, so 2280 is
    /// used.
    /// </summary>
    private void SetTextandContent(string text)
    {
        mainText.text = text;
        if (count(text) * linespace < contentwidth * width_ratio)
        {
            content.sizeDelta = new Vector2(contentwidth * width_ratio, 0);
        }
        else
        {
            content.sizeDelta = new Vector2(count(text) * linespace, 0);
        }
        StartCoroutine(SetScroll());
    }

    /// <summary>
    /// Applies the scroll position 0.1 s after the call. It restores the saved position for this
    /// sub-chapter if one exists; otherwise it uses 1, the right end of the horizontal scroll.
    /// </summary>
    IEnumerator SetScroll()
    {
        yield return new WaitForSeconds(0.1f);
        if (PlayerPrefs.HasKey("chaptermode_" + nowsubchapter + char_id + chaptertype))
        {
            mscroll.horizontalNormalizedPosition = PlayerPrefs.GetFloat("chaptermode_" + nowsubchapter + char_id + chaptertype);
        }
        else
        {
            mscroll.horizontalNormalizedPosition = 1;
        }
    }

    /// <summary>
    /// Returns the number of "\n" characters in the text; SetTextandContent uses it as the line
    /// count.
    /// </summary>
    public int count(string text)
    {
        System.Text.RegularExpressions.Regex regex;
        System.Text.RegularExpressions.MatchCollection matches;
        regex = new System.Text.RegularExpressions.Regex("\n");
        matches = regex.Matches(text);
        return matches.Count;
    }

    void OnClickFunction(GameObject btn)
    {
        // The back button plays the close sound; every other button plays the common sound.
        string se = (btn == back_btn ? CONST.SE_Close : CONST.SE_Common);
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(se);
        if (btn == back_btn)
        {
            RollOut(false);
        }
        else if (btn == tag_btn)
        {
            // Acts only when a non-empty bookmark exists. A different bookmarked stage is loaded
            // through RollOut. nowsubchapter can be set after RollOut is called, because RollOut's
            // rebuild callback runs only after its animation finishes.
            if (PlayerPrefs.HasKey("chaptermodestring" + char_id + chaptertype) && Utility.StringCheck(PlayerPrefs.GetString("chaptermodestring" + char_id + chaptertype)))
            {
                if (nowsubchapter != PlayerPrefs.GetString("chaptermodestring" + char_id + chaptertype))
                {
                    RollOut(true);
                    nowsubchapter = PlayerPrefs.GetString("chaptermodestring" + char_id + chaptertype);
                }
                else
                {
                    // The bookmark is already open, so only its saved scroll position is restored.
                    StartCoroutine(SetScroll());
                }
            }
        }
        else if (btn == toptag_btn)
        {
            // Saves the current scroll position and the current stage as this character and type's
            // bookmark, then refreshes the bookmark button labels.
            PlayerPrefs.SetFloat("chaptermode_" + nowsubchapter + char_id + chaptertype, mscroll.horizontalNormalizedPosition);
            PlayerPrefs.SetString("chaptermodestring" + char_id + chaptertype, nowsubchapter);
            tag_btn.GetComponent<Text>("Text").text = PlayerPrefs.HasKey("chaptermodestring" + char_id + chaptertype) && Utility.StringCheck(PlayerPrefs.GetString("chaptermodestring" + char_id + chaptertype)) ? "已標籤於" : "未標記";
            tag_btn.GetComponent<Text>("Text2").text = PlayerPrefs.HasKey("chaptermodestring" + char_id + chaptertype) && Utility.StringCheck(PlayerPrefs.GetString("chaptermodestring" + char_id + chaptertype)) ? Localization.GetString(master_Stage[PlayerPrefs.GetString("chaptermodestring" + char_id + chaptertype)].sub_title) : string.Empty;
            string[] detail = nowsubchapter.Split('_');
            // The toast label pairs the chapter number with the sub-chapter digit (third id part %
            // 10), for example "3 - 3", alongside the current title.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("805020318", nowchapter + " - " + Utility.LoadInt(detail[2]) % 10, subchapterTitle_text.text), 1f);
        }
    }

    void OnClickSubChapter(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        // Clicking the open sub-chapter does nothing beyond the sound.
        if (btn.name == nowsubchapter)
        {
            return;
        }
        // Only finished stages can be opened; clicks on other stages are ignored.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data.ContainsKey(chaptertype.ToString())
                    && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data[chaptertype.ToString()].stage.ContainsKey(btn.name)
                    && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data[chaptertype.ToString()].stage[btn.name].is_finished)
        {
            // RollOut is started before nowsubchapter changes; its callback reads the new value
            // once the closing animation ends.
            RollOut(true);
            nowsubchapter = btn.name;
            foreach (GameObject item in subchapterobjlist)
            {
                item.GetComponent<Image>("Light_Image").gameObject.SetActive(false);
            }
            btn.GetComponent<Image>("Light_Image").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Works as a toggle. With no sub-chapters spawned, it spawns one button per stage of the
    /// clicked chapter. Otherwise it removes all of them, whichever chapter was clicked, so opening
    /// a different chapter takes a second click.
    /// </summary>
    void OnClickMainChapter(GameObject btn)
    {
        // Starting from the clicked button's sibling index, each clone is placed directly after
        // the previous one, so the sub-chapters appear right under their chapter.
        int index = btn.transform.GetSiblingIndex();
        int no_total = 0;
        int c_total = 0;
        nowchapter = btn.name;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (subchapterobjlist.Count == 0)
        {
            foreach (string item in chapterdic[Utility.LoadInt(btn.name)])
            {
                GameObject clone = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SUBCHAPTERKEY, subchapterobj, subchapterobjlist);
                clone.transform.SetParent(subchapterobj.transform.parent);
                clone.SetActive(true);
                index++;
                clone.transform.SetSiblingIndex(index);
                string[] detail = item.Split('_');
                // The label is the chapter number, a dash and the sub-chapter digit (third id part
                // % 10); for example chapter "3" and 1023 give "3－3".
                clone.GetComponent<Text>("Text").text = btn.name + "－" + Utility.LoadInt(detail[2]) % 10;
                clone.GetComponent<Text>("Text").color = Color.white;
                clone.name = item;
                EventListenerScroll.Get(clone).onClick = OnClickSubChapter;
                no_total++;
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data.ContainsKey(chaptertype.ToString())
                    && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data[chaptertype.ToString()].stage.ContainsKey(item)
                    && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit_Stage().stage_data[chaptertype.ToString()].stage[item].is_finished)
                {
                    c_total++;
                    clone.GetComponent<Image>("Image").color = Color.white;
                }
                else
                {
                    // Unfinished stages are tinted gray; OnClickSubChapter also refuses to open
                    // them.
                    clone.GetComponent<Image>("Image").color = Color.gray;
                }
                switch (chaptertype)
                {
                    case 13:
                        clone.GetComponent<Image>("Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_main_chapter");
                        break;
                    case 14:
                        clone.GetComponent<Image>("Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_love_chapter");
                        break;
                    case 15:
                        clone.GetComponent<Image>("Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("char_icon_secret_chapter");
                        break;
                }
                // With no current selection the first spawned button is highlighted; otherwise
                // only the button whose stage id matches nowsubchapter is highlighted.
                if (nowsubchapter == null)
                {
                    subchapterobjlist[0].GetComponent<Image>("Light_Image").gameObject.SetActive(true);
                }
                else if (clone.name == nowsubchapter)
                {
                    clone.GetComponent<Image>("Light_Image").gameObject.SetActive(true);
                }
            }
        }
        else
        {
            // Highlights are cleared before despawning so that pooled clones are not reused with a
            // leftover highlight.
            foreach (GameObject item in subchapterobjlist)
            {
                item.GetComponent<Image>("Light_Image").gameObject.SetActive(false);
            }
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SUBCHAPTERKEY, subchapterobjlist);
        }
    }

    void OnGetStoryGetUnitStoryChooseList(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            base.In();
        }
    }

    void SetBackgroundSize()
    {
        float orgwidth = 1920;
        // Canvases wider than 1920 use Screen.width instead of the canvas width. For example, a
        // 1600-wide canvas gives a ratio of 0.833 and panels of about 1383.
        float widthresult = m_CanvasRect.sizeDelta.x > orgwidth ? Screen.width : m_CanvasRect.sizeDelta.x;
        width_ratio = widthresult / orgwidth;
    }

    void RollIn()
    {
        // Moves the roller to the right edge (0.2 s), shakes it (0.5 s) and scales it to full size
        // (0.3 s). It then slides the roller to x 267 while the four panels and the scroll view
        // widen (0.55 s), and finally shows the top bookmark button and fades the overlay in.
        Sequence rollSequence = DOTween.Sequence();
        rollSequence.Append(roll_obj.GetComponent<RectTransform>().DOAnchorPosX(m_CanvasRect.sizeDelta.x, 0.2f))
            .Append(roll_obj.DOShakeRotation(0.5f, new Vector3(0, 0, 10), 10, 90))
            .Append(roll_obj.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutCirc))
            .InsertCallback(1, () =>
            {
            })
            .Append(roll_obj.GetComponent<RectTransform>().DOAnchorPosX(rollfinalx, 0.55f))
            .Join(m_rects[0].DOSizeDelta(new Vector2(contentwidth * width_ratio, m_rects[0].sizeDelta.y), 0.55f))
            .Join(m_rects[1].DOSizeDelta(new Vector2(contentwidth * width_ratio, m_rects[1].sizeDelta.y), 0.55f))
            .Join(m_rects[2].DOSizeDelta(new Vector2(contentwidth * width_ratio, m_rects[2].sizeDelta.y), 0.55f))
            .Join(m_rects[3].DOSizeDelta(new Vector2(contentwidth * width_ratio, m_rects[3].sizeDelta.y), 0.55f))
            .Join(mscroll.GetComponent<RectTransform>().DOSizeDelta(new Vector2(m_CanvasRect.sizeDelta.x - rollfinalx, mscroll.GetComponent<RectTransform>().sizeDelta.y), 0.55f))
            .AppendCallback(() =>
            {
                toptag_btn.SetActive(true);
                Alphaupdate(true);
            });
    }

    void RollOut(bool isNext)
    {
        toptag_btn.SetActive(false);
        Sequence rollSequence = DOTween.Sequence();
        // The overlay fade-out starts at once and lasts 1 s, and the one-second interval makes the
        // roller and panels wait for it before collapsing.
        rollSequence
            .PrependCallback(() =>
            {
                Alphaupdate(false);
            })
            .AppendInterval(1)
            .Append(roll_obj.GetComponent<RectTransform>().DOAnchorPosX(m_CanvasRect.sizeDelta.x + 100, 0.6f))
            .Join(m_rects[0].DOSizeDelta(new Vector2(0, m_rects[0].sizeDelta.y), 0.55f))
            .Join(m_rects[1].DOSizeDelta(new Vector2(0, m_rects[1].sizeDelta.y), 0.55f))
            .Join(m_rects[2].DOSizeDelta(new Vector2(0, m_rects[2].sizeDelta.y), 0.55f))
            .Join(m_rects[3].DOSizeDelta(new Vector2(0, m_rects[3].sizeDelta.y), 0.55f))
            .Join(mscroll.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0, mscroll.GetComponent<RectTransform>().sizeDelta.y), 0.55f))
            .AppendCallback(() =>
            {
                // isNext rebuilds and re-opens the text for the current nowsubchapter, using the
                // same steps as OnIn; otherwise the previous panel is shown.
                if (isNext)
                {
                    string content = Localization.GetString(master_Stage[nowsubchapter].drama_info);
                    if (Utility.StringCheck(master_Stage[nowsubchapter].stage_info))
                    {
                        if (!MonoBehaviourSingleton<GameAPI>.Instance.GetStory_Get_Unit_Story_Choose_List().story_choose.ContainsKey(nowsubchapter))
                        {
                            content += Localization.GetString(master_Stage[nowsubchapter].stage_info);
                        }
                        else
                        {
                            content += MonoBehaviourSingleton<GameAPI>.Instance.GetStory_Get_Unit_Story_Choose_List().story_choose[nowsubchapter] == 1 ? Localization.GetString(master_Stage[nowsubchapter].stage_info) : Localization.GetString(master_Stage[nowsubchapter].stage_model);
                        }
                    }
                    content = string.Format(content, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname());
                    string[] parts = content.Split('\n');
                    string changelen = string.Empty;
                    foreach (string s in parts)
                    {
                        changelen = changelen + ChangeLine(s) + "\n";
                    }
                    SetTextandContent(changelen);
                    subchapterTitle_text.text = Localization.GetString(master_Stage[nowsubchapter].name);
                    RollIn();
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
                }
            });
    }

    /// <summary>
    /// Splits a line into chunks of 15 characters joined by "\n". A 32-character line becomes 15,
    /// 15 and 2 characters; a line of 15 or fewer characters is returned unchanged.
    /// </summary>
    string ChangeLine(string input)
    {
        string remain = input;
        string temp = string.Empty;
        if (input.Length <= 15)
        {
            temp += remain;
        }
        else
        {
            do
            {
                // Whatever follows the first 15 characters becomes the next remainder. The loop
                // ends once the remainder is 15 or shorter, and that remainder is appended without
                // a trailing break.
                string newremain = remain.Substring(remain.Length > 15 ? 15 : 0, remain.Length > 15 ? remain.Length - 15 : remain.Length);
                temp = temp + remain.Substring(0, remain.Length > 15 ? 15 : remain.Length) + "\n";
                remain = newremain;
                if (remain.Length <= 15)
                {
                    temp += remain;
                }
            } while (remain.Length > 15);
        }
        return temp;
    }

    void Alphaupdate(bool m_In)
    {
        // Tweens a local value from 0 to 1 (fading in) or from 1 to 0 (fading out) over one
        // second, applying it to the title, back button and bottom bar on every update.
        float alpha = m_In ? 0 : 1;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => alpha, x => alpha = x, m_In ? 1 : 0, 1f).SetEase(Ease.OutCubic).OnUpdate(() =>
        {
            Utility.SetAlpha(title_obj.transform, alpha, null);
            Utility.SetAlpha(back_btn.transform, alpha, null);
            Utility.SetAlpha(stroybottom.transform, alpha, null);
        }));
    }

}
