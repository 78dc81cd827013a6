/*
 * Runs a battle screen. On entry it builds the player's team and the opposing side through
 * AIManager and starts the fight once every spawn callback has fired. On a finishing state it
 * reports the result to the server and opens the matching result screen or returns to the menu.
 * The stage type drives both halves: in StartBattle it picks the team key and the kind of
 * opponent, and in OnState it picks the report call and the result panel. OnState is subscribed
 * when the battle starts and unsubscribes itself in every branch that handles a finishing state,
 * so each result is reported once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 戰鬥畫面: 掉落的金幣與寶箱飛往的位置, 金幣數, 最後一波Boss出現時的警告.
/// 面板進場時生成我方隊伍與各波敵人並開始戰鬥, 戰鬥結束後回報伺服器並開啟結算
/// </summary>
public class Gameplay_Main : GamePanel
{
    // 金幣與寶箱的圖示 (掉落物飛往的位置)
    [SerializeField] private Transform m_Coin;
    [SerializeField] private Transform m_Chest;
    [SerializeField] private Text m_MaxCoinText;

    // Boss出現時的警告
    [SerializeField] private GameObject m_Warning;
    [SerializeField] private Text m_WarningPowerText;

    // 我方與敵方進場的起始位置
    private const float PARTY_STARTING_X = -200f;
    private const float ENEMY_STARTING_X = 200f;

    // 三星條件: 過關, 時間內過關(秒), 無人陣亡
    private const int STAR_CLEAR_TIME = 60;

    public Vector3 CoinPosition { get { return m_Coin.position; } }

    public Vector3 ChestPosition { get { return m_Chest.position; } }

    /// <summary>
    /// 這場戰鬥可掉落的金幣總數
    /// </summary>
    public void SetMaxCoinCount(int count)
    {
        // N0 adds group separators for the current culture and shows no decimals, so 12345 appears
        // as 12,345 under an English culture.
        m_MaxCoinText.text = count.ToString("N0");
    }

    /// <summary>
    /// 顯示Boss出現的警告與Boss的戰力
    /// </summary>
    public void Warning(string id, int power)
    {
        m_WarningPowerText.text = power.ToString("N0");
        m_Warning.SetActive(true);
    }

    protected override void OnIn()
    {
        // 關卡表的關卡在此開始戰鬥 (競技場為關卡pk_001)
        if (MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Stage_Data>>(ENUM.MasterData.stage_data).ContainsKey(MonoBehaviourSingleton<GameplayManager>.Instance.StageID))
        {
            StartBattle();
        }
    }

    /// <summary>
    /// 生成我方隊伍(使用中的隊伍)與關卡各波的敵人, 全部載入後開始戰鬥
    /// </summary>
    private void StartBattle()
    {
        GameplayManager gameplay = MonoBehaviourSingleton<GameplayManager>.Instance;
        AIManager aiManager = MonoBehaviourSingleton<AIManager>.Instance;
        // Subscribed once per battle; each OnState branch that handles a finishing state removes
        // it again.
        gameplay.onState += OnState;
        // 大招: 準備好(PreCastSkill2)即施放
        MonoBehaviourSingleton<SkillManager>.Instance.onSkill2 = MonoBehaviourSingleton<SkillManager>.Instance.CastSkill2;

        MonoBehaviourSingleton<CharacterStatManager>.Instance.Init();
        MonoBehaviourSingleton<LootManager>.Instance.SetLoot();

        APIClass.Player_Party party = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party();
        Dictionary<string, APIClass.Player_Unit.Unit_Data> unitData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data;
        List<CharacterStatManager.Data> partyData = new List<CharacterStatManager.Data>();
        // 活動Boss以隊伍9, 活動PvP以隊伍8出戰
        ENUM.StageType stageType = (ENUM.StageType)gameplay.StageData.type;
        // Any other stage type uses the in-use party number as a string key. Whichever key results
        // must exist in party_data, or the indexer throws.
        string partyKey = stageType == ENUM.StageType.EventBoss ? "9" : stageType == ENUM.StageType.EventPvp ? "8" : party.use_party.ToString();
        foreach (int id in party.party_data[partyKey])
        {
            // A zero id marks an empty party slot and is skipped; every other id must have unit
            // data.
            if (id != 0)
            {
                partyData.Add(MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(id.ToString(), unitData[id.ToString()]));
            }
        }

        Dictionary<string, MasterClass.Enemy_Group_Data> enemyGroupData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Enemy_Group_Data>>(ENUM.MasterData.enemy_group_data);
        string[] enemyGroups = gameplay.StageData.ene_group;
        Transform parent = gameplay.GetEnemyTransform();

        // Opponents are generated only inside this callback, after the player's team is ready.
        aiManager.GenerateParty(partyData.ToArray(), parent, PARTY_STARTING_X, () =>
        {
            // 競技場與活動PvP: 敵方為挑戰對象的隊伍 (player/user_teaminfo)
            if ((ENUM.StageType)gameplay.StageData.type == ENUM.StageType.Arena || (ENUM.StageType)gameplay.StageData.type == ENUM.StageType.EventPvp)
            {
                List<CharacterStatManager.Data> arenaData = new List<CharacterStatManager.Data>();
                foreach (APIClass.Player_User_Teaminfo.Teaminfo_Data unit in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Teaminfo().teaminfo_data)
                {
                    arenaData.Add(MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(unit));
                }
                // Arena and event PvP opponents arrive as one team, so a single callback readies
                // and starts the battle.
                aiManager.GenerateArena(arenaData.ToArray(), parent, ENEMY_STARTING_X, () =>
                {
                    aiManager.SetReady();
                    // 活動PvP: 對戰介紹結束後開始戰鬥
                    if ((ENUM.StageType)gameplay.StageData.type == ENUM.StageType.EventPvp)
                    {
                        // Event PvP defers the start to the EventPvpEntry popup, which is given
                        // this action to run.
                        UnityEngine.Events.UnityAction startAction = () =>
                        {
                            gameplay.StartGame();
                            aiManager.StartCD();
                        };
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.EventPvpEntry, startAction);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.EventPvpEntry);
                        return;
                    }
                    gameplay.StartGame();
                    aiManager.StartCD();
                });
                return;
            }

            // Shared by every wave callback below; the battle starts only when the last callback
            // raises it to the number of groups. Example with 3 groups: the first two callbacks
            // only count, and the third starts the fight. With no groups no callback runs, so the
            // fight is not started from here.
            int count = 0;
            // 活動Boss: 各階段的Boss (第一階段先出場)
            if ((ENUM.StageType)gameplay.StageData.type == ENUM.StageType.EventBoss)
            {
                for (int wave = 1; wave <= enemyGroups.Length; wave++)
                {
                    // wave is 1-based, while enemyGroups is indexed from 0.
                    aiManager.GenerateWorldBoss(enemyGroupData[enemyGroups[wave - 1]].enemy_list, wave, parent, ENEMY_STARTING_X, () =>
                    {
                        count++;
                        if (count == enemyGroups.Length)
                        {
                            aiManager.SetReady();
                            gameplay.StartGame();
                            aiManager.StartCD();
                        }
                    });
                }
                return;
            }

            for (int wave = 1; wave <= enemyGroups.Length; wave++)
            {
                aiManager.GenerateEnemy(enemyGroupData[enemyGroups[wave - 1]].enemy_list, wave, parent, ENEMY_STARTING_X, () =>
                {
                    count++;
                    if (count == enemyGroups.Length)
                    {
                        // Normal stages also set the final wave's power, then lay out enemy
                        // positions in a coroutine run by this panel before starting.
                        aiManager.SetFinalWavePower(enemyGroups.Length);
                        aiManager.SetReady();
                        StartCoroutine(aiManager.SortPartyPos(ENUM.PlayerType.Enemy, ENEMY_STARTING_X, () =>
                        {
                            gameplay.StartGame();
                            aiManager.StartCD();
                        }));
                    }
                });
            }
        });
    }

    /// <summary>
    /// 戰鬥結束: 過關時回報伺服器(三星條件與分數)後開啟勝利畫面, 失敗時開啟失敗畫面
    /// </summary>
    private void OnState(GameplayManager.State state)
    {
        GameplayManager gameplay = MonoBehaviourSingleton<GameplayManager>.Instance;
        // Branches are checked in order. The four modes that report both wins and losses come
        // first, then the clear-only SP and normal branches. An End in any other mode falls
        // through to the loss screen, and all other states are ignored and keep the subscription.
        if ((state == GameplayManager.State.Clear || state == GameplayManager.State.End) && (ENUM.StageType)gameplay.StageData.type == ENUM.StageType.Arena)
        {
            // 競技場: 回報勝負後開啟競技場結算 (名次由伺服器決定)
            gameplay.onState -= OnState;
            bool isWin = state == GameplayManager.State.Clear;
            // Sent after the unsubscribe above, so no later state change can report this battle
            // twice; on failure no result panel opens.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_Realtime_Challengeresult(isWin, (isSuccess, errorCode, userData) =>
            {
                if (!isSuccess)
                {
                    return;
                }
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ArenaBattleResult, isWin);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ArenaBattleResult);
            });
        }
        else if ((state == GameplayManager.State.Clear || state == GameplayManager.State.End) && (ENUM.StageType)gameplay.StageData.type == ENUM.StageType.EventBoss)
        {
            // 活動Boss: 回報戰鬥時間與造成的傷害後開啟活動Boss結算 (分數由伺服器計算)
            gameplay.onState -= OnState;
            bool isWin = state == GameplayManager.State.Clear;
            // Time is rounded up to whole seconds, so 42.3 is sent as 43, and the same value is
            // shown on the finish panel.
            int fightTime = Mathf.CeilToInt(gameplay.GameTimer);
            MonoBehaviourSingleton<GameAPI>.Instance.Event_Boss_Fight_End(fightTime, gameplay.EventBossDamage, (isSuccess, errorCode, userData) =>
            {
                if (!isSuccess)
                {
                    return;
                }
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.EventBossFinish, isWin, fightTime);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.EventBossFinish);
            });
        }
        else if ((state == GameplayManager.State.Clear || state == GameplayManager.State.End) && (ENUM.StageType)gameplay.StageData.type == ENUM.StageType.EventPvp)
        {
            // 活動PvP: 回報勝負後回到活動PvP (分數與名次由伺服器更新)
            gameplay.onState -= OnState;
            // The result is sent as 1 for a clear and 0 for an end; the menu scene loads only if
            // the server accepts it.
            MonoBehaviourSingleton<GameAPI>.Instance.Event_Pvp_Fight_End(state == GameplayManager.State.Clear ? 1 : 0, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Menu");
                }
            });
        }
        else if ((state == GameplayManager.State.Clear || state == GameplayManager.State.End) && (ENUM.StageType)gameplay.StageData.type == ENUM.StageType.GuildWar)
        {
            // 公會戰: 攻擊的傷害已由伺服器結算 (system/attack_building), 取得軍團攻戰戰績後回到公會戰畫面
            gameplay.onState -= OnState;
            // Only a successful reply returns to the menu; on failure nothing is done here.
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_War_Atk_Result((isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Menu");
                }
            });
        }
        else if (state == GameplayManager.State.Clear && ((ENUM.StageType)gameplay.StageData.type == ENUM.StageType.Coin || (ENUM.StageType)gameplay.StageData.type == ENUM.StageType.Exp || (ENUM.StageType)gameplay.StageData.type == ENUM.StageType.Challenge))
        {
            // SP關卡(金幣/經驗/碎片): 回報 dungeon/fight_victory 後開啟SP結算
            gameplay.onState -= OnState;
            int clearTime = Mathf.CeilToInt(gameplay.GameTimer);
            // Each flag is 0 or 1; the first is fixed at 1 because this branch runs only on Clear.
            int[] evaluate = new int[] { 1, clearTime <= STAR_CLEAR_TIME ? 1 : 0, MonoBehaviourSingleton<AIManager>.Instance.IsAllAlive() ? 1 : 0 };
            string stageId = MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().stageId;
            // The difficulty is the dungeon stage_list key whose entry holds the stage just
            // played. First throws if no entry matches, and the key must parse as an integer.
            string difficult = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().stage_list.First(stage => stage.Value.stage_id == stageId).Key;
            // Coin maps to 1, Exp to 2 and Challenge to 3.
            int dungeonType = (ENUM.StageType)gameplay.StageData.type == ENUM.StageType.Coin ? 1 : (ENUM.StageType)gameplay.StageData.type == ENUM.StageType.Exp ? 2 : 3;
            MonoBehaviourSingleton<GameAPI>.Instance.Dungeon_Fight_Victory(dungeonType, int.Parse(difficult), (isSuccess, errorCode, userData) =>
            {
                if (!isSuccess)
                {
                    return;
                }
                // The bag is re-read with no callback; the finish panel waits only for Player_Me
                // and opens whatever Player_Me returns.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Item(null);
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Me((isMeSuccess, meErrorCode, meData) =>
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SPStageFinish, clearTime, evaluate);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SPStageFinish);
                });
            });
        }
        else if (state == GameplayManager.State.Clear)
        {
            gameplay.onState -= OnState;
            int clearTime = Mathf.CeilToInt(gameplay.GameTimer);
            int[] evaluate = new int[3];
            evaluate[0] = 1;
            evaluate[1] = clearTime <= STAR_CLEAR_TIME ? 1 : 0;
            evaluate[2] = MonoBehaviourSingleton<AIManager>.Instance.IsAllAlive() ? 1 : 0;
            // The score is sent only through Player_Stage_Victory; a cave clear reports through
            // Cave_Fight_End without it.
            int score = MonoBehaviourSingleton<DataManager>.Instance.CalculateStageScore(evaluate, clearTime);
            // Read before the server calls and passed to the BattleWin panel along with the clear
            // time and stars.
            Dictionary<string, bool> playerState = MonoBehaviourSingleton<AIManager>.Instance.GetPlayerState();

            // Shared by the cave and normal reports; any failure stops here and no panel opens.
            GameAPI.OnCallback onVictory = (isSuccess, errorCode, userData) =>
            {
                if (!isSuccess)
                {
                    return;
                }
                // the stage's drops are kept by the server: the bag is read again
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Item(null);
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Me((isMeSuccess, meErrorCode, meData) =>
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.BattleWin, playerState, clearTime, evaluate);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BattleWin);
                });
            };
            // 洞窟: 過關的樓層回報 cave/fight_end (獲得的增益)
            if ((ENUM.StageType)gameplay.StageData.type == ENUM.StageType.Cave)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Cave_Fight_End(onVictory);
            }
            else
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage_Victory(evaluate, score, onVictory);
            }
        }
        else if (state == GameplayManager.State.End)
        {
            gameplay.onState -= OnState;
            // The loss screen opens with no server report.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BattleLose);
        }
    }
}
