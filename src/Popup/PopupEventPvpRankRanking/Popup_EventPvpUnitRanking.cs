/*
 * Shows a ranked list of characters for the PvP event and a large view of whichever one is
 * selected. `In` fills the title and date range and clears every slot. `OnIn` then fills the slots
 * from the unit ranking data and selects slot 0. Selecting a slot runs a coroutine that loads the
 * large character image and its name image, waits for both load callbacks, and then fades the
 * character in. `m_IsProcessing` stays set while a selection runs, and both click handlers ignore
 * input until the fade completes. `m_ID` keeps the selected unit id for the goto button.
 */
using ElneRo;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class Popup_EventPvpUnitRanking : GamePanel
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
    /// Set at the start of `SelectCharacter` and cleared only in its fade-in `OnComplete`, so
    /// clicks on buttons and slots are ignored for the whole load-and-fade.
    /// </summary>
    bool m_IsProcessing;
    /// <summary>
    /// Unit id of the most recently selected slot; the goto button prefixes it with "frag_" to form
    /// the key passed to the item-source popup.
    /// </summary>
    string m_ID;

    void Start()
    {
        // Both buttons share `OnClick`, which tells them apart by comparing the sender against
        // each field.
        EventListener.Get(gotoBtn).onClick = OnClick;
        EventListener.Get(closeBtn).onClick = OnClick;
        foreach (GameObject obj in charObjs)
        {
            EventListener.Get(obj).onClick = OnCharacterClick;
        }
    }

    void LanguageCheck()
    {
        APIClass.Event_Lobby_Icon_List eventLobbyIconList = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Lobby_Icon_List();
        // The localized template 041000280 is filled with the localized text of the "event_pvp"
        // lobby icon entry.
        titleText.text = Localization.GetString("041000280", Localization.GetString(eventLobbyIconList.lobby_icons["event_pvp"].icon_text));

        APIClass.Event_Pvp_Info eventPvpInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Pvp_Info();
        System.DateTime timeStart = eventPvpInfo.pvp_data.start_time.ReturnTimestamp();
        System.DateTime timeEnd = eventPvpInfo.pvp_data.end_time.ReturnTimestamp();
        // Start and end timestamps are formatted year/month/day and joined with a tilde.
        string date = string.Format("{0} ~ {1}", timeStart.ToString("yyyy/MM/dd"), timeEnd.ToString("yyyy/MM/dd"));
        dateText.text = date;
    }

    public override void In()
    {
        LanguageCheck();
        // Slots are hidden and textures cleared before the panel transition starts, so no data
        // from an earlier opening shows while it animates in.
        Reset();

        // The background fades to half alpha over 0.25 s; `OnOut` snaps it back to zero instantly.
        backgroundImage.DOFade(0.5f, 0.25f);
        base.In();
    }

    protected override void OnIn()
    {
        RefreshCharacters();
        // The first ranked character is shown by default once the slots are filled.
        StartCoroutine(SelectCharacter(0));
    }

    protected override void OnOut()
    {
        Reset();
        backgroundImage.DOFade(0f, 0f);
    }

    void RefreshCharacters()
    {
        APIClass.Event_Pvp_Unit_Ranking eventPvpUnitRanking = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Pvp_Unit_Ranking();
        if (eventPvpUnitRanking == null)
        {
            return;
        }

        APIClass.Event_Pvp_Unit_Ranking.Rank_List_Data[] rankListData = eventPvpUnitRanking.rank_list_data;
        for(int i = 0; i < charObjs.Length; i ++)
        {
            GameObject obj = charObjs[i];
            // Slots beyond the ranking list's length stay hidden; for example, 5 slots and 3
            // entries leave slots 3 and 4 inactive.
            obj.SetActive(i < rankListData.Length);
            if (!obj.activeSelf)
            {
                continue;
            }

            APIClass.Event_Pvp_Unit_Ranking.Rank_List_Data rankData = rankListData[i];
            GameObject rankObj = Utility.GetGameObject(obj, "Rank");
            CheckRank(rankData.rank, rankObj);

            // A fresh local for each iteration is captured by the closures, so each slot tweens
            // its own alpha, and the fade starts only after that slot's card has loaded.
            float alpha = 0f;
            RawImage rawImage = Utility.GetComponent<RawImage>(obj, "CharRawImage");
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterCard(rankData.unit_id, rawImage, () =>
            {
                DOTween.To(() =>
                {
                    return alpha;
                }, (float x) =>
                {
                    alpha = x;
                }, 1f, 0.25f).OnUpdate(() =>
                {
                    obj.transform.SetAlpha(alpha);
                });
            });
        }
    }

    void UpdateCharacter(int index)
    {
        for (int i = 0; i < charObjs.Length; i++)
        {
            // Only the chosen slot's `SelectEffect` stays active, and its renderer is sorted one
            // above the panel's `Depth` so it draws over the panel.
            GameObject obj = Utility.GetGameObject(charObjs[i], "SelectEffect");
            obj.SetActive(i == index);
            if (obj.activeSelf)
            {
                obj.GetComponent<Renderer>().sortingOrder = Depth + 1;
            }
        }
    }

    IEnumerator SelectCharacter(int index)
    {
        m_IsProcessing = true;
        UpdateCharacter(index);
        APIClass.Event_Pvp_Unit_Ranking eventPvpUnitRanking = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Pvp_Unit_Ranking();
        APIClass.Event_Pvp_Unit_Ranking.Rank_List_Data[] rankListData = eventPvpUnitRanking.rank_list_data;
        // The index must lie within `rank_list_data`; it comes either from slot 0 or from the
        // position of a clicked slot.
        string id = rankListData[index].unit_id;
        m_ID = id;

        // The large character stays invisible until both the character image and the name image
        // have loaded.
        charTransform.SetAlpha(0f);
        // Each of the two load callbacks adds one, and the `WaitUntil` below resumes only when
        // both have fired.
        int count = 0;
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(id, charRawImage, () =>
        {
            charRawImage.SetNativeSize();
            ++count;
        });

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(id, nameRawImage, () =>
        {
            nameRawImage.SetNativeSize();
            ++count;
        });

        rarityImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(id);

        yield return new WaitUntil(() => count >= 2);

        float alpha = 0f;
        DOTween.To(() =>
        {
            return alpha;
        }, (float x) =>
        {
            alpha = x;
        }, 1f, 0.25f).OnUpdate(() =>
        {
            charTransform.SetAlpha(alpha);
        }).OnComplete(() =>
        {
            m_IsProcessing = false;
        });
    }

    void CheckRank(int rank, GameObject rankObj)
    {
        Image rankImage = Utility.GetComponent<Image>(rankObj, "Rank_Image");
        // Ranks 1 to 3 get an icon sprite whose name ends in the rank number; lower ranks hide the
        // icon.
        rankImage.gameObject.SetActive(rank <= 3);

        if (rankImage.gameObject.activeSelf)
        {
            rankImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("event_pvp_rank_icon_" + rank);
        }

        Text rankText = Utility.GetComponent<Text>(rankObj, "Rank_Text");
        // Ranks 1, 2 and 3 read "1st", "2nd" and "3rd"; every other rank is the number followed by
        // "th", e.g. 4 gives "4th".
        string text = rank <= 3 ? rank == 1 ? "1st" : rank == 2 ? "2nd" : "3rd" : rank.ToString() + "th";
        rankText.text = text;
        rankObj.SetActive(true);
    }

    void Reset()
    {
        foreach (GameObject obj in charObjs)
        {
            obj.SetActive(false);
            obj.transform.SetAlpha(0);
            RawImage rawImage = Utility.GetComponent<RawImage>(obj, "CharRawImage");
            rawImage.texture = null;

            GameObject rankObj = Utility.GetGameObject(obj, "Rank");
            rankObj.SetActive(false);

            GameObject effectObj = Utility.GetGameObject(obj, "SelectEffect");
            effectObj.SetActive(false);
        }

        charRawImage.texture = null;
        // The large images are left transparent with no texture until the next selection loads new
        // ones.
        charRawImage.color = new Color(1f, 1f, 1f, 0f);

        nameRawImage.texture = null;
        nameRawImage.color = new Color(1f, 1f, 1f, 0f);
    }

    void OnClick(GameObject obj)
    {
        if (m_IsProcessing)
        {
            return;
        }

        if(obj == closeBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EventPvpUnitRanking);
        }
        else if(obj == gotoBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, "frag_" + m_ID);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
        }
    }

    void OnCharacterClick(GameObject obj)
    {
        if (m_IsProcessing)
        {
            return;
        }

        // The sender is compared with each slot, and a match starts selection with that slot's
        // index; clicking the already selected slot reloads it.
        for (int i = 0; i < charObjs.Length; i ++)
        {
            if (obj == charObjs[i])
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                StartCoroutine(SelectCharacter(i));
            }
        }
    }
}
