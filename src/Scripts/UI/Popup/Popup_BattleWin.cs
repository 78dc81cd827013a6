/*
 * Shows the battle-victory popup, animates it, and then passes control to the cave-finish or
 * stage-finish popup. SetInfo loads the master tables and stores the caller's survival map, clear
 * time and star array. In resets the visuals and fades in the frame. OnIn spawns pooled light rays
 * and starts a 0.5 s delay, after which the main scale, flower pop and fan chains run side by
 * side; it also moves the party's battle objects into a grid and animates their exp bars level by
 * level. Every sequence built through NewSequence outside a skip is tracked in m_SequenceList, so
 * a skip click can complete all of them. Out releases the master data, and OnOut returns pooled
 * objects.
 */
using DG.Tweening;
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_BattleWin : GamePanel
{
    public Image frameImage;
    public Transform charGridTransform;
    public GameObject fan_Obj;
    public GameObject light_Obj;
    public GameObject exp_node_obj;
    public GameObject shame_obj;
    public GameObject lv_text_obj;
    public GameObject skip_Obj;
    public GameObject continueObj;
    public GameObject main_Obj;
    public Transform light_Transform;
    public Transform statusImageTransform;
    /// <summary>
    /// Master tables filled in SetInfo; resetList is passed to each GetMaster_Data call and later
    /// handed to ResetMasterData in Out.
    /// </summary>
    Dictionary<string, MasterClass.Stage_Data> stage_data;
    MasterClass.Game_Settings_Table_Data game_settings_table_data;
    Dictionary<string, MasterClass.Character_Data> character_data;
    Dictionary<string, MasterClass.Char_Level_Data> char_level_data;
    /// <summary>
    /// Becomes true only when the 0.5 s delay in PopulateFan ends, and is cleared by the first
    /// accepted skip, so a skip is taken at most once per showing.
    /// </summary>
    bool m_CanSkip;
    /// <summary>
    /// True only while Skip runs; during that time NewSequence stops tracking new sequences and
    /// CheckSequence completes any that report playing.
    /// </summary>
    bool m_IsSkip;
    List<GameObject> m_FanObjList = new List<GameObject>();
    List<GameObject> m_LightObjList = new List<GameObject>();
    /// <summary>
    /// Holds the six flower transforms picked at random by RearrangeFlower and animated by
    /// FlowerAnimation.
    /// </summary>
    List<Transform> m_FlowerTransList = new List<Transform>();
    List<Sequence> m_SequenceList = new List<Sequence>();
    List<GameObject> m_ExpNodeObjList = new List<GameObject>();
    List<GameObject> m_ShameObjList = new List<GameObject>();
    List<GameObject> m_LvTextObjList = new List<GameObject>();
    List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    /// <summary>
    /// Pool keys, one per pooled prefab; DespawnObjList must use the same key each list was spawned
    /// with.
    /// </summary>
    const string EXP_NODE_OBJ_TAG = "EXP_NODE_OBJ_TAG";
    const string SHAME_TAG = "SHAME_TAG";
    const string LV_TEXT_OBJ_TAG = "LV_TEXT_OBJ_TAG";
    const string CHAR_OBJ_NAME = "Popup_BattleWin_Char_Obj";
    const string FAN_OBJ_NAME = "Popup_BattleWin_Fan_Obj";
    const string LIGHT_OBJ_NAME = "Popup_BattleWin_Light_Obj";
    /// <summary>
    /// Maps a character id string to whether that unit survived; an id missing from the map is
    /// treated as not alive.
    /// </summary>
    Dictionary<string, bool> charLiveMapDic = new Dictionary<string, bool>();
    /// <summary>
    /// Replaced only for non-Cave stages, which is the only case where it is forwarded to the
    /// StageFinish popup.
    /// </summary>
    int[] threeStarConditionReachedArray = new int[3];
    int clearStageTime;

    void Awake()
    {
        RegisterBtnsEvent();
    }


    private void RegisterBtnsEvent()
    {
        // Both buttons share one handler that branches on which object was clicked.
        EventListener.Get(skip_Obj).onClick = OnClickFunction;
        EventListener.Get(continueObj).onClick = OnClickFunction;
    }

    protected override void OnOut()
    {
        DespawnObjList();
    }

    /// <summary>
    /// Releases the master data registered in resetList and fades the frame out alongside the base
    /// transition.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        frameImage.DOFade(0f, 0.25f);
        base.Out(action);
    }

    /// <summary>
    /// Expected _data layout: [0] the survival map, [1] clear time read through Utility.LoadInt,
    /// and [2] the int[] star conditions, read only for non-Cave stages. Must run before In,
    /// because OnIn and the click handler use these tables.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        stage_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, resetList);
        game_settings_table_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);
        character_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, resetList);
        char_level_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Char_Level_Data>>(ENUM.MasterData.char_level_data, resetList);

        charLiveMapDic = (Dictionary<string, bool>)_data[0];
        clearStageTime = Utility.LoadInt(_data[1]);

        // Stage type comes from the last entered stage id; the Dictionary indexer throws
        // KeyNotFoundException if that id is not in stage_data.
        if ((ENUM.StageType)stage_data[MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().stageId].type != ENUM.StageType.Cave)
        {
            threeStarConditionReachedArray = (int[])_data[2];
        }
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == skip_Obj)
        {
            if (m_CanSkip)
            {
                m_IsSkip = true;
                m_CanSkip = false;
                Skip();
            }
        }
        else if (clickedObj == continueObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Confirm);
            continueObj.SetActive(false);
            // This popup is closed before the follow-up popup is configured and shown.
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.BattleWin);

            // Cave stages pass only the clear time; other stages also pass the star-condition
            // array.
            if ((ENUM.StageType)stage_data[MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().stageId].type == ENUM.StageType.Cave)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.CaveFinish, clearStageTime);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.CaveFinish);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.StageFinish, clearStageTime, threeStarConditionReachedArray);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.StageFinish);
            }
        }
    }

    /// <summary>
    /// m_IsSkip stays true for the whole completion, so chains that start new sequences from their
    /// completion callbacks (fan, flower, exp) also finish at once.
    /// </summary>
    void Skip()
    {
        CompleteSequence();

        m_IsSkip = false;
    }

    /// <summary>
    /// Complete(true) fires the callbacks, which may create sequences; because m_IsSkip is set,
    /// NewSequence does not add them, so the list is not changed during this foreach.
    /// </summary>
    void CompleteSequence()
    {
        foreach (var sequence in m_SequenceList)
        {
            if (sequence != null && sequence.IsPlaying())
                sequence.Complete(true);
        }

        m_SequenceList.Clear();
    }

    /// <summary>
    /// Fades the frame to half alpha after 0.05 s; this sequence does not go through NewSequence,
    /// so skipping does not affect it.
    /// </summary>
    public override void In()
    {
        Reset();

        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("win_bgm_Loop", true);


        var sq = DOTween.Sequence();
        sq.AppendInterval(0.05f).Append(frameImage.DOFade(0.5f, 0.25f));

        base.In();
    }

    /// <summary>
    /// RearrangeFlower runs after PopulateFan but still fills m_FlowerTransList before
    /// PopulateFan's delayed callback starts FlowerAnimation.
    /// </summary>
    protected override void OnIn()
    {
        MonoBehaviourSingleton<DataManager>.Instance.CheckShowTravelShopHint();

        PopulateFan();
        PopulateChar();
        RearrangeFlower("Flowers", m_FlowerTransList);

        foreach (var obj in m_LightObjList)
        {
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// For each non-zero id in the active party, finds the battle object whose BasicAI.ID matches,
    /// moves it into charGridTransform, and attaches an exp node, a level label and, for units that
    /// did not survive, a shame marker. AIManager's player list is emptied at the end.
    /// </summary>
    void PopulateChar()
    {
        int useParty = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party;
        var teamCharInstancedList = MonoBehaviourSingleton<AIManager>.Instance.GetPlayerAI();

        foreach (int charIdNumber in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty.ToString()])
        {
            // A zero id marks an empty party slot.
            if (charIdNumber == 0) continue;

            foreach (var charObjInstanced in teamCharInstancedList)
            {
                BasicAI basicAI = charObjInstanced.GetComponent<BasicAI>();

                if (basicAI.ID == charIdNumber.ToString())
                {
                    GameObject expNodeInstanced = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EXP_NODE_OBJ_TAG, exp_node_obj, m_ExpNodeObjList);
                    GameObject shameInstanced = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SHAME_TAG, shame_obj, m_ShameObjList);
                    GameObject lvTextObjInstaned = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LV_TEXT_OBJ_TAG, lv_text_obj, m_LvTextObjList);

                    APIClass.Player_Unit.Unit_Data unitData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[charIdNumber.ToString()];
                    // A unit at or above char_level_max gains 0; any other unit gains the stage's
                    // full team_exp, for example 50 when team_exp is 50.
                    int addExp = unitData.lv >= game_settings_table_data.char_level_max ? 0 : stage_data[MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().stageId].team_exp;

                    bool isShameOn = false;
                    // Survivors loop "idle". Any other unit has its animation frozen with
                    // TimeScale 0, is re-enabled, and gets the shame marker.
                    if (charLiveMapDic.ContainsKey(charIdNumber.ToString()) && charLiveMapDic[charIdNumber.ToString()])
                    {
                        basicAI.Skeleton.AnimationState.SetAnimation(0, "idle", true);
                    }
                    else
                    {
                        basicAI.Skeleton.AnimationState.TimeScale = 0f;
                        isShameOn = true;
                        charObjInstanced.SetActive(true);
                    }

                    // Destroy takes effect at the end of the frame, so the nested Canvas is gone
                    // by the time the deferred exp animation starts.
                    Destroy(charObjInstanced.GetComponent<Canvas>());
                    charObjInstanced.transform.SetParent(charGridTransform);
                    charObjInstanced.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                    charObjInstanced.transform.localPosition = new Vector3(-10, 0f, 0f);

                    // The name must stay "ExpNode", because ExpAnimation finds the fill image by
                    // the path "ExpNode/ExpBar_Sprite".
                    expNodeInstanced.name = "ExpNode";
                    expNodeInstanced.transform.SetParent(charObjInstanced.transform);
                    expNodeInstanced.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                    expNodeInstanced.transform.localPosition = Vector3.zero;
                    expNodeInstanced.SetActive(true);

                    lvTextObjInstaned.transform.SetParent(charObjInstanced.transform);
                    lvTextObjInstaned.transform.localScale = Vector3.one;
                    lvTextObjInstaned.transform.localPosition = new Vector3(0f, -70f, 0f);
                    lvTextObjInstaned.SetActive(true);

                    if (isShameOn)
                    {
                        shameInstanced.transform.SetParent(charObjInstanced.transform);
                        shameInstanced.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                        shameInstanced.transform.localPosition = new Vector3(0f, 130f, 0f);
                        shameInstanced.SetActive(true);
                    }
                    else
                    {
                        shameInstanced.SetActive(false);
                    }
                    // Starts the exp animation one frame later through the coroutine below, which
                    // runs on this popup.
                    StartCoroutine(StartExpAnimationAfterOneFrame(charObjInstanced, charIdNumber.ToString(), unitData.lv, unitData.exp, addExp, lvTextObjInstaned));
                }
            }
        }

        MonoBehaviourSingleton<AIManager>.Instance.PlayerAI_List.Clear();
    }

    /// <summary>
    /// Waits one frame so the reparenting and the Canvas removal have taken effect before the bar
    /// is found and animated.
    /// </summary>
    IEnumerator StartExpAnimationAfterOneFrame(GameObject charObjInstanced, string charId, int startLv, int startExp, int addExp, GameObject lvTextObj)
    {
        yield return null;

        ExpAnimation(charObjInstanced, charId, startLv, startExp, addExp, lvTextObj);
    }

    /// <summary>
    /// Animates one level step and calls itself for each further level. The threshold LvUpNeedExp
    /// is the "talent_&lt;n&gt;" column of the char_level_data row for startLv+1. Example: need
    /// 100, startExp 80, addExp 50 fills to 100, then recurses with startLv+1, exp 0 and addExp
    /// 50-(100-80)=30.
    /// </summary>
    void ExpAnimation(GameObject charObjInstanced, string charId, int startLv, int startExp, int addExp, GameObject lvTextObj)
    {
        int talent = character_data[charId.ToString()].talent;
        int LvUpNeedExp = Utility.GetValue<int>(char_level_data[(startLv + 1).ToString()], "talent_" + talent);
        Image fillExpImage = Utility.GetComponent<Image>(charObjInstanced, "ExpNode/ExpBar_Sprite");

        // A unit whose level has reached the player's account level gains nothing and its bar
        // stops just short of full. Example: need 100 and startExp 120 gives 99/100.
        if (startLv >= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
        {
            if (startExp >= LvUpNeedExp)
            {
                startExp = LvUpNeedExp - 1;
            }

            addExp = 0;
        }

        // DOTween.To tweens this int, and OnUpdate turns it into fillAmount as a fraction of
        // LvUpNeedExp.
        int fillImageLength = startExp;

        lvTextObj.GetComponent<Text>().text = "Lv." + startLv;
        fillExpImage.fillAmount = (float)startExp / (float)LvUpNeedExp;

        // A zero or negative gain leaves the bar static and creates no sequence.
        if (addExp <= 0) return;

        Sequence sequence = NewSequence();

        if (addExp + startExp >= LvUpNeedExp)
        {
            // Fills to full in 0.25 s, then at the callback starts the next level's animation
            // while the label swells to 1.5x, switches to the new level, and shrinks back.
            sequence.Append(DOTween.To(() => fillImageLength, x => fillImageLength = x, LvUpNeedExp, 0.25f).OnUpdate(() =>
            {
                fillExpImage.fillAmount = (float)fillImageLength / (float)LvUpNeedExp;
            }).SetEase(Ease.OutBack)).AppendCallback(() =>
            {
                ExpAnimation(charObjInstanced, charId, startLv + 1, 0, addExp - (LvUpNeedExp - startExp), lvTextObj);
            }).Join(lvTextObj.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), .2f).SetEase(Ease.InExpo)).AppendCallback(() =>
            {
                lvTextObj.GetComponent<Text>().text = "Lv." + (startLv + 1);
            }).Append(lvTextObj.transform.DOScale(Vector3.one, .2f).SetEase(Ease.OutExpo));
        }
        else
        {
            // The gain stays within this level, so the bar eases to startExp+addExp over 0.5 s.
            sequence.Append(DOTween.To(() => fillImageLength, x => fillImageLength = x, addExp + startExp, 0.5f).OnUpdate(() =>
            {
                fillExpImage.fillAmount = (float)fillImageLength / (float)LvUpNeedExp;
            }).SetEase(Ease.InOutCubic));
        }

        CheckSequence(sequence);
    }

    void Update()
    {
        // Spins the light container 0.5 degrees per frame around -z, so the speed depends on the
        // frame rate.
        light_Transform.Rotate(new Vector3(0, 0, -1), 0.5f);
    }

    /// <summary>
    /// Calls Reset again, spawns the rays, and after 0.5 s enables skipping and starts the main,
    /// flower and fan chains in parallel.
    /// </summary>
    void PopulateFan()
    {
        Reset();

        PopulateLight();

        var sequence = NewSequence();
        sequence.AppendInterval(0.5f).AppendCallback(() =>
        {
            m_CanSkip = true;

            MainAnimation();
            FlowerAnimation(0, m_FlowerTransList);
            FanAnimation(0);
        });
    }

    void PopulateLight()
    {
        // 12 rays spaced 30 degrees apart make a full circle.
        for (int i = 0; i < 12; i++)
        {
            GameObject lightInstanced = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LIGHT_OBJ_NAME, light_Obj, m_LightObjList);

            lightInstanced.transform.localPosition = Vector3.zero;
            lightInstanced.transform.localScale = new Vector3(1f, 1f, 1f);
            lightInstanced.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, i * 30));
            lightInstanced.SetActive(true);
        }

        // The light stays invisible until LightScaleAnimation fades it in.
        Utility.SetAlpha(light_Transform, 0);
    }


    /// <summary>
    /// Scales main_Obj up to 1.5x over 0.5 s, then settles it back to 1x with an OutBack overshoot.
    /// </summary>
    void MainAnimation()
    {
        Sequence mainColorSequence = NewSequence();
        mainColorSequence.Append(main_Obj.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), .5f)).AppendCallback(() =>
        {
        }).Append(main_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack));

        CheckSequence(mainColorSequence);
    }

    /// <summary>
    /// Spawns one blade per call and chains to the next through the sequence callback until 15
    /// blades exist, then fades in the status image and the light. The start angle is 70 for index
    /// 0 and 70-(index-1)*10 for later blades; the target is 70-index*10. Example: index 3 starts
    /// at 50 and turns to 40 in 0.01 s; index 14 ends at -70.
    /// </summary>
    void FanAnimation(int index)
    {
        float scaleRotateSpeed = index == 0 ? 70 : (70 - ((index - 1) * 10));
        float rotateValue = (70 - (index * 10));
        GameObject fanInstanced = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FAN_OBJ_NAME, fan_Obj, m_FanObjList);

        fanInstanced.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, scaleRotateSpeed));
        fanInstanced.transform.localPosition = Vector3.zero;
        fanInstanced.transform.localScale = new Vector3(1f, 1f, 1f);
        fanInstanced.SetActive(true);

        Sequence fanSequence = NewSequence();
        fanSequence.Append(m_FanObjList[index].transform.DORotate(new Vector3(0, 0, rotateValue), 0.01f, RotateMode.Fast).SetEase(Ease.OutBack)).AppendCallback(() =>
        {
            if ((index + 1) < 15)
            {
                index++;
                FanAnimation(index);
            }
            else
            {
                StatusImageAlphaAnimation();
                LightScaleAnimation();
            }
        });

        CheckSequence(fanSequence);
    }

    /// <summary>
    /// Tweens a local alpha from 0 to 1 over 0.35 s with OutBack, applying it to the status image
    /// on each update; the overshoot can briefly push it above 1.
    /// </summary>
    void StatusImageAlphaAnimation()
    {
        float statusImageAlpha = 0.0f;
        Sequence statusImageSequence = NewSequence();

        statusImageSequence.Append(DOTween.To(() => statusImageAlpha, x => statusImageAlpha = x, 1, 0.35f).SetEase(Ease.OutBack).OnUpdate(() =>
        {
            Utility.SetAlpha(statusImageTransform, statusImageAlpha);
        }));

        CheckSequence(statusImageSequence);
    }

    /// <summary>
    /// The light was scaled to zero and hidden by Reset; here it grows to 1.5x while fading to full
    /// alpha, then settles at 1x.
    /// </summary>
    void LightScaleAnimation()
    {
        light_Transform.gameObject.SetActive(true);

        float lightImageAlpha = 0.0f;
        Sequence lightSequence = NewSequence();
        lightSequence.Append(light_Transform.DOScale(new Vector3(1.5f, 1.5f, 1f), .25f)).Join(DOTween.To(() => lightImageAlpha, x => lightImageAlpha = x, 1, 0.25f).SetEase(Ease.OutBack).OnUpdate(() =>
        {
            Utility.SetAlpha(light_Transform, lightImageAlpha);
        })).Append(light_Transform.DOScale(new Vector3(1f, 1f, 1f), .25f).SetEase(Ease.OutBack));

        CheckSequence(lightSequence);
    }

    /// <summary>
    /// Pops one flower at a time: a value goes 0 to 1.5 as both alpha and scale, then eases back to
    /// 1 for scale. Each step lasts a random 0.01 to 0.05 s. After the sixth flower the skip button
    /// is hidden.
    /// </summary>
    void FlowerAnimation(int index, List<Transform> targetList)
    {
        float alpha = 0.0f;
        float time = UnityEngine.Random.Range(0.01f, 0.05f);
        Sequence flowerSequence = NewSequence();

        flowerSequence.Append(DOTween.To(() => alpha, x => alpha = x, 1.5f, time).OnUpdate(() =>
        {
            Utility.SetAlpha(targetList[index], alpha);
            targetList[index].localScale = new Vector3(alpha, alpha, 1);
        })).Append(DOTween.To(() => alpha, x => alpha = x, 1.0f, time).SetEase(Ease.OutBack).OnUpdate(() =>
        {
            targetList[index].localScale = new Vector3(alpha, alpha, 1);
        })).AppendCallback(() =>
        {
            // The limit of 6 matches the number of flowers RearrangeFlower picks.
            if ((index + 1) < 6)
            {
                index++;
                FlowerAnimation(index, targetList);
            }
            else
            {
                skip_Obj.SetActive(false);
            }
        });

        CheckSequence(flowerSequence);
    }

    /// <summary>
    /// Has an effect only during a skip, so sequences started by callbacks inside Skip finish
    /// immediately.
    /// </summary>
    void CheckSequence(Sequence targetSequence)
    {
        if (m_IsSkip && targetSequence.IsPlaying())
        {
            targetSequence.Complete(true);
        }
    }

    /// <summary>
    /// Tracks a sequence only outside a skip, so CompleteSequence's foreach never sees its list
    /// grow.
    /// </summary>
    Sequence NewSequence()
    {
        Sequence newSequence = DOTween.Sequence();

        if (!m_SequenceList.Contains(newSequence) && m_IsSkip == false)
        {
            m_SequenceList.Add(newSequence);
        }

        return newSequence;
    }

    /// <summary>
    /// Picks six distinct random children of the named grid under main_Obj by drawing again on
    /// repeats; the grid needs at least six children, or the loop never exits.
    /// </summary>
    void RearrangeFlower(string type, List<Transform> targetList)
    {
        targetList.Clear();

        var flowerGrid = Utility.GetGameObject(main_Obj, type);

        while (targetList.Count < 6)
        {
            int index = UnityEngine.Random.Range(0, flowerGrid.transform.childCount);
            var flowerTransform = flowerGrid.transform.GetChild(index);

            if (!targetList.Contains(flowerTransform))
            {
                targetList.Add(flowerTransform);
            }
        }
    }

    /// <summary>
    /// Shows both buttons, hides and zeroes the light, clears the status and light alpha, and kills
    /// tweens on light_Transform. It empties the sequence list without killing the tracked
    /// sequences.
    /// </summary>
    void Reset()
    {
        skip_Obj.SetActive(true);
        continueObj.SetActive(true);
        m_SequenceList.Clear();
        light_Transform.gameObject.SetActive(false);
        light_Transform.transform.localScale = Vector3.zero;
        Utility.SetAlpha(light_Transform, 0);
        Utility.SetAlpha(statusImageTransform, 0);
        main_Obj.transform.localPosition = Vector3.zero;
        light_Transform.DOKill();
    }

    /// <summary>
    /// Returns each list's pooled instances under the same key they were spawned with.
    /// </summary>
    void DespawnObjList()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FAN_OBJ_NAME, m_FanObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIGHT_OBJ_NAME, m_LightObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EXP_NODE_OBJ_TAG, m_ExpNodeObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHAME_TAG, m_ShameObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LV_TEXT_OBJ_TAG, m_LvTextObjList);
    }
}
