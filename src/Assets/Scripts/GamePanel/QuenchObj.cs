/*
 * Drives one selectable soul cell on the Soul_Main panel and runs the equip, unequip and move
 * requests for the focused character. SetQuenchInfo fills the cell and stores its status, OnClick
 * makes it the panel's selected cell, and ActionMove branches on the status to send a GameAPI
 * request or hand off to the panel's replace flow. Each success callback writes the result into
 * the cached soul list and DataManager, then refreshes the panel and calls OnClick again to
 * re-select this cell. Moving a soul from another character takes two requests in a row: remove
 * from the owner, then equip to the focused character.
 */
using UnityEngine;
using ENUM;
using ElneRo;
using UnityEngine.UI;
using MasterClass;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;

public class QuenchObj : MonoBehaviour, IReset {
    public Item_OneSlot mSoulItem;
    public GameObject selectFrame_Image;
    public GameObject equipedFrame_Image;

    /// <summary>
    /// Server record for this cell; its id keys the cached soul list, and unit_id is the owning
    /// character, with 0 meaning unowned.
    /// </summary>
    public APIClass.Player_Get_Soul_List.Soul_Data mData;
    /// <summary>
    /// Equip status code as listed in SetQuenchInfo; it is used as stored and only changes when
    /// SetQuenchInfo is called again.
    /// </summary>
    public int status;

    private static UnityEngine.Events.UnityAction but;
    private static UnityEngine.Events.UnityAction buu;
    #region IReset implementation
    /// <summary>
    /// Only the inner item slot is reset; the frames and stored data keep their values until the
    /// next SetQuenchInfo.
    /// </summary>
    public void Reset() {
        mSoulItem.Reset();
    }
    #endregion

    public void SetQuenchInfo(APIClass.Player_Get_Soul_List.Soul_Data mdata, int statu){
		// Cells can be filled more than once, so colours are reset first; otherwise the gray tint
		// from an earlier status 0 would stay.
		Utility.SetColor(mSoulItem.gameObject.transform, Color.white);
		Utility.SetColor(mSoulItem.transform.Find("Collider"), new Color(0, 0, 0, 0));

        selectFrame_Image.SetActive (false);
        equipedFrame_Image.SetActive (false);

        mData = mdata;
        status = statu;

        // OnClick is passed as the slot's tap handler, which is how this cell becomes selected.
        mSoulItem.SetInfo (mdata.item_id, 0, mdata.star, ENUM.ItemOneSlotType.Item, OnClick);

        //0 不能穿戴 1 能穿戴但沒裝備過 2 能穿戴同角色但不同space 3 能穿戴同space但不同角色 4 能穿但同角色同space 5 穿戴中
        if (status == 0) {
			// Status 0 only greys the slot and still leaves OnClick attached, so the cell can be
			// selected, but ActionMove has no case for 0 and does nothing.
			Utility.SetColor(mSoulItem.gameObject.transform, Color.gray);
			Utility.SetColor(mSoulItem.gameObject.transform.Find("Collider"), new Color(0, 0, 0, 0));
		} else if(status == 5){
            equipedFrame_Image.SetActive (true);
        }
    }

    public void OnClick(){
        // All other cells are deselected first, so only one frame is lit at a time; the panel then
        // gets this status for its action button and this object as its selection.
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).CloseAllQuenchSelect ();

