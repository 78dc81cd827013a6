/*
 * Drives one slot on the soul board. SetInfo shows one of three states: the equipped soul's item
 * icon, an open empty slot with a plus sign, or a locked slot with its required level. Clicking an
 * open empty slot opens the soul selection popup, and clicking a locked slot offers a paid
 * expansion. Clicking a filled slot opens selection, or in replace mode starts a chain of server
 * calls in which each next step runs only in the previous call's success callback. The button lock
 * taken at the chain's start is released at its end or on any failure.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;
using ENUM;
using MasterClass;
using APIClass;

public class SoulBoardObj : MonoBehaviour
{
	public GameObject item_Obj;
	public GameObject emptyorLock_Obj;
	public Text lvOpen_Text;
	
	Player_Get_Soul_List.Soul_Data soul_Data = null;
	bool isOpenSpace;
	int mSpace;

    void Start () 
	{
		// Only the empty/lock object is wired here; the filled state gets its click through the
		// callback handed to Item_OneSlot in SetInfo.
		EventListener.Get(emptyorLock_Obj).onClick = OnClickEmpty;
	}

	public void SetInfo(bool isOpen, Player_Get_Soul_List.Soul_Data itemdata, int openLV, int space)
	{
		isOpenSpace = isOpen;
		mSpace = space;
		// The plus image is re-enabled on every call because the locked branch hides it, so a
		// reused slot that later opens would otherwise stay without it.
		emptyorLock_Obj.transform.Find("Plus_Image").gameObject.SetActive(true);
        if (isOpen == true && itemdata != null)
        {
			// soul_Data is only assigned here, so an empty or locked slot keeps whatever soul an
			// earlier call stored.
			soul_Data = itemdata;
            item_Obj.SetActive(true);
            emptyorLock_Obj.SetActive(false);
            item_Obj.GetComponent<Item_OneSlot>().SetInfo(itemdata.item_id, 0, itemdata.star, ItemOneSlotType.Item, OnClickSoulBord);
        }
        else
		{
            item_Obj.SetActive(false);
            emptyorLock_Obj.SetActive(true);
			// Reached either when the slot is open but has no data, or when it is locked whatever
			// the data.
			if(isOpen)
			{
				lvOpen_Text.gameObject.SetActive(false);
			}
			else
			{
				lvOpen_Text.gameObject.SetActive(true);
				lvOpen_Text.text = Localization.GetString("030000003", openLV);
				emptyorLock_Obj.transform.Find("Plus_Image").gameObject.SetActive(false);
			}
		}
	}

	/// <summary> 空白格的處理 </summary>
	void OnClickEmpty(GameObject btn)
	{
		if(isOpenSpace == true)
		{
			PanelManager.Instance.SetPopPanelInfo(PopPanelType.SoulSelect, null);
			PanelManager.Instance.ShowPopPanel(PopPanelType.SoulSelect);
		}
		else
		{
			// The expansion's level and quartz cost are read from the master data row keyed by the
			// next slot count as a string; with soul_number 4 the key is "5".
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("030000027"), Localization.GetString("030000035",
				MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Soul_Number_Data>>(MasterData.soul_number_data, null)[(GameAPI.Instance.GetPlayer_Get_Soul_List().soul_number + 1).ToString()].user_lv, 
				MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Soul_Number_Data>>(MasterData.soul_number_data, null)[(GameAPI.Instance.GetPlayer_Get_Soul_List().soul_number + 1).ToString()].paid_quartz), 
				()=>{
					// Confirming requests that same next count; OnSoulSpaceExpansion then raises
					// the local soul_number to match.
					GameAPI.Instance.Player_Soul_Expansion(GameAPI.Instance.GetPlayer_Get_Soul_List().soul_number + 1, OnSoulSpaceExpansion, true);
				},
				()=>{
					PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
				});
		}
	}

	void OnClickSoulBord()
	{
		// Outside replace mode the click only opens selection seeded with this slot's soul.
		if(PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).StatusReplace == true)
		{
			int unitID = PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
			// The check uses the focused unit, the item id of the soul chosen for the swap and
			// this slot's space; if it passes, a toast is shown and nothing is sent.
			if(!DataManager.Instance.CheckSameSoul(unitID, GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).change_soul_id].item_id, soul_Data.space))
				{
				// The lock set here must be released by a later callback, either on failure or at
				// the end of OnSetEquip.
				GameManager.Instance.SetButtonLock(true);
	        	GameAPI.Instance.Player_Soul_Equipped(unitID, soul_Data.id, 2, mSpace, OnRemoveMyselfEquip, true, unitID);
				MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitID.ToString());
			}
			else
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("015000041"), 1.0f);
			}
		}
		else
		{
			PanelManager.Instance.SetPopPanelInfo(PopPanelType.SoulSelect, new object[]{soul_Data});
			PanelManager.Instance.ShowPopPanel(PopPanelType.SoulSelect);
		}
	}

	/// <summary> 卸下自己裝備 </summary>
	void OnRemoveMyselfEquip(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess == true)
		{
			int unitID = PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
			// mobj is read back as a unit id, defaulting to 0 if absent.
			int oldKeepUnit =  Utility.LoadInt(mobj, 0);//準備要掉的角色ID				
			APIClass.Player_Get_Soul_List.Soul_Data oldData = GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).change_soul_id];
			//換上去的換原先裝備在其它角色脫下來的
			DataManager.Instance.SetUnitSoulData(oldKeepUnit, null, mSpace);
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[soul_Data.id].unit_id = 0;
			// A nonzero unit_id means the chosen soul is still on another unit, so it is removed
			// there first and equipped in OnRemoveEquip's follow-up; otherwise it is equipped
			// directly.
			if(oldData.unit_id != 0)
			{
				GameAPI.Instance.Player_Soul_Equipped(oldData.unit_id, oldData.id, 2, oldData.space, OnRemoveEquip, true, oldData.unit_id);
			}
			else
			{
				// The chosen soul goes into whatever empty space the focused unit now has.
				GameAPI.Instance.Player_Soul_Equipped(unitID, PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).change_soul_id, 1, DataManager.Instance.GetSoulEmptySpace(unitID), OnSetEquip);
			}
			MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitID.ToString());
		}
		else
		{
			GameManager.Instance.SetButtonLock(false);
		}
	}

	/// <summary> 卸下別人的裝備 </summary>
	void OnRemoveEquip(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess == true)
		{
			APIClass.Player_Get_Soul_List.Soul_Data oldData = GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).change_soul_id];
			int oldKeepUnit = Utility.LoadInt(mobj, 0);
			int unitID = PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;

			// The other unit's slot is cleared at the chosen soul's old space, and its unit_id is
			// zeroed before re-equipping.
			DataManager.Instance.SetUnitSoulData(oldKeepUnit, null, oldData.space);
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[oldData.id].unit_id = 0;
			GameAPI.Instance.Player_Soul_Equipped(unitID, oldData.id, 1, DataManager.Instance.GetSoulEmptySpace(unitID), OnSetEquip);
			MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitID.ToString());
		}
		else
		{
			GameManager.Instance.SetButtonLock(false);
		}
	}

    void OnSetEquip(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess == true)
		{
			int unitID = PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
			// Power is sampled before the recheck so the popup can show the gain; e.g. 1200 before
			// and 1350 after gives +150.
			int prePower = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitID.ToString());
			MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitID.ToString());
			// Space and unit are written before SetUnitSoulData, so all three calls to
			// GetSoulEmptySpace here see the unit's data before this soul is placed.
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).change_soul_id].space = DataManager.Instance.GetSoulEmptySpace(unitID);
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).change_soul_id].unit_id = unitID;
			DataManager.Instance.SetUnitSoulData(unitID, GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).change_soul_id], DataManager.Instance.GetSoulEmptySpace(unitID));
	        PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(unitID);
			int nowPower = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(unitID.ToString());
			PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).ShowPowerUpShow(prePower, (nowPower - prePower));
	        GameManager.Instance.SetButtonLock(false);
		}
		else
		{
			GameManager.Instance.SetButtonLock(false);
		}
    }

	void OnSoulSpaceExpansion(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess == true)
		{
			int unitId = PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
			// Incremented locally so the next expansion prompt looks up the following master data
			// row.
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_number++;
			PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(unitId);
			PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
		}
	}
}
