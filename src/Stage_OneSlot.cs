/*
 * Shows one stage button on a map from a stage key. It reads the player's stage progress (event or
 * normal) and the master stage data, then sets the boss label, character frame and head, name,
 * body art, stars, SSS badge, tint and a bobbing hint marker. SetStageInfo runs RefreshUI, whose
 * first step CalculateData fills the fields every later setter reads, and then CheckPlayAnimation,
 * which can play a one-time reveal. A click asks GameManager to open the stage confirmation. Reset
 * clears images and kills the hint and reveal tweens so the slot can be reused.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ElneRo;
using Spine.Unity;
using DG.Tweening;

public class Stage_OneSlot : MonoBehaviour, IReset {

    public GameObject hintImageObj;
    public GameObject sssTextImageObj;
    public GameObject bossTextImageObj;
    public GameObject starsObj;
    public GameObject unitImageObj;
    public Image charFrameImage;
    public RawImage charRawImage;
    public RawImage stageBodyRawImage;
    public Image stageBodyImage;
    public Image stageBottomImage;
    public Image stageMaskImage;
    public Image[] starImageArray;
    public ParticleSystem particle;
    /// <summary>
    /// Number of star images that SetStars handles; starImageArray needs at least this many entries
    /// or its loops throw IndexOutOfRangeException.
    /// </summary>
    const int MAX_STAGE_STAR_COUNT = 3;
    string stageKey;
    /// <summary>
    /// Each CalculateData call refreshes only one of these two fields, chosen by IsEventStage. The
    /// other keeps whatever an earlier stage left, so every reader checks IsEventStage before
    /// picking one.
    /// </summary>
    APIClass.Player_Stage.Stage_Data playerStageData;
    APIClass.Player_Event_Stage.Stage_Data playerEventStageData;
    MasterClass.Stage_Data stageData;
    /// <summary>
    /// Values of stageData.boss_fram. A value outside 0–3 matches no switch case below, so the hint
    /// and SSS positions keep their previous values.
    /// </summary>
    enum STAGE_ICON_TYPE {
        NONE = 0,
        BOSS = 1,
        CHARACTER = 2, 
        SPECIAL = 3
    }
    /// <summary>
    /// Reveal sequence built by StageAnimation and killed in Reset.
    /// </summary>
    Sequence stageSequence;
    /// <summary>
    /// Duration of the first reveal tween, which fades the mask from 0 to 1.
    /// </summary>
    public float stageAlphaSpeed1;
    /// <summary>
    /// Duration of the second reveal tween, which drives SetStageAlpha from 0 to 1.
    /// </summary>
    public float stageAlphaSpeed2;
    /// <summary>
    /// Pause between the two reveal tweens.
    /// </summary>
    public float delayTime;

    public GameObject stageName_Rect;
    public Text stageName_Text;

    void Awake() {
        RegisterBtnsEvent();
    }

    /// <summary>
    /// Drops sprite and texture references and stops running tweens so a reused slot starts empty.
    /// </summary>
    public void Reset() {
        charFrameImage.sprite = null;
        charRawImage.texture = null;
        if (stageBodyRawImage != null) {
            stageBodyRawImage.texture = null;
        }
        if (stageBodyImage != null) {
            stageBodyImage.sprite = null;
        }
        foreach (Image starImage in starImageArray) {
            starImage.sprite = null;
        }
        // Kills the endless bobbing tween that SetHintObj attaches to this transform, without
        // completing it.
        DOTween.Kill(hintImageObj.transform, false);
        // The reveal sequence is completed before it is killed.
        TweenExtensions.Kill(stageSequence, true);
    }

    void RegisterBtnsEvent() {
        // The root object and its child named exactly Buttom_Image share one handler.
        // Transform.Find returns null if that child is missing, and the .gameObject access would
        // then throw.
        EventListener.Get(gameObject).onClick = OnClickFunction;
        EventListener.Get(gameObject.transform.Find("Buttom_Image").gameObject).onClick = OnClickFunction;
    }

    /// <summary>
    /// The clicked object is ignored; the stage comes from the stageKey stored by SetStageInfo.
    /// </summary>
    public void OnClickFunction(GameObject obj) {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        MonoBehaviourSingleton<GameManager>.Instance.TryOpenStageConfirm(stageKey);
    }

    /// <summary>
    /// The key also becomes the GameObject name. The UI is rebuilt before the animation check
    /// because CheckPlayAnimation reads the player data that CalculateData fills.
    /// </summary>
    public void SetStageInfo(string _stageKey) {
        stageKey = _stageKey;
        gameObject.name = stageKey;
        RefreshUI();
        CheckPlayAnimation();
    }

    void RefreshUI() {
        // Must run first: every setter below reads stageData and the player-data field filled
        // here.
        CalculateData();
        SetBossTextImageObj();
        SetCharFrameImage();
        SetCharRawImage();
        SetStageName();
        SetStageBodyImage();
        SetStars();
        SetSSSTextImageObj();
        // SetObjColor leaves the mask transparent. SetHintObj runs last and decides whether the
        // hint marker shows.
        SetObjColor();
        SetHintObj();
    }

    /// <summary>
    /// Uses the localized sub_title of the stage's master entry.
    /// </summary>
    void SetStageName() {
        if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey)) {
            stageName_Text.text = Localization.GetString(stageData.sub_title);
        } else {
            stageName_Text.text = Localization.GetString(stageData.sub_title);
        }
    }

    /// <summary>
    /// The hint marker shows only for a stage that is in player data and not finished. Its start
    /// height depends on the icon type: NONE 120, SPECIAL 150, CHARACTER 205, BOSS 207. An endless
    /// linear yoyo tween then moves it 20 units up and back every 0.5 s, so a BOSS marker bobs
    /// between y 207 and 227. Finished stages hide the marker and make the mask transparent; stages
    /// missing from player data only hide it.
    /// </summary>
    void SetHintObj() {
        if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey)) {
            if (playerEventStageData.stage.ContainsKey(stageKey)) {
                if (playerEventStageData.stage[stageKey].is_finished) {
                    hintImageObj.SetActive(false);
                    Utility.SetAlpha(stageMaskImage.transform, 0);
                } else {
                    hintImageObj.SetActive(true);
                    switch (((STAGE_ICON_TYPE)stageData.boss_fram)) {
                        case STAGE_ICON_TYPE.NONE:
                            hintImageObj.transform.localPosition = new Vector3(0, 120, 0);
                            break;
                        case STAGE_ICON_TYPE.SPECIAL:
                            hintImageObj.transform.localPosition = new Vector3(0, 150, 0);
                            break;
                        case STAGE_ICON_TYPE.CHARACTER:
                            hintImageObj.transform.localPosition = new Vector3(0, 205, 0);
                            break;
                        case STAGE_ICON_TYPE.BOSS:
                            hintImageObj.transform.localPosition = new Vector3(0, 207, 0);
                            break;
                    }
                    // The target is read after the switch, so it is 20 above the position just
                    // set.
                    hintImageObj.transform.DOLocalMoveY(hintImageObj.transform.localPosition.y + 20, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                }
            } else {
                hintImageObj.SetActive(false);
            }
        } else {
            if (playerStageData.stage.ContainsKey(stageKey)) {
                if (playerStageData.stage[stageKey].is_finished) {
                    hintImageObj.SetActive(false);
                    Utility.SetAlpha(stageMaskImage.transform, 0);
                } else {
                    hintImageObj.SetActive(true);
                    switch (((STAGE_ICON_TYPE)stageData.boss_fram)) {
                        case STAGE_ICON_TYPE.NONE:
                            hintImageObj.transform.localPosition = new Vector3(0, 120, 0);
                            break;
                        case STAGE_ICON_TYPE.SPECIAL:
                            hintImageObj.transform.localPosition = new Vector3(0, 150, 0);
                            break;
                        case STAGE_ICON_TYPE.CHARACTER:
                            hintImageObj.transform.localPosition = new Vector3(0, 205, 0);
                            break;
                        case STAGE_ICON_TYPE.BOSS:
                            hintImageObj.transform.localPosition = new Vector3(0, 207, 0);
                            break;
                    }
                    hintImageObj.transform.DOLocalMoveY(hintImageObj.transform.localPosition.y + 20, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                }
            } else {
                hintImageObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The prepended callback zeroes all alphas via AnimationInit and plays the particle. The mask
    /// then fades in over stageAlphaSpeed1, waits delayTime, and a second tween over
    /// stageAlphaSpeed2 feeds SetStageAlpha. The two locals are captured by the getter and setter
    /// lambdas and hold each tween's current value, starting from 0 on every call.
    /// </summary>
    void StageAnimation() {
        float alpha = 0;
        float alpha2 = 0;
        stageSequence = DOTween.Sequence().PrependCallback(() => {
            AnimationInit();
            particle.Play();
        }).Append(DOTween.To(() => { return alpha; }, x => alpha = x, 1, stageAlphaSpeed1).OnUpdate(() => {
            Utility.SetAlpha(stageMaskImage.transform, alpha);
        })).AppendInterval(delayTime).Append(DOTween.To(() => { return alpha2; }, x => alpha2 = x, 1, stageAlphaSpeed2).OnUpdate(() => {
            SetStageAlpha(alpha2);
        }));
    }

    /// <summary>
    /// Cross-fades with one value: the mask gets 1 − alpha and the content gets alpha. At alpha
    /// 0.25 the mask is at 0.75, and the stars and hint are at 0.25. Body images fade only for
    /// SPECIAL and the unit image only for CHARACTER or BOSS, matching which parts the setters
    /// activated.
    /// </summary>
    void SetStageAlpha(float alpha) {
        Utility.SetAlpha(stageMaskImage.transform, 1 - alpha);
        Utility.SetAlpha(starsObj.transform, alpha);
        if (stageData.boss_fram == (int)STAGE_ICON_TYPE.SPECIAL) {
            if (stageBodyImage != null) {
                Utility.SetAlpha(stageBodyImage.transform, alpha);
            }
            if (stageBodyRawImage != null) {
                Utility.SetAlpha(stageBodyRawImage.transform, alpha);
            }
        }
        if (stageData.boss_fram == (int)STAGE_ICON_TYPE.CHARACTER || stageData.boss_fram == (int)STAGE_ICON_TYPE.BOSS) {
            Utility.SetAlpha(unitImageObj.transform, alpha);
        }
        Utility.SetAlpha(hintImageObj.transform, alpha);
    }

    /// <summary>
    /// Start state of the reveal: every part is transparent, so the first tween brings up the mask
    /// alone.
    /// </summary>
    void AnimationInit() {
        Utility.SetAlpha(stageMaskImage.transform, 0);
        Utility.SetAlpha(starsObj.transform, 0);
        Utility.SetAlpha(unitImageObj.transform, 0);
        Utility.SetAlpha(hintImageObj.transform, 0);
        if (stageBodyImage != null) {
            Utility.SetAlpha(stageBodyImage.transform, 0);
        }
        if (stageBodyRawImage != null) {
            Utility.SetAlpha(stageBodyRawImage.transform, 0);
        }
    }

    /// <summary>
    /// Tints the whole slot white when the stage key is in the matching player data and gray
    /// otherwise, then makes the mask transparent, its resting state outside the reveal.
    /// </summary>
    void SetObjColor() {
        if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey)) {
            if (playerEventStageData.stage.ContainsKey(stageKey)) {
                Utility.SetColor(gameObject.transform, Color.white);
            } else {
                Utility.SetColor(gameObject.transform, Color.gray);
            }
        } else {
            if (playerStageData.stage.ContainsKey(stageKey)) {
                Utility.SetColor(gameObject.transform, Color.white);
            } else {
                Utility.SetColor(gameObject.transform, Color.gray);
            }
        }
        Utility.SetAlpha(stageMaskImage.transform, 0);
    }

    /// <summary>
    /// The SSS badge shows only when the player's stage entry has sss_reward set. NONE and SPECIAL
    /// share y 34 with a 1.3 scale in x and y; CHARACTER and BOSS sit at y 154 and 166 with normal
    /// scale.
    /// </summary>
    void SetSSSTextImageObj() {
        if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey)) {
            if (playerEventStageData.stage.ContainsKey(stageKey)) {
                if (playerEventStageData.stage[stageKey].sss_reward) {
                    sssTextImageObj.SetActive(true);
                    switch (((STAGE_ICON_TYPE)stageData.boss_fram)) {
                        case STAGE_ICON_TYPE.NONE:
                        case STAGE_ICON_TYPE.SPECIAL:
                            sssTextImageObj.transform.localPosition = new Vector3(0, 34, 0);
                            sssTextImageObj.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
                            break;
                        case STAGE_ICON_TYPE.CHARACTER:
                            sssTextImageObj.transform.localPosition = new Vector3(0, 154, 0);
                            sssTextImageObj.transform.localScale = Vector3.one;
                            break;
                        case STAGE_ICON_TYPE.BOSS:
                            sssTextImageObj.transform.localPosition = new Vector3(0, 166, 0);
                            sssTextImageObj.transform.localScale = Vector3.one;
                            break;
                    }
                } else {
                    sssTextImageObj.SetActive(false);
                }
            } else {
                sssTextImageObj.SetActive(false);
            }
        } else {
            if (playerStageData.stage.ContainsKey(stageKey)) {
                if (playerStageData.stage[stageKey].sss_reward) {
                    sssTextImageObj.SetActive(true);
                    switch (((STAGE_ICON_TYPE)stageData.boss_fram)) {
                        case STAGE_ICON_TYPE.NONE:
                        case STAGE_ICON_TYPE.SPECIAL:
                            sssTextImageObj.transform.localPosition = new Vector3(0, 34, 0);
                            sssTextImageObj.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
                            break;
                        case STAGE_ICON_TYPE.CHARACTER:
                            sssTextImageObj.transform.localPosition = new Vector3(0, 154, 0);
                            sssTextImageObj.transform.localScale = Vector3.one;
                            break;
                        case STAGE_ICON_TYPE.BOSS:
                            sssTextImageObj.transform.localPosition = new Vector3(0, 166, 0);
                            sssTextImageObj.transform.localScale = Vector3.one;
                            break;
                    }
                } else {
                    sssTextImageObj.SetActive(false);
                }
            } else {
                sssTextImageObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// For both CHARACTER and BOSS icons, the head texture is loaded into charRawImage from
    /// boss_tag_img; other types hide it.
    /// </summary>
    void SetCharRawImage() {
        if (stageData.boss_fram == (int)STAGE_ICON_TYPE.CHARACTER || stageData.boss_fram == (int)STAGE_ICON_TYPE.BOSS) {
            charRawImage.gameObject.SetActive(true);
            AssetBundleManager.Instance.LoadCharacterHead(stageData.boss_tag_img, charRawImage);
        } else {
            charRawImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The frame sprite name is the base name with 1 appended for CHARACTER and 6 for BOSS, by
    /// string concatenation. Other types hide the frame.
    /// </summary>
    void SetCharFrameImage() {
        if (stageData.boss_fram == (int)STAGE_ICON_TYPE.CHARACTER) {
            charFrameImage.gameObject.SetActive(true);
            charFrameImage.sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + 1);
        } else if (stageData.boss_fram == (int)STAGE_ICON_TYPE.BOSS) {
            charFrameImage.gameObject.SetActive(true);
            charFrameImage.sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + 6);
        } else {
            charFrameImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Either body component may be unassigned, and each is filled on its own, only for SPECIAL.
    /// The Image gets a sprite and the RawImage is loaded through AssetBundleManager.LoadUI, both
    /// from boss_tag_img.
    /// </summary>
    void SetStageBodyImage() {
        if (stageBodyImage != null) {
            if (stageData.boss_fram == (int)STAGE_ICON_TYPE.SPECIAL) {
                stageBodyImage.gameObject.SetActive(true);
                stageBodyImage.sprite = SpriteManager.Instance.LoadSprite(stageData.boss_tag_img);
            } else {
                stageBodyImage.gameObject.SetActive(false);
            }
        }
        if (stageBodyRawImage != null) {
            if (stageData.boss_fram == (int)STAGE_ICON_TYPE.SPECIAL) {
                stageBodyRawImage.gameObject.SetActive(true);
                AssetBundleManager.Instance.LoadUI(stageData.boss_tag_img, stageBodyRawImage);
            } else {
                stageBodyRawImage.gameObject.SetActive(false);
            }
        }
    }

    void SetBossTextImageObj() {
        bossTextImageObj.SetActive(stageData.boss_fram == (int)STAGE_ICON_TYPE.BOSS);
    }

    /// <summary>
    /// Stars show only for stages in player data, lighting the first starCount of the three. With
    /// starCount 2, indices 0 and 1 get the light sprite and index 2 the dark one. A count of 3 or
    /// more lights all three, and 0 lights none. Stages missing from player data hide all three.
    /// </summary>
    void SetStars() {
        if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey)) {
            if (playerEventStageData.stage.ContainsKey(stageKey)) {
                int starCount = MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(stageKey);
                for (int i = 0; i < MAX_STAGE_STAR_COUNT; i++) {
                    starImageArray[i].gameObject.SetActive(true);
                    starImageArray[i].sprite = i < starCount ? SpriteManager.Instance.LoadSprite(CONST.LIGHT_STAR_SPRITE_NAME) : SpriteManager.Instance.LoadSprite(CONST.DARK_STAR_SPRITE_NAME);
                }
            } else {
                for (int i = 0; i < MAX_STAGE_STAR_COUNT; i++) {
                    starImageArray[i].gameObject.SetActive(false);
                }
            }
        } else {
            if (playerStageData.stage.ContainsKey(stageKey)) {
                int starCount = MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(stageKey);

                for (int i = 0; i < MAX_STAGE_STAR_COUNT; i++) {
                    starImageArray[i].gameObject.SetActive(true);
                    starImageArray[i].sprite = i < starCount ? SpriteManager.Instance.LoadSprite(CONST.LIGHT_STAR_SPRITE_NAME) : SpriteManager.Instance.LoadSprite(CONST.DARK_STAR_SPRITE_NAME);
                }
            } else {
                for (int i = 0; i < MAX_STAGE_STAR_COUNT; i++) {
                    starImageArray[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Event stages index event progress by the stage's master type turned into a string. Normal
    /// stages index normal progress by the area type's numeric value as a string, so an area value
    /// of 2 gives key "2". The master data is a Dictionary, so an unknown stageKey throws
    /// KeyNotFoundException.
    /// </summary>
    void CalculateData() {
        if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey)) {
            playerEventStageData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data[MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data)[stageKey].type.ToString()];
        } else {
            playerStageData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data[((int)MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageKey)).ToString()];
        }
        stageData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data)[stageKey];
    }

    /// <summary>
    /// The reveal plays only for a stage that is in player data, not finished, and not yet in the
    /// preferences record keyed by the stage-show prefix plus the player uid. The key is recorded
    /// before StageAnimation starts, so later SetStageInfo calls for that stage skip the reveal
    /// while the record holds it.
    /// </summary>
    void CheckPlayAnimation() {
        if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey)) {
            if (playerEventStageData.stage.ContainsKey(stageKey) && !playerEventStageData.stage[stageKey].is_finished && !MonoBehaviourSingleton<GameManager>.Instance.PlayerPerfsContainKey(CONST.Player_Perfs_Key_Stage_Show_Ids + CONST.Player_Uid, stageKey)) {
                MonoBehaviourSingleton<GameManager>.Instance.SetPlayerPerfsValue(CONST.Player_Perfs_Key_Stage_Show_Ids + CONST.Player_Uid, stageKey);
                StageAnimation();
            }
        } else {
            if (playerStageData.stage.ContainsKey(stageKey) && !playerStageData.stage[stageKey].is_finished && !MonoBehaviourSingleton<GameManager>.Instance.PlayerPerfsContainKey(CONST.Player_Perfs_Key_Stage_Show_Ids + CONST.Player_Uid, stageKey)) {
                MonoBehaviourSingleton<GameManager>.Instance.SetPlayerPerfsValue(CONST.Player_Perfs_Key_Stage_Show_Ids + CONST.Player_Uid, stageKey);
                StageAnimation();
            }
        }
    }
}
