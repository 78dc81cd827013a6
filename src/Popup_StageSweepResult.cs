/*
 * Sums the last Player_Stage_Sweep reply each time the popup opens: currency and exp go into two
 * totals, and every other reward is merged by reward id into one pooled slot. Each non-currency,
 * non-exp quantity is also added to the local item stock. Slots are despawned when the panel
 * leaves. SetInfo ignores its data, and ITEM_TAG and Close are virtual so a subclass can use
 * another pool tag or close another popup.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 主線關卡掃蕩結果 (Popup_EnterStageConfirm掃蕩後: stageKey, 掃蕩次數): 顯示Player_Stage_Sweep各次掃蕩獲得的金幣, 經驗與道具
/// </summary>
public class Popup_StageSweepResult : GamePanel
{
    public Text gold_text;                  //金幣
    public Text exp_text;                   //經驗
    public GameObject itemOneSlot_obj;      //道具slot模板
    public GameObject close_btn;            //關閉按鈕

    /// <summary>
    /// A subclass override changes the spawn and despawn tag together.
    /// </summary>
    protected virtual string ITEM_TAG { get { return "StageSweepResult_ITEM_TAG"; } }
    private List<GameObject> m_ItemList = new List<GameObject>();

    private void Start()
    {
        EventListener.Get(close_btn).onClick += OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
    }

    protected override void OnIn()
    {
        CreateReward();
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(ITEM_TAG, m_ItemList);
    }

    //掃蕩獎勵: 金幣(3), 經驗(4)合計, 其餘以道具slot顯示並加入背包
    void CreateReward()
    {
        // stage_loot holds one loot array per sweep run; the nested loops flatten them.
        int gold = 0, exp = 0;
        // Both maps are local, so merging only spans one opening.
        Dictionary<string, GameObject> itemDict = new Dictionary<string, GameObject>();
        Dictionary<string, int> countDict = new Dictionary<string, int>();

        foreach (APIClass.Player_Stage_Sweep.Stage_Loot[] loots in GameAPI.Instance.GetPlayer_Stage_Sweep().stage_loot)
        {
            foreach (APIClass.Player_Stage_Sweep.Stage_Loot loot in loots)
            {
                if (loot.reward_type == (int)ENUM.ItemOneSlotType.Currency)
                {
                    gold += loot.quantity;
                }
                else if (loot.reward_type == (int)ENUM.ItemOneSlotType.Exp)
                {
                    exp += loot.quantity;
                }
                else
                {
                    // The first loot of an id spawns a slot under the template's parent; later
                    // loot with that id only grows the count, so two runs each dropping 2 give one
                    // slot showing 4.
                    if (!itemDict.ContainsKey(loot.reward_id))
                    {
                        GameObject item = PoolManager.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, m_ItemList);
                        item.transform.SetParent(itemOneSlot_obj.transform.parent);
                        item.name = loot.reward_id;
                        itemDict.Add(loot.reward_id, item);
                        countDict.Add(loot.reward_id, 0);
                    }
                    countDict[loot.reward_id] += loot.quantity;
                    // The slot is set again on every merge with the running total.
                    itemDict[loot.reward_id].GetComponent<Item_OneSlot>().SetInfo(loot.reward_id, countDict[loot.reward_id], (ENUM.ItemOneSlotType)loot.reward_type);
                    itemDict[loot.reward_id].SetActive(true);

                    // Adds this loot's own quantity, not the running total, so stock rises by the
                    // exact sum.
                    DataManager.Instance.AddPlayerItem(loot.reward_id, loot.quantity);
                }
            }
        }

        // A zero total still shows as "+ 0".
        gold_text.text = "+ " + gold;
        exp_text.text = "+ " + exp;
    }

    void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Close);
        Close();
    }

    protected virtual void Close()
    {
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.StageSweepResult);
    }
}
