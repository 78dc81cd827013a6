/*
 * Runs the cave challenge screen: it shows today's floor, that floor's enemy group, rule text,
 * pass condition and special reward, along with the player's active party. The screen opens
 * through In, which loads the master tables and asks the server for the current cave state.
 * OnCaveCurrent then redraws everything from the cached state returned by
 * GameAPI.Instance.GetCave_Current(). The panel itself appears only once the enemy spine has
 * loaded, because SetEnemyInfo's load callback calls base.In. Every button goes through
 * OnClickFunction. Server callbacks for fight start, sweep, reset and reset purchase either load
 * the Gameplay scene, open a result popup, or refresh the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.Events;
using MasterClass;

/// <summary>
/// Most floor data is read as master_Cave[today_floor.ToString()], so the cave table must have a
/// string key for every floor the server can report, or the dictionary indexer throws.
/// </summary>
public class Cave_Main : GamePanel
{
    public RawImage background_RawImage;
    public GameObject buff_Btn; //A 增益特效
    public GameObject drop_Btn;//A 掉落
    public GameObject bonus_Rect;//A 層數特別獎勵
    public GameObject bonus_obj;
    public Text startTip_Text;//A 開始進入挑戰的次數文字提示
    public GameObject start_Btn; //A
    public Text nowStage_Text;//A 目前進度
    public GameObject rank_Btn; //A 排行榜
    public GameObject ruleInfo_Btn;//A 規則詳細
    public Text ruleTitle_Text;//A 規則敍述
    public Text rule_Text; //A 規則
    public Text passTitle_Text; //A 通關條件敍述 
    public Text pass_Text; //A 通關條件
    public GameObject reward_Btn;//A 掉寶圖鑑
    public GameObject enemy_Btn; //A 強敵選擇
    /// <summary>
    /// This class only clears this flag in In. While it is false, the enemy button's red point is
    /// shown whenever the current cave state lists at least one enemy.
    /// </summary>
    public bool isAlreadySeeEnemy;
    public GameObject sweep_Btn;//A 掃蕩
    public GameObject restart_Btn;//A 重製
    public Text resetTime_Text;//A 剩餘重置次數
    public GameObject enemy_Rect;//A 敵人的rect 上面層數、敵人、規則 與敵人資訊詳情
    public GameObject enemyInfo_Btn;//A 敵人戰鬥力的切換文字
    public Text powerTitle_Text;//A 戰鬥力
    public Text powerValue_Text;//A 戰鬥力
    public SkeletonGraphic enemy_Spine;
    public SkeletonGraphic my_Spine;
    public GameObject enemyDetail_Obj;
    public GameObject enemy_Obj;//A 敵人1
    /// <summary>
    /// Pool key shared by the spawn and despawn calls in SetEnemyInfo, so the instances returned
    /// and the instances created come from the same pool.
    /// </summary>
    private const string SIMPLEENEMY = "enemy_Obj";
    /// <summary>
    /// Holds the enemy instances spawned for the current floor, so the next SetEnemyInfo can return
    /// them to the pool before spawning the new group.
    /// </summary>
    private List<GameObject> enemylist = new List<GameObject>();

    public GameObject changeParty_Btn;//A 點擊後可更換隊伍
    /// <summary>
    /// SetPartyInfo indexes these slots by party position, so the active party array must have at
    /// most five entries.
    /// </summary>
    public GameObject[] partyUnit_Obj = new GameObject[5]; //A 隊伍角色
    public Text partyPowerTitle_Text; //A 玩家隊伍戰力
    public Text partyPowerValue_Text;
    //master
    private Dictionary<string, Rule_Description_Setting_Data> rule_description_setting;
    private Dictionary<string, Vip_Data> master_Vip;
    private Dictionary<string, Stage_Data> master_Stage;
    private Dictionary<string, Cave_Data> master_Cave;
    private Dictionary<string, Enemy_Group_Data> master_Enemygroup;
    private Game_Settings_Table_Data master_gamesetting;
    private Dictionary<string, Reward_Data> master_giftboxReward;
    private Dictionary<string, Quality_Disp_Data> master_quality_disp_data;
    private Dictionary<string, Character_Data> master_Character;
    private Dictionary<string, Item_Data> master_Item;
    /// <summary>
    /// Every master lookup in SetMasterData and SetEnemyInfo is given this list, and Out passes the
    /// same list to ResetMasterData.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData> ();

    // Use this for initialization
    void Start()
    {
        // All eleven buttons share one handler, which tells them apart by comparing the clicked
        // GameObject against each field.
        EventListener.Get(buff_Btn).onClick = OnClickFunction;
        EventListener.Get(drop_Btn).onClick = OnClickFunction;
        EventListener.Get(start_Btn).onClick = OnClickFunction;
        EventListener.Get(rank_Btn).onClick = OnClickFunction;
        EventListener.Get(ruleInfo_Btn).onClick = OnClickFunction;
        EventListener.Get(reward_Btn).onClick = OnClickFunction;
        EventListener.Get(enemy_Btn).onClick = OnClickFunction;
        EventListener.Get(sweep_Btn).onClick = OnClickFunction;
        EventListener.Get(restart_Btn).onClick = OnClickFunction;
        EventListener.Get(enemyInfo_Btn).onClick = OnClickFunction;
        EventListener.Get(changeParty_Btn).onClick = OnClickFunction;

        // Fixed labels are set once here. Texts that depend on the cave state are rewritten by
        // SetLocalization on every refresh.
        Utility.GetComponent<Text>(buff_Btn, "Title_Text").text = Localization.GetString("031000026");
        Utility.GetComponent<Text>(drop_Btn, "Title_Text").text = Localization.GetString("031000025");
        Utility.GetComponent<Text>(bonus_Rect, "Title_Text").text = Localization.GetString("031000007");
        Utility.GetComponent<Text>(rank_Btn, "Btn_Text").text = Localization.GetString("031000024");
        Utility.GetComponent<Text>(reward_Btn, "Btn_Text").text = Localization.GetString("031000031");
        Utility.GetComponent<Text>(enemy_Btn, "Btn_Text").text = Localization.GetString("031000004");
        Utility.GetComponent<Text>(sweep_Btn, "Title_Text").text = Localization.GetString("010000046");
        Utility.GetComponent<Text>(start_Btn, "Title_Text").text = Localization.GetString("010000055");
        powerTitle_Text.text = Localization.GetString("036000119");
        partyPowerTitle_Text.text = Localization.GetString("036000119");
        Utility.GetComponent<Text>(changeParty_Btn, "Btn_Text").text = Localization.GetString("036000117");
    }

    protected override void OnOut()
    {
        // Releases the background texture and both spine skeletons when the panel leaves, then
        // returns the music to the lobby loop.
        background_RawImage.texture = null;
        enemy_Spine.Clear();
        my_Spine.Clear();
        AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);
    }
    public override void Out(UnityAction action)
    {
        //CM: dispose master setting
        MasterDataManager.Instance.ResetMasterData(resetList);
        base.Out(action);
    }


    /// <summary>
    /// Fills the cached master dictionaries that the click handler and the Set* methods index by
    /// string key. It must run before any cave callback uses them.
    /// </summary>
    void SetMasterData()
    {
        //CM: get master
        rule_description_setting = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, resetList);
        master_Vip = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Vip_Data>>(ENUM.MasterData.vip_data, resetList);
        master_Stage = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Stage_Data>>(ENUM.MasterData.stage_data, resetList);

        master_Enemygroup = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Enemy_Group_Data>>(ENUM.MasterData.enemy_group_data, resetList);
        master_Cave = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Cave_Data>>(ENUM.MasterData.cave_data, resetList);
        master_gamesetting = MasterDataManager.Instance.GetMaster_Data<Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, resetList);
        master_giftboxReward = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Reward_Data>>(ENUM.MasterData.giftbox_reward_data, resetList);
        master_quality_disp_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Quality_Disp_Data>>(ENUM.MasterData.quality_disp_data, resetList);
        master_Character = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(ENUM.MasterData.character_data, resetList);
        master_Item = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(ENUM.MasterData.item_data, resetList);
    }

    /// <summary>
    /// The cave state request is asynchronous. The screen is filled only when OnCaveCurrent
    /// succeeds, and on failure nothing is drawn and base.In is never reached.
    /// </summary>
    public override void In()
    {
        SetMasterData();

        // Clearing the flag here makes the enemy red point depend again on whether the enemy list
        // is empty each time the panel is entered.
        isAlreadySeeEnemy = false;

        AssetBundleManager.Instance.LoadBackground("explore_bg", background_RawImage);
        GameAPI.Instance.Cave_Current(OnCaveCurrent);

        //CM: 結算戰鬥畫面
        if (GameAPI.Instance.GetCave_Fight_End() != null && GameAPI.Instance.GetCave_Fight_End().get_buff_list.Count > 0)
        {
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveBuffSelect);
        }
    }

    /// <summary>
    /// Redraws in a fixed order: the enemy detail is hidden, then the texts, enemy group, bonus
    /// reward and party are refreshed. A failed call leaves the previous display unchanged.
    /// </summary>
    public void OnCaveCurrent(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            // Hiding the detail on every refresh means the enemyInfo_Btn toggle always starts from
            // the closed state.
            enemyDetail_Obj.SetActive(false);
            SetLocalization();
            SetEnemyInfo();
            SetMain();
            SetPartyInfo();

            if (isAlreadySeeEnemy == false)
                enemy_Btn.transform.Find("RedPoint_Image").gameObject.SetActive(GameAPI.Instance.GetCave_Current().enemy_list.Count > 0);
            else enemy_Btn.transform.Find("RedPoint_Image").gameObject.SetActive(false);

            // The gray tint is only visual. The click handler checks the enemy count again before
            // opening the strong-enemy popup.
            if (GameAPI.Instance.GetCave_Current().enemy_list.Count > 0)
                Utility.SetColor(enemy_Btn.transform, Color.white);
            else Utility.SetColor(enemy_Btn.transform, Color.gray);
        }
    }

    #region Private Function
    /// <summary>
    /// Plays the common click sound for every button before branching, including buttons whose
    /// action does nothing.
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        //A 增益
        if (buff_Btn == btn)
        {
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveBuffList);
        }
        //A 掉落
        else if (drop_Btn == btn)
        {
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveDrop);
        }
        //A 開始
        else if (start_Btn == btn)
        {
            GameAPI.Instance.Cave_Fight_Start(OnFightStart);
        }
        //A 排行榜
        else if (rank_Btn == btn)
        {
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Leaderboard);
        }
        //A 規則敘述
        else if (ruleInfo_Btn == btn)
        {
            // Rule tutorials are keyed by panel name, so "Cave" must be a key of the rule
            // description table for the tutorial popup to open. Otherwise a fixed information
            // message is shown.
            if (rule_description_setting.ContainsKey(ENUM.GamePanelType.Cave.ToString()))
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Tutorials, ENUM.GamePanelType.Cave);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Tutorials);
            }
            else
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "031000005");
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
        //A 掉寶圖鑑
        else if (reward_Btn == btn)
        {
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveRewardList);
        }
        //A強敵選擇
        else if (enemy_Btn == btn)
        {
            if (GameAPI.Instance.GetCave_Current().enemy_list.Count > 0)
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveStrongEnemy);
        }
        //A 掃蕩
        else if (sweep_Btn == btn)
        {
            // Sweeping is offered only once the best floor reached is at least 10. Below that a
            // toast is shown and no request is sent.
            if (GameAPI.Instance.GetCave_Current().max_floor < 10)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000012"), 1);
            }
            else
            {
                // Checked against today's floor. See CheckSweepFloor for how the sweepable limit
                // is derived from max_floor.
                if (CheckSweepFloor(GameAPI.Instance.GetCave_Current().today_floor))
                {
                    GameAPI.Instance.Cave_Sweep(OnCaveSweep);
                }
                else
                {
                    PanelManager.Instance.ShowToastMessage(Localization.GetString("015000013"), 1);
                }
            }
        }
        //A 重製
        else if (restart_Btn == btn)
        {
            //還有免費重製次數
            if (GameAPI.Instance.GetCave_Current().today_last_reset_count > 0)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000014"),
                        new UnityAction(() =>
                        {
                            AudioManager.Instance.PlayEffect(CONST.SE_Common);
                            GameAPI.Instance.Cave_Reset(OnCaveReset);
                        }), new UnityAction(() =>
                        {
                            AudioManager.Instance.PlayEffect(CONST.SE_Close);
                            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                        }));
            }

            //CM:沒有免費重設次數，但有購買機會
            else if (GameAPI.Instance.GetCave_Current().today_vip_buy_reset_count > 0 && GameAPI.Instance.GetCave_Current().today_vip_buy_reset_count >= master_Vip[GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()].cave_count)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("031000032"), MessageType.Confirm);
            }

            //CM:不能購買重製次數            
            else if (GameAPI.Instance.GetCave_Current().today_vip_buy_reset_count == 0 && GameAPI.Instance.GetCave_Current().today_vip_buy_reset_count == master_Vip[GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()].cave_count)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("031000034"),
                new UnityAction(() =>
                {
                    AudioManager.Instance.PlayEffect(CONST.SE_Common);
                    //開啟鑽石商城
                    PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.Vip);
                    PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
                }));
                //進去vip商城
            }

            //CM:花鑽石購買重製次數
            else if (GameAPI.Instance.GetCave_Current().today_vip_buy_reset_count < master_Vip[GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()].cave_count)
            {
                if (DataManager.Instance.GetPlayerTotalQuartz() >= master_gamesetting.cave_restart_cost)
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("031000035", master_gamesetting.cave_restart_cost),
                new UnityAction(() =>
                {
                    AudioManager.Instance.PlayEffect(CONST.SE_Common);
                    GameAPI.Instance.Cave_Buy_Reset_Count(OnBuyResetCount);
                }), new UnityAction(() =>
                {
                    AudioManager.Instance.PlayEffect(CONST.SE_Close);
                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                }));
                else PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
            }

        }
        //A 敵人資訊的詳情
        else if (enemyInfo_Btn == btn)
        {
            // Toggles the enemy detail. Closing shrinks it to zero scale while fading alpha to 0
            // over 0.25 s, then deactivates it in the sequence callback so it is hidden only after
            // the animation ends.
            if (enemyDetail_Obj.activeSelf)
            {
                var fade = DOTween.Sequence();
                // The tween writes into this captured local, and OnUpdate copies it onto the
                // detail object each frame.
                float alpha = 1;
                fade.Append(
                enemyDetail_Obj.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 1), 0.25f).SetEase(Ease.InElastic)
                ).Join(DOTween.To(
            () => alpha,
            x => alpha = x,
            0,
            0.25f)
            .SetEase(Ease.OutBack).OnUpdate(() => enemyDetail_Obj.transform.SetAlpha(alpha)))
            .AppendCallback(() =>
            {
                enemyDetail_Obj.SetActive(false);
            });
            }
            else
            {
                var fade = DOTween.Sequence();
                float alpha = 0;
                // The object is activated before the tweens start so the scale and fade back to 1
                // over 0.5 s are visible.
                enemyDetail_Obj.SetActive(true);
                fade.Append(
            enemyDetail_Obj.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBack)
            ).Join(DOTween.To(
        () => alpha,
        x => alpha = x,
        1,
        0.5f)
        .SetEase(Ease.OutBack).OnUpdate(() => enemyDetail_Obj.transform.SetAlpha(alpha)));
            }
        }
        //A 點開隊伍
        else if (changeParty_Btn == btn)
        {
            // Opens unit selection in cave mode. SetPartyInfo is public so that the redraw can be
            // triggered after the party changes.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, ENUM.SelectType.Cave);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
        }
    }

    //A 挑戰敵人設定
    void SetEnemyInfo()
    {
        enemy_Spine.gameObject.SetActive(false);
        string nowStage = master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].stage_id;
        string group_id = master_Stage[nowStage].ene_group[0];
        string enemy_id = master_Enemygroup[group_id].enemy_list[0].id;
        powerValue_Text.text = master_Enemygroup[group_id].battle_value.ToString();
        // Despawning the previous floor's instances first keeps enemylist equal to the current
        // group after each refresh.
        PoolManager.Instance.DespawnList(SIMPLEENEMY, enemylist);
        for (int i = 0; i < master_Enemygroup[group_id].enemy_list.Length; i++)
        {
            var obj = PoolManager.Instance.SpawnInList(SIMPLEENEMY, enemy_Obj, enemylist);
            obj.GetComponent<SimpleEnemy>().SetEnemyInfo(master_Enemygroup[group_id].enemy_list[i].id, master_Enemygroup[group_id].enemy_list[i].lv);
            obj.SetActive(true);
        }

        // This local lookup hides the master_Character field inside this method, and it is also
        // registered in resetList.
        Dictionary<string, Character_Data> master_Character = MasterDataManager.Instance.GetMaster_Data<System.Collections.Generic.Dictionary<string, Character_Data>>(ENUM.MasterData.character_data, resetList);
        AssetBundleManager.Instance.LoadCharacterSpine(master_Character[enemy_id].model_id, enemy_Spine, () =>
        {
            enemy_Spine.Initialize(true);
            enemy_Spine.AnimationState.SetAnimation(0, "idle", true);
            enemy_Spine.gameObject.SetActive(true);
            AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);
            // base.In runs inside the spine load callback, so the panel is shown only after the
            // enemy model is ready and the lobby music has been restarted.
            base.In();
        });
    }

    //A 隊伍換相關 由其他panel調用
    public void SetPartyInfo()
    {
        for (int i = 0; i < GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()].Length; i++)
        {
            partyUnit_Obj[i].GetComponent<CharacterFrame>().SetInfo(GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()][i].ToString());
        }
        partyPowerValue_Text.text = DataManager.Instance.GetPartyPower(GameAPI.Instance.GetPlayer_Party().use_party.ToString()).ToString();
        my_Spine.gameObject.SetActive(false);
        // The first party member's id, as a string, is used as the spine asset to load. The spine
        // stays hidden until it has loaded, so an empty party would throw here.
        AssetBundleManager.Instance.LoadCharacterSpine(GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()][0].ToString(), my_Spine, () =>
        {
            my_Spine.Initialize(true);
            my_Spine.AnimationState.SetAnimation(0, "idle", true);
            my_Spine.gameObject.SetActive(true);
        });
    }

    private void SetMain()
    {
        if (Utility.StringCheck(master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].special_reward_id))
        {
            string rewardID = master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].special_reward_id;
            bonus_Rect.gameObject.SetActive(true);
            // A nonzero level uses the SetInfo overload that takes a level. A level of 0 uses the
            // overload without one.
            if (master_giftboxReward[rewardID].reward_list[0].lv != 0)
            {
                bonus_obj.GetComponent<Item_OneSlot>().SetInfo(
                    master_giftboxReward[rewardID].reward_list[0].item_id,
                    master_giftboxReward[rewardID].reward_list[0].count,
                    master_giftboxReward[rewardID].reward_list[0].lv,
                    (ENUM.ItemOneSlotType)master_giftboxReward[rewardID].reward_list[0].type
                ).EnableLongPressShowItemDetail();
            }
            else bonus_obj.GetComponent<Item_OneSlot>().SetInfo(master_giftboxReward[rewardID].reward_list[0].item_id, master_giftboxReward[rewardID].reward_list[0].count, (ENUM.ItemOneSlotType)master_giftboxReward[rewardID].reward_list[0].type).EnableLongPressShowItemDetail();
        }
        else
        {
            bonus_Rect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The restart label depends on whether free resets remain. The stage, tip and reset-count
    /// texts use formatted localization with values from the cached cave state.
    /// </summary>
    private void SetLocalization()
    {
        //本日剩餘挑戰次數
        if (GameAPI.Instance.GetCave_Current().today_last_reset_count > 0)
        {
            Utility.GetComponent<Text>(restart_Btn, "Title_Text").text = Localization.GetString("010000056");
        }
        else Utility.GetComponent<Text>(restart_Btn, "Title_Text").text = Localization.GetString("031000033");

        nowStage_Text.text = Localization.GetString("031000001", GameAPI.Instance.GetCave_Current().today_floor);
        startTip_Text.text = Localization.GetString("031000030", GameAPI.Instance.GetCave_Current().today_last_fight_count);
        ruleTitle_Text.text = Localization.GetString("031000002");
        // The rule text's arguments depend on role_type. Type 4 turns role_value1 into a
        // CharacterTalent enum name, types 5 and 9 turn it into a character name, and any other
        // type passes the raw value. role_value2 is passed through in every case.
        switch (master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].role_type)
        {
            case 4: rule_Text.text = Localization.GetString(master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].role_info, ((ENUM.CharacterTalent)master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].role_value1).ToString(), master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].role_value2); break;
            case 5:
            case 9: rule_Text.text = Localization.GetString(master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].role_info, DataManager.Instance.GetCharacterName(master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].role_value1), master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].role_value2); break;
            default: rule_Text.text = Localization.GetString(master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].role_info, master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].role_value1, master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].role_value2); break;
        }

        passTitle_Text.text = Localization.GetString("031000003");
        // Condition type 1 is formatted without condition_value. Every other type passes the value
        // to the text.
        if (master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].condition_type != 1)
            pass_Text.text = Localization.GetString(master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].condition_info, master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].condition_value);
        else pass_Text.text = Localization.GetString(master_Cave[GameAPI.Instance.GetCave_Current().today_floor.ToString()].condition_info);
        resetTime_Text.text = Localization.GetString("031000009", GameAPI.Instance.GetCave_Current().today_last_reset_count);
    }

    /// <summary>
    /// After a successful reset the whole screen is refetched, because the floor and counts change
    /// on the server.
    /// </summary>
    private void OnCaveReset(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            GameAPI.Instance.Cave_Current(OnCaveCurrent);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        }
    }

    private void OnBuyResetCount(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            // Unlike a reset, a purchase is not refetched. The cached free-reset count is raised
            // by one, and the matching texts and the restart label are updated by hand.
            GameAPI.Instance.GetCave_Current().today_last_reset_count++;
            resetTime_Text.text = Localization.GetString("031000009", GameAPI.Instance.GetCave_Current().today_last_reset_count);
            Utility.GetComponent<Text>(restart_Btn, "Title_Text").text = Localization.GetString("010000056");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        }
    }

    private void OnCaveSweep(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveSweepResult);
        }
    }

    /// <summary>
    /// 掃蕩次數
    /// </summary>
    /// <param name="nowFloor">Now floor.</param>
    private bool CheckSweepFloor(int nowFloor)
    {
        // The sweep limit is max_floor rounded down to a multiple of 5, minus 5. For max_floor 23
        // that gives 20 - 5 = 15, so floors 15 and below are sweepable. For max_floor 25 it gives
        // 20.
        if ((GameAPI.Instance.GetCave_Current().max_floor - GameAPI.Instance.GetCave_Current().max_floor % 5) - 5 >= nowFloor)
            return true;
        else return false;
    }

    /// <summary>
    /// The stage id is "cave_" plus the floor number padded to three digits: floor 7 gives
    /// "cave_007", and floor 1234 stays "cave_1234".
    /// </summary>
    private void OnFightStart(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            DataManager.Instance.SetCaveFloor(GameAPI.Instance.GetCave_Current().today_floor);
            LoadFight("cave_" + GameAPI.Instance.GetCave_Current().today_floor.ToString("000"));
        }
    }

    //CM: 進入洞窟的戰鬥 (樓層或強敵的關卡), 戰鬥結束後回到洞窟
    public void LoadFight(string stageId)
    {
        // All running tweens are killed before the scene change, so sequences from this panel,
        // such as the detail toggle, do not keep running across the load.
        DOTween.KillAll(false);
        DataManager.Instance.SetStageID(stageId);
        DataManager.Instance.SetLastEnteredStageInfo(stageId, ENUM.StageType.Cave);
        // Registers Cave as the panel to return to after the Gameplay scene, with no extra action.
        GameManager.Instance.SetSceneAction(null, ENUM.GamePanelType.Cave);
        StartCoroutine(LoadScene());
    }

    /// <summary>
    /// Loads the Gameplay scene asynchronously and yields once per frame until it finishes. The
    /// coroutine does nothing after the load.
    /// </summary>
    IEnumerator LoadScene()
    {
        AsyncOperation asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Gameplay");
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }
    /// <summary>
    /// On success it requests the current cave state again, which triggers the same full redraw as
    /// entering the panel.
    /// </summary>
    private void OnFightEnd(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            GameAPI.Instance.Cave_Current(OnCaveCurrent);
        }
    }
    #endregion
}
