/*
 * Shows the rewards held in one stage treasure box and lets the player claim it. SetInfo takes the
 * box key, sprite name and two slot scripts from its arguments and asks DataManager for the box
 * kind and open state. SetUI then returns pooled objects to the pool and fills the condition text,
 * confirm button, box image and reward grid from master data. Rewards are placed in pooled layout
 * groups of up to five slots inside a ScrollSnap, and each page change shows or hides the arrows.
 * Confirming an openable box calls the accept API; on success the key is recorded locally, the
 * popup closes, the obtain display opens and the originating slot refreshes.
 */
using System;
using System.Linq;
using System.Text;
using MasterClass;
using CLASS;
using APIClass;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using ElneRo;

using ENUM;
using UnityEngine.UI.Extensions;


public class Popup_TreasureBoxConfirm : GamePanel
{
	#region Inspector
	public Text titleText;
	
	public Text conditionsText;

	public GameObject confirmBtnObj;

	public GameObject leftArrowObj;
	public GameObject rightArrowObj;

	public GameObject itemObj;
	public GameObject itemLayoutObj;

	public GameObject closeBtnObj;

	public Image treasureBoxImage;

	public Image moneyImage;

	public ScrollSnap itemSnap;
	#endregion
	#region Data
	/// <summary>
	/// CreateAttachmentItems starts a new layout whenever the drop index is a multiple of this
	/// value. For example, 12 drops start layouts at indices 0, 5 and 10, which hold 5, 5 and 2
	/// slots.
	/// </summary>
	private readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 5;

	/// <summary>
	/// Layouts and item slots use separate pool tags, and each spawn and despawn call must pass the
	/// same tag.
	/// </summary>
	private readonly string ITEM_LAYOUT_OBJ_TAG = "TreasureBoxConfirm_ITEM_LAYOUT_OBJ_TAGTAG";

	private readonly string ITEM_OBJ_TAG = "TreasureBoxConfirm_ITEM_OBJ_TAG";

	private BoxOpenType boxOpenType;

	private TreasureBoxType boxType;

	private string boxKey;

	private string boxSpriteName;

	private AreaBox_OneSlot areaBoxOneSlotScript;

	private StarBox_OneSlot starBoxOneSlotScript;

	/// <summary>
	/// Drop tables keyed by drop id, reloaded on every SetInfo call; both the reward grid and the
	/// claim handler look up the box's drop_id here.
	/// </summary>
	private Dictionary<string, Stage_Drop_Data> m_StageDropData;

	/// <summary>
	/// Objects spawned for the current box; Reset and OnOut hand them back to the pool.
	/// </summary>
	private List<GameObject> m_ItemLayoutObjList = new List<GameObject>();
	private List<GameObject> m_ItemObjList = new List<GameObject>();
	#endregion

	#region Unity function
	void Awake()
	{
		RegisterBtnsEvent();

		// The received label is set once on the itemObj template, which the pool is given as the
		// source for every reward slot.
		SetUILocalizationLabel();
	}
	#endregion

	#region Function
	private void SetMasterData()
	{
		m_StageDropData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Stage_Drop_Data>>(MasterData.stage_drop_data);
	}

	private void SetUILocalizationLabel()
	{
		titleText.text = ElneRo.Localization.GetString("016000019");

		Utility.GetComponent<Text>(itemObj, "AlreadyReceive/Text").text = ElneRo.Localization.GetString("005000042");
	}

	private void RegisterBtnsEvent()
	{
		EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
		EventListener.Get(closeBtnObj).onClick = OnClickFunction;

		itemSnap.onPageChange += OnPageChange;
	}

