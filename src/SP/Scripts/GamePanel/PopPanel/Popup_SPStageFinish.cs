/*
 * Shows the stage-clear popup. SetInfo must run before In: it loads the user-level and item master
 * tables and stores the clear time and the per-condition reached array (1 = reached), which
 * SetStateInfo and StarAnimation both read. In fills every widget: level and exp bar, coin total,
 * rank icons, star texts and stars, guardian image, lead-unit spine and loot slots. OnIn then
 * reveals the earned stars one after another, and only when that chain ends is the tap button
 * activated and back input accepted. Tap or back releases master data, loads the Menu scene and
 * closes the popup, while OnOut returns all pooled objects.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_SPStageFinish : GamePanel
{
    public GameObject star_obj;                  //stage達成星星

    public GameObject rank_obj;                  //評價

    public GameObject reward_obj;                //獎勵物品

    /// <summary>
    /// Indexed by condition index in SetThreeStarCondition, so it needs an entry for every slot of
    /// the reached array.
    /// </summary>
    public GameObject[] starRoots_obj;            //星星生成點

    public GameObject arrow_obj;                 //下方箭頭

    public GameObject tap_btn;                   //Tap to Continue

    public Image frameImage;                     //背景框

    public Image exp_image;                      //exp bar

    public RawImage guard_rawImage;              //守護者rawImage

    public Spine.Unity.SkeletonGraphic unit_spine;//display角色的spine

    public Text lv_text;                         //等級

    public Text exp_text;                        //經驗值

    /// <summary>
    /// Filled by a fixed three-pass loop, so it must hold at least three Texts.
    /// </summary>
    public Text[] stars_text;                    //三星條件文字

    public Text time_text;                       //時間

    public Text gold_text;                       //幣

    public Text bonus_text;                      //BonusRewards

    public Text tap_text;                        //文字

    //物件池的tag
    readonly string CLEARSTAR_ITEM_TAG = "CLEARSTAR_ITEM_TAG";

    readonly string RANK_ITEM_TAG = "RANK_ITEM_TAG";

    readonly string REWARD_ITEM_TAG = "REWARD_ITEM_TAG";

    //星星List
    List<GameObject> starList = new List<GameObject>();

    //評價List
    List<GameObject> rankList = new List<GameObject>();

    //獎勵List
    List<GameObject> rewardList = new List<GameObject>();


    /// <summary>
    /// Shown in time_text and also fed into the stage score in SetRank.
    /// </summary>
    int clearStageTime;                                //戰鬥時間

    /// <summary>
    /// SetInfo replaces this default with the caller's array, whose length drives both the star
    /// spawn loop and the StarAnimation chain.
    /// </summary>
    int[] threeStarConditionReachedArray = new int[3];   //達成三星條件陣列
    
    Dictionary<string, MasterClass.User_Level_Data> m_UserLevelData;

    Dictionary<string, MasterClass.Item_Data> m_ItemData;
    
    /// <summary>
    /// Every GetMaster_Data call adds its table here, and ResetMasterData later releases the same
    /// list.
    /// </summary>
    List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

    /// <summary>
    /// Set false by SetStateInfo and true only when the star chain finishes; OnBack checks it,
    /// while tap_btn is simply not activated before then.
    /// </summary>
    bool canClickBack = false;

    private void Start()
    {
        // Plain assignment, so this replaces any handler already on the button.
        EventListener.Get(tap_btn).onClick = OnClickFunction;
    }

    //設定
    public override void SetInfo(params object[] _data)
    {
        m_UserLevelData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.User_Level_Data>>(ENUM.MasterData.user_level_data, m_ResetList);
        m_ItemData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, m_ResetList);

        // Expects _data[0] as the clear time and _data[1] as an int[]; a different type in slot 1
        // makes the cast throw.
        clearStageTime = Utility.LoadInt(_data[0]);
        threeStarConditionReachedArray = (int[])_data[1];
    }

    //進場
    public override void In()
    {
        //設定資訊
        SetStateInfo();

        //播放贏得戰鬥bgm
        AudioManager.Instance.PlayBGMSmooth("win_bgm_Loop", true, false);

        // Routes the global back action here; OnBack discards presses until canClickBack is set.
        GameManager.Instance.onBack = OnBack;
        // Fade Back Ground to N1 Alpha 
        frameImage.DOFade(0.5f, 0.25f);

        //進場
        base.In();
    }

    /// <summary>
    /// Starts the reveal at condition 0 after a 1-second delay; later steps use no delay.
    /// </summary>
    protected override void OnIn()
    {
        //星星祿動畫
        StarAnimation(0, 1);
    }

    protected override void OnOut()
    {
        // Drops the guardian texture and spine so the next display starts empty.
        guard_rawImage.texture = null;

        unit_spine.Clear();

        //回收物件池中的星星
        PoolManager.Instance.DespawnList(CLEARSTAR_ITEM_TAG, starList);

        //回收物件池中的評價
        PoolManager.Instance.DespawnList(RANK_ITEM_TAG, rankList);

        //回收物件池中的獎勵物品
        PoolManager.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Releases the tables loaded in SetInfo before the fade-out.
        MasterDataManager.Instance.ResetMasterData(m_ResetList);


        // Fade Back Ground to N1 Alpha 
        frameImage.DOFade(0f, 0.25f);

        base.Out(action);
    }

    //設定資訊
    public void SetStateInfo()
    {
        //設定顯示資訊
        lv_text.text = "Lv." + GameAPI.Instance.GetPlayer_Me().user_data.level;

        // Chooses the exp target: the next level's row if the table has one, otherwise the current
        // level's row. For example, level 5 with a "6" row uses row 6's exp; at the top level row
        // 5 is used instead.
        int user_level = 0;

        if (m_UserLevelData.ContainsKey((GameAPI.Instance.GetPlayer_Me().user_data.level + 1).ToString()))
        {
            user_level = GameAPI.Instance.GetPlayer_Me().user_data.level + 1;
        }
        else
        {
            user_level = GameAPI.Instance.GetPlayer_Me().user_data.level;
        }

        float next_exp = m_UserLevelData[(user_level).ToString()].exp;

        exp_text.text = GameAPI.Instance.GetPlayer_Me().user_data.exp + " / " + next_exp;

        // next_exp is a float, so this is float division; 150 exp against a 300 target fills the
        // bar to 0.5.
        exp_image.fillAmount = GameAPI.Instance.GetPlayer_Me().user_data.exp / next_exp;

        //等級使用的時間
        time_text.text = Localization.GetString("009000025", clearStageTime);
        
        //獲得幣的時間
        CheckCoin();

        //玩家評價
        SetRank();

        //三星條件
        SetThreeStarCondition();

        //守護信rawImage
        SetGuardRawImage();

        //角色spine
        SetCharSpine();

        //獎勵物品
        CreateItem();
        
        bonus_text.text = Localization.GetString("031000007");

        tap_text.text = Localization.GetString("009000028");

        // Blocks back input again while the star reveal replays.
        canClickBack = false;
    }

    //獲得幣的時間
    void CheckCoin()
    {
        // Adds the quantity of every reward_type 3 entry from the fight-start dungeon loot and the
        // victory bonus loot, skipping either list when null. For example, 100 from dungeon loot
        // plus 50 from bonus loot shows "+150"; with none the text is "+0".
        int gold = 0;

        if (GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot != null)
        {
            for (int i = 0; i < GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
            {
                //判斷是否為幣
                if (GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_type == 3)
                {
                    gold = gold + GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].quantity;
                }
            }
        }

        if (GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot != null)
        {
            for (int i = 0; i < GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot.Length; i++)
            {
                //判斷是否為幣
                if (GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot[i].reward_type == 3)
                {
                    gold = gold + GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot[i].quantity;
                }
            }
        }
       

        //設定文字
        gold_text.text = "+" + gold; 
    }

    //三星條件
    void SetThreeStarCondition()
    {
        //回收物件池中的星星
        PoolManager.Instance.DespawnList(CLEARSTAR_ITEM_TAG, starList);

        //三星條件
        for (int i = 0; i < 3; i++)
        {
            //設定三星條件文字
            stars_text[i].text = Localization.GetString(CONST.stageThreeStarConditionLocalizationKey[i]);
        }

        //達成達成三星條件
        for (int i = 0; i < threeStarConditionReachedArray.Length; i++)
        {
            //判斷是否達成
            if (threeStarConditionReachedArray[i] == 1)
            {
                //生成一個星星
                GameObject starObj = PoolManager.Instance.SpawnInList(CLEARSTAR_ITEM_TAG, star_obj, starList);
                // Parents the star under its condition's root and centres it there.
                starObj.transform.SetParent(starRoots_obj[i].transform);
                starObj.transform.localPosition = Vector3.zero;
                starObj.SetActive(true);
            }
        }
    }

    //星星亮起來的動畫
    void StarAnimation(int index, float delayTime)
    {
        // Steps through the conditions recursively, one index per call, and needs a non-empty
        // array. A reached condition fades its star from alpha 0 to 1 while scaling it to one over
        // 0.25 s, then plays the sound and moves to the next index. An unreached one moves on at
        // once. The last index enables back input and shows tap_btn.
        if (threeStarConditionReachedArray[index] == 1)
        {
            float alpha = 0;

            // Counts the reached conditions before this one to find this star's slot in starList.
            // For [1,0,1] at index 2 the count is 1, the second spawned star.
            int starIndex = 0;
            for (int i = 0; i < index; i++)
            {
                if (threeStarConditionReachedArray[i] == 1)
                {
                    starIndex++;
                }
            }

            Sequence starSequence = DOTween.Sequence();
            starSequence.AppendInterval(delayTime)
                .Append(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f).OnUpdate(() =>
                {
                    // The tween drives a local alpha value, and SetAlpha copies it onto the star's
                    // transform on each update.
                    Utility.SetAlpha(starList[starIndex].transform, alpha);
                }))
                .Join(starList[starIndex].transform.DOScale(Vector3.one, 0.25f))
                .AppendCallback(() =>
                {
                    //撥放排名星星音效
                    AudioManager.Instance.PlayEffect("sys_ui_su01");

                    if (index + 1 < threeStarConditionReachedArray.Length)
                    {
                        StarAnimation(index + 1, 0);
                    }
                    else
                    {
                        canClickBack = true;

                        tap_btn.SetActive(true);
                    }
                });
        }
        else
        { 
            if (index + 1 < threeStarConditionReachedArray.Length)
            {
                StarAnimation(index + 1, 0);
            }
            else
            {
                canClickBack = true;

                tap_btn.SetActive(true);

            }   
        }
    }

    //設定評價
    void SetRank()
    {
        // Derives a score from the reached conditions and the clear time, then maps it to a rank.
        int score = DataManager.Instance.CalculateStageScore(threeStarConditionReachedArray, clearStageTime);

        ENUM.StageRank rank = DataManager.Instance.CalculateRanKByStageScore(score);


        //回收物件池中的評價
        PoolManager.Instance.DespawnList(RANK_ITEM_TAG, rankList);

        // Number of rank icons: 1 by default, 2 for ss, 3 for sss. Each icon loads the sprite
        // named by the prefix plus the enum name, so sss shows three copies of the sprite ending
        // in "sss".
        int size = 1;

        if (rank == ENUM.StageRank.ss)
        { 
            size = 2;
        }
        else if(rank == ENUM.StageRank.sss)
        {
            size = 3;
        }
        for (int i = 0; i < size; i++)
        {
            GameObject rankObj = PoolManager.Instance.SpawnInList(RANK_ITEM_TAG, rank_obj, rankList);
            rankObj.SetActive(true);
            rankObj.GetComponent<Image>().sprite = SpriteManager.Instance.LoadSprite(CONST.STAGE_RANK_BASE_SPRITE_NAME + rank);
        }
    }

    //設定guardRawimage
    void SetGuardRawImage()
    {
        string guardID = string.Empty;

        bool found = false;

        var guardData = GameAPI.Instance.GetPlayer_Guardian().guardian_data;

        // Takes the first guardian whose guardian_using is 1 in the dictionary's enumeration
        // order; if none matches the image is hidden.
        foreach (string key in guardData.Keys)
        {
            if (guardData[key].guardian_using == 1)
            {
                guardID = key;
                found = true;
                break;
            }
        }



        if (found)
        {
            guard_rawImage.gameObject.SetActive(true);
            AssetBundleManager.Instance.LoadGuardian(guardID, guard_rawImage);
        }
        else
        {
            guard_rawImage.gameObject.SetActive(false);
        }

    }

    //設定角色spine
    void SetCharSpine()
    {
        // Shows the unit in the first slot of the player's active party, whose party_data key is
        // the use_party index as a string.
        string unitID = string.Empty;
        //使用編隊
        int use_partyIndex = GameAPI.Instance.GetPlayer_Party().use_party;

        //編隊第一個角色ID
        unitID = GameAPI.Instance.GetPlayer_Party().party_data[use_partyIndex.ToString()][0].ToString();

        AssetBundleManager.Instance.LoadCharacterSpine(unitID, unit_spine, () =>
        {
            // Runs only after the spine asset has finished loading.
            StartCoroutine(WaitUnitSpine());
        });
    }

    IEnumerator WaitUnitSpine()
    {
        // Initialises the skeleton and then waits frames until AnimationState exists, because
        // SetAnimation needs it.
        unit_spine.Initialize(true);

        yield return new WaitUntil(() => !(unit_spine.AnimationState == null));

        // Loops "attack" on track 0 and enlarges the unit to 1.5 in x and y.
        unit_spine.AnimationState.SetAnimation(0, "attack", true);

        unit_spine.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
    }

    //獎勵物品
    void CreateItem()
    {
        //副本通關獎勵
        if (GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot != null)
        {
            // Spawns one pooled slot per dungeon loot entry, followed by one per bonus loot entry,
            // in list order. Type 2 items look up their item row: Equipment and UnitMaterial take
            // the overload with a level, while other items use the shorter one. Both enable
            // long-press details. Type 3 entries get a plain slot.
            for (int i = 0; i < GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
            {
                //拿取副本的獎勵資料
                APIClass.Dungeon_Fight_Start.Reward_Data reward = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i];

                GameObject reward_item = PoolManager.Instance.SpawnInList(REWARD_ITEM_TAG, reward_obj, rewardList);
                Item_OneSlot item = reward_item.GetComponentInChildren<Item_OneSlot>(true);


                if (reward.reward_type == 2)
                {
                    
                    // 詢問並可以看到資訊
                    if (m_ItemData[reward.reward_id].type == (int)ENUM.ItemType.Equipment || m_ItemData[reward.reward_id].type == (int)ENUM.ItemType.UnitMaterial)
                    {
                        item.SetInfo(reward.reward_id, reward.quantity, reward.reward_lv, (ENUM.ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail();
                    }
                    else
                    {
                        item.SetInfo(reward.reward_id, reward.quantity, (ENUM.ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail();
                    }

                   
                    
                }
                else if(reward.reward_type == 3)
                {
                    item.SetInfo(reward.reward_id, reward.quantity, (ENUM.ItemOneSlotType)reward.reward_type);
                   
                }

                reward_item.SetActive(true);
            }
        }

        //副本額外獎勵 bonus_loot
        if (GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot != null)
        {


            for (int i = 0; i < GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot.Length; i++)
            {
                //拿取副本的獎勵資料
                APIClass.Dungeon_Fight_Victory.Reward_Data reward = GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot[i];

                GameObject reward_item = PoolManager.Instance.SpawnInList(REWARD_ITEM_TAG, reward_obj, rewardList);
                Item_OneSlot item = reward_item.GetComponentInChildren<Item_OneSlot>(true);

                if (reward.reward_type == 2)
                {

                    // 詢問並可以看到資訊
                    if (
                        m_ItemData[reward.reward_id].type == (int)ENUM.ItemType.Equipment ||
                        m_ItemData[reward.reward_id].type == (int)ENUM.ItemType.UnitMaterial
                        )
                    {
                        // Bonus loot passes a level of 0, whereas dungeon loot above passes its
                        // own reward_lv.
                        item.SetInfo(reward.reward_id, reward.quantity ,0, (ENUM.ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail();
                    }
                    else
                    {
                        item.SetInfo(reward.reward_id, reward.quantity, (ENUM.ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail();
                    }

                   
                }
                else if (reward.reward_type == 3)
                {
                    item.SetInfo(reward.reward_id, reward.quantity, (ENUM.ItemOneSlotType)reward.reward_type);  
                }
                reward_item.SetActive(true);
            }
        }
    }


    //點擊功能
    void OnClickFunction(GameObject btn)
    {
        // Sound, master-data release, Menu load and popup close, in that order; the same sequence
        // as OnBack.
        if (btn == tap_btn)
        {
            //音效
            AudioManager.Instance.PlayEffect(CONST.SE_Confirm);

            MasterDataManager.Instance.ResetMasterData(m_ResetList);

            //返回menu
            StartCoroutine(GameManager.Instance.LoadScene("Menu"));

            //關閉此pop
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SPStageFinish);
        }
    }

    void OnBack()
    {
        // Back input is ignored until the star chain has finished.
        if (!canClickBack)
        {
            return;
        }
        //音效
        AudioManager.Instance.PlayEffect(CONST.SE_Confirm);

        MasterDataManager.Instance.ResetMasterData(m_ResetList);

        //返回menu
        StartCoroutine(GameManager.Instance.LoadScene("Menu"));

        //關閉此pop
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SPStageFinish);
    }
}
