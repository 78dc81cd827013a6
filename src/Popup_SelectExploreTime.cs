/*
 * Lets the player pick how long an exploration runs and then starts it. SetInfo stores the area
 * key, difficulty and character ids. In loads the time table from master data, spawns one pooled
 * timer object per key and selects the first one. Clicking a timer moves the selection frame onto
 * it. The start button asks for confirmation, then sends the selected key to the exploration start
 * API. Out releases the master data, and OnOut returns the timers to the pool.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using ElneRo;
/// <summary>
/// Popup_SelectExploreTime
/// </summary>
public class Popup_SelectExploreTime : GamePanel
{

	#region Var
	// RegisterEvent
	public GameObject closeBtnObj;
	public GameObject selectedHintObj;
	public GameObject startExploreBtnObj;

	//UI Text
	public Text titleText;
	public Text hintText;

	//GameObject
	public GameObject timerObj;


	//ParmData
	string fieldAreaKey;
	string difficultyKey;
	string[] exploreCharIdArray;

	//Dictionary
	Dictionary<string, int> explore_timereward_data;

	/// <summary>
	/// Holds the spawned timers. Each timer is named after its dictionary key, and ChoiceClock and
	/// the start button read that name back.
	/// </summary>
	List<GameObject> m_timerObjList = new List<GameObject>();
	readonly string TIMER_OBJECT_TAG = "TIMER_OBJECT_TAG";
    #endregion

    #region MasterData

    /// <summary>
    /// Dictionary<string, int>
    /// </summary>
	Dictionary<string, int> exploreTimerewardData
	{
		get
		{
			return explore_timereward_data;
		}
	}
	List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();
	void SetMasterData()
	{
		// Out passes the same masterDataList to ResetMasterData, so the list ties the load to its
		// release.
		explore_timereward_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, int>>(ENUM.MasterData.explore_timereward_data, masterDataList);
	}
	#endregion

	void Awake()
	{
		RegisterBtnsEvent();
		SetUILocalizationLabel();
	}

	public override void  In()
	{
		// Must run before SetClocks, which reads the dictionary that this call fills.
		SetMasterData();
		SetClocks();
		base.In();
	}
	protected override void OnIn()
	{
		//選定框轉正
		selectedHintObj.transform.localScale = Vector3.one;
	}
	protected override void OnOut()
	{
		PoolManager.Instance.DespawnList(TIMER_OBJECT_TAG, m_timerObjList);
	}
	public override void Out(UnityEngine.Events.UnityAction action)
	{
		MasterDataManager.Instance.ResetMasterData(masterDataList);
		base.Out(action);
	}
	public override void SetInfo(params object[] _data)
	{
		fieldAreaKey = Utility.LoadString(_data[0], string.Empty);
		difficultyKey = Utility.LoadString(_data[1], string.Empty);
		// The argument order is fixed: area key, difficulty, then a string array of character ids,
		// which is cast without a check.
		exploreCharIdArray = (string[])_data[2];
	}

	void RegisterBtnsEvent()
	{
		EventListener.Get(closeBtnObj).onClick = OnClickFunction;
		EventListener.Get(startExploreBtnObj).onClick = OnClickFunction;
	}
	void SetUILocalizationLabel()
	{
		titleText.text = Localization.GetString("034000038");
		hintText.text = Localization.GetString("034000034");
		Utility.GetComponent<Text>(startExploreBtnObj, "Text").text = Localization.GetString("034000037");
	}
	public void OnClickFunction(GameObject clickedObj)
	{
		string audioStr = clickedObj == closeBtnObj ? CONST.SE_Close : CONST.SE_Common;
		AudioManager.Instance.PlayEffect(audioStr);
		if (clickedObj == closeBtnObj)
		{
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectExploreTime);
		}
		else if (clickedObj == startExploreBtnObj)
		{
			// ChoiceClock parents the selection frame to the chosen timer, so the parent's name is
			// the selected key.
			string timerKey = selectedHintObj.transform.parent.gameObject.name;
			//跳出確認訊息
			string message = string.Format(Localization.GetString("034000039"), GetDisplayTimer(timerKey));

			UnityEngine.Events.UnityAction actionCancel = () =>
			{
				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
			};

			UnityEngine.Events.UnityAction actionStartExplore = () =>
			{
				// The difficulty and timer key are parsed as ints, and 0 is used when parsing
				// fails.
				GameAPI.Instance.Explore_Explore_Start(fieldAreaKey, Utility.LoadInt(difficultyKey, 0), exploreCharIdArray, Utility.LoadInt(timerKey, 0), (bool isSuccess, int errorCode, object userData) =>
				{
					if (isSuccess)
					{
						// Runs only on success, and the popup stays open on failure.
						PanelManager.Instance.GetPanelScript<FieldExploration_Main>(ENUM.GamePanelType.FieldExploration, ENUM.PanelType.Main).removeExploreChoiceDifficultyPanel = true;
						PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SelectExploreTime);
						//返回採索次數主頁面；採索次數改變
						PanelManager.Instance.ShowPanel(ENUM.GamePanelType.FieldExploration);

					}
				});

			};


			PanelManager.Instance.ShowCommonMessage(
				Localization.GetString("016000012"), //手続き確認！
				message,
				actionStartExplore,
				actionCancel
			);


		}
		else
		{
			// Any click that is neither close nor start comes from a spawned timer.
			ChoiceClock(clickedObj);
		}
	}
	void SetClocks()
	{
		//花時間最長的作為分母
		float maxTime = exploreTimerewardData[exploreTimerewardData.Keys.Last()];
		foreach (string timeObjKey in exploreTimerewardData.Keys)
		{
			GameObject tmpTimerObj = PoolManager.Instance.SpawnInList(TIMER_OBJECT_TAG, timerObj, m_timerObjList);
			EventListener.Get(tmpTimerObj).onClick = OnClickFunction;
			tmpTimerObj.name = timeObjKey;
			Utility.GetComponent<Image>(tmpTimerObj, "Time_Image").fillAmount = exploreTimerewardData[timeObjKey] / maxTime;
			Utility.GetComponent<Text>(tmpTimerObj, "Text").text = GetDisplayTimer(timeObjKey);
			tmpTimerObj.SetActive(true);
		}
		ChoiceClock();
	}
	void ChoiceClock(GameObject tmpTimerObj = null)
	{
		// Passing null picks the first key, which is the default when the popup opens.
		string choicedTimerObjKey = tmpTimerObj == null ? exploreTimerewardData.Keys.First() : tmpTimerObj.name;
		GameObject choicedTimerGameObj = null;
		foreach (GameObject o in m_timerObjList)
		{
			float alpha = o.name == choicedTimerObjKey ? 1f : 0.5f;
			if (o.name == choicedTimerObjKey)
			{
				//上框框
				choicedTimerGameObj = o;
			}
			Utility.SetAlpha(o.transform.Find("Image"), alpha);
			Utility.SetAlpha(o.transform.Find("Time_Image"), alpha);
		}
		selectedHintObj.transform.SetParent(choicedTimerGameObj.transform);
		selectedHintObj.transform.localPosition = Vector3.zero;
		// Making the frame the first child draws it behind the timer's own images.
		selectedHintObj.transform.SetAsFirstSibling();

	}
	string GetDisplayTimer(string timerKey)
	{
		int t = explore_timereward_data[timerKey];
		string tStr = string.Empty;
		// The value is in seconds: under an hour it shows whole minutes (1800 gives 30), and
		// otherwise truncated hours (5400 gives 1).
		if (t / 60 < 60)
		{
			//01m
			tStr = string.Format(Localization.GetString("034000036"), (t / 60));
		}
		else
		{
			//1h
			tStr = string.Format(Localization.GetString("034000035"), (t / 3600));
		}
		return tStr;
	}

}
