/*
 * Shows one soul weapon in a list. SetInfo stores the data, index and key, fills the child
 * Item_OneSlot with the item id and level, and shows the equip marker when unit_id is nonzero.
 * Clicking the slot sends the stored data to the SoulWeapon main panel's WeaponSelect, so SetInfo
 * must run before any click.
 */
using APIClass;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;

public class SoulWeaponListObj : MonoBehaviour, IReset
{
    public GameObject soulWeapon_Obj;
    public GameObject selectFrame_Obj;
    public GameObject onEquip_Obj;
    public Player_Get_Lng_List.Lng_Data mfocusdata;
    public int listindex;
    public string datakey;

    public void Reset()
    {
        // Clears only the child slot; listindex, datakey and mfocusdata keep their last values
        // until the next SetInfo.
        this.soulWeapon_Obj.GetComponent<Item_OneSlot>().Reset();
    }

    public void SetInfo(Player_Get_Lng_List.Lng_Data mdata, int index, string mdatakey)
    {
        this.listindex = index;
        this.mfocusdata = mdata;
        this.datakey = mdatakey;
        this.soulWeapon_Obj.GetComponent<Item_OneSlot>().SetInfo(mdata.item_id, 0, mdata.lv, ENUM.ItemOneSlotType.Item, new UnityAction(this.ItemClick));
        this.onEquip_Obj.SetActive(mdata.unit_id != 0);
    }

    private void OnClickFucntion(GameObject btn)
    {
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(this.mfocusdata, false);
    }

    private void ItemClick()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(this.mfocusdata, false);
    }
}
