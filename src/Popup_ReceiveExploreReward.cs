/*
 * Popup that lists the rewards just received from one field area's exploration. SetInfo stores the
 * area key and its slot script, and In loads the master data before calling base.In. OnIn builds
 * the difficulty label map, fills two description texts from the cached explore list, and spawns
 * reward items from the cached receive-award result in pages of six. ScrollSnap page changes
 * toggle the arrow buttons, and Update spins a light image. Confirm refreshes the slot and closes;
 * OnOut despawns the items and Out releases the master tables.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using UnityEngine.UI.Extensions;
using APIClass;
using MasterClass;
public class Popup_ReceiveExploreReward : GamePanel
{
	public GameObject closeBtnObj;
	public GameObject confirmBtnObj;

	public Text titleText;
	public Text descript1Text;
	public Text descript2Text;

	public Transform lightTransform;
	/// <summary>
	/// The child named "ImageNode" under lightTransform, looked up once in Awake and rotated every
	/// frame.
	/// </summary>
	private Transform rotateLightTransform;

	/// <summary>
	/// Its page-change event drives which arrow buttons are visible.
	/// </summary>
	public ScrollSnap itemSnap;

	public GameObject leftArrowBtnObj;
	public GameObject rightArrowBtnObj;

	//-------------------------------------------------

	public GameObject exploreRewardItemObj;
	public GameObject exploreRewardItemLayoutObj;

	//-------------------------------------------------
	private string fieldAreaKey;
	private FieldArea_OneSlot targetOneSlotScript;

	private Explore_Data explore_data;
	private Dictionary<string, Item_Data> item_data;

	private readonly int MAX_EXPLORE_REWARD_ITEM_IN_ONE_GROUP = 6;
	//-------------------------------------------------
	private readonly string EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG = "EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG";
	private readonly string EXPLORE_REWARD_ITEM_OBJ_TAG = "EXPLORE_REWARD_ITEM_OBJ_TAG";
	/// <summary>
	/// Tracks the pooled rows and items so that DespawnList can return all of them.
	/// </summary>
	private List<GameObject> m_ExploreRewardItemLayoutObjList = new List<GameObject>();
	private List<GameObject> m_ExploreRewardItemObjList = new List<GameObject>();

	//-------------------------------------------------
	private Dictionary<string, string> difficultyDisplayStrDic = new Dictionary<string, string>();

	//-------------------------------------------------
	// JUST FOR OPTIMIZE GET MASTER DATA (ALIAS SAVE REFERENCE COUNT)
	// DON'T DELETE
	List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();
	//-------------------------------------------------
	private void SetMasterData()
	{
		this.explore_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Explore_Data>>(ENUM.MasterData.explore_data, masterDataList)[fieldAreaKey];
		this.item_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(ENUM.MasterData.item_data, masterDataList);
	}

	//-------------------------------------------------
	private void Awake()
	{
		RegisterBtnsEvent();
		SetUILocalizationLabel();
		this.rotateLightTransform = this.lightTransform.Find("ImageNode");
		Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000005");
	}

	//-------------------------------------------------
	private void RegisterBtnsEvent()
	{
		EventListener.Get(closeBtnObj).onClick = OnClickFunction;
		EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
		this.itemSnap.onPageChange += OnPageChange;
	}

	//-------------------------------------------------
	private void OnPageChange(int page)
	{
		// The left arrow is hidden on the first page and the right arrow on the last; with MaxPage
		// 3, the right arrow hides on page 2.
		this.leftArrowBtnObj.SetActive(page != 0);
		this.rightArrowBtnObj.SetActive(page != (this.itemSnap.MaxPage - 1));
	}

	//-------------------------------------------------
	private void SetUILocalizationLabel()
	{
		this.titleText.text = Localization.GetString("016000019");
	}

	//-------------------------------------------------
	private void Update()
	{
		CheckRotateLightEffect();
	}

	//-------------------------------------------------
	public override void In()
	{
		// SetInfo must run before this, since fieldAreaKey indexes explore_data, which
		// SetDescriptionTexts later reads.
		SetMasterData();
		base.In();
	}

	//-------------------------------------------------
	protected override void OnOut()
	{
		PoolManager.Instance.DespawnList(EXPLORE_REWARD_ITEM_OBJ_TAG, this.m_ExploreRewardItemObjList);
		PoolManager.Instance.DespawnList(EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG, this.m_ExploreRewardItemLayoutObjList);
	}

	//-------------------------------------------------
	public override void Out(UnityEngine.Events.UnityAction action)
	{
		MasterDataManager.Instance.ResetMasterData(this.masterDataList);
		base.Out(action);
	}

	//-------------------------------------------------
	protected override void OnIn()
	{
		// CalculateData must come first, because SetDescriptionTexts indexes
		// difficultyDisplayStrDic.
		CalculateData();
		SetDescriptionTexts();
		CreateRewardItemsAndSetInfo();
	}

	//-------------------------------------------------
	public override void SetInfo(params object[] _data)
	{
		this.fieldAreaKey = Utility.LoadString(_data[0]);
		this.targetOneSlotScript = (FieldArea_OneSlot)_data[1];
	}

	//-------------------------------------------------
	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == confirmBtnObj)
		{
			AudioManager.Instance.PlayEffect(CONST.SE_Common);
			// The originating slot is refreshed before the popup closes.
			targetOneSlotScript.RefreshUI();
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ReceiveExploreReward);
		}
	}


	//-------------------------------------------------
	private void CalculateData()
	{
		// Cleared first because Dictionary.Add throws on a duplicate key, and OnIn runs every time
		// the popup opens.
		this.difficultyDisplayStrDic.Clear();
		this.difficultyDisplayStrDic.Add(1.ToString(), Localization.GetString("026000006"));
		this.difficultyDisplayStrDic.Add(2.ToString(), Localization.GetString("026000007"));
		this.difficultyDisplayStrDic.Add(3.ToString(), Localization.GetString("026000008"));
		this.difficultyDisplayStrDic.Add(4.ToString(), Localization.GetString("034000031"));
	}

	//-------------------------------------------------
	private void SetDescriptionTexts()
	{
		Explore_Get_Explore_List.Explore_Data player_explore_data = GameAPI.Instance.GetExplore_Get_Explore_List().explore_data[this.fieldAreaKey];
		// A difficulty_type outside 1 to 4 has no entry, and the indexer throws
		// KeyNotFoundException.
		this.descript1Text.text = string.Format(Localization.GetString("034000024"), Localization.GetString(this.explore_data.name), difficultyDisplayStrDic[player_explore_data.difficulty_type.ToString()]);
		this.descript2Text.text = string.Format(Localization.GetString("034000025"), player_explore_data.map_lv.ToString(), Localization.GetString(this.explore_data.blessing_name));
	}

	//-------------------------------------------------
	private void CheckRotateLightEffect()
	{
		// Rotates only while the light's parent is active, by half a degree per frame around
		// negative Z, which is 30 degrees a second at 60 fps.
		if (this.lightTransform.parent.gameObject.activeSelf == true)
			this.rotateLightTransform.Rotate(new Vector3(0f, 0f, -1f), 0.5f);
	}

	//-------------------------------------------------
	private void CreateRewardItemsAndSetInfo()
	{
		// Despawns before spawning so that reopening does not add onto the previous rewards.
		PoolManager.Instance.DespawnList(EXPLORE_REWARD_ITEM_OBJ_TAG, this.m_ExploreRewardItemObjList);
		PoolManager.Instance.DespawnList(EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG, this.m_ExploreRewardItemLayoutObjList);

		GameObject exploreRewardItemLayoutRes = null;
		for (int index = 0; index < GameAPI.Instance.GetExplore_Explore_Receive_Award().receive_list.Length; ++index)
		{
			Explore_Explore_Receive_Award.Receive_List eachData = GameAPI.Instance.GetExplore_Explore_Receive_Award().receive_list[index];

			// A new page starts at indices 0, 6, 12 and so on, so 8 rewards give pages of 6 and 2.
			if (index % this.MAX_EXPLORE_REWARD_ITEM_IN_ONE_GROUP == 0)
			{
				exploreRewardItemLayoutRes = PoolManager.Instance.SpawnInList(EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG, this.exploreRewardItemLayoutObj, m_ExploreRewardItemLayoutObjList);
				exploreRewardItemLayoutRes.transform.SetParent(this.exploreRewardItemLayoutObj.transform.parent);
				exploreRewardItemLayoutRes.SetActive(true);
			}

			GameObject exploreRewardItemRes = PoolManager.Instance.SpawnInList(EXPLORE_REWARD_ITEM_OBJ_TAG, this.exploreRewardItemObj, m_ExploreRewardItemObjList);
			exploreRewardItemRes.transform.SetParent(exploreRewardItemLayoutRes.transform);
			exploreRewardItemRes.SetActive(true);
			// reward_type is cast straight to ItemOneSlotType to select how the slot is shown.
			exploreRewardItemRes.GetComponentInChildren<Item_OneSlot>().SetInfo(eachData.reward_id, eachData.quantity, (ENUM.ItemOneSlotType)eachData.reward_type);
		}
	}
}
