/*
 * Plays the limit-break success popup for one unit. SetInfo must run before In: it fetches the
 * master tables and reads the unit ID, the display mode and the power from before the break from
 * its arguments, then fills the material icons, the stat panel and the old and new quality names.
 * In resets all visuals through AnimationInit and loads either a flat texture or a Spine skeleton.
 * OnIn then builds one DOTween sequence: a fire burst over each material slot, the fires flying to
 * the centre while the unit's mask fades in, a hit, and finally the result panels sliding in. The
 * tab button skips the sequence, or closes the popup once isShowEnd is set.
 */
using MasterClass;
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;

/// <summary>
/// Popup_LimitBreakSuccess:考核成功(考核動畫)頁面
/// </summary>
public class Popup_LimitBreakSuccess : GamePanel
{
    #region 本頁物件
    /// <summary>
    /// Indexed in parallel with mats_obj and fireRoot_obj, so all three arrays are expected to have
    /// the same length.
    /// </summary>
    public ParticleSystem[] fireEffect_particle;
    public ParticleSystem slash_particle;
    public ParticleSystem levelUp_particle;
    public ParticleSystem hit_particle;
    public GameObject moveEnd_obj;
    public GameObject[] fireRoot_obj;
    public GameObject powerShow_Obj;
    public RawImage unit_image;
    public GameObject power_obj;
    public GameObject attack_obj;
    public GameObject hp_obj;
    public GameObject pDef_obj;
    public GameObject mDef_obj;
    public GameObject state_obj;
    public GameObject updateBoard_obj;
    public GameObject limit_obj;
    public GameObject tabTip_obj;
    public GameObject[] mats_obj;
    public Vector3[] fireRootList;
    public GameObject tab_btn;
    public Image mask_image;
    public Image bg_image;
    public Text tip_text;
    public Text newQuality_text;
    public Text oldQuality_text;
    public SkeletonGraphic spine_Skeleton;
    #endregion

    #region 暫存用物件
    /// <summary>
    /// Rebuilt on every Animation call, and jumped to its end by SkipAnimation.
    /// </summary>
    private Sequence limitBreakSequence;
    private List<GameObject> effectList = new List<GameObject>();
    private Dictionary<string, Char_Quality_Data> quality_data;
    private Dictionary<string, Quality_Disp_Data> quality_disp_data;
    private Dictionary<string, Character_Data> character_data;
    private Dictionary<string, Item_Data> item_data;
    #endregion

    #region INIT
    /// <summary>
    /// Collects the master-data types fetched in SetInfo so that Out can hand them to
    /// ResetMasterData.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    private string unitID = string.Empty;
    private string qualityKey = string.Empty;
    /// <summary>
    /// True shows unit_image as a texture; false shows spine_Skeleton instead. CheckSDUnit and the
    /// sequence both branch on it.
    /// </summary>
    private bool isRawImage = true;
    /// <summary>
    /// Anchored position that unit_image is put back to on every In.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-226, 9);
    #endregion
    /// <summary>
    /// Becomes true only in the sequence's last callback, which also runs when SkipAnimation
    /// completes the sequence. It decides whether a tab click skips or closes.
    /// </summary>
    private bool isShowEnd = false;
    /// <summary>
    /// Power before the limit break; the gain shown is the current power minus this value.
    /// </summary>
    private int beforePower;

    // Use this for initialization
    void Start()
    {
        // Subscribes with +=, so it relies on Start running once per component.
        EventListener.Get(tab_btn).onClick += OnClickFunction;
    }

    public override void In()
    {
        // Clears the previous texture, skeleton and positions before the new unit is loaded.
        AnimationInit();
        if (isRawImage)
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unitID, unit_image);
        else
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(unitID, spine_Skeleton, () =>
            {
                // The skeleton can only be initialised after its asset arrives, so the coroutine
                // is started from the load callback.
                StartCoroutine(WaitUnitSpine());
            });

        // For Spine only the x position is copied, and y is pinned to 0.
        if (isRawImage)
            moveEnd_obj.transform.localPosition = unit_image.transform.localPosition;
        else
            moveEnd_obj.transform.localPosition = new Vector3(spine_Skeleton.transform.localPosition.x, 0, 0);

