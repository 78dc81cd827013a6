/*
 * Drives a UI guardian character that owns one skill. It looks up the guardian, skill and effect
 * master data, loads the guardian's Spine skeleton, and then runs idle and blink animations plus a
 * skill button with a cooldown. LoadGuardian must run first, since the other methods read m_ID and
 * the three dictionaries it fills. The cooldown is counted down in a DOTween update callback,
 * shown through cd_Image's fill, and ends in a looping glow. Clicking the button then casts the
 * skill's effects on targets picked by TargetManager and restarts the cooldown, while
 * GameplayManager state and speed events restart the countdown and rescale the tweens.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GuardianAI : MonoBehaviour
{
    public Transform light_Transform;
    public SkeletonGraphic self_SkeletonGraphic;
    public GameObject skill_Obj;
    public Image cd_Image;
    public Image light_Image;
    public Text skill_Text;
    private RectTransform m_SelfRect;
    /// <summary>
    /// Remaining cooldown in seconds; OnClick casts only when it is exactly 0, which the countdown
    /// sets when it runs out.
    /// </summary>
    private float m_CD;
    /// <summary>
    /// Full cooldown, taken in SetCD from the first effect of the guardian's skill.
    /// </summary>
    private float m_MaxCD;
    private string m_ID;
    private Sequence m_CDSequence;
    private Sequence m_LightSequence;
    private Dictionary<string, MasterClass.Effect_Data> m_EffectData;
    private Dictionary<string, MasterClass.Guardian_Data> m_GuardianData;
    private Dictionary<string, MasterClass.Skill_Data> m_SkillData;
    /// <summary>
    /// Passed to every GetMaster_Data call in LoadGuardian and handed to ResetMasterData in
    /// OnDestroy.
    /// </summary>
    private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

    private void OnDestroy()
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
    }

    public void LoadGuardian(string id, UnityAction action)
    {
        // The dictionaries are fetched before the Spine load so that SetCD and LoadSkill, which
        // run in its callback, can index them by m_ID.
        m_EffectData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Effect_Data>>(ENUM.MasterData.effect_data, m_ResetList);
        m_GuardianData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Guardian_Data>>(ENUM.MasterData.guardian_data, m_ResetList);
        m_SkillData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Skill_Data>>(ENUM.MasterData.skill_data, m_ResetList);
        m_ID = id;

        // The rest waits for the skeleton to load: the guardian is shown at normal scale, the
        // cooldown and skill name are set, and the skill button stays hidden until StartCD. Only
        // then are the gameplay events subscribed and the caller's action run.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianSpine(id, self_SkeletonGraphic, () => {
            self_SkeletonGraphic.Initialize(true);
            self_SkeletonGraphic.gameObject.SetActive(true);
            m_SelfRect.localScale = new Vector3(1f, 1f, 1f);
            SetCD();
            skill_Obj.SetActive(false);
            StartCoroutine(LoadSkill());
            PlayAnimation();
            MonoBehaviourSingleton<GameplayManager>.Instance.onState += OnState;
            MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += OnSpeed;
            if (action != null) {
                action();
            }
        });
    }

    private IEnumerator LoadSkill()
    {
        string skillID = m_GuardianData[m_ID].guardian_skill_id;
        MasterClass.Skill_Data tempSkill = m_SkillData[skillID];
        Image skillImage = skill_Obj.GetComponent<Image>("Skill_Image");
        skillImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(tempSkill.skill_icon);
        skillImage.gameObject.SetActive(true);
 
        // The icon is shown for one frame, then hidden until SpriteManager's Count drops to zero
        // or below, and shown again one frame after that.
        yield return null;
        skillImage.gameObject.SetActive(false);
 
        yield return new WaitUntil(()=> MonoBehaviourSingleton<SpriteManager>.Instance.Count <= 0);
 
        yield return null;
        skillImage.gameObject.SetActive(true);
    }

    public void DisableGuardian()
    {
        gameObject.SetActive(false);
    }

    public void SkillAnimation()
    {
        // The light grows from zero to twice its size while fading in over 0.25 s, holds for 1 s,
        // fades out over 0.25 s and is then shrunk back to zero. The alpha is tweened as a float
        // and pushed to the light on each update.
        float alpha = 0f;
        light_Transform.SetAlpha(0f);
        light_Transform.localScale = Vector3.zero;
        Sequence sequence = DOTween.Sequence();
        sequence.
        Append(light_Transform.DOScale(new Vector3(2, 2, 1), 0.25f).SetEase(Ease.OutBack)).Join(DOTween.To(() => alpha, (float x) => alpha = x, 1f, 0.25f)).OnUpdate(() => light_Transform.SetAlpha(alpha)).
        AppendInterval(1).
        Append(DOTween.To(() => alpha, (float x) => alpha = x, 0f, 0.25f)).OnUpdate(() => light_Transform.SetAlpha(alpha)).
        AppendCallback(() => {
            light_Transform.localScale = Vector3.zero;
        });
    }

    public void EntryAnimation(Transform leftTransform, UnityAction action)
    {
        gameObject.SetActive(true);
        // Starts off screen below and rises to y 370 in 0.5 s.
        m_SelfRect.anchoredPosition = new Vector2(0f, -1000f);
        light_Transform.SetAlpha(0f);
        float alpha = 0f;
        // The light spins without end, one full turn every 10 s.
        light_Transform.DORotate(new Vector3(0f, 0f, -360f), 10, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart);
        light_Transform.localScale = Vector3.zero;
        Sequence sequence = DOTween.Sequence();
        // After the rise and a 0.5 s pause, at 1 s, the entry buff is cast and the guardian is
        // moved under leftTransform. The joined scale and fade-in start at that same point, and
        // the caller's action runs when they end, at about 1.25 s.
        sequence.
        Append(m_SelfRect.DOAnchorPosY(370f, 0.5f).SetEase(Ease.OutBack)).AppendInterval(0.5f).AppendCallback(() => {
            CastEntryBuff();
            m_SelfRect.transform.SetParent(leftTransform);
        }).Join(light_Transform.DOScale(new Vector3(2, 2, 1), 0.25f).SetEase(Ease.OutBack)).Join(DOTween.To(() => alpha, (float x) => alpha = x, 1f, 0.25f)).OnUpdate(() => light_Transform.SetAlpha(alpha)).
        AppendCallback(() => {
            if (action != null) {
                action();
            }
        });
    }

    public void EntryNoAnimation(Transform leftTransform, UnityAction action)
    {
        // Reaches the same end state as EntryAnimation, reparented and placed at the parent's
        // origin, but without tweens or the entry buff.
        gameObject.SetActive(true);
        light_Transform.SetAlpha(0f);
        m_SelfRect.transform.SetParent(leftTransform);
        m_SelfRect.anchoredPosition = Vector2.zero;
        if (action != null) {
            action();
        }
    }

    public void ReturnAnimation(Transform midPointTransform, bool isArena)
    {
        if (isArena) {
            // This tween has zero duration, so the arena case only shrinks to 0.8 at once and
            // leaves position and light as they are.
            m_SelfRect.DOScale(new Vector3(0.8f, 0.8f, 1f), 0f);
        }
        else {
            // Curves from the midpoint's local position back to the parent's origin over 1.25 s
            // while shrinking to 0.8; the light fades out in the first 0.25 s.
            Vector3[] wayPoint = new Vector3[2] { midPointTransform.localPosition, Vector3.zero };
            float alpha = 1f;
            Sequence sequence = DOTween.Sequence();
            sequence.
            Append(m_SelfRect.DOLocalPath(wayPoint, 1.25f, PathType.CatmullRom, PathMode.Sidescroller2D)).Join(m_SelfRect.DOScale(new Vector3(0.8f, 0.8f, 1f), 1.25f)).Join(DOTween.To(() => alpha, (float x) => alpha = x, 0f, 0.25f)).OnUpdate(() => light_Transform.SetAlpha(alpha));
        }
    }

    public void CastSkill()
    {
        // With no Guardian_AI, nothing is cast and the cooldown is not restarted.
        BasicAI origin = MonoBehaviourSingleton<AIManager>.Instance.Guardian_AI;
        if (origin != null) {
            string skillID = m_GuardianData[m_ID].guardian_skill_id;
            MasterClass.Skill_Data tempSkill = m_SkillData[skillID];
            if (tempSkill.skill_effect_id != null && tempSkill.skill_effect_id.Length > 0) {
                // Each effect id asks TargetManager for its own targets, so one skill can hit
                // different sets of units.
                for (int i = 0; i < tempSkill.skill_effect_id.Length; i++) {
                    MasterClass.Effect_Data tempEffect = m_EffectData[tempSkill.skill_effect_id[i]];
                    BasicAI[] targets = MonoBehaviourSingleton<TargetManager>.Instance.GetTarget(origin, tempEffect);
                    foreach (BasicAI target in targets) {
                        MonoBehaviourSingleton<SkillManager>.Instance.CastEffect(origin, target, tempSkill.skill_effect_id[i]);
                    }
                }
            }

            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_li04");
            SkillAnimation();
            StartCD();
        }
    }

    public void CheckCD()
    {
        // Gives the fraction of cooldown left; for example, m_CD 3 of m_MaxCD 10 gives a fill of
        // 0.3, and the clamp keeps the result in 0..1.
        float cd = m_CD / m_MaxCD;
        cd = Mathf.Clamp(cd, 0f, 1f);
        cd_Image.fillAmount = cd;
    }

    public void PlayAnimation()
    {
        // Tracks 0 and 1 loop the idle and effect animations, and EyeAnimation uses track 2 so
        // that a blink overlays them.
        self_SkeletonGraphic.AnimationState.SetAnimation(0, "idle", true);
        self_SkeletonGraphic.AnimationState.SetAnimation(1, "fx_A", true);
        StartCoroutine(EyeAnimation(Random.Range(2f, 5f)));
    }

    private void Awake()
    {
        // Cached here because the LoadGuardian callback and the entry and return animations all
        // move this rect.
        m_SelfRect = GetComponent<RectTransform>();
        EventListener.Get(skill_Obj).onClick = OnClick;
    }

    private void SetCD()
    {
        string skillID = m_GuardianData[m_ID].guardian_skill_id;
        MasterClass.Skill_Data tempSkill = m_SkillData[skillID];
        skill_Text.text = Localization.GetString(tempSkill.name);
        // m_MaxCD is set only when the skill has effect ids, and then from the first one's
        // skill_cd.
        if (tempSkill.skill_effect_id != null && tempSkill.skill_effect_id.Length > 0) {
            string effectID = tempSkill.skill_effect_id[0];
            MasterClass.Effect_Data effect = m_EffectData[effectID];
            m_MaxCD = effect.skill_cd;
        }

        CheckCD();
    }

    private void StartCD()
    {
        // Shows the button, stops the ready glow and resets m_CD to full; any earlier countdown is
        // killed so two never run at once.
        skill_Obj.SetActive(true);
        if (m_LightSequence != null) {
            m_LightSequence.Kill(false);
        }

        light_Image.gameObject.SetActive(false);
        m_CD = m_MaxCD;
        if (m_CDSequence != null) {
            m_CDSequence.Kill(false);
        }

        m_CDSequence = DOTween.Sequence();
        // The sequence only serves as a per-frame driver: m_CD drops by GameplayManager's
        // DeltaTime on each update. Once it reaches zero it is pinned to exactly 0, the countdown
        // stops and the glow starts.
        m_CDSequence.timeScale = MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale;
        m_CDSequence.AppendInterval(m_MaxCD + 1f).OnUpdate(() => {
            // When the game ends, the countdown stops where it is.
            if (MonoBehaviourSingleton<GameplayManager>.Instance.GameState == GameplayManager.State.End) {
                m_CDSequence.Kill(false);
            }
            else {
                m_CD -= MonoBehaviourSingleton<GameplayManager>.Instance.DeltaTime;
                if (m_CD <= 0f) {
                    m_CD = 0f;
                    m_CDSequence.Kill(false);
                    LightAnimation();
                }

                CheckCD();
            }
        });
    }

    private void LightAnimation()
    {
        // Each pass fades the light image from clear to white in 1 s and back in 0.5 s, then calls
        // itself, so the glow repeats until StartCD kills m_LightSequence.
        light_Image.gameObject.SetActive(true);
        if (m_LightSequence != null) {
            m_LightSequence.Kill(false);
        }

        Color tempS = Color.white;
        tempS.a = 0f;
        light_Image.color = tempS;
        m_LightSequence = DOTween.Sequence();
        m_LightSequence.Append(light_Image.DOColor(Color.white, 1f)).Append(light_Image.DOColor(tempS, 0.5f)).AppendCallback(() => LightAnimation());
    }

    private void OnState(GameplayManager.State state)
    {
        if (state == GameplayManager.State.Start) {
            // StartCD sets up the countdown, then m_CD is zeroed, so on the first update the
            // countdown drops below zero, is pinned to 0 and the glow starts; the skill is ready
            // as soon as play begins.
            StartCD();
            m_CD = 0f;
        }
    }

    private void OnSpeed(float speed)
    {
        // Speed changes rescale whichever of the two sequences exist.
        if (m_CDSequence != null) {
            m_CDSequence.timeScale = speed;
        }

        if (m_LightSequence != null) {
            m_LightSequence.timeScale = speed;
        }
    }

    private void OnClick(GameObject obj)
    {
        // Casting needs a finished cooldown, no cast already in progress and the game in the Start
        // state.
        if (m_CD == 0f && !MonoBehaviourSingleton<GameplayManager>.Instance.IsCasting && MonoBehaviourSingleton<GameplayManager>.Instance.GameState == GameplayManager.State.Start) {
            CastSkill();
        }
    }

    private IEnumerator EyeAnimation(float delay)
    {
        // Blinks once after a random 2 to 5 s wait, then schedules the next blink, so blinking
        // repeats while the coroutine runs.
        yield return new WaitForSeconds(delay);
        self_SkeletonGraphic.AnimationState.SetAnimation(2, "eye", false);
        StartCoroutine(EyeAnimation(Random.Range(2f, 5f)));
    }

    private void CastEntryBuff()
    {
        // Plays the same particle effect on every unit in the player AI list.
        List<BasicAI> ai = MonoBehaviourSingleton<AIManager>.Instance.PlayerAI_List;
        for (int i = 0; i < ai.Count; ++i) {
            MonoBehaviourSingleton<EffectManager>.Instance.CastParticleEffect("status_ere_25", null, ai[i]);
        }
    }
}
