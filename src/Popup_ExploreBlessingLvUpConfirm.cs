/*
 * Confirmation popup that raises one field area's blessing level, paid for with either an item or
 * quartz. SetInfo takes the area key and its slot script. CalculateData reads the player's current
 * level from the cached explore list and the master tables, and RefreshUI shows either the current
 * and next bonus or the max-level state. A confirm click checks the balance locally and then sends
 * the level-up request, with waitingServerResponse blocking every click until the callback
 * returns. On success it increments the cached map_lv itself, recalculates, and refreshes both the
 * popup and the originating slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System.Linq;
using MasterClass;
using APIClass;

public class Popup_ExploreBlessingLvUpConfirm : GamePanel
{
	public GameObject closeBtnObj;
	public GameObject itemCostConfrimBtnObj;
	public GameObject quartzCostConfrimBtnObj;
	public GameObject arrowImageObj;
	public GameObject infoObj;

	public Image blessingImage;
	public Text titleText;
	public Text choiceTitleText;
	public Text itemCostPlayerHaveAmountText;
	public Text blessingLvText;
	public Text nextLvTitleText;
	public Text blessingTitleText;
	public Text beforeAdditionText;
	public Text afterAdditionText;
	public Text finalAdditionText;

	//-------------------------------------------------
	private string fieldAreaKey;
	/// <summary>
	/// The slot that opened the popup; it is refreshed after each successful level-up.
	/// </summary>
	private FieldArea_OneSlot targetOneSlotScript;
	/// <summary>
	/// True once map_lv reaches the last key of the level table; both cost buttons then do nothing.
	/// </summary>
	private bool isMaxLv;

	private Explore_Data explore_data;
	private Explore_Level_Data explore_level_data;
	/// <summary>
	/// Filled by RefreshUI only below max level; the cost checks read it, so RefreshUI must run
	/// before any confirm click.
	/// </summary>
	private Explore_Level_Data nextLv_explore_level_data;
	private Explore_Get_Explore_List.Explore_Data player_explore_data;

	/// <summary>
	/// While a request is in flight, OnClickFunction ignores every button, including close, until
	/// the callback clears this flag.
	/// </summary>
	private bool waitingServerResponse;

	//-------------------------------------------------
	// JUST FOR OPTIMIZE GET MASTER DATA (ALIAS SAVE REFERENCE COUNT)
	// DON'T DELETE
	List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();
	//-------------------------------------------------
	private void SetMasterData()
	{
		// Both indexers require fieldAreaKey and player_explore_data to be set first, which
		// CalculateData does; a missing key throws KeyNotFoundException.
		this.explore_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Explore_Data>>(ENUM.MasterData.explore_data, masterDataList)[fieldAreaKey];
		// The current level's row is keyed by the level as a string, so map_lv 2 reads "2".
		this.explore_level_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Explore_Level_Data>>(ENUM.MasterData.explore_level_data, masterDataList)[player_explore_data.map_lv.ToString()];
	}

	//-------------------------------------------------
	private void Awake()
	{
		RegisterBtnsEvent();
		SetUILocalizationLabel();
	}

	//-------------------------------------------------
	public override void Out(UnityEngine.Events.UnityAction action)
	{
		MasterDataManager.Instance.ResetMasterData(this.masterDataList);
		base.Out(action);
	}

	//-------------------------------------------------
	public override void SetInfo(params object[] _data)
	{
		this.fieldAreaKey = Utility.LoadString(_data[0]);
		this.targetOneSlotScript = (FieldArea_OneSlot)_data[1];
		// Cleared so that a reopened popup accepts clicks.
		this.waitingServerResponse = false;
		// CalculateData must come first, because RefreshUI reads isMaxLv, explore_level_data and
		// player_explore_data.
		CalculateData();
		RefreshUI();
	}

	//-------------------------------------------------
	private void RegisterBtnsEvent()
	{
		EventListener.Get(closeBtnObj).onClick = OnClickFunction;
		EventListener.Get(itemCostConfrimBtnObj).onClick = OnClickFunction;
		EventListener.Get(quartzCostConfrimBtnObj).onClick = OnClickFunction;
	}

	//-------------------------------------------------
	private void SetUILocalizationLabel()
	{
		this.titleText.text = Localization.GetString("034000026");
		this.choiceTitleText.text = Localization.GetString("034000027");
		this.nextLvTitleText.text = Localization.GetString("034000045");
	}

	//-------------------------------------------------
	public void OnClickFunction(GameObject clickedObj)
	{
		if (waitingServerResponse == true)
			return;

		// The close button plays the close sound and the other buttons play the common one.
		string _seName = (clickedObj == closeBtnObj) ? CONST.SE_Close : CONST.SE_Common;
		AudioManager.Instance.PlayEffect(_seName);

		if (clickedObj == closeBtnObj)
		{
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExploreBlessingLvUpConfirm);
		}
		else if (clickedObj == itemCostConfrimBtnObj)
		{
			if (isMaxLv == false)
			{
				// Compares the owned item count with the next level's item_cost; when it is short,
				// the item acquisition popup opens instead.
				if (DataManager.Instance.GetPlayerItem(CONST.EXPLORE_LV_UP_ITEM_ID) >= nextLv_explore_level_data.item_cost)
				{
					this.waitingServerResponse = true;
					GameAPI.Instance.Explore_Explore_Lv_Up(this.fieldAreaKey, true, (isSuccess, errorCode, userData) =>
					{
						if (isSuccess)
						{
							// The cached level is bumped locally rather than fetched again; this
							// path also deducts the item cost locally.
							GameAPI.Instance.GetExplore_Get_Explore_List().explore_data[this.fieldAreaKey].map_lv += 1;
							DataManager.Instance.DeductPlayerItem(CONST.EXPLORE_LV_UP_ITEM_ID, nextLv_explore_level_data.item_cost);
							// Recalculating before RefreshUI makes isMaxLv and the next-level row
							// follow the new level.
							CalculateData();
							RefreshUI();
							targetOneSlotScript.RefreshUI();
						}
						// Cleared on failure too, so the player can try again.
						this.waitingServerResponse = false;
					});
				}
				else
				{
					PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, CONST.EXPLORE_LV_UP_ITEM_ID, false);
					PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
				}
			}
		}
		else if (clickedObj == quartzCostConfrimBtnObj)
		{
			if (isMaxLv == false)
			{
				// Compares total quartz with the next level's quartz_cost; when it is short, a
				// common message of type GotoBuyQuartz is shown.
				if (DataManager.Instance.GetPlayerTotalQuartz() >= nextLv_explore_level_data.quartz_cost)
				{
					this.waitingServerResponse = true;
					GameAPI.Instance.Explore_Explore_Lv_Up(this.fieldAreaKey, false, (isSuccess, errorCode, userData) =>
					{
						if (isSuccess)
						{
							GameAPI.Instance.GetExplore_Get_Explore_List().explore_data[this.fieldAreaKey].map_lv += 1;
							CalculateData();
							RefreshUI();
							targetOneSlotScript.RefreshUI();
						}
						this.waitingServerResponse = false;
					});
				}
				else
				{
					PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
				}
			}
		}
	}

	//-------------------------------------------------
	private void CalculateData()
	{
		this.player_explore_data = GameAPI.Instance.GetExplore_Get_Explore_List().explore_data[this.fieldAreaKey];
		SetMasterData();
		int playerExploreLv = this.player_explore_data.map_lv;
		// The maximum level is the last key of the level table parsed as an int; with keys "1" to
		// "10" it is 10.
		int maxExploreLv = Utility.LoadInt(MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Explore_Level_Data>>(ENUM.MasterData.explore_level_data).Keys.Last());
		this.isMaxLv = (playerExploreLv >= maxExploreLv);
	}

	//-------------------------------------------------
	private void RefreshUI()
	{
		// At max level only the final bonus text is shown; the next-level title, both bonus texts
		// and the arrow are hidden.
		finalAdditionText.gameObject.SetActive(isMaxLv);
		nextLvTitleText.gameObject.SetActive(!isMaxLv);
		beforeAdditionText.gameObject.SetActive(!isMaxLv);
		afterAdditionText.gameObject.SetActive(!isMaxLv);
		this.arrowImageObj.SetActive(!isMaxLv);

		// The owned item count is shown in both states.
		this.itemCostPlayerHaveAmountText.text = string.Format(Localization.GetString("030000033"), DataManager.Instance.GetPlayerItem(CONST.EXPLORE_LV_UP_ITEM_ID));
		
		if (isMaxLv == true)
		{
			Utility.SetColor(this.infoObj.transform, Color.gray);
			this.finalAdditionText.text = string.Format(Localization.GetString("034000015"), this.explore_level_data.addition_value);
		}
		else
		{
			Utility.SetColor(this.infoObj.transform, Color.white);
			// The next row is keyed by map_lv + 1, so level 3 reads "4"; the image, title and
			// costs below are set only in this branch.
			this.nextLv_explore_level_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Explore_Level_Data>>(ENUM.MasterData.explore_level_data)[(this.player_explore_data.map_lv + 1).ToString()];
			this.blessingImage.sprite = SpriteManager.Instance.LoadSprite(this.explore_data.blessing_img);
			this.blessingLvText.text = "Lv." + (this.player_explore_data.map_lv + 1);
			this.blessingTitleText.text = Localization.GetString(this.explore_data.name);
			this.beforeAdditionText.text = string.Format(Localization.GetString("034000015"), this.explore_level_data.addition_value);
			this.afterAdditionText.text = string.Format(Localization.GetString("034000015"), this.nextLv_explore_level_data.addition_value);
			// Each button shows the label, and on a second line the cost for the next level.
			Utility.GetComponent<Text>(this.itemCostConfrimBtnObj, "Text").text = Localization.GetString("036000066") + "\n" + this.nextLv_explore_level_data.item_cost;
			Utility.GetComponent<Text>(this.quartzCostConfrimBtnObj, "Text").text = Localization.GetString("036000066") + "\n" + this.nextLv_explore_level_data.quartz_cost;
		}
	}
}
