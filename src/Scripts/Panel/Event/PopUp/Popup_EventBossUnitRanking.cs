/*
 * Displays the event boss's unit ranking as a row of character cards and a large view of the
 * selected unit. RefreshCharacters fills one card per ranking entry, and SelectCharacter loads the
 * selected unit's art and name image and fades them in. m_IsProcessing blocks clicks from the
 * start of a selection until that fade completes. The goto button opens the item source popup for
 * "frag_" plus the selected unit's id. Reset clears the cards and the large images on both entry
 * and exit.
 */
using DG.Tweening;
using ENUM;
using ElneRo;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Popup_EventBossUnitRanking : GamePanel
{

    public Transform charTransform;

    public Image backgroundImage;

    public RawImage charRawImage;
    public Image rarityImage;
    public RawImage nameRawImage;

    public GameObject closeBtn;
    public GameObject gotoBtn;

    public Text gotoText;
    public Text titleText;
    public Text dateText;

    public GameObject[] charObjs;

    /// <summary>
    /// True while SelectCharacter is loading or fading; both click handlers ignore input while it
    /// is set.
    /// </summary>
    private bool m_IsProcessing = false;
    /// <summary>
    /// Id of the selected unit, used by the goto button.
    /// </summary>
    private string m_ID;

    #region Mono

    private void Start()
    {
        EventListener.Get(gotoBtn).onClick = OnClick;
        EventListener.Get(closeBtn).onClick = OnClick;

        foreach (var charObj in charObjs)
        {
            EventListener.Get(charObj).onClick = OnCharacterClick;
        }
    }
    #endregion

    #region Private

    private void LanguageCheck()
    {
        APIClass.Event_Lobby_Icon_List eventData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Lobby_Icon_List();
        // The title embeds the localized lobby icon text of the "event_boss" entry, which must
        // exist in lobby_icons.
        titleText.text = Localization.GetString("041000280", (Localization.GetString(eventData.lobby_icons["event_boss"].icon_text)));

        var eventBossInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Info();
        System.DateTime start = Utility.ReturnTimestamp(eventBossInfo.boss_data.start_time);
        System.DateTime end = Utility.ReturnTimestamp(eventBossInfo.boss_data.end_time);
        // Start and end timestamps are shown as dates only, e.g. "2000/01/01 ~ 2000/01/08" in that
        // format.
        string time = string.Format("{0} ~ {1}", start.ToString("yyyy/MM/dd"), end.ToString("yyyy/MM/dd"));
        dateText.text = time;
    }

    #endregion

    #region Panel

    public override void In()
    {
        LanguageCheck();
        // Reset runs before base.In, so cards and images from a previous opening are not shown.
        Reset();
        backgroundImage.DOFade(0.5f, 0.25f);
        base.In();
    }

    protected override void OnIn()
    {
        RefreshCharacters();
        // The first ranked unit is selected automatically once the cards are filled.
        StartCoroutine(SelectCharacter(0));
    }

    protected override void OnOut()
    {
        Reset();
        // A zero-duration fade hides the background at once; In fades it back to 0.5 over 0.25s.
        backgroundImage.DOFade(0.0f, 0.0f);
    }

    #endregion

    #region Public

    private void RefreshCharacters()
    {
        APIClass.Event_Boss_Unit_Ranking information = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Unit_Ranking();
        if (information == null) return;

        APIClass.Event_Boss_Unit_Ranking.Rank_List_Data[] rankListDatas = information.rank_list_data;
        for (int index = 0; index < charObjs.Length; index++)
        {
            GameObject gobj = charObjs[index];
            // Cards beyond the number of entries stay hidden, e.g. 5 card slots and 3 entries
            // leave slots 3 and 4 inactive.
            gobj.SetActive(index < rankListDatas.Length);
            if (!gobj.activeSelf)
            {
                continue;
            }

            APIClass.Event_Boss_Unit_Ranking.Rank_List_Data rankListData = rankListDatas[index];

            GameObject rankObj = Utility.GetGameObject(gobj, "Rank");
            CheckRank(rankListData.rank, rankObj);

            // alpha is declared inside the loop, so each card's tween drives its own variable and
            // fades only that card after its image loads.
            float alpha = 0.0f;
            RawImage charRawImage = Utility.GetComponent<RawImage>(gobj, "CharRawImage");
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterCard(rankListData.unit_id, charRawImage, () =>
            {
                DOTween.To(() => { return alpha; }, x => alpha = x, 1.0f, 0.25f)
                    .OnUpdate(() =>
                    {
                        Utility.SetAlpha(gobj.transform, alpha);
                    });
            });
        }
    }

    private void UpdateCharacter(int index)
    {
        for (int i = 0; i < charObjs.Length; i++)
        {
            GameObject selectEffectObj = Utility.GetGameObject(charObjs[i], "SelectEffect");
            selectEffectObj.SetActive(i == index);

            if (selectEffectObj.activeSelf)
            {
                // Sorting order Depth + 1 draws the selection effect just above the panel's depth.
                selectEffectObj.GetComponent<Renderer>().sortingOrder = Depth + 1;
            }
        }
    }

    private IEnumerator SelectCharacter(int index)
    {
        m_IsProcessing = true;

        UpdateCharacter(index);
        var eventBossUnitRanking = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Unit_Ranking();
        // With no data or an out-of-range index, the flag is cleared and nothing is loaded.
        if (eventBossUnitRanking == null || index >= eventBossUnitRanking.rank_list_data.Length)
        {
            m_IsProcessing = false;
            yield break;
        }
        APIClass.Event_Boss_Unit_Ranking.Rank_List_Data[] rankListDatas = eventBossUnitRanking.rank_list_data;
        string id = rankListDatas[index].unit_id;
        // The id is stored before loading, so the goto button uses the newly selected unit.
        m_ID = id;
        // The large view is hidden until both images have loaded.
        Utility.SetAlpha(charTransform, 0.0f);

        // Each load callback increments count; the coroutine waits until both have reported.
        int count = 0;

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(id, charRawImage, () =>
        {
            charRawImage.SetNativeSize();
            count++;
        });
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(id, nameRawImage, () =>
        {
            nameRawImage.SetNativeSize();
            count++;
        });
        rarityImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(id);
        yield return new WaitUntil(() => { return count >= 2; });

        float alpha = 0.0f;
        DOTween.To(() => { return alpha; }, x => alpha = x, 1.0f, 0.25f)
            .OnUpdate(() =>
            {
                Utility.SetAlpha(charTransform, alpha);
            }).OnComplete(() =>
            {
                // Input is allowed again only after the 0.25s fade-in finishes.
                m_IsProcessing = false;
            });
    }

    private void CheckRank(int rank, GameObject rankObj)
    {
        Image rankImage = Utility.GetComponent<Image>(rankObj, "Rank_Image");
        // Ranks 1 to 3 show an icon sprite named after the rank; other ranks show only text.
        rankImage.gameObject.SetActive(rank <= 3);

        if (rankImage.gameObject.activeSelf)
        {
            rankImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("event_pvp_rank_icon_" + rank.ToString());
        }

        Text rankText = Utility.GetComponent<Text>(rankObj, "Rank_Text");
        // Ordinal label, e.g. 1 gives "1st", 3 gives "3rd", and 7 gives "7th".
        string rankTextDes = rank <= 3 ? rank == 1 ? "1st" : rank == 2 ? "2nd" : "3rd" : rank.ToString() + "th";
        rankText.text = rankTextDes;
        rankObj.SetActive(true);
    }

    /// <summary>
    /// Hides every card, clears its image, rank and selection effect, and makes the large character
    /// and name images transparent.
    /// </summary>
    private void Reset()
    {
        foreach (var charObj in charObjs)
        {
            charObj.SetActive(false);
            Utility.SetAlpha(charObj.transform, 0.0f);

            RawImage charRawImage = Utility.GetComponent<RawImage>(charObj, "CharRawImage");
            charRawImage.texture = null;

            GameObject rankObj = Utility.GetGameObject(charObj, "Rank");
            rankObj.SetActive(false);

            GameObject selectEffectObj = Utility.GetGameObject(charObj, "SelectEffect");
            selectEffectObj.SetActive(false);
        }

        charRawImage.texture = null;
        charRawImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        nameRawImage.texture = null;
        nameRawImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    }

    #endregion

    #region GUI

    private void OnClick(GameObject obj)
    {
        if (m_IsProcessing)
        {
            return;
        }

        if (obj == closeBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.EventBossUnitRanking);
        }
        else if (obj == gotoBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            PanelManager.Instance.SetPopPanelInfo(PopPanelType.ItemGetWay, "frag_" + m_ID);
            PanelManager.Instance.ShowPopPanel(PopPanelType.ItemGetWay);
        }
    }
    private void OnCharacterClick(GameObject obj)
    {
        if (m_IsProcessing)
        {
            return;
        }

        // The clicked object is matched against the card slots to get its index, which selects the
        // matching ranking entry.
        for (var index = 0; index < charObjs.Length; index++)
        {
            if (obj == charObjs[index])
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                StartCoroutine(SelectCharacter(index));
            }
        }
    }

    #endregion
}
