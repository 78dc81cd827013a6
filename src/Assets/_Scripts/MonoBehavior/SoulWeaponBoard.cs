/*
 * Drives one soul-weapon slot: SetInfo picks an empty, level-locked or filled view, and clicks
 * either start a weapon swap or offer to buy another slot. Besides the slot's own weapon and
 * index, all state is read from the SoulWeapon_Main panel and GameAPI's cached weapon list, and is
 * written back into that list as server calls succeed. A replace-mode swap is a chain of
 * Player_Lng_Equipped requests, each callback sending the next: free the incoming weapon from its
 * owner if any, take this slot's weapon off, then equip the incoming weapon here.
 */
using APIClass;
using MasterClass;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Needs emptyorLock_Obj with children named Plus_Image and LvOpen_Text (a Text), and
/// soulWeapon_Obj carrying an Item_OneSlot component, since SetInfo finds them by those names and
/// types.
/// </summary>
public class SoulWeaponBoard : MonoBehaviour
{
    /// <summary>
    /// Shown for open-but-empty and for locked slots; Plus_Image marks an empty slot and
    /// LvOpen_Text shows the unlock level.
    /// </summary>
    public GameObject emptyorLock_Obj;
    public GameObject soulWeapon_Obj;
    /// <summary>
    /// The weapon in this slot, or null when empty; its id indexes lng_data and its space is sent
    /// with the take-off request.
    /// </summary>
    private Player_Get_Lng_List.Lng_Data mSoulWeaponData;
    /// <summary>
    /// This slot's index: compared with lng_number to spot a purchasable slot, passed to the
    /// duplicate check, and used as the target space when equipping.
    /// </summary>
    private int mSpace;

    private void Start()
    {
        // Only the empty/lock view is registered here; the filled view reports taps through
        // Item_OneSlot to ItemClick.
        EventListener.Get(this.emptyorLock_Obj).onClick = new EventListener.VoidDelegate(this.OnClickFunction);
    }

    public void SetInfo(bool isOpen, int openLV, int space, Player_Get_Lng_List.Lng_Data mdata = null)
    {
        this.mSoulWeaponData = mdata;
        this.mSpace = space;
        // Both markers are reset first so a board reused for another state does not keep the lock
        // text or a hidden plus from an earlier call.
        this.emptyorLock_Obj.transform.Find("Plus_Image").gameObject.SetActive(true);
        Utility.GetComponent<Text>(this.emptyorLock_Obj, "LvOpen_Text").gameObject.SetActive(false);
        // Three cases: open with no weapon shows the plus; any closed slot shows the lock text
        // even when mdata is given; open with a weapon shows the item. Example: isOpen false and
        // openLV 20 formats 030000003 with 20.
        if ((mdata == null) && isOpen)
        {
            this.emptyorLock_Obj.SetActive(true);
            this.soulWeapon_Obj.SetActive(false);
        }
        else if (!isOpen)
        {
            this.emptyorLock_Obj.SetActive(true);
            this.soulWeapon_Obj.SetActive(false);
            Utility.GetComponent<Text>(this.emptyorLock_Obj, "LvOpen_Text").gameObject.SetActive(true);
            Utility.GetComponent<Text>(this.emptyorLock_Obj, "LvOpen_Text").text = Localization.GetString("030000003", new object[] { openLV });
            this.emptyorLock_Obj.transform.Find("Plus_Image").gameObject.SetActive(false);
        }
        else
        {
            this.emptyorLock_Obj.SetActive(false);
            this.soulWeapon_Obj.SetActive(true);
            // mdata is non-null here because the first branch already took the open-and-empty
            // case; ItemClick becomes the tap handler.
            this.soulWeapon_Obj.GetComponent<Item_OneSlot>().SetInfo(mdata.item_id, 0, mdata.lv, ENUM.ItemOneSlotType.Item, new UnityAction(this.ItemClick));
        }
    }

