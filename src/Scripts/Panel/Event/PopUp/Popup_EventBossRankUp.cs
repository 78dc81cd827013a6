/*
 * Plays an event-boss rank-up animation that moves the player's row from below two ranking rows to
 * the top slot. The caller passes the previous rank and a maximum rank through SetInfo, and In
 * loads a particle effect before the panel's entry continues. OnIn then requests the ranking list;
 * on success PopulateRankList lays out the rows and PlayRankUp chains a DOTween sequence that ends
 * in a repeating "touch" pulse. On failure only the touch area is shown, so the popup can still be
 * closed. OnOut stops the pulse loop, destroys the particle and resets master data.
 */
using DG.Tweening;
using ENUM;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_EventBossRankUp : GamePanel
{
    private const string OBJ_NAME = "Popup_EventBossRankUp_OneSlot";

    public Text touchText;
    public Text rankTitleText;
    public Text titleText;

    public GameObject rankObj;
    public GameObject touchObj;
    private GameObject m_Particle;
    private Transform m_SelfRankTransform;
    private List<GameObject> m_RankObjList = new List<GameObject>();
    private List<MasterData> m_ResetList = new List<MasterData>();
    private Sequence m_Sequence;

    /// <summary>
    /// Row layout: row i sits at y = m_StartPosY - i * m_BasePosY, so slots 0, 1 and 2 are at -113,
    /// -300 and -487, all at x = m_TopPosX.
    /// </summary>
    private float m_StartPosY = -113.0f;
    private float m_BasePosY = 187.0f;
    private float m_TopPosX = 466.5f;
    /// <summary>
    /// A value of 0 means there was no previous rank, and the gain is then measured from m_MaxRank.
    /// </summary>
    private int m_OldRank;
    private int m_MaxRank;

    #region Mono

    private void Start()
    {
        EventListener.Get(touchObj).onClick = OnClick;
    }

    #endregion

    #region Panel

    public override void SetInfo(params object[] data)
    {
        // data[0] must be the previous rank and data[1] the maximum rank; both are converted with
        // Utility.LoadInt.
        m_OldRank = Utility.LoadInt(data[0]);
        m_MaxRank = Utility.LoadInt(data[1]);
    }

    public override void In()
    {
        touchObj.SetActive(false);
        titleText.text = Localization.GetString("041000357");
        // A zero-duration fade hides the gain text at once; PlayRankUp fades it back in near the
        // end.
        rankTitleText.DOFade(0.0f, 0.0f);

        // base.In() runs only inside this callback, so the rest of the panel's entry waits for the
        // particle, which PlayRankUp later activates.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadParticleEffectByPath("event_boss_rank_up/event_boss_rank_up", (GameObject obj) =>
        {
            m_Particle = obj;
            m_Particle.transform.SetParent(this.transform);
            m_Particle.transform.localPosition = Vector3.zero;
            m_Particle.transform.localScale = Vector3.one;
            m_Particle.SetActive(false);
            // The particle is parented to the panel, hidden, and given the panel's sorting layer
            // so it draws with the UI.
            SetRenderer(m_Particle);

            base.In();
        });
    }

    protected override void OnOut()
    {
        if (m_Sequence != null)
        {
            // Only the touch pulse loop is stored in m_Sequence, so this stops its self-restarting
            // chain.
            m_Sequence.Kill();
        }
        if (m_Particle != null)
        {
            Destroy(m_Particle);
            m_Particle = null;
        }
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
    }

    protected override void OnIn()
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_List(10, 1, 2, (bool isSuccess, int errorCode, object userData) =>
        {
            if (isSuccess)
            {
                PopulateRankList();
            }
            else
            {
                // On failure no rows are built, but the touch area is still enabled so the popup
                // can be closed.
                touchObj.SetActive(true);
            }
        });
    }

    #endregion

    #region Private

    private void PopulateRankList()
    {
        //表示済みのオブジェ削除
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_RankObjList);

        List<APIClass.Ranking_List_Data> list = new List<APIClass.Ranking_List_Data>();

        //ランキングリストを取得
        APIClass.Player_Ranking_List playerRankingList = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_List();
        // The player's current rank is used both for the gain text and to look up the player's own
        // row.
        int topRank = playerRankingList.self_rank_data.rank;

        if (m_OldRank == 0)
        {
            // Gain from the maximum rank, e.g. max 500 and now rank 120 gives 380.
            int i = m_MaxRank - topRank;
            rankTitleText.text = Localization.GetString("041000358", (i));
        }
        else
        {
            // Gain from the previous rank, e.g. previously 150 and now 120 gives 30.
            int i = m_OldRank - topRank;
            rankTitleText.text = Localization.GetString("041000358", (i));
        }

        //自分のデータ
        APIClass.Ranking_List_Data targetData = GetRankData(topRank, playerRankingList);

        //追加
        list.Add(GetRankData(topRank + 1, playerRankingList));
        list.Add(GetRankData(topRank + 2, playerRankingList));
        // The player's row is added last, so it starts at the bottom slot below the rows for
        // rank+1 and rank+2.
        list.Add(targetData);

        for (int i = 0; i < list.Count; i++)
        {
            // Ranks missing from the response are skipped, but i still advances, so a skipped
            // entry leaves its slot empty.
            if (list[i] == null) continue;

            GameObject rankOne = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, rankObj, m_RankObjList);
            EventBoss_OneSlot rankSlotOne = rankOne.GetComponent<EventBoss_OneSlot>();
            rankSlotOne.SetInfo(list[i]);

            // Reference equality picks out the player's own row object for the animation.
            if (list[i] == targetData)
            {
                m_SelfRankTransform = rankOne.transform;
            }

            // With all three rows present, the player's row starts at y = -113 - 2 * 187 = -487.
            rankOne.transform.localPosition = new Vector3(m_TopPosX, (m_StartPosY - (i * m_BasePosY)), 0.0f);
            rankOne.SetActive(true);
        }
        PlayRankUp();
    }

    private void PlayRankUp()
    {
        Sequence sequence = DOTween.Sequence();
        // The player's row waits 1s, grows to 1.3 in 0.25s, then rises 50 units during the next 1s
        // pause (Join runs alongside that interval), then snaps up to the top slot.
        sequence
            .AppendInterval(1.0f)
            .Append(m_SelfRankTransform.DOScale(new Vector3(1.3f, 1.3f, 1.0f), 0.25f).SetEase(Ease.OutBack))
            .AppendInterval(1.0f)
            .Join(m_SelfRankTransform.DOLocalMoveY(m_SelfRankTransform.localPosition.y + 50.0f, 1.0f))
            .Append(m_SelfRankTransform.DOLocalMoveY(m_StartPosY, 0.5f).SetEase(Ease.OutBack));

        // The other rows move down in list order to slots 1, 2, … in the same step as the player's
        // upward move, e.g. the rank+1 row moves to -300 and the rank+2 row to -487.
        int index = 1;
        for (int i = 0; i < m_RankObjList.Count; i++)
        {
            if (m_RankObjList[i] != m_SelfRankTransform.gameObject)
            {
                sequence.Join(m_RankObjList[i].transform.DOLocalMoveY((m_StartPosY - (index * m_BasePosY)), 0.25f).SetEase(Ease.OutBack));
                index++;
            }
        }

        // After the swap the row shrinks back, the particle and sound fire, and the gain text
        // fades in at the start of a 2s pause before the pulse loop begins.
        sequence
            .Append(m_SelfRankTransform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                m_Particle.SetActive(true);
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_rankUp02");
            })
            .AppendInterval(2.0f)
            .Join(rankTitleText.DOFade(1.0f, 0.25f))
            .AppendCallback(() =>
             {
                 TouchAnimation();
             });
    }

    /// <summary>
    /// Linear search by rank; returns null when the response holds no entry with that rank.
    /// </summary>
    private APIClass.Ranking_List_Data GetRankData(int targetRank, APIClass.Player_Ranking_List playerRankingList)
    {
        for (int i = 0; i < playerRankingList.rank_list_data.Length; i++)
        {
            var rankData = playerRankingList.rank_list_data[i];
            if (targetRank == rankData.rank)
            {
                return rankData;
            }
        }
        return null;
    }

    /// <summary>
    /// Each pass fades the text to 0.6 over 1s, pauses 0.1s, fades back to 1 over 1s, then calls
    /// itself to build a new sequence. m_Sequence is overwritten each time, so it always holds the
    /// live loop that OnOut kills.
    /// </summary>
    private void TouchAnimation()
    {
        m_Sequence = DOTween.Sequence();
        m_Sequence.PrependCallback(() =>
        {
            touchObj.SetActive(true);
            touchText.gameObject.SetActive(true);
        })
        .Append(touchText.DOFade(0.6f, 1.0f))
        .AppendInterval(0.1f)
        .Append(touchText.DOFade(1.0f, 1.0f))
        .AppendCallback(() =>
        {
            TouchAnimation();
        });
    }

    /// <summary>
    /// Copies the panel Canvas's sorting layer to the particle's renderers and offsets their
    /// sortingOrder by the panel's Depth, so the effect draws at the panel's depth on the UI layer.
    /// </summary>
    private void SetRenderer(GameObject obj)
    {
        // This requires a Canvas on the panel's own GameObject.
        string sortingLayerName = gameObject.GetComponent<Canvas>().sortingLayerName;

        Renderer render = obj.GetComponent<Renderer>();
        render.sortingLayerName = sortingLayerName;
        render.sortingOrder = render.sortingOrder + Depth;
        obj.layer = LayerMask.NameToLayer("UI");

        var renderers = obj.GetComponentsInChildren<Renderer>();
        foreach (var r in renderers)
        {
            r.gameObject.layer = LayerMask.NameToLayer("UI");
            r.sortingLayerName = sortingLayerName;
            r.sortingOrder = r.sortingOrder + Depth;
        }
    }

    #endregion

    #region GUI

    private void OnClick(GameObject obj)
    {
        if (obj == touchObj)
        {
            PanelManager.Instance.ClosePopPanel(PopPanelType.EventBossRankUp);
        }
    }
    #endregion
}