        unit_image.GetComponent<RectTransform>().anchoredPosition = defaultPosi;
        //先呼叫瀏海橫圖
        MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.wide, unitID.ToString(), unit_image);
        // Called last, after every visual has been reset and loading has started.
        base.In();
    }

    protected override void OnIn()
    {
        Animation();
    }

    protected override void OnOut()
    {
        // Releases the unit's texture and skeleton and hides both, so the next In starts from
        // empty.
        unit_image.texture = null;
        spine_Skeleton.Clear();

        unit_image.transform.SetAlpha(0);
        spine_Skeleton.transform.SetAlpha(0);
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Releases the tables that SetInfo registered in resetList.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        tab_btn.SetActive(false);
        base.Out(action);
    }

    public override void SetInfo(params object[] _data)
    {
        //取得MasterData
        item_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(ENUM.MasterData.item_data, resetList);
        // Each fetch passes resetList, which ties the table to the ResetMasterData call in Out.
        quality_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Quality_Data>>(ENUM.MasterData.char_quality_data, resetList);
        quality_disp_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, resetList);
        character_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(ENUM.MasterData.character_data, resetList);

        // Expected argument layout: [0] unit ID, [1] the raw-image flag, [2] the power before the
        // break, each with the given fallback.
        unitID = Utility.LoadString(_data[0], string.Empty);
        isRawImage = Utility.LoadBool(_data[1], false);
        beforePower = Utility.LoadInt(_data[2], 0);
        // Read from the unit's current quality_lv, which is the level after the break. It is the
        // key into quality_data and quality_disp_data.
        qualityKey = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID).quality_lv.ToString();

        // SetIcon must run after qualityKey and quality_data are set, because it indexes
        // quality_data with that key.
        SetIcon();
        SetStateUI();
        SetInfo();
    }

    IEnumerator WaitUnitSpine()
    {
        spine_Skeleton.Initialize(true);
        // AnimationState stays null until the skeleton has finished initialising, so the idle
        // animation cannot be set before this.
        yield return new WaitUntil(() => spine_Skeleton.AnimationState != null);
        spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
        // Swaps the placeholder image for the skeleton only after the animation is ready.
        unit_image.gameObject.SetActive(false);
        spine_Skeleton.gameObject.SetActive(true);
    }

    private void SetIcon()
    {
        List<string> iconList = new List<string>();
        List<int> iconQuailtyList = new List<int>();

        // Slot order follows the key order of the material dictionary for this quality level.
        foreach (string material_id in quality_data[qualityKey].material.Keys)
        {
            iconList.Add(MonoBehaviourSingleton<DataManager>.Instance.GetItemData(material_id).icon_resource);
            iconQuailtyList.Add(MonoBehaviourSingleton<DataManager>.Instance.GetItemData(material_id).quality);
        }

        // The "breath" item is always appended last. With 3 materials the lists hold 4 entries,
        // and mats_obj must not have more slots than that.
        iconList.Add(MonoBehaviourSingleton<DataManager>.Instance.GetItemData("breath").icon_resource);
        iconQuailtyList.Add(MonoBehaviourSingleton<DataManager>.Instance.GetItemData("breath").quality);

        for (int i = 0; i < mats_obj.Length; i++)
        {
            // The frame sprite name is the base name followed by the item's quality number, for
            // example base + "3".
            mats_obj[i].GetComponent<Image>("Frame_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + iconQuailtyList[i]);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(iconList[i], mats_obj[i].GetComponent<RawImage>("Item_RawImage"));
        }
    }

    /// <summary>
    /// 設定戰力以及屬性面板
    /// </summary>
    private void SetStateUI()
    {
        //取得資料
        MonoBehaviourSingleton<CharacterStatManager>.Instance.Init();
        // Builds a stat snapshot from the unit's current data, so the values shown are the ones
        // after the break.
        CharacterStatManager.Data statData = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(unitID, MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID));
        int power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitID);

        //戰力
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(power_obj, Localization.GetString("036000033"), power.ToString());
        // The power row uses icon suffix "0", while stat rows use their StatType number.
        power_obj.GetComponent<Image>("TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + "0");

        //攻擊力(判斷物攻魔攻)
        if (MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(unitID) == ENUM.CareerType.Physical)
            SetState(ENUM.StatType.p_atk, attack_obj, statData);
        else
            SetState(ENUM.StatType.m_atk, attack_obj, statData);

        //血量
        SetState(ENUM.StatType.hp, hp_obj, statData);
        //物防
        SetState(ENUM.StatType.p_def, pDef_obj, statData);
        //魔抗
        SetState(ENUM.StatType.m_def, mDef_obj, statData);
    }

    /// <summary>
    /// 設定屬性UI
    /// </summary>
    /// <param name="type"></param>
    /// <param name="target"></param>
    /// <param name="data"></param>
    private void SetState(ENUM.StatType type, GameObject target, CharacterStatManager.Data data)
    {
        // Title, value and icon all derive from the StatType's integer value, so the enum
        // numbering must match DataManager's value types and the icon names.
        target.GetComponent<Text>("Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)type) + "：";
        target.GetComponent<Text>("Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)type, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(data, type));
        target.GetComponent<Image>("TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + ((int)type));
    }

    //設定名稱與Lv
    private void SetInfo()
    {
        //Remark
        tip_text.text = Localization.GetString("036000151");
        //New
        string key = qualityKey;
        // The new quality line takes its colour and star count from the current quality key.
        string color = quality_disp_data[key].color;
        int starNum = quality_disp_data[key].quality_star;
        // A star count of 2 gives " + 2" after the name; 0 gives no suffix.
        string starStr = starNum > 0 ? " + " + starNum : string.Empty;
        newQuality_text.text = Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).name) + starStr;
        newQuality_text.color = color.HexToColor();
        //Old
        int preKey = int.Parse(key) - 1;
        // The old quality is the numeric key minus one, so "5" reads entry "4". The key must parse
        // as an int and the previous entry must exist.
        color = quality_disp_data[preKey.ToString()].color;
        starNum = quality_disp_data[preKey.ToString()].quality_star;
        starStr = starNum > 0 ? " + " + starNum : string.Empty;
        oldQuality_text.text = Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).name) + starStr;
        oldQuality_text.color = color.HexToColor();
    }

    /// <summary>
    /// 動畫
    /// </summary>
    private void Animation()
    {
        // Kill(false) stops any earlier run without firing its remaining callbacks, so a new run
        // cannot inherit a stale isShowEnd or button state.
        limitBreakSequence.Kill(false);
        // Timeline with 4 slots: a 0.5 s mask fade, then fires start at 0, 0.75, 1.5 and 2.25 s
        // and finish by 3.25 s, inside the 3.5 s wait. Moves start at 0, 0.5, 1.0 and 1.5 s and
        // take 1.25 s each, so the last ends at 2.75 s, inside the 4 s wait.
        limitBreakSequence = DOTween.Sequence();

        // Both closing fade tweens write to this one captured variable.
        float alpha = 0f;

        // Prepended so that the unit shows at time zero, ahead of everything else in the sequence.
        limitBreakSequence.PrependCallback(() =>
        {
            if (isRawImage)
            {
                //顯示角色:
                unit_image.color = Color.white;
                unit_image.gameObject.SetActive(true);
            }
            else
            {
                spine_Skeleton.color = Color.white;
                spine_Skeleton.gameObject.SetActive(true);
            }
        })
        .Append(mask_image.DOColor(new Color(0, 0, 0, 0.5f), 0.5f))
        .AppendCallback(() =>
        {
            //Loop「火團1、火團2、火團3、火團4」
            ShowFires();
        })
        .AppendInterval(3.5f)
        .AppendCallback(() =>
        {
            // 大火團分別朝中間飛去
            MoveFireEffect();
        })
        .AppendInterval(4f)
        .AppendCallback(() =>
        {
            // The hit sets the mask that MoveFireEffect faded in back to zero alpha.
            hit_particle.Play();
            CheckSDUnit().SetAlpha(0);
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_ic03");
        })
        .Append(bg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0, 221), 0.25f).SetEase(Ease.OutBack))
        .Join(bg_image.DOFade(0.8f, 0.25f))
        .AppendCallback(() =>
        {
            //戰鬥力動畫
            powerShow_Obj.GetComponent<PowerUpShow>().ShowPower(beforePower, (MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitID) - beforePower));
        })
        .Join(limit_obj.GetComponent<RectTransform>().DOLocalMoveX(0, 0.25f).SetEase(Ease.OutBack))
        .Join(state_obj.GetComponent<RectTransform>().DOLocalMoveX(390.5f, 0.25f).SetEase(Ease.OutBack))
        .Join(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f).OnUpdate(() =>
        {
            // Keeps the limit panel's alpha in step with its slide from x 1000 to 0.
            limit_obj.transform.SetAlpha(alpha);
        }))
        .Join(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f).OnUpdate(() =>
        {
            state_obj.transform.SetAlpha(alpha);
        }))
        .AppendCallback(() =>
        {
            // The final step arms the tab button to close the popup instead of skipping.
            tab_btn.SetActive(true);
            tabTip_obj.SetActive(true);
            isShowEnd = true;
        });
    }

    private void ShowFires()
    {
        // Starts one coroutine per slot; each one delays itself according to its index.
        for (int i = 0; i < mats_obj.Length; i++)
            StartCoroutine(PlayFireEffect(i));
    }

    private void MoveFireEffect()
    {
        // Both durations are 1 s; speed2 becomes the move time and speed the rotation time.
        float speed = 1f;
        float speed2 = 1f;
        for (int i = 0; i < mats_obj.Length; i++)
            StartCoroutine(MoveFireEffect(i, speed2, speed));
    }

    IEnumerator PlayFireEffect(int index)
    {
        // Staggers the fires 0.75 s apart: index 2 starts at 1.5 s.
        yield return new WaitForSeconds(index * 0.75f);
        float alpha = 1f;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_fi01");
        fireEffect_particle[index].Play();

        // Fades the material slot from 1 to 0 over 1 s while its fire plays.
        DOTween.To(() => alpha, x => alpha = x, 0, 1f).OnUpdate(() =>
        {
            mats_obj[index].transform.transform.SetAlpha(alpha);
        });
    }

    IEnumerator MoveFireEffect(int index, float moveSpeed, float rotSpeed)
    {
        // Staggers the flights 0.5 s apart.
        yield return new WaitForSeconds(index * 0.5f);

        // Each fire raises the mask by one quarter: index 2 fades it from 0.5 to 0.75, so four
        // fires reach full alpha.
        float alpha = index * 0.25f;
        // Reparented so that spinning the root carries the fire around. AnimationInit puts it back
        // under its slot.
        fireEffect_particle[index].transform.SetParent(fireRoot_obj[index].transform);

        Sequence rotSequence = DOTween.Sequence();
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_fi05");
        // The fire reaches the root's centre in the same time the root turns 360 degrees.
        rotSequence.Append(fireEffect_particle[index].GetComponent<RectTransform>().DOLocalMove(new Vector3(0, 0, 0), moveSpeed))
        .Join(fireRoot_obj[index].GetComponent<RectTransform>().DORotate(new Vector3(0, 0, 360), rotSpeed, RotateMode.FastBeyond360))
        .AppendCallback(() =>
        {
            // When each fire arrives, its particle stops and the shared slash and level-up effects
            // replay.
            fireEffect_particle[index].Stop();
            slash_particle.Play();
            levelUp_particle.Play();
        })
        .Append(DOTween.To(() => alpha, x => alpha = x, (index + 1) * 0.25f, 0.25f).OnUpdate(() =>
        {
            CheckSDUnit().SetAlpha(alpha);
        }));
    }

    private Transform CheckSDUnit()
    {
        // Returns the Mask_Image child of whichever display is in use, so mask fades follow the
        // display mode.
        if (isRawImage)
            return unit_image.gameObject.GetComponent<Transform>("Mask_Image");
        else
            return spine_Skeleton.gameObject.GetComponent<Transform>("Mask_Image");
    }

    /// <summary>
    /// 跳過動畫直接顯示。
    /// </summary>
    private void SkipAnimation()
    {
        // Complete(true) jumps to the end and fires every callback, which sets isShowEnd and shows
        // the tab button. StopAllCoroutines halts fires and flights that have not started yet.
        limitBreakSequence.Complete(true);
        StopAllCoroutines();
        // Hides the fires and slots that the skipped sequence would have faded out.
        for (int i = 0; i < fireEffect_particle.Length; i++)
        {
            fireEffect_particle[i].gameObject.SetActive(false);
            mats_obj[i].SetActive(false);
        }
    }

    private void AnimationInit()
    {
        effectList.Clear();
        unit_image.texture = null;
        spine_Skeleton.Clear();

        unit_image.color = new Color(1, 1, 1, 0);
        spine_Skeleton.color = new Color(1, 1, 1, 0);

        unit_image.gameObject.SetActive(false);
        spine_Skeleton.gameObject.SetActive(false);

        // Parks both result panels off-screen; the sequence slides them to 0 and 390.5.
        limit_obj.transform.localPosition = new Vector3(1000, 0, 0);
        state_obj.transform.localPosition = new Vector3(-1000, 0, 0);

        for (int i = 0; i < mats_obj.Length; i++)
        {
            // Undoes the previous run's 360-degree spin and reparenting, so the fires start from
            // their slots again.
            fireRoot_obj[i].transform.localRotation = Quaternion.identity;
            mats_obj[i].transform.transform.SetAlpha(1);

            fireEffect_particle[i].transform.SetParent(mats_obj[i].transform);
            fireEffect_particle[i].transform.localPosition = Vector3.zero;
        }
        tabTip_obj.SetActive(false);
        // The background starts collapsed and transparent; the sequence grows it to (0, 221) at
        // 0.8 alpha.
        bg_image.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        bg_image.color = new Color(1, 1, 1, 0);
        isShowEnd = false;

        CheckSDUnit().SetAlpha(0);

        for (int i = 0; i < fireEffect_particle.Length; i++)
        {
            fireEffect_particle[i].gameObject.SetActive(true);
            mats_obj[i].SetActive(true);
        }

        // The button stays hidden while an EventManager event is playing, so the player can
        // neither skip nor close then.
        tab_btn.SetActive(!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying);
    }

    //點擊功能
    private void OnClickFunction(GameObject btn)
    {
        if (btn == tab_btn)
        {
            // After the show ends a click notifies the forging panel and closes. Before that it
            // only skips, and only when no event is playing.
            if (isShowEnd)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Confirm);

                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).charLimitBreak.OnLimitbreakShowEnd();
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.LimitBreakSuccess);
            }
            else if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
            {
                SkipAnimation();
            }
        }
    }

}
