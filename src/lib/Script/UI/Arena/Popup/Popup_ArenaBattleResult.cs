/*
 * Shows the outcome of an arena challenge. SetInfo stores the win flag, and In loads item master
 * data and then fills the panel through RefreshUI. RefreshUI sets the result banner, both players'
 * portrait, name, power and rank, and pooled reward and drop entries, all read from the challenge
 * result held by GameAPI. While the light object is active, Update spins its child every frame. A
 * click resets the recorded master data and loads the Menu scene; on close, Reset clears sprites
 * and returns pooled entries, and SetInfo must run before In because RefreshUI reads battleWin.
 */
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_ArenaBattleResult : GamePanel
{    
    public Image resultImage;               //勝負結果圖

    public GameObject lightObj;             //輪轉背景（勝利時才開啟）

    public CharacterFrame selfCharScript;   //自己角色大頭貼
    public Text selfPlayerNameText;         //自己玩家名字
    public Text selfPowerText;              //自己戰力
    public Text selfRankText;               //自己排名

    public CharacterFrame enemyCharScript;  //敵方角色大頭貼
    public Text enemyPlayerNameText;        //敵方玩家名字
    public Text enemyPowerText;             //敵方戰力
    public Text enemyRankText;              //敵方排名
    
    public Text rewardTitleText;            //回獲領標題
    public GameObject rewardObj;            //回獲獎勵物件

    public Text dropTitleText;              //掉落標題
    public GameObject dropObj;              //掉落獎勵物件

    public Text continueText;               //繼續文字

    private Transform rotateLightTransform; //旋轉光轉東
    private bool battleWin;                 //是否勝利

    #region 圖
    private const string WIN_SPRITE_NAME = "common_icon_winner";
    private const string LOSE_SPRITE_NAME = "common_icon_fail";
    #endregion

    #region 物件池
    private const string ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG = "ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG";
    private const string ARENA_BATTLE_RESULT_DROP_OBJECT_TAG = "ARENA_BATTLE_RESULT_DROP_OBJECT_TAG";
    /// <summary>
    /// Loaded in SetMasterData on every In; its load is recorded in masterDataList so it can be
    /// reset later.
    /// </summary>
    private Dictionary<string, MasterClass.Item_Data> item_data;
    private List<GameObject> rewardObjList = new List<GameObject>();
    private List<GameObject> dropObjList = new List<GameObject>();
    private List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();
    #endregion

    #region 生命週期
    private void Awake()
    {
        // Find returns null when lightObj has no child named "ImageNode", and then the rotation in
        // Update throws whenever lightObj is active.
        rotateLightTransform = lightObj.transform.Find("ImageNode");

        // The handler is bound to the panel's own object, so a click that reaches the panel itself
        // continues back to the menu.
        EventListener.Get(gameObject).onClick = OnClickContinue;

        // The labels do not depend on the battle, so they are set once here instead of on each In.
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
        rewardTitleText.text = Localization.GetString("041000031");
        dropTitleText.text = Localization.GetString("025000044");
        continueText.text = Localization.GetString("009000028");
    }
    #endregion 生命週期

    #region OnClickContinue
    public void OnClickContinue(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Confirm);
        // Hands the master data types recorded in SetMasterData back to be reset before the scene
        // changes.
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(masterDataList);
        StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
    }
    #endregion

    private void Update()
    {
        CheckRotateTreasureBoxLightEffect();
    }

    #region 初始化
    public override void SetInfo(params object[] _data)
    {
        // Only the first argument is read; it is turned into a bool and later chooses the banner
        // and light effect.
        battleWin = Utility.LoadBool(_data[0]);
    }

    public override void In()
    {
        // Master data must be loaded before RefreshUI fills the entries.
        SetMasterData();
        RefreshUI();

        base.In();
    }

    private void SetMasterData()
    {
        // masterDataList goes along with the load and is later passed to ResetMasterData in Out
        // and OnClickContinue, which pairs each load with its reset.
        item_data = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, masterDataList);
    }
    #endregion 初始化

    #region 結束
    protected override void OnOut()
    {
        Reset();
    }
    #endregion 結束   

    //每個frame檢查旋轉寶箱光效
    #region CheckRotateTreasureBoxLightEffect
    private void CheckRotateTreasureBoxLightEffect()
    {
        if (lightObj.activeSelf == true)
        {
            // The rotation is 0.5 degrees per frame about negative Z, so speed follows frame rate:
            // at 60 fps that is 30 degrees per second, or one turn every 12 seconds.
            rotateLightTransform.Rotate(new Vector3(0.0f, 0.0f, -1.0f), 0.5f); //旋轉光影
        }
    }
    #endregion CheckRotateTreasureBoxLightEffect

    private void Reset()
    {
        resultImage.sprite = null;

        foreach (GameObject rewardObj in rewardObjList)
        {
            // Reward icons are blanked before going back to the pool, so a reused entry does not
            // briefly show the previous currency.
            Utility.GetComponent<Image>(rewardObj, "Image").sprite = null;
        }
        // The tags must match the ones used by SpawnInList in SetReward and SetDrop, so the same
        // lists come back.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG, rewardObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ARENA_BATTLE_RESULT_DROP_OBJECT_TAG, dropObjList);
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    private void RefreshUI()
    {
        SetResultImage();
        SetCharInfo();
        SetReward();
        SetDrop();
    }

    #region SetCharInfo
    private void SetCharInfo()
    {
        SetSelfInfo();
        SetEnemyInfo();
    }
    private void SetResultImage()
    {
        string spriteName = battleWin == true ? WIN_SPRITE_NAME : LOSE_SPRITE_NAME;
        resultImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
        // The win and lose sprites are shown at their own pixel size rather than at the Image's
        // preset size.
        resultImage.SetNativeSize();
        // The light appears only on a win, and this flag also gates the rotation in Update.
        lightObj.SetActive(battleWin);
    }
    private void SetSelfInfo()
    {
        // The leader unit id becomes the string key into the player's unit_data; if the key is
        // missing, the indexer throws.
        string unitKey = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.leader_unit.ToString();
        var unitData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data[unitKey];
        selfCharScript.SetInfo(unitKey, unitData.lv, unitData.star_lv, unitData.quality_lv);

        selfPlayerNameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname();
        // Power is for the party currently in use, looked up by the use_party id as a string.
        selfPowerText.text = string.Format(Localization.GetString("025000043"), MonoBehaviourSingleton<DataManager>.Instance.GetPartyPower(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()));
        selfRankText.text = string.Format(Localization.GetString("033000023"), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().arena_rank.ToString());
    }
    private void SetEnemyInfo()
    {
        // Enemy data comes from the same challenge result, and so does the enemy's rank below.
        var enemyInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().target_player_data;

        enemyCharScript.SetInfo(enemyInfo.leader_unit.unit_id, enemyInfo.leader_unit.lv, enemyInfo.leader_unit.star_lv, enemyInfo.leader_unit.quality_lv);
        enemyPlayerNameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(enemyInfo.nickname);
        enemyPowerText.text = string.Format(Localization.GetString("025000043"), enemyInfo.team_power);
        enemyRankText.text = string.Format(Localization.GetString("033000023"), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().target_rank);
    }
    #endregion SetCharInfo

    #region SetReward
    private void SetReward()
    {
        foreach (var reward in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().reward_list)
        {
            // Each spawned copy of the rewardObj template is recorded in rewardObjList so that
            // Reset can despawn it.
            GameObject rewardObjInList = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG, rewardObj, rewardObjList);
            // reward_id is a numeric string that is parsed and cast to ENUM.Currency for the
            // sprite lookup; a currency missing from the map throws.
            Utility.GetComponent<Image>(rewardObjInList, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.currencySpriteMapDic[(ENUM.Currency)Utility.LoadInt(reward.reward_id)]);
            Utility.GetComponent<Text>(rewardObjInList, "Text").text = reward.quantity.ToString();
            // Only GOLD and EXP get their gradient colour on top as well. For example, a GOLD
            // reward is one solid colour, and any other currency fades from white at the top to
            // its colour at the bottom.
            Color colorTopFinal = reward.reward_id == ((int)ENUM.Currency.GOLD).ToString() || reward.reward_id == ((int)ENUM.Currency.EXP).ToString() ? CONST.currencyGradientColorMapDic[(ENUM.Currency)Utility.LoadInt(reward.reward_id)] : Color.white;
            Utility.GetComponent<TextGradient>(rewardObjInList, "Text").bottomColor = CONST.currencyGradientColorMapDic[(ENUM.Currency)Utility.LoadInt(reward.reward_id)];
            Utility.GetComponent<TextGradient>(rewardObjInList, "Text").topColor = colorTopFinal;
            rewardObjInList.SetActive(true);
        }
    }
    #endregion
    #region SetDrop
    private void SetDrop()
    {
        // A missing or empty drop list leaves the drop area with no entries; reward_list gets no
        // such check.
        if( MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().reward_drop_list == null ||
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().reward_drop_list.Length == 0)        
        {
            return;
        }

        foreach (var drop in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().reward_drop_list)
        {
            GameObject dropObjInList = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ARENA_BATTLE_RESULT_DROP_OBJECT_TAG, dropObj, dropObjList);
            // includeInactive is true, so the slot is found even though the freshly spawned entry
            // is still inactive.
            Item_OneSlot itemOneSlotScript = dropObjInList.GetComponentInChildren<Item_OneSlot>(true);

            // Equip drops allow a long press to show details, and only weapons and normal stones
            // also pass their level.
            if (drop.reward_type == (int)ENUM.ItemOneSlotType.equip)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(drop.reward_id) == (int)ENUM.ItemType.weapon || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(drop.reward_id) == (int)ENUM.ItemType.normal_stone)
                {
                    itemOneSlotScript.SetInfo(drop.reward_id, drop.quantity, drop.reward_lv, (ENUM.ItemOneSlotType)drop.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    itemOneSlotScript.SetInfo(drop.reward_id, drop.quantity, (ENUM.ItemOneSlotType)drop.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                itemOneSlotScript.SetInfo(drop.reward_id, drop.quantity, (ENUM.ItemOneSlotType)drop.reward_type);
            }
            // The entry is shown only after its slot is filled.
            dropObjInList.SetActive(true);
        }
    }
    #endregion SetDrop
}
