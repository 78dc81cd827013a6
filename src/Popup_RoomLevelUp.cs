/*
 * Shows an animated level-up from an old level to a new one, with two particle effects and sounds.
 * SetInfo stores both levels and shows the old one. In resets the visuals and starts a coroutine
 * that loads both effects asynchronously and waits until both have arrived before calling the base
 * In. The OnIn override then runs one tween sequence that swaps in the new level and reveals the
 * rest of the popup. The confirm button stays hidden until that sequence ends; OnOut resets the
 * visuals and destroys the effects.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using ElneRo;

public class Popup_RoomLevelUp : GamePanel
{
    #region field
    public UnityEngine.UI.Image heartImage;
    public Transform backgroundTransform;
    public UnityEngine.UI.Image backgroundImage;
    public UnityEngine.UI.Image lightImage;

    public Transform levelTransform;
    public UnityEngine.UI.Text levelText;
    public UnityEngine.UI.Text levelTitleText;
    
    public UnityEngine.UI.Text confirmText;

    public GameObject confirmBtn;

    public UnityEngine.UI.Extensions.Gradient gradient;
    public Transform anchorTransform;

    public UnityEngine.UI.Text titleText;
    public UnityEngine.UI.Text infoText;
    /// <summary>
    /// Filled by the asset-loader callback in LoadResource and destroyed in Reset, so it is
    /// non-null only while the popup is open.
    /// </summary>
    private GameObject m_Particle_1_Obj;
    private GameObject m_Particle_2_Obj;
    /// <summary>
    /// Set from SetInfo's data array; m_OldLevel is shown first and m_NewLevel replaces it partway
    /// through Animation.
    /// </summary>
    private int m_OldLevel;
    private int m_NewLevel;
    #endregion

    #region mono
    void Start()
    {
        EventListener.Get(confirmBtn).onClick = OnClick;
        levelTitleText.text = Localization.GetString("001000026");
        titleText.text = Localization.GetString("805020335");
        infoText.text = Localization.GetString("805020336");
    }
    #endregion

    #region delegate

    #endregion

    #region function
    public override void SetInfo(params object[] data)
    {
        // data[0] is the previous level and data[1] the new one, so SetInfo needs at least two
        // entries; LoadInt is given 0 as its fallback.
        m_OldLevel = ElneRo.Utility.LoadInt(data[0], 0);
        m_NewLevel = ElneRo.Utility.LoadInt(data[1], 0);
        levelText.text = m_OldLevel.ToString();
    }

    public override void In()
    {
        // Reset must run before loading so that effects from an earlier showing are destroyed and
        // every element begins hidden or at scale zero.
        Reset();
        StartCoroutine(LoadResource());
    }

    IEnumerator LoadResource()
    {
        // The panel's own Canvas sorting layer is read once here so both effects can be drawn in
        // that same layer.
        var layerName = this.gameObject.GetComponent<Canvas>().sortingLayerName;
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadParticleEffectByPath("room/level_up_1", (GameObject obj) =>
        {
            m_Particle_1_Obj = obj;
            m_Particle_1_Obj.transform.SetParent(anchorTransform);
            m_Particle_1_Obj.transform.localPosition = Vector3.zero;
            m_Particle_1_Obj.transform.localScale = Vector3.one;
            // Kept inactive until its callback in the animation sequence switches it on.
            m_Particle_1_Obj.SetActive(false);

            SetRenderer(layerName, m_Particle_1_Obj);
        });

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadParticleEffectByPath("room/level_up_2", (GameObject obj) =>
        {
            m_Particle_2_Obj = obj;
            m_Particle_2_Obj.transform.SetParent(anchorTransform);
            m_Particle_2_Obj.transform.localPosition = Vector3.zero;
            m_Particle_2_Obj.transform.localScale = Vector3.one;
            m_Particle_2_Obj.SetActive(false);

            SetRenderer(layerName, m_Particle_2_Obj);
        });

        // Both loads report back through callbacks, so the coroutine polls each frame and only
        // finishes opening the panel once both effects exist. If either callback never runs, the
        // panel never reaches base.In.
        yield return new WaitUntil(() =>
        {
            return m_Particle_1_Obj != null && m_Particle_2_Obj != null;
        });
        base.In();
    }

    protected override void OnIn()
    {
        Animation();
    }

    protected override void OnOut()
    {
        Reset();
    }

    void Animation()
    {
        Sequence sequence = DOTween.Sequence();
        // The level number pops in from scale 0 to 1 over 0.25s with an overshoot. The first
        // effect and sound fire next, while the heart and light fade in and the level and light
        // shake together for 0.5s.
        sequence.Append(levelTransform.DOScale(1.0f, 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
        {
            m_Particle_1_Obj.SetActive(true);
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_ef01");
        }).Join(
            heartImage.DOFade(1.0f, 0.5f)).Join(
            lightImage.DOFade(1.0f, 0.5f)).Join(
            levelTransform.DOShakePosition(0.5f, 30.0f, 30, 50.0f)).Join(
            lightImage.transform.DOShakePosition(0.5f, 30.0f, 30, 50.0f)).AppendCallback(() =>
            {
                m_Particle_2_Obj.SetActive(true);
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_ef03");
                // The shown number changes to the new level at the moment the second effect fires,
                // and the gradient is switched on along with it.
                levelText.text = m_NewLevel.ToString();
                gradient.enabled = true;
                // A zero-duration fade hides the heart and light at once, so they vanish as the
                // second burst starts.
                lightImage.DOFade(0.0f, 0.0f);
                heartImage.DOFade(0.0f, 0.0f);
            }).AppendInterval(1.4f).Append(levelTransform.DOLocalMoveY(177.0f, 0.25f)).Append(backgroundTransform.DOScale(1.0f, 0.25f))
        .Join(backgroundImage.DOFade(1.0f, 0.25f))
        .Join(titleText.DOFade(1.0f, 0.25f))
        .AppendInterval(0.25f)
        .Append(infoText.DOFade(1.0f, 0.25f)).AppendCallback(() =>
        {
            // Showing the button only at the very end keeps the popup from being closed
            // mid-animation.
            confirmBtn.SetActive(true);
        });
    }

    private void Reset()
    {
        confirmBtn.SetActive(false);
        gradient.enabled = false;
        // Zero-duration tweens put each element at its starting value: background and level at
        // scale 0, level back at local y 0, and texts fully transparent.
        backgroundTransform.DOScale(0.0f, 0.0f);
        backgroundImage.DOFade(0.0f, 0.0f);
        levelTransform.DOScale(0.0f, 0.0f);
        levelTransform.DOLocalMoveY(0.0f, 0.0f);
        titleText.DOFade(0.0f, 0.0f);
        infoText.DOFade(0.0f, 0.0f);

        if (m_Particle_1_Obj != null)
            Destroy(m_Particle_1_Obj);
        if (m_Particle_2_Obj != null)
            Destroy(m_Particle_2_Obj);
    }

    /// <summary>
    /// Moves every renderer in the effect into the panel's sorting layer and the UI layer, and
    /// shifts its order by the panel's Depth. For example, a renderer at order 5 with Depth 100
    /// ends up at 105, keeping the effect's internal layering.
    /// </summary>
    void SetRenderer(string layerName, GameObject obj)
    {
        Renderer rend = obj.GetComponent<Renderer>();
        rend.sortingLayerName = layerName;
        rend.sortingOrder = rend.sortingOrder + Depth;

        obj.layer = LayerMask.NameToLayer("UI");
        // GetComponentsInChildren also returns a renderer on obj itself, so the loop covers the
        // whole hierarchy.
        var rends = obj.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < rends.Length; ++i)
        {
            var rend1 = rends[i];
            rend1.gameObject.layer = LayerMask.NameToLayer("UI");
            rend1.sortingLayerName = layerName;
            rend1.sortingOrder = rend1.sortingOrder + Depth;
        }
    }
    private void OnClick(GameObject obj)
    {
        if (obj == confirmBtn)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.RoomLevelUp);
        }
    }
    #endregion
}