    /// <summary>
    /// Outside replace mode, this slot's weapon goes to the panel for selection. In replace mode,
    /// it tries to put the panel's focused weapon (mFocusData) into this slot for the focused
    /// character.
    /// </summary>
    private void ItemClick()
    {
        int currentId = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
        if (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).inReplace)
        {
            Player_Get_Lng_List.Lng_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data[MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id];
            // The focused weapon's cached entry gives the item id used for the master lookup and
            // for the duplicate check.
            Soul_Weapon_Data weaponData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Soul_Weapon_Data>>(ENUM.MasterData.soul_weapon_data, null)[data.item_id];
            // When DataManager reports a clash for this character, slot and value type, the swap
            // is refused with a toast and replace mode is closed; no request is sent.
            if (MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoulWeapon(currentId, data.item_id, this.mSpace, weaponData.value_type))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000009"), 1f);
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).CloseReplaceMove();
            }
            else
            {
                int unitId = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.unit_id;
                // A nonzero unit_id means the focused weapon is worn by some character. It has to
                // be freed first, so the chain starts at OnRemoveElseSoulWeapon, with that owner's
                // id as the last argument.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data[MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id].unit_id != 0)
                {
                    // Buttons stay locked across the whole chain and are released only by a
                    // failing step or by OnEquipWeapon.
                    MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(unitId, MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id, 2, MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.space, new GameAPI.OnCallback(this.OnRemoveElseSoulWeapon), true, unitId);
                    MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitId.ToString());
                }
                else
                {
                    // With no current owner, the first step is skipped and the chain starts by
                    // taking this slot's weapon off the focused character.
                    MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(currentId, this.mSoulWeaponData.id, 2, this.mSoulWeaponData.space, new GameAPI.OnCallback(this.OnRemoveSoulWeapon), true, currentId);
                    MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(currentId.ToString());
                }
            }
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(this.mSoulWeaponData, true);
        }
    }

    /// <summary>
    /// Click handler registered in Start. The soulWeapon_Obj branch repeats ItemClick step for
    /// step, so a change to one must be copied into the other.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == this.soulWeapon_Obj)
        {
            int currentId = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            if (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).inReplace)
            {
                Player_Get_Lng_List.Lng_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data[MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id];
                Soul_Weapon_Data weaponData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Soul_Weapon_Data>>(ENUM.MasterData.soul_weapon_data, null)[data.item_id];
                if (MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoulWeapon(currentId, data.item_id, this.mSpace, weaponData.value_type))
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000009"), 1f);
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).CloseReplaceMove();
                }
                else
                {
                    int unitId = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.unit_id;
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data[MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id].unit_id != 0)
                    {
                        MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
                        MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(unitId, MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id, 2, MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.space, new GameAPI.OnCallback(this.OnRemoveElseSoulWeapon), true, unitId);
                        MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitId.ToString());
                    }
                    else
                    {
                        MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
                        MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(currentId, this.mSoulWeaponData.id, 2, this.mSoulWeaponData.space, new GameAPI.OnCallback(this.OnRemoveSoulWeapon), true, currentId);
                        MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(currentId.ToString());
                    }
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(this.mSoulWeaponData, true);
            }
        }
        else if ((btn == this.emptyorLock_Obj) && (this.mSpace > MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number))
        {
            // The popup prices the next slot, not this one. With lng_number 3, tapping slot 6
            // looks up key "4" in soul_weapon_number_data for its level and quartz cost, and
            // confirming requests expansion to 4. The second action only closes the popup.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000027"), Localization.GetString("030000035", new object[] { MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Soul_Number_Data>>(ENUM.MasterData.soul_weapon_number_data, null)[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number + 1).ToString()].user_lv, MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Soul_Number_Data>>(ENUM.MasterData.soul_weapon_number_data, null)[(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number + 1).ToString()].paid_quartz }), new UnityAction[] { () => MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Expansion(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number + 1, new GameAPI.OnCallback(this.OnSoulWeaponSpaceExpansion), true, null), () => MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage) });
        }
    }

    /// <summary>
    /// On success the cached slot count goes up by one to match the purchase, then the panel is
    /// refreshed and the popup closed; on failure no state changes here.
    /// </summary>
    private void OnSoulWeaponSpaceExpansion(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int nowFocusCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number++;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).RefreshInfo(nowFocusCharacter);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).PopulateWeapon(true);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        }
    }

    /// <summary>
    /// First step when the incoming weapon had another owner. On success it clears that owner's
    /// slot in DataManager and the cached owner link, then asks to take this slot's weapon off the
    /// focused character, continuing at OnRemoveSoulWeapon.
    /// </summary>
    private void OnRemoveElseSoulWeapon(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int nowFocusCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            // The unit id whose slot is cleared is parsed from the callback object.
            int removedUnitId = Utility.LoadInt(mobj, 0);
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulWeaponData(removedUnitId, null, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data[MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id].space);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data[MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id].unit_id = 0;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(nowFocusCharacter, this.mSoulWeaponData.id, 2, this.mSoulWeaponData.space, new GameAPI.OnCallback(this.OnRemoveSoulWeapon), true, nowFocusCharacter);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowFocusCharacter.ToString());
        }
        else
        {
            MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
        }
    }

    /// <summary>
    /// Second step: clears this slot's weapon from the unit given in the callback object and from
    /// its cached owner, then requests equipping the focused weapon into mSpace, continuing at
    /// OnEquipWeapon.
    /// </summary>
    private void OnRemoveSoulWeapon(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int nowFocusCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            int removedUnitId = Utility.LoadInt(mobj, 0);
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulWeaponData(removedUnitId, null, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data[this.mSoulWeaponData.id].space);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data[this.mSoulWeaponData.id].unit_id = 0;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(nowFocusCharacter, MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id, 1, this.mSpace, new GameAPI.OnCallback(this.OnEquipWeapon), true, null);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowFocusCharacter.ToString());
        }
        else
        {
            MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
        }
    }

    /// <summary>
    /// Final step: records the focused weapon as worn by the focused character in slot mSpace, in
    /// both the cached list and DataManager, then redraws the panel and shows the power change. The
    /// button lock is released whether or not the step succeeded.
    /// </summary>
    private void OnEquipWeapon(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int nowPower;
            int nowFocusCharacter = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            // Power is read before the stats are flagged for rechecking and read again after the
            // refresh, so the difference shows the swap's effect. For example, 1200 before and
            // 1350 after shows 1200 with a gain of 150.
            int power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(nowFocusCharacter.ToString());
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowFocusCharacter.ToString());
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data[MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id].unit_id = nowFocusCharacter;
            // The slot is stored alongside the owner so the cached entry matches where the weapon
            // now sits.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data[MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id].space = this.mSpace;
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulWeaponData(nowFocusCharacter, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data[MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id], this.mSpace);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).RefreshInfo(nowFocusCharacter);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).PopulateWeapon(false);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).ShowPowerUpShow(power, (nowPower = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(nowFocusCharacter.ToString())) - power);
        }
        MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
    }
}
