/*
 * Panel that lists the special stages of one type: Coin, Exp or Challenge. SetInfo supplies the
 * type, then In loads master tables into m_ResetList, loads the background and requests the
 * dungeon list. OnDungeon_List builds one SPStage_OneSlot per stage key, shows the remaining-count
 * label, and only then calls base.In, so the panel appears only after the data arrives. OnIn
 * resets the scroll and starts the Challenge Spines. Out resets the master data recorded in
 * m_ResetList, and OnOut returns the pooled rows.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SPStage_Main : GamePanel 
{
    public RawImage bg_RawImage;
    public GameObject stageOneSlot_obj;
    public GameObject tip_obj;
    public GameObject limit_obj;
    public ScrollRect stageList_scrol;
    public GameObject info_btn;

    /// <summary>
    /// Filled in OnDungeon_List. GetChallengeMaxCount reads it for Coin stages, so it cannot be
    /// used before the list response arrives.
    /// </summary>
    Dictionary<string, MasterClass.Vip_Data> m_VipData;

    int challengeMaxCount; // 木人最大次數
    readonly string STAGE_ITEM_TAG = "STAGE_ITEM";
   
    List<GameObject> stageList = new List<GameObject>();
    List<string> boss_list = new List<string>();

    ENUM.StageType stageType = ENUM.StageType.Coin;
    List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>(); // 離開場景要Reset的資料

    /// <summary>
    /// Filled once in Awake. Dictionary.Add throws on a duplicate key, so SetUILocalizationLabel
    /// must not run a second time.
    /// </summary>
    Dictionary<ENUM.StageType, string> information_list = new Dictionary<ENUM.StageType, string>();

    #region ◆Life Cycle
    void Awake()
    {
        EventListener.Get(info_btn).onClick = OnClickFunction;

        // 語系變更Label
        SetUILocalizationLabel();
    }

    public override void In()
    {
        Dictionary<string, MasterClass.Stage_Data> stage_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data, m_ResetList);
        Dictionary<string, MasterClass.Enemy_Group_Data> enemy_group_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Enemy_Group_Data>>(ENUM.MasterData.enemy_group_data, m_ResetList);

        AssetBundleManager.Instance.LoadBackground("explore_bg", bg_RawImage);

        // Uses the type set by SetInfo, so SetInfo has to be called before In.
        GameAPI.Instance.Dungeon_List(CheckType(), OnDungeon_List);
    }

    protected override void OnIn()
    {
        // A value of 0 puts the vertical scroll at the bottom.
        stageList_scrol.verticalNormalizedPosition = 0;
        
        // 木人需要播一次spine
        for(int i = 0; i < stageList.Count; i++)
        {
            // PlaySpine does nothing for non-Challenge rows, so calling it on every row is
            // harmless.
            stageList[i].GetComponent<SPStage_OneSlot>().PlaySpine();
        }

        Dictionary<string, MasterClass.Character_Data> character_Data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, m_ResetList);
        Dictionary<string, MasterClass.Item_Data> item_Data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, m_ResetList);
    }

    public override void SetInfo(params object[] _data)
    {
        // The first argument must be an ENUM.StageType, or the cast throws.
        stageType = (ENUM.StageType)_data[0];
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(STAGE_ITEM_TAG, stageList);
        bg_RawImage.texture = null;
        boss_list.Clear();
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        // Master data is reset before base.Out, while m_ResetList still lists every table this
        // panel loaded.
        MasterDataManager.Instance.ResetMasterData(m_ResetList);
        base.Out(action);
    }
    #endregion

    #region ◆UI
    void SetUILocalizationLabel()
    {
        information_list.Add(ENUM.StageType.Coin, "027000009");
        information_list.Add(ENUM.StageType.Exp, "027000010");
        information_list.Add(ENUM.StageType.Challenge, "027000003");
    }
    #endregion

    #region ◆Logic     
    int CheckType()
    {
        if(stageType == ENUM.StageType.Coin) return 1;
        if(stageType == ENUM.StageType.Exp) return 2;
        return 3;
    }

    void CreateStage()
    {
        PoolManager.Instance.DespawnList(STAGE_ITEM_TAG, stageList);

        // Builds one row per stage key. For Challenge, it also collects each stage's boss_tag_img
        // into boss_list for CheckHaveBonus.
        foreach (string key in GameAPI.Instance.GetDungeon_List().stage_list.Keys)
        {
            if(stageType == ENUM.StageType.Challenge) 
            {
                boss_list.Add(GameAPI.Instance.GetDungeon_List().stage_list[key].boss_tag_img);
            }

            GameObject item = PoolManager.Instance.SpawnInList(STAGE_ITEM_TAG, stageOneSlot_obj, stageList);
            item.GetComponent<SPStage_OneSlot>().SetStageInfo(stageType, key);
            item.SetActive(true);
        }
    }

    /// <summary>
    /// Returns true only when the key is the boss image name of a Challenge stage currently listed.
    /// boss_list is cleared in OnOut.
    /// </summary>
    public bool CheckHaveBonus(string key)
    {
        return boss_list.Contains(key);
    }

    public ENUM.StageType GetStageType()
    {
        return stageType;
    }

    /// <summary>
    /// Decrements only the cached count and refreshes the label, for example from 3 / 5 to 2 / 5.
    /// The server is not asked again.
    /// </summary>
    public void UpdateCount()
    {   
        GameAPI.Instance.GetDungeon_List().today_last_fight_count--; 
        ObjValueManager.Instance.SetText(limit_obj, Localization.GetString("027000011"), GameAPI.Instance.GetDungeon_List().today_last_fight_count + " / " + GetChallengeMaxCount());
    }

    /// <summary>
    /// Coin stages take their limit from the VIP table row keyed by the player's vip level as a
    /// string. Exp and Challenge stages use challenge_count from game settings.
    /// </summary>
    int GetChallengeMaxCount()
    {
        if(stageType == ENUM.StageType.Coin) return m_VipData[GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()].gold_stage_count;
        else return challengeMaxCount;
    }
    #endregion

    #region ◆API
    private void OnDungeon_List(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {   
            MasterClass.Game_Settings_Table_Data game_settings_table_data = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, m_ResetList);
            m_VipData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Vip_Data>>(ENUM.MasterData.vip_data, m_ResetList);

            // challengeMaxCount and m_VipData are set before CreateStage and the label, because
            // GetChallengeMaxCount reads them.
            challengeMaxCount = game_settings_table_data.challenge_count;
            CreateStage();

            tip_obj.SetActive(stageType == ENUM.StageType.Challenge);
            ObjValueManager.Instance.SetText(limit_obj, Localization.GetString("027000011"), GameAPI.Instance.GetDungeon_List().today_last_fight_count + " / " + GetChallengeMaxCount());
            // The tip text is filled only when the tip is visible, which happens only for
            // Challenge.
            if(tip_obj.activeSelf) Utility.GetComponent<Text>(tip_obj, "Tip_Text").text = Localization.GetString("027000004");

            AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);

            // base.In runs only on success, so a failed request leaves the panel not shown.
            base.In();
        }
    }
    #endregion

    #region ◆Button Event
    private void OnClickFunction(GameObject btn)
    {   
        if(btn == info_btn)
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);

            Dictionary<string, MasterClass.Rule_Description_Setting_Data> rule_description_setting_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, m_ResetList);

            // 新手指引
            if(rule_description_setting_data.ContainsKey(ENUM.GamePanelType.SPStage.ToString()))
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Tutorials, ENUM.GamePanelType.SPStage);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Tutorials);
            }
            // 剩下兩個沒有新手指引，直接Show小小
            else 
            {
                // The dictionary has entries for all three stage types, so this lookup finds a
                // value for any type SetInfo can give.
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, information_list[stageType]);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
    }
    #endregion
}
