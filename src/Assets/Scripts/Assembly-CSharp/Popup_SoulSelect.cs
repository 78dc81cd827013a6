/*
 * A popup lists the player's souls, shows a main soul and an optional target soul with their
 * star-based stat rows, and runs equip, remove, swap and combine actions on the character focused
 * in Soul_Main. SetInfo loads master tables and stores the main soul, In resets the view through
 * PopulateSoul, and SetTargerSoul sets soulStatus from the main/target pairing and redraws the
 * stat rows. SetButtonStatus turns soulStatus into button labels and sprites, and OnClickFunction
 * branches on it. Server calls chain through callbacks: remove first, then equip into the focused
 * character's empty slot, patch the cached soul list and DataManager, refresh Soul_Main, and
 * repopulate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;

public class Popup_SoulSelect : GamePanel {
	public GameObject	mainSoul;
	public GameObject	targetSoul;
	public GameObject	arrow_Obj;
	public GameObject	sort_Btn;
	public GameObject	sortMask_Obj;
	/// <summary>
	/// Toggled by OnClickSort to pick the In or Out animation, and forced back to false in OnOut
	/// together with the list's scale so the next opening starts closed.
	/// </summary>
	bool				isOpenSort = false;
	public GameObject	sortlist_obj;
	public GameObject	allSort_Btn;
	public GameObject	starSort_Btn;
	public GameObject	rareSort_Btn;
	public GameObject	close_Btn;
	public GameObject	equiporRemove_Btn;
	public GameObject	combine_Btn;
	public GameObject	soul_Obj;
	/// <summary>
	/// Pooled soul list entries under the SOULLISTOBJ key; every rebuild despawns them first so
	/// entries never pile up across refreshes.
	/// </summary>
	List<GameObject>	mSoulList	= new List<GameObject>();
	private const string SOULLISTOBJ = "mSoulListObj";
	public Text			title_Text;
	public Text			totalValue_Text;
	/// <summary>
	/// Soul shown in the main slot; null means no main soul, which PopulateSoul maps to status 4
	/// with both action buttons hidden.
	/// </summary>
	public APIClass.Player_Get_Soul_List.Soul_Data	mainSoulData;
	public APIClass.Player_Get_Soul_List.Soul_Data	TargetSoulData;
	/// <summary>
	/// Besides 0 to 3 the code also sets 4 when there is no main soul; 0 comes from PopulateSoul,
	/// while 1, 2 and 3 come from SetTargerSoul when the target equals the main soul, differs from
	/// it, or stands alone.
	/// </summary>
	int					soulStatus = 0;/*0: Main 1:NoTargetMain 2:Main&Target 3:NoMain&Target*/
	public GameObject	plusValue_Obj;
	/// <summary>
	/// Pooled stat rows under the PLUSVALUESELECTOBJ key, rebuilt by PopulateSoul and
	/// SetTargerSoul.
	/// </summary>
	List<GameObject>	plusValueList	= new List<GameObject>();
	private const string PLUSVALUESELECTOBJ = "plusValueSelect_Obj";
	public ScrollRect	mScorllRect;
	public HorizontalLayoutGroup	mGrid;
	private Dictionary<string, MasterClass.Item_Data>			m_ItemData;
	private Dictionary<string, MasterClass.Soul_Star_Data>		m_SoulStarData;
	private Dictionary<string, MasterClass.Character_Data>		m_CharacterData;
	private MasterClass.Game_Settings_Table_Data				m_GameSettingsTableData;
	/// <summary>
	/// Passed to every GetMaster_Data call so that Out can hand the same list to ResetMasterData
	/// and release the tables this popup loaded.
	/// </summary>
	List<ENUM.MasterData>										m_ResetList	= new List<ENUM.MasterData>();

	// Use this for initialization
	void Start () {
		// Close, equip/remove and combine share one handler that tells them apart by comparing the
		// sender, and the sort button and its mask both toggle the sort list.
		EventListener.Get(close_Btn).onClick			= OnClickFunction;
		EventListener.Get(equiporRemove_Btn).onClick	= OnClickFunction;
		EventListener.Get(combine_Btn).onClick			= OnClickFunction;
		EventListener.Get(sort_Btn).onClick				= OnClickSort;
		EventListener.Get(sortMask_Obj).onClick			= OnClickSort;
		EventListener.Get(allSort_Btn).onClick			= OnClickSortBtn;
		EventListener.Get(starSort_Btn).onClick			= OnClickSortBtn;
		EventListener.Get(rareSort_Btn).onClick			= OnClickSortBtn;
		allSort_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000045");
		starSort_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000046");
		rareSort_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000044");
	}

	public override void SetInfo (params object[] _data)
	{
		// The star data table must be loaded before In, because PopulateSoul and SetTargerSoul
		// index it by item_id.
		m_ItemData			= MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data, m_ResetList);
		m_SoulStarData		= MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Soul_Star_Data>>(ENUM.MasterData.soul_star_data, m_ResetList);
		m_CharacterData		= MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Character_Data>>(ENUM.MasterData.character_data, m_ResetList);
		m_GameSettingsTableData		= MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, m_ResetList);
		// Only _data[0] is read and cast to Soul_Data; a null array clears the main soul instead,
		// and the list is not built until In calls PopulateSoul.
		if(_data != null ) {
			mainSoulData = (APIClass.Player_Get_Soul_List.Soul_Data)_data[0];
			mainSoul.GetComponent<SelectSoulControl>().SetInfo((APIClass.Player_Get_Soul_List.Soul_Data)_data[0], false);
		} else {
			mainSoulData = null;
			mainSoul.GetComponent<SelectSoulControl>().SetInfo(null, false);
		}
	}

	public override void In () {
		title_Text.text = Localization.GetString ("030000029");
		totalValue_Text.text = Localization.GetString ("030000013");

		// Target and arrow start hidden, and PopulateSoul rebuilds the list and stat rows from the
		// soul stored by SetInfo, so SetInfo has to run first.
		targetSoul.SetActive(false);
		arrow_Obj.SetActive(false);
		PopulateSoul(mainSoulData);
		
		base.In ();
	}

	protected override void OnIn (){
		// A normalized vertical position of 1 scrolls the list to its top.
		mScorllRect.verticalNormalizedPosition = 1.0f;
	}

	protected override void OnOut (){
		// Collapses the sort list and returns all pooled entries and stat rows, so a reopened
		// popup starts with no leftover objects.
		isOpenSort = false;
		sortlist_obj.transform.localScale = Vector3.zero;
		PoolManager.Instance.DespawnList(SOULLISTOBJ, mSoulList);
		PoolManager.Instance.DespawnList(PLUSVALUESELECTOBJ, plusValueList);
		equiporRemove_Btn.GetComponent<Image>("Bg_Image").sprite = null;
		combine_Btn.GetComponent<Image>("Bg_Image").sprite = null;
	}

	public override void Out (UnityAction action)
	{
		// Master data is released before the base Out runs its closing with the given action.
		MasterDataManager.Instance.ResetMasterData(m_ResetList);
		base.Out (action);
	}

	/// <summary>
	/// Makes the given soul (or none) the main soul, drops any target, and rebuilds both the soul
	/// list and the stat rows; a null argument gives status 4.
	/// </summary>
	public	void	PopulateSoul(APIClass.Player_Get_Soul_List.Soul_Data MainSoulData = null) {
		mainSoulData = MainSoulData;
		TargetSoulData = null;
		targetSoul.SetActive(false);
		mainSoul.SetActive(true);

		if(mainSoulData != null) {
			soulStatus = 0;
		} else {
			soulStatus = 4;
		}

		if(mainSoulData != null) {
			mainSoul.GetComponent<SelectSoulControl>().SetInfo(mainSoulData, false);
		} else {
			mainSoul.GetComponent<SelectSoulControl>().SetInfo(null, false);
		}

		// Ids already spawned, so the main soul, which is placed first to sit at the top, is not
		// listed a second time by the loop over the cached soul list.
		List<string>	SoulList = new List<string>();
		PoolManager.Instance.DespawnList(SOULLISTOBJ, mSoulList);

		if(MainSoulData != null) {
			GameObject obj = PoolManager.Instance.SpawnInList(SOULLISTOBJ, soul_Obj, mSoulList);
			// The second argument is true when the soul is equipped on a unit, meaning unit_id is
			// non-zero.
			obj.GetComponent<SoulListObj>().SetSoulInfo(MainSoulData, MainSoulData.unit_id != 0);
			obj.SetActive(true);
			SoulList.Add(MainSoulData.id);
		}
		foreach(string s in GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.Keys) {
			if(!SoulList.Contains(s)) {

				GameObject obj = PoolManager.Instance.SpawnInList(SOULLISTOBJ, soul_Obj, mSoulList);
				obj.GetComponent<SoulListObj>().SetSoulInfo(GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[s], GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[s].unit_id != 0);
				obj.SetActive(true);
				SoulList.Add(s);
			}
		}

		PoolManager.Instance.DespawnList(PLUSVALUESELECTOBJ, plusValueList);
		if(MainSoulData != null) {
			// Each star_value key is a stat type string parsed to int with 0 as fallback, and its
			// value list is indexed by star minus one, so star must be at least 1; a star 3 soul
			// reads element 2.
			foreach(string s in m_SoulStarData[mainSoulData.item_id].star_value.Keys) {
				GameObject obj = PoolManager.Instance.SpawnInList(PLUSVALUESELECTOBJ, plusValue_Obj, plusValueList);
				obj.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(s, 0), m_SoulStarData[mainSoulData.item_id].star_value[s][mainSoulData.star - 1], 0, true, false);
				obj.SetActive(true);
			}
		}
		// The status has to be set before the buttons are drawn, and the scroll resets to the top
		// after the list changes.
		SetButtonStatus(soulStatus);
		mScorllRect.verticalNormalizedPosition = 1.0f;
	}

	/// <summary>
	/// Records a chosen target soul and redraws the stat rows by comparing it with the main soul;
	/// when a main soul exists, mdata must be non-null because its id is read.
	/// </summary>
	public	void SetTargerSoul(APIClass.Player_Get_Soul_List.Soul_Data mdata) {
		PoolManager.Instance.DespawnList(PLUSVALUESELECTOBJ, plusValueList);
		TargetSoulData = mdata;
		// No main soul: only the target slot shows, the status is 3, and the rows come from the
		// target's values alone.
		if(mainSoulData == null) {
			mainSoul.SetActive(false);
			targetSoul.SetActive(true);
			arrow_Obj.SetActive(true);
			targetSoul.GetComponent<SelectSoulControl>().SetInfo(mdata, true);
			soulStatus = 3;
			foreach(string s in m_SoulStarData[TargetSoulData.item_id].star_value.Keys) {
				GameObject obj = PoolManager.Instance.SpawnInList(PLUSVALUESELECTOBJ, plusValue_Obj, plusValueList);
				obj.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(s, 0), m_SoulStarData[TargetSoulData.item_id].star_value[s][TargetSoulData.star - 1], 0, true, true);
				obj.SetActive(true);
			}
		} else if(mdata.id != mainSoulData.id) {
			mainSoul.SetActive(true);
			targetSoul.SetActive(true);
			arrow_Obj.SetActive(true);
			targetSoul.GetComponent<SelectSoulControl>().SetInfo(mdata, true);
			soulStatus = 2;
			// Stat types that both souls share, so the second loop skips them; with main types
			// "1","2" and target types "2","3", the rows come out as 1 (main only), 2 (both
			// values), 3 (target only).
			List<string>	starValueType	= new List<string>();
			foreach(string s in m_SoulStarData[mainSoulData.item_id].star_value.Keys) {
				if(m_SoulStarData[TargetSoulData.item_id].star_value.ContainsKey(s)) {
					GameObject obj = PoolManager.Instance.SpawnInList(PLUSVALUESELECTOBJ, plusValue_Obj, plusValueList);
					obj.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(s, 0), m_SoulStarData[mainSoulData.item_id].star_value[s][mainSoulData.star - 1] , m_SoulStarData[TargetSoulData.item_id].star_value[s][TargetSoulData.star - 1], false, true);
					obj.SetActive(true);
					starValueType.Add(s);
				} else {
					GameObject obj = PoolManager.Instance.SpawnInList(PLUSVALUESELECTOBJ, plusValue_Obj, plusValueList);
					obj.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(s, 0), m_SoulStarData[mainSoulData.item_id].star_value[s][mainSoulData.star - 1], 0, false, true);
					obj.SetActive(true);
				}
			}
			foreach(string s in m_SoulStarData[TargetSoulData.item_id].star_value.Keys) {
				if(starValueType.Contains(s)) {
					continue;
				}
				GameObject obj = PoolManager.Instance.SpawnInList(PLUSVALUESELECTOBJ, plusValue_Obj, plusValueList);
				obj.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(s, 0), m_SoulStarData[TargetSoulData.item_id].star_value[s][TargetSoulData.star - 1], 0, true, true);
				obj.SetActive(true);
			}
		} else {
			mainSoul.SetActive(true);
			targetSoul.SetActive(false);
			arrow_Obj.SetActive(false);
			soulStatus = 1;
			foreach(string s in m_SoulStarData[mainSoulData.item_id].star_value.Keys) {
				GameObject obj = PoolManager.Instance.SpawnInList(PLUSVALUESELECTOBJ, plusValue_Obj, plusValueList);
				obj.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(s, 0), m_SoulStarData[mainSoulData.item_id].star_value[s][mainSoulData.star - 1], 0, true, true);
				obj.SetActive(true);
			}
		}
		// Forces the grid layout to rebuild now, so the freshly spawned rows are positioned within
		// this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(mGrid.GetComponent<RectTransform>());
		SetButtonStatus(soulStatus);
		// Clears the frame highlight on every list entry after a selection.
		foreach(GameObject obj in mSoulList) {
			obj.GetComponent<SoulListObj>().SetFrame(false);
		}
	}

	void OnClickFunction (GameObject btn){
		// The close button gets its own sound effect; every other button plays the common one.
		string seType = btn == close_Btn ? CONST.SE_Close : CONST.SE_Common;
		AudioManager.Instance.PlayEffect(seType);
		if(btn == close_Btn) {
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SoulSelect);
		} else if(btn == equiporRemove_Btn) {
			// Every action targets the character currently focused in the Soul_Main panel.
			int nowFocus = PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
			// Statuses 0 and 1 both remove the main soul from the focused character at its space;
			// every remove call passes a unit id as its last argument, and the remove callbacks
			// parse mobj as that unit id.
			if(soulStatus == 0) {
				GameAPI.Instance.Player_Soul_Equipped(nowFocus, mainSoulData.id, 2, mainSoulData.space, OnRemoveSoulEquiped, true, nowFocus);
				CharacterStatManager.Instance.ShouldCheckPower(nowFocus.ToString());
			} else if(soulStatus == 1) {
				GameAPI.Instance.Player_Soul_Equipped(nowFocus, mainSoulData.id, 2, mainSoulData.space, OnRemoveSoulEquiped, true, nowFocus);
				CharacterStatManager.Instance.ShouldCheckPower(nowFocus.ToString());
			} else if(soulStatus == 2) {
				// A true result from CheckSameSoul for the target's item_id stops the swap with a
				// toast message before any server call.
				if(DataManager.Instance.CheckSameSoul(nowFocus, TargetSoulData.item_id, mainSoulData.space)) {
					PanelManager.Instance.ShowToastMessage(Localization.GetString("015000041"), 1.0f);
					return;
				}
				// Target equipped elsewhere: after confirmation the chain is remove target
				// (OnRemoveTargetMainEquip), remove main (OnRemoveMainEquip), then equip target
				// (OnSetEquip).
				if(TargetSoulData.unit_id != 0) {
					PanelManager.Instance.ShowCommonMessage(Localization.GetString("030000004"), Localization.GetString("030000028", Localization.GetString(m_CharacterData[TargetSoulData.unit_id.ToString()].name.ToString()), Localization.GetString(m_ItemData[TargetSoulData.item_id].name)),
					                                        () => {
						GameAPI.Instance.Player_Soul_Equipped(TargetSoulData.unit_id, TargetSoulData.id, 2, TargetSoulData.space, OnRemoveTargetMainEquip, true, TargetSoulData.unit_id);
						CharacterStatManager.Instance.ShouldCheckPower(TargetSoulData.unit_id.ToString());
					},
					                                        () => {
						PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
					});
				} else {
					// Target free: the chain is remove main (OnRemoveEquip), then equip the target
					// into the focused character's empty slot (OnSetEquip).
					GameAPI.Instance.Player_Soul_Equipped(mainSoulData.unit_id, mainSoulData.id, 2, mainSoulData.space, OnRemoveEquip, true, mainSoulData.unit_id);
					CharacterStatManager.Instance.ShouldCheckPower(mainSoulData.unit_id.ToString());
				}

			} else if(soulStatus == 3) {
				// Status 3 checks with space 0, since there is no main soul whose slot would be
				// freed.
				if(DataManager.Instance.CheckSameSoul(nowFocus, TargetSoulData.item_id, 0)) {
					PanelManager.Instance.ShowToastMessage(Localization.GetString("015000041"), 1.0f);
					return;
				}
				if(TargetSoulData.unit_id != 0) {
					PanelManager.Instance.ShowCommonMessage(Localization.GetString("030000004"), Localization.GetString("030000028", Localization.GetString(m_CharacterData[TargetSoulData.unit_id.ToString()].name.ToString()), Localization.GetString(m_ItemData[TargetSoulData.item_id].name)),
					                                        () => {
						GameAPI.Instance.Player_Soul_Equipped(TargetSoulData.unit_id, TargetSoulData.id, 2, TargetSoulData.space, OnRemoveTargetEquip, true, TargetSoulData.unit_id);
						CharacterStatManager.Instance.ShouldCheckPower(TargetSoulData.unit_id.ToString());
					},
					                                        () => {
						PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
					});
				} else {
					// Calls with action 1 equip into DataManager's empty space for the focused
					// character; calls with action 2 are followed by clearing unit_id.
					GameAPI.Instance.Player_Soul_Equipped(nowFocus, TargetSoulData.id, 1,  DataManager.Instance.GetSoulEmptySpace(nowFocus), OnPlayerSoulEquiped, true, null);
					CharacterStatManager.Instance.ShouldCheckPower(nowFocus.ToString());
				}
			}
		} else if(btn == combine_Btn) {
			// Combine acts on the target when there is no main soul, and opens only while star is
			// below soul_elc_lv_max; with a max of 5, a star 5 soul gets the toast instead.
			if(mainSoulData == null) {
				if(TargetSoulData.star < m_GameSettingsTableData.soul_elc_lv_max) {
					PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SoulCombine, TargetSoulData);
					PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SoulCombine);
				} else {
					PanelManager.Instance.ShowToastMessage(Localization.GetString("030000103"), 1);
				}
			} else if(mainSoulData.star < m_GameSettingsTableData.soul_elc_lv_max) {
				PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SoulCombine, mainSoulData);
				PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SoulCombine);
			} else {
				PanelManager.Instance.ShowToastMessage(Localization.GetString("030000103"), 1);
			}
		}
	}

	/// <summary>
	/// Statuses 0 and 1 look the same, 2 hides combine, 3 uses a different label and blue sprite,
	/// and 4 hides both buttons; any other value leaves the buttons unchanged.
	/// </summary>
	public	void SetButtonStatus(int status) {
		switch(status) {
		case 0:
			equiporRemove_Btn.SetActive(true);
			equiporRemove_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000007");
			equiporRemove_Btn.GetComponent<Image>("Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
			combine_Btn.SetActive(true);
			combine_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000009");
			combine_Btn.GetComponent<Image>("Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
			break;
		case 1:
			equiporRemove_Btn.SetActive(true);
			equiporRemove_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000007");
			equiporRemove_Btn.GetComponent<Image>("Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
			combine_Btn.SetActive(true);
			combine_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000009");
			combine_Btn.GetComponent<Image>("Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
			break;
		case 2:
			equiporRemove_Btn.SetActive(true);
			equiporRemove_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000026");
			equiporRemove_Btn.GetComponent<Image>("Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
			combine_Btn.SetActive(false);
			break;
		case 3:
			equiporRemove_Btn.SetActive(true);
			equiporRemove_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000006");
			equiporRemove_Btn.GetComponent<Image>("Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
			combine_Btn.SetActive(true);
			combine_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000009");
			combine_Btn.GetComponent<Image>("Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
			break;
		case 4:
			equiporRemove_Btn.SetActive(false);
			combine_Btn.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Final step of the status 3 equip: caches the power read before ShouldCheckPower so the gain
	/// can be shown.
	/// </summary>
	private void OnPlayerSoulEquiped(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess) {
			int nowFocus = PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
			int beforePower = CharacterStatManager.Instance.GetPower(nowFocus.ToString());
			CharacterStatManager.Instance.ShouldCheckPower(nowFocus.ToString());
			// Space is written before SetUnitSoulData, while DataManager still reports the
			// just-filled slot as empty; swapping these lines would record a different space.
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[TargetSoulData.id].space = DataManager.Instance.GetSoulEmptySpace(nowFocus);
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[TargetSoulData.id].unit_id = nowFocus;
			DataManager.Instance.SetUnitSoulData(nowFocus, GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[TargetSoulData.id], GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[TargetSoulData.id].space);
			PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(nowFocus);
			PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).ShowPowerUpShow(beforePower, CharacterStatManager.Instance.GetPower(nowFocus.ToString())-beforePower);
			// The newly equipped target becomes the main soul, which sets status 0.
			PopulateSoul(TargetSoulData);
		}
	}
	
	/// <summary>
	/// After the main soul is removed, clears that unit's slot in DataManager and the cached
	/// unit_id, then repopulates with no main soul, which hides both buttons.
	/// </summary>
	private void OnRemoveSoulEquiped(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess) {
			int unitId = Utility.LoadInt(mobj, 0);
			int nowFocus = PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
			DataManager.Instance.SetUnitSoulData(unitId, null, mainSoulData.space);
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[mainSoulData.id].unit_id = 0;
			PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(nowFocus);
			PopulateSoul(null);
		}
	}
	
	/// <summary>
	/// Swap step after removing the main soul; if the focused character has no empty space
	/// afterwards, the chain ends here with nothing equipped.
	/// </summary>
	private void OnRemoveEquip(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess) {
			int nowFocus = PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
			DataManager.Instance.SetUnitSoulData(mainSoulData.unit_id, null, mainSoulData.space);
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[mainSoulData.id].unit_id = 0;
			if(DataManager.Instance.isSoulEmptySpace(nowFocus)) {
				GameAPI.Instance.Player_Soul_Equipped(nowFocus, TargetSoulData.id, 1, DataManager.Instance.GetSoulEmptySpace(nowFocus), OnSetEquip, true, null);
				CharacterStatManager.Instance.ShouldCheckPower(nowFocus.ToString());
			}
		}
	}
	
	/// <summary>
	/// Status 3 step after freeing the target from its old unit; it equips the target only when the
	/// focused character has an empty space.
	/// </summary>
	private void OnRemoveTargetEquip(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess) {
			int unitId = Utility.LoadInt(mobj, 0);
			int nowFocus = PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
			DataManager.Instance.SetUnitSoulData(unitId, null, TargetSoulData.space);
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[TargetSoulData.id].unit_id = 0;
			if(DataManager.Instance.isSoulEmptySpace(nowFocus)) {
				GameAPI.Instance.Player_Soul_Equipped(nowFocus, TargetSoulData.id, 1, DataManager.Instance.GetSoulEmptySpace(nowFocus), OnPlayerSoulEquiped, true, null);
				CharacterStatManager.Instance.ShouldCheckPower(nowFocus.ToString());
			}
		}
	}
	
	/// <summary>
	/// Middle step of a swap with an equipped target: it continues straight to removing the main
	/// soul, with no space check, because OnRemoveMainEquip checks for space.
	/// </summary>
	private void OnRemoveTargetMainEquip(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess) {
			int unitId = Utility.LoadInt(mobj, 0);
			DataManager.Instance.SetUnitSoulData(unitId, null, TargetSoulData.space);
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[TargetSoulData.id].unit_id = 0;
			GameAPI.Instance.Player_Soul_Equipped(mainSoulData.unit_id, mainSoulData.id, 2, mainSoulData.space, OnRemoveMainEquip, true, mainSoulData.unit_id);
			CharacterStatManager.Instance.ShouldCheckPower(mainSoulData.unit_id.ToString());
		}
	}
	
	/// <summary>
	/// Same as OnRemoveEquip, but the unit whose slot is cleared comes from mobj rather than from
	/// mainSoulData.
	/// </summary>
	private void OnRemoveMainEquip(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess) {
			int unitId = Utility.LoadInt(mobj, 0);
			int nowFocus = PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
			DataManager.Instance.SetUnitSoulData(unitId, null, mainSoulData.space);
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[mainSoulData.id].unit_id = 0;
			if(DataManager.Instance.isSoulEmptySpace(nowFocus)) {
				GameAPI.Instance.Player_Soul_Equipped(nowFocus, TargetSoulData.id, 1, DataManager.Instance.GetSoulEmptySpace(nowFocus), OnSetEquip, true, null);
				CharacterStatManager.Instance.ShouldCheckPower(nowFocus.ToString());
			}
		}
	}
	
	/// <summary>
	/// Final step of both swap chains; it also closes the confirmation message that the
	/// equipped-target path left open.
	/// </summary>
	private void OnSetEquip(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess) {
			int nowFocus = PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
			int	beforePower = CharacterStatManager.Instance.GetPower(nowFocus.ToString());
			CharacterStatManager.Instance.ShouldCheckPower(nowFocus.ToString());
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
			// As in OnPlayerSoulEquiped, space must be read before SetUnitSoulData fills the slot.
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[TargetSoulData.id].space = DataManager.Instance.GetSoulEmptySpace(nowFocus);
			GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[TargetSoulData.id].unit_id = nowFocus;
			DataManager.Instance.SetUnitSoulData(nowFocus, GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[TargetSoulData.id], GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[TargetSoulData.id].space);
			PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(nowFocus);
			PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).ShowPowerUpShow(beforePower, CharacterStatManager.Instance.GetPower(nowFocus.ToString())-beforePower);
			PopulateSoul(TargetSoulData);
		}
	}

	/*SortList*/
	void	OnClickSort(GameObject btn) {
		// Plays the open or close animation to match the toggled flag; the mask shares this
		// handler, so tapping outside also closes the list.
		isOpenSort = !isOpenSort;
		AudioManager.Instance.PlayEffect(CONST.SE_Common);
		if(isOpenSort) {
			sortlist_obj.GetComponent<Animation>().Play("CommonIn");
		} else {
			sortlist_obj.GetComponent<Animation>().Play("CommonOut");
		}
	}

	void	OnClickSortBtn(GameObject btn) {
		PoolManager.Instance.DespawnList(SOULLISTOBJ, mSoulList);
		// Sort types are 1 for all, 2 for star and 3 for rarity; any other sender leaves 0 for
		// SortSoulByType.
		int		sortType	= 0;
		AudioManager.Instance.PlayEffect(CONST.SE_Common);
		if(btn == allSort_Btn) {
			sortType = 1;
		} else if(btn == starSort_Btn) {
			sortType = 2;
		} else if(btn == rareSort_Btn) {
			sortType = 3;
		}
		List<string>	SoulList = new List<string>();
		// The main soul stays pinned first whatever the order, and only the list is rebuilt; stat
		// rows and the open state of the sort list stay as they are.
		if(mainSoulData != null) {
			GameObject obj = PoolManager.Instance.SpawnInList(SOULLISTOBJ, soul_Obj, mSoulList);
			obj.GetComponent<SoulListObj>().SetSoulInfo(mainSoulData, mainSoulData.unit_id != 0);
			obj.SetActive(true);
			SoulList.Add(mainSoulData.id);
		}
		foreach(string s in DataManager.Instance.SortSoulByType(sortType)) {
			if(!SoulList.Contains(s)) {
				GameObject obj = PoolManager.Instance.SpawnInList(SOULLISTOBJ, soul_Obj, mSoulList);
				obj.GetComponent<SoulListObj>().SetSoulInfo(GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[s], GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data[s].unit_id != 0);
				obj.SetActive(true);
				SoulList.Add(s);
			}
		}
	}
}
