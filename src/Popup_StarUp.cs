/*
 * Plays the celebration popup shown after a character's star level rises, then lets the player
 * close it. SetInfo must run first: it reads the unit by ID, records an optional close callback
 * and the pre-upgrade power, spawns the star row, and fills the name, fragment icon and stat rows.
 * In resets every animated object through AnimationInit. OnIn then picks one of two DOTween
 * timelines by star level: a five-star path driven by the inspector durations, or a path for
 * levels above five with fixed timings. Both timelines end by showing the tab button and sending a
 * Player_Unit request whose callback marks the show as finished, after which a tab click closes
 * the popup. Out and OnOut return pooled stars, release master data and restore moved objects.
 */
using DG.Tweening;
using ENUM;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_StarUp : GamePanel
{
    public GameObject starOneSlot_obj;
    public GameObject fragBoard_obj;
    public GameObject lightRoot_obj;
    public GameObject frag_obj;
    public GameObject center_obj;
    public GameObject leftBoard_obj;
    public GameObject rightBoard_obj;
    public GameObject tabTip_obj;
    public GameObject power_obj;
    public GameObject attack_obj;
    public GameObject hp_obj;
    public GameObject pDef_obj;
    public GameObject mDef_obj;
    public GameObject tab_btn;
    public Image lightEffect1_image;
    public Image lightEffect2_image;
    public Image star_image;
    public Image mask_image;
    public Image bg_image;
    public Image expBar_image;
    public Image shine_image;
    public Image line_image;
    public Text name_text;
    public Text tip_text;
    public ParticleSystem starUp_particle;

    /// <summary>
    /// Main five-star timeline, kept in a field so SkipAnimation can complete it and Out can kill
    /// it.
    /// </summary>
    Sequence starUpSequence;
    /// <summary>
    /// Holds the pulsing of lightEffect1_image built by LightAnimation; StarUpAnimation recreates
    /// it on every run.
    /// </summary>
    Sequence lightSequence;
    /// <summary>
    /// Scale-up burst of lightEffect2_image started by SubLightAnimation; it is a different
    /// sequence from lightSequence despite the similar name.
    /// </summary>
    Sequence light_Sequence;

    public float lightEffectRotSpeed;  //特效旋转動畫所耗時間
    public float lightEffectScaleSpeed;//特效放大動畫所耗時間
    public float lightEffect2RotSpeed;  //特效2旋轉動畫所耗時間
    public float lightEffect2ScaleSpeed;//特效2放大動畫所耗時間
    public float lightEffect2NewScaleSpeed;//新增特效2放大動畫所耗時間
    public float barValueSpeed;   //EXP條動畫所耗時間
    public float fragAlphaSpeed;  //碎片透明度變化動畫所耗時間
    public float starMoveSpeed;   //星星移動動畫所耗時間
    public float starRotSpeed;    //星星旋轉動畫所耗時間
    public float starScaleSpeed;  //星星放大動畫所耗時間
    public float fragBoardAlphaSpeed; //碎片框透明度變化動畫所耗時間
    public float bgScaleSpeed;        //背景放大動畫所耗時間
    public float lightEffect3ScaleSpeed; //特效3放大動畫所耗時間
    /// <summary>
    /// Unlike the other durations, this is used as an absolute time offset: InsertCallback places
    /// SetParticle this many seconds from the start of starUpSequence, wherever the surrounding
    /// tweens sit.
    /// </summary>
    public float particleSpeed; //粒子動畫所耗時間
    public float lineMoveSpeed; //光條移動動畫所耗時間
    public float lineAlphaSpeed; //光條透明度變化動畫所耗時間

    /// <summary>
    /// False until the Player_Unit callback arrives; it decides whether a tab click skips the
    /// animation or closes the popup. AnimationInit sets it back to false on each In.
    /// </summary>
    private bool isShowEnd;
    /// <summary>
    /// Optional callback taken from SetInfo's second argument; OnOut invokes it once and clears it.
    /// </summary>
    private UnityAction onOutAction;
    /// <summary>
    /// Pool tag under which star slots are spawned into starList and returned in Out.
    /// </summary>
    private readonly string STAR_ITEM_TAG = "STAR_ITEM_TAG_CharStarUp";
    private List<GameObject> starList = new List<GameObject>();
    /// <summary>
    /// SetInfo overwrites this with the unit's real star level, and CreateStar then clamps it to 5,
    /// so after CreateStar it equals the number of star slots shown.
    /// </summary>
    public int fakeStarCount = 4;
    /// <summary>
    /// String form of the unit's quality level, used as the key into the quality display table in
    /// SetName.
    /// </summary>
    private string qualityKey = string.Empty;
    public GameObject powerShow_Obj;

    private Dictionary<string, MasterClass.Char_Intimacy_Data> char_intimacy_data;
    private Dictionary<string, MasterClass.Item_Data> item_data;
    private string unitID = string.Empty;
    /// <summary>
    /// Every master table fetched by this popup registers into this list; Out passes it to
    /// ResetMasterData.
    /// </summary>
    private List<MasterData> resetList = new List<MasterData>();
    /// <summary>
    /// Combat power before the upgrade, from SetInfo's third argument; ShowPower receives it
    /// together with the difference to the current power.
    /// </summary>
    private int beforePower;

    public ParticleSystem six_star_big_break_particle;
    public ParticleSystem six_star_open_particle;
    public GameObject sixStarFragObj;
    public Image sixStarBarImage;
    public Image sixStarLightRuneImage;
    public Image animationStarImage;
    public GameObject circleImageObj;
    public GameObject sixStarBoardObj;
    public GameObject fiveStarBoardObj;
    public GameObject diskObj;
    public Image diamondImage;
    public GameObject diskNodeObj;
    public GameObject animationStarNodeObj;
    /// <summary>
    /// Index in starList of the last special star, whose WhiteStar_Image is shown and then faded in
    /// the special timeline; -1 means no star was marked.
    /// </summary>
    private int whiteStarIndex = -1;

    /// <summary>
    /// Returns star slots to the pool, clears the fragment frame sprite, finishes and kills the
    /// five-star timeline, and releases the master data gathered in resetList before the base close
    /// runs.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        PoolManager.Instance.DespawnList(STAR_ITEM_TAG, starList);
        Utility.GetComponent<Image>(frag_obj, "Frame_Image").sprite = null;
        starUpSequence.Kill(true);
        MasterDataManager.Instance.ResetMasterData(resetList);
        tab_btn.SetActive(false);
        base.Out(action);
    }

    /// <summary>
    /// Wires the tab button to OnClickFunction and sets its localized tip text once for the
    /// lifetime of the component.
    /// </summary>
    private void Start()
    {
        EventListener.Get(tab_btn).onClick = OnClickFunction;
        Utility.GetComponent<Text>(tabTip_obj, "Text").text = Localization.GetString("009000028");
    }

    /// <summary>
    /// AnimationInit runs before base.In, so every animated object is back in its start pose before
    /// OnIn chooses a timeline.
    /// </summary>
    public override void In()
    {
        Canvas canvas = GetComponent<Canvas>();
        AnimationInit();
        base.In();
    }

    /// <summary>
    /// Undoes the special path's changes: restores the faded images, re-enables shine and fragment,
    /// and moves the disk and animation star back under their nodes with their original position,
    /// scale and normal star sprite.
    /// </summary>
    protected override void OnOut()
    {
        whiteStarIndex = -1;
        fiveStarBoardObj.SetActive(false);
        sixStarBoardObj.SetActive(false);
        Utility.SetAlpha(sixStarBarImage.transform, 1);
        Utility.SetAlpha(sixStarLightRuneImage.transform, 1);
        Utility.SetAlpha(diamondImage.transform, 1);
        shine_image.gameObject.SetActive(true);
        sixStarFragObj.SetActive(true);
        diskObj.transform.SetParent(diskNodeObj.transform);
        diskObj.transform.localPosition = new Vector3(0, 8, 0);
        diskObj.transform.localScale = Vector3.one;
        animationStarImage.sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_STAR_SPRITE_NAME);
        animationStarImage.transform.SetParent(animationStarNodeObj.transform);
        animationStarImage.transform.localPosition = Vector3.zero;
        animationStarImage.transform.localScale = Vector3.one;
        circleImageObj.SetActive(false);
        circleImageObj.transform.localScale = new Vector3(1.8f, 1.8f, 1);
        // Cleared after the call so a later close does not fire the same callback again.
        if (onOutAction != null)
        {
            onOutAction();
        }
        onOutAction = null;
    }

    /// <summary>
    /// Star levels above 5 take the special timeline, and 5 or below take StarUpAnimation. The
    /// level is read again from DataManager rather than from fakeStarCount, which CreateStar has
    /// already clamped to 5.
    /// </summary>
    protected override void OnIn()
    {
        if(DataManager.Instance.GetUnitData(unitID).star_lv > 5)
        {
            SpecialStarUpAnimation();
        }
        else
        {
            StarUpAnimation();
        }
    }

    /// <summary>
    /// Expects at least the unit ID in _data[0]. When more items are passed, _data[1] is the close
    /// callback and _data[2] is the power before the upgrade.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        // Both lookups add their table to resetList so Out can release them.
        char_intimacy_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Intimacy_Data>>(MasterData.char_intimacy_data, resetList);
        item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(MasterData.item_data, resetList);
        unitID = Utility.LoadString(_data[0]);
        if (_data.Length > 1)
        {
            onOutAction = (UnityAction)_data[1];
            beforePower = Utility.LoadInt(_data[2]);
        }
        // The raw star_lv is stored here before CreateStar, which derives the special star count
        // from it and then clamps it.
        fakeStarCount = DataManager.Instance.GetUnitData(unitID).star_lv;
        qualityKey = DataManager.Instance.GetUnitData(unitID).quality_lv.ToString();
        // CreateStar needs fakeStarCount and unitID, and SetName needs qualityKey; all three are
        // set above.
        CreateStar();
        SetIcon();
        SetStateUI();
        SetName();
    }

    #region  動畫
    //淡入轉呼吸特效動畫
    private void LightAnimation()
    {
        // Rotates lightEffect1 half a turn while scaling to 0.9, then on to a full turn while
        // scaling to 0.8. FastBeyond360 lets the second rotation continue past 180 instead of
        // taking the shortest path back.
        lightSequence.Append(lightEffect1_image.transform.DORotate(new Vector3(0, 0, 180), lightEffectRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
            //放大
            .Join(lightEffect1_image.transform.DOScale(new Vector3(0.9f, 0.9f, 1), lightEffectScaleSpeed))
            .Append(lightEffect1_image.transform.DORotate(new Vector3(0, 0, 360), lightEffectRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
            .Join(lightEffect1_image.transform.DOScale(new Vector3(0.8f, 0.8f, 1), lightEffectScaleSpeed))
        .AppendCallback(() =>
        {
            // Calls this method again, which appends another round to the same lightSequence field
            // instead of using SetLoops.
            LightAnimation();
        });

    }

    /// <summary>
    /// Special timeline with fixed timings. It darkens the mask, hides the fragment, and fades the
    /// bar, rune and diamond over one second. It then swaps the centre star to the special sprite
    /// and flies it forward, opens the circle and shows the power gain. Finally it slides in the
    /// stat boards and fades the line and the white star.
    /// </summary>
    private void SpecialStarUpAnimation()
    {
        // Kept only in a local, so SkipAnimation and Out, which act on the three Sequence fields,
        // do not reach this sequence.
        var seq = DOTween.Sequence();
        float alpha = 1f;
        float lineAlpha = 1f;
        float whiteStarAlpha = 1f;
        float boardAlpha = 0f;
        sixStarBoardObj.SetActive(true);

        // PrependCallback runs at time zero, before the mask tween starts.
        seq.PrependCallback(() =>
          {
              shine_image.gameObject.SetActive(false);
              six_star_big_break_particle.Play();
          })
    // mask 改暗
    .Append(mask_image.DOColor(new Color(0, 0, 0, 0.5f), 0.5f))
    .AppendCallback(() =>
    {
        sixStarFragObj.SetActive(false);
    })
    .Append(DOTween.To(() => alpha,
                          (x) =>
                          {
                              // alpha tweens from 1 to 0 over one second, and the OnUpdate applies
                              // the same value to all three images so they fade together.
                              alpha = x;
                          }, 0, 1).SetEase(Ease.OutCubic)
                      .OnUpdate(() =>
                      {
                          Utility.SetAlpha(sixStarBarImage.transform, alpha);
                          Utility.SetAlpha(sixStarLightRuneImage.transform, alpha);
                          Utility.SetAlpha(diamondImage.transform, alpha);
                      }))
    .AppendInterval(1f)
    .AppendCallback(() =>
    {
        // Moves the disk and star out of the board to the board's parent. As first sibling the
        // disk draws behind the other children; as last sibling the star draws on top.
        diskObj.transform.SetParent(sixStarBoardObj.transform.parent);
        diskObj.transform.SetAsFirstSibling();
        animationStarImage.sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_STAR_SPECIAL_SPRITE_NAME);
        animationStarImage.transform.SetParent(sixStarBoardObj.transform.parent);
        animationStarImage.transform.SetAsLastSibling();
    })
    .AppendInterval(0.4f)
    .Append(bg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0, 221), 0.4f).SetEase(Ease.OutBack))
    .Join(animationStarImage.transform.DOMove(new Vector3(0, 0, 100), 0.4f).SetEase(Ease.InCubic))
    .Join(animationStarImage.transform.DOLocalRotate(new Vector3(0, 0, 360), 0.4f, RotateMode.FastBeyond360).SetEase(Ease.Linear))
    .Join(animationStarImage.transform.DOScale(new Vector3(3, 3, 1), 0.4f))
    .AppendInterval(0.2f).AppendCallback(() =>
     {
         // Fires 0.2 s after the star's 0.4 s flight, scaling and spin end.
         six_star_open_particle.Play();
     })
    .AppendInterval(0.2f)
    .AppendCallback(() =>
     {
         // Starts endless tweens on the circle that this sequence does not own; OnOut hides the
         // circle and resets its scale to 1.8.
         CircleAnimation();
     }).AppendInterval(0.1f) 
    .AppendCallback(() =>
    {
        // Passes the old power and the gain: for example, 1200 before and 1350 now gives
        // ShowPower(1200, 150). The following 3-second interval holds this on screen before the
        // boards enter.
        powerShow_Obj.GetComponent<PowerUpShow>().ShowPower(beforePower, MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitID) - beforePower);
    }).AppendInterval(3)//切版

    //新增角色資訊
    .Append(leftBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(390f, 0.25f).SetEase(Ease.OutBack))
    .Join(rightBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(-962, 0.25f).SetEase(Ease.OutBack))
    .Join(DOTween.To(() => boardAlpha,
                          (x) =>
                          {
                              // Both board tweens write the same local boardAlpha, but they share
                              // start, end and duration, so on each frame they agree on a value
                              // between 0 and 1.
                              boardAlpha = x;
                          }, 1, 0.25f)
                      .OnUpdate(() =>
                      {
                          Utility.SetAlpha(leftBoard_obj.transform, boardAlpha);
                      }))
    .Join(DOTween.To(() => boardAlpha,
                          (x) =>
                          {
                              boardAlpha = x;
                          }, 1, 0.25f)
                      .OnUpdate(() =>
                      {
                          Utility.SetAlpha(rightBoard_obj.transform, boardAlpha);
                      }))
    .AppendInterval(0.5f)
    .Append(line_image.GetComponent<RectTransform>().DOLocalMoveX(-250, lineMoveSpeed))
    .Join(DOTween.To(() => lineAlpha,
                      (x) =>
                      {
                          // Here the line fades over a fixed 1 second while moving to x = -250;
                          // the five-star path instead uses lineAlphaSpeed and x = 250.
                          lineAlpha = x;
                      }, 0, 1)
                  .OnUpdate(() =>
                  {
                      SetLine(lineAlpha);
                  }))
    .Join(DOTween.To(() => whiteStarAlpha,
                      (x) =>
                      {
                          whiteStarAlpha = x;
                      }, 0, 0.4f).SetEase(Ease.OutCubic)
                  .OnUpdate(() =>
                  {
                      // Uses whiteStarIndex, set by CreateStar, to find which star slot carries
                      // the white overlay.
                      Utility.SetAlpha(starList[whiteStarIndex].transform.Find("WhiteStar_Image"), whiteStarAlpha);
                  })).AppendCallback(() =>
                  {
                      // Final step. The tip is shown right away, but isShowEnd turns true only in
                      // OnStarUpPlayerUnit, so until that response arrives a tab click still goes
                      // to SkipAnimation.
                      tab_btn.SetActive(true);
                      MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit(OnStarUpPlayerUnit, true, null);
                      tabTip_obj.SetActive(true);
                  });
    }

    /// <summary>
    /// Both tweens loop forever: the scale yoyos between the current scale and 2 every second, and
    /// the rotation makes a full linear turn every 4 seconds.
    /// </summary>
    private void CircleAnimation()
    {
        circleImageObj.SetActive(true);
        circleImageObj.transform.DOScale(2f, 1f).SetLoops(-1, LoopType.Yoyo);
        circleImageObj.transform.DOLocalRotate(new Vector3(0, 0, 360), 4f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
    }

    /// <summary>
    /// Five-star timeline. It first starts two ambient light effects outside starUpSequence. The
    /// main sequence then darkens the screen, drains the exp bar, shrinks the second light and
    /// flies the star to the centre spot. After that it bursts particles, grows the background,
    /// shows the power gain, slides in the boards and fades the line.
    /// </summary>
    void StarUpAnimation()
    {
        float value = 1.0f;
        float effectAlpha = 1f;
        float fragAlpha = 1f;
        float lineAlpha = 1f;
        float boardAlpha = 0f;
        fiveStarBoardObj.SetActive(true);

        // Kill(true) completes the old pulse before killing it. A fresh sequence is needed because
        // LightAnimation appends to whatever lightSequence holds.
        lightSequence.Kill(true);
        lightSequence = DOTween.Sequence();
        LightAnimation();

        // The endless rotation below is tagged with lightEffect2_image as its target, so this kill
        // by target removes the previous run's loop before a new one starts.
        DOTween.Kill(lightEffect2_image);
        var seq = DOTween.Sequence().SetTarget(lightEffect2_image);
        // Turns 720 degrees every lightEffect2RotSpeed seconds, repeated without end.
        seq.Append(lightEffect2_image.transform.DORotate(new Vector3(0, 0, 720), lightEffect2RotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear)).SetLoops(-1);

        // Rebuilt from scratch on every In, so a second play does not add onto the previous
        // timeline.
        starUpSequence.Kill(true);
        starUpSequence = DOTween.Sequence();
        starUpSequence.PrependCallback(() =>
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_awa02");
        })
        .Append(mask_image.DOColor(new Color(0, 0, 0, 0.5f), 0.5f)).InsertCallback(.75f, () =>
        {
            // InsertCallback uses absolute time: SubLightAnimation starts 0.75 s from the
            // beginning, which is 0.25 s after the 0.5 s mask tween ends.
            SubLightAnimation();
        })
        .Append(DOTween.To(() => value,
                          (x) =>
                          {
                              // value goes from 1 to 0 over barValueSpeed and is copied into the
                              // exp bar's fillAmount, which empties the bar.
                              value = x;
                          }, 0f, barValueSpeed).OnUpdate(() =>
                          {
                              SetExpBar(value);
                          }))
        .Join(DOTween.To(() => effectAlpha,
                          (x) =>
                          {
                              effectAlpha = x;
                          }, 0f, fragAlphaSpeed).OnUpdate(() =>
                          {
                              Utility.SetAlpha(lightEffect1_image.transform, value);
                          }))
        .Append(lightEffect2_image.transform.DOScale(new Vector3(0, 0, 1), lightEffect2NewScaleSpeed).SetEase(Ease.InBack))
        .AppendInterval(0.5f).AppendCallback(() =>
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_ef11");
            // Places lightEffect2 under center_obj at (-29, -8) with zero scale. The star is then
            // reparented there and flies to the same local point, where lightEffect2 later scales
            // up to 1.5 around it.
            lightEffect2_image.transform.SetParent(center_obj.transform);
            lightEffect2_image.transform.localPosition = new Vector3(-29, -8, 0);
            lightEffect2_image.transform.localScale = new Vector3(0, 0, 1);
            star_image.transform.SetParent(center_obj.transform);
        })
        .Append(star_image.transform.DOLocalMove(new Vector3(-29, -8, 0), starMoveSpeed)) //星星移動...
        .Join(star_image.transform.DORotate(new Vector3(0, 0, 1080), starRotSpeed, RotateMode.FastBeyond360))   //星星旋轉...
        .Join(star_image.transform.DOScale(new Vector3(2.1f, 2.1f, 1f), starScaleSpeed)) //星星放大...
        .Join(DOTween.To(() => fragAlpha,
                          (x) =>
                          {
                              // Fades the fragment board from 1 to 0 while the star travels, spins
                              // three full turns and grows to 2.1.
                              fragAlpha = x;
                          }, 0f, fragBoardAlphaSpeed).OnUpdate(() =>
                          {
                              Utility.SetAlpha(fragBoard_obj.transform, fragAlpha);
                          }))
        .InsertCallback(particleSpeed, () =>
        {
            //顯示星制程爆發的粒子效果
            SetParticle();
        })
        .Append(bg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0, 221), bgScaleSpeed).SetEase(Ease.OutBack))
        .Join(lightEffect2_image.transform.DOScale(new Vector3(1.5f, 1.5f, 1F), lightEffect3ScaleSpeed))
        .AppendInterval(0.1f).AppendCallback(() =>
        {
            // Shows the power change once the background has opened; the arguments work as in the
            // special path.
            powerShow_Obj.GetComponent<PowerUpShow>().ShowPower(beforePower, MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitID) - beforePower);
        }).AppendInterval(3)//切版

        //新增角色資訊
        .Append(leftBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(390f, 0.25f).SetEase(Ease.OutBack))
        .Join(rightBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(-962, 0.25f).SetEase(Ease.OutBack))
        .Join(DOTween.To(() => boardAlpha,
                              (x) =>
                              {
                                  boardAlpha = x;
                              }, 1, 0.25f)
                          .OnUpdate(() =>
                          {
                              Utility.SetAlpha(leftBoard_obj.transform, boardAlpha);
                          }))
        .Join(DOTween.To(() => boardAlpha,
                              (x) =>
                              {
                                  boardAlpha = x;
                              }, 1, 0.25f)
                          .OnUpdate(() =>
                          {
                              Utility.SetAlpha(rightBoard_obj.transform, boardAlpha);
                          }))
        .AppendInterval(0.5f)
        .Append(line_image.GetComponent<RectTransform>().DOLocalMoveX(250, lineMoveSpeed))
        .Join(DOTween.To(() => lineAlpha,
                          (x) =>
                          {
                              lineAlpha = x;
                          }, 0, lineAlphaSpeed)
                      .OnUpdate(() =>
                      {
                          SetLine(lineAlpha);
                      })).AppendCallback(() =>
                      {
                          // Same ending as the special path: the tab button and tip become
                          // visible, and the Player_Unit request is sent; its callback ends the
                          // show.
                          tab_btn.SetActive(true);
                          MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit(OnStarUpPlayerUnit, true, null);
                          tabTip_obj.SetActive(true);
                      });
    }

    /// <summary>
    /// The response arguments are not used here. On any reply, the forging panel's star-up view is
    /// told the show has ended, and the next tab click closes this popup.
    /// </summary>
    void OnStarUpPlayerUnit(bool isSuccess, int errorCode, object mobj)
    {
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(GamePanelType.Forging, PanelType.Main).charStarUp.OnStarUpShowEnd();
        isShowEnd = true;
    }

    void SubLightAnimation()
    {
        // Completes and kills any earlier burst before building a new one.
        light_Sequence.Kill(true);
        light_Sequence = DOTween.Sequence();
        //繞著特效2周圍放射的特效顯示

        light_Sequence.PrependCallback(() =>
            {
                // The scale starts from zero and then rises in four OutBack steps of
                // lightEffect2ScaleSpeed each: 0.5, 1, 1.5 and 2. After that the fragment is made
                // transparent.
                lightEffect2_image.transform.localScale = Vector3.zero;
            })
            .Append(lightEffect2_image.transform.DOScale(new Vector3(0.5f, 0.5f, 1F), lightEffect2ScaleSpeed).SetEase(Ease.OutBack))
            .Append(lightEffect2_image.transform.DOScale(new Vector3(1f, 1f, 1F), lightEffect2ScaleSpeed).SetEase(Ease.OutBack))
            .Append(lightEffect2_image.transform.DOScale(new Vector3(1.5f, 1.5f, 1F), lightEffect2ScaleSpeed).SetEase(Ease.OutBack))
            .Append(lightEffect2_image.transform.DOScale(new Vector3(2f, 2f, 1F), lightEffect2ScaleSpeed).SetEase(Ease.OutBack)).AppendCallback(() =>
            {
                //碎片停止閃爍
                Utility.SetAlpha(frag_obj.transform, 0);
            });
    }

    /// <summary>
    /// Called from the tab button while the show is still running and no event is playing.
    /// </summary>
    void SkipAnimation()
    {
        lightSequence.SetLoops(0);
        lightSequence.Complete(true);
        lightEffect1_image.gameObject.SetActive(false);
        // Complete(true) fires the sequence's callbacks on the way, including the final one that
        // sends Player_Unit, so skipping still reaches OnStarUpPlayerUnit and sets isShowEnd.
        starUpSequence.Complete(true);
        light_Sequence.Complete(true);
        tab_btn.SetActive(true);
    }

    /// <summary>
    /// Spawns one pooled slot per shown star, up to five. The first specialStar slots get the
    /// special sprite and the rest get the normal sprite.
    /// </summary>
    void CreateStar()
    {
        string spriteName;
        // Computed before the clamp from the real level, using integer division. star_lv 25 gives
        // 2 special stars, 15 gives 1, and 6 to 14 give 0. Levels of 5 or less also give 0,
        // because the division truncates toward zero.
        int specialStar = (fakeStarCount - 5) / 10;
        if (fakeStarCount > 5)
        {
            fakeStarCount = 5;
        }
        for (int i = 0; i < fakeStarCount; ++i)
        {
            GameObject newStar = PoolManager.Instance.SpawnInList(STAR_ITEM_TAG, starOneSlot_obj, starList);
            // Every slot starts with its white overlay hidden; only the last special slot turns it
            // back on.
            newStar.transform.Find("WhiteStar_Image").gameObject.SetActive(false);
            if (i < specialStar)
            {
                // The last special slot, at index specialStar - 1, is recorded as whiteStarIndex;
                // for example, specialStar 2 gives index 1.
                if (i+1 == specialStar)
                {
                    whiteStarIndex = i;
                    newStar.transform.Find("WhiteStar_Image").gameObject.SetActive(true);
                }
                spriteName = CONST.CHARACTER_STAR_SPECIAL_SPRITE_NAME;
            }
            else
            { 
                spriteName = CONST.CHARACTER_STAR_SPRITE_NAME;
            }
            newStar.GetComponent<Image>().sprite = SpriteManager.Instance.LoadSprite(spriteName);
            newStar.SetActive(true);
        }      
        // At five stars or fewer, a Mask is added to the last slot; SetParticle later moves the
        // shine image under this same slot.
        if(DataManager.Instance.GetUnitData(unitID).star_lv <= 5)
        {
            starList[fakeStarCount - 1].AddComponent<Mask>();
        }
    }

    #endregion
    #region  SetFunction
    //設置爆發粒子特效的排列設定
    void SetParticle()
    {
        // Plays the burst sound and particles, then parents the shine image to the last star slot
        // at its centre.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_un01");
        starUp_particle.Play();
        shine_image.transform.SetParent(starList[starList.Count - 1].transform);
        shine_image.transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Called on every frame of the line fade with the tweened alpha, applying it to both the line
    /// and the shine; both objects are re-activated on each call.
    /// </summary>
    void SetLine(float value)
    {
        line_image.gameObject.SetActive(true);
        shine_image.gameObject.SetActive(true);
        Utility.SetAlpha(line_image.transform, value);
        Utility.SetAlpha(shine_image.transform, value);
    }
    void SetExpBar(float value)
    {
        expBar_image.fillAmount = value;
    }
    /// <summary>
    /// Builds the coloured display name from the quality display table keyed by qualityKey.
    /// quality_star 2 gives "Name + 2", and 0 gives just the name; the table's hex colour tints the
    /// text.
    /// </summary>
    void SetName()
    {
        Dictionary<string, MasterClass.Quality_Disp_Data> disp_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Quality_Disp_Data>>(MasterData.quality_disp_data, resetList);
        tip_text.text = Localization.GetString("036000152");
        string colorString = disp_data[qualityKey].color;
        int star = disp_data[qualityKey].quality_star;
        string lv = (star > 0) ? " + " + star : string.Empty;
        name_text.text = Localization.GetString(DataManager.Instance.GetCharacterData(unitID).name) + lv;
        name_text.color = Utility.HexToColor(colorString);
    }
    /// <summary>
    /// Fills the power row and four stat rows from stats converted for this unit. Warriors show
    /// physical attack in the attack row, and every other career shows magic attack.
    /// </summary>
    void SetStateUI()
    {
        // Init runs before ConvertToData and GetPower are used below.
        MonoBehaviourSingleton<CharacterStatManager>.Instance.Init();
        CharacterStatManager.Data charData = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(unitID, DataManager.Instance.GetUnitData(unitID));
        Utility.GetComponent<Text>(power_obj, "Title_Text").text = Localization.GetString("036000033");
        Utility.GetComponent<Text>(power_obj, "Value_Text").text = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitID).ToString();
        Utility.GetComponent<Image>(power_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + 0);
        if (DataManager.Instance.GetCharCareerType(unitID) == ENUM.CharCareerType.Warrior)
        {
            SetState(StatType.p_atk, attack_obj, charData);
        }
        else
        {
            SetState(StatType.m_atk, attack_obj, charData);
        }
        SetState(StatType.hp, hp_obj, charData);
        SetState(StatType.p_def, pDef_obj, charData);
        SetState(StatType.m_def, mDef_obj, charData);
    }
    void SetState(StatType type, GameObject target, CharacterStatManager.Data data)
    {
        // Title, value text and icon all come from the same StatType integer. The icon sprite name
        // is the base icon name plus that integer, and the power row uses suffix 0 in the same
        // scheme.
        Utility.GetComponent<Text>(target, "Title_Text").text = DataManager.Instance.GetValueTypeString((int)type) + "：";
        Utility.GetComponent<Text>(target, "Value_Text").text = DataManager.Instance.GetValueString((int)type, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(data, type));
        Utility.GetComponent<Image>(target, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + (int)type);
    }
    /// <summary>
    /// Looks up the character's fragment item, picks the frame sprite by appending the item's
    /// quality to the base frame name, and loads the character head into the raw image.
    /// </summary>
    void SetIcon()
    {
        string item_id = DataManager.Instance.GetCharacterData(unitID).frag;
        int critera = DataManager.Instance.GetItemData(item_id).quality;
        Utility.GetComponent<Image>(frag_obj, "Frame_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + critera);
        AssetBundleManager.Instance.LoadCharacterHead(unitID, Utility.GetComponent<RawImage>(frag_obj, "Item_RawImage"));
    }
    /// <summary>
    /// Puts every object the timelines move back into its start pose.
    /// </summary>
    void AnimationInit()
    {
        expBar_image.fillAmount = 1;
        mask_image.color = Color.white;
        star_image.transform.SetParent(lightRoot_obj.transform);
        star_image.transform.SetSiblingIndex(0);
        // The star and lightEffect2 both start at (504, 89) under lightRoot_obj; sibling indices 0
        // and 3 set their draw order among that parent's children.
        star_image.transform.localPosition = new Vector3(504, 89, 0);
        star_image.transform.localScale = Vector3.one;
        lightEffect2_image.transform.localScale = Vector3.zero;
        lightEffect2_image.transform.SetParent(lightRoot_obj.transform);
        lightEffect2_image.transform.SetSiblingIndex(3);
        lightEffect2_image.transform.localPosition = new Vector3(504, 89, 0);
        lightEffect1_image.color = new Color(1, 1, 1, 1);
        lightEffect1_image.gameObject.SetActive(true);
        lightEffect2_image.color = new Color(1, 1, 1, 1);
        Utility.SetAlpha(frag_obj.transform, 1);
        bg_image.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Utility.SetAlpha(fragBoard_obj.transform, 1);
        shine_image.color = Color.white;
        shine_image.transform.SetParent(center_obj.transform);
        shine_image.transform.localPosition = Vector3.zero;
        Utility.SetAlpha(shine_image.transform, 1);
        shine_image.gameObject.SetActive(false);
        // The boards start far to the left and right, and the line at x 9123, so the ending tweens
        // slide them in to 390, -962 and ±250.
        leftBoard_obj.transform.localPosition = new Vector3(-2000f, 0, 0);
        rightBoard_obj.transform.localPosition = new Vector3(1500, 0, 0);
        line_image.transform.localPosition = new Vector3(9123f, -89, 0);
        Utility.SetAlpha(line_image.transform, 1);
        line_image.gameObject.SetActive(false);
        tabTip_obj.SetActive(false);
        isShowEnd = false;
        // The tab button starts hidden while an EventManager event is playing, and OnClickFunction
        // also refuses to skip in that case.
        tab_btn.SetActive(!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying);
    }
    #endregion
    /// <summary>
    /// Two-stage tab handling: before the show ends, a click skips the animation unless an event is
    /// playing; after it ends, a click closes the StarUp popup.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == tab_btn)
        {
            if (isShowEnd)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.StarUp);
            }
            else if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
            {
                SkipAnimation();
            }
        }
    }
}
