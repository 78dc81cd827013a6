/*
 * Shows a popup for merging copies of one soul weapon at one level into the next level. SetInfo
 * must run before In: it loads the master tables, registering them in m_ResetList, and stores the
 * target record. In sets the labels and calls SetSoulWeaponInfo, which fills the before and after
 * slots, counts, coin cost and stat preview. The plus and minus buttons step a batch multiplier;
 * combine sends a level-up request, and on success the weapon list is reloaded and both this popup
 * and the SoulWeapon main panel are refreshed. Out releases the tables through the same reset
 * list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using ElneRo;
using APIClass;
using ENUM;
using MasterClass;

public class Popup_SoulWeaponCombine:GamePanel {
	public APIClass.Player_Get_Lng_List.Lng_Data targetData;
	public GameObject beforeSoulWeapon;
	public GameObject afterSoulWeapon;
	public GameObject r_beforeSoulWeapon;
	public GameObject r_afterSoulWeapon;
	public Text soulWeaponName_Text;
	public Text ownCount_Text;
	public Text needCount_Text;

	public Text topTitle_Text;
	public Text tipTitle_Text;
	public Text combine_Text;
	public Text infoTitle_Text;

	public const string GREENARROW = "member_icon_updatearrow";
	public const string REDARROW = "member_icon_declinearrow";

	public Text needCoinTitle_Text; 
	public Text needCoin_Text;

	public GameObject close_Btn;
	public GameObject plus_Btn;
	public GameObject dec_Btn;
	public Text changeNum_Text;
	public GameObject plusValue_obj;

	public GameObject combine_Btn;

	/// <summary>
	/// Copies consumed per merge; the shown requirement is rateNum*changeNum, so a batch of 3 needs
	/// 6 copies.
	/// </summary>
	int rateNum = 2;
	int needNumber;
	int changeNum;
	/// <summary>
	/// Largest batch the owned copies allow, by integer division: 5 owned gives 2.
	/// </summary>
	int maxNum;
	int ownNum;

	/// <summary>
	/// Collects every master table fetched in SetInfo so that Out can release them together.
	/// </summary>
	List<MasterData> m_ResetList = new List<MasterData>();
	Game_Settings_Table_Data m_GameSettingsTableData;
    Dictionary<string, Soul_Weapon_Data> m_SoulWeaponData;
    Dictionary<string, Item_Data> m_ItemData;

	void Start()
	{
		// All four buttons share one handler, which branches on the object that was clicked.
		EventListener.Get(close_Btn).onClick = OnClickFunction;
		EventListener.Get(plus_Btn).onClick = OnClickFunction;
		EventListener.Get(dec_Btn).onClick = OnClickFunction;
		EventListener.Get(combine_Btn).onClick = OnClickFunction;
	}

	public override void SetInfo(params object[] _data)
	{
		m_GameSettingsTableData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(MasterData.game_settings_table_data, m_ResetList);
        m_SoulWeaponData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Soul_Weapon_Data>>(MasterData.soul_weapon_data, m_ResetList);
        m_ItemData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data, m_ResetList);
		// _data[0] must be a Lng_Data; any other type makes this cast throw.
		targetData = (APIClass.Player_Get_Lng_List.Lng_Data)_data[0];
	}

	public override void In()
	{
		Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
		topTitle_Text.text = Localization.GetString("030000032");
		tipTitle_Text.text = Localization.GetString("030000015");
		combine_Text.text = Localization.GetString("030000016");
		needCoinTitle_Text.text = Localization.GetString("030000017");
		infoTitle_Text.text = Localization.GetString("030000025");
		// Reads the tables loaded in SetInfo, so SetInfo has to come first.
		SetSoulWeaponInfo(targetData);
		base.In();
	}

	public override void Out(UnityAction action)
	{
		MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
		base.Out(action);
	}

	public void SetSoulWeaponInfo(Player_Get_Lng_List.Lng_Data newData)
	{
		targetData = newData;
		// Gray marks the max level; the combine branch checks the same condition, so a gray button
		// sends no request.
		if(targetData.lv < m_GameSettingsTableData.soul_weapon_lv_max)
		{
			Utility.SetColor(combine_Btn.transform, Color.white, null);
		}
		else
		{
			Utility.SetColor(combine_Btn.transform, Color.gray, null);
		}
		soulWeaponName_Text.text = Localization.GetString(m_ItemData[targetData.item_id].name);

		APIClass.Player_Get_Lng_List.Lng_Data afterData = new APIClass.Player_Get_Lng_List.Lng_Data();
		afterData.item_id = newData.item_id;
		afterData.lv = newData.lv+1;
		afterData.unit_id = 0;

		// Before slots show the current level and after slots show lv+1; the r_ pair receives the
		// same values.
		beforeSoulWeapon.GetComponent<Item_OneSlot>().SetInfo(newData.item_id, 1, newData.lv, ItemOneSlotType.Item).HideCountText();
		r_beforeSoulWeapon.GetComponent<Item_OneSlot>().SetInfo(newData.item_id, 1, newData.lv, ItemOneSlotType.Item).HideCountText();
		afterSoulWeapon.GetComponent<Item_OneSlot>().SetInfo(newData.item_id, 1, newData.lv+1, ItemOneSlotType.Item).HideCountText();
		r_afterSoulWeapon.GetComponent<Item_OneSlot>().SetInfo(newData.item_id, 1, newData.lv+1, ItemOneSlotType.Item).HideCountText();

		ownCount_Text.text = Localization.GetString("030000033", DataManager.Instance.GetSoulWeaponCount(targetData.item_id, targetData.lv));
		ownNum = DataManager.Instance.GetSoulWeaponCount(targetData.item_id, targetData.lv);

		// Each refresh, including the one after a successful merge, resets the batch to 1.
		changeNum = 1;
		maxNum = ownNum / rateNum;

		needCount_Text.text = Localization.GetString("030000034", (rateNum*changeNum));
		// Shows 0 when even one merge lacks copies, e.g. 1 owned against rateNum 2.
		changeNum_Text.text = ((rateNum*changeNum) > ownNum)? "0" : changeNum.ToString();
		// Cost of one merge is quality × (lv+1) × soul_weapon_coin_cost, e.g. 3 × 3 × 100 = 900;
		// the plus and minus buttons also multiply it by changeNum.
		needCoin_Text.text = (m_ItemData[targetData.item_id].quality * (targetData.lv+1) * m_GameSettingsTableData.soul_weapon_coin_cost).ToString();
		
		// value_addition is keyed by the level as a string, so levels 4 and 5 read the entries "4"
		// and "5".
		plusValue_obj.GetComponent<PlusvalueControl>().SetPlusValue(m_SoulWeaponData[newData.item_id].value_type, 
			m_SoulWeaponData[newData.item_id].value_addition[newData.lv.ToString()], 
			m_SoulWeaponData[newData.item_id].value_addition[(newData.lv+1).ToString()], false);
		plusValue_obj.SetActive(true);
	}

	void OnClickFunction(GameObject btn)
	{
		string se_name = (btn == close_Btn)? CONST.SE_Close : CONST.SE_Common;
		AudioManager.Instance.PlayEffect(se_name);

		if(btn == close_Btn)
		{
			PanelManager.Instance.ClosePopPanel(PopPanelType.SoulWeaponCombine);
		}
		else if(btn == plus_Btn)
		{
			// Steps up and wraps past maxNum back to 1, e.g. with maxNum 3: 3 → 1.
			changeNum = ((changeNum+1) <= maxNum)? (changeNum+1) : 1;
			needCount_Text.text = Localization.GetString("030000034", (rateNum*changeNum));
			changeNum_Text.text = changeNum.ToString();
			needCoin_Text.text = (m_ItemData[targetData.item_id].quality * (targetData.lv+1) * m_GameSettingsTableData.soul_weapon_coin_cost * changeNum).ToString();
		}
		else if(btn == dec_Btn)
		{
			// Steps down and wraps below 1 to maxNum, e.g. with maxNum 3: 1 → 3.
			changeNum = ((changeNum-1) <= 0)? maxNum : (changeNum-1);
			needCount_Text.text = Localization.GetString("030000034", (rateNum*changeNum));
			changeNum_Text.text = changeNum.ToString();
			needCoin_Text.text = (m_ItemData[targetData.item_id].quality * (targetData.lv+1) * m_GameSettingsTableData.soul_weapon_coin_cost * changeNum).ToString();
		} 
		else if(btn == combine_Btn && targetData.lv < m_GameSettingsTableData.soul_weapon_lv_max)
		{
			if( (targetData.lv < m_GameSettingsTableData.soul_weapon_lv_max) && (DataManager.Instance.GetSoulWeaponCount(targetData.item_id, targetData.lv) >= 2) )
			{
				// Sends the whole batch size, changeNum*rateNum copies at the current level.
				GameAPI.Instance.Player_Lng_Lv_Up(targetData.item_id, changeNum*rateNum, targetData.lv, OnPlayerSoulWeaponLvUp);
			}
			else
			{
				//可合成的武器不足
				PanelManager.Instance.ShowToastMessage(Localization.GetString("2803"),1);
			}
		}
	}

	/// <summary>
	/// Only success is acted on; a failed merge leaves the popup as it is.
	/// </summary>
	void OnPlayerSoulWeaponLvUp(bool isSucess, int errorCode, object mobj)
	{
		if(isSucess == true)
		{
			//合成成功刷新英靈詳情頁
			GameAPI.Instance.Player_Get_Lng_List(OnRefresh);
		}
	}

	void OnRefresh(bool isSucess, int errorCode, object mobj)
	{
		if(isSucess == true)
		{
			// targetData still holds the record from before the merge, so this recounts owned
			// copies at that level and resets the batch.
			SetSoulWeaponInfo(targetData);
			//刷新main畫面
			int focusCharacter = PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(GamePanelType.SoulWeapon, PanelType.Main).nowFocusCharacter;
			PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(GamePanelType.SoulWeapon, PanelType.Main).RefreshInfo(focusCharacter);

			//刷新main靈裝選擇的emptyorBG
			if(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(GamePanelType.SoulWeapon, PanelType.Main).mFocusData != null)
			{
				if(!GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.ContainsKey(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(GamePanelType.SoulWeapon, PanelType.Main).mFocusData.id))
				{
					PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(GamePanelType.SoulWeapon, PanelType.Main).mFocusData = null;
					PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(GamePanelType.SoulWeapon, PanelType.Main).WeaponSelect(null, false);
				}
			}

			PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(GamePanelType.SoulWeapon, PanelType.Main).PopulateWeapon(true);
		}
	}
}
