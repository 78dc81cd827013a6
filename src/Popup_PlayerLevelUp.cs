/*
 * Shows the player level-up popup. From the level pair given to SetInfo it reads the level table
 * and records in tipList what the new level unlocks and which later level brings the next unlock.
 * It then fills the panel and plays a chained tween animation. In loads data before base.In, and
 * OnIn starts LevelUpAnimation. That animation ends by starting showStamp and, when the new level
 * unlocks something, UnLockAnimation, which can start the looping PowerUpTips light sweep. The OK
 * button stays hidden until the last step and closes the popup, while OnOut kills the sequences,
 * returns pooled slots and restores the start state through AnimationInit.
 */
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class Popup_PlayerLevelUp : GamePanel
{
    /// <summary>
    /// Pool tags: tip slots for later levels and icons for features unlocked now are spawned and
    /// despawned under separate tags, paired with nextOpenItemList and newOpenItemList.
    /// </summary>
    private readonly string NEXT_OPEN_ITEM_TAG = "NEXT_OPEN_ITEM_TAG";
    private readonly string NEW_OPEN_ITEM_TAG = "NEW_OPEN_ITEM_TAG";

    private List<GameObject> nextOpenItemList = new List<GameObject>();
    private List<GameObject> newOpenItemList = new List<GameObject>();
    /// <summary>
    /// Passed to both GetMaster_Data calls in In and handed back to ResetMasterData in Out.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();
    /// <summary>
    /// Maps a tip kind (UnLockSystem, UnLockBonus, NextSystem, NextBonus) to the level it belongs
    /// to; a key exists only when that kind applies, and the animations branch on which keys are
    /// present.
    /// </summary>
    private Dictionary<string, int> tipList = new Dictionary<string, int>();
    /// <summary>
    /// One light-sweep sequence per unlock panel, keyed UnLockSystem and UnLockBonus; In adds both
    /// keys, so OnOut must clear the dictionary before the next In or Dictionary.Add throws on the
    /// duplicate key.
    /// </summary>
    private Dictionary<string, Sequence> light_sparkle_sequences = new Dictionary<string, Sequence>();
    /// <summary>
    /// Stamp images still waiting for showStamp, in play order; each one moves to resetstampList
    /// once shown so AnimationInit can hide it again.
    /// </summary>
    private List<GameObject> stampList = new List<GameObject>();
    private List<GameObject> resetstampList = new List<GameObject>();

    [Header("預設物件")]
    public GameObject ok_btn;
    public GameObject level_obj;
    public GameObject nextOneSlot_obj;
    public GameObject newOneSlot_obj;
    public GameObject unLockSystem_obj;
    public GameObject unLockBonus_obj;
    public GameObject scrollView_obj;
    public Item_OneSlot unLockBonus;
    public RectTransform message_obj;
    
    [Header("圖片")]
    public Image magatama_image;
    public Image iconMask_image;

    [Header("文字")]
    public Text levelTitle_text;
    public Text level_text;
    public Text msg_text;
    public Text beforeStamina_text;
    public Text afterStamina_text;
    public Text tip_text;
    public Text unLockBonus_text;

    [Header("特效")]
    public ParticleSystem levelUp1_particle;
    public ParticleSystem levelUp2_particle;
    
    private Sequence levelUpSequence;
    private Sequence unLockSequence;
    
    public ScrollRect tip_scrolRect;
    public ContentSizeFitter sizeFitter;

    private Dictionary<string, MasterClass.Item_Data> item_data;
    private Dictionary<string, MasterClass.User_Level_Data> user_level_data;

    /// <summary>
    /// Set by SetInfo, which must run before In because CheckLevelBonus and SetLevelInfo index the
    /// level table with these values.
    /// </summary>
    private int beforeLevel;
    private int nowLevel;
    
    [Header("動畫")]
    /// <summary>
    /// 魔竭圖片透明度漸變速度
    /// </summary>
    public float tamaAlphaSpeed;
    /// <summary>
    /// 魔竭圖片動畫延遲時間
    /// </summary>
    public float tamaDelayTime;

    /// <summary>
    /// 等級數字和提示訊息的延遲動畫時間
    /// </summary>
    public float delayTime;
    /// <summary>
    /// 等級數字的放大縮小速度
    /// </summary>
    public float scaleSpeed;
    /// <summary>
    /// 提示訊息的縮放速度
    /// </summary>
    public float msgScaleSpeed;

    /// <summary>
    /// Set when the unlocked feature or reward is flagged enhanced; UnLockAnimation then starts the
    /// PowerUpTips loop for that panel.
    /// </summary>
    private bool is_unlock_bonus;
    private bool is_unlock_system;
    
    void Start()
    {
        // Every click on the OK button goes through OnClickFunction.
        EventListener.Get(ok_btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        // Clears the pending level-up animation flag as soon as the popup opens.
        GameManager.Instance.playerExpLvData.needShowLvUpAnimation = false;

        // Both tables are keyed by string; user_level_data uses the level number as text, which is
        // how every lookup below indexes it.
        item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, resetList);
        user_level_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.User_Level_Data>>(ENUM.MasterData.user_level_data, resetList);

        light_sparkle_sequences.Add("UnLockSystem", DOTween.Sequence());
        light_sparkle_sequences.Add("UnLockBonus", DOTween.Sequence());
        
        // Order matters: CheckLevelBonus fills tipList, which SetLevelInfo reads through
        // CreateNextOpen to spawn the tip slots.
        CheckLevelBonus();
        SetLevelInfo();

        base.In();
    }

    protected override void OnIn()
    {
        // The reward slot's count texts start invisible each time the popup opens.
        SetGradientAlpha(unLockBonus.gameObject, "Count_Text", 0f);
        SetGradientAlpha(unLockBonus.gameObject, "PlusValue_Text", 0f);

        // Rebuilds the tip scroll layout at once so slots spawned during In have their final size
        // and position before the message box starts growing.
        LayoutRebuilder.ForceRebuildLayoutImmediate(tip_scrolRect.GetComponent<RectTransform>());

        LevelUpAnimation();
    }

    protected override void OnOut()
    {
        // Kill(true) jumps each running sequence to its end before stopping it, so tweened values
        // settle before AnimationInit resets them.
        levelUpSequence.Kill(true);
        unLockSequence.Kill(true);

        PoolManager.Instance.DespawnList(NEXT_OPEN_ITEM_TAG, nextOpenItemList);
        PoolManager.Instance.DespawnList(NEW_OPEN_ITEM_TAG, newOpenItemList);
        light_sparkle_sequences["UnLockSystem"].Kill(true);
        light_sparkle_sequences["UnLockBonus"].Kill(true);
        light_sparkle_sequences.Clear();
        tipList.Clear();

        SetGradientAlpha(unLockBonus.gameObject, "Count_Text", 0f);
        SetGradientAlpha(unLockBonus.gameObject, "PlusValue_Text", 0f);

        // Restores the hidden start state that the next LevelUpAnimation builds on.
        AnimationInit();
    }

    public override void Out(UnityAction action)
    {
        // Hands back the tables loaded in In through resetList.
        MasterDataManager.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    #region 初始化
    public override void SetInfo(params object[] _data)
    {
        // _data[0] is the level before the gain and _data[1] the level reached; at least two
        // entries are required.
        beforeLevel = Utility.LoadInt(_data[0]);
        nowLevel = Utility.LoadInt(_data[1]);
    }

    /// <summary>
    /// 檢查哪個階層有獎勵，記錄到tipList附對應的索引值
    /// </summary>
    private void CheckLevelBonus()
    {
        // Looks at the first two features_list entries only; either one having a name marks the
        // new level as unlocking a system.
        if (user_level_data[nowLevel.ToString()].features_list[0].name.StringCheck() || user_level_data[nowLevel.ToString()].features_list[1].name.StringCheck())
        {
            tipList.Add("UnLockSystem", nowLevel);
        }

        if (user_level_data[nowLevel.ToString()].reward_name.StringCheck())
        {
            tipList.Add("UnLockBonus", nowLevel);
        }

        // Scans upward from the level after nowLevel while i stays below the table's entry count,
        // keeping only the first level with a named feature: with nowLevel 5 and the next named
        // feature at level 8, NextSystem maps to 8. Inside the loop nowLevel is a local string key
        // for i that hides the field.
        for (int i = nowLevel + 1; i < user_level_data.Count; i++)
        {
            string nowLevel = i.ToString();
            if (user_level_data[nowLevel].features_list[0].name.StringCheck() || user_level_data[nowLevel].features_list[1].name.StringCheck())
            {
                tipList.Add("NextSystem", i);
                break;
            }
        }

        // Same upward scan for the first later level with a reward, stored as NextBonus.
        for (int i = nowLevel + 1; i < user_level_data.Count; i++)
        {
            string nowLevel = i.ToString();
            if (user_level_data[nowLevel].reward_name.StringCheck())
            {
                tipList.Add("NextBonus", i);
                break;
            }
        }

        // Both unlock panels start fully transparent, title gradient and outline included, so
        // SetAlpha can fade them in.
        SetGradientAlpha(unLockSystem_obj, "Title_Text", 0f);
        SetGradientAlpha(unLockBonus_obj, "Title_Text", 0f);

        Utility.SetAlpha(unLockSystem_obj.transform, 0);
        Utility.SetAlpha(unLockBonus_obj.transform, 0);
    }

    /// <summary>
    /// 設定等級升級資訊
    /// </summary>
    private void SetLevelInfo()
    {
        int staminaIncrease = 0;
        // The old level is shown first; LevelUpAnimation swaps in nowLevel partway through.
        level_text.text = beforeLevel.ToString();
        msg_text.text = Localization.GetString("015000069");

        beforeStamina_text.text = user_level_data[beforeLevel.ToString()].ap_max.ToString();
        afterStamina_text.text = user_level_data[nowLevel.ToString()].ap_max.ToString();

        // Sums ap_gift for each level gained, beforeLevel excluded: from 3 to 5 with gifts 10 and
        // 12 the tip shows 22; with equal levels the loop is skipped and it shows 0.
        for (int i = beforeLevel + 1; i <= nowLevel; i++)
        {
            staminaIncrease += user_level_data[i.ToString()].ap_gift;
        }
        tip_text.text = Localization.GetString("015000070",staminaIncrease);

        ok_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("016000005");
        levelTitle_text.text = Localization.GetString("036000045");

        CreateNextOpen();
    }
    #endregion

    #region 提示訊息展開
    /// <summary>
    /// 如有其他解鎖提示，產生OneSlot並設置內容
    /// </summary>
    private void CreateNextOpen()
    {
        GameObject obj = new GameObject();
        MasterClass.User_Level_Data data = new MasterClass.User_Level_Data();
        string index = string.Empty;
        // Each tipList key produces its own content: the Next kinds spawn tip slots into the
        // scroll list, the UnLock kinds fill the fixed unlock panels.
        foreach (string type in tipList.Keys)
        {
            switch (type)
            {
                case "NextSystem":
                    index = tipList[type].ToString();
                    data = user_level_data[index];
                    // One tip slot per named feature of that level; a feature with feature_enhence
                    // 1 swaps the background for the PowerUp art and queues its stamp for
                    // showStamp.
                    for (int i = 0; i < data.features_list.Length; i++)
                    {
                        if (data.features_list[i].name.StringCheck())
                        {
                            obj = PoolManager.Instance.SpawnInList(NEXT_OPEN_ITEM_TAG, nextOneSlot_obj, nextOpenItemList);
                            obj.GetComponent<LevelUpTip_OneSlot>().SetTipInfo(type, index, i, data);

                            if (data.features_list[i].feature_enhence == 1)
                            {
                                obj.GetGameObject("Background_Image").SetActive(false);
                                obj.GetGameObject("PowerUp").SetActive(true);
                                stampList.Add(obj.GetGameObject("PowerUpStamp_Image"));
                                obj.GetComponent<BetterOutline>("Msg_Text").enabled = true;
                            }

                            obj.GetComponent<BetterOutline>("Msg_Text").enabled = false;
                            obj.SetActive(true);
                        }
                    }
                    break;

                case "NextBonus":
                    index = tipList[type].ToString();
                    data = user_level_data[index];
                    obj = PoolManager.Instance.SpawnInList(NEXT_OPEN_ITEM_TAG, nextOneSlot_obj, nextOpenItemList);
                    // A single slot, given the reward item's entry from item_data; reward_enhence
                    // 1 adds the PowerUp art and queues its stamp the same way.
                    obj.GetComponent<LevelUpTip_OneSlot>().SetTipInfo(type, index, 0, data, item_data[data.reward_item_id]);

                    if (data.reward_enhence == 1)
                    {
                        obj.GetGameObject("Background_Image").SetActive(false);
                        obj.GetGameObject("PowerUp").SetActive(true);
                        stampList.Add(obj.GetGameObject("PowerUpStamp_Image"));
                        obj.GetComponent<BetterOutline>("Msg_Text").enabled = true;
                    }

                    obj.GetComponent<BetterOutline>("Msg_Text").enabled = false;
                    obj.SetActive(true);
                    break;

                case "UnLockSystem":
                    data = user_level_data[tipList[type].ToString()];
                    // Each named feature gets its own icon slot at alpha 0. The PowerUp part of
                    // unLockSystem_obj is set per feature, so the last named feature decides
                    // whether it shows, while is_unlock_system stays true once any feature set it.
                    for (int i = 0; i < data.features_list.Length; i++)
                    {
                        if (data.features_list[i].name.StringCheck())
                        {
                            obj = PoolManager.Instance.SpawnInList(NEW_OPEN_ITEM_TAG, newOneSlot_obj, newOpenItemList);
                            if(data.features_list[i].feature_enhence == 1)
                            {
                                unLockSystem_obj.GetGameObject("PowerUp").SetActive(true);
                                stampList.Add(unLockSystem_obj.GetGameObject("PowerUpStamp_Image"));
                                is_unlock_system = true;
                            }
                            else
                            {
                                unLockSystem_obj.GetGameObject("PowerUp").SetActive(false);
                            }
                            obj.SetActive(true);
                            Utility.SetAlpha(obj.transform, 0);
                            obj.GetComponent<Image>("Icon_Image").sprite = SpriteManager.Instance.LoadSprite(data.features_list[i].icon);
                            obj.GetComponent<Image>("Icon_Image").SetNativeSize();
                            // icon_scale scales x and y only; z stays 1.
                            obj.GetComponent<Image>("Icon_Image").transform.localScale = new Vector3(data.features_list[i].icon_scale, data.features_list[i].icon_scale, 1);
                            obj.GetComponent<Text>("Name_Text").text = Localization.GetString(data.features_list[i].name);
                        }
                    }
                    break;

                case "UnLockBonus":
                    data = user_level_data[tipList[type].ToString()];
                    // Item types 6 and 4 keep a visible count of 1; every other type hides the
                    // count text.
                    if (item_data[data.reward_item_id].type == 6 || item_data[data.reward_item_id].type == 4)
                    {
                        unLockBonus.SetInfo(data.reward_item_id, item_data[data.reward_item_id].quality,1, ENUM.ItemOneSlotType.Item)
                            .EnableLongPressShowItemDetail();
                    }
                    else
                    {
                        unLockBonus.SetInfo(data.reward_item_id, item_data[data.reward_item_id].quality, 
                                ENUM.ItemOneSlotType.Item)
                            .EnableLongPressShowItemDetail()
                            .HideCountText();
                    }

                    // An enhanced reward shows the PowerUp art on the bonus panel, queues its
                    // stamp and enables the light sweep.
                    if(data.reward_enhence == 1)
                    {
                        unLockBonus_obj.GetGameObject("PowerUp").SetActive(true);
                        stampList.Add(unLockBonus_obj.GetGameObject("PowerUpStamp_Image"));
                        is_unlock_bonus = true;
                    }
                    else
                    {
                        unLockBonus_obj.GetGameObject("PowerUp").SetActive(false);
                    }

                    unLockBonus_text.text = Localization.GetString(data.reward_name);
                    break;
            }
        }
    }

    /// <summary>
    /// 遞迴function顯示拍印動畫
    /// </summary>
    private void showStamp()
    {
        // Plays the first queued stamp: a 0.25s fade-in, a punch to scale 2 and a settle through
        // 1, 1.1 and 1, about 0.95s in all. The last callback moves it to resetstampList, removes
        // it from stampList and recurses, so stamps play one after another. A null first entry
        // stops the chain without removing it, and since the sequence is not stored, OnOut does
        // not kill it.
        if(stampList.Count > 0)
        {
            var nextStamp = stampList.FirstOrDefault();
            if(nextStamp == null)
            {
                return;
            }
            float alpha = 0;
            Sequence sequence = DOTween.Sequence();
            sequence
                .Append(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f).OnUpdate(() =>
                {
                    nextStamp.GetComponent<Image>().color = new Color(1, 1, 1, alpha);
                }))
                .Append(nextStamp.transform.DOScale(new Vector3(2, 2, 2), 0.25f))
                .Append(nextStamp.transform.DOScale(new Vector3(1f, 1f, 1f), 0.15f))
                .Append(nextStamp.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.15f))
                .Append(nextStamp.transform.DOScale(new Vector3(1, 1, 1), 0.15f))
                .AppendCallback(() =>
                {
                    resetstampList.Add(nextStamp);
                    stampList.Remove(nextStamp);
                    if(stampList.Count > 0)
                    {
                        showStamp();
                    }
                });
        }
    }

    /// <summary>
    /// 設定字型的顯示透明度
    /// </summary>
    private void SetGradientAlpha(GameObject obj, string path, float alpha)
    {
        // Color is a struct, so each colour is copied, its alpha changed and written back; the
        // gradient's top and bottom colours and the outline colour of the Text at path all receive
        // the same alpha.
        Color topColor = obj.GetComponent<TextGradient>(path).topColor;
        Color bottomColor = obj.GetComponent<TextGradient>(path).bottomColor;
        Color outLineColor = obj.GetComponent<BetterOutline>(path).effectColor;
        topColor.a = alpha;
        bottomColor.a = alpha;
        outLineColor.a = alpha;
        obj.GetComponent<TextGradient>(path).topColor = topColor;
        obj.GetComponent<TextGradient>(path).bottomColor = bottomColor;
        obj.GetComponent<BetterOutline>(path).effectColor = outLineColor;
    }

    /// <summary>
    /// 升級動畫初始化
    /// </summary>
    private void AnimationInit()
    {
        // Stamps already played become transparent again and are forgotten.
        foreach(GameObject stamp in resetstampList)
        {
            stamp.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }
        resetstampList.Clear();
        magatama_image.color = new Color(1, 1, 1, 0);
        iconMask_image.color = new Color(1, 1, 1, 0);
        levelTitle_text.gameObject.SetActive(false);
        // The message box collapses to zero height at width 807, the same width LevelUpAnimation
        // keeps while growing it.
        message_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(807, 0);
        Utility.SetAlpha(message_obj.transform, 0);
        level_obj.transform.localPosition = Vector3.zero;
        ok_btn.SetActive(false);
        unLockSystem_obj.GetGameObject("UnLock_Particle").SetActive(false);
        unLockBonus_obj.GetGameObject("UnLock_Particle").SetActive(false);

        // The power-up light strips start hidden; only PowerUpTips reveals them.
        Utility.SetAlpha(unLockBonus_obj.GetComponent<Transform>("PowerUp/TopLight_Image"), 0);
        Utility.SetAlpha(unLockBonus_obj.GetComponent<Transform>("PowerUp/BotLight_Image"), 0);
        Utility.SetAlpha(unLockSystem_obj.GetComponent<Transform>("PowerUp/TopLight_Image"), 0);
        Utility.SetAlpha(unLockSystem_obj.GetComponent<Transform>("PowerUp/BotLight_Image"), 0);
        unLockBonus_obj.GetGameObject("PowerUp").SetActive(false);
        unLockSystem_obj.GetGameObject("PowerUp").SetActive(false);
        // The unlock panels stay inactive until SetAlpha activates them during UnLockAnimation.
        unLockSystem_obj.SetActive(false);
        unLockBonus_obj.SetActive(false);
    }
    #endregion

    private void LevelUpAnimation()
    {
        float tamaAlpha = 0f;
        float iconMaskAlpha = 0f;
        float msgAlpha = 0f;
        float msgHeight = 0f;
        float levelPosY = 0f;
        float titlePosY = 0f;

        // Layout depends on whether a later-level tip exists: with one, the message grows to 726,
        // the level and title rise to 367 and 457, and the scroll view shows; without, the values
        // are 327, 169 and 259 and it hides. The title stays 90 above the level in both cases.
        if (tipList.ContainsKey("NextSystem") || tipList.ContainsKey("NextBonus"))
        {
            msgHeight = 726f;
            levelPosY = 367f;
            titlePosY = 457f;
            scrollView_obj.gameObject.SetActive(true);
        }
        else
        {
            msgHeight = 327f;
            levelPosY = 169f;
            titlePosY = 259f;
            scrollView_obj.gameObject.SetActive(false);
        }

        // Kill(true) ends any earlier run at its final state before a new sequence replaces it.
        levelUpSequence.Kill(true);
        levelUpSequence = DG.Tweening.DOTween.Sequence();
        // Prepended so the first particle and sound fire at time zero, ahead of the tamaDelayTime
        // wait.
        levelUpSequence.PrependCallback(() => 
        {
            levelUp1_particle.Play();
            AudioManager.Instance.PlayEffect("bat_ma_ef01");
        });
        levelUpSequence.AppendInterval(tamaDelayTime);
        levelUpSequence.Append(DOTween.To(() => tamaAlpha, x => tamaAlpha = x, 1, tamaAlphaSpeed).OnUpdate(() => 
        {
            Utility.SetAlpha(magatama_image.transform, tamaAlpha, null);
        }));
        // Join runs the icon mask fade alongside the magatama fade, both over tamaAlphaSpeed.
        levelUpSequence.Join(DOTween.To(() => iconMaskAlpha, x => iconMaskAlpha = x, 1, tamaAlphaSpeed).OnUpdate(() =>
        {
            Utility.SetAlpha(iconMask_image.transform, iconMaskAlpha, null);
        }));

        levelUpSequence.AppendInterval(delayTime);
        // After delayTime the level text switches to nowLevel with the second particle and sound,
        // and both images vanish at once.
        levelUpSequence.AppendCallback(() => 
        {
            levelUp2_particle.Play();
            AudioManager.Instance.PlayEffect("bat_ma_ef03");
            level_text.text = nowLevel.ToString();
            magatama_image.color = new Color(1,1,1,0);
            iconMask_image.color = new Color(1, 1, 1, 0);
        });
        // Punches the level number to twice its size, then settles at 1.6, each step taking
        // scaleSpeed.
        levelUpSequence.Append(level_obj.transform.DOScale(new Vector3(2, 2, 1), this.scaleSpeed));
        levelUpSequence.Append(level_obj.transform.DOScale(new Vector3(1.6f, 1.6f, 1f), this.scaleSpeed));

        levelUpSequence.AppendInterval(this.delayTime);
        // Message growth, its fade-in and the upward moves of level and title all run together
        // over msgScaleSpeed; PowerUpStamp_Image is named in the list given to Utility.SetAlpha,
        // leaving the stamps' alpha to showStamp.
        levelUpSequence.Append(message_obj.GetComponent<RectTransform>().DOSizeDelta(new Vector2(807, msgHeight), this.msgScaleSpeed));
        levelUpSequence.Join(DOTween.To(() => msgAlpha, x => msgAlpha = x, 1, msgScaleSpeed).OnUpdate(() =>
        {
            Utility.SetAlpha(message_obj.transform, msgAlpha, new List<string>() { "PowerUpStamp_Image" });
        }));

        levelUpSequence.Join(level_obj.transform.DOLocalMoveY(levelPosY, msgScaleSpeed));
        levelUpSequence.Join(levelTitle_text.transform.DOLocalMoveY(titlePosY, msgScaleSpeed));

        levelUpSequence.AppendInterval(0.1f);
        // Stamps start here; when the new level unlocks something, the OK button waits for
        // UnLockAnimation, otherwise it appears now.
        levelUpSequence.AppendCallback(() => 
        {
            levelTitle_text.gameObject.SetActive(true);
            showStamp();
            if (tipList.ContainsKey("UnLockSystem") || tipList.ContainsKey("UnLockBonus"))
            {
                UnLockAnimation();
            }
            else
            {
                ok_btn.SetActive(true);
            }
        });
    }

    private void UnLockAnimation()
    {
        float unLockSystemAlpha = 0f;
        float unLockBonusAlpha = 0f;

        // Fades the system panel in over 0.25s, waits 0.5s, then fades the bonus panel over 0.25s.
        // Both fades run even when a panel has no tipList entry, because SetAlpha then does
        // nothing, so the OK button appears about 1s after the start.
        unLockSequence.Kill(true);
        unLockSequence = DG.Tweening.DOTween.Sequence();
        unLockSequence.Append(DOTween.To(() => unLockSystemAlpha, x => unLockSystemAlpha = x, 1, 0.25f).OnUpdate(() =>
        {
            SetAlpha("UnLockSystem", unLockSystem_obj, unLockSystemAlpha);
        }))
        .AppendInterval(0.5f)
        .Append(DOTween.To(() => unLockBonusAlpha, x => unLockBonusAlpha = x, 1, 0.25f).OnUpdate(() =>
        {
            SetAlpha("UnLockBonus", unLockBonus_obj, unLockBonusAlpha);
        }))
        .AppendCallback(() => 
        {
            // Light sweeps start only for panels whose content is flagged enhanced.
            if (is_unlock_system)
            {
                PowerUpTips(unLockSystem_obj, "UnLockSystem");
            }

            if (is_unlock_bonus)
            {
                PowerUpTips(unLockBonus_obj, "UnLockBonus");
            }

            ok_btn.SetActive(true);
        });
    }


    private void SetAlpha(string type, GameObject obj, float alpha)
    {
        // A type without a tipList entry leaves its panel hidden.
        if (tipList.ContainsKey(type))
        {
            // On the first update the panel is activated at alpha 0 and its unlock particle
            // started; later updates skip both because the objects are already active.
            if (!obj.activeSelf)
            {
                Utility.SetAlpha(obj.transform, 0);
                obj.SetActive(true);
            }
            if (!obj.GetGameObject("UnLock_Particle").activeSelf)
            {
                obj.GetGameObject("UnLock_Particle").SetActive(true);
                obj.GetComponent<ParticleSystem>("UnLock_Particle").Play();
            }

            SetGradientAlpha(obj, "Title_Text", alpha);
            // Fading a whole panel would also raise the four light strips, so every update forces
            // them back to 0; PowerUpTips alone shows them.
            Utility.SetAlpha(obj.transform, alpha, new List<string>() { "PowerUpStamp_Image" });
            Utility.SetAlpha(unLockBonus_obj.GetComponent<Transform>("PowerUp/TopLight_Image"), 0);
            Utility.SetAlpha(unLockBonus_obj.GetComponent<Transform>("PowerUp/BotLight_Image"), 0);
            Utility.SetAlpha(unLockSystem_obj.GetComponent<Transform>("PowerUp/TopLight_Image"), 0);
            Utility.SetAlpha(unLockSystem_obj.GetComponent<Transform>("PowerUp/BotLight_Image"), 0);
        }
    }

    /// <summary>
    /// 執行關閉Panel
    /// </summary>
    /// <param name="btn"></param>
    private void OnClickFunction(GameObject btn)
    {
        // Only the OK button closes the popup, after playing the confirm sound.
        if (btn == this.ok_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Confirm);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.PlayerLevelUp);
        }
    }

    private void PowerUpTips(GameObject obj, string key)
    {
        var top_light_rect = obj.GetComponent<RectTransform>("PowerUp/TopLight_Image");
        var bot_light_rect = obj.GetComponent<RectTransform>("PowerUp/BotLight_Image");

        // Each call makes the strips visible again, since the previous cycle hid them.
        Utility.SetAlpha(top_light_rect.transform, 1);
        Utility.SetAlpha(bot_light_rect.transform, 1);

        float delaySpeed = 0.8f;

        // Half the sweep span: the top strip moves from -10 to -345 and the bottom one from 10 to
        // 345.
        float middle = 355;

        // Kills the sequence stored under key and stores a new one; when called from its own final
        // callback, this ends the cycle that just ran.
        light_sparkle_sequences[key].Kill(true);
        light_sparkle_sequences[key] = DOTween.Sequence();
        // One cycle snaps the strips to -10 and 10, waits 0.1s, sweeps them outward over 0.8s with
        // OutCirc while both side masks fade to 0.8, then hides the strips and snaps them back. It
        // then fades the masks to 0.48 over 0.4s, waits 2s and calls PowerUpTips again, about 3.3s
        // per cycle, repeating until OnOut kills it.
        light_sparkle_sequences[key]
            .Prepend(top_light_rect.DOAnchorPosX(-10f, 0f))
            .Prepend(bot_light_rect.DOAnchorPosX(10f, 0f))
            .AppendInterval(.1f)
            .Append(top_light_rect.DOAnchorPosX(-middle + 10f, delaySpeed).SetEase(Ease.OutCirc))
            .Join(bot_light_rect.DOAnchorPosX(middle - 10f, delaySpeed).SetEase(Ease.OutCirc))
            .Join(obj.GetComponent<Image>("PowerUp/RightMask_Image").DOFade(0.8f, delaySpeed).SetEase(Ease.OutCirc))
            .Join(obj.GetComponent<Image>("PowerUp/LeftMask_Image").DOFade(0.8f, delaySpeed).SetEase(Ease.OutCirc))
            .AppendCallback(() =>
            {
                Utility.SetAlpha(top_light_rect, 0);
                Utility.SetAlpha(bot_light_rect, 0);
            })
            .Append(top_light_rect.DOAnchorPosX(-10f, 0f))
            .Join(bot_light_rect.DOAnchorPosX(10f, 0f))
            .Join(obj.GetComponent<Image>("PowerUp/LeftMask_Image").DOFade(0.48f, 0.4f))
            .Join(obj.GetComponent<Image>("PowerUp/RightMask_Image").DOFade(0.48f, 0.4f))
            .AppendInterval(2.0f)
            .AppendCallback(() =>
            {
                PowerUpTips(obj, key);
            });
    }
}
