/*
 * Plays the class-change animation for the PvP event from an old and a new rank and score.
 * `SetInfo` must run before `In`; it takes old rank, new rank, old score, new score and an
 * optional callback. `In` loads the class master data and hides the texts and icon by scaling them
 * to zero; `OnOut` releases that data through `m_ResetList`. `OnIn` starts `CheckRank`, which
 * turns each score/rank pair into a class number, saves the new rank and score to prefs, and loads
 * particle effects. After the loads it runs a DOTween sequence that swaps the icon from the old
 * class to the new one. Touching `touchObj` closes the popup and runs the callback once.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_EventPvpRankUp : GamePanel
{
    public Text titleText;
    public Text touchText;
    public Transform seasonRankTransform;
    public Image seasonRankImage;
    public GameObject touchObj;

    /// <summary>
    /// Class definitions keyed by the event's group id; each holds a `class_info` table keyed by
    /// class number.
    /// </summary>
    Dictionary<string, MasterClass.Event_Pvp_Class_Data> m_EventPvpClassData;
    /// <summary>
    /// Filled by `GetMaster_Data` in `In` and handed to `ResetMasterData` in `OnOut`, so loading
    /// and release stay paired.
    /// </summary>
    List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();
    const string RANK_ICON = "event_pvp_class_icon_";
    /// <summary>
    /// Sorting layer of this panel's Canvas; `SetRenderer` copies it onto the particle renderers so
    /// they draw in the panel's layer.
    /// </summary>
    string m_LayerName = string.Empty;

    /// <summary>
    /// Looping touch-prompt sequence, kept so it can be killed before a new one replaces it.
    /// </summary>
    Sequence m_Sequence;

    int m_OldRank;
    int m_NewRank;
    int m_OldScore;
    int m_NewScore;

    UnityAction m_Action;

    void Start()
    {
        EventListener.Get(touchObj).onClick = OnClick;
    }

    public override void SetInfo(params object[] data)
    {
        // Elements 0 to 3 are required and converted with `LoadInt`.
        m_OldRank = data[0].LoadInt();
        m_NewRank = data[1].LoadInt();
        m_OldScore = data[2].LoadInt();
        m_NewScore = data[3].LoadInt();

        // An optional fifth element is cast to `UnityAction` and run once when the popup is closed
        // by touch.
        if (data.Length >= 5)
        {
            m_Action = (UnityAction)data[4];
        }
    }

    public override void In()
    {
        UnityEngine.Canvas canvas = GetComponent<UnityEngine.Canvas>();
        m_LayerName = canvas.sortingLayerName;

        m_EventPvpClassData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Event_Pvp_Class_Data>>(ENUM.MasterData.event_pvp_class_data, m_ResetList);
        titleText.transform.localScale = Vector3.zero;
        touchText.transform.localScale = Vector3.zero;
        seasonRankTransform.localScale = Vector3.zero;
        // The rank icon's own Canvas sorts two above the panel's `Depth`, above the particle
        // renderers that `SetRenderer` offsets by `Depth`.
        seasonRankImage.GetComponent<UnityEngine.Canvas>().sortingOrder = Depth + 2;
        touchText.text = Localization.GetString("041000305");

        base.In();
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
    }

    protected override void OnIn()
    {
        StartCoroutine(CheckRank());
    }

    IEnumerator CheckRank()
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("event_pvp_level_up_se");
        APIClass.Event_Pvp_Info pvpInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Pvp_Info();
        int currentClass = GetClass(m_OldScore, m_OldRank);
        int targetClass = GetClass(m_NewScore, m_NewRank);

        // Every three classes form one tier via a ceiling divide, e.g. class 5 gives ceil(1.67) =
        // 2. `isNew` means the tier changed, which adds the special effect and shake.
        int oldClass = Mathf.CeilToInt(currentClass / 3f);
        int newClass = Mathf.CeilToInt(targetClass / 3f);
        bool isNew = (oldClass != newClass);

        // The new rank and score are saved before the animation plays.
        ObscuredPrefs.SetInt("EventPvp_Main_Rank", m_NewRank);
        ObscuredPrefs.SetInt("EventPvp_Main_Score", m_NewScore);

        seasonRankImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(RANK_ICON + currentClass);
        GameObject specialObj = null;
        // Each effect-load callback adds one; the `WaitUntil` below expects 3 when the special
        // effect was requested and 2 otherwise.
        int count = 0;

        if (isNew)
        {
            // Each loaded effect is parented to the rank frame, centred, given unit scale and
            // hidden until the sequence turns it on.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadParticleEffectByPath("event_pvp_particle/class_icon_level_up/class_icon_level_up_special", (obj) =>
            {
                specialObj = obj;
                specialObj.transform.SetParent(seasonRankTransform);
                specialObj.transform.localPosition = Vector3.zero;
                specialObj.transform.localScale = Vector3.one;
                specialObj.SetActive(false);
                SetRenderer(m_LayerName, specialObj);

                ++count;
            });
        }

        GameObject loopObj = null;
        // Tier 1 uses the bare tier path, while higher tiers append the class. For example, class
        // 5 loads "class_icon_loop_big_2_5" and class 2 loads "class_icon_loop_big_1".
        string loopString = (newClass > 1) ? "_" + targetClass : string.Empty;
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadParticleEffectByPath("event_pvp_particle/class_icon_loop_big/class_icon_loop_big_" + newClass + loopString, (obj) =>
        {
            loopObj = obj;
            loopObj.transform.SetParent(seasonRankTransform);
            loopObj.transform.localPosition = Vector3.zero;
            loopObj.transform.localScale = Vector3.one;
            loopObj.SetActive(false);
            SetRenderer(m_LayerName, loopObj);

            ++count;
        });

        GameObject sparkObj = null;
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadParticleEffectByPath("event_pvp_particle/class_icon_level_up/class_icon_level_up_" + newClass, (obj) =>
        {
            sparkObj = obj;
            sparkObj.transform.SetParent(seasonRankTransform);
            sparkObj.transform.localPosition = Vector3.zero;
            sparkObj.transform.localScale = Vector3.one;
            sparkObj.SetActive(false);
            SetRenderer(m_LayerName, sparkObj);

            ++count;
        });

        yield return new WaitUntil(() => isNew ? (count >= 3) : (count >= 2));

        // The frame first scales in over 0.25 s. A tier change then shows the special effect with
        // a sound and a 0.8 s shake; otherwise a 0.5 s pause follows. Next the image shrinks, the
        // new class sprite and effects are swapped in, and the image pops back with `OutBack`.
        Sequence tmpSequence = null;
        tmpSequence = DOTween.Sequence();
        tmpSequence.Append(seasonRankTransform.DOScale(1f, 0.25f));
        if (isNew)
        {
            tmpSequence.AppendCallback(() =>
            {
                specialObj.SetActive(true);
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("event_pvp_special");
            }).Append(seasonRankImage.transform.DOShakePosition(0.8f, 30, 30, 50));
        }
        else
        {
            tmpSequence.AppendInterval(0.5f);
        }

        tmpSequence.Append(seasonRankImage.transform.DOScale(0, 0.2f)).AppendCallback(() =>
        {
            if (isNew)
            {
                specialObj.SetActive(false);
            }

            sparkObj.SetActive(true);
            loopObj.SetActive(true);
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("event_pvp_level_up");
            seasonRankImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(RANK_ICON + targetClass);
        }).Append(seasonRankImage.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack)).AppendCallback(() =>
        {
            // The title takes the target class's `class_name` from this event group's class table.
            MasterClass.Event_Pvp_Class_Data pvpClassData = m_EventPvpClassData[pvpInfo.pvp_data.group_id.ToString()];
            MasterClass.Event_Pvp_Class_Data.Class_Info classInfo = pvpClassData.class_info[targetClass.ToString()];
            titleText.text = Localization.GetString("041000304", Localization.GetString(classInfo.class_name));

            titleText.transform.DOScale(1f, 0.25f);
            touchText.transform.DOScale(1f, 0.25f);
            TouchAnimation();
        });
    }

    void TouchAnimation()
    {
        if (m_Sequence != null)
        {
            m_Sequence.Kill();
        }
        m_Sequence = DOTween.Sequence();
        // `touchObj` becomes active only when this prompt starts, so the popup can't be closed
        // mid-animation. Each loop fades out 0.25 s, waits 0.25 s, fades in 0.25 s and waits 1 s,
        // repeating without end (-1).
        m_Sequence.PrependCallback(() =>
        {
            touchObj.SetActive(true);
        }).Append(touchText.DOFade(0f, 0.25f)).AppendInterval(0.25f).Append(touchText.DOFade(1f, 0.25f)).AppendInterval(1f).SetLoops(-1);
    }

    void SetRenderer(string layerName, GameObject obj)
    {
        // Renderer sorting orders are raised by `Depth` on top of the values set in the prefab and
        // moved to the "UI" layer.
        Renderer renderer = obj.GetComponent<Renderer>();
        renderer.sortingLayerName = layerName;
        renderer.sortingOrder = renderer.sortingOrder + Depth;
        obj.layer = LayerMask.NameToLayer("UI");

        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        foreach (Renderer _renderer in renderers)
        {
            _renderer.gameObject.layer = LayerMask.NameToLayer("UI");
            _renderer.sortingLayerName = layerName;
            _renderer.sortingOrder = _renderer.sortingOrder + Depth;
        }
    }

    /// <summary>
    /// Walks `class_info` in enumeration order. It keeps the last key whose `score_min` the score
    /// reaches and whose rank range, when both bounds are positive, contains the rank. Given class
    /// 1 (min 0) and class 2 (min 100, ranks 1 to 10), score 150 at rank 20 yields class 1.
    /// </summary>
    int GetClass(int score, int rank)
    {
        APIClass.Event_Pvp_Info eventPvpInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Pvp_Info();
        MasterClass.Event_Pvp_Class_Data pvpClassData = m_EventPvpClassData[eventPvpInfo.pvp_data.group_id];
        string classID = string.Empty;
        foreach (string key in pvpClassData.class_info.Keys)
        {
            MasterClass.Event_Pvp_Class_Data.Class_Info classInfo = pvpClassData.class_info[key];
            if (score >= classInfo.score_min)
            {
                if (classInfo.rank_bottom > 0 && classInfo.rank_top > 0)
                {
                    if (rank <= classInfo.rank_bottom && rank >= classInfo.rank_top)
                    {
                        classID = key;
                    }
                }
                else
                {
                    classID = key;
                }
            }

            // The walk stops at the first class whose minimum exceeds the score, which relies on
            // entries being ordered by rising `score_min`.
            if (score < classInfo.score_min)
            {
                break;
            }
        }

        return classID.LoadInt();
    }

    void OnClick(GameObject obj)
    {
        if (obj == touchObj)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EventPvpRankUp);
            // The callback is cleared after running so a second touch cannot call it again.
            if (m_Action != null)
            {
                m_Action();
                m_Action = null;
            }
        }
    }
}