	/// <summary>
	/// Both buttons share this handler, and the close button gets its own sound. Only a CanOpen box
	/// triggers the server call; in any other state the confirm button just closes the popup.
	/// </summary>
	public void OnClickFunction(GameObject obj)
	{
		string se = obj == closeBtnObj ? CONST.SE_Close : CONST.SE_Common;
		AudioManager.Instance.PlayEffect(se);
		if(obj == confirmBtnObj)
		{
			if (boxOpenType == BoxOpenType.CanOpen)
			{
				GameAPI.Instance.Player_Accept_Stage_Treasure(boxKey, boxType, (_isSuccess, _errorCode, _userData) => {
					
					if (_isSuccess) {
												
						UnityAction actClosePanelAction = ()=>{

							if(GamePanelManager.Instance.CurrentPanel.type == GamePanelType.EventStage)
							{
								PanelManager.Instance.GetPanelScript<EventStage_Main>(GamePanelType.EventStage, PanelType.Main).RefreshChangeItemInfo();
							}
						};

						Dictionary<string, Area_Box_Data> areaBoxDataDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Area_Box_Data>>(MasterData.area_box_data);
						Dictionary<string, Star_Box_Data> starBoxDataDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Star_Box_Data>>(MasterData.star_box_data);
						// Grows the cached treasure_data array by one and stores boxKey in the new
						// last slot, so local state lists the box as claimed. For example, length
						// 3 becomes 4 with boxKey at index 3.
						Array.Resize(ref GameAPI.Instance.GetPlayer_Stage_Treasure_Info().treasure_data, GameAPI.Instance.GetPlayer_Stage_Treasure_Info().treasure_data.Length + 1);
						GameAPI.Instance.GetPlayer_Stage_Treasure_Info().treasure_data[GameAPI.Instance.GetPlayer_Stage_Treasure_Info().treasure_data.Length - 1] = boxKey;

						PanelManager.Instance.ClosePopPanel(PopPanelType.TreasureBoxConfirm);

						// Uses the same type-based drop id choice as CreateAttachmentItems, so the
						// obtain display lists the same drops as the grid.
						string dropId = boxType == TreasureBoxType.Area ? areaBoxDataDic[boxKey].drop_id : starBoxDataDic[boxKey].drop_id;
						ItemInfo[] items = new ItemInfo[m_StageDropData[dropId].drop_list.Length];
						for (int i = 0; i < m_StageDropData[dropId].drop_list.Length; i++)
						{
							Drop_List element = m_StageDropData[dropId].drop_list[i];
							// The drop entry's raw type is cast to ItemOneSlotType, and the last
							// argument is always 0.
							items[i] = new ItemInfo(element.item_id, (ItemOneSlotType)element.type, element.count, 0);
						}
						// ShowCommonObtain is given actClosePanelAction, which refreshes
						// EventStage_Main only when the current game panel is EventStage.
						GameManager.Instance.ShowCommonObtain(items, true, actClosePanelAction);

						// Only the slot script matching boxType is used, so only that one of the
						// two references needs to be set.
						if (boxType == TreasureBoxType.Area)
						{
							areaBoxOneSlotScript.RefreshAreaBoxUI();
						}
						else {
							starBoxOneSlotScript.RefreshStarBoxUI();
						}
					}
				}, true);

			}
			else 
			{
				PanelManager.Instance.ClosePopPanel(PopPanelType.TreasureBoxConfirm);
			}
		}
		else if(obj == closeBtnObj)
		{
			PanelManager.Instance.ClosePopPanel(PopPanelType.TreasureBoxConfirm);
		}
	}

	/// <summary>
	/// Pages are zero-based. With MaxPage 3, page 0 hides the left arrow and page 2 hides the right
	/// one; with MaxPage 1, both arrows are hidden.
	/// </summary>
	private void OnPageChange(int page)
	{
		leftArrowObj.SetActive(page != 0);
		rightArrowObj.SetActive(page != itemSnap.MaxPage -1);
	}
	#endregion

	#region Reset Data
	private void Reset()
	{
		PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
		PoolManager.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
	}
	#endregion

	#region GamePanel
	/// <summary>
	/// Returns the same pooled lists as Reset and also drops the box sprite reference.
	/// </summary>
	protected override void OnOut()
	{
		PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
		PoolManager.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
		treasureBoxImage.sprite = null;
	}

	public override void Out(UnityAction action = null)
	{
		base.Out(action);
	}

	/// <summary>
	/// Argument order: 0 is the box key, 2 the sprite name, 3 the AreaBox_OneSlot and 4 the
	/// StarBox_OneSlot; index 1 is not read. Master data must load before SetUI, because
	/// CreateAttachmentItems indexes m_StageDropData.
	/// </summary>
	public override void SetInfo(params object[] _data)
	{
		SetMasterData();
		boxKey = (string)_data[0];
		boxSpriteName = (string)_data[2];
		areaBoxOneSlotScript = (AreaBox_OneSlot)_data[3];
		starBoxOneSlotScript = (StarBox_OneSlot)_data[4];

		boxType = DataManager.Instance.GetTreasureBoxType(boxKey);
		boxOpenType = DataManager.Instance.GetBoxOpenType(boxKey);

		SetUI();
	}

	private void SetUI()
	{
		// Despawning first stops repeated SetInfo calls from stacking new reward slots on top of
		// the previous box's slots.
		Reset();

		SetConditionsText();

		SetConfirmButtonSpriteAndText();

		SetBoxSprite();
			
		CreateAttachmentItems();
	}

