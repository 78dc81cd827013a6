/*
 * Shows the player's event PvP class, rank, score and win/loss record, alongside a list of every
 * class and its reward. On opening, RefreshState picks the current class from the cached event
 * info and the class data for the player's group. It then fills the summary texts, loads a looping
 * particle onto the class icon and starts a bobbing tween. PopulateRank then spawns one pooled
 * slot per class. Both methods reorder the group's class_info and write it back onto the master
 * record: ascending for class selection, descending for display. Closing the popup destroys the
 * particle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using ElneRo;
using ENUM;
using MasterClass;
using CLASS;
using APIClass;

public class Popup_EventPvpRank : GamePanel {
    public GameObject closeBtn;
    public GameObject rankObj;
    /// <summary>
    /// Hidden with zero alpha in In and made visible in RefreshState once its class sprite is set.
    /// </summary>
    public UnityEngine.UI.Image seasonRankImage;
    public UnityEngine.UI.Text seasonRankTitleText;
    public UnityEngine.UI.Text rankTitleText;
    public UnityEngine.UI.Text scoreTitleText;
    public UnityEngine.UI.Text seasonRankText;
    public UnityEngine.UI.Text rankText;
    public UnityEngine.UI.Text scoreText;
    public UnityEngine.UI.Text winrateTitleText;
    public UnityEngine.UI.Text winTitleText;
    public UnityEngine.UI.Text loseTitleText;
    public UnityEngine.UI.Text winrateText;
    public UnityEngine.UI.Text winText;
    public UnityEngine.UI.Text loseText;
    public UnityEngine.UI.Text titleText;
    public UnityEngine.UI.Text topRankText;
    public UnityEngine.UI.Text topRankNameText;
    public UnityEngine.UI.Text topScoreText;
    public UnityEngine.UI.Text topRankNoText;
    public UnityEngine.UI.Text topRewardText;
    public UnityEngine.UI.Text tipText;

    private List<GameObject> m_RankObjList = new List<GameObject>();

    private const string OBJ_NAME = "Popup_EventPvpRank_Obj";

    /// <summary>
    /// Class data for all groups, loaded in In; the player's group_id selects one set in both
    /// RefreshState and PopulateRank.
    /// </summary>
    private Dictionary<string, Event_Pvp_Class_Data> m_EventPvpClassData;

    /// <summary>
    /// Kept so a later RefreshState can kill the running loop before starting another.
    /// </summary>
    private Sequence m_IconSequence;

    /// <summary>
    /// Particle attached to the class icon by the load callback; destroyed and cleared in OnOut.
    /// </summary>
    private GameObject m_ParticleObj;

    private void Start() {
        EventListener.Get(closeBtn).onClick = OnClick;
    }

    public override void In() {
        m_EventPvpClassData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Event_Pvp_Class_Data>>(MasterData.event_pvp_class_data);

        LanguageCheck();

        // Stays transparent until RefreshState assigns the class sprite, so no image shows before
        // then.
        seasonRankImage.color = new Color(1, 1, 1, 0);

        var canvas = seasonRankImage.GetComponent<Canvas>();
        // Gives the icon's own Canvas a sorting order two above the panel Depth, so it sorts above
        // the panel.
        canvas.sortingOrder = Depth + 2;

        base.In();
    }

    protected override void OnIn() {
        // RefreshState runs first and sorts class_info ascending for its early exit; PopulateRank
        // then re-sorts it descending for the list.
        RefreshState();

        PopulateRank();
    }

    protected override void OnOut() {
        if (m_ParticleObj != null) {
            Destroy(m_ParticleObj);
            m_ParticleObj = null;
        }
    }

    private void LanguageCheck() {
        seasonRankTitleText.text = Localization.GetString("041000245");
        rankTitleText.text = Localization.GetString("041000246");
        scoreTitleText.text = Localization.GetString("041000248");
        winrateTitleText.text = Localization.GetString("041000249");
        winTitleText.text = Localization.GetString("041000250");
        loseTitleText.text = Localization.GetString("041000251");
        topRankText.text = Localization.GetString("041000272");
        topRankNameText.text = Localization.GetString("041000273");
        topScoreText.text = Localization.GetString("041000274");
        topRankNoText.text = Localization.GetString("041000275");
        topRewardText.text = Localization.GetString("041000276");
    }

    private void PopulateRank() {
        Event_Pvp_Info eventPvpInfo = GameAPI.Instance.GetEvent_Pvp_Info();
        var eventClassData = m_EventPvpClassData[eventPvpInfo.pvp_data.group_id];

        var commonData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Cmn_Reward_Data>>(MasterData.cmn_reward_data);
        // Sorts classes by the integer Utility.LoadInt returns for each key, highest first. The
        // result is stored back on the master record, so later readers of class_info see this
        // order.
        eventClassData.class_info = eventClassData.class_info.OrderByDescending(pair => Utility.LoadInt(pair.Key, 0)).ToDictionary(pair => pair.Key, pair => pair.Value);
        foreach (string eventClass in eventClassData.class_info.Keys) {
            MasterClass.Event_Pvp_Class_Data.Class_Info classinfo = eventClassData.class_info[eventClass];

            GameObject rankSlotObj = PoolManager.Instance.SpawnInList(OBJ_NAME, rankObj, m_RankObjList);
            EventPvpRank_OneSlot rankSlot = rankSlotObj.GetComponent<EventPvpRank_OneSlot>();

            // Each class's reward_id must exist in the common reward table.
            var reward_list = commonData[eventClassData.class_info[eventClass].reward_id].reward_list;
            rankSlot.SetInfo(eventClass, eventClassData.class_info[eventClass], reward_list);
            rankSlotObj.SetActive(true);
        }
    }

    private void RefreshState() {
        Event_Pvp_Info eventPvpInfo = GameAPI.Instance.GetEvent_Pvp_Info();
        var eventClassData = m_EventPvpClassData[eventPvpInfo.pvp_data.group_id];

        string className = string.Empty;
        // The early break below needs ascending order, so classes are visited from the lowest key
        // upward.
        eventClassData.class_info = eventClassData.class_info.OrderBy(pair => Utility.LoadInt(pair.Key, 0)).ToDictionary(pair => pair.Key, pair => pair.Value);
        foreach (string eventClass in eventClassData.class_info.Keys) {
            MasterClass.Event_Pvp_Class_Data.Class_Info classinfo = eventClassData.class_info[eventClass];
            // A class matches when the score reaches its score_min and, if both rank bounds are
            // above zero, the rank lies within rank_bottom..rank_top inclusive. Later matches
            // overwrite earlier ones, so the highest qualifying key wins. E.g. classes 1 (min 0),
            // 2 (min 100) and 3 (min 200, ranks 1–10), with score 250 and rank 15: classes 1 and 2
            // match, class 3 fails the rank check, and the result is "2".
            if (eventPvpInfo.pvp_data.score >= classinfo.score_min) {
                if (classinfo.rank_bottom > 0 && classinfo.rank_top > 0) {
                    if (eventPvpInfo.pvp_data.rank >= classinfo.rank_bottom && eventPvpInfo.pvp_data.rank <= classinfo.rank_top) {
                        className = eventClass;
                    }
                } else {
                    className = eventClass;
                }
            }

            // Stops at the first class the score cannot reach, which assumes score_min rises with
            // the key; a class skipped only for rank does not stop the scan.
            if (eventPvpInfo.pvp_data.score < classinfo.score_min) {
                break;
            }
        }

        // At least one class must have matched, since className serves as the sprite suffix and as
        // a class_info key below.
        seasonRankImage.sprite = SpriteManager.Instance.LoadSprite("event_pvp_class_icon_" + className);
        seasonRankImage.color = UnityEngine.Color.white;
        seasonRankText.text = Localization.GetString(eventClassData.class_info[className].class_name);
        // A rank of zero or below shows a separate localized string instead of the number.
        rankText.text = eventPvpInfo.pvp_data.rank > 0 ? Localization.GetString("041000300", eventPvpInfo.pvp_data.rank.ToString()) : Localization.GetString("041000247");
        scoreText.text = Localization.GetString("041000301", eventPvpInfo.pvp_data.score.ToString());
        var totalMatches = eventPvpInfo.pvp_data.win_count + eventPvpInfo.pvp_data.lose_count;
        // Win count as a percentage of all matches; e.g. 7 wins and 3 losses give 70. With no wins
        // and no matches the result is 0, with no division.
        var durationFloat = eventPvpInfo.pvp_data.win_count <= 0 && totalMatches <= 0 ? 0f : (float)eventPvpInfo.pvp_data.win_count / totalMatches * 100;
        winrateText.text = Mathf.RoundToInt(durationFloat) + "%";
        winText.text = Localization.GetString("041000252", eventPvpInfo.pvp_data.win_count) + " " + Localization.GetString("041000253", eventPvpInfo.pvp_data.winning_streak);
        loseText.text = Localization.GetString("041000254", eventPvpInfo.pvp_data.lose_count);

        var rankIcon = GameAPI.Instance.GetEvent_Lobby_Icon_List();
        // The title embeds the text of the event_pvp lobby icon; that key must exist in
        // lobby_icons.
        titleText.text = Localization.GetString("041000271", Localization.GetString(rankIcon.lobby_icons["event_pvp"].icon_text));

        // Effect
        int effectNumber = Mathf.CeilToInt(Utility.LoadInt(className, 0) / 3f);
        var iconTransform = seasonRankImage.transform;
        // effectNumber groups classes in threes: class 3 gives ceil(1.0) = 1, class 4 gives 2,
        // class 7 gives 3. Only groups above 1 add a class suffix, so class 4 loads
        // class_icon_loop_small_2_4, while class 2 loads class_icon_loop_small_1.
        var effectPostFix = effectNumber > 1 ? "_" + className : string.Empty;
        // The callback parents the particle to the icon at zero offset and unit scale and copies
        // the panel Canvas sorting layer. It then puts the renderers on the UI layer and adds
        // Depth to their sorting order, so the effect sorts with this popup.
        AssetBundleManager.Instance.LoadParticleEffectByPath("event_pvp_particle/class_icon_loop_small/class_icon_loop_small_" + effectNumber + effectPostFix, (obj) => {
            m_ParticleObj = obj;
            m_ParticleObj.transform.SetParent(iconTransform);
            m_ParticleObj.transform.localPosition = Vector3.zero;
            m_ParticleObj.transform.localScale = Vector3.one;
            var sortingName = gameObject.GetComponent<Canvas>().sortingLayerName;
            var renderer = obj.GetComponent<Renderer>();
            renderer.sortingLayerName = sortingName;
            renderer.sortingOrder += Depth;
            obj.layer = LayerMask.NameToLayer("UI");

            var renderers = obj.GetComponentsInChildren<Renderer>();
            foreach (var temp in renderers) {
                temp.gameObject.layer = LayerMask.NameToLayer("UI");
                temp.sortingLayerName = sortingName;
                temp.sortingOrder += Depth;
            }
        });

        // Movement
        if (m_IconSequence != null) {
            // Stops the previous bobbing loop so two sequences never drive the icon at once.
            m_IconSequence.Kill();
        }
        m_IconSequence = DOTween.Sequence();
        // Moves the icon up to local y 175 in 0.25 s, back down to 160 in 0.5 s, then waits 0.5 s;
        // SetLoops(-1) repeats this 1.25 s cycle indefinitely.
        m_IconSequence.Append(iconTransform.DOLocalMoveY(175f, 0.25f))
            .Append(iconTransform.DOLocalMoveY(160f, 0.5f))
            .AppendInterval(0.5f)
            .SetLoops(-1);
    }

    void OnClick(GameObject obj) {
        if (obj == closeBtn) {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.EventPvpRank);
        }
    }
}
