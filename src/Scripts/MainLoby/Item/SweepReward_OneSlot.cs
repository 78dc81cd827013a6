/*
 * Fills one reward row in the sweep result popup from the last Dungeon_Sweep response held by
 * GameAPI. SetRewardInfo sets the title and the gold and exp totals from either
 * dungeon_loot[index] or bonus_loot[index]. ShowItemAnimation then spawns pooled item slots one at
 * a time, 0.25 s apart, and when done asks Popup_SPStageSweepResult to ShowNext, so rows reveal
 * one after another. Spawned slots are tracked in itemList and returned to the pool on each new
 * SetRewardInfo and on Reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ElneRo;

public class SweepReward_OneSlot : MonoBehaviour, IReset
{
    public GameObject itemOneSlot_obj;
    public Text title_text;
    public Text exp_text;
    public Text gold_text;

    bool isBonus = false;

    // POOL
    readonly string ITEM_TAG = "ITEM_TAG";
    /// <summary>
    /// Holds every item slot this row has taken from the pool, so one DespawnList call can return
    /// them all.
    /// </summary>
    List<GameObject> itemList = new List<GameObject>();

    #region ◆UI
    /// <summary>
    /// Selects one loot entry by index. reward_type 3 goes to the gold text and 4 to the exp text,
    /// and any other type leaves both at "+ 0". A non-bonus row is numbered index + 1, so index 0
    /// shows as 1.
    /// </summary>
    public void SetRewardInfo(int index, int _difficult, bool _isBonus = false)
    {
        // Returns the previous slots to the pool first, so a reused row does not keep icons from
        // an earlier sweep.
        PoolManager.Instance.DespawnList(ITEM_TAG, itemList);

        isBonus = _isBonus;
        gold_text.text = "+ 0";
        exp_text.text = "+ 0";
        title_text.text = isBonus ? Localization.GetString("010000042") : Localization.GetString("010000066", index + 1);

        if(!isBonus)
        {
            if(GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[index].reward_type == 3)
            {
                gold_text.text = "+ " + GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[index].quantity;
            }
            else if(GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[index].reward_type == 4)
            {
                exp_text.text = "+ " + GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[index].quantity;
            }
        }
        else
        {
            if(GameAPI.Instance.GetDungeon_Sweep().bonus_loot[index].reward_type == 3)
            {
                gold_text.text = "+ " + GameAPI.Instance.GetDungeon_Sweep().bonus_loot[index].quantity;
            }
            else if(GameAPI.Instance.GetDungeon_Sweep().bonus_loot[index].reward_type == 4)
            {
                exp_text.text = "+ " + GameAPI.Instance.GetDungeon_Sweep().bonus_loot[index].quantity;
            }
        }
    }

    /// <summary>
    /// Must be called after SetRewardInfo, because the branch taken depends on the isBonus value
    /// stored there.
    /// </summary>
    public void ShowItemAnimation()
    {   
        if(!isBonus)
        {
            StartCoroutine(CreateDungeonReward());
        }
        else
        {
            StartCoroutine(CreateBonusReward());
        }
    }

    /// <summary>
    /// Loops over every dungeon_loot entry, not only the one at index. Type 3 spawns a currency
    /// slot. Type 2 spawns an item slot and also adds the item to the player's local inventory.
    /// Other types spawn nothing but still wait, so four entries take about 1 s.
    /// </summary>
    IEnumerator CreateDungeonReward()
    {
        for(int i = 0; i < GameAPI.Instance.GetDungeon_Sweep().dungeon_loot.Length; i++)
        {
            if(GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_type == 3)
            {   
                GameObject item = PoolManager.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                item.GetComponent<Item_OneSlot>().SetInfo(GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_id, GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[i].quantity, ENUM.ItemOneSlotType.Currency, null);
                item.SetActive(true);
            }
            else if(GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_type == 2)
            {
                GameObject item = PoolManager.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                item.GetComponent<Item_OneSlot>().SetInfo(GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_id, GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[i].quantity, ENUM.ItemOneSlotType.Item, null);
                item.SetActive(true);
                
                DataManager.Instance.AddPlayerItem(GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_id, GameAPI.Instance.GetDungeon_Sweep().dungeon_loot[i].quantity);
            }

            yield return new WaitForSeconds(0.25f);
        }

        // Hands control back to the popup once every slot is shown, so it can move on to the next
        // row.
        PanelManager.Instance.GetPopPanelScript<Popup_SPStageSweepResult>(ENUM.PopPanelType.SPStageSweepResult).ShowNext();
    }

    /// <summary>
    /// Bonus loot shows type 3 as currency and every other type as an item. Unlike dungeon loot,
    /// nothing here is added to the local inventory.
    /// </summary>
    IEnumerator CreateBonusReward()
    {
        for(int i = 0; i < GameAPI.Instance.GetDungeon_Sweep().bonus_loot.Length; i++)
        {
            if(GameAPI.Instance.GetDungeon_Sweep().bonus_loot[i].reward_type == 3)
            {   
                GameObject item = PoolManager.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                item.GetComponent<Item_OneSlot>().SetInfo(GameAPI.Instance.GetDungeon_Sweep().bonus_loot[i].reward_id, GameAPI.Instance.GetDungeon_Sweep().bonus_loot[i].quantity, ENUM.ItemOneSlotType.Currency, null);
                item.SetActive(true);
            }
            else 
            {
                GameObject item = PoolManager.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                item.GetComponent<Item_OneSlot>().SetInfo(GameAPI.Instance.GetDungeon_Sweep().bonus_loot[i].reward_id, GameAPI.Instance.GetDungeon_Sweep().bonus_loot[i].quantity, ENUM.ItemOneSlotType.Item, null);
                item.SetActive(true);
            }

            yield return new WaitForSeconds(0.25f);
        }

        PanelManager.Instance.GetPopPanelScript<Popup_SPStageSweepResult>(ENUM.PopPanelType.SPStageSweepResult).ShowNext();
    }
    #endregion

    #region ◆Life Cycle
    /// <summary>
    /// Returns this row's item slots to the pool when the row itself is recycled.
    /// </summary>
    public void Reset()
    {
        PoolManager.Instance.DespawnList(ITEM_TAG, itemList);
    }
    #endregion
}
