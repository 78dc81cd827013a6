/*
 * Shows a world-space health bar above an AI unit. Add loads the prefab, Awake caches its child
 * parts, Init hooks the gameplay speed event, and SetHP then OnHP drive the display. Each OnHP
 * first finishes any running animation and sets the front bar to the new value at once. It then
 * shakes the bar and shrinks the back bar from the old fraction over half a second, tinting the
 * front image as it goes. When the shrink ends, m_HP takes the new value and Hide starts a
 * three-second timer that deactivates the bar.
 */
using DG.Tweening;
using UnityEngine;
using ElneRo;
using UnityEngine.UI;

public class HPBar : MonoBehaviour
{
    private RectTransform self_Rect;
    private RectTransform hp_Rect;
    private RectTransform hpFront_Rect;
    public Image hpFront_Image;
    private Text hp_Text;

    /// <summary>
    /// Bar sizes for boss and normal units; OnHP insets the fill by 10 in width and 8 in height.
    /// </summary>
    private readonly Vector2 BOSS = new Vector2(375, 35);
    private readonly Vector2 NORMAL = new Vector2(180, 26);
    /// <summary>
    /// OnHP reads index 0 at or below 30%, index 1 above 30% up to 70%, and index 2 above 70%.
    /// </summary>
    private readonly Color[] hp_Color = {
        new Color(255 / 255f, 42 / 255f, 49 / 255f, 255 / 255f),
        new Color(255 / 255f, 255 / 255f, 0 / 255f, 255 / 255f),
        new Color(187 / 255f, 255 / 255f, 42 / 255f, 255 / 255f),
        new Color(31 / 255f, 253 / 255f, 253 / 255f, 255 / 255f),
        new Color(252 / 255f, 36 / 255f, 252 / 255f, 255 / 255f),
        new Color(231 / 255f, 242 / 255f, 237 / 255f, 255 / 255f),
        new Color(41 / 255f, 195 / 255f, 124 / 255f, 255 / 255f),
    };
    /// <summary>
    /// Lags behind the shown bar: it is written only by the animation's final callback.
    /// </summary>
    private float m_HP;
    private float m_MaxHP;
    private bool m_IsBoss;
    /// <summary>
    /// Set by SetHP so that the next OnHP jumps straight to its end state.
    /// </summary>
    private bool m_IsInit;
    private Sequence m_Sequence;
    private Sequence m_HideSequence;
    private BasicAI m_AI;
    private Canvas m_Canvas;

    public static HPBar Add(BasicAI ai)
    {
        GameObject obj = Instantiate(Resources.Load("Prefabs/HP")) as GameObject;
        HPBar hpBar = obj.GetComponent<HPBar>();
        if (hpBar == null){
            hpBar = obj.AddComponent<HPBar>();
        }

        hpBar.Init(ai);
        obj.transform.SetParent(ai.transform);
        // Places the bar 230 local units above the unit's origin.
        obj.transform.localPosition = new Vector3(0, 230, 0);
        obj.transform.localScale = new Vector3(1f, 1f, 1);
        return hpBar;
    }

    public void Init(BasicAI ai)
    {
        m_AI = ai;
        // Relies on Awake having already cached m_Canvas.
        m_Canvas.renderMode = RenderMode.WorldSpace;
        m_Canvas.overrideSorting = true;
        MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += OnSpeed;
    }

    private void OnSpeed(float speed)
    {
        m_HideSequence.timeScale = speed;
        m_Sequence.timeScale = speed;
    }

    private void OnDestroy()
    {
        // Only an instance that ran Init has subscribed.
        if (m_AI != null) {
            MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed -= OnSpeed;
        }
    }

    private void Awake()
    {
        self_Rect = gameObject.GetComponent<RectTransform>();
        hp_Rect = gameObject.GetComponent<RectTransform>("Background_Image/Hp_Image");
        hpFront_Rect = gameObject.GetComponent<RectTransform>("Background_Image/HpFront_Image");
        hpFront_Image = gameObject.GetComponent<Image>("Background_Image/HpFront_Image");
        m_Canvas = gameObject.GetComponent<Canvas>();
        hp_Text = gameObject.GetComponent<Text>("Background_Image/Hp_Text");
    }

