/*
 * Full-screen versus intro shown before an event-boss fight. SetInfo stores a completion callback,
 * and In loads the boss class master data. OnIn reads the boss, fight-start and party data, then
 * starts one DOTween sequence. The sequence slides in both info slots, spawns the versus particle
 * effect, fades everything out, sets AI characters active, then closes the popup and calls the
 * callback. OnOut hands back the loaded master data and restores the background mask alpha that
 * the sequence faded to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;
using MasterClass;
using ENUM;
using DG.Tweening;

public class Popup_EventBossEntry : GamePanel 
{
    public Image backgroundImage;
    public Transform backgroundTransform;

    public EventBossEntry_OneSlot leftInfoSlot;
    public EventBossEntry_OneSlot rightInfoSlot;

    private Dictionary<string, Event_Boss_Data> m_EventBossClassData;
    private List<MasterData> m_ResetList = new List<MasterData>();
    private UnityAction m_Action;
    
    public override void SetInfo(params object[] data)
    {
        // Only the first argument is read. The cast throws for any other type, while null is
        // accepted and skipped at the end.
        m_Action = (UnityAction)data[0];
    }

    public override void In()
    {
        m_EventBossClassData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Event_Boss_Data>>(ENUM.MasterData.event_boss_data, m_ResetList);
        base.In();
    }

    protected override void OnOut()
    {
        // Returns the master data registered in m_ResetList during In.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
        Image mask = Utility.GetComponent<Image>(gameObject, "BackgroundMask");
        // The mask is set back to 80/255 alpha because the sequence faded it to 0, and the next
        // showing starts from this value.
        mask.color = new Color(1, 1, 1, (80.0f / 255.0f));
    }

    protected override void OnIn()
    {
        APIClass.Event_Boss_Info eventBossInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Info();
        // Indexing throws KeyNotFoundException if the current boss group id is absent from the
        // table.
        Event_Boss_Data eventBossClassData = m_EventBossClassData[eventBossInfo.boss_data.group_id];
        APIClass.Event_Boss_Fight_Start pvpData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Fight_Start();

        string leftInfoName = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname();
        APIClass.Player_Party playerPartyData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party();
        // Takes the first entry of the party stored under key "8".
        string leftcharUnitId = playerPartyData.party_data["8"][0].ToString();

        // 1. 입장 애니메이션
        InAnimation();
    }

    private void InAnimation()
    {
        Image mask = Utility.GetComponent<Image>(gameObject, "BackgroundMask");
        // Shared by every fade tween. Each tween's getter resets it to that tween's start value.
        // The joined tweens share start, end and duration, so they write the same values.
        float alpha = 0f;
        GameObject effectObj = null;
        Sequence sequence = DOTween.Sequence();
        // The timeline runs as 0.25s background stretch, 0.5s wait, 0.25s slide-in of both slots,
        // 1s hold, effect spawn, 2.75s wait, 0.4s fade-out, AI activation, 0.8s wait, then close.
        // That totals about 5.95 seconds.
        sequence.Append(
                backgroundTransform.DOScaleY(4, 0.25f).SetEase(Ease.Linear)
            ).AppendInterval(0.5f)
            .Append(
                leftInfoSlot.backgrounTransform.DOScaleX(1, 0.25f).SetEase(Ease.OutBack)
            ).Join(
                DOTween.To(() => alpha = 0, x => alpha = x, 1, 0.25f).OnUpdate(() =>
                {
                    Utility.SetAlpha(leftInfoSlot.infoTransform, alpha);
                })
            ).Join(
                leftInfoSlot.charTransform.DOLocalMoveX(380, 0.25f).SetEase(Ease.OutBack)
            ).Join(
                DOTween.To(() => alpha = 0, x => alpha = x, 1, 0.25f).OnUpdate(() =>
                {
                    Utility.SetAlpha(leftInfoSlot.charTransform, alpha);
                })
            ).Join(
                rightInfoSlot.backgrounTransform.DOScaleX(-1, 0.25f).SetEase(Ease.OutBack)
            ).Join(
                DOTween.To(() => alpha = 0, x => alpha = x, 1, 0.25f).OnUpdate(() =>
                {
                    Utility.SetAlpha(rightInfoSlot.infoTransform, alpha);
                })
            ).Join(
                rightInfoSlot.charTransform.DOLocalMoveX(-380, 0.25f).SetEase(Ease.OutBack)
            ).Join(
                DOTween.To(() => alpha = 0, x => alpha = x, 1, 0.25f).OnUpdate(() =>
                {
                    Utility.SetAlpha(rightInfoSlot.charTransform, alpha);
                })
            ).AppendInterval(1f)
            .AppendCallback(() =>
            {
                // Loading is asynchronous, so effectObj is set only when this callback runs.
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadParticleEffectByPath("event_boss_vs_start/event_boss_vs_start", (obj) =>
                {
                    effectObj = obj;
                    Transform aniTransform = transform.Find("Animation");
                    effectObj.transform.SetParent(aniTransform);
                    effectObj.transform.localPosition = Vector3.zero;
                    effectObj.transform.localScale = Vector3.one;
                    // Sorting is fixed before activation so the first visible frame already draws
                    // above the panel.
                    SetRenderer(effectObj);
                    effectObj.SetActive(true);
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("event_boss_vs");
                });
            })
            .AppendInterval(2.75f)
            .Append(
                DOTween.To(() => alpha = 1, x => alpha = x, 0, 0.4f).OnUpdate(() =>
                {
                    Utility.SetAlpha(backgroundTransform, alpha);
                    Utility.SetAlpha(leftInfoSlot.infoTransform, alpha);
                    Utility.SetAlpha(rightInfoSlot.infoTransform, alpha);
                    Utility.SetAlpha(rightInfoSlot.charTransform, alpha);
                    Utility.SetAlpha(leftInfoSlot.charTransform, alpha);
                })
            ).Join(
                mask.DOFade(0, 0.4f)
            ).AppendCallback(() =>
            {
                MonoBehaviourSingleton<AIManager>.Instance.SetCharacterActive(true);
            })
            .AppendInterval(0.8f)
            .AppendCallback(() =>
            {
                // The effect is destroyed and the popup closed before the caller's action runs.
                Destroy(effectObj);
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.EventBossEntry);

                if(m_Action != null)
                {
                    m_Action();
                }
            });
    }

    
    /// <summary>
    /// Particle renderers ignore canvas order, so each one is moved onto the canvas's sorting layer
    /// and shifted Depth + 1 above its own order; for example, order 2 with Depth 10 becomes 13.
    /// </summary>
    private void SetRenderer(GameObject obj)
    {
        // 시킹 가능한 Child renderer 변경
        Canvas canvas = GetComponent<Canvas>();

        Renderer rootRen = obj.GetComponent<Renderer>();
        rootRen.sortingLayerName = canvas.sortingLayerName;
        rootRen.sortingOrder = rootRen.sortingOrder + Depth + 1;

        Renderer[] ren = obj.GetComponentsInChildren<Renderer>();
        foreach (Renderer subRen in ren)
        {
            subRen.sortingLayerName = canvas.sortingLayerName;
            subRen.sortingOrder = subRen.sortingOrder + Depth + 1;
        }
    }
}
