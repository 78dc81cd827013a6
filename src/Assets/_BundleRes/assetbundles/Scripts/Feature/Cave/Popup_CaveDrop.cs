/*
 * Shows the rewards tied to the current cave floor. In() loads the gift box reward master table
 * and calls SetDropInfo, which returns old slots to the pool and spawns one Item_OneSlot per entry
 * of the record named from today_floor. On floors divisible by five it appends one more slot from
 * a second record whose key ends in _1. The confirm button closes the pop-up and Out releases the
 * master data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using MasterClass;
using DG.Tweening;
using UnityEngine.Events;

public class Popup_CaveDrop : GamePanel {
	public Text title_Text;
	public GameObject item_Obj;

	public GameObject confirm_Btn;

	public const string DROPITEMLIST = "dropItemList";
	/// <summary>
	/// Slots spawned under DROPITEMLIST, returned to the pool at the start of every SetDropInfo.
	/// </summary>
	public List<GameObject> dropItemList = new List<GameObject>();

	private Dictionary<string, Reward_Data> master_GiftBoxReward;

	private List<ENUM.MasterData> resetList = new List<ENUM.MasterData>();

	// Use this for initialization
	void Start () {
		EventListener.Get(confirm_Btn).onClick=OnClickFunction;
		title_Text.text = Localization.GetString("031000025");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public override void Out(UnityEngine.Events.UnityAction action)
	{
		MasterDataManager.Instance.ResetMasterData(resetList);
		base.Out(action);
	}

	public override void In()
	{
		master_GiftBoxReward = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Reward_Data>>(ENUM.MasterData.giftbox_reward_data, resetList);
        SetDropInfo();
        base.In();
    }

    public void SetDropInfo()
    {
        PoolManager.Instance.DespawnList(DROPITEMLIST, dropItemList);

        // The key is built from today_floor, e.g. floor 7 reads cave_reward_7; the record is
        // looked up again on each loop test and in the body, and a missing key throws.
        for (int i = 0; i < master_GiftBoxReward["cave_reward_" + GameAPI.Instance.GetCave_Current().today_floor].reward_list.Length; i++)
        {
            Reward_Data.Reward_List_Data dropdata = master_GiftBoxReward["cave_reward_" + GameAPI.Instance.GetCave_Current().today_floor].reward_list[i];

            GameObject item = PoolManager.Instance.SpawnInList(DROPITEMLIST, item_Obj, dropItemList);

            // Item entries of type skill_sphere or equip_box pass lv through the four-argument
            // SetInfo, other items and currencies use the three-argument form, and an entry of any
            // other type gets a slot with no SetInfo call that is still activated.
            if (dropdata.type == (int)ENUM.ItemOneSlotType.Item)
            {
                if (DataManager.Instance.GetItemType(dropdata.item_id) == (int)ENUM.Game_Resource_Type.skill_sphere ||
                   DataManager.Instance.GetItemType(dropdata.item_id) == (int)ENUM.Game_Resource_Type.equip_box)
                    item.GetComponent<Item_OneSlot>().SetInfo(dropdata.item_id, dropdata.count, dropdata.lv, (ENUM.ItemOneSlotType)dropdata.type).EnableLongPressShowItemDetail();
                else
                    item.GetComponent<Item_OneSlot>().SetInfo(dropdata.item_id, dropdata.count, (ENUM.ItemOneSlotType)dropdata.type).EnableLongPressShowItemDetail();
            }
            else if (dropdata.type == (int)ENUM.ItemOneSlotType.Currency)
                item.GetComponent<Item_OneSlot>().SetInfo(dropdata.item_id, dropdata.count, (ENUM.ItemOneSlotType)dropdata.type).EnableLongPressShowItemDetail();

            item.SetActive(true);
        }

        // Floors 5, 10, 15 and so on pass this test; floor 10 reads cave_reward_10_1 and shows
        // only the first entry of its reward_list.
        if (GameAPI.Instance.GetCave_Current().today_floor % 5 == 0)
        {
            Reward_Data.Reward_List_Data boss_dropdata = master_GiftBoxReward["cave_reward_" + GameAPI.Instance.GetCave_Current().today_floor + "_1"].reward_list[0];

            GameObject boss_item = PoolManager.Instance.SpawnInList(DROPITEMLIST, item_Obj, dropItemList);

            if (boss_dropdata.type == (int)ENUM.ItemOneSlotType.Item)
            {
                if (DataManager.Instance.GetItemType(boss_dropdata.item_id) == (int)ENUM.Game_Resource_Type.skill_sphere ||
                   DataManager.Instance.GetItemType(boss_dropdata.item_id) == (int)ENUM.Game_Resource_Type.equip_box)
                    boss_item.GetComponent<Item_OneSlot>().SetInfo(boss_dropdata.item_id, boss_dropdata.count, boss_dropdata.lv, (ENUM.ItemOneSlotType)boss_dropdata.type).EnableLongPressShowItemDetail();
                else
                    boss_item.GetComponent<Item_OneSlot>().SetInfo(boss_dropdata.item_id, boss_dropdata.count, (ENUM.ItemOneSlotType)boss_dropdata.type).EnableLongPressShowItemDetail();
            }
            else if (boss_dropdata.type == (int)ENUM.ItemOneSlotType.Currency)
                boss_item.GetComponent<Item_OneSlot>().SetInfo(boss_dropdata.item_id, boss_dropdata.count, (ENUM.ItemOneSlotType)boss_dropdata.type).EnableLongPressShowItemDetail();

            boss_item.SetActive(true);
        }
    }

	private void OnClickFunction(GameObject btn)
	{
		// Start wires this handler only to confirm_Btn, so as wired this check always passes.
		if(btn == confirm_Btn)
		{
			AudioManager.Instance.PlayEffect(CONST.SE_Close);
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveDrop);
		}
	}
}
