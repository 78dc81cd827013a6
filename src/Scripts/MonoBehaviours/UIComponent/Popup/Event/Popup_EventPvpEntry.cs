/*
 * Plays the versus intro before a PvP event fight. SetInfo stores a callback, In loads the class
 * table, and OnIn fills the left slot with the player and the right slot with the opponent, each
 * with a class from GetClass, then starts a DOTween sequence. The sequence ends by closing the
 * popup and running the callback, so the caller goes on only after about six seconds. OnOut
 * releases the class table and restores the mask.
 */
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_EventPvpEntry : GamePanel
{
    public Image backgroundImage;
    public Transform backgroundTransform;

    public EventPvpEntry_OneSlot leftInfoSlot;
    public EventPvpEntry_OneSlot rightInfoSlot;

    private Dictionary<string, MasterClass.Event_Pvp_Class_Data> m_EventPvpClassData;
    private UnityAction m_Action;
    private List<MasterData> m_ResetList = new List<MasterData>();

    public override void SetInfo(params object[] data)
    {
        // data[0] must be a UnityAction. It may be null, since it is checked before use.
        m_Action = (UnityAction)data[0];
    }

    public override void In()
    {
        // The table is loaded into m_ResetList, which OnOut hands to ResetMasterData. OnIn and
        // GetClass both index this table.
        m_EventPvpClassData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Event_Pvp_Class_Data>>(MasterData.event_pvp_class_data, m_ResetList);
        base.In();
    }

    protected override void OnOut()
    {
        MasterDataManager.Instance.ResetMasterData(m_ResetList);

        Image backgroundMask = Utility.GetComponent<Image>(gameObject, "BackgroundMask");
        // InAnimation fades this mask to 0, so its 80/255 alpha is put back for the next opening.
        backgroundMask.color = new Color(1, 1, 1, 80 / 255f);
    }

    protected override void OnIn()
    {
        APIClass.Event_Pvp_Info userEventPvpInfo = GameAPI.Instance.GetEvent_Pvp_Info();
        MasterClass.Event_Pvp_Class_Data eventPvpClassData = m_EventPvpClassData[userEventPvpInfo.pvp_data.group_id];

        APIClass.Event_Pvp_Fight_Start targetEventPvpInfo = GameAPI.Instance.GetEvent_Pvp_Fight_Start();

        string targetName = DataManager.Instance.GetNickName(targetEventPvpInfo.pvp_data.target_player_info.nickname);
        // GetClass returns an int. Its string form serves as the class_info key and as the icon
        // suffix in the slot.
        string targetRank = GetClass(targetEventPvpInfo.pvp_data.target_score, targetEventPvpInfo.pvp_data.target_rank).ToString();
        string targetUID = targetEventPvpInfo.pvp_data.target_player_info.unit_id;
        string targetScore = targetEventPvpInfo.pvp_data.target_score.ToString();

        string targetClassName = Localization.GetString(eventPvpClassData.class_info[targetRank].class_name);
        rightInfoSlot.SetInfo(targetName, targetRank, targetClassName, targetScore, targetUID);

        string userName = DataManager.Instance.GetPlayerNickname();
        string userRank = GetClass(userEventPvpInfo.pvp_data.score, userEventPvpInfo.pvp_data.rank).ToString();
        // The player's picture is the first unit of party "8" in the cached party data.
        string thumbnailUnitID = GameAPI.Instance.GetPlayer_Party().party_data["8"][0].ToString();
        string userClassName = Localization.GetString(eventPvpClassData.class_info[userRank].class_name);
        leftInfoSlot.SetInfo(userName, userRank, userClassName, userEventPvpInfo.pvp_data.score.ToString(), thumbnailUnitID);

        InAnimation();
    }

    private void InAnimation()
    {
        Image backgroundMask = Utility.GetComponent<Image>(gameObject, "BackgroundMask");
        // One local alpha serves every fade. Each getter resets it to 0 (or to 1 for the
        // fade-out), and the joined fades share a duration, so they move together.
        float alpha = 0f;

        GameObject effectObj = null;

        Sequence sequence = DOTween.Sequence();
        // The timeline runs a 0.25s background stretch, a 0.5s pause, 0.25s of slots sliding in, a
        // 1s pause, the effect start, a 2.75s hold, a 0.4s fade-out, the character activation, a
        // 0.8s pause, and then the close and callback, about 5.95s in all.
        sequence
            .Append(backgroundTransform.DOScaleY(4f, 0.25f).SetEase(Ease.Linear))
            .AppendInterval(0.5f)
            .Append(leftInfoSlot.backgrounTransform.DOScaleX(1f, 0.25f).SetEase(Ease.OutBack))
            .Join(DOTween.To(() => alpha = 0, x => alpha = x, 1, 0.25f).OnUpdate(() => { Utility.SetAlpha(leftInfoSlot.infoTransform, alpha); }))
            .Join(leftInfoSlot.charTransform.DOLocalMoveX(380f, 0.25f).SetEase(Ease.OutBack))
            .Join(DOTween.To(() => alpha = 0, x => alpha = x, 1, 0.25f).OnUpdate(() => { Utility.SetAlpha(leftInfoSlot.charTransform, alpha); }))
            .Join(rightInfoSlot.backgrounTransform.DOScaleX(-1f, 0.25f).SetEase(Ease.OutBack))
            .Join(DOTween.To(() => alpha = 0, x => alpha = x, 1, 0.25f).OnUpdate(() => { Utility.SetAlpha(rightInfoSlot.infoTransform, alpha); }))
            .Join(rightInfoSlot.charTransform.DOLocalMoveX(-380f, 0.25f).SetEase(Ease.OutBack))
            .Join(DOTween.To(() => alpha = 0, x => alpha = x, 1, 0.25f).OnUpdate(() => { Utility.SetAlpha(rightInfoSlot.charTransform, alpha); }))
            .AppendInterval(1)
            .AppendCallback(() =>
            {
                // The effect loads asynchronously, so the timeline goes on whether or not it has
                // arrived. effectObj is assigned only when it does.
                AssetBundleManager.Instance.LoadParticleEffectByPath("event_pvp_vs_start/event_pvp_vs_start", (obj) =>
                {
                    effectObj = obj;

                    // The effect is parented under the "Animation" child with zero position and
                    // unit scale, so it sits at that anchor.
                    Transform parentTransform = transform.Find("Animation");

                    effectObj.transform.SetParent(parentTransform);
                    effectObj.transform.localPosition = Vector3.zero;
                    effectObj.transform.localScale = Vector3.one;

                    SetRenderer(effectObj);
                    effectObj.SetActive(true);

                    AudioManager.Instance.PlayEffect("event_pvp_vs");
                });
            })
            .AppendInterval(2.75f)
            .Append(DOTween.To(() => alpha = 1, x => alpha = x, 0, 0.4f).OnUpdate(() =>
            {
                Utility.SetAlpha(backgroundTransform, alpha);
                Utility.SetAlpha(leftInfoSlot.infoTransform, alpha);
                Utility.SetAlpha(rightInfoSlot.infoTransform, alpha);
                Utility.SetAlpha(rightInfoSlot.charTransform, alpha);
                Utility.SetAlpha(leftInfoSlot.charTransform, alpha);
            }))
            .Join(backgroundMask.DOFade(0f, 0.4f))
            .AppendCallback(() => { AIManager.Instance.SetCharacterActive(true); })
            .AppendInterval(0.8f)
            .AppendCallback(() =>
            {
                Destroy(effectObj);

                PanelManager.Instance.ClosePopPanel(PopPanelType.EventPvpEntry);

                if (m_Action != null)
                {
                    m_Action();
                }
            });
    }

    /// <summary>
    /// Moves the effect's renderers into this canvas's sorting layer. It also offsets each
    /// renderer's sorting order by the panel's Depth plus one, which keeps their order relative to
    /// one another.
    /// </summary>
    private void SetRenderer(GameObject obj)
    {
        Canvas canvas = GetComponent<Canvas>();

        Renderer rootRenderer = obj.GetComponent<Renderer>();
        rootRenderer.sortingLayerName = canvas.sortingLayerName;
        rootRenderer.sortingOrder = rootRenderer.sortingOrder + Depth + 1;

        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.sortingLayerName = canvas.sortingLayerName;
            renderer.sortingOrder = renderer.sortingOrder + Depth + 1;
        }
    }

    /// <summary>
    /// This uses the same class search as the leaderboard slot, but with int scores. It keeps the
    /// last matching key in enumeration order and stops at the first score_min above the score.
    /// </summary>
    private int GetClass(int score, int rank)
    {
        APIClass.Event_Pvp_Info userEventPvpInfo = GameAPI.Instance.GetEvent_Pvp_Info();
        // The group in the cached event info picks the table for both the player and the opponent.
        MasterClass.Event_Pvp_Class_Data eventPvpClassData = m_EventPvpClassData[userEventPvpInfo.pvp_data.group_id];

        string rankClass = string.Empty;

        foreach (string key in eventPvpClassData.class_info.Keys)
        {
            MasterClass.Event_Pvp_Class_Data.Class_Info info = eventPvpClassData.class_info[key];

            if (score >= info.score_min)
            {
                if (info.rank_bottom > 0 && info.rank_top > 0)
                {
                    if (rank <= info.rank_bottom && rank >= info.rank_top)
                    {
                        rankClass = key;
                    }
                }
                else
                {
                    rankClass = key;
                }
            }

            if (score < info.score_min)
            {
                break;
            }
        }

        return Utility.LoadInt(rankClass);
    }
}
