/*
 * Plays a staged "quality up" animation for one piece of equipment and then shows its new stat
 * line and the change in unit power. SetInfo runs first: it stores the unit ID and the power
 * before the upgrade, and it builds a working copy of the equipment one quality level lower, so
 * the icon starts out in its old state. In() resets every animated object to its start pose, and
 * OnIn starts a DOTween sequence of three hammer strikes. The sequence's last callbacks raise the
 * copy's quality level and show the power gain. The tab button then either skips the running
 * sequence or, once the show has ended, tells the upgrade board it is done and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using ElneRo;
using ENUM;
using CLASS;
using MasterClass;

/// <summary>
/// class of equip quality up show
/// </summary>
public class Popup_EquipQualityUp : GamePanel
{
    /// <summary>
    /// Main equipment panel, looked up in SetInfo; its master tables supply the quality colours and
    /// the equipment names and value types.
    /// </summary>
    Equip_Main mEquip_Main;


    public GameObject center_obj;
    public GameObject leftBoard_obj;
    public GameObject rightBoard_obj;
    public GameObject tabTip_obj;
    public GameObject tab_btn;
    public Image mask_image;
    public Image bg_image;
    public Text qualityUpTip_text;
    public Text name_text;
    public Text state_text;
    public ParticleSystem hammerPunch_Particle;
    public ParticleSystem equipexpo_Paritcle;
    public Image hammer_Image;
    public Image itemMask_Image;
    public EquipControl equip_control;
    /// <summary>
    /// Working copy of the equipment that the popup draws; its quality_level starts one below the
    /// value passed in and is raised by the animation.
    /// </summary>
    private EquipInfo equip_info;
    /// <summary>
    /// Set once the sequence has finished or been skipped; it decides whether a tab click closes
    /// the popup or skips the animation.
    /// </summary>
    private bool isShowEnd;
    private string unitID = string.Empty;

    public GameObject powerShow_Obj;
    public Text limitBreak_Tip_Text;

    /// <summary>
    /// The hammer starts off to the right at hammerOriPosi, and every strike returns it to
    /// hammerFinalPosi or moves it 20 units up and right of that point.
    /// </summary>
    Vector3 hammerOriPosi = new Vector3(600, -250, 0);
    Vector3 hammerFinalPosi = new Vector3(280, -240, 0);
    /// <summary>
    /// Unit power recorded before the upgrade; the gain shown at the end is the current power minus
    /// this value.
    /// </summary>
    private int beforePower;

    public Sequence m_Sequence;

    void OnDisable() {

    }



        void Start()
    {
        EventListener.Get(tab_btn).onClick = OnClickFunction;

        Utility.GetComponent<Text>(tabTip_obj, "Text").text = Localization.GetString("009000028");

        limitBreak_Tip_Text.text = Localization.GetString("036000151");
        qualityUpTip_text.text = Localization.GetString("016000067");
    }

	#region VIRTUAL FUNCTION

    /// <summary>
    /// The tab button is hidden before the base class runs its exit, so it cannot be clicked while
    /// the popup leaves.
    /// </summary>
    public override void Out(UnityAction action = null)
	{
        tab_btn.SetActive(false);
		base.Out(action);
	}

	/// <summary>
	/// Everything is reset before the base entry runs, so a reused popup never shows the pose left
	/// by its last animation.
	/// </summary>
	public override void In()
	{
        ResetAll();
		base.In();
	}

    /// <summary>
    /// Boards are made active here but stay off screen, at the x positions ResetAll gave them,
    /// until the end of the sequence slides them in.
    /// </summary>
    protected override void OnIn()
    {
        rightBoard_obj.SetActive(true);
        leftBoard_obj.SetActive(true);
        QualityUpAnimation();
    }

    /// <summary>
    /// Expected layout of _data: [0] unit ID, [1] the EquipInfo after the upgrade, [2] unit power
    /// before the upgrade.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        mEquip_Main = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main);

        unitID = Utility.LoadString(_data[0], string.Empty);
        EquipInfo tempInfo = (EquipInfo)_data[1];

        beforePower = Utility.LoadInt(_data[2], 0);

        // Only the quality level changes in the copy: if the passed info has quality 3, the popup
        // first shows quality 2, and the final animation callback raises it back to 3.
        equip_info = new EquipInfo(   tempInfo.charID,
                                      tempInfo.type, 
                                      tempInfo.name, 
                                      tempInfo.level, 
                                      tempInfo.quality_level - 1, 
                                      tempInfo.star_level, 
                                      tempInfo.exp, 
                                      tempInfo.pic_name  );

        equip_control.SetEquip(equip_info);
        // SetState adds one to the copy's lowered quality, so the stat text already shows the
        // upgraded value; the name colour in SetName uses the lowered quality.
        SetState();
        SetName();
    }
        

	#endregion

    #region ANIMATION

    void QualityUpAnimation()
    {
        // A new sequence is built on each show and kept in m_Sequence so a tab click can complete
        // it early.
        m_Sequence = DOTween.Sequence();
        // The mask darkens to 50% alpha, then the hammer fades in, swings and strikes three times.
        // After the first strike the item mask rises to 0.25 alpha and after the second to 0.65;
        // with the third it fades to full white while the hammer fades out. Each Join runs
        // alongside the Append before it.
        m_Sequence
        .Append(mask_image.DOColor(new Color(0, 0, 0, 0.5f), 0.25f))
        .Append(hammer_Image.DOColor(new Color(1, 1, 1, 1), 0.5f))
        .Join(hammer_Image.transform.DOLocalMove(hammerFinalPosi, 0.5f).SetEase(Ease.OutExpo))
        .Join(hammer_Image.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.5f).SetEase(Ease.OutExpo))
        .Join(hammer_Image.transform.DORotate(new Vector3(0f, 0f, -100), 0.5f, RotateMode.Fast).SetEase(Ease.Linear))
        .Append(hammer_Image.transform.DORotate(new Vector3(0f, 0f, -140), 0.25f, RotateMode.Fast).SetEase(Ease.Linear))
        .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x + 20, hammerFinalPosi.y + 20, hammerFinalPosi.z), 0.25f).SetEase(Ease.Linear))
        .Join(hammer_Image.transform.DOScale(new Vector3(1.8f, 1.8f, 1), 0.25f).SetEase(Ease.Linear))
        .Append(hammer_Image.transform.DORotate(new Vector3(0f, 0f, -60), 0.3f, RotateMode.Fast).SetEase(Ease.InExpo))
        .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
        .AppendCallback(delegate ()
        {
            // Impact of the first strike: a sound plus the hammer particle, followed by a quick
            // pulse of the equipment to 1.5 scale and back to 1.3.
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_qu");
            hammerPunch_Particle.Play();
        })
        .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.05f).SetEase(Ease.Linear))
        .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.1f).SetEase(Ease.Linear))
        .Append(itemMask_Image.DOColor(new Color(1, 1, 1, 0.25f), 0.15f))
        .Append(hammer_Image.transform.DORotate(new Vector3(0f, 0f, -120), 0.25f, RotateMode.Fast).SetEase(Ease.Linear))
        .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.25f).SetEase(Ease.Linear))
        .Join(hammer_Image.transform.DOScale(new Vector3(1.8f, 1.8f, 1), 0.25f).SetEase(Ease.Linear))
        .Append(hammer_Image.transform.DORotate(new Vector3(0f, 0f, -60), 0.3f, RotateMode.Fast).SetEase(Ease.InExpo))
        .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
        .AppendCallback(delegate ()
        {
            // Second strike, using the same impact and pulse as the first.
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_qu");
            hammerPunch_Particle.Play();
        })
        .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.05f).SetEase(Ease.Linear))
        .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.1f).SetEase(Ease.Linear))
        .Append(itemMask_Image.DOColor(new Color(1, 1, 1, 0.65f), 0.15f))
        .Append(hammer_Image.transform.DORotate(new Vector3(0f, 0f, -120), 0.25f, RotateMode.Fast).SetEase(Ease.Linear))
        .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.25f).SetEase(Ease.Linear))
        .Join(hammer_Image.transform.DOScale(new Vector3(1.8f, 1.8f, 1), 0.25f).SetEase(Ease.Linear))
        .Append(hammer_Image.transform.DORotate(new Vector3(0f, 0f, -60), 0.3f, RotateMode.Fast).SetEase(Ease.InExpo))
        .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
        .AppendCallback(delegate ()
        {
            // Third and last strike; after it the mask goes fully opaque to hide the icon change.
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_qu");
            hammerPunch_Particle.Play();
        })
        .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.05f).SetEase(Ease.Linear))
        .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.1f).SetEase(Ease.Linear))
        .Append(hammer_Image.transform.DORotate(new Vector3(0f, 0f, -100), 0.4f, RotateMode.Fast).SetEase(Ease.Linear))
        .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
        .Join(hammer_Image.transform.DOScale(new Vector3(1.8f, 1.8f, 1), 0.4f).SetEase(Ease.Linear))
        .Append(itemMask_Image.DOColor(new Color(1, 1, 1, 1), 1.0f))
        .Join(hammer_Image.DOColor(new Color(1, 1, 1, 0), 1.0f))
        .AppendCallback(delegate ()
        {
            // The quality level is raised while the mask is opaque, then the mask is cleared so
            // the new icon appears at once.
            equip_info.quality_level++;
            equip_control.SetEquip(equip_info);
            itemMask_Image.color = new Color(1, 1, 1, 0);
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_un01");
            equipexpo_Paritcle.Play();

            // ShowPower gets the old power and the gain; for example, 1200 before and 1350 now
            // gives a gain of 150.
            powerShow_Obj.GetComponent<PowerUpShow>().ShowPower(beforePower, MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitID) - beforePower);
        })
        .Append(bg_image.rectTransform.DOSizeDelta(new Vector2(0, 220), 0.3f, true).SetEase(Ease.OutExpo))
        .Append(rightBoard_obj.transform.DOLocalMove(new Vector3(600, -100, 0), 0.25f, true).SetEase(Ease.OutExpo))
        .Append(leftBoard_obj.transform.DOLocalMove(new Vector3(-600, 0, 0), 0.25f, true).SetEase(Ease.OutExpo))
        .AppendCallback(delegate ()
        {
            // Runs last, after the background grows to a height of 220 and the boards slide in;
            // only now does a tab click close the popup.
            tab_btn.SetActive(true);
            isShowEnd = true;
            tabTip_obj.SetActive(true);
        });
    }

    #endregion

    #region STATE

    // 裝備名稱顯示
    void SetName() 
    {
        // Both lookups index the master dictionaries directly, with the quality number and the
        // name key from DataManager as keys.
        string colorString = mEquip_Main.master_QualityDisp[equip_info.quality_level.ToString()].color;
        Equip_Data name = mEquip_Main.master_Equip[MonoBehaviourSingleton<DataManager>.Instance.GetEquipName(unitID, equip_info.type, equip_info.star_level)];

        name_text.text = Localization.GetString(name.name);
        name_text.color = Utility.HexToColor(colorString);
    }

    // 裝備名稱 caption + 裝備實際數值
    void SetState()
    {
        // The format gives the value type label, then the value wrapped in a green rich-text
        // colour tag.
        string skillStr = "{0} + <color=#8CFA7EFF>{1}</color>";
        string equipName = equip_info.name;

        // 非 Main Stat
        if ((int)equip_info.type < 4)
        {
            // Types numbered below 4 read an integer from StatValue; the others read a float from
            // MSStatValue. Both are given the raised quality level so that they show the stat
            // after the upgrade.
            state_text.text = string.Format(skillStr, MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(mEquip_Main.master_Equip[equipName].value_type),
                MonoBehaviourSingleton<DataManager>.Instance.GetValueString(mEquip_Main.master_Equip[equipName].value_type, Utility.LoadInt(MonoBehaviourSingleton<EquipStatManager>.Instance.StatValue(equipName, equip_info.level, equip_info.star_level, equip_info.quality_level + 1, StatType.none), 0)));
        }
        else
        {
            state_text.text = string.Format(skillStr, MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(mEquip_Main.master_Equip[equipName].value_type),
                MonoBehaviourSingleton<DataManager>.Instance.GetValueString(mEquip_Main.master_Equip[equipName].value_type, Utility.LoadFloat(MonoBehaviourSingleton<EquipStatManager>.Instance.MSStatValue(equipName, equip_info.level, equip_info.star_level, equip_info.quality_level + 1, StatType.none), 0f)));
        }
    }

    #endregion
    #region CLICK FUNCTION

    // 點擊效果
    void OnClickFunction(GameObject btn)
    {
		if (btn == tab_btn) 
		{
            // Once the show has ended, the upgrade board is told through DoneForQualityUpShow
            // before the popup closes.
            if (isShowEnd)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Confirm);
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).equipUpgrade.DoneForQualityUpShow();
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.EquipQualityUp);
            }
            else 
            {
                // Skipping is blocked while EventManager reports an event is playing.
                // Complete(true) jumps the sequence to its end and fires the remaining callbacks,
                // so the quality increase and power display still happen.
                if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
                {
                    m_Sequence.Complete(true);
                    isShowEnd = true;
                    itemMask_Image.color = new Color(1, 1, 1, 0);
                    tabTip_obj.SetActive(true);
                }
            }
		}
    }

    #endregion



    // 重置各物件資訊
    void ResetAll()
	{
        // Puts the hammer back at its start point, unscaled, turned to -170 degrees and invisible,
        // and collapses the background to zero height.
        isShowEnd = false;

        itemMask_Image.color = new Color(1, 1, 1, 0);
        hammer_Image.transform.localPosition = hammerOriPosi;
        hammer_Image.transform.localScale = new Vector3(1, 1, 1);
        hammer_Image.transform.eulerAngles = new Vector3(0, 0, -170);
        hammer_Image.color = new Color(1, 1, 1, 0);
        bg_image.rectTransform.sizeDelta = new Vector2(bg_image.rectTransform.sizeDelta.x, 0);
        // Boards are parked 2000 units to each side so they start out of view.
        leftBoard_obj.transform.localPosition = new Vector3(-2000, 0, 0);
        rightBoard_obj.transform.localPosition = new Vector3(2000, 0, 0);
        tabTip_obj.SetActive(false);
        rightBoard_obj.SetActive(false);
        leftBoard_obj.SetActive(false);
        // The tab button is shown at the start only when no event is playing, which also prevents
        // skipping during an event.
        tab_btn.SetActive(!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying);
    }

}
