/*
 * Shows the reward table for each rank of the current event boss. In reads the event-boss master
 * tables and sets the texts, OnIn spawns one pooled row per rank entry of the boss's group, and
 * OnOut returns those rows to the pool. Each row gets its rank data and the reward list it
 * references.
 */
using ENUM;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_EventBossReward : GamePanel
{
    private const string OBJ_NAME = "Popup_EventBossRank_Obj";

    public GameObject closeBtn;
    public GameObject rankObj;

    public Text titleText;
    public Text topRankNameText;
    public Text topRewardText;
    public Text tipText;

    private Dictionary<string, MasterClass.Event_Boss_Data> m_EventBossData;
    private Dictionary<string, MasterClass.Event_Boss_Rank_Data[]> m_EventBossRankData;
    private List<GameObject> m_RankObjList = new List<GameObject>();

    #region Mono

    private void Start()
    {
        EventListener.Get(closeBtn).onClick = OnClick;
    }

    #endregion

    #region Panel

    public override void In()
    {
        // The master tables are read again on every In, before base.In, so PopulateRank sees the
        // current data.
        m_EventBossData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Event_Boss_Data>>(MasterData.event_boss_data);
        m_EventBossRankData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Event_Boss_Rank_Data[]>>(MasterData.event_boss_rank_data);

        LanguageCheck();
        base.In();
    }

    protected override void OnIn()
    {
        PopulateRank();
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_RankObjList);
    }

    private void LanguageCheck()
    {
        topRankNameText.text = Localization.GetString("041000359");
        topRewardText.text = Localization.GetString("041000360");

        var eventData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Lobby_Icon_List();
        titleText.text = Localization.GetString("041000344");
    }

    private void PopulateRank()
    {
        var eventBossInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Info();
        // The boss's group_id must be a key in the rank table; the Dictionary indexer throws if it
        // is missing.
        MasterClass.Event_Boss_Rank_Data[] eventBossRankData = m_EventBossRankData[eventBossInfo.boss_data.group_id];
        var rewardDic = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Cmn_Reward_Data>>(MasterData.cmn_reward_data);

        // One row per rank entry, in array order; the rows stay in m_RankObjList until OnOut
        // despawns them.
        for (int i = 0; i < eventBossRankData.Length; i++)
        {
            var obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, rankObj, m_RankObjList);
            var bossReward = obj.GetComponent<EventBossReward_OneSlot>();
            // Each rank entry's reward_id must exist in the common reward master, or the indexer
            // throws.
            var rewards = rewardDic[eventBossRankData[i].reward_id].reward_list;
            bossReward.SetInfo(eventBossRankData[i], rewards);
            obj.SetActive(true);
        }
    }
    #endregion

    #region GUI

    private void OnClick(GameObject obj)
    {
        if (obj == closeBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.EventBossReward);
        }
    }

    #endregion
}
