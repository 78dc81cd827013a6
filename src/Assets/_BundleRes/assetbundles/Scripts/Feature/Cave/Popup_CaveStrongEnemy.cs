/*
 * Lists the cave's strong enemies from the current cave state, one pooled row per enemy, and
 * starts a special fight when a row is clicked. Each row is named with its enemy key. The click
 * handler reads that name back as the id sent to the server and, on success, loads the stage cave_
 * plus that id through Cave_Main. Master tables are fetched with resetList, which is handed back
 * to ResetMasterData when the panel goes out.
 */
using System.Collections.Generic;
using ElneRo;
using MasterClass;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 洞窟強敵 (Cave_Main強敵按鈕): 列出出現的強敵 (Cave_Current.enemy_list): 名稱, 戰鬥力, 剩餘挑戰次數與剩餘時間;
/// 點選強敵開始挑戰 (cave/special_fight_start), 進入其關卡 ("cave_" + 強敵id)
/// </summary>
public class Popup_CaveStrongEnemy : GamePanel
{
    public Text title_Text;
    public GameObject enemy_Obj;        //強敵模板
    public GameObject close_Btn;

    private const string ENEMYLIST = "strongEnemyList";
    private List<GameObject> enemyList = new List<GameObject>();
    private string enemyId;

    /// <summary>
    /// Passed to every GetMaster_Data call in PopulateEnemyList and then to ResetMasterData in Out.
    /// </summary>
    private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

    void Start()
    {
        EventListener.Get(close_Btn).onClick = OnClickFunction;
    }

    public override void Out(UnityEngine.Events.UnityAction action)
    {
        MasterDataManager.Instance.ResetMasterData(resetList);
        base.Out(action);
    }

    public override void In()
    {
        title_Text.text = Localization.GetString("031000004");
        PopulateEnemyList();
        base.In();
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(ENEMYLIST, enemyList);
    }

    void PopulateEnemyList()
    {
        Dictionary<string, Cave_Data> master_Cave = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Cave_Data>>(ENUM.MasterData.cave_data, resetList);
        Dictionary<string, Stage_Data> master_Stage = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Stage_Data>>(ENUM.MasterData.stage_data, resetList);
        Dictionary<string, Enemy_Group_Data> master_Enemygroup = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Enemy_Group_Data>>(ENUM.MasterData.enemy_group_data, resetList);

        // Returning the old rows to the pool first keeps a repeated In from showing each enemy
        // twice.
        PoolManager.Instance.DespawnList(ENEMYLIST, enemyList);
        foreach (KeyValuePair<string, APIClass.Cave_Current.Enemy_List> enemy in GameAPI.Instance.GetCave_Current().enemy_list)
        {
            // Two-step lookup: the enemy key is a cave_data key, and its stage_id selects the
            // stage. A key missing from either table throws.
            Stage_Data stage = master_Stage[master_Cave[enemy.Key].stage_id];
            GameObject obj = PoolManager.Instance.SpawnInList(ENEMYLIST, enemy_Obj, enemyList);
            obj.name = enemy.Key;
            Utility.GetComponent<Text>(obj, "name_Text").text = Localization.GetString(stage.name);
            // The shown power is that of the stage's first enemy group only.
            Utility.GetComponent<Text>(obj, "power_Text").text = master_Enemygroup[stage.ene_group[0]].battle_value.ToString();
            Utility.GetComponent<Text>(obj, "count_Text").text = enemy.Value.last_fight_count.ToString();
            Utility.GetComponent<Text>(obj, "time_Text").text = GameManager.Instance.CheckTimeLeft(enemy.Value.expired_at).displayString;
            EventListener.Get(obj).onClick = OnClickEnemy;
            obj.SetActive(true);
        }
    }

    void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Close);
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveStrongEnemy);
    }

    void OnClickEnemy(GameObject enemy)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        // Kept in a field because the server callback has no other way to know which enemy was
        // chosen; a second click before the reply replaces it.
        enemyId = enemy.name;
        GameAPI.Instance.Cave_Special_Fight_Start(enemyId, OnSpecialFightStart);
    }

    void OnSpecialFightStart(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveStrongEnemy);
            PanelManager.Instance.GetPanelScript<Cave_Main>(ENUM.GamePanelType.Cave, ENUM.PanelType.Main).LoadFight("cave_" + enemyId);
        }
    }
}