        SetSelect (true);
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetQuenchActionBtn (status);
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetSelectSoul (gameObject);
    }

    public void SetSelect(bool isOn){
        selectFrame_Image.SetActive (isOn);
    }

    /// <summary>
    /// Any status outside 1 to 5 falls through with no action. In every case that sends a request,
    /// ShouldCheckPower is called right after sending, without waiting for the reply.
    /// </summary>
    public void ActionMove(){
        // The target character is always the one focused on the panel, not the soul's current
        // owner.
        int id = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
        switch (status) {
        case 1:
            // Mode 1 equips the soul into the focused character's first empty space.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped (id, mData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(id), OnPlayerSoulEquiped, true);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(id.ToString());
            break;
        case 2:
            // Soul owned by another character: the prompt names the owner and the item, and
            // confirming starts the remove-then-equip chain in ConfirmEquip.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage (
                Localization.GetString ("030000004"),
                Localization.GetString ("030000028"
                    , Localization.GetString (MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data <Dictionary<string, Character_Data>>(MasterData.character_data)[mData.unit_id.ToString()].name.ToString())
                    , Localization.GetString (MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data <Dictionary<string, Item_Data>>(MasterData.item_data)[mData.item_id].name)),
                ConfirmEquip, () => {
                    // Cancel only closes the prompt and leaves the data unchanged.
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.CommonMessage);
                });
            break;
        case 3:
            // No prompt for status 3; the panel takes over at once in replace mode.
            ChangeStatusToReplace();
            break;
        case 4:
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage (
                Localization.GetString ("030000004"),
                Localization.GetString ("030000028"
                    , Localization.GetString (MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data <Dictionary<string, Character_Data>>(MasterData.character_data)[mData.unit_id.ToString()].name.ToString())
                    , Localization.GetString (MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data <Dictionary<string, Item_Data>>(MasterData.item_data)[mData.item_id].name)),
                ChangeStatusToReplace, () => {
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.CommonMessage);
                });
            break;
        case 5:
            // Mode 2 removes the soul from its stored space; id goes in as the trailing argument
            // and comes back as mobj in OnRemoveSoulEquiped.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped (id, mData.id, 2, mData.space, OnRemoveSoulEquiped, true, id);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(id.ToString());
            break;
        }
    }

    /// <summary>
    /// Nothing changes locally if the request fails; errorCode is not read.
    /// </summary>
    void OnPlayerSoulEquiped(bool isSuccess, int errorCode, object mobj){
        if (isSuccess) {
            int unitId = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
			// Power is read before ShouldCheckPower so the popup can show the gain: with 1000
			// before and 1150 after, ShowPowerUpShow gets 1000 and 150.
			int oldPower = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitId.ToString());
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitId.ToString());
			// The space is read from GetSoulEmptySpace before SetUnitSoulData fills it, so it
			// matches the space the request used.
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[mData.id].space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace (unitId);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[mData.id].unit_id = unitId;
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData (unitId, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data [mData.id], MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data [mData.id].space);

			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(unitId);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetQuenchPower (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetStarPower (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).ShowPowerUpShow(oldPower, MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitId.ToString()) - oldPower);
            // Re-selecting refreshes the action button and the selection after the data changes.
            OnClick();
        }
    }

    void OnRemoveSoulEquiped(bool isSuccess, int errorCode, object mobj){
        if (isSuccess) {
            // Reads back the character id passed into the request, which is the unit that lost the
            // soul.
            int targetUnitId = Utility.LoadInt (mobj, 0);
            int mainUnitId = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
			// The slot is cleared at the soul's stored space before unit_id is set to 0 in the
			// cached list.
			MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData (targetUnitId, null, mData.space);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[mData.id].unit_id = 0;

			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(mainUnitId);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetQuenchPower (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetStarPower (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);

            OnClick();
        }
    }

    void ConfirmEquip(){
        // First half of a move: remove the soul from its current owner, passing the owner id so
        // OnRemoveEquip can clear that owner's slot.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped (mData.unit_id, mData.id, 2, mData.space, OnRemoveEquip, true, mData.unit_id);
        MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mData.unit_id.ToString());
    }

    void OnRemoveEquip(bool isSuccess, int errorCode, object mobj){
        if (isSuccess) {
            int targetUnitId = Utility.LoadInt (mobj, 0);
            int mainUnitId = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
			// The space is read from the cached list before unit_id is reset, so the old owner's
			// correct slot is cleared.
			MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData (targetUnitId, null, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[mData.id].space);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[mData.id].unit_id = 0;
            // The equip request is only sent after a successful removal; if removal fails, the
            // soul stays with its owner and the prompt stays open.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped (mainUnitId, mData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(mainUnitId), OnSetEquip, true);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mainUnitId.ToString());
        }
    }

    void OnSetEquip(bool isSuccess, int errorCode, object mobj){
        if (isSuccess) {
            int unitId = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
            int oldPower = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitId.ToString());
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitId.ToString());
            // The confirmation prompt opened in ActionMove is closed only here, once the whole
            // move has succeeded.
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.CommonMessage);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[mData.id].space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace (unitId);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data[mData.id].unit_id = unitId;
			MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData (unitId, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data [mData.id], MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data [mData.id].space);

			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(unitId);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetQuenchPower (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetStarPower (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).ShowPowerUpShow(oldPower, MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitId.ToString()) - oldPower);
            OnClick();
        }
    }

    /// <summary>
    /// Gives the panel the soul's current owner and the soul id for its replace flow, then closes
    /// any prompt left from case 4.
    /// </summary>
    void ChangeStatusToReplace(){
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).StatusToReplace (mData.unit_id, mData.id);
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.CommonMessage);
    }
}
