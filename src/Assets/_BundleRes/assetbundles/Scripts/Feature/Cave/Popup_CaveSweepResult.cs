/*
 * Shows what a cave sweep earned. Rewards from every swept floor are merged into one pooled slot
 * per reward id with a running total, and item rewards are also added to the local bag. The title
 * spans the first and last floor keys. Closing asks the server for the current cave state again
 * and passes the result to Cave_Main.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 洞窟掃蕩結果 (Cave_Main掃蕩後): 顯示Cave_Sweep掃蕩的樓層與各層獲得的道具, 關閉後重新取得洞窟進度
/// </summary>
public class Popup_CaveSweepResult : GamePanel
{
    public Text title_Text;                 //掃蕩的樓層
    public GameObject itemOneSlot_obj;      //道具slot模板
    public GameObject close_btn;            //關閉按鈕

    private readonly string ITEM_TAG = "CaveSweepResult_ITEM_TAG";
    private List<GameObject> m_ItemList = new List<GameObject>();

    private void Start()
    {
        EventListener.Get(close_btn).onClick += OnClickFunction;
    }

    protected override void OnIn()
    {
        CreateReward();
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(ITEM_TAG, m_ItemList);
    }

    //各層獎勵合計, 以道具slot顯示並加入背包
    void CreateReward()
    {
        Dictionary<string, GameObject> itemDict = new Dictionary<string, GameObject>();
        Dictionary<string, int> countDict = new Dictionary<string, int>();
        List<string> floors = new List<string>(GameAPI.Instance.GetCave_Sweep().receive_list.Keys);

        foreach (APIClass.Cave_Sweep.Receive_Data receive in GameAPI.Instance.GetCave_Sweep().receive_list.Values)
        {
            foreach (APIClass.Cave_Sweep.Reward_Data loot in receive.reward_list)
            {
                // The first time a reward id appears it gets a slot; later floors only add to its
                // count. Example: 5 of one id on one floor and 2 on another give a single slot
                // showing 7.
                if (!itemDict.ContainsKey(loot.reward_id))
                {
                    GameObject item = PoolManager.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, m_ItemList);
                    // Placed under the template's parent so pooled slots appear beside the
                    // template.
                    item.transform.SetParent(itemOneSlot_obj.transform.parent);
                    item.name = loot.reward_id;
                    itemDict.Add(loot.reward_id, item);
                    countDict.Add(loot.reward_id, 0);
                }
                countDict[loot.reward_id] += loot.quantity;
                itemDict[loot.reward_id].GetComponent<Item_OneSlot>().SetInfo(loot.reward_id, countDict[loot.reward_id], (ENUM.ItemOneSlotType)loot.reward_type);
                itemDict[loot.reward_id].SetActive(true);

                // Added per floor with that floor's quantity, so the bag gains the same 7 that the
                // merged slot shows.
                if (loot.reward_type == (int)ENUM.ItemOneSlotType.Item)
                    DataManager.Instance.AddPlayerItem(loot.reward_id, loot.quantity);
            }
        }

        // Needs at least one swept floor, and uses the first and last keys in the order the
        // dictionary yields them.
        title_Text.text = Localization.GetString("031000001", floors[0]) + " - " + Localization.GetString("031000001", floors[floors.Count - 1]);
    }

    void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Close);
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveSweepResult);
        GameAPI.Instance.Cave_Current(PanelManager.Instance.GetPanelScript<Cave_Main>(ENUM.GamePanelType.Cave).OnCaveCurrent);
    }
}