	/// <summary>
	/// Only a CanOpen box alters the name: "_off" becomes "_on"; "treasurechest1" becomes
	/// "treasurechest2" and shows the money image; a name already containing "treasurechest2" just
	/// shows the money image. The sprite is loaded in every state, even when the image is hidden.
	/// </summary>
	private void SetBoxSprite()
	{
		string spriteName = boxSpriteName;
		moneyImage.gameObject.SetActive(false);
		switch (boxOpenType)
		{
		case BoxOpenType.CanNotOpen:
			treasureBoxImage.gameObject.SetActive(false);
			break;
		case BoxOpenType.CanOpen:
			treasureBoxImage.gameObject.SetActive(true);
			if (boxSpriteName.Contains("_off"))
			{
				spriteName = boxSpriteName.Replace("_off", "_on");
			}
			else if (boxSpriteName.Contains("treasurechest1"))
			{
				spriteName = boxSpriteName.Replace("treasurechest1", "treasurechest2");
				moneyImage.gameObject.SetActive(true);
			}
			else if (boxSpriteName.Contains("treasurechest2"))
			{
				moneyImage.gameObject.SetActive(true);
			}
			break;
		case BoxOpenType.Opened:
			treasureBoxImage.gameObject.SetActive(true);
			break;
		}
		treasureBoxImage.sprite = SpriteManager.Instance.LoadSprite(spriteName);
	}

	private void CreateAttachmentItems()
	{
		Dictionary<string, Item_Data> itemDataDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data);
		Dictionary<string, Area_Box_Data> areaBoxDataDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Area_Box_Data>>(MasterData.area_box_data);
		Dictionary<string, Star_Box_Data> starBoxDataDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Star_Box_Data>>(MasterData.star_box_data);

		GameObject itemLayoutObj = null;


		// The box type picks the master table, so boxKey must exist in the table for that type.
		string dropId = boxType == TreasureBoxType.Area ? areaBoxDataDic[boxKey].drop_id : starBoxDataDic[boxKey].drop_id;
		Drop_List[] items = m_StageDropData[dropId].drop_list;
		for (int i = 0; i < items.Length; i++)
		{
			Drop_List element = items[i];
			if (i % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0)
			{
				itemLayoutObj = PoolManager.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG, this.itemLayoutObj, m_ItemLayoutObjList);
				// New layouts are placed under the template layout's parent, beside the template.
				itemLayoutObj.transform.SetParent(this.itemLayoutObj.transform.parent);
				itemLayoutObj.SetActive (true);
			}

			GameObject obj = PoolManager.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
			obj.transform.SetParent(itemLayoutObj.transform);
			obj.transform.localScale = new UnityEngine.Vector3(0.74f,0.74f,1);

			// Drops found in item master data are shown as plain items that show details on long
			// press. Any other drop uses its own type and has no long press.
			if(itemDataDic.ContainsKey(element.item_id))
			{
				obj.GetComponent<Item_OneSlot>().SetInfo(element.item_id, element.count, ItemOneSlotType.Item, null).EnableLongPressShowItemDetail();
			}
			else
			{
				obj.GetComponent<Item_OneSlot>().SetInfo(element.item_id, element.count, (ItemOneSlotType)element.type, null);
			}

			// The received marker is shown only when the box is already opened.
			obj.transform.Find ("AlreadyReceive").gameObject.SetActive (boxOpenType == BoxOpenType.Opened);

			obj.SetActive(true);

		}
	}

	private void SetConfirmButtonSpriteAndText()
	{
		switch (boxOpenType)
		{
		case BoxOpenType.CanNotOpen:
			Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_ONE);
			Utility.GetComponent<Text>(confirmBtnObj, "Text").text     = ElneRo.Localization.GetString("005000037");
			break;
		case BoxOpenType.CanOpen:
			Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
			Utility.GetComponent<Text>(confirmBtnObj, "Text").text     = ElneRo.Localization.GetString("005000026");
			break;
		case BoxOpenType.Opened:
			Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_ONE);
			Utility.GetComponent<Text>(confirmBtnObj, "Text").text = ElneRo.Localization.GetString("010000059");
			break;
		}
	}

	/// <summary>
	/// The condition text appears only for a box that cannot be opened. An Area box names its
	/// required stage (subtitle and name, padded with spaces); a Star box shows its star cost.
	/// </summary>
	private void SetConditionsText()
	{
		if (boxOpenType == BoxOpenType.CanNotOpen)
		{
			string spString = string.Empty;
			conditionsText.gameObject.SetActive(true);
			
			if (boxType == TreasureBoxType.Area)
			{
				Dictionary<string, Area_Box_Data> areaBoxDataDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Area_Box_Data>>(MasterData.area_box_data);
				string stageId = areaBoxDataDic[boxKey].conditions;
				spString = string.Format(ElneRo.Localization.GetString("010000057"), " " + DataManager.Instance.GetStageSubTitle(stageId) + " " + DataManager.Instance.GetStageName(stageId) + " ");
			}
			else
			{
				Dictionary<string, Star_Box_Data> starBoxDataDic = MasterDataManager.Instance.GetMaster_Data<Dictionary<string,Star_Box_Data>>(MasterData.star_box_data);
				spString = string.Format(ElneRo.Localization.GetString("010000058"), starBoxDataDic[boxKey].star_cost);
			}
			conditionsText.text = spString;
		}
		else
		{
			conditionsText.gameObject.SetActive(false);
		}
	}
	#endregion

}
