/*
 * Shows the stage result popup. SetInfo stores the clear time and the per-condition flags, and
 * loads the level and item master tables. In builds every part of the UI through RefreshUI with
 * the exit buttons hidden, and fades in the frame. OnIn starts a chain that reveals each reached
 * star in turn and then runs ExpAnimation, which rolls the exp bar through any level-ups. The
 * chain ends by opening the level-up popup or by enabling continue, skip and back. Every exit
 * resets the master data, loads the Menu scene and closes the popup, and OnOut returns all pooled
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using UnityEngine.UI.Extensions;
using Spine.Unity;
using UnityEngine.Events;

public class Popup_StageFinish : GamePanel
{
    public UnityEngine.UI.Image frameImage;
    public RawImage guardRawImage;
    public SkeletonGraphic charSpine;
    public GameObject continueObj;
    public Text continueText;
    public Text goldText;
    public Text clearStageTimeText;
    public Text playerLvText;
    public Text playerExpText;
    public Image expBarImage;
    public Text addExpText;
    public GameObject sssRewardItemObj;
    public GameObject[] starRoots_obj;
    public ScrollSnap itemSnap;
    public GameObject itemObj;
    public GameObject itemLayoutObj;
    public GameObject conditionObj;
    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject skipObj;
    public GameObject star_obj;
    public GameObject rank_obj;

    /// <summary>
    /// Each pooled list is spawned and despawned under its own tag, so these tags must match
    /// between the Spawn and Despawn calls.
    /// </summary>
    private readonly string ITEM_LAYOUT_OBJ_TAG = "StageFinish_ITEM_LAYOUT_OBJ_TAG";
    private readonly string ITEM_OBJ_TAG = "StageFinish_ITEM_OBJ_TAG";
    private readonly string CONDITION_OBJ_TAG = "StageFinish_CONDITION_OBJ_TAG";
    private readonly string CLEARSTAR_ITEM_TAG = "CLEARSTAR_ITEM_TAG";
    private readonly string RANK_ITEM_TAG = "RANK_ITEM_TAG";

    /// <summary>
    /// Drop items are grouped into layout pages of five.
    /// </summary>
    private readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 5;
    
    private List <GameObject> m_ItemLayoutObjList = new List <GameObject>();
    private List <GameObject> m_ItemObjList = new List <GameObject>();
    private List <GameObject> m_ConditionObjList = new List <GameObject>();
    /// <summary>
    /// starList gets one star per condition, in order, so the index of each star matches
    /// threeStarConditionReachedArray.
    /// </summary>
    private List<GameObject> starList = new List<GameObject>();
    private List<GameObject> rankList = new List<GameObject>();
    private int clearStageTime;
    private Dictionary<string, MasterClass.User_Level_Data> user_level_data;
    private Dictionary<string, MasterClass.Item_Data> item_data;

    /// <summary>
    /// An entry equal to 1 means that condition was reached; any other value is treated as not
    /// reached. SetInfo replaces the whole array.
    /// </summary>
    private int[] threeStarConditionReachedArray = new int[3];
    /// <summary>
    /// OnBack does nothing while this flag is false. The flag is set to true by OnFocus or at the
    /// end of the exp animation.
    /// </summary>
    private bool canClickBack = false;

    /// <summary>
    /// This list is filled by the GetMaster_Data calls in SetInfo and handed to ResetMasterData on
    /// every exit path.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

    #region Monobehaviour functions

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    #endregion

    #region Main functions
    void RegisterBtnsEvent()
    {
        EventListener.Get(skipObj).onClick = OnClickFunction;
        EventListener.Get(continueObj).onClick = OnClickFunction;
        itemSnap.onPageChange += OnPageChange;
    }

    public override void SetInfo(params object[] _data)
    {
        // SetInfo must run before In, because RefreshUI reads user_level_data, item data and both
        // values taken from _data.
        user_level_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.User_Level_Data>>(ENUM.MasterData.user_level_data, resetList);
        item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, resetList);
        // _data[0] is the clear time. _data[1] must be an int[], since the direct cast throws for
        // any other type.
        clearStageTime = Utility.LoadInt(_data[0]);
        threeStarConditionReachedArray = (int[])_data[1];
    }


    void OnPageChange(int page)
    {
        // Example: with MaxPage 3, page 0 hides the left arrow and page 2 hides the right arrow.
        // With a single page, both arrows are hidden.
        leftArrowObj.SetActive(page != 0);
        rightArrowObj.SetActive(page != itemSnap.MaxPage - 1);
    }

    void SetUILocalizationLabel()
    {
        continueText.text = Localization.GetString("009000028");
        Utility.GetComponent<Text>(sssRewardItemObj.transform.parent.gameObject, "Title_Text").text = Localization.GetString("010000053");
    }

    #endregion

    #region OnClick functions
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == skipObj || clickedObj == continueObj)
        {
            // This is the same exit as OnBack but without the canClickBack check, because these
            // buttons are only shown once leaving is allowed.
            MasterDataManager.Instance.ResetMasterData(resetList);
            StartCoroutine(GameManager.Instance.LoadScene("Menu"));
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.StageFinish);
        }
    }
    #endregion

    #region Pipeline
    public override void In()
    {
        canClickBack = false;
        // The buttons stay hidden until the star and exp chain finishes or OnFocus runs.
        continueObj.SetActive(false);
        skipObj.SetActive(false);
        RefreshUI();
        GameManager.Instance.onBack = OnBack;
        // Fades the frame to alpha 0.5 over 0.25 seconds.
        DG.Tweening.ShortcutExtensions46.DOFade(this.frameImage, 0.5f, 0.25f);
        base.In();
    }

    protected override void OnIn()
    {
        // The star chain starts at condition 0 after a one-second delay.
        StarAnimation(0,1f);
    }
    public override void OnFocus()
    {
        continueObj.SetActive(true);
        skipObj.SetActive(true);
        canClickBack = true;
    }
    protected override void OnOut()
    {
        GameManager.Instance.SetTextureNull(true, guardRawImage);
        charSpine.Clear();
        PoolManager.Instance.DespawnList(CONDITION_OBJ_TAG,m_ConditionObjList);
        PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        PoolManager.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
        PoolManager.Instance.DespawnList(CLEARSTAR_ITEM_TAG , starList);
        PoolManager.Instance.DespawnList(RANK_ITEM_TAG, rankList);
        continueObj.SetActive(false);
        skipObj.SetActive(false);
    }
    public override void Out(UnityAction action)
    {
        // This stops every running DOTween tween, not only this panel's, so an unfinished star or
        // exp sequence never reaches its callbacks.
        DOTween.KillAll();
        MasterDataManager.Instance.ResetMasterData(resetList);
        DG.Tweening.ShortcutExtensions46.DOFade(this.frameImage, 0f, 0.25f);
        base.Out(action);
    }
    #endregion

    #region Main

    void RefreshUI()
    {
        SetExpAndLv();
        SetClearStageTime();
        SetRank();
        SetCharSpine();
        SetGuardRawImage();
        SetGold();
        SetSSSReward();
        // This must run before OnIn, because StarAnimation indexes the stars spawned here.
        SetThreeStarCondition();
        CreateAttachmentAndSetInfo();
    }

    void SetClearStageTime()
    {
        clearStageTimeText.text = string.Format(Localization.GetString("009000025"), clearStageTime);
    }

    void SetCharSpine()
    {
        string characterID = string.Empty;
        // The first nonzero member of the party in use is shown. If every member is 0, characterID
        // stays empty.
        int partyIndex = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party;
        foreach (int memberID in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[partyIndex.ToString()])
        {
            if (memberID != 0)
            {
                characterID = memberID.ToString();
                break;
            }
        }
        // The spine stays invisible at zero scale until ShowSpine has an animation state.
        charSpine.transform.localScale = Vector3.zero;
        UnityAction callBack = () =>
        {
            StartCoroutine(ShowSpine());
        };
        AssetBundleManager.Instance.LoadCharacterSpine(characterID, charSpine, callBack);
    }

    IEnumerator ShowSpine()
    {
        charSpine.Initialize(true);
        // Waits frame by frame until Initialize has produced an AnimationState. It then loops
        // "idle" and scales the spine to 1.5.
        yield return new WaitUntil(() => {
            return charSpine.AnimationState != null;
        });      
        charSpine.AnimationState.SetAnimation(0, "idle", true);
        charSpine.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
    }


    private void SetSSSReward()
    {
        CLASS.StageInfo lastEnterStageInfo = MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo();
        int clearScore = MonoBehaviourSingleton<DataManager>.Instance.CalculateStageScore(this.threeStarConditionReachedArray, clearStageTime);

        // The reward row is hidden when the reward was already claimed or when the score does not
        // reach rank sss.
        if (lastEnterStageInfo.sssRewardAlreadyGet || DataManager.Instance.CalculateRanKByStageScore(clearScore) != ENUM.StageRank.sss)
        {
            sssRewardItemObj.transform.parent.gameObject.SetActive(false);
            return;
        }

        sssRewardItemObj.transform.parent.gameObject.SetActive(true);
        
        sssRewardItemObj.GetComponent<Item_OneSlot>().SetInfo(lastEnterStageInfo.sssReward.id, lastEnterStageInfo.sssReward.count, lastEnterStageInfo.sssReward.type).EnableLongPressShowItemDetail();
    }
    
    private void SetThreeStarCondition()
    {
        for (int i = 0; i < threeStarConditionReachedArray.Length; ++i)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(CONDITION_OBJ_TAG, conditionObj, m_ConditionObjList);
            obj.SetActive(true);
            Utility.GetComponent<Text>(obj, "Text").text = Localization.GetString(CONST.stageThreeStarConditionLocalizationKey[i]);
            // Reached conditions are drawn in white and the others in gray.
            Utility.GetComponent<Text>(obj, "Text").color = (threeStarConditionReachedArray[i] == 1) ? Color.white : Color.gray;

            GameObject starobj = PoolManager.Instance.SpawnInList(CLEARSTAR_ITEM_TAG, star_obj, starList);
            starobj.transform.SetParent(starRoots_obj[i].transform);
            starobj.transform.localPosition = Vector3.zero;
            // Each star starts fully transparent, so only reached stars become visible later in
            // StarAnimation.
            Utility.SetAlpha(starobj.transform, 0);
            starobj.SetActive(true);
        }
    }

    /// <summary>
    /// Runs recursively over the conditions. Example with [1,0,1]: star 0 fades and scales in after
    /// 1 second and plays a sound. Index 1 is not reached, so it moves on at once to index 2 with
    /// no delay. Star 2 animates, and after the last index ExpAnimation runs.
    /// </summary>
    void StarAnimation(int index, float delayTime)
    {
        if (threeStarConditionReachedArray[index] == 1)
        {
            float alpha = 0;
            Sequence starAni = DOTween.Sequence();
            starAni.AppendInterval(delayTime)
                .Append(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f).OnUpdate(() =>
                {
                    Utility.SetAlpha(starList[index].transform, alpha);
                }))
                .Join(starList[index].transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.InCirc))
                .AppendCallback(() =>
                {
                    AudioManager.Instance.PlayEffect("sys_ui_su01");
                    // The chain stops at starList.Count, so ExpAnimation runs once, after the last
                    // star.
                    if (index + 1 < starList.Count)
                    {
                        StarAnimation(index + 1, 0);
                    }
                    else
                    {
                        ExpAnimation(GameManager.Instance.playerExpLvData.oldLv, GameManager.Instance.playerExpLvData.oldExp, MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().playerExp);
                    }
                });
        }
        else
        {
            if (index + 1 < starList.Count)
            {
                StarAnimation(index + 1, 0);
            }
            else
            {
                ExpAnimation(GameManager.Instance.playerExpLvData.oldLv, GameManager.Instance.playerExpLvData.oldExp, MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().playerExp);
            }
        }
    }

    private void SetRank()
    {
        int clearScore = MonoBehaviourSingleton<DataManager>.Instance.CalculateStageScore(this.threeStarConditionReachedArray, clearStageTime);
        ENUM.StageRank rank = DataManager.Instance.CalculateRanKByStageScore(clearScore);

        PoolManager.Instance.DespawnList(RANK_ITEM_TAG, rankList);

        // One rank icon is shown by default, two for ss and three for sss. The sprite name is the
        // base name followed by the rank's enum name.
        int times = 1;
        if (rank == ENUM.StageRank.ss)
        {
            times = 2;
        }
        else if (rank == ENUM.StageRank.sss)
        {
            times = 3;
        }

        for (int i = 0; i < times; i++)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(RANK_ITEM_TAG, rank_obj, rankList);
            obj.SetActive(true);
            obj.GetComponent<Image>().sprite = SpriteManager.Instance.LoadSprite(CONST.STAGE_RANK_BASE_SPRITE_NAME + rank);
        }
    }

    void SetExpAndLv()
    {
        int playerOldLv = GameManager.Instance.playerExpLvData.oldLv;
        // The level table is keyed by the next level as a string. For example, old level 5 reads
        // entry "6" for the exp needed to reach it.
        int expLv_Up_Need_exp = user_level_data[(playerOldLv + 1).ToString()].exp;
        int playOldExp = GameManager.Instance.playerExpLvData.oldExp;

        addExpText.text = "+EXP " + MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().playerExp;

        // The float cast avoids integer division, which would leave the bar at 0 until it is full.
        expBarImage.fillAmount = (float)playOldExp / expLv_Up_Need_exp;
        playerExpText.text = playOldExp + "/" + expLv_Up_Need_exp;
        playerLvText.text = "Lv." + GameManager.Instance.playerExpLvData.oldLv;
    }

    void ExpAnimation(int startLv, int startExp, int addExp)
    {
        // Example: level 5, 80 exp, 50 added, 100 needed. Because 130 is at least 100, it tweens
        // 80 to 100, shows Lv.6, then calls ExpAnimation(6, 0, 30), which tweens 0 to 30 against
        // level 7's requirement.
        int LvUpNeedExp = user_level_data[(startLv + 1).ToString()].exp;
        int fillImageLength = startExp;
        Sequence starAni = DOTween.Sequence();
        
        expBarImage.fillAmount = (float)startExp / LvUpNeedExp;
        playerExpText.text = startExp + "/" + LvUpNeedExp;
        // The test uses >=, so landing exactly on the requirement counts as a level-up, and the
        // next call then tweens from 0 to 0.
        if (addExp + startExp >= LvUpNeedExp)
        {            
            // fillImageLength is an int, so the counter text shows whole numbers while the tween
            // runs.
            starAni.Append(DOTween.To(() => fillImageLength, x => fillImageLength = x, LvUpNeedExp, 0.25f).SetEase(Ease.OutBack).OnUpdate((() => {
                    playerExpText.text = fillImageLength + "/" + LvUpNeedExp;
                    expBarImage.fillAmount = (float)fillImageLength / LvUpNeedExp;
                })))
                .AppendCallback((() => {
                    playerLvText.text = "Lv." + (startLv + 1);
                    ExpAnimation(startLv + 1, 0, addExp - (LvUpNeedExp - startExp));
                }));
        }
        else
        {
            starAni.Append(DOTween.To(() => fillImageLength, x => fillImageLength = x, addExp + startExp, 0.5f).SetEase(Ease.InOutCubic).OnUpdate((() => {
                    playerExpText.text = fillImageLength + "/" + LvUpNeedExp;
                    expBarImage.fillAmount = (float)fillImageLength / LvUpNeedExp;
                })))
                .AppendCallback((() =>
                {
                    // In the level-up case the exit buttons are not enabled here. The level-up
                    // popup receives the old level and the user's current level.
                    if (GameManager.Instance.playerExpLvData.needShowLvUpAnimation)
                    {
                        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.PlayerLevelUp, GameManager.Instance.playerExpLvData.oldLv, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level);
                        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.PlayerLevelUp);

                    }
                    else
                    {
                        canClickBack = true;
                        continueObj.SetActive(true);
                        skipObj.SetActive(true);
                    }
                    
                }));
        }
    }

    private void CreateAttachmentAndSetInfo()
    {
        GameObject itemLayoutObj_ = null;

        CLASS.StageInfo lastEnterStageInfo = MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo();
        
        for (int i = 0; i < lastEnterStageInfo.dropArray.Length; i++)
        {
            // A new layout starts every five drops. For example, 12 drops create layouts at i = 0,
            // 5 and 10, holding 5, 5 and 2 items.
            if (i % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0)
            {
                itemLayoutObj_ = PoolManager.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG, itemLayoutObj, m_ItemLayoutObjList);
                // Each spawned layout is placed under the same parent as the template layout,
                // which serves as the scroll content.
                itemLayoutObj_.transform.SetParent(itemLayoutObj.transform.parent);
                itemLayoutObj_.SetActive(true);
            }

            var obj = PoolManager.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
            obj.transform.SetParent(itemLayoutObj_.transform);
            obj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            obj.GetComponent<Item_OneSlot>().SetInfo(lastEnterStageInfo.dropArray[i].id, lastEnterStageInfo.dropArray[i].count, lastEnterStageInfo.dropArray[i].type).EnableLongPressShowItemDetail();
            obj.SetActive(true);
            
        }
    }

    void SetGuardRawImage()
    {
        string guardId = "";
        bool hasGuardInParty = false;

        // Takes the first guardian the loop meets whose guardian_using equals 1.
        foreach (string id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data[id].guardian_using == 1)
            {
                guardId = id;
                hasGuardInParty = true;
                break;
            }
        }

        if (hasGuardInParty)
        {
            guardRawImage.gameObject.SetActive(true);
            // The guardian image is made opaque only once loading finishes.
            AssetBundleManager.Instance.LoadGuardian(guardId, guardRawImage,()=> Utility.SetAlpha(guardRawImage.transform, 1));
        }
        else
        {
            guardRawImage.gameObject.SetActive(false);
        }
    }

    void SetGold()
    {
        goldText.text = "+" + MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().gold;
    }

    private void OnBack()
    {
        // Back presses are ignored until the result animations allow leaving.
        if (!canClickBack)
        {
            return;
        }

        MasterDataManager.Instance.ResetMasterData(resetList);
        StartCoroutine(GameManager.Instance.LoadScene("Menu"));
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.StageFinish);
    }
    #endregion
}
