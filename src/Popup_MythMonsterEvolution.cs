/*
 * Runs a popup that plays the evolution of one of the player's myth monsters. SetInfo must run
 * first: it stores the monster ID, that monster's server data and a close callback. In then loads
 * two master tables and calls SetUI, which loads the before and after Spine skeletons and fills in
 * the name, title and ability rows. OnIn builds one DOTween sequence that flashes a white mask,
 * swaps the before skeleton for the after skeleton, shows the power change and slides the panels
 * in. A tap during the sequence jumps to its end, a later tap runs the callback and closes the
 * popup, and OnOut and Out reset the state so the popup can open again.
 */
using DG.Tweening;
using ElneRo;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MasterClass;
using APIClass;




/// <summary>
/// 神獸進化
/// </summary>
public class Popup_MythMonsterEvolution : GamePanel
{
    /// <summary>
    /// Taken from SetInfo's second argument; it is run only on a tap after the sequence has
    /// finished, just before the popup closes.
    /// </summary>
    UnityAction callBack_action;

    #region Public參數
    /// <summary>
    /// 神獸狀態 (預製體)
    /// </summary>
    public GameObject stateOneSlot_obj;
    /// <summary>
    /// 點擊螢幕
    /// </summary>
    public GameObject tap_obj;
    /// <summary>
    /// 按鈕點擊以UI物件
    /// </summary>
    public GameObject right_obj;
    /// <summary>
    /// 點擊螢幕以UI物件
    /// </summary>
    public GameObject tapTip_obj;
    /// <summary>
    /// 神獸Before介紹動畫物件
    /// </summary>
    public SkeletonGraphic before_spine;
    /// <summary>
    /// 神獸After介紹動畫物件
    /// </summary>
    public SkeletonGraphic after_spine;
    /// <summary>
    /// 進化特效
    /// </summary>
    public ParticleSystem evolution_particle;
    /// <summary>
    /// 神獸特效
    /// </summary>
    public ParticleSystem beastOura_particle;
    /// <summary>
    /// 神獸介紹區域
    /// </summary>
    public Image bg_image;
    /// <summary>
    /// 白色遮罩
    /// </summary>
    public Image whiteMask_image;

    /// <summary>
    /// 神獸進化的標題
    /// </summary>
    public Text title_text;
    /// <summary>
    /// 神獸名稱
    /// </summary>
    public Text name_text;
    /// <summary>
    /// 戰力顯示
    /// </summary>
    public GameObject showPower_Obj;
    #endregion

    #region Tween
    /// <summary>
    /// 神獸進化的DOTween
    /// </summary>
    private Sequence evolutionSequence;
    #endregion

    #region Dictionary
    /// <summary>
    /// Keyed by creature ID and filled in In. SetMythMonsterQuality and SetState index it with
    /// mythMonsterID, so that ID must be present as a key.
    /// </summary>
    public Dictionary<string, M_Creature_Data> master_MCreature;                                    // 生物
    /// <summary>
    /// Keyed by the monster's quality_lv as a string, for example quality_lv 3 is looked up as "3".
    /// </summary>
    private Dictionary<string, Quality_Disp_Data> master_quality_disp_data;                          // 生物顯示等級Tag
    #endregion

    #region List
    /// <summary>
    /// Pool tag shared by the SpawnInList call in SetState and the DespawnList call in OnOut.
    /// </summary>
    private readonly string STATE_ITEM_TAG = "STATE_ITEM_TAG";                                      // 技能PoolManager記錄的ID
    /// <summary>
    /// Collects every ability row spawned by SetState so that OnOut can return all of them to the
    /// pool in one call.
    /// </summary>
    private List<GameObject> stateList = new List<GameObject>();                                    // 技能清單
    /// <summary>
    /// Passed to each GetMaster_Data call in In, then handed to ResetMasterData in Out to release
    /// those same tables.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();                          // 需要重置的調整表
    #endregion

    #region 自定義參數
    // ----------- Internal -----------
    /// <summary>
    /// 進化的時候播動畫等待時間
    /// </summary>
    private float waitTime = 2.5f;
    /// <summary>
    /// 白色遮罩顯示後轉換的等待秒數
    /// </summary>
    private float waitTime2 = 0.7f;
    /// <summary>
    /// 白色遮罩淡入的時間
    /// </summary>
    private float maskSpeed = 0.5f;
    #endregion

    #region GameObject
    /// <summary>
    /// Looked up in SetInfo from the player's beast list by mythMonsterID; its quality_lv selects
    /// the name tag and colour.
    /// </summary>
    private APIClass.Player_Beast_List.Beast_Data targetMythMonsterData;                            // 神獸伺服器資料
    #endregion 

    #region string
    private string mythMonsterID;                          // 神獸ID
    #endregion

