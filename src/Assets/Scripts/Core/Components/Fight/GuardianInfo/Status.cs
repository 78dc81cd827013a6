/*
 * Shows floating buff and debuff text above a combatant. Add instantiates the Status prefab under
 * the AI. Init, which needs the canvas that Awake caches, then subscribes to the AI's status
 * changes and to the game speed. Each newly added status that has a tip spawns a pooled
 * text-and-arrow object, which drifts, fades and returns to the pool. Its sequence stays in a list
 * so speed changes rescale it until it finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Status : MonoBehaviour
{
	#region Variable
	
	private BasicAI m_AI;
	private Canvas m_Canvas;
	
	private readonly string OBJ_NAME = "Status_Obj";
	
	private List<Sequence> m_SequenceList = new List<Sequence>();
	private List<GameObject> m_StatusObjList = new List<GameObject>();
	#endregion
	
	#region Function
	public static Status Add(BasicAI ai)
	{
		GameObject obj = Instantiate(Resources.Load("Prefabs/Status") as GameObject);
		
		Status ui = obj.GetComponent<Status>();
		if (ui == null)
			ui = obj.AddComponent<Status>();
		
		obj.transform.SetParent(ai.transform);
		obj.transform.localScale = Vector3.one;
		// Sits 220 units above the AI's origin, in the AI's local space.
		obj.transform.localPosition = new Vector3(0, 220, 0);
		return ui;
	}
	
	public void Init(BasicAI ai)
	{
		m_AI = ai;
		m_Canvas.renderMode = RenderMode.WorldSpace;
		m_Canvas.overrideSorting = true;
		
		ElneRo.MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += OnSpeed;
		m_AI.onStatus += OnStatus;
	}
	#endregion
	
	#region Private
	private void OnSpeed(float speed)
	{
		foreach (Sequence tempSequence in m_SequenceList)
			tempSequence.timeScale = speed;
	}
	
	private void OnStatus(string statusID, bool isRemove)
	{
		// Only newly applied statuses show a popup; removals are ignored.
		if (isRemove == true)
			return;
		
		// The dictionary indexer throws if statusID has no entry in the status master data.
		MasterClass.Status_Data Status_Data = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Status_Data>>(ENUM.MasterData.status_data, null)[statusID];
		// Set one above the AI's order so the popup draws over it.
		m_Canvas.sortingOrder = m_AI.SortingOrder + 1;

		if (ElneRo.Utility.StringCheck(Status_Data.buff_tip) == true)
		{
			// 加入 Obj & 賦值
			GameObject tempObj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, "Prefabs/Status_Obj", m_StatusObjList);
			tempObj.transform.SetParent(transform);
			tempObj.transform.localPosition = Vector3.zero;
			tempObj.transform.localScale = Vector3.one;

			Text StatusText = ElneRo.Utility.GetComponent<Text>(tempObj, "Anchor/Status_Text");
			Image ArrowImage = ElneRo.Utility.GetComponent<Image>(tempObj, "Anchor/Arrow_Image");
			TextGradient StatusTextGradient = ElneRo.Utility.GetComponent<TextGradient>(tempObj, "Anchor/Status_Text");
			TextGradient ArrowTextGradient = ElneRo.Utility.GetComponent<TextGradient>(tempObj, "Anchor/Arrow_Image");
			RectTransform Anchor = ElneRo.Utility.GetComponent<RectTransform>(tempObj, "Anchor");
			// Pooled objects can come back moved from an earlier drift, so the anchor is reset to
			// zero.
			Anchor.anchoredPosition = Vector2.zero;
			
			StatusText.text = ElneRo.Localization.GetString(Status_Data.buff_tip);
			
			// status_type 0 keeps the arrow upright and floats up 50; any other value flips the
			// arrow and floats down 50.
			int tempScale = Status_Data.status_type == 0 ? 1 : -1;
			float tempPosition = Status_Data.status_type == 0 ? 50 : -50;

			ArrowImage.transform.localScale = new Vector3(1, tempScale, 1);
			StatusTextGradient.topColor = (Color32) ElneRo.Utility.HexToColor(Status_Data.gradient_top);
			StatusTextGradient.bottomColor = (Color32) ElneRo.Utility.HexToColor(Status_Data.gradient_bot);
			ArrowTextGradient.topColor = (Color32) ElneRo.Utility.HexToColor(Status_Data.gradient_top);
			ArrowTextGradient.bottomColor = (Color32) ElneRo.Utility.HexToColor(Status_Data.gradient_bot);
			// Alpha is restored to 1 because a reused object was faded to 0 at the end of its
			// previous run.
			SetAlpha(tempObj.transform, 1);
			// Local value tweened from 1 to 0 and applied to the whole object on each update.
			float alpha = 1;
			
			tempObj.SetActive(true);

			// 飄字出現&移動
			Sequence tempSequence = DOTween.Sequence();
			if (m_SequenceList.Contains(tempSequence) == false)
				m_SequenceList.Add(tempSequence);
			// Starts at the current game time scale; later changes arrive through OnSpeed.
			tempSequence.timeScale = ElneRo.MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale;

			// Timeline: a 1 s linear move, then a 0.25 s fade, then the despawn, 1.25 s in total
			// at time scale 1.
			tempSequence.Append(Anchor.DOAnchorPosY(tempPosition, 1).SetEase(Ease.Linear));
			tempSequence.Append(DOTween.To(() => alpha, (float x) => alpha = x, 0, 0.25f).OnUpdate(() => 
			{
				SetAlpha(tempObj.transform, alpha);
			}));
			tempSequence.AppendCallback(() => 
			{
				// Removing the finished sequence stops OnSpeed from touching it.
				ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.Despawn(OBJ_NAME, tempObj, true);
				if(m_SequenceList.Contains(tempSequence) == true)
					m_SequenceList.Remove(tempSequence);
			});
		}
	}
	
	private void Awake()
	{
		m_Canvas = gameObject.GetComponent<Canvas>();
	}

	/// <summary>
	/// Recursively sets alpha on TextGradient, Text and Image components across the hierarchy,
	/// keeping each existing RGB colour.
	/// </summary>
	private void SetAlpha(Transform target, float alpha)
	{
		if (target.GetComponent<TextGradient>() != null)
		{
			Color topColor = target.GetComponent<TextGradient>().topColor;
			Color bottomColor = target.GetComponent<TextGradient>().bottomColor;
			topColor.a = alpha;
			bottomColor.a = alpha;
			target.GetComponent<TextGradient>().topColor = topColor;
			target.GetComponent<TextGradient>().bottomColor = bottomColor;
		}

		if (target.GetComponent<Text>() != null)
		{
			Color targetColor = target.GetComponent<Text>().color;
			targetColor.a = alpha;
			target.GetComponent<Text>().color = targetColor;
		}

		if (target.GetComponent<Image>() != null)
		{
			Color targetColor = target.GetComponent<Image>().color;
			targetColor.a = alpha;
			target.GetComponent<Image>().color = targetColor;
		}

		foreach (Transform child in target)
			SetAlpha(child, alpha);
	}
	#endregion
}