    public void Hide()
    {
        if (m_HideSequence != null && m_HideSequence.IsPlaying()) {
            // Kill(false) drops the pending deactivation without running it.
            m_HideSequence.Kill(false);
        }

        m_HideSequence = DOTween.Sequence();
        m_HideSequence.timeScale = MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale;
        m_HideSequence.AppendInterval(3).AppendCallback(() => {
            if (this != null) {
                gameObject.SetActive(false);
            }
        });
    }

    public void SetHP(float maxHP, bool isBoss)
    {
        m_MaxHP = maxHP;
        m_HP = maxHP;
        m_IsBoss = isBoss;
        m_IsInit = true;
        SkipHPSequence();
        OnHP(maxHP, maxHP);
    }

    public void OnHP(float hp, float maxHP)
    {
        // Completing with callbacks commits the previous target into m_HP, so oldHP starts where
        // the last animation was heading.
        SkipHPSequence();
        if (m_HideSequence != null && m_HideSequence.IsPlaying()) {
            m_HideSequence.Kill(false);
        }

        m_Canvas.sortingOrder = m_AI.SortingOrder + 1;
        gameObject.SetActive(true);
        m_MaxHP = maxHP;
        hp = Mathf.Clamp(hp, 0, m_MaxHP);
        float oldHP = m_HP;
        // Example: m_HP 80, max 100, hp 50 gives oldPct 0.8 and newPct 0.5; on a normal bar (xSize
        // 170) the back bar starts 136 wide and the front is set to 85.
        float oldPct = oldHP / m_MaxHP;
        float newPct = hp / m_MaxHP;
        self_Rect.sizeDelta = ((m_IsBoss) ? BOSS : NORMAL);
        // Pins both fills to the left inset: for NORMAL, -(180/2 - 5) = -85.
        hp_Rect.anchoredPosition = new Vector2((self_Rect.sizeDelta.x / 2 - 5) * -1, 0);
        hpFront_Rect.anchoredPosition = new Vector2((self_Rect.sizeDelta.x / 2 - 5) * -1, 0);
        float xSize = self_Rect.sizeDelta.x - 10;
        float ySize = self_Rect.sizeDelta.y - 8;
        hp_Rect.sizeDelta = new Vector2(xSize * oldPct, ySize);
        hpFront_Rect.sizeDelta = new Vector2(xSize * newPct, ySize);

        m_Sequence = DOTween.Sequence();
        m_Sequence.timeScale = MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale;
        // The captured oldPct is tweened toward newPct after a 0.25 s shake; OnUpdate resizes the
        // back bar and picks the colour from it every frame.
        m_Sequence.AppendInterval(0.25f).Join(self_Rect.DOShakePosition(0.25f, 20f, 15, 0f)).Append(DOTween.To(() => oldPct, (float x) => oldPct = x, newPct, 0.5f)).OnUpdate(() => {
            if (this == null || hp_Rect == null || hp_Text == null || hpFront_Image == null || self_Rect == null) {
                m_Sequence.Kill(false);
            }
            else {
                hp_Text.text = string.Empty;
                hp_Rect.sizeDelta = new Vector2(xSize * oldPct, ySize);
                hpFront_Image.color = (oldPct > 0.7f) ? hp_Color[2] : (oldPct > 0.3 && oldPct <= 0.7f) ? hp_Color[1] : hp_Color[0];
            }
        }).AppendCallback(() => {
            m_HP = hp;
            Hide();
        });

        // On the SetHP path, both sequences complete at once, so no shake or shrink is shown.
        if (m_IsInit) {
            m_IsInit = false;
            SkipHPSequence();
            SkipHideSequence();
        }
    }

    private void SkipHPSequence()
    {
        if (m_Sequence != null && m_Sequence.IsPlaying()) {
            // Complete(true) runs the callbacks, unlike Kill(false).
            m_Sequence.Complete(true);
        }
    }

    private void SkipHideSequence()
    {
        if (m_HideSequence != null && m_HideSequence.IsPlaying()) {
            m_HideSequence.Complete(true);
        }
    }
}
