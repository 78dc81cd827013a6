/*
 * Shows the VIP level-up popup: an animated banner for the new level and a list of the perks that
 * level grants. SetInfo loads the VIP master tables, registering them in m_ResetList, reads the
 * level from its first argument, and spawns one pooled text row per perk. When the panel comes in,
 * OnIn runs VipUpAnimation. That function spawns eight light rays, rebuilds the three DOTween
 * sequences through AnimationInit, and plays a chained intro. The intro ends by starting the
 * middle light loop, activating the perk rows, showing the bottom area and requesting the player's
 * VIP status. OnOut returns pooled objects and kills every sequence, and Out releases the master
 * data before the base class closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using CLASS;
using ENUM;
using MasterClass;

public class Popup_VipUp : GamePanel
{
    //======================================
    const float LENTH = 2500f;
    //======================================

    [Header("物件")]
    [SerializeField]
    public GameObject lightOneSlot_obj, infoOneSlot_obj;
    [SerializeField]
    public GameObject[] lanterns_obj;
    [SerializeField]
    public GameObject lightRoot_obj, top_obj, bottom_obj, exit_btn, goto_btn;
    [SerializeField]
    public RectTransform middle_Rect, topLight_Rect, botLight_Rect;
    [SerializeField]
    public Image frame_image, shine_image, vip_image, mask_image;
    [SerializeField]
    public Image[] arrows_image;
    [SerializeField]
    public ParticleSystem paper_particle;
    [SerializeField]
    public Text vipLevel_text, tip_text;

    //======================================
    int vipLevel;
    /// <summary>
    /// Master tables keyed by string id; the level number is used as a key through
    /// vipLevel.ToString().
    /// </summary>
    Dictionary<string, Vip_Pack_Data> m_VipPackData;
    Dictionary<string, Vip_Info_Data> m_VipInfoData;
    Dictionary<string, Vip_Data> m_VipData;
    Vip_Pack_Data vip_pack_data;
    Vip_Data vip_data;

    /// <summary>
    /// Pool tags that keep perk rows and light rays in separate pools.
    /// </summary>
    readonly string INFO_ITEM_TAG = "INFO_ITEM_TAG";
    readonly string LIGHT_ITEM_TAG = "LIGHT_ITEM_TAG";

    List<GameObject> lightList = new List<GameObject>();
    List<GameObject> infoList = new List<GameObject>();

    /// <summary>
    /// Lantern rotations captured in SetInfo, before AnimationInit tilts the lanterns, so the intro
    /// can put them back when it starts.
    /// </summary>
    Quaternion lanternsRot1 = new Quaternion();
    Quaternion lanternsRot2 = new Quaternion();

    //=======================================
    Sequence lightSequence;
    /// <summary>
    /// Looping sweep of the two middle lights, started once the intro ends.
    /// </summary>
    Sequence m_LightSequence;
    /// <summary>
    /// The one-shot intro chain, which a mask click can complete early.
    /// </summary>
    Sequence vipUpSequence;

    /// <summary>
    /// Collects the master data fetched in SetInfo so Out can release exactly those tables.
    /// </summary>
    List<MasterData> m_ResetList = new List<MasterData>();

    /// <summary>
    /// All of these values are tween durations in seconds, except arrowMove and topMove, which are
    /// local-position targets.
    /// </summary>
    public float textAlphaSpeed;
    public float frameScaleSpeed;
    public float arrowMoveSpeed;
    public float arrowAlphaSpeed;
    public float arrowScaleSpeed;
    public float arrowMove;
    public float topMove;
    public float shineMoveSpeed;
    public float lightRotSpeed;
    public float lightAlphaSpeed;
    public float lanternsRotSpeed;
    public float lanternsAlphaSpeed;
    public float topMoveSpeed;
    //======================================
    #region Function

    #region Main   
    void Start()
    {        
        EventListener.Get(exit_btn).onClick = OnClickFunction;        
        EventListener.Get(goto_btn).onClick = OnClickFunction;
        Utility.GetComponent<Text>(exit_btn, "Btn_Text").text = Localization.GetString("016000069");
        Utility.GetComponent<Text>(goto_btn, "Btn_Text").text = Localization.GetString("016000008");

        tip_text.text = Localization.GetString("016000072");
    }

    public override void In()
    {
        base.In();
    }

    protected override void OnIn()
    {
        VipUpAnimation();
    }

    public override void SetInfo(params object[] _data)
    {
        m_VipPackData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Vip_Pack_Data>>(MasterData.vip_pack_data, m_ResetList);
        m_VipInfoData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Vip_Info_Data>>(MasterData.vip_info_data, m_ResetList);
        m_VipData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Vip_Data>>(MasterData.vip_data, m_ResetList);

        // _data[0] must hold the VIP level. A level that has no entry in the vip_pack_data table
        // makes the dictionary lookup throw.
        vipLevel = Utility.LoadInt(_data[0]);
        vip_pack_data = m_VipPackData[vipLevel.ToString()];

        // Needs at least two lanterns; these rotations are read again by the intro's first
        // callback.
        lanternsRot1 = lanterns_obj[0].transform.localRotation;
        lanternsRot2 = lanterns_obj[1].transform.localRotation;

        CreateInfo();
    }

    protected override void OnOut()
    {
        //=====================================
        PoolManager.Instance.DespawnList(INFO_ITEM_TAG, infoList);
        PoolManager.Instance.DespawnList(LIGHT_ITEM_TAG, lightList);

        // Completes and kills all three sequences so no looping tween keeps running on the hidden
        // panel.
        m_LightSequence.Kill(true);
        lightSequence.Kill(true);
        vipUpSequence.Kill(true);
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Releases the master data before the base close runs.
        MasterDataManager.Instance.ResetMasterData(m_ResetList);

        base.Out(action);
    }
    #endregion

    #region CreateInfo
    void CreateInfo()
    {
        // The level is padded to two digits, so level 5 shows as "05".
        vipLevel_text.text = Localization.GetString("036000045") + " " + vipLevel.ToString("00");
        // Returns rows from any earlier SetInfo first, so calling it again doesn't duplicate the
        // list.
        PoolManager.Instance.DespawnList(INFO_ITEM_TAG, infoList);
        for (int i = 0; i < vip_pack_data.v_func_id.Length; i++)
        {
            // v_func_01 is skipped, so it never gets a row.
            if(vip_pack_data.v_func_id[i] != "v_func_01")
            {
                // Rows are not activated here; OpenInfo turns them on after the intro.
                GameObject obj = PoolManager.Instance.SpawnInList(INFO_ITEM_TAG, infoOneSlot_obj, infoList);
                Vip_Info_Data info_Data = m_VipInfoData[vip_pack_data.v_func_id[i]];
                vip_data = m_VipData[vipLevel.ToString()];

                // These four params get their text with no number. Every other param has an int
                // field with the same name read from vip_data by reflection-style lookup and
                // formatted into the localized text.
                if(info_Data.param_id == "arena_skip_battle" || info_Data.param_id == "stage_raid_count" || info_Data.param_id == "elite_raid_count" || info_Data.param_id == "char_lv_btn")
                {
                    obj.GetComponent<Text>().text = ElneRo.Localization.GetString(info_Data.text);
                }
                else
                {
                    obj.GetComponent<Text>().text = ElneRo.Localization.GetString(info_Data.text, Utility.GetValue<int>(vip_data, info_Data.param_id));
                }                                   
            }
        }
    }
    #endregion

    #region VipUpAnimation
    void VipUpAnimation()
    {
        float textAlpha = 0;
        float arrowFadeOutAlpha = 1;
        float lightAlpha = 0;
        float lanternAlpha = 0;
        // Rays and sequences must be rebuilt before anything is appended, because AnimationInit
        // replaces the three sequence objects.
        CreateLight();
        AnimationInit();

        // Standalone tween that fades the VIP badge and level text from 0 to 1, running alongside
        // the intro chain.
        DOTween.To(() => textAlpha, x => textAlpha = x, 1, textAlphaSpeed)
            .OnUpdate(() =>
            {
                SetTextAlpha(textAlpha);
            });

        lightSequence.Append(lightRoot_obj.transform.DORotate(new Vector3(0, 0, 360), lightRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
                    .SetLoops(-1);


        // Runs as the sequence starts: it resets the frame width and places the arrows at ±258
        // with zero scale, overriding AnimationInit's zero positions. It also restores the saved
        // lantern rotations and plays the level-up sound.
        vipUpSequence.PrependCallback(() =>
        {
            frame_image.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 84);
            arrows_image[0].transform.localPosition = new Vector3(258, 0, 0);
            arrows_image[1].transform.localPosition = new Vector3(-258, 0, 0);
            arrows_image[0].transform.localScale = new Vector3(0, 0, 1);
            arrows_image[1].transform.localScale = new Vector3(0, 0, 1);
            shine_image.transform.localPosition = new Vector3(-434, 0, 0);

            lanterns_obj[0].transform.localRotation = lanternsRot1;
            lanterns_obj[1].transform.localRotation = lanternsRot2;
            
            AudioManager.Instance.PlayEffect("sys_sh_vip");
        })
            .Append(frame_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(767f, 84), frameScaleSpeed).SetEase(Ease.InQuint))
            .AppendCallback(() =>
            {
                paper_particle.Play();
            })
            .Append(arrows_image[0].transform.DOLocalMoveX(arrowMove, arrowMoveSpeed).SetEase(Ease.OutQuint))
                .Join(arrows_image[0].transform.DOScale(new Vector3(-1.5f, 1.5f), arrowScaleSpeed).SetEase(Ease.OutQuint))
                .Join(DOTween.To(() => arrowFadeOutAlpha, x => arrowFadeOutAlpha = x, 0, arrowAlphaSpeed)
                    .OnUpdate(() =>
                    {
                        SetArrowAlpha(arrowFadeOutAlpha);
                    }))
            .Join(arrows_image[1].transform.DOLocalMoveX(-arrowMove, arrowMoveSpeed).SetEase(Ease.OutQuint))
                .Join(arrows_image[1].transform.DOScale(new Vector3(1.5f, 1.5f), arrowScaleSpeed).SetEase(Ease.OutQuint))
            .Join(shine_image.transform.DOLocalMoveX(438, shineMoveSpeed))
                .Join(DOTween.To(() => lightAlpha, x => lightAlpha = x, 1, lightAlphaSpeed)
                    .OnUpdate(() =>
                    {
                        Utility.SetAlpha(lightRoot_obj.transform, lightAlpha);
                    }))
                .Join(lanterns_obj[0].transform.DORotate(new Vector3(0, 0, 0), lanternsRotSpeed))
                .Join(lanterns_obj[1].transform.DORotate(new Vector3(0, 0, 0), lanternsRotSpeed))
                .Join(DOTween.To(() => lanternAlpha, x => lanternAlpha = x, 1, lanternsAlphaSpeed)
                    .OnUpdate(() =>
                    {
                        SetLanternAlpha(lanternAlpha);
                    })).AppendInterval(0.25f)
            .Append(top_obj.transform.DOLocalMoveY(topMove, topMoveSpeed).SetEase(Ease.OutBack))
            .Append(middle_Rect.DOSizeDelta(new Vector2(LENTH, 433), 0.25f).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                MiddleLightAnimation();
                OpenInfo();
                bottom_obj.SetActive(true);
                GameAPI.Instance.Player_Vip_Status();
            });
    }
    #endregion
    #region MiddleLightAnimation
    void MiddleLightAnimation()
    {
        // Each loop, the top light crosses from -LENTH to LENTH in 1 s while the bottom light goes
        // from LENTH to -LENTH. Both then snap back instantly, are set to alpha 0, and wait 3 s.
        m_LightSequence.Append(topLight_Rect.DOAnchorPosX(LENTH, 1))
                        .Join(botLight_Rect.DOAnchorPosX(-LENTH, 1))
                        .Append(topLight_Rect.DOAnchorPosX(0, 0))
                        .Join(botLight_Rect.DOAnchorPosX(LENTH, 0))                        
                        .AppendCallback(() =>
                        {
                            Utility.SetAlpha(topLight_Rect.transform, 0);
                            Utility.SetAlpha(botLight_Rect.transform, 0);
                        })
                        .AppendInterval(3)
                        .SetLoops(-1);
    }
    #endregion
    #region OpenInfo
    void OpenInfo()
    {
        for (int i = 0; i < infoList.Count; i++)
        {
            infoList[i].SetActive(true);
        }
    }
    #endregion

    #region CreateLight 光環
    void CreateLight()
    {
        float rot = 0;
        PoolManager.Instance.DespawnList(LIGHT_ITEM_TAG, lightList);
        // Eight rays spaced 45° apart cover a full circle (0, 45, … 315). They start at alpha 0
        // and are faded in through lightRoot_obj by the intro.
        for (int i = 0; i < 8; i++)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(LIGHT_ITEM_TAG, lightOneSlot_obj, lightList);
            obj.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            obj.transform.localEulerAngles = new Vector3(0, 0, rot); rot += 45;
            obj.SetActive(true);
        }
    }
    #endregion
    #region VIP相關
    void SetTextAlpha(float value)
    {
        // RGB stays fixed while only alpha follows the tween, so the gradient goes from a yellow
        // top to a red-orange bottom.
        vip_image.color = new Color(1, 1, 1, value);
        vipLevel_text.GetComponent<BetterOutline>().effectColor = new Color(0, 0, 0, value);
        vipLevel_text.GetComponent<TextGradient>().topColor = new Color(254 / 255f, 238 / 255f, 5 / 255f, value);
        vipLevel_text.GetComponent<TextGradient>().bottomColor = new Color(236 / 255f, 64 / 255f, 14 / 255f, value);
    }
    void SetArrowAlpha(float value)
    {
        Utility.SetAlpha(arrows_image[0].transform, value);
        Utility.SetAlpha(arrows_image[1].transform, value);
    }
    void SetLanternAlpha(float value)
    {
        Utility.SetAlpha(lanterns_obj[0].transform, value);
        Utility.SetAlpha(lanterns_obj[1].transform, value);
    }
    #endregion
    #region AnimationInit
    void AnimationInit()
    {
        // Each sequence is killed with completion before being recreated; otherwise an old looping
        // tween would keep driving the same transforms.
        lightSequence.Kill(true);
        lightRoot_obj.transform.localRotation = new Quaternion(0, 0, 0, 0);
        lightSequence = DOTween.Sequence();

        m_LightSequence.Kill(true);
        Utility.SetAlpha(topLight_Rect.transform, 1);
        Utility.SetAlpha(botLight_Rect.transform, 1);
        // Starting the lights at ±LENTH puts them at the far ends of the band, where
        // MiddleLightAnimation expects them.
        topLight_Rect.GetComponent<RectTransform>().anchoredPosition = new Vector3(-LENTH, 10, 0);
        botLight_Rect.GetComponent<RectTransform>().anchoredPosition = new Vector3(LENTH, -10, 0);
        m_LightSequence = DOTween.Sequence();

        vipUpSequence.Kill(true);
        frame_image.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 84);
        arrows_image[0].transform.localPosition = Vector3.zero;
        arrows_image[0].transform.localScale = Vector3.zero;
        arrows_image[1].transform.localPosition = Vector3.zero;
        arrows_image[1].transform.localScale = Vector3.zero;
        shine_image.transform.localPosition = new Vector3(-434, 0, 0);
        SetLanternAlpha(0);
        // Tilts the lanterns in opposite directions. The intro's first callback replaces these
        // rotations with the ones saved in SetInfo.
        lanterns_obj[0].transform.localRotation = new Quaternion(0, 0, 0.2f, 1);
        lanterns_obj[1].transform.localRotation = new Quaternion(0, 0, -0.2f, 1);
        middle_Rect.sizeDelta = new Vector2(0, 433);
        top_obj.transform.localPosition = Vector3.zero;
        // Bottom buttons stay hidden until the intro's final callback.
        bottom_obj.SetActive(false);
        vipUpSequence = DOTween.Sequence();
    }
    #endregion

    #region ButtonOnClick
    void OnClickFunction(GameObject btn)
    {
        // The exit button gets the close sound, and every other click gets the common sound.
        string se = btn == exit_btn ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(se);

        if (btn == exit_btn)
        {
            PanelManager.Instance.ClosePopPanel(PopPanelType.VipUp);
        }
        else if (btn == goto_btn)
        {
            // The IAP main panel must already exist, because its script is fetched to switch its
            // page before this popup closes.
            PanelManager.Instance.GetPanelScript<IAP_Main>(GamePanelType.IAP, PanelType.Main).ChangePage();
            PanelManager.Instance.ClosePopPanel(PopPanelType.VipUp);
        }
        else if (btn == mask_image.gameObject)
        {
            // A mask click skips the intro by jumping vipUpSequence to its end, and does nothing
            // once the intro has finished.
            if (vipUpSequence.IsPlaying())
            {
                vipUpSequence.Complete();
            }
        }
    }

    #endregion

    #endregion
}
