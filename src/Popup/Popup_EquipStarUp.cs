/*
 * Plays the star-up celebration for an equipment piece. SetInfo copies the passed EquipInfo, keeps
 * its star level in fakeStarCount and gives equip_control a copy with zero stars, then fills the
 * name and stat text for the new level. OnIn builds one DOTween sequence that spawns the stars,
 * fades in a spinning star over the last slot, shows the power change, slides in the boards and
 * finally enables the close tap. A tap before the end completes the sequence at once; a tap after
 * it tells the equipment upgrade panel the show is done and closes the popup. Out returns the
 * pooled stars.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using DG.Tweening;
using CLASS;
using MasterClass;
using System.Collections.Generic;
public class Popup_EquipStarUp : GamePanel {
    private Equip_Main mEquip_Main;
    /// <summary>
    /// Pool tag shared by CreateStar, which spawns into starList, and Out, which despawns that same
    /// list.
    /// </summary>
    private readonly string STAR_ITEM_TAG = "STAR_ITEM_TAG_EquipStarUp";
    /// <summary>
    /// Overwritten by SetInfo with the new star level. The last star is indexed as fakeStarCount -
    /// 1, so it must be at least 1 before the animation runs.
    /// </summary>
    public int fakeStarCount = 4;
    public GameObject starOneSlot_obj;
    private List<GameObject> starList = new List<GameObject>();
    public GameObject center_obj;
    public GameObject tempCenter_obj;
    public GameObject leftBoard_obj;
    public GameObject rightBoard_obj;
    public GameObject tabTip_obj;
    public GameObject tab_btn;
    public Image mask_image;
    public Image bg_image;
    public Image lightEffect1_image;
    public Image lightEffect2_image;
    public Image tempStar_image;
    public Text StarUpTip_text;
    public Text StateUpTip_text;
    public Text name_text;
    public Text state_text;
    private Sequence starUpSequence;
    public ParticleSystem starUp_particle;
    public EquipControl equip_control;
    private EquipInfo equip_info;

    public float lightEffectRotSpeed;
    public float lightEffectScaleSpeed;

    public float lightEffect2RotSpeed;
    public float lightEffect2ScaleSpeed;

    public float tempStarAlphaSpeed;
    public float tempStarRotSpeed;
    public float tempstarScaleSpeed;

    public float subLightEffect1ScaleSpeed;
    public Vector3 subLightEffect1Scale;

    public float closeDelayTime;
    public float shakeSpeed;
    public float bgScaleSpeed;
    private string unitID = string.Empty;

    /// <summary>
    /// Cleared by AnimationInit and set by the sequence's last callback; it decides whether a tap
    /// skips or closes.
    /// </summary>
    private bool isShowEnd = false;

    public GameObject powerShow_Obj;
    /// <summary>
    /// Power before the upgrade. The popup shows current power minus this value, e.g. 1200 before
    /// and 1350 now gives 150.
    /// </summary>
    private int beforePower = 0;

    public override void Out(UnityEngine.Events.UnityAction action = null) {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAR_ITEM_TAG, starList);
        // Hiding the tab first stops taps from skipping or closing again while the popup leaves.
        tab_btn.SetActive(false);
        base.Out(action);
    }

    void Start() {
        EventListener.Get(tab_btn).onClick = OnClickFunction;
        tabTip_obj.GetComponent<Text>("Text").text = Localization.GetString("009000028");
        StarUpTip_text.text = Localization.GetString("016000066");
        StateUpTip_text.text = Localization.GetString("016000067");
    }

    public override void In() {
        // While EventManager is playing, the tab stays hidden so the player cannot skip or close
        // the show.
        tab_btn.SetActive(!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying);
        base.In();
    }

    protected override void OnIn() {
        StarUpAnimation();
    }

    /// <summary>
    /// Expects _data as [unit id, EquipInfo, power before]. Building a new EquipInfo keeps the
    /// star_level reset below from touching the caller's object. fakeStarCount must be set before
    /// SetState and SetName, which both read it.
    /// </summary>
    public override void SetInfo(params System.Object[] _data) {
        mEquip_Main = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main);
        unitID = Utility.LoadString(_data[0], string.Empty);
        EquipInfo _temp = (EquipInfo)_data[1];
        beforePower = Utility.LoadInt(_data[2], 0);
        equip_info = new EquipInfo(_temp.charID, _temp.type, _temp.name, _temp.level, _temp.quality_level, _temp.star_level, _temp.exp, _temp.pic_name);
        fakeStarCount = equip_info.star_level;
        equip_info.star_level = 0;
        equip_control.SetEquip(equip_info);
        SetState();
        SetName();
    }

    private void OnClickFunction(GameObject btn) {
        if (btn == tab_btn) {
            if (isShowEnd) {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Confirm);
                // The upgrade panel is notified before the popup is closed.
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).equipUpgrade.DoneForStarUpShow();
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EquipStarUp);
            } else {
                if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying) {
                    SkipAnimation();
                }
            }
        }

    }

    private void StarUpAnimation() {
        float tempStarAlpha = 0;
        float boardAlpha = 0;

        // The light sequences loop forever (SetLoops(-1)), so tweens from an earlier opening are
        // killed by target first, or a second set would stack on the same images.
        DOTween.Kill(lightEffect1_image);
        DOTween.Kill(lightEffect2_image);
        Sequence lightSequence1 = DOTween.Sequence().SetTarget(lightEffect1_image);
        // Each loop turns light 1 from 0 to 180 degrees while scaling to 1.6, then from 180 to 360
        // while scaling to 1.8.
        lightSequence1.Append(lightEffect1_image.transform.DORotate(new Vector3(0, 0, 180), lightEffectRotSpeed, RotateMode.FastBeyond360)
        .SetEase(Ease.Linear)).Join(lightEffect1_image.transform.DOScale(new Vector3(1.6f, 1.6f, 1), lightEffectScaleSpeed))
        .Append(lightEffect1_image.transform.DORotate(new Vector3(0, 0, 360), lightEffectRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
        .Join(lightEffect1_image.transform.DOScale(new Vector3(1.8f, 1.8f, 1), lightEffectScaleSpeed)).SetLoops(-1);

        Sequence lightSequence2 = DOTween.Sequence().SetTarget(lightEffect2_image);
        lightSequence2.Append(lightEffect2_image.transform.DORotate(new Vector3(0, 0, 720), lightEffect2RotSpeed, RotateMode.FastBeyond360)
        .SetEase(Ease.Linear)).SetLoops(-1);

        // Kill(true) completes the previous sequence before it is replaced, so its callbacks have
        // already run.
        starUpSequence.Kill(true);
        starUpSequence = DOTween.Sequence();
        // Running CreateStar and AnimationInit as the first callback resets the scene at the start
        // of every new sequence.
        starUpSequence.PrependCallback(() => { CreateStar(); AnimationInit(); })
        .Append(mask_image.DOColor(new Color(0, 0, 0, 0.5f), 0.5f))
        .Append(lightEffect2_image.transform.DOScale(new Vector3(3, 3, 0), lightEffect2ScaleSpeed))
        .AppendInterval(0.5f).AppendCallback(() => {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ph_sw09");
            // The temp star is parented to the last star only to take its position. Moving it back
            // to tempCenter with Unity's default world-position-stays keeps it over that star.
            tempStar_image.transform.SetParent(starList[fakeStarCount - 1].transform);
            tempStar_image.transform.localPosition = Vector3.zero;
            tempStar_image.transform.SetParent(tempCenter_obj.transform);
        })
        .Append(DOTween.To(() => tempStarAlpha, x => tempStarAlpha = x, 1, tempStarAlphaSpeed)
        .OnUpdate(() => tempStar_image.transform.SetAlpha(tempStarAlpha)))
        .Join(tempStar_image.transform.DORotate(new Vector3(0, 0, 360), tempStarRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
        .Join(tempStar_image.transform.DOScale(new Vector3(0.85f, 0.85f, 0), tempstarScaleSpeed)).AppendCallback(() => {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_stu01");
            // ShowPower receives the old power and the gain, which is current power minus
            // beforePower.
            powerShow_Obj.GetComponent<PowerUpShow>().ShowPower(beforePower, MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitID) - beforePower, false);
        })
        .Append(leftBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(421, 0.25f, false).SetEase(Ease.OutBack))
        .Join(rightBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(-959, 0.25f, false).SetEase(Ease.OutBack))
        .Join(DOTween.To(() => boardAlpha, x => boardAlpha = x, 1, 0.25f)
        .OnUpdate(() => leftBoard_obj.transform.SetAlpha(boardAlpha)))
        .Join(DOTween.To(() => boardAlpha, x => boardAlpha = x, 1, 0.25f)
        .OnUpdate(() => rightBoard_obj.transform.SetAlpha(boardAlpha)))
        .InsertCallback(closeDelayTime, () => CloseLight())
        .AppendCallback(() =>{ tab_btn.SetActive(true); tabTip_obj.SetActive(true); isShowEnd = true;  });
    }

    /// <summary>
    /// Complete(true) jumps to the end and fires all remaining callbacks, including CloseLight and
    /// the one that sets isShowEnd. Light 2 is hidden because CloseLight has just started its own
    /// scale tween.
    /// </summary>
    private void SkipAnimation() {
        starUpSequence.Complete(true);
        lightEffect2_image.gameObject.SetActive(false);
    }

    /// <summary>
    /// Spawns fakeStarCount stars and makes only the last one transparent; CloseLight reveals it.
    /// For 3 stars, indices 0 to 2 are created and index 2 starts hidden.
    /// </summary>
    private void CreateStar() {
        for (int i = 0; i < fakeStarCount; i++) {
            GameObject _star = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(STAR_ITEM_TAG, starOneSlot_obj, this.starList);
            _star.SetActive(true);

            if(i == fakeStarCount - 1) {
                _star.GetComponent<Image>("Star_Image").color = new Color(1, 1, 1, 0);
            }
        }
    }

    private void SetName() {
        string color = mEquip_Main.master_QualityDisp[equip_info.quality_level.ToString()].color;
        // The equipment name is looked up for the new star level (fakeStarCount), not the zeroed
        // copy.
        Equip_Data _temp = mEquip_Main.master_Equip[MonoBehaviourSingleton<DataManager>.Instance.GetEquipName(unitID, equip_info.type, fakeStarCount)];
        name_text.text = Localization.GetString(_temp.name);
        name_text.color = color.HexToColor();
    }

    private void SetState() {
        // Renders as "<stat name> + <value>" with the value in green.
        string temp = "{0} + <color=#8CFA7EFF>{1}</color>";
        string equipName = equip_info.name;
        // Types below tool use StatValue read as an int; the rest use MSStatValue read as a float.
        if(equip_info.type < ENUM.EquipType.tool) { 
            state_text.text = string.Format(temp,
                MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(mEquip_Main.master_Equip[equipName].value_type),
                MonoBehaviourSingleton<DataManager>.Instance.GetValueString(mEquip_Main.master_Equip[equipName].value_type, MonoBehaviourSingleton<EquipStatManager>.Instance.StatValue(equipName, equip_info.level, fakeStarCount, equip_info.quality_level).LoadInt()));
        }
        else {
            state_text.text = string.Format(temp,
                MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(mEquip_Main.master_Equip[equipName].value_type),
                MonoBehaviourSingleton<DataManager>.Instance.GetValueString(mEquip_Main.master_Equip[equipName].value_type, MonoBehaviourSingleton<EquipStatManager>.Instance.MSStatValue(equipName, equip_info.level, fakeStarCount, equip_info.quality_level).LoadFloat()));
        }
    }
        
    /// <summary>
    /// Ends the reveal: shows the last star, and moves light 2 under that star's "Light" child,
    /// growing it from zero to subLightEffect1Scale. It also plays particles, shakes the center and
    /// grows the background height from 0 to 221.
    /// </summary>
    private void CloseLight() {
        starList[fakeStarCount - 1].GetComponent<Image>("Star_Image").color = new Color(1, 1, 1, 1);
        tempStar_image.gameObject.SetActive(false);
        lightEffect1_image.gameObject.SetActive(false);
        lightEffect2_image.transform.SetParent(starList[fakeStarCount - 1].GetGameObject("Light").transform);
        lightEffect2_image.transform.localScale = Vector3.zero;
        lightEffect2_image.transform.localPosition = Vector3.zero;
        lightEffect2_image.transform.DOScale(subLightEffect1Scale, subLightEffect1ScaleSpeed);
        starUp_particle.Play();
        center_obj.transform.DOShakePosition(shakeSpeed, 10, 10);
        bg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0, 221), bgScaleSpeed, false).SetEase(Ease.OutBack);

    }

    /// <summary>
    /// Restores the start state for every play, because CloseLight and the sequence leave objects
    /// moved, reparented, scaled or hidden.
    /// </summary>
    private void AnimationInit() {
        // The mask starts white and the sequence then tweens it to 50% black.
        mask_image.color = Color.white;
        leftBoard_obj.transform.localPosition = new Vector3(-1000, -12.5f, 0);
        rightBoard_obj.transform.localPosition = new Vector3(0, 0, 0);
        bg_image.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        lightEffect1_image.gameObject.SetActive(true);
        lightEffect2_image.gameObject.SetActive(true);
        lightEffect2_image.transform.localScale = Vector3.zero;
        lightEffect2_image.transform.SetParent(center_obj.transform);
        // Puts light 2 back under center_obj at a fixed draw-order position after CloseLight moved
        // it onto a star.
        lightEffect2_image.transform.SetSiblingIndex(3);
        lightEffect2_image.transform.localPosition = new Vector3(0.5f, 4, 0);
        tempStar_image.transform.SetParent(tempCenter_obj.transform);
        tempStar_image.transform.localPosition = Vector3.zero;
        tempStar_image.color = new Color(1, 1, 1, 0);
        tempStar_image.transform.localScale = new Vector3(4, 4, 1);
        tempStar_image.gameObject.SetActive(true);
        tabTip_obj.SetActive(false);
        isShowEnd = false;
    }

}
