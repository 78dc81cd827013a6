/*
 * Builds the field exploration panel from master data and the server's explore list. In loads
 * three master tables, clears old slots and requests the explore list. Only when the request
 * succeeds does it spawn the area slots, start the adventure music and load the background, and it
 * calls base.In only after that load finishes. Slots are cloned from the fieldAreaObj template
 * into rows of three, each row cloned from fieldAreaLayoutObj. On leaving, Out releases the master
 * tables and OnOut restores the lobby music unless SetSelectDifficulty was called, then despawns
 * the slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class FieldExploration_Main : GamePanel
{
	/// <summary>
	/// UI元件宣告
	/// </summary>
	public RawImage		bgRawImage;
	public Text			hintText;
	public GameObject	helpBtnObj;

	public GameObject leftArrowObj;
	public GameObject rightArrowObj;

	public GameObject fieldAreaObj;
	public GameObject fieldAreaLayoutObj;
	//-------------------------------------------------
	// public
	public ScrollRect scroll_rect;
	/// <summary>
	/// Set only through SetSelectDifficulty and cleared by Reset; when it is true at OnOut, the
	/// lobby track is not restarted.
	/// </summary>
	public bool isSelectDifficulty;
	/// <summary>
	/// One-shot flag: OnIn acts on it once and then sets it back to false.
	/// </summary>
	public bool removeExploreChoiceDifficultyPanel;
	//-------------------------------------------------
	private Dictionary<string, MasterClass.Explore_Data> explore_data;
	private Dictionary<string, MasterClass.Rule_Description_Setting_Data> rule_description_setting;
	private Dictionary<string, MasterClass.Explore_Level_Data> explore_level_data;

	//-------------------------------------------------
	private readonly int MAX_FIELD_AREA_AMOUNT_IN_ONE_GROUP = 3;
	//-------------------------------------------------
	private readonly string FIELD_AREA_LAYOUT_OBJ_TAG = "FIELD_AREA_LAYOUT_OBJ_TAG";
	private readonly string FIELD_AREA_OBJ_TAG = "FIELD_AREA_OBJ_TAG";
	/// <summary>
	/// Holds the pooled instances so that DespawnList with the matching tag can return every
	/// spawned row and slot.
	/// </summary>
	private List<GameObject> m_FieldAreaLayoutObjList = new List<GameObject>();
	private List<GameObject> m_FieldAreaObjList = new List<GameObject>();

	//-------------------------------------------------
	// JUST FOR OPTIMIZE GET MASTER DATA (ALIAS SAVE REFERENCE COUNT)
	// DON'T DELETE
	List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();
	//-------------------------------------------------
	private void SetMasterData()
	{
		// Each lookup passes masterDataList so that ResetMasterData in Out can release the same
		// tables.
		explore_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Explore_Data>>(ENUM.MasterData.explore_data, masterDataList);
		explore_level_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Explore_Level_Data>>(ENUM.MasterData.explore_level_data, masterDataList);
		rule_description_setting = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, masterDataList);
	}

	//-------------------------------------------------
	private void Awake()
	{
		RegisterBtnsEvent();
		SetUILocalizationLabel();
	}

	//-------------------------------------------------
	private void SetUILocalizationLabel()
	{
		this.hintText.text = Localization.GetString("034000013");
		// These labels are written once, in Awake, onto the template object that
		// CreateFieldExploreObjAndSetInfo hands to the pool for spawning.
		Utility.GetComponent<Text>(fieldAreaObj, "FieldArea/BlessingLv/Btn/Text").text = Localization.GetString("034000016");
		Utility.GetComponent<Text>(fieldAreaObj, "FieldArea/Hint_Text").text = Localization.GetString("034000017");
		Utility.GetComponent<Text>(fieldAreaObj, "FieldArea/Explore/Difficulty/Title_Text").text = Localization.GetString("034000014");
	}

	//-------------------------------------------------
	private void RegisterBtnsEvent()
	{
		// All three buttons share one handler, which branches by comparing the clicked object with
		// each field.
		EventListener.Get(helpBtnObj).onClick = OnClickFunction;
		EventListener.Get(rightArrowObj).onClick = OnClickFunction;
		EventListener.Get(leftArrowObj).onClick = OnClickFunction;
	}

	//-------------------------------------------------
	private void Reset()
	{
		GameManager.Instance.SetTextureNull(true, bgRawImage);
		PoolManager.Instance.DespawnList(FIELD_AREA_OBJ_TAG, this.m_FieldAreaObjList);
		PoolManager.Instance.DespawnList(FIELD_AREA_LAYOUT_OBJ_TAG, this.m_FieldAreaLayoutObjList);
		isSelectDifficulty = false;
	}

	//--------------------------------------------------
	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == helpBtnObj)
		{
			AudioManager.Instance.PlayEffect(CONST.SE_Common);
			// Prevent Null Check
			if (rule_description_setting.ContainsKey(ENUM.GamePanelType.FieldExploration.ToString()))
			{
				PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Tutorials, ENUM.GamePanelType.FieldExploration);
				PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Tutorials);
			}
			else
			{
				PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "034000040");
				PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
			}
		}
		else if(clickedObj == rightArrowObj)
		{
			// Each arrow click moves the view by a quarter of the 0 to 1 normalized range, for
			// example from 0.5 to 0.75.
			this.scroll_rect.horizontalNormalizedPosition += 0.25f;
		}
		else if (clickedObj == leftArrowObj)
		{
			this.scroll_rect.horizontalNormalizedPosition -= 0.25f;
		}
	}

	//-------------------------------------------------
	protected override void OnOut()
	{
		// When a difficulty was chosen, the track that is currently playing is left running.
		if (isSelectDifficulty == false)
			AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);

		// Reset clears isSelectDifficulty, so it must come after the check above.
		Reset();
	}

	//-------------------------------------------------
	public override void Out(UnityEngine.Events.UnityAction action)
	{
		// Master table references are released before the base class runs its exit.
		MasterDataManager.Instance.ResetMasterData(this.masterDataList);
		base.Out(action);
	}

	//-------------------------------------------------
	public override void In()
	{
		// Must run before the request, because the success callback iterates explore_data.
		this.SetMasterData();
		this.Reset();
		// If the request fails, nothing is spawned and base.In is never reached.
		GameAPI.Instance.Explore_Get_Explore_List((isSuccess, errorCode, userData) =>
		{
			if (isSuccess == true)
			{
				this.CreateFieldExploreObjAndSetInfo();
				AudioManager.Instance.PlayBGMSmooth("adventure_bgm_Loop", true);
				AssetBundleManager.Instance.LoadBackground("explore_bg", bgRawImage, () =>
				{
					// Show the panel after the background is fully loaded
					Utility.SetAlpha(bgRawImage.transform, 1f);
					// Reached only after both the server call and the background load succeed,
					// through the nested callbacks.
					base.In();
				});
			}
		}, true);
	}

	//-------------------------------------------------
	protected override void OnIn()
	{
		if (this.removeExploreChoiceDifficultyPanel)
		{
			GamePanelManager.Instance.RemovePastPanel(ENUM.GamePanelType.ExploreChoiceDifficulty);
			this.removeExploreChoiceDifficultyPanel = false;
		}

		// Each spawned slot starts its Spine animation once the panel has come in.
		foreach (GameObject eachFieldArea in this.m_FieldAreaObjList)
			eachFieldArea.GetComponent<FieldArea_OneSlot>().PlaySpine();
	}

	//-------------------------------------------------
	public void SetSelectDifficulty()
	{
		this.isSelectDifficulty = true;
	}

	//-------------------------------------------------
	private void CreateFieldExploreObjAndSetInfo()
	{
		int count = 0;
		GameObject fieldAreaLayoutRes = null;
		// Despawns again even though Reset already did, so a repeated call cannot stack a second
		// set of slots.
		PoolManager.Instance.DespawnList(FIELD_AREA_OBJ_TAG, m_FieldAreaObjList);
		PoolManager.Instance.DespawnList(FIELD_AREA_LAYOUT_OBJ_TAG, m_FieldAreaLayoutObjList);

		foreach (string eachKey in this.explore_data.Keys)
		{
			// A new row starts at counts 0, 3, 6 and so on, so 7 areas give rows of 3, 3 and 1.
			if (count % MAX_FIELD_AREA_AMOUNT_IN_ONE_GROUP == 0)
			{
				fieldAreaLayoutRes = PoolManager.Instance.SpawnInList(FIELD_AREA_LAYOUT_OBJ_TAG, fieldAreaLayoutObj, m_FieldAreaLayoutObjList);
				fieldAreaLayoutRes.transform.SetParent(fieldAreaLayoutObj.transform.parent);
				fieldAreaLayoutRes.SetActive(true);
			}

			GameObject fieldAreaRes = PoolManager.Instance.SpawnInList(FIELD_AREA_OBJ_TAG, fieldAreaObj, m_FieldAreaObjList);
			// fieldAreaLayoutRes is never null here, because count 0 always spawns a row first.
			fieldAreaRes.transform.SetParent(fieldAreaLayoutRes.transform);
			// The slot receives its 1-based position as a string, not the dictionary key: the
			// third key iterated gets "3".
			fieldAreaRes.GetComponent<FieldArea_OneSlot>().SetInfo((count + 1).ToString());
			fieldAreaRes.SetActive(true);

			count += 1;
		}
	}
}