    #region UnityDefault
    /// <summary>
    /// 抓取元件事件回調
    /// </summary>
    private void Start()
    {
        // 點擊螢幕回調
        EventListener.Get(tap_obj).onClick = OnClick;
    }
    /// <summary>
    /// 開始時要做甚麼事
    /// </summary>
    public override void In()
    {
        //初始化調整表
        this.master_MCreature = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, M_Creature_Data>>(ENUM.MasterData.m_creature_data, resetList);
        // Both tables are assigned before SetUI, because SetUI and the methods it calls index
        // them.
        this.master_quality_disp_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, resetList);

        SetUI();
        base.In();
    }
    /// <summary>
    /// 畫面開啟後...
    /// </summary>
    protected override void OnIn()
    {
        // Starts the evolution sequence once the panel's opening has completed.
        PlayEvolutionAnimation();
    }
    /// <summary>
    /// 介面關閉時
    /// </summary>
    protected override void OnOut()
    {
        //殺死神獸進化DOTween
        evolutionSequence.Kill(true);
        
        // 回收神獸能力
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STATE_ITEM_TAG, stateList);

        // 神獸動畫物件Clear
        before_spine.Clear();
        // Clearing both skeletons lets the next opening load different skeleton data into them.
        after_spine.Clear();

        //介面關閉時的初始化
        before_spine.gameObject.SetActive(false);
        after_spine.gameObject.SetActive(false);
        // Reactivated here because a skip in OnClick hides the evolution particle object.
        evolution_particle.gameObject.SetActive(true);
        beastOura_particle.gameObject.SetActive(true);
    }
    /// <summary>
    /// 關閉時要做甚麼事
    /// </summary>
    /// <param name="action">動作</param>
    public override void Out(UnityAction action = null)
    {
        // Releases the tables that In recorded in resetList.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);       
        // Collapses the background height to 0 while keeping its width, so the DOSizeDelta to (0,
        // 240) grows it again on the next opening.
        bg_image.GetComponent<RectTransform>().sizeDelta = new Vector3(bg_image.GetComponent<RectTransform>().sizeDelta.x, 0);
        base.Out(action);
    }
    #endregion

    #region SET
    /// <summary>
    /// 設定開啟時所需資訊
    /// </summary>
    /// <param name="_data">資料</param>
    public override void SetInfo(params object[] _data)
    {
        // _data[0] is the monster ID and _data[1] the close callback. The ID must be a key of the
        // player's beast_data, or the indexer throws.
        mythMonsterID = _data[0].LoadString();
        targetMythMonsterData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Beast_List().beast_data[mythMonsterID];
        callBack_action = (UnityAction)_data[1];
    }
    /// <summary>
    /// 設定UI
    /// </summary>
    private void SetUI()
    {
        // Skeleton keys are the ID plus "_ch" for the before form and "_ad" for the after form;
        // each load callback initializes its skeleton in a coroutine.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadMythMonsterSpine(mythMonsterID + "_ch", before_spine, () =>
        {
            this.StartCoroutine(InitializeSpine(before_spine));
        });
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadMythMonsterSpine(mythMonsterID + "_ad", after_spine, () =>
        {
            this.StartCoroutine(InitializeSpine(after_spine));
        });

        //設定品質
        SetMythMonsterQuality();
        // Sets the evolution title text from localization key "038000086".
        title_text.text = Localization.GetString("038000086");

        //設置屬性
        SetState();
    }
    /// <summary>
    /// 設置神獸進化文字以及顏色
    /// </summary>
    void SetMythMonsterQuality()
    {
        // Both the tag and the colour come from the same quality row.
        string quality_tag = master_quality_disp_data[targetMythMonsterData.quality_lv.ToString()].quality_tag;
        string color = master_quality_disp_data[targetMythMonsterData.quality_lv.ToString()].color;

        // When StringCheck fails, the tag is replaced with an empty string, so the name shows with
        // no quality suffix.
        quality_tag = Utility.StringCheck(quality_tag) ? quality_tag : string.Empty;
        name_text.text = Localization.GetString(master_MCreature[mythMonsterID].name) + quality_tag;
        name_text.color = Utility.HexToColor(color);
    }
    /// <summary>
    /// 搜集API資料進行初始化SPINE
    /// </summary>
    private IEnumerator InitializeSpine(SkeletonGraphic spine)
    {
        // Initialize(true) rebuilds the skeleton from the loaded data; the coroutine then waits
        // only until AnimationState exists, and does nothing afterward.
        spine.Initialize(true);
        yield return new WaitUntil(() => spine.AnimationState != null);
    }
    /// <summary>
    /// 設置屬性的資料
    /// </summary>
    private void SetState()
    {
        // Each addition_ability entry holds an attribute type in [0], parsed to int, and a raw
        // value in [1]. The value is scaled by GetAttributeValue using the monster's level and
        // quality, and one pooled row is spawned per entry.
        int str = 0;
        for (int i = 0; i < master_MCreature[mythMonsterID].addition_ability.Length; i++)
        {
            str = Utility.LoadInt(master_MCreature[mythMonsterID].addition_ability[i][0]);
            float value = MonoBehaviourSingleton<GameManager>.Instance.GetAttributeValue(
            master_MCreature[mythMonsterID].addition_ability[i][1], MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Beast_List().beast_data[mythMonsterID].lv, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Beast_List().beast_data[mythMonsterID].quality_lv);

            // 引用一個神獸能力預置物
            GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(STATE_ITEM_TAG, stateOneSlot_obj, stateList);
            go.SetActive(true);
            // 讀取技能圖片
            Utility.GetComponent<Image>(go, "Icon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FIGHTING_ICON_DEFAULT_NAME + str);
            // 讀取技能名稱
            Utility.GetComponent<Text>(go, "Name_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(str);
            // 讀取技能數值
            Utility.GetComponent<Text>(go, "Value_Text").text = "+" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(str, value, false);
        }
    }
    #endregion

    #region Play
    /// <summary>
    /// 神獸進化
    /// </summary>
    private void PlayEvolutionAnimation()
    {
        // Local value captured by the tween's getter and setter; it goes from 0 to 1 over
        // maskSpeed seconds and is applied to the mask each update.
        float alpha = 0;
        // Kills any earlier sequence before a new one is built, so two sequences never drive the
        // same objects.
        evolutionSequence.Kill();
        evolutionSequence = DOTween.Sequence();
        evolutionSequence.
               PrependCallback(() =>
               {
                   // Parks the right panel at x 1500 so the last tween can slide it to 0. The
                   // timeline runs: particle, a 2.5 s wait, a 0.5 s fade ending at 3.0 s, a 0.7 s
                   // wait ending at 3.7 s, the swap, the background growing until 3.95 s and the
                   // slide ending at 4.2 s.
                   right_obj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(1500, 0, 0);
                   tapTip_obj.gameObject.SetActive(false);
                   evolution_particle.gameObject.SetActive(true);
                   before_spine.gameObject.SetActive(true);
                   after_spine.gameObject.SetActive(false);
                   before_spine.AnimationState.SetAnimation(0, "idle", true);

               }).AppendCallback(() =>
               {
                   evolution_particle.Play();
               }).AppendInterval(waitTime).Append(
                   // 白色遮罩由透明閃到實體白色
                   DOTween.To(() => alpha, x => alpha = x, 1f, maskSpeed).OnUpdate(() =>
                   {
                       whiteMask_image.transform.SetAlpha(alpha);
                   })
               ).AppendInterval(waitTime2).AppendCallback(() =>
               {
                   // 轉職
                   before_spine.gameObject.SetActive(false);
                   after_spine.gameObject.SetActive(true);
                   // Plays "happy" once, then queues "idle" to loop right after it.
                   after_spine.AnimationState.SetAnimation(0, "happy", false);
                   after_spine.AnimationState.AddAnimation(0, "idle", true, 0);
                    // 白色遮罩顯示消失
                    whiteMask_image.transform.SetAlpha(0);
                   beastOura_particle.Play();

                   //戰鬥力UI顯示
                   showPower_Obj.GetComponent<PowerUpShow>().ShowPower(MonoBehaviourSingleton<DataManager>.Instance.TmpPowerBeforeLvUp, MonoBehaviourSingleton<DataManager>.Instance.TmpPowerAfterLvUp - MonoBehaviourSingleton<DataManager>.Instance.TmpPowerBeforeLvUp);
               }).Append(bg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0, 240), 0.25f).SetEase(Ease.OutBack)).
               Append(right_obj.GetComponent<RectTransform>().DOAnchorPosX(0, 0.25f).SetEase(Ease.OutBack)).
               AppendCallback(() =>
               {
                   // The tap tip appears only at the end, when the next tap will close the popup.
                   tapTip_obj.gameObject.SetActive(true);
               });


    }
    #endregion

    #region 按鈕 function

    /// <summary> 按鈕點擊回調 </summary>
    private void OnClick(GameObject btn)
    {
        if (btn == tap_obj)
        {
            // A tap while the sequence plays jumps it to its end. It then forces the final visual
            // state: particle hidden, aura playing, and the after skeleton looping idle without
            // the "happy" clip.
            if (evolutionSequence.IsPlaying())
            {
                evolutionSequence.Complete();
                evolution_particle.gameObject.SetActive(false);
                beastOura_particle.Play();
                after_spine.AnimationState.SetAnimation(0, "idle", true);
            }
            else
            {
                //關卡介面需刷新資料
                if (callBack_action != null)
                {
                    // The callback runs before the popup is closed.
                    callBack_action();
                }

                //關閉介面
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.MythMonsterEvolution);
            }
        }
    }
    #endregion
}
